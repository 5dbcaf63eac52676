/*
 * Shows one card's detail view, driven by a per-frame state machine in OnUpdateProduct that moves
 * through load and unload sequences behind a named screen fade. On the first update it builds two
 * GuiCardDetailList children, one for job cards and one for ability cards, then sleeps in End;
 * only one list is active per preview, picked by whether the item has a job card. ShowCardDetail
 * and HideCardDetail only set state and start fades; the update loop then waits for fades, atlas
 * loads and layout animations. Both calls clear AutoFadeIn, so the loop parks after loading or
 * unloading until a caller sets AutoFadeIn to true. While the preview is shown, dragging the lock
 * or auto-sale icon toggles the card's favorite or auto-sale flag.
 */
using System;
using System.Collections.Generic;

public class GuiCardDetailInfoMenu : GuiProduct, GuiTouchEventComponent.IDragEvent {
    /// <summary>
    /// Every fade this class starts or waits on uses this one instance name, so IsFadeing and each
    /// Wait state see the same fade.
    /// </summary>
    private const string FADE_NAME = @"__GuiCardDetailInfo_Fade";
    private const float FADE_TIME = 0.25f;
    private const float LOCK_SLIDE_TIME = 0.25f;

    private GuiProduct m_Parent;
    /// <summary>
    /// Set once both atlases are loaded and the layout is shown; cleared after unloading and at the
    /// start of class change or scratch; IsLoadResource and IsUnLoadResource read only this flag,
    /// not m_Status.
    /// </summary>
    private bool m_bCardDisplay;
    /// <summary>
    /// Steps of the update loop; each Wait state stays put until its condition holds on some frame,
    /// and the loop never moves more than one step per frame.
    /// </summary>
    public enum Status {
        Init,
        Sleep,
        WaitSelect,
        LoadResourceFade,
        WaitLoadResourceFade,
        LoadResource,
        UnLoadResourceFade,
        WaitUnLoadResourceFade,
        UnLoadResource,
        WaitUnLoadResource,
        WaitFadeInToShowCard,
        WaitFadeInToHideCard,
        WaitShow,
        WaitHide,
        ClassChange_Start,
        ClassChange_WaitBeforeFadeOut,
        ClassChange_WaitUnLoadBefore,
        ClassChange_ToUserControl,
        ClassChange_WaitToUserControlFadeOut,
        CardScratch_ToUserControl,
        CardScratch_WaitToUserControl,
        End,
    };

    /// <summary>
    /// Starts at Init, the enum's zero value, so the first update builds the child lists.
    /// </summary>
    private Status m_Status;
    private GuiProduct m_CardLayoutControl;

    private UnityEngine.GameObject m_Obj;
    private GuiCollisionMask m_CollisionMask;

    /// <summary>
    /// Both lists are null until the first update has run the Init step; ActiveList picks between
    /// them by m_bIsJob.
    /// </summary>
    private GuiCardDetailList m_CardDetailListJob;
    private GuiCardDetailList m_CardDetailListAbility;

    private bool m_bEnableBackButton = true;

    /// <summary>
    /// Gates the LoadResource and WaitUnLoadResource steps; while false the loop stays in those
    /// states instead of fading in.
    /// </summary>
    private bool m_bAutoFadeIn = true;
    private bool m_bEnableShowLoopScroll = true;
    /// <summary>
    /// Reset on each ShowCardDetail to whether the item has a job card.
    /// </summary>
    private bool m_bIsJob = true;
    private bool m_bIsGetCard;
    private bool m_bIsStage;
    /// <summary>
    /// True only when the preview was opened through the Item overload; HideCardDetail needs it,
    /// together with m_Item, before writing back to the thumbnail list.
    /// </summary>
    private bool m_bShowFromItem;
    /// <summary>
    /// Favorite flag captured by _SetupDisplayItem, compared on hide to detect whether the user
    /// toggled it.
    /// </summary>
    private bool m_bIsFavorite;
    private bool m_bIsChangeFavorite;
    /// <summary>
    /// Set during a drag once the icon passes half the lock width, cleared at drag start, and read
    /// at drag end to decide whether to switch the flag.
    /// </summary>
    private bool m_bDragLockIcon;
    private bool m_bDragAutoSaleIcon;
	/// <summary>
	/// One-shot: ShowCardDetail reads it and then clears it.
	/// </summary>
	private bool m_bSkipShowCardFadeOut;

    private GuiCardThumbnailList.Item m_Item;
    private GuiCardThumbnailList.ItemInfo m_ItemInfo;
    private Ixrelin.Gui.GuiAtlasData m_CardAtlas = new Ixrelin.Gui.GuiAtlasData("__CardAtlas", Ixrelin.Gui.GuiAtlasData.Kind.CardImage);
    private Ixrelin.Gui.GuiAtlasData m_FrameAtlas = new Ixrelin.Gui.GuiAtlasData("__CardFrame", Ixrelin.Gui.GuiAtlasData.Kind.CardImage);
    /// <summary>
    /// Image and frame ids handed to the atlas loads; set by _SetupDisplayItem or by the class
    /// change step.
    /// </summary>
    private int m_iLoadImage;
    private int m_iFrameId;
    /// <summary>
    /// Page remembered between previews: clamped to the page count when loading and stored from the
    /// current page when hiding, except in get-card mode.
    /// </summary>
    private GuiCardDetailList.Page m_StartPage = GuiCardDetailList.Page.Ability;

