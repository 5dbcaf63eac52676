using UnityEngine;

/// <summary>
/// "+N" counter on the last state icon slot for the states that have no slot of their own.
/// </summary>
public class GuiBattleStateIconPlus : MonoBehaviour
{
	public UILabel countLabel;

	private GuiBattleTweenList allTweeners;
	private int plusCount;
	private bool hiding;

	void Awake()
	{
		allTweeners = new GuiBattleTweenList(gameObject, true, true);
	}

	void Update()
	{
		if (hiding && !allTweeners.IsPlaying((int)GuiBattleTweenList.CommonCommand.PLAY2))
		{
			hiding = false;
			gameObject.SetActive(false);
		}
	}

	public int PlusCount
	{
		get { return plusCount; }
		set
		{
			plusCount = value;
			if (countLabel != null)
			{
				countLabel.text = "+" + plusCount.ToString();
			}
		}
	}

	/// <summary>
	/// Plays the show tween only when the counter was not already shown.
	/// </summary>
	public void Show()
	{
		if (gameObject.activeSelf && !hiding)
		{
			return;
		}
		hiding = false;
		gameObject.SetActive(true);
		allTweeners.PlayForward((int)GuiBattleTweenList.CommonCommand.PLAY1, true, true);
	}

	public void Hide()
	{
		if (!gameObject.activeInHierarchy)
		{
			gameObject.SetActive(false);
			return;
		}
		allTweeners.PlayForward((int)GuiBattleTweenList.CommonCommand.PLAY2, true, true);
		hiding = true;
	}
}
