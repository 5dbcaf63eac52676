/*
 * Drives a Unity card deck editing screen through a per-frame state machine in OnUpdateProduct
 * keyed on m_Status. The layout is built by the _InitFunc coroutine, then the screen shows the
 * deck list and character viewer and idles in WaitSelect until a button or list callback fires.
 * Most callbacks first check m_Status, often through _IsUserDisable, then write the change
 * straight into Ixrelin.Db.Api and set a Wait* state that polls a show, hide or load until it
 * completes and returns to WaitSelect. Card and equipment edits are bracketed by PushCardDeck,
 * followed by PopCardDeck on cancel or ClearPushPopCardDeck on confirm, so the pushed snapshot
 * decides what a cancel restores. The nested StatusInfo, StatusInfoSet and ColorStoneDisplayItem
 * classes fill the labels for one deck slot and colour them against an earlier snapshot to show
 * rises and drops.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GuiCardDeck : GuiProduct
{
    /// <summary>
    /// Creation options passed in through CreateInstanceArg. When m_bIsStartHide is true, the
    /// InitIdle state calls Hide() once the init coroutine finishes and never enters the BeginMenu
    /// state on its own; the public BeginMenu() method has to be called later to open the screen.
    /// </summary>
    public class Param
    {
        public bool m_bIsStartHide;
    }
    /// <summary>
    /// Init casts its argument straight to this type, so creating the product with any other
    /// CreateInstanceArg subtype throws an InvalidCastException before base.Init runs.
    /// </summary>
    public class CreateInstanceArg : Ixrelin.Gui.Api.CreateInstanceArg
    {
        public Param m_Param;
        public CreateInstanceArg(Param param) { m_Param = param; }
    }
    //---------------------------------------------------------------------
    private enum BottomTab
    {
        Equipment,
        AutoAbility,
        Ability,
        Max,
    }
    //---------------------------------------------------------------------
    public enum Status
    {
        /// <summary>
        /// Init only creates the _InitFunc coroutine, and InitIdle steps it once per frame until it
        /// ends. Every Wait* value below is a state that OnUpdateProduct polls each frame, leaving
        /// early while its condition is false and moving m_Status on when it holds.
        /// </summary>
        Init,
        InitIdle,
        WaitBuildList,
        WaitShow,
        WaitSelect,
        WaitHide,
        WaitLoadResource,       // リソースの読み込み
        WaitUnLoadResource,     // リソースの解放
        SetBgActive,            // 背景の有効化
        WaitCardPreviewBegin,   // カードプレビュー開始
        WaitCardPreviewEnd,     // カードプレビュー終了
        WaitSelectCard,
        WaitShowSelectCard,
        WaitHideSelectCard,
        WaitShowSelectCardJobConfirm,       // ジョブカード変更時
        WaitSelectCardJobConfirm,
        WaitSelectCardJobLoadChara,
        WaitHideSelectCardJobConfirm,
        WaitHideSelectCardJobConfirmCancel,
        WaitSeniorJobChangeAnimation,
        WaitSelectJobList,
        WaitSelectWeaponList,
        WaitSelectAutoAbility,
        WaitSelectAbility,
        WaitUpdateCommand,
        WaitShowSelectCardGroup,
        WaitSelectCardGroup,
        WaitHideSelectCardGroup,
        ToSkillFlow,
        WaitSkillShow,
        WaitSkillSelect,
        ToMainFlow,
        WaitMainShow,
        BeginMenu,
        End,
    };
    //---------------------------------------------------------------------
    private const float INIT_NEXT_TIME = 0.5f;
    /// <summary>
    /// The single state shared by the frame loop and every callback. Handlers read it to reject
    /// clicks that arrive in the wrong state and write it to start the next wait, so adding a new
    /// flow means adding both a value here and a matching case in OnUpdateProduct.
    /// </summary>
    private Status m_Status;
    private Param m_Param;
    // メインメニューのタブのボタン
    private BottomTab m_ActiveTab;
    private GameObject m_TitleObj;
    private GameObject m_DeckTabObj;
    private GameObject m_DeckListObj;
    private GuiProduct m_DeckListProduct;
    private GameObject m_TitleButton;
    private GameObject m_BackButton;
    private UILabel m_LabelTitle;
    private GuiCharaViewer m_CharaViewer;
    private bool m_CharaChanged;

    // 現在のカード情報
    private Ixrelin.Db.DbManager.JobCardInfo m_CurrentJobCard;

    // すべてのカードの予想される責任のあるステータスのObj
    public static readonly GuiCardThumbnailList.CardDisplayItem.StatusObj[] s_DeckNeedTypes = new [] {
        GuiCardThumbnailList.CardDisplayItem.StatusObj.Link,
        GuiCardThumbnailList.CardDisplayItem.StatusObj.Caution,
        GuiCardThumbnailList.CardDisplayItem.StatusObj.JobSeat,

        GuiCardThumbnailList.CardDisplayItem.StatusObj.UseElement,

        // メインデッキのステータス
        GuiCardThumbnailList.CardDisplayItem.StatusObj.AbilityLevel,
        GuiCardThumbnailList.CardDisplayItem.StatusObj.RangeIcon1,
        GuiCardThumbnailList.CardDisplayItem.StatusObj.RangeIcon2,
        GuiCardThumbnailList.CardDisplayItem.StatusObj.Seed1,
        GuiCardThumbnailList.CardDisplayItem.StatusObj.Seed2,
        GuiCardThumbnailList.CardDisplayItem.StatusObj.Seed3,
        GuiCardThumbnailList.CardDisplayItem.StatusObj.Expand,
        GuiCardThumbnailList.CardDisplayItem.StatusObj.Awake,
    };

    /// <summary>
    /// Index 0 is the job list window and index 1 the weapon list window, matching the order
    /// _InitFunc builds them in. _OnChangeEquipButtonClick sets the flag, and every later
    /// selection, decide and show or hide call goes to the window this property picks.
    /// </summary>
    private GuiSelectEquipmentWindow activeSelectEquipmentWindow { get { return m_SelectEquipmentWindow[m_bIsSelectEquipmentJob ? 0 : 1]; } }
    private GuiSelectEquipmentWindow[] m_SelectEquipmentWindow = new GuiSelectEquipmentWindow[2];
    private bool m_bIsSelectEquipmentJob = true;
    private UILabel[] m_LabelWeapons = new UILabel[2];

    /// <summary>
    /// Main status panel for the current slot. m_StatusInfoSetNext is filled by comparing against
    /// this panel to preview an equipment change, and m_StatusInfoSetSub shows the other deck of
    /// the main and sub pair; the sub panel stays null when the layout has no SubJob control.
    /// </summary>
    private StatusInfoSet m_StatusInfoSet;
    private StatusInfoSet m_StatusInfoSetSub;
    private GuiProduct m_StatusInfoSetSubProduct;
    private StatusInfoSet m_StatusInfoSetNext;
    private GuiProduct m_StatusInfoSetNextProduct;
    /// <summary>
    /// Before and after status panels in the card confirm window. Index 0 is filled from the slot
    /// in _OnCardDeckClickEvent before the card is replaced, and index 1 is compared against it in
    /// _ShowHideSelectCardConfirm once the database already holds the new card.
    /// </summary>
    private StatusInfoSet[] m_StatusInfoSetArray = new StatusInfoSet[2];
    /// <summary>
    /// Same before and after split as the status panels: index 0 is set from the slot before the
    /// change, and index 1 is set afterwards with index 0 as the comparison source so its counts
    /// are coloured up or down.
    /// </summary>
    private ColorStoneDisplayItem[] m_ColorStoneDisplayItems = new ColorStoneDisplayItem[2];

    private GuiCardDeckList m_DeckList;
    private float m_fInitTime;

    /// <summary>
    /// Filled from the clicked deck frame in _OnCardDeckClickEvent. The card kind is the frame
    /// index, 0 for the job card and 1 and above for support cards, which is why support slot
    /// writes in _OnSelectCardClickEvent subtract 1 from it.
    /// </summary>
    private GuiCardDeckList.Item m_SelectDeckItem;
    private GuiCardDeckList.CardKind m_SelectCardKind;
    private bool m_bSelectCard;

    private GuiCardDetailInfoMenu m_CardDetailInfo;
    /// <summary>
    /// The state to return to when the card detail preview closes. _OnSwitchCardDetail also reads
    /// it to choose whether the shared select window or the main layout is hidden behind the
    /// preview.
    /// </summary>
    private Status m_BeforeCardDetailInfoStatus;


    /// <summary>
    /// True shows the ability, colour stone and drop element panels in the confirm window; false
    /// shows the two status panels instead. _ShowHideSelectCardConfirm sets the starting view and
    /// __OnClickSwitchCardStatus flips it.
    /// </summary>
    private bool m_bIsActiveAbility = true;
    /// <summary>
    /// The card selection window is shared through GuiManager, so BeginMenu adds this screen's
    /// click and long press listeners to it and OnHide removes exactly those delegates again.
    /// </summary>
    private GuiSelectCardWindow selectCard { get { return Ixrelin.Gui.GuiManager.Instance.selectCard; } }

    //---------------------------------------------------------------------
    private bool m_bIsActiveAbilityFirstTime = true;
    private bool m_bIsActiveStatusFirstTime = true;
    //---------------------------------------------------------------------
    // カード決定ウィンドウの名前
    private UILabel[] m_CardChangeNames = new UILabel[2];
    private GameObject[] m_ChangeCardConfirmStatusButtonObjs = new GameObject[2];
    private GuiProduct m_MainLayoutProduct;
    private GameObject m_MainLayoutObj;
    private GuiCardThumbnailList.Item[] m_CardChangeItems = new GuiCardThumbnailList.Item[2];
    private GuiCardThumbnailList.ItemInfo[] m_CardChangeItemInfos = new GuiCardThumbnailList.ItemInfo[2];
    private GuiCardDeckList.g_CardDeckTitleLevel[] m_CardDeckTitleLevels = new GuiCardDeckList.g_CardDeckTitleLevel[2];
    private StatusInfo.DropElement[] m_CardChangeDropElements = new StatusInfo.DropElement[2];
    // コマンド
    // メインリストのクリックイベント
    private EventDelegate m_OnCardClick;
    private EventDelegate m_OnCardLongPress;
    /// <summary>
    /// The UIButtonMessage components attached to the shared window's OK and clear buttons in
    /// BeginMenu. They are kept so OnHide can destroy just the components this screen added,
    /// leaving the shared buttons otherwise as they were.
    /// </summary>
    private UIButtonMessage m_OnOKButtonClick;
    private UIButtonMessage m_OnClearButtonClick;
    /// <summary>
    /// Equipment record of the slot at the moment an equipment list opens. __OnEquipmentSelect
    /// compares its key with the chosen item to decide whether the preview panel shows, and
    /// __OnUpdateJobMedal temporarily equips it again to rebuild the baseline.
    /// </summary>
    private Ixrelin.DataSheet.HashedSheet.HashedRecord m_BeforeEquipment;
    // 上級職に変わっているかを判別するためのフラグ
    private bool m_isChangeToSeniorJob = false;
    private IEnumerator m_InitFunc;
    private GameObject m_JobChangeButton;
    private UILabel m_LabelJobName;
    private UILabel m_LabelJobCount;
    private GameObject m_WeaponChangeButton;
    private UILabel m_LabelWeaponName;
    private UILabel m_LabelWeaponCount;
    private GuiProduct m_LayoutSelectCardJobConfirmWindowProduct;
    private UILabel m_LabelSelectCardConfirmTitle;
    private GuiAbilityList.AbilityItem m_SelectCardAbility;
    private Ixrelin.Gui.ButtonSkin[] m_SelectCardConfirmWindowButtons = new Ixrelin.Gui.ButtonSkin[2];
    private Ixrelin.Gui.WindowSkin m_SelectCardConfirmWindowSkin;
    /// <summary>
    /// Each flag is set once its tutorial popup is created. OnCheckTutorial runs on every
    /// WaitSelect frame, so without these flags the popup would be requested again each frame while
    /// its conditions stay true.
    /// </summary>
    private bool m_bIsCreateJobChangeTutorial = false;
    private bool m_bIsCreateJobTutorial = false;
    private bool m_bIsCreateWeaponTutorial = false;
    private bool m_bIsPartyDeck = false;
    private GuiAutoAbilityWindow m_AutoAbilityWindow;
    private GuiAbilityWindow m_AbilityWindow;
    private GuiSkillSheetWindow m_SkillSheetWindow;
    private GuiProduct m_SkillSheetButtonProduct;
    private GameObject m_SkillSheetButtonObj;
    //---------------------------------------------------------------------
    // カードチュートリアル用.
    private bool m_bTutorialSelectCard = false;
    /// <summary>
    /// Local card indices the tutorial allows. It is only enforced while m_bTutorialSelectCard is
    /// set and the list holds at least one entry; an empty list lets any card through even in
    /// tutorial mode.
    /// </summary>
    private List<int> m_TutorialSelectCardList = new List<int>();
    private EventDelegate m_TutorialSelectCardEvent;
    private EventDelegate m_TutorialDeckDragEvent;
    private BoxCollider m_TutorialSelectCardConfirmOKCollider;
    public GuiCardDeckList deckList { get { return m_DeckList; } }
    public GuiSkillSheetWindow skillSheetWindow { get { return m_SkillSheetWindow; } }
    public Status status { get { return m_Status; } }
    /// <summary>
    /// Only WaitSelect counts as idle; every transition, selection and confirm state reports false.
    /// </summary>
    public bool IsIdle { get { return (m_Status == Status.WaitSelect); } }
    public bool IsEnd { get { return (m_Status == Status.End); } }
    public bool IsPartyDeck { get { return m_bIsPartyDeck; } }
    public bool TutorialSelectCard { get { return m_bTutorialSelectCard; } set { m_bTutorialSelectCard = value; } }
    public List<int> TutorialSelectCardList { get { return m_TutorialSelectCardList; } }
    public EventDelegate TutorialSelectCardEvent { get { return m_TutorialSelectCardEvent; } set { m_TutorialSelectCardEvent = value; } }
    public EventDelegate TutorialDeckDragEvent { get { return m_TutorialDeckDragEvent; } set { m_TutorialDeckDragEvent = value; } }
    /// <summary>
    /// The field is cleared before the event executes, so the callback fires at most once and any
    /// new event the callback stores is not wiped out afterwards.
    /// </summary>
    private void _TutorialSelectCardEventDelegate()
    {
        if (null != m_TutorialSelectCardEvent)
        {
            EventDelegate e = m_TutorialSelectCardEvent;
            m_TutorialSelectCardEvent = null;
            e.Execute();
        }
    }

    // カードのコリジョンを取得する
    public List<UnityEngine.GameObject> TutorialGetFreeCardFrame
    {
        get
        {
            // Reads frame 4 of the current deck item and returns both the card button's collider
            // and that frame's container collider for the tutorial to highlight.
            int idx = 4;
            // Looks up the deck list item for the deck index stored in the database; the result is
            // cast to GuiCardDeckList.Item and used directly, as in the other tutorial getters
            // below.
            GuiCardDeckList.Item item = (GuiCardDeckList.Item)m_DeckList.GetItemIndex(Ixrelin.Db.Api.GetCurrentCardDeck());
            BoxCollider col = item.m_Items[idx].CardDisplayItem.ButtonObj.GetComponent<BoxCollider>();
            return new List<GameObject>() { col.gameObject, item.GetContainerCollider(idx).gameObject };
        }
    }
    public BoxCollider TutorialGetSelectCardConfirmOK { get { return m_TutorialSelectCardConfirmOKCollider; } }

    // ジョブAPを見るボタンのコリジョンを取得
    public BoxCollider TutorialShowAbilityWindowButton
    {
        get
        {
            GuiCardDeckList.Item item = (GuiCardDeckList.Item)m_DeckList.GetItemIndex(Ixrelin.Db.Api.GetCurrentCardDeck());
            return item.GetButtonInfo(GuiCardDeckList.Item.ButtonKind.Ability).m_Col;
        }
    }
    /// <summary>
    /// Returns whether the ability window has finished its show or hide loop in the requested
    /// direction, letting the tutorial wait for the animation.
    /// </summary>
    public bool TutorialShowHideAbilityWindow(bool bIsShow) { return m_AbilityWindow.Cmp.IsShowHideLoopLayoutControl(bIsShow); }

    // ジョブAPウィンドウを閉じるボタンのコリジョンを取得
    public BoxCollider TutorialAbilityWindowCloseButton
    {
        get
        {
            return m_AbilityWindow.OKButton;
        }
    }
    // 種変更_ステータスボタンのコリジョンを取得
    public BoxCollider TutorialToggleSeedStatusButton
    {
        get
        {
            GuiCardDeckList.Item item = (GuiCardDeckList.Item)m_DeckList.GetItemIndex(Ixrelin.Db.Api.GetCurrentCardDeck());
            return item.GetSeedToggleStatusCollider();
        }
    }
    public List<UIWidget> TutorialCardFrames
    {
        get
        {
            List<UIWidget> list = new List<UIWidget>();
            GuiCardDeckList.Item item = (GuiCardDeckList.Item)m_DeckList.GetItemIndex(Ixrelin.Db.Api.GetCurrentCardDeck());
            // Collects frames 1 through 4 and skips frame 0, the frame _OnCardDeckClickEvent
            // treats as the job card, so only support card frames are returned.
            for (int idx = 0; idx < 4; ++idx)
            {
                list.Add(item.m_Items[idx + 1].CardDisplayItem.Frame);
            }
            return list;
        }
    }
    // レベル経験値のウィジェットを取得
    public List<UIWidget> TutorialDeckLevelList
    {
        get
        {
            List<UIWidget> list = new List<UIWidget>();
            GuiCardDeckList.Item item = (GuiCardDeckList.Item)m_DeckList.GetItemIndex(Ixrelin.Db.Api.GetCurrentCardDeck());
            // Order matters to the caller: the job name label first, then the deck level label,
            // then one label per card level.
            list.Add(item.GetLabelJobName());
            list.Add(item.GetLabelCardDeckLevel());
            list.AddRange(item.GetLabelCardLevels().ToArray());
            return list;
        }
    }
    // ステータスコンテナオブジェクト取得
    public GameObject TutorialStatusInfoSetObj
    {
        get
        {
            return m_StatusInfoSet.m_Obj;
        }
    }
    // スキルシート画面へのボタン
    public BoxCollider TutorialSkillSheetButtonObj
    {
        get
        {
            return m_SkillSheetButtonObj.GetComponent<BoxCollider>();
        }
    }

    // スキルシート/エレメントのウィジェットを取得する
    public UIWidget[] TutorialElementWidgets
    {
        get
        {
            return this.m_SkillSheetWindow.skillSheetElementInfoSet.TutorialElementWidgets;
        }
    }

    // ジョブチェンジウィンドウへの切り替えボタンのコリジョンを取得
    public BoxCollider TutorialShowJobChangeWindowButton
    {
        get
        {
            GuiCardDeckList.Item item = (GuiCardDeckList.Item)m_DeckList.GetItemIndex(Ixrelin.Db.Api.GetCurrentCardDeck());
            return item.GetButtonInfo(GuiCardDeckList.Item.ButtonKind.ToggleDeck).m_Col;
        }
    }

    // ジョブ変更ウィンドウへの切り替えボタンのコリジョンを取得
    public BoxCollider TutorialShowJobWindowButton
    {
        get
        {
            GuiCardDeckList.Item item = (GuiCardDeckList.Item)m_DeckList.GetItemIndex(Ixrelin.Db.Api.GetCurrentCardDeck());
            return item.GetButtonInfo(GuiCardDeckList.Item.ButtonKind.Job).m_Col;
        }
    }

    // 装備ウィンドウへの切り替えボタンのコリジョンを取得
    public BoxCollider TutorialShowWeaponWindowButton
    {
        get
        {
            GuiCardDeckList.Item item = (GuiCardDeckList.Item)m_DeckList.GetItemIndex(Ixrelin.Db.Api.GetCurrentCardDeck());
            return item.GetButtonInfo(GuiCardDeckList.Item.ButtonKind.Weapon).m_Col;
        }
    }
    
    // カラーストーンオブジェクトを取得
    public GameObject TutorialDeckColorStoneObj
    {
        get
        {
            GuiCardDeckList.Item item = (GuiCardDeckList.Item)m_DeckList.GetItemIndex(Ixrelin.Db.Api.GetCurrentCardDeck());
            return item.colorStoneObj;
        }
    }

    // デッキのオブジェクトを取得
    public GameObject TutorialDeckDragObj
    {
        get
        {
            GuiCardDeckList.Item item = (GuiCardDeckList.Item)m_DeckList.GetItemIndex(Ixrelin.Db.Api.GetCurrentCardDeck());
            return item.gameObject;
        }
    }
    // 指定位置のカードフレームのコリジョンを取得
    public BoxCollider TutorialDeckCardFrameCol(GuiCardDeckList.CardKind kind)
    {
        GuiCardDeckList.Item item = (GuiCardDeckList.Item)m_DeckList.GetItemIndex(Ixrelin.Db.Api.GetCurrentCardDeck());
        return item.m_Items[(int)kind].CardDisplayItem.ButtonObj.GetComponentInChildren<BoxCollider>();
    }
    // 指定位置のカードコンテナのコリジョンを取得
    public BoxCollider TutorialDeckCardContainerCol(GuiCardDeckList.CardKind kind)
    {
        GuiCardDeckList.Item item = (GuiCardDeckList.Item)m_DeckList.GetItemIndex(Ixrelin.Db.Api.GetCurrentCardDeck());
        return item.GetContainerCollider((int)kind);
    }

    // ジョブ情報のウィジェットを取得する
    public UIWidget[] TutorialStatusJobWidgets
    {
        get
        {
            List<UIWidget> list = new List<UIWidget>();
            // StatusInfoSet stores entry i for the child named Status(i+1), so entries 7 and 8 are
            // the widgets under Status8 and Status9 of the main panel.
            list.AddRange(m_StatusInfoSet.m_InfoArray[7].m_StatusInfo.m_Obj.GetComponentsInChildren<UIWidget>());
            list.AddRange(m_StatusInfoSet.m_InfoArray[8].m_StatusInfo.m_Obj.GetComponentsInChildren<UIWidget>());
            return list.ToArray();
        }
    }

    // アクティブのデッキを取得
    public GuiCardDeckList.Item TutorialDeckItem
    {
        get
        {
            GuiCardDeckList.Item item = (GuiCardDeckList.Item)m_DeckList.GetItemIndex(Ixrelin.Db.Api.GetCurrentCardDeck());
            return item;
        }
    }

    /// <summary>
    /// The creation options are stored before base.Init runs, and focus is enabled only after base
    /// initialisation has finished.
    /// </summary>
    public override void Init(Ixrelin.Gui.Api.CreateInstanceArg arg)
    {
        CreateInstanceArg param = (CreateInstanceArg)arg;
        m_Param = param.m_Param;

        base.Init(arg);
        m_bIsCanFocus = true;
    }
	/// <summary>
	/// The skip flag is set before the base start runs, so the base start already sees it.
	/// </summary>
	protected override void OnStartProduct()
    {
        m_bIsSkipShowAction = true;
		base.OnStartProduct();
	}

    protected override void OnDestroyProduct()
    {
        base.OnDestroyProduct();
    }
    /// <summary>
    /// The state name and message are only built when the GUI manager reports TTY output for the
    /// string; otherwise an empty string is passed to the stopwatch print.
    /// </summary>
    public void _PrintStopWatch(string str = null)
    {
        Ixrelin.Gui.GuiManager.Instance.PrintStopWatch(Ixrelin.Gui.GuiManager.Instance.IsTTY(str)?"CardDeckTime: " + m_Status.ToString() + ": " + str:string.Empty);
    }
    //--------------------------------------------
    private void OnCheckTutorial()
    {
        // 通常チュートリアル状態では実行しない
        if(Ixrelin.Db.Api.IsTutorial() || Ixrelin.Gui.Api.IsTutorial()) { return; }
        // ジョブビュー以外の場合には、実行しない
        if (GuiCardDeckList.GetDeckKind() != GuiCardDeckList.DeckKind.Main) { return; }
        // 武器チュートリアル
        if (Ixrelin.Db.Api.IsTutorialWeapon())
        {
            // The weapon tutorial opens only when its confirm flag is set and the current job
            // card's group, cast to JOB_TYPE, has at least one new weapon. The checks above
            // already returned during the normal tutorial and when the deck kind is not Main.
            if (Ixrelin.Db.Api.IsWeaponConfirm())
            {
                if (0 < Ixrelin.Db.Api.GetWeaponNewCount((Ixrelin.Db.Api.JOB_TYPE)Ixrelin.Db.Api.GetCurrentJobCardInfo().getJobCard().GetGroup()))
                {
                    if (!m_bIsCreateWeaponTutorial)
                    {
                        // These static mode flags pick which of the three tutorials the popup
                        // shows; each block writes both of them just before creating the
                        // singleton.
                        GuiNewJobWeaponTutorial.IsJobChangeMode = false;
                        GuiNewJobWeaponTutorial.IsJobMode = false;
                        Ixrelin.Gui.Api.GuiHandle tutorialMenu = Ixrelin.Gui.Util.CreateSingleton<GuiNewJobWeaponTutorial>(Ixrelin.Gui.GuiManager.ResourcePack.ResidentPack, Ixrelin.Gui.GuiManager.ResidentResource.g_DummyControl.ToString(), Ixrelin.Gui.Constants.SortId.MessageBox);
                        this.m_bIsCreateWeaponTutorial = true;
                    }
                }
            }
        }
        // ジョブチュートリアル
        if (Ixrelin.Db.Api.IsTutorialJob())
        {
            // The job tutorial counts new jobs for the current card deck index rather than for the
            // job card group used by the weapon check.
            if (Ixrelin.Db.Api.IsJobConfirm())
            {
                if (0 < Ixrelin.Db.Api.GetJobNewCount(Ixrelin.Db.Api.GetCurrentCardDeck()))
                {
                    if (!m_bIsCreateJobTutorial)
                    {
                        GuiNewJobWeaponTutorial.IsJobChangeMode = false;
                        GuiNewJobWeaponTutorial.IsJobMode = true;
                        Ixrelin.Gui.Api.GuiHandle tutorialMenu = Ixrelin.Gui.Util.CreateSingleton<GuiNewJobWeaponTutorial>(Ixrelin.Gui.GuiManager.ResourcePack.ResidentPack, Ixrelin.Gui.GuiManager.ResidentResource.g_DummyControl.ToString(), Ixrelin.Gui.Constants.SortId.MessageBox);
                        this.m_bIsCreateJobTutorial = true;
                    }
                }
            }
        }
        // 転職チュートリアル
        if (Ixrelin.Db.Api.IsTutorialJobChange())
        {
            // The job change tutorial needs no new-item count, only the confirm flag and
            // IsEnableJobChange. All three blocks are checked independently, so one call can reach
            // more than one of them.
            if (Ixrelin.Db.Api.IsJobChangeConfirm())
            {
                if (Ixrelin.Db.Api.IsEnableJobChange())
                {
                    if (!m_bIsCreateJobChangeTutorial)
                    {
                        GuiNewJobWeaponTutorial.IsJobChangeMode = true;
                        GuiNewJobWeaponTutorial.IsJobMode = false;
                        Ixrelin.Gui.Api.GuiHandle tutorialMenu = Ixrelin.Gui.Util.CreateSingleton<GuiNewJobWeaponTutorial>(Ixrelin.Gui.GuiManager.ResourcePack.ResidentPack, Ixrelin.Gui.GuiManager.ResidentResource.g_DummyControl.ToString(), Ixrelin.Gui.Constants.SortId.MessageBox);
                        this.m_bIsCreateJobChangeTutorial = true;
                    }
                }
            }
        }
    }
    /// <summary>
    /// Coroutine stepped one MoveNext per frame by the InitIdle state. It builds the main layout,
    /// status panels, deck list, equipment, ability and card confirm windows in a fixed order.
    /// Whenever s_InitTimer.IsStep returns true for a step label it yields one frame and restarts
    /// the timer, spreading the work across frames.
    /// </summary>
    private IEnumerator _InitFunc()
    {
        Ixrelin.Gui.Util.ConsoleLogSeparator();
        Ixrelin.Gui.Util.ConsoleLog(MainLoop.IsTTY()?"GuiCardDeck._InitFunc() Begin":string.Empty);
        Ixrelin.Gui.Util.ConsoleLogSeparator();
        Ixrelin.Gui.Util.s_InitTimer.Start();
        
        // Layout control 0 of this product holds the screen title label that BeginMenu fills.
        m_TitleObj = GetLayoutControl(0);
        m_LabelTitle = Ixrelin.Gui.Util.GetComponent<UILabel>(m_TitleObj
            , "Label_Title");
        // The main layout is created as a child control, and its product handles the show and hide
        // of the whole editing screen.
        m_MainLayoutObj = base.CreateControl(Ixrelin.Gui.GuiManager.ResourcePack.ResidentPack, Ixrelin.Gui.GuiManager.ResidentResource.g_LayoutCardDeck, null,
            new GuiProduct.CreateControlInstanceArg(
                gameObject,
                0
                ));
        m_MainLayoutProduct = m_MainLayoutObj.GetComponent<GuiProduct>();
        m_MainLayoutProduct.SkipShowAction = true;
        m_MainLayoutProduct.SetupShowHideLayoutControl(true, 0.25f, 0.25f);
        if (Ixrelin.Gui.Util.s_InitTimer.IsStep("GuiCardDeck 1"))
        {
            yield return null;
            Ixrelin.Gui.Util.s_InitTimer.Start();
        }
        {
            // Unique control 7 becomes the main status panel, which the tutorial getters and
            // _UpdateDeckStatus read.
            int idxUnique = 7;
            GameObject m_Status = m_MainLayoutProduct.GetLayoutControl(GuiLayoutControl.GetUniqueName(idxUnique));
            m_StatusInfoSet = new StatusInfoSet(m_Status);
        }
        {
            // Unique control 5 becomes the preview panel. Its product is fetched through the
            // integer overload so _ShowHideJobSelect can show and hide it.
            int idxUnique = 5;
            GameObject m_CurrentStatus = m_MainLayoutProduct.GetLayoutControl(GuiLayoutControl.GetUniqueName(idxUnique));
            m_StatusInfoSetNext = new StatusInfoSet(m_CurrentStatus);
            m_StatusInfoSetNextProduct = m_MainLayoutProduct.GetLayoutControl(idxUnique).GetComponent<GuiProduct>();
        }
        {
            // The SubJob control is optional; when it is missing, m_StatusInfoSetSub stays null
            // and _UpdateDeckStatus skips the sub panel.
            GameObject m_SubJobObj = m_MainLayoutProduct.GetLayoutControl("SubJob");
            if (m_SubJobObj)
            {
                m_StatusInfoSetSub = new StatusInfoSet(m_SubJobObj);
                m_StatusInfoSetSubProduct = m_SubJobObj.GetComponent<GuiProduct>();
            }
        }
        {
            GameObject m_ChangeButtonObj = m_MainLayoutProduct.GetLayoutControl("ChangeButton");
            if (m_ChangeButtonObj)
            {
                Ixrelin.Gui.Util.SetActive(m_ChangeButtonObj, false);
            }
        }
        if (Ixrelin.Gui.Util.s_InitTimer.IsStep("GuiCardDeck 2"))
        {
            yield return null;
            Ixrelin.Gui.Util.s_InitTimer.Start();
        }
        // カードデッキ
        {
            // The deck list component is added at runtime to unique control 1. Its _Create
            // coroutine is drained by yielding once per MoveNext, so this coroutine stays one
            // frame per step.
            GameObject m_ListObj = m_MainLayoutProduct.GetLayoutControl(GuiLayoutControl.GetUniqueName(1));
            if (m_ListObj)
            {
                m_DeckListObj = m_ListObj;
                m_DeckListProduct = m_ListObj.GetComponent<GuiProduct>();
                m_DeckList = m_ListObj.AddComponent<GuiCardDeckList>();

                var initList = m_DeckList._Create(Ixrelin.Gui.Api.GetResource(Ixrelin.Gui.GuiManager.ResourcePack.ResidentPack, Ixrelin.Gui.GuiManager.ResidentResource.g_LayoutCardDeckWindow.ToString()));
                while (initList.MoveNext()) { yield return null; }

                // Handlers are registered only after _Create has finished. Each one routes a deck
                // list event into this screen's state checks.
                m_DeckList.m_OnClickButton.Add(new EventDelegate(__OnCardDeckClick));
                m_DeckList.m_OnLongPressItem.Add(new EventDelegate(__OnCardDeckLongPress));
                m_DeckList.m_OnChangeCurrentItem.Add(new EventDelegate(__OnCardDeckChangeCurrentItem));

                m_DeckList.m_OnClickJobButton.Add(new EventDelegate(__OnJobButtonClick));
                m_DeckList.m_OnClickWeaponButton.Add(new EventDelegate(__OnWeaponButtonClick));
                m_DeckList.m_OnClickAutoAbilityButton.Add(new EventDelegate(__OnShowAutoAbilityWindow));
                m_DeckList.m_OnClickAbilityButton.Add(new EventDelegate(__OnShowAbilityWindow));
                m_DeckList.m_OnClickSelectCardGroup.Add(new EventDelegate(__OnClickSelectCardDeckGroup));
                m_DeckList.m_OnClickDeckToggle.Add(new EventDelegate(__OnClickDeckToggle));
                m_DeckList.m_OnClickCardDeckSwap.Add(new EventDelegate(__OnClickCardDeckSwap));
                // Passes s_DeckNeedTypes to the deck list's DeleteStatus before the list is first
                // rebuilt.
                m_DeckList.DeleteStatus(s_DeckNeedTypes);

                // In trial mode card dragging is turned off here and never turned on again by this
                // method.
                if (Ixrelin.App.Api.IsTrialMode())
                { // TRIAL:  カードデッキをドラッグできない
                    m_DeckList.EnableDragCard = false;
                }
            }
        }
        if (Ixrelin.Gui.Util.s_InitTimer.IsStep("GuiCardDeck 3"))
        {
            yield return null;
            Ixrelin.Gui.Util.s_InitTimer.Start();
        }
        // スキルシート
        {
            GameObject skillSeatObj = m_MainLayoutProduct.GetLayoutControl("skillseat");
            if (skillSeatObj)
            {
                m_SkillSheetButtonProduct = skillSeatObj.GetComponent<GuiProduct>();
                m_SkillSheetButtonObj = Ixrelin.Gui.Util.SetUpButton(skillSeatObj, gameObject, "__OnSkillSeatClick", "$jobcard_001", "Button");

                // The skill sheet button is built in every mode but only activated outside trial
                // mode.
                Ixrelin.Gui.Util.SetActive(skillSeatObj, !Ixrelin.App.Api.IsTrialMode()); // TRIAL:  スキルシートボタン
            }
        }
        {
            GameObject m_Label = m_MainLayoutProduct.GetLayoutControl(GuiLayoutControl.GetUniqueName(4));
            Ixrelin.Gui.Util.SetActive(m_Label, false);
        }
        {
            GameObject m_Sex = m_MainLayoutProduct.GetLayoutControl(GuiLayoutControl.GetUniqueName(-1));
            Ixrelin.Gui.Util.SetActive(m_Sex, false);
        }
        if (Ixrelin.Gui.Util.s_InitTimer.IsStep("GuiCardDeck 4"))
        {
            yield return null;
            Ixrelin.Gui.Util.s_InitTimer.Start();
        }
        // ウィンドウ
        for (int i = 0; i < m_SelectEquipmentWindow.Length; ++i)
        {
            bool bIsJob = (0 == i);
            m_SelectEquipmentWindow[i] = GuiSelectEquipmentWindow.Create(this, bIsJob ? GuiEquipmentList.Kind.Job : GuiEquipmentList.Kind.Weapon);
            var initFunc = m_SelectEquipmentWindow[i]._InitFunc();
            while (initFunc.MoveNext()) { yield return null; }
            m_SelectEquipmentWindow[i].m_SelectEvent.Add(new EventDelegate(__OnEquipmentSelect));
            m_SelectEquipmentWindow[i].m_DecideEvent.Add(new EventDelegate(__OnEquipButtonClick));
            if (bIsJob) {
                m_SelectEquipmentWindow[i].m_JobMedalToggleEvent.Add(new EventDelegate(__OnUpdateJobMedal));
            }
        }
        m_AutoAbilityWindow = GuiAutoAbilityWindow.Create(this);
        {
            var initFunc = m_AutoAbilityWindow._InitFunc();
            while (initFunc.MoveNext()) { yield return null; }
        }
        m_AbilityWindow = GuiAbilityWindow.Create(this);
        {
            var initFunc = m_AbilityWindow._InitFunc();
            while (initFunc.MoveNext()) { yield return null; }
        }
        if (Ixrelin.Gui.Util.s_InitTimer.IsStep("GuiCardDeck 5"))
        {
            yield return null;
            Ixrelin.Gui.Util.s_InitTimer.Start();
        }
        // The skill sheet window is not built here; it is taken from the GuiSkillSheetMenu product
        // registered with the GUI manager.
        m_SkillSheetWindow = Ixrelin.Gui.GuiManager.Instance.GetProduct<GuiSkillSheetMenu>().skillSheetWindow;
        {
            // Builds the card confirm window, sorts it above the main layout and gives it its own
            // UIPanel a fixed depth above the field menu panel. It is set up hidden and
            // deactivates itself when hidden.
            GameObject root = base.CreateControl(Ixrelin.Gui.GuiManager.ResourcePack.ResidentPack, Ixrelin.Gui.GuiManager.ResidentResource.g_LayoutCardDeckSelectWindow, null,
                new GuiProduct.CreateControlInstanceArg(
                    gameObject,
                    0
                    ));
            if (root)
            {
                Ixrelin.Gui.Api.SetupSort(root, 20);
                GuiProduct cmp = root.GetComponent<GuiProduct>();
                cmp.HideLayoutAutoDeActive = true;
                cmp.SetupShowHideLayoutControl(false, 0.25f, 0.25f);
                m_LayoutSelectCardJobConfirmWindowProduct = cmp;
                UIPanel panel = root.AddComponent<UIPanel>();
                panel.depth = Ixrelin.Gui.GuiManager.Instance.GetPanelDepth(Ixrelin.Gui.Constants.PanelKind.FieldMenu) + 10;
                {
                    GameObject go = cmp.GetLayoutControl("window");
                    m_SelectCardConfirmWindowSkin = new Ixrelin.Gui.WindowSkin(go);
                    Ixrelin.Gui.Api.SetupSort(go, -10);
                    m_LabelSelectCardConfirmTitle = Ixrelin.Gui.Util.GetComponent<UILabel>(go, "Label_header", true);
                }
                {
                    // The back background gets a collision mask, so input behind the confirm
                    // window does not reach the deck screen while it is open.
                    GameObject go = cmp.GetLayoutControl("BackBg");
                    Ixrelin.Gui.Api.SetupSort(go, -15);
                    // MainMenu戻るマスクボタンを作成
                    Ixrelin.Gui.GuiManager.Instance.CreateCollisionMask(go, false);
                }
                {
                    // ElementalInventry2 becomes index 0, the before view, and ElementalInventry
                    // becomes index 1, the after view. Each one is built only if its control
                    // exists.
                    GameObject go = cmp.GetLayoutControl("ElementalInventry2");
                    if (go)
                    {
                        m_ColorStoneDisplayItems[0] = new ColorStoneDisplayItem(go);
                    }
                }
                {
                    GameObject go = cmp.GetLayoutControl("ElementalInventry");
                    if(go)
                    {
                        m_ColorStoneDisplayItems[1] = new ColorStoneDisplayItem(go);
                    }
                }
                {
                    GameObject go = cmp.GetLayoutControl("Ablity");
                    m_SelectCardAbility = new GuiAbilityList.AbilityItem(go);    // アビリティ
                }
                // ステータス
                {
                    GameObject go = cmp.GetLayoutControl("Status1");
                    if (go)
                    {
                        m_StatusInfoSetArray[0] = new StatusInfoSet(go);
                        // Tween duration 0 makes the alpha fade of each status panel finish at
                        // once when PlayAction restarts it.
                        go.GetComponent<TweenAlpha>().duration = 0;
                    }
                }
                {
                    GameObject go = cmp.GetLayoutControl("Status2");
                    if (go)
                    {
                        m_StatusInfoSetArray[1] = new StatusInfoSet(go);
                        go.GetComponent<TweenAlpha>().duration = 0;
                    }
                }
                {
                    GameObject m_Title = cmp.GetLayoutControl("Title");
                    Ixrelin.Gui.Util.SetActive(m_Title, false);
                }
                {
                    GameObject m_Arrow = cmp.GetLayoutControl("StatusArrow");
                    Ixrelin.Gui.Util.SetActive(m_Arrow, false);
                }
                {
                    GameObject m_BoxLine = cmp.GetLayoutControl("BoxLine");
                    UISprite m_SlicedSprite_diff = Ixrelin.Gui.Util.GetComponent<UISprite>(m_BoxLine, "SlicedSprite_diff", true);
                    UISprite m_Sprite_Line = Ixrelin.Gui.Util.GetComponent<UISprite>(m_BoxLine, "Sprite_Line", true);
                }
                // カードレベル
                {
                    GameObject m_Level = cmp.GetLayoutControl("CardTitleLeft");
                    m_CardDeckTitleLevels[0] = new GuiCardDeckList.g_CardDeckTitleLevel(m_Level);
                }
                {
                    GameObject m_Level = cmp.GetLayoutControl("CardTitleRight");
                    m_CardDeckTitleLevels[1] = new GuiCardDeckList.g_CardDeckTitleLevel(m_Level);
                }
                // 交換するカードを選択する
                {
                    GameObject go = cmp.GetLayoutControl("Frame_Left");
                    // Builds the two thumbnail frames of the confirm window, left for the old card
                    // and right for the new one. Both have their status objects created and roles
                    // enabled before _SetChangeCardInfo fills them.
                    m_CardChangeItemInfos[0] = new GuiCardThumbnailList.ItemInfo();
                    m_CardChangeItems[0] = new GuiCardThumbnailList.Item(0);
                    m_CardChangeItems[0].Create(go, go);
                    m_CardChangeItems[0].CardDisplayItem.CreateStatus();
                    m_CardChangeItems[0].CardDisplayItem.IsEnableRole = true;
                }
                {
                    GameObject go = cmp.GetLayoutControl("Frame_Right");
                    m_CardChangeItemInfos[1] = new GuiCardThumbnailList.ItemInfo();
                    m_CardChangeItems[1] = new GuiCardThumbnailList.Item(0);
                    m_CardChangeItems[1].Create(go, go);
                    m_CardChangeItems[1].CardDisplayItem.CreateStatus();
                    m_CardChangeItems[1].CardDisplayItem.IsEnableRole = true;
                }
                {
                    GameObject go = cmp.GetLayoutControl("Arrow1");
                }
                {
                    GameObject go = cmp.GetLayoutControl("Arrow2");
                }
                {
                    GameObject m_Change_Card_1 = cmp.GetLayoutControl("CardNameLeft");
                    UILabel m_Label_Select = Ixrelin.Gui.Util.GetComponent<UILabel>(m_Change_Card_1, "Label_Select", true);
                    m_CardChangeNames[0] = m_Label_Select;
                }
                {
                    GameObject m_Change_Card_2 = cmp.GetLayoutControl("CardNameRight");
                    UILabel m_Label_Select = Ixrelin.Gui.Util.GetComponent<UILabel>(m_Change_Card_2, "Label_Select", true);
                    m_CardChangeNames[1] = m_Label_Select;
                }
                // Both card name labels get a fixed width of 400 once they have been found.
                for(int idx = 0; idx < m_CardChangeNames.Length; ++idx)
                {
                    m_CardChangeNames[idx].width = 400;
                }
                {
                    GameObject go = cmp.GetLayoutControl("ElementLeft");
                    m_CardChangeDropElements[0] = new StatusInfo.DropElement(go);
                }
                {
                    GameObject go = cmp.GetLayoutControl("ElementRight");
                    m_CardChangeDropElements[1] = new StatusInfo.DropElement(go);
                }
                // ステータス表示切り替えボタン
                {
                    // The On and Off children of the option button call the same handler.
                    // _OnSwitchCardStatus later keeps one of them active, so the visible child
                    // shows the current view.
                    GameObject go = cmp.GetLayoutControl("OptionButton");

                    GameObject m_On = Ixrelin.Gui.Util.FindAllChildrenGameObject(go, "On", true);
                    m_ChangeCardConfirmStatusButtonObjs[0] = m_On;
                    Ixrelin.Gui.Util.SetUpButton(m_On
                        , gameObject
                        , "__OnClickSwitchCardStatus"
                        , string.Empty
                        , "Button"
                        );

                    GameObject m_Off = Ixrelin.Gui.Util.FindAllChildrenGameObject(go, "Off", true);
                    m_ChangeCardConfirmStatusButtonObjs[1] = m_Off;
                    Ixrelin.Gui.Util.SetActive(m_Off, true);
                    Ixrelin.Gui.Util.SetUpButton(m_Off
                        , gameObject
                        , "__OnClickSwitchCardStatus"
                        , string.Empty
                        , "Button"
                        );

                    // 設定初期状態
                    m_bIsActiveAbility = true;
                }
                //-------------------------------
                {
                    // The OK button's collider is kept so the card tutorial can point at it
                    // through TutorialGetSelectCardConfirmOK.
                    GameObject go = cmp.GetLayoutControl("Button1");   // 決定ボタン
                    if(go)
                    {
                        go = Ixrelin.Gui.Util.SetUpButton(go
                        ,gameObject
                        ,"__OnSelectCardOKButtonClick"
                        ,"$sys_answer_01"
                        ,"Button"
                        );

                        m_TutorialSelectCardConfirmOKCollider = go.GetComponentInChildren<BoxCollider>();
                        m_SelectCardConfirmWindowButtons[0] = new Ixrelin.Gui.ButtonSkin(go, true);
                    }
                }
                {
                    GameObject go = cmp.GetLayoutControl("Button2");   // 閉じるボタン
                    if (go)
                    {
                        go = Ixrelin.Gui.Util.SetUpButton(go
                        , gameObject
                        , "__OnSelectCardCancelButtonClick"
                        , "$sys_cancel"
                        , "Button"
                        );
                        m_SelectCardConfirmWindowButtons[1] = new Ixrelin.Gui.ButtonSkin(go, true);
                    }
                }
            }
        }
        Ixrelin.Gui.Util.ConsoleLogSeparator();
        Ixrelin.Gui.Util.ConsoleLog(MainLoop.IsTTY()?"GuiCardDeck._InitFunc() End":string.Empty);
        Ixrelin.Gui.Util.ConsoleLogSeparator();
    }
    /// <summary>
    /// Runs once per frame after the base update. Each case either returns early while its wait
    /// condition fails or sets the next state, so each frame advances at most one step of a flow.
    /// </summary>
    protected override void OnUpdateProduct()
    {
        base.OnUpdateProduct();
        switch (m_Status)
        {
            case Status.Init:
                {
                    // Creating the coroutine runs none of its body; the first MoveNext happens in
                    // InitIdle on a later frame.
                    m_InitFunc = _InitFunc();
                    m_Status = Status.InitIdle;
                }
                break;
            case Status.InitIdle:
                {
                    // Because of the return inside the loop this acts as an if: each frame
                    // advances the coroutine one step and leaves while more steps remain, and the
                    // code below runs only after the coroutine has ended.
                    while (m_InitFunc.MoveNext()) { return; }
                    if (m_Param.m_bIsStartHide)
                    {
                        Hide();
                    }
                    else
                    {
                        m_Status = Status.BeginMenu;
                    }
                }
                break;
            // Waits for the character viewer created in the BeginMenu state, then hides the
            // equipment windows, the confirm window and both ability windows immediately so the
            // first show starts from a known state.
            case Status.WaitBuildList:
                {
                    if (!m_CharaViewer.IsCreated()) { return; }
                    m_CardDetailInfo = Ixrelin.Gui.GuiManager.Instance.cardDetail;
                    m_SelectEquipmentWindow[0].Cmp.ShowHideLayoutControl(false, false);
                    m_SelectEquipmentWindow[1].Cmp.ShowHideLayoutControl(false, false);
                    m_LayoutSelectCardJobConfirmWindowProduct.ShowHideLayoutControl(false, false);
                    m_AutoAbilityWindow.ShowHide(false, false);
                    m_AbilityWindow.ShowHide(false, false);
                    m_Status = Status.WaitShow;
                }
                break;
            // Waits until the main layout has finished showing and the active equipment window and
            // confirm window have finished hiding. It then rebuilds the list at the stored current
            // deck and, in party mode, switches the list to the party deck.
            case Status.WaitShow:
                {
                    if (!m_MainLayoutProduct.IsShowHideLoopLayoutControl(true)) { return; }
                    if (!activeSelectEquipmentWindow.Cmp.IsShowHideLoopLayoutControl(false)) { return; }
                    if (!m_LayoutSelectCardJobConfirmWindowProduct.IsShowHideLoopLayoutControl(false)) { return; }
                    {
                        _PrintStopWatch();
                        Ixrelin.Gui.Util.SetActive(m_StatusInfoSetNextProduct.gameObject, false);
                        m_DeckList.ReBuild(true);
                        m_DeckList.SetActiveIndex(Ixrelin.Db.Api.GetCurrentCardDeck());
                        _UpdateDeckStatus();
                        Ixrelin.Gui.Util.RefreshActive(m_DeckList.gameObject);
                        if (m_bIsPartyDeck)
                        {
                            _PartyDeckToggle();
                        }
                        _PrintStopWatch("wait show");
                        m_Status = Status.WaitLoadResource;
                    }
                }
                break;
            // Polls every frame until the shared card manager reports its resources loaded; the
            // menu switch is only finished after that.
            case Status.WaitLoadResource:
                {
                    if(!Ixrelin.Gui.GuiManager.Instance.cardManager.IsLoaded())
                    {
                        return;
                    }
                    // 遷移演出が終了していないため、SyncSwitchLayoutBegin()は不可
                    // Hideする際はShow演出の完了をおこない、メニュー画面の切り替え演出は実行しない
                    Ixrelin.Gui.GuiManager.Instance.SetNextMenuFinish();
                    m_Status = Status.SetBgActive;
                }
                break;
            case Status.SetBgActive:
                {
                    m_CharaViewer.SetBgActive();
                    m_Status = Status.WaitSelect;
                }
                break;
            // The idle state runs the tutorial check each frame and deactivates the preview panel
            // once its hide, started by _ShowHideJobSelect(false), has finished.
            case Status.WaitSelect:
                {
                    OnCheckTutorial();
                    if (m_StatusInfoSetNextProduct.gameObject.activeInHierarchy)
                    {
                        if (m_StatusInfoSetNextProduct.IsHideLoop)
                        {
                            Ixrelin.Gui.Util.SetActive(m_StatusInfoSetNextProduct.gameObject, false);
                        }
                    }
                }
                break;
            case Status.WaitShowSelectCard:
                {
                    if (selectCard.IsShowHideLoopLayoutControl(true))
                    {
                        m_Status = Status.WaitSelectCard;
                    }
                }
                break;
            case Status.WaitHideSelectCard:
                {
                    if (selectCard.IsShowHideLoopLayoutControl(false))
                    {
                        m_Status = Status.WaitSelect;
                    }
                }
                break;
            // Waits for this product's own hide loop. Network sync and party rebuild commands are
            // queued only when the database reports the deck needs syncing or resources need
            // refreshing; both assignments go to m_TaskId, which WaitUnLoadResource then polls.
            case Status.WaitHide:
                {
                    if (!IsHideLoop) { return; }
                    if (Ixrelin.Db.Api.IsNeedSyncCardDeck() || Ixrelin.Db.Api.IsRefreshResource())
                    {
                        m_TaskId = Ixrelin.App.Api.AddMainAsyncCommand(Ixrelin.Network.NetworkManager.execCommandCoordinate, "CardDeck");
                        m_TaskId = Ixrelin.App.Api.AddMainAsyncCommand(Ixrelin.Db.DbPartyManager.rebulidPlayer, null);
                    }
                    m_Status = Status.WaitUnLoadResource;
                }
                break;
            case Status.WaitUnLoadResource:
                {
                    // The character viewer is only deleted after the queued task is no longer
                    // reported as existing.
                    if (_IsExistTaskId(ref m_TaskId)) { return; }
                    if (m_CharaViewer != null)
                    {
                        m_CharaViewer.Delete();
                    }
                    m_Status = Status.WaitUpdateCommand;
                }
                break;
            // Waits for the viewer to unload before destroying it. If _CheckNetworkConnection
            // returns false the state stays here and the check repeats next frame; End is reached
            // only after it returns true.
            case Status.WaitUpdateCommand:
                {
                    if (m_CharaViewer != null)
                    {
                        if (!m_CharaViewer.IsUnLoaded()) { return; }
                        GuiCharaViewer.Destroy(ref m_CharaViewer);
                    }
                    if (_CheckNetworkConnection())
                    {
                        _SleepProduct();
                        m_Status = Status.End;
                    }
                }
                break;
            case Status.WaitShowSelectCardGroup:
                {
                    if (!selectCard.IsShowHideLoopLayoutControl(true)) { return; }
                    m_Status = Status.WaitSelectCardGroup;
                }
                break;
            case Status.WaitHideSelectCardGroup:
                {
                    if (!selectCard.IsShowHideLoopLayoutControl(false)) { return; }
                    selectCard.ClearCardSelect();
                    m_Status = Status.WaitSelect;
                }
                break;
            // Waits for the card detail resources, then hides whatever screen sits behind the
            // preview, chosen by the state saved in _BeginShowCardDetail.
            case Status.WaitCardPreviewBegin:
                {
                    if (!m_CardDetailInfo.IsLoadResource()){ return;}
                    _OnSwitchCardDetail(true);
                    m_Status = Status.WaitCardPreviewEnd;
                }
                break;
            // Returns to the saved state once the detail has unloaded. The select screens rely on
            // the main menu back button, so for those states it is shown again.
            case Status.WaitCardPreviewEnd:
                {
                    if (!m_CardDetailInfo.IsUnLoadResource()) {return;}
                    _OnSwitchCardDetail(false);
                    m_Status = m_BeforeCardDetailInfoStatus;
                    switch (m_Status)
                    {
                        case Status.WaitSelectCard:
                        case Status.WaitSelectCardGroup:
                            Ixrelin.Gui.GuiManager.Instance.MainMenuShowHideBackButton(true);
                            break;
                    }
                }
                break;
            // Stays here until the auto ability window reports it is finished, whether it was
            // closed by its OK button or by the Android back key.
            case Status.WaitSelectAutoAbility:
                {
                    if (m_AutoAbilityWindow.IsFinish())
                    {
                        m_Status = Status.WaitSelect;
                    }
                }
                break;
            case Status.WaitSelectAbility:
                {
                    if (m_AbilityWindow.IsFinish())
                    {
                        m_Status = Status.WaitSelect;
                    }
                }
                break;
            // Shows the skill sheet for m_CurrentJobCard, then waits for its show loop before
            // activating the list tab.
            case Status.ToSkillFlow:
                {
                    _ShowHideSkillSheetWindow(true);
                    m_Status = Status.WaitSkillShow;
                }
                break;
            case Status.WaitSkillShow:
                {
                    if (!m_SkillSheetWindow.Cmp.IsShowHideLoopLayoutControl(true)) { return; }
                    m_SkillSheetWindow.skillSheetList.SetActiveTab();
                    m_Status = Status.WaitSkillSelect;
                }
                break;
            // Nothing advances from here; OnBackButtonClick moves to ToMainFlow once the skill
            // window itself is idle.
            case Status.WaitSkillSelect:
                {
                    if (_CheckNetworkConnection())
                    {

                    }
                }
                break;
            case Status.ToMainFlow:
                {
                    _ShowHideSkillSheetWindow(false);
                    m_Status = Status.WaitMainShow;
                }
                break;
            case Status.WaitMainShow:
                {
                    if (!m_SkillSheetWindow.Cmp.IsShowHideLoopLayoutControl(false)) { return; }
                    m_Status = Status.WaitSelect;
                }
                break;
            case Status.WaitShowSelectCardJobConfirm:
                {
                    if (!m_LayoutSelectCardJobConfirmWindowProduct.IsShowHideLoopLayoutControl(true)) { return; }
                    m_Status = Status.WaitSelectCardJobConfirm;
                }
                break;
            // While the confirm window is open both thumbnail displays are updated every frame.
            case Status.WaitSelectCardJobConfirm:
                {
                    m_CardChangeItems[0].CardDisplayItem.OnUpdate();
                    m_CardChangeItems[1].CardDisplayItem.OnUpdate();
                }
                break;
            // m_CharaChanged records that at least one frame waited for the character load, and
            // only then is the idle action replayed. The state advances only once the player's
            // menu actor and the MenuActor at actors[2] are found; otherwise it polls again next
            // frame.
            case Status.WaitSelectCardJobLoadChara:
                {
                    if (!m_CharaViewer.IsCharaLoaded())
                    {
                        m_CharaChanged = true;
                        return;
                    }
                    // メニュー待機アニメーションに変更
                    Ixrelin.App.AppActor actor = Ixrelin.App.AppManager._i.appActorManager.FindActor(Ixrelin.Db.Api.GetPlayerName() + "_menu");
                    if (actor != null)
                    {
                        Ixrelin.Cinema.MenuActor c = (actor.actors[2] as Ixrelin.Cinema.MenuActor);
                        if (c != null)
                        {
                            if (m_CharaChanged)
                            {
                                c.PlayAction_ToIdle("z_menu1");
                                m_CharaChanged = false;
                            }
                            // 待機状態へ進ませる
                            m_Status = Status.WaitHideSelectCardJobConfirm;
                        }
                    }
                }
                break;
            // Unlike the confirm path, the idle action plays unconditionally once the character
            // has loaded, then the screen returns straight to WaitSelect.
            case Status.WaitSeniorJobChangeAnimation:
                {
                    if (!m_CharaViewer.IsCharaLoaded())
                    {
                        return;
                    }
                    // メニュー待機アニメーションに変更
                    Ixrelin.App.AppActor actor = Ixrelin.App.AppManager._i.appActorManager.FindActor(Ixrelin.Db.Api.GetPlayerName() + "_menu");
                    if (actor != null)
                    {
                        Ixrelin.Cinema.MenuActor c = (actor.actors[2] as Ixrelin.Cinema.MenuActor);
                        if (c != null)
                        {
                            {
                                c.PlayAction_ToIdle("z_menu1");
                                m_CharaChanged = false;
                            }
                            // 待機状態へ進ませる
                            m_Status = Status.WaitSelect;
                        }
                    }
                }
                break;
            // After the confirm window hides, the flow goes on through WaitHideSelectCard, which
            // waits for the select window to hide before returning to WaitSelect.
            case Status.WaitHideSelectCardJobConfirm:
                {
                    if (!m_LayoutSelectCardJobConfirmWindowProduct.IsShowHideLoopLayoutControl(false)) { return; }
                    m_Status = Status.WaitHideSelectCard;
                }
                break;
            // Cancel hides only the confirm window; the select window stays open and selection
            // resumes in WaitSelectCard.
            case Status.WaitHideSelectCardJobConfirmCancel:
                {
                    if (!m_LayoutSelectCardJobConfirmWindowProduct.IsShowHideLoopLayoutControl(false)) { return; }
                    m_Status = Status.WaitSelectCard;
                }
                break;
            // Sets the title from the menu mode and decides party mode, hooks this screen's
            // listeners and OK and clear buttons onto the shared select window, resets the deck
            // kind and status types, and creates the character viewer with a party or normal
            // background before showing the main layout.
            case Status.BeginMenu:
                {
                    Ixrelin.Gui.Util.SetText(m_LabelTitle, Ixrelin.Gui.Util.GetGuiText(Ixrelin.Gui.GuiManager.Instance.GetMainMenuTitleTextId(Ixrelin.Gui.GuiManager.Instance.menuMode)), true);
                    m_bIsPartyDeck = Ixrelin.Gui.GuiManager.Instance.menuMode == Ixrelin.Gui.GuiManager.MenuMode.CardDeckParty;

                    m_OnCardClick = new EventDelegate(__OnCardClick);
                    selectCard.m_ThumbnailList.m_OnClickButton.Add(m_OnCardClick);
                    m_OnCardLongPress = new EventDelegate(__OnCardLongPress);
                    selectCard.m_ThumbnailList.m_OnLongPressItem.Add(m_OnCardLongPress);
                    GameObject outputObj;
                    UIButtonMessage[] outputCmp = null;
                    // SetUpButton adds a UIButtonMessage to the button. The last one on the object
                    // is taken as the one just added and stored so OnHide can destroy it.
                    outputObj = Ixrelin.Gui.Util.SetUpButton(selectCard.m_OKButtonObj
                            , gameObject
                            , "__OnOKButtonClick"
                            , Ixrelin.Gui.Util.GetGuiText(Ixrelin.Gui.Constants.TextLabel.OK).GetText()
                            , "Button"
                            );
                    outputCmp = outputObj.GetComponents<UIButtonMessage>();
                    m_OnOKButtonClick = outputCmp[outputCmp.Length - 1];
                    // 全解除ボタン
                    outputObj = Ixrelin.Gui.Util.SetUpButton(selectCard.m_ClearButtonObj
                        , gameObject
                        , "__OnClearButtonClick"
                        , "$card_sort_023"
                        , "Button"
                        );
                    outputCmp = outputObj.GetComponents<UIButtonMessage>();
                    m_OnClearButtonClick = outputCmp[outputCmp.Length - 1];
                    m_DeckList.deckKind = GuiCardDeckList.DeckKind.Main;
                    selectCard.m_ThumbnailList.statusType = GuiCardThumbnailList.StatusType.Default;
                    m_DeckList.statusType = GuiCardThumbnailList.StatusType.Default;

                    Ixrelin.Db.DbManager.JobCardInfo jobCard = Ixrelin.Gui.Util.GetJobCard(_GetDeckSlot());
                    m_CharaViewer = GuiCharaViewer.Create(gameObject);
                    m_CharaViewer.m_BgName = m_bIsPartyDeck ? "fa9011_multi" : "fa9011";
                    m_CharaViewer.m_BgIndex = m_bIsPartyDeck ? "mapset0006_00" : "mapset0002_00";
                    m_CharaViewer.SetDepth(5);
                    // Clearing the current job card keeps the equality check in _SetJobCard from
                    // skipping the first status update, unless the slot's job card is itself null.
                    m_CurrentJobCard = null;
                    _SetJobCard(jobCard);
                    m_MainLayoutProduct.ShowHideLayoutControl(true, false);
                    m_Status = Status.WaitBuildList;
                }
                break;
        }
    }
    /// <summary>
    /// Wakes the sleeping product before setting the state, so the next frame runs the BeginMenu
    /// case again with fresh listeners and viewer.
    /// </summary>
    public void BeginMenu()
    {
        _WakeUpProduct();
        {
            m_Status = Status.BeginMenu;
        }
    }
    /// <summary>
    /// Undoes what the BeginMenu state set up: the deck kind goes back to Main, the listeners come
    /// off the shared window, the added button messages are destroyed, and the select window is
    /// closed before the hide flow starts.
    /// </summary>
    protected override void OnHide()
    {
        base.OnHide();
        m_DeckList.deckKind = GuiCardDeckList.DeckKind.Main;
        selectCard.m_ThumbnailList.m_OnClickButton.Remove(m_OnCardClick);
        selectCard.m_ThumbnailList.m_OnLongPressItem.Remove(m_OnCardLongPress);
        Destroy(m_OnOKButtonClick);
        Destroy(m_OnClearButtonClick);
        m_OnOKButtonClick = null;
        m_OnClearButtonClick = null;
        selectCard.Close();
        m_Status = Status.WaitHide;
    }
    /// <summary>
    /// Returns true when input must be rejected. Only WaitSelect and WaitSelectCardJobLoadChara
    /// accept input. For example, a click in WaitSelect during trial mode plays the error sound and
    /// returns true unless the caller passes false, as the ability window handlers do. An Android
    /// back-to-home in progress also rejects.
    /// </summary>
    private bool _IsUserDisable(bool bIsCheckTrial = true)
    {
        switch (m_Status)
        {
            // 操作可能なとき
            case Status.WaitSelect:
            case Status.WaitSelectCardJobLoadChara:
                {
                    if (bIsCheckTrial && Ixrelin.App.Api.IsTrialMode())
                    {
                        Ixrelin.Gui.Api.PlaySE(Ixrelin.Gui.Constants.SoundEffectKind.system_se_error_01);
                        return true;
                    }
                    if (Ixrelin.Gui.GuiManager.Instance.IsAndroidBackKeyToHome()) { return true; }
                    // 処理終了扱い
                    return false;
                }
        }
        return true;
    }
    /// <summary>
    /// Tab buttons are only allowed in WaitSelect; the ref argument is never changed here.
    /// </summary>
    public override bool IsEnableTabButton(ref bool bEnableCollision)
    {
        // 操作可能のとき
        switch (m_Status)
        {
            case Status.WaitSelect:
                {
                    return true;
                }
        }
        return false;
    }
    /// <summary>
    /// During WaitCardPreviewEnd nothing is done locally and the base handler decides. In
    /// WaitSelectCard the snapshot pushed by _OnCardDeckClickEvent is popped to undo the change. In
    /// WaitSkillSelect it returns to the main flow only if the skill window is itself idle. In
    /// WaitSelectCardGroup it closes without writing.
    /// </summary>
    public override bool OnBackButtonClick()
    {
        switch (m_Status)
        {
            case Status.WaitCardPreviewEnd:
                {
                    // カードプレビューへの切り替え完了まで戻るボタン無効
                }
                break;
            case Status.WaitSelectCard:
                {
                    Ixrelin.Db.Api.PopCardDeck();
                    _ShowHideSelectCard(false);
                    // 遷移演出が可能なのはWaitSelectのときのみ
                    m_Status = Status.WaitHideSelectCard;
                }
                return true;
            case Status.WaitSkillSelect:
                {
                    if (m_SkillSheetWindow.status == GuiSkillSheetWindow.Status.WaitSkillSelect)
                    {
                        m_Status = Status.ToMainFlow;
                        return true;
                    }
                }
                break;
            case Status.WaitSelectCardGroup:
                {
                    _ShowHideSelectCard(false);
                    m_Status = Status.WaitHideSelectCardGroup;
                }
                return true;
        }
        return base.OnBackButtonClick();
    }
    /// <summary>
    /// The Android back key closes the ability windows through their own OK handlers, so the frame
    /// loop sees IsFinish and returns to WaitSelect.
    /// </summary>
    public override bool OnAndroidBackButtonClick()
    {
        switch (m_Status)
        {
            case Status.WaitSelectAutoAbility:
                {
                    m_AutoAbilityWindow.__OnClickOK();
                }
                return true;
            case Status.WaitSelectAbility:
                {
                    m_AbilityWindow.__OnClickOK();
                }
                return true;
        }
        return base.OnAndroidBackButtonClick();
    }

    //---------------------------------------
    // API
    private int _GetDeckSlot() { return GuiCardDeckList.GetCurrentDeck(); }
    /// <summary>
    /// For the select states the preview swaps inside the shared window. For main screen states the
    /// main layout is hidden while the preview shows and deck and card dragging are turned back on
    /// either way. The title hides during the preview in every case.
    /// </summary>
    private void _OnSwitchCardDetail(bool bIsShow)
    {
        switch (m_BeforeCardDetailInfoStatus)
        {
            case Status.WaitSelectCard:
            case Status.WaitSelectCardGroup:
                selectCard.SwitchCardDetail(bIsShow);
                break;
            case Status.WaitHideSelectCard:
            case Status.WaitSelectCardJobLoadChara:
            case Status.WaitHideSelectCardJobConfirm:
            case Status.WaitSelect:
                m_MainLayoutProduct.ShowHideLayoutControl(!bIsShow, true);
                m_DeckList.EnableDragDeck = true;
                m_DeckList.EnableDragCard = true;
                m_DeckList.UpdateInfo();
                break;
            default:
                break;
        }
        m_CardDetailInfo.AutoFadeIn = true;
        Ixrelin.Gui.Util.SetActive(m_TitleObj, !bIsShow);
    }
    /// <summary>
    /// Refreshes the main panel for the current slot, then the sub panel for the paired deck. For
    /// example, with deck kind Main the sub panel shows the Sub deck at GetDeckOffset(CurrentIndex,
    /// Sub). With Sub it shows Main, and with Party the sub panel is hidden.
    /// </summary>
    private void _UpdateDeckStatus()
    {
        GuiCardDeckList.DeckKind deckKind = m_DeckList.deckKind;
        m_StatusInfoSet.SetUpMainDeck(deckKind);
        m_StatusInfoSet.Apply(_GetDeckSlot(), true);
        if (m_StatusInfoSetSub != null)
        {
            bool bIsShow = ((int)deckKind == (int)GuiCardDeckList.DeckKind.Main) || deckKind == GuiCardDeckList.DeckKind.Sub;
            Ixrelin.Gui.Util.SetActive(m_StatusInfoSetSub.m_Obj, bIsShow);
            if (bIsShow)
            {
                GuiCardDeckList.DeckKind dk = (int)deckKind == (int)GuiCardDeckList.DeckKind.Main ? GuiCardDeckList.DeckKind.Sub : GuiCardDeckList.DeckKind.Main;
                int idx = GuiCardDeckList.GetDeckOffset(m_DeckList.CurrentIndex, dk);
                m_StatusInfoSetSub.SetSubDeck(dk, idx);
            }
        }
    }
    /// <summary>
    /// Hiding the main layout also turns off camera control, and the main menu back button is shown
    /// whenever the layout is hidden.
    /// </summary>
    private void _ShowHideMainLayout(bool bIsShow)
    {
        m_MainLayoutProduct.ShowHideLayoutControl(bIsShow, false);
        m_CharaViewer.SetCameraControl(bIsShow);
        Ixrelin.Gui.GuiManager.Instance.MainMenuShowHideBackButton(!bIsShow);
    }
    /// <summary>
    /// Clearing the select window's current change cards on hide stops a later selection from
    /// seeing the previous deck frame's cards.
    /// </summary>
    private void _ShowHideSelectCard(bool bIsShow)
    {
        _ShowHideMainLayout(!bIsShow);
        selectCard.ShowHide(bIsShow);

        if (bIsShow)
        {
        }
        else
        {
            selectCard.m_ThumbnailList.CurrentChangeCardDeckJobCard = null;
            selectCard.m_ThumbnailList.CurrentChangeCardDeckCard = null;
        }
    }
    // ジョブセレクトのみを表示する
    private void _ShowHideJobSelect(bool bIsShow)
    {
        // The sub panel is only touched when job change is enabled and the list is not a party
        // deck. The preview panel is activated before Show because the WaitSelect state
        // deactivates it after each hide.
        bool bIsEnableJobChange = Ixrelin.Db.Api.IsEnableJobChange();
        bool bIsSubJob = bIsEnableJobChange && !m_DeckList.isPartyDeck;
        if (bIsShow)
        {
            m_DeckListProduct.Hide();
            m_SkillSheetButtonProduct.Hide();
            _UpdateDeckStatus();
            if (bIsSubJob) { m_StatusInfoSetSubProduct.Hide(); }
            Ixrelin.Gui.Util.SetActive(m_StatusInfoSetNextProduct.gameObject, true);
            m_StatusInfoSetNextProduct.Show();
        }
        else
        {
            if (bIsSubJob) {m_StatusInfoSetSubProduct.Show();}
            m_DeckListProduct.Show();
            m_SkillSheetButtonProduct.Show();
            m_StatusInfoSetNextProduct.Hide();
        }
        activeSelectEquipmentWindow.ShowHide(bIsShow, true);
    }
    // ジョブカード決定確認
    private void _ShowHideSelectCardConfirm(bool bIsShow)
    {
        // Job cards open in the status view and support cards in the ability view. The after
        // panels are compared against index 0, which was filled before the database was changed in
        // _OnSelectCardClickEvent.
        if (bIsShow)
        {
            bool bIsJobCard = selectCard.m_ThumbnailList.kind == GuiCardThumbnailList.Kind.JobCard;
            Ixrelin.Gui.Util.SetText(m_LabelSelectCardConfirmTitle, Ixrelin.Gui.Util.GetGuiText(bIsJobCard?"$card_deck_041":"$card_deck_040"), true);
            m_bIsActiveAbility = bIsJobCard ? false : true;
            // ジョブカード選択のときに、アビリティ表示
            m_bIsActiveAbilityFirstTime = m_bIsActiveAbility ? false : true;
            // カードカード選択のときに、ステータス表示
            m_bIsActiveStatusFirstTime = m_bIsActiveAbility ? true : false;
            m_SelectCardConfirmWindowSkin.SetDeckSkin();
            m_SelectCardConfirmWindowButtons[0].SetDeckSkin();
            m_SelectCardConfirmWindowButtons[1].SetDeckSkin();

            _OnSwitchCardStatus(m_bIsActiveAbility);
            // 現在のステータス
            m_StatusInfoSetArray[1].SetUpMainDeck(GuiCardDeckList.GetDeckKind());
            m_StatusInfoSetArray[1].Compare(_GetDeckSlot(), m_StatusInfoSetArray[0]);
            // 変更後のドロップ属性
            m_CardChangeDropElements[1].Set(_GetDeckSlot());
        }
        // ジョブカード決定確認
        m_LayoutSelectCardJobConfirmWindowProduct.ShowHideLayoutControl(bIsShow, false);
        Ixrelin.Gui.GuiManager.Instance.MainMenuShowHideBackButton(!bIsShow);
        // 効果音
        if (bIsShow)
        {
            Ixrelin.Gui.Api.PlaySE(Ixrelin.Gui.Constants.SoundEffectKind.system_se_window_in);
        }
    }
    /// <summary>
    /// Reads the job and weapon names equipped in the slot and asks the viewer to load that
    /// character; the WaitSelectCardJobLoadChara and WaitSeniorJobChangeAnimation states poll the
    /// result.
    /// </summary>
    private void _UpdateChara()
    {
        int idxSlot = _GetDeckSlot();
        string jobName = Ixrelin.Db.Api.GetEquipment(idxSlot, Ixrelin.Db.Api.EQUIPMENT_TYPE.EQUIPMENT_TYPE_JOB);
        string weaponName = Ixrelin.Db.Api.GetEquipment(idxSlot, Ixrelin.Db.Api.EQUIPMENT_TYPE.EQUIPMENT_TYPE_WEAPON);
        m_CharaViewer.SetLoadChara(jobName, weaponName);
    }
    /// <summary>
    /// The character always reloads, but the status panels are rebuilt only when the job card
    /// differs from m_CurrentJobCard or bIsForce is true.
    /// </summary>
    private void _SetJobCard(Ixrelin.Db.DbManager.JobCardInfo jobCard, bool bIsForce = false)
    {
        _UpdateChara();
        if (m_CurrentJobCard == jobCard && !bIsForce) { return; }
        m_CurrentJobCard = jobCard;

        _UpdateStatus();
    }
    /// <summary>
    /// With bIsCompare the preview panel is compared against the main panel, which has to already
    /// hold the values from before the change.
    /// </summary>
    private void _UpdateStatus(bool bIsCompare = false)
    {
        if (bIsCompare)
        {
            m_StatusInfoSetNext.SetUpMainDeck(GuiCardDeckList.GetDeckKind());
            m_StatusInfoSetNext.Compare(_GetDeckSlot(), m_StatusInfoSet);
        }
        else
        {
            _UpdateDeckStatus();
        }
    }
    /// <summary>
    /// Party lists use the second current deck index. The list item may be null when the entry has
    /// no item, so only the item info is always refreshed.
    /// </summary>
    private void _UpdateCurrentDeckInfo()
    {
        int idx = m_DeckList.isPartyDeck ? Ixrelin.Db.Api.GetCurrentCardDeck2() : Ixrelin.Db.Api.GetCurrentCardDeck();
        GuiCardDeckList.ItemInfo itemInfo = (GuiCardDeckList.ItemInfo)m_DeckList.GetItemInfo(idx);
        GuiCardDeckList.Item item = (GuiCardDeckList.Item)m_DeckList.GetItem(itemInfo);
        itemInfo.UpdateCard();
        if(null!=item)
        {
            item.SetItem(idx, itemInfo);
        }
    }

    // メインデッキ変更時
    private void __OnCardDeckChangeCurrentItem()
    {
        // Writes the newly centred deck index to the matching database field and, for non-party
        // lists, syncs the main menu tab, then refreshes the list, panels and character from the
        // deck's job card in frame 0.
        Ixrelin.Gui.Util.ConsoleLog(MainLoop.IsTTY()?"__OnCardDeckChangeCurrentItem":string.Empty);
        GuiCardDeckList.ItemInfo itemInfo = (GuiCardDeckList.ItemInfo)m_DeckList.GetItemInfo(m_DeckList.CurrentIndex);
        if (m_DeckList.isPartyDeck)
        {
            Ixrelin.Db.Api.SetCurrentCardDeck2(m_DeckList.CurrentIndex);
        }
        else
        {
            Ixrelin.Db.Api.SetCurrentCardDeck(m_DeckList.CurrentIndex);
            // デッキのナンバーが変化したら必ず、MainMenと同期をとる
            Ixrelin.Gui.GuiManager.Instance.MainMenuUpdateTabDeck(false);
        }
        m_DeckList.UpdateInfo();
        _UpdateDeckStatus();
        _SetJobCard(itemInfo.m_ItemInfoArray[0].JobCard);

        // デッキ２へ切り替える際は、常にチュートリアルを進行させる
        if (Ixrelin.Gui.GuiManager.Instance.tutorialKind == Ixrelin.Gui.Constants.TutorialKind.CardDeck2 && m_DeckList.CurrentIndex == 1)
        {
            EventDelegate e = m_TutorialDeckDragEvent;
            m_TutorialDeckDragEvent = null;
            if (null != e) { e.Execute(); }
        }
    }

    //--------------------------------
    // カードデッキクリック
    private void __OnCardDeckClick()
    {
        Ixrelin.Gui.Util.ConsoleLog(MainLoop.IsTTY()?"__OnCardDeckClick":string.Empty);
        if (_OnCardDeckClickEvent(false))
        {
            Ixrelin.Gui.Api.PlaySE(Ixrelin.Gui.Constants.SoundEffectKind.system_se_cursor_01);
        }
    }
    // カードデッキ長押し
    private void __OnCardDeckLongPress()
    {
        Ixrelin.Gui.Util.ConsoleLog(MainLoop.IsTTY()?"__OnCardDeckLongPress":string.Empty);
        if (_OnCardDeckClickEvent(true))
        {
            Ixrelin.Gui.Util.PlayDecideSE(true);
        }
    }
    /// <summary>
    /// Returns true when the click was handled so the caller plays its sound. The frame index comes
    /// from the clicked object's name after GuiBaseDragDropItem.PREFIX_STR, minus 1: a suffix of 1
    /// gives frame 0, the job card, and 3 gives frame 2, support slot 1. A non-numeric suffix makes
    /// int.Parse throw a FormatException.
    /// </summary>
    private bool _OnCardDeckClickEvent(bool bIsLongPress)
    {
        if (_IsUserDisable()) { return false; }
        // Clicks count only while the deck list is idle, not dragging an ability card.
        if (m_DeckList.status != GuiCardDeckList.Status.Idle) { return false; }
        GuiCardDeckList.Item item = (GuiCardDeckList.Item)m_DeckList.GetSelectItem();
        GameObject clickObj = m_DeckList.ClickObj;
        // Cleared before the null checks, so a click that misses every frame leaves no stale
        // selection behind.
        m_SelectDeckItem = null;
        if (clickObj == null) { return false; }
        GameObject itemObj = Ixrelin.Gui.Util.FindInParentsGameObject(clickObj, GuiBaseDragDropItem.PREFIX_STR);
        if (itemObj == null) { return false; }
        int idx = int.Parse(itemObj.name.Remove(0, GuiBaseDragDropItem.PREFIX_STR.Length)) - 1;

        m_SelectDeckItem = item; // デッキカードを持っているジョブのアイテム
        m_SelectCardKind = (GuiCardDeckList.CardKind)idx;
        if (bIsLongPress)
        {
            // A long press opens the card detail for the clicked frame and turns off deck and card
            // dragging until _OnSwitchCardDetail turns them back on.
            if (_BeginShowCardDetail(item.m_Items[idx]))
            { // カード詳細へ遷移した場合
                m_DeckList.EnableDragDeck = false;
                m_DeckList.EnableDragCard = false;
                m_DeckList.UpdateInfo();
                return true;
            }
        }
        else
        {
            // ジョブカードを選択しているかを判別
            bool bIsJobCard = (0 == idx);

            Ixrelin.Db.DbManager.JobCardInfo jobCard = bIsJobCard ? item.m_Items[idx].itemInfo.JobCard : null;
            Ixrelin.Db.DbManager.CardInfo card = bIsJobCard ? null : item.m_Items[idx].itemInfo.Card;

            int idxSlot = _GetDeckSlot();

            // Snapshot taken before the select window opens. The back button pops it, cancel pops
            // and pushes it again, and OK clears it.
            Ixrelin.Db.Api.PushCardDeck();
            // Fills the before side of the confirm window, the status panel, colour stones, level,
            // drop element and left thumbnail, from the slot as it is now.
            m_StatusInfoSetArray[0].SetUpMainDeck(GuiCardDeckList.GetDeckKind());
            m_StatusInfoSetArray[0].Apply(idxSlot);
            m_ColorStoneDisplayItems[0].Set(idxSlot);

            // 現在のカードデッキ
            m_CardDeckTitleLevels[0].Set(idxSlot, Ixrelin.Gui.Util.GetJobCard(idxSlot));
            // ドロップ属性
            m_CardChangeDropElements[0].Set(idxSlot);
            _SetChangeCardInfo(0, bIsJobCard, jobCard, card);
            selectCard.m_ThumbnailList.CurrentChangeCardDeckJobCard = jobCard;
            selectCard.m_ThumbnailList.CurrentChangeCardDeckCard = card;
            selectCard.SetUp(bIsJobCard ? GuiCardThumbnailList.Kind.JobCard : GuiCardThumbnailList.Kind.SupportCard, false);
            _ShowHideSelectCard(true);

            m_Status = Status.WaitShowSelectCard;
            return true;
        }
        return false;
    }
    /// <summary>
    /// Saves the current state only when the detail view accepted the item, so a refused preview
    /// leaves m_Status unchanged.
    /// </summary>
    private bool _BeginShowCardDetail(GuiCardThumbnailList.Item item)
    {
        if (m_CardDetailInfo.ShowCardDetail(item))
        {
            m_BeforeCardDetailInfoStatus = m_Status;
            m_Status = Status.WaitCardPreviewBegin;
            return true;
        }
        return false;
    }

    // ----------
    // 選択カードリストからのイベント
    // 選択カードリストのカードアイコンがクリックされた時に呼ばれます
    private void __OnCardClick()
    {
        Ixrelin.Gui.Util.ConsoleLog(MainLoop.IsTTY()?"__OnCardClick":string.Empty);
        if (_OnSelectCardClickEvent(false))
        {
            Ixrelin.Gui.Api.PlaySE(Ixrelin.Gui.Constants.SoundEffectKind.system_se_cursor_01);
        }
    }
    private void __OnCardLongPress()
    {
        Ixrelin.Gui.Util.ConsoleLog(MainLoop.IsTTY()?"__OnCardLongPress":string.Empty);
        if (_OnSelectCardClickEvent(true))
        {
            Ixrelin.Gui.Util.PlayDecideSE(true);
        }
    }
    /// <summary>
    /// Only the select states are accepted, and only while the shared window waits for a selection.
    /// A long press opens the detail; in group mode the click is passed to the window and false
    /// returned. Otherwise the chosen card is written into the slot at once, which the pushed
    /// snapshot can undo, and the confirm window opens. A true return makes the caller play the
    /// cursor sound.
    /// </summary>
    private bool _OnSelectCardClickEvent(bool bIsLongPress)
    {
        switch (m_Status)
        {
            case Status.WaitSelectCard:
            case Status.WaitSelectCardGroup:
                break;
            default:
                return false;
        }
        if(!selectCard.IsWaitSelect) { return false; }

        GuiCardThumbnailList.Item item = (GuiCardThumbnailList.Item)selectCard.m_ThumbnailList.GetSelectItem();
        GuiCardThumbnailList.ItemInfo itemInfo = item.itemInfo;
        bool bIsJobCard = selectCard.m_ThumbnailList.kind == GuiCardThumbnailList.Kind.JobCard;
        if (itemInfo == null) { return false; }
        if (bIsLongPress)
        {
            if (_BeginShowCardDetail(item))
            {
                return true;
                
            }
            return false;
        }
        switch (m_Status)
        {
            case Status.WaitSelectCard:
                {
                    int idxSlot = _GetDeckSlot();
                    
                    bool bIsRemoveSlot = false;
                    Ixrelin.Db.DbManager.CardInfo removeCard = null;
                    // Locked cards are refused with the error sound before any database write.
                    if (item.CardDisplayItem.IsLock)
                    {
                        Ixrelin.Gui.Api.PlaySE(Ixrelin.Gui.Constants.SoundEffectKind.system_se_error_01);
                        return false;
                    }
                    if (bIsJobCard)
                    {
                        if(null == itemInfo.JobCard)
                        {
                            Ixrelin.Gui.Util.PlayDecideSE(false);
                            return false;
                        }
                        // In the card tutorial only the listed local indices are accepted; other
                        // cards are silently ignored.
                        if(m_bTutorialSelectCard && 0<m_TutorialSelectCardList.Count)
                        {   // 指定カード以外は選べない
                            if(!m_TutorialSelectCardList.Contains((int)itemInfo.JobCard.local_index))
                            {
                                return false;
                            }
                        }
                        //--------------------------
                        Ixrelin.Db.Api.SetMainCardLoaclIndex(idxSlot, itemInfo.JobCard.local_index);
                        m_SelectCardAbility.Set(new GuiAbilityList.ItemInfo(itemInfo.JobCard));

                        m_CurrentJobCard = itemInfo.JobCard;
                        _UpdateStatus();
                    }
                    else
                    {
                        // Starts at -1; it stays -1 only on the remove path, where that value is
                        // written into the support slot.
                        int local_index = -1;
                        // nullのときは空のカードデータ
                        if (itemInfo.Card == null)
                        {
                            if (m_bTutorialSelectCard) { return false; }
                            // An empty entry is accepted only as the remove option at index 0 when
                            // the window shows one; any other empty entry returns false.
                            if (selectCard.m_ThumbnailList.ShowRemoveCard && item.Index == 0)
                            {
                                bIsRemoveSlot = true;
                            }
                            else
                            {
                                return false;
                            }
                        }
                        else
                        {
                            if (m_bTutorialSelectCard && 0<m_TutorialSelectCardList.Count)
                            {   // 指定カード以外は選べない
                                if(!m_TutorialSelectCardList.Contains((int)itemInfo.Card.local_index))
                                {
                                    return false;
                                }
                            }
                            local_index = itemInfo.Card.local_index;
                            removeCard = itemInfo.Card;
                        }
                        // The support slot index is the frame index minus 1, so frame 1 writes
                        // support slot 0 and frame 4 writes slot 3.
                        Ixrelin.Db.Api.SetSupportCardLoaclIndex(idxSlot, ((int)m_SelectCardKind) - 1, local_index);
                        m_SelectCardAbility.Set(new GuiAbilityList.ItemInfo(removeCard, false));

                    }
                    // Fills the after side of the confirm window; the colour stones are compared
                    // against index 0 so rises and drops are coloured.
                    m_ColorStoneDisplayItems[1].Set(idxSlot, m_ColorStoneDisplayItems[0]);
                    m_CardDeckTitleLevels[1].Set(idxSlot, Ixrelin.Gui.Util.GetJobCard(idxSlot));
                    _SetChangeCardInfo(1, bIsJobCard, itemInfo.JobCard, removeCard);
                    _UpdateCurrentDeckInfo();
                    Ixrelin.Gui.GuiManager.Instance.MainMenuUpdateTabDeck(true);
                    // ここで選択カードと決定状態を通知
                    if(bIsRemoveSlot)
                    {
                        _UpdateStatus();
                        _ShowHideSelectCard(false);
                        m_Status = Status.WaitSelect;
                        return false;
                    }
                    if(m_bTutorialSelectCard)
                    {
                        _TutorialSelectCardEventDelegate();
                    }
                    _ShowHideSelectCardConfirm(true);
                    m_Status = Status.WaitShowSelectCardJobConfirm;
                }
                break;
            case Status.WaitSelectCardGroup:
                {
                    selectCard.OnCardClickSelect(item, false);
                    return false;
                }
        }
        return true;
    }
    //----------------------------------------------
    // 決定確認
    private void _OnSwitchCardStatus(bool bIsActiveAbility)
    {
        // Colour stones are shown only in the ability view and never for a sub deck; the status
        // panels are shown only in the other view.
        bool bIsVisibleColorStoneItem = bIsActiveAbility && !GuiCardDeckList.IsSubDeck();
        Ixrelin.Gui.Util.SetActive(m_ChangeCardConfirmStatusButtonObjs[0], bIsActiveAbility);
        Ixrelin.Gui.Util.SetActive(m_ChangeCardConfirmStatusButtonObjs[1], !bIsActiveAbility);
        // カラーストーン
        Ixrelin.Gui.Util.SetActive(m_ColorStoneDisplayItems[0].Obj, bIsVisibleColorStoneItem);
        Ixrelin.Gui.Util.SetActive(m_ColorStoneDisplayItems[1].Obj, bIsVisibleColorStoneItem);
        Ixrelin.Gui.Util.SetActive(m_SelectCardAbility.Obj, bIsActiveAbility);
        // ドロップ属性
        Ixrelin.Gui.Util.SetActive(m_CardChangeDropElements[0].m_Obj, bIsActiveAbility);
        Ixrelin.Gui.Util.SetActive(m_CardChangeDropElements[1].m_Obj, bIsActiveAbility);
        Ixrelin.Gui.Util.SetActive(m_StatusInfoSetArray[0].m_Obj, !bIsActiveAbility);
        Ixrelin.Gui.Util.SetActive(m_StatusInfoSetArray[1].m_Obj, !bIsActiveAbility);
        if (bIsActiveAbility)
        {
            if (bIsVisibleColorStoneItem)
            {
                // ジョブカード選択時のみ表示非表示を切り替えカラーストーン
                m_ColorStoneDisplayItems[0].Obj.GetComponent<GuiProduct>().Show();
                m_ColorStoneDisplayItems[1].Obj.GetComponent<GuiProduct>().Show();
            }
            m_SelectCardAbility.Obj.GetComponent<GuiProduct>().Show();
            // ドロップ属性
            m_CardChangeDropElements[0].m_Obj.GetComponent<GuiProduct>().Show();
            m_CardChangeDropElements[1].m_Obj.GetComponent<GuiProduct>().Show();

            m_bIsActiveAbilityFirstTime = false;
            Ixrelin.Gui.Util.PlayAction(m_SelectCardAbility.Obj, Ixrelin.Gui.Constants.Action.ShowLoop, 0.0f);
        }
        else
        {
            m_StatusInfoSetArray[0].m_Obj.GetComponent<GuiProduct>().Show();
            m_StatusInfoSetArray[1].m_Obj.GetComponent<GuiProduct>().Show();

            m_bIsActiveStatusFirstTime = false;
            Ixrelin.Gui.Util.PlayAction(m_StatusInfoSetArray[0].m_Obj, Ixrelin.Gui.Constants.Action.ShowLoop, 0.0f);
            Ixrelin.Gui.Util.PlayAction(m_StatusInfoSetArray[1].m_Obj, Ixrelin.Gui.Constants.Action.ShowLoop, 0.0f);
        }
    }
    /// <summary>
    /// Fills one side of the confirm window, index 0 for the old card and 1 for the new one. The
    /// static deck status info is set to the current slot while the thumbnail builds, and its
    /// earlier value is assigned back afterwards. The name label uses the job card's GetSoundName,
    /// the support card's GetValueString2, or empty text for a null support card.
    /// </summary>
    private void _SetChangeCardInfo(int idx, bool bIsJobCard, Ixrelin.Db.DbManager.JobCardInfo jobCard, Ixrelin.Db.DbManager.CardInfo card)
    {
        if (bIsJobCard)
        {
            m_CardChangeItemInfos[idx].SetJobCard(jobCard);
        }
        else
        {
            m_CardChangeItemInfos[idx].SetCard(card);
        }

        int idxSlot = _GetDeckSlot();
        GuiCardThumbnailList.DeckStatusInfo backupInfo = GuiCardThumbnailList.s_DeckStatusInfo;
        GuiCardThumbnailList.s_DeckStatusInfo.Set(idxSlot, Ixrelin.Gui.Util.GetJobCard(idxSlot));
        m_CardChangeItems[idx].SetItem(0, m_CardChangeItemInfos[idx]);
        m_CardChangeItems[idx].CardDisplayItem.SetStatus(
            GuiCardThumbnailList.StatusType.Default,
            m_CardChangeItemInfos[idx],
            GuiSortCardWindow.SortKind.Rare);
        m_CardChangeItems[idx].OnUpdate();
        GuiCardThumbnailList.s_DeckStatusInfo = backupInfo;

        Ixrelin.Gui.Util.SetText(m_CardChangeNames[idx], Ixrelin.Gui.Util.GetGuiText(bIsJobCard ? jobCard.getJobCard().GetSoundName() : (card != null ? card.getCard().GetValueString2() : string.Empty)), true);
    }
    /// <summary>
    /// Saves the list's current index into the field of the deck being left, switches the kind,
    /// then rebuilds the list at the other deck's saved index. For example, leaving Main at index 2
    /// stores 2 as the current deck and opens Party at GetCurrentCardDeck2().
    /// </summary>
    private void _PartyDeckToggle()
    {
        GuiCardDeckList.ItemInfo itemInfo = (GuiCardDeckList.ItemInfo)m_DeckList.GetItemInfo(m_DeckList.CurrentIndex);
        GuiCardDeckList.DeckKind deckKind = m_DeckList.deckKind;
        int idx = 0;
        switch (deckKind)
        {
            case GuiCardDeckList.DeckKind.Main:
            case GuiCardDeckList.DeckKind.Sub:
                Ixrelin.Db.Api.SetCurrentCardDeck(m_DeckList.CurrentIndex);
                m_DeckList.deckKind = GuiCardDeckList.DeckKind.Party;
                idx = Ixrelin.Db.Api.GetCurrentCardDeck2();
                break;
            case GuiCardDeckList.DeckKind.Party:
                Ixrelin.Db.Api.SetCurrentCardDeck2(m_DeckList.CurrentIndex);
                m_DeckList.deckKind = GuiCardDeckList.DeckKind.Main;
                idx = Ixrelin.Db.Api.GetCurrentCardDeck();
                break;
        }
        m_DeckList.ReBuild(true);
        m_DeckList.SetActiveIndex(idx);
        _UpdateDeckStatus();
        itemInfo = (GuiCardDeckList.ItemInfo)m_DeckList.GetItemInfo(idx);

        Ixrelin.Db.DbManager.JobCardInfo jobCard = itemInfo.m_ItemInfoArray[0].JobCard;
        m_CurrentJobCard = jobCard;
        _SetJobCard(jobCard);
    }

    private void __OnSelectCardOKButtonClick()
    {
        __OnSelectCardOKCancelButtonClick(true);
    }
    private void __OnSelectCardCancelButtonClick()
    {
        __OnSelectCardOKCancelButtonClick(false);
    }
    /// <summary>
    /// Only handled in WaitSelectCardJobConfirm. OK forces a status refresh, drops the snapshot,
    /// closes both windows and waits for the character. Cancel pops to restore the slot and pushes
    /// again, so a later back button in the select window can still pop the same state.
    /// </summary>
    private void __OnSelectCardOKCancelButtonClick(bool bIsOk)
    {
        Ixrelin.Gui.Util.ConsoleLog(MainLoop.IsTTY()?"__OnSelectCardOKCancelButtonClick() bIsOk: " + bIsOk.ToString():string.Empty);

        switch (m_Status)
        {
            case Status.WaitSelectCardJobConfirm:
                break;
            default:
                return;
        }
        if (bIsOk)
        {
            _SetJobCard(m_CurrentJobCard, true);
            Ixrelin.Db.Api.ClearPushPopCardDeck();
            m_LayoutSelectCardJobConfirmWindowProduct.ShowHideLayoutControl(false, false);
            _ShowHideSelectCard(false);

            m_Status = Status.WaitSelectCardJobLoadChara;
        }
        else
        {
            Ixrelin.Db.Api.PopCardDeck();
            // ダメだ場合は、Popした状態のPushを維持しておきます
            Ixrelin.Db.Api.PushCardDeck();
            _UpdateCurrentDeckInfo();
            _SetJobCard(Ixrelin.Gui.Util.GetJobCard(_GetDeckSlot()));
            _ShowHideSelectCardConfirm(false);

            m_Status = Status.WaitHideSelectCardJobConfirmCancel;
        }
        Ixrelin.Gui.GuiManager.Instance.MainMenuUpdateTabDeck(true);
        Ixrelin.Gui.Util.PlayDecideSE(bIsOk);
    }
    //-----------------------------------
    // 装備ボタンのクリック
    private void __OnJobButtonClick()
    {
        Ixrelin.Gui.Util.ConsoleLog(MainLoop.IsTTY()?"__OnJobButtonClick":string.Empty);
        _OnChangeEquipButtonClick(true);
    }
    private void __OnWeaponButtonClick()
    {
        Ixrelin.Gui.Util.ConsoleLog(MainLoop.IsTTY()?"__OnWeaponButtonClick":string.Empty);
        _OnChangeEquipButtonClick(false);
    }
    /// <summary>
    /// Records the current equipment, refreshes the main panel and then compares the preview panel
    /// against it, and pushes a snapshot that the decide button later clears or pops. The weapon
    /// list sets the viewer to weapon-only display.
    /// </summary>
    private void _OnChangeEquipButtonClick(bool bIsJob)
    {
        if (_IsUserDisable())
        {
            return;
        }
        int idxSlot = _GetDeckSlot();

        m_BeforeEquipment = Ixrelin.Db.Api.GetEquipmentDatasheetElemSlot(idxSlot, bIsJob? Ixrelin.Db.Api.EQUIPMENT_TYPE.EQUIPMENT_TYPE_JOB : Ixrelin.Db.Api.EQUIPMENT_TYPE.EQUIPMENT_TYPE_WEAPON);
        m_bIsSelectEquipmentJob = bIsJob;

        // Order matters: the main panel has to hold the current values before the compare call
        // below reads them.
        _UpdateStatus();
        _UpdateStatus(true);
        activeSelectEquipmentWindow.SetUp(bIsJob?GuiEquipmentList.Kind.Job:GuiEquipmentList.Kind.Weapon);
        _ShowHideJobSelect(true);

        // 保存しておくセーブポイント
        Ixrelin.Db.Api.PushCardDeck();
        if(bIsJob)
        {
            m_CharaViewer.IsWeaponOnly = false;

        }
        else
        {
            m_CharaViewer.IsWeaponOnly = true;
        }

        Ixrelin.Gui.Util.SetActive(m_StatusInfoSetNext.m_Obj, false);
        Ixrelin.Gui.Util.PlayDecideSE(true);
        m_Status = bIsJob ? Status.WaitSelectJobList : Status.WaitSelectWeaponList;

    }
    // ジョブ変更直後により呼ばれます
    private void __OnEquipmentSelect()
    {
        Ixrelin.Gui.Util.ConsoleLog(MainLoop.IsTTY()?"__OnEquipmentSelect":string.Empty);
        
        // Each selection writes the equipment into the slot as a live preview. The preview panel
        // is shown only when the chosen key differs from m_BeforeEquipment, and the senior job
        // flag is set the same way but only in the job list.
        GuiEquipmentList.EquipmentItem ei = activeSelectEquipmentWindow.m_EquipmentList.GetSelectItem();
        GuiEquipmentList.EquipmentItemInfo itemInfo = ei.m_Info;
        int idxSlot = _GetDeckSlot();
        if(null == itemInfo.m_Data)
        {
            return;
        }
        Ixrelin.Gui.Util.SetActive(m_StatusInfoSetNext.m_Obj, m_BeforeEquipment.GetKey() != itemInfo.m_Data.GetKey());
        // 今回がジョブの装備一覧であり、かつ現在装備しているジョブが選択しているジョブじゃないとき
        m_isChangeToSeniorJob = (m_Status == Status.WaitSelectJobList && m_BeforeEquipment.GetKey() != itemInfo.m_Data.GetKey());
        Ixrelin.Db.Api.SetEquipment(idxSlot, activeSelectEquipmentWindow.m_EquipmentList.EquipType, itemInfo.m_Data.GetKey());
        _UpdateChara();
        _UpdateStatus(true);

        // 取得情報の選択
        activeSelectEquipmentWindow.Select(itemInfo.m_Data);
    }
    private void __OnEquipButtonClick()
    {
        // IsOK is read before the state check; OK keeps the previewed equipment by clearing the
        // snapshot, any other close pops it back.
        bool bIsOk = activeSelectEquipmentWindow.IsOK;
        switch (m_Status)
        {
            case Status.WaitSelectJobList:
            case Status.WaitSelectWeaponList:
                break;
            default:
                return;
        }
        
        // Popした状態のPushを維持しておきます
        if (bIsOk)
        {
            Ixrelin.Db.Api.ClearPushPopCardDeck();
        }
        else
        {
            Ixrelin.Db.Api.PopCardDeck();
        }
        m_CharaViewer.IsWeaponOnly = false;
        m_DeckList.UpdateInfo();
        _SetJobCard(Ixrelin.Gui.Util.GetJobCard(_GetDeckSlot()), true);
        Ixrelin.Gui.GuiManager.Instance.MainMenuUpdateTabDeck(true);
        
        _ShowHideJobSelect(false);
        
        // The senior job animation state is entered only when OK closed the job list and the
        // selection differed from the original job; otherwise the screen returns to WaitSelect.
        if (bIsOk && m_Status == Status.WaitSelectJobList && m_isChangeToSeniorJob)
        {
            m_isChangeToSeniorJob = false;
            m_Status = Status.WaitSeniorJobChangeAnimation;
        }
        else
        {
            m_Status = Status.WaitSelect;
        }
    }
    /// <summary>
    /// Temporarily re-equips the original job so the main panel shows the original values, then
    /// equips the selection again and compares. The preview therefore always shows the difference
    /// from the job held when the list opened.
    /// </summary>
    private void __OnUpdateJobMedal()
    {
        int idxSlot = _GetDeckSlot();
        Ixrelin.DataSheet.HashedSheet.HashedRecord before = Ixrelin.Db.Api.GetEquipmentDatasheetElemSlot(idxSlot, Ixrelin.Db.Api.EQUIPMENT_TYPE.EQUIPMENT_TYPE_JOB);

        // メダルの使用切り替えのため、すべてを一旦、戻される
        Ixrelin.Db.Api.SetEquipment(idxSlot, Ixrelin.Db.Api.EQUIPMENT_TYPE.EQUIPMENT_TYPE_JOB, m_BeforeEquipment.GetKey());
        _UpdateDeckStatus();
        Ixrelin.Db.Api.SetEquipment(idxSlot, Ixrelin.Db.Api.EQUIPMENT_TYPE.EQUIPMENT_TYPE_JOB, before.GetKey());
        _UpdateStatus(true);
    }

    /// <summary>
    /// Hide is only requested once the control has finished showing; a control still in its show
    /// animation is left as it is.
    /// </summary>
    private void _ShowHideWindow(GuiProduct cmp, bool bIsShow)
    {
        if (bIsShow)
        {
            cmp.ShowHideLayoutControl(true, false);
        }
        else
        {
            if (cmp.IsShowHideLoopLayoutControl(true))
            {
                cmp.ShowHideLayoutControl(false, false);
            }
        }
    }
    private void __OnShowAutoAbilityWindow()
    {
        // False skips the trial check, so the ability windows open in trial mode while other
        // buttons are refused.
        if (_IsUserDisable(false))
        {
            return;
        }
        Ixrelin.Gui.Util.PlayDecideSE(true);
        m_AutoAbilityWindow.ShowHide(true, true);
        m_AutoAbilityWindow.m_AutoAbilityList.ReBuild(true);
        m_Status = Status.WaitSelectAutoAbility;
    }
    // ジョブAPを表示するボタンを押した場合に呼ばれる
    private void __OnShowAbilityWindow()
    {
        if (_IsUserDisable(false))
        {
            return;
        }
        Ixrelin.Gui.Util.PlayDecideSE(true);
        m_AbilityWindow.ShowHide(true, true);
        m_Status = Status.WaitSelectAbility;
    }

    // スキルシートウィンドウの表示切り替え
    private void _ShowHideSkillSheetWindow(bool bIsShow)
    {
        // Closing the skill sheet refreshes the list and panels. Shown state and back button go
        // together, and the main layout takes the opposite state.
        m_SkillSheetWindow.ShowHideWindow(bIsShow, m_CurrentJobCard);

        if (bIsShow)
        {
        }
        else
        {
            // カードデッキ選択画面へ戻る際、アイテムスロットの更新がいるため
            m_DeckList.UpdateInfo();
            _UpdateDeckStatus();
        }
        Ixrelin.Gui.GuiManager.Instance.MainMenuShowHideBackButton(bIsShow);
        m_MainLayoutProduct.ShowHideLayoutControl(!bIsShow, false);
    }

    private void __OnSkillSeatClick()
    {
        Ixrelin.Gui.Util.ConsoleLog(MainLoop.IsTTY()? "__OnShowSkillClick()":string.Empty);
        if (_IsUserDisable())
        {
            return;
        }
        m_Status = Status.ToSkillFlow;
        Ixrelin.Gui.Api.PlaySE(Ixrelin.Gui.Constants.SoundEffectKind.system_se_decision_01);
    }
    private void __OnClickSelectCardDeckGroup()
    {
        if (_IsUserDisable())
        {
            return;
        }
        // Opens the shared window in group mode; __OnOKButtonClick writes the result and the clear
        // button resets the selection.
        selectCard.SetUp(GuiCardThumbnailList.Kind.CardDeckGroup, false);
        _ShowHideSelectCard(true);
        m_Status = Status.WaitShowSelectCardGroup;

        Ixrelin.Gui.Api.PlaySE(Ixrelin.Gui.Constants.SoundEffectKind.system_se_cursor_01);
    }
    /// <summary>
    /// Writes the window's selection into the four support slots in order. For example, with two
    /// selected cards slots 0 and 1 get their local indices and slots 2 and 3 get 65535. It then
    /// calls OnBackButtonClick, which hides the window through WaitHideSelectCardGroup.
    /// </summary>
    private void __OnOKButtonClick()
    {
        switch (m_Status)
        {
            case Status.WaitSelectCardGroup:
                break;
            default:
                return;
        }
        int slotIndex = _GetDeckSlot();
        for (int i = 0; i < 4; ++i)
        {
            Ixrelin.Db.DbManager.CardInfo card = (i < selectCard.m_ThumbnailList.SelectCardList.Count) ? selectCard.m_ThumbnailList.SelectCardList[i] : null;
            Ixrelin.Db.Api.SetSupportCardLoaclIndex(
                slotIndex,
                i,
                card != null ? card.local_index : 65535
            );
        }
        _UpdateStatus();
        _UpdateCurrentDeckInfo();
        Ixrelin.Gui.GuiManager.Instance.MainMenuUpdateTabDeck(true);
        OnBackButtonClick();
        Ixrelin.Gui.Api.PlaySE(Ixrelin.Gui.Constants.SoundEffectKind.system_se_cursor_01);
    }
    private void __OnClearButtonClick()
    {
        switch (m_Status)
        {
            case Status.WaitSelectCardGroup:
                break;
            default:
                return;
        }
        selectCard.ClearCardSelect();
        Ixrelin.Gui.Api.PlaySE(Ixrelin.Gui.Constants.SoundEffectKind.system_se_cancel_01);
    }

    // ステータスを切り替える
    private void __OnClickSwitchCardStatus()
    {
        // Only the confirm window's option button reaches this, and only while it waits for OK or
        // cancel.
        switch (m_Status)
        {
            case Status.WaitSelectCardJobConfirm:
                break;
            default:
                return;
        }
        m_bIsActiveAbility = !m_bIsActiveAbility;
        _OnSwitchCardStatus(m_bIsActiveAbility);

        Ixrelin.Gui.Api.PlaySE(Ixrelin.Gui.Constants.SoundEffectKind.system_se_cursor_01);
    }
    //---------------------------------------------------
    private void __OnClickDeckToggle()
    {
        // Refreshes the panels and character from the job card in frame 0 of the current list
        // entry, without any state check.
        Ixrelin.Gui.Util.ConsoleLog(MainLoop.IsTTY()?"__OnClickDeckToggle()":string.Empty);
        GuiCardDeckList.ItemInfo itemInfo = (GuiCardDeckList.ItemInfo)m_DeckList.GetItemInfo(m_DeckList.CurrentIndex);
        _UpdateDeckStatus();
        _SetJobCard(itemInfo.m_ItemInfoArray[0].JobCard);
    }
    // メインデッキ選択時に、サブデッキを入れ替える
    private void __OnClickCardDeckSwap()
    {
        Ixrelin.Gui.Util.ConsoleLog(MainLoop.IsTTY()?"__OnClickCardDeckSwap()":string.Empty);

        // All values of both decks are read before any write, so each Set call copies an original
        // value rather than one already swapped. Element 0 of each index array is the job card and
        // elements 1 to 4 are the support cards.
        if (m_Status != Status.WaitSelect) { return; }
        
        int idxDeck = m_DeckList.CurrentIndex;
        int idxSwapDeck = GuiCardDeckList.GetDeckOffset(idxDeck, GuiCardDeckList.DeckKind.Sub);
        int[] orgMainDeck = Ixrelin.Gui.Util.GetCardDeckLocalIndexArray(idxDeck);
        int[] orgSubDeck = Ixrelin.Gui.Util.GetCardDeckLocalIndexArray(idxSwapDeck);
        string orgMainJob = Ixrelin.Db.Api.GetEquipment(idxDeck, Ixrelin.Db.Api.EQUIPMENT_TYPE.EQUIPMENT_TYPE_JOB);
        string orgSubJob = Ixrelin.Db.Api.GetEquipment(idxSwapDeck, Ixrelin.Db.Api.EQUIPMENT_TYPE.EQUIPMENT_TYPE_JOB);
        string orgMainWeapon = Ixrelin.Db.Api.GetEquipment(idxDeck, Ixrelin.Db.Api.EQUIPMENT_TYPE.EQUIPMENT_TYPE_WEAPON);
        string orgSubWepon = Ixrelin.Db.Api.GetEquipment(idxSwapDeck, Ixrelin.Db.Api.EQUIPMENT_TYPE.EQUIPMENT_TYPE_WEAPON);

        // 入れ替えを実行
        Ixrelin.Db.Api.SetMainCardLoaclIndex(idxDeck, orgSubDeck[0]);
        Ixrelin.Db.Api.SetMainCardLoaclIndex(idxSwapDeck, orgMainDeck[0]);
        // 入替実行
        for (int i = 0; i < 4; ++i)
        {
            Ixrelin.Db.Api.SetSupportCardLoaclIndex(idxDeck, i, orgSubDeck[i + 1]);
            Ixrelin.Db.Api.SetSupportCardLoaclIndex(idxSwapDeck, i, orgMainDeck[i + 1]);
        }
        Ixrelin.Db.Api.SetEquipment(idxDeck, Ixrelin.Db.Api.EQUIPMENT_TYPE.EQUIPMENT_TYPE_JOB, orgSubJob);
        Ixrelin.Db.Api.SetEquipment(idxSwapDeck, Ixrelin.Db.Api.EQUIPMENT_TYPE.EQUIPMENT_TYPE_JOB, orgMainJob);
        Ixrelin.Db.Api.SetEquipment(idxDeck, Ixrelin.Db.Api.EQUIPMENT_TYPE.EQUIPMENT_TYPE_WEAPON, orgSubWepon);
        Ixrelin.Db.Api.SetEquipment(idxSwapDeck, Ixrelin.Db.Api.EQUIPMENT_TYPE.EQUIPMENT_TYPE_WEAPON, orgMainWeapon);
        // UI切り替え処理
        m_DeckList.ReBuild(true);
        m_DeckList.SetActiveIndex(idxDeck);
        GuiCardDeckList.ItemInfo itemInfo = (GuiCardDeckList.ItemInfo)m_DeckList.GetItemInfo(m_DeckList.CurrentIndex);
        _UpdateDeckStatus();
        _SetJobCard(itemInfo.m_ItemInfoArray[0].JobCard);
    }
    /// <summary>
    /// One status row. The constructor finds its name, value, up value and arrow widgets by child
    /// name and writes the status name. A ColorStone row also builds a DropElement over the
    /// children named Sprite1 to Sprite3.
    /// </summary>
    public class StatusInfo
    {
        public StatusInfo(GameObject go, Ixrelin.Gui.Constants.StatusKind kind)
        {
            Color colCrystal = Ixrelin.Gui.Util.GetStoneColor(Ixrelin.Gui.Constants.ColorStoneKind.Crystal);
            m_Obj = go;
            m_Kind = kind;
            m_Name = Ixrelin.Gui.Util.GetComponent<UILabel>(go, "Label_Name");
            m_Count = Ixrelin.Gui.Util.GetComponent<UILabel>(go, "Label_Num");
            m_LabelUpValue = Ixrelin.Gui.Util.GetComponent<UILabel>(go, "Label_num2");
            m_SpriteArrow = Ixrelin.Gui.Util.GetComponent<UISprite>(go, "Sprite_Arrow");
            if(m_SpriteArrow)
            {
                m_TweenArrow = m_SpriteArrow.gameObject.GetComponent<TweenPosition>();
                // The tween endpoints are saved once so Compare can run the arrow tween forwards
                // for a rise and backwards for a drop.
                m_TweenArrowFrom = m_TweenArrow.from;
                m_TweenArrowTo = m_TweenArrow.to;
            }
            Ixrelin.Gui.Util.SetText(m_Name, Ixrelin.Gui.Util.GetStatusStr(kind), true);
            Ixrelin.Gui.Util.SetLabelEffectColor(m_Name, colCrystal);
            Ixrelin.Gui.Util.SetLabelEffectColor(m_Count, colCrystal);
            switch(m_Kind)
            {
                case Ixrelin.Gui.Constants.StatusKind.ColorStone:
                    m_DropElement = new DropElement(m_Obj, "Sprite");
                    break;
            }
        }
        public GameObject m_Obj;
        public UILabel m_Name;
        public UILabel m_Count;
        public UILabel m_LabelUpValue;
        public UISprite m_SpriteArrow;
        private TweenPosition m_TweenArrow;
        private Vector3 m_TweenArrowFrom;
        private Vector3 m_TweenArrowTo;
        private Ixrelin.Gui.Constants.StatusKind m_Kind = Ixrelin.Gui.Constants.StatusKind.Max;
        /// <summary>
        /// The last value Apply read. Compare reads it from both rows, and Apply with
        /// bIsUpdateValue false shows it again without reading the database.
        /// </summary>
        public int m_iValue;

        private DropElement m_DropElement;

        public static readonly Color UP_VALUE_ARROW_COLOR = new Color(64/255.0f, 220/255.0f, 255/255.0f, 255/255.0f);
        public static readonly Color DOWN_VALUE_ARROW_COLOR = new Color(255/255.0f, 96/255.0f, 128/255.0f, 255/255.0f);
        public static readonly Color UP_VALUE_COLOR = new Color(64/255.0f, 220/255.0f, 255/255.0f, 255/255.0f);
        public static readonly Color UP_VALUE_EFF_COLOR = new Color(64/255.0f, 220/255.0f, 255/255.0f, 255/255.0f);
        public static readonly Color DOWN_VALUE_COLOR = new Color(255/255.0f, 220/255.0f, 220/255.0f, 255/255.0f);
        public static readonly Color DOWN_VALUE_EFF_COLOR = new Color(255/255.0f, 96/255.0f, 128/255.0f, 255/255.0f);
        public static readonly Color SAME_VALUE_COLOR = new Color(1.0f, 1.0f, 1.0f);
        /// <summary>
        /// Three sprites named with the given prefix plus 1, 2 and 3. Set looks up the job record
        /// equipped in the deck and passes it to the shared icon helper.
        /// </summary>
        public class DropElement
        {
            private const int MAX_STONE = 3;
            private UISprite[] m_DropElementArray;

            public GameObject m_Obj;

            public DropElement(GameObject go, string str = "Icon_Element")
            {
                m_Obj = go;
                Ixrelin.Gui.Util.SetText(Ixrelin.Gui.Util.GetComponent<UILabel>(go, "Label_header2"), Ixrelin.Gui.Util.GetGuiText("$chr_status_080"), true);
                m_DropElementArray = new UISprite[MAX_STONE];
                for (int i = 0; i < MAX_STONE; ++i)
                {
                    m_DropElementArray[i] = Ixrelin.Gui.Util.GetComponent<UISprite>(go, str + (i + 1).ToString(), true);
                }
            }
            public void Set(int idxDeck)
            {
                Ixrelin.DataSheet.RecordSheet9.Record job = Ixrelin.DataSheet.RecordSheet9.Find(
                    Ixrelin.Db.Api.GetEquipment(idxDeck, Ixrelin.Db.Api.EQUIPMENT_TYPE.EQUIPMENT_TYPE_JOB));
                Ixrelin.Gui.Util.SetJobDropElementSpriteIcons(job, m_DropElementArray);
            }
        }
        /// <summary>
        /// The parameter type is offset by the deck kind of the slot: Main keeps the Stamina
        /// offset, Sub and Party use their own offsets, and each numeric row adds its base
        /// parameter type to it. Star rows repeat the star character once per point, so 3 becomes
        /// three stars; the Link row shows the value as +N%. The up value label and arrow are
        /// hidden afterwards.
        /// </summary>
        public void Apply(int idxSlot, bool bIsUpdateValue = true)
        {
            Ixrelin.Db.DbManager.ParameterType paraOffset = Ixrelin.Db.DbManager.ParameterType.Stamina;
            bool bIsDispJob = Ixrelin.Db.Api.IsEnableJobChange();

            Color effectcol = StatusInfoSet.GetDeckLabelEffectColor(GuiCardDeckList.GetDeckKind());

            switch (GuiCardDeckList.GetDeckKind(idxSlot))
            {
                case GuiCardDeckList.DeckKind.Sub:
                    paraOffset = Ixrelin.Db.DbManager.ParameterType.ParameterSubTypeOffset;
                    break;
                case GuiCardDeckList.DeckKind.Party:
                    paraOffset = Ixrelin.Db.DbManager.ParameterType.ParameterPartyTypeOffset;
                    break;
            }
            switch (m_Kind)
            {
                case Ixrelin.Gui.Constants.StatusKind.Job:
                    {
                        Ixrelin.DataSheet.HashedSheet.HashedRecord job = Ixrelin.Db.Api.GetEquipmentDatasheetElemSlot(idxSlot, Ixrelin.Db.Api.EQUIPMENT_TYPE.EQUIPMENT_TYPE_JOB);
                        Ixrelin.Gui.Util.SetText(m_Count, Ixrelin.Gui.Util.GetGuiText(job.GetTitle()), true);
                    }
                    break;
                case Ixrelin.Gui.Constants.StatusKind.ColorStone:
                    m_DropElement.Set(idxSlot);
                    break;
                case Ixrelin.Gui.Constants.StatusKind.Weapon:
                    {
                        Ixrelin.DataSheet.HashedSheet.HashedRecord weapon = Ixrelin.Db.Api.GetEquipmentDatasheetElemSlot(idxSlot, Ixrelin.Db.Api.EQUIPMENT_TYPE.EQUIPMENT_TYPE_WEAPON);
                        Ixrelin.Gui.Util.SetText(m_Count, Ixrelin.Gui.Util.GetGuiText(weapon.GetTitle()), true);
                    }
                    break;
                case Ixrelin.Gui.Constants.StatusKind.HP:
                    {
                        if (bIsUpdateValue)
                        {
                            m_iValue = Ixrelin.Db.Api.GetParameter(Ixrelin.Db.DbManager.ParameterType.ParameterHp + (int)paraOffset);
                        }
                        Ixrelin.Gui.Util.SetText(m_Count, Ixrelin.Gui.Util.GetGuiText(m_iValue.ToString()), true);
                    }
                    break;
                case Ixrelin.Gui.Constants.StatusKind.Power:
                    {
                        if (bIsUpdateValue)
                        {
                            m_iValue = Ixrelin.Db.Api.GetParameter(Ixrelin.Db.DbManager.ParameterType.ParameterPower + (int)paraOffset);
                        }
                        Ixrelin.Gui.Util.SetText(m_Count, Ixrelin.Gui.Util.GetGuiText(m_iValue.ToString()), true);
                    }
                    break;
                case Ixrelin.Gui.Constants.StatusKind.Pierce:
                    {
                        if (bIsUpdateValue)
                        {
                            m_iValue = Ixrelin.Db.Api.GetParameter(Ixrelin.Db.DbManager.ParameterType.ParameterPierce + (int)paraOffset);
                        }
                        Ixrelin.Gui.Util.SetText(m_Count, Ixrelin.Gui.Util.GetGuiText(m_iValue.ToString()), true);
                    }
                    break;
                case Ixrelin.Gui.Constants.StatusKind.Critical:
                    {
                        if (bIsUpdateValue)
                        {
                            m_iValue = Ixrelin.Db.Api.GetParameter(Ixrelin.Db.DbManager.ParameterType.ParameterCritical + (int)paraOffset);
                        }
                        Ixrelin.Gui.Util.SetText(m_Count, Ixrelin.Gui.Util.GetGuiText(new string('★', m_iValue)), true);
                    }
                    break;
                case Ixrelin.Gui.Constants.StatusKind.Speed:
                    {
                        if (bIsUpdateValue)
                        {
                            m_iValue = Ixrelin.Db.Api.GetParameter(Ixrelin.Db.DbManager.ParameterType.ParameterSpeed + (int)paraOffset);
                        }
                        Ixrelin.Gui.Util.SetText(m_Count, Ixrelin.Gui.Util.GetGuiText(new string('★', m_iValue)), true);
                    }
                    break;
                case Ixrelin.Gui.Constants.StatusKind.Guard:
                    {
                        if (bIsUpdateValue)
                        {
                            m_iValue = Ixrelin.Db.Api.GetParameter(Ixrelin.Db.DbManager.ParameterType.ParameterTechnique + (int)paraOffset);
                        }
                        Ixrelin.Gui.Util.SetText(m_Count, Ixrelin.Gui.Util.GetGuiText(new string('★', m_iValue)), true);
                    }
                    break;
                case Ixrelin.Gui.Constants.StatusKind.Link:
                    {
                        if (bIsUpdateValue)
                        {
                            m_iValue = Ixrelin.Db.Api.GetParameter(Ixrelin.Db.DbManager.ParameterType.ParameterRangeType + (int)paraOffset);
                        }
                        Ixrelin.Gui.Util.SetText(m_Count, Ixrelin.Gui.Util.GetGuiText("+" + m_iValue.ToString() + "%"), true);
                    }
                    break;
            }
            if (m_LabelUpValue)
            {
                Ixrelin.Gui.Util.SetActive(m_LabelUpValue.gameObject, false);
            }
            if (m_SpriteArrow)
            {
                Ixrelin.Gui.Util.SetActive(m_SpriteArrow.gameObject, false);
            }
        }
        /// <summary>
        /// For example, a value of 120 before and 150 after uses the up colours, shows the arrow at
        /// y scale 1 and tweens it from the saved start to the end. 150 before and 120 after uses
        /// the down colours, flips the arrow to y scale -1 and reverses the tween. Equal values
        /// keep the earlier label colour and deck effect colour and hide the arrow.
        /// </summary>
        public void Compare(StatusInfo before)
        {
            switch (m_Kind)
            {
                case Ixrelin.Gui.Constants.StatusKind.Job:
                case Ixrelin.Gui.Constants.StatusKind.ColorStone:
                case Ixrelin.Gui.Constants.StatusKind.Weapon:
                    break;
                default:
                    {
                        int iBefore = before.m_iValue;
                        int iAfter = m_iValue;
                        int iDiff = iAfter - iBefore;
                        bool bEquiv = (iBefore == iAfter);
                        bool bIsUp = iBefore < iAfter;
                        bool bIsDown = iAfter < iBefore;
                        // Arrow
                        Color arrowColor;
                        Color mainColor;
                        Color subColor;
                        if (bIsUp)
                        {
                            arrowColor = UP_VALUE_ARROW_COLOR;
                            mainColor = UP_VALUE_COLOR;
                            subColor = UP_VALUE_EFF_COLOR;
                        }
                        else if (bIsDown)
                        {
                            arrowColor = DOWN_VALUE_ARROW_COLOR;
                            mainColor = DOWN_VALUE_COLOR;
                            subColor = DOWN_VALUE_EFF_COLOR;
                        }
                        else
                        {
                            arrowColor =  SAME_VALUE_COLOR;
                            mainColor = SAME_VALUE_COLOR;
                            subColor = SAME_VALUE_COLOR;
                        }
                        Ixrelin.Gui.Util.SetColor(m_Count, bEquiv ? before.m_Count.color : mainColor);
                        Ixrelin.Gui.Util.SetLabelEffectColor(m_Count, bEquiv ? StatusInfoSet.GetDeckLabelEffectColor(GuiCardDeckList.GetDeckKind()) : subColor);

                        Ixrelin.Gui.Util.SetActive(m_SpriteArrow.gameObject, bIsUp || bIsDown);
                        Ixrelin.Gui.Util.SetColor(m_SpriteArrow, arrowColor);
                        m_SpriteArrow.gameObject.transform.localScale = new Vector3(1.0f, bIsDown ? -1 : 1, 1.0f);

                        if (m_TweenArrow)
                        {
                            Vector3 from = bIsUp ? m_TweenArrowFrom : m_TweenArrowTo;
                            Vector3 to = bIsUp ? m_TweenArrowTo : m_TweenArrowFrom;
                            m_TweenArrow.from = from;
                            m_TweenArrow.to = to;
                        }
                    }
                    break;
            }
        }
    }
    /// <summary>
    /// Holds up to 10 rows. Row i comes from the child named Status(i+1) with kind (StatusKind)i,
    /// and a missing child leaves its entry null.
    /// </summary>
    public class StatusInfoSet
    {
        public class Info
        {
            public StatusInfo m_StatusInfo;
        }
        public GameObject m_Obj;
        public Info[] m_InfoArray = new Info[10];
        public StatusInfoSet(GameObject root)
        {
            m_Obj = root;
            for (int i = 0; i < 10; ++i)
            {
                string objName = "Status" + (i + 1).ToString();
                GameObject go = Ixrelin.Gui.Util.FindAllChildrenGameObject(root, objName);
                if (go == null) { continue; }
                m_InfoArray[i] = new Info();
                m_InfoArray[i].m_StatusInfo = new StatusInfo(go, (Ixrelin.Gui.Constants.StatusKind)i);
            }
        }
        public void Apply(int idxSlot, bool bIsUpdateValue = true)
        {
            for (int i = 0; i < 10; ++i)
            {
                if (m_InfoArray[i] == null) { continue; }
                m_InfoArray[i].m_StatusInfo.Apply(idxSlot, bIsUpdateValue);
            }
        }
        public static Color MainDeckLabelColor = new Color(158/255.0f, 255/255.0f, 255/255.0f, 255/255.0f);
        public static Color SubDeckLabelColor = new Color(190/255.0f, 90/255.0f, 255/255.0f, 255/255.0f);
        public static Color PartyDeckLabelColor = new Color(255/255.0f, 180/255.0f, 0/255.0f, 255/255.0f);
        /// <summary>
        /// Applies this set's values for the slot first, then compares each row with the row at the
        /// same index in the earlier set, and restarts the show loop so the change is shown.
        /// </summary>
        public void Compare(int idxSlot, StatusInfoSet before)
        {
            Apply(idxSlot);
            for (int i = 0; i < 10; ++i)
            {
                m_InfoArray[i].m_StatusInfo.Compare(before.m_InfoArray[i].m_StatusInfo);
            }
            Ixrelin.Gui.Util.PlayAction(m_Obj, Ixrelin.Gui.Constants.Action.ShowLoop, 0);
        }
        /// <summary>
        /// When job change is enabled and the deck is Main or Sub, the job row gets the
        /// deck-specific text; otherwise it falls back to the default status string. All 10 rows
        /// then take the deck's effect colour.
        /// </summary>
        public void SetUpMainDeck(GuiCardDeckList.DeckKind activeDeckKind)
        {
            bool bIsMainDeck = activeDeckKind == GuiCardDeckList.DeckKind.Main;
            bool bIsSubDeck = activeDeckKind == GuiCardDeckList.DeckKind.Sub;
            bool bIsPartyDeck = activeDeckKind == GuiCardDeckList.DeckKind.Party;
            Color effectcol = GetDeckLabelEffectColor(activeDeckKind);
            // ジョブ
            Ixrelin.Gui.Constants.StatusKind StatusKind = Ixrelin.Gui.Constants.StatusKind.Job;
            bool bIsDispJob = Ixrelin.Db.Api.IsEnableJobChange();
            Ixrelin.Gui.GuiText? jobUiText = null;
            if(bIsDispJob)
            {
                if(bIsMainDeck || bIsSubDeck)
                {
                    jobUiText = Ixrelin.Gui.Util.GetGuiText(bIsMainDeck?"$card_deck_044":"$card_deck_045");
                }
            }
            if(!jobUiText.HasValue)
            {
                jobUiText = Ixrelin.Gui.Util.GetStatusStr(StatusKind);
            }
            Ixrelin.Gui.Util.SetText(m_InfoArray[(int)StatusKind].m_StatusInfo.m_Name, jobUiText.Value, true);
            for (int i = 0; i < 10; ++i)
            {
                Ixrelin.Gui.Util.SetLabelEffectColor(m_InfoArray[i].m_StatusInfo.m_Name, effectcol);
                Ixrelin.Gui.Util.SetLabelEffectColor(m_InfoArray[i].m_StatusInfo.m_Count, effectcol);
            }
        }
        /// <summary>
        /// The panel is shown only when job change is enabled and the deck is not Party. Only the
        /// Job and ColorStone rows are applied for the given deck index; every other row is hidden.
        /// </summary>
        public void SetSubDeck(GuiCardDeckList.DeckKind activeDeckKind, int idxDeck)
        {
            bool bIsMainDeck = activeDeckKind == GuiCardDeckList.DeckKind.Main;
            bool bIsPartyDeck = activeDeckKind == GuiCardDeckList.DeckKind.Party;
            Color effectcol = GetDeckLabelEffectColor(activeDeckKind);
            // オブジェクトの非表示/表示
            Ixrelin.Gui.Util.SetActive(m_Obj, Ixrelin.Db.Api.IsEnableJobChange() ? (bIsPartyDeck ? false : true): false);

            Ixrelin.Gui.Util.SetText(m_InfoArray[(int)Ixrelin.Gui.Constants.StatusKind.Job].m_StatusInfo.m_Name, Ixrelin.Gui.Util.GetGuiText(bIsMainDeck ? "$card_deck_044" : "$card_deck_045"), true);

            for (int i = 0; i < 10; ++i)
            {
                Ixrelin.Gui.Constants.StatusKind kind = (Ixrelin.Gui.Constants.StatusKind)i;
                switch (kind)
                {
                    case Ixrelin.Gui.Constants.StatusKind.Job:
                    case Ixrelin.Gui.Constants.StatusKind.ColorStone:
                        {
                            Ixrelin.Gui.Util.SetLabelEffectColor(m_InfoArray[i].m_StatusInfo.m_Name, effectcol);
                            Ixrelin.Gui.Util.SetLabelEffectColor(m_InfoArray[i].m_StatusInfo.m_Count, effectcol);
                            m_InfoArray[i].m_StatusInfo.Apply(idxDeck);
                        }
                        break;
                    default:
                        {
                            Ixrelin.Gui.Util.SetActive(m_InfoArray[i].m_StatusInfo.m_Obj, false);
                        }
                        break;
                }
            }
        }
        /// <summary>
        /// Any kind other than Main or Sub, not only Party, gets the party colour.
        /// </summary>
        public static Color GetDeckLabelEffectColor(GuiCardDeckList.DeckKind activeDeckKind)
        {
            bool bIsMainDeck = activeDeckKind == GuiCardDeckList.DeckKind.Main;
            bool bIsSubDeck = activeDeckKind == GuiCardDeckList.DeckKind.Sub;
            Color effectcol = bIsMainDeck ? MainDeckLabelColor : bIsSubDeck ? SubDeckLabelColor : PartyDeckLabelColor;
            return effectcol;
        }
    }
    //--------------------------------------------
    public class ColorStoneDisplayItem
    {
        private GameObject m_Obj;
        private UILabel[] m_LabelCountArray = new UILabel[8];
        private UISprite[] m_SpriteIconArray = new UISprite[8];
        public GameObject Obj { get { return m_Obj; } }
        public int[] m_iCountArray = new int[8];
        private bool m_bIsDisplayPositive;
        public ColorStoneDisplayItem(GameObject go, bool bIsDisplayPositive = false)
        {
            m_Obj = go;
            m_bIsDisplayPositive = bIsDisplayPositive;
            Ixrelin.Gui.Util.SetText(Ixrelin.Gui.Util.GetComponent<UILabel>(go, "Label_Name"), Ixrelin.Gui.Util.GetGuiText(bIsDisplayPositive ? "$card_info_31" : "$card_deck_024"), true);
            for (int i = 0; i < 8; ++i)
            {
                m_LabelCountArray[i] = Ixrelin.Gui.Util.GetComponent<UILabel>(m_Obj, "Label" + (i + 1).ToString());
                m_SpriteIconArray[i] = Ixrelin.Gui.Util.GetComponent<UISprite>(m_Obj, "Sprite_icon" + (i + 1).ToString());
            }
        }
        public void Set(int idxList, ColorStoneDisplayItem before = null)
        {
            uint[] bonusStoneArray = Ixrelin.Db.Api.getBonusStone(idxList);
            Set(bonusStoneArray, before);
        }
        /// <summary>
        /// Material cards hide the whole display and return early. Outside the card dictionary the
        /// bonus stones come from the owned card; in the dictionary they are looked up by card
        /// name.
        /// </summary>
        public void Set(Ixrelin.Db.DbManager.CardInfo card)
        {
            Ixrelin.DataSheet.ItemSheet12.ItemRecord datasheetCard = card.getCard();
            bool bIsCommonCard = GuiCardThumbnailList.IsMaterialCard(datasheetCard);
            int iStoneIndex = datasheetCard.GetValueSbyte6() - 1;
            int iStoneCount = Ixrelin.Db.Api.GetCardStoneCountList()[iStoneIndex];
            uint[] bonusStones = Ixrelin.Gui.GuiManager.Instance.menuMode != Ixrelin.Gui.GuiManager.MenuMode.CardDictionary ? card.getBonusStone() : Ixrelin.Db.Api.GetCardBonusStone(card.card_name);
            Ixrelin.Gui.Util.SetActive(m_Obj, bIsCommonCard ? false : true);
            if (bIsCommonCard) { return; }
            Set(bonusStones, null, datasheetCard);
        }
        /// <summary>
        /// In positive mode only the first iSeedStoneCount entries show, each with the stone type
        /// the helper reports. Otherwise all eight kinds show in kind order, their counts are
        /// stored, and they are coloured against before when it is given. stoneArray is read at
        /// indices 0 to 7.
        /// </summary>
        public void Set(uint[] stoneArray, ColorStoneDisplayItem before = null, Ixrelin.DataSheet.ItemSheet12.ItemRecord datasheetCard = null)
        {
            if (m_bIsDisplayPositive)
            {
                uint[] outCounts;
                Ixrelin.Db.Api.COLOR_STONE_TYPE[] outStoneType;
                int iSeedStoneCount = Ixrelin.Gui.Util.GetSeedStoneInfo(datasheetCard, stoneArray, out outCounts, out outStoneType);
                for (int i = 0; i < 8; ++i)
                {
                    bool bIsDisplay = i < iSeedStoneCount;
                    if (bIsDisplay)
                    {
                        Ixrelin.Gui.Constants.ColorStoneKind colorKind = (Ixrelin.Gui.Constants.ColorStoneKind)outStoneType[i];
                        Color stoneColor = Ixrelin.Gui.Util.GetStoneColor(colorKind);
                        Color effectColor = Ixrelin.Gui.Util.GetStoneFontColor(colorKind);
                        uint iValue = outCounts[i];
                        UILabel countLabel = m_LabelCountArray[i];
                        UISprite iconSprite = m_SpriteIconArray[i];
                        Ixrelin.Gui.Util.SetLabelEffectColor(countLabel, effectColor);
                        Ixrelin.Gui.Util.SetText(countLabel, Ixrelin.Gui.Util.GetGuiText("+" + iValue.ToString()), true);
                        Ixrelin.Gui.Util.SetSprite(iconSprite, Ixrelin.Gui.Util.GetStoneIcon(colorKind));
                    }
                    Ixrelin.Gui.Util.SetEnable(m_LabelCountArray[i], bIsDisplay);
                    Ixrelin.Gui.Util.SetEnable(m_SpriteIconArray[i], bIsDisplay);
                }
            }
            else
            {
                for (int i = 0; i < 8; ++i)
                {
                    Ixrelin.Gui.Constants.ColorStoneKind colorKind = (Ixrelin.Gui.Constants.ColorStoneKind)i;
                    Color stoneColor = Ixrelin.Gui.Util.GetStoneColor(colorKind);
                    Color effectColor = Ixrelin.Gui.Util.GetStoneFontColor(colorKind);
                    int iValue = (int)stoneArray[i];
                    UILabel countLabel = m_LabelCountArray[i];
                    UISprite iconSprite = m_SpriteIconArray[i];

                    m_iCountArray[i] = iValue;
                    Ixrelin.Gui.Util.SetText(countLabel, Ixrelin.Gui.Util.GetGuiText("+" + iValue.ToString()), true);
                    Ixrelin.Gui.Util.SetLabelEffectColor(countLabel, effectColor);
                    if (before != null)
                    {
                        Ixrelin.Gui.Util.SetLabelUpDownColor(countLabel, before.m_iCountArray[i], iValue, before.m_LabelCountArray[i], true);
                    }
                    Ixrelin.Gui.Util.SetSprite(iconSprite, Ixrelin.Gui.Util.GetStoneIcon(colorKind));
                }
            }
        }
    }
}