    /// <summary>
    /// One-shot fade-out color for the next ShowCardDetail, which resets it to black afterwards.
    /// </summary>
    private UnityEngine.Color m_FadeOutColor = UnityEngine.Color.black;

    /// <summary>
    /// Runs on a fall-through click, but only while the preview is in WaitSelect.
    /// </summary>
    public List<EventDelegate> m_OnClickCollisionMask = new List<EventDelegate>();
    /// <summary>
    /// Consumed at most once: __OnChangeCurrentItem clears it before running it.
    /// </summary>
    private EventDelegate m_TutorialPageDragEvent;

    public UnityEngine.GameObject Obj {
        get {
            return m_Obj;
        }
    }

    /// <summary>
    /// WaitSelect is the only state in which hiding, class change, back button and click handlers
    /// act.
    /// </summary>
    public bool IsCardPreview() {
        return (m_Status == Status.WaitSelect);
    }

    /// <summary>
    /// Also counts WaitFadeInToHideCard, so this turns true while the closing fade-in is still
    /// running.
    /// </summary>
    public bool IsCardPreviewFinish() {
        return (m_Status == Status.End || m_Status == Status.WaitFadeInToHideCard);
    }

    public bool SkipShowCardFadeOut {
        set {
            m_bSkipShowCardFadeOut = value;
        }
    }

    public UnityEngine.Color FadeOutColor {
        get {
            return m_FadeOutColor;
        }
        set {
            m_FadeOutColor = value;
        }
    }

    public bool IsLoadResource() {
        return m_bCardDisplay;
    }

    public bool IsUnLoadResource() {
        return (! m_bCardDisplay);
    }

    public bool EnableBackButton {
        get {
            return m_bEnableBackButton;
        }
        set {
            m_bEnableBackButton = value;
        }
    }

    public bool AutoFadeIn {
        get {
            return m_bAutoFadeIn;
        }
        set {
            m_bAutoFadeIn = value;
        }
    }

    public bool EnableShowLoopScroll {
        get {
            return m_bEnableShowLoopScroll;
        }
        set {
            m_bEnableShowLoopScroll = value;
        }
    }

    /// <summary>
    /// Also true in the two one-frame fade states, which cover the frame after a fade is added but
    /// before the loop checks it.
    /// </summary>
    public bool IsFadeing {
        get {
            return m_Status == Status.LoadResourceFade || m_Status == Status.UnLoadResourceFade || Ixrelin.Gui.Api.IsFadeing(FADE_NAME);
        }
    }

    public bool IsEnd {
        get {
            return m_Status == Status.End;
        }
    }

    public GuiCardDetailList ActiveList {
        get {
            return m_bIsJob ? m_CardDetailListJob : m_CardDetailListAbility;
        }
    }

    public bool IsGetCard {
        get {
            return m_bIsGetCard;
        }
        set {
            m_bIsGetCard = value;
        }
    }

    public bool IsStage {
        get {
            return m_bIsStage;
        }
        set {
            m_bIsStage = value;
        }
    }

    /// <summary>
    /// Forwards to both lists, so it must not be set before the first update has created them.
    /// </summary>
    public bool DisplayIllustlatorName {
        set {
            m_CardDetailListJob.DisplayIllustlatorName = value;
            m_CardDetailListAbility.DisplayIllustlatorName = value;
        }
    }

    public bool EnableLockIcon {
        set {
            m_CardDetailListJob.EnableLockIcon = value;
            m_CardDetailListAbility.EnableLockIcon = value;
        }
    }

    public bool EnableRareIcon {
        set {
            m_CardDetailListJob.EnableRareIcon = value;
            m_CardDetailListAbility.EnableRareIcon = value;
        }
    }

    public bool IsChangeFavorite {
        get {
            return m_bIsChangeFavorite;
        }
    }

    public GuiCardThumbnailList.ItemInfo itemInfo {
        get {
            return m_ItemInfo;
        }
    }

    public override void Init(Ixrelin.Gui.Api.CreateInstanceArg arg) {
        base.Init(arg);
        // Marks this product as able to take focus; the rest of setup waits for the first update.
        m_bIsCanFocus = true;
    }

    protected override void OnStartProduct() {
        this.SetupFallThroughClick(false);
        // Set before the base start runs.
        m_bIsSkipShowAction = true;
        base.OnStartProduct();
    }

