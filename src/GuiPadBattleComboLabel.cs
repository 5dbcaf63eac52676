using UnityEngine;

/// <summary>
/// Combo title of the pad battle: Show plays the Show-group tweens, Hide the Hide-group tweens and
/// deactivates the object once they have finished (groups numbered as Ixrelin.Gui.Constants.Action,
/// like GuiPadBattleComboCount).
/// </summary>
public class GuiPadBattleComboLabel : MonoBehaviour
{
	private const int TweenGroupShow = (int)Ixrelin.Gui.Constants.Action.Show;
	private const int TweenGroupHide = (int)Ixrelin.Gui.Constants.Action.Hide;

	private GuiBattleTweenList allTweeners;
	private bool hiding;

	void Awake()
	{
		allTweeners = new GuiBattleTweenList(gameObject, true, true);
	}

	void Update()
	{
		if (hiding && !allTweeners.IsPlaying(TweenGroupHide))
		{
			hiding = false;
			gameObject.SetActive(false);
		}
	}

	public void Show()
	{
		hiding = false;
		gameObject.SetActive(true);
		allTweeners.PlayForward(TweenGroupShow, true, true);
	}

	public void Hide()
	{
		if (!gameObject.activeInHierarchy)
		{
			return;
		}
		allTweeners.PlayForward(TweenGroupHide, true, true);
		hiding = true;
	}
}
