/*
 * Drives the battle-selection flow that starts when the player taps a field target. It walks
 * through optional entry selection, deck choice, a job check, a stamina check, optional helper
 * selection and a confirmation window, then writes the chosen deck and target into FieldManager.
 * StartSelectBattle wakes the product and sets Status.Init, and OnUpdateProduct advances the
 * Status machine once per frame. The tap handlers act only in the status they belong to, and
 * mostly move the machine into a hide state that picks the next window once the hide animation
 * finishes. The windows are built ahead of time by the InitNN methods and kept inactive, and three
 * BonusContainer instances keep the campaign-multiplier badges in sync with the current target and
 * difficulty.
 */
using System;
using System.Collections.Generic;
using Ixrelin.App;
using Ixrelin.Common;
using Ixrelin.DataSheet;
using Ixrelin.Db;
using Ixrelin.Effect.Constants;
using Ixrelin.Gui;
using static Ixrelin.Gui.Constants;
using Ixrelin.Lobi;
using Ixrelin.Network;
using Ixrelin.Sound;
using UnityEngine;
using Ixrelin.Battle;

using Ixrelin.Field;

using Api = Ixrelin.Gui.Api;
using Util = Ixrelin.Gui.Util;

public class GuiSelectBattle : GuiProduct
{
	/// <summary>
	/// Called by the _Status setter on every assignment, even when the new value equals the old
	/// one.
	/// </summary>
	public delegate void ChangeStatusCallback ();
	
	/// <summary>
	/// The declaration order matters: _UpdateSelectDeck keeps bonus badges visible only while
	/// _Status &lt;= SelectDeck, which covers Init through DisableIgnoreBattle and SelectDeck.
	/// SelectBattleShow is an alias with the same value as SelectDeckShow.
	/// </summary>
	public enum Status
	{
		// 初期化
		Init,
		// エントリ選択
		SelectEntry,
		SelectEntryWait,
		// 戦闘設定(表示)
		SelectDeckShow,
		SelectDeckShowInit,
		SelectDeckShowWait,
		// マジックストーン入手不可
		DisableIgnoreBattle,
		// 戦闘設定
		SelectDeck,
		// 戦闘設定(非表示)
		SelectDeckHide,
		SelectDeckHideWait,
		// ジョブコントロール
		CheckSpecificJob,
		// スタミナチェック
		CheckStamina,
		RecoverStaminaCommandWait,
		RecoverStaminaWait,
		// 魔石購入
		BuyMagicStoneWait,
		// 助っ人選択
		CheckSelectRental,
		// 助っ人選択(表示)
		SelectRentalShow,
		SelectRentalShowInit,
		SelectRentalShowWait,
		// 助っ人選択
		SelectRental,
		// 助っ人選択(非表示)
		SelectRentalHide,
		SelectRentalHideWait,
		// 上位プレイヤー再取得
		ReloadOuterPlayer_UnloadOuterPlayer,
		ReloadOuterPlayer_UnloadOuterPlayerWait,
		ReloadOuterPlayer_RequestServer,
		ReloadOuterPlayer_RequestServerWait,
		// 戦闘確認(表示)
		CheckBattleShow,
		CheckBattleShowWait,
		// 戦闘確認
		CheckBattle,
		// 戦闘確認(非表示)
		CheckBattleHide,
		CheckBattleHideWait,
		// 戦闘スキップ
		CheckIgnoreBattle,
		IgnoreBattleShow,
		IgnoreBattleTapWait,
		// エンカウント開始
		StartBattle,
		// テレポ開始
		StartTelepo,
		// 闘技場開始
		StartColosseumEntry,
		// 消去
		Hide,
		WaitHide,
		// 終
		End,
		// 戦闘設定の表示以降 (チュートリアルの待ち合わせ)
		SelectBattleShow = SelectDeckShow,
	}

	/// <summary>
	/// One bonus badge on screen. Its step moves Show -&gt; ShowWait -&gt; Visible -&gt; Hide -&gt;
	/// HideWait -&gt; End. BonusContainer.Update creates the instance and leaves Show; Update here
	/// drives the remaining steps, and End tells the container to destroy and drop the badge.
	/// </summary>
	private class Bonus
	{
		public enum Step
		{
			Show,
			ShowWait,
			Visible,
			Hide,
			HideWait,
			End,
		}

		/// <summary>
		/// The order after None must match the scales array in UpdateCampaignList, which maps rate
		/// index i to (Type)(i + 1). For example, the first rate (exp) maps to Exp, and the ninth
		/// rate maps to AllStone.
		/// </summary>
		public enum Type
		{
			None,
			Exp,
			Gil,
			Fire,
			Water,
			Wind,
			Soil,
			Light,
			Dark,
			AllStone,
		}

		/// <summary>
		/// Starts at Show by default, so a freshly created Bonus waits for BonusContainer.Update to
		/// instantiate it.
		/// </summary>
		public Step step;

		private GameObject instance;
		public string name;

		public Type type;
		public float scale;
		/// <summary>
		/// Set by BonusContainer._ResetBonus. It takes effect only once the badge reaches Visible,
		/// so a badge still fading in finishes its show before it starts hiding.
		/// </summary>
		public bool hide;
		/// <summary>
		/// Marks a badge from the difficulty campaign. BonusContainer.Update appends the licence
		/// percentage to such a badge when a licence reserve exists.
		/// </summary>
		public bool licence;

		/// <summary>
		/// Advances one step per frame. Show and End are left untouched here, because the container
		/// handles both.
		/// </summary>
		public void Update() {
			switch(step) {
				case Step.ShowWait:
				{
					GuiProduct product = Util.GetProduct<GuiProduct>(instance);
					// The show request is repeated every frame in ShowWait until
					// IsShowHideLoopLayoutControl(true) reports the show complete.
					product.ShowHideLayoutControl(true, false);
					if(product.IsShowHideLoopLayoutControl(true)) {
						step = Step.Visible;
					}
				}
				break;
				case Step.Visible:
				if(hide) {
					step = Step.Hide;
				}
				break;
				case Step.Hide:
				{
					GuiProduct product = Util.GetProduct<GuiProduct>(instance);
					product.ShowHideLayoutControl(false, false);
					step = Step.HideWait;
				}
				break;
				case Step.HideWait:
				{
					GuiProduct product = Util.GetProduct<GuiProduct>(instance);
					if(product.IsShowHideLoopLayoutControl(false)) {
						// The instance is handed off for destruction after hiding and the
						// reference is cleared. name stays set, so the container can still call
						// DestroyControl by name.
						product.SetHideDestroy(true);
						instance = null;
						step = Step.End;
					}
				}
				break;
			}
		}

		public GameObject Instance {
			get {
				return instance;
			}
			// The value must not be null, because its name is read immediately and cached for the
			// destroy call after the instance is cleared.
			set {
				instance = value;
				name = instance.name;
			}
		}
	}

	/// <summary>
	/// Owns one horizontal row of bonus badges for a single campaign source. _bonusList holds the
	/// badges that match the current campaign, and _bonusHideList holds the ones still fading out.
	/// A row is never edited in place: any change replaces every badge, and the old ones animate
	/// out.
	/// </summary>
	public class BonusContainer
	{
		/// <summary>
		/// Combined with _bonusCounter to build unique control names such as "bonus_Region3".
		/// </summary>
		private string _bonusTypeString;
		public Vector3 displayOffset;
		public GameObject rootObject;
		/// <summary>
		/// Incremented for every badge created and never reset, so control names never collide,
		/// even across repeated openings of the window.
		/// </summary>
		private int _bonusCounter;
		/// <summary>
		/// These three widget references point at the most recently created badge only. _ResetBonus
		/// clears exactly those widgets when hide is requested.
		/// </summary>
		private UILabel _numLabel;
		private UILabel _expLabel;
		private UISprite _stoneSprite;
		/// <summary>
		/// When true, Update builds an empty target list, so every current badge is moved to the
		/// hide list and fades out.
		/// </summary>
		private bool _end;
		private List<Bonus> _bonusList = new List<Bonus>();
		private List<Bonus> _bonusHideList = new List<Bonus>();

		public BonusContainer(string bonusTypeString) {
			_bonusTypeString = bonusTypeString;
		}

		public bool End {
			set {
				_end = value;
			}
		}

		/// <summary>
		/// True only when both lists are empty. SelectDeckHideWait waits until this holds for all
		/// three containers before closing the deck window.
		/// </summary>
		public bool IsEnd() {
			if(_bonusList.Count <= 0 && _bonusHideList.Count <= 0) {
				return true;
			}
			return false;
		}

		/// <summary>
		/// Marks each current badge for hiding and moves it to the hide list, then adopts newBonus
		/// as the current list. When hide is true, the number, exp and stone widgets of the
		/// last-created badge are blanked immediately.
		/// </summary>
		private void _ResetBonus(List<Bonus> newBonus, bool hide) {
			for(int i = 0; i < _bonusList.Count; i++) {
				Bonus bonus = _bonusList[i];
				bonus.hide = true;
				if(hide) {
					Util.SetText(_numLabel);
					Util.SetText(_expLabel);
					Util.SetSprite(_stoneSprite, "icon_claer", null);
				}
				_bonusHideList.Add(bonus);
			}
			_bonusList = newBonus;
		}

		/// <summary>
		/// Runs every frame while a deck window is up. It rebuilds the desired badge list from
		/// campaignId, replaces the current badges if that list differs, instantiates and lays out
		/// any badge still in Show, then steps every badge and removes the ones that reached End.
		/// </summary>
		public void Update(GuiProduct parentProduct, string campaignId, bool licence) {
			var newBonus = new List<Bonus>();
			// While _end is set, newBonus stays empty. An empty or unknown campaignId also leaves
			// it empty, because UpdateCampaignList returns early on a null record.
			if(!_end) {
				if(!string.IsNullOrEmpty(campaignId)) {
					var campaign = Ixrelin.Db.Api.GetCampaignInfo(CampaignSheet.Find(campaignId));
					GuiSelectBattle.UpdateCampaignList(campaign, licence, ref newBonus);
				}
			}

			// 変更チェック
			bool changed = false;
			// A change is detected by count, type or scale. For example, a current list [Exp 1.5]
			// against a new list [Exp 1.5, Fire 2.0] differs in count, so the old Exp badge fades
			// out and a new Exp badge and a Fire badge are created.
			if(newBonus.Count != _bonusList.Count) {
				changed = true;
			} else {
				for(int i = 0; i < newBonus.Count; i++) {
					// Scales are compared with a 0.01 tolerance, so 1.50 against 1.505 counts as
					// unchanged, while 1.50 against 1.52 triggers a rebuild.
					if(newBonus[i].type != _bonusList[i].type || Mathf.Abs(newBonus[i].scale - _bonusList[i].scale) >= 0.01f) {
						changed = true;
						break;
					}
				}
			}
			if(changed) {
				_ResetBonus(newBonus, false);
			}

			// offsetX restarts at zero for each list, so the current row and the fading row are
			// laid out independently from the same left edge.
			var lists = new List<Bonus>[] { _bonusList, _bonusHideList };
			foreach(var list in lists) {
				float offsetX = 0.0f;
				for(int i = 0; i < list.Count; i++) {
					Bonus bonus = list[i];
					if(bonus.step != Bonus.Step.Show) {
						continue;
					}
					// The badge is created under rootObject, which _UpdateSelectDeck sets to the
					// bonus area of the window currently shown.
					bonus.Instance = parentProduct.CreateControl(GuiManager.ResourcePack.ResidentPack, GuiManager.ResidentResource.g_FieldBattleBonusItem.ToString(), "bonus_" + _bonusTypeString + _bonusCounter.ToString(), new GuiProduct.CreateControlInstanceArg(rootObject, 0));
					GuiProduct product = Util.GetProduct<GuiProduct>(bonus.Instance);
					product.ShowHideLayoutControl(true, false);

					_numLabel = Util.GetComponent<UILabel>(bonus.Instance, "Label_Num", true);
					_expLabel = Util.GetComponent<UILabel>(bonus.Instance, "Label_Exp", true);
					_stoneSprite = Util.GetComponent<UISprite>(bonus.Instance, "Sprite_IconStone", true);

					// The scale is shown with two decimals, for example 1.5 becomes "1.50", before
					// normalization.
					string scaleText = string.Format("{0:0.00}", bonus.scale);
					scaleText = GuiStepResult.NormalizeString(scaleText);
					// When there is a licence reserve, the resident float is turned into a whole
					// percentage by multiplying by 100 and truncating. For example, 0.25 gives 25,
					// so the text becomes "1.50" followed by "  (+25%)".
					if(bonus.licence && Ixrelin.Db.Api.GetLicenceReserve() > 0) {
						int licenceBonus = (int)(Ixrelin.Field.Api.GetResidentFloat("licenceSeedBouns", 0.0f) * 100.0f);
						string licenceText = string.Format("{0}", licenceBonus);
						licenceText = "  (+" + GuiStepResult.NormalizeString(licenceText) + "%)";
						scaleText += licenceText;
					}

					_stoneSprite.color = Color.white;
					Util.SetText(_numLabel, Util.GetGuiText(string.Format(Util.GetGuiText("$area_inf_bon_x").GetText(), scaleText)), true);

					// Stone badges default to 140 units wide and are shifted left by 34. Exp and
					// Gil badges hide the stone icon, use 180 units and no shift.
					float width = 140.0f;
					float shiftX = -34.0f;
					switch(bonus.type) {
						case Bonus.Type.Exp:
						Util.SetWidgetEnable(_stoneSprite.gameObject, false, true);
						Util.SetText(_expLabel, Util.GetGuiText("$area_inf_exp"), true);
						width = 180.0f;
						shiftX = 0.0f;
						break;
						case Bonus.Type.Gil:
						Util.SetWidgetEnable(_stoneSprite.gameObject, false, true);
						Util.SetText(_expLabel, Util.GetGuiText("$area_inf_gil"), true);
						width = 180.0f;
						shiftX = 0.0f;
						break;
						case Bonus.Type.Fire:
						Util.SetWidgetEnable(_expLabel.gameObject, false, true);
						_stoneSprite.spriteName = "icon_Seed_fire";
						break;
						case Bonus.Type.Water:
						Util.SetWidgetEnable(_expLabel.gameObject, false, true);
						_stoneSprite.spriteName = "icon_Seed_water";
						break;
						case Bonus.Type.Wind:
						Util.SetWidgetEnable(_expLabel.gameObject, false, true);
						_stoneSprite.spriteName = "icon_Seed_wind";
						break;
						case Bonus.Type.Soil:
						Util.SetWidgetEnable(_expLabel.gameObject, false, true);
						_stoneSprite.spriteName = "icon_Seed_earth";
						break;
						case Bonus.Type.Light:
						Util.SetWidgetEnable(_expLabel.gameObject, false, true);
						_stoneSprite.spriteName = "icon_Seed_light";
						break;
						case Bonus.Type.Dark:
						Util.SetWidgetEnable(_expLabel.gameObject, false, true);
						_stoneSprite.spriteName = "icon_Seed_dark";
						break;
						case Bonus.Type.AllStone:
						Util.SetWidgetEnable(_expLabel.gameObject, false, true);
						_stoneSprite.spriteName = "icon_Seed_rainbow";
						break;
					}

					// Example with Exp followed by Fire: Exp is placed at x = -350 + 0 + 0 = -350
					// and advances offsetX to 180. Fire is then placed at -350 + 180 - 34 = -204.
					// Both positions are then moved by displayOffset.
					bonus.Instance.transform.localPosition = new Vector3(-350.0f + offsetX + shiftX, 0.0f, 0.0f) + displayOffset;
					offsetX += width;

					// Sorting uses the deepest widget depth already under rootObject, so a new
					// badge is sorted relative to what is already drawn there.
					int depth = Util.GetBiggestWidgetDepth(rootObject);
					Api.SetupSort(bonus.Instance, (SortId)depth);

					_bonusCounter++;
					// Moving to ShowWait prevents this badge from being instantiated again on the
					// next frame.
					bonus.step = Bonus.Step.ShowWait;
				}

				// The loop walks backwards, so removing ended badges does not skip the next one.
				for(int i = list.Count - 1; i >= 0; i--) {
					Bonus bonus = list[i];
					bonus.Update();
					if(bonus.step == Bonus.Step.End) {
						// DestroyControl uses the cached name, because Bonus.Update has already
						// cleared the instance reference by the time End is reached.
						parentProduct.DestroyControl(bonus.name);
						list.Remove(bonus);
					}
				}
			}
		}

		/// <summary>
		/// Fades out every current badge and blanks the last badge's widgets at once. Any badges
		/// already hiding keep animating until Update removes them.
		/// </summary>
		public void Hide() {
			_ResetBonus(new List<Bonus>(), true);
		}
	}

	// コールバック
	public ChangeStatusCallback changeStatusCallback;
	
	public Status GetStatus() {
		return _Status;
	}

	/// <summary>
	/// Starts at End, so OnUpdateProduct does nothing until StartSelectBattle sets Init.
	/// OnAndroidBackButtonClick reads this backing field directly.
	/// </summary>
	Status m_Status = Status.End;

	/// <summary>
	/// Every status change in this class goes through this setter, so changeStatusCallback sees
	/// each transition in order.
	/// </summary>
	private Status _Status {
		get {
			return m_Status;
		}
		
		set {
			m_Status = value;
			if(changeStatusCallback != null) {
				changeStatusCallback();
			}
		}
	}
	
	public bool GotoCard {
		get {
			return _gotoCard;
		}
	}