    protected override void OnUpdateProduct() {
        // Base update runs first, then at most one state step runs per frame.
        base.OnUpdateProduct();

        switch (m_Status) {
            case Status.Init:
                // First update: builds the two child lists under this object, hides both, then
                // goes through WaitHide and Sleep to End, the only state in which ShowCardDetail
                // accepts a card.
                m_Obj = gameObject;
                // Both atlases are told not to use the main thread before any load starts.
                m_CardAtlas.UseMainThread = false;
                m_FrameAtlas.UseMainThread = false;

                UnityEngine.GameObject obj = null;
                GuiCardDetailList script = null;

                // Each list is built from the resident dummy control and reports page changes to
                // __OnChangeCurrentItem.
                obj = Ixrelin.Gui.GuiManager.Instance.CreateGameObject("__CardDetailListJob");
                Ixrelin.Effect.Util.SetParent(obj, gameObject, true);
                script = obj.AddComponent<GuiCardDetailList>();
                script.IsJob = true;
                script.Create(Ixrelin.Gui.Api.GetResource(Ixrelin.Gui.GuiManager.ResourcePack.ResidentPack, Ixrelin.Gui.GuiManager.ResidentResource.g_DummyControl.ToString()));
                script.m_OnChangeCurrentItem.Add(new EventDelegate(__OnChangeCurrentItem));
                m_CardDetailListJob = script;

                obj = Ixrelin.Gui.GuiManager.Instance.CreateGameObject("__CardDetailListAbility");
                Ixrelin.Effect.Util.SetParent(obj, gameObject, true);
                script = obj.AddComponent<GuiCardDetailList>();
                script.IsJob = false;
                script.Create(Ixrelin.Gui.Api.GetResource(Ixrelin.Gui.GuiManager.ResourcePack.ResidentPack, Ixrelin.Gui.GuiManager.ResidentResource.g_DummyControl.ToString()));
                script.m_OnChangeCurrentItem.Add(new EventDelegate(__OnChangeCurrentItem));
                m_CardDetailListAbility = script;

                m_CardDetailListJob.MainLayout.ShowHideLayoutControl(false, false);
                m_CardDetailListAbility.MainLayout.ShowHideLayoutControl(false, false);

                m_Status = Status.WaitHide;
                break;
            case Status.LoadResourceFade:
                // Lasts one frame, so the fade added by ShowCardDetail or the class change is in
                // place before the next step checks it.
                m_Status = Status.WaitLoadResourceFade;
                break;
            // Once the screen is covered, starts both atlas loads, shows the active list and fills
            // it with the item.
            case Status.WaitLoadResourceFade:
                if( Ixrelin.Gui.Api.IsFadeing( FADE_NAME ) == true ) {
                    break;
                }
                {
                    m_CardAtlas.LoadResource(m_iLoadImage);
                    m_FrameAtlas.LoadResource(m_iFrameId);
                
                    ActiveList.MainLayout.ShowHideLayoutControl(true, false);
                    ActiveList.MainLayout.m_bIsSkipShowActionShowLoopLayout = false;
                    ActiveList.Set(m_ItemInfo);

                    // The stored page is clamped to this card's pages, e.g. page 3 with NumPage 2
                    // becomes 1; get-card mode always opens page 0 and leaves the stored page
                    // alone.
                    if (m_bIsGetCard == false) {
                        m_StartPage = (GuiCardDetailList.Page)UnityEngine.Mathf.Clamp((Int32)m_StartPage, 0, ActiveList.NumPage - 1);
                    }
                    ActiveList.SetActiveIndex(m_bIsGetCard ? 0 : (Int32)m_StartPage);

                    m_Status = Status.LoadResource;
                }
                break;
            case Status.LoadResource:
                // Both atlases must be loaded before their instances are created, and the list's
                // show animation must be done before the card counts as displayed.
                if( m_CardAtlas.IsLoaded() == false ) {
                    break;
                }
                if( m_FrameAtlas.IsLoaded() == false ) {
                    break;
                }
                if( m_CardAtlas.CreateInstance() == false ) {
                    break;
                }
                if( m_FrameAtlas.CreateInstance() == false ) {
                    break;
                }
                if( ActiveList.MainLayout.IsShowHideLoopLayoutControl(true) == false ) {
                    break;
                }
                m_bCardDisplay = true;
                SetEnableScroll(false);
                // With AutoFadeIn cleared by ShowCardDetail, the loop stays here each frame until
                // a caller sets it to true.
                if( m_bAutoFadeIn == false ) {
                    break;
                }
                // Hides the player status, gives the list its atlases, then fades the cover's
                // alpha to 0 over 0.25 seconds to reveal the card.
                ActiveList._OnShowLoop();
                Ixrelin.Gui.GuiManager.Instance.MainMenuShowHidePlayerStatus(false);
                ActiveList.SetCardAtlas(m_CardAtlas.GetAtlas(), m_FrameAtlas.GetAtlas());
                Ixrelin.Gui.Api.ChangeFadeColorAlpha( FADE_NAME, Ixrelin.Gui.Api.GetFadeColor(FADE_NAME), 0.0f, 0.25f, true );
                m_Status = Status.WaitFadeInToShowCard;
                break;
            case Status.WaitFadeInToShowCard:
                if( Ixrelin.Gui.Api.IsFadeing( FADE_NAME ) == true ) {
                    break;
                }
                // Scrolling and the back button are turned on only after the reveal fade ends, so
                // input can't start during the transition.
                if (m_bEnableShowLoopScroll) {
                    SetEnableScroll(true);
                }
                if (m_bEnableBackButton) {
                    Ixrelin.Gui.GuiManager.Instance.MainMenuShowHideBackButton(true);
                }
                m_Status = Status.WaitSelect;
                break;
            case Status.UnLoadResourceFade:
                m_Status = Status.WaitUnLoadResourceFade;
                break;
            case Status.WaitUnLoadResourceFade:
                // Waits for the cover started by HideCardDetail before hiding the list.
                if( Ixrelin.Gui.Api.IsFadeing( FADE_NAME ) == true ) {
                    break;
                }
                ActiveList.MainLayout.ShowHideLayoutControl(false, false);
                m_Status = Status.UnLoadResource;
                break;
            case Status.UnLoadResource:
                // After the hide animation ends, restores the player status and detaches the
                // atlases from the list before unloading them.
                if( ActiveList.MainLayout.IsShowHideLoopLayoutControl(false) == false ) {
                    break;
                }
                Ixrelin.Gui.GuiManager.Instance.MainMenuShowHidePlayerStatus(true);
                ActiveList.SetCardAtlas(null, null);
                m_CardAtlas.UnLoadResource();
                m_FrameAtlas.UnLoadResource();
                m_Status = Status.WaitUnLoadResource;
                break;
            case Status.WaitUnLoadResource:
                if( m_CardAtlas.IsUnLoaded() == false ) {
                    break;
                }
                if( m_FrameAtlas.IsUnLoaded() == false ) {
                    break;
                }
                m_bCardDisplay = false;
                // HideCardDetail clears AutoFadeIn, so the loop stays here until a caller sets it
                // to true; then the cover fades out and the product sleeps.
                if( m_bAutoFadeIn == false ) {
                    break;
                }
                Ixrelin.Gui.Api.ChangeFadeColorAlpha( FADE_NAME, Ixrelin.Gui.Api.GetFadeColor(FADE_NAME), 0.0f, 0.25f, true );
                m_Status = Status.WaitFadeInToHideCard;
                break;
            case Status.WaitFadeInToHideCard:
                if( Ixrelin.Gui.Api.IsFadeing( FADE_NAME ) == true ) {
                    break;
                }
                m_Status = Status.Sleep;
                break;
            case Status.Sleep:
                // Puts the product to sleep and ends in End, where a new ShowCardDetail is
                // accepted.
                _SleepProduct();
                m_Status = Status.End;
                break;
            case Status.WaitHide:
                // Initial hide: both lists must finish hiding before the product sleeps.
                if( m_CardDetailListJob.MainLayout.IsShowHideLoopLayoutControl(false) == false ) {
                    break;
                }
                if( m_CardDetailListAbility.MainLayout.IsShowHideLoopLayoutControl(false) == false ) {
                    break;
                }
                m_Status = Status.Sleep;
                break;
            case Status.ClassChange_Start:
                // Class change: clears AutoFadeIn and fades a white cover (1,1,1) from alpha 0 to
                // 1 over 0.25 seconds; the reload below then stays in LoadResource until
                // AutoFadeIn is set again.
                AutoFadeIn = false;
                m_bCardDisplay = false;
                Ixrelin.Gui.Api.AddFadeInstance(FADE_NAME, Ixrelin.Gui.FadeManager.FadeLayer.FadeLayer_Default, 1.0f, 1.0f, 1.0f, 0.0f, 1.0f, 0.25f, false, 0);
                m_Status = Status.ClassChange_WaitBeforeFadeOut;
                break;
            case Status.ClassChange_WaitBeforeFadeOut:
                if (Ixrelin.Gui.Api.IsFadeing(FADE_NAME) == true) {
                    break;
                }

                // With the screen white, drops the old card's atlases.
                ActiveList.SetCardAtlas(null, null);
                m_CardAtlas.UnLoadResource();
                m_FrameAtlas.UnLoadResource();
                m_Status = Status.ClassChange_WaitUnLoadBefore;
                break;
            case Status.ClassChange_WaitUnLoadBefore:
                if (m_CardAtlas.IsUnLoaded() == false) {
                    break;
                }
                if (m_FrameAtlas.IsUnLoaded() == false) {
                    break;
                }
                // m_ItemInfo was replaced by StartClassChange; its ids feed the reload, which
                // rejoins the normal load path and refills the active list with the new info.
                m_iLoadImage = m_ItemInfo.ImageId;
                m_iFrameId = (Int32)m_ItemInfo.GetCardFrameId();
                m_Status = Status.LoadResourceFade;
                break;
            case Status.ClassChange_ToUserControl:
                // Reconfigures the shown card for a get-card view without unloading atlases or
                // adding a fade; the next step sets the flags, reruns _SetupDisplayItem, hides the
                // illustrator name and rejoins the load path.
                m_bCardDisplay = false;
                m_Status = Status.ClassChange_WaitToUserControlFadeOut;
                break;
            case Status.ClassChange_WaitToUserControlFadeOut:
                EnableBackButton = true;
                IsStage = false;
                IsGetCard = true;
                EnableShowLoopScroll = true;
                _SetupDisplayItem(m_ItemInfo);
                DisplayIllustlatorName = false;
                ActiveList.MainLayout.m_bIsSkipShowActionShowLoopLayout = true;
                m_Status = Status.LoadResourceFade;
                break;
            case Status.CardScratch_ToUserControl:
                // Same sequence as the class change user-control path.
                m_bCardDisplay = false;
                m_Status = Status.CardScratch_WaitToUserControl;
                break;
            case Status.CardScratch_WaitToUserControl:
                EnableBackButton = true;
                IsStage = false;
                IsGetCard = true;
                EnableShowLoopScroll = true;
                _SetupDisplayItem(m_ItemInfo);
                DisplayIllustlatorName = false;
                ActiveList.MainLayout.m_bIsSkipShowActionShowLoopLayout = true;
                m_Status = Status.LoadResourceFade;
                break;
        }
    }

