/*
 * Runs the weekly ranking screen as a state machine that advances once per frame.
 * StartWeeklyRanking wakes the product and resets to Network. OnUpdateProduct then queues the
 * ranking fetch and waits for its task id to disappear. Next it builds the layout once, fills the
 * row list from DbManager.Instance.WeeklyRanking and plays the show animation. Button handlers
 * only switch m_Status to Gift or History; the update loop opens that sub-screen and returns to
 * WaitSelect once it is gone. OnHide leads through WaitHide to End. Every frame also rewrites the
 * remaining-time label.
 */
using Ixrelin.Common;
using Ixrelin.Network;
using Ixrelin.App;
using Ixrelin.Db;
using Ixrelin.Gui;

public class GuiWeeklyRanking : GuiProduct {
	public const int MAX_ITEM = 8;
	/// <summary>
	/// Each value is handled in OnUpdateProduct. Only WaitSelect lets gift, history and close input
	/// through (_IsUserDisable(true)) and enables the tab button.
	/// </summary>
	public enum Status {
		Network = 0,
		NetworkEndWait = 1,
		Init = 2,            //ランキング初期化
		WaitShow = 3,        //表示待ち
		WaitSelect = 4,
		Gift = 5,            //報酬
		GiftEndWait = 6,     //報酬表示待ち
		History = 7,         //ランキング履歴
		HistoryEndWait = 8,  //ランキング履歴表示待ち
		WaitHide = 9,
		End = 10,          //終了
	}
	/// <summary>
	/// GetResult exposes this only once m_Status is End; in every other state it returns -1.
	/// </summary>
	private int m_Result = -1;
	private UIToggle[] _tabs;
	private Status m_Status = Status.Network;
	private RankingType _rankingType;
	private UILabel _restTimeLabel;
	private GuiRankingItemList _itemList;
	private UILabel _rankingNameLabel;
	/// <summary>
	/// Set after the first Init pass builds the layout. Later Init passes, such as after
	/// StartWeeklyRanking resets to Network, reuse the existing controls and only refresh the data.
	/// </summary>
	private bool initializeCreate;
	/// <summary>
	/// Id of the queued ranking fetch; NetworkEndWait polls IsExistTaskId with it.
	/// </summary>
	private uint _taskid;
	public Status status { get { return m_Status; } }
	/// <summary>
	/// _tabs is created only in the first Status.Init pass, so this needs one to have run.
	/// _rankingType is set to Top before the toggle is checked. So if the toggle raises its change
	/// event, __OnClickTopRunking finds Top already current and does not rebuild the list.
	/// </summary>
	public void StartWeeklyRanking() {
		_WakeUpProduct();
		m_Status = Status.Network;
		_rankingType = RankingType.Top;
		_tabs[(int)_rankingType].value = true;
	}
	/// <summary>
	/// 初期化
	/// </summary>
	public override void Init(Ixrelin.Gui.Api.CreateInstanceArg tag) {
		base.Init(tag);
		m_bIsCanFocus = true;
	}
	/// <summary>
	/// 開始時
	/// </summary>
	protected override void OnStartProduct(){
		// Set before the base call so the flag is already in place when the base start logic runs.
		m_bIsSkipShowAction = true;
		base.OnStartProduct();
	}

	/// <summary>
	/// レイアウト破棄
	/// </summary>
	protected override void OnDestroyProduct() {
		base.OnDestroyProduct();
		// Pairs with SetNextMenuFinish, which is called when the show animation completes in
		// WaitShow.
		Ixrelin.Gui.GuiManager.Instance.SetPrevMenuFinish();
	}
	/// <summary>
	/// Values are used as array indexes: Top is 0 and Near is 1, both for titles in
	/// _ChangeRankingType and for _tabs.
	/// </summary>
	enum RankingType {
		Top,
		Near
	}