	/// <summary>
	/// The tutorial button properties are filled while the matching window is built: the deck Next
	/// button in SelectDeckShow, the first helper row in _UpdatePlayerList, and the OK button in
	/// CheckBattleShow. WaitHide clears all three again.
	/// </summary>
	public GameObject TutorialSelectDeckNextButton {
		get {
			return _tutorialSelectDeckNextButton;
		}
	}

	public GameObject TutorialSelectRentalFirstButton {
		get {
			return _tutorialSelectRentalFirstButton;
		}
	}

	public GameObject TutorialCheckBattleOkButton {
		get {
			return _tutorialCheckBattleOkButton;
		}
	}

	/// <summary>
	/// Counts time from when the stamina recovery command is issued. RecoverStaminaWait compares it
	/// against one second.
	/// </summary>
	private PreciseTime _timer;

	/// <summary>
	/// This array and m_DeckList run parallel to _resources. SelectDeckShow picks an index from 0
	/// to 5 into all three.
	/// </summary>
	private GameObject[] _selectDeckObj;
	private GameObject _selectRentalObj;
	/// <summary>
	/// _UpdateSelectRental calls OnUpdate on each item in this list every frame while the helper
	/// window is active.
	/// </summary>
	private List<GuiCardThumbnailList.CardDisplayItem> _selectRentalCardItems;
	private UISprite _enableReloadSprite;
	private UISprite _disableReloadSprite;
	private GameObject _checkBattleObj;
	private GameObject _checkBattleNoRentalObj;
	private GameObject _rentalPlayerObj;
	private GuiOuterPlayerInfo.GuiPlayerInfomation _rentalPlayerInfo;
	private GuiSupportItemList _itemList;
	private UIScrollBar _scrollBar;
	private bool _gotoCard;
	/// <summary>
	/// Set by the deck window's cancel handler. SelectDeckHideWait reads it to choose between going
	/// back and going on to the job and stamina checks.
	/// </summary>
	private bool _cancel;
	/// <summary>
	/// Set when the helper window is cancelled. SelectRentalHideWait then returns to the deck
	/// window instead of opening the confirmation.
	/// </summary>
	private bool _selectRentalCancel;
	/// <summary>
	/// Set when the confirmation is cancelled. CheckBattleHideWait uses it, together with whether a
	/// helper was chosen, to decide where to return.
	/// </summary>
	private bool _checkBattleCancel;
	private GuiCardDeckList[] m_DeckList;
	private GuiCardDeckList _selectRentalDeck;
	private GuiCardDeckList _checkBattleDeck;
	private GuiCardDeckList _checkBattleNoRentalDeck;
	/// <summary>
	/// Holds five lists, one per difficulty level, each pairing that level's base sprite with its
	/// level widget. _UpdateSelectDeck enables only the list whose index equals the current
	/// difficulty.
	/// </summary>
	private List<GameObject>[] _diffLevelListArray;
	private GameObject _tutorialSelectDeckNextButton;
	private GameObject _tutorialSelectRentalFirstButton;
	private GameObject _tutorialCheckBattleOkButton;
	/// <summary>
	/// Holds the five danger icons of the current window. _UpdateSelectDeck colours them by
	/// difficulty every frame.
	/// </summary>
	private UISprite[] _dangerSprites;
	private UILabel _costNumLabel;
	private UILabel _battleCountNumLabel;
	/// <summary>
	/// True when the tap opened an entry selection, either a colosseum entry or a state change
	/// whose entry record has a name. In that case the stamina cost comes from
	/// _selectEntryNeedStamina, and success leads to StartColosseumEntry.
	/// </summary>
	private bool _selectEntry;
	/// <summary>
	/// The deck window currently shown. _targetDeck is whichever deck list
	/// SetupAdvantageJobCardDeckList configured last, so it moves to the helper deck and then to
	/// the confirmation deck as the flow advances.
	/// </summary>
	private GameObject _targetSelectDeck;
	private GuiCardDeckList _targetDeck;
	/// <summary>
	/// The root under which BonusContainer creates badges. In window 5 it is "UniqueName_05" rather
	/// than "Bonus".
	/// </summary>
	private GameObject _targetBonus;
	private UIToggle _lobiToggleRec;
	private UIToggle _lobiToggleCamera;
	private UIToggle _lobiToggleMic;
	/// <summary>
	/// Holds the Tab01 (off) toggle of the skip-battle button. _IsIgnoreBattle reads the skip state
	/// as the negation of this toggle.
	/// </summary>
	private UIToggle _ignoreBattleToggle;
	private GameObject _quickSelectOnObject;
	private GameObject _quickSelectOffObject;
	private UILabel _selectDeckNextButtonLabel;
	private Api.GuiHandle _checkIgnoreBattleHandle;
	/// <summary>
	/// The name of the tapped field object, captured in Init. It is the key for every sheet lookup
	/// in the flow and is finally written into FieldManager.
	/// </summary>
	private string _tapGadgetName = string.Empty;

	/// <summary>
	/// The six select-deck windows, by deckIndex: 0 = neighbouring target with campaign or story; 1
	/// = neighbouring target without; 2 = non-neighbouring target with campaign or story; 3 =
	/// non-neighbouring target without; 4 = colosseum reached from case 0 or 1; 5 = colosseum
	/// reached from case 2 or 3.
	/// </summary>
	private GuiManager.ResidentResource[] _resources = new GuiManager.ResidentResource[] {
		GuiManager.ResidentResource.g_LayoutFieldAreaBattleWindowA,
		GuiManager.ResidentResource.g_LayoutFieldAreaBattleWindowB,
		GuiManager.ResidentResource.g_LayoutFieldAreaWindowA,
		GuiManager.ResidentResource.g_LayoutFieldAreaWindowB,
		GuiManager.ResidentResource.g_LayoutFieldArenaBattleWindow2,
		GuiManager.ResidentResource.g_LayoutFieldArenaWindow2
	};

	/// <summary>
	/// The order must match campaignIds, bonusParentPosY and campaignLicences in _UpdateSelectDeck:
	/// the tapped target's own campaign, the region hint campaign, then the difficulty campaign.
	/// </summary>
	private BonusContainer[] _bonusContainers = new BonusContainer[] {
		new BonusContainer("FirstVisit"),
		new BonusContainer("Region"),
		new BonusContainer("DiffLevel")
	};
	
	/// <summary>
	/// The collision mask is created once at start. The windows themselves are built later through
	/// the InitNN calls.
	/// </summary>
	protected override void OnStartProduct() {
		base.OnStartProduct();
		
		InitializeStartBattle();
	}
	
	/// <summary>
	/// A shared, static buffer that NGUIText.GetGuiCheckMacro fills in SetupNotice. Its values are
	/// read immediately after each call and not kept.
	/// </summary>
	private static NGUIText.GuiMacroInfo s_guiMacro = default(NGUIText.GuiMacroInfo);

	/// <summary>
	/// Instantiates one select-deck window and attaches a deck list to it. It binds the window's
	/// buttons by handler method name to this object, then deactivates the window until
	/// SelectDeckShow activates it. Renaming any handler listed here breaks its button silently.
	/// </summary>
	private void _CreateSelectDeck(string resourceName, ref GameObject selectDeckObj, ref GuiCardDeckList deckList) {
		selectDeckObj = CreateControl(GuiManager.ResourcePack.ResidentPack, resourceName, "selectDeck_" + resourceName, new GuiProduct.CreateControlInstanceArg(gameObject, 0));
		GuiProduct product = Util.GetProduct<GuiProduct>(selectDeckObj);

		deckList = _SetupDeck(product, new EventDelegate(__OnCardDeckLongPress), new EventDelegate(__OnCardDeckChangeCurrentItem), GuiManager.ResidentResource.g_LayoutMainCardDeck.ToString(), false);

		//表示入れ替え
		GameObject pageListIcon = Util.FindAllChildrenGameObject(product.gameObject, "g_PageListIcon", false);
		if( pageListIcon != null ){
			var last_local_pos = pageListIcon.transform.localPosition;
			// The page-list icon is moved up by 53 units and keeps its x and z.
			pageListIcon.transform.localPosition = new Vector3( last_local_pos.x, last_local_pos.y + 53.0f, last_local_pos.z );
		}
		
		// 移動
		GameObject move = product.GetLayoutControl("UniqueName_02");
		
		// 取消
		GameObject cancel = product.GetLayoutControl("UniqueName_04");
		
		// 表示ボタン
		GameObject view = product.GetLayoutControl("Button_View");
		
		// Lobi録画
		GameObject rec = product.GetLayoutControl("Button_Rec");
		GameObject recObjectOff = Util.FindAllChildrenGameObject(rec, "Tab01", false);
		GameObject recObjectOn = Util.FindAllChildrenGameObject(rec, "Tab02", false);
		
		Util.SetUpButton(recObjectOff, gameObject, "__OnTapToggleButtonOff", "$msg_btn_rec", "Button");
		Util.SetUpButton(recObjectOn, gameObject, "__OnTapToggleButtonOn", "$msg_btn_rec", "Button");
		
		// マジックストーン入手不可
		GameObject ignore = product.GetLayoutControl("Button_Item");
		GameObject ignoreObjectOff = Util.FindAllChildrenGameObject(ignore, "Tab01", false);
		GameObject ignoreObjectOn = Util.FindAllChildrenGameObject(ignore, "Tab02", false);
		GameObject ignoreObjectIncompatible = Util.FindAllChildrenGameObject(ignore, "incompatible", false);
		Util.SetUpButton(ignoreObjectOff, gameObject, "__OnTapToggleIgnoreBattleOff", string.Empty, "Button");
		Util.SetUpButton(ignoreObjectOn, gameObject, "__OnTapToggleIgnoreBattleOn", string.Empty, "Button");
		Util.SetUpButton(ignoreObjectIncompatible, gameObject, "__OnTapIncompatibleIgnoreBattle", string.Empty, "Sprite_waku1");
		
		// レコードチェックボックス
		GameObject recordCheckbox1 = product.GetLayoutControl("Checkbox1");
		// The two record checkboxes are wired only when the layout provides them.
		if (recordCheckbox1 != null) {
			Util.SetUpButton(recordCheckbox1, gameObject, "__OnTapToggleButtonCamera", string.Empty, "RecordCheckbox");
		}
		// レコードチェックボックス
		GameObject recordCheckbox2 = product.GetLayoutControl("Checkbox2");
		if (recordCheckbox2 != null) {
			Util.SetUpButton(recordCheckbox2, gameObject, "__OnTapToggleButtonMic", string.Empty, "RecordCheckbox");
		}

		if (move != null) {
			GameObject moveButton = Util.SetUpButton(move, gameObject, "__OnTapWindowMoveClick", "$area_mns_next", "Button");
			Util.SetUpButtonSE(moveButton, SoundEffectKind.system_se_decision_01);
		}

		if (cancel != null) {
			GameObject closeButton = Util.SetUpButton(cancel, gameObject, "__OnTapWindowCancelClick", "$sys_mes_08", "Button");
			Util.SetUpButtonSE(closeButton, SoundEffectKind.system_se_cancel_01);
		}
		
		if (view != null) {
			GameObject viewButton = Util.SetUpButton(view, gameObject, "__OnTapWindowViewClick", "$msg_btn_mov", "Button");
			Util.SetUpButtonSE(viewButton, SoundEffectKind.system_se_decision_01);
		}
		
		// カードクイック選択ボタン
		GameObject quickSelect = product.GetLayoutControl("Button_QuickSelect");
		GameObject quickSelectOnObject = Util.FindAllChildrenGameObject(quickSelect, "Tab01", false);
		GameObject quickSelectOnButton = Util.SetUpButton(quickSelectOnObject, gameObject, "__OnTapQuickSelectOn", string.Empty, "Button");
		Util.SetUpButtonSE(quickSelectOnButton, SoundEffectKind.system_se_cancel_01);
		GameObject quickSelectOffObject = Util.FindAllChildrenGameObject(quickSelect, "Tab02", false);
		GameObject quickSelectOffButton = Util.SetUpButton(quickSelectOffObject, gameObject, "__OnTapQuickSelectOff", string.Empty, "Button");
		Util.SetUpButtonSE(quickSelectOffButton, SoundEffectKind.system_se_decision_01);
		
		// The window stays built but inactive. SelectDeckShow activates exactly one of the six
		// windows at a time.
		Util.SetActive(product.gameObject, false);
	}

	/// <summary>
	/// Must run before Init01 through Init06, because they index the arrays allocated here. If the
	/// arrays already exist, nothing is reset.
	/// </summary>
	public void Init00() {
		// バトルで共通のデッキ
		if(_selectDeckObj == null) {
			_selectDeckObj = new GameObject[_resources.Length];
			m_DeckList = new GuiCardDeckList[_resources.Length];
		}
	}
	public void Init01() {
		const int I = 0;
		if(_selectDeckObj[I] == null && m_DeckList[I] == null) {
			_CreateSelectDeck(_resources[I].ToString(), ref _selectDeckObj[I], ref m_DeckList[I]);
		}
	}
	public void Init02() {
		const int I = 1;
		if(_selectDeckObj[I] == null && m_DeckList[I] == null) {
			_CreateSelectDeck(_resources[I].ToString(), ref _selectDeckObj[I], ref m_DeckList[I]);
		}
	}
	public void Init03() {
		const int I = 2;
		if(_selectDeckObj[I] == null && m_DeckList[I] == null) {
			_CreateSelectDeck(_resources[I].ToString(), ref _selectDeckObj[I], ref m_DeckList[I]);
		}
	}
	public void Init04() {
		const int I = 3;
		if(_selectDeckObj[I] == null && m_DeckList[I] == null) {
			_CreateSelectDeck(_resources[I].ToString(), ref _selectDeckObj[I], ref m_DeckList[I]);
		}
	}
	public void Init05() {
		const int I = 4;
		if(_selectDeckObj[I] == null && m_DeckList[I] == null) {
			_CreateSelectDeck(_resources[I].ToString(), ref _selectDeckObj[I], ref m_DeckList[I]);
		}
	}
	public void Init06() {
		const int I = 5;
		if(_selectDeckObj[I] == null && m_DeckList[I] == null) {
			_CreateSelectDeck(_resources[I].ToString(), ref _selectDeckObj[I], ref m_DeckList[I]);
		}
	}
	/// <summary>
	/// Builds all six windows in one call, but only when Init00 has not allocated the arrays yet.
	/// After Init00 this method does nothing, so windows missed by Init01 to Init06 are not filled
	/// in here.
	/// </summary>
	public void Init07() {
		// 全て同時にロードする
		if( _selectDeckObj == null ){
			_selectDeckObj = new GameObject[ _resources.Length ];
			m_DeckList = new GuiCardDeckList[ _resources.Length ];
			for ( int Index = 0; Index < _resources.Length; Index++ ){
				if( _selectDeckObj[ Index ] == null && m_DeckList[ Index ] == null ) {
					_CreateSelectDeck( _resources[ Index ].ToString(), ref _selectDeckObj[ Index ], ref m_DeckList[ Index ] );
				}
			}
		}
	}
	/// <summary>
	/// Builds the helper-selection window once: its deck, the support item list, the cancel button,
	/// the card detail panel and the reload button. The window is left inactive.
	/// </summary>
	public void Init08() {
		// 助っ人
		if(_selectRentalObj == null) {
			_selectRentalObj = CreateControl(GuiManager.ResourcePack.ResidentPack, GuiManager.ResidentResource.g_LayoutFieldAreaSupportCardSelect.ToString(), "selectRental", new GuiProduct.CreateControlInstanceArg(gameObject, 0));
			
			var product = Util.GetProduct<GuiProduct>(_selectRentalObj);
			_selectRentalCardItems = new List<GuiCardThumbnailList.CardDisplayItem>();
			
			_selectRentalDeck = _SetupDeck(product, new EventDelegate(__OnCardDeckLongPress), new EventDelegate(__OnCardDeckChangeCurrentItem), GuiManager.ResidentResource.g_LayoutMainCardDeck.ToString(), true);
			
			// リスト作成
			GameObject list = product.GetLayoutControl("UniqueName");
			
			// The list starts empty. _UpdatePlayerList adds rows the first time the helper window
			// opens, and the rows are reused afterwards.
			_itemList = list.AddComponent<GuiSupportItemList>();
			_itemList.Create(Api.GetResource(GuiManager.ResourcePack.ResidentPack, GuiManager.ResidentResource.g_LayoutFieldSupportListItem.ToString()));

			// 取消
			GameObject cancel = product.GetLayoutControl("UniqueName_13");
			var closeButton = Util.SetUpButton(cancel, gameObject, "__OnClickSelectRentalCancel", "$sys_mes_08", "Button");
			Util.SetUpButtonSE(closeButton, SoundEffectKind.system_se_cancel_01);
			
			GameObject detail = product.GetLayoutControl("UniqueName_01");
			Util.CreateCardDetailPanel(detail).depth = 200;
			
			// カード更新
			GameObject reload = Util.SetUpButton(detail, gameObject, "__OnReloadOuterPlayerClick", string.Empty, "Button");

			// Two sprites swapped by _UpdateSelectRental to show whether another reload is still
			// allowed.
			_enableReloadSprite = Util.GetComponent<UISprite>(detail, "SlicedSprite_diff",false);
			_disableReloadSprite = Util.GetComponent<UISprite>(detail, "Button_off",false);


			Util.SetActive(product.gameObject, false);
		}
	}
	/// <summary>
	/// Builds the confirmation window used when a helper was chosen. Its deck has EnableRental set,
	/// so it can show the helper's card next to the player's deck.
	/// </summary>
	public void Init09() {
		if(_checkBattleObj == null) {
			_checkBattleObj = CreateControl(GuiManager.ResourcePack.ResidentPack, GuiManager.ResidentResource.g_LayoutFieldAreaSupportCardSelect2.ToString(),"checkBattle", new GuiProduct.CreateControlInstanceArg(gameObject, 0));
			var product = Util.GetProduct<GuiProduct>(_checkBattleObj);
			
			// デッキ追加
			_checkBattleDeck = _SetupDeck(product, new EventDelegate(__OnCardDeckLongPress), new EventDelegate(__OnCardDeckChangeCurrentItem), GuiManager.ResidentResource.g_LayoutMainCardDeckRental.ToString(), true);
			_checkBattleDeck.EnableRental = true;
			
			// 決定
			GameObject ok = product.GetLayoutControl("UniqueName_01");
			var okButton = Util.SetUpButton(ok, gameObject, "__OnClickCheckBattleOk", "$area_spt_start", "Button");
			Util.SetUpButtonSE(okButton, SoundEffectKind.system_se_decision_01);
			// 取消
			GameObject cancel = product.GetLayoutControl("UniqueName_03");
			var closeButton = Util.SetUpButton(cancel, gameObject, "__OnClickCheckBattleCancel", "$sys_mes_08", "Button");
			Util.SetUpButtonSE(closeButton, SoundEffectKind.system_se_cancel_01);

			Util.SetActive(product.gameObject, false);
		}
	}
	/// <summary>
	/// Builds the confirmation window used without a helper. It shares the OK and cancel handlers
	/// with the helper version, and those handlers only act in Status.CheckBattle.
	/// </summary>
	public void Init10() {
		if(_checkBattleNoRentalObj == null) {
			_checkBattleNoRentalObj = CreateControl(GuiManager.ResourcePack.ResidentPack, GuiManager.ResidentResource.g_LayoutFieldAreaBattleConfirmWindow.ToString(),"checkBattleNoRental", new GuiProduct.CreateControlInstanceArg(gameObject, 0));
			var product = Util.GetProduct<GuiProduct>(_checkBattleNoRentalObj);

			// デッキ追加
			_checkBattleNoRentalDeck = _SetupDeck(product, new EventDelegate(__OnCardDeckLongPress), new EventDelegate(__OnCardDeckChangeCurrentItem), GuiManager.ResidentResource.g_LayoutMainCardDeck.ToString(), true);
			
			// 決定
			GameObject ok = product.GetLayoutControl("UniqueName_13");
			var okButton = Util.SetUpButton(ok, gameObject, "__OnClickCheckBattleOk", "$area_spt_start", "Button");
			Util.SetUpButtonSE(okButton, SoundEffectKind.system_se_decision_01);
			// 取消
			GameObject cancel = product.GetLayoutControl("UniqueName_06");
			var closeButton = Util.SetUpButton(cancel, gameObject, "__OnClickCheckBattleCancel", "$sys_mes_08", "Button");
			Util.SetUpButtonSE(closeButton, SoundEffectKind.system_se_cancel_01);

			Util.SetActive(product.gameObject, false);
		}
	}
	/// <summary>
	/// Builds the helper player's info card that appears with the helper confirmation window. It is
	/// created with instance argument 1, sort 30, and placed 140 units below centre.
	/// </summary>
	public void Init11() {
		if(_rentalPlayerObj == null) {
			_rentalPlayerObj = CreateControl(GuiManager.ResourcePack.ResidentPack, GuiManager.ResidentResource.g_LayoutFieldSupportListItem.ToString(),"checkBattle_rental_player", new GuiProduct.CreateControlInstanceArg(gameObject, 1));
			var product = Util.GetProduct<GuiProduct>(_rentalPlayerObj);
			
			Api.SetupSort(_rentalPlayerObj, 30);
			
			_rentalPlayerInfo = new GuiOuterPlayerInfo.GuiPlayerInfomation();
			
			_rentalPlayerInfo.Create(GuiOuterPlayerInfo.GuiPlayerInfomation.ResourceType.SelectBattleEnd, _rentalPlayerObj, null, 0);
			
			(product.gameObject).transform.localPosition = new Vector3(0,-140.0f,0.0f);

			Util.SetActive(product.gameObject, false);
		}
	}
	public void Init12() {
	}
	public void Init13() {
	}
	
