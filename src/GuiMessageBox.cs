/*
 * Shows a modal message box with buttons and reports which button the user chose. CreateInstance
 * picks the resource pack and prefab and passes the Param through a CreateInstanceArg, which Init
 * receives and keeps. OnUpdateProduct then runs one state per frame. The Init state reads the
 * labels and sprites from the prefab, appends the answer texts to the description, and grows the
 * window, clip region and scroll bar to fit. It also creates one button control per answer. Later
 * states wait for the show to finish, attach click delegates, wait for a choice, and then wait for
 * the hide. Clicks and the Android back button both go through _OnClickButton, which plays a
 * sound, hides the box if auto-close is set, and stores the index that GetResult returns.
 */
using UnityEngine;

using Ixrelin.Gui;
using Ixrelin.Common;
using System.Collections.Generic;
using System.Runtime.InteropServices;

public class GuiMessageBox : GuiProduct
{
	public enum Skin
	{
		SystemMenu,
		Default,
		RaidBattle,
		// The resident pack's skin, which Default already takes (see GetPack).
		Resident = Default,
	}

	/// <summary>
	/// Only SystemMenu and RaidBattle have their own packs; Default, and Resident because it has
	/// the same value, fall through to ResidentPack.
	/// </summary>
	public static GuiManager.ResourcePack GetPack(Skin skin)
	{
		switch (skin) {
			case Skin.SystemMenu: return GuiManager.ResourcePack.SystemMenuPack;
			case Skin.RaidBattle: return GuiManager.ResourcePack.RaidBattlePack;
		}

		return GuiManager.ResourcePack.ResidentPack;
	}

	/// <summary>
	/// Values start at 1 because Init passes the kind as an integer index into the sys_answer text.
	/// FromText is the exception: it appends no answer text.
	/// </summary>
	public enum Buttons
	{
		OK = 1,
		OKCancel,
		YesNoCancel,
		YesNo,
		RetryCancel,
		Retry,
		FromText,
		PurchaseCancel,
	}

	/// <summary>
	/// The answer as CheckMessageBox and GetResult give it: the index of the chosen button, or -1
	/// while none has been chosen.
	/// </summary>
	public enum Result
	{
		NoResponse = -1,
		OK = 0,
		Cancel = 1,
	}

	/// <summary>
	/// GetResult's value before any button has been chosen.
	/// </summary>
	public static class ResultId
	{
		public const int Unchoiced = -1;
	}


	/// <summary>
	/// Settings copied into the box once, in Init. The parameterless constructor leaves m_SortId at
	/// SortId.Default, while the other constructor defaults it to SortId.MessageBox.
	/// </summary>
	public class Param
	{
		public Buttons m_ButtonKind = Buttons.OK;
		public string m_strTitleTextId = "";
		public string m_strTextId = "";
		public Skin m_Skin = Skin.Default;
		public Constants.SortId m_SortId = Constants.SortId.Default;
		public bool m_bShowBlackBack;
		/// <summary>
		/// When true, a click hides the box and GetResult waits for End; when false, the box stays
		/// open and GetResult returns the last click at once.
		/// </summary>
		public bool m_bSelectAutoClose = true;
		public Constants.SoundEffectKind[] m_ButtonClickSEs;

		/// <summary>
		/// -1 for m_FontSize keeps the prefab's font size. -1 for m_BackButtonCancelIndex lets the
		/// back button fall back to the rules in OnAndroidBackButtonClick.
		/// </summary>
		public int m_FontSize = -1;
		public int m_BackButtonCancelIndex = -1;

		/// <summary>
		/// When set, SetupButtons publishes the buttons' objects in
		/// UICamera.GuiMessageBoxButtonObjList.
		/// </summary>
		public bool m_bErrorMessage;

		/// <summary>
		/// Added to the box's local position once, in the Init state.
		/// </summary>
		public Vector3 m_WindowOffset = Vector3.zero;

		public Constants.SoundEffectKind m_WindowInSE = Constants.SoundEffectKind.system_se_window_in;

		public Param()
		{
		}