	/// <summary>
	/// ランキング取得の種別切り替え
	/// </summary>
	/// <param name="type">種別</param>
	private void _ChangeRankingType(GuiWeeklyRanking.RankingType type) {
		_rankingType = type;

		// Indexed by (int)_rankingType, so the order must match RankingType.
		string[] titles = {
			"$rank_tp_btn",
			"$rank_ar_btn",
		};
		Ixrelin.Gui.Util.SetText(_rankingNameLabel, Ixrelin.Gui.Util.GetGuiText(titles[(int)_rankingType]), true);

		DbManager.RankingData ranking = DbManager.Instance.WeeklyRanking;
		// Stays null when the chosen list is null. The rows are then left as they were, but
		// UpdatePosition still runs.
		System.Collections.Generic.List<DbManager.RankingRecordDetail> recordDetails = null;
		switch(_rankingType) {
		case GuiWeeklyRanking.RankingType.Top :
			if(ranking.topRanking != null) {
				recordDetails = ranking.topRanking;
			}
			break;
		case GuiWeeklyRanking.RankingType.Near :
			if(ranking.myRanking != null) {
				recordDetails = ranking.myRanking;
			}
			break;
		}
		if(recordDetails != null) {
			int itemCount = _itemList.ItemCount;
			// Grows the list only. For example, 5 existing items and 12 records give 7 new items
			// named ranking5 to ranking11. When there are fewer records than items, the count is
			// negative and the loop does not run.
			int appendCreateItemCount = recordDetails.Count - itemCount;
			for(int i = 0; i < appendCreateItemCount; i++) {
				GuiRankingItemList.Item item = new GuiRankingItemList.Item("ranking" + (i + itemCount).ToString(), null, 0, 0, 0, false);
				_itemList.AddItem(item);
				// The GuiProduct component is added before Initialize, so it already exists while
				// the item initializes.
				item.gameObject.AddComponent<GuiProduct>();
				item.Initialize();
			}
			// Rows 0 to Count-1 get the record data and are reactivated, since earlier calls may
			// have hidden them.
			for(int i = 0; i < recordDetails.Count; i++) {
				GuiRankingItemList.Item item = _itemList.GetItemIndex(i) as GuiRankingItemList.Item;
				item.gameObject.SetActive(true);
				item._player = recordDetails[i].player;
				item._info.OuterPlayer = recordDetails[i].player;
				item._info.Rank = recordDetails[i].rank;
				item._info.Score = recordDetails[i].score;
				item._info.BattleCount = recordDetails[i].count;	//周回数取得
				item._info.Refresh = true;
			}
			int end = recordDetails.Count;
			// Hides the surplus rows left by a longer list. For example, 12 items and 8 records
			// deactivate items 8 to 11.
			int appendHIdeItemCount = _itemList.ItemCount - recordDetails.Count;
			for(int i = 0; i < appendHIdeItemCount; i++) {
				GuiBaseList.Item item = _itemList.GetItemIndex(i + end);
				item.gameObject.SetActive(false);
			}
		}
		// Passes true only for the Near list.
		_itemList.UpdatePosition((_rankingType == GuiWeeklyRanking.RankingType.Near) ? true : false);
	}
	/// <summary>
	/// 更新
	/// </summary>
	protected override void OnUpdateProduct() {
		base.OnUpdateProduct();
		PreciseTime time = Ixrelin.App.Api.GetPreciseTime();
		switch(m_Status) {
		case Status.Network:
			NetworkManager.clearSocialTime();
			//ランキング取得
			_taskid = Ixrelin.App.Api.AddMainAsyncCommand(NetworkManager.execOriginalCommandCoordinate, new NetworkManager.OriginalCommandArg(NetworkManager.execWeeklyRanking, null));
			m_Status = Status.NetworkEndWait;
			break;
		case Status.NetworkEndWait:
			// Only checks that the task is gone; Init then reads whatever DbManager holds.
			if(Ixrelin.App.Api.IsExistTaskId(_taskid) == false) {
				m_Status = Status.Init;
			}
			break;
		case Status.Init:
			if(initializeCreate == false) {
				GuiMainMenu.TabKind kind = GuiManager.Instance.GetMenuModeToTab(GuiManager.MenuMode.WeeklyRanking);
				GuiManager.Instance.CreateMainMenuBg(this, kind);
				GuiProduct root = Ixrelin.Gui.Util.GetProduct<GuiProduct>(gameObject);
				UnityEngine.GameObject _uniqueName = GetLayoutControl("UniqueName");
				UILabel title = Ixrelin.Gui.Util.GetComponent<UILabel>(_uniqueName , "Label_Title", false);
				Ixrelin.Gui.Util.SetText(title, Ixrelin.Gui.Util.GetGuiText("$main_info_034"), true);

				UnityEngine.GameObject _iconName = GetLayoutControl("UniqueName_12");
				UISprite titleIcon = Ixrelin.Gui.Util.GetComponent<UISprite>(_iconName , "Sprite_Icon", false);
				if(titleIcon) {
					titleIcon.atlas = GuiManager.Instance.GetAtlas(GuiManager.AtlasResource.ResidentIcon);
					titleIcon.spriteName = "icon_rank001";
				}
				UnityEngine.GameObject _restName = GetLayoutControl("UniqueName_01");
				_restTimeLabel = Ixrelin.Gui.Util.GetComponent<UILabel>(_restName , "Label_Point", false);

				//Facebook・ボタンを表示
				UnityEngine.GameObject _fbName = GetLayoutControl("UniqueName_08");
				UnityEngine.GameObject fb = Ixrelin.Gui.Util.SetUpButton(_fbName, this.gameObject, "__OnClickFacebook", new GuiText("$rank_type03").GetText(), "Button");
				if(fb) {
					Ixrelin.Gui.Util.SetUpButtonSE(fb, Ixrelin.Gui.Constants.SoundEffectKind.system_se_decision_01);
				}
				UISprite fbIcon = Ixrelin.Gui.Util.GetComponent<UISprite>(_fbName, "Sprite_FBIcon", false);
				if(fbIcon) {
					fbIcon.atlas = GuiManager.Instance.GetAtlas(GuiManager.AtlasResource.ResidentIcon);
					fbIcon.spriteName = "icon_fb";
				}
				// The social button exists in every mode but is shown only when IsFaceBookMode
				// returns true.
				Ixrelin.Gui.Util.SetActive(_fbName, Ixrelin.Db.Api.IsFaceBookMode());

				UnityEngine.GameObject _tabName = GetLayoutControl("UniqueName_09");
				UnityEngine.GameObject tab1 = Ixrelin.Gui.Util.FindAllChildrenGameObject(_tabName, "Tab01", false);
				// Slots follow RankingType, so slot 0 is Top and slot 1 is Near; the tab handlers
				// read exactly these two.
				_tabs = new UIToggle[4];
				UIToggle tab1Toggle = Ixrelin.Gui.Util.GetComponent<UIToggle>(tab1, "Button", false);
				if(tab1Toggle != null) {
					tab1Toggle.onChange.Add(new EventDelegate(this, "__OnClickTopRunking"));
					_tabs[0] = tab1Toggle;
				}
				UILabel tab1Title = Ixrelin.Gui.Util.GetComponent<UILabel>(tab1, "Label01", false);
				Ixrelin.Gui.Util.SetText(tab1Title, Ixrelin.Gui.Util.GetGuiText("$rank_tp_btn"), true);

				UnityEngine.GameObject tab2 = Ixrelin.Gui.Util.FindAllChildrenGameObject(_tabName, "Tab02", false);
				UIToggle tab2Toggle = Ixrelin.Gui.Util.GetComponent<UIToggle>(tab2, "Button", false);
				if(tab2Toggle != null) {
					tab2Toggle.onChange.Add(new EventDelegate(this, "__OnClickNearRunking"));
					_tabs[1] = tab2Toggle;
				}
				UILabel tab2Title = Ixrelin.Gui.Util.GetComponent<UILabel>(tab2, "Label01", false);
				Ixrelin.Gui.Util.SetText(tab2Title, Ixrelin.Gui.Util.GetGuiText("$rank_ar_btn"), true);

				UnityEngine.GameObject _messageName = GetLayoutControl("Label_Message");
				UILabel message = Ixrelin.Gui.Util.GetComponent<UILabel>(_messageName , "Label_Point", false);
				Ixrelin.Gui.Util.SetText(message, Ixrelin.Gui.Util.GetGuiText("$rank_exp02"), true);

				UnityEngine.GameObject _scrolCoreName = GetLayoutControl("UniqueName_06");
				UIGrid draggablePanel = Ixrelin.Gui.Util.GetComponent<UIGrid>(_scrolCoreName , "UIGrid", false);
				// Disabling the grid stops it from laying out the self display, scroll title and
				// rows that are parented under it.
				draggablePanel.enabled = false;
				UIScrollBar scrollBar = Ixrelin.Gui.Util.GetComponent<UIScrollBar>(_scrolCoreName , "Scroll Bar", true);
			
				// The self-display panel carries the player's score and rank titles plus the gift
				// and history buttons, whose handlers change m_Status.
				UnityEngine.GameObject selfDisplay = Ixrelin.Gui.Api.Instantiate(Ixrelin.Gui.Api.GetResource(GuiManager.ResourcePack.ResidentPack, GuiManager.ResidentResource.g_RankingSelfDisplay2.ToString()));
				Ixrelin.Effect.Util.SetParent(selfDisplay, draggablePanel.gameObject, true);
				UILabel efficientMsgLabel = Ixrelin.Gui.Util.GetComponent<UILabel>(selfDisplay, "Label_Message", false);
				Ixrelin.Gui.Util.SetText(efficientMsgLabel, Ixrelin.Gui.Util.GetGuiText("$rank_exp02"), true);
				UnityEngine.GameObject giftButton = Ixrelin.Gui.Util.SetUpButton(selfDisplay, this.gameObject, "__OnClickGift", new GuiText("$rank_p_btn").GetText(), "Button_gift");
				Ixrelin.Gui.Util.SetUpButtonSE(giftButton, Ixrelin.Gui.Constants.SoundEffectKind.system_se_decision_01);
				UnityEngine.GameObject historyButton = Ixrelin.Gui.Util.SetUpButton(selfDisplay, this.gameObject, "__OnClickHistory", new GuiText("$rank_p_rnk").GetText(), "Button_history");
				Ixrelin.Gui.Util.SetUpButtonSE(historyButton, Ixrelin.Gui.Constants.SoundEffectKind.system_se_decision_01);
			
				UILabel myScoreTitleLabel = Ixrelin.Gui.Util.GetComponent<UILabel>(selfDisplay, "Label_Title", false);
				Ixrelin.Gui.Util.SetText(myScoreTitleLabel, Ixrelin.Gui.Util.GetGuiText("$rank_bscr"), true);				
				UILabel myRankingTitleLabel = Ixrelin.Gui.Util.GetComponent<UILabel>(selfDisplay, "Label_RankTitle", false);
				Ixrelin.Gui.Util.SetText(myRankingTitleLabel, Ixrelin.Gui.Util.GetGuiText("$rank_rnk"), true);
				UnityEngine.GameObject _scorename = Ixrelin.Gui.Util.FindAllChildrenGameObject(selfDisplay, "Score", false);
				UILabel myScoreValueLabel = Ixrelin.Gui.Util.GetComponent<UILabel>(_scorename, "Label_ScoreTitle", false);
				Ixrelin.Gui.Util.SetText(myScoreValueLabel, Ixrelin.Gui.Util.GetGuiText("$rank_bscr"), true);
				UnityEngine.GameObject _turnname = Ixrelin.Gui.Util.FindAllChildrenGameObject(_scorename, "Turn", false);
				//周回
				Ixrelin.Gui.Util.SetActive(_turnname, false);
				UnityEngine.GameObject scrollTitle = Ixrelin.Gui.Api.Instantiate(Ixrelin.Gui.Api.GetResource(GuiManager.ResourcePack.ResidentPack, GuiManager.ResidentResource.g_RankingScrollTitle.ToString()));
				Ixrelin.Effect.Util.SetParent(scrollTitle, draggablePanel.gameObject, true);
				_rankingNameLabel = Ixrelin.Gui.Util.GetComponent<UILabel>(scrollTitle, "Label_Title", false);

				// Created only once. The list is given the scroll bar, self display and scroll
				// title so it can handle them together with the rows.
				_itemList = _scrolCoreName.AddComponent<GuiRankingItemList>();
				_itemList.Create(Ixrelin.Gui.Api.GetResource(GuiManager.ResourcePack.ResidentPack, GuiManager.ResidentResource.g_LayoutRankingScrollItem.ToString()));
				_itemList.scrollBar = scrollBar;
				_itemList.selfDisplay = selfDisplay;
				_itemList.scrollTitle = scrollTitle;
				initializeCreate = true;
			}
			DbManager.RankingData ranking = DbManager.Instance.WeeklyRanking;
			System.Collections.Generic.List<DbManager.RankingRecord> records = DbManager.Instance.WeeklyRanking.myRecords;
			int bscr = 0;
			int rank = 0;
			int lastEventRank = 0;
			int lastWeeklyRank = 0;
			// Falls back to zero for all four values when there is no own record or the first
			// record is null.
			if(records != null && records.Count > 0 && records[0] != null) {
				bscr = records[0].score;
				rank = records[0].rank;
				lastEventRank = DbManager.Instance.lastEventRankingIndex;
				lastWeeklyRank = DbManager.Instance.lastWeeklyRankingIndex;
			}
			_itemList.Rank = rank;
			_itemList.Score = bscr;
			_itemList.LastEventRank = lastEventRank;
			_itemList.LastWeeklyRank = lastWeeklyRank;
			// Rebuilds the rows for the current tab, so a re-entry through Network keeps the tab
			// that was last chosen.
			_ChangeRankingType(_rankingType);
			// Starts the show animation, which WaitShow polls to completion.
			ShowHideLayoutControl(true, false);
			m_Status = Status.WaitShow;
			break;
		case Status.WaitShow:
			if(IsShowHideLoopLayoutControl(true)) {
				Ixrelin.Gui.GuiManager.Instance.SetNextMenuFinish();
				m_Status = Status.WaitSelect;
			}
			break;
		case Status.Gift:
			// Opens the gift list as a singleton. GiftEndWait then treats a null GetProduct result
			// as the sub-screen having closed.
			Ixrelin.Gui.Util.CreateSingleton<GuiRankingGift>(
				Ixrelin.Gui.GuiManager.ResourcePack.ResidentPack,
				Ixrelin.Gui.GuiManager.ResidentResource.g_LayoutRankingGiftList.ToString(),
				Ixrelin.Gui.Constants.SortId.MainMenu,
				null);
			m_Status = Status.GiftEndWait;
			break;
		case Status.GiftEndWait:
			GuiRankingGift giftRanking = Ixrelin.Gui.GuiManager.Instance.GetProduct<GuiRankingGift>();
			if(giftRanking == null) {
				m_Status = Status.WaitSelect;
			}
			break;
		case Status.History:
			// Same pattern as Gift: the history screen is open until GetProduct returns null, and
			// then input resumes in WaitSelect.
			Ixrelin.Gui.Util.CreateSingleton<GuiRankingHistory>(
				Ixrelin.Gui.GuiManager.ResourcePack.ResidentPack,
				Ixrelin.Gui.GuiManager.ResidentResource.g_LayoutRankingHistory.ToString(),
				Ixrelin.Gui.Constants.SortId.MainMenu,
				null);
			m_Status = Status.HistoryEndWait;
			break;
		case Status.HistoryEndWait:
			GuiRankingHistory histories = Ixrelin.Gui.GuiManager.Instance.GetProduct<GuiRankingHistory>();
			if(histories == null) {
				m_Status = Status.WaitSelect;
			}
			break;
		case Status.WaitHide:
			// After the hide animation finishes, the product sleeps and reaches End, which is the
			// only state where GetResult returns m_Result.
			if(IsHideLoop) {	//アニメーション終了
				_SleepProduct();
				m_Status = Status.End;
			}
			break;

		case Status.WaitSelect:
			break;
		default:
			break;
		}
		// Runs after the switch in every state, once the first Init pass has found the label.
		if(_restTimeLabel != null) {
			System.DateTime utcNow = Ixrelin.Db.Api.GetUTCDate();
			System.DateTime endTime = Ixrelin.Db.Api.GetAppUTCTimeFromTime(Ixrelin.Db.DbManager.Instance.weekly_ranking_end_time);
			System.TimeSpan ts = endTime - utcNow;
			// Once the end time has passed, the label is given empty text.
			if(ts < System.TimeSpan.Zero) {
				Ixrelin.Gui.Util.SetText(_restTimeLabel, Ixrelin.Gui.Util.GetGuiText(string.Empty), true);
			}
			else {
				string[] timeStrings = Ixrelin.Gui.Util.GetTimeString(ts);
				string text = string.Empty;
				// Elements 0 and 1 are left out when element 0 is "0", while elements 2 and 3 are
				// always added. For example, {"2","x","5","y"} gives "2x5y" and {"0","x","5","y"}
				// gives "5y".
				if(timeStrings[0] != "0") {
					text += timeStrings[0];
					text += timeStrings[1];
				}
				text += timeStrings[2];
				text += timeStrings[3];
				// The joined time text fills the $rank_rest format, and the formatted string is
				// then passed through GetGuiText again.
				Ixrelin.Gui.Util.SetText(_restTimeLabel, Ixrelin.Gui.Util.GetGuiText(string.Format(new GuiText("$rank_rest").GetText(), text)), true);
			}
		}
	}

