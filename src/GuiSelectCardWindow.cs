/*
 * Runs a card selection screen around a GuiCardThumbnailList, which holds the cards and the
 * current selection. Over several frames it builds buttons, labels, filter tabs, a checkbox, the
 * sort windows and an auto-sale filter window. OnUpdateProduct drives a state machine: Init,
 * InitWait, then hidden; after Show it goes WaitShow and then WaitSelect; the edit states come
 * back to WaitSelect; WaitHide ends in End. Button handlers act only in WaitSelect. SetUp picks
 * the visible controls, the selection limit and the display type for a list kind, rebuilds the
 * list and restores a scroll position saved per kind and warehouse view; hiding saves that
 * position.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Ixrelin.Db;
using Ixrelin.Gui;
using Api = Ixrelin.Gui.Api;

public class GuiSelectCardWindow : GuiProduct {
    /// <summary>
    /// Starts at Init because Init is the enum's first value, so the first OnUpdateProduct begins
    /// initialisation.
    /// </summary>
    private Status m_Status;

    private const int MAX_SCROLL_COL = 2;
    /// <summary>
    /// Row is the list kind's integer value and column is 1 in warehouse view, else 0, so each kind
    /// must map below 16. _BackUpScrollBar writes it and SetUp reads it back.
    /// </summary>
    private float[,] m_ScrollBarPosArray = new float[16, MAX_SCROLL_COL]; // The second parameter is assumed to use key of warehouse
    /// <summary>
    /// Indexed by GuiSortCardWindow.Kind's integer value; _InitFunc creates no instance for the
    /// SkillCard slot.
    /// </summary>
    public GuiSortCardWindow[] m_SortCardWindowArray = new GuiSortCardWindow[3];
    private Api.GuiHandle[] m_SortCardWindowHandleArray = new Api.GuiHandle[3];
    public GuiCardThumbnailList m_ThumbnailList;


    /// <summary>
    /// Checked by __OnClickSortButton after the state check; false silently ignores the click.
    /// </summary>
    private bool m_bEnableSortButton = true;
    private bool m_bEnableToggleButton = true;
    private AutoAbilityToolTipWindow m_AutoAbilityToolTipWindow;

    public GameObject m_ToggleButtonObj;
    public GameObject m_SortButtonObj;
    public GameObject m_ClearButtonObj;
    public GameObject m_OKButtonObj;
    public GameObject m_BottomLabelSetObj;

    public GameObject m_WarehouseMoveButtonObj;
    public GameObject m_WarehouseResetButtonObj;
    public GameObject m_WarehouseToggleButtonObj;
    public GameObject[] m_WarehouseToggleButtonObjArray;
    public BadgeDisplayItem[] m_WarehouseToggleButtonBadgeArray;
    /// <summary>
    /// Enabled and disabled together with m_ClearButtons by _UpdateClearButtonStatus, whenever the
    /// selection is or stops being empty.
    /// </summary>
    UIButton[] m_WarehouseResetButtons;
    UIButton[] m_ClearButtons;

    public GuiAutoSaleFilterWindow          m_AutoSaleFilterWindow;
    Api.GuiHandle                           m_AutoSaleFilterWindowHandle;

    GameObject                              m_Sprite_BlackBgObj;
    UILabel m_LabelDisplayTypeButton;

    /// <summary>
    /// Set only after _InitFunc has run to its end; OnHide ignores calls until then.
    /// </summary>
    bool m_bInit;
    bool m_bEnableRedFlashCostLabel = false;
    /// <summary>
    /// Stepped by hand, one MoveNext per frame from OnUpdateProduct, rather than run by Unity's
    /// coroutine runner.
    /// </summary>
    IEnumerator m_InitFunc;

    g_CardFilterTab m_CardFilterTab;


    CheckBoxInfo m_CheckBoxInfo;

    /// <summary>
    /// Display type saved when the CompositSrc checkbox forces the Revival view, and restored when
    /// it is unchecked.
    /// </summary>
    GuiCardThumbnailList.StatusType m_BackUpStatus;

    public bool IsEnd { get { return m_Status == Status.End; } }
    public bool IsWaitSelect { get { return m_Status == Status.WaitSelect; } }
    public bool EnableSortButton { get { return m_bEnableSortButton; } set { m_bEnableSortButton = value; } }
    public bool EnableToggleButton { get { return m_bEnableToggleButton; } set { m_bEnableToggleButton = value; } }
    /// <summary>
    /// While true and in WaitSelect, the cost label flashes between white and red every frame.
    /// Clearing it resets both the colour and the effect colour to white, so the label does not
    /// keep the last flash colour.
    /// </summary>
    public bool EnableRedFlashCostLabel {
        get { return m_bEnableRedFlashCostLabel; }
        set {
            m_bEnableRedFlashCostLabel = value;
            if (!value) {
                Util.SetColor(m_CardSellLabelDisplayItem.m_Label_Cost, Color.white);
                Util.SetLabelEffectColor(m_CardSellLabelDisplayItem.m_Label_Cost, Color.white);
            }
        }
    }
    public UILabel m_LabelSort;
    public UILabel m_LabelListTitleLeft;
    public UILabel m_LabelListTitleRight;
    private UILabel m_LabelOKButton;


    /// <summary>
    /// Cycle orders used by the display toggle button; __OnClickDisplayToggleButton picks one of
    /// these lists by list kind.
    /// </summary>
    List<GuiCardThumbnailList.StatusType> m_StatusTypeListDefault = new List<GuiCardThumbnailList.StatusType>();
    List<GuiCardThumbnailList.StatusType> m_StatusTypeListComposit = new List<GuiCardThumbnailList.StatusType>();
    List<GuiCardThumbnailList.StatusType> m_StatusTypeListCompositSrc = new List<GuiCardThumbnailList.StatusType>();
    List<GuiCardThumbnailList.StatusType> m_StatusTypeListRevival = new List<GuiCardThumbnailList.StatusType>();
    List<GuiCardThumbnailList.StatusType> m_StatusTypeListSell = new List<GuiCardThumbnailList.StatusType>();
    List<GuiCardThumbnailList.StatusType> m_StatusTypeListSkillCard = new List<GuiCardThumbnailList.StatusType>();

    public g_CardIconHelpLabel  m_CardIconHelpLabel;

    public CardSellLabelDisplayItem m_CardSellLabelDisplayItem;

    public CheckBoxInfo CheckBoxInfo { get { return m_CheckBoxInfo; } }
    public AutoAbilityToolTipWindow autoAbilityToolTipWindow { get { return m_AutoAbilityToolTipWindow; } }

    public override void Init(Api.CreateInstanceArg tag) {
        base.Init(tag);
    }
    protected override void OnStartProduct() {
        m_bIsSkipShowAction = true;
        base.OnStartProduct();
    }
    protected override void OnDestroyProduct() {
        base.OnDestroyProduct();
    }

    /// <summary>
    /// Gives a label a click target: a BoxCollider that resizes with the widget, and a
    /// UIButtonMessage that calls the named method on this window's object on click.
    /// </summary>
    void _CreateAutoScrollEvent(UIWidget widget, string strFunc) {
        BoxCollider boxCollider = widget.gameObject.AddComponent<BoxCollider>();
        UIButtonMessage buttonMessage = widget.gameObject.AddComponent<UIButtonMessage>();
        widget.autoResizeBoxCollider = true;
        widget.ResizeCollider();
        buttonMessage.trigger = UIButtonMessage.Trigger.OnClick;
        buttonMessage.target = gameObject;
        buttonMessage.functionName = strFunc;
    }

    /// <summary>
    /// Steps through this coroutine once per frame from OnUpdateProduct, and each yield moves the
    /// rest of the setup to a later frame. Some controls are checked for existence before use;
    /// others, such as the toggle, sort, clear and OK buttons, must exist in the layout.
    /// </summary>
    IEnumerator _InitFunc() {
        GameObject go = gameObject;

        Util.ConsoleLogSeparator();
        Util.ConsoleLog(!MainLoop.IsTTY() ? "" : "GuiSelectCardWindow._InitFunc() Begin");
        Util.ConsoleLogSeparator();

        Util.s_InitTimer.Start();

        SetupShowHideLayoutControl(false, 0.25f, 0.25f);

        {
            // Every cycle list starts with these four types in this order, and its extra type goes
            // last. For example, the sell cycle is Default, Ability, Seed, Awake, Sell; the skill
            // card list holds only Default and Seed.
            GuiCardThumbnailList.StatusType[] defaultArray = new GuiCardThumbnailList.StatusType[] {
                GuiCardThumbnailList.StatusType.Default,
                GuiCardThumbnailList.StatusType.Ability,
                GuiCardThumbnailList.StatusType.Seed,
                GuiCardThumbnailList.StatusType.Awake,
            };
            m_StatusTypeListDefault.AddRange(defaultArray);
            m_StatusTypeListComposit.AddRange(defaultArray);
            m_StatusTypeListComposit.Add(GuiCardThumbnailList.StatusType.CompositMaterialCard);
            m_StatusTypeListCompositSrc.AddRange(defaultArray);
            m_StatusTypeListCompositSrc.Add(GuiCardThumbnailList.StatusType.Revival);
            m_StatusTypeListRevival.AddRange(defaultArray);
            m_StatusTypeListRevival.Add(GuiCardThumbnailList.StatusType.Revival);
            m_StatusTypeListSell.AddRange(defaultArray);
            m_StatusTypeListSell.Add(GuiCardThumbnailList.StatusType.Sell);
            m_StatusTypeListSkillCard.Add(GuiCardThumbnailList.StatusType.Default);
            m_StatusTypeListSkillCard.Add(GuiCardThumbnailList.StatusType.Seed);
        }

        // Sets every saved scroll position to 0 before any SetUp reads the array.
        for (int idx_0 = 0; idx_0 < m_ScrollBarPosArray.GetLength (0); ++idx_0) {
            for (int idx_1 = 0; idx_1 < m_ScrollBarPosArray.GetLength (1); ++idx_1) {
                m_ScrollBarPosArray[idx_0, idx_1] = 0.0f;
            }
        }

        go = GetLayoutControl("scroll1");
        if (go) {
            GuiProduct cmp = go.GetComponent<GuiProduct>();

            // Adds the card list as a component on the scroll control and drains its creation
            // coroutine, yielding one frame per step; most later code assumes m_ThumbnailList
            // exists.
            m_ThumbnailList = go.AddComponent<GuiCardThumbnailList>();
            IEnumerator initFunc = m_ThumbnailList._Create(Api.GetResource(GuiManager.ResourcePack.ResidentPack, GuiManager.ResidentResource.g_CardFrameThumbnail.ToString()));
            while (initFunc.MoveNext()) yield return null;
        }

        go = GetLayoutControl("label1");
        if (go) {
            m_LabelListTitleLeft = go.GetComponentInChildren<UILabel>();
            Util.SetText(m_LabelListTitleLeft, Util.GetGuiText("$card_info_014"));
            // A click on either title label scrolls with index 0, which springs the panel to the
            // fixed -230 position.
            _CreateAutoScrollEvent(m_LabelListTitleLeft, "__OnClickAutoScroll_0");
        }

        go = GetLayoutControl("label2");
        if (go) {
            m_LabelListTitleRight = go.GetComponentInChildren<UILabel>();
            Util.SetText(m_LabelListTitleRight);
            _CreateAutoScrollEvent(m_LabelListTitleRight, "__OnClickAutoScroll_0");
        }

        go = GetLayoutControl("UniqueName_09");
        if (go) {
            m_BottomLabelSetObj = go;
            // Wraps the bottom label set; a click on its title or select label scrolls with index
            // 1, toward the end of the list.
            m_CardSellLabelDisplayItem = new CardSellLabelDisplayItem(go);
            Util.SetupElectricBulletinBoard(m_CardSellLabelDisplayItem.m_Label_Title);
            _CreateAutoScrollEvent(m_CardSellLabelDisplayItem.m_Label_Title, "__OnClickAutoScroll_1");
            _CreateAutoScrollEvent(m_CardSellLabelDisplayItem.m_Label_Select, "__OnClickAutoScroll_1");
        }

        go = GetLayoutControl("UniqueName_10");
        if (go) {
            m_CardIconHelpLabel = new g_CardIconHelpLabel(go);
        }

        // When the init timer's IsStep reports true, waits one frame and restarts the timer, which
        // splits the work across frames.
        if (Util.s_InitTimer.IsStep("GuiSelectCardWindow 1")) {
            yield return null;
            Util.s_InitTimer.Start();
        }

        go = GetLayoutControl("button3");
        // The toggle label is read back from the created button so _UpdateDisplayTypeButtonLabel
        // can rewrite it for each display type.
        m_ToggleButtonObj = Util.SetUpButton(go, gameObject, "__OnClickDisplayToggleButton", string.Empty, "Button");
        m_LabelDisplayTypeButton = m_ToggleButtonObj.GetComponentInChildren<UILabel>();
        _UpdateDisplayTypeButtonLabel();

        go = GetLayoutControl("button1");
        m_SortButtonObj = Util.SetUpButton(go, gameObject, "__OnClickSortButton", string.Empty, "Button");
        m_LabelSort = go.GetComponentInChildren<UILabel>();

        go = GetLayoutControl("FieldBlackBg");
        m_Sprite_BlackBgObj = go;
        Util.SetActive(go, true);
        UISprite m_Sprite_Blackbg = Util.GetComponent<UISprite>(go, "Sprite_Blackbg", true);

        go = GetLayoutControl("OKButton");
        Util.SetActive(go, false);

        go = GetLayoutControl("UniqueName");
        m_ClearButtonObj = go;
        // The flag is false only while this button is set up and goes back to true afterward; the
        // OK, reset and move buttons use the same bracket.
        Util.s_IgnoreButtonDisableColor = false;
        // The clear button gets no click method here; only its UIButton components are kept for
        // enabling, and SetUp shows it only for kinds that set isSelectCheck.
        GameObject obj = Util.SetUpButton(go, gameObject, string.Empty, "$card_deck_013", "Button");
        Util.s_IgnoreButtonDisableColor = true;
        m_ClearButtons = obj.GetComponents<UIButton>();
        Util.SetActive(go, false);

        go = GetLayoutControl("button2");
        m_OKButtonObj = go;
        Util.s_IgnoreButtonDisableColor = false;
        Util.SetUpButton(go, gameObject, "__OnClickOKButton", Util.GetGuiText(Constants.TextLabel.OK).GetDisplayText(), "Button");
        Util.s_IgnoreButtonDisableColor = true;
        m_LabelOKButton = Util.GetComponent<UILabel>(go, "Label", false);
        Util.SetActive(go, false);

        // Two tabs with a badge each; UpdateWarehouseButtonStatus shows one tab at a time and puts
        // selection counts on the badges.
        go = GetLayoutControl("Button_Warehouse");
        if (go) {
            m_WarehouseToggleButtonObj = go;
            m_WarehouseToggleButtonObjArray = new GameObject[2];
            m_WarehouseToggleButtonObjArray[0] = Util.FindAllChildrenGameObject(go, "Tab01", true);
            m_WarehouseToggleButtonObjArray[1] = Util.FindAllChildrenGameObject(go, "Tab02", true);
            Util.SetText(Util.GetComponent<UILabel>(m_WarehouseToggleButtonObjArray[0], "Label", true), Util.GetGuiText("$card_ware_002"));
            Util.SetText(Util.GetComponent<UILabel>(m_WarehouseToggleButtonObjArray[1], "Label", true), Util.GetGuiText("$card_ware_003"));
            m_WarehouseToggleButtonBadgeArray = new BadgeDisplayItem[2];
            m_WarehouseToggleButtonBadgeArray[0] = new BadgeDisplayItem();
            m_WarehouseToggleButtonBadgeArray[0].SetUpButtonPos(m_WarehouseToggleButtonObjArray[0]);
            m_WarehouseToggleButtonBadgeArray[1] = new BadgeDisplayItem();
            m_WarehouseToggleButtonBadgeArray[1].SetUpButtonPos(m_WarehouseToggleButtonObjArray[1]);
            _ClearWarehouseToggleButtonBadge();
        }

        go = GetLayoutControl("Button_Reset");
        if (go) {
            m_WarehouseResetButtonObj = go;
            Util.s_IgnoreButtonDisableColor = false;
            obj = Util.SetUpButton(go, gameObject, string.Empty, Util.GetGuiText("$card_sort_023").GetDisplayText(), "Button");
            Util.s_IgnoreButtonDisableColor = true;
            m_WarehouseResetButtons = obj.GetComponents<UIButton>();
        }

        go = GetLayoutControl("Button_Move");
        if (go) {
            m_WarehouseMoveButtonObj = go;
            Util.s_IgnoreButtonDisableColor = false;
            Util.SetUpButton(go, gameObject, string.Empty, Util.GetGuiText("$card_ware_004").GetDisplayText(), "Button");
            Util.s_IgnoreButtonDisableColor = true;
        }

        // Starts unchecked with an empty title; SetUp sets the title per kind, and changes go to
        // __OnChangeCheckBox.
        go = GetLayoutControl("Checkbox");
        if (go) {
            CheckBoxInfo.Setting setting = new CheckBoxInfo.Setting();
            setting.m_Title = "";
            setting.m_Value = false;
            setting.m_OnChange = new EventDelegate(this, "__OnChangeCheckBox");

            Util.SetActive(go, true);
            m_CheckBoxInfo = new CheckBoxInfo(go);
            setting.Apply(m_CheckBoxInfo);
        }

        // With nothing selected yet, this disables the clear and reset buttons and applies their
        // colour at once.
        _UpdateClearButtonStatus(true);


        {
            go = GetLayoutControl("FilterTab");
            if (go) {
                Util.SetActive(go, true);
                m_CardFilterTab = new g_CardFilterTab();
                m_CardFilterTab.Create(this, go);
            }

        }

        if (Util.s_InitTimer.IsStep("GuiSelectCardWindow 1")) {
            yield return null;
            Util.s_InitTimer.Start();
        }

        {
            // Creates one sort window per kind except SkillCard, each named with the kind as
            // suffix so the instances differ.
            string strName = GuiManager.ResidentResource.g_LayoutCardSortWindow.ToString();

            for (int idx = 0; idx < m_SortCardWindowHandleArray.Length; ++idx) {
                GuiSortCardWindow.Kind kind = (GuiSortCardWindow.Kind)idx;
                if (kind == GuiSortCardWindow.Kind.SkillCard) {
                    continue;
                }

                GuiSortCardWindow.CreateInstanceArg arg = new GuiSortCardWindow.CreateInstanceArg(new GuiSortCardWindow.Param(kind));
                arg.m_AddComponentType = typeof(GuiSortCardWindow);
                m_SortCardWindowHandleArray[idx] = Api.CreateInstance(GuiManager.ResourcePack.ResidentPack, strName, strName + "_" + kind.ToString(), arg);
            }
        }

        // The products are fetched from their handles one frame after creation.
        yield return null;

        for (int idx = 0; idx < m_SortCardWindowHandleArray.Length; ++idx) {
            m_SortCardWindowArray[idx] = GuiManager.Instance.GetProduct(m_SortCardWindowHandleArray[idx]) as GuiSortCardWindow;
        }


        {
            GuiAutoSaleFilterWindow.Param param = new GuiAutoSaleFilterWindow.Param();
            GuiAutoSaleFilterWindow.CreateInstanceArg                   arg                     = new GuiAutoSaleFilterWindow.CreateInstanceArg(param);

            string                                                      strName                 = GuiManager.ResidentResource.g_LayoutCardSellSortWindow.ToString();
            arg.m_AddComponentType = typeof(GuiAutoSaleFilterWindow);
            m_AutoSaleFilterWindowHandle                                            = Api.CreateInstance(GuiManager.ResourcePack.ResidentPack, strName, strName, arg);
        }

        yield return null;

        m_AutoSaleFilterWindow                              = GuiManager.Instance.GetProduct(m_AutoSaleFilterWindowHandle)		    as GuiAutoSaleFilterWindow;

        // The list starts in the Default display type; SetUp with bIsInit may replace it later.
        m_ThumbnailList.statusType = GuiCardThumbnailList.StatusType.Default;

        Util.ConsoleLogSeparator();
        Util.ConsoleLog(!MainLoop.IsTTY() ? "" : "GuiSelectCardWindow._InitFunc() End");
        Util.ConsoleLogSeparator();
    }

    protected override void OnUpdateProduct() {
        base.OnUpdateProduct();

        switch (m_Status) {
        case Status.Init:
            m_InitFunc = _InitFunc();
            m_Status = Status.InitWait;
            break;

        case Status.InitWait:
            // The loop returns on its first pass, so it acts as one step per frame: while the
            // coroutine has work left the frame ends here, and once MoveNext returns false init is
            // done.
            while (m_InitFunc.MoveNext()) {
                return;
            }

            // m_bInit must be set before Hide, or OnHide would return early and the window would
            // never reach WaitHide and End.
            m_bInit = true;
            Hide();
            break;

        case Status.WaitShow:
            if (!IsShowHideLoopLayoutControl(true)) {
                return;
            }

            // After the show animation loop finishes, refreshes the list, its scrollbar collision
            // and the clear button state, then accepts input.
            m_ThumbnailList.UpdateInfo();
            m_ThumbnailList.scrollView.GuiUpdateScrollBarCollisition();
            _UpdateClearButtonStatus(true);
            m_Status = Status.WaitSelect;
            break;

        case Status.WaitHide:
            if (!IsShowHideLoopLayoutControl(false)) {
                return;
            }

            // After the hide animation, deactivates the object and removes the window from the
            // focus list, then reports End through IsEnd.
            Util.SetActive(gameObject, false);
            GuiManager.Instance.FocusList.Remove(this);
            m_Status = Status.End;
            break;

        // Input stays blocked while a child window is editing, because _IsUserDisable rejects
        // every state but WaitSelect.
        case Status.EditSort:
            if (SortCardWindow.IsFinish) {
                m_Status = Status.WaitSelect;
            }
            break;
        case Status.EditAutoSaleFilter:
            if (m_AutoSaleFilterWindow.IsFinish) {
                m_Status = Status.WaitSelect;
            }
            break;
        case Status.WaitSelect:
            if (EnableRedFlashCostLabel) {
                Util.SetFlushColor(m_CardSellLabelDisplayItem.m_Label_Cost, Color.white, Color.red);
            }
            break;
        }
    }

    /// <summary>
    /// Returns true (input blocked) in every state but WaitSelect, and also in WaitSelect when the
    /// Android back key is taking the app to home.
    /// </summary>
    private bool _IsUserDisable() {
        switch (m_Status) {
        case Status.WaitSelect:
            if (GuiManager.Instance.IsAndroidBackKeyToHome()) {
                return true;
            }
            break;

        default:
            return true;
        }
        return false;
    }

    /// <summary>
    /// Activates the object and starts the show animation; OnUpdateProduct moves to WaitSelect once
    /// that animation loop ends.
    /// </summary>
    override protected void OnShow() {
        base.OnShow();

        Util.SetActive(gameObject, true);
        ShowHideLayoutControl(true);
        GuiManager.Instance.ResetTweenRef();
        // Assigning the same value runs the statusType setter again, so the list refreshes for the
        // current display type.
        m_ThumbnailList.statusType = m_ThumbnailList.statusType;
        _UpdateSortButtonLabel();
        _UpdatePresetTab();

        m_Status = Status.WaitShow;
    }

    /// <summary>
    /// Saves the scroll position before leaving, so the next SetUp of the same kind and warehouse
    /// view starts where the user left.
    /// </summary>
    override protected void OnHide() {
        if (!m_bInit) {
            return;
        }
        base.OnHide();

        ShowHideLayoutControl(false);
        _BackUpScrollBar();

        m_Status = Status.WaitHide;
    }

    /// <summary>
    /// Picks the sort window for the current list: SkillCard comes first, then Dictionary, and
    /// every other list uses Card. Callers here check the result for null.
    /// </summary>
    public GuiSortCardWindow SortCardWindow {
        get {
            int idx = m_ThumbnailList.IsSkillCard() ? (int)GuiSortCardWindow.Kind.SkillCard : (m_ThumbnailList.IsDictionary() ? (int)GuiSortCardWindow.Kind.Dictionary : (int)GuiSortCardWindow.Kind.Card);
            return m_SortCardWindowArray[idx];
        }
    }


    /// <summary>
    /// The composite material kinds share the CompositSrc slot, so these lists save and restore one
    /// common scroll position.
    /// </summary>
    GuiCardThumbnailList.Kind _GetScrollBackUpKind() {
        GuiCardThumbnailList.Kind kind = m_ThumbnailList.kind;
        switch (kind) {
        case GuiCardThumbnailList.Kind.CompositMaterial:
        case GuiCardThumbnailList.Kind.CompositMaterialGroup:
            kind = GuiCardThumbnailList.Kind.CompositSrc;
            break;
        }
        return kind;
    }


    public void OnChangeSlideSide(bool bIsLeft) {
        m_ThumbnailList.OnChangeSlideSide(bIsLeft);
    }
    /// <summary>
    /// Stores the vertical scrollbar value in the slot for the backup kind and current warehouse
    /// flag. SwapWareHouse and tab clicks call this before changing that flag or the preset.
    /// </summary>
    public void _BackUpScrollBar() {
        GuiCardThumbnailList.Kind BackUpKind = _GetScrollBackUpKind();
        m_ScrollBarPosArray[(int)BackUpKind, m_ThumbnailList.IsWareHouse ? 1 : 0] = m_ThumbnailList.scrollView.verticalScrollBar.value;
    }


    /// <summary>
    /// The text key is the active sort kind's text with "s" appended.
    /// </summary>
    void _UpdateSortButtonLabel() {
        GuiSortCardWindow.SortKind kind = m_ThumbnailList.GetActiveSortKind(true);
        Util.SetText(m_LabelSort, Util.GetGuiText(GuiSortCardWindow.GetSortText(kind) + "s"));
    }
    void _UpdateDisplayTypeButtonLabel() {
        string textLabel = string.Empty;
        switch (m_ThumbnailList.statusType) {
        case GuiCardThumbnailList.StatusType.Default: textLabel = "$card_tgl_01"; break;
        case GuiCardThumbnailList.StatusType.Ability: textLabel = "$card_tgl_02"; break;
        case GuiCardThumbnailList.StatusType.Seed: textLabel = "$card_tgl_03"; break;
        case GuiCardThumbnailList.StatusType.CompositMaterialCard: textLabel = "$card_tgl_04"; break;
        case GuiCardThumbnailList.StatusType.Revival: textLabel = "$card_tgl_05"; break;
        case GuiCardThumbnailList.StatusType.Sell: textLabel = "$card_tgl_06"; break;
        case GuiCardThumbnailList.StatusType.Awake: textLabel = "$card_tgl_07"; break;
        }
        Util.SetText(m_LabelDisplayTypeButton, Util.GetGuiText(textLabel));
    }

    /// <summary>
    /// Two warehouse tests are used. The first is true for Dictionary and Revival kinds, the second
    /// for the list's warehouse view. Default uses either, while Ability and Seed use only the
    /// first. For example, Default in warehouse view with IsEnableMonk true gives $card_help_14.
    /// </summary>
    void _UpdateHelpIconLabel() {
        string textLabel = null;
        bool bIsWarehouse = m_ThumbnailList.kind == GuiCardThumbnailList.Kind.Dictionary || m_ThumbnailList.kind == GuiCardThumbnailList.Kind.Revival;
        bool bIsWareHouse = m_ThumbnailList.IsWareHouse;
        bool bEnableMonk = Ixrelin.Db.Api.IsEnableMonk();

        switch (m_ThumbnailList.statusType) {
        case GuiCardThumbnailList.StatusType.Default:
            textLabel = bEnableMonk ? "$card_help_13" : "$card_help_01";
            if (bIsWarehouse || bIsWareHouse) {
                textLabel = bEnableMonk ? "$card_help_14" : "$card_help_07";
            }
            break;

        case GuiCardThumbnailList.StatusType.Ability:
            textLabel = "$card_help_02";
            if (bIsWarehouse) {
                textLabel = "$card_help_09";
            }
            break;

        case GuiCardThumbnailList.StatusType.Seed:
            textLabel = "$card_help_03";
            if (bIsWarehouse) {
                textLabel = "$card_help_10";
            }
            break;
        case GuiCardThumbnailList.StatusType.Revival:
            // Boost revival wins over revival compositing; with neither set, the plain revival key
            // is used.
            textLabel = GuiCardThumbnailList.IsBoostRevival ? "$card_help_16" : (GuiCardThumbnailList.IsEnableRevivalComposit ? "$card_help_17" : "$card_help_04");
            break;
        case GuiCardThumbnailList.StatusType.CompositMaterialCard: textLabel = "$card_help_05"; break;

        case GuiCardThumbnailList.StatusType.Sell: textLabel = "$card_help_06"; break;

        case GuiCardThumbnailList.StatusType.Awake: textLabel = "$card_help_11"; break;
        }

        // JobCard overrides whatever the display type chose, using the party deck menu mode first
        // and then the monk flag.
        switch (m_ThumbnailList.kind) {
        case GuiCardThumbnailList.Kind.JobCard:
            textLabel = GuiManager.Instance.menuMode == GuiManager.MenuMode.CardDeckParty ? "$card_help_12" : (bEnableMonk ? "$card_help_15" : "$card_help_08");
            break;
        }

        // A display type with no case leaves the key null, which hides the help object.
        Util.SetActive(m_CardIconHelpLabel.Obj, !string.IsNullOrEmpty(textLabel));
        Util.SetText(m_CardIconHelpLabel.m_Label_Card, Util.GetGuiText(textLabel));


    }




    /// <summary>
    /// Starts from default settings and changes only some of them for the given kind, then applies
    /// them all to the list before ReBuild. bIsInit also resets the display type to the kind's
    /// default; other calls keep the user's current type.
    /// </summary>
    public void SetUp(GuiCardThumbnailList.Kind kind, bool bIsInit = false) {
        bool isShowEquipCheck = true;
        bool isCompositMaterialCard = false;
        bool isRemoveCard = false;
        bool isShowCardFilterTab = true;
        bool isUseStatus = false;
        bool isShowWarehouseButton = false;
        bool isShowToggleButton = true;
        bool isShowSortButton = true;
        bool isShowBlack = false;
        bool isSelectCheck = false;
        bool isShowCheckBox = false;
        bool isShowOKButton = false;
        bool isLongPress = true;
        // The default is 10. CompositMaterial kinds use 5, CardDeckGroup uses 4, and CardWarehouse
        // uses the list's move limit.
        int maxSelect = 10;
        int currentDeck = GuiCardDeckList.GetCurrentDeck();

        string headerText = string.Empty;
        string okText = null;
        string checkBoxText = string.Empty;
        GuiCardThumbnailList.StatusType defaultType = GuiCardThumbnailList.StatusType.Default;
        GuiTouchEventComponent.IPressEvent pressEvent = null;
        GuiTouchEventComponent.ITooltipEvent tooltipEvent = null;

        Util.SetActive(gameObject, true);

        m_ThumbnailList.kind = kind;
        switch (kind) {
        case GuiCardThumbnailList.Kind.Dictionary:
            isShowCardFilterTab = false;
            headerText = "$card_info_012";
            isShowEquipCheck = false;
            isShowOKButton = true;
            okText = "$card_info_021";

            isShowCheckBox = true;
            checkBoxText = "$card_info_027";
            break;
        case GuiCardThumbnailList.Kind.Revival:
            isShowCardFilterTab = false;
            headerText = "$card_info_013";
            isShowEquipCheck = false;
            isUseStatus = true;
            defaultType = GuiCardThumbnailList.StatusType.Revival;

            isShowCheckBox = true;
            checkBoxText = "$card_info_026";
            break;
        case GuiCardThumbnailList.Kind.Default:
            headerText = "$card_info_011";
            break;
        case GuiCardThumbnailList.Kind.SupportCard:
            headerText = "$card_info_011";
            break;
        case GuiCardThumbnailList.Kind.JobCard:
            isShowCardFilterTab = false;
            headerText = "$card_info_009";
            isShowToggleButton = false;
            isShowSortButton = false;
            isShowBlack = true;
            break;
        case GuiCardThumbnailList.Kind.CardSell:
            headerText = "$card_info_017";
            isShowWarehouseButton = true;
            isUseStatus = true;
            maxSelect = 10;
            defaultType = GuiCardThumbnailList.StatusType.Sell;
            break;
        case GuiCardThumbnailList.Kind.CompositSrc:
            headerText = "$card_info_007";
            isCompositMaterialCard = true;
            isUseStatus = true;
            isShowCheckBox = true;
            checkBoxText = "$card_comp_064";
            // In CompositSrc the cost and select labels are emptied and the card label shows the
            // revival count string.
            Util.SetText(m_CardSellLabelDisplayItem.m_Label_Cost);
            Util.SetText(m_CardSellLabelDisplayItem.m_Label_Select);
            Util.SetText(m_CardSellLabelDisplayItem.m_Label_Card, Util.GetRevivalCountStr());
            break;

        case GuiCardThumbnailList.Kind.Rental:
            headerText = "$card_info_018";
            isCompositMaterialCard = true;
            isShowBlack = true;
            break;

        case GuiCardThumbnailList.Kind.CompositMaterial:
        case GuiCardThumbnailList.Kind.CompositMaterialGroup:
            headerText = "$card_info_008";
            maxSelect = 5;
            // Only the single material kind shows the remove card; the group kind does not.
            isRemoveCard = kind == GuiCardThumbnailList.Kind.CompositMaterial;
            isUseStatus = true;
            isShowWarehouseButton = true;
            break;

        case GuiCardThumbnailList.Kind.CardDeck:
            headerText = "$card_info_009";
            isCompositMaterialCard = true;
            isRemoveCard = true;
            isShowBlack = true;
            break;
        case GuiCardThumbnailList.Kind.CardDeckGroup:
            headerText = "$card_info_009";
            maxSelect = 4;
            isCompositMaterialCard = true;
            isShowOKButton = true;
            isSelectCheck = true;
            isShowBlack = true;
            break;
        case GuiCardThumbnailList.Kind.ClassChange:
            headerText = "$card_info_010";
            isCompositMaterialCard = true;
            break;
        case GuiCardThumbnailList.Kind.CardWarehouse:
            // The header follows the warehouse flag in force when SetUp runs, so SwapWareHouse
            // flips that flag before calling here.
            headerText = !m_ThumbnailList.IsWareHouse ? "$card_ware_005" : "$card_ware_006";
            isShowWarehouseButton = true;
            defaultType = GuiCardThumbnailList.StatusType.Default;
            maxSelect = m_ThumbnailList.MaxMoveCardCount;
            break;
        case GuiCardThumbnailList.Kind.SkillCard:
            isLongPress = false;
            tooltipEvent = m_AutoAbilityToolTipWindow;
            break;
        }

        // Sets or clears the shared deck status before the rebuild below reads it.
        _BeforeUpdateInfoSetting();

        // Common
        EnableRedFlashCostLabel = false;
        // Writes the right-hand title from the list's kind and warehouse flag, so it follows
        // m_ThumbnailList.kind being assigned above.
        UpdateHaveCardLabel();

        // CardSell
        Util.SetActive(m_CardSellLabelDisplayItem.m_Label_Cost, isUseStatus);
        // The three status labels show only for kinds that use status, and are reset to white,
        // which also clears any red flash left from the cost label.
        Util.SetColor(m_CardSellLabelDisplayItem.m_Label_Cost, Color.white);
        Util.SetActive(m_CardSellLabelDisplayItem.m_Label_Select, isUseStatus);
        Util.SetColor(m_CardSellLabelDisplayItem.m_Label_Select, Color.white);
        Util.SetActive(m_CardSellLabelDisplayItem.m_Label_Card, isUseStatus);
        Util.SetColor(m_CardSellLabelDisplayItem.m_Label_Card, Color.white);
        // Adjusts the title width before the new header text is set.
        m_CardSellLabelDisplayItem.AdjustTitleWidth();
        Util.SetText(m_CardSellLabelDisplayItem.m_Label_Title, Util.GetGuiText(headerText));

        Util.SetActive(m_OKButtonObj, isShowOKButton);
        Util.SetActive(m_ClearButtonObj, isSelectCheck);
        Util.SetActive(m_ToggleButtonObj, isShowToggleButton);
        Util.SetActive(m_SortButtonObj, isShowSortButton);
        Util.SetActive(m_Sprite_BlackBgObj, isShowBlack);

        if (m_CheckBoxInfo != null) {
            Util.SetActive(m_CheckBoxInfo.gameObject, isShowCheckBox);
            m_CheckBoxInfo.SetTitle(checkBoxText);
        }

        // 決定ボタン
        if (isShowOKButton) {
            // When the kind gives no OK text key, the standard OK text is used.
            Util.SetText(m_LabelOKButton, string.IsNullOrEmpty(okText) ? Util.GetGuiText(Constants.TextLabel.OK) : Util.GetGuiText(okText));
        }

        // フィルタタブ
        if (m_CardFilterTab != null) {
            Util.SetActive(m_CardFilterTab.Obj, isShowCardFilterTab);
            // Puts the tab selection on the current sort window's preset for this kind.
            if (isShowCardFilterTab && SortCardWindow != null) {
                m_CardFilterTab.SetInit(SortCardWindow.PresetIndex);
                _UpdatePresetTab();
            }
        }

        // 移動ボタン、リセットボタン、倉庫切り替えボタン
        Util.SetActive(m_WarehouseMoveButtonObj, isShowWarehouseButton);
        Util.SetActive(m_WarehouseResetButtonObj, isShowWarehouseButton);
        Util.SetActive(m_WarehouseToggleButtonObj, isShowWarehouseButton);

        // These settings go to the list before ReBuild, which runs after them.
        m_ThumbnailList.MaxSelect = maxSelect;
        m_ThumbnailList.IgnoreMaterialCard = isCompositMaterialCard;
        m_ThumbnailList.ShowEquipCheck = isShowEquipCheck;
        m_ThumbnailList.ShowRemoveCard = isRemoveCard;
        m_ThumbnailList.CurrentDeck = currentDeck;
        m_ThumbnailList.EnableLongPress = isLongPress;
        if (bIsInit) {
            m_ThumbnailList.statusType = defaultType;
        }

        if (SortCardWindow != null) {
            m_ThumbnailList.SortKindList = SortCardWindow.SortKindList;
        }
        m_ThumbnailList.ReBuild(true);

        // Restores the scroll position after the rebuild. For example, CompositMaterialGroup
        // outside warehouse view reads row CompositSrc, column 0, the same slot CompositSrc itself
        // uses.
        m_ThumbnailList.scrollView.verticalScrollBar.value = m_ScrollBarPosArray[(int)_GetScrollBackUpKind(), m_ThumbnailList.IsWareHouse ? 1 : 0];

        switch (kind) {
        case GuiCardThumbnailList.Kind.CardDeckGroup:
            // Reads deck slots 1 to 4 of the array and skips entry 0. Each card found keeps its
            // slot number as SelectNo. Empty slots and cards missing from the list are skipped, so
            // a deck with slot 2 empty gets select numbers 1, 3 and 4.
            int[] deckIndexArray = Util.GetCardDeckLocalIndexArray(currentDeck);
            m_ThumbnailList.ClearCardSelect();
            for (int idx = 0; idx < 4; ++idx) {
                DbManager.CardInfo cardInfo = Ixrelin.Db.Api.GetCardInfoLoaclIndex(deckIndexArray[idx + 1]);
                if (cardInfo == null) {
                    continue;
                }

                GuiCardThumbnailList.ItemInfo thumbnail = m_ThumbnailList.GetItemInfo(cardInfo);
                if (thumbnail == null) {
                    continue;
                }

                thumbnail.SelectNo = idx + 1;
                m_ThumbnailList.SelectCardList.Add(cardInfo);
            }
            // Refreshes the selection display after all deck cards are added, then updates the
            // clear and reset buttons for the new selection count.
            m_ThumbnailList._UpdateSelect();
            _UpdateClearButtonStatus();

            break;
        }


        // The labels are refreshed last because they read the list's final kind, status and sort
        // state.
        _UpdateSortButtonLabel();
        _UpdateDisplayTypeButtonLabel();
        _UpdateHelpIconLabel();
        m_ThumbnailList._OnFinishEditSort();
    }

    /// <summary>
    /// The scroll is saved and the current preset stored under the old warehouse flag before the
    /// flag flips. The new side's stored preset is then loaded into the sort window, and SetUp runs
    /// without bIsInit, so the display type is kept.
    /// </summary>
    public void SwapWareHouse(GuiCardThumbnailList.Kind kind) {
        _BackUpScrollBar();
        Ixrelin.Db.Api.SetFilterType((uint)SortCardWindow.PresetIndex, m_ThumbnailList.IsWareHouse);
        m_ThumbnailList.IsWareHouse = !m_ThumbnailList.IsWareHouse;
        SortCardWindow.PresetIndex = (int)Ixrelin.Db.Api.GetFilterType(m_ThumbnailList.IsWareHouse);
        SetUp(kind);
    }

    public void UpdateHaveCardLabel() {
        Util.SetText(m_LabelListTitleRight, Util.GetHaveCardLabel(m_ThumbnailList.kind, m_ThumbnailList.IsWareHouse));
    }

    public void ShowHide(bool bIsShow) {
        if (bIsShow) Show();
        else Hide();
    }

    /// <summary>
    /// Clears the badges, the shared deck status, the selection and the new-card flags before
    /// hiding, so the next open starts clean.
    /// </summary>
    public void Close() {
        _ClearWarehouseToggleButtonBadge();
        GuiCardThumbnailList.s_DeckStatusInfo.Clear();
        m_ThumbnailList.ClearCardSelect();
        m_ThumbnailList.ClearNewFlag();
        ShowHide(false);
    }

    /// <summary>
    /// Hides the window while card detail is shown. On return it refreshes the filter tabs and
    /// replays the show loop action, without going through OnShow.
    /// </summary>
    public void SwitchCardDetail(bool bIsShowCardDetail) {
        Util.SetActive(gameObject, !bIsShowCardDetail);
        if (!bIsShowCardDetail) {
            _UpdatePresetTab();
            Util.PlayAction(gameObject, Constants.Action.ShowLoop);
        }
    }

    /// <summary>
    /// Every selection change goes through here or ClearCardSelect so the clear and reset buttons
    /// follow the selection count.
    /// </summary>
    public void OnCardClickSelect(GuiCardThumbnailList.Item item, bool bIsEquipCheck = true) {
        m_ThumbnailList.OnCardClickSelect(item, bIsEquipCheck);
        _UpdateClearButtonStatus();
    }
    public void ClearCardSelect() {
        m_ThumbnailList.ClearCardSelect();
        _UpdateClearButtonStatus();
    }

    /// <summary>
    /// Skipped while the tab object is inactive in the hierarchy, as for kinds where SetUp hides
    /// the filter tab.
    /// </summary>
    void _UpdatePresetTab() {
        if (m_CardFilterTab != null && m_CardFilterTab.Obj.activeInHierarchy && SortCardWindow != null) {
            m_CardFilterTab.SetInit(SortCardWindow.PresetIndex);
        }
    }

    /// <summary>
    /// A count of -1 is the value this class passes to clear a badge, the same value used for a
    /// zero count in UpdateWarehouseButtonStatus.
    /// </summary>
    void _ClearWarehouseToggleButtonBadge() {
        if (m_WarehouseToggleButtonBadgeArray != null) {
            m_WarehouseToggleButtonBadgeArray[0].SetCount(-1);
            m_WarehouseToggleButtonBadgeArray[1].SetCount(-1);
        }
    }

    /// <summary>
    /// Both buttons are enabled only while at least one card is selected; bImmediateColor is passed
    /// through to apply the colour without delay.
    /// </summary>
    void _UpdateClearButtonStatus(bool bImmediateColor = false) {
        Util.SetButtonEnable(m_ClearButtons, 0 < m_ThumbnailList.SelectCardList.Count, bImmediateColor);
        Util.SetButtonEnable(m_WarehouseResetButtons, 0 < m_ThumbnailList.SelectCardList.Count, bImmediateColor);
    }

    /// <summary>
    /// Deck kinds load the current deck and its job card into the static deck status that the list
    /// reads; every other kind clears it.
    /// </summary>
    void _BeforeUpdateInfoSetting() {
        switch (m_ThumbnailList.kind) {
        case GuiCardThumbnailList.Kind.CardDeck:
        case GuiCardThumbnailList.Kind.CardDeckGroup:
                int currentDeck = GuiCardDeckList.GetCurrentDeck();
                GuiCardThumbnailList.s_DeckStatusInfo.Set(currentDeck, Util.GetJobCard(currentDeck));
                break;
        default:
                GuiCardThumbnailList.s_DeckStatusInfo.Clear();
                break;
        }
    }

    /// <summary>
    /// Rebuilds and resets sort state after the sort window closes; the self-assignment below runs
    /// the setter again.
    /// </summary>
    public void _OnHideSortWindow() {
        m_ThumbnailList.ReBuild(false);
        m_ThumbnailList._OnFinishEditSort();
        m_ThumbnailList.statusType = m_ThumbnailList.statusType; // 値は変わらないが、変更時処理が走るように再代入
        _UpdateSortButtonLabel();
    }



    /// <summary>
    /// Rebinds the move, reset and both warehouse tabs to another listener and adds their
    /// UIButtonMessage components to the caller's list. The move label depends on the menu mode:
    /// the CardWarehouse and CardSell modes have their own keys, and other modes use the OK text.
    /// </summary>
    public void _CreateWarehouse(List<UIButtonMessage> buttonMessageList, GameObject listener, ref uint taskId) {
        GameObject go = Util.SetUpButton(m_WarehouseMoveButtonObj, listener, "__OnOKButtonClick",
            GuiManager.Instance.menuMode == GuiManager.MenuMode.CardWarehouse ? "$card_ware_004" :
            GuiManager.Instance.menuMode == GuiManager.MenuMode.CardSell ? "$main_info_014" :
            Util.GetGuiText(Constants.TextLabel.OK).GetText(), "Button"
        );
        buttonMessageList.Add(go.GetComponent<UIButtonMessage>());

        go = Util.SetUpButton(m_WarehouseResetButtonObj, listener, "__OnClearButtonClick", "$card_sort_023", "Button");
        buttonMessageList.Add(go.GetComponent<UIButtonMessage>());

        go = Util.SetUpButton(m_WarehouseToggleButtonObjArray[0], listener, "__OnToggleButtonClick", "$card_ware_002", "Button");
        buttonMessageList.Add(go.GetComponent<UIButtonMessage>());
        go = Util.SetUpButton(m_WarehouseToggleButtonObjArray[1], listener, "__OnToggleButtonClick", "$card_ware_003", "Button");
        buttonMessageList.Add(go.GetComponent<UIButtonMessage>());

        _CreateWarehouseTask(ref taskId);
    }
    public void _CreateWarehouseTask(ref uint taskId) {

    }

    /// <summary>
    /// Counts the selection split between warehouse and other cards when bShowSelectCount is true,
    /// otherwise clears the badges. It then shows the tab for the opposite side and enables move
    /// and reset only when cards are selected.
    /// </summary>
    public void UpdateWarehouseButtonStatus(bool bShowSelectCount) {
        DbManager.CardInfo[] arr = m_ThumbnailList.m_SelectCardList.ToArray();

        // 何枚あるか調べる
        if (bShowSelectCount) {
            int nonware = 0;
            int ware = 0;
            for (int idx = 0; idx < arr.Length; ++idx) {
                if (arr[idx].ware_house) {
                    ware++;
                }
                else {
                    nonware++;
                }
            }

            // A zero count becomes -1. For example, 3 selected cards with 2 in the warehouse give
            // badge 0 a count of 2 and badge 1 a count of 1.
            m_WarehouseToggleButtonBadgeArray[0].SetCount(0 < ware ? ware : -1);
            m_WarehouseToggleButtonBadgeArray[1].SetCount(0 < nonware ? nonware : -1);
        }
        else {
            _ClearWarehouseToggleButtonBadge();
        }

        Util.SetActive(m_WarehouseToggleButtonObjArray[0], !m_ThumbnailList.IsWareHouse);
        Util.SetActive(m_WarehouseToggleButtonObjArray[1], m_ThumbnailList.IsWareHouse);
        Util.SetButtonEnable(m_WarehouseMoveButtonObj, 0 < arr.Length);
        Util.SetButtonEnable(m_WarehouseResetButtonObj, 0 < arr.Length);
    }

    /// <summary>
    /// Opens the sort window for the current list and blocks input until it reports IsFinish, at
    /// which point OnUpdateProduct returns to WaitSelect.
    /// </summary>
    private void __OnClickSortButton() {
        Util.ConsoleLog(!MainLoop.IsTTY() ? "" : "__OnClickSortButton()");

        if (_IsUserDisable()) {
            return;
        }

        if (!m_bEnableSortButton || SortCardWindow == null) {
            return;
        }

        Util.PlayDecideSE();
        SortCardWindow.BeginEdit();
        m_Status = Status.EditSort;
    }

    /// <summary>
    /// Only Dictionary reacts, by opening the auto-sale filter window; other kinds return before
    /// the sound plays.
    /// </summary>
    private void __OnClickOKButton() {
        Util.ConsoleLog(!MainLoop.IsTTY() ? "" : "__OnClickOKButton()");

        if (_IsUserDisable()) {
            return;
        }

        switch (m_ThumbnailList.kind) {
        case GuiCardThumbnailList.Kind.Dictionary:
            {
                m_AutoSaleFilterWindow.BeginEdit();
                m_Status = Status.EditAutoSaleFilter;
            }
            break;
        default:
            return;
        }

        Util.PlayDecideSE();
    }
    /// <summary>
    /// Advances the display type through the cycle list for the current kind. CompositSrc uses its
    /// revival list only while revival compositing is on.
    /// </summary>
    private void __OnClickDisplayToggleButton() {
        Util.ConsoleLog(!MainLoop.IsTTY() ? "" : "__OnClickDisplayToggleButton()");

        if (_IsUserDisable()) {
            return;
        }

        if (!m_bEnableToggleButton) {
            return;
        }

        Api.PlaySE(Constants.SoundEffectKind.system_se_cursor_01);

        GuiCardThumbnailList.StatusType targetType = m_ThumbnailList.statusType;
        List<GuiCardThumbnailList.StatusType> statusTypeList = m_StatusTypeListDefault;
        switch (m_ThumbnailList.kind) {
        case GuiCardThumbnailList.Kind.CompositSrc:
            if (GuiCardThumbnailList.IsEnableRevivalComposit) {
                statusTypeList = m_StatusTypeListCompositSrc;
            }
            break;
        case GuiCardThumbnailList.Kind.CompositMaterial:
        case GuiCardThumbnailList.Kind.CompositMaterialGroup:
            statusTypeList = m_StatusTypeListComposit;
            break;
        case GuiCardThumbnailList.Kind.Revival:
            statusTypeList = m_StatusTypeListRevival;
            break;
        case GuiCardThumbnailList.Kind.CardSell:
            statusTypeList = m_StatusTypeListSell;
            break;
        case GuiCardThumbnailList.Kind.SkillCard:
            statusTypeList = m_StatusTypeListSkillCard;
            break;
        }
        // If the current type is missing from the list, IndexOf gives -1 and the cycle restarts at
        // index 0. For example, Awake in the default list is index 3, (3 + 1) % 4 = 0, so the next
        // type is Default.
        int nextIndex = (statusTypeList.IndexOf(targetType) + 1) % statusTypeList.Count;
        targetType = statusTypeList[nextIndex];

        m_ThumbnailList.statusType = targetType;
        // Deck status is set again before UpdateInfo, so deck kinds refresh against the current
        // deck.
        _BeforeUpdateInfoSetting();
        m_ThumbnailList.UpdateInfo();
        _UpdateDisplayTypeButtonLabel();
        _UpdateHelpIconLabel();
    }




    /// <summary>
    /// Applies the checkbox to a flag that depends on the kind. Revival needs a full rebuild, other
    /// handled kinds only refresh, and unhandled kinds return without touching the list.
    /// </summary>
    private void __OnChangeCheckBox() {
        Util.ConsoleLog(!MainLoop.IsTTY() ? "" : "__OnChangeCheckBox()");

        if (_IsUserDisable()) {
            return;
        }

        bool isRebuild = false;

        switch (m_ThumbnailList.kind) {
        case GuiCardThumbnailList.Kind.Revival:
            GuiCardThumbnailList.IsBoostRevival = m_CheckBoxInfo.toggle.value;
            isRebuild = true;
            break;
        case GuiCardThumbnailList.Kind.Dictionary:
            GuiCardThumbnailList.IsEnableAutoSaleClickToggle = m_CheckBoxInfo.toggle.value;
            break;
        case GuiCardThumbnailList.Kind.CompositSrc:
            GuiCardThumbnailList.IsEnableRevivalComposit = m_CheckBoxInfo.toggle.value;
            if (GuiCardThumbnailList.IsEnableRevivalComposit) {
                // Saves the current type before forcing Revival, so unchecking puts the earlier
                // type back.
                m_BackUpStatus = m_ThumbnailList.statusType;
                m_ThumbnailList.statusType = GuiCardThumbnailList.StatusType.Revival;
            }
            else {
                m_ThumbnailList.statusType = m_BackUpStatus;
            }
            break;
        // No flag to change, but the list and labels are still refreshed.
        case GuiCardThumbnailList.Kind.SkillCardSelect:
            break;

        default:
            return;
        }

        if (isRebuild) {
            m_ThumbnailList.ReBuild(false);
        }
        else {
            m_ThumbnailList.UpdateInfo();
        }
        _UpdateHelpIconLabel();
        _UpdateDisplayTypeButtonLabel();
    }


    void __OnClickAutoScroll_0() {
        __OnClickAutoScroll(0);
    }
    void __OnClickAutoScroll_1() {
        __OnClickAutoScroll(1);
    }
    /// <summary>
    /// Index 0 springs to the fixed -230. Index 1 aims at the end of the list: cellHeight times
    /// (rows - 1), minus the panel's clip height, minus 50, and never below -230. For example, if
    /// 25 rounded cards in 5 columns give 5 rows with cellHeight 100 and clip height 600, then 400
    /// - 600 - 50 = -250, raised to -230.
    /// </summary>
    void __OnClickAutoScroll(int idx) {
        Util.ConsoleLog(!MainLoop.IsTTY() ? "" : "__OnClickAutoScroll() idx: " + idx);

        float min = 0.0f;
        if (idx == 0) {
            min = -230.0f;
        }
        else {
            min = m_ThumbnailList.cellHeight * ((Util.GetRoundUp(m_ThumbnailList.VisibleCard, m_ThumbnailList.MaxCol) / m_ThumbnailList.MaxCol) - 1);
            min -= m_ThumbnailList.scrollView.panel.baseClipRegion.w;
            min -= 50.0f;
            min = Mathf.Max(-230.0f, min);
        }

        // Springs the panel to that position with strength 13.
        SpringPanel.Begin(m_ThumbnailList.scrollView.panel.gameObject, new Vector3(0.0f, min), 13.0f);
    }

    /// <summary>
    /// Shows a tooltip only when the current touch object carries a CardTouchEvent, and offsets it
    /// 100 units up from the touch.
    /// </summary>
    public class AutoAbilityToolTipWindow : g_LayoutSkillInformationToolTipWindow {
        public override bool OnShowToolTip() {
            if (UICamera.currentTouch == null || UICamera.currentTouch.current == null) {
                return false;
            }
            GuiCardThumbnailList.CardTouchEvent touch = UICamera.currentTouch.current.GetComponent<GuiCardThumbnailList.CardTouchEvent>();
            if (touch == null) {
                return false;
            }


            m_TooltipPosOffset = new Vector2(0, 100);

            return true;
        }


        public override void OnDelete() {
            base.OnDelete();
        }
    }

    /// <summary>
    /// Three preset tabs in one toggle group. m_bInit mutes the change callbacks while Create or
    /// SetInit sets a toggle from code, so only user taps call back into the parent.
    /// </summary>
    public class g_CardFilterTab {
        public const int MAX_TAB = 3;
        GameObject[] m_ToggleObjs;
        UIToggle[] m_Toggles;
        UILabel[] m_LabelIds;
        bool m_bInit;
        GuiSelectCardWindow m_Parent;
        GameObject m_Obj;

        public GameObject Obj { get { return m_Obj; } }


        public void Create(GuiSelectCardWindow parent, GameObject go) {
            m_Obj = go;
            m_Parent = parent;
            m_ToggleObjs = new GameObject[MAX_TAB];
            m_Toggles = new UIToggle[MAX_TAB];
            m_LabelIds = new UILabel[MAX_TAB];



            EventDelegate.Callback[] eventArray = new EventDelegate.Callback[MAX_TAB] {
                    new EventDelegate.Callback(__OnTabClick_0),
                    new EventDelegate.Callback(__OnTabClick_1),
                    new EventDelegate.Callback(__OnTabClick_2),
                };
            m_bInit = true;
            for (int idx = 0; idx < MAX_TAB; ++idx) {
                // Tabs are found as Tab01 to Tab03, and the same two-digit string is used as the
                // label's text key.
                string index = (idx + 1).ToString("D2");
                GameObject tabObj = Util.FindAllChildrenGameObject(go, "Tab" + index, true);
                UIToggle toggle = tabObj.GetComponentInChildren<UIToggle>();
                UILabel label = tabObj.GetComponentInChildren<UILabel>();
                m_LabelIds[idx] = label;

                Util.SetText(label, Util.GetGuiText(index));
                toggle.startsActive = false;
                toggle.GuiOnDisableFalse = true;
                // All three toggles share group 980, so turning one on turns the others off.
                toggle.group = 980;
                toggle.onChange.Add(new EventDelegate(eventArray[idx]));
                m_Toggles[idx] = toggle;
                m_ToggleObjs[idx] = tabObj;
            }
            m_bInit = false;
        }


        /// <summary>
        /// Turns the tab on under m_bInit, so its callback returns early, then colours every label
        /// for the chosen index.
        /// </summary>
        public void SetInit(int idx) {
            m_bInit = true;
            m_Toggles[idx].value = true;
            m_bInit = false;

            for (int lidx = 0; lidx < MAX_TAB; ++lidx) {
                BaseSkin.SetTabLabelColor(m_LabelIds[lidx], lidx, idx, 0);
            }
        }

        void __OnTabClick_0() {
            __OnTabClick(0);
        }
        void __OnTabClick_1() {
            __OnTabClick(1);
        }
        void __OnTabClick_2() {
            __OnTabClick(2);
        }


        /// <summary>
        /// Ignores the call from the tab being turned off and calls made under m_bInit. It then
        /// stores the preset (except for skill cards), saves the scroll and runs SetUp for the same
        /// kind without bIsInit.
        /// </summary>
        void __OnTabClick(int idx) {
            if (!m_Toggles[idx].value) {
                return;
            }

            Util.ConsoleLog(!MainLoop.IsTTY() ? "" : "__OnTabClick: " + idx);

            if (m_bInit) {
                return;
            }

            if (!m_Parent.m_ThumbnailList.IsSkillCard()) {
                Ixrelin.Db.Api.SetFilterType((uint)idx, m_Parent.m_ThumbnailList.IsWareHouse);
            }
            if (m_Parent.SortCardWindow != null) {
                m_Parent.SortCardWindow.PresetIndex = idx;
            }
            m_Parent._BackUpScrollBar();
            m_Parent.SetUp(m_Parent.m_ThumbnailList.kind);

            Api.PlaySE(Constants.SoundEffectKind.system_se_cursor_01);
        }
    }


    /// <summary>
    /// Init comes first because it is the default value m_Status starts with.
    /// </summary>
    private enum Status {
        Init,
        InitWait,
        WaitShow,
        WaitHide,
        WaitSelect,

        EditSort,
        EditAutoSaleFilter,

        End
    }
}
