/*
 * Shows one floating battle number built from per-digit sprites, with optional option text labels,
 * a rate label and light effects, and anchors it each frame to a world position. Callers run Init,
 * may then call SetOptionText and SetInfluenceRate, and finish with Show. Show measures the
 * visible parts for GuiAdjustPositionInScreen and enters Wait. Update counts down the delay, then
 * reveals the widget, restarts every child tween and switches to Show. In Show the number counts
 * up, and the popup ends in Hide once all tweens have disabled themselves. LateUpdate runs only in
 * Show; it follows the bound transform and moves the option effects with their labels.
 */
using UnityEngine;
using System.Collections.Generic;
using Ixrelin.Gui;
using Ixrelin.Effect;
using Util = Ixrelin.Gui.Util;

public class GuiBattleDamagePopup : MonoBehaviour {
	public UILabel influenceRateLabel;

	/// <summary>
	/// Digit sprites run from the highest place to the lowest, so the last entry is the ones place;
	/// UpdateDigits and UpdateWidgetRect both walk the list from its end.
	/// </summary>
	public List<GameObject> digitObjects = new List<GameObject>();
	/// <summary>
	/// Indexed by the PopUpValueKind cast to int in Init, so it needs an entry for every kind value
	/// that is passed in.
	/// </summary>
	public List<Color> digitColors = new List<Color>();
	public List<GameObject> optionObjects = new List<GameObject>();
	public float interpTime = 0.5f;
	/// <summary>
	/// Values below this appear at once; values from this one up count up over interpTime seconds.
	/// </summary>
	public int minInterpValue = 10;

	private static string[] digitSpriteNames = new string[] {
		"battle_dmp0", "battle_dmp1", "battle_dmp2", "battle_dmp3", "battle_dmp4",
		"battle_dmp5", "battle_dmp6", "battle_dmp7", "battle_dmp8", "battle_dmp9"
	};

	private float delayTime = 0;
	private int popupValue = 0;
	private float elapsedTime = 0;
	/// <summary>
	/// The value UpdateDigits last drew; -1 forces a redraw after Init.
	/// </summary>
	private int lastValue = -1;
	private Transform bindTransform;
	private Vector3 worldOffset;
	private Vector2 screenOffset;
	/// <summary>
	/// Every UITweener under this object, inactive ones included; the popup counts as finished only
	/// when all of them are disabled.
	/// </summary>
	private List<UITweener> allTweenerList = new List<UITweener>();
	private string influenceSoundName;
	/// <summary>
	/// One slot per option object, sized in Awake; a slot stays null until SetOptionText creates
	/// effect data for that index.
	/// </summary>
	private EffectData[] optionEffectDataList = new EffectData[0];
	private Status status = Status.None;

	public Status CurrentStatus {
		get { return status; }
	}

	public bool IsHide {
		// True while the object is inactive or once the Show phase has ended.
		get { return !gameObject.activeSelf || status == Status.Hide; }
	}

	void Awake() {
		// Collected once here, so tweens added under the object later are not tracked.
		GetComponentsInChildren<UITweener>(true, allTweenerList);
		optionEffectDataList = new EffectData[optionObjects.Count];
	}