	/// <summary>
	/// プロダクト非表示リクエスト受付時
	/// </summary>
	protected override void OnHide() {
		base.OnHide();
		// Moves to WaitHide from any state, including while a fetch or sub-screen is pending.
		m_Status = Status.WaitHide;
	}

	/// <summary>
	/// 入力情報取得可否
	/// </summary>
	/// <param name="CompareStep">現在の段階と比較可否</param>
	private bool _IsUserDisable(bool CompareStep) {
		// With CompareStep true, input counts only in WaitSelect. The tab handlers pass false, so
		// they skip this check and react to toggle changes in any state.
		if(CompareStep && m_Status != Status.WaitSelect) {
			return true;
		}
		// Input is refused in every state while the back key is heading home.
		if(GuiManager.Instance.IsAndroidBackKeyToHome()) {
			return true;
		}
		return false;
	}

	/// <summary>
	/// Tabボタンが有効ならtrueを返却する
	/// </summary>
    public override bool IsEnableTabButton(ref bool bEnableCollision) {
		// Tab buttons are enabled only in WaitSelect; bEnableCollision is not changed.
		switch(m_Status) {
			case Status.WaitSelect:
			return true;
		}
		return false;
	}
	/// <summary>
	/// 結果の取得
	/// </summary>
	public int GetResult() {
		return (m_Status == Status.End) ? m_Result : -1;
	}

