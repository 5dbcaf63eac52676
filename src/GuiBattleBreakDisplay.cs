using UnityEngine;

/// <summary>
/// "BREAK" display of the battle menu: Show plays the show tween from the start; the object
/// deactivates itself once it has finished.
/// </summary>
public class GuiBattleBreakDisplay : MonoBehaviour
{
	private GuiBattleTweenList allTweeners;
	private bool showing;

	void Awake()
	{
		allTweeners = new GuiBattleTweenList(gameObject, true, true);
	}

	void Update()
	{
		if (showing && !allTweeners.IsPlaying((int)GuiBattleTweenList.CommonCommand.PLAY1))
		{
			showing = false;
			gameObject.SetActive(false);
		}
	}

	public void Show()
	{
		gameObject.SetActive(true);
		allTweeners.PlayForward((int)GuiBattleTweenList.CommonCommand.PLAY1, true, true);
		showing = true;
	}
}