	//=========================================================================
	#region Unity
	void Update() {
		switch (status) {
			case Status.Wait: {
				// 表示までのディレイ.
				delayTime -= Ixrelin.App.Api.GetDeltaTime();
				if (delayTime <= 0) {
					UIWidget widget = GetComponent<UIWidget>();
					if (widget != null) {
						widget.alpha = 1f;
					}
					// スケールで小⇒大になるようTweenを動かす.
					for (int i = 0; i < allTweenerList.Count; i++) {
						UITweener tweener = allTweenerList[i];
						tweener.ResetToBeginning();
						tweener.PlayForward();
					}
					// 影響属性表示中なら効果音を鳴らす.
					if (influenceRateLabel != null && influenceRateLabel.alpha > 0 && !string.IsNullOrEmpty(influenceSoundName)) {
						Ixrelin.Gui.Api.PlaySE(influenceSoundName);
					}
					status = Status.Show;
					// Runs the Show branch in the same frame, so the first digits are drawn as
					// soon as the widget becomes visible.
					Update();
				}
				break;
			} //=== case Status.Wait ===
			case Status.Show: {
				int showValue = popupValue;
				// Example: popupValue 200, interpTime 0.5 and 0.1 s elapsed give Ceil(200 * 0.1 /
				// 0.5) = 40; once elapsedTime reaches interpTime, the full value is drawn and this
				// branch is skipped.
				if (showValue >= minInterpValue && interpTime > 0 && elapsedTime < interpTime) {
					elapsedTime += Ixrelin.App.Api.GetDeltaTime();
					if (elapsedTime < interpTime) {
						showValue = (int)Mathf.Ceil((popupValue * elapsedTime) / interpTime);
					}
				}
				// 数値更新.
				UpdateDigits(showValue);

				// Tweenが終了してたらStatus.Hideにする.
				bool isAllTweenFinished = true;
				for (int i = 0; i < allTweenerList.Count; i++) {
					// Tweens disable themselves when they finish, so any enabled one means the
					// popup is still animating.
					if (allTweenerList[i].enabled) {
						isAllTweenFinished = false;
						break;
					}
				}

				if (isAllTweenFinished) {
					// オプションの演出用エフェクトは表示終了時に消す.
					for (int i = 0; i < optionEffectDataList.Length; i++) {
						// Effects live only while the popup shows; clearing the handle keeps it
						// from being destroyed a second time.
						if (optionEffectDataList[i] != null && optionEffectDataList[i].handle != null) {
							Ixrelin.Effect.Api.DestroyEffect(optionEffectDataList[i].handle);
							optionEffectDataList[i].handle = null;
						}
					}
					// 表示非表示切り替え用のWidgetをちゃんと非表示に.
					UIWidget widget = GetComponent<UIWidget>();
					if (widget != null) {
						widget.alpha = 0f;
					}
					status = Status.Hide;
				}
				break;
			} //=== case Status.Show ===
			default: {
				break;
			} //=== default ===
		}
	}

	void LateUpdate() {
		// Following the anchor and moving the effects happen only in Show, so a popup that is
		// still in its delay or has finished stays where it is.
		if(status != Status.Show) return;

		//表示ステータスが「Show」の時に処理

		// 表示座標を更新する.
		Vector3 pos = Vector3.zero;
		// Without a bound transform, the anchor is worldOffset from the origin; the position is
		// left unchanged when GetWorldGuiPos returns false.
		if (Util.GetWorldGuiPos(out pos, ((bindTransform != null) ? bindTransform.position : Vector3.zero) + worldOffset, screenOffset)) {
			transform.position = pos;
		}
		UpdateEffects();

	}

	void UpdateDigits(int value) {
		// Skipping an unchanged value avoids rewriting the sprites every frame after the count-up
		// ends.
		if (lastValue == value) {
			return;
		}

		int valueWork = 1;
		for (int i = 0; i < digitObjects.Count; i++) {
			int targetIndex = digitObjects.Count - 1 - i;
			// A null slot is skipped before valueWork grows, so it takes no place value and the
			// next object gets this place.
			if (digitObjects[targetIndex] == null) continue;

			// 指定の桁の数値を抽出する.
			int targetValue = (value / valueWork) % 10;
			valueWork *= 10;

			UISprite sprite = digitObjects[targetIndex].GetComponent<UISprite>();
			if (sprite != null) {
				// 上からの桁にがあって、下の桁の数値が0の場合は非表示にしつつスルー.
				if (i == 0 || (targetValue > 0 || popupValue >= valueWork)) {
					sprite.spriteName = digitSpriteNames[targetValue];
					sprite.alpha = 1f;
				}
			}
		}

		lastValue = value;
	}

	void UpdateEffects() {
		for (int i = 0; i < optionEffectDataList.Length; i++) {
			// optionObjects and optionEffectDataList have the same length, so each label's effect
			// follows that label's current world position plus its stored corner offset.
			UILabel label = optionObjects[i].GetComponent<UILabel>();
			if (label.enabled && optionEffectDataList[i] != null) {
				Vector3 pos = optionObjects[i].transform.position;
				Ixrelin.Effect.Api.SetEffectMatrix(optionEffectDataList[i].handle, pos + optionEffectDataList[i].offset, Quaternion.identity, Vector3.one);
			}
		}
	}

