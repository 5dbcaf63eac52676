/*
 * Shows a turn-end title whose text is chosen from titleTextList by the Type passed to Show. It
 * then animates the title through three tween groups in order, driven from Update: group 100 while
 * the step is Show, 102 while it is Loop, and 101 while it is Hide. Each group starts only after
 * every tweener of the previous group has disabled itself. Hide shrinks the object to zero scale.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Ixrelin.Gui;

public class GuiRaidBattleTurnEndTitle : MonoBehaviour
{
	private GuiRaidBattleTurnEndTitle.Step step;

	public UILabel titleLabel;

	public UITweener[] tweeners;

	public List<string> titleTextList = new List<string>();

	private void Awake() {
		// Passing true also collects tweeners on inactive children, so their groups can still be
		// started later.
		this.tweeners = base.gameObject.GetComponentsInChildren<UITweener>(true);
	}

	public void Hide() {
		this.step = Step.Hide;
		base.transform.localScale = Vector3.zero;
	}

	private bool IsPlayingTweeners(int group) {
		if (this.tweeners != null) {
			for (int num = 0; num < this.tweeners.Length; num++) {
				// A group counts as playing while any of its tweeners is still enabled, so it is
				// finished only once all of them are disabled.
				if (this.tweeners[num].tweenGroup == group && this.tweeners[num].enabled) {
					return true;
				}
			}
		}
		return false;
	}

	private void PlayTweeners(int group) {
		if (this.tweeners != null) {
			for (int num = 0; num < this.tweeners.Length; num++) {
				UITweener uITweener = this.tweeners[num];
				if (uITweener.tweenGroup == group) {
					uITweener.ResetToBeginning();
					uITweener.tweenFactor = 0f;
					uITweener.PlayForward();
				} else {
					// Tweeners of other groups are stopped here, so they cannot keep their own
					// group counted as playing.
					uITweener.enabled = false;
				}
			}
		}
	}

	public void Show(GuiRaidBattleTurnEndTitle.Type type) {
		base.gameObject.SetActive(true);
		base.transform.localScale = Vector3.one;
		if (this.titleLabel != null) {
			// The Type value is used as a list index, so titleTextList needs one entry per Type in
			// declaration order: ActionFinished 0, TimeOver 1, Pass 2.
			Util.SetText(this.titleLabel, Util.GetGuiText(this.titleTextList[(int)type]), true);
		}
		this.PlayTweeners(100);
		this.step = Step.Show;
	}

	private void Update() {
		switch (this.step) {
		case Step.Show:
			if (!this.IsPlayingTweeners(100)) {
				this.PlayTweeners(102);
				this.step = Step.Loop;
			}
			break;
		case Step.Loop:
			if (!this.IsPlayingTweeners(102)) {
				this.PlayTweeners(101);
				this.step = Step.Hide;
			}
			break;
		case Step.Hide:
			if (!this.IsPlayingTweeners(101)) {
				this.Hide();
			}
			break;
		}
	}

	private enum Step
	{
		None,
		Show,
		Loop,
		Hide
	}

	public enum Type
	{
		ActionFinished,
		TimeOver,
		Pass
	}
}