		public Param(
			Buttons buttonKind,
			string strTitleTextId,
			string strTextId,
			[Optional][DefaultParameterValue(Skin.Default)] Skin skin,
			Constants.SortId sortId = Constants.SortId.MessageBox,
			bool bShowBlackBack = false,
			Constants.SoundEffectKind[] buttonClickSEs = null)
		{
			m_ButtonKind = buttonKind;
			m_strTitleTextId = strTitleTextId;
			m_strTextId = strTextId;
			m_Skin = skin;
			m_SortId = sortId;
			m_bShowBlackBack = bShowBlackBack;
			m_ButtonClickSEs = buttonClickSEs;
		}
	}

	/// <summary>
	/// Five entries, one per click handler (OnClickButton_0 to OnClickButton_4). Index 0 is the
	/// decision sound and the rest are cancel sounds, so if this is passed as m_ButtonClickSEs for
	/// FromText, the back button's search picks index 1.
	/// </summary>
	public static readonly Constants.SoundEffectKind[] DefaultFromTextButtonSE = new Constants.SoundEffectKind[]
	{
		Constants.SoundEffectKind.system_se_decision_01,
		Constants.SoundEffectKind.system_se_cancel_01,
		Constants.SoundEffectKind.system_se_cancel_01,
		Constants.SoundEffectKind.system_se_cancel_01,
		Constants.SoundEffectKind.system_se_cancel_01,
	};


	/// <summary>
	/// Carries the Param from CreateInstance to Init; the base only receives the sort id.
	/// </summary>
	private class CreateInstanceArg : Ixrelin.Gui.Api.CreateInstanceArg
	{
		public CreateInstanceArg(Param param)
			: base(param.m_SortId)
		{
			m_Param = param;
		}

		public Param m_Param;
	}

	//! ウィボタン付きメッセージボックスを生成.
	public static Ixrelin.Gui.Api.GuiHandle CreateInstance(Param param)
	{
		// Must run before the arg is built, because the CreateInstanceArg constructor reads
		// m_SortId.
		if (param.m_bShowBlackBack) {
			param.m_SortId = Constants.SortId.MessageBoxError;
		}

		var arg = new CreateInstanceArg(param);
		var AssetBundleMgrInfo = Ixrelin.Gui.Api.GetResource(GuiManager.ResourcePack.ResidentPack);
		// If the resident pack resource is null, the caller's Param is switched to the SystemMenu
		// skin. This changes both the pack and the button prefab chosen later.
		if (AssetBundleMgrInfo == null) {
			param.m_Skin = Skin.SystemMenu;
		}

		// Only SystemMenu loads from SystemMenuPack; RaidBattle and Default both load from
		// ResidentPack. Every switch arm below picks the same prefab name.
		GuiManager.ResourcePack filePath = (param.m_Skin == Skin.SystemMenu)
			? GuiManager.ResourcePack.SystemMenuPack
			: GuiManager.ResourcePack.ResidentPack;
		string prefabName;
		switch (param.m_Skin) {
			case Skin.SystemMenu: prefabName = GuiManager.SystemMenuResource.g_MessageBox.ToString(); break;
			case Skin.RaidBattle: prefabName = GuiManager.SystemMenuResource.g_MessageBox.ToString(); break;
			case Skin.Default:
			default: prefabName = GuiManager.SystemMenuResource.g_MessageBox.ToString(); break;
		}

		// The id is the prefab name, a colon and the hash of the text id, so two boxes with the
		// same text id get the same instance id.
		string instanceId = prefabName + ":" + param.m_strTextId.GetHashCode();

		// Makes the created object carry this component, whose Init later receives this same arg.
		arg.m_AddComponentType = typeof(GuiMessageBox);
		Ixrelin.Gui.Api.CreateInstance(filePath, prefabName, instanceId, arg);

		return arg.Handle;
	}

	public override void Init(Ixrelin.Gui.Api.CreateInstanceArg tag)
	{
		// Init expects the private CreateInstanceArg built by CreateInstance; any other type makes
		// arg null, and the next line then dereferences it.
		var arg = tag as CreateInstanceArg;
		base.Init(arg);

		m_Param = arg.m_Param;

		m_bIsCanFocus = true;
	}