	public void Init14() {
	}

	/// <summary>
	/// Puts the product to sleep once construction is done. StartSelectBattle wakes it again.
	/// </summary>
	public void Init15() {
		// 最後に消す
		_SleepProduct();
	}

	public void InitializeStartBattle() {
		GuiManager.Instance.CreateCollisionMask(gameObject, false);
	}
	
	/// <summary>
	/// The entry point for one selection. Setting Init fires changeStatusCallback, and the next
	/// OnUpdateProduct begins the flow.
	/// </summary>
	public void StartSelectBattle() {
		_WakeUpProduct();
		
		_Status = Status.Init;
	}

	public override void Init(Api.CreateInstanceArg arg) {
		base.Init(arg);
		
		m_bIsCanFocus = true;
	}

	
	/// <summary>
	/// Always returns false and leaves bEnableCollision unchanged.
	/// </summary>
	public override bool IsEnableTabButton(ref bool bEnableCollision) {
		return false;
	}

	/// <summary>
	/// Looks up the job equipped on deck _changeDeck. _UpdatePlayerList passes it to each helper
	/// row.
	/// </summary>
	private RecordSheet9.Record _GetCurrentDeckJob() {
		var elemSlot = Ixrelin.Db.Api.GetEquipmentDatasheetElemSlot(_changeDeck, Ixrelin.Db.Api.EQUIPMENT_TYPE.EQUIPMENT_TYPE_JOB);
		return RecordSheet9.Find(elemSlot.GetKey());
	}

	/// <summary>
	/// Shared by every window. It configures the window's show/hide animation and, when the layout
	/// has a "CardDeckScroll" control, adds a deck list wired to the long-press and
	/// change-current-item handlers. Without that control it returns null.
	/// </summary>
	private static GuiCardDeckList _SetupDeck(GuiProduct product, EventDelegate longPress, EventDelegate changeDeck, string deckResourceName, bool bIsTabPage) {
		GuiCardDeckList deckList = null;
		
		// 変更時用(共通)
		GameObject controlBase = product.GetLayoutControl("UniqueName");
		UISprite windowSprite = Util.GetComponent<UISprite>(controlBase, "UISlicedSprite_window",false);

		product.SetupShowHideLayoutControl(false, 0.25f, 0.25f);
		
		// デッキ追加
		GameObject controlDeckScroll = product.GetLayoutControl("CardDeckScroll");

		if (controlDeckScroll) {
			deckList = controlDeckScroll.AddComponent<GuiCardDeckList>();
			deckList.EnableDragCard = false;
			deckList.IsTabPage = bIsTabPage;
			deckList.SetWindowSprite(windowSprite);
			deckList.Create(Api.GetResource(GuiManager.ResourcePack.ResidentPack, deckResourceName));
			
			deckList.m_OnLongPressItem.Add(longPress);
			deckList.m_OnChangeCurrentItem.Add(changeDeck);
			
			deckList.DeleteStatus(GuiQuestReception.s_DeckNeedTypes);
		}

		return deckList;
	}

	/// <summary>
	/// Rebuilds the deck and sets its PowerUpJob from the battle step of the target. The step's
	/// min-level value is cast to a job when its icon index is above 0; otherwise JOB_TYPE_MAX is
	/// used. It also makes this deck _targetDeck, which later states rely on.
	/// </summary>
	private void SetupAdvantageJobCardDeckList(GuiCardDeckList targetDeck) {
		if(targetDeck == null) {
			return;
		}
		var elemStep = Ixrelin.Field.Api.GetTargetStepBattle(Ixrelin.Field.Api.GetTargetGadgetName(), _specificJob);
		targetDeck.ReBuild(true);
		if(elemStep.GetIconIndex() > 0) {
			targetDeck.PowerUpJob = (Ixrelin.Db.Api.JOB_TYPE)elemStep.GetMinLevel();
		} else {
			targetDeck.PowerUpJob = Ixrelin.Db.Api.JOB_TYPE.JOB_TYPE_MAX;
		}
		_targetDeck = targetDeck;
	}

	public static void SetupNotice(string noticeStringId, UISprite notice0Sprite, UISprite notice1Sprite, UILabel notice0Label, UILabel notice1Label) {
		// An empty id clears both icons and both labels and stops.
		if(string.IsNullOrEmpty(noticeStringId)) {
			Util.SetSprite(notice0Sprite, "icon_claer", null);
			Util.SetSprite(notice1Sprite, "icon_claer", null);
			Util.SetText(notice0Label);
			Util.SetText(notice1Label);
			return;
		}

		string noticeText = Util.GetGuiText(noticeStringId).GetText();
		// If the id resolves to empty text, the widgets are left as they were. SelectDeckShow
		// blanks them before calling this.
		if(!string.IsNullOrEmpty(noticeText)) {
			// 改行で分割
			var lines = new List<string>();
			int index = noticeText.IndexOf("@r");
			if(index >= 0) {
				// Example: for "Hello@rWorld", index is 5, so line one is "Hello" and Remove(0, 7)
				// leaves "World". For "Hello@r" only one line is added, and the second label is
				// cleared below.
				lines.Add(noticeText.Remove(index, noticeText.Length - index));
				string rest = noticeText.Remove(0, index + 2);
				if(rest.Length > 0) {
					lines.Add(rest);
				}
			} else {
				lines.Add(noticeText);
			}

			UISprite[] sprites = new UISprite[] { notice0Sprite, notice1Sprite };
			UILabel[] labels = new UILabel[] { notice0Label, notice1Label };
			for(int i = 0; i < 2; i++) {
				if(i < lines.Count) {
					string line = lines[i];
					if(NGUIText.GetGuiCheckMacro(ref s_guiMacro, line, 0, line.Length)) {
						if(sprites[i] != null) {
							sprites[i].atlas = GuiManager.Instance.GetAtlas(s_guiMacro.m_strArray[1]);
							sprites[i].spriteName = s_guiMacro.m_strArray[2];
						}
						// Only the text after the macro's end index is shown, so the macro itself
						// never reaches the label.
						Util.SetText(labels[i], Util.GetGuiText(line.Remove(0, s_guiMacro.m_idxEnd + 1)), true);
					} else {
						Util.SetText(labels[i], Util.GetGuiText(line), true);
					}
				} else {
					Util.SetText(labels[i], Util.GetGuiText(string.Empty), true);
				}
			}
		}
	}

	/// <summary>
	/// The deck the player is choosing, read from the saved current deck in Init. Deck-list changes
	/// update it in SelectDeck, and CheckSpecificJob and StartBattle use it, with the sub-job slot
	/// at _changeDeck + 12.
	/// </summary>
	private int _changeDeck = -1;
	
	/// <summary>
	/// While quick select is on, Tab01 is shown and the Next button reads "$area_spt_quick";
	/// otherwise Tab02 is shown and it reads "$area_mns_next".
	/// </summary>
	private void _UpdateSelectDeckNextButtonLabel(GameObject onObject, GameObject offObject, UILabel label) {
		Util.SetActive(onObject, DbManager.Instance._quick_select_battle);
		Util.SetActive(offObject, !DbManager.Instance._quick_select_battle);
		Util.SetText(label, Util.GetGuiText(DbManager.Instance._quick_select_battle ? "$area_spt_quick" : "$area_mns_next"), true);
	}

	/// <summary>
	/// With a toggle present, skipping is on when the off toggle is not set. Without one, the
	/// method falls back to FieldManager.ignoreBattle, which Init resets to false.
	/// </summary>
	private bool _IsIgnoreBattle() {
		if(_ignoreBattleToggle == null) {
			return FieldManager.Instance.ignoreBattle;
		}
		return !_ignoreBattleToggle.value;
	}

	/// <summary>
	/// Zeroed when an entry selection opens. SelectEntryWait treats a value still at zero as a
	/// cancel and hides; a positive value continues the flow and replaces the target's own stamina
	/// cost in CheckStamina.
	/// </summary>
	public int _selectEntryNeedStamina = 0;

	/// <summary>
	/// Set in SelectDeckShow when the tapped target is a colosseum battle. It switches to windows 4
	/// or 5 and blanks the first bonus campaign.
	/// </summary>
	private bool _tapColosseum = false;

	/// <summary>
	/// A job the battle requires, taken from the state change's entry record. None means no job
	/// restriction and no job check.
	/// </summary>
	public Ixrelin.App.Api.JobType _specificJob = Ixrelin.App.Api.JobType.None;

