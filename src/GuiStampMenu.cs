/*
 * Builds and runs a stamp screen with two paged stamp lists: an edit list stored per party role
 * through optional tabs, and a holding list. It also holds a nested slide-out stamp palette. The
 * outer menu moves one state per OnUpdateProduct call. Init builds the layout, BeginMenu and
 * WaitShow open it and restore saved pages, and WaitSelect takes input. A card click runs a
 * darkened stamp preview, and hiding writes stamp data over the network when a sync is needed.
 * Page and tab changes are saved at once through the party API, and the nested page tracks its
 * button and window with action statuses.
 */
using UnityEngine;

using Ixrelin.Gui;
using Ixrelin.Party;

/// <summary>
/// State lives in m_Status, which OnUpdateProduct advances by at most one step per call and which
/// OnHide, BeginMenu and the card click handler set directly.
/// </summary>
public class GuiStampMenu : GuiBaseMenu
{
    /// <summary>
    /// Duration in seconds shared by the main layout's show and hide and by both slide tweens of
    /// the stamp tab page; a forced show or hide uses 0 instead.
    /// </summary>
    public const float TAB_SLIDE_ANIM_TIME = 0.25f;

    /// <summary>
    /// Minimum seconds a stamp preview stays up. WaitStampPreview also waits for the effect itself
    /// to report finished, so the preview lasts whichever is longer.
    /// </summary>
    private const float STAMP_TIME = 0.5f;

    //***********************************************************************************
    // Public Class.
    //***********************************************************************************
    public class StampTabPage : MonoBehaviour
    {
        //***********************************************************************************
        // Public member.
        //***********************************************************************************
        public Ixrelin.Gui.Constants.Action m_ButtonStatus = Ixrelin.Gui.Constants.Action.ShowLoop;
        /// <summary>
        /// The page is a toggle button that slides a stamp window out beside the main menu. Both
        /// statuses hold Show or Hide while a slide tween runs and ShowLoop or None once it has
        /// settled open or closed. The input handlers act only on settled values, so a tween that
        /// never finishes leaves the button or window unresponsive.
        /// </summary>
        public Ixrelin.Gui.Constants.Action m_WindowStatus = Ixrelin.Gui.Constants.Action.ShowLoop;


        /// <summary>
        /// Parent under which Create builds the button hierarchy; it must be assigned before Create
        /// runs.
        /// </summary>
        public GameObject m_ButtonLayer;
        /// <summary>
        /// Root moved by the button slide tween and deactivated once the hide has finished.
        /// </summary>
        public GameObject m_RootObj;
        /// <summary>
        /// Child of the root that the window slide tween moves; both the toggle button and the
        /// stamp window sit under it.
        /// </summary>
        public GameObject m_WindowAnim;
        public GameObject m_ButtonRootObj;
        public GameObject m_ButtonObj;
        /// <summary>
        /// Rest position of the button root. Showing tweens back to it and hiding tweens 200 units
        /// sideways from it, so it must be set before the first ShowHideStampButton.
        /// </summary>
        public Vector3 m_ButtonPos;

        /// <summary>
        /// Stamp window layout, activated when showing starts and deactivated after the hide tween
        /// ends.
        /// </summary>
        public GuiProduct m_Product;

        /// <summary>
        /// List of kind Use inside the window; its page changes go to __OnChangeCurrentItem and its
        /// clicks to __OnStampClick.
        /// </summary>
        public GuiStampList m_List;

        /// <summary>
        /// Window background sprite; its width decides how far the window slides out.
        /// </summary>
        public UISprite m_SpriteWindow;

        /// <summary>
        /// Last requested button visibility, compared in ShowHideStampButton so a repeated request
        /// is skipped unless forced.
        /// </summary>
        public bool m_bIsShowButton = true;


        //***********************************************************************************
        // Private member.
        //***********************************************************************************
        private System.Nullable<GuiBaseList.LeftRightArrow> m_LeftRightArrow;
        /// <summary>
        /// Mask that is enabled only while the window is shown or showing, turning a tap outside
        /// the window into __OnClickCloseWindow.
        /// </summary>
        private GuiCollisionMask m_CollisionMask;