	/// <summary>
	/// With auto-close, this returns -1 until the status reaches End. For example, tapping Cancel
	/// on OKCancel stores 1 and enters WaitHide; this keeps returning -1 until the hide loop
	/// finishes, then returns 1. Without auto-close, it returns m_iSelectAnswer directly: -1 before
	/// any click or after ClearAnswer.
	/// </summary>
	public int GetResult()
	{
		return m_Param.m_bSelectAutoClose
			? (m_Status == Status.End)
				? m_iSelectAnswer
				: -1
			: m_iSelectAnswer;
	}

	/// <summary>
	/// Gives names like __Button_0 that are used both to create and to look up each button; index i
	/// also selects the handler OnClickButton_i.
	/// </summary>
	string _GetButtonName(int idx)
	{
		return BaseButtonName + idx;
	}

	protected override void OnStartProduct()
	{
		base.OnStartProduct();
	}

	/// <summary>
	/// The base update runs first, then one step of the state machine. A state either advances
	/// m_Status or returns and is checked again next frame.
	/// </summary>
	protected override void OnUpdateProduct()
	{
		base.OnUpdateProduct();

		switch (m_Status) {
			case Status.Init: {
					Transform tr = null;

					// 自分を移動
					gameObject.transform.localPosition += m_Param.m_WindowOffset;

					m_TitleLabel = Util.GetComponent<UILabel>(gameObject, LABEL_TITLE_NAME);
					m_DescLabel = Util.GetComponent<UILabel>(gameObject, LABEL_DESC_NAME);
					m_Window = Util.GetComponent<UISprite>(gameObject, WINDOW_NAME);
					m_WindowInner = Util.GetComponent<UISprite>(gameObject, WINDOW_INNER_NAME);
					// The same SubPanel object provides both the clip panel and the scroll view.
					m_SubPanel = Util.GetComponent<UIPanel>(gameObject, "SubPanel");
					m_ScrollView = Util.GetComponent<UIScrollView>(gameObject, "SubPanel");
					m_ScrollBar = Util.GetComponent<UIScrollBar>(gameObject, "Scroll Bar");
					m_SpriteLine = Util.GetComponent<UISprite>(gameObject, "Sprite_Line");
					// Same lookup as m_WindowInner; it is the inner sprite that grows with the
					// text below.
					m_SlicedSprite = Util.GetComponent<UISprite>(gameObject, WINDOW_INNER_NAME);
					GameObject windowSkinGameObject = Util.FindAllChildrenGameObject(gameObject, "g_WindowMenu");
					m_WindowSkin = new WindowSkin(windowSkinGameObject);
					var backgroundSprite = Util.GetComponent<UISprite>(gameObject, "Sprite_Black", true);
					// The black background sprite is optional in the prefab; when present, it
					// shows only if m_bShowBlackBack is set.
					if (backgroundSprite != null) {
						backgroundSprite.enabled = m_Param.m_bShowBlackBack;
					}

					Util.SetupLabel(m_TitleLabel);
					Util.SetupLabel(m_DescLabel);
					if (m_DescLabel) {
						m_DescLabel.GuiSpriteScale = 2.0f;
					}

					// The base button serves only as a hidden position template; each created
					// button starts from its local position.
					tr = Util.FindAllChildren(gameObject, BUTTON_CONTROL_NAME);
					if (tr != null) {
						m_BaseButton = tr.gameObject;
						m_BaseButton.SetActive(false);
					}

					m_TitleText = new GuiText(m_Param.m_strTitleTextId);
					m_DescText = new GuiText(m_Param.m_strTextId);

					// 選択肢
					var desttext = (m_Param.m_ButtonKind == Buttons.FromText)
						? new GuiText("")
						: Util.GetGuiText(Constants.TextKind.sys_answer, (int)m_Param.m_ButtonKind);

					// テキスト
					string msg = m_DescText.GetText();
					// Answers are joined to the description after a bar. The rebuilt GuiText then
					// supplies NumAnswer, AnswerArray and the display text, so this step must come
					// before any button count is read.
					if (desttext.HaveText()) {
						msg += "|" + desttext.GetText();
					}
					m_DescText = new GuiText(msg);

					if (m_DescLabel && m_Param.m_FontSize != -1) {
						m_DescLabel.fontSize = m_Param.m_FontSize;
					}

					Util.SetText(m_TitleLabel, Util.GetGuiText(m_TitleText.GetText()), true);
					Util.SetText(m_DescLabel, Util.GetGuiText(m_DescText.GetDisplayText()), true);

					// ボタンのUI数から W と H の増加を計算
					float iAddHeight = 0.0f;

					// All the resizing below runs only when the window sprite was found.
					if (m_Window != null) {

						var ScreenSize = Util.GetScreenSize();

						float iAddInputObjHeight = 0.0f;

						float uiWindowPosX = 0.0f;
						var p = m_Window.transform.position;
						var pos = Util.NGuiToScreenPos(new Vector2(uiWindowPosX, p.y));

						float ugWindowPosTopY = pos.y + m_Window.height;
						// The room left above the window: screen height minus the window's screen
						// top minus the 64-pixel margin. It caps the total growth.
						float screenPosTopY = ScreenSize.y - GuiMessageBox.MAX_WINDOW_HEIGHT_MARGIN - ugWindowPosTopY;
						float m_fAddButtonHeight = 0.0f;
						int iAddTextHeight = 0;

						// ウィンドウ
						m_Window.keepAspectRatio = UIWidget.AspectRatioSource.Free;

						// テキストサイズを見て、はみ出るか
						if (m_DescLabel) {
							// LabelHeight is 0, so the text growth is the label height minus the
							// view height, floored at 0, plus one line of font size. For example,
							// a label of 300, a view of 200 and font size 40 give 100 + 40 = 140.
							float LabelHeight = 0;
							float PanelClipSize = m_DescLabel.height;

							iAddTextHeight = Mathf.CeilToInt(Mathf.Max(LabelHeight, PanelClipSize - m_SubPanel.GetViewSize().y));
							iAddTextHeight += Mathf.CeilToInt(m_DescLabel.fontSize);

							iAddHeight += iAddTextHeight;
						}

						// ボタンの高さ
						if (1 < m_DescText.NumAnswer) {
							// Each answer after the first adds 150; three answers add 300.
							m_fAddButtonHeight = (BUTTON_HEIGHT * (m_DescText.NumAnswer - 1));
							iAddHeight += m_fAddButtonHeight;
						}

						iAddHeight += iAddInputObjHeight;

						// 足りないなら縦を伸ばします
						if (screenPosTopY < iAddHeight) {
							// 高さを伸ばすのが足りない
							float iAddH = iAddHeight - screenPosTopY;

							// When growth exceeds the room, the text growth shrinks by the
							// overflow but not below the view height, and the total is capped to
							// the room. Example: 140 text growth and 140 over gives 0, which is
							// then raised to the view height.
							if (0 < iAddTextHeight) {
								iAddTextHeight -= Mathf.CeilToInt(iAddH);
								if (iAddTextHeight < m_SubPanel.GetViewSize().y) {
									iAddTextHeight = Mathf.CeilToInt(m_SubPanel.GetViewSize().y);
								}
							}
							iAddHeight = screenPosTopY;
						}

						// Rounded up before being added, so the window always grows by a whole
						// number.
						m_iAddWindowHeightTotal = Mathf.CeilToInt(iAddHeight);
						m_Window.height += m_iAddWindowHeightTotal;

						// ボタンのUI数から H の増加を計算
						m_iAddWindowHeight = (int)(m_iAddWindowHeightTotal - m_fAddButtonHeight);

						if (m_SubPanel) {
							var region = m_SubPanel.baseClipRegion;

							// ウインドウを広げます
							region.y -= iAddTextHeight / 2;
							region.w += iAddTextHeight;

							// 広げたClipの領域を渡します
							m_SubPanel.baseClipRegion = region;

							// ClipRegionが[Text+Mergin]以下となった場場ScrollViewを有効化
							var clipSize = region.w - (m_DescLabel.height + (m_SubPanel.clipSoftness.y * 2.0f));
							// Scrolling turns on only when the clip height is less than the label
							// height plus twice the clip softness. Example: clip 200, label 230
							// and softness 4 give -38, so the scroll bar and scroll view are
							// enabled.
							bool needClip = clipSize < 0;
							Util.SetActive(m_ScrollBar.gameObject, needClip);
							Util.SetEnable(m_ScrollView, needClip);
						}

						if (m_ScrollBar) {
							m_ScrollBar.backgroundWidget.height += iAddTextHeight;
							m_ScrollBar.foregroundWidget.height += iAddTextHeight;
						}

						if (m_SlicedSprite) {
							m_SlicedSprite.autoResizeBoxCollider = true;
							m_SlicedSprite.height += iAddTextHeight;
						}

						if (m_SpriteLine) {
							var linePos = m_SpriteLine.gameObject.transform.localPosition;
							linePos -= new Vector3(0.0f, (float)m_iAddWindowHeight, 0.0f);
							m_SpriteLine.gameObject.transform.localPosition = linePos;
						}

						if (m_ScrollView)
						{
							m_ScrollView.scrollWheelFactor = 10.0f;
							m_ScrollView.RestrictWithinBounds(true);
						}
					}

					// Only five click handlers exist for the delegates named in SetupButtons.
					if (5 < m_DescText.NumAnswer) {
						Util.ConsoleLogWarning(MainLoop.IsTTY() ? ("GuiMessageBox: max button number over! id: " + m_Param.m_strTextId) : "");
					}

					// 効果音
					this._playSE(m_Param.m_WindowInSE);

					// The button pack comes from GetPack. Default uses the resident button
					// control, RaidBattle uses its own, and SystemMenu or any other value uses the
					// system menu one.
					GuiManager.ResourcePack filePath = GetPack(m_Param.m_Skin);
					string prefab;
					switch (m_Param.m_Skin) {
						case Skin.RaidBattle:
							prefab = GuiManager.RaidBattleResource.g_RaidBattleButtonControl.ToString();
							break;
						case Skin.SystemMenu:
						default:
							prefab = GuiManager.SystemMenuResource.g_ButtonControl.ToString();
							break;
						case Skin.Default:
							prefab = GuiManager.ResidentResource.g_ButtonControl.ToString();
							break;
					}

					for (int i = 0; i < m_DescText.NumAnswer; ++i) {
						var obj = this.CreateControl(filePath, prefab, _GetButtonName(i), new CreateControlInstanceArg(gameObject, 20));
						var prod = obj.GetComponent<GuiProduct>();
						var  buttonLabel = obj.GetComponentInChildren<UILabel>();
						obj.transform.localPosition = m_BaseButton.transform.localPosition;
						// Buttons stack downward from the template. For example, with
						// m_iAddWindowHeight 100, button 2 sits 2*150+100 = 400 below it.
						obj.transform.localPosition -= new Vector3(0.0f, (float)(BUTTON_HEIGHT * i + m_iAddWindowHeight), 0.0f);
						Util.SetIgnoreButtonDisableColor(obj);
						Util.SetText(buttonLabel, Util.GetGuiText(m_DescText.AnswerArray[i]), true);
					}

					switch (m_Param.m_Skin)
					{
						default:
						case Skin.Default:
						case Skin.SystemMenu:
							break;
						case Skin.RaidBattle:
							// Only RaidBattle changes the window skin, using skin index 2.
							m_WindowSkin.SetSkin(2);
							break;
					}

					// 当たり判定用マスクオブジェクトを生成
					GuiManager.Instance.CreateCollisionMask(gameObject);
					m_Status = Status.WaitShow;
			}
				break;

			case Status.WaitShow:
				// Stays here until the show loop starts.
				if (IsShowLoop == false) {
					return;
				}

				m_Status = Status.CreateButtons;
				break;

			// Takes no action; it only delays the setup by one frame.
			case Status.CreateButtons:
				m_Status = Status.SetupButtons;
				break;


			case Status.SetupButtons:
				// Returns without advancing until every button exists and is in its show loop, so
				// this check repeats each frame.
				for (int i = 0; i < m_DescText.NumAnswer; ++i) {
					var control = GetControl(_GetButtonName(i));
					var prod = control.GetComponent<GuiProduct>();

					if (prod == null) {
						return;
					}

					if (prod.IsShowLoop == false) {
						return;
					}
				}

				List<GameObject> colliderList = m_Param.m_bErrorMessage ? new List<GameObject>() : null;

				// 押せる状態にします。
				for (int i = 0; i < m_DescText.NumAnswer; ++i) {
					var control = GetControl(_GetButtonName(i));

					UIButton[] buttonArray = control.GetComponentsInChildren<UIButton>();
					foreach(UIButton button in buttonArray) {
						// The delegate targets OnClickButton_ plus i by name, which ties each
						// button to its index.
						button.onClick.Add(new EventDelegate(this, ButtonClickFunc + i, m_Param.m_bSelectAutoClose));
					}
					if (colliderList != null && 0 < buttonArray.Length) {
						// TouchSEデリゲートによるSE再生を抑止するため、メッセージボックスのボタンをリスト化
						colliderList.Add(buttonArray[0].gameObject);
					}
				}
				if (colliderList != null) {
					// A static list shared with UICamera; the WaitHide state clears it and sets it
					// to null once the hide finishes.
					UICamera.GuiMessageBoxButtonObjList = colliderList;
				}

				m_Status = Status.WaitSelect;
				break;

			case Status.WaitSelect:
				// Stays here until _OnClickButton moves the status on; without auto-close it never
				// leaves this state.
				break;

			case Status.WaitHide:

				// 消去終了待ち.
				if (IsHideLoop == false) {
					return;
				}

				if (UICamera.GuiMessageBoxButtonObjList != null) {
					UICamera.GuiMessageBoxButtonObjList.Clear();
					UICamera.GuiMessageBoxButtonObjList = null;
				}
				m_Status = Status.End;
				break;


			default:
				break;
		}
	}