    protected override void OnFallThroughClick() {
        // A click that falls through the view goes to the collision-mask handler.
        __OnClickCollisionMask();
    }

    public override bool IsEnableTabButton(ref Boolean bEnableCollision) {
        // Returns false in every state and leaves bEnableCollision unchanged.
        var localStatus = m_Status;
        switch (localStatus) {
            case Status.Init:
            case Status.Sleep:
            case Status.WaitSelect:
            default:
                break;
        }
        return false;
    }

    public override bool OnBackButtonClick() {
        var localStatus = m_Status;
        switch (localStatus) {
            // In WaitSelect with the back button enabled, starts hiding and consumes the press;
            // otherwise the base class handles it.
            case Status.WaitSelect:
                if (m_bEnableBackButton) {
                    HideCardDetail();
                    return true;
                }
                break;
            default:
                break;
        }
        return base.OnBackButtonClick();
    }

    protected override void OnHide() {
        base.OnHide();
    }

    public Boolean ShowCardDetail(GuiCardThumbnailList.Item item) {
        // On success remembers the thumbnail item, which HideCardDetail uses to refresh its slot,
        // and clears its new mark; on failure forgets any item.
        if (ShowCardDetail(item.itemInfo, true)) {
            m_Item = item;
            item.CardDisplayItem.IsNew = false;
            return true;
        }
        m_Item = null;
        return false;
    }