        //***********************************************************************************
        // Public method.
        //***********************************************************************************
        public void Create(GuiProduct parent)
        {
            //------------------------------------
            {
                // Builds the tab page under m_ButtonLayer as a root, then a window-animation node
                // holding the toggle button and the stamp window, then the list, arrows and close
                // mask. parent is the product used to instantiate resident controls. A panel of
                // its own is added at the depth of the nearest parent panel, which requires a
                // UIPanel somewhere above this object.
                UIPanel p1 = NGUITools.FindInParents<UIPanel>(this.gameObject);
                UIPanel p2 = this.gameObject.AddComponent<UIPanel>();
                p2.depth = p1.depth;
            }

            //------------------------------------
            this.m_RootObj = GuiManager.Instance.CreateGameObject("__StampButtonRoot");
            Ixrelin.Effect.Util.SetParent(this.m_RootObj, this.m_ButtonLayer, true);

            {
                this.m_WindowAnim = GuiManager.Instance.CreateGameObject("__WindowAnim");
                Ixrelin.Effect.Util.SetParent(this.m_WindowAnim, this.m_RootObj, true);
            }

            {
                this.m_ButtonRootObj = GuiManager.Instance.CreateGameObject("__ButtonRootObj");
                Ixrelin.Effect.Util.SetParent(this.m_ButtonRootObj, this.m_WindowAnim, true);

                string alias = GuiManager.ResidentResource.g_StampMenuButton.ToString();
                string path = alias;
                GameObject obj = parent.CreateControl(GuiManager.ResourcePack.ResidentPack, alias, path, new GuiProduct.CreateControlInstanceArg(this.m_ButtonRootObj, 0));
                // The click is sent by method name to __OnStampToggleButtonClick on this
                // component, so renaming that method silently breaks the button.
                Util.SetUpButton(obj, this.gameObject, "__OnStampToggleButtonClick", string.Empty, obj.name);
                Util.SetText(Util.GetComponent<UILabel>(obj, "Label - Title", false), Util.GetGuiText("$field_info_49"));

                this.m_ButtonObj = obj;
                GuiProduct obj_product = obj.GetComponent<GuiProduct>();
                obj_product.SkipShowAction = true;
            }

            //------------------------------------
            {
                string alias = GuiManager.ResidentResource.g_LayoutStampMenu.ToString();
                // The window is parented under m_WindowAnim as well, so sliding that node moves
                // button and window together.
                GameObject obj = parent.CreateControl(GuiManager.ResourcePack.ResidentPack, alias, null, new GuiProduct.CreateControlInstanceArg(this.m_WindowAnim, 0));
                GuiProduct obj_product = obj.GetComponent<GuiProduct>();
                this.m_Product = obj_product;
                obj_product.SkipShowAction = true;

                bool IsSinglePage = false;

                {
                    obj = obj_product.GetLayoutControl("Window");
                    GuiProduct obj_product2 = obj.GetComponent<GuiProduct>();
                    obj_product2.SkipShowAction = true;

                    UILabel title_label = Util.GetComponent<UILabel>(obj, "Label_header", true);
                    Util.SetText(title_label, Util.GetGuiText(string.Empty));

                    UILabel text_label = Util.GetComponent<UILabel>(obj, "Label_Discription", true);
                    Util.SetText(text_label, Util.GetGuiText(string.Empty));

                    this.m_SpriteWindow = Ixrelin.Gui.Util.GetComponent<UISprite>(obj, "UISlicedSprite_window", true);
                    if (IsSinglePage)
                    {
                        obj.transform.localPosition = obj.transform.localPosition + new Vector3(0, 20);
                    }
                }

                {
                    obj = obj_product.GetLayoutControl("Arrow1");
                    this.m_LeftRightArrow = new GuiBaseList.LeftRightArrow(obj);
                }

                {
                    obj = obj_product.GetLayoutControl("Scroll01");

                    // The list is configured, hooked to its events and given its arrows before
                    // ReBuild runs, so the first build already has them.
                    this.m_List = obj.AddComponent<GuiStampList>();
                    this.m_List.kind = GuiStampList.Kind.Use;
                    this.m_List.SetWindowSprite(this.m_SpriteWindow);
                    this.m_List.IsSinglePage = IsSinglePage;
                    if (IsSinglePage)
                    {
                        this.m_SpriteWindow.height = (this.m_SpriteWindow.height * (3)) - 100;
                    }
                    this.m_List.Create(null);
                    this.m_List.m_OnClickButton.Add(new EventDelegate(this, "__OnStampClick"));
                    this.m_List.m_OnChangeCurrentItem.Add(new EventDelegate(this, "__OnChangeCurrentItem"));
                    Util.SetEnable(this.m_List.backGround, true);
                    Util.SetAlpha(this.m_List.backGround, 0.0f);
                    if (this.m_LeftRightArrow != null)
                    {
                        this.m_List.leftRightArrow = this.m_LeftRightArrow;
                    }
                    this.m_List.ReBuild(true);
                }

                // Create window close button.
                {
                    // The mask is created on the default panel and disabled. It is then reparented
                    // under this object, and its UIButtonMessage calls __OnClickCloseWindow by
                    // name.
                    GuiCollisionMask collision_mask = GuiManager.Instance.CreateCollisionMask(GuiManager.Instance.GetPanel(Constants.PanelKind.Default), false);
                    UIButtonMessage button_message = collision_mask.gameObject.AddComponent<UIButtonMessage>();
                    button_message.target = this.gameObject;
                    button_message.functionName = "__OnClickCloseWindow";
                    collision_mask.SetEnable(false);
                    this.m_CollisionMask = collision_mask;
                    Ixrelin.Effect.Util.SetParent(collision_mask.gameObject, this.gameObject, true);
                }
            }
        }

        /// <summary>
        /// Reports whether the button has fully settled in the requested state: for show only at
        /// ShowLoop, for hide only at None; both are false while a slide tween runs.
        /// </summary>
        public bool IsShowHideStampButton(bool bIsShow)
        {
            if (bIsShow)
            {
                return (this.m_ButtonStatus == Constants.Action.ShowLoop);
            }

            return (this.m_ButtonStatus == Constants.Action.None);
        }

        /// <summary>
        /// Plays the chosen stamps over up to four targets, one per slot index 0 to 3. transArray
        /// must have exactly four entries, and offsetArray must be null or have four; any other
        /// length makes the call do nothing.
        /// </summary>
        public void ProcPlayStamp(Transform[] transArray, Vector2[] offsetArray)
        {
            if ((transArray == null) || ( transArray.Length != 4))
            {
                return;
            }

            if ((offsetArray != null) && (offsetArray.Length != 4))
            {
                return;
            }

            //------------------------------------
            for (int idx = 0; idx < 4; ++idx)
            {
                // A slot with no stamp or no target transform is skipped without affecting the
                // others. For example, with stamps only in slots 0 and 2, two effects are created.
                PartyManager.StampInfo stampInfo = Ixrelin.Party.Api.GetStampId(idx);
                if (stampInfo == null)
                {
                    continue;
                }

                if (transArray[idx] == null)
                { 
                    continue;
                }

                GuiManager.Instance.CreateStampEffect(stampInfo, transArray[idx], offsetArray != null ? (Vector2?)offsetArray[idx] : null);
            }
        }