	/// <summary>
	/// Tab-button handling is always refused for this box.
	/// </summary>
	public override bool IsEnableTabButton(ref bool bEnableCollision)
	{
		return false;
	}

	/// <summary>
	/// Picks the button the back key should press: index 0 for OK and Retry, 1 for the two-button
	/// kinds, and 2 for YesNoCancel. For FromText, an explicit index wins. Otherwise, with several
	/// answers, it picks the first cancel sound in m_ButtonClickSEs; with one answer, it picks 0.
	/// If no index is found, as with PurchaseCancel or no cancel sound, the call goes to the base.
	/// </summary>
	public override bool OnAndroidBackButtonClick()
	{
		if (m_Status == Status.WaitSelect) {
			int i = -1;
			switch (m_Param.m_ButtonKind) {
				case GuiMessageBox.Buttons.OK:
				case GuiMessageBox.Buttons.Retry:
					i = 0;
					break;

				case GuiMessageBox.Buttons.YesNo:
				case GuiMessageBox.Buttons.OKCancel:
				case GuiMessageBox.Buttons.RetryCancel:
					i = 1;
					break;

				case GuiMessageBox.Buttons.YesNoCancel:
					i = 2;
					break;

				case GuiMessageBox.Buttons.FromText:
					if (m_Param.m_BackButtonCancelIndex != -1) {
						i = m_Param.m_BackButtonCancelIndex;
					}
					else if (1 < m_DescText.NumAnswer) {
						if(m_Param.m_ButtonClickSEs != null) {
							for (int j = 0; j < m_Param.m_ButtonClickSEs.Length; j++) {
								if (m_Param.m_ButtonClickSEs[j] == Constants.SoundEffectKind.system_se_cancel_01) {
									i = j;
									break;
								}
							}
						}
					}
					else {
						i = 0;
					}
					break;
			}

			if (i != -1) {
				_OnClickButton(i);
				return true;
			}
		}

		return base.OnAndroidBackButtonClick();
	}