    public Boolean ShowCardDetail(GuiCardThumbnailList.ItemInfo itemInfo, Boolean bShowFromItem = false) {
        // Accepted only in End, meaning the previous preview has fully closed.
        if (m_Status != Status.End) {
            Ixrelin.Gui.Util.ConsoleLogWarning(MainLoop.IsTTY() ? "ShowCardDetail() status error!" : string.Empty);
            return false;
        }
        // Clears the previous info and records bShowFromItem before validating, so a rejected item
        // leaves m_ItemInfo null.
        m_ItemInfo = null;
        m_bShowFromItem = bShowFromItem;

        if (itemInfo == null) {
            return false;
        }

        // An ImageId of -1 is rejected before any fade or state change.
        if (itemInfo.ImageId == -1) {
            return false;
        }

        Ixrelin.DataSheet.ItemSheet12.ItemRecord partyInfo = itemInfo.Sheet;
        Ixrelin.DataSheet.RecordSheet9.Record cardInfo = itemInfo.JobSheet;
        // The item needs at least one of its two sheet records.
        if (partyInfo == null && cardInfo == null) {
            Ixrelin.Gui.Util.ConsoleLogWarning(MainLoop.IsTTY() ? "__OnCardLongPress() Select card ItemRecord not found" : string.Empty);
            return false;
        }

        Ixrelin.Db.DbManager.CardInfo card = itemInfo.Card;
        Ixrelin.Db.DbManager.JobCardInfo jobcard = itemInfo.JobCard;

        if (m_bSkipShowCardFadeOut) {
            // ネスト時はスキップ
        } else {
            // Covers the screen in m_FadeOutColor from alpha 0 to 1 over 0.25 seconds; the load
            // step waits for this fade.
            Ixrelin.Gui.Api.AddFadeInstance( FADE_NAME, Ixrelin.Gui.FadeManager.FadeLayer.FadeLayer_Default, m_FadeOutColor.r, m_FadeOutColor.g, m_FadeOutColor.b, 0.0f, 1.0f, 0.25f, false, 0 );
        }
        // Both one-shot settings are reset whether or not the fade was skipped.
        m_FadeOutColor = UnityEngine.Color.black;
        m_bSkipShowCardFadeOut = false;
        // A job card picks the job list; otherwise the ability list is used, and only that list is
        // activated.
        m_bIsJob = ( jobcard != null );
        m_bIsChangeFavorite = false;
        m_bIsFavorite = false;

        Ixrelin.Gui.Util.SetActive(m_CardDetailListJob.gameObject, m_bIsJob);
        Ixrelin.Gui.Util.SetActive(m_CardDetailListAbility.gameObject, !m_bIsJob);

        _SetupDisplayItem(itemInfo);

        // Wakes the product, blocks scrolling, clears AutoFadeIn and starts the load path on the
        // next update.
        _WakeUpProduct();
        SetEnableScroll(false);
        m_bAutoFadeIn = false;
        m_Status = Status.LoadResourceFade;

        return true;
    }

