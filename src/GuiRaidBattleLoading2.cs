/*
 * Loading indicator with three tween phases. Show plays tween 100, and Update switches to looping
 * tween 102 when it finishes. Hide plays tween 101 and deactivates the object once it ends.
 * OnDisable stops all tweens and resets the step, so each later call starts fresh.
 */
using Ixrelin;
using UnityEngine;

public class GuiRaidBattleLoading2 : MonoBehaviour
{
	/// <summary>
	/// Applied once in Awake, so changes after that do not reach the label.
	/// </summary>
	public string loadingText = "サーバー同期中...(仮)";
	public UILabel loadingLabel = null;

	private GuiBattleTweenList tweeners;

	public enum Step
	{
		None,
		Show,
		Loop,
		Hide,
	}
	private Step step = Step.None;

	void Awake()
	{
		if ( loadingLabel != null )
		{
			Ixrelin.Gui.Util.SetText( loadingLabel, Ixrelin.Gui.Util.GetGuiText(loadingText) );
		}

		tweeners = new GuiBattleTweenList(this.gameObject);
		step = Step.None;
	}
	
	void Update()
	{
		switch (step)
		{
		case Step.Show:
			// Loop starts only after the intro tween has stopped.
			if (!tweeners.IsPlaying(100))
			{
				Loop();
			}
			break;
		case Step.Loop:
			break;
		case Step.Hide:
			if (!tweeners.IsPlaying(101))
			{
				step = Step.None;
				// Deactivating fires OnDisable, which stops the tweens and keeps step at None.
				this.gameObject.SetActive(false);
			}
			break;
		}
	}
	
	void OnDisable()
	{
		tweeners.StopAll();
		step = Step.None;
	}

	// ローディング表示を表示する
	public void Show()
	{
		this.gameObject.SetActive( true );
		tweeners.PlayForward(100);
		step = Step.Show;
	}

	// ローディング表示をループアニメにする
	public void Loop()
	{
		this.gameObject.SetActive( true );
		tweeners.PlayForward(102);
		step = Step.Loop;
	}

	// ローディング表示を隠す
	public void Hide()
	{
		// The object is activated so the hide tween can play even if it was inactive.
		this.gameObject.SetActive( true );
		tweeners.PlayForward(101);
		step = Step.Hide;
	}

	// 現在のステップを取得する
	public Step CurrentStep
	{
		get{ return step; }
	}
}