        /// <summary>
        /// Slides the toggle button in or out. bIsForce both bypasses the unchanged-state check and
        /// makes the tween instant.
        /// </summary>
        public void ShowHideStampButton(bool bIsShow, bool bIsForce = false)
        {
            if ((this.m_bIsShowButton == bIsShow) && !(bIsForce))
            {
                return;
            }
            this.m_bIsShowButton = bIsShow;

            if (bIsShow)
            {
                Ixrelin.Gui.Util.SetActive(this.m_RootObj, true);
                Util.PlayAction(this.m_RootObj, Constants.Action.ShowLoop);
            }
            else
            {
                // Colliders go off at once so the button can't be pressed while it slides away.
                // Hiding the button also closes a window that is open or opening.
                Util.SetColliderEnable(this.m_RootObj, false);

                switch (this.m_WindowStatus)
                {
                    case Constants.Action.Show:
                    case Constants.Action.ShowLoop:
                        this._ShowHideWindow(false, false);
                        break;

                    default:
                        break;
                }        
            }

            // Hidden position is m_ButtonPos shifted 200 units, to the left when the main menu is
            // on the left and to the right otherwise. For example, a rest x of 40 with a left menu
            // gives -160.
            TweenPosition t = TweenPosition.Begin(this.m_RootObj, ((bIsForce) ? 0.0f : GuiStampMenu.TAB_SLIDE_ANIM_TIME), ((bIsShow) ? (this.m_ButtonPos) : ((this.m_ButtonPos) + new Vector3((GuiManager.Instance.IsMainMenuLeft) ? -200 : 200, 0))));
            // The one-shot finish handler sets the settled status; until it runs the status stays
            // Show or Hide.
            t.onFinished.Add(new EventDelegate(this, ((bIsShow) ? "__OnFinishShowStampButton" : "__OnFinishHideStampButton"), true));
            this.m_ButtonStatus = (bIsShow) ? (Constants.Action.Show) : (Constants.Action.Hide);
            // With a zero duration NGUI finishes the tween inside Begin and leaves it disabled, so
            // the handler added afterwards would never fire. It is run here so the status still
            // settles.
            if (!(t.enabled))
            {
                EventDelegate.Execute(t.onFinished);
            }
        }

        //***********************************************************************************
        // Private method.
        //***********************************************************************************
        private void __OnFinishShowStampButton()
        {
            // Colliders come back only after the slide completes, mirroring their removal at the
            // start of a hide.
            Ixrelin.Gui.Util.SetColliderEnable(this.m_ButtonObj, true);
            this.m_ButtonStatus = Constants.Action.ShowLoop;
        }

        private void __OnFinishHideStampButton()
        {
            // Deactivation waits for the hide tween so the slide stays visible.
            Ixrelin.Gui.Util.SetActive(this.m_RootObj, false);
            this.m_ButtonStatus = Constants.Action.None;
        }

        /// <summary>
        /// Ignored unless the button has settled shown. A closed window opens and an open one
        /// closes; while the window is mid-slide the click is dropped without a sound.
        /// </summary>
        private void __OnStampToggleButtonClick()
        {
            Util.ConsoleLog((MainLoop.IsTTY()) ? ("__OnStampToggleButtonClick()") : (string.Empty));

            if (this.m_ButtonStatus != Constants.Action.ShowLoop)
            {
                return;
            }

            bool IsShowWindow = true;
            switch (this.m_WindowStatus)
            {
                case Constants.Action.None:
                    break;
                case Constants.Action.ShowLoop:
                    IsShowWindow = false;
                    break;
                default:
                    return;
            }

            this._ShowHideWindow(IsShowWindow, false);

            Ixrelin.Gui.Api.PlaySE(Constants.SoundEffectKind.system_se_cursor_01);
        }

        /// <summary>
        /// Slides the stamp window out or back. Showing activates the product first so it is
        /// visible during the tween; hiding only turns colliders off and leaves deactivation to
        /// __OnFinishHideWindow.
        /// </summary>
        private void _ShowHideWindow(bool bIsShow, bool bIsForce = false)
        {
            if (bIsShow)
            {
                Ixrelin.Gui.Util.SetActive(this.m_Product.gameObject, true);
                Util.PlayAction(this.m_Product.gameObject, Constants.Action.ShowLoop);
            }
            else
            {
                Util.SetColliderEnable(this.m_Product.gameObject, false);
            }

            // Open position is the window sprite width along x, positive when the main menu is on
            // the left and negative otherwise. For example, width 320 gives (320, 0, 0) or (-320,
            // 0, 0); closed is the origin.
            TweenPosition t = TweenPosition.Begin(this.m_WindowAnim, ((bIsForce) ? 0.0f : GuiStampMenu.TAB_SLIDE_ANIM_TIME), ((bIsShow) ? (new Vector3((int)this.m_SpriteWindow.width * ((GuiManager.Instance.IsMainMenuLeft) ? 1 : -1), 0)) : (Vector3.zero)));
            t.onFinished.Add(new EventDelegate(this, ((bIsShow) ? "__OnFinishShowWindow" : "__OnFinishHideWindow"), true));
            this.m_WindowStatus = (bIsShow) ? (Constants.Action.Show) : (Constants.Action.Hide);
            // Same zero-duration handling as the button tween, so the window status always reaches
            // ShowLoop or None.
            if (!(t.enabled))
            {
                EventDelegate.Execute(t.onFinished);
            }

            // The close mask follows the requested state at once, not the end of the tween.
            this.m_CollisionMask.SetEnable(bIsShow);
        }

