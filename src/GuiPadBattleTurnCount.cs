/*
 * Shows a battle turn counter whose appearance is driven by grouped tween animations and a small
 * state machine. Awake sorts each child tweener into the show, hide or none list by its tween
 * group, and enabling the component replays the none list and restores full scale. Show and Hide
 * activate the object, replay their list from the beginning and set the status. Update then moves
 * Show to Loop, or Hide to None with the component disabled, once no tweener in that list is still
 * enabled.
 */
using UnityEngine;
using System.Collections.Generic;
using Ixrelin.Gui;
using Ixrelin.App;
using AnimationOrTween;
using System;

public class GuiPadBattleTurnCount : MonoBehaviour {
	public enum Status {
		None,
		Show,
		Loop,
		Hide,
	}
	public UILabel titleLabel;
	public UILabel countLabel;

	/// <summary>
	/// Passed to Util.GetGuiText in Awake to set the title label's text.
	/// </summary>
	public string titleText = "あと";
	private int turnCount;
	public int TurnCount {
		get {
			return this.turnCount;
		}
		set {
			// Clamped to 0 to 99, so a value of 120 is displayed as 99 by Show.
			this.turnCount =  Mathf.Clamp (value, 0, 99);
		}
	}
	
	private Status currentStatus;
	public Status CurrentStatus {
		get {
			return this.currentStatus;
		}
	}
	
	private List<UITweener> showTweenerList = new List<UITweener>();
	private List<UITweener> hideTweenerList = new List<UITweener>();
	private List<UITweener> noneTweenerList = new List<UITweener>();

	void Awake() {
		// Inactive children are included; tweeners in other groups are ignored.
		UITweener[] tweeners = this.GetComponentsInChildren<UITweener>(true);
		for (int i = 0; i < tweeners.Length; ++i) {
			switch ((Constants.Action)tweeners[i].tweenGroup) {
			case Constants.Action.Show:
				this.showTweenerList.Add(tweeners[i]);
				break;
			case Constants.Action.Hide:
				this.hideTweenerList.Add(tweeners[i]);
				break;
			case Constants.Action.None:
				this.noneTweenerList.Add(tweeners[i]);
				break;
			default:
				break;
			}
		}
		if (this.titleLabel != null) {
			this.titleLabel.text = Util.GetGuiText(this.titleText).GetText();
		}
	}
	void OnEnable() {
		//none tweener plays at enabled
		for (int i = 0; i < this.noneTweenerList.Count; ++i) {
			UITweener tweener = this.noneTweenerList[i];
			// Tweeners left in reverse are toggled first so the reset and forward play start from
			// their beginning.
			if (tweener.direction == Direction.Reverse) {
				tweener.Toggle();
			}
			tweener.ResetToBeginning();
			tweener.PlayForward();
		}
		this.transform.localScale = Vector3.one;
	}

	void OnDisable() {
		// Zero scale hides the counter whenever the component is disabled, including when Update
		// ends the hide animation.
		this.transform.localScale = Vector3.zero;
	}

	void Update () {
		switch (this.currentStatus) {
		case Status.Show:
		{
			bool completed = true;
			for (int i = 0; i < this.showTweenerList.Count; ++i) {
				// An enabled tweener counts as still playing; with an empty list the status
				// advances on the next frame.
				if (this.showTweenerList[i].enabled) {
					completed = false;
					break;
				}
			}
			if (completed) {
				this.currentStatus = Status.Loop;
			}
			break;
		}
		case Status.Loop:
			//no action
			break;
		case Status.Hide:
		{
			bool completed = true;
			for (int i = 0; i < this.hideTweenerList.Count; ++i) {
				if (this.hideTweenerList[i].enabled) {
					completed = false;
					break;
				}
			}
			if (completed) {
				// Turning the component off fires OnDisable, which scales the counter to zero.
				this.enabled = false;
				this.currentStatus = Status.None;
			}
			break;
		}
		default:
			break;
		}
	}

	public void Show() {
		this.gameObject.SetActive(true);
		this.enabled = true;
		for (int i = 0; i < this.showTweenerList.Count; ++i) {
			UITweener tweener = this.showTweenerList[i];
			if (tweener.direction == Direction.Reverse) {
				tweener.Toggle();
			}
			this.showTweenerList[i].ResetToBeginning();
			this.showTweenerList[i].PlayForward();
		}
		if (this.countLabel != null) {
			// The count text is set only here, so a change to TurnCount while the counter is shown
			// appears at the next Show.
			this.countLabel.text  = this.TurnCount.ToString();
		}
		this.currentStatus = Status.Show;
	}
	
	public void Hide() {
		// The object is activated before the hide tweeners play so the animation runs even if the
		// counter was inactive.
		this.gameObject.SetActive(true);
		this.enabled = true;
		for (int i = 0; i < this.hideTweenerList.Count; ++i) {
			UITweener tweener = this.hideTweenerList[i];
			if (tweener.direction == Direction.Reverse) {
				tweener.Toggle();
			}
			this.hideTweenerList[i].ResetToBeginning();
			this.hideTweenerList[i].PlayForward();
		}
		this.currentStatus = Status.Hide;
	}
}