	/// <summary>
	/// deltaTime is read before the base update and feeds only the stamina-recovery timer.
	/// </summary>
	protected override void OnUpdateProduct() {
		PreciseTime deltaTime = Ixrelin.App.Api.GetPreciseTime();
		base.OnUpdateProduct();

		switch(_Status) {
		case Status.Init:
		{
			// Trial mode forces quick select on and the tutorial forces it off. Because the
			// tutorial check comes second, it wins when both apply.
			if(Ixrelin.App.Api.IsTrialMode()) {
				DbManager.Instance._quick_select_battle = true;
			}
			if(Ixrelin.Db.Api.IsTutorial()) {
				DbManager.Instance._quick_select_battle = false;
			}
			_specificJob = Ixrelin.App.Api.JobType.None;
			FieldManager.Instance.captureLobi = false;
			FieldManager.Instance.ignoreBattle = false;

			string soundResource = Ixrelin.Sound.Api.GetSoundResourceName("Resident");
			Ixrelin.Sound.Api.CreateSound(SoundManager.SoundCategory.Field, soundResource, Ixrelin.Field.Api.GetResidentString("GadgetTapSe", "system_se_cursor_01"), 1.0f, 0, 0, false, -1, 1.0f);

			_targetDeck = null;
			_changeDeck = Ixrelin.Db.Api.GetCurrentCardDeck();

			GuiFieldMenu fieldMenu = Api.GetFieldMenu();
			// The tapped object is taken from the field menu, so the field menu must have a tapped
			// object when the flow starts.
			_tapGadgetName = fieldMenu.TapGameObject.name;
			string stateChangeName = Ixrelin.Field.Api.GetStateChangeName(_tapGadgetName);
			var elemStateChange = Ixrelin.Field.Api.GetElementStateChange(stateChangeName);

			_selectEntry = false;
			_selectEntryNeedStamina = 0;

			// 闘技場エントリ
			var elemRegion = SheetData2.Find(Ixrelin.Db.Api.GetRegionName());
			// The region's caption names its colosseum record. A tap counts as a colosseum entry
			// when the current object matches Text100 and the target matches Text85.
			if(!string.IsNullOrEmpty(elemRegion.GetCaption())) {
				var elemColosseum = RecordSheet14.Find(elemRegion.GetCaption());
				if(elemColosseum.GetText100() == Ixrelin.Field.Api.GetCurrentGadgetName() && elemColosseum.GetText85() == Ixrelin.Field.Api.GetTargetGadgetName()) {
					_selectEntry = true;
				}
			}

			// ジョブ指定
			if(!string.IsNullOrEmpty(elemStateChange.GetText114())) {
				var elemEntry = ArrayRecordSheet.Find(elemStateChange.GetText114());
				bool specificJob = true;
				if(elemEntry != null && !string.IsNullOrEmpty(elemEntry.GetEntryName())) {
					specificJob = false;
				}
				if(specificJob) {
					_specificJob = Ixrelin.App.Api.GetJobType(elemEntry.GetJobName());
				} else {
					_selectEntry = true;
				}
			}

			if(_selectEntry) {
				_Status = Status.SelectEntry;
			} else {
				_Status = Status.SelectDeckShow;
			}
		}
		break;
		case Status.SelectEntry:
		{
			// Job and cost are reset each time the selection opens, so a cancelled earlier attempt
			// leaves nothing behind.
			_selectEntryNeedStamina = 0;
			_specificJob = Ixrelin.App.Api.JobType.None;
			string stateChangeName = Ixrelin.Field.Api.GetStateChangeName(_tapGadgetName);
			var elemStateChange = Ixrelin.Field.Api.GetElementStateChange(stateChangeName);
			Api.CreateSelectEntry(!string.IsNullOrEmpty(elemStateChange.GetText114()));
			_Status = Status.SelectEntryWait;
		}
		break;
		case Status.SelectEntryWait:
		{
			// A positive cost continues to the deck window when the state change names an entry
			// record. Otherwise it goes straight to the stamina check, skipping the deck window. A
			// cost still at zero ends the flow.
			if(Api.IsSelectEntryFinish()) {
				if(_selectEntryNeedStamina > 0) {
					m_MsgHandle = null;
					string stateChangeName = Ixrelin.Field.Api.GetStateChangeName(_tapGadgetName);
					var elemStateChange = Ixrelin.Field.Api.GetElementStateChange(stateChangeName);
					if(!string.IsNullOrEmpty(elemStateChange.GetText114())) {
						_Status = Status.SelectDeckShow;
					} else {
						_Status = Status.CheckStamina;
					}
				} else {
					_Status = Status.Hide;
				}
			}
		}
		break;
		// Chooses one of the six deck windows for the tapped target and fills its header, tickets,
		// bonus area, notices, info, difficulty, reward, recording and skip options. It then
		// starts the show animation.
		case Status.SelectDeckShow:
		{
			_disableIgnoreBattleHandle = null;
			var regionSave = Ixrelin.Db.Api.GetRegionSaveData();
			var elemRegion = SheetData2.Find(Ixrelin.Db.Api.GetRegionName());
			var elemGadget = RecordSheet10.Find(_tapGadgetName);
			string stateChangeName = Ixrelin.Field.Api.GetStateChangeName(_tapGadgetName);
			var elemStateChange = Ixrelin.Field.Api.GetElementStateChange(stateChangeName);
			string headerText = elemGadget.GetName();
			var savedPool = Ixrelin.Field.Api.GetStatePoolSaveData(_tapGadgetName);

			_costNumLabel = null;
			_battleCountNumLabel = null;

			// 隣接ガジェット
			var neighborGadgets = new List<string>();
			neighborGadgets.Add(Ixrelin.Field.Api.GetCurrentGadgetName());
			var elemRoutes = RecordSheet16.Find(Ixrelin.Db.Api.GetRegionName());
			for(int i = 0; i < elemRoutes.GetTertiaryValueCount(); i++) {
				string routeName = elemRoutes.GetTertiaryValueAt(i);
				if(routeName.Length > 0) {
					var routePool = Ixrelin.Field.Api.GetStatePoolSaveData(routeName);
					if((routePool.localFlag & 131072u) == 0u && (routePool.localFlag & 262144u) == 0u) {
						var elemRoute = FullRecordSheet.Find(routeName);
						if(elemRoute.GetTextValue03() == Ixrelin.Field.Api.GetCurrentGadgetName()) {
							neighborGadgets.Add(elemRoute.GetTextValue04());
						} else if(elemRoute.GetTextValue04() == Ixrelin.Field.Api.GetCurrentGadgetName()) {
							neighborGadgets.Add(elemRoute.GetTextValue03());
						}
					}
				}
			}

			// 注意事項
			string noticeId = string.Empty;
			bool isBoss;
			string bossName = Ixrelin.Field.Api.GetBossName(_tapGadgetName, out isBoss);
			if(!string.IsNullOrEmpty(bossName) && isBoss) {
				var elemBoss = Ixrelin.Field.Api.GetElementBoss(bossName);
				noticeId = elemBoss.GetLabel();
			}
			if(string.IsNullOrEmpty(noticeId)) {
				noticeId = elemStateChange.GetText111();
			}
			if(string.IsNullOrEmpty(noticeId)) {
				var elemStep = Ixrelin.Field.Api.GetBranchStepBattle(elemStateChange, _specificJob);
				noticeId = elemStep.GetPrefabPath();
			}
			var gadgetInfo = Api.GetFieldMenu().FindGadgetInfo(_tapGadgetName);
			if(gadgetInfo.GetAroundIcon(GuiFieldMenu.GadgetInfo.IconLayer.Boss).IconObjectName.Contains("/hidden/")) {
				noticeId = "$ar_ntc_notice";
			}

			// Campaign badges apply only for region cost 0 or 1, and only when the pool flag bit
			// 65536 is clear and the target's campaign has at least one rate above 0.01. Region
			// cost 4 marks a story target instead.
			bool hasCampaign = false;
			bool hasStory = false;
			int regionType = elemRegion.GetCost();
			if((regionType == 0 || regionType == 1) && (savedPool.localFlag & 65536u) == 0u) {
				var campaign = CampaignSheet.Find(elemGadget.GetNotes());
				campaign = Ixrelin.Db.Api.GetCampaignInfo(campaign);
				var bonusList = new List<Bonus>();
				UpdateCampaignList(campaign, false, ref bonusList);
				if(bonusList.Count > 0) {
					hasCampaign = true;
				}
			} else if(regionType == 4) {
				hasStory = true;
			}

			// 使用するウィンドウ
			int deckIndex = 0;
			if(neighborGadgets.Contains(_tapGadgetName)) {
				if(hasCampaign || hasStory) {
					deckIndex = 0;
				} else {
					deckIndex = 1;
				}
			} else if(hasCampaign || hasStory) {
				deckIndex = 2;
			} else {
				deckIndex = 3;
			}

			// 闘技場
			string opponentName = string.Empty;
			_tapColosseum = false;
			// Colosseum data is read only when this region flag bit is set. The opponent tables
			// are indexed [entry level, preset, battle], with 3 levels, 2 presets and 7 battles,
			// and names and notices interleave across the text fields.
			if((regionSave.regionFlag & 65536u) != 0u) {
				var elemColosseum = RecordSheet14.Find(elemRegion.GetCaption());
				string[,,] opponentNames = new string[,,] {
					{
						{ elemColosseum.GetText01(), elemColosseum.GetText03(), elemColosseum.GetText05(), elemColosseum.GetText07(), elemColosseum.GetText09(), elemColosseum.GetText11(), elemColosseum.GetText13() },
						{ elemColosseum.GetText15(), elemColosseum.GetText17(), elemColosseum.GetText19(), elemColosseum.GetText21(), elemColosseum.GetText23(), elemColosseum.GetText25(), elemColosseum.GetText27() }
					},
					{
						{ elemColosseum.GetText29(), elemColosseum.GetText31(), elemColosseum.GetText33(), elemColosseum.GetText35(), elemColosseum.GetText37(), elemColosseum.GetText39(), elemColosseum.GetText41() },
						{ elemColosseum.GetText43(), elemColosseum.GetText45(), elemColosseum.GetText47(), elemColosseum.GetText49(), elemColosseum.GetText51(), elemColosseum.GetText53(), elemColosseum.GetText55() }
					},
					{
						{ elemColosseum.GetText57(), elemColosseum.GetText59(), elemColosseum.GetText61(), elemColosseum.GetText63(), elemColosseum.GetText65(), elemColosseum.GetText67(), elemColosseum.GetText69() },
						{ elemColosseum.GetText71(), elemColosseum.GetText73(), elemColosseum.GetText75(), elemColosseum.GetText77(), elemColosseum.GetText79(), elemColosseum.GetText81(), elemColosseum.GetText83() }
					}
				};
				string[,,] opponentNotices = new string[,,] {
					{
						{ elemColosseum.GetText02(), elemColosseum.GetText04(), elemColosseum.GetText06(), elemColosseum.GetText08(), elemColosseum.GetText10(), elemColosseum.GetText12(), elemColosseum.GetText14() },
						{ elemColosseum.GetText16(), elemColosseum.GetText18(), elemColosseum.GetText20(), elemColosseum.GetText22(), elemColosseum.GetText24(), elemColosseum.GetText26(), elemColosseum.GetText28() }
					},
					{
						{ elemColosseum.GetText30(), elemColosseum.GetText32(), elemColosseum.GetText34(), elemColosseum.GetText36(), elemColosseum.GetText38(), elemColosseum.GetText40(), elemColosseum.GetText42() },
						{ elemColosseum.GetText44(), elemColosseum.GetText46(), elemColosseum.GetText48(), elemColosseum.GetText50(), elemColosseum.GetText52(), elemColosseum.GetText54(), elemColosseum.GetText56() }
					},
					{
						{ elemColosseum.GetText58(), elemColosseum.GetText60(), elemColosseum.GetText62(), elemColosseum.GetText64(), elemColosseum.GetText66(), elemColosseum.GetText68(), elemColosseum.GetText70() },
						{ elemColosseum.GetText72(), elemColosseum.GetText74(), elemColosseum.GetText76(), elemColosseum.GetText78(), elemColosseum.GetText80(), elemColosseum.GetText82(), elemColosseum.GetText84() }
					}
				};
				int entryLevel = regionSave.colosseumBattleEntryLevel;
				// Presets are stored 1-based, so a stored 1 selects preset index 0.
				int preset = regionSave.colosseumBattlePreset[entryLevel] - 1;
				int battleIndex = -1;
				string[] colosseumGadgets = new string[] {
					elemColosseum.GetText85(), elemColosseum.GetText86(), elemColosseum.GetText87(), elemColosseum.GetText88(), elemColosseum.GetText89(),
					elemColosseum.GetText90(), elemColosseum.GetText91(), elemColosseum.GetText92(), elemColosseum.GetText93(), elemColosseum.GetText94(),
					elemColosseum.GetText95(), elemColosseum.GetText96(), elemColosseum.GetText97(), elemColosseum.GetText98(), elemColosseum.GetText99()
				};
				// Maps a colosseum object's position to its slot in colosseumBattleInfoIndex.
				// Position 0 has no slot, so tapping it never counts as a colosseum battle, and
				// some slots are shared, for example positions 1 and 8 both use slot 0. Example: a
				// tap on the object at position 5 reads colosseumBattleInfoIndex[4].
				int[] battleInfoSlots = new int[] { -1, 0, 1, 2, 3, 4, 5, 6, 0, 7, 8, 9, 7, 10, 10 };
				for(int i = 0; i < colosseumGadgets.Length; i++) {
					if(colosseumGadgets[i] == _tapGadgetName && battleInfoSlots[i] >= 0) {
						battleIndex = regionSave.colosseumBattleInfoIndex[battleInfoSlots[i]];
						_tapColosseum = true;
						break;
					}
				}
				// Colosseum battles reuse the neighbour distinction: windows 0 and 1 become 4, and
				// windows 2 and 3 become 5. The opponent's notice replaces the notice chosen
				// earlier.
				if(_tapColosseum) {
					if(deckIndex == 0 || deckIndex == 1) {
						deckIndex = 4;
					} else {
						deckIndex = 5;
					}
					noticeId = opponentNotices[entryLevel, preset, battleIndex];
					opponentName = opponentNames[entryLevel, preset, battleIndex];
				}
			}

			// _targetSelectDeck must be set before the lookups below, because every control is
			// searched inside this window.
			_targetSelectDeck = _selectDeckObj[deckIndex];
			SetupAdvantageJobCardDeckList(m_DeckList[deckIndex]);
			GuiProduct product = Util.GetProduct<GuiProduct>(_targetSelectDeck);
			Util.SetActive(_targetSelectDeck, true);

			GameObject headerObject = product.GetLayoutControl("UniqueName");
			UILabel headerLabel = Util.GetComponent<UILabel>(headerObject, "Label_header", false);

			// フェニックスの尾
			GameObject ticketObject = product.GetLayoutControl("UniqueName_07");
			UILabel ticketLabel = Util.GetComponent<UILabel>(ticketObject, "Label_Item", false);
			UISprite ticketIcon = Util.GetComponent<UISprite>(ticketObject, "Sprite_Icon", false);
			if(ticketLabel != null && ticketIcon != null) {
				uint raiseCount = Ixrelin.Db.Api.getTicketCount(Ixrelin.Db.Api.TICKET_TYPE.TICKET_TYPE_RAISE);
				// The revive ticket line is hidden when the count is zero. Otherwise it shows the
				// ticket name and count through "$area_inf_fenix".
				if(raiseCount <= 0u) {
					Util.SetWidgetEnable(ticketLabel.gameObject, false, true);
					Util.SetWidgetEnable(ticketIcon.gameObject, false, true);
				} else {
					Util.SetWidgetEnable(ticketLabel.gameObject, true, true);
					Util.SetWidgetEnable(ticketIcon.gameObject, true, true);
					var elemTicket = StringRecordSheet.Find("iRaiseTicket");
					string ticketFormat = Util.GetGuiText("$area_inf_fenix").GetText();
					string ticketText = string.Format(ticketFormat, Util.GetGuiText(elemTicket.GetStringValue1()).GetText(), raiseCount.ToString());
					Util.SetText(ticketLabel, Util.GetGuiText(ticketText), true);
				}
			}

			// ボーナス
			GameObject bonusObject = product.GetLayoutControl("Bonus");
			if(deckIndex == 5) {
				bonusObject = product.GetLayoutControl("UniqueName_05");
			}
			_targetBonus = bonusObject;
			UILabel bonusTitleLabel = Util.GetComponent<UILabel>(bonusObject, "Label_BonusTitle", false);

			GameObject campaignObject = Util.FindAllChildrenGameObject(bonusObject, "Campaign", false);
			GameObject[] campaignWidgets = null;
			if(campaignObject != null) {
				campaignWidgets = new GameObject[] {
					Util.GetComponent<UISprite>(campaignObject, "Sprite_Icon1", false).gameObject,
					Util.GetComponent<UISprite>(campaignObject, "Sprite_AreaBase1", false).gameObject,
					Util.GetComponent<UISprite>(campaignObject, "Sprite_AreaBase2", false).gameObject,
					Util.GetComponent<UILabel>(campaignObject, "Label_CAMPAIGN", false).gameObject
				};
			}
			GameObject storyObject = Util.FindAllChildrenGameObject(bonusObject, "Story", false);
			GameObject[] storyWidgets = null;
			if(storyObject != null) {
				storyWidgets = new GameObject[] {
					Util.GetComponent<UISprite>(storyObject, "Sprite_Icon1", false).gameObject,
					Util.GetComponent<UISprite>(storyObject, "Sprite_AreaBase1", false).gameObject,
					Util.GetComponent<UISprite>(storyObject, "Sprite_AreaBase2", false).gameObject,
					Util.GetComponent<UILabel>(storyObject, "Label_STORY", false).gameObject
				};
			}
			GameObject dangerObject = Util.FindAllChildrenGameObject(bonusObject, "Danger", false);
			UILabel dangerLevelLabel = null;
			if(dangerObject != null) {
				GameObject dangerIcon = Util.FindAllChildrenGameObject(dangerObject, "Icon", false);
				dangerLevelLabel = Util.GetComponent<UILabel>(dangerIcon, "Label_Danger", false);
				_dangerSprites = new UISprite[] {
					Util.GetComponent<UISprite>(dangerIcon, "Sprite_DangerIcon1", false),
					Util.GetComponent<UISprite>(dangerIcon, "Sprite_DangerIcon2", false),
					Util.GetComponent<UISprite>(dangerIcon, "Sprite_DangerIcon3", false),
					Util.GetComponent<UISprite>(dangerIcon, "Sprite_DangerIcon4", false),
					Util.GetComponent<UISprite>(dangerIcon, "Sprite_DangerIcon5", false)
				};
			}
			UILabel campaignLabel = Util.GetComponent<UILabel>(bonusObject, "Label_CAMPAIGN", false);
			UILabel storyLabel = Util.GetComponent<UILabel>(bonusObject, "Label_STORY", false);
			UILabel dangerLabel = Util.GetComponent<UILabel>(bonusObject, "Label_DANGER", false);

			// Both widget sets are enabled first. Then the campaign set is disabled when
			// hasCampaign, the story set when only hasStory, and both when neither is set.
			if(campaignWidgets != null) {
				foreach(var obj in campaignWidgets) {
					Util.SetWidgetEnable(obj, true, true);
				}
			}
			if(storyWidgets != null) {
				foreach(var obj in storyWidgets) {
					Util.SetWidgetEnable(obj, true, true);
				}
			}
			if(hasCampaign && campaignWidgets != null) {
				foreach(var obj in campaignWidgets) {
					Util.SetWidgetEnable(obj, false, true);
				}
			} else if(hasStory && storyWidgets != null) {
				foreach(var obj in storyWidgets) {
					Util.SetWidgetEnable(obj, false, true);
				}
			} else {
				if(campaignWidgets != null) {
					foreach(var obj in campaignWidgets) {
						Util.SetWidgetEnable(obj, false, true);
					}
				}
				if(storyWidgets != null) {
					foreach(var obj in storyWidgets) {
						Util.SetWidgetEnable(obj, false, true);
					}
				}
			}

			// 注意事項
			GameObject noticeObject = product.GetLayoutControl("Notice");
			if(deckIndex == 5) {
				noticeObject = product.GetLayoutControl("UniqueName_06_06");
			}
			UILabel noticeTitleLabel = Util.GetComponent<UILabel>(noticeObject, "Label_InfoTitle", false);
			UISprite notice0Sprite = Util.GetComponent<UISprite>(noticeObject, "Sprite_Icon1", false);
			UILabel notice0Label = Util.GetComponent<UILabel>(noticeObject, "Label_Cost", false);
			UISprite notice1Sprite = Util.GetComponent<UISprite>(noticeObject, "Sprite_Icon2", false);
			UILabel notice1Label = Util.GetComponent<UILabel>(noticeObject, "Label_Battle", false);

			// 情報
			GameObject infoRoot = product.GetLayoutControl("UniqueName_01");
			// Colosseum windows show the opponent's name in "UniqueName_01" and keep their info
			// block under "Info" instead.
			if(deckIndex == 4 || deckIndex == 5) {
				Util.SetText(Util.GetComponent<UILabel>(infoRoot, "Label_BonusTitle", false), Util.GetGuiText("$clm_ttl_Opp"), true);
				Util.SetText(Util.GetComponent<UILabel>(infoRoot, "Label_Name", false), Util.GetGuiText(opponentName), true);
				infoRoot = product.GetLayoutControl("Info");
			}
			GameObject infoObject = Util.FindAllChildrenGameObject(infoRoot, "Infor", false);
			UILabel infoTitleLabel = Util.GetComponent<UILabel>(infoObject, "Label_InfoTitle", false);
			UILabel costLabel = Util.GetComponent<UILabel>(infoObject, "Label_Cost", false);
			_costNumLabel = Util.GetComponent<UILabel>(infoObject, "Label_StaminaNum", false);
			UILabel battleLabel = Util.GetComponent<UILabel>(infoObject, "Label_Battle", false);
			_battleCountNumLabel = Util.GetComponent<UILabel>(infoObject, "Label_BattleNum", false);

			GameObject boxObject = Util.FindAllChildrenGameObject(infoRoot, "Box", false);
			UISprite[] rewardSprites = new UISprite[] {
				Util.GetComponent<UISprite>(boxObject, "Sprite_BoxLv3", false),
				Util.GetComponent<UISprite>(boxObject, "Sprite_Waku", false)
			};

			GameObject dangerLevelObject = Util.FindAllChildrenGameObject(infoRoot, "Danger", false);
			GameObject[] dangerBases = new GameObject[] {
				Util.FindAllChildrenGameObject(dangerLevelObject, "Sprite_DangerBase1", false),
				Util.FindAllChildrenGameObject(dangerLevelObject, "Sprite_DangerBase2", false),
				Util.FindAllChildrenGameObject(dangerLevelObject, "Sprite_DangerBase3", false),
				Util.FindAllChildrenGameObject(dangerLevelObject, "Sprite_DangerBase4", false),
				Util.FindAllChildrenGameObject(dangerLevelObject, "Sprite_DangerBase5", false)
			};
			GameObject[] dangerLevels = new GameObject[] {
				Util.FindAllChildrenGameObject(dangerLevelObject, "DangerLv1", false),
				Util.FindAllChildrenGameObject(dangerLevelObject, "DangerLv2", false),
				Util.FindAllChildrenGameObject(dangerLevelObject, "DangerLv3", false),
				Util.FindAllChildrenGameObject(dangerLevelObject, "DangerLv4", false),
				Util.FindAllChildrenGameObject(dangerLevelObject, "DangerLv5", false)
			};

			// 難易度アイコン
			GameObject[] storyIcons = new GameObject[] { product.GetLayoutControl("Icon"), product.GetLayoutControl("Icon_hard"), product.GetLayoutControl("Icon_hard2") };
			string targetGadgetName = Ixrelin.Field.Api.GetTargetGadgetName();
			int[] targetLevels = new int[] {
				Ixrelin.Field.Api.GetTargetLevel(targetGadgetName, true, false, 0, _specificJob),
				Ixrelin.Field.Api.GetTargetLevel(targetGadgetName, true, false, 1, _specificJob),
				Ixrelin.Field.Api.GetTargetLevel(targetGadgetName, true, false, 2, _specificJob)
			};
			for(int i = 0; i < storyIcons.Length; i++) {
				Util.SetWidgetEnable(storyIcons[i], false, true);
			}
			int storyLevel = Ixrelin.Db.Api.GetStoryLevel();
			if(targetLevels[0] == targetLevels[1] && targetLevels[0] == targetLevels[2]) {
				storyLevel = 0;
			}
			Util.SetWidgetEnable(storyIcons[storyLevel], true, true);
			Util.SetSprite(Util.GetComponent<UISprite>(storyIcons[0], "Sprite_Icon", false), "icon_regionmap_04", null);
			Util.SetText(Util.GetComponent<UILabel>(storyIcons[1], "Label_Hard", false), Util.GetGuiText("$fld_dif_hard"), true);
			Util.SetText(Util.GetComponent<UILabel>(storyIcons[2], "Label_Hard", false), Util.GetGuiText("$fld_dif_hard2"), true);

			Util.SetText(headerLabel, Util.GetGuiText(headerText), true);
			Util.SetText(infoTitleLabel, Util.GetGuiText("$area_inf_info"), true);
			Util.SetText(costLabel, Util.GetGuiText("$area_inf_cost"), true);
			Util.SetText(battleLabel, Util.GetGuiText("$area_inf_bt"), true);
			Util.SetText(bonusTitleLabel, Util.GetGuiText("$area_inf_bonus"), true);
			Util.SetText(campaignLabel, Util.GetGuiText("$area_inf_cam"), true);
			Util.SetText(storyLabel, Util.GetGuiText("$area_inf_story"), true);
			Util.SetText(dangerLabel, Util.GetGuiText("$area_inf_lvrw"), true);
			Util.SetText(dangerLevelLabel, Util.GetGuiText("$area_inf_lv"), true);
			Util.SetText(noticeTitleLabel, Util.GetGuiText("$area_inf_ntc"), true);

			// The notice widgets are blanked first, so an empty noticeId leaves both rows empty.
			if(notice0Sprite != null) {
				notice0Sprite.spriteName = "icon_claer";
			}
			if(notice1Sprite != null) {
				notice1Sprite.spriteName = "icon_claer";
			}
			Util.SetText(notice0Label);
			Util.SetText(notice1Label);
			if(!string.IsNullOrEmpty(noticeId)) {
				SetupNotice(noticeId, notice0Sprite, notice1Sprite, notice0Label, notice1Label);
			}

			// 報酬
			string rewardSpriteName = string.Empty;
			string rewardFrameName = string.Empty;
			// A reward icon and frame are shown only while pool flag bit 524288 is clear and a
			// reward sprite exists. Otherwise both are cleared.
			if((savedPool.localFlag & 524288u) == 0u) {
				rewardSpriteName = GuiFieldMenu.GetRewardSpriteName(_tapGadgetName);
				rewardFrameName = "region_gauge";
			}
			if(string.IsNullOrEmpty(rewardSpriteName)) {
				rewardSpriteName = "icon_claer";
				rewardFrameName = "icon_claer";
			}
			rewardSprites[0].spriteName = rewardSpriteName;
			rewardSprites[1].spriteName = rewardFrameName;

			_diffLevelListArray = new List<GameObject>[] { new List<GameObject>(), new List<GameObject>(), new List<GameObject>(), new List<GameObject>(), new List<GameObject>() };
			// Each difficulty level gets its label text and its base and level widgets paired in
			// _diffLevelListArray, so _UpdateSelectDeck can switch a whole level on or off.
			if(dangerBases != null) {
				for(int i = 0; i < dangerBases.Length; i++) {
					Util.SetText(Util.GetComponent<UILabel>(dangerLevels[i], "Label_Danger", false), Util.GetGuiText("$area_inf_lv"), true);
					_diffLevelListArray[i].Add(dangerBases[i]);
					_diffLevelListArray[i].Add(dangerLevels[i]);
				}
			}

			// Lobi録画
			_lobiToggleRec = null;
			GameObject recWindow = product.GetLayoutControl("RecButtonWindow");
			Util.SetWidgetEnable(recWindow, Ixrelin.Db.Api.IsEnableLobiMode(), true);
			Util.SetText(Util.GetComponent<UILabel>(recWindow, "Label_header", false));
			Util.SetText(Util.GetComponent<UILabel>(recWindow, "Label_Discription", false));
			GameObject rec = product.GetLayoutControl("Button_Rec");
			if(rec != null) {
				Util.SetWidgetEnable(rec, Ixrelin.Db.Api.IsEnableLobiMode(), true);
				GameObject recObjectOff = Util.FindAllChildrenGameObject(rec, "Tab01", false);
				GameObject recObjectOn = Util.FindAllChildrenGameObject(rec, "Tab02", false);
				GameObject recObjectIncompatible = Util.FindAllChildrenGameObject(rec, "incompatible", false);
				// When recording is enabled but not supported, both tabs are hidden and the
				// incompatible notice is shown with "$msg_btn_norec".
				if(Ixrelin.Db.Api.IsEnableLobiMode()) {
					if(Ixrelin.Lobi.Api.IsLobiSupported()) {
						UIToggle recToggleOff = Util.GetComponent<UIToggle>(recObjectOff, "Button", false);
						UIToggle recToggleOn = Util.GetComponent<UIToggle>(recObjectOn, "Button", false);
						_lobiToggleRec = recToggleOff;
						recToggleOff.value = !FieldManager.Instance.captureLobi;
						recToggleOn.value = FieldManager.Instance.captureLobi;
						Util.SetWidgetEnable(recObjectIncompatible, false, true);
					} else {
						Util.SetText(Util.GetComponent<UILabel>(recObjectIncompatible, "Label", false), Util.GetGuiText("$msg_btn_norec"), true);
						Util.SetWidgetEnable(recObjectOff, false, true);
						Util.SetWidgetEnable(recObjectOn, false, true);
						Util.SetWidgetEnable(recObjectIncompatible, true, true);
					}
				}
			}

			GameObject view = product.GetLayoutControl("Button_View");
			Util.SetWidgetEnable(view, Ixrelin.Db.Api.IsEnableLobiMode(), true);

			// カメラ
			_lobiToggleCamera = null;
			_lobiToggleMic = null;
			GameObject checkbox1 = product.GetLayoutControl("Checkbox1");
			GameObject cameraObject = Util.FindAllChildrenGameObject(checkbox1, "RecordCheckbox", false);
			UILabel cameraLabel = Util.GetComponent<UILabel>(cameraObject, "Label", false);
			Util.SetText(cameraLabel, Util.GetGuiText("$msg_btn_cam"), true);
			// The camera toggle is kept only when recording is enabled and the camera is
			// supported. The incompatible label shows only when recording is enabled but the
			// camera is not supported, and the microphone below follows the same rule.
			bool enableCamera = Ixrelin.Db.Api.IsEnableLobiMode() && Ixrelin.Lobi.Api.IsLobiCameraSupported();
			if(cameraObject != null && enableCamera) {
				_lobiToggleCamera = cameraObject.GetComponent<UIToggle>();
				_lobiToggleCamera.value = DbManager.Instance._lobi_selfCamera;
			}
			Util.SetWidgetEnable(cameraObject, enableCamera, true);
			GameObject cameraIncompatible = Util.FindAllChildrenGameObject(checkbox1, "incompatible", false);
			UILabel cameraIncompatibleLabel = Util.GetComponent<UILabel>(cameraIncompatible, "Label", false);
			Util.SetText(cameraIncompatibleLabel, Util.GetGuiText("$msg_btn_nocam"), true);
			Util.SetWidgetEnable(cameraIncompatible, Ixrelin.Db.Api.IsEnableLobiMode() && !Ixrelin.Lobi.Api.IsLobiCameraSupported(), true);

			// マイク
			GameObject checkbox2 = product.GetLayoutControl("Checkbox2");
			GameObject micObject = Util.FindAllChildrenGameObject(checkbox2, "RecordCheckbox", false);
			UILabel micLabel = Util.GetComponent<UILabel>(micObject, "Label", false);
			Util.SetText(micLabel, Util.GetGuiText("$msg_btn_mic"), true);
			bool enableMic = Ixrelin.Db.Api.IsEnableLobiMode() && Ixrelin.Lobi.Api.IsLobiMicSupported();
			if(micObject != null && enableMic) {
				_lobiToggleMic = micObject.GetComponent<UIToggle>();
				_lobiToggleMic.value = DbManager.Instance._lobi_selfMic;
			}
			Util.SetWidgetEnable(micObject, enableMic, true);
			GameObject micIncompatible = Util.FindAllChildrenGameObject(checkbox2, "incompatible", false);
			UILabel micIncompatibleLabel = Util.GetComponent<UILabel>(micIncompatible, "Label", false);
			Util.SetText(micIncompatibleLabel, Util.GetGuiText("$msg_btn_nomic"), true);
			Util.SetWidgetEnable(micIncompatible, Ixrelin.Db.Api.IsEnableLobiMode() && !Ixrelin.Lobi.Api.IsLobiMicSupported(), true);

			// 戦闘スキップ
			_ignoreBattleToggle = null;
			GameObject ignore = product.GetLayoutControl("Button_Item");
			GameObject ignoreObjectOff = Util.FindAllChildrenGameObject(ignore, "Tab01", false);
			GameObject ignoreObjectOn = Util.FindAllChildrenGameObject(ignore, "Tab02", false);
			GameObject ignoreObjectIncompatible = Util.FindAllChildrenGameObject(ignore, "incompatible", false);
			if(ignore != null) {
				uint banishCount = Ixrelin.Db.Api.getTicketCount(Ixrelin.Db.Api.TICKET_TYPE.TICKET_TYPE_BANISH);
				if(banishCount > 0u) {
					bool bossVisible;
					bool bossHidden;
					string hiddenBossName;
					Ixrelin.Field.Api.GetVisibleBossHidden(elemGadget.GetId(), out bossVisible, out bossHidden, out hiddenBossName);
					var elemTicket = StringRecordSheet.Find("iBanishTicket");
					string ticketName = Util.GetGuiText(elemTicket.GetStringValue1()).GetText();
					string ticketUnit = Util.GetGuiText(elemTicket.GetStringValue2()).GetText();
					GuiText itemText = Util.GetGuiText(string.Format(Util.GetGuiText("$area_msg_018").GetText(), ticketName, banishCount.ToString(), ticketUnit));

					bool enableIgnore = true;
					if(!string.IsNullOrEmpty(hiddenBossName)) {
						enableIgnore = false;
					}
					if(elemRegion.GetCost() == 5) {
						enableIgnore = false;
					}
					string disableReason;
					if(!Ixrelin.Field.Api.IsUseIgnoreBattle(_tapGadgetName, out disableReason)) {
						enableIgnore = false;
					}

					if(enableIgnore) {
						Util.SetWidgetEnable(ignoreObjectOff, true, true);
						Util.SetWidgetEnable(ignoreObjectOn, true, true);
						Util.SetWidgetEnable(ignoreObjectIncompatible, false, true);
						UIToggle ignoreToggleOff = Util.GetComponent<UIToggle>(ignoreObjectOff, "Button", false);
						UIToggle ignoreToggleOn = Util.GetComponent<UIToggle>(ignoreObjectOn, "Button", false);
						// Both tabs start from FieldManager.ignoreBattle, which Init reset to
						// false, so the off tab starts selected on each new flow.
						ignoreToggleOff.value = !FieldManager.Instance.ignoreBattle;
						ignoreToggleOn.value = FieldManager.Instance.ignoreBattle;
						_ignoreBattleToggle = ignoreToggleOff;
					} else {
						Util.SetWidgetEnable(ignoreObjectOff, false, true);
						Util.SetWidgetEnable(ignoreObjectOn, false, true);
						Util.SetWidgetEnable(ignoreObjectIncompatible, true, true);
					}
					Util.SetText(Util.GetComponent<UILabel>(ignoreObjectOff, "Label_Item", true), itemText, true);
					Util.SetText(Util.GetComponent<UILabel>(ignoreObjectOn, "Label_Item", true), itemText, true);
					Util.SetText(Util.GetComponent<UILabel>(ignoreObjectIncompatible, "Label_Item", true), itemText, true);
				} else {
					// With no banish tickets, all three skip widgets are hidden and
					// _ignoreBattleToggle stays null, so _IsIgnoreBattle falls back to
					// FieldManager.
					Util.SetWidgetEnable(ignoreObjectOff, false, true);
					Util.SetWidgetEnable(ignoreObjectOn, false, true);
					Util.SetWidgetEnable(ignoreObjectIncompatible, false, true);
				}
			}

			// クイック選択
			GameObject quickSelect = product.GetLayoutControl("Button_QuickSelect");
			_quickSelectOnObject = Util.FindAllChildrenGameObject(quickSelect, "Tab01", true);
			_quickSelectOffObject = Util.FindAllChildrenGameObject(quickSelect, "Tab02", true);
			GameObject next = product.GetLayoutControl("UniqueName_02");
			_selectDeckNextButtonLabel = Util.GetComponent<UILabel>(next, "Label", true);
			_UpdateSelectDeckNextButtonLabel(_quickSelectOnObject, _quickSelectOffObject, _selectDeckNextButtonLabel);

			_tutorialSelectDeckNextButton = Util.FindAllChildrenGameObject(product.GetLayoutControl("UniqueName_02"), "Button", false);

			if(_targetDeck != null) {
				// Dragging is disabled while any of the three select-battle tutorial singletons
				// exists.
				if(Util.IsExistSingleton<GuiSelectBattle0Tutorial>() || Util.IsExistSingleton<GuiSelectBattle1Tutorial>() || Util.IsExistSingleton<GuiSelectBattle2Tutorial>()) {
					_targetDeck.EnableDragDeck = false;
				} else {
					_targetDeck.EnableDragDeck = true;
				}
			}

			Api.PlaySE(SoundEffectKind.system_se_window_in, false);
			product.ShowHideLayoutControl(true, false);
			// Called once before the show animation, so the badges and cost labels are already
			// filled on the first visible frame.
			_UpdateSelectDeck();
			_cancel = false;
			_Status = Status.SelectDeckShowInit;
		}
		break;
		// One frame after the window opens, the deck is set to the main kind, its job advantage is
		// applied again, and the saved deck is selected.
		case Status.SelectDeckShowInit:
		{
			if(_targetDeck != null) {
				_targetDeck.deckKind = GuiCardDeckList.DeckKind.Main;
				SetupAdvantageJobCardDeckList(_targetDeck);
				_targetDeck.SetActiveIndex(_changeDeck);
			}
			_Status = Status.SelectDeckShowWait;
		}
		break;
		case Status.SelectDeckShowWait:
		{
			_UpdateSelectDeck();
			GuiProduct product = Util.GetProduct<GuiProduct>(_targetSelectDeck);
			// The flow moves to SelectDeck only when the show animation reports complete. From
			// then on the tap handlers accept input.
			if(product.IsShowHideLoopLayoutControl(true)) {
				if(_targetDeck != null) {
					_targetDeck.UpdateInfo();
				}
				_Status = Status.SelectDeck;
			}
		}
		break;
		case Status.SelectDeck:
		_UpdateSelectDeck();
		break;
		// Entered from __OnTapIncompatibleIgnoreBattle. The flow waits until the OK box returns a
		// result other than -1, then returns to SelectDeck.
		case Status.DisableIgnoreBattle:
		if(_disableIgnoreBattleHandle != null && Util.CheckMessageBox(ref _disableIgnoreBattleHandle) != -1) {
			_disableIgnoreBattleHandle = null;
			_Status = Status.SelectDeck;
		}
		break;
		// Starts hiding the deck window and saves the player's choices: recording, camera,
		// microphone and skip. Choosing to skip also turns recording off. Saving the client data
		// is queued asynchronously.
		case Status.SelectDeckHide:
		{
			_UpdateSelectDeck();
			GuiProduct product = Util.GetProduct<GuiProduct>(_targetSelectDeck);
			product.ShowHideLayoutControl(false, false);
			if(_lobiToggleRec != null) {
				FieldManager.Instance.captureLobi = !_lobiToggleRec.value;
			}
			if(_lobiToggleCamera != null) {
				DbManager.Instance._lobi_selfCamera = _lobiToggleCamera.value;
			}
			if(_lobiToggleMic != null) {
				DbManager.Instance._lobi_selfMic = _lobiToggleMic.value;
			}
			if(_ignoreBattleToggle != null) {
				FieldManager.Instance.ignoreBattle = _IsIgnoreBattle();
				_ignoreBattleToggle = null;
				if(FieldManager.Instance.ignoreBattle) {
					FieldManager.Instance.captureLobi = false;
				}
			}
			Ixrelin.App.Api.AddAsyncCommand(new AsyncCommandManager.AsyncCommandCallBack(DbManager.execClientSaveData2), false);
			_Status = Status.SelectDeckHideWait;
		}
		break;
		case Status.SelectDeckHideWait:
		{
			_UpdateSelectDeck();
			GuiProduct product = Util.GetProduct<GuiProduct>(_targetSelectDeck);
			// The window closes only after its hide animation ends and every BonusContainer is
			// empty. Because _Status is now past SelectDeck, _UpdateSelectDeck keeps hiding the
			// badges meanwhile.
			bool bonusEnd = true;
			for(int i = 0; i < _bonusContainers.Length; i++) {
				if(!_bonusContainers[i].IsEnd()) {
					bonusEnd = false;
					break;
				}
			}
			if(product.IsShowHideLoopLayoutControl(false) && bonusEnd) {
				_lobiToggleRec = null;
				_lobiToggleMic = null;
				_lobiToggleCamera = null;
				Util.SetActive(product.gameObject, false);
				// On cancel the flow goes back to the entry selection when the state change names
				// an entry record with a name. Otherwise it ends.
				if(_cancel) {
					string stateChangeName = Ixrelin.Field.Api.GetStateChangeName(_tapGadgetName);
					var elemStateChange = Ixrelin.Field.Api.GetElementStateChange(stateChangeName);
					var elemEntry = ArrayRecordSheet.Find(elemStateChange.GetText114());
					if(elemEntry != null && !string.IsNullOrEmpty(elemEntry.GetEntryName())) {
						_Status = Status.SelectEntry;
					} else {
						_Status = Status.Hide;
					}
				} else {
					m_MsgHandle = null;
					_Status = Status.CheckSpecificJob;
				}
			}
		}
		break;
		// Checks that the deck's main job and sub job both equal the required job. The sub job
		// comes from slot _changeDeck + 12 and is checked only when job change is enabled;
		// otherwise it is treated as matching. Example: deck 2 reads its sub job from slot 14.
		case Status.CheckSpecificJob:
		{
			if(_specificJob == Ixrelin.App.Api.JobType.None) {
				m_MsgHandle = null;
				_Status = Status.CheckStamina;
			} else {
				var mainSlot = Ixrelin.Db.Api.GetJobCardInfoSlot(_changeDeck);
				var subSlot = Ixrelin.Db.Api.GetJobCardInfoSlot(_changeDeck + 12);
				var mainJob = Ixrelin.App.Api.GetJobType((Ixrelin.Db.Api.JOB_TYPE)mainSlot.job_type);
				var subJob = _specificJob;
				if(Ixrelin.Db.Api.IsEnableJobChange()) {
					subJob = Ixrelin.App.Api.GetJobType((Ixrelin.Db.Api.JOB_TYPE)subSlot.job_type);
				}
				if(mainJob != _specificJob || subJob != _specificJob) {
					var elemStateChange = RecordSheet21.Find(Ixrelin.Field.Api.GetStateChangeName(_tapGadgetName));
					var elemEntry = ArrayRecordSheet.Find(elemStateChange.GetText114());
					// The message box is polled every frame. Any result other than -1 closes it
					// and returns to the deck window, where the player can choose another deck.
					int result = Util.CheckMessageBox(ref m_MsgHandle, elemEntry.GetMessageTitle(), elemEntry.GetMessageText(), GuiMessageBox.Buttons.OK, GuiMessageBox.Skin.Default, false, null, SoundEffectKind.system_se_window_in);
					if(result != -1) {
						_Status = Status.SelectDeckShow;
						m_MsgHandle = null;
					}
				} else {
					m_MsgHandle = null;
					_Status = Status.CheckStamina;
				}
			}
		}
		break;
		// The cost is the target's stamina, replaced by the entry cost for entry selections and
		// set to zero when skipping. The checks run in order: card folder full, then maximum
		// stamina too low, then current stamina too low. Example: a cost of 20 with a maximum of
		// 50 and a current stamina of 12 opens the recovery dialog.
		case Status.CheckStamina:
		{
			int needStamina = Ixrelin.Field.Api.GetTargetStamina(_tapGadgetName, _specificJob);
			if(_selectEntry) {
				needStamina = _selectEntryNeedStamina;
			}
			if(_IsIgnoreBattle()) {
				needStamina = 0;
			}
			int staminaNow = Ixrelin.Db.Api.GetParameter(DbManager.ParameterType.StaminaNow);
			int staminaMax = Ixrelin.Db.Api.GetParameter(DbManager.ParameterType.StaminaMax);

			if(Ixrelin.Db.Api.IsOverCardFolder(false)) {
				// カード所持数オーバー
				int result = Util.CheckMessageBox(ref m_MsgHandle, "$msg_title_009", "$field_msg_007", GuiMessageBox.Buttons.FromText, GuiMessageBox.Skin.Default, false, null, SoundEffectKind.system_se_window_in);
				if(result != -1) {
					GuiManager.Instance.MainMenuTabOpen(GuiMainMenu.TabKind.Card);
					_Status = Status.Hide;
					m_MsgHandle = null;
				}
			} else if(staminaMax < needStamina) {
				// 最大スタミナ不足
				int result = Util.CheckMessageBox(ref m_MsgHandle, "$msg_title_018", "$area_msg_017", GuiMessageBox.Buttons.OK, GuiMessageBox.Skin.Default, false, null, SoundEffectKind.system_se_window_in);
				if(result != -1) {
					_Status = Status.Hide;
					m_MsgHandle = null;
				}
			} else if(staminaNow < needStamina) {
				// スタミナ回復
				string recoverText = Util.GetRecoverStaminaStr(false);
				int result = Util.CheckMessageBox(ref m_MsgHandle, "$msg_title_006", recoverText, GuiMessageBox.Buttons.FromText, GuiMessageBox.Skin.Default, false, null, SoundEffectKind.system_se_attention_01);
				switch(result) {
					case 0:
					{
						int recoverCost = Ixrelin.Db.Api.GetRecoverStaminaCost();
						// With no stamina ticket, and when CreateFairyStoneCheckFlow starts a
						// stone-purchase flow, the flow waits on that purchase. Otherwise the
						// RecoverStamina server command is queued and the timer starts at zero.
						if(Ixrelin.Db.Api.getTicketCount(Ixrelin.Db.Api.TICKET_TYPE.TICKET_TYPE_STAMINA) <= 0u && Api.CreateFairyStoneCheckFlow(recoverCost)) {
							_Status = Status.BuyMagicStoneWait;
						} else {
							m_TaskId = Ixrelin.App.Api.AddMainAsyncCommand(new AsyncCommandManager.AsyncCommandCallBack(NetworkManager.execCommandCoordinateWithIdentifier), "RecoverStamina");
							_timer = new PreciseTime(0L);
							_Status = Status.RecoverStaminaCommandWait;
						}
						m_MsgHandle = null;
					}
					break;
					// Declining the recovery returns to the screen that came before: the entry
					// selection or the deck window.
					case 1:
					if(_selectEntry) {
						_Status = Status.SelectEntry;
					} else {
						_Status = Status.SelectDeckShow;
					}
					m_MsgHandle = null;
					break;
				}
			} else if(_selectEntry) {
				_Status = Status.StartColosseumEntry;
			} else {
				// A message box left over from an earlier check is destroyed before the flow moves
				// on.
				if(m_MsgHandle != null) {
					Api.DestroyProduct(m_MsgHandle);
					m_MsgHandle = null;
				}
				_Status = Status.CheckSelectRental;
			}
		}
		break;
		// The flow waits until the queued command's task id is gone, then plays the heal effect on
		// the field menu's stamina display.
		case Status.RecoverStaminaCommandWait:
		{
			_timer += deltaTime;
			if(Ixrelin.App.Api.IsExistTaskId(m_TaskId)) {
				return;
			}
			GuiFieldMenu fieldMenu = GuiManager.Instance.GetProduct<GuiFieldMenu>();
			Ixrelin.Effect.Api.CreateMenuEffect(MenuEffectResident.m_heal_001, fieldMenu.StaminaEffObj, null, null);
			_Status = Status.RecoverStaminaWait;
		}
		break;
		case Status.RecoverStaminaWait:
		_timer += deltaTime;
		// Waits until more than one second has passed since the command was queued, then re-runs
		// the stamina check, which passes if the recovery filled enough stamina.
		if(_timer.GetSecond() > 1.0f) {
			m_MsgHandle = null;
			_Status = Status.CheckStamina;
		}
		break;
		case Status.BuyMagicStoneWait:
		if(Api.IsFinishFairyStoneCheckFlow()) {
			m_MsgHandle = null;
			_Status = Status.CheckStamina;
		}
		break;
		// When skipping is on, helper selection and confirmation are skipped. A helper is offered
		// unless the region cost is 5 or the state change's Number130 is non-zero.
		case Status.CheckSelectRental:
		{
			if(FieldManager.Instance.ignoreBattle) {
				_Status = Status.CheckIgnoreBattle;
			} else {
				DbManager.OuterPlayer supportPlayer = null;
				var elemStateChange = RecordSheet21.Find(Ixrelin.Field.Api.GetStateChangeName(_tapGadgetName));
				var elemRegion = SheetData2.Find(Ixrelin.Db.Api.GetRegionName());
				if(elemRegion.GetCost() != 5 && elemStateChange.GetNumber130() == 0) {
					// This needs at least one outer player loaded. With quick select, this first
					// player becomes the helper without the selection window.
					supportPlayer = DbManager.Instance._outerPlayers[0];
					_Status = Status.SelectRentalShow;
				} else {
					supportPlayer = null;
					FieldManager.Instance.lastSupportOuterPlayer = null;
					_Status = Status.CheckBattleShow;
				}
				// Quick select overrides both branches and starts the battle directly, with either
				// the first outer player or no helper.
				if(DbManager.Instance._quick_select_battle) {
					FieldManager.Instance.lastSupportOuterPlayer = supportPlayer;
					_Status = Status.StartBattle;
				}
			}
		}
		break;
		// Opens the helper window with the chosen deck and fills the player rows from DbManager's
		// outer players.
		case Status.SelectRentalShow:
		{
			SetupAdvantageJobCardDeckList(_selectRentalDeck);
			_selectRentalDeck.SetDeckInfo(_changeDeck, true);
			Util.SetActive(_selectRentalObj, true);
			GuiProduct product = Util.GetProduct<GuiProduct>(_selectRentalObj);
			GameObject header = product.GetLayoutControl("UniqueName_11");
			Util.SetText(Util.GetComponent<UILabel>(header, "Label_header", false), Util.GetGuiText("$area_spt_title"), true);
			GameObject listTitle = product.GetLayoutControl("UniqueName_02");
			Util.SetText(Util.GetComponent<UILabel>(listTitle, "Label_Num", false), Util.GetGuiText("$area_spt_list"), true);
			GameObject listObject = product.GetLayoutControl("UniqueName");
			_scrollBar = Util.GetComponent<UIScrollBar>(listObject, "Scroll Bar", true);
			_UpdatePlayerList(DbManager.Instance._outerPlayers, _GetCurrentDeckJob(), _selectRentalDeck);
			_selectRentalCancel = false;
			Api.PlaySE(SoundEffectKind.system_se_window_in, false);
			product.ShowHideLayoutControl(true, false);
			_UpdateSelectRental();
			_Status = Status.SelectRentalShowInit;
		}
		break;
		// A one-frame pause before waiting on the show animation.
		case Status.SelectRentalShowInit:
		_Status = Status.SelectRentalShowWait;
		break;
		case Status.SelectRentalShowWait:
		{
			GuiProduct product = Util.GetProduct<GuiProduct>(_selectRentalObj);
			if(product.IsShowHideLoopLayoutControl(true)) {
				// _targetDeck is the helper deck here, because SetupAdvantageJobCardDeckList set
				// it in SelectRentalShow.
				_targetDeck.UpdateInfo();
				_Status = Status.SelectRental;
			}
			_UpdateSelectRental();
		}
		break;
		case Status.SelectRental:
		_UpdateSelectRental();
		break;
		case Status.SelectRentalHide:
		{
			_UpdateSelectRental();
			GuiProduct product = Util.GetProduct<GuiProduct>(_selectRentalObj);
			product.ShowHideLayoutControl(false, false);
			_Status = Status.SelectRentalHideWait;
		}
		break;
		// Once hidden, a cancel returns to the deck window. A helper pick goes on to the
		// confirmation.
		case Status.SelectRentalHideWait:
		{
			_UpdateSelectRental();
			GuiProduct product = Util.GetProduct<GuiProduct>(_selectRentalObj);
			if(product.IsShowHideLoopLayoutControl(false)) {
				_scrollBar = null;
				Util.SetActive(_selectRentalObj, false);
				if(_selectRentalCancel) {
					_Status = Status.SelectDeckShow;
				} else {
					_Status = Status.CheckBattleShow;
				}
			}
		}
		break;
		// These four states refresh the helper list. They unload the outer players, wait for the
		// field to report them gone, request a new list from the server, then rebuild the rows and
		// return to SelectRental.
		case Status.ReloadOuterPlayer_UnloadOuterPlayer:
		DbManager.Instance._outerPlayers = null;
		Ixrelin.Field.Api.SetEndAreaFreeTalk(true);
		Ixrelin.Field.Api.SetViewTypeOuterPlayerViewMy(false);
		_Status = Status.ReloadOuterPlayer_UnloadOuterPlayerWait;
		break;
		case Status.ReloadOuterPlayer_UnloadOuterPlayerWait:
		if(Ixrelin.Field.Api.IsEndOuterPlayer()) {
			_Status = Status.ReloadOuterPlayer_RequestServer;
		}
		break;
		case Status.ReloadOuterPlayer_RequestServer:
		// The social time is cleared before the list request is queued.
		NetworkManager.clearSocialTime();
		m_TaskId = Ixrelin.App.Api.AddMainAsyncCommand(new AsyncCommandManager.AsyncCommandCallBack(NetworkManager.execOriginalCommandCoordinate), new NetworkManager.OriginalCommandArg(new AsyncCommandManager.AsyncCommandCallBack(NetworkManager.execListPlayers), null));
		_Status = Status.ReloadOuterPlayer_RequestServerWait;
		break;
		case Status.ReloadOuterPlayer_RequestServerWait:
		// When the task ends, the received players are repaired and shown in the rows, given back
		// to the field, and free talk is re-enabled.
		if(!Ixrelin.App.Api.IsExistTaskId(m_TaskId)) {
			DbManager.Instance.RepairOuterPlayer();
			_UpdatePlayerList(DbManager.Instance._outerPlayers, _GetCurrentDeckJob(), _selectRentalDeck);
			Ixrelin.Field.Api.SetOuterPlayer(DbManager.Instance._outerPlayers);
			Ixrelin.Field.Api.SetEndAreaFreeTalk(false);
			_Status = Status.SelectRental;
		}
		break;
		// Without a helper, the plain confirmation opens. With one, the helper's rental card is
		// copied into a CardInfo for the confirmation deck, and the helper's player card is shown
		// as well.
		case Status.CheckBattleShow:
		{
			if(FieldManager.Instance.lastSupportOuterPlayer == null) {
				Util.SetActive(_checkBattleNoRentalObj, true);
				GuiProduct product = Util.GetProduct<GuiProduct>(_checkBattleNoRentalObj);
				GameObject header = product.GetLayoutControl("UniqueName_11");
				Util.SetText(Util.GetComponent<UILabel>(header, "Label_header", false), Util.GetGuiText("$area_deck_conf"), true);
				Api.PlaySE(SoundEffectKind.system_se_window_in, false);
				product.ShowHideLayoutControl(true, false);
				SetupAdvantageJobCardDeckList(_checkBattleNoRentalDeck);
			} else {
				var rentalCard = new DbManager.CardInfo();
				rentalCard.card_name = FieldManager.Instance.lastSupportOuterPlayer.rentalCard.cardName;
				rentalCard.level = FieldManager.Instance.lastSupportOuterPlayer.rentalCard.level;
				rentalCard.ability_level = FieldManager.Instance.lastSupportOuterPlayer.rentalCard.ability_level;
				_checkBattleDeck.RentalCard = rentalCard;
				SetupAdvantageJobCardDeckList(_checkBattleDeck);
				Util.SetActive(_checkBattleObj, true);
				Util.SetActive(_rentalPlayerObj, true);
				GuiProduct product = Util.GetProduct<GuiProduct>(_checkBattleObj);
				GameObject header = product.GetLayoutControl("UniqueName");
				Util.SetText(Util.GetComponent<UILabel>(header, "Label_header", false), Util.GetGuiText("$area_spt_conf"), true);
				GameObject cardTitle = product.GetLayoutControl("UniqueName_04");
				Util.SetText(Util.GetComponent<UILabel>(cardTitle, "Label_Num", false), Util.GetGuiText("$area_spt_card"), true);
				_tutorialCheckBattleOkButton = Util.FindAllChildrenGameObject(product.GetLayoutControl("UniqueName_01"), "Button", false);
				_rentalPlayerInfo.OuterPlayer = FieldManager.Instance.lastSupportOuterPlayer;
				_rentalPlayerInfo.Refresh = true;
				Api.PlaySE(SoundEffectKind.system_se_window_in, false);
				product.ShowHideLayoutControl(true, false);
				Util.GetProduct<GuiProduct>(_rentalPlayerObj).ShowHideLayoutControl(true, false);
			}
			_checkBattleCancel = false;
			// _targetDeck is the confirmation deck set just above, so it is rebuilt showing
			// _changeDeck.
			_targetDeck.ReBuild(true);
			_targetDeck.SetDeckInfo(_changeDeck, true);
			_UpdateCheckBattle();
			_Status = Status.CheckBattleShowWait;
		}
		break;
		case Status.CheckBattleShowWait:
		{
			if(FieldManager.Instance.lastSupportOuterPlayer == null) {
				GuiProduct product = Util.GetProduct<GuiProduct>(_checkBattleNoRentalObj);
				if(product.IsShowHideLoopLayoutControl(true)) {
					_targetDeck.UpdateInfo();
					_Status = Status.CheckBattle;
				}
			} else {
				GuiProduct product = Util.GetProduct<GuiProduct>(_checkBattleObj);
				// With a helper, both the confirmation and the player card must finish showing
				// before input is accepted.
				if(product.IsShowHideLoopLayoutControl(true) && Util.GetProduct<GuiProduct>(_rentalPlayerObj).IsShowHideLoopLayoutControl(true)) {
					_targetDeck.UpdateInfo();
					_Status = Status.CheckBattle;
				}
			}
			_UpdateCheckBattle();
		}
		break;
		case Status.CheckBattle:
		_UpdateCheckBattle();
		break;
		case Status.CheckBattleHide:
		{
			_UpdateCheckBattle();
			if(FieldManager.Instance.lastSupportOuterPlayer == null) {
				GuiProduct product = Util.GetProduct<GuiProduct>(_checkBattleNoRentalObj);
				product.ShowHideLayoutControl(false, false);
			} else {
				GuiProduct product = Util.GetProduct<GuiProduct>(_checkBattleObj);
				product.ShowHideLayoutControl(false, false);
				Util.GetProduct<GuiProduct>(_rentalPlayerObj).ShowHideLayoutControl(false, false);
			}
			_Status = Status.CheckBattleHideWait;
		}
		break;
		case Status.CheckBattleHideWait:
		{
			_UpdateCheckBattle();
			// A cancel without a helper returns to the deck window. With a helper it returns to
			// CheckSelectRental, which reopens the helper window or, under quick select, starts
			// the battle.
			if(FieldManager.Instance.lastSupportOuterPlayer == null) {
				GuiProduct product = Util.GetProduct<GuiProduct>(_checkBattleNoRentalObj);
				if(product.IsShowHideLoopLayoutControl(false)) {
					Util.SetActive(product.gameObject, false);
					if(_checkBattleCancel) {
						_Status = Status.SelectDeckShow;
					} else {
						_Status = Status.StartBattle;
					}
				}
			} else {
				GuiProduct product = Util.GetProduct<GuiProduct>(_checkBattleObj);
				if(product.IsShowHideLoopLayoutControl(false) && Util.GetProduct<GuiProduct>(_rentalPlayerObj).IsShowHideLoopLayoutControl(false)) {
					Util.SetActive(product.gameObject, false);
					Util.SetActive(_rentalPlayerObj, false);
					if(_checkBattleCancel) {
						_Status = Status.CheckSelectRental;
					} else {
						_Status = Status.StartBattle;
					}
				}
			}
		}
		break;
		case Status.CheckIgnoreBattle:
		_checkIgnoreBattleHandle = null;
		_Status = Status.IgnoreBattleShow;
		break;
		case Status.IgnoreBattleShow:
		{
			// The player's banish ticket count is put into the "$fld_banish_002" message of the
			// Yes/No box.
			uint banishCount = Ixrelin.Db.Api.getTicketCount(Ixrelin.Db.Api.TICKET_TYPE.TICKET_TYPE_BANISH);
			string message = string.Format(Util.GetGuiText("$fld_banish_002").GetText(), banishCount);
			_checkIgnoreBattleHandle = Api.CreateMessageBox(new GuiMessageBox.Param(GuiMessageBox.Buttons.YesNo, "$fld_banish_000", message, GuiMessageBox.Skin.Default, SortId.MessageBox, false, null));
			_Status = Status.IgnoreBattleTapWait;
		}
		break;
		case Status.IgnoreBattleTapWait:
		{
			int result = Util.CheckMessageBox(ref _checkIgnoreBattleHandle);
			// 0 (yes) starts the battle with skipping, and 1 (no) returns to the deck window. Any
			// other result keeps waiting.
			switch(result) {
				case 0:
				_Status = Status.StartBattle;
				break;
				case 1:
				_Status = Status.SelectDeckShow;
				break;
			}
		}
		break;
		// Hands the battle over to the field by writing the chosen deck, the target, its rank plus
		// one as target id, and the required job, then moving the field step to TAP_GADGET.
		// Example: a target of rank 0 gets target id 1.
		case Status.StartBattle:
		{
			FieldManager.Instance.CurrentDeck = _changeDeck;
			var elemGadget = Ixrelin.Field.Api.GetElementGadget(_tapGadgetName);
			FieldManager.Instance.tapGadgetTargetId = (uint)(elemGadget.GetRank() + 1);
			FieldManager.Instance.tapGadget = _tapGadgetName;
			FieldManager.Instance._moveTargetGadget = _tapGadgetName;
			FieldManager.Instance._moveType = FieldManager.MOVE_TYPE.NORMAL;
			FieldManager.Instance._step = FieldManager.STEP.TAP_GADGET;
			FieldManager.Instance._specificJob = _specificJob;
			_Status = Status.Hide;
		}
		break;
		// Performs the same hand-over for a colosseum entry, which arrives here directly from
		// CheckStamina.
		case Status.StartColosseumEntry:
		{
			FieldManager.Instance.CurrentDeck = _changeDeck;
			var elemGadget = Ixrelin.Field.Api.GetElementGadget(_tapGadgetName);
			FieldManager.Instance.tapGadgetTargetId = (uint)(elemGadget.GetRank() + 1);
			FieldManager.Instance.tapGadget = _tapGadgetName;
			FieldManager.Instance._moveTargetGadget = _tapGadgetName;
			FieldManager.Instance._moveType = FieldManager.MOVE_TYPE.NORMAL;
			FieldManager.Instance._step = FieldManager.STEP.TAP_GADGET;
			FieldManager.Instance._specificJob = _specificJob;
			_Status = Status.Hide;
		}
		break;
		// Hide waits one frame before WaitHide sleeps the product, clears the tutorial buttons and
		// parks the machine at End.
		case Status.Hide:
		_Status = Status.WaitHide;
		break;
		case Status.WaitHide:
		_SleepProduct();
		_tutorialSelectDeckNextButton = null;
		_tutorialSelectRentalFirstButton = null;
		_tutorialCheckBattleOkButton = null;
		_Status = Status.End;
		break;
		case Status.End:
		break;
		}
	}