        private void __OnFinishShowWindow()
        {
            // The list panel is refreshed after the slide, before colliders are re-enabled and the
            // status becomes ShowLoop.
            this.m_List.panel.Refresh();
            Util.SetColliderEnable(this.m_Product.gameObject, true);
            this.m_WindowStatus = Constants.Action.ShowLoop;
        }

        private void __OnFinishHideWindow()
        {
            Ixrelin.Gui.Util.SetActive(this.m_Product.gameObject, false);
            this.m_WindowStatus = Constants.Action.None;
        }

        /// <summary>
        /// Called through the outside mask. Closes only a window that has settled open and plays
        /// the cancel sound.
        /// </summary>
        private void __OnClickCloseWindow()
        {
            Util.ConsoleLog((MainLoop.IsTTY()) ? ("__OnClickCloseWindow()") : (string.Empty));

            if (this.m_WindowStatus != Constants.Action.ShowLoop)
            {
                return;
            }

            this._ShowHideWindow(false, false);

            Ixrelin.Gui.Api.PlaySE(Ixrelin.Gui.Constants.SoundEffectKind.system_se_cancel_01);
        }

        /// <summary>
        /// Saves the list's current page as stamp page 1 for the role of
        /// GuiQuestReception.DeckJobCard. This is the same page value the stamp menu's edit list
        /// reads back per role in WaitShow.
        /// </summary>
        void __OnChangeCurrentItem()
        {
            int idx = this.m_List.CurrentIndex;
            Ixrelin.Party.Api.PARTY_ROLE_TYPE roleType = Ixrelin.Db.DbManager.JobCardInfo.getJobRoleType(GuiQuestReception.DeckJobCard);
            Ixrelin.Gui.Util.ConsoleLog((MainLoop.IsTTY()) ? (string.Format("__OnChangeCurrentItem() idx: {0} role:{1}", idx, roleType.ToString())) : (string.Empty));
            Ixrelin.Party.Api.SetStampPage1((uint)idx, roleType);
        }

        /// <summary>
        /// Only a window that has settled open accepts the choice. The selected item's stamp id is
        /// set through the party API, then the window closes.
        /// </summary>
        void __OnStampClick()
        {
            Util.ConsoleLog((MainLoop.IsTTY()) ? ("__OnStampClick()") : (string.Empty));

            if (this.m_WindowStatus != Constants.Action.ShowLoop)
            {
                return;
            }

            GuiStampList.StampItem stampItem = this.m_List.GetSelectItem();
            Ixrelin.Party.Api.SetStampId((uint)stampItem.m_StampItemInfo.m_StampInfo.stampid);

            this._ShowHideWindow(false, false);
        }
    }


    //***********************************************************************************
    // Private enum.
    //***********************************************************************************
    // メインメニュータブ画面のレイアウト制御番号
    private enum MainMenuTabLayout
    {
        /// <summary>
        /// Layout control index of the menu title, passed as an int to GetLayoutControl in Init.
        /// </summary>
        Title,
    }

    /// <summary>
    /// WaitSelect is the idle state that accepts input. The BlackBack and StampPreview states form
    /// the preview sequence started by a card click, and WaitHide through End form the close
    /// sequence.
    /// </summary>
    private enum Status
    {
        Init,
        BeginMenu,
        WaitShow,
        WaitSelect,
        WaitHide,
        WaitMsg,
        WaitUnLoadResource,

        ShowBlackBack,
        HideBlackBack,
        WaitShowBlackBack,
        WaitHideBlackBack,
        BeginStampPreview,
        WaitStampPreview,
        EndStampPreview,

        End,
    }


    //***********************************************************************************
    // Private member.
    //***********************************************************************************
    private static int s_ActiveTabIndex = 0;

    private Status m_Status;

    private GuiProduct m_MainProduct;

    /// <summary>
    /// Edit list of kind Edit, whose page is stored per party role; it is index 0 in the page and
    /// click handlers.
    /// </summary>
    private GuiStampList m_EditStampList;
    private System.Nullable<GuiBaseList.LeftRightArrow> m_EditStampList_LeftRightArrow;

    /// <summary>
    /// Holding list of kind Holding with a single stored page; it is index 1 in the handlers.
    /// </summary>
    private GuiStampList m_HoldingStampList;
    private System.Nullable<GuiBaseList.LeftRightArrow> m_HoldingStampList_LeftRightArrow;

    /// <summary>
    /// Parent of the darkening sprite shown behind a stamp preview; the sprite carries a box
    /// collider that is resized with it.
    /// </summary>
    private GameObject m_BlackBackObj;
    /// <summary>
    /// Tweens on the black back object. Index 0 is polled for the fade-in and index 1 for the
    /// fade-out, so their component order matters.
    /// </summary>
    private UITweener[] m_BlackBackTweens;

    /// <summary>
    /// Scroll view enabled states saved when a drag starts, index 0 for the edit list and 1 for the
    /// holding list, and restored when it ends.
    /// </summary>
    private bool[] m_bEnableScrollViewBackups = new bool[2];

    /// <summary>
    /// Item being previewed; it is hidden while its effect plays and shown again in HideBlackBack.
    /// </summary>
    private GuiStampList.StampItem m_SelectStampItem;

    /// <summary>
    /// Handle of the preview effect, polled through tapEffect.IsFinishStamp.
    /// </summary>
    private int m_StampHandle;
    /// <summary>
    /// Seconds spent in WaitStampPreview, reset in ShowBlackBack.
    /// </summary>
    private float m_fTime;

