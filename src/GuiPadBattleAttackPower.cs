using UnityEngine;

/// <summary>
/// Attack power of a pad attack: Show plays the Show-group tweens with the power as text, IsShown
/// turns true once they have finished, Hide plays the Hide-group tweens and then deactivates the
/// object (groups numbered as Ixrelin.Gui.Constants.Action).
/// </summary>
public class GuiPadBattleAttackPower : MonoBehaviour
{
	private enum Status
	{
		None,
		Show,
		Loop,
		Hide,
	}

	private const int TweenGroupShow = (int)Ixrelin.Gui.Constants.Action.Show;
	private const int TweenGroupHide = (int)Ixrelin.Gui.Constants.Action.Hide;

	public UILabel powerLabel;

	private GuiBattleTweenList allTweeners;
	private Status status = Status.None;

	void Awake()
	{
		allTweeners = new GuiBattleTweenList(gameObject, true, true);
	}

	void Update()
	{
		switch (status)
		{
		case Status.Show:
			if (!allTweeners.IsPlaying(TweenGroupShow))
			{
				status = Status.Loop;
			}
			break;
		case Status.Hide:
			if (!allTweeners.IsPlaying(TweenGroupHide))
			{
				status = Status.None;
				gameObject.SetActive(false);
			}
			break;
		default:
			break;
		}
	}

	/// <summary>
	/// Prepared with the battle menu; the power text stays empty until Show.
	/// </summary>
	public void Init(GuiBattleMenu.AbilityButtonInfo[] abilityButtonInfo)
	{
		gameObject.SetActive(true);
		if (powerLabel != null)
		{
			powerLabel.text = string.Empty;
		}
		status = Status.None;
	}

	public bool IsShown
	{
		get { return status == Status.Loop; }
	}

	public void Show(int attackPower)
	{
		gameObject.SetActive(true);
		if (powerLabel != null)
		{
			powerLabel.text = attackPower.ToString();
		}
		allTweeners.PlayForward(TweenGroupShow, true, true);
		status = Status.Show;
	}

	public void Hide()
	{
		if (!gameObject.activeInHierarchy)
		{
			status = Status.None;
			return;
		}
		allTweeners.PlayForward(TweenGroupHide, true, true);
		status = Status.Hide;
	}
}