	void OnPositionAdjusted() {
		// Registered in UpdateWidgetRect as the onPositionAdjusted callback of
		// GuiAdjustPositionInScreen; it realigns the effects with their labels.
		UpdateEffects();
	}
	#endregion

	//=========================================================================
	#region Public.
	public void Init(
		Transform bindTransform,
		Vector3 worldOffset,
		Vector2 screenOffset,
		Ixrelin.Gui.Constants.PopUpValueKind kind,
		int value,
		float delay
	) {
		this.bindTransform = bindTransform;
		this.worldOffset = worldOffset;
		this.screenOffset = screenOffset;

		// 透明化しておく（表示時にちゃんとWindigetなどを表示する）.
		UIWidget widget = GetComponent<UIWidget>();
		if (widget != null) {
			widget.alpha = 0;
		}

		this.popupValue = value;
		this.elapsedTime = 0;
		// Resetting lastValue makes UpdateDigits redraw even when the new value equals the
		// previous popup's.
		this.lastValue = -1;

		// 色を初期化しつつ透明化して表示しない.
		for (int i = 0; i < digitObjects.Count; i++) {
			UISprite sprite = digitObjects[i].GetComponent<UISprite>();
			if (sprite != null) {
				// Every digit takes the colour for this kind and starts at alpha 0, so
				// UpdateDigits decides which places become visible.
				sprite.color = digitColors[(int)kind];
				sprite.alpha = 0;
			}
		}
		//オプションの表示色を透明化して、表示しない
		for (int i = 0; i < optionObjects.Count; i++) {
			UILabel label = optionObjects[i].GetComponent<UILabel>();
			if (label != null) {
				label.alpha = 0;
			}
		}

		if (influenceRateLabel != null) {
			influenceRateLabel.alpha = 0;
		}

		// The delay counts down only in Wait, which begins when Show is called.
		delayTime = delay;
		status = Status.Init;
	}

	public int MaxOptionText {
		get {
			if(optionObjects == null) return 0;

			return optionObjects.Count;
		}
	}

	public void SetOptionText(int index, string text, Color color, Color outline) {
		SetOptionText(index, text, color, outline, Color.white, Color.white);
	}

	/// <summary>
	/// Equal gradient colours turn the gradient off; the shorter overload passes white for both, so
	/// it never applies one.
	/// </summary>
	public void SetOptionText(int index, string text, Color color, Color outline, Color gradientBottom, Color gradientTop) {
		UILabel label = optionObjects[index].GetComponent<UILabel>();
		Util.SetText(label, Util.GetGuiText(text), true);
		label.color = color;
		label.enabled = true;
		label.effectStyle = UILabel.Effect.Outline;
		label.effectColor = outline;
		if (gradientBottom != gradientTop) {
			label.applyGradient = true;
			label.gradientBottom = gradientBottom;
			label.gradientTop = gradientTop;
		} else {
			label.applyGradient = false;
		}

		//エフェクト設定
		Vector3 pos = label.transform.position;
		Vector3 offset;
		// MultiplyVector applies the label's rotation and scale but not its position, which gives
		// the world-space step from the label's pivot to half its printed width left and half its
		// height up. The stored offset lets UpdateEffects keep the light at that corner as the
		// label moves.
		offset = label.transform.localToWorldMatrix.MultiplyVector(new Vector3(-label.printedSize.x * 0.5f, label.printedSize.y * 0.5f, 0));
		if (optionEffectDataList[index] == null) {
			optionEffectDataList[index] = new EffectData();
		}
		optionEffectDataList[index].handle = Ixrelin.Effect.Api.CreateMenuEffectFromWorldPos(Ixrelin.Effect.Constants.MenuEffectResident.m_light_001, pos + offset);
		optionEffectDataList[index].offset = offset;
	}

