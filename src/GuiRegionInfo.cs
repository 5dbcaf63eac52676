/*
 * Shows an information screen for the current region, run by a per-frame state machine in
 * OnUpdateProduct. It loads a management-key icon atlas only when the region record lists any key,
 * fills the summary labels and builds two scrolling item lists, then waits for input. The two tab
 * buttons choose which list is visible, and every switch rebuilds both lists through
 * _UpdateItemList. The numbered click handlers store an index into _routeLocList and move the
 * state to UnlockPopup, which opens a popup and then returns to WaitSelect. A back request from
 * OnHide is only acted on in WaitSelect, after which the screen hides and unloads the atlas.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using Ixrelin.Common;
using Ixrelin.Gui;
using Ixrelin.DataSheet;
using App = Ixrelin.App.Api;
using Db = Ixrelin.Db.Api;
using Field = Ixrelin.Field.Api;
using Api = Ixrelin.Gui.Api;

// 管理鍵情報
public class GuiRegionInfo : GuiProduct {

	/// <summary>
	/// Pairs a route name, taken from the region record's tertiary values, with the lock name read
	/// from that route's state record. _UpdateItemList builds these, sorts them, and the popup
	/// looks them up by index.
	/// </summary>
	class RouteLockInfo
	{
		public	string	routeName;			// 経路名
		public	string	routeLockName;		// 経路解放名
	}

	// アイテム表示タイプ
	enum ItemListType {
		/// <summary>
		/// Chooses which of the two lists _UpdateItemList leaves active.
		/// </summary>
		ManagemntKey,						// 管理鍵
		RouteLock,							// 経路解放
	}

	// 状態
	enum Status
	{
		/// <summary>
		/// Load moves to LoadWait only when an atlas load was started; otherwise it goes straight
		/// to Init.
		/// </summary>
		Load,								// ロード
		LoadWait,
		Init,								// 初期化
		WaitShow,							// 表示終了同期
		WaitSelect,							// 選択待ち
		UnlockPopup,						// 解放ポップアップ
		UnlockPopupWait,
		WaitHide,							// 隠れ終了待ち
		UnLoadResource,						// リソースアンロード
		End,								// 終了
	}
	/// <summary>
	/// Changed only in OnUpdateProduct, except for __OnClickDisplayUnlockWindow, which jumps to
	/// UnlockPopup.
	/// </summary>
	Status m_Status = Status.Load;

	// 以下は固有の変数定義


	// for Find Player
	private			uint						_taskid;
	private			GameObject					_findPlayer;
	private			bool						_findPlayerEnable = false;
	private			GuiOuterPlayerInfo.GuiPlayerInfomation	_findPlayerInfo = null;
	private			UILabel						_searchIdLabel;
	private			GameObject					_searchErrorObj;
	private			Ixrelin.Db.DbManager.OuterPlayer		_foundOuterPlayer = null;
	private			PreciseTime					_timer = new PreciseTime(0);
	private			PreciseTime					_timerFindError = new PreciseTime(0);

	private			UILabel						_nothingLabel;
	/// <summary>
	/// Both entries are assigned in the Init state and reset to the top at the end of every
	/// _UpdateItemList.
	/// </summary>
	private			UIScrollBar[]				_scrollBars;						// スクロールバー (0は管理鍵、1は経路)

	/// <summary>
	/// Starts as RouteLock, so the route list is the one visible on first display.
	/// </summary>
	private			ItemListType				_itemListType = ItemListType.RouteLock;

	/// <summary>
	/// Stays null when the region has no management key. It is still passed to every item's
	/// Initialize, and the unload step checks it for null.
	/// </summary>
	private			GuiAtlasData			m_AtlasData;			// 管理鍵アイコン
	private			GuiRegionInfoItemList	_managmentKeyItemList;	// 管理鍵リスト
	private			GuiRegionInfoItemList	_routeLockItemList;		// 経路リスト

	/// <summary>
	/// Null until the first _UpdateItemList. After the sort, its order matches the order of the
	/// displayed route items, so a click index selects the matching entry.
	/// </summary>
	private			List<RouteLockInfo>		_routeLocList = null;
	/// <summary>
	/// -1 until a route item is clicked. It is read only in the UnlockPopup state.
	/// </summary>
	private			int						_unlockPopupIndex = -1;

	/// <summary>
	/// Set by OnHide but read only in WaitSelect, so a back request made during loading or a popup
	/// waits until selection resumes.
	/// </summary>
	private			bool					_hide = false;

	public GuiRegionInfo()
	{
	}

	/// <summary>
	/// Enables focus for this product after the base setup has run.
	/// </summary>
	public override void Init(Ixrelin.Gui.Api.CreateInstanceArg tag)
	{
		base.Init(tag);
		m_bIsCanFocus = true;
	}

	/// <summary>
	/// The skip flag is set before the base call, so it is already in place when the base start
	/// logic runs.
	/// </summary>
	protected override void OnStartProduct()
	{
		// 入場演出なしフラグを設定する
		m_bIsSkipShowAction = true;

		base.OnStartProduct();
	}

	protected override void OnDestroyProduct()
	{
		base.OnDestroyProduct();
		// Pairs with SetNextMenuFinish in the WaitShow state, marking the hand-off between menus
		// when this screen is destroyed.
		GuiManager.Instance.SetPrevMenuFinish();
	}
	
	// Update is called once per frame
	protected override void OnUpdateProduct()
	{
		base.OnUpdateProduct();

		PreciseTime	now = App.GetPreciseTime();

		switch ( m_Status )
		{
		case Status.Load:
			{
				// 管理鍵の有無
				bool called = false;
				// Any non-empty primary value means the region has at least one management key, so
				// the icon atlas is needed. For example, values {"", "K1"} set called at i=1 and
				// stop the loop.
				RecordSheet16.SheetRecord	area = RecordSheet16.Find(Db.GetRegionName());
				for (int i=0; i<area.CountPrimaryValues(); i++) {
					if (area.GetPrimaryValueAt(i).Length > 0) {
						called = true;
						break;
					}
				}
				if (called) {
					// 管理鍵アイコンロード
					m_AtlasData = new GuiAtlasData("___Image", GuiAtlasData.Kind.ManagementIcon);
					m_AtlasData.LoadResource(Db.GetRegion());
					m_Status = Status.LoadWait;
				}
				else {
					m_Status = Status.Init;
				}
			}
			break;

		// Stays here until the atlas reports loaded and CreateInstance succeeds. A false result
		// simply retries on the next frame.
		case Status.LoadWait:
			if (!m_AtlasData.IsLoaded()) {
				break;
			}
			if (m_AtlasData.CreateInstance() == false) {
				break;
			}
			m_Status = Status.Init;
			break;

		// Runs once. It fills every label, builds both lists, and then starts the show animation.
		case Status.Init:
			{
				// MainMenu bg display
				GuiMainMenu.TabKind kind = GuiManager.Instance.GetMenuModeToTab(GuiManager.MenuMode.RegionInfo);
				GuiManager.Instance.CreateMainMenuBg(this, kind);

				GuiProduct		product = Util.GetProduct<GuiProduct>(gameObject);

				Ixrelin.Db.DbManager.RegionSaveData	regionSaveData = Db.GetRegionSaveData();

				// エリア情報
				SheetData2.DataRecord		regionInfo = SheetData2.Find(Db.GetRegionName());
				int		areaTotal = 0;
				int		areaClearTotal = 0;
				int		bonusTotal = 0;
				int		bonusClearTotal = 0;
				List<string>	bonusArea = new List<string>();
				RecordSheet16.SheetRecord	area = RecordSheet16.Find(Db.GetRegionName());
				// areaTotal counts the non-empty secondary values. An area counts as a bonus area
				// when any of its four hints differs from "r0001". For example, hints r0001,
				// r0001, x, r0001 make it a bonus area.
				for (int i=0; i<area.CountSecondaryValues(); i++) {
					string	stateName = area.GetSecondaryValueAt(i);
					if (stateName.Length > 0) {
						areaTotal++;
						RecordSheet10.DataRecord		state = RecordSheet10.Find(stateName);
						if (	state.GetHint0() != "r0001" ||
								state.GetHint1() != "r0001" ||
								state.GetHint2() != "r0001" ||
								state.GetHint3() != "r0001") {
							bonusTotal++;
							bonusArea.Add(stateName);
						}
					}
				}
				// An area with no save data adds to neither clear count. A bonus area counts as
				// cleared when bit 0x80000 of its local flag is set.
				for (int i=0; i<area.CountSecondaryValues(); i++) {
					Ixrelin.Db.DbManager.StatePoolSaveData	statePoolSaveData = Field.GetStatePoolSaveData(area.GetSecondaryValueAt(i));
					if (statePoolSaveData != null) {
						if (statePoolSaveData.IsClear()) {
							areaClearTotal++;
						}
						if (bonusArea.Contains(area.GetSecondaryValueAt(i))) {
							if ((statePoolSaveData.localFlag & 0x80000u) != 0) {
								bonusClearTotal++;
							}
						}
					}
				}

				GameObject			mainObject = product.GetLayoutControl("UniqueName");
				{
					UILabel text = Util.GetComponent<UILabel>(mainObject, "Label_Title");
					Util.SetText(text, Util.GetGuiText("$reg_info_000"), true);
				}

				GameObject			infoObject = product.GetLayoutControl("UniqueName_01");
				{
					UILabel text = Util.GetComponent<UILabel>(infoObject, "Label_InfoTitle");
					Util.SetText(text, Util.GetGuiText("$reg_info_015"), true);
				}
				{
					UILabel text = Util.GetComponent<UILabel>(infoObject, "Label_Clear");
					// When the region is not cleared, the label gets the text looked up for an
					// empty key.
					string	textName = string.Empty;
					if (Db.IsClearRegion(Db.GetRegion())) {
						textName = "$reg_info_010";
					}
					Util.SetText(text, Util.GetGuiText(textName), true);
				}
				{
					UILabel text = Util.GetComponent<UILabel>(infoObject, "Label_Title");
					Util.SetText(text, Util.GetGuiText(regionInfo.GetPrefab()), true);
				}
				{
					UILabel text = Util.GetComponent<UILabel>(infoObject, "Label_Area");
					Util.SetText(text, Util.GetGuiText("$reg_info_020"), true);
				}
				{
					UILabel text = Util.GetComponent<UILabel>(infoObject, "Label_AreaNum");
					// The "$reg_info_050" text is used as a format string, with the cleared count
					// as {0} and the total as {1}. For example, 3 of 5 areas cleared gives 3 and
					// 5.
					Util.SetText(text, Util.GetGuiText(string.Format(Util.GetGuiText("$reg_info_050").GetText(),
																areaClearTotal,
																areaTotal)), true);
				}
				// The sprite is renamed only while some areas remain uncleared; when all are
				// cleared, the layout's own sprite stays.
				if (areaClearTotal < areaTotal) {
					UISprite sprite = Util.GetComponent<UISprite>(infoObject, "Sprite_Clear");
					sprite.spriteName = "icon_claer";
				}
				{
					UILabel text = Util.GetComponent<UILabel>(infoObject, "Label_Bonus");
					Util.SetText(text, Util.GetGuiText("$reg_info_035"), true);
				}
				{
					UILabel text = Util.GetComponent<UILabel>(infoObject, "Label_BonusNum");
					Util.SetText(text, Util.GetGuiText(string.Format(Util.GetGuiText("$reg_info_050").GetText(),
																bonusClearTotal,
																bonusTotal)), true);
				}
				if (bonusClearTotal < bonusTotal) {
					UISprite sprite = Util.GetComponent<UISprite>(infoObject, "Sprite_BonusClear");
					sprite.spriteName = "icon_claer";
				}
				{
					UILabel text = Util.GetComponent<UILabel>(infoObject, "Label_Battle");
					Util.SetText(text, Util.GetGuiText("$reg_info_030"), true);
				}
				{
					UILabel text = Util.GetComponent<UILabel>(infoObject, "Label_BattleNum");
					Util.SetText(text, Util.GetGuiText(regionSaveData.regionEnemyKillCount.ToString()), true);
				}
				{
					UILabel text = Util.GetComponent<UILabel>(infoObject, "Label_Score");
					Util.SetText(text, Util.GetGuiText("$reg_info_040"), true);
				}
				{
					UILabel text = Util.GetComponent<UILabel>(infoObject, "Label_ScoreNum");
					Util.SetText(text, Util.GetGuiText(regionSaveData.regionMaxBattleScore.ToString()), true);
				}

				// タブボタン
				GameObject tabInfoObject = product.GetLayoutControl("UniqueName_03");
				// Tab01 drives the route lock list and Tab02 drives the management key list, as
				// the two SetUpButton calls below show.
				GameObject[]	tabObject = {
					Util.FindAllChildrenGameObject(tabInfoObject, "Tab01"),
					Util.FindAllChildrenGameObject(tabInfoObject, "Tab02"),
				};
				{
					UILabel text = Util.GetComponent<UILabel>(tabObject[0], "Label01");
					Util.SetText(text, Util.GetGuiText("$reg_info_070"), true);
				}
				{
					UILabel text = Util.GetComponent<UILabel>(tabObject[1], "Label01");
					Util.SetText(text, Util.GetGuiText("$reg_info_060"), true);
				}
				// Handlers are bound by method name as a string, so renaming either handler breaks
				// its tab.
				GameObject btnRouteLock = Util.SetUpButton(tabObject[0], gameObject, "__OnClickRouteLock");
				GameObject btnItem = Util.SetUpButton(tabObject[1], gameObject, "__OnClickItem");

				// 管理鍵リスト
				GameObject	listObject = product.GetLayoutControl("UniqueName_05");
				_nothingLabel = Util.GetComponent<UILabel>(listObject, "Label_header");

				// Index 0 belongs to the management key list and index 1 to the route list,
				// matching the assignments below.
				_scrollBars = new UIScrollBar[2];

				GameObject	scrollObject = product.GetLayoutControl("UniqueName_02");
				_scrollBars[0] = Util.GetComponent<UIScrollBar>(scrollObject, "Scroll Bar", true);
				_managmentKeyItemList = scrollObject.AddComponent<GuiRegionInfoItemList>();
				_managmentKeyItemList.height = 180;
				_managmentKeyItemList.Create(Api.GetResource(GuiManager.ResourcePack.ResidentPack,
															GuiManager.ResidentResource.g_FieldAreaBonusItemList.ToString()));

				// 経路解放リスト
				GameObject	routeObject = product.GetLayoutControl("MenuScroll_2");
				_scrollBars[1] = Util.GetComponent<UIScrollBar>(routeObject, "Scroll Bar", true);
				_routeLockItemList = routeObject.AddComponent<GuiRegionInfoItemList>();
				_routeLockItemList.height = 200;
				_routeLockItemList.Create(Api.GetResource(GuiManager.ResourcePack.ResidentPack,
														GuiManager.ResidentResource.g_FieldRegionInfoScrollItem.ToString()));

				// 更新
				_UpdateItemList();
				ShowHideLayoutControl(true);
				m_Status = Status.WaitShow;
			}
			break;

		case Status.WaitShow:
			// 情報タブの表示終了同期
			if (IsShowHideLoopLayoutControl(true))
			{
				// Reached once, when the show animation finishes; from then on input is accepted.
				GuiManager.Instance.SetNextMenuFinish();
				m_Status = Status.WaitSelect;
			}
			break;

		case Status.WaitSelect:
			// 戻る
			if (_hide) {
				// The base hide is deferred to here, so the hide animation only starts from the
				// selection state.
				base.OnHide();
				m_Status = Status.WaitHide;
			}
			break;

		case Status.UnlockPopup:
			// ロックポップアップ表示
			Api.CreateRouteLock(_routeLocList[_unlockPopupIndex].routeLockName, _routeLocList[_unlockPopupIndex].routeName, true);
			m_Status = Status.UnlockPopupWait;
			break;

		case Status.UnlockPopupWait:
			// ロックポップアップ完了待ち
			if (Api.IsRouteLockFinish()) {
				m_Status = Status.WaitSelect;
			}
			break;

		case Status.WaitHide:
			// 隠れ終了待ち
			if (IsHideLoop) {
				// Destruction is requested only after the hide loop has finished, and the atlas is
				// unloaded on the next frame.
				m_bHideDestroy = true;
				m_Status = Status.UnLoadResource;
			}
			break;

		case Status.UnLoadResource:
			// Null when the Load state found no management key, so no atlas was created.
			if (m_AtlasData != null) {
				m_AtlasData.UnLoadResource();
			}
			m_Status = Status.End;
			break;

		case Status.End:
			break;
		}
	}

	// 戻る
	protected override void OnHide()
	{
		// Only records the request; OnUpdateProduct calls base.OnHide once the state is
		// WaitSelect.
		_hide = true;
	}

	// ユーザー操作が出来ないか？
	bool _IsUserDisable(bool CompareStep)
	{
		// 選択待ち以外は無効
		if (CompareStep && m_Status != Status.WaitSelect)
		{
			// CompareStep true limits input to the selection state. The tab handlers pass false,
			// so they also respond during loading and popups.
			return true;
		}

		// アンドロイドの戻るキーでホームへ戻る場合は無効
		if (GuiManager.Instance.IsAndroidBackKeyToHome())
		{
			// This check applies whatever CompareStep is.
			return true;
		}

		return false;
	}

	// 入力有効化イベント
	public override bool IsEnableTabButton(ref bool bEnableCollision)
	{
		// Tab buttons are enabled only while waiting for selection; the ref argument is left
		// unchanged.
		switch (m_Status)
		{
		case Status.WaitSelect:
			return true;
		}
		return false;
	}

	// アイテムリスト更新
	void _UpdateItemList()
	{
		// Rebuilds both lists from scratch, then shows the one picked by _itemListType and sets
		// the empty message for it.
		SheetData2.DataRecord	regionInfo = SheetData2.Find(Db.GetRegionName());
		RecordSheet16.SheetRecord	area = RecordSheet16.Find(Db.GetRegionName());

		// 全アイテムの削除
		for (int i = _managmentKeyItemList.ItemCount - 1; i >= 0; i--)
		{
			_managmentKeyItemList.RemoveItem(i);
		}
		for (int i = _routeLockItemList.ItemCount - 1; i >= 0; i--)
		{
			_routeLockItemList.RemoveItem(i);
		}

		// 管理鍵一覧取得
		List<string>	managemntKeys = new List<string>();
		// Both lists are activated before items are added; the switch at the end hides the unused
		// one again.
		_managmentKeyItemList.gameObject.SetActive(true);
		_routeLockItemList.gameObject.SetActive(true);
		for (int i=0; i<area.CountPrimaryValues(); i++) {
			string	managemntKey = area.GetPrimaryValueAt(i);
			if (managemntKey.Length > 0) {
				// Only keys that pass IsEntryManagementKey are listed; empty slots in the record
				// are skipped.
				if (Db.IsEntryManagementKey(managemntKey)) {
					managemntKeys.Add(managemntKey);
				}
			}
		}

		// アイテム作成
		if (managemntKeys.Count > 0) {
			// Called with no text, this clears the empty message once any list has items. The
			// route section below may clear it again.
			Util.SetText(_nothingLabel);
			for (int i = 0; i < managemntKeys.Count; i++) {
				GuiRegionInfoItemList.Item	item = new GuiRegionInfoItemList.Item(managemntKeys[i], string.Empty, string.Empty, string.Empty);
				_managmentKeyItemList.AddItem(item);
				// Each item gets its own GuiProduct component before Initialize receives this
				// screen's object and the atlas.
				item.gameObject.AddComponent<GuiProduct>();
				item.Initialize(gameObject, item.gameObject, m_AtlasData);
			}
		}

		// 経路アンロック一覧

		_routeLocList = new List<RouteLockInfo>();
		for (int i=0; i<area.CountTertiaryValues(); i++) {
			// 経路名
			string	routeName = area.GetTertiaryValueAt(i);
			if (routeName.Length > 0) {
				FullRecordSheet.FullRecord	route = FullRecordSheet.Find(routeName);
				// Routes without save data or without a state change name are skipped.
				Ixrelin.Db.DbManager.StatePoolSaveData	routeSaveData = Field.GetStatePoolSaveData(routeName);
				string	stateChangeName = Field.GetStateChangeName(routeName);
				if (routeSaveData != null && !string.IsNullOrEmpty(stateChangeName))
				{
					RecordSheet21.Record	state = RecordSheet21.Find(stateChangeName);
					// 未踏破で封鎖経路で事件なら、経路封鎖を取得
					if ((routeSaveData.localFlag & 0x20000u) == 0 &&
						(routeSaveData.localFlag & 0x40000) != 0 &&
						state.GetText116().Length > 0) {
						// 経路封鎖
						ItemSheet9.ItemEntry	lock_ = ItemSheet9.Find(state.GetText116());
						// The lock must exist in the sheet and have a non-empty third text value;
						// otherwise the route is skipped.
						if (lock_ != null && lock_.GetTextValue3().Length > 0) {
							// 未解除
							RouteLockInfo	routeLockInfo = new RouteLockInfo();
							routeLockInfo.routeName = routeName;
							routeLockInfo.routeLockName = state.GetText116();
							_routeLocList.Add(routeLockInfo);
						}
					}
				}
			}
		}
		// Exchange sort in ascending order of each lock's third int value, looking both locks up
		// again on every comparison. For example, values 5, 2, 3 become 2, 5, 3 and then 2, 3, 5.
		for (int i=0; i<_routeLocList.Count-1; i++) {
			for (int j=i+1; j<_routeLocList.Count; j++) {
				ItemSheet9.ItemEntry	lock0 = ItemSheet9.Find(_routeLocList[i].routeLockName);
				ItemSheet9.ItemEntry	lock1 = ItemSheet9.Find(_routeLocList[j].routeLockName);
				if (lock0.GetIntValue3() > lock1.GetIntValue3()) {
					RouteLockInfo	routeLockinfo = _routeLocList[i];
					_routeLocList[i] = _routeLocList[j];
					_routeLocList[j] = routeLockinfo;
				}
			}
		}

		// アイテム作成
		if (_routeLocList.Count > 0) {
			Util.SetText(_nothingLabel);
			for (int i = 0; i < _routeLocList.Count; i++) {
				RouteLockInfo	routeLockInfo = _routeLocList[i];
				// The fourth argument is the item's position in the sorted list, which is the
				// index __OnClickDisplayUnlockWindow expects.
				GuiRegionInfoItemList.Item	item = new GuiRegionInfoItemList.Item(routeLockInfo.routeLockName, string.Empty, string.Empty, i.ToString());
				_routeLockItemList.AddItem(item);
				item.gameObject.AddComponent<GuiProduct>();
				item.Initialize(gameObject, item.gameObject, m_AtlasData);
			}
		}

		// 表示切替
		switch (_itemListType)
		{
		case ItemListType.ManagemntKey:
			_managmentKeyItemList.gameObject.SetActive(true);
			_routeLockItemList.gameObject.SetActive(false);
			if (managemntKeys.Count <= 0) {
				Util.SetText(_nothingLabel, Util.GetGuiText("$reg_info_090"), true);
			}
			break;

		case ItemListType.RouteLock:
			_managmentKeyItemList.gameObject.SetActive(false);
			_routeLockItemList.gameObject.SetActive(true);
			if (_routeLocList.Count <= 0) {
				Util.SetText(_nothingLabel, Util.GetGuiText("$reg_info_100"), true);
			}
			break;
		}

		// スクロールバーを上にする
		_scrollBars[0].value = 0.0f;
		_scrollBars[1].value = 0.0f;
	}

	void __OnClickItem()
	{
		// Passing false lets the tab work outside the selection state; only the Android
		// back-to-home case blocks it.
		if (_IsUserDisable(false)) return;
		Util.ConsoleLog(MainLoop.IsTTY() ? "__OnClickItem" : string.Empty);

		// Clicking the tab that is already active does nothing: no sound and no rebuild.
		if (_itemListType == ItemListType.ManagemntKey) {
			return;
		}

		Api.PlaySE(Constants.SoundEffectKind.system_se_cursor_01, false);
		_itemListType = ItemListType.ManagemntKey;
		_UpdateItemList();
	}

	void __OnClickRouteLock()
	{
		if (_IsUserDisable(false)) return;
		Util.ConsoleLog(MainLoop.IsTTY() ? "__OnClickRouteLock" : string.Empty);

		// Clicking the tab that is already active does nothing: no sound and no rebuild.
		if (_itemListType == ItemListType.RouteLock) {
			return;
		}

		Api.PlaySE(Constants.SoundEffectKind.system_se_cursor_01, false);
		_itemListType = ItemListType.RouteLock;
		_UpdateItemList();
	}

	void __OnClickDisplayUnlockWindow(int index)
	{
		// Passing true accepts a click only in the selection state, so a second popup cannot open
		// while one is pending.
		if (_IsUserDisable(true)) return;
		Util.ConsoleLog(MainLoop.IsTTY() ? "__OnClickDisplayUnlockWindow" + index : string.Empty);

		_unlockPopupIndex = index;
		// OnUpdateProduct opens the popup on the next frame, using the stored index.
		m_Status = Status.UnlockPopup;
	}

	/// <summary>
	/// Each handler forwards a fixed index, covering indexes 0 through 95.
	/// </summary>
	void __OnClickDisplayUnlockWindow0  () { __OnClickDisplayUnlockWindow( 0); }
	void __OnClickDisplayUnlockWindow1  () { __OnClickDisplayUnlockWindow( 1); }
	void __OnClickDisplayUnlockWindow2  () { __OnClickDisplayUnlockWindow( 2); }
	void __OnClickDisplayUnlockWindow3  () { __OnClickDisplayUnlockWindow( 3); }
	void __OnClickDisplayUnlockWindow4  () { __OnClickDisplayUnlockWindow( 4); }
	void __OnClickDisplayUnlockWindow5  () { __OnClickDisplayUnlockWindow( 5); }
	void __OnClickDisplayUnlockWindow6  () { __OnClickDisplayUnlockWindow( 6); }
	void __OnClickDisplayUnlockWindow7  () { __OnClickDisplayUnlockWindow( 7); }
	void __OnClickDisplayUnlockWindow8  () { __OnClickDisplayUnlockWindow( 8); }
	void __OnClickDisplayUnlockWindow9  () { __OnClickDisplayUnlockWindow( 9); }
	void __OnClickDisplayUnlockWindow10 () { __OnClickDisplayUnlockWindow(10); }
	void __OnClickDisplayUnlockWindow11 () { __OnClickDisplayUnlockWindow(11); }
	void __OnClickDisplayUnlockWindow12 () { __OnClickDisplayUnlockWindow(12); }
	void __OnClickDisplayUnlockWindow13 () { __OnClickDisplayUnlockWindow(13); }
	void __OnClickDisplayUnlockWindow14 () { __OnClickDisplayUnlockWindow(14); }
	void __OnClickDisplayUnlockWindow15 () { __OnClickDisplayUnlockWindow(15); }
	void __OnClickDisplayUnlockWindow16 () { __OnClickDisplayUnlockWindow(16); }
	void __OnClickDisplayUnlockWindow17 () { __OnClickDisplayUnlockWindow(17); }
	void __OnClickDisplayUnlockWindow18 () { __OnClickDisplayUnlockWindow(18); }
	void __OnClickDisplayUnlockWindow19 () { __OnClickDisplayUnlockWindow(19); }
	void __OnClickDisplayUnlockWindow20 () { __OnClickDisplayUnlockWindow(20); }
	void __OnClickDisplayUnlockWindow21 () { __OnClickDisplayUnlockWindow(21); }
	void __OnClickDisplayUnlockWindow22 () { __OnClickDisplayUnlockWindow(22); }
	void __OnClickDisplayUnlockWindow23 () { __OnClickDisplayUnlockWindow(23); }
	void __OnClickDisplayUnlockWindow24 () { __OnClickDisplayUnlockWindow(24); }
	void __OnClickDisplayUnlockWindow25 () { __OnClickDisplayUnlockWindow(25); }
	void __OnClickDisplayUnlockWindow26 () { __OnClickDisplayUnlockWindow(26); }
	void __OnClickDisplayUnlockWindow27 () { __OnClickDisplayUnlockWindow(27); }
	void __OnClickDisplayUnlockWindow28 () { __OnClickDisplayUnlockWindow(28); }
	void __OnClickDisplayUnlockWindow29 () { __OnClickDisplayUnlockWindow(29); }
	void __OnClickDisplayUnlockWindow30 () { __OnClickDisplayUnlockWindow(30); }
	void __OnClickDisplayUnlockWindow31 () { __OnClickDisplayUnlockWindow(31); }
	void __OnClickDisplayUnlockWindow32 () { __OnClickDisplayUnlockWindow(32); }
	void __OnClickDisplayUnlockWindow33 () { __OnClickDisplayUnlockWindow(33); }
	void __OnClickDisplayUnlockWindow34 () { __OnClickDisplayUnlockWindow(34); }
	void __OnClickDisplayUnlockWindow35 () { __OnClickDisplayUnlockWindow(35); }
	void __OnClickDisplayUnlockWindow36 () { __OnClickDisplayUnlockWindow(36); }
	void __OnClickDisplayUnlockWindow37 () { __OnClickDisplayUnlockWindow(37); }
	void __OnClickDisplayUnlockWindow38 () { __OnClickDisplayUnlockWindow(38); }
	void __OnClickDisplayUnlockWindow39 () { __OnClickDisplayUnlockWindow(39); }
	void __OnClickDisplayUnlockWindow40 () { __OnClickDisplayUnlockWindow(40); }
	void __OnClickDisplayUnlockWindow41 () { __OnClickDisplayUnlockWindow(41); }
	void __OnClickDisplayUnlockWindow42 () { __OnClickDisplayUnlockWindow(42); }
	void __OnClickDisplayUnlockWindow43 () { __OnClickDisplayUnlockWindow(43); }
	void __OnClickDisplayUnlockWindow44 () { __OnClickDisplayUnlockWindow(44); }
	void __OnClickDisplayUnlockWindow45 () { __OnClickDisplayUnlockWindow(45); }
	void __OnClickDisplayUnlockWindow46 () { __OnClickDisplayUnlockWindow(46); }
	void __OnClickDisplayUnlockWindow47 () { __OnClickDisplayUnlockWindow(47); }
	void __OnClickDisplayUnlockWindow48 () { __OnClickDisplayUnlockWindow(48); }
	void __OnClickDisplayUnlockWindow49 () { __OnClickDisplayUnlockWindow(49); }
	void __OnClickDisplayUnlockWindow50 () { __OnClickDisplayUnlockWindow(50); }
	void __OnClickDisplayUnlockWindow51 () { __OnClickDisplayUnlockWindow(51); }
	void __OnClickDisplayUnlockWindow52 () { __OnClickDisplayUnlockWindow(52); }
	void __OnClickDisplayUnlockWindow53 () { __OnClickDisplayUnlockWindow(53); }
	void __OnClickDisplayUnlockWindow54 () { __OnClickDisplayUnlockWindow(54); }
	void __OnClickDisplayUnlockWindow55 () { __OnClickDisplayUnlockWindow(55); }
	void __OnClickDisplayUnlockWindow56 () { __OnClickDisplayUnlockWindow(56); }
	void __OnClickDisplayUnlockWindow57 () { __OnClickDisplayUnlockWindow(57); }
	void __OnClickDisplayUnlockWindow58 () { __OnClickDisplayUnlockWindow(58); }
	void __OnClickDisplayUnlockWindow59 () { __OnClickDisplayUnlockWindow(59); }
	void __OnClickDisplayUnlockWindow60 () { __OnClickDisplayUnlockWindow(60); }
	void __OnClickDisplayUnlockWindow61 () { __OnClickDisplayUnlockWindow(61); }
	void __OnClickDisplayUnlockWindow62 () { __OnClickDisplayUnlockWindow(62); }
	void __OnClickDisplayUnlockWindow63 () { __OnClickDisplayUnlockWindow(63); }
	void __OnClickDisplayUnlockWindow64 () { __OnClickDisplayUnlockWindow(64); }
	void __OnClickDisplayUnlockWindow65 () { __OnClickDisplayUnlockWindow(65); }
	void __OnClickDisplayUnlockWindow66 () { __OnClickDisplayUnlockWindow(66); }
	void __OnClickDisplayUnlockWindow67 () { __OnClickDisplayUnlockWindow(67); }
	void __OnClickDisplayUnlockWindow68 () { __OnClickDisplayUnlockWindow(68); }
	void __OnClickDisplayUnlockWindow69 () { __OnClickDisplayUnlockWindow(69); }
	void __OnClickDisplayUnlockWindow70 () { __OnClickDisplayUnlockWindow(70); }
	void __OnClickDisplayUnlockWindow71 () { __OnClickDisplayUnlockWindow(71); }
	void __OnClickDisplayUnlockWindow72 () { __OnClickDisplayUnlockWindow(72); }
	void __OnClickDisplayUnlockWindow73 () { __OnClickDisplayUnlockWindow(73); }
	void __OnClickDisplayUnlockWindow74 () { __OnClickDisplayUnlockWindow(74); }
	void __OnClickDisplayUnlockWindow75 () { __OnClickDisplayUnlockWindow(75); }
	void __OnClickDisplayUnlockWindow76 () { __OnClickDisplayUnlockWindow(76); }
	void __OnClickDisplayUnlockWindow77 () { __OnClickDisplayUnlockWindow(77); }
	void __OnClickDisplayUnlockWindow78 () { __OnClickDisplayUnlockWindow(78); }
	void __OnClickDisplayUnlockWindow79 () { __OnClickDisplayUnlockWindow(79); }
	void __OnClickDisplayUnlockWindow80 () { __OnClickDisplayUnlockWindow(80); }
	void __OnClickDisplayUnlockWindow81 () { __OnClickDisplayUnlockWindow(81); }
	void __OnClickDisplayUnlockWindow82 () { __OnClickDisplayUnlockWindow(82); }
	void __OnClickDisplayUnlockWindow83 () { __OnClickDisplayUnlockWindow(83); }
	void __OnClickDisplayUnlockWindow84 () { __OnClickDisplayUnlockWindow(84); }
	void __OnClickDisplayUnlockWindow85 () { __OnClickDisplayUnlockWindow(85); }
	void __OnClickDisplayUnlockWindow86 () { __OnClickDisplayUnlockWindow(86); }
	void __OnClickDisplayUnlockWindow87 () { __OnClickDisplayUnlockWindow(87); }
	void __OnClickDisplayUnlockWindow88 () { __OnClickDisplayUnlockWindow(88); }
	void __OnClickDisplayUnlockWindow89 () { __OnClickDisplayUnlockWindow(89); }
	void __OnClickDisplayUnlockWindow90 () { __OnClickDisplayUnlockWindow(90); }
	void __OnClickDisplayUnlockWindow91 () { __OnClickDisplayUnlockWindow(91); }
	void __OnClickDisplayUnlockWindow92 () { __OnClickDisplayUnlockWindow(92); }
	void __OnClickDisplayUnlockWindow93 () { __OnClickDisplayUnlockWindow(93); }
	void __OnClickDisplayUnlockWindow94 () { __OnClickDisplayUnlockWindow(94); }
	void __OnClickDisplayUnlockWindow95 () { __OnClickDisplayUnlockWindow(95); }
}