	//! ボタン	
	void OnClickButton_0() { _OnClickButton(0); }

	void OnClickButton_1() { _OnClickButton(1); }

	void OnClickButton_2() { _OnClickButton(2); }

	void OnClickButton_3() { _OnClickButton(3); }

	void OnClickButton_4() { _OnClickButton(4); }

	/// <summary>
	/// Does nothing unless the status is WaitSelect. After an auto-close click the status is
	/// WaitHide, so repeated clicks are ignored; without auto-close, each click overwrites the
	/// stored answer.
	/// </summary>
	public void _OnClickButton(int idx)
	{
		Util.ConsoleLog(MainLoop.IsTTY() ? ("on click !! " + idx) : "");

		if (m_Status != Status.WaitSelect) {
			return;
		}

		var soundKind = Constants.SoundEffectKind.system_se_decision_01;

		// The decision sound is the default. FromText uses its per-button list when idx is in
		// range, the cancel-type kinds play cancel for any index above 0, and PurchaseCancel keeps
		// the decision sound.
		switch (m_Param.m_ButtonKind) {
			case Buttons.OK:
			case Buttons.Retry:
				break;

			case Buttons.FromText:
				if(m_Param.m_ButtonClickSEs != null && idx < m_Param.m_ButtonClickSEs.Length) {
					soundKind = m_Param.m_ButtonClickSEs[idx];
				}
				break;

			case Buttons.OKCancel:
			case Buttons.YesNoCancel:
			case Buttons.YesNo:
			case Buttons.RetryCancel:
				if(0 < idx) {
					soundKind = Constants.SoundEffectKind.system_se_cancel_01;
				}
				break;
		}

		this._playSE(soundKind);

		// Removes the TweenColor from every button before hiding.
		if (m_Param.m_bSelectAutoClose) {
			// ボタンから余計なプロダクトを剥がす
			// TouchSE再生や色操作の抑止
			for (int i = 0; i < m_DescText.NumAnswer; ++i) {
				GameObject btncontrol = GetControl(_GetButtonName(i));
				Util.RemoveComponent<TweenColor>(btncontrol, true);
			}

			Hide();
			m_Status = Status.WaitHide;
		}

		// 選択結果を保存します.
		m_iSelectAnswer = idx;
	}