	/// <summary>
	/// ボタンイベント：Facebook
	/// </summary>
	void __OnClickFacebook ()
	{
		Ixrelin.Gui.Util.ConsoleLog( MainLoop.IsTTY() ? "__OnClickFacebook()" : string.Empty );
	}
	/// <summary>
	/// ボタンイベント：報酬
	/// </summary>
	void __OnClickGift ()
	{
		Ixrelin.Gui.Util.ConsoleLog( MainLoop.IsTTY() ? "__OnClickGift()" : string.Empty );

		// The gift screen is not opened here. Setting the state lets the next update open it.
		if(_IsUserDisable(true)) {	
			return;
		}
		m_Status = Status.Gift;
	}
	/// <summary>
	/// ボタンイベント：ランキング履歴
	/// </summary>
	void __OnClickHistory ()
	{
		Ixrelin.Gui.Util.ConsoleLog( MainLoop.IsTTY() ? "__OnClickHistory()" : string.Empty );

		if(_IsUserDisable(true)) {	
			return;
		}
		m_Status = Status.History;
	}
	/// <summary>
	/// ボタンイベント：Top10ランキングリスト切り替え
	/// </summary>
	void __OnClickTopRunking ()	{
		if (_IsUserDisable(false)) {
			return;
		}
		// The toggle change event arrives for both checking and unchecking, and the unchecking
		// call stops here.
		if(_tabs[0].value == false) {
			return;
		}
		Ixrelin.Gui.Util.ConsoleLog( MainLoop.IsTTY() ? "__OnClickTopRunking()" : string.Empty );

		Ixrelin.Gui.Api.PlaySE(Ixrelin.Gui.Constants.SoundEffectKind.system_se_cursor_01, false);
		// Reselecting the current tab only plays the sound and does not rebuild the rows.
		if(_rankingType != GuiWeeklyRanking.RankingType.Top) {
			_ChangeRankingType(GuiWeeklyRanking.RankingType.Top);
		}
	}
	/// <summary>
	/// ボタンイベント：近傍ランキングリスト切り替え
	/// </summary>
	void __OnClickNearRunking() {
		if(_IsUserDisable(false)) {
			return;
		}
		// Same as the Top tab: the change event for unchecking is ignored.
		if(_tabs[1].value == false) {
			return;
		}
		Ixrelin.Gui.Util.ConsoleLog(MainLoop.IsTTY() ? "__OnClickNearRunking()" : string.Empty);

		Ixrelin.Gui.Api.PlaySE(Ixrelin.Gui.Constants.SoundEffectKind.system_se_cursor_01, false);
		// The Near list is shown with UpdatePosition(true), set in _ChangeRankingType.
		if(_rankingType != GuiWeeklyRanking.RankingType.Near) {
			_ChangeRankingType(GuiWeeklyRanking.RankingType.Near);
		}
	}

	/// <summary>
	/// ボタンイベント；「閉じる」ボタン
	/// </summary>
	private void __OnClickClose() {
		Ixrelin.Gui.Util.ConsoleLog( MainLoop.IsTTY() ? "__OnClickClose()" : string.Empty );
		// A close request is ignored outside WaitSelect, including while a gift or history screen
		// is open.
		if(_IsUserDisable(true)) {	
			return;
		}
		Hide();
	}
}
