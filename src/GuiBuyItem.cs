/*
 * Runs the three-tab item shop menu as a state machine advanced once per OnUpdateProduct. Init
 * fixes the tab-to-shop-type order (first two swapped for the worldwide service) and builds the
 * layout. It attaches a GuiFairyStoneShopList, labels the tabs and hides those with no items.
 * WaitShow waits for the show animation, restores the last tab and builds the list. From
 * WaitSelect a click moves to AskBuy, which starts the buy-check flow; WaitFairyStoneBuy then
 * retries the purchase or returns to WaitSelect. OnHide moves to WaitHide, after which
 * WaitUnLoadResource marks the menu for destruction and ends at End.
 */
using System.Collections.Generic;
using UnityEngine;
using Ixrelin.Db;
using Ixrelin.Gui;

public class GuiBuyItem : GuiBaseMenu
{
    private const int MAX_TAB = 3;
    private Status m_Status;
    private GuiProduct m_MainProduct;
    /// <summary>
    /// Static, so the chosen tab carries over when the menu is closed and opened again; the per-tab
    /// scroll positions below belong to each instance and start at zero.
    /// </summary>
    private static int s_ActiveTabIndex = 0;

    private UILabel m_LabelBuyInfo;
    private UILabel m_LabelBuyButton;
    private UIButton[] m_BuyButton;
    private BoxCollider m_ButtonCol;
    private GuiAtlasData m_ButtonAtlas;

    private UISprite m_SpriteBanner;
    private UILabel m_LabelBottom;

    private GuiFairyStoneShopList m_MenuList;
    private GuiFairyStoneShopList.ShopItemData? m_SelectData;
    private TabControl m_TabControl;
    /// <summary>
    /// Indexed by tab position, not by shop type; m_BuyMethodOrderArray maps each position to its
    /// shop type.
    /// </summary>
    private float[] m_ScrollBarPosArray = new float[MAX_TAB];
    private Ixrelin.Db.Api.ShopListType[] m_BuyMethodOrderArray = new Ixrelin.Db.Api.ShopListType[MAX_TAB];