	protected override void OnHide()
	{
	}

	/// <summary>
	/// Resets the answer to unchosen so a box without auto-close can wait for the next click.
	/// </summary>
	public void ClearAnswer()
	{
		m_iSelectAnswer = -1;
	}

	private void _playSE(Constants.SoundEffectKind kind)
	{
		Ixrelin.Gui.Api.PlaySE(kind, true);
	}

	private const string LABEL_TITLE_NAME = "Label - Title";
	private const string LABEL_DESC_NAME = "Label_Description";

	public const string WINDOW_NAME = "UISlicedSprite_window";
	public const string WINDOW_INNER_NAME = "SlicedSprite (Glow - Inner)";

	private const string BUTTON_CONTROL_NAME = "g_ButtonControl";

	/// <summary>
	/// Pixels kept free above the window when it grows.
	/// </summary>
	private const int MAX_WINDOW_HEIGHT_MARGIN = 64;

	private const string ButtonClickFunc = "OnClickButton_";
	private const string BaseButtonName = "__Button_";
	private const int MAX_BUTTON_NUM = 5;

	/// <summary>
	/// Vertical spacing between buttons, and the window growth per extra answer.
	/// </summary>
	public const int BUTTON_HEIGHT = 150;

	Status m_Status = Status.Init;
	Param m_Param;
	UILabel m_TitleLabel;
	UILabel m_DescLabel;
	UISprite m_Window;
	UISprite m_WindowInner;
	GameObject m_BaseButton;
	UIPanel m_SubPanel;
	UIScrollBar m_ScrollBar;
	UIScrollView m_ScrollView;
	UISprite m_SpriteLine;
	UISprite m_SlicedSprite;
	Ixrelin.Gui.GuiText m_TitleText;
	Ixrelin.Gui.GuiText m_DescText;
	int m_iSelectAnswer = -1;

	GameObject m_InputIdObj;
	UIInput m_InputId;
	GameObject m_InputIdPassObj;
	UIInput m_InputIdPass;

	int m_iAddWindowHeight = 0;
	int m_iAddWindowHeightTotal = 0;

	WindowSkin m_WindowSkin;

	/// <summary>
	/// States advance in declared order; Init through SetupButtons run once, and WaitSelect lasts
	/// until a click.
	/// </summary>
	private enum Status
	{
		Init,
		WaitShow,
		CreateButtons,
		SetupButtons,
		WaitSelect,			//!< ウィンドウ選択待ち.
		WaitHide,			//!< ウィンドウ消去完了待ち.
		End,				//!< 終了.
	};
}