	/// <summary>
	/// Example: percent 150 gives "x150%". Assigning the colour also sets the label's alpha, which
	/// Update checks before playing the sound; the label stays hidden after Init until this is
	/// called with a visible colour.
	/// </summary>
	public void SetInfluenceRate(int percent, Color color, string sound) {
		System.Text.StringBuilder sb = new System.Text.StringBuilder();
		sb.Append("x");
		sb.Append(percent);
		sb.Append("%");

		influenceRateLabel.text = sb.ToString();
		influenceRateLabel.color = color;
		influenceSoundName = sound;
	}

	public void Show() {
		// Measures before activating, using the popupValue already set by Init, because the set of
		// measured places depends on it.
		UpdateWidgetRect();
		gameObject.SetActive(true);
		status = Status.Wait;
	}
	#endregion

	//=========================================================================
	#region Private
	void UpdateWidgetRect() {
		Rect screenRect = new Rect();
		// first records whether screenRect has been seeded from a bounds yet; later bounds widen
		// it.
		bool first = false;

		// 数値Widget.
		int digit = 0;
		int targetIndex = digitObjects.Count - 1;
		int targetValue = 1;
		while(digit < digitObjects.Count) {
			// The ones place is always measured, and higher places only while popupValue reaches
			// them; for 42 the loop measures the ones and tens, then stops at 100.
			if(digit != 0 && popupValue < targetValue) {
				break;
			}
			// Each digit object measured here needs a UISprite; its bounds are in this transform's
			// local space.
			Bounds bounds = digitObjects[targetIndex].GetComponent<UISprite>().CalculateBounds(transform);
			if(first) {
				if(bounds.min.x < screenRect.xMin) {
					screenRect.xMin = bounds.min.x;
				}
				else if(bounds.max.x > screenRect.xMax) {
					screenRect.xMax = bounds.max.x;
				}
				if(bounds.min.y < screenRect.yMin) {
					screenRect.yMin = bounds.min.y;
				}
				else if(bounds.max.y > screenRect.yMax) {
					screenRect.yMax = bounds.max.y;
				}
			}
			else {
				screenRect.size = bounds.size;
				screenRect.center = bounds.center;
				first = true;
			}
			digit++;
			targetIndex--;
			targetValue *= 10;
		}

		// テキストWidget.
		for(int i=0; i<optionObjects.Count; i++) {
			UILabel label = optionObjects[i].GetComponent<UILabel>();
			// Stops at the first label whose colour alpha is zero, as Init leaves it unless
			// SetOptionText gave it a visible colour, so labels after such a gap are not measured.
			if(label.color.a == 0) {
				break;
			}
			// たまにLocalなCalculateBoundsの数値がおかしい時があるので、
			// ちょっと微妙だけどCalculateBoundsではなくprintedSizeを使う.
			Bounds bounds = label.CalculateBounds(transform);
			bounds.size = label.printedSize;
			if(first) {
				if(bounds.min.x < screenRect.xMin) {
					screenRect.xMin = bounds.min.x;
				}
				else if(bounds.max.x > screenRect.xMax) {
					screenRect.xMax = bounds.max.x;
				}
				if(bounds.min.y < screenRect.yMin) {
					screenRect.yMin = bounds.min.y;
				}
				else if(bounds.max.y > screenRect.yMax) {
					screenRect.yMax = bounds.max.y;
				}
			}
			else {
				screenRect.size = bounds.size;
				screenRect.center = bounds.center;
				first = true;
			}
		}

		// The popup needs a GuiAdjustPositionInScreen component, which gets the merged centre and
		// size and has OnPositionAdjusted as its callback.
		GuiAdjustPositionInScreen adjust = GetComponent<GuiAdjustPositionInScreen>();
		adjust.WidgetCenter = screenRect.center;
		adjust.WidgetSize = screenRect.size;
		adjust.onPositionAdjusted = OnPositionAdjusted;
	}
	#endregion

	//=========================================================================
	#region Types.
	private class EffectData {
		/// <summary>
		/// Null once the effect has been destroyed at the end of Show.
		/// </summary>
		public Ixrelin.Effect.Api.EffectHandle handle = null;
		public Vector3 offset = Vector3.zero;
	}

	/// <summary>
	/// None until Init, Init until Show, Wait during the delay, Show while animating and Hide when
	/// done.
	/// </summary>
	public enum Status {
		None,
		Init,
		Wait,
		Show,
		Hide,
	}
	#endregion
}