	/// <summary>
	/// The back button cancels only in the three states that accept input. In all other states the
	/// base result is returned unchanged.
	/// </summary>
	public override bool OnAndroidBackButtonClick() {
		bool result = base.OnAndroidBackButtonClick();
		switch(m_Status) {
			case Status.SelectDeck:
			__OnTapWindowCancelClick();
			result = true;
			break;
			case Status.SelectRental:
			__OnClickSelectRentalCancel();
			result = true;
			break;
			case Status.CheckBattle:
			__OnClickCheckBattleCancel();
			result = true;
			break;
		}
		return result;
	}

	/// <summary>
	/// Appends one Bonus for each rate above 0.01. Existing entries in bonusList are kept. Example:
	/// an exp rate of 1.5, a fire rate of 2.0 and all other rates 0 add [Exp 1.5, Fire 2.0]; a rate
	/// of exactly 0.01 is skipped.
	/// </summary>
	private static void UpdateCampaignList(CampaignSheet.CampaignRecord elemCampaign, bool licence, ref List<Bonus> bonusList) {
		if(elemCampaign == null) {
			return;
		}
		float[] scales = new float[] {
			elemCampaign.GetExpRate(),
			elemCampaign.GetGilRate(),
			elemCampaign.GetFireRate(),
			elemCampaign.GetWaterRate(),
			elemCampaign.GetWindRate(),
			elemCampaign.GetSoilRate(),
			elemCampaign.GetLightRate(),
			elemCampaign.GetDarkRate(),
			elemCampaign.GetAllStoneRate()
		};
		for(int i = 0; i < scales.Length; i++) {
			float scale = scales[i];
			if(scale > 0.01f) {
				Bonus bonus = new Bonus();
				bonus.type = (Bonus.Type)(i + 1);
				bonus.scale = scale;
				if(licence) {
					bonus.licence = true;
				}
				bonusList.Add(bonus);
			}
		}
	}