    public void HideCardDetail() {
        // Ignored outside WaitSelect, so repeated calls during a transition do nothing.
        if( IsCardPreview() == false ) {
            return;
        }

        SetEnableScroll(false);
        // Scrolling and the list's colliders are turned off right away so the card can't be
        // touched while it fades out.
        Ixrelin.Gui.Util.SetColliderEnable(ActiveList.gameObject, false);

        // Only ability cards carry favorite and auto-sale state.
        if (m_bIsJob == false) {
            var card = m_ItemInfo.Card;
            if (card != null ) {
                m_bIsChangeFavorite = (m_bIsFavorite != card.isFavoriteCard());
            }

            // m_bIsChangeFavorite can only be true when card was non-null, because ShowCardDetail
            // resets it; the thumbnail slot is refreshed, and the list is rebuilt when the card
            // became a favorite and no Lock filter is active.
            if ((m_bIsChangeFavorite) && (m_bShowFromItem) && (m_Item.list is GuiCardThumbnailList)) {
                var gui = m_Item.list as GuiCardThumbnailList;

                m_Item.SetItem(m_Item.Index, m_ItemInfo);
                if ((!gui.m_FilterOtherList.Contains(GuiSortCardWindow.OtherFilterKind.Lock)) && (card.isFavoriteCard())) {
                    gui.ReBuild();
                }
            }

            // In the card dictionary, refreshes the slot's auto-sale badge from the database and
            // rebuilds the list when it is sorted by auto-sale.
            if ((Ixrelin.Gui.GuiManager.Instance.menuMode == Ixrelin.Gui.GuiManager.MenuMode.CardDictionary) && (card != null) && (m_bShowFromItem) && (m_Item.list is GuiCardThumbnailList)) {
                var gui = m_Item.list as GuiCardThumbnailList;

                var isAutoSale = Ixrelin.Db.Api.IsAutoSaleCardFlag(m_ItemInfo.Card.getCard().GetRecordKey());
                m_Item.CardDisplayItem.IsAutoSale = isAutoSale;
                if( gui.SortKindList.Contains(GuiSortCardWindow.SortKind.AutoSale) == true ) {
                    gui.ReBuild();
                }
            }
        }

        if (m_bIsGetCard == false) {
            // Saves the page so the next non-get-card preview opens on the same page.
            m_StartPage = (GuiCardDetailList.Page)ActiveList.CurrentIndex;
        }

        // Fades a black cover from alpha 0 to 1 over 0.25 seconds; the unload steps wait for it
        // and, with AutoFadeIn cleared, stop after unloading until a caller sets it again.
        Ixrelin.Gui.Api.AddFadeInstance( FADE_NAME, Ixrelin.Gui.FadeManager.FadeLayer.FadeLayer_Default, 0.0f, 0.0f, 0.0f, 0.0f, 1.0f, 0.25f, false, 0 );
        if (m_bEnableBackButton) {
            Ixrelin.Gui.GuiManager.Instance.MainMenuShowHideBackButton(false);
        }

        m_Item = null;
        m_bAutoFadeIn = false;
        m_Status = Status.UnLoadResourceFade;
    }

    private void _SetupDisplayItem(GuiCardThumbnailList.ItemInfo itemInfo) {
        Ixrelin.Db.DbManager.CardInfo card = itemInfo.Card;
        Ixrelin.Db.DbManager.JobCardInfo jobcard = itemInfo.JobCard;

        // Job cards get only the illustrator option; ability cards also get the lock icon, the
        // auto-sale icon in card dictionary mode, and have their favorite flag captured for the
        // check on hide.
        bool dicsplayIllustlatorName = false;
        bool enableLockIcon = false;
        bool enableAutoSaleIcon = false;
        bool enableShowArrow = true;
        if (jobcard != null) {
            dicsplayIllustlatorName = (jobcard != null) ? jobcard.isShowIllustrator() : false;
        } else {
            enableLockIcon = true;
            dicsplayIllustlatorName = (card != null) ? card.isShowIllustrator() : false;

            if(Ixrelin.Gui.GuiManager.Instance.menuMode == Ixrelin.Gui.GuiManager.MenuMode.CardDictionary) {
                enableAutoSaleIcon = true;
            }
            if (card != null) {
                m_bIsFavorite = itemInfo.Card.isFavoriteCard();
            }
        }

        // Stage mode hides the name, the lock icon and the arrows but leaves the auto-sale choice
        // as it is.
        if (m_bIsStage) {
            dicsplayIllustlatorName = false;
            enableLockIcon = false;
            enableShowArrow = false;
        }

        DisplayIllustlatorName = dicsplayIllustlatorName;
        EnableLockIcon = enableLockIcon;
        // Auto-sale is set on the ability list only; job cards never show it.
        m_CardDetailListAbility.EnableAutoSaleIcon = enableAutoSaleIcon;
        ActiveList.EnableLeftRightArrow = enableShowArrow;
        ActiveList.EnableListIcon = enableShowArrow;

        Ixrelin.Gui.Constants.CardFrameId frame = itemInfo.GetCardFrameId();

        // Stores the ids the next atlas load uses, then the info itself.
        m_iLoadImage = itemInfo.ImageId;
        m_iFrameId = (Int32)frame;

        m_ItemInfo = itemInfo;
    }