    /// <summary>
    /// Optional role tabs, present only when the layout has a GroupSettingTab control. The last
    /// chosen tab is kept in the static s_ActiveTabIndex, so it survives later openings of the
    /// menu.
    /// </summary>
    private Ixrelin.Gui.TabControl m_TabControl;

    //***********************************************************************************
    // Private property.
    //***********************************************************************************
    private Ixrelin.Party.Api.PARTY_ROLE_TYPE ActiveRole
    {
        // Maps the active tab index straight onto PARTY_ROLE_TYPE, so tab order must match the
        // enum order. Without a tab control the role is value 0; tab 3 gives role value 3.
        get
        {
            int idx = 0;
            if (this.m_TabControl != null)
            {
                idx = this.m_TabControl.ActiveIndex;
            }
            return (Ixrelin.Party.Api.PARTY_ROLE_TYPE)idx;
        }
    }

    //***********************************************************************************
    // Public method.
    //***********************************************************************************
    protected override void OnUpdateProduct()
    {
        // The base update runs first, then exactly one case runs per call.
        base.OnUpdateProduct();

        switch (this.m_Status)
        {
            case Status.Init:
                {
                    GameObject obj;
                    GuiProduct obj_product;

                    obj = this.gameObject;
                    obj_product = obj.GetComponent<GuiProduct>();

                    // Init builds everything once; BeginMenu can later reopen the menu without
                    // rebuilding.
                    GuiManager.Instance.CreateMainMenuBg(this, GuiMainMenu.TabKind.Social);

                    obj = this.GetLayoutControl((int)MainMenuTabLayout.Title);
                    Util.SetText(Util.GetComponent<UILabel>(obj, "Label_Title", false), Util.GetGuiText(GuiManager.Instance.GetMainMenuTitleTextId(GuiManager.MenuMode.Stamp)));

                    // The main layout is created at child index 1 and set up to animate both show
                    // and hide over TAB_SLIDE_ANIM_TIME.
                    obj = this.CreateControl(GuiManager.ResourcePack.ResidentPack, GuiManager.ResidentResource.g_LayoutStampMain, null, new GuiProduct.CreateControlInstanceArg(this.gameObject, 1));
                    obj_product = obj.GetComponent<GuiProduct>();
                    this.m_MainProduct = obj_product;
                    obj_product.SetupShowHideLayoutControl(true, GuiStampMenu.TAB_SLIDE_ANIM_TIME, GuiStampMenu.TAB_SLIDE_ANIM_TIME);

                    {
                        obj = GuiManager.Instance.CreateGameObject("__DragDropRoot");
                        Ixrelin.Effect.Util.SetParent(obj, obj_product.gameObject, true);
                        Util.CreateDragDropRoot(obj, 10);
                    }

                    {
                        UILabel title_label;
                        UILabel text_label;

                        UISprite bg_01;
                        UISprite bg_02;

                        UILabel window_title;
                        UILabel window_text;

                        UISprite window;

                        {
                            obj = obj_product.GetLayoutControl("Title");
                            title_label = Util.GetComponent<UILabel>(obj, "Label_Select", true);
                            Util.SetText(title_label, Util.GetGuiText("$stamp_001"));
                        }

                        {
                            obj = obj_product.GetLayoutControl("Text");
                            text_label = Util.GetComponent<UILabel>(obj, "Label", true);
                            Util.SetText(text_label, Util.GetGuiText("$stamp_002"));
                        }

                        {
                            // The holding list uses the Waku2 base sprite as its window sprite,
                            // while the edit list uses the Window layout's sprite.
                            obj = obj_product.GetLayoutControl("Waku2");
                            bg_01 = Util.GetComponent<UISprite>(obj, "Sprite_base", true);
                            bg_02 = bg_01;
                        }

                        {
                            obj = obj_product.GetLayoutControl("Window");
                            window_title = Util.GetComponent<UILabel>(obj, "Label_header", true);
                            window_text = Util.GetComponent<UILabel>(obj, "Label_Discription", true);
                            // The window description label is hidden in this menu.
                            Util.SetEnable(window_text, false);
                            window = Util.GetComponent<UISprite>(obj, "UISlicedSprite_window", false);
                        }

                        {
                            obj = obj_product.GetLayoutControl("Arrow1");
                            this.m_EditStampList_LeftRightArrow = new GuiBaseList.LeftRightArrow(obj);
                        }

                        {
                            obj = obj_product.GetLayoutControl("Arrow2");
                            this.m_HoldingStampList_LeftRightArrow = new GuiBaseList.LeftRightArrow(obj);
                        }

                        {
                            UILabel holding_title_label;
                            obj = obj_product.GetLayoutControl("Title2");
                            holding_title_label = Util.GetComponent<UILabel>(obj, "Label_Select", true);
                            Util.SetText(holding_title_label, Util.GetGuiText("$stamp_003"));
                        }

                        {
                            obj = obj_product.GetLayoutControl("Scroll01");
                            // Clicks go to __OnCardClick_0, page changes to __OnChangePage_0 and
                            // drags to _delDragStamp, which both lists share. Both lists enlarge
                            // their arrow colliders by 30 by 40. The list is not rebuilt here but
                            // in BeginMenu, directly or through __OnChangeTab.
                            this.m_EditStampList = obj.AddComponent<GuiStampList>();
                            this.m_EditStampList.kind = GuiStampList.Kind.Edit;
                            this.m_EditStampList.SetWindowSprite(window);
                            this.m_EditStampList.LeftRightArrowBoxColliderAddSize = new Vector3(30.0f, 40.0f);
                            this.m_EditStampList.Create(null);
                            this.m_EditStampList.m_OnClickButton.Add(new EventDelegate(this, "__OnCardClick_0"));
                            this.m_EditStampList.m_OnChangeCurrentItem.Add(new EventDelegate(this, "__OnChangePage_0"));
                            this.m_EditStampList.m_DragStamp = _delDragStamp;
                            if (this.m_EditStampList_LeftRightArrow != null)
                            {
                                this.m_EditStampList.leftRightArrow = this.m_EditStampList_LeftRightArrow;
                            }
                        }

                        {
                            obj = obj_product.GetLayoutControl("Scroll02");
                            // Set up the same way as the edit list, with the _1 handlers.
                            this.m_HoldingStampList = obj.AddComponent<GuiStampList>();
                            this.m_HoldingStampList.kind = GuiStampList.Kind.Holding;
                            this.m_HoldingStampList.SetWindowSprite(bg_02);
                            this.m_HoldingStampList.LeftRightArrowBoxColliderAddSize = new Vector3(30.0f, 40.0f);
                            this.m_HoldingStampList.Create(null);
                            this.m_HoldingStampList.m_OnClickButton.Add(new EventDelegate(this, "__OnCardClick_1"));
                            this.m_HoldingStampList.m_OnChangeCurrentItem.Add(new EventDelegate(this, "__OnChangePage_1"));
                            this.m_HoldingStampList.m_DragStamp = _delDragStamp;
                            if (this.m_HoldingStampList_LeftRightArrow != null)
                            {
                                this.m_HoldingStampList.leftRightArrow = this.m_HoldingStampList_LeftRightArrow;
                            }
                        }
                    }

                    {
                        obj = obj_product.GetLayoutControl("GroupSettingTab");
                        if (obj)
                        {
                            // Without this control ActiveRole stays 0 and BeginMenu rebuilds the
                            // edit list directly. The four labels are filled in tab order, and
                            // changes call __OnChangeTab.
                            this.m_TabControl = base.gameObject.AddComponent<Ixrelin.Gui.TabControl>();
                            this.m_TabControl.Create(obj, 4, 254);
                            this.m_TabControl.LabelDeactiveColor = Util.GetColor(255, 255, 255, 170);

                            Util.SetText(this.m_TabControl.m_Labels[0], Util.GetGuiText("$quest_rece_098"));
                            Util.SetText(this.m_TabControl.m_Labels[1], Util.GetGuiText("$quest_rece_099"));
                            Util.SetText(this.m_TabControl.m_Labels[2], Util.GetGuiText("$quest_rece_101"));
                            Util.SetText(this.m_TabControl.m_Labels[3], Util.GetGuiText("$quest_rece_100"));
                            this.m_TabControl.m_OnChangeEvent.Add(new EventDelegate(this.__OnChangeTab));
                        }
                    }
                }

                {
                    UISprite black_back_sprite;
                    BoxCollider black_back_coll;
                    UIPanel panel_obj;

                    // The black back gets a collider that follows its sprite size, so it catches
                    // taps behind the preview. The card detail panel sits two depths above the
                    // edit list's panel so its contents draw above the lists. Everything starts
                    // inactive.
                    black_back_sprite = Ixrelin.Gui.Util.CreateBlackBackSprite(this.gameObject);
                    black_back_coll = black_back_sprite.gameObject.AddComponent<BoxCollider>();
                    black_back_sprite.autoResizeBoxCollider = true;

                    this.m_BlackBackObj = black_back_sprite.transform.parent.gameObject;
                    this.m_BlackBackTweens = this.m_BlackBackObj.GetComponents<UITweener>();

                    panel_obj = Util.CreateCardDetailPanel(this.m_BlackBackObj);
                    panel_obj.depth = this.m_EditStampList.scrollView.panel.depth + 2;

                    Util.SetActive(m_BlackBackObj, false);
                }

                // The next call goes straight to BeginMenu.
                this.m_Status = Status.BeginMenu;

                break;

            case Status.BeginMenu:

                // Starts the main layout's show animation. With tabs, the saved tab is restored
                // and __OnChangeTab applies its role to the edit list in place of the direct
                // ReBuild.
                this.m_MainProduct.ShowHideLayoutControl(true, false);
                if (this.m_TabControl == null)
                {
                    this.m_EditStampList.ReBuild(true);
                }
                else
                {
                    this.m_TabControl.ActiveIndex = GuiStampMenu.s_ActiveTabIndex;
                    this.__OnChangeTab();
                }

                this.m_HoldingStampList.ReBuild(true);

                this.m_Status = Status.WaitShow;
                break;

            case Status.WaitShow:

                // Stays here until the show animation reaches its loop. Then each list is put back
                // on its saved page, with the edit list chosen per ActiveRole. The black back's
                // collider is turned on and the manager is told the menu has finished opening.
                if (!(this.m_MainProduct.IsShowHideLoopLayoutControl(true)))
                {
                    break;
                }

                this.m_EditStampList.SetActiveIndex((int)Ixrelin.Party.Api.GetStampPage1(this.ActiveRole));
                this.m_HoldingStampList.SetActiveIndex((int)Ixrelin.Party.Api.GetStampPage2());
                Util.SetColliderEnable(this.m_BlackBackObj, true);
                GuiManager.Instance.SetNextMenuFinish();

                this.m_Status = Status.WaitSelect;

                break;

            case Status.WaitHide:

                // Close sequence entered from OnHide. It waits for the hide loop, then queues a
                // network write only when party items need syncing. The command runs execPartyItem
                // through execOriginalCommandCoordinate, and its id goes to m_TaskId.
                if (!this.IsHideLoop)
                {
                    break;
                }

                if (Ixrelin.Db.Api.IsNeedSyncPartyItem())
                {
                    Ixrelin.Party.Api.SetWriteStampInfo();
                    this.m_TaskId = Ixrelin.App.Api.AddMainAsyncCommand(
                        new Ixrelin.App.AsyncCommandManager.AsyncCommandCallBack(Ixrelin.Network.NetworkManager.execOriginalCommandCoordinate),
                        new Ixrelin.Network.NetworkManager.OriginalCommandArg[]
                        {
                            new Ixrelin.Network.NetworkManager.OriginalCommandArg(new Ixrelin.App.AsyncCommandManager.AsyncCommandCallBack(Ixrelin.Network.NetworkManager.execPartyItem), null)
                        });
                }

                this.m_Status = Status.WaitUnLoadResource;
                break;

            case Status.WaitUnLoadResource:

                // Waits while the task id still exists. Afterwards the main menu's stamp tab page
                // list, if both exist, is rebuilt so it reflects the stored stamps, and the
                // product is put to sleep before End.
                if (this._IsExistTaskId(ref this.m_TaskId))
                {
                    break;
                }

                if (GuiManager.Instance.mainMenu && GuiManager.Instance.mainMenu.stampTabPage)
                {
                    GuiManager.Instance.mainMenu.stampTabPage.m_List.ReBuild(true);
                }

                this._SleepProductCheckCache();
                this.m_Status = Status.End;

                break;

            case Status.WaitMsg:

                {
                    // Leaves this state only when the message box returns something other than
                    // WAIT; the result itself isn't used.
                    int rvalue = Util.CheckMessageBox(ref this.m_MsgHandle);

                    if (rvalue != (int)Constants.Result.WAIT)
                    {
                        this.m_Status = Status.WaitSelect;
                    }
                }

                break;

            case Status.ShowBlackBack:

                // Preview start: reset the timer, activate the black back and play its Show tween.
                this.m_fTime = 0.0f;
                Util.SetActive(this.m_BlackBackObj, true);
                Util.PlayTween(this.m_BlackBackObj, Constants.Action.Show, null, string.Empty);

                this.m_Status = Status.WaitShowBlackBack;

                break;

            case Status.WaitShowBlackBack:

                // Polls tween 0 until the fade-in stops. Then the chosen item is hidden and a
                // stamp effect is created at its transform, keeping the handle.
                if (this.m_BlackBackTweens[0].enabled)
                {
                    break;
                }

                if (this.m_SelectStampItem != null)
                {
                    Util.SetActive(this.m_SelectStampItem.Obj, false);
                    this.m_StampHandle = GuiManager.Instance.CreateStampEffect(this.m_SelectStampItem.m_StampItemInfo.m_StampInfo, this.m_SelectStampItem.Obj.transform);
                }

                this.m_Status = Status.BeginStampPreview;

                break;

            case Status.HideBlackBack:

                // Restores the item hidden during the preview and fades the back out.
                Util.SetActive(this.m_SelectStampItem.Obj, true);
                Util.PlayTween(this.m_BlackBackObj, Constants.Action.Hide, null, string.Empty);

                this.m_Status = Status.WaitHideBlackBack;

                break;

            case Status.WaitHideBlackBack:

                // Polls tween 1 until the fade-out stops, then deactivates the back;
                // EndStampPreview returns to WaitSelect on the following call.
                if (this.m_BlackBackTweens[1].enabled)
                {
                    break;
                }
                Util.SetActive(this.m_BlackBackObj, false);

                this.m_Status = Status.EndStampPreview;

                break;

            // One-call pass-through before the timed wait.
            case Status.BeginStampPreview:

                this.m_Status = Status.WaitStampPreview;

                break;

            case Status.WaitStampPreview:

                // At 60 frames per second each delta is about 0.0167, so more than 0.5 seconds is
                // reached after about 30 calls. The state then still waits until the effect
                // reports finished.
                this.m_fTime += Ixrelin.Gui.Api.GetDeltaTime();
                if (GuiStampMenu.STAMP_TIME < this.m_fTime)
                {
                    if (GuiManager.Instance.tapEffect.IsFinishStamp(this.m_StampHandle))
                    {
                        this.m_Status = Status.HideBlackBack;
                    }
                }

                break;

            case Status.EndStampPreview:

                this.m_Status = Status.WaitSelect;

                break;
        }
    }

