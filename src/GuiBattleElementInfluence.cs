/*
 * Runs a panel that lists element influences, with one icon, rate label and turn label per
 * InfluenceUI entry. Setting CurrentStatus to Show or Hide restarts this object's tweens of the
 * matching group. Update then moves to ShowLoop or HideLoop once all of those tweens have disabled
 * themselves. SetInfluenceRate and SetInfluenceTurn fill one entry by index and do not depend on
 * the status.
 */
using UnityEngine;
using System.Collections.Generic;
using Ixrelin.Battle;
using Ixrelin.Gui;

/// <summary>
/// 影響属性パネル.
/// </summary>
public class GuiBattleElementInfluence : MonoBehaviour {
	public enum Status {
		None,
		Show,
		ShowLoop,
		Hide,
		HideLoop,
	}

	[System.Serializable]
	public class InfluenceUI {
		public UISprite elementSprite;
		public UILabel rateLabel;
		public UILabel turnLabel;
	}

	private const int ElementCircleEffectBase = 2;

	public List<InfluenceUI> influenceUIList = new List<InfluenceUI>();
	public UILabel nextLabel;
	public string changeSoundName = "system_se_eleinfluence";
	public string nextLabelText = "$bt_info_31";
	private List<UITweener> showTweenList = new List<UITweener>();
	private List<UITweener> hideTweenList = new List<UITweener>();

	private Status currentStatus = Status.None;
	public Status CurrentStatus {
		get { return currentStatus; }
		set {
			// Setting the same status again is ignored, so Show while already showing does not
			// restart the tweens.
			if (currentStatus == value) {
				return;
			}
			currentStatus = value;

			switch (currentStatus) {
				case Status.Show: {
					// Show.
					for (int i = 0; i < showTweenList.Count; i++) {
						showTweenList[i].ResetToBeginning();
						showTweenList[i].PlayForward();
					}
					break;
				} //=== case Status.Show ===
				case Status.ShowLoop: {
					break;
				} //=== case Status.Loop ===
				case Status.Hide: {
					// Hide.
					for (int i = 0; i < hideTweenList.Count; i++) {
						hideTweenList[i].ResetToBeginning();
						hideTweenList[i].PlayForward();
					}
					break;
				} case Status.HideLoop: {
					break;
				}
			}
		}
	}

	void Awake() {
		UIWidget[] widgets = GetComponentsInChildren<UIWidget>(true);
		float minWidth = float.MaxValue;
		float maxWidth = float.MinValue;
		foreach (UIWidget widget in widgets) {
			Bounds bounds = widget.CalculateBounds(transform);
			if (bounds.max.x > maxWidth) {
				maxWidth = bounds.max.x;
			}
			if (bounds.min.x < minWidth) {
				minWidth = bounds.min.x;
			}
		}

		// Only tweens on this object itself are grouped, with tweenGroup read as an Action; tweens
		// of other groups land in neither list and are never started here.
		foreach (UITweener tween in GetComponents<UITweener>()) {
			switch ((Ixrelin.Gui.Constants.Action)tween.tweenGroup) {
				case Ixrelin.Gui.Constants.Action.Show: showTweenList.Add(tween); break;
				case Ixrelin.Gui.Constants.Action.Hide: hideTweenList.Add(tween); break;
			}
		}
		if (nextLabel != null) {
			// The text is resolved once, from the nextLabelText value present at Awake.
			nextLabel.text = Util.GetGuiText(nextLabelText).GetText();
		}
	}

	void Update() {
		switch (currentStatus) {
			case Status.Show: {
				// 終わったら移行.
				bool finished = true;
				// An empty list counts as finished, so the status moves on in the next frame.
				for (int i = 0; i < showTweenList.Count; i++) {
					if (showTweenList[i].enabled) {
						finished = false;
						break;
					}
				}
				if (finished) {
					CurrentStatus = Status.ShowLoop;
				}
				break;
			} //=== case Status.Show ===
			case Status.ShowLoop: {
				break;
			} //=== case Status.Loop ===
			case Status.Hide: {
				// 終わったら移行.
				bool finished = true;
				for (int i = 0; i < hideTweenList.Count; i++) {
					if (hideTweenList[i].enabled) {
						finished = false;
						break;
					}
				}
				if (finished) {
					CurrentStatus = Status.HideLoop;
				}
				break;
			} //=== case Status.Hide ===
			case Status.HideLoop: {
				break;
			} //=== case Status.Loop ===
			default: {
				break;
			}
		}
	}

	/// <summary>
	/// 属性アイコンとパーセント数値をセットする.
	/// </summary>
	public void SetInfluenceRate(int index, ElementAttributeType element, int percent, Color color) {
		// アイコンセット.

		UISprite sprite = influenceUIList[index].elementSprite;
		if (sprite != null) {
			sprite.spriteName = GuiBattleMenu.GetElementIconName(element);
			//エフェクト生成と効果音を、一番外側に来た時＝次の影響属性になる時に再生する
			if (index == 0) {
				Ixrelin.Effect.Api.CreateMenuEffect( (Ixrelin.Effect.Constants.MenuEffectResident)(ElementCircleEffectBase + (int)element), sprite.gameObject );
				Ixrelin.Gui.Api.PlaySE(changeSoundName);
			}
		}
		// 数値セット.
		UILabel label = influenceUIList[index].rateLabel;
		if (label != null) {

			// Example: percent 120 gives "x120%".
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			sb.Append("x");
			sb.Append(percent);
			sb.Append("%");
			label.text = sb.ToString();
			label.color = color;
		}
	}

	/// <summary>
	/// 属性アイコンのターン数をセットする.
	/// </summary>
	public void SetInfluenceTurn(int index, int turn) {
		UILabel label = influenceUIList[index].turnLabel;
		if(label != null) {
			// turn is shown as a plain number, and the scale tween restarts on every call, even
			// when the turn is unchanged.
			label.text = turn.ToString();
			// ターンが変更されてると分かるようにアニメションする.
			TweenScale tween = label.GetComponent<TweenScale>();
			if(tween != null) {
				tween.ResetToBeginning();
				tween.PlayForward();
			}
		}
	}
}