    public void SetEnableScroll(Boolean bEnable) {
        ActiveList.SetEnableScroll(bEnable);
    }

    public void PlayRareAnim() {
        ActiveList.PlayRareAnim();
    }

    public Boolean IsFinishRareAnim() {
        return ActiveList.IsFinishRareAnim();
    }

    public void StartClassChange(GuiCardThumbnailList.ItemInfo info) {
        // Only acts during WaitSelect; the new info replaces the current one before the class
        // change steps start.
        if (IsCardPreview() == false) {
            return;
        }
        m_ItemInfo = info;
        m_Status = Status.ClassChange_Start;
    }

    public void ToClassChangeUserControl() {
        // No state check: the user-control path starts on the next update from any state.
        m_Status = Status.ClassChange_ToUserControl;
    }

    public void ToCardScratchUserControl() {
        m_Status = Status.CardScratch_ToUserControl;
    }

    public EventDelegate TutorialPageDragEvent
    {
        get
        {
            return m_TutorialPageDragEvent;
        }
        set
        {
            m_TutorialPageDragEvent = value;
        }
    }

    public UnityEngine.BoxCollider TutorialCollisionMask
    {
        get
        {
            // First BoxCollider under the fall-through collision mask.
            return m_FallThroughCollisionMask.GetComponentInChildren<UnityEngine.BoxCollider>();
        }
    }

    #region GuiTouchEventComponent.IDragEvent

    /// <summary>
    /// お気に入り登録の処理の移動量を返す
    /// </summary>
    private UnityEngine.Vector3 _GetLockDelta(Boolean bIsFavoriteCard) {
        // Clamps the touch's total horizontal drag to twice the lock width, in one direction only;
        // e.g. width 40 gives 80, so a favorite card's drag stays in -80..0 and a non-favorite's
        // in 0..80, with y always zeroed.
        var icon_width = ActiveList.LimitLockWidth * 2.0f;
        var v = (UnityEngine.Vector3)UICamera.currentTouch.totalDelta;
        if (bIsFavoriteCard) {
            // 外側に行く事が出来ない様にする
            v.x = UnityEngine.Mathf.Clamp(v.x, -icon_width, 0.0f);
        } else {
            // 内側の物になる場合は内側に行く事が出来ない様にする
            v.x = UnityEngine.Mathf.Clamp(v.x, 0, icon_width);
        }
        v.y = 0.0f;
        return v;
    }
    /// <summary>
    /// Rest position of an icon: +width for the favorite state, -width otherwise; with width 40 a
    /// full 80-unit drag from +40 ends at -40, the other state's rest spot.
    /// </summary>
    private UnityEngine.Vector3 _GetLockPos(Boolean bIsFavoriteCard) {
        var icon_width = ActiveList.LimitLockWidth;
        return new UnityEngine.Vector3(icon_width * ((bIsFavoriteCard) ? 1 : -1), 0.0f, 0.0f);
    }
    private Boolean _IsLockIconObj(UnityEngine.GameObject go) {
        return (go == ActiveList.GetLockObj(true) || go == ActiveList.GetLockObj(false));
    }
    private Boolean _IsAutoSaleIconObj(UnityEngine.GameObject go) {
        return (go == ActiveList.GetAutoSaleObj(true) || go == ActiveList.GetAutoSaleObj(false));
    }
    /// <summary>
    /// Moves the icon to its rest position plus the clamped drag; once the drag exceeds half the
    /// width (20 for width 40) it cancels the press and returns true on every such frame.
    /// </summary>
    private Boolean _OnDragIcon(UnityEngine.GameObject obj, Boolean bIsFavoriteCard) {
        var icon_width = ActiveList.LimitLockWidth;

        var dist = _GetLockDelta(bIsFavoriteCard);
        obj.transform.localPosition = _GetLockPos(bIsFavoriteCard) + dist;
        if ((icon_width * 0.5f) < UnityEngine.Mathf.Abs(dist.x)) {
            UICamera.currentTouch.m_GuiCancelPress = true;
            return true;
        }
        return false;
    }
    /// <summary>
    /// When switching, the other-state icon takes the dragged icon's current spot, the dragged icon
    /// jumps back to its rest, a cursor sound plays, and the other icon tweens over 0.25 seconds to
    /// its own rest; without a switch the dragged icon tweens back.
    /// </summary>
    private Boolean _OnDragEndIcon(UnityEngine.GameObject obj, UnityEngine.GameObject deactive, Boolean bIsFavoriteCard, Boolean bSwitch) {
        var icon_width = ActiveList.LimitLockWidth;

        var dist = _GetLockDelta(bIsFavoriteCard);
        if (bSwitch) {
            deactive.transform.localPosition = obj.transform.localPosition;

            obj.transform.localPosition = _GetLockPos(bIsFavoriteCard);
            bIsFavoriteCard = !bIsFavoriteCard;
            Ixrelin.Gui.Api.PlaySE(Ixrelin.Gui.Constants.SoundEffectKind.system_se_cursor_01, false);
            obj = deactive;
        }

        var tp = TweenPosition.Begin(obj, 0.25f, _GetLockPos(bIsFavoriteCard));
        tp.method = UITweener.Method.EaseInOut;
        return bSwitch;
    }