    protected override void OnUpdateProduct()
    {
        base.OnUpdateProduct();

        switch (m_Status)
        {
            case Status.Init:
                {
                    for (int i=0;i<m_BuyMethodOrderArray.Length;i++)
                    {
                        // Tab i starts as ShopListType value i, so the first MAX_TAB values of
                        // that enum are the tabs.
                        Ixrelin.Db.Api.ShopListType kind = (Ixrelin.Db.Api.ShopListType)i;
                        m_BuyMethodOrderArray[i] = kind;
                    }

                    // The swap turns the order [0, 1, 2] into [1, 0, 2]; labels, item lists and
                    // the active-tab mapping all read through this array, so they follow the swap.
                    if (GuiManager.Instance.IsServiceWorldWide())
                    {
                        Ixrelin.Db.Api.ShopListType sw = m_BuyMethodOrderArray[0];
                        m_BuyMethodOrderArray[0] = m_BuyMethodOrderArray[1];
                        m_BuyMethodOrderArray[1] = sw;
                    }

                    GameObject obj;
                    GuiProduct kind2;

                    // GuiMainMenuBgの立ち上げ
                    GuiManager.Instance.CreateMainMenuBg(this, GuiMainMenu.TabKind.Shop);

                    string mainName = GuiManager.ResidentResource.g_LayoutShopItem.ToString();
                    string scrollItemName = GuiManager.ResidentResource.g_ShopWindowScrollItem.ToString();

                    // The rest of the setup, including m_MainProduct and m_TabControl, is assigned
                    // only when this creation returns an object.
                    obj = CreateControl(GuiManager.ResourcePack.ResidentPack, mainName, "__" + mainName, new CreateControlInstanceArg(gameObject, 1));
                    
                    if (obj)
                    {
                        // 今回はプロダクトは２つしか使わないのでGuiPopListは使うと複雑になるので使わない

                        kind2 = obj.GetComponent<GuiProduct>();
                        kind2.SkipShowAction = true;
                        m_MainProduct = kind2;

                        m_MenuList = obj.AddComponent<GuiFairyStoneShopList>();
                        m_MenuList.kind = GuiFairyStoneShopList.Kind.Item;
                        m_MenuList.Create(Ixrelin.Gui.Api.GetResource(GuiManager.ResourcePack.ResidentPack, scrollItemName));
                        m_MenuList.ScrollViewOffsetX = 0;
                        m_MenuList.AddVerticalScrollBarCollision(50);
                        m_MenuList.OnChangeSlideSide(GuiManager.Instance.IsMainMenuLeft);
                        
                        // The handler is bound by method name, so renaming __OnClickBuy breaks the
                        // click without a compile error.
                        m_MenuList.m_OnClickButton.Add(new EventDelegate(this, "__OnClickBuy"));

                        obj = kind2.GetLayoutControl("UniqueName");
                        Util.SetText(obj.GetComponentInChildren<UILabel>(), Util.GetGuiText(GuiManager.Instance.GetMainMenuTitleTextId(GuiManager.MenuMode.BuyItem)), true);

                        obj = kind2.GetLayoutControl("UniqueName_01");   // 持ってる磁石
                        Util.SetActive(obj, false);

                        obj = kind2.GetLayoutControl("Line");   // 説明文上の線
                        Util.SetActive(obj, false);

                        obj = kind2.GetLayoutControl("UniqueName_05");
                        m_LabelBottom = obj.GetComponentInChildren<UILabel>();

                        obj = kind2.GetLayoutControl("Tab");
                        if (obj)
                        {
                            m_TabControl = gameObject.AddComponent<TabControl>();
                            m_TabControl.Create(obj, MAX_TAB, 250);
                            for (int i = 0; i < MAX_TAB; i++)
                            {
                                // textId stays null for any shop type other than the three cases
                                // below.
                                string textId = null;
                                List<DbManager.MailItem> itemList = Ixrelin.Db.Api.GetShopListItem(m_BuyMethodOrderArray[i]);
                                switch (m_BuyMethodOrderArray[i])
                                {
                                    case Ixrelin.Db.Api.ShopListType.ShopListType_MAGIC_ITEM:
                                        textId = "$buy_item_019";
                                        break;
                                    case Ixrelin.Db.Api.ShopListType.ShopListType_MAGIC_CARD:
                                        textId = "$buy_item_018";
                                        break;
                                    case Ixrelin.Db.Api.ShopListType.ShopListType_GILL:
                                        textId = "$buy_item_017";
                                        break;
                                }
                                Util.SetText(m_TabControl.m_Labels[i], Util.GetGuiText(textId), true);

                                // An empty shop list hides its tab object, but the tab keeps its
                                // index, so the position-to-type mapping is unchanged.
                                if (itemList.Count == 0)
                                {
                                    Util.SetActive(m_TabControl.m_TabObjs[i], false);
                                }
                            }
                            m_TabControl.m_OnChangeEvent.Add(new EventDelegate(new EventDelegate.Callback(__OnChangeTab)));
                        }

                    
                        kind2.ShowHideLayoutControl(true, false);
                    }
                    m_Status = Status.WaitShow;
                    break;
                }

            case Status.WaitShow:
                {
                    // Returns each frame until the main layout's show loop has finished.
                    if (!m_MainProduct.IsShowHideLoopLayoutControl(true))
                        return;
                    // The static index is applied before _UpdateTab, and the true argument
                    // bypasses _IsUserDisable, which would otherwise block it because the state is
                    // still WaitShow.
                    m_TabControl.ActiveIndex = s_ActiveTabIndex;
                    _UpdateTab(true);
                    _UpdateList();
                    GuiManager.Instance.SetNextMenuFinish();
                    m_Status = Status.WaitSelect;
                    break;
                }

            case Status.WaitSelect:
                {
                    // Re-enables the tab collider that __OnClickBuy disabled, once the purchase
                    // flow has come back to WaitSelect.
                    if (!m_TabControl.IsEnableCollider)
                    {
                        m_TabControl.IsEnableCollider = true;
                    }
                    break;
                }

            case Status.WaitHide:
                if (!IsHideLoop)
                    return;
                m_Status = Status.WaitUnLoadResource;
                break;

            case Status.WaitUnLoadResource:
                m_TabControl = null;
                m_bHideDestroy = true;
                m_Status = Status.End;
                break;

            case Status.AskBuy:
                {
                    // Quantity 1 with ShopListType_ALL; _UpdateList is passed as the buy event so
                    // the list and sale text refresh after a purchase.
                    GuiPopUpItemShop.Param param = new GuiPopUpItemShop.Param(m_SelectData.Value.m_MailItem, Ixrelin.Db.Api.ShopListType.ShopListType_ALL, 1, null);
                    param.m_BuyEvent = new EventDelegate(new EventDelegate.Callback(_UpdateList));
                    Ixrelin.Gui.Api.BuyCheckFlow(param);
                    
                    m_Status = Status.WaitFairyStoneBuy;
                    break;
                }

            case Status.WaitFairyStoneBuy:

                bool bIsDone = Ixrelin.Gui.Api.IsFinishBuyCheckFlow();
                if (bIsDone == false)
                    return;
                {
                    // ReTry sends the state back to AskBuy, which restarts the flow with the same
                    // m_SelectData; any other result returns to selection.
                    if (GuiPopUpItemShop.procResult == GuiPopUpItemShop.Result.ReTry)
                        m_Status = Status.AskBuy;
                    else
                        m_Status = Status.WaitSelect;
                }
                break;

        }
    }