	/// <summary>
	/// Runs every frame while any deck window is showing, waiting, hiding or open. It refreshes the
	/// danger colours, the bonus rows, the visible difficulty level, and the cost and battle count.
	/// </summary>
	private void _UpdateSelectDeck() {
		var bonusLists = new List<Bonus>[] { new List<Bonus>(), new List<Bonus>(), new List<Bonus>() };

		// These vertical offsets per bonus row follow the container order: the first two rows at
		// -10 and the difficulty row at 65.
		var bonusParentPosY = new float[]{-10.0f, -10.0f, 65.0f};

		// The difficulty is shown as EasyPrey when skipping. Its integer value indexes
		// campaignArray and colors, so it must be 0 to 4.
		var diffLevel = Ixrelin.Battle.Api.GetDiffLevel(Ixrelin.Field.Api.GetTargetGadgetName(), _changeDeck, _specificJob);
		if(_IsIgnoreBattle()) {
			diffLevel = DiffLevel.EasyPrey;
		}
		var elemCurrentRegion = SheetData2.Find(Ixrelin.Db.Api.GetRegionName());
		// Regions with cost 5 get no bonus rows and no danger colouring.
		if ( elemCurrentRegion.GetCost() != 5 ) {
			bool hideBonus = true;

			if (_Status <= Status.SelectDeck) {
				hideBonus = false;
			}

			string bossCampaignId = string.Empty;
			var savedPool = Ixrelin.Field.Api.GetStatePoolSaveData(_tapGadgetName);
			if((savedPool.localFlag & 65536u) == 0) {
				var current = RecordSheet10.Find(_tapGadgetName);
				bossCampaignId = current.GetNotes();
			}

            string[] campaignArray = new string[] {Ixrelin.Field.Api.GetResidentString("diffLevel_IncrediblyEasyPlay_Campaign", "cDiffLevel_IncrediblyEasyPlay"), Ixrelin.Field.Api.GetResidentString("diffLevel_EasyPlay_Campaign", "cDiffLevel_EasyPlay"), 
                Ixrelin.Field.Api.GetResidentString("diffLevel_DecentChallenge_Campaign", "cDiffLevel_DecentChallenge"), Ixrelin.Field.Api.GetResidentString("diffLevel_VeryTough_Campaign", "cDiffLevel_VeryTough"), 
                Ixrelin.Field.Api.GetResidentString("diffLevel_IncrediblyTough_Campaign", "cDiffLevel_IncrediblyTough")}; 

            Color[] colors = new Color[] { new Color(0, 0.745098f, 1), new Color(0, 0.7058824f, 0.1176471f), new Color(1, 0.8627451f, 0.3921569f), new Color(0.8627451f, 0.3921569f, 0), new Color(0.7058824f, 0, 0), new Color(0.7450981f, 0.7450981f, 0.7450981f) };

			// Icons up to the current level take that level's colour, and the rest take the final
			// grey. Example: level 2 colours icons 0 to 2 with the third colour and icons 3 and 4
			// grey.
			for(int i = 0; i < _dangerSprites.Length; i ++) {
				if(i <= (int)diffLevel) {
                    Util.SetColor(_dangerSprites[i], colors[(int)diffLevel]);
				} else {
                    Util.SetColor(_dangerSprites[i], colors[colors.Length - 1]);
                }
			}

			// Colosseum battles blank the target's own campaign, so that row empties and its
			// badges fade out.
			var campaignIds = new string[] {_tapColosseum ? string.Empty : bossCampaignId, elemCurrentRegion.GetHint(), campaignArray[(int)diffLevel]};
			var campaignLicences = new bool[] {false, false, true};

			for (int i = 0; i < campaignIds.Length; ++i) {
				var campaignId = campaignIds[i];

                if (!string.IsNullOrEmpty(campaignId)) {
                    var campaign = CampaignSheet.Find(campaignId);
					campaign = Ixrelin.Db.Api.GetCampaignInfo(campaign);

					UpdateCampaignList(campaign, campaignLicences[i], ref bonusLists[i]);
                }
            }
			
			// Each container is given the current window's bonus root and its row offset every
			// frame, so switching windows moves new badges to the right place.
			for (int i = 0; i < _bonusContainers.Length; i++) {
				_bonusContainers[i].displayOffset = new Vector3(0, bonusParentPosY[i], 0);
				_bonusContainers[i].rootObject = _targetBonus;
				_bonusContainers[i].End = hideBonus;
				_bonusContainers[i].Update(this, campaignIds[i], campaignLicences[i]);
			}
		}

		// 表示する難易度を設定
		int index = (int)diffLevel;
		for (int i = 0; i < _diffLevelListArray.Length; i++) {
			var visible = false;
			if (index == i) {
				visible = true;
			}

			foreach (var obj in _diffLevelListArray[i]) {
				Util.SetWidgetEnable(obj, visible, true);
			}
		}

		int cost = Ixrelin.Field.Api.GetTargetStamina(_tapGadgetName, _specificJob);
		int battle = Ixrelin.Field.Api.GetTargetBattleCount(_tapGadgetName, _specificJob);
		// Skipping shows zero for both the stamina cost and the battle count.
		if(_IsIgnoreBattle()) {
			cost = 0;
			battle = 0;
		}

        Util.SetText(_costNumLabel, Util.GetGuiText(string.Format(Util.GetGuiText("$area_inf_costn").GetText(), cost)), true);
        Util.SetText(_battleCountNumLabel, Util.GetGuiText(string.Format(Util.GetGuiText("$area_inf_btn").GetText(), battle)), true);
	}
	