    /// <summary>
    /// Closing switches straight to WaitHide, abandoning whatever state was running, including a
    /// preview in progress.
    /// </summary>
    protected override void OnHide()
    {
        base.OnHide();
        this.m_Status = Status.WaitHide;
    }

    /// <summary>
    /// Tab buttons are allowed only in WaitSelect while neither list is being dragged;
    /// bEnableCollision is left unchanged.
    /// </summary>
    public override bool IsEnableTabButton(ref bool bEnableCollision)
    {
        switch (this.m_Status)
        {
            case Status.WaitSelect:

                if (this.m_EditStampList.IsDrag || this.m_HoldingStampList.IsDrag)
                {
                    return false;
                }

                return true;
        }

        return false;
    }

    //***********************************************************************************
    // Private method.
    //***********************************************************************************
    private bool _IsUserDisable()
    {
        // Returns true, blocking input, in every state but WaitSelect, and also in WaitSelect when
        // IsAndroidBackKeyToHome reports true.
        switch (this.m_Status)
        {
            case Status.WaitSelect:

                if (GuiManager.Instance.IsAndroidBackKeyToHome())
                {
                    return true;
                }

                return false;
        }

        return true;
    }

    /// <summary>
    /// Reopens the menu from BeginMenu after waking the product, skipping Init, so Init must
    /// already have run once.
    /// </summary>
    public void BeginMenu()
    {
        this._WakeUpProduct();
        this.m_Status = Status.BeginMenu;
    }