    /// <summary>
    /// A hide request moves to WaitHide from whatever state the menu is in.
    /// </summary>
    protected override void OnHide()
    {
        base.OnHide();
        m_Status = Status.WaitHide;
    }

    /// <summary>
    /// The surrounding menu's tab buttons are allowed only in WaitSelect; bEnableCollision is left
    /// untouched.
    /// </summary>
    public override bool IsEnableTabButton(ref bool bEnableCollision)
    {
        switch (m_Status)
        {
            case Status.WaitSelect:
                return true;
        }
        return false;
    }

    /// <summary>
    /// True means input is blocked: any state other than WaitSelect, or WaitSelect while the
    /// Android back key is set to go home.
    /// </summary>
    private bool _IsUserDisable()
    {
        switch (m_Status)
        {
            case Status.WaitSelect:
                if (GuiManager.Instance.IsAndroidBackKeyToHome())
                    return true;
                return false;
            default:
                return true;
        }
    }

    void _UpdateList()
    {
        // The scroll bar value is saved and restored around ReBuild, so refreshing after a
        // purchase keeps the list position.
        float scrollStrokeValue = m_MenuList.scrollView.verticalScrollBar.value;
        m_MenuList.ReBuild(true);
        m_MenuList.scrollView.verticalScrollBar.value = scrollStrokeValue;

        int saleValue = Ixrelin.Db.Api.GetShopSaleValue(m_MenuList.ShopSaleId);
        // A sale value of 0 shows "$buy_item_000"; otherwise "$buy_item_001" is formatted with the
        // value twice, e.g. 20 fills both placeholders with 20.
        Util.SetText(m_LabelBottom, Util.GetGuiText((saleValue == 0) ? "$buy_item_000" : string.Format(Util.GetGuiText("$buy_item_001").GetDisplayText(), saleValue, saleValue)), true);
    }

    void _UpdateTab(bool bIsForce = false)
    {
        if (!bIsForce && _IsUserDisable()) return;

        Ixrelin.Db.Api.ShopListType buyMethod = m_BuyMethodOrderArray[m_TabControl.ActiveIndex];
        // s_ActiveTabIndex still holds the previous tab here, so its scroll position is saved
        // before the index moves. For example, switching from tab 0 to tab 2 saves into slot 0,
        // then restores slot 2.
        m_ScrollBarPosArray[s_ActiveTabIndex] = m_MenuList.scrollView.verticalScrollBar.value;
        s_ActiveTabIndex = m_TabControl.ActiveIndex;

        m_MenuList.buyMethod = buyMethod;
        m_MenuList.ReBuild(true);

        m_MenuList.scrollView.verticalScrollBar.value = m_ScrollBarPosArray[m_TabControl.ActiveIndex];
    }

    private void __OnClickBuy()
    {
        Util.ConsoleLog((MainLoop.IsTTY()) ? "__OnClickBuy()" : string.Empty);

        if (_IsUserDisable())
            return;

        GuiFairyStoneShopList.ItemInfo item = m_MenuList.GetClickItem() as GuiFairyStoneShopList.ItemInfo;
        m_SelectData = item.m_ShopItemData;

        // Turning off the tab collider stops tab changes while the purchase flow runs; WaitSelect
        // turns it back on.
        m_TabControl.IsEnableCollider = false;

        Util.PlayDecideSE(true);
        m_Status = Status.AskBuy;
    }

    private void __OnChangeTab()
    {
        _UpdateTab();
    }

    enum Status
    {
        Init,
        WaitShow,
        WaitSelect,
        WaitHide,
        AskBuy,
        WaitFairyStoneBuy,
        BuyDoIt,
        WaitBuyCommand,
        WaitMsg,
        CheckOverFlow,
        WaitUnLoadResource,
        End
    }
}