	/// <summary>
	/// The reload icon shows as enabled while the reload count is at most the resident maximum.
	/// Example: with a maximum of 3, counts 0 to 3 allow a reload and 4 does not. Without the
	/// resident value, the default 9999999 applies.
	/// </summary>
	private void _UpdateSelectRental() {
		for (int i = 0; i < _selectRentalCardItems.Count; i++) {
			var item = _selectRentalCardItems[i];
			item.OnUpdate();
		}
		
		if(DbManager.Instance._outerPlayerReloadCount < Ixrelin.Field.Api.GetResidentInteger("OuterPlayerRefreshMax", 9999999) + 1) {
			Util.SetSprite(_enableReloadSprite,"icon_update");
			Util.SetSprite(_disableReloadSprite,"icon_claer");
		} else {
			Util.SetSprite(_disableReloadSprite,"icon_update");
			Util.SetSprite(_enableReloadSprite,"icon_claer");
		}
	}
	
	private void _UpdateCheckBattle() {
		// The helper card is refreshed only while a helper is selected.
		if(_rentalPlayerInfo != null && FieldManager.Instance.lastSupportOuterPlayer != null) {
			_rentalPlayerInfo.Update();
		}
	}

	/// <summary>
	/// Rows are removed from the end, and each row's deck-toggle callback is detached from deckList
	/// first, so the deck list never calls back into a removed row.
	/// </summary>
	private void _RemoveItemList(GuiCardDeckList deckList) {
		for(int i = _itemList.ItemCount - 1; i >= 0; i--) {
			deckList.m_OnClickDeckToggle.Remove((_itemList.GetItem(i) as GuiSupportItemList.Item).Info.clickDeckToggleCallback);
			_itemList.RemoveItem(i);
		}
	}

	public static void UpdateTutorialOuterPlayer(ref DbManager.OuterPlayer tutoPlayer) {
		var elem = GammaSheet.Find("outer_tuto_00");
		DbManager.SetupOuterPlayer(ref tutoPlayer, elem);
	}
	