    private void __OnChangePage_0()
    {
        this.__OnChangePage(0);
    }

    private void __OnChangePage_1()
    {
        this.__OnChangePage(1);
    }
    
    /// <summary>
    /// Saves the page a list has just moved to: the edit list's page per ActiveRole, and the
    /// holding list's page once. Both lists then get SetCurrentPageStampHistoryLast, whichever one
    /// changed.
    /// </summary>
    private void __OnChangePage(int idxList)
    {
        if (this._IsUserDisable())
        {
            return;
        }

        Util.ConsoleLog((MainLoop.IsTTY()) ? ("__OnChangePage idx: " + idxList.ToString()) : (string.Empty));

        if (idxList == 0)
        {
            Ixrelin.Party.Api.SetStampPage1((uint)this.m_EditStampList.CurrentIndex, this.ActiveRole);
        }
        else
        {
            Ixrelin.Party.Api.SetStampPage2((uint)this.m_HoldingStampList.CurrentIndex);
        }

        this.m_EditStampList.SetCurrentPageStampHistoryLast();
        this.m_HoldingStampList.SetCurrentPageStampHistoryLast();
    }

    private void __OnCardClick_0()
    {
        this.__OnCardClick(0);
    }

    private void __OnCardClick_1()
    {
        this.__OnCardClick(1);
    }
    
