/*
 * Shows a battle combo counter that plays grouped tween animations and steps through a small state
 * machine. Awake sorts each child tweener into the show, hide or none list by its tween group, and
 * enabling the component replays the none list and restarts the colour cycle. Show and Hide
 * activate the object, replay their list from the beginning and set the status. Update then moves
 * Show to Loop, or Hide to None with the component disabled, once no tweener in that list is still
 * enabled. Each frame the title, count and rate labels share one colour from a fixed eight-colour
 * cycle.
 */
using UnityEngine;
using System.Collections.Generic;
using Ixrelin.Gui;
using Ixrelin.App;
using AnimationOrTween;
using System;

public class GuiPadBattleComboCount : MonoBehaviour {
	public enum Status {
		None,
		Show,
		Loop,
		Hide,
	}
	public UILabel comboTitleLabel;
	public UILabel comboCountLabel;
	public UILabel comboRateLabel;

	public string comboTitleText = "Combo";

	/// <summary>
	/// Seconds each colour is held before UpdateLabelColor moves to the next one.
	/// </summary>
	public float comboDuration = 0.33f;

	private int   comboCount;
	private float comboRate;

	public int ComboCount {
		get {
			return this.comboCount;
		}
		set {
			// Out-of-range values are clamped, so 150 is stored as 99 and -3 as 0.
			this.comboCount =  Mathf.Clamp (value, 0, 99);
		}
	}
	
	public float ComboRate {
		get {
			return this.comboRate;
		}
		set {
			// Negative rates are stored as 0; Show displays the rate only when it is above 1.
			this.comboRate =  Mathf.Max (value, 0.0f);
		}
	}
	private float comboElapsed;
	private Color[]   comboColorList = new Color[]{Color.red, Color.green, Color.yellow, Color.blue, Color.magenta, Color.cyan, Color.white, Color.black};
	private int       comboColorIndex;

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
		// Passing true includes tweeners on inactive children; tweeners whose group matches none
		// of the three actions go into no list.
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
		if (this.comboTitleLabel != null) {
			this.comboTitleLabel.text = Util.GetGuiText(this.comboTitleText).GetText();
		}
	}
	void OnEnable() {
		//none tweener plays at enabled
		for (int i = 0; i < this.noneTweenerList.Count; ++i) {
			UITweener tweener = this.noneTweenerList[i];
			// A tweener left in reverse is toggled first so the reset and forward play start from
			// its beginning.
			if (tweener.direction == Direction.Reverse) {
				tweener.Toggle();
			}
			tweener.ResetToBeginning();
			tweener.PlayForward();
		}
		// Starting elapsed at the full duration with index -1 makes the UpdateLabelColor call
		// below advance at once to index 0, so the labels turn red immediately.
		this.comboElapsed = this.comboDuration;
		this.comboColorIndex = -1;
		this.UpdateLabelColor();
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
				// An enabled tweener counts as still playing; an empty list counts as completed on
				// the first frame.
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
		// Runs in every state while the component is enabled, so the colours keep cycling through
		// show, loop and hide.
		this.UpdateLabelColor();
	}

	public void Show() {
		// When the component was off, this runs OnEnable first, which restarts the none tweeners
		// and the colour cycle before the show tweeners start.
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
		if (this.comboTitleLabel != null) {
			// A zero combo hides the title and count; a rate of 1 or less hides the rate, and 1.5
			// is shown as x1.50.
			this.comboTitleLabel.enabled = (this.ComboCount > 0);
		}
		if (this.comboCountLabel != null) {
			this.comboCountLabel.enabled = (this.ComboCount > 0);
			if (this.comboCountLabel.enabled) {
				this.comboCountLabel.text  = this.ComboCount.ToString();
			}
		}
		if (this.comboRateLabel != null) {
			this.comboRateLabel.enabled = (this.ComboRate > 1.0f);
			if (this.comboRateLabel.enabled) {
				this.comboRateLabel.text  = "x" + this.ComboRate.ToString("F2");
			}
		}
		this.currentStatus = Status.Show;
	}
	
	public void Hide() {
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
	private void UpdateLabelColor() {
		float deltaTime = Ixrelin.App.Api.GetDeltaTime();
		this.comboElapsed += deltaTime;
		if (this.comboElapsed >= this.comboDuration) {
			// The index wraps after the eighth colour, so 7 becomes 0; resetting elapsed to zero
			// drops any time past the duration.
			this.comboColorIndex = (this.comboColorIndex + 1) % this.comboColorList.Length;
			this.comboElapsed = 0.0f;
		}
		Color color = this.comboColorList[this.comboColorIndex];
		if (this.comboTitleLabel != null) {
			this.comboTitleLabel.color = color;
		}
		if (this.comboCountLabel != null) {
			this.comboCountLabel.color = color;
		}
		if (this.comboRateLabel != null) {
			this.comboRateLabel.color = color;
		}
	}
}