	/// <summary>
	/// Rows are created only up to the follow count, 5 unless the resident value says otherwise,
	/// and are then kept for later openings. After that, the first originalPlayerCount rows are
	/// rebound to the current players, deck and job. players must hold at least as many entries as
	/// the rows being created or rebound.
	/// </summary>
	private void _UpdatePlayerList(DbManager.OuterPlayer[] players, RecordSheet9.Record elemJob, GuiCardDeckList deckList) {
		int maxFollowCount = Ixrelin.Field.Api.GetResidentInteger("SelectBattleFollowPlayerCount", 5);
		int originalPlayerCount = players.Length;
		
		// チュートリアル用
		if(Util.IsExistSingleton<GuiSelectBattle0Tutorial>()) {
			_RemoveItemList(deckList);
			
			DbManager.OuterPlayer tutoPlayer0 = new DbManager.OuterPlayer();
			tutoPlayer0.Clear();
			UpdateTutorialOuterPlayer(ref tutoPlayer0);
			players[0] = tutoPlayer0;
			
			DbManager.OuterPlayer tutoPlayer1 = new DbManager.OuterPlayer();
			tutoPlayer1.Clear();
			var elem1 = GammaSheet.Find("outer_tuto_01");
			DbManager.SetupOuterPlayer(ref tutoPlayer1, elem1);
			players[1] = tutoPlayer1;
			
			originalPlayerCount = 2;
			maxFollowCount = 2;
		}
		
		if (_itemList.ItemCount < maxFollowCount) {
			int j = _itemList.ItemCount;
			int count = maxFollowCount - j;

			for (int i = 0; i < count; i++) {
				GuiSupportItemList.Item item = new GuiSupportItemList.Item( ("follow").ToString(), players[i] );
				_itemList.AddItem( item );
				item.gameObject.AddComponent<GuiProduct>();
				item.Initialize( gameObject, item.gameObject, i + j);
				
				// Each new row registers its deck-toggle callback on the deck list, and
				// _RemoveItemList detaches it again.
				deckList.m_OnClickDeckToggle.Add(item.Info.clickDeckToggleCallback);
			}

		} 
			for (int i = 0; i < originalPlayerCount; i++) {
				GuiSupportItemList.Item item = _itemList.GetItemIndex(i) as GuiSupportItemList.Item;

				item.Info.playerElemJob = elemJob;
				item._player = players[i];
				item.Info.OuterPlayer = players[i];
				item.Info.Refresh = true;
				item.Info.deckList = deckList;
				item.Info.deckListCurrentIndex = _changeDeck;
			}
		
		// The first row's blue button is exposed for the tutorial.
		if( _itemList.ItemCount > 0 ){
			GuiProduct itemProduct = Util.GetProduct<GuiProduct>(_itemList.GetItem( 0 ).gameObject);
			GameObject controlBlue = itemProduct.GetLayoutControl( "Button_Blue" );
			_tutorialSelectRentalFirstButton = Ixrelin.Gui.Util.FindAllChildrenGameObject(controlBlue, "Button", false);
		}
		
		// The list scrolls back to the top whenever it is rebuilt.
		_scrollBar.value = 0.0f;
	}

	// 選択
	public void __OnTapWindowMoveClick() {
		// The log text is empty unless MainLoop reports a TTY.
		string sLogOut = ( MainLoop.IsTTY() == false ? "" : "__OnTapWindowMoveClick()" );
		Util.ConsoleLog( sLogOut );
		
		// Taps are ignored outside SelectDeck, so taps during show or hide animations do nothing.
		// Every handler below uses the same gate for its own state.
		if(_Status != Status.SelectDeck) {
			return;
		}
		_Status = Status.SelectDeckHide;
	}

	// 取消
	private void __OnTapWindowCancelClick() {
		string sLogOut = ( MainLoop.IsTTY() == false ? "" : "__OnTapWindowCancelClick()" );
		Util.ConsoleLog( sLogOut );

		if(_Status != Status.SelectDeck) {
			return;
		}
		_cancel = true;
		_Status = Status.SelectDeckHide;
	}
	
	// 表示
	private void __OnTapWindowViewClick() {
		string sLogOut = ( MainLoop.IsTTY() == false ? "" : "__OnTapWindowViewClick()" );
		Util.ConsoleLog( sLogOut );

		if(_Status != Status.SelectDeck) {
			return;
		}
		// Opens the movie filter window over the deck window. The status stays SelectDeck.
		Api.CreateMovieFilterWindow(LobiWebViewTypeRegion.LobiWebViewTypeRegion_NOW, LobiWebViewTypeArea.LobiWebViewTypeArea_NOW);
	}
	
	// レコードボタン
	private void __OnTapToggleButtonOn() {
		string sLogOut = ( MainLoop.IsTTY() == false ? "" : "__OnTapToggleButtonOn()" );
		Util.ConsoleLog( sLogOut );

		if(_Status != Status.SelectDeck) {
			return;
		}
		// The record tabs only play a sound here. Their toggle state is read when SelectDeckHide
		// saves the choices.
		Util.PlayDecideSE(true);
	}
	private void __OnTapToggleButtonOff() {
		string sLogOut = ( MainLoop.IsTTY() == false ? "" : "__OnTapToggleButtonOff()" );
		Util.ConsoleLog( sLogOut );
		
		if(_Status != Status.SelectDeck) {
			return;
		}
		Util.PlayDecideSE(false);
	}

	// 戦闘スキップボタン
	private void __OnTapToggleIgnoreBattleOn() {
		string sLogOut = ( MainLoop.IsTTY() == false ? "" : "__OnTapToggleIgnoreBattleOn()" );
		Util.ConsoleLog( sLogOut );
		
		if(_Status != Status.SelectDeck) {
			return;
		}
		Util.PlayDecideSE(true);
	}
	private void __OnTapToggleIgnoreBattleOff() {
		string sLogOut = ( MainLoop.IsTTY() == false ? "" : "__OnTapToggleIgnoreBattleOff()" );
		Util.ConsoleLog( sLogOut );
		
		if(_Status != Status.SelectDeck) {
			return;
		}
		Util.PlayDecideSE(false);
	}
	private void __OnTapIncompatibleIgnoreBattle() {
		string sLogOut = ( MainLoop.IsTTY() == false ? "" : "__OnTapIncompatibleIgnoreBattle()" );
		Util.ConsoleLog( sLogOut );

		if(_Status != Status.SelectDeck) {
			return;
		}
		// While an explanation box is already open, further taps do not stack another one.
		if(_disableIgnoreBattleHandle != null) {
			return;
		}
		
		_disableIgnoreBattleHandle = Api.CreateMessageBox(new GuiMessageBox.Param(GuiMessageBox.Buttons.OK, "$fld_banish_000", "$fld_banish_001", GuiMessageBox.Skin.Default, SortId.MessageBox, false, null));
		_Status = Status.DisableIgnoreBattle;
	}
	
	/// <summary>
	/// Set while the "skip not available" message box is open, and cleared when DisableIgnoreBattle
	/// sees it answered.
	/// </summary>
	private Api.GuiHandle _disableIgnoreBattleHandle = null;

	// Lobiに保存するかレコードボタン
	private void __OnTapToggleButtonCamera() {
		string sLogOut = ( MainLoop.IsTTY() == false ? "" : "__OnTapToggleButtonCamera()" );
		Util.ConsoleLog( sLogOut );
		
		if(_Status != Status.SelectDeck) {
			return;
		}
		// The sound follows the toggle's value as it is after the tap.
		if (_lobiToggleCamera != null) {
			if (_lobiToggleCamera.value == true) {
				Util.PlayDecideSE(true);
			} else {
				Util.PlayDecideSE(false);
			}
		}
	}
	
	// Lobiにマイクを入れるかレコードボタン
	private void __OnTapToggleButtonMic() {
		string sLogOut = ( MainLoop.IsTTY() == false ? "" : "__OnTapToggleButtonMic()" );
		Util.ConsoleLog( sLogOut );

		if(_Status != Status.SelectDeck) {
			return;
		}
		if (_lobiToggleMic != null) {
			if (_lobiToggleMic.value == true) {
				Util.PlayDecideSE(true);
			} else {
				Util.PlayDecideSE(false);
			}
		}
	}

	// クイック選択
	private void __OnTapQuickSelectOn() {
		string sLogOut = ( MainLoop.IsTTY() == false ? "" : "__OnTapQuickSelectOn()" );
		Util.ConsoleLog( sLogOut );
		
		if(_Status != Status.SelectDeck) {
			return;
		}
		// Quick select cannot be changed in trial mode, where Init forces it on.
		if(Ixrelin.App.Api.IsTrialMode()) {
			return;
		}
		
		// Tab01 is visible only while quick select is on, so tapping it switches quick select off
		// and swaps the tabs and the button label.
		DbManager.Instance._quick_select_battle = false;
		
		_UpdateSelectDeckNextButtonLabel(_quickSelectOnObject, _quickSelectOffObject, _selectDeckNextButtonLabel);
	}
	private void __OnTapQuickSelectOff() {
		string sLogOut = ( MainLoop.IsTTY() == false ? "" : "__OnTapQuickSelectOff()" );
		Util.ConsoleLog( sLogOut );

		if(_Status != Status.SelectDeck) {
			return;
		}
		if(Ixrelin.App.Api.IsTrialMode()) {
			return;
		}
		
		// Tab02 is visible only while quick select is off, so tapping it switches quick select on.
		DbManager.Instance._quick_select_battle = true;
		
		_UpdateSelectDeckNextButtonLabel(_quickSelectOnObject, _quickSelectOffObject, _selectDeckNextButtonLabel);
	}

	// 助っ人選択
	private void __OnClickSelectRentalCancel() {
		string sLogOut = ( MainLoop.IsTTY() == false ? "" : "__OnClickSelectRentalCancel()" );
		Util.ConsoleLog( sLogOut );

		if(_Status != Status.SelectRental) {
			return;
		}

		_selectRentalCancel = true;
		_Status = Status.SelectRentalHide;
	}

	// 戦闘確認で決定
	public void __OnClickCheckBattleOk() {
		string sLogOut = ( MainLoop.IsTTY() == false ? "" : "__OnClickCheckBattleOk()" );
		Util.ConsoleLog( sLogOut );

		if(_Status != Status.CheckBattle) {
			return;
		}
		_Status = Status.CheckBattleHide;
	}

	// 戦闘確認で取消
	private void __OnClickCheckBattleCancel() {
		string sLogOut = ( MainLoop.IsTTY() == false ? "" : "__OnClickCheckBattleCancel()" );
		Util.ConsoleLog( sLogOut );

		if(_Status != Status.CheckBattle) {
			return;
		}
		_checkBattleCancel = true;
		_Status = Status.CheckBattleHide;
	}

	/// <summary>
	/// Uses the same count limit as _UpdateSelectRental. When the limit is reached, it only plays
	/// the cancel sound and stays in SelectRental.
	/// </summary>
	public void __OnReloadOuterPlayerClick() {
		string sLogOut = ( MainLoop.IsTTY() == false ? "" : "__OnReloadOuterPlayerClick()" );
		Util.ConsoleLog( sLogOut );

		if(_Status != Status.SelectRental) {
			return;
		}
		
		if(DbManager.Instance._outerPlayerReloadCount < Ixrelin.Field.Api.GetResidentInteger("OuterPlayerRefreshMax", 9999999) + 1) {
			_Status = Status.ReloadOuterPlayer_UnloadOuterPlayer;
			Ixrelin.Sound.Api.CreateSound(Ixrelin.Sound.SoundManager.SoundCategory.Gui, Ixrelin.Sound.Api.GetSoundResourceName("Resident"), "system_se_decision_01", 1.0f, 0, 0, false, -1, 1.0f);
		} else {
			Ixrelin.Sound.Api.CreateSound(Ixrelin.Sound.SoundManager.SoundCategory.Gui, Ixrelin.Sound.Api.GetSoundResourceName("Resident"), "system_se_cancel_01", 1.0f, 0, 0, false, -1, 1.0f);
		}
	}

	/// <summary>
	/// Each follow and thumbnail forwarder below passes a fixed index to the shared handler. The
	/// row buttons reach these forwarders by method name.
	/// </summary>
	public void __OnClickFollow0() {
		__OnClickFollow( 0 );
	}
	
	private void __OnClickFollow1() {
		__OnClickFollow( 1 );
	}

	private void __OnClickFollow2() {
		__OnClickFollow( 2 );
	}

	private void __OnClickFollow3() {
		__OnClickFollow( 3 );
	}

	private void __OnClickFollow4() {
		__OnClickFollow( 4 );
	}

	private void __OnClickFollow5() {
		__OnClickFollow( 5 );
	}

	private void __OnClickFollow6() {
		__OnClickFollow( 6 );
	}

	private void __OnClickFollow7() {
		__OnClickFollow( 7 );
	}

	private void __OnClickFollow8() {
		__OnClickFollow( 8 );
	}

	private void __OnClickFollow9() {
		__OnClickFollow( 9 );
	}
	
	private void __OnClickFollow10() {
		__OnClickFollow( 10 );
	}

	private void __OnClickFollow11() {
		__OnClickFollow( 12 );
	}

	private void __OnClickFollow13() {
		__OnClickFollow( 13 );
	}

	private void __OnClickFollow14() {
		__OnClickFollow( 14 );
	}

	private void __OnClickFollow15() {
		__OnClickFollow( 15 );
	}

	private void __OnClickFollow16() {
		__OnClickFollow( 16 );
	}

	private void __OnClickFollow17() {
		__OnClickFollow( 17 );
	}

	private void __OnClickFollow18() {
		__OnClickFollow( 18 );
	}

	private void __OnClickFollow19() {
		__OnClickFollow( 19 );
	}
	
	private void __OnClickFollowThumnail0() {
		__OnClickFollowThumnail( 0 );
	}
	
	private void __OnClickFollowThumnail1() {
		__OnClickFollowThumnail( 1 );
	}

	private void __OnClickFollowThumnail2() {
		__OnClickFollowThumnail( 2 );
	}

	private void __OnClickFollowThumnail3() {
		__OnClickFollowThumnail( 3 );
	}

	private void __OnClickFollowThumnail4() {
		__OnClickFollowThumnail( 4 );
	}

	private void __OnClickFollowThumnail5() {
		__OnClickFollowThumnail( 5 );
	}

	private void __OnClickFollowThumnail6() {
		__OnClickFollowThumnail( 6 );
	}

	private void __OnClickFollowThumnail7() {
		__OnClickFollowThumnail( 7 );
	}

	private void __OnClickFollowThumnail8() {
		__OnClickFollowThumnail( 8 );
	}

	private void __OnClickFollowThumnail9() {
		__OnClickFollowThumnail( 9 );
	}
	
	private void __OnClickFollowThumnail10() {
		__OnClickFollowThumnail( 10 );
	}

	private void __OnClickFollowThumnail11() {
		__OnClickFollowThumnail( 12 );
	}

	private void __OnClickFollowThumnail13() {
		__OnClickFollowThumnail( 13 );
	}

	private void __OnClickFollowThumnail14() {
		__OnClickFollowThumnail( 14 );
	}

	private void __OnClickFollowThumnail15() {
		__OnClickFollowThumnail( 15 );
	}

	private void __OnClickFollowThumnail16() {
		__OnClickFollowThumnail( 16 );
	}

	private void __OnClickFollowThumnail17() {
		__OnClickFollowThumnail( 17 );
	}

	private void __OnClickFollowThumnail18() {
		__OnClickFollowThumnail( 18 );
	}

	private void __OnClickFollowThumnail19() {
		__OnClickFollowThumnail( 19 );
	}


	/// <summary>
	/// The index selects from DbManager's outer players and must be within that array. The chosen
	/// player becomes the helper that CheckBattleShow reads.
	/// </summary>
	private void ClickRental(int index) {
		Util.PlayDecideSE(true);
		FieldManager.Instance.lastSupportOuterPlayer = DbManager.Instance._outerPlayers[index];
		_Status = Status.SelectRentalHide;
	}

	/// <summary>
	/// The row and thumbnail handlers share the same gate and the same effect.
	/// </summary>
	private void __OnClickFollow(int index) {
		string sLogOut = ( MainLoop.IsTTY() == false ? "" : ("__OnClickFollow" + index.ToString()) );
		Util.ConsoleLog( sLogOut );
		
		if(_Status != Status.SelectRental) {
			return;
		}
		ClickRental(index);
	}
	
	private void __OnClickFollowThumnail(int index) {
		string sLogOut = ( MainLoop.IsTTY() == false ? "" : ("__OnClickFollowThumnail" + index.ToString()) );
		Util.ConsoleLog( sLogOut );
		
		if(_Status != Status.SelectRental) {
			return;
		}
		ClickRental(index);
	}
	
	
	/// <summary>
	/// This is how the deck choice reaches the rest of the flow: while the deck window is open, the
	/// deck list's current index becomes _changeDeck.
	/// </summary>
	private void __OnCardDeckChangeCurrentItem() {
		string sLogOut = ( MainLoop.IsTTY() == false ? "" : "__OnCardDeckChangeCurrentItem" );
		Util.ConsoleLog( sLogOut );
		
		if(_Status != Status.SelectDeck) {
			return;
		}
		if(_targetDeck != null) {
			_changeDeck = _targetDeck.CurrentIndex;
		}
	}

	/// <summary>
	/// A long press is accepted only in SelectDeck and has no effect beyond logging.
	/// </summary>
	private void __OnCardDeckLongPress() {
		string sLogOut = ( MainLoop.IsTTY() == false ? "" : "__OnCardDeckLongPress" );
		Util.ConsoleLog( sLogOut );
		
		if(_Status != Status.SelectDeck) {
			return;
		}
	}
}
