/*
 * Builds and runs the main menu. It shows a column of tab buttons for Card, Social, Shop, Other
 * and Home along one screen edge, each with a sliding page of menu items, plus a four-icon Home
 * strip, a back button, a stamp button and a player-status panel. OnStartProduct creates every
 * object once, and _SetupSlideMenu places them for the left or right side. OnUpdateProduct then
 * advances the m_Status state machine each frame, polling tweens, message boxes and GuiManager.
 * Opening and closing go through _ShowHideSlideMenu; choosing an item or home icon slides the page
 * out in _PlaySlideFadeOut and hands the jump to GuiManager, after which the ZoneJump states wait
 * for the old and new menus. Taps, drags and outside requests such as MenuDoIt all meet in
 * __OnTabButtonClick, which shares m_CurrentTab, m_PrevTab and m_Status with everything else.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Ixrelin.Gui;
using PreciseTime = Ixrelin.Common.PreciseTime;
using Db = Ixrelin.Db;
using Field = Ixrelin.Field;
using Effect = Ixrelin.Effect;
using Zone = Ixrelin.Zone;
using App = Ixrelin.App;
using Party = Ixrelin.Party;
using DataSheet = Ixrelin.DataSheet;

/// <summary>
/// メインメニュー画面.
/// </summary>
public class GuiMainMenu : GuiProduct
    ,GuiTouchEventComponent.IDragEvent
{
    // ========================================================================
    // 定数
    /// <summary> ボタンの大きさ </summary>
    const int BUTTON_WIDTH = 64;
    /// <summary> ボタンの大きさ </summary>
    const int BUTTON_HEIGHT = 180;
    /// <summary> ページ画面外の移動量 </summary>
    const int     TAB_PAGE_OUT_WIDTH = 5;
    /// <summary>	スライドアニメーション時間 </summary>
    public const float SLIDE_ANIM_TIME = 0.25f;
    /// <summary> TAB開閉アニメ時間 </summary>
    public const float TAB_SLIDE_ANIM_TIME = 0.25f;
    /// <summary>
    /// Duration of the home strip's width, alpha and icon tweens started by _SetOpenHomeTab.
    /// </summary>
    public const float HOME_TAB_ANIM_TIME = 0.25f;
    /// <summary> スライドできる範囲の割合 </summary>
    public const float VISIBLE_SLIDE_WIDTH_SCALE = 0.85f;
    /// <summary> ドラッグの開閉判定の幅 </summary>
    public const int TAB_DRAG_AUTO_OPEN_WIDTH = 150;
    /// <summary> スライド開いているときの背景不透明度 </summary>
    const float SLIDE_BLACK_BACK_ALPHA = 0.6f;
    /// <summary> ホームボタンの開いているときの横はば </summary>
    const int HOME_TAB_ACTIVE_WIDTH = 740;
    /// <summary> ホームボタンの閉じているときの横はば </summary>
    const int HOME_TAB_DEACTIVE_WIDTH = 80;
    /// <summary> ホームアイコンのスタート位置 </summary>
    const int HOME_ICON_BEGIN = 80;
    /// <summary> ホームアイコンの間隔 </summary>
    const int HOME_ICON_DISTANCE = 30;
    /// <summary> ホームアイコンの当たり判定の加算サイズ </summary>
    const int HOME_ICON_COL_ADD = 32;
    /// <summary> 戻るボタン座標 </summary>
    const int BACK_BUTTON_Y = 260;
    /// <summary> スタンプボタンＹ座標.第一オフセット </summary>
    const int STAMP_BUTTON_Y = -520;
    /// <summary> スタンプボタンＹ座標.第二オフセット </summary>
    const int STAMP_PAGE_Y = 500;
    /// <summary> スタンプボタンＹ座標.ページが一枚のみ場合だけ第二オフセット </summary>
    const int STAMP_PAGE_SINGLE_Y = 900;
    /// <summary> スクロールリストのクリップのぼかし幅 </summary>
    const int SCROLL_VIEW_SOFTNESS = 10;

    /// <summary>
    /// Evaluates to 3. _SetActiveTabDepth adds it to an opened page's panel and widget depths and
    /// subtracts it again when the page closes, so only the shown page is raised above the others.
    /// </summary>
    const int ACTIVE_MENU_DEPTH_OFFSET = 10 - 7;
    // ========================================================================
    // メンバー

    /// <summary> 状態 </summary>
    public enum Status
    {
        Init,                   // 初期化中
        WaitTabSelect,          // タブ選択待ち

        WaitMenuItemSelect,     // メニュー項目選択待ち
        WaitShowSlideAnim,      // スライドメニューを表示するアニメが終わるのを待っている。
        /// <summary>
        /// Set while a page slides back off screen; OnUpdateProduct then deactivates the page,
        /// makes Home current and returns to WaitTabSelect.
        /// </summary>
        WaitHideSlideAnim,

        /// <summary>
        /// Set by _PlaySlideFadeOut; __OnFinishFadeOutTween moves on to
        /// ZoneJump_WaitPrevMenuDestroy when the page's slide ends.
        /// </summary>
        WaitFadeOutAnim,
        /// <summary>
        /// Both error states keep their message box up until it is answered, then return to
        /// WaitMenuItemSelect.
        /// </summary>
        ShowTrophyError,
        ShowCommonDataError,    // 共有データエラー
        WaitCreateContactMenu,  // お問い合わせメニューを開くのを待っている。
        WaitContactMenu,        // お問い合わせメニューを開いている。
        WaitCreateMovieFilter,  // 動画フィルターを作るのを待っている。
        WaitMovieFilter,        // 動画フィルターを作っている。

        /// <summary>
        /// After a menu jump, first wait for GuiManager to finish removing the previous menu, then
        /// for the next one to finish being created.
        /// </summary>
        ZoneJump_WaitPrevMenuDestroy,
        ZoneJump_WaitNextMenuCreate,

        WaitFadeInAnim,

        /// <summary>
        /// Set by _SetActiveTab; the tween finish callbacks, or the direct calls when the animation
        /// is skipped, put the state back to WaitTabSelect.
        /// </summary>
        WaitSetActiveTabShowHide,	// Buttonの表示を切り替えている
        End,                    // 終了する
    };

    /// <summary>
    /// Order matches m_TabArray, m_strTitleArray and the g_MainMenuButton01 to 05 resources. Max is
    /// the count and, in m_AutoTabOpenKind, also means that no tab is reserved.
    /// </summary>
    public enum TabKind
    {
        Card,
        Social,
        Shop,
        Other,
        Home,       // ページのないタブボタン
        Max,
    };

    /// <summary>
    /// Indexes passed to GetLayoutControl on each page prefab to fetch its background, title, list,
    /// information and status controls.
    /// </summary>
    private enum LayoutTab
    {
        Bg,
        Title,
        List,
        Information,
        Status,
    };

    /// <summary>
    /// Serialized so the current state shows in the inspector; OnUpdateProduct holds the
    /// transitions.
    /// </summary>
    [SerializeField]
    private Status  m_Status = Status.Init;
    /// <summary>
    /// Title text keys indexed by TabKind, used for the tab button label, the page title and the
    /// page's title-bar label.
    /// </summary>
    private string[]  m_strTitleArray = new string[]{
        "$main_info_010",
        "$main_info_030",
        "$main_info_020",
        "$main_info_040",
        "$main_info_001",
    };

    // スレート中ボタン全般
    Constants.Action m_TabStatus;
    /// <summary>
    /// Animation state of the tab column and of the back button: ShowLoop once shown, None once
    /// hidden; read by the IsTabButtonShowLoop and back-button properties.
    /// </summary>
    Constants.Action m_BackButtonStatus;

    // スレートメニュー
    TabInfo[]       m_TabArray = new TabInfo[(int)TabKind.Max];
    /// <summary>
    /// Index into m_TabArray of the open page, and Home when none is open. m_PrevTab keeps the
    /// value from before the last tab press, so pressing Home twice in a row toggles the home
    /// strip.
    /// </summary>
    int m_CurrentTab = (int)TabKind.Home;
    int m_PrevTab = (int)TabKind.Home;
    /// <summary>
    /// Menu picked for the pending jump. Picking the same item again closes the page instead of
    /// jumping a second time.
    /// </summary>
    GuiManager.MenuMode m_NextMenu;
    /// <summary>
    /// Item to click automatically once the page reaches WaitMenuItemSelect, set by MenuDoIt; None
    /// when nothing is pending.
    /// </summary>
    GuiManager.MenuMode m_AutoDoItMenu;
    /// <summary>
    /// Home menu reserved by MenuDoIt and consumed on a WaitTabSelect frame by mapping the mode
    /// back to an icon index.
    /// </summary>
    GuiManager.MenuMode m_AutoDoItHomeMenu;
    /// <summary>
    /// Tab to open once the tab column is shown and usable; Max means nothing is reserved.
    /// </summary>
    TabKind m_AutoTabOpenKind = TabKind.Max;

    /// <summary>
    /// Width of the page list background read while pages are built; _SetupSlideMenu and
    /// _PlaySlideFadeOut use it to place pages.
    /// </summary>
    float m_fSlideMenuWidth;

    /// <summary>
    /// Root of all tab buttons; _SetActiveTab slides it off screen to hide the whole column.
    /// </summary>
    GameObject m_TabButtonLayer;
    /// <summary>
    /// Holds only the non-home buttons, so SetActiveTabSet can slide them away while the Home
    /// button stays put.
    /// </summary>
    GameObject m_TabButtonSetObj;
    GameObject m_TabBackButtonLayer;

    /// <summary>
    /// Back button root, its wobble tween and its resting position; hiding tweens it 200 units
    /// outward from that resting position.
    /// </summary>
    GameObject  m_BackButtonRoot;
    TweenPosition m_BackButtonAnim;
    Vector3  m_BackButtonPos;

    /// <summary>
    /// Stamp button and its page, created on the stamp layer and positioned by _SetupSlideMenu.
    /// </summary>
    GuiStampMenu.StampTabPage m_StampTabPage;

    GameObject m_SlideMenuLayer;

    /// <summary>
    /// Player-status panel that slides between m_vScreenOut and m_vScreenIn together with the
    /// pages.
    /// </summary>
    GameObject  m_PlayerStatusLayer;
    GameObject m_PlayerStatusObj;
    /// <summary>
    /// Zero offset applied to the status layer when it is created.
    /// </summary>
    Vector3 STATUS_OFFSET = new Vector3(0, 0);
    
    // 他スライドメニューが開いたら
    bool m_bActiveMainMenu = true;

    /// <summary>
    /// Cached states so the show and hide helpers skip repeated calls: the tab column and back
    /// button start shown, the status panel starts hidden and the tab colliders start enabled.
    /// </summary>
    bool m_bIsShowTabButton = true;
    bool m_bIsShowBackButton = true;
    bool m_bIsShowPlayerStatus = false;
    bool m_bIsEnableTabCollision = true;

    /// <summary>
    /// Remembers that the world map was chosen, so a later return to the field reopens it; see
    /// _JumHomeTab.
    /// </summary>
    bool m_bIsWorldMap = false;

    // ドラッグアンドドロップでタブ移動する
    bool m_bEnableDragTab = false;
    /// <summary>
    /// Becomes true once a drag passes TAB_DRAG_AUTO_OPEN_WIDTH, and GuiOnDragEnd then toggles the
    /// tab instead of snapping it back. m_DragTabInfo is the tab being dragged and is null between
    /// drags.
    /// </summary>
    bool m_bDragTab = false;
    TabInfo m_DragTabInfo;

    // ステータスラベル
    int m_iLevel     = -1;
    /// <summary>
    /// Last values shown. Each starts at -1, so the first _UpdateStatusLabel call always writes the
    /// labels.
    /// </summary>
    int m_iGil       = -1;
    int m_iFairyStone = -1;
    int m_iStamina    = -1;
    int m_iStaminaMax = -1;
    /// <summary>
    /// Last name written to the name label; each update compares against it to skip unchanged text.
    /// </summary>
    string m_PlayerName = string.Empty;


    /// <summary>
    /// Labels and stamina bar of the player-status panel, looked up by name in OnStartProduct.
    /// </summary>
    UILabel m_LabelName;
    UILabel m_Label_Level;
    UILabel m_LabelStaminaNum;
    UILabel m_LabelStaminaTime;
    UISlider m_StaminaSlider;

    UILabel m_LabelGil;
    UILabel m_LabelCrystal;

    /// <summary>
    /// Level header on the Card page; SetDeckType retitles it for single or party deck.
    /// </summary>
    UILabel m_LabelPlayerLevelTitle;

    /// <summary>
    /// Page positions. m_vScreenOut is off screen (closed), and m_vScreenIn is that position pulled
    /// inward by m_fVisibleWidth (open). Both are set by _SetupSlideMenu.
    /// </summary>
    Vector3   m_vScreenOut = Vector3.zero;
    Vector3   m_vScreenIn = Vector3.zero;
    /// <summary>
    /// Visible slide distance, 0.85 of the full-HD width; it is also the drag clamp in
    /// _GetTouchSlideDelta.
    /// </summary>
    float m_fVisibleWidth;

    /// <summary>
    /// Side the menu is docked to; every x offset and x scale in the layout code is mirrored from
    /// it.
    /// </summary>
    bool m_bIsLeft = false;

    public GameObject StaminaEffObj
    {
        get{return m_StaminaEffObj;}
    }

    public StaminaSkin StaminaSkin
    {
        get{return m_StaminaSkin;}
    }

    // ホームタブ
    GameObject[] m_HomeIcon = new GameObject[4];
    /// <summary>
    /// Local positions of the four home icons, computed in _SetupSlideMenu; the open and close
    /// tweens move back to them.
    /// </summary>
    UnityEngine.Vector3[] m_HomeIconPos = new UnityEngine.Vector3[4];
    /// <summary>
    /// Width and height of each home icon sprite; the icon's collider is this value plus
    /// HOME_ICON_COL_ADD.
    /// </summary>
    int m_HomeIconSize = 128;
    UISprite[] m_HomeIconSprite = new UISprite[4];
    BadgeDisplayItem[] m_HomeIconBadgeArray = new BadgeDisplayItem[4];
    LockBadgeDisplayItem[] m_HomeIconLockBadgeArray = new LockBadgeDisplayItem[4];
    /// <summary>
    /// m_bIsActiveHomeTab is true when Home is the selected tab. m_bIsOpenHomeTab is the chosen
    /// open state of the strip, toggled by pressing Home twice. m_bIsOpenHomeTabNow is the state
    /// last applied by _SetOpenHomeTab.
    /// </summary>
    bool m_bIsActiveHomeTab = true;
    bool m_bIsOpenHomeTab = true;
    bool m_bIsOpenHomeTabNow = true;
    /// <summary>
    /// Whether the non-home buttons are slid in; SetActiveTabSet ignores a repeated value.
    /// </summary>
    bool m_bIsActiveTabSet = true;

    /// <summary>
    /// Set from outside. When the menu returns to the field in a raid region, the menu is hidden
    /// once and the flag is cleared.
    /// </summary>
    bool m_bIsStartBattle = false;

    // ソーシャルメニュー
    // デイリーミッション用
    GameObject[] m_DailyMissionObjArray;
    /// <summary>
    /// Social page follow info; _UpdateDailyMission fills it from the active follow player.
    /// </summary>
    GuiOuterPlayerInfo.GuiPlayerInfomation _outerPlayerInfo;

    /// <summary>
    /// Card page widgets: deck list, deck frame, color stones, ranking bar and deck level label.
    /// They are created in the Card case of OnStartProduct and refreshed by UpdateDeck and
    /// _UpdateTabPageInfo.
    /// </summary>
    GuiCardDeckList	    m_DeckList;
    GuiCardDeckList.CardDeckWindowDisplayItem m_DeckBack;
    ColorStoneDisplayItem  m_ColorStoneDisplayItem;
    GuiMainMenu.RankingBarDisplayItem m_RankingBarDisplayItem;
    UILabel m_LabelDeckLv;

    int m_LoadingSlot;

    // 静的に属性色を取得する
    public static Color s_PartyDeckBaseColor = Util.GetColor(0x64, 0x50, 0x14, 0xA0);
    /// <summary>
    /// Frame-line color, paired with the base color above. Both are registered with m_StaminaSkin,
    /// so the skin switch in SetDeckType recolors the widgets that use them.
    /// </summary>
    public static Color s_PartyDeckWakuColor = Util.GetColor(0xC8, 0xA0, 0x00, 255);

    // スタミナエフェクト表示オブジェクト
    private GameObject m_StaminaEffObj;
    /// <summary>
    /// Wraps the status panel and recolors every widget registered with it when SetDeckType
    /// switches between single and party deck.
    /// </summary>
    private StaminaSkin m_StaminaSkin;

    // 滑らかなパラメータ表示
    private Field.Util.Countup _countupMagicStone;
    /// <summary>
    /// Count-up animators for magic stones and gil; they are created lazily on the first status
    /// update and start at the current values.
    /// </summary>
    private Field.Util.Countup _countupGil;

#region プロパティ
    public GuiCardDeckList deckList
    {
        get { return m_DeckList; }
    }
    public GuiStampMenu.StampTabPage stampTabPage
    {
        get { return m_StampTabPage; }
    }
    public GuiMainMenu.Status status
    {
        get { return m_Status; }
    }
    public bool IsActiveHomeTab
    {
        get { return m_bIsActiveHomeTab; }
    }
    public bool IsShowBackButton
    {
        get { return m_bIsShowBackButton; }
    }
    /// <summary>
    /// ShowHideBackButton sets the status at the start of its tween, so this reads as shown or
    /// hidden before the slide completes.
    /// </summary>
    public bool IsBackButtonShowLoop
    {
        get { return m_BackButtonStatus == Constants.Action.ShowLoop; }
    }
    public bool IsBackButtonHideLoop
    {
        get { return m_BackButtonStatus == Constants.Action.None; }
    }
    /// <summary>
    /// True only while a page is open and waiting for an item; during the slide-in the status is
    /// still WaitShowSlideAnim.
    /// </summary>
    public bool IsTabOpen
    {
        get { return m_Status == Status.WaitMenuItemSelect; }
    }
    public bool IsWaitTabClick
    {
        get { return m_Status == Status.WaitTabSelect; }
    }
    /// <summary>
    /// Has no range check, so kind must be below Max.
    /// </summary>
    public TabInfo GetTabInfo(TabKind kind)
    {
        return m_TabArray[(int)kind];
    }
    public bool IsTabButtonShowLoop
    {
        get { return m_TabStatus == Constants.Action.ShowLoop; }
    }
    public bool IsStartBattle
    {
        get { return m_bIsStartBattle; }
        set { m_bIsStartBattle = value; }
    }
    public Vector3 ScreenOut
    {
        get { return m_vScreenOut; }
    }
    public GameObject BackButtonObj
    {
        get { return m_BackButtonRoot; }
    }
#endregion

#region 表示系
    // Player Status
    private void _UpdateStatusLabel()
    {
        // Runs from OnStartProduct and then every frame outside battle idle. Name, level and
        // stamina labels are rewritten only when their cached value changed, while the stamina
        // timer and the count-up labels are written on each call.
        PreciseTime timeCurrent = App.Api.GetPreciseTime();
        
        // With a single deck the level and stamina are shown; otherwise the multi level and multi
        // stamina values are shown.
        bool bIsSingleDeck = GuiManager.Instance.IsSingleDeck;

        int stamina, staminaMax;
        TimeSpan tsRecovery;
        Util.GetStaminaInfo( out stamina, out staminaMax, out tsRecovery, bIsSingleDeck );

	    int level     = 
            Db.Api.GetParameter(bIsSingleDeck? Db.DbManager.ParameterType.Level : Db.DbManager.ParameterType.MultiLevel);
	    int gil       =
            Db.Api.GetParameter(Db.DbManager.ParameterType.Gill);
	    int fairyStone = 
            Db.Api.GetParameter(Db.DbManager.ParameterType.MagicStone);

        // Text is rebuilt only on change. SetDeckType resets this cache to -1 to force a redraw
        // after a deck switch.
        if (m_iStamina != stamina || m_iStaminaMax != staminaMax)
        {
            m_iStamina    = stamina;
            m_iStaminaMax = staminaMax;
            Util.SetText(m_LabelStaminaNum
                         ,Util.GetGuiText(Util.GetStaminaStr(stamina, staminaMax)));
        }
        {
            // The recovery-time text is redrawn every call, because the remaining time changes
            // even when the stamina value does not.
            Util.SetStaminaTimeText(
                m_LabelStaminaTime,
                bIsSingleDeck ? Db.DbManager.Instance._staminaDecTime : Db.DbManager.Instance._multi_staminaDecTime,
                bIsSingleDeck );
        }

		string name = Api.GetUserName(true);
		if (m_PlayerName != name)
		{
			m_PlayerName = name;
			Util.SetText( m_LabelName, Util.GetGuiText(name), false );
		}

        if (m_iLevel != level)
        {
		    m_iLevel     = level;
		    Util.SetText( m_Label_Level, Util.GetGuiText( bIsSingleDeck ? Util.GetLvStr( level, false ) : Util.GetRankLvStr( level ) ));
        }

		// Count-ups are created on the first call at the current values, so the first display
		// shows the value at once instead of counting up from zero.
		if( _countupGil == null )
		{
			_countupGil        = new Field.Util.Countup( gil       );
		}
		if( _countupMagicStone == null )
		{
			_countupMagicStone = new Field.Util.Countup( fairyStone );
		}

        // A changed value starts a one-second linear count toward it. For example, gil going from
        // 100 to 160 shows the values in between over the next second.
        if (m_iGil != gil)
        {
            m_iGil        = gil;
			_countupGil.SetTargetValue( gil, new PreciseTime(1.0f), Field.Api.CurveType.Linear );
        }
        if (m_iFairyStone != fairyStone)
        {
            m_iFairyStone  = fairyStone;
		    _countupMagicStone.SetTargetValue( fairyStone, new PreciseTime(1.0f), Field.Api.CurveType.Linear );
        }

        // 滑らか更新を進める
	    _countupMagicStone.Update( timeCurrent );
	    _countupGil.Update( timeCurrent );

	    Util.SetText( m_LabelCrystal, Util.GetGuiText( Util.GetFairyStoneStr((int)_countupMagicStone.CurrentValue) ));
	    Util.SetText( m_LabelGil,     Util.GetGuiText( Util.GetGilStr( (int)_countupGil.CurrentValue, false ) ));

		// Copies the animated values to the field menu unless that menu is holding its own
		// display.
		GuiFieldMenu fieldMenu = Api.GetFieldMenu();
		if( fieldMenu != null && !fieldMenu.HoldPlayerStatus )
		{
			fieldMenu.SetCountup( GuiFieldMenu.CountupType.MagicStone, (uint)_countupMagicStone.CurrentValue, 0.0f );
			fieldMenu.SetCountup( GuiFieldMenu.CountupType.Gil,        (uint)_countupGil.CurrentValue,        0.0f );
		}

		// Fill ratio of the stamina bar; for example, 30 of 120 stamina gives 0.25.
		if( m_StaminaSlider )
		{
			m_StaminaSlider.value = stamina / (float)staminaMax;
		}
    }

    /// <summary>
    /// Static so other screens can fill the same daily-mission widgets. _UpdateDailyMission passes
    /// null key-sprite arrays and addKey 0. The mission type, values and rewards all come from
    /// DbManager.
    /// </summary>
    public static void SetupDailyMission(
        UILabel titleLabel,
        UILabel missionLabel,
        UILabel num0Label,
        UILabel num1Label,
        UISlider missionSlider,
        UILabel missionClearLabel,
        UISprite[] bonusKeySprites,
        UISprite[] bonusKeyFlashSprites,
        UILabel bonusKeyLabel,
        UILabel bonusKeyXLabel,
        UILabel bonusKeyFlushLabel,
        UILabel bonusKeyNameLabel,
        uint addKey,
        UILabel rewardTitleLabel,
        UISprite[] rewardSprites,
        UILabel[] rewardLabels,
        UILabel rewardGetLabel
        )
    {
        Util.SetText(titleLabel, Util.GetGuiText("$dm_misson_ttl"));
        string displayText = string.Empty;

        // Linear search for the record whose int value equals the mission type. With no match, the
        // mission text stays empty.
        foreach (DataSheet.BasicRecordSheet.BasicRecord record in DataSheet.BasicRecordSheet.GetRecords())
        {
            if (record.GetIntValue() == Db.DbManager.Instance.dailyMissionType)
            {
                displayText = Util.GetGuiText(record.GetStringValue1()).GetText();
                break;
            }
        }

        Util.SetText(missionLabel, Util.GetGuiText(displayText));

        // Progress ratio for the slider, clamped to 1; for example, 7 of 5 gives 1.4 and the
        // slider is shown full.
        float d = (float)Db.DbManager.Instance.dailyMissionCurrentValue / (float)Db.DbManager.Instance.dailyMissionTargetValue;

        if (d > 1) d = 1;

        missionSlider.value = d;

        bool cleared = false;
        string flushString = string.Empty;
        string rewardTitleStr = "$dm_mission_rw";
        // The mission counts as cleared once the current value reaches the target.
        if (Db.DbManager.Instance.dailyMissionTargetValue <= Db.DbManager.Instance.dailyMissionCurrentValue)
        {
            cleared = true;
        }
        // After clearing, a positive addKey switches the reward title to the extra-reward text.
        if (cleared)
        {
            flushString = "$dm_misson_cls";
            if (addKey > 0)
                rewardTitleStr = "$dm_clear_rw";    // 追加報酬
        }

        // 上限を付ける
        uint value = Db.DbManager.Instance.dailyMissionCurrentValue;
        // Caps the shown count at the target, so 7 of 5 is displayed as 5 / 5.
        if (value > Db.DbManager.Instance.dailyMissionTargetValue)
        {
            value = Db.DbManager.Instance.dailyMissionTargetValue;
        }

        Util.SetText(num0Label, Util.GetGuiText(value.ToString()));
        Util.SetText(num1Label, Util.GetGuiText(Db.DbManager.Instance.dailyMissionTargetValue.ToString()));

        // With null sprite arrays only the key count and name labels are set.
        UpdateDailyMissionBonusKey(bonusKeySprites, bonusKeyFlashSprites,
            bonusKeyLabel, bonusKeyXLabel, bonusKeyFlushLabel, bonusKeyNameLabel,
            addKey);

        string addStr = string.Empty;
        float alpha = 1.0f;

        // クリアしていれば、追加報酬なしを表示する
        if (cleared && addKey <= 0)
        {
            // Cleared with no extra key: the reward icons and labels are dimmed to half alpha and
            // the finished text is shown.
            alpha = 0.5f;
            addStr = "$dm_mission_fn";
        }

        Util.SetText(missionClearLabel, Util.GetGuiText(flushString));
        Util.SetText(rewardTitleLabel, Util.GetGuiText(rewardTitleStr));
        Util.SetText(rewardGetLabel, Util.GetGuiText(addStr));

        // 報酬をGUI設定する
        if (rewardLabels != null && rewardSprites != null)
        {

            // One pass per reward item. rewardSprites and rewardLabels are indexed by the same i,
            // so they need at least as many entries as dailyMissionItem.
            for (int i=0; i<Db.DbManager.Instance.dailyMissionItem.Length; i++)
            {
                DataSheet.StringRecordSheet.StringRecord drIR = null;
                // Linear search of the string record sheet for the reward item id.
                foreach (DataSheet.StringRecordSheet.StringRecord record in DataSheet.StringRecordSheet.GetRecords())
                {
                    if (record.GetIntValue() == Db.DbManager.Instance.dailyMissionItem[i])
                    {
                        drIR = record;
                        break;
                    }
                }

                string iconString = "icon_claer";
                string itemName = string.Empty;     // アイテム名
                string itemCount = string.Empty;    // アイテム個数
                string format = string.Empty;

                // Without a record the icon keeps its default name and the format stays empty, so
                // string.Format produces an empty label.
                if (drIR != null)
                {
                    iconString = drIR.GetStringValue3();
                    itemName = Util.GetGuiText(drIR.GetStringValue1()).GetText();    // ローカライズする
                    itemCount = Util.GetGuiText(drIR.GetStringValue2()).GetText();// ローカライズする
                    format = Util.GetGuiText("$area_msg_018").GetText();
                }
            

                // Item name, reward count and localized unit go in as format arguments 0, 1 and 2.
                string labelString = string.Format(format, itemName, Db.DbManager.Instance.dailyMissionItemCount[i].ToString(), itemCount);
                    
                Util.SetText(rewardLabels[i], Util.GetGuiText(labelString));
                Util.SetSprite(rewardSprites[i], iconString);

                rewardSprites[i].alpha = alpha;
                rewardLabels[i].alpha = alpha;
            }
               
        }

    }
    // ソーシャルデイリーミッション用ボーナス鍵の表示
    public static void UpdateDailyMissionBonusKey(
        UISprite[] bonusKeySprites,
        UISprite[] bonusKeyFlushSprites,
        UILabel bonusKeyLabel,
        UILabel bonusKeyXLabel,
        UILabel bonusKeyFlushLabel,
        UILabel bonusKeyNameLabel,
        uint addKey)
    {
        // Total keys to show: the owned keys plus the newly added ones.
        uint keyNum = Db.DbManager.Instance.bonusRegionKey + addKey;
        // Number of key slots in use, read from a resident integer with 5 as the default. The last
        // KeyCountB2w sprites show keys and any sprites before them are blanked.
        int KeyCountB2w = Field.Api.GetResidentInteger("BonusRegionEntryKeyCount", 5);
        if ( null != bonusKeySprites)
        {
            //flush purpose
            bool[] slickArray = new bool[bonusKeySprites.Length];
            // Marks the slots of newly added keys so that their flash sprites are left alone.
            for (int j = 0; j < bonusKeySprites.Length; j++)
            {
                slickArray[j] = false;
            }
        
            for (int i = 0; i < bonusKeySprites.Length; i++)
            {
                // Leading slots beyond the key-slot count are blanked.
                if (bonusKeySprites.Length - i > KeyCountB2w)
                {
                    if (bonusKeySprites[i] != null)
                    {
                        bonusKeySprites[i].spriteName = "icon_claer";
                    }
                }
                else
                {
                    // v is the key number of this slot, counted from 0. Example with 7 sprites, 5
                    // slots, 2 owned keys and addKey 1: slots 0 and 1 are blank, slots 2 to 4 (v 0
                    // to 2) are on, slots 5 and 6 are off, and slot 4 (v 2) is the new key.
                    int v = i - (bonusKeySprites.Length - KeyCountB2w);

                    if ((uint)v < keyNum)
                    {
                        if (bonusKeySprites[i] != null)
                        {
                            bonusKeySprites[i].spriteName = "icon_sekiban_on";
                        }
                    }
                    else
                    {
                        if (bonusKeySprites[i] != null)
                        {
                            bonusKeySprites[i].spriteName = "icon_sekiban_off";
                        }
                    }

                    // Slots for keys between the owned count and the new total are the newly added
                    // ones.
                    if ((uint)v >= Db.DbManager.Instance.bonusRegionKey && (uint)v < keyNum)
                    {
                        slickArray[i] = true;
                    }
                }
            }

            // Every flash sprite that is not a new key is blanked; flash sprites of new keys keep
            // whatever they already showed.
            for (int i = 0; i < slickArray.Length; i++)
            {
                if (!slickArray[i])
                {
                    if (null != bonusKeyFlushSprites &&
                        bonusKeyFlushSprites[i] != null)
                    {
                            bonusKeyFlushSprites[i].spriteName = "icon_claer";
                    }
                }
            }
        }

        Util.SetText(bonusKeyXLabel, Util.GetGuiText("$dm_skb_count"));
        Util.SetText(bonusKeyLabel, Util.GetGuiText(keyNum.ToString()));
        // The key name text comes from the iBonusKey record.
        var drIR = DataSheet.StringRecordSheet.Find("iBonusKey");
        Util.SetText(bonusKeyNameLabel, Util.GetGuiText(drIR.GetStringValue1()));


    }

    // フォロー情報の表示更新
    void _UpdateActiveFollow()
    {
        // アクティブフォロー
        bool fActive = true;
        // Entry 2 is the header and is always shown. Entry 4 (the follow panel) is shown when an
        // active follow player exists, and entry 8 (the no-follow panel) otherwise.
        if (Db.DbManager.Instance._activeFollowOuterPlayer == null)
            fActive = false;

        Util.SetWidgetEnable( m_DailyMissionObjArray[2], true  );
        Util.SetWidgetEnable( m_DailyMissionObjArray[4], fActive  );
        Util.SetWidgetEnable( m_DailyMissionObjArray[8], !fActive  );

        // 表示
        Util.SetText( Util.GetComponent<UILabel>(m_DailyMissionObjArray[8], "Label_NoFollow", false),
                        Util.GetGuiText("$social_no_fl")
                        );

        // ロックアイコン
        UISprite sprite = Util.GetComponent<UISprite>(m_DailyMissionObjArray[8], "Sprite_Lock", false);

        sprite.spriteName = "icon_claer";


        // Refresh forces the follow info to redraw from its current OuterPlayer. _UpdateTabPage
        // calls this every frame while Social is open.
        if (_outerPlayerInfo != null)
        {
            _outerPlayerInfo.Refresh = true;
            _outerPlayerInfo.Update();
        }


    }
    // TAB ソーシャルメニュー デイリーミッション関係
    void _UpdateDailyMission()
    {
        // Only the Social page fills this array, so without it there is nothing to update.
        if (null == m_DailyMissionObjArray)
        {
            return;
        }

        bool dmEnable = true;

        // Mission type 0 means no mission. The progress block (entry 1) and reward block (entry
        // 10) are hidden, and the no-mission panel (entry 9) is shown.
        if (Db.DbManager.Instance.dailyMissionType == 0)
        {
            dmEnable = false;
        }

            Util.SetWidgetEnable( m_DailyMissionObjArray[0], true);
            Util.SetWidgetEnable( m_DailyMissionObjArray[1],  dmEnable);
            Util.SetWidgetEnable( m_DailyMissionObjArray[9], !dmEnable);
            Util.SetWidgetEnable( m_DailyMissionObjArray[10],  dmEnable);
            Util.SetWidgetEnable(m_DailyMissionObjArray[11], true);

        UILabel dailyMissionTitle =
            Util.GetComponent<UILabel>(m_DailyMissionObjArray[0], "Label_Select", false);
        UILabel dailyMissionNum =
            Util.GetComponent<UILabel>(m_DailyMissionObjArray[1], "Label_Text", false);
        UILabel dailyMissionNum2 =
            Util.GetComponent<UILabel>(m_DailyMissionObjArray[1], "Label_Text2", false);
        Util.SetText(Util.GetComponent<UILabel>(m_DailyMissionObjArray[1], "Label_Slash", false),
            Util.GetGuiText("$level_slash")
            );

        UILabel dailyMissionLabel =
            Util.GetComponent<UILabel>(m_DailyMissionObjArray[1], "Label_Title3", false);
    
        UILabel clearMissionLabel =
            Util.GetComponent<UILabel>(m_DailyMissionObjArray[1], "Label_Clear", false);
        UISlider progressSlider =
            Util.GetComponent<UISlider>(m_DailyMissionObjArray[1], "Control - Simple Progress Bar", false);

        // The key count widgets sit under the last entry, the control looked up as Seikiban.
        UILabel nokeyLabel = Util.GetComponent<UILabel>(m_DailyMissionObjArray[11], "Label_Num", false);  
        UILabel xkeyLabel = Util.GetComponent<UILabel>(m_DailyMissionObjArray[11], "Label_x", false);  
        UILabel keyNameLabel = Util.GetComponent<UILabel>(m_DailyMissionObjArray[11], "Label_Title", false);


        Util.SetText( Util.GetComponent<UILabel>(m_DailyMissionObjArray[9], "Label_NoFollow", false),
            Util.GetGuiText("$social_no_dm") 
            );

        UISprite[] rewardSprites;
        rewardSprites = new UISprite[4];
        UILabel[] rewardLabels;
        rewardLabels = new UILabel[4];

        // SCROLL_VIEW_SOFTNESS equals 10, so these reads use entry 10, the control looked up as
        // MissionReward. Sprite order Icon1, Icon3, Icon2, Icon4 fills reward slots 0 to 3.
        rewardSprites[0] = Util.GetComponent<UISprite>(m_DailyMissionObjArray[SCROLL_VIEW_SOFTNESS], "Sprite_Icon1", false);
        rewardLabels[0] = Util.GetComponent<UILabel>(rewardSprites[0].gameObject, "Label", false);
        rewardSprites[1] = Util.GetComponent<UISprite>(m_DailyMissionObjArray[SCROLL_VIEW_SOFTNESS], "Sprite_Icon3", false);
        rewardLabels[1] = Util.GetComponent<UILabel>(rewardSprites[1].gameObject, "Label", false);
        rewardSprites[2] = Util.GetComponent<UISprite>(m_DailyMissionObjArray[SCROLL_VIEW_SOFTNESS], "Sprite_Icon2", false);
        rewardLabels[2] = Util.GetComponent<UILabel>(rewardSprites[2].gameObject, "Label", false);
        rewardSprites[3] = Util.GetComponent<UISprite>(m_DailyMissionObjArray[SCROLL_VIEW_SOFTNESS], "Sprite_Icon4", false);
        rewardLabels[3] = Util.GetComponent<UILabel>(rewardSprites[3].gameObject, "Label", false);

        UILabel rewardTitle =
            Util.GetComponent<UILabel>(m_DailyMissionObjArray[SCROLL_VIEW_SOFTNESS], "Label_Title", false);
        UILabel rewardGet =
            Util.GetComponent<UILabel>(m_DailyMissionObjArray[SCROLL_VIEW_SOFTNESS], "Label_Get", false);

        // Null key sprites and addKey 0, so only the key count and name labels are filled.
        SetupDailyMission(dailyMissionTitle, dailyMissionLabel, dailyMissionNum,
            dailyMissionNum2, progressSlider, clearMissionLabel, null, null,
            nokeyLabel, xkeyLabel, null, keyNameLabel, 0,
            rewardTitle, rewardSprites, rewardLabels, rewardGet);

        // フォロワー
        Util.SetText(Util.GetComponent<UILabel>(m_DailyMissionObjArray[2], "Label_Select", false),
            Util.GetGuiText("$social_active") 
            );

        // フォロワー情報
        _outerPlayerInfo.OuterPlayer = Db.DbManager.Instance._activeFollowOuterPlayer;

        // The follow player is assigned first, so _UpdateActiveFollow redraws from it.
        _UpdateActiveFollow();
    }


    /// <summary>
    /// Creates an empty object, named after strName with "Root" removed (for example
    /// "__ButtonMenuLayerRoot" becomes "__ButtonMenuLayer"). It goes under the GuiManager panel of
    /// the given kind at unit scale and is returned through the ref.
    /// </summary>
    void _CreateLayer(string strName, ref GameObject layer, Constants.PanelKind kind)
    {
	    GameObject parentPanel = GuiManager.Instance.GetPanel( kind );
	    layer  = GuiManager.Instance.CreateGameObject(strName.Replace("Root", "") );
	    Effect.Util.SetParent( layer, parentPanel, true );
	    layer.transform.localScale = Vector3.one;
    }

    /// <summary>
    /// ゆっくりふるふるゆれてるアニメを作る.
    /// </summary>
    TweenPosition _CreatePuruPuru( GameObject go )
    {
	    // Ping-pong of 6 units along x over 0.6 seconds. _SetupSlideMenu later gives the target x
	    // the sign of the docked side.
	    TweenPosition puru = go.AddComponent<TweenPosition>();
	    float height = 6.0f;
	    puru.duration    = 0.6f;
	    puru.from        = new Vector3(0, 0, 0);
	    puru.to          = new Vector3(height, 0, 0);
	    puru.style       = UITweener.Style.PingPong;
	    return puru;
    }

    /// <summary>
    /// Order matters here. The status panel exists before _UpdateStatusLabel. Every page exists
    /// before _SetupSlideMenu, which needs m_fSlideMenuWidth, the home icons and the collision
    /// masks. The Card page exists before SetDeckType, which uses the deck list, ranking bar and
    /// level title.
    /// </summary>
    protected override void OnStartProduct () 
    {
	    // ユーティリティ作成
	    Vector3 screenSize = Util.GetScreenSize();
	    Vector2 fullHDSize = Util.GetFullHDSize();
   
	    // 上のレイヤー作る
	    GameObject obj = null;
	    // Tab buttons and the status panel share the MainMenuTab panel, pages go on SlideMenu, and
	    // the back and stamp buttons go on MainMenuBackTab.
	    _CreateLayer( "__ButtonMenuLayerRoot",       ref m_TabButtonLayer,    Constants.PanelKind.MainMenuTab);
	    _CreateLayer( "__SubMenuLayerRoot",          ref m_SlideMenuLayer,    Constants.PanelKind.SlideMenu);
        _CreateLayer( "__StatusLayerRoot",           ref m_PlayerStatusLayer, Constants.PanelKind.MainMenuTab);
	    _CreateLayer( "__BackButtonMenuLayerRoot",   ref m_TabBackButtonLayer,Constants.PanelKind.MainMenuBackTab);
	    _CreateLayer( "__StampButtonMenuLayerRoot",  ref obj,                 Constants.PanelKind.MainMenuBackTab);

	    // The stamp layer object becomes the stamp page's button layer; its Create runs later,
	    // after the back button is built.
	    m_StampTabPage = obj.AddComponent< GuiStampMenu.StampTabPage >();
	    m_StampTabPage.m_ButtonLayer = obj;

	    m_TabButtonSetObj = GuiManager.Instance.CreateGameObject( "TabButtonSetObj" );
	    Effect.Util.SetParent( m_TabButtonSetObj, m_TabButtonLayer, true );

        // プレイヤーステータス作る
        m_PlayerStatusLayer.transform.localPosition = STATUS_OFFSET;
        obj = CreateControl( GuiManager.ResourcePack.ResidentPack,
                             GuiManager.ResidentResource.g_MainMenuStatus.ToString(),
                             "__"+GuiManager.ResidentResource.g_MainMenuStatus,
                             new CreateControlInstanceArg( m_PlayerStatusLayer, 0 ) );
        m_PlayerStatusObj = obj;

        // ステータス
        m_StaminaSkin = new StaminaSkin(obj);

        Util.SetText(Util.GetComponent<UILabel>(obj, "Label_Stamina", false),
            Util.GetGuiText(Util.GetServiceWorldWideNullText("$field_info_11")));
        Util.SetText(Util.GetComponent<UILabel>(obj, "Label_Gil2", false),
            Util.GetGuiText(Util.GetServiceWorldWideNullText("$btl_info_12")));
        Util.SetText(Util.GetComponent<UILabel>(obj, "Label_Crystal2", false),
            Util.GetGuiText(Util.GetServiceWorldWideNullText("$shop_info_001")));

        m_LabelName = Util.GetComponent<UILabel>(obj, "Label_Name", false);
        m_Label_Level  = Util.GetComponent<UILabel>(obj, "Label_Level", false);
        m_LabelStaminaNum = Util.GetComponent<UILabel>(obj, "Label_StaminaNum", false);
        m_LabelStaminaTime = Util.GetComponent<UILabel>(obj, "Label_StaminaNumTime", false);
        m_LabelGil = Util.GetComponent<UILabel>(obj, "Label_Gil", false);
        m_LabelCrystal = Util.GetComponent<UILabel>(obj, "Label_Crystal", false);
        m_StaminaSlider = Util.GetComponent<UISlider>(obj, "StaminaBar", false);

        // スタミナエフェクト表示オブジェクト
        UISprite sprite = m_StaminaSlider.gameObject.GetComponent<UISprite>();

        GameObject obje = GuiManager.Instance.CreateGameObject("__StaminaEffObj");

        Effect.Util.SetParent(obje, sprite.gameObject, true);

        // Placed half of the bar sprite's width to the right of the bar's origin.
        obje.transform.localPosition = new Vector3(sprite.width / 2, 0, 0);

        m_StaminaEffObj = obje;

        // First fill of the status labels, done before any tab exists.
        _UpdateStatusLabel();

        // タブボタン１個ずつ作っていく
        for (int i = 0; i < (int)TabKind.Max; ++i)
        {
		    // One pass per TabKind. Each pass builds the page, rooted at m_SlideMenuRootObj under
		    // the slide layer, and the button, a wobble object under the tab layer.
		    TabKind kind = (TabKind)i;
		    TabInfo  info = new TabInfo(i);
		    bool bIsHomeTab = kind == TabKind.Home;

		    // メニューを作る
		    m_TabArray[i] = info;

		    info.m_SlideMenuRootObj = GuiManager.Instance.CreateGameObject( "__SlideMenuRoot:"+kind );
		    Effect.Util.SetParent( info.m_SlideMenuRootObj, m_SlideMenuLayer, true );
		    info.m_SlideMenuRootObj.transform.localPosition = Vector3.zero;
		    info.m_SlideMenuRootObj.transform.localScale    = Vector3.one;


		    GameObject menuList = null;

		    // どのメニューリストのプレファブを生成するか決める
		    string menuType = GuiManager.ResidentResource.g_LayoutMainMenuCard.ToString();;
		    // The Card layout is the default; each kind then picks its own page layout.
		    switch( kind )
		    {
		    case TabKind.Card:   menuType = GuiManager.ResidentResource.g_LayoutMainMenuCard.ToString();	break;
		    case TabKind.Shop:   menuType = GuiManager.ResidentResource.g_LayoutMainMenuShop.ToString();	break;
		    case TabKind.Other:  menuType = GuiManager.ResidentResource.g_LayoutMainMenuEtc.ToString();	break;
		    case TabKind.Social: menuType = GuiManager.ResidentResource.g_LayoutMainMenuFriends.ToString(); break; //Social //Friends
		    case TabKind.Home:	 menuType = GuiManager.ResidentResource.g_LayoutMainMenuHome.ToString(); break;
		    }
	
		    // 【ページ】メニューリスト
		    obj = CreateControl( GuiManager.ResourcePack.ResidentPack,
                                 menuType,
                                 menuType + ":"+kind,
                                 new CreateControlInstanceArg( info.m_SlideMenuRootObj, 0 ) );
		    GuiProduct product = obj.GetComponent<GuiProduct>();
	    
		    // List control of the page. It is null for layouts without a list, and then the whole
		    // scroll-list setup below is skipped.
		    menuList = product.GetLayoutControl( (int)LayoutTab.List );

		    info.m_SlideMenuObj       = obj;
		    info.m_SlideMenuProduct   = obj.GetComponent<GuiProduct>();
		    info.m_SlideMenuTween     = obj.GetComponent<UIPlayTween>();
            info.m_SlideMenuProduct.SkipShowAction = true;

		    GameObject bg   = info.m_SlideMenuProduct.GetLayoutControl( (int)LayoutTab.Bg );
		    GameObject info2 = info.m_SlideMenuProduct.GetLayoutControl( (int)LayoutTab.Information );
		    GameObject status = info.m_SlideMenuProduct.GetLayoutControl( (int)LayoutTab.Status );

		    // タイトル
            GameObject titleLine = info.m_SlideMenuProduct.GetLayoutControl((int)LayoutTab.Title);
		    Util.SetActive(titleLine, false);

		    info.m_SlideMenuBackGround = Util.GetComponent<UISprite>( bg, "Sprite_Bg", false );

		    // A collider sized from the sprite lets the page background catch taps;
		    // _PlaySlideFadeOut enables it during a jump.
		    info.m_SlideMenuBackGround.gameObject.AddComponent<BoxCollider>();
		    info.m_SlideMenuBackGround.autoResizeBoxCollider = true;

		    info.m_SlideMenuBlackBack  = Util.GetComponent<UISprite>( bg, "Sprite_Black", false );

		    // The dimming sprite starts transparent and covers twice the screen width;
		    // _ShowHideSlideMenu fades it to 0.6 when the page opens.
		    if( info.m_SlideMenuBlackBack )
		    {
			    info.m_SlideMenuBlackBack.alpha  = 0.0f;
			    info.m_SlideMenuBlackBack.width  = Mathf.CeilToInt( screenSize.x * 2 );
			    info.m_SlideMenuBlackBack.height = Mathf.CeilToInt( screenSize.y );
		    }


		    info.m_SlideMenuTitle      = Util.GetComponent<UILabel>( bg, "Label_Index", false );
		    info.m_SlideMenuIcon       = Util.GetComponent<UISprite>( bg, "Sprite_Icon", false );

		    Util.SetText( info.m_SlideMenuTitle, Util.GetGuiText(m_strTitleArray[(int)kind]) );

		    // スクロールリスト設定
		    if( menuList )
		    {
			    // The list builds its items from the g_SubMenuScrollButtonNum resource and reports
			    // clicks to __OnSlideMenuListClick.
			    info.m_SlideMenuList = menuList.AddComponent<GuiFieldSubMenuList>();

			    info.m_SlideMenuList.m_Kind = kind;
			    info.m_SlideMenuList.Create( Api.GetResource( GuiManager.ResourcePack.ResidentPack, GuiManager.ResidentResource.g_SubMenuScrollButtonNum.ToString() ) );

			    // クリック通知
			    info.m_SlideMenuList.m_OnClickButton.Add( new EventDelegate(this, "__OnSlideMenuListClick") );

			    // Vertical clip softness of 10 and no scroll bars; the up and down arrows are
			    // driven by __OnChangeScrollBar instead.
			    info.m_SlideMenuList.panel.widgetsAreStatic = false;
			    info.m_SlideMenuList.panel.clipSoftness = new Vector2(0, SCROLL_VIEW_SOFTNESS);
			    info.m_SlideMenuList.scrollView.showScrollBars = UIScrollView.ShowCondition.Never;

			    // Arrowをチェックするために
			    UIPanel scrollViewPanel = menuList.GetComponentInChildren<UIPanel>();
			    float      scrollViewX     = 0.0f;
			    Vector3    vPos            = menuList.transform.localPosition;
			    // originPos cancels the list's vertical offset, and every control moved under the
			    // list background is shifted by it.
			    Vector3	     originPos       = new Vector3(scrollViewX, -vPos.y );
			    if( scrollViewPanel )
			    {
				    scrollViewPanel.widgetsAreStatic = false;
			    }

			    info.m_SlideMenuList.backGround.enabled = false;

			    // ScrollListのおやを変える
			    Effect.Util.SetParent( bg, info.m_SlideMenuList.backGround.gameObject, true );
			    // Background and status move under the list background so they scroll with the
			    // list; the status control is hidden.
			    bg.transform.localPosition = originPos;
			    Effect.Util.SetParent( status, info.m_SlideMenuList.backGround.gameObject, true );
			    status.transform.localPosition += originPos;         
			    Util.SetActive( status, false );

                // お知らせ情報を持つタブかどうかを調べる
                bool informationBorder = false;
		        // Shop and Other carry campaign information, which the Init state waits for before
		        // the menu appears.
		        switch( kind )
		        {
                case TabKind.Shop:   
		        case TabKind.Other:
                    informationBorder = true;
                    break;
		        }

                if (informationBorder)
                {
                    info.m_InformationInfo = new GuiMainMenuInformationInfo();

                    info.m_InformationInfo.m_BeginHeight = 0;
                }

                // タイトルバーのコントロール名
                int bgImageSortId = 20;
                string[] titlesArray = new string[] { 
                    "title_line", 
                    "title_line_label",
                };
		    
		        // Both title controls move under the list background with sort 20; the label entry
		        // (index 1) receives the tab title.
		        for (int j = 0; j < titlesArray.Length; j++)
                {
                    // タイトルバー作る
                    GameObject titleBar = info.m_SlideMenuProduct.GetLayoutControl(titlesArray[j]);
            
                    if (titleBar == null) continue;
            
                    Effect.Util.SetParent( titleBar, info.m_SlideMenuList.backGround.gameObject, true );
                    titleBar.transform.localPosition += originPos;

                    Api.SetupSort(titleBar, bgImageSortId);

                    switch (j)
                    {
                        case 1: // ラベル
                        {
                            Util.SetText( titleBar.GetComponentInChildren<UILabel>(),	Util.GetGuiText(m_strTitleArray[(int)kind]) );
                            break;
                        }
                    }
                }

		        // タブごとの追加コントロール
		        switch( kind )
		        {
		        case TabKind.Social: // Social
				    // The order fixes the indexes used by _UpdateDailyMission and
				    // _UpdateActiveFollow; for example, 10 is MissionReward and 11 is Seikiban. A
				    // control that is not found leaves a null entry.
				    string[] dMissionUniqueNames = new string[]{
					    "UniqueName_07",
					    "UniqueName_08",
					    "UniqueName_09",
					    "UniqueName_10",
					    "UniqueName_11",
					    "UniqueName_12",
					    "UniqueName_13",
                        "UniqueName_16",
                        "UniqueName_17",
                        "UniqueName_18",
                        "MissionReward",
                        "Seikiban",
                    };

                    m_DailyMissionObjArray = new GameObject[dMissionUniqueNames.Length];

                    for (int jj = 0; jj < m_DailyMissionObjArray.Length; jj++)
                    {

                        GameObject dMissionObj = info.m_SlideMenuProduct.GetLayoutControl( dMissionUniqueNames[jj] );

                        if (null != dMissionObj)
                        {
                            Effect.Util.SetParent( dMissionObj, info.m_SlideMenuList.backGround.gameObject, true );
                            dMissionObj.transform.localPosition += originPos;

                            Api.SetupSort(dMissionObj, bgImageSortId);

                            m_DailyMissionObjArray[jj] = dMissionObj;
                        }
                    }

                    // The follow info uses entries 3, 5 and 7 as its scroll objects, so the array
                    // must already be filled.
                    _outerPlayerInfo = new GuiOuterPlayerInfo.GuiPlayerInfomation();

                    GameObject[] activeScrollObjs = new GameObject[3];
                    activeScrollObjs[0] = m_DailyMissionObjArray[3];
                    activeScrollObjs[1] = m_DailyMissionObjArray[5];
                    activeScrollObjs[2] = m_DailyMissionObjArray[7];
 
                    _outerPlayerInfo.Create(
                        GuiOuterPlayerInfo.GuiPlayerInfomation.ResourceType.ActiveFollow,
                        activeScrollObjs,
                        null,
                        0
                        );


                    // デイリーミッションの表示更新
                    _UpdateDailyMission();


                    // 終わり
                    break;

		        case TabKind.Shop: // Shop
		        case TabKind.Other: // other 

			        // Only CampaignInfo; its date label and sprite feed the information info
			        // created above.
			        string[] uniqueNames = new string[]{
				        "CampaignInfo",
		
			        };

			        for ( int iCounter = 0; iCounter < uniqueNames.Length; ++iCounter )
			        {
				        GameObject generatedObj = info.m_SlideMenuProduct.GetLayoutControl( uniqueNames[ iCounter ] );

				        if( generatedObj == null )
				        {
					        continue;
				        }

				        Effect.Util.SetParent( generatedObj, info.m_SlideMenuList.backGround.gameObject, true );
				        generatedObj.transform.localPosition += originPos;

				        Api.SetupSort(generatedObj, bgImageSortId);

				        switch(iCounter)
				        {
				        case 0: // キャンペーン
					        {
						        UISprite betaSprite = Util.GetComponent<UISprite>(generatedObj, "Sprite_beta", false);
						        UILabel dateLabel   = Util.GetComponent<UILabel>(generatedObj, "Label_Date", false);
					
					        if( info.m_InformationInfo != null )
					        {
                            info.m_InformationInfo.Create(
                                kind.ToString(),
                                Util.GetInfomationItem(kind),
                                betaSprite,
                                dateLabel);
					        }

					        break;
					        }
				        default:
					        break;
				        }
			        }	
			        break;
			
		        // Card page. Each name's position in cardUniqueNames selects its handling below;
		        // the two line controls at indexes 7 and 8 are only reparented and sorted.
		        case TabKind.Card:
			        // カード選択

			        string[] cardUniqueNames = new string[]{
				        GuiLayoutControl.GetUniqueName( 8 ),
				        GuiLayoutControl.GetUniqueName( 7 ),
				        GuiLayoutControl.GetUniqueName( 9 ),
				        "RankingBar",
				        "title1", 
				        "title2", 
				        "title3",
				        "Line1", 
                        "line2", 
				        "Rank_Box", 
			        };

			        for ( int iCounter = 0; iCounter < cardUniqueNames.Length; ++iCounter )
			        {
				        GameObject generatedObj = info.m_SlideMenuProduct.GetLayoutControl( cardUniqueNames[ iCounter ] );

				        if( generatedObj == null )
				        {
					        continue;
				        }

				        Effect.Util.SetParent( generatedObj, info.m_SlideMenuList.backGround.gameObject, true );
				        generatedObj.transform.localPosition += originPos;
                        Api.SetupSort(generatedObj, bgImageSortId);

				        switch( iCounter )
				        {
				        case 0: // カード
					        {
                            // The deck list shows only the current deck. Its first item's window
                            // is hidden because m_DeckBack (index 1) draws the deck frame.
                            m_DeckList = generatedObj.AddComponent<GuiCardDeckList>();
                            m_DeckList.IsTabMenu = true;
					        m_DeckList.IsTabPage = true;

                            m_DeckList.EnableToggleDeck = false;
                            m_DeckList.Create( Api.GetResource(
                                GuiManager.ResourcePack.ResidentPack, GuiManager.ResidentResource.g_LayoutMainCardDeck.ToString() ) );

					        GuiCardDeckList.Item deckListItem = (GuiCardDeckList.Item)m_DeckList.GetItem( 0 );
					        Util.SetActive( deckListItem.m_CardDeckWindowDisplayItem.m_Obj, false );

					        m_DeckList.ReBuild( true );
                            m_DeckList.DeleteStatus( GuiQuestReception.s_DeckNeedTypes );
					        break;
					        }
				        case 1: // バック
					        {
					        m_DeckBack = new GuiCardDeckList.CardDeckWindowDisplayItem( generatedObj, null );
					        m_DeckBack.EnableLabel = false;
                            m_DeckBack.EnableElementInfo = false;

					        // The deck frame sprites follow the stamina skin colors.
					        m_StaminaSkin.Register( m_DeckBack.m_Sprite_base1, s_PartyDeckBaseColor );
					        m_StaminaSkin.Register( m_DeckBack.m_Sprite_waku1, s_PartyDeckWakuColor );

					        break;
					        }
				        case 2: // カラーストーン
					        {
                            m_ColorStoneDisplayItem = new ColorStoneDisplayItem(generatedObj);
					        m_ColorStoneDisplayItem.Set();
					        break;
					        }
				        case 3: // ランキング+レベル
					        {
					        m_RankingBarDisplayItem = new GuiMainMenu.RankingBarDisplayItem(generatedObj);
					        m_RankingBarDisplayItem.Set();

					        // The ranking bar's foreground gets a two-color gradient registered
					        // with the skin.
					        Color c0 = Util.GetColor( 0xff, 0x64, 0x00, 0xff );
					        Color c1 = Util.GetColor( 0xff, 0xff, 0x96, 0xff );

					        m_StaminaSkin.Register( Util.GetComponent<GuiQuadColorSprite>( generatedObj, "Foreground", false ),
						        c0, c1, c0, c1 );

					        break;
					        }
				        case 4: // プレイヤーレベル ヘッダータイトル
					        m_LabelPlayerLevelTitle = generatedObj.GetComponentInChildren<UILabel>();
					        Util.SetText( m_LabelPlayerLevelTitle, Util.GetGuiText("$result_bt_065") );
					        break;

				        case 5: // デック ヘッダータイトル
					        Util.SetText( generatedObj.GetComponentInChildren<UILabel>(), Util.GetGuiText("$card_deck_037") );
					        break;

				        case 6: // デッキ レベル表示
					        m_LabelDeckLv = generatedObj.GetComponentInChildren<UILabel>();
					        break;
                        case 9: //デッキ属性色
                            {
                                // 色を登録する
                                m_StaminaSkin.Register(
                                    Util.GetComponent<UISprite>(generatedObj, "SlicedSprite_diff", false),
                                    s_PartyDeckBaseColor);

                                m_StaminaSkin.Register(
                                    Util.GetComponent<UISprite>(generatedObj, "Sprite_Line", false),
                                    s_PartyDeckWakuColor);
                                break;
                            }
				        }
			        }

				        // デッキ情報更新
				        UpdateDeck(true);
				        break;
		        }


		        // 上下矢印作る
                GameObject arrow = info.m_SlideMenuProduct.GetLayoutControl("UniqueName_05");
                Effect.Util.SetParent( arrow, info.m_SlideMenuList.backGround.gameObject, true );
                Util.SetWidgetEnable( arrow, false );
                if( arrow )
                {
                    info.m_SlideMenuListArrow[0] = arrow;
                    arrow.transform.localPosition += originPos;
                }
                arrow = info.m_SlideMenuProduct.GetLayoutControl( "UniqueName_06" );
                Effect.Util.SetParent( arrow, info.m_SlideMenuList.backGround.gameObject, true );
                Util.SetWidgetEnable( arrow, false );
                if( arrow )
                {
                    info.m_SlideMenuListArrow[1] = arrow;
                    arrow.transform.localPosition += originPos;
                }

                // m_SlideMenuListArrowはスクロールリストの下にあるので
                // ArrowPanelでScrollView（スクロールリストのクリッピング）の前面に移動する
                GameObject arrowPanelObject = GuiManager.Instance.CreateGameObject("__ArrowPanel");
                // The arrows get their own panel under the list, two depth steps above the scroll
                // view, so its clipping does not hide them.
                UIPanel arrowPanel = arrowPanelObject.AddComponent<UIPanel>();
                Effect.Util.SetParent( arrowPanelObject,             menuList,   true );
                Effect.Util.SetParent( info.m_SlideMenuListArrow[0], arrowPanelObject, true );
                Effect.Util.SetParent( info.m_SlideMenuListArrow[1], arrowPanelObject, true );
                arrowPanel.depth = scrollViewPanel.depth + 2;

		        if( info.m_SlideMenuList.backGround )
		        {
			        // Every page with a list background overwrites this, so the width kept is from
			        // the last such tab in TabKind order.
			        m_fSlideMenuWidth = info.m_SlideMenuList.backGround.width;
			        info.m_SlideMenuList.backGround.autoResizeBoxCollider = true;
		        }

                // Any scroll change re-evaluates the arrows for the current tab.
                info.m_SlideMenuList.scrollView.verticalScrollBar.onChange.Add(new EventDelegate(this, "__OnChangeScrollBar"));
            }

            GuiSetScreenSize guiSetScreenSize = obj.GetComponentInChildren<GuiSetScreenSize>();
            if( guiSetScreenSize )
            {
                guiSetScreenSize.enabled = false;
            }

            UISprite line02 = Util.GetComponent<UISprite>( obj, "Sprite_Line02", false );
            Util.SetActive( line02, false );

            // A collision mask over the page sends taps outside it to __CloseSlideMenuClick.
            GuiCollisionMask colMask = GuiManager.Instance.CreateCollisionMask( info.m_SlideMenuObj, false );
            UIButtonMessage message = colMask.gameObject.AddComponent<UIButtonMessage>();
            message.target = gameObject;
            message.functionName = "__CloseSlideMenuClick";

            info.m_SlideMenuCollisionMask = colMask;

		    // ボタン本体
		    // タブボタンの親
		    string resButtonNameActive = "g_MainMenuButton0" + (1+i);
		    string resButtonNameDeactive = resButtonNameActive;
	
		    obj = GuiManager.Instance.CreateGameObject( "__TabAnim" );
		    // The wobble tween starts disabled and only _SetHomeTabAnim turns it on, for Home.
		    // Non-home buttons go under m_TabButtonSetObj.
		    TweenPosition purupuruTween = _CreatePuruPuru( obj );
            purupuruTween.enabled = false;

            info.m_TabButtonTweenPosAnim = purupuruTween;

		    Effect.Util.SetParent( obj, bIsHomeTab ? m_TabButtonLayer : m_TabButtonSetObj, true );	// HomeTabだけはSlideTabObjを親オブジェクトにしない

		    info.m_TabButtonRootObj = GuiManager.Instance.CreateGameObject( "__ButtonRoot" );
		    Effect.Util.SetParent( info.m_TabButtonRootObj, purupuruTween.gameObject, true );

            // タブの背景とタイトルはコントロールで
		    obj = CreateControl( GuiManager.ResourcePack.ResidentPack, resButtonNameActive, resButtonNameDeactive, new CreateControlInstanceArg( info.m_TabButtonRootObj, 0 ) );
		    info.m_TabButtonProduct= obj.GetComponent<GuiProduct>();
		    info.m_TabButtonTween  = obj.GetComponent<UIPlayTween>();

		    info.m_TabButtonSprite     = Util.GetComponent<UISprite>( obj, "SlicedSprite_diff", false );
		    info.m_TabButtonSpriteWidth = info.m_TabButtonSprite.width;
		    info.m_TabButtonSpriteEff   = Util.GetComponent<UISprite>( obj, "SlicedSprite_eff", false );
		    info.m_TabButtonSpriteCollider = obj.GetComponent<BoxCollider>();
		    info.m_TabButtonSpriteArrow = Util.GetComponent<UISprite>( obj, "SlicedSprite_arrow", false );
		    info.m_TabButtonTitle  = Util.GetComponent<UILabel>( obj, "Label - Title", false );
		    {
			    // The title offset keeps the label's own x plus 40 units.
			    float addX = 40.0f;
			    info.m_TabButtonTitleOffsetX = addX + info.m_TabButtonTitle.transform.localPosition.x;
		    }
		    Util.SetText( info.m_TabButtonTitle, Util.GetGuiText(m_strTitleArray[(int)kind]) );

			// In trial mode the Shop button takes 75% of its effect color in every button state;
			// clicks and drags on it are refused elsewhere.
			if (App.Api.IsTrialMode() && kind == TabKind.Shop)
			{
				// trial 版の Shop タブのときはボタンをグレーアウト
				Color color = info.m_TabButtonSpriteEff.color;
				color *= 0.75f;

				info.m_TabButtonSprite.color = color;

				UIButton button = obj.GetComponentInChildren<UIButton>();
				button.defaultColor = button.hover = button.pressed = button.disabledColor = color;
			}

		    // ボタンアニメ初期化
		    info.m_TabButtonProduct.SkipShowAction = true;

            // badge
            info.m_Badge = BadgeDisplayItem.Create(
                info.m_TabButtonSprite.gameObject,
                info.m_TabButtonSprite.depth + 5,
                    new Vector2(-16,69));
            // The badge sits 5 depth steps above the button at 55% scale and starts with count -1,
            // the same value UpdateTabBadge uses for locked icons.
            info.m_Badge.Obj.transform.localScale = new Vector3(0.55f, 0.55f, 1f);
	        info.m_Badge.SetCount(-1);

            // The tap target calls __OnTabButtonClick_ plus the tab index. Non-home buttons also
            // get a touch component that reports drags to this class.
            GameObject buttonCollider = Util.SetUpButton(obj, gameObject, "__OnTabButtonClick_" + i, string.Empty, obj.name);

            if(kind != TabKind.Home)
            {
                var comp = buttonCollider.AddComponent<GuiTouchEventComponent>();
                comp.DragListener = this;
            }
            info.m_TabButtonObj    = buttonCollider;

		    ///////////////////////////////////////
            // ホームタブの場合はアイコン部分を作る
            if (bIsHomeTab)
            {
			    // ボタンスプライトからアトラスをもってくる
			    int maxdepth = Util.GetBiggestWidgetDepth(obj);
			    UISprite sp = obj.GetComponentInChildren<UISprite>();

			    string[] HOME_SPRITENAMES = new string[]{
				    "homeicon00",
				    "homeicon02",
				    "homeicon03",
				    "homeicon01"
			    };

			    for( int h = 0; h < 4; ++h )
			    {
	    		    // Each icon is a dummy control whose UIButtonMessage calls __OnHomeIconClick
	    		    // plus h, which maps h to menu mode 101 + h.
	    		    GameObject iconobj = CreateControl( GuiManager.ResourcePack.ResidentPack, GuiManager.ResidentResource.g_DummyControl.ToString(), "__HomeIcon:"+h, new CreateControlInstanceArg( info.m_TabButtonRootObj, SCROLL_VIEW_SOFTNESS ) );
				    m_HomeIcon[h] = iconobj;

				    UISprite iconSprite = iconobj.AddComponent<UISprite>();
				    UISpriteData s = sp.atlas.GetSprite(HOME_SPRITENAMES[h].ToString());
				    iconSprite.atlas = sp.atlas;
				    iconSprite.spriteName = HOME_SPRITENAMES[h].ToString();
				    iconSprite.width = (m_HomeIconSize);
				    iconSprite.height = (m_HomeIconSize);
				    iconSprite.depth = maxdepth + 5;
					
				    m_HomeIconSprite[h] = iconSprite;

                    // アイコンがタッチされるとリストが切り替わる
                    var box = iconSprite.gameObject.AddComponent<BoxCollider>();
                    var button = iconSprite.gameObject.AddComponent<UIButtonMessage>();
                    // The collider is 160 units square: icon size 128 plus 32.
                    box.size = new Vector3(this.m_HomeIconSize + HOME_ICON_COL_ADD, this.m_HomeIconSize + HOME_ICON_COL_ADD, 0);
                    button.target = this.gameObject;
                    button.functionName = "__OnHomeIconClick" + h;


                    // バッジ
                    float size = 0.8f;
                    BadgeDisplayItem badge;
                    badge = BadgeDisplayItem.Create(iconSprite.gameObject,iconSprite.depth+1, new Vector2(32,32));
                    badge.Obj.transform.localScale = new Vector3(size, size, size);
                    badge.SetCount(-1);
                    m_HomeIconBadgeArray[h] = badge;

                    // ロック
                    size = 0.8f;
                    LockBadgeDisplayItem lockBadge;
                    lockBadge = LockBadgeDisplayItem.Create(iconSprite.gameObject,iconSprite.depth+1, new Vector2(32,32));
                    lockBadge.Obj.name += "_Lock";
                    lockBadge.Obj.transform.localScale = new Vector3(size, size, size);
                    lockBadge.SetEnable(false);
                    m_HomeIconLockBadgeArray[h] = lockBadge;
			    }
		    }

		    Util.RemoveShowHideTweenAlpha( info.m_SlideMenuRootObj );
	    }

        // 戻るボタン
        {
            // The back button uses the same wobble-and-root structure as the tab buttons, on the
            // back-button layer, and calls __OnBackButtonClick.
            string resButtonNameActive = "g_MainMenuButton0" + 6;
            string resButtonNameDeactive = resButtonNameActive;
		
            obj = GuiManager.Instance.CreateGameObject( "__TabAnim" );
            TweenPosition purupuruTween = _CreatePuruPuru( obj );
            m_BackButtonAnim = purupuruTween;
            Effect.Util.SetParent( obj, m_TabBackButtonLayer, true );

            m_BackButtonRoot = GuiManager.Instance.CreateGameObject( "__BackButtonRoot" );
            Effect.Util.SetParent( m_BackButtonRoot, purupuruTween.gameObject, true );

            obj = CreateControl( GuiManager.ResourcePack.ResidentPack, resButtonNameActive, resButtonNameDeactive, new CreateControlInstanceArg( m_BackButtonRoot, 0 ) );
			
            Util.SetUpButton(obj, gameObject, "__OnBackButtonClick", string.Empty, obj.name);

            Util.SetText(Util.GetComponent<UILabel>(obj, "Label - Title", false),
                Util.GetGuiText("$main_info_000"));

            GuiProduct product = obj.GetComponent<GuiProduct>();
            product.SkipShowAction = true;
        }
		
        // スタンプ台の初期化
        if( m_StampTabPage != null )
        {
	        m_StampTabPage.Create(this);
        }

        // Places everything for the current side and deactivates every page. The back button is
        // flagged as shown at this point, so the hide call that follows really slides it out.
        _SetupSlideMenu( GuiManager.Instance.IsMainMenuLeft );

        // スタミナを切り替える
        SetDeckType(GuiManager.Instance.IsSingleDeck);

        // バックを消す
        ShowHideBackButton(false, false);

        // スタンプを消す
        ShowHideStampButton(false, false);

        m_bIsSkipShowAction = true;
        m_bHideDestroy = true;
        
        // オリジナルのInitを呼んでおく
        base.OnStartProduct();

        // 開く状態を作って生成が終わったら閉じる
        for (int i = 0; i < (int)TabKind.Max; ++i)
        {
		    // Pages are activated again with titles and icons off while they finish building; the
		    // Init state later deactivates them and turns the titles back on.
		    TabInfo info = m_TabArray[i];
		    Util.SetActive( info.m_SlideMenuRootObj, true );
		    Util.SetEnable( info.m_SlideMenuTitle, false );
		    Util.SetEnable( info.m_SlideMenuIcon, false );
        }
    }

    protected override void OnDestroyProduct ()
    {
	    // Destroys the layer roots, then unloads the information lists.
	    Api.UnInstantiate( m_TabButtonLayer,    false );
	    Api.UnInstantiate( m_SlideMenuLayer,    false );
        Api.UnInstantiate( m_PlayerStatusLayer, false );
        Api.UnInstantiate( m_TabBackButtonLayer,false );

        // 情報リストを破棄する
        for (int i = 0; i < (int)TabKind.Max; ++i)
        {
		    TabKind eKind = (TabKind)(i);
		    TabInfo info = m_TabArray[i];

            // Only Shop and Other own information info.
            if (info.m_InformationInfo != null)
            {
                info.m_InformationInfo.UnLoad();
            }

        }

	    base.OnDestroyProduct ();
    }

    protected override void OnUpdateProduct ()
    {
	    base.OnUpdateProduct ();


	    // One state step per frame; most states return early until a tween, a message box or a
	    // GuiManager condition is met.
	    switch( m_Status )
	    {
	    case Status.Init:
		    UpdateInformation();

		    // 情報リストの構築が終了した全部のスクロールが終了するのを待つ
		    {
			    // Init waits for the information lists and for every page's show tweens before the
			    // menu appears.
			    if( !IsFinishReBuildInformation() )
			    {
				    return;
			    }
			    for( int counter = 0;  counter < (int)TabKind.Max; ++counter )
			    {
				    TabInfo info = m_TabArray[ counter ];
				    if( 0 < info.m_SlideMenuTween.GetActiveTweenCount() )
				    {
					    return;
				    }
			    }
		    }

		    for( int i = 0; i < (int)TabKind.Max; ++i )
		    {
			    TabInfo info = m_TabArray[i];
			    Util.SetActive( info.m_SlideMenuRootObj, false  );
			    Util.SetEnable( info.m_SlideMenuTitle, true );
			    Util.SetEnable( info.m_SlideMenuIcon, true );
		    }

		    // Applies the saved open state of the home strip.
		    _SetOpenHomeTab( m_bIsOpenHomeTab );

		    // Passes the opposite of the cached flag; with the default true this slides the tab
		    // column out. The status set next replaces the WaitSetActiveTabShowHide that
		    // _SetActiveTab sets.
		    _SetActiveTab( m_bIsShowTabButton == false, false );

		    m_Status = Status.WaitTabSelect;
		    break;

	    case Status.WaitTabSelect:
		    bool bEnableCollision;
		    // Polls GuiManager every frame; the result also shows or hides the tab column.
		    bool bEnableButton = _CheckActiveTab( out bEnableCollision );
            if (m_TabStatus == Constants.Action.ShowLoop)
		    {
			    _SetTabColliderEnable( bEnableCollision );
                // 予約されたタブを開く
			    if(bEnableButton && m_AutoTabOpenKind != TabKind.Max)
			    {
				    __OnTabButtonClick( (int)m_AutoTabOpenKind, false );
				    m_AutoTabOpenKind = TabKind.Max;
			    }
                // 予約されたホームメニューを選択する
			    if(m_AutoDoItHomeMenu != GuiManager.MenuMode.None)
			    {
				    // Maps a home menu mode back to an icon index. For example, mode 103 gives
				    // index 2, the inverse of the 101 + index used by __OnHomeIconClick.
				    int homeTab = (int)m_AutoDoItHomeMenu-100-1;
				    m_AutoDoItHomeMenu = GuiManager.MenuMode.None;
				    __OnHomeIconClick( homeTab, true );
			    }
            }

		    break;

	    case Status.WaitShowSlideAnim:
		    {
			    TabInfo info = m_TabArray[m_CurrentTab];
                // The page is marked changed on every frame of the slide-in until its tween ends.
                _ReBuildTabListWidget(m_CurrentTab);
			    if(!info.IsFinishSlideTween()){ return; }
			    m_Status = Status.WaitMenuItemSelect;
		    }
		    break;
	    case Status.WaitMenuItemSelect:
		    // Rechecks availability, which can hide the tab column and close the open page.
		    bEnableButton = _CheckActiveTab( out bEnableCollision );
		    if( m_AutoDoItMenu != GuiManager.MenuMode.None )
		    {
			    TabInfo info = m_TabArray[m_CurrentTab];

			    // A reserved item from MenuDoIt is clicked as if it were tapped, then cleared.
			    info.m_SlideMenuList.SetClickItemIndex( m_AutoDoItMenu );
			    __OnSlideMenuListClick();
                
			    m_AutoDoItMenu = GuiManager.MenuMode.None;
		    }
		    _UpdateTabPage();
		    break;
	    case Status.WaitHideSlideAnim:
		    {
			    TabInfo info = m_TabArray[m_CurrentTab];
			    if( !info.IsFinishSlideTween() ){	return;	}

			    Util.SetActive( info.m_SlideMenuRootObj, false  );
                // Closing makes Home the current tab again.
                m_CurrentTab = (int)TabKind.Home;
			    m_Status = Status.WaitTabSelect;
		    }
		    break;

	    case Status.ZoneJump_WaitPrevMenuDestroy:
		    if( GuiManager.Instance.IsPrevMenuFinish )
		    {
			    m_Status = Status.ZoneJump_WaitNextMenuCreate;
		    }
		    break;

	    case Status.ZoneJump_WaitNextMenuCreate:
		    if( !GuiManager.Instance.IsNextMenuFinish )
		    {
			    return;
		    }
		    // The next menu is ready: the loading icon added by _PlaySlideFadeOut is removed and
		    // the page is closed.
		    TabKind currentKind = (TabKind)m_CurrentTab;

		    Api.RemoveLoadingIcon(NowLoadingManager.Layer.Scene, "PlaySlideFadeOut");

		    _ShowHideSlideMenu( (TabKind)currentKind, false, true );

		    // ホームタブからの遷移
		    if (currentKind == TabKind.Home)
		    {
    			   
			    // Jumping to a home menu closes the home strip; any other destination restores its
			    // saved open state.
			    bool jumpToHome = GuiManager.Instance.IsHomeMenu(m_NextMenu);
                    
    			   
			    // フィールドに戻ったとき
			    if (GuiManager.Instance.menuMode == GuiManager.MenuMode.FieldIdle)
			    {
				    _ShowHidePlayerStatus(false, false);

				    // 野良レイドフィールド状態なら通信アイコンオン
				    if (GuiManager.Instance.IsRaidBattleRegion)
				    {
					    Api.SetEnableTalkIcon(true);

					    // A pending battle start hides the main menu once.
					    if (IsStartBattle)
					    {
						    SetActiveMainMenu(false);
						    IsStartBattle = false;
					    }

				    }
			    }
                    
                    
			    _SetOpenHomeTab(jumpToHome? false : m_bIsOpenHomeTab);
		    }

		    break;

	    case Status.ShowTrophyError:
		    // Stays in this state until CheckMessageBox returns something other than -1, meaning
		    // the box was answered; the message key depends on iOS.
		    int result = Util.CheckMessageBox(ref m_MsgHandle, "$sys_title_03", Util.IsIOS()?"$trophy_001_02":"$trophy_001_01", GuiMessageBox.Buttons.OK);
		    if (result != -1)
		    {
			    m_Status = Status.WaitMenuItemSelect;
		    }
		    break;

	    case Status.ShowCommonDataError:
		    int result2 = Util.CheckMessageBox(ref m_MsgHandle, "$sys_title_03", Util.IsIOS()?"$com_data_005_2":"$com_data_005_1", GuiMessageBox.Buttons.OK);
		    if (result2 != -1)
		    {
			    m_Status = Status.WaitMenuItemSelect;
		    }
		    break;
	    // Gives the contact menu one frame to be created before polling for it.
	    case Status.WaitCreateContactMenu: // お問い合わせメニューを開くのを待つ
		    m_Status = Status.WaitContactMenu;
		    break;
	    case Status.WaitContactMenu: // お問い合わせメニューを開く
		    if (Api.ExistContactMenu())
		    {
			    return;
		    }

		    m_Status = Status.WaitMenuItemSelect;
		    break;
	    // Also waits one frame, then until the filter window is gone or reports it is finished.
	    case Status.WaitCreateMovieFilter: // 動画フィルターが生成されるのを待つ
		    m_Status = Status.WaitMovieFilter;
		    break;
	    case Status.WaitMovieFilter: // 動画フィルターを開く
		    GuiMovieFilterWindow movieFilter = GuiManager.Instance.GetProduct<GuiMovieFilterWindow>();
		    if (movieFilter != null)
		    {
			    if (!movieFilter.IsFinish)
			    {
				    return;
			    }
		    }

		    m_Status = Status.WaitMenuItemSelect;
		    break;
	    }

	    // Outside Init and End, the status panel refreshes every frame except during battle idle.
	    switch( m_Status )
	    {
	    case Status.Init:
	    case Status.End:
		    break;    
	    default:
		    if( Zone.Api.GetZoneState() != Zone.ZoneStateMachine.ZoneState.ZoneState_BATTLE_IDLE )
		    {
		    _UpdateSlideMenu();
		    _UpdateStatusLabel();
		    }
		    break;
	    }
    }

    /// <summary>
    /// Lays out everything for the chosen side. Example: with a full-HD width of 1920, a screen
    /// width of 1920 and a page width of 600, visibleWidth is 1632 and slideWidth is 1260, so on
    /// the left a page sits at x -1260 when closed and at 372 when open.
    /// </summary>
    void _SetupSlideMenu( bool bIsLeft )
    {
	    Vector2 fullHDSize   = Util.GetFullHDSize();
	    Vector3 screenSize   = Util.GetScreenSize(); 
   	
	    float visibleWidth = fullHDSize.x * VISIBLE_SLIDE_WIDTH_SCALE;
	    float slideWidth = screenSize.x * 0.5f + m_fSlideMenuWidth * 0.5f;
	    // left1 is -1 on the left and 1 on the right; buttons sit at plus or minus half the screen
	    // width, on the matching edge.
	    float left1  = bIsLeft? -1 : 1;
	    float buttonOffset = screenSize.x * 0.5f * left1;
	    bool      bIsRight = !bIsLeft;

	    m_bIsLeft        = bIsLeft;
	    m_fVisibleWidth  = visibleWidth;

	    m_vScreenOut = new Vector3( (bIsLeft? -slideWidth                 : slideWidth),                0);
	    m_vScreenIn  = new Vector3( (bIsLeft? ((-slideWidth) + visibleWidth) : ( slideWidth - visibleWidth)), 0);

        // プレイヤーステータスの初期化
        m_PlayerStatusObj.transform.localPosition = m_vScreenOut;

	    // 表示領域比率
	    for( int i = 0; i < (int)TabKind.Max; ++i )
	    {
		    TabKind kind = (TabKind)i;
		    TabInfo info = m_TabArray[i];
		    UISprite sprite = info.m_SlideMenuBackGround;
		    Util.SetActive( info.m_SlideMenuRootObj, true );

		    info.m_SlideMenuRootObj.transform.localPosition =  m_vScreenOut;
		    // The collision mask goes on the opposite side of the page root from the page itself.
		    info.m_SlideMenuCollisionMask.gameObject.transform.localPosition = new Vector3((bIsLeft? slideWidth : (-slideWidth)),                0);

		    if( sprite )
		    {
			    // The pivot is Right when docked left and Left when docked right. The width ends
			    // at the screen width plus 5 units of overhang on each side.
			    sprite.width  = (int)(Mathf.CeilToInt( m_fSlideMenuWidth ));
			    sprite.pivot  =  bIsLeft? UIWidget.Pivot.Right : UIWidget.Pivot.Left;
				
			    sprite.width  = Mathf.CeilToInt( screenSize.x + TAB_PAGE_OUT_WIDTH * 2 );
		    }

		    // 画面端
		    {
			    string[] LOCALIZE_PASS_NAMES    = { "Sprite_MagicCircle2", "Sprite_Line01", "Sprite_Icon" };
			    // Edge decorations and the page title are mirrored by sign only, keeping their
			    // distance from the center.
			    int[]    LOCALIZE_LEFT_OFFSETS  = { (int)left1, -(int)left1, -(int)left1};
			    // レイアウトでつくった画面外固定のスプライト
			    for( int j = 0; j < LOCALIZE_PASS_NAMES.Length; ++j )
			    {
				    string spritePass = LOCALIZE_PASS_NAMES[j];
				    UISprite spriteScreenOut = Util.GetComponent<UISprite>( info.m_SlideMenuRootObj, spritePass, false );
				    if( spriteScreenOut )
				    {
					    spriteScreenOut.transform.localPosition = new Vector3( LOCALIZE_LEFT_OFFSETS[j] * Mathf.Abs( spriteScreenOut.transform.localPosition.x), spriteScreenOut.transform.localPosition.y );
				    }
			    }

			    UILabel labelScreenOut = Util.GetComponent<UILabel>( info.m_SlideMenuRootObj, "Label_Index", false );
			    if( labelScreenOut )
			    {
				    labelScreenOut.transform.localPosition = new Vector3( -(int)left1 * Mathf.Abs( labelScreenOut.transform.localPosition.x), labelScreenOut.transform.localPosition.y );
			    }

                // 初期は見えないように
                Util.SetActive(info.m_SlideMenuRootObj, false);
		    }


		    // タブボタン位置
		    if( info.m_TabButtonSprite )
		    {
                float tu = 0.0f;
			    // Buttons stack downward 180 units apart starting at y -140, so tab 0 is at -140
			    // and tab 4 (Home) at -860.
			    Vector3 newPos = new Vector3( buttonOffset + tu * left1,
				    (float)(-i*BUTTON_HEIGHT-140) );

			    info.m_TabButtonRootObj.transform.localPosition = newPos;
			    info.m_TabButtonRootObj.transform.localScale    = new Vector3(left1, 1.0f, 1.0f);	// Pivotで釣り下がると逆さになるので
			    info.m_TabButtonRootPos = newPos;

			    // ボタンの文字を反転させない
			    UILabel[] titleLabels = info.m_TabButtonRootObj.GetComponentsInChildren<UILabel>( true );
			    foreach( UILabel labelIterator in titleLabels )
			    {
				    labelIterator.transform.localScale = new Vector3(left1, 1.0f, 1.0f); 
			    }

                // バッチの左右位置を設定
                info.m_Badge.SetUpLeftRight(bIsLeft);

                if (kind == TabKind.Home)
                {
                    // The Home wobble moves toward the docked edge.
                    info.m_TabButtonTweenPosAnim.to = new Vector3( left1 * Mathf.Abs( info.m_TabButtonTweenPosAnim.to.x ), 0 );
                    for (int iy = 0; iy < 4; iy++)                    
                    {
                        GameObject go = m_HomeIcon[iy];
                    
                        if (null == go)
                        {
                            continue;
                        }

                        // Icons spread leftward in local space from x -80 in steps of 158: icon 3
                        // at -80, icon 0 at -554. The parent's x scale mirrors this on the right
                        // side.
                        go.transform.localPosition = new Vector3((HOME_ICON_BEGIN + ((4 - iy - 1) * (m_HomeIconSize + HOME_ICON_DISTANCE))) * -1, 0);
                        this.m_HomeIconPos[iy] = go.transform.localPosition;

                        this.m_HomeIconBadgeArray[iy].SetUpLeftRight(bIsLeft);
                        this.m_HomeIconLockBadgeArray[iy].SetUpLeftRight(bIsLeft);
                    }

                }

		    }
	    }


        // ボタンの位置
        if (m_BackButtonRoot)
        {
            // The back button sits 30 units inward from the edge, at y 260.
            float tu = -30.0f;

            Vector3 newPos = new Vector3(buttonOffset + tu * left1,
                (float)(BACK_BUTTON_Y));
            m_BackButtonPos = newPos;
            m_BackButtonRoot.transform.localPosition = newPos;
            m_BackButtonRoot.transform.localScale = new Vector3(left1, 1.0f, 1.0f);	// Pivotで釣り下がると逆さになるので

            m_BackButtonAnim.to = new Vector3(left1 * Mathf.Abs(m_BackButtonAnim.to.x), 0);

            UILabel[] titleLabels = m_BackButtonRoot.GetComponentsInChildren<UILabel>();
            foreach (UILabel labelIterator in titleLabels)
            {
                labelIterator.transform.localScale = new Vector3(left1, 1.0f, 1.0f);
            }
        }


        // スタンプボタンの位置
        if (m_StampTabPage != null)
        {
            float tu = -0.0f;

            Vector3 newPos = new Vector3(buttonOffset + tu * left1, STAMP_BUTTON_Y);
            m_StampTabPage.m_ButtonPos = newPos;
            m_StampTabPage.m_RootObj.transform.localPosition = newPos;
            m_StampTabPage.m_ButtonRootObj.transform.localScale = new Vector3(left1, 1.0f, 1.0f);	// Pivotで釣り下がると逆さになるので

            UILabel[] titleLabels = m_StampTabPage.m_ButtonRootObj.GetComponentsInChildren<UILabel>();
            foreach (UILabel labelIterator in titleLabels)
            {
                labelIterator.transform.localScale = new Vector3(left1, 1.0f, 1.0f);
            }


            // The stamp page is offset by half its window width toward the docked side, at y 500,
            // or at 900 when it has only one page.
            m_StampTabPage.m_Product.gameObject.transform.localPosition = new Vector3(
                m_StampTabPage.m_SpriteWindow.width * 0.5f * left1,
                (m_StampTabPage.m_List.IsSinglePage == false)? STAMP_PAGE_Y : STAMP_PAGE_SINGLE_Y);
        }
    }

    public void SetActiveMainMenu(bool bActive)
    {
        // A repeated value does nothing. Otherwise the tab column and the status layer are shown
        // or hidden together.
        if (m_bActiveMainMenu == bActive) return;

        m_bActiveMainMenu = bActive;

        _SetActiveTab(bActive, false);

        ShowHidePlayerStatus(bActive);
    }

    public void OnChangeSlideSide( bool bIsLeft )
    {
	    // Re-lays out for the new side, force-hides the back and stamp buttons, slides the status
	    // panel in and closes the home strip.
	    _SetupSlideMenu( bIsLeft );

        ShowHideBackButton( false, true );
        ShowHideStampButton(false, true);
        _ShowHidePlayerStatus(true, true);

        _SetOpenHomeTab(false);
    }

    public void  ReBuildInformation()
    {
        // 全ての情報を解放
        for (int i = 0; i < (int)TabKind.Max; ++i)
        {
		    TabKind eKind = (TabKind)(i);
		    TabInfo info  = m_TabArray[i];

		    // Reloads information for the tabs that own it; IsFinishReBuildInformation reports
		    // when loading is done.
		    if( info.m_InformationInfo != null )
		    {
                //読み込み開始
                info.m_InformationInfo.ReLoad(Util.GetInfomationItem(eKind));
		    }

        }
    }
    public void UpdateInformation()
    {
        for (int i = 0; i < (int)TabKind.Max; ++i)
        {
		    TabInfo info = m_TabArray[i];

		    if (info.m_InformationInfo != null)
		    {
                info.m_InformationInfo.Update();
		    }
        }
    }

    /// <summary>
    /// True when every tab that owns information has finished building; tabs without information do
    /// not block.
    /// </summary>
    public bool  IsFinishReBuildInformation()
    {
        for (int i = 0; i < (int)TabKind.Max; ++i)
        {
		    TabInfo info = m_TabArray[i];

		    if (info.m_InformationInfo != null)
		    {
                if (false == info.m_InformationInfo.IsBuild)
                {
                    return false;
                }
		    }
        }
        return true;
    }

    // 現在のタブを閉じてホームタブに戻る
    public void BackToHomeTab()
    {
	    __OnTabButtonClick( (int)TabKind.Home, true );
    }

	public void MenuDoIt( GuiManager.MenuMode mode )
	{
		// The four home menus are reserved for the next WaitTabSelect frame. Any other mode opens
		// its tab now and is clicked once the page reaches WaitMenuItemSelect.
		switch(mode)// タブ遷移なしのジャンプ
		{
			case GuiManager.MenuMode.Information:
			case GuiManager.MenuMode.PresentBox:
			case GuiManager.MenuMode.RegionInfo:
			case GuiManager.MenuMode.WorldMap:
				m_AutoDoItHomeMenu = mode;
				break;
			default:
				TabKind tab = GuiManager.Instance.GetMenuModeToTab( mode );
				m_AutoDoItMenu = mode;
				__OnTabButtonClick( (int)tab, false );
				break;
		}
	}

    /// <summary>
    /// The tab opens on a later WaitTabSelect frame, once the column is shown and usable.
    /// </summary>
    public void SetTabOpen( TabKind kind )
    {
	    m_AutoTabOpenKind = kind;
    }
    public void SetTabCollision( bool bEnable )
    {
	    _SetTabColliderEnable( bEnable );
    }

    public void ShowHidePlayerStatus(bool bIsShow)
    {
        Ixrelin.Gui.Util.SetActive(m_PlayerStatusLayer , bIsShow);
    }

    /// <summary>
    /// デッキ情報の更新.
    /// </summary>
    public void UpdateDeck( bool bIsForce = false )
    {
        // Skips the work when item 0 already shows the current deck, unless the call is forced.
        GuiCardDeckList.ItemInfo deckInfo = (GuiCardDeckList.ItemInfo)m_DeckList.GetItemInfo( 0 );
	    int idx = m_DeckList.GetCurrentCardDeck();
        if (deckInfo.Index == idx && bIsForce == false) return;

	    m_DeckList.SetDeckInfo( idx, false );

	    // カラーのCard
	    m_DeckBack.Set( m_DeckList, idx, deckInfo.m_ItemInfoArray[0].JobCard );

	    // レベルを取得
	    Util.SetText( m_LabelDeckLv, Util.GetGuiText( Util.GetJobName( idx ).GetDisplayText() + Util.GetLvStr( Db.Api.GetJobLevel( idx ), false )) );

	    Util.PlayAction( m_DeckList.gameObject, Constants.Action.ShowLoop, 0.0f );
    }

    public void UpdateTabBadge()
    {
        // Card counts new job cards, jobs, weapons and abilities, plus the party deck when party
        // battle is on. Social counts new fairies and stamps. Shop shows a lock icon in trial
        // mode. Home sets a count and lock for each icon.
        for (int i = 0; i < (int)TabKind.Max; ++i)
        {
		    TabKind kind = (TabKind)i;
		    TabInfo info = m_TabArray[i];

            switch (kind)
            {
                case TabKind.Card:
                    int newCount=0;
                    newCount += Db.Api.GetNewJobCardCount();
                    newCount += Db.Api.GetJobNewCount(Db.Api.GetCurrentCardDeck());
				    newCount += Db.Api.GetWeaponNewCount( (Db.Api.JOB_TYPE)Util.GetCurrentJobCard().getJobCard().GetGroup() );
                    newCount += Db.Api.GetNewAbilityCardCount();

			// カードバトル
			if( Db.Api.IsEnablePartyBattle() )
			{
				// Party deck indexes are offset by 24 from the main decks, as in
				// _UpdateTabPageInfo.
				newCount += Db.Api.GetJobNewCount(Db.Api.GetCurrentCardDeck2()+24 );
				newCount += Db.Api.GetWeaponNewCount( (Db.Api.JOB_TYPE)Util.GetJobCard(Db.Api.GetCurrentCardDeck2()+24).getJobCard().GetGroup() );
			}

                    info.m_Badge.SetNewMark(newCount);
                break;
                case TabKind.Social:
                    int newSocialCount = 0;
                    newSocialCount += Db.Api.GetFairyNewCount();
                    newSocialCount += Party.Api.GetNewStampCount();
                    info.m_Badge.SetNewMark(newSocialCount);
                break;

					case TabKind.Shop:
						if( App.Api.IsTrialMode() )
						{
							info.m_Badge.SetLockIcon();
						}
						break;

                case TabKind.Home:
                    for (int ii = 0; ii < 4; ii++)
                    {
                        int count = -1;
                        bool locked = false;
                        // Icon ii stands for menu mode 101 + ii, the same mapping as in
                        // __OnHomeIconClick.
                        int menuMode = 100 + ii + 1;
					    GuiManager.MenuMode mode = (GuiManager.MenuMode)(menuMode);

					    switch (mode)
					    {
					    case GuiManager.MenuMode.WorldMap:
						    // The world map is locked until it is enabled, region info is locked
						    // in raid regions, and in trial mode every menu not allowed in trial
						    // is locked.
						    locked = (Db.Api.IsEnableWorldMap());
						    locked = !locked;
						    count = Db.Api.GetNewRegionCount(); 
						    break;
					    case GuiManager.MenuMode.RegionInfo:
						    locked = GuiManager.Instance.IsRaidBattleRegion;
						    break;
					    case GuiManager.MenuMode.PresentBox:
						    count = Db.Api.GetNoneReceivedMail();
						    break;
					    }

					    // トライアルならアイコンに変化を
					    if( App.Api.IsTrialMode() && !GuiManager.Instance.IsEnableMenuTrial( mode ) )
					    {
						    locked = true;
					    }

                        // A locked icon loses its count, turns gray and shows the lock badge. The
                        // current alpha is kept so the open and close fades are not overwritten.
                        m_HomeIconBadgeArray[ii].SetCount(locked? -1 : count);
					    Color c = locked? Color.gray : Color.white;
					    c.a = m_HomeIconSprite[ii].alpha;
					    Util.SetColor( m_HomeIconSprite[ii], c );
					    m_HomeIconLockBadgeArray[ii].SetEnable( locked );
                    }
                break;
            }


        }
    }

    public void SetActiveTabSet(bool bActive)
    {
	    if( m_bIsActiveTabSet == bActive )
	    {
		    return;
	    }

        m_bIsActiveTabSet = bActive;

	    // Slides only the non-home buttons 790 units off screen, or back, over 0.25 seconds.
	    TweenPosition comp = TweenPosition.Begin( m_TabButtonSetObj, 0.25f, _GetTabScreenOffset( bActive, true ) );
	    comp.method = UITweener.Method.EaseInOut;
    }

	public void SetDeckType( bool bIsSingleDeck )
	{
		// Skin 0 is used for the single deck and 1 for the party deck. The deck list and the level
		// and rank texts are switched, and the level and stamina caches are cleared so the next
		// status update redraws them.
		int skin = bIsSingleDeck ? 0 : 1;
		m_DeckList.deckKind = (bIsSingleDeck ? GuiCardDeckList.DeckKind.Main : GuiCardDeckList.DeckKind.Party);

        int idx = m_DeckList.GetCurrentCardDeck();
		m_DeckList.SetDeckInfo( idx, false );

		// レベルを取得
		Util.SetText( m_LabelDeckLv, Util.GetGuiText( Util.GetJobName( idx ).GetDisplayText() + Util.GetLvStr( Db.Api.GetJobLevel( idx ), false )) );

		Util.PlayAction( m_DeckList.gameObject, Constants.Action.ShowLoop, 0.0f );

		m_StaminaSkin.SetSkin( skin );

		m_iLevel = -1;
		m_iStamina = -1;

        Util.SetText(m_LabelPlayerLevelTitle, Util.GetGuiText(bIsSingleDeck ? "$result_bt_065" : "$card_deck_048"));
        Util.SetText(m_RankingBarDisplayItem.m_Label_Next, Util.GetGuiText(bIsSingleDeck ? "$btl_info_13" : "$card_deck_050"));
        Util.SetText(m_RankingBarDisplayItem.m_Label_Rank, Util.GetGuiText(bIsSingleDeck ? "$btl_info_07" : "$card_deck_049"));
    }

    public void ShowHideBackButton( bool bIsShow, bool bIsForce = false )
    {
        // bIsForce bypasses the cache and uses a zero-length tween.
        if (m_bIsShowBackButton == bIsShow && bIsForce == false) return;

        m_bIsShowBackButton = bIsShow;
        m_BackButtonAnim.enabled = bIsShow;
        // Colliders go off at once when hiding and come back only when the show tween finishes.
        if (bIsShow == false)
        {
            Util.SetColliderEnable(m_BackButtonRoot, false);         
        }

        // The hidden position is 200 units outward: x -200 from rest on the left and +200 on the
        // right.
        TweenPosition comp = TweenPosition.Begin(m_BackButtonRoot, bIsForce?0.0f:0.25f,
            bIsShow ? m_BackButtonPos : m_BackButtonPos + new Vector3(200 * ((m_bIsLeft) ? -1 : 1), 0));

        comp.onFinished.Add(new EventDelegate(this,
            (bIsShow? "__OnFinishShowBackButton": "__OnFinishHideBackButton"), true));
	    m_BackButtonStatus = bIsShow ? Constants.Action.ShowLoop : Constants.Action.None;

	    // When the tween is not running, as after the zero duration of a forced call, the finish
	    // callback is run by hand.
	    if( !comp.enabled )
	    {
		    EventDelegate.Execute( comp.onFinished );
	    }

	    // ホームタブのアニメを切り替える
	    _SetHomeTabAnim( m_bIsOpenHomeTabNow, m_bIsShowBackButton );
	}
	
    void __OnFinishShowBackButton()
    {
        Util.SetColliderEnable(m_BackButtonRoot, true);
        m_BackButtonStatus = Constants.Action.ShowLoop;
    }
    void __OnFinishHideBackButton()
    {
        m_BackButtonStatus = Constants.Action.None;
    }

    public void ShowHideStampButton( bool bIsShow, bool bIsForce = false )
    {
	    if( m_StampTabPage == null )
	    {
		    return;
	    }

	    m_StampTabPage.ShowHideStampButton( bIsShow, bIsForce );
    }

    Vector3 _GetTabScreenOffset(bool bIsShow, bool bIsTabLayer = true)
    {
		// タブと左端の位置は790
	    const float WIDTH = 790.0f;
	    // A hidden tab layer moves 790 units outward. Home icons (bIsTabLayer false) always get
	    // +790, which also points outward because their parent is mirrored by its x scale.
	    return bIsShow ? Vector3.zero : new Vector3( WIDTH * (m_bIsLeft? (bIsTabLayer?-1:1) : 1)  , 0 );
    }

    bool _CheckActiveTab( out bool bEnableCollision )
    {
	    bEnableCollision = true;
        // Tab buttons are usable only when GuiManager allows them and the main menu is active;
        // GuiManager can also clear the collision flag.
        bool bEnableButton = GuiManager.Instance.IsEnableTabButton(ref bEnableCollision) && m_bActiveMainMenu;
        _SetActiveTab(bEnableButton);	// スレートメニューボタンの表示切替

	    return bEnableButton;
    }

    void _SetActiveTab(bool bActive, bool bSkipAnim = false)
    {
        // Cache guard. Hiding also disables the colliders and closes an open or opening page.
        if (m_bIsShowTabButton == bActive) return;

	    m_bIsShowTabButton = bActive;

	    if( !bActive )
	    {
		    _SetTabColliderEnable( false  );
	    }

	    if( IsTabOpen || m_Status == Status.WaitShowSlideAnim )
	    {
		    _ShowHideSlideMenu( (TabKind)m_CurrentTab, false, true );
	    }

	    m_TabStatus = bActive ? Constants.Action.ShowLoop : Constants.Action.None;
        // The finish callbacks below reset the status to WaitTabSelect; with bSkipAnim they run at
        // once.
        m_Status = Status.WaitSetActiveTabShowHide;
        
        // A zero duration puts the layer straight into place.
        float duration = bSkipAnim ? 0.0f : TAB_SLIDE_ANIM_TIME;
        TweenPosition comp = TweenPosition.Begin(m_TabButtonLayer, duration,
            _GetTabScreenOffset(bActive));		
        comp.method = UITweener.Method.EaseInOut;

        if(bSkipAnim)
        {
            if (bActive)
            {
                __OnFinishShowTab();
            }
            else
            {
                __OnFinishHideTab();
            }
        }
        else
        {
            comp.onFinished.Add(new EventDelegate(this, bActive ? "__OnFinishShowTab" : "__OnFinishHideTab", true));
        }
    }
    void __OnFinishShowTab()
    {
        _SetTabColliderEnable(true);
	    m_TabStatus = Constants.Action.ShowLoop;
        m_Status = Status.WaitTabSelect;
    }
    void __OnFinishHideTab()
    {
	    m_TabStatus = Constants.Action.None;
        m_Status = Status.WaitTabSelect;
    }

    void _SetTabColliderEnable(bool bActive)
    {
	    // Cached, so repeated calls do nothing.
	    if (m_bIsEnableTabCollision == bActive) return;

        m_bIsEnableTabCollision = bActive;


	    for( int i = 0; i < (int)TabKind.Max; ++i)
	    {
		    TabInfo info = m_TabArray[i];

		    Util.SetColliderEnable( info.m_TabButtonRootObj, bActive );
	    }
    }

    public bool IsUserEnable()
    {
	    return !_InputDisable();
    }

    bool _InputDisable()
    {
	    // Input counts as enabled only while waiting for a tab press.
	    if( m_Status != Status.WaitTabSelect )
	    {
		    return true;
	    }
	    return false;
    }

    void _UpdateSlideMenu()
    {
    }

    void _UpdateTabPage()
    {
		// Per-frame update of the open page; only Social does anything, refreshing the follow
		// info.
		TabInfo info = m_TabArray[m_CurrentTab];

		TabKind kind = (TabKind)m_CurrentTab;
		switch( kind )
		{
		case TabKind.Card:
            break;
		case TabKind.Social:
            if (_outerPlayerInfo != null)
            {
                _UpdateActiveFollow();
            }
			break;
		}
    }

    void _OnOpenTabPage()
    {
		// Runs when the slide-in tween ends: the deck list stays without a collider and the menu
		// list starts taking taps.
		TabInfo info = m_TabArray[m_CurrentTab];
		TabKind kind = (TabKind)m_CurrentTab;
		switch( kind )
		{
		case TabKind.Card:
			Util.SetColliderEnable( m_DeckList.gameObject, false );
			break;
		}

		Util.SetColliderEnable(info.m_SlideMenuList.gameObject, true);
    }
    void _OnCloseTabPage()
    {
		TabInfo info = m_TabArray[m_CurrentTab];
		TabKind currentKind = (TabKind)m_CurrentTab;
		// Checks the previous tab, not the current one; when it was Social, the follow player is
		// cleared.
		TabKind lastKind    = (TabKind)m_PrevTab;

		switch( lastKind )
		{
		case TabKind.Social:
            if (_outerPlayerInfo != null)
            {
                _outerPlayerInfo.OuterPlayer = null;
            }
			break;

        }
    }
    bool _IsActiveHome()
    {
        // Home counts as active only when it is selected and the field is idle.
        return m_bIsActiveHomeTab && GuiManager.Instance.menuMode == GuiManager.MenuMode.FieldIdle;
    }
    void _SetOpenHomeTab( bool bIsOpen )
    {
        // Refreshes every badge first. Open means width 740 and alpha 0.5, with the icons faded in
        // at their positions and colliders on. Closed means width 80 and alpha 1, with the icons
        // faded out, slid 790 outward and colliders off.
        UpdateTabBadge();

	    for( int i = 0; i < (int)TabKind.Max; ++i )
	    {
		    TabInfo info = m_TabArray[i];
		    TabKind kind = (TabKind)i;
		    switch( kind )
		    {
		    case TabKind.Home: // HomeTab
			    int width             = bIsOpen? HOME_TAB_ACTIVE_WIDTH : HOME_TAB_DEACTIVE_WIDTH;
                const float INACTIVE_HOME_ALPHA = 0.5f;

                TweenWidth.Begin(info.m_TabButtonSprite, HOME_TAB_ANIM_TIME, width );
                TweenAlpha.Begin(info.m_TabButtonSprite.gameObject, HOME_TAB_ANIM_TIME, bIsOpen ? INACTIVE_HOME_ALPHA : 1);

			    if( info.m_TabButtonSpriteEff )
			    {
				    float xScale = bIsOpen ? 1 : -1;
				    if( info.m_TabButtonSpriteCollider )
				    {
					    // The collider center follows the width: x is size.x / 2 - 740 when open
					    // and -80 when closed.
					    info.m_TabButtonSpriteCollider.center = new Vector2( bIsOpen? (info.m_TabButtonSpriteCollider.size.x / 2 - HOME_TAB_ACTIVE_WIDTH) : -HOME_TAB_DEACTIVE_WIDTH, info.m_TabButtonSpriteCollider.center.y );
				    }
				    info.m_TabButtonSpriteEff.transform.localScale = new Vector3(xScale, 1, 1);
				    // The effect glow shows only while Home is active in field idle; the arrow
				    // shows at all other times.
				    info.m_TabButtonSpriteEff.alpha     = _IsActiveHome() ? 1.0f : 0.0f;
				    info.m_TabButtonSpriteEff.MarkAsChanged();
			    }
			    if( info.m_TabButtonSpriteArrow )
			    {
				    Util.SetEnable( info.m_TabButtonSpriteArrow, !_IsActiveHome() );
			    }
			
                this._SetHomeTabAnim(bIsOpen, this.m_bIsShowBackButton);

			    m_bIsOpenHomeTabNow = bIsOpen;

                // ホームボタンのアニメ切り替え
			    for( int j = 0; j < 4; ++j )
			    {
                    GameObject go = this.m_HomeIcon[j];
                    bool colEnable = bIsOpen;

				    TweenAlpha.Begin(this.m_HomeIconSprite[j].gameObject, HOME_TAB_ANIM_TIME, bIsOpen ? 1 : 0);
					    TweenPosition.Begin( go, HOME_TAB_ANIM_TIME, m_HomeIconPos[j] + this._GetTabScreenOffset(bIsOpen,false) );

				    Util.SetColliderEnable( go, colEnable);
			    }

			    break;
		    }
	    }
    }
    void _SetHomeTabAnim(bool bIsOpen, bool bIsShowBackButton)
    {
        // 背景がデフォルトかバックボタンに切り替わっているときにはアニメを消す
        // バックボタンと背景が重なってきます
        TabInfo info = m_TabArray[(int)TabKind.Home];
        // The wobble runs only with the strip closed and the back button hidden, because those
        // overlap it. The wobble object is reset to its origin each time, so a stopped tween
        // leaves no offset.
        info.m_TabButtonTweenPosAnim.enabled = (bIsOpen == false && m_bIsShowBackButton == false);
		info.m_TabButtonTweenPosAnim.gameObject.transform.localPosition = Vector3.zero;
    }

    /// <summary>
    /// タブページの表示深度を切り替える.
    /// </summary>
    void _SetActiveTabDepth( TabInfo info, bool bIsShow )
    {
        // m_DepthOffset records whether the +3 is applied, so it is added and removed exactly
        // once.
        if( bIsShow == info.m_DepthOffset    ){return;}

        int offset = ACTIVE_MENU_DEPTH_OFFSET * (bIsShow?1:-1);

        Api.SetupPanelSort(info.m_SlideMenuObj, offset);
        Api.SetupSort(info.m_SlideMenuRootObj, offset);
        info.m_DepthOffset = bIsShow;
    }

    /// <summary>
    /// スライドメニュー表示/非表示.
    /// </summary>
    void _ShowHideSlideMenu( TabKind kind, bool bIsShow, bool bPlaySE = true )
    {
	    int idx = (int)kind;
	    TabInfo info = m_TabArray[idx];	
        // Cached per tab; returns at once when the page is already in the requested state.
        if( info.m_bIsShow == bIsShow )
	    {
		    return;
	    }
        info.m_bIsShow = bIsShow;

        _SetActiveTabDepth(info, bIsShow);

        TweenPosition comp;
        bool isPlayTween = true;

        // 閉じるときはスクロールリストの入力待ちを殺しておく。
        if( info.m_SlideMenuList && !bIsShow )
        {
		    Util.SetColliderEnable( info.m_SlideMenuList.gameObject, bIsShow );
        }

        // 開くときはほかの開いてるメニューを締める
        if (bIsShow)
        {
            // Opening closes every other open page; those closes play a sound only when the tab
            // being opened is Home.
            for (int i = 0; i < m_TabArray.Length; ++i)
            {
                TabInfo targ = m_TabArray[i];
                if (targ == info)
                {
                    continue;
                }
                if (targ.m_bIsShow)
                {
                    _ShowHideSlideMenu((TabKind)i, false, kind == TabKind.Home);
                }
            }

            // Opening Home skips the slide and is handled in the Home branch below.
            if (kind == TabKind.Home)
            {
                isPlayTween = false;
            }
        }

        if (isPlayTween)
        {
            // スライド移動を再生。
            if( bPlaySE )
            {
                Api.PlaySE(bIsShow ? Constants.SoundEffectKind.system_se_tab_in : Constants.SoundEffectKind.system_se_tab_out);
            }

            Util.SetActive(info.m_SlideMenuRootObj, true);

            // Page and button slide together over 0.25 seconds. The page tween's finish calls the
            // __OnFinishSlideTweenShow_ or __OnFinishSlideTweenHide_ method for this index.
            Vector3 setScreenPos = bIsShow ? m_vScreenIn : m_vScreenOut;
            comp = TweenPosition.Begin(info.m_SlideMenuRootObj, TAB_SLIDE_ANIM_TIME, setScreenPos);
            _SetUpSlideTweenFinishEvent(comp, bIsShow, idx);

            // ボタンの移動
            Vector3 setButtonPos = _GetTabSlidePos(info, bIsShow);
            TabInfo homeInfo = m_TabArray[(int)TabKind.Home];
            comp = TweenPosition.Begin(info.m_TabButtonRootObj, TAB_SLIDE_ANIM_TIME, setButtonPos);
            comp.method = UITweener.Method.EaseInOut;

            // While sliding in, the list stays without a collider until the show callback; the
            // arrows and the page data are refreshed now.
            if (bIsShow && info.m_SlideMenuList)
            {
                Util.SetColliderEnable(info.m_SlideMenuList.gameObject, false);
                __OnChangeScrollBar();
                _UpdateTabPageInfo(kind, info);
            }
        }

        // 背景を暗くする
        if( info.m_SlideMenuBlackBack )
	    {
            TweenAlpha.Begin(info.m_SlideMenuBlackBack.gameObject, TAB_SLIDE_ANIM_TIME, bIsShow ? SLIDE_BLACK_BACK_ALPHA : 0.0f);
        }

	    // The Home branch below can override this status.
	    m_Status = bIsShow ? Status.WaitShowSlideAnim : Status.WaitHideSlideAnim;

        if (bIsShow == true)
        {
            if (kind == TabKind.Home)
            {
                // Pressing Home while another tab's menu or a home menu is active jumps back to
                // the field. Otherwise it re-closes the Home page it just opened and toggles the
                // strip when Home was pressed twice in a row.
                m_bIsActiveHomeTab = true;

                // ホームタブ以外が有効  ||  ホームメニューを表示中
                if (GuiManager.Instance.ActiveTab != TabKind.Home ||
                    GuiManager.Instance.IsHomeMenu(GuiManager.Instance.menuMode))
                {
                    // フィールドへ戻る
                    _JumHomeTab(GuiManager.MenuMode.FieldIdle);
                    Util.PlayDecideSE(true);
                }
                else
                {
					// ホームにいないとき
					_ShowHidePlayerStatus( false, false );
					// ホームタブアニメさせる
					_ShowHideSlideMenu( TabKind.Home, false, false);

					{
						Util.SetActive( info.m_SlideMenuRootObj, false );
					}

					// m_CurrentTab equals m_PrevTab only when Home was pressed while Home was
					// already current.
					if( m_CurrentTab == m_PrevTab )
					{
						m_bIsOpenHomeTab = !m_bIsOpenHomeTab;
					}
					_SetOpenHomeTab( m_bIsOpenHomeTab );

					m_Status = Status.WaitTabSelect;

                    Util.PlaySelectSE();
                }
            }
            else
            {
                // Any other tab closes the home strip; the status panel slides in below.
                m_bIsActiveHomeTab = false;
                _SetOpenHomeTab(false);
            }

            if (kind != TabKind.Home)
            {
                _ShowHidePlayerStatus(true, true);
            }
        }


    }

    void _UpdateTabPageInfo(TabKind kind, TabInfo info)
    {
        // Refreshes item labels, badges and enabled states from Db each time a page opens.
        switch (kind)
        {
            case TabKind.Card:
                {
                    UpdateDeck();
			        Util.SetColliderEnable( m_DeckList.gameObject, false );
			        Util.PlayAction( m_DeckList.gameObject, Constants.Action.ShowLoop, 0.0f );

			        m_ColorStoneDisplayItem.Set();
			        m_RankingBarDisplayItem.Set();
                    GuiFieldSubMenuList.Item item;
                    item = info.m_SlideMenuList.GetItem(GuiManager.MenuMode.CardDeck);

                    // The deck badge adds new jobs of the current deck and new weapons of the
                    // current job's group.
                    int newCount = 0;
                    newCount += Db.Api.GetJobNewCount(Db.Api.GetCurrentCardDeck());
				    newCount += Db.Api.GetWeaponNewCount( (Db.Api.JOB_TYPE)Util.GetCurrentJobCard().getJobCard().GetGroup() );

                    item.Badge.SetNewMark(newCount);
			        // カードバトル
			        if( Db.Api.IsEnablePartyBattle() )
			        {
				        item = info.m_SlideMenuList.GetItem(GuiManager.MenuMode.CardDeckParty);
				        newCount = 0;
				        newCount += Db.Api.GetJobNewCount(Db.Api.GetCurrentCardDeck2() + 24);
				        newCount += Db.Api.GetWeaponNewCount( (Db.Api.JOB_TYPE)Util.GetJobCard(Db.Api.GetCurrentCardDeck2() + 24).getJobCard().GetGroup() );
				        item.Badge.SetNewMark(newCount);

						// The party deck item is enabled together with the world map.
						item.SetEnableMenu( Db.Api.IsEnableWorldMap() );
			        }

			        item = info.m_SlideMenuList.GetItem(GuiManager.MenuMode.JobCard);
                    Util.SetText(item.LabelNum, Util.GetGuiText(new GuiText("$card_info_005").GetDisplayText() + " " + Db.Api.GetJobCardFolder().Count.ToString()));
			        item.Badge.SetCount(Db.Api.GetNewJobCardCount());

                    item = info.m_SlideMenuList.GetItem(GuiManager.MenuMode.AbilityCard);
                    Util.SetText(item.LabelNum, Util.GetGuiText(Util.GetCardFolderStr()));
			        item.Badge.SetCount(Db.Api.GetNewAbilityCardCount());

                    item = info.m_SlideMenuList.GetItem(GuiManager.MenuMode.CardComposit);
                    Util.SetText(item.LabelNum, Util.GetGuiText(Util.GetCardCompBonus()));

                    item = info.m_SlideMenuList.GetItem(GuiManager.MenuMode.CardClassChange);
                    item.SetEnableMenu(Db.Api.IsEnableClassChange());

                    item = info.m_SlideMenuList.GetItem(GuiManager.MenuMode.CardWarehouse);
                    if (item != null)
                    {
                        Util.SetText(item.LabelNum, Util.GetWareHouseStr());
                    }

                    item = info.m_SlideMenuList.GetItem(GuiManager.MenuMode.CardDictionary);
                    if (item != null)
                    {
                        Util.SetText(item.LabelNum, Util.GetHaveCardLabel(
                            GuiCardThumbnailList.Kind.Dictionary, false));
                    }
                }
                break;

            case TabKind.Shop:
                {
                    GuiFieldSubMenuList.Item item;
                    item = info.m_SlideMenuList.GetItem(GuiManager.MenuMode.ExpandCard);
                    Util.SetText(item.LabelNum, Util.GetGuiText(Util.GetCardFolderStr()));

                    uint ticketNum;

                    item = info.m_SlideMenuList.GetItem(GuiManager.MenuMode.RecoverStamina);
                    ticketNum = Db.Api.getTicketCount(Db.Api.TICKET_TYPE.TICKET_TYPE_STAMINA);
                    Util.SetText(item.LabelNum, Util.GetGuiText(new GuiText("$main_info_070").GetDisplayText() + " " + ticketNum.ToString()));

                    item = info.m_SlideMenuList.GetItem(GuiManager.MenuMode.Scratch);
                    ticketNum = Db.Api.getTicketCount(Db.Api.TICKET_TYPE.TICKET_TYPE_GACHA);
                    Util.SetText(item.LabelNum, Util.GetGuiText(new GuiText("$main_info_071").GetDisplayText() + " " + ticketNum.ToString()));

                    item = info.m_SlideMenuList.GetItem(GuiManager.MenuMode.RePurchase);
                    ticketNum = Db.Api.getTicketCount(Db.Api.TICKET_TYPE.TICKET_TYPE_REVIVAL);
                    Util.SetText(item.LabelNum, Util.GetGuiText(new GuiText("$main_info_072").GetDisplayText() + " " + ticketNum.ToString()));
                    item.SetEnableMenu(Db.Api.IsEnableRevival());

                    item = info.m_SlideMenuList.GetItem(GuiManager.MenuMode.FairyShop);
                    ticketNum = Db.Api.getTicketCount(Db.Api.TICKET_TYPE.TICKET_TYPE_FAIRY);
                    Util.SetText(item.LabelNum, Util.GetGuiText(new GuiText("$main_info_075").GetDisplayText() + " " + ticketNum.ToString()));
                    item.SetEnableMenu(Db.Api.IsEnableFairyShop());

                    item = info.m_SlideMenuList.GetItem(GuiManager.MenuMode.BuyItem);
                    if (item != null)
                    {
						// A sale value of 0 shows the no-sale text; any other value is formatted
						// into the sale text.
						int currentSaleValue = Db.Api.GetShopSaleValue( Db.Api.GetShopSaleId() );
						Util.SetText( item.LabelNum, Util.GetGuiText(
										currentSaleValue == 0? "$main_info_084":
										string.Format( Util.GetGuiText("$main_info_083").GetDisplayText(), currentSaleValue )));
                    }

                    // ライセンスモードのとき
                    if (Db.Api.IsLiceneMode())
                    {
                        item = info.m_SlideMenuList.GetItem(GuiManager.MenuMode.BuyLicense);
                        Util.SetText(item.LabelNum, Util.GetBuyLicenseStr());

                    }

                    item = info.m_SlideMenuList.GetItem(GuiManager.MenuMode.ExpandCardWarehouse);
                    if (item != null)
                    {
                        Util.SetText(item.LabelNum, Util.GetWareHouseStr());
                    }
                }
                break;

            case TabKind.Social:
                {
                    GuiFieldSubMenuList.Item item;
                    item = info.m_SlideMenuList.GetItem(GuiManager.MenuMode.WeeklyRanking);
                    Util.SetText(item.LabelNum, Util.GetGuiText(Util.GetRankingStr(Db.Api.GetWeeklyRanking())));

                    item = info.m_SlideMenuList.GetItem(GuiManager.MenuMode.EventRanking);
                    Util.SetText(item.LabelNum, Util.GetGuiText(Util.GetRankingStr(Db.Api.GetEventRanking())));

                    item = info.m_SlideMenuList.GetItem(GuiManager.MenuMode.FollowList);
                    string s = new GuiText("$main_info_073").GetDisplayText() + " " + Db.Api.GetFollowCount().ToString() + "/" + Db.Api.GetFollowMax().ToString();
                    Util.SetText(item.LabelNum, Util.GetGuiText(s));

                    item = info.m_SlideMenuList.GetItem(GuiManager.MenuMode.Profile);
                    item.Badge.SetCount(Db.Api.GetFairyNewCount());
                    uint ticketNum = Db.Api.getTicketCount(Db.Api.TICKET_TYPE.TICKET_TYPE_FRIEND);
                    Util.SetText(item.LabelNum, Util.GetGuiText(new GuiText("$main_info_076").GetDisplayText() + " " + ticketNum.ToString()));

                    item = info.m_SlideMenuList.GetItem(GuiManager.MenuMode.Stamp);
                    if (item != null)
                    {
                        item.Badge.SetCount(Party.Api.GetNewStampCount());
                    }
                    // デイリーミッションの表示を更新する
                    this._UpdateDailyMission();
                }
                break;

            case TabKind.Other:
                {
                    GuiFieldSubMenuList.Item item;
                    item = info.m_SlideMenuList.GetItem(GuiManager.MenuMode.UserID);
                    if (Db.Api.IsInviteCodeMode())
                    {
                        Util.SetText(item.LabelNum, Util.GetGuiText(Db.Api.IsInviteCodeMode() ? "$main_info_082" : string.Empty));
                    }
                }
                break;
        }

		// トライアルのときのメニュー表示を変更する
		if( App.Api.IsTrialMode() && kind != TabKind.Home )
		{
			// Table rows are tabs, and columns 0 and 1 give the first and one-past-last menu mode
			// of the tab. Every item in that range not allowed in trial mode is disabled.
			int[,] t = GuiManager.Instance.GetMenuModeTable();
			for( int i = t[(int)kind,0]; i < t[(int)kind,1]; ++i )
			{
				GuiManager.MenuMode mode = (GuiManager.MenuMode)i;
				if( GuiManager.Instance.IsEnableMenuTrial( mode ) )
				{
					continue;
				}

				GuiFieldSubMenuList.Item item = info.m_SlideMenuList.GetItem(mode);
				if( item != null )
				{
					if( item.IsEnableMenu )
					item.SetEnableMenu( false );
				}
			}
		}
    }


    /// <summary>
    /// プレイヤーステータス表示/非表示.
    /// </summary>
    void _ShowHidePlayerStatus( bool bIsShow, bool bIsForce = false )
    {
        // Cached unless forced; tweens the panel between the closed and open page positions.
        if (m_bIsShowPlayerStatus == bIsShow && bIsForce == false) return;

        m_bIsShowPlayerStatus = bIsShow;

        TweenPosition comp = TweenPosition.Begin(m_PlayerStatusObj, 0.25f, bIsShow? m_vScreenIn : m_vScreenOut);
        comp.method = UITweener.Method.EaseInOut;
    }

    void _SetUpSlideTweenFinishEvent( TweenPosition cmp, bool bIsShow, int idxCurrent )
    {
        cmp.method = UITweener.Method.EaseInOut;
	    // Old callbacks are cleared first, so a reused tween cannot fire an earlier show or hide
	    // callback.
	    cmp.onFinished.Clear();
        cmp.onFinished.Add(new EventDelegate(this,
            (bIsShow? "__OnFinishSlideTweenShow_" : "__OnFinishSlideTweenHide_")+idxCurrent, true));
    }

    /// <summary>
    /// 地域リクエスト.
    /// </summary>
    public void _OnZoneStateRegionJumpRequest()
    {
	    _JumHomeTab(GuiManager.MenuMode.FieldIdle);
    }

    /// <summary>
    /// 前画面削除失敗.
    /// </summary>
    public void _OnZoneStatePrevMenuFail()
    {
        // Ignored unless the menu is waiting for the old menu to go. The jump target falls back to
        // the current menu and the page closes.
        if( m_Status != Status.ZoneJump_WaitPrevMenuDestroy ){return;}
        TabKind currentKind = (TabKind)m_CurrentTab;

        m_NextMenu = GuiManager.Instance.menuMode;
        _ShowHideSlideMenu( currentKind, false, true );
    }

    /// <summary>
    /// ホームタブ表示遷移.
    /// </summary>
    void _JumHomeTab(GuiManager.MenuMode mode)
    {     
	    TabInfo info = m_TabArray[(int)TabKind.Home];

	    // ■ワールドマップを再選択してホームに飛ぶと世界地図が開く
	    if (mode == GuiManager.MenuMode.WorldMap)
	    {
		    m_bIsWorldMap = true;
	    }

	    // ■世界地図を閉じたあとフィールドでホームタブを押すと
	    else if (mode == GuiManager.MenuMode.FieldIdle)
	    {
		    // 世界地図がクリック通知したときはフィールドを開く
		    if (GuiManager.Instance.menuMode == GuiManager.MenuMode.WorldMap)
		    {
			    m_bIsWorldMap = false;
		    }
		    else
            if (m_bIsWorldMap)
			{
                // それ以外は世界地図を開き直す
                mode = GuiManager.MenuMode.WorldMap;
            }
        }

	    // 表示しっぱなしにしておく
	    info.m_bIsShow = true;
	    // The Home page is marked shown and kept active during the jump.
	    Util.SetActive( info.m_SlideMenuRootObj, true );
        _SetOpenHomeTab(false);

        m_NextMenu     = mode; 

        _PlaySlideFadeOut();
    }

    void _PlaySlideFadeOut()
    {
        TabKind currentKind = (TabKind)m_CurrentTab;
        TabInfo info = m_TabArray[m_CurrentTab];

        // メニューがスライドする
        TweenPosition comp;
        Vector3 screenSize = Util.GetScreenSize();
	    // The page slides toward the docked edge by half the screen minus half the page width plus
	    // 5; with a 1920 screen and a 600 page on the left that is x 665. The button moves a full
	    // screen width plus 5.
	    Vector3 setScreenPos = new Vector3( ( (screenSize.x / 2) - m_fSlideMenuWidth / 2 + TAB_PAGE_OUT_WIDTH) * (m_bIsLeft? 1 : -1), 0);
	    comp = TweenPosition.Begin(info.m_SlideMenuRootObj, TAB_SLIDE_ANIM_TIME, setScreenPos);
	    comp.method = UITweener.Method.EaseInOut;
	    comp.onFinished.Clear();
	    comp.onFinished.Add( new EventDelegate( this, "__OnFinishFadeOutTween", true ) );

	    // タブボタンが画面外へ移動する
	    Vector3 setButtonPos = info.m_TabButtonRootPos + new Vector3( ( screenSize.x+TAB_PAGE_OUT_WIDTH) * (m_bIsLeft? 1 : -1), 0);
	    comp = TweenPosition.Begin(info.m_TabButtonRootObj, TAB_SLIDE_ANIM_TIME, setButtonPos);
	    comp.method = UITweener.Method.EaseInOut;

	    if( info.m_SlideMenuList )
	    {
		    Util.SetColliderEnable( info.m_SlideMenuList.gameObject, false );
	    }

	    // The background collider blocks taps during the jump, while the list collider is off.
	    Util.SetColliderEnable( info.m_SlideMenuBackGround.gameObject, true );

	    Api.PlaySE( Constants.SoundEffectKind.system_se_tab_in );

        // This loading icon is removed in ZoneJump_WaitNextMenuCreate.
        Api.AddLoadingIcon(NowLoadingManager.Layer.Scene, "PlaySlideFadeOut");
        
        m_Status = Status.WaitFadeOutAnim;
    }
    void __OnFinishFadeOutTween()
    {
		Util.ConsoleLog( MainLoop.IsTTY() ? "__OnFinishFadeOutTween() mode:"+m_NextMenu : "" );
		GuiFieldMenu fm = Api.GetFieldMenu();
		if( fm != null )
		{
			fm.ClearTelepo();
		}

        TabKind currentKind = (TabKind)m_CurrentTab;
		// Asks GuiManager to tear down the current menu for the next one; OnUpdateProduct then
		// waits in the ZoneJump states.
		GuiManager.Instance._OnZoneStatePrevMenuDestroyRequest( currentKind, m_NextMenu );
        
        m_Status = Status.ZoneJump_WaitPrevMenuDestroy;
    }

    /// <summary>
    /// TabListの再描画.
    /// </summary>
    void _ReBuildTabListWidget( int idx )
    {
	    TabInfo info = m_TabArray[ idx ];

        Util.SetMarkAsChanged(info.m_SlideMenuRootObj);
    }

    void __OnChangeScrollBar()
    {
        // Guards against m_CurrentTab being out of range.
        if( m_CurrentTab < 0 || m_CurrentTab >= (int)TabKind.Max )
        {
            return;
        }

        TabInfo info = m_TabArray[ m_CurrentTab ];

        if( info.m_SlideMenuList == null ){return;}

        bool isEnableUp = false;
        bool isEnableDown = false;

        for( int i = 0; i < info.m_SlideMenuList.ItemCount; ++i)
        {
            GuiFieldSubMenuList.Item item = (GuiFieldSubMenuList.Item)info.m_SlideMenuList.GetItem(i);

            UIWidget[] itemWidgets = item.VisibleSprites;

            bool isVisible = true;

            // An item counts as visible only when both of its first two widgets lie inside the
            // clip.
            isVisible = info.m_SlideMenuList.panel.IsVisible(itemWidgets[0]) &&
                info.m_SlideMenuList.panel.IsVisible(itemWidgets[1]);

            // The up arrow shows when the first item is clipped, and the down arrow when the last
            // item is clipped.
            if( i == 0 && isVisible == false)
            {
                isEnableUp = true;
            }
            if (i == (info.m_SlideMenuList.ItemCount - 1) && isVisible == false)
            {
                isEnableDown = true;
            }

        }

        // 反映させる
        Util.SetWidgetEnable( info.m_SlideMenuListArrow[0], isEnableUp, true );
        Util.SetWidgetEnable( info.m_SlideMenuListArrow[1], isEnableDown, true );
    }

    /// <summary>
    /// One method per index, because _SetUpSlideTweenFinishEvent builds its event delegates from
    /// method names.
    /// </summary>
    void __OnFinishSlideTweenShow_0( ){ __OnFinishSlideTweenShow(0);}
    void __OnFinishSlideTweenShow_1( ){ __OnFinishSlideTweenShow(1);}
    void __OnFinishSlideTweenShow_2( ){ __OnFinishSlideTweenShow(2);}
    void __OnFinishSlideTweenShow_3( ){ __OnFinishSlideTweenShow(3);}
    void __OnFinishSlideTweenShow_4( ){ __OnFinishSlideTweenShow(4);}
    void __OnFinishSlideTweenShow_5( ){ __OnFinishSlideTweenShow(5);}
    void __OnFinishSlideTweenShow( int idx )
    {
	    _OnOpenTabPage();
    }
    void __OnFinishSlideTweenHide_0( ){ __OnFinishSlideTweenHide(0);}
    void __OnFinishSlideTweenHide_1( ){ __OnFinishSlideTweenHide(1);}
    void __OnFinishSlideTweenHide_2( ){ __OnFinishSlideTweenHide(2);}
    void __OnFinishSlideTweenHide_3( ){ __OnFinishSlideTweenHide(3);}
    void __OnFinishSlideTweenHide_4( ){ __OnFinishSlideTweenHide(4);}
    void __OnFinishSlideTweenHide_5( ){ __OnFinishSlideTweenHide(5);}
    /// <summary>
    /// The hide finish deactivates the page and runs the close handling.
    /// </summary>
    void __OnFinishSlideTweenHide( int idx )
    {
	    TabInfo info = m_TabArray[ idx ];	
	    Util.SetActive( info.m_SlideMenuRootObj, false );
	    _OnCloseTabPage();
    }

    public bool _IsEnableTabClick()
    {
	    // A tab press needs the column shown, the field menu (when present and outside the
	    // tutorial) waiting for selection, no exit window, no zone action sequence, and a waiting
	    // status.
	    if (m_bIsShowTabButton == false)
	    {
		    return false;
	    }

	    if( GuiManager.Instance.IsTutorial == false
		    && GuiManager.Instance.GetProduct<GuiFieldMenu>() != null
		    && GuiManager.Instance.GetFieldMenuStatus() != GuiFieldMenu.Status.WaitSelect )
	    {
		    return false;
	    }

	    if( GuiManager.Instance.IsCreateExitGameWindow )
	    {
		    return false;
	    }

        if (Zone.Api.IsExistZoneActionSequence())
        {
            return false;
        }
	
        switch (m_Status)
        {
            case Status.WaitTabSelect:
	        case Status.WaitMenuItemSelect:
                return true;

            default:
                return false;
        }
    }

    /// <summary>
    /// These names match the handlers registered in OnStartProduct.
    /// </summary>
    void __OnTabButtonClick_0() { __OnTabButtonClick(0, false); }
    void __OnTabButtonClick_1() { __OnTabButtonClick(1, false); }
    void __OnTabButtonClick_2() { __OnTabButtonClick(2, false); }
    void __OnTabButtonClick_3() { __OnTabButtonClick(3, false); }
    void __OnTabButtonClick_4() { __OnTabButtonClick(4, false); }
    void __OnTabButtonClick_5() { __OnTabButtonClick(5, false); }
    // 外から呼ぶ
    public void __OnTabButtonClick( int idx, bool bIsForce = false)
    {
	    Util.ConsoleLog( MainLoop.IsTTY() ? "__OnTabButtonClick_() idx:"+idx : "");
        // bIsForce skips the availability check but not the drag and trial checks.
        if (bIsForce == false && _IsEnableTabClick() == false)
	    {
		    return;
	    }


	    // Ignored while a drag is active; GuiOnDragEnd clears the flag before calling this.
	    if( m_bEnableDragTab )
	    {
		    return;
	    }

	    TabKind kind = (TabKind)idx;
	    TabInfo info = m_TabArray[ idx ];

	    if( App.Api.IsTrialMode() && kind == TabKind.Shop )
	    {
		    Api.PlaySE( Constants.SoundEffectKind.system_se_error_01);
		    return;
	    }

        // 開いているときは閉じる
        // 閉じてるときは開く
        if (info.m_bIsShow)
        {
            // Pressing a tab whose page is open closes it.
            __CloseSlideMenuClick();
        }
        else
        {
            m_PrevTab = m_CurrentTab;
            m_CurrentTab = idx;

            // Opening forces the tab column shown without animation, then slides the page in.
            _SetActiveTab(true, true);
            _ShowHideSlideMenu(kind, true);
            
        }
    }

	bool _IsEnableTabDrag()
	{
		// Dragging is off in the tutorial; otherwise it follows the tab click rules.
		if( GuiManager.Instance.IsTutorial )
		{
			return false;
		}

		return _IsEnableTabClick();
	}

	public void GuiOnDragStart()
	{
		// Only a single touch on a tab button starts a drag, and only one drag runs at a time.
		Util.ConsoleLog( MainLoop.IsTTY() ? "GuiOnDragStart begin" : "" );

		// ドラッグの開始したボタンを記録してオープン可能ならドラッグフラグをオン
		if (UICamera.touchCount != 1) return;


		if( !_IsEnableTabDrag() )
		{
			Util.ConsoleLog( MainLoop.IsTTY() ? "_IsEnableTabDrag() == false" : "" );
			return;
		}


		if( m_DragTabInfo != null )
		{
			Util.ConsoleLog( MainLoop.IsTTY() ? "GuiOnDragStart m_DragTabInfo != null" : "" );
			return;
		}

		TabInfo info = _GetDragTabInfo();

		if( info == null )
		{
			return;
		}

		if( App.Api.IsTrialMode() && info.m_Index == (int)TabKind.Shop )
		{
			return;
		}

		// m_bDragTab stays false until the drag passes the threshold.
		m_DragTabInfo = info;
		m_bDragTab = false;

		// ほかのタブは閉じる
		for( int i = 0; i < m_TabArray.Length; ++i)
		{
			TabInfo info2 = m_TabArray[i];
			if( info2.m_bIsShow )
			{
				if (info2 == info)
				{
					continue;
				}

				_ShowHideSlideMenu( (TabKind)i, false, false );
			}
		}

		// ドラッグアンドドロップのタブをスライドリストテーブルのかぶせたい
		Util.SetActive( info.m_SlideMenuRootObj, true );   

		// The page is raised and its list disabled before being positioned.
		_SetActiveTabDepth( info, true );

		Util.SetColliderEnable( info.m_SlideMenuList.gameObject, false );
		// With the flag set, the immediate GuiOnDrag call moves everything to the drag start
		// position.
		m_bEnableDragTab = true;
		// 判定が起こるまで待たなきゃタブがでてこない
		GuiOnDrag( Vector2.zero );
		Util.ConsoleLog( MainLoop.IsTTY() ? "GuiOnDragStart end" : "" );
	}
	public void GuiOnDrag( Vector2 delta )
	{
		Util.ConsoleLog( MainLoop.IsTTY() ? "GuiOnDrag begin" : "" );
		if( !m_bEnableDragTab )
		{
			Util.ConsoleLog( MainLoop.IsTTY() ? "GuiOnDrag !m_bEnableDragTab" : "" );
			return;
		}


		// ドラッグ中にドラッグ可能チェック
		if( _GetDragTabInfo() != m_DragTabInfo )
		{
			Util.ConsoleLog( MainLoop.IsTTY() ? "GuiOnDrag _GetDragTabInfo() != m_DragTabInfo" : "" );
			return;
		}

		if( !_IsEnableTabDrag() )
		{
			Util.ConsoleLog( MainLoop.IsTTY() ? "GuiOnDrag _IsEnableTabDrag() == false" : "" );
			return;
		}

		// Page, button and, in field idle, the status panel follow the clamped horizontal drag
		// from their current open or closed positions.
		TabInfo info = m_DragTabInfo;
		float fDeltaX = 0;
		if( _GetTouchSlideDelta( out fDeltaX, info.m_bIsShow ) )
		{
			Vector3 screenPos = info.m_bIsShow ? m_vScreenIn : m_vScreenOut;
			Vector3 sidePos   = _GetTabSlidePos( info, info.m_bIsShow );
			Util.SetWidgetPos( info.m_SlideMenuRootObj, screenPos + new Vector3(fDeltaX, 0f, 0f), false );
			Util.SetWidgetPos( info.m_TabButtonRootObj, sidePos    + new Vector3(fDeltaX, 0f, 0f), false );

			if (GuiManager.Instance.menuMode == GuiManager.MenuMode.FieldIdle)
			{
				Util.SetWidgetPos( m_PlayerStatusObj,     screenPos + new Vector3(fDeltaX, 0f, 0f), false );
			}

			// Past 150 units the press is cancelled so the button click does not fire, and the
			// release then toggles the tab.
			if(TAB_DRAG_AUTO_OPEN_WIDTH < Mathf.Abs( fDeltaX ) )
			{
				Util.ConsoleLog( MainLoop.IsTTY() ? "GuiOnDrag TAB_DRAG_AUTO_OPEN_WIDTH < Mathf.Abs( fDeltaX )" : "" );
				UICamera.currentTouch.m_GuiCancelPress = true;		// タブを開くときは、ボタン押下キャンセル
				m_bDragTab = true;
			}
		}

		Util.ConsoleLog( MainLoop.IsTTY() ? "GuiOnDrag end" : "" );
	}
	public void GuiOnDragEnd()
	{
		Util.ConsoleLog( MainLoop.IsTTY() ? "GuiOnDragEnd begin" : "" );
		if( !m_bEnableDragTab )
		{
			Util.ConsoleLog( MainLoop.IsTTY() ? "GuiOnDragEnd !m_bEnableDragTab" : "" );
			return;
		}


		// ドラッグ中にドラッグ可能チェック
		if( _GetDragTabInfo() != m_DragTabInfo )
		{
			Util.ConsoleLog( MainLoop.IsTTY() ? "GuiOnDragEnd _GetDragTabInfo() != m_DragTabInfo" : "" );
			return;
		}

		TabInfo info = m_DragTabInfo;
		// Passing the threshold toggles the tab. The drag flag is cleared first so
		// __OnTabButtonClick does not refuse the call.
		if( m_bDragTab )
		{
			Util.ConsoleLog( MainLoop.IsTTY() ? "GuiOnDragEnd m_bDragTab" : "" );
			m_bEnableDragTab = false;
			__OnTabButtonClick( info.m_Index );
		}
		else
		{
			// Otherwise everything tweens back and the page gets its show or hide finish callback
			// again, so a closed page is deactivated afterwards.
			Vector3 screenPos = info.m_bIsShow ? m_vScreenIn : m_vScreenOut;
			Vector3 sidePos   = _GetTabSlidePos( info, info.m_bIsShow );

			TweenPosition comp;
			comp = TweenPosition.Begin(info.m_TabButtonRootObj, TAB_SLIDE_ANIM_TIME, sidePos);
			comp = TweenPosition.Begin(info.m_SlideMenuRootObj, TAB_SLIDE_ANIM_TIME, screenPos);
			_SetUpSlideTweenFinishEvent( comp, info.m_bIsShow, info.m_Index );

			if (GuiManager.Instance.menuMode == GuiManager.MenuMode.FieldIdle)
			{
				_ShowHidePlayerStatus( info.m_bIsShow, true );
			}

			Util.ConsoleLog( MainLoop.IsTTY() ? "GuiOnDragEnd cancel!" : "" );
		}
		m_bEnableDragTab = false;
		m_DragTabInfo = null;
		Util.ConsoleLog( MainLoop.IsTTY() ? "GuiOnDragEnd end" : "" );
	}

	public void GuiZoomInOut( float fDelta )
	{

	}

	TabInfo _GetDragTabInfo()
	{
		// Finds the tab whose button product object is the pressed object; returns null when no
		// tab matches.
		GameObject pressedObj = UICamera.currentTouch.pressed;
		for( int i = 0; i < m_TabArray.Length; ++i )
		{
			TabInfo info = m_TabArray[i];
			if( pressedObj == info.m_TabButtonProduct.gameObject )
			{
				return info;
			}
		}
		return null;
	}

	// 主に開いてるページにしか作用しない
	bool _GetTouchSlideDelta( out float fDeltaX, bool bIsOpen)
	{
		// Uses the touch's total drag since the press. Closed pages can move only away from their
		// edge and open pages only back, each by at most m_fVisibleWidth. For example, docked left
		// and closed, a drag of -50 clamps to 0 and 2000 clamps to the visible width.
		fDeltaX = 0;
		if (UICamera.touchCount != 1) return false;

		UICamera.MouseOrTouch touch = UICamera.currentTouch;
		if (touch != null)
		{
			bool bIsLeft = m_bIsLeft;
			if( bIsOpen )
			{
				bIsLeft = !bIsLeft;
			}

			fDeltaX = touch.totalDelta.x;
			if (bIsLeft)
			{
				fDeltaX = Mathf.Clamp( fDeltaX, 0, m_fVisibleWidth  );
            }
            else
            {
				fDeltaX = Mathf.Clamp( fDeltaX, -m_fVisibleWidth , 0);
            }

            return true;
        }

        return false;
    }

    Vector3 _GetTabSlidePos( TabInfo info, bool bIsShow )
    {
        float BG_TAB_OFFSET = 1;
		// Open buttons move inward by m_fVisibleWidth (+1 on the left, -1 on the right); closed
		// buttons sit at their stored root position.
		float gotoLeft = m_bIsLeft? ( bIsShow? BG_TAB_OFFSET : 0 ) : ( bIsShow? -BG_TAB_OFFSET :  0 );
		Vector3 pos = info.m_TabButtonRootPos + new Vector3(m_fVisibleWidth * gotoLeft, 0);
		return pos; 
    }


    // リスト項目を押されたとき
    void __OnSlideMenuListClick()
    {
        Util.ConsoleLog( MainLoop.IsTTY() ? "__OnSlideMenuListClick()" : "" );

        // Only acts while a page is open and the tab column is shown.
        if( m_Status != Status.WaitMenuItemSelect )
        {
            return;
        }

        if( m_bIsShowTabButton == false )
        {
            return;
        }

	    TabKind kind = (TabKind)m_CurrentTab;
	    TabInfo info = m_TabArray[m_CurrentTab];

        // 選択した項目を取る
        int itemIdx                      = info.m_SlideMenuList.ClickItemIndex;
        GuiFieldSubMenuList.Item item = (GuiFieldSubMenuList.Item)info.m_SlideMenuList.GetItemIndex(itemIdx);
        GuiManager.MenuMode  menuMode    = item.menuMode;

        // Picking the menu already chosen closes the page instead.
        if (menuMode == m_NextMenu)
        {
	        __CloseSlideMenuClick();
	        return;
        }

		// トライアルで使えないメニューは選択させない
		if( App.Api.IsTrialMode() )
		{
			if( !GuiManager.Instance.IsEnableMenuTrial(menuMode) )
			{
				Api.PlaySE( Constants.SoundEffectKind.system_se_error_01);
				return;
			}
		}

        // ▼表示されているメニュー
        switch (menuMode)
        {
            // Trophy, movie filter and inquiry open overlays without leaving the menu; the other
            // cases only check availability and fall through to the jump.
            case GuiManager.MenuMode.Trophy:
	            Api.PlaySE( Constants.SoundEffectKind.system_se_decision_01 );
                // Without social sign-in the error message box is shown.
                if(Ixrelin.Common.Api.IsSocialAuthenticated == false)
                {
                    m_Status = Status.ShowTrophyError;
                }
                else
                {
                    Ixrelin.Common.Api.ShowAchievementsUI();
                }
                return;

            case GuiManager.MenuMode.PlayMovie:
                Api.CreateMovieFilterWindow(Ixrelin.Lobi.LobiWebViewTypeRegion.LobiWebViewTypeRegion_ALL, Ixrelin.Lobi.LobiWebViewTypeArea.LobiWebViewTypeArea_ALL);
				Api.PlaySE( Constants.SoundEffectKind.system_se_decision_01 );
                m_Status = Status.WaitCreateMovieFilter;
                return;

            case GuiManager.MenuMode.CommonData:
                if(Ixrelin.Common.Api.IsSocialAuthenticated == false)
                {
                    m_Status = Status.ShowCommonDataError;
                    return;
                }
            break;
            case GuiManager.MenuMode.CardDeckParty:
					if(!Db.Api.IsEnableWorldMap() )
					{
						Api.PlaySE( Constants.SoundEffectKind.system_se_error_01);
						return;
					}
                break;

            case GuiManager.MenuMode.FairyShop:
                if( !Db.Api.IsEnableFairyShop() )
                {
                    Api.PlaySE( Constants.SoundEffectKind.system_se_error_01);
                    return;
                }
            break;

            case GuiManager.MenuMode.RePurchase:
                if( !Db.Api.IsEnableRevival() )
                {
                    Api.PlaySE( Constants.SoundEffectKind.system_se_error_01);
                    return;
                }
            break;

            case GuiManager.MenuMode.CardClassChange:
                if( !Db.Api.IsEnableClassChange() )
                {
                    Api.PlaySE( Constants.SoundEffectKind.system_se_error_01);
                    return;
                }
            break;

	        case GuiManager.MenuMode.Inquiry: // ■お問い合わせ
		        // 決定ＳＥを鳴らす
		        Api.PlaySE( Constants.SoundEffectKind.system_se_decision_01 );
		        // お問い合わせメニューを生成し、開くのを待つ
		        Util.CreateSingleton<GuiContactMenu>( GuiManager.ResourcePack.ResidentPack, "g_ContactMenu", Constants.SortId.MainMenu);
		        m_Status = Status.WaitCreateContactMenu;
                return;
		}

        // ゾーンに遷移するので野良レイドを殺す
        if (GuiManager.Instance.IsRaidBattleRegion)
        {
            Api.SetEnableTalkIcon(false);
        }

        // メニューを開くＳＥを鳴らす
        Api.PlaySE( Constants.SoundEffectKind.system_se_decision_01 );

        // Everything else jumps: the target is recorded and the page slides out.
        m_NextMenu = menuMode; 
        _PlaySlideFadeOut();
    }

    public void __CloseSlideMenuClick()
    {
        Util.ConsoleLog( MainLoop.IsTTY() ? "__CloseSlideMenuClick()" : "" );

        // Closes only from an open, waiting page. In field idle it also hides the status panel and
        // restores the home strip.
        if( m_Status != Status.WaitMenuItemSelect )
        {
            return;
        }

        // メニューを閉じる
        _CloseAllSlideMenu();
        Api.PlaySE( Constants.SoundEffectKind.system_se_tab_out);

        if (GuiManager.Instance.menuMode == GuiManager.MenuMode.FieldIdle)
        {
	        _ShowHidePlayerStatus( false, false );
	        m_bIsActiveHomeTab = true;
            _SetOpenHomeTab( m_bIsOpenHomeTab );

        }
    }
    void _CloseAllSlideMenu()
    {
        for (int i = 0; i < m_TabArray.Length; ++i)
        {
            TabInfo info = m_TabArray[i];
            if (info.m_bIsShow)
            {
                _ShowHideSlideMenu((TabKind)i, false, false);
            }
        }
    }

    void __OnHomeIconClick0( ){ __OnHomeIconClick(0, false);}
    void __OnHomeIconClick1( ){ __OnHomeIconClick(1, false);}
    void __OnHomeIconClick2( ){ __OnHomeIconClick(2, false);}
    void __OnHomeIconClick3( ){ __OnHomeIconClick(3, false);}

    public void __OnHomeIconClick(int idx, bool bIsForce = false)
    {
		// Icon idx selects mode 101 + idx; for example, idx 2 gives 103.
		GuiManager.MenuMode mode = (GuiManager.MenuMode)(100 + idx+1);
	    Util.ConsoleLog( MainLoop.IsTTY() ? "__OnHomeIconClick() mode: "+mode.ToString() : "" );

        // Requires WaitTabSelect even when forced; bIsForce only skips _IsEnableTabClick.
        if (_InputDisable())
        {
            return;
        }
	    if( bIsForce == false )
	    {
		    if( _IsEnableTabClick() == false )
		    {
			    return;
		    }
	    }

	    // トライアルで使えないメニューは選択させない
	    if( App.Api.IsTrialMode() && !GuiManager.Instance.IsEnableMenuTrial( mode ) )
	    {
		    Api.PlaySE( Constants.SoundEffectKind.system_se_error_01);
		    return;
	    }

        switch (mode)
        {
	        case GuiManager.MenuMode.WorldMap:
		        if( !Db.Api.IsEnableWorldMap() )
		        {
			        Api.PlaySE( Constants.SoundEffectKind.system_se_error_01);
			        return;
		        }
		        break;

            case GuiManager.MenuMode.RegionInfo:
                if(GuiManager.Instance.IsRaidBattleRegion)
                {
                    Api.PlaySE( Constants.SoundEffectKind.system_se_error_01);
                    return;
                }
                break;

            case GuiManager.MenuMode.End_HomeMenu:
            case GuiManager.MenuMode.ItemsExchange:
                _SetActiveTab(true, true);
                break;

        }
		

        // 野良レイドを切る
        if (GuiManager.Instance.IsRaidBattleRegion)
        {
	        Api.SetEnableTalkIcon(false);
        }

	    // Home becomes current, the status panel slides in, and _JumHomeTab starts the jump.
	    m_CurrentTab = (int)TabKind.Home;
	    _ShowHidePlayerStatus(true, false);
	    _JumHomeTab(mode);
	    Api.PlaySE( Constants.SoundEffectKind.system_se_decision_01);
	}

    void __OnBackButtonClick()
    {
        Util.ConsoleLog( MainLoop.IsTTY() ? "__OnBackButtonClick()" : "" );

    	GuiManager.Instance._OnBackButtonClick(false);
    }

#endregion

#region type
    /// <summary>
    /// タブボタン管理情報.
    /// </summary>
    public class TabInfo
    {
        /// <summary>
        /// m_Index is the TabKind value; m_DepthOffset tracks the raised depth set by
        /// _SetActiveTabDepth.
        /// </summary>
        public int m_Index;
        public bool m_DepthOffset = false;

	    public	GameObject	m_SlideMenuRootObj;

	    public	GameObject	m_SlideMenuObj;
	    public	GuiFieldSubMenuList	m_SlideMenuList;
	    public	GuiProduct	m_SlideMenuProduct;
	    public	UIPlayTween	m_SlideMenuTween;

	    public	GuiCollisionMask	m_SlideMenuCollisionMask;

	    public	UISprite	m_SlideMenuBackGround;
	    public	UISprite	m_SlideMenuBlackBack;
	    public	UILabel		m_SlideMenuTitle;
	    public	UISprite	m_SlideMenuIcon;
	    // Arrowはメニューリストの上下矢印
	    public	GameObject[]	m_SlideMenuListArrow = new GameObject[2];

	    // ホームで使うやつ
	    public	UISprite	m_TabButtonSpriteEff;
	    public	UISprite	m_TabButtonSpriteArrow;
	    public	BoxCollider	m_TabButtonSpriteCollider;


	    public	GameObject	m_TabButtonRootObj;
	    public	GameObject	m_TabButtonObj;
	    /// <summary>
	    /// Resting button position from _SetupSlideMenu; slides and the fade-out are computed from
	    /// it.
	    /// </summary>
	    public	Vector3		m_TabButtonRootPos;
	    public	GuiProduct	m_TabButtonProduct;
	    public	UIPlayTween	m_TabButtonTween;

	    public	UILabel		m_TabButtonTitle;
	    public	UISprite	m_TabButtonSprite;
        public int m_TabButtonSpriteWidth;
	    public	float		m_TabButtonTitleOffsetX;
        public TweenPosition m_TabButtonTweenPosAnim;

        public BadgeDisplayItem m_Badge;

        /// <summary>
        /// Set at the start of a show or hide, not when the tween ends.
        /// </summary>
        public bool m_bIsShow;

        public GuiMainMenuInformationInfo m_InformationInfo;

        public TabInfo( int idx )
        {
            m_Index = idx;
        }

        /// <summary>
        /// スライドのアニメが終わっているかどうか.
        /// </summary>
        public bool IsFinishSlideTween()
        {
            // With no TweenPosition no slide has run, which counts as finished.
            TweenPosition anim = m_SlideMenuRootObj.GetComponent<TweenPosition>();
            if( anim )
            {
                return( anim.enabled == false );
            }
            return true;
        }

    }
#endregion

    /// <summary>
    /// ステータス表示物.
    /// </summary>
    public class ColorStoneDisplayItem
    {
        GameObject m_Obj;
        UILabel[] m_LabelCountArray = new UILabel[Constants.ColorStoneTable.Length];
        /// <summary>
        /// Binds one count label per ColorStoneTable entry and sets each name and color once; Set
        /// only rewrites the counts.
        /// </summary>
        public ColorStoneDisplayItem( GameObject go )
        {
            m_Obj    = go;

		    // 共通項目
	        Util.SetEnable( Util.GetComponent<UISprite>(go, "Sprite_Icon", false), false );
	        for( int i = 0; i < Constants.ColorStoneTable.Length ; ++i )
	        {
		        // The name key is $jobcard_ plus the zero-padded id: entry 0 gives $jobcard_002,
		        // and a crystal always uses $jobcard_009.
		        int iIconID = i+2;
		        Constants.ColorStoneKind kind = Util.ConvColorStoneKind(Constants.ColorStoneTable[i]);
		        m_LabelCountArray[i] = Util.GetComponent<UILabel>(go, "Label_Num"+(i+1), false);

		        // 結晶
		        if(kind == Constants.ColorStoneKind.Crystal)
		        {
			        iIconID = 9;
		        }

		        Color stoneColor        = Util.GetStoneColor( kind );

		        UILabel      nameLabel         = Util.GetComponent<UILabel>( m_LabelCountArray[i].gameObject, "Label_Seed", false );
		        UISprite     iconSprite        = Util.GetComponent<UISprite>(go, "Sprite_icon"+(i+1).ToString(), false );

		        Util.SetText( nameLabel,         Util.GetGuiText("$jobcard_"+(iIconID).ToString("D3")) );
                Util.SetLabelEffectColor(nameLabel, stoneColor);
		        Util.SetLabelEffectColor(m_LabelCountArray[i], stoneColor);
		        Util.SetSprite( iconSprite,        Util.GetStoneIcon(kind) );
	        }

	        Util.SetText( Util.GetComponent<UILabel>(go, "Label_Seed", false),      Util.GetGuiText("$jobcard_012") ); // カラーストーン＋その回数    
	        Util.SetText( Util.GetComponent<UILabel>(go, "Label_Crystal", false),   Util.GetGuiText("$jobcard_009") );	// Crystalボタン
        }
    
        // 表示更新
        public void Set()
        {
		    Db.DbManager.JobCardInfo jobCard = Util.GetCurrentJobCard();

	        for( int i = 0; i < Constants.ColorStoneTable.Length ; ++i )
	        {
		        Constants.ColorStoneKind kind = Util.ConvColorStoneKind(Constants.ColorStoneTable[i]);

		        // Counts are shown as six digits; for example, 42 shows as 000042.
		        Util.SetText( m_LabelCountArray[i],   Util.GetGuiText( Util.GetElementCount( kind, jobCard ).ToString("D6") ) );
	        }
        }
    }

    public class RankingBarDisplayItem
    {
        GameObject m_Obj;

        // Label
        public UILabel m_Label_Next;
        public UILabel m_Label_Rank;
        UILabel m_Label_NextNum;
        UILabel m_Label_RankNum;
        UISlider m_RankBar;

        public RankingBarDisplayItem( GameObject go )
        {
            m_Obj = go;
            m_Label_Next    = Util.GetComponent<UILabel>(go, "Label_Next", false );
            m_Label_Rank    = Util.GetComponent<UILabel>(go, "Label_Rank", false );
            Util.SetText( m_Label_Next,	Util.GetGuiText("$btl_info_13") );
            Util.SetText( m_Label_Rank,	Util.GetGuiText("$btl_info_07") );

            m_Label_NextNum = Util.GetComponent<UILabel>(go, "Label_NextNum", false );

            m_Label_RankNum = Util.GetComponent<UILabel>(go, "Label_RankNum", false );
            m_RankBar       = Util.GetComponent<UISlider>(go,"RankBar", false );
        }
    
        public void Set()
        {
		    bool isSingle = GuiManager.Instance.IsSingleDeck;
            // Bar fill is (next-level experience minus reserve) divided by next-level experience;
            // for example, 1000 and 250 give 0.75. The multi values are used when a party deck is
            // active.
            float level = isSingle?
                (((long)Db.Api.GetNextLevelExperience(0) - Db.Api.GetParameter(Db.DbManager.ParameterType.ExperienceReserve))/(float)Db.Api.GetNextLevelExperience(0)):
                (((long)Db.Api.GetNextMultiLevelExperience(0) - Db.Api.GetParameter(Db.DbManager.ParameterType.MultiExperienceReserve))/(float)Db.Api.GetNextMultiLevelExperience(0));

		    Util.SetText( m_Label_RankNum,	Util.GetGuiText(Db.Api.GetParameter(isSingle?Db.DbManager.ParameterType.Level : Db.DbManager.ParameterType.MultiLevel).ToString() ) );
		    Util.SetText( m_Label_NextNum,	Util.GetGuiText(Db.Api.GetParameter(isSingle?Db.DbManager.ParameterType.ExperienceReserve : Db.DbManager.ParameterType.MultiExperienceReserve).ToString() ) );
		    m_RankBar.value = level;
        }
    }
}