    // ドラッグ開始.
    // 座標未変更
    public void GuiOnDragStart() {
        // Job cards have no lock or auto-sale icons, so every drag callback returns early; at drag
        // start only the flag for the pressed icon is reset.
        if (m_bIsJob == true) {
            return;
        }
        if (_IsLockIconObj(UICamera.currentTouch.pressed)) {
            m_bDragLockIcon = false;
        } else if (_IsAutoSaleIconObj(UICamera.currentTouch.pressed)) {
            m_bDragAutoSaleIcon = false;
        }
    }
    // 移動量
    public void GuiOnDrag(UnityEngine.Vector2 delta) {
        // Finds which icon is pressed and drags the one for the card's current state; the switch
        // flag stays set even if the drag later moves back under the threshold.
        if (m_bIsJob == true) {
            return;
        }
        if (_IsLockIconObj(UICamera.currentTouch.pressed)) {
            var favorite_card = m_ItemInfo.Card.isFavoriteCard();
            if (_OnDragIcon(ActiveList.GetLockObj(favorite_card), favorite_card)) {
                m_bDragLockIcon = true;
            }
        } else if (_IsAutoSaleIconObj(UICamera.currentTouch.pressed)) {
            var autosale_card = Ixrelin.Db.Api.IsAutoSaleCardFlag(m_ItemInfo.Card.getCard().GetRecordKey());
            if (_OnDragIcon(ActiveList.GetAutoSaleObj(autosale_card), autosale_card)) {
                m_bDragAutoSaleIcon = true;
            }
        }
    }
    // ドラッグ終了
    // 座標確定
    public void GuiOnDragEnd() {
        // Commits the switch: the favorite flag goes to the card, the auto-sale flag goes to the
        // database by the card's record key, and the list's icon state is updated to match.
        if (m_bIsJob == true) {
            return;
        }
        if (_IsLockIconObj(UICamera.currentTouch.pressed)) {
            var favorite_card = m_ItemInfo.Card.isFavoriteCard();
            if (_OnDragEndIcon(ActiveList.GetLockObj(favorite_card), ActiveList.GetLockObj(!favorite_card), favorite_card, m_bDragLockIcon)) {
                favorite_card = !favorite_card;
                m_ItemInfo.Card.setFavoriteCard(favorite_card);
                ActiveList._SetLockIconStatus(true, favorite_card);
            }
        } else if (_IsAutoSaleIconObj(UICamera.currentTouch.pressed)) {
            var autosale_card = Ixrelin.Db.Api.IsAutoSaleCardFlag(m_ItemInfo.Card.getCard().GetRecordKey());
            if (_OnDragEndIcon(ActiveList.GetAutoSaleObj(autosale_card), ActiveList.GetAutoSaleObj(!autosale_card), autosale_card, m_bDragAutoSaleIcon)) {
                autosale_card = !autosale_card;
                Ixrelin.Db.Api.SetAutoSaleCardFlag(m_ItemInfo.Card.getCard().GetRecordKey(), autosale_card);
                ActiveList._SetAutoSaleIconStatus(true, autosale_card);
            }
        }
    }

    /// <summary>
    /// Zoom gestures are ignored.
    /// </summary>
    public void GuiZoomInOut(float fDelta) {
    }

    #endregion

    #region イベント処理
    private void __OnClickCollisionMask() {
        Ixrelin.Gui.Util.ConsoleLog(MainLoop.IsTTY() ? "__OnClickCollisionMask()" : string.Empty);
        // Collision-mask clicks only run the registered delegates during WaitSelect, and only when
        // the list holds a valid delegate.
        if( IsCardPreview() == false ) {
            return;
        }
        if (EventDelegate.IsValid(this.m_OnClickCollisionMask))
        {
            EventDelegate.Execute(this.m_OnClickCollisionMask);
        }
    }

    private void __OnChangeCurrentItem()
    {
        Ixrelin.Gui.Util.ConsoleLog(MainLoop.IsTTY() ? "__OnChangeCurrentItem()" : string.Empty);
        // Page changes count only during WaitSelect; in a tutorial the stored event is cleared
        // before it runs, so it fires once and the callback can register a new one.
        if (IsCardPreview() == false) {
            return;
        }

        if (Ixrelin.Gui.GuiManager.Instance.IsTutorial)
        {
            EventDelegate tempTutorialPageDragEvent = m_TutorialPageDragEvent;
            m_TutorialPageDragEvent = null;
            if (tempTutorialPageDragEvent != null)
            {
                tempTutorialPageDragEvent.Execute();
            }
        }
    }
    #endregion
}
