using UnityEngine;

/// <summary>
/// "+score" effect beside the battle score: Show sets the added score and replays the show tween;
/// the object deactivates itself once the tween has finished.
/// </summary>
public class GuiBattleScoreUp : MonoBehaviour
{
	public UILabel scoreLabel;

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

	public void Show(int addedScore)
	{
		gameObject.SetActive(true);
		if (scoreLabel != null)
		{
			scoreLabel.text = "+" + addedScore.ToString();
		}
		allTweeners.PlayForward((int)GuiBattleTweenList.CommonCommand.PLAY1, true, true);
		showing = true;
	}
}