    /// <summary>
    /// Starts a preview of the tapped item; ignored while input is blocked or either list is
    /// dragging.
    /// </summary>
    private void __OnCardClick(int idx)
    {
        if (this._IsUserDisable())
        {
            return;
        }

        if (this.m_EditStampList.IsDrag || this.m_HoldingStampList.IsDrag)
        {
            return;
        }

        Util.ConsoleLog((MainLoop.IsTTY()) ? ("__OnCardClick idx: " + idx.ToString()) : (string.Empty));

        GuiStampList.StampItem stampItem = (idx == 0) ? (this.m_EditStampList.GetSelectItem()) : (this.m_HoldingStampList.GetSelectItem());
        // The item's page is its index divided by the items per screen. For example, index 9 with
        // maxScreen 4 is page 2, so the tap counts only while page 2 is current.
        int item_page = stampItem.m_Index / ((idx == 0) ? (this.m_EditStampList.maxScreen) : (this.m_HoldingStampList.maxScreen));
        int cur_page = (idx == 0) ? (this.m_EditStampList.CurrentIndex) : (this.m_HoldingStampList.CurrentIndex);

        if (item_page != cur_page)
        {
            return;
        }

        // Clears the item's new flag; the preview itself runs in the update loop from
        // ShowBlackBack onward.
        stampItem.IsNew = false;

        this.m_SelectStampItem = stampItem;

        this.m_Status = Status.ShowBlackBack;

        Util.PlayDecideSE(true);
    }

    /// <summary>
    /// Drag begin and end hook shared by both lists.
    /// </summary>
    private void _delDragStamp(bool bIsBegin)
    {
        Util.ConsoleLog((MainLoop.IsTTY()) ? ("_delDragStamp Begin: " + bIsBegin.ToString()) : (string.Empty));

        // NOTE:スタンプドラッグ中の表示関連のフォーカスはUIPanelがされているっぽいので、ドラッグ用Panelのdepthを最上部にしても
        // マトリクスボタンより下にされてしまう。これに対応する為、ドラッグ中のスタンプをBoxColiderで確実に上げている
        // ドラッグするスタンプタブだけ前に出し、ドラッグしていないタブは跡に送ることでフォーカスを優位にしている。

        this.m_EditStampList.SetPanelSize(bIsBegin ? 80 : 0);
        this.m_HoldingStampList.SetPanelSize(bIsBegin ? 50 : 0);

        {
            // Scroll views are frozen for the drag and their earlier states restored afterwards.
            // Begin and end calls must alternate, since the end branch restores whatever the last
            // begin saved.
            if (bIsBegin)
            {
                this.m_bEnableScrollViewBackups[0] = this.m_EditStampList.scrollView.enabled;
                this.m_bEnableScrollViewBackups[1] = this.m_HoldingStampList.scrollView.enabled;
                this.m_EditStampList.scrollView.enabled = false;
                this.m_HoldingStampList.scrollView.enabled = false;
            }
            else
            {
                this.m_EditStampList.scrollView.enabled = this.m_bEnableScrollViewBackups[0];
                this.m_HoldingStampList.scrollView.enabled = this.m_bEnableScrollViewBackups[1];
            }
        }
    }

    /// <summary>
    /// Runs on each tab change and from BeginMenu. It stores the tab index statically and switches
    /// the edit list to the matching role, cast the same way as ActiveRole; the holding list does
    /// not depend on role.
    /// </summary>
    private void __OnChangeTab()
    {
        Util.ConsoleLog((MainLoop.IsTTY()) ? ("__OnChangeTab") : (string.Empty));

        Ixrelin.Party.Api.PARTY_ROLE_TYPE act = (Ixrelin.Party.Api.PARTY_ROLE_TYPE)this.m_TabControl.ActiveIndex;
        GuiStampMenu.s_ActiveTabIndex = this.m_TabControl.ActiveIndex;

        this.m_EditStampList.SetActiveRole(act);
        this.m_EditStampList.SetCurrentPageStampHistoryLast();
    }
}
