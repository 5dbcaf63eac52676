/*
 * A shop popup. On its first update it asks the static CheckBuyFlow which path to take: buy one
 * given item directly, open an item list, ask the player to buy tickets, or start the fairy-stone
 * check flow. Each later frame advances a state machine. The item list is a child layout product
 * (m_Product) with a GuiFairyStoneShopList. Clicking an item hides that window and moves through
 * AskBuy confirmation, a card-folder overflow check, an async server buy command and a result
 * message, then BackTo shows the list again. m_SelectData carries the chosen item between these
 * states. Any Hide() call sends the machine to WaitHide, and the static s_ProcResult records the
 * outcome for other code to read.
 */
using UnityEngine;
using System;
using Ixrelin.Gui;
using Ixrelin.Db;
using Ixrelin.Network;
using Ixrelin.App;
using Util = Ixrelin.Gui.Util;
using Constants = Ixrelin.Gui.Constants;

public class GuiPopUpItemShop : GuiProduct
{
    enum Status
    {
        Init,
        UpdateProductList,
        UpdateProductListWait,
        InitShop,
        AskBuyTicket,
        WaitShow,
        WaitSelect,
        WaitHide,
        BuyStoneDoIt,
        WaitServerCheck,
        WaitMessage,
        AskBuy,
        BackTo,
        WaitFairyStoneBuy,
        CheckOverFlow,
        BuyDoIt,
        WaitBuyCommand,
        WaitMsg,
        End,
    }
    public enum Result
    {
        Error,
        OK,
        Buy,
        Cancel,
        ReTry,
        BuyStone,
        BuyTicket,
        BuyDirect,
        BuyList,
    }
    /// <summary>
    /// Purchase request inputs. CheckBuyFlow may rewrite m_ShopListType and m_iNeedStone.
    /// </summary>
    public class Param
    {
        /// <summary>
        /// Filled in only when CheckBuyFlow returns BuyStone.
        /// </summary>
        public int m_iNeedStone = 0;
        public int m_iNeedTicketCount = 1;
        public Ixrelin.Db.Api.ShopListType m_ShopListType = Ixrelin.Db.Api.ShopListType.ShopListType_ALL;
        public DbManager.MailItem m_BuyItem = null;
        public string m_ShopSaleId = null;
        public EventDelegate m_BuyEvent = null;    

        public Param(DbManager.MailItem buyItem, Ixrelin.Db.Api.ShopListType shopListType = Ixrelin.Db.Api.ShopListType.ShopListType_ALL, int iNeedTicketCount = 1, EventDelegate buyEvent = null)
        {
            this.m_BuyItem = buyItem;
            this.m_BuyEvent = buyEvent;
            this.m_ShopListType = shopListType;
            this.m_iNeedTicketCount = iNeedTicketCount;
            // The sale id is captured when the Param is built, not when the purchase runs.
            this.m_ShopSaleId = Ixrelin.Db.Api.GetShopSaleId();
        }
    }
    public class CreateInstanceArg : Ixrelin.Gui.Api.CreateInstanceArg
    {
        public Param m_Param;

        public CreateInstanceArg(Param param, Constants.SortId sortId = Constants.SortId.Default)
            : base(sortId)
        {
            this.m_Param = param;
        }
    }
    public override void Init(Ixrelin.Gui.Api.CreateInstanceArg tag)
    {
        // A direct cast, so passing any other CreateInstanceArg type throws InvalidCastException.
        CreateInstanceArg param = (CreateInstanceArg)tag;
        base.Init(param);
        this.m_Param = param.m_Param;
        m_bIsCanFocus = true;
    }
    private Status m_Status = Status.Init;
    private GuiFairyStoneShopList m_MenuList;
    private Param m_Param = null;
    private GuiProduct m_Product = null;
    private Result m_Result = Result.Error;
    private bool m_IsShowStoneWindow = false;
    UILabel m_LabelStone = null;
    UILabel m_LabelAge = null;
    UILabel m_LabelMoney = null;
    /// <summary>
    /// Null while no item is chosen. It is set by the BuyDirect path or by __OnClickBuy and cleared
    /// after the buy command returns. AskBuy, CheckOverFlow, BuyDoIt and the success branch read
    /// .Value, which throws when it is null.
    /// </summary>
    private GuiFairyStoneShopList.ShopItemData? m_SelectData;

    protected override void OnStartProduct()
    {
        SetupFallThroughClick(false);
        m_bIsSkipShowAction = true;
        base.OnStartProduct();
    }
    protected override void OnDestroyProduct()
    {
        base.OnDestroyProduct();

    }

    /// <summary>
    /// Static, so it is shared by every instance. Each Init pass resets it to Cancel; it only
    /// becomes ReTry or Buy further along the flow.
    /// </summary>
    private static Result s_ProcResult = Result.OK;
    public static Result procResult { get { return s_ProcResult; } }

    protected override void OnUpdateProduct()
    {
        base.OnUpdateProduct();
        switch (this.m_Status)
        {
            case Status.Init:
                {
                    // Error and OK have no case below, so the status stays Init and CheckBuyFlow
                    // runs again on the next frame.
                    var result = this.m_Result = CheckBuyFlow(this.m_Param);
                    s_ProcResult = Result.Cancel;
                    switch (result)
                    {
                        case Result.BuyDirect:
                            {
                                // Builds the same item data that a list click would give, so the
                                // direct path can reuse AskBuy.
                                GuiFairyStoneShopList.ItemInfo info = new GuiFairyStoneShopList.ItemInfo(this.m_Param.m_ShopSaleId, this.m_Param.m_BuyItem);
                                this.m_SelectData = info.m_ShopItemData;
                                this.m_Status = Status.AskBuy;
                                break;
                            }
                        case Result.BuyStone:
                            {
                                Ixrelin.Gui.Api.CreateFairyStoneCheckFlow(this.m_Param.m_iNeedStone);
                                this.m_Status = Status.WaitFairyStoneBuy;
                                break;
                            }
                        case Result.BuyTicket:
                            {
                                // The question text is formatted from the ticket name for this
                                // list type and the required ticket count.
                                string message = string.Format(Util.GetGuiText("$buy_ticket_000").GetText(),
                                   new GuiFormatArg(Util.GetTicketText(m_Param.m_ShopListType, 0),
                                   m_Param.m_iNeedTicketCount)
                                   );
                                Util.CheckMessageBox(ref m_MsgHandle, "$main_info_028", message, GuiMessageBox.Buttons.FromText, GuiMessageBox.Skin.Default, false, null, Constants.SoundEffectKind.system_se_window_in);
                                this.m_Status = Status.AskBuyTicket;
                                break;
                            }
                        case Result.BuyList:
                            {
                                this.m_Status = Status.InitShop;
                            }
                            break;
                    }
                }
                break;
            case Status.AskBuyTicket:
                {
                    // Polls the box opened in the BuyTicket branch. A result of 0 (first button)
                    // opens the item list, and 1 hides the popup. Any other value leaves the
                    // status unchanged, so the poll repeats.
                    int msgResult = Ixrelin.Gui.Util.CheckMessageBox(ref m_MsgHandle);
                    switch (msgResult)
                    {
                        case 0:
                            this.m_Status = Status.InitShop;
                            break;
                        case 1:
                            Hide();
                            break;
                    }
                }
                break;
            case Status.InitShop:
                {
                    String strLayout = Ixrelin.Gui.GuiManager.ResidentResource.g_LayoutShopMenu_us.ToString();
                    String strMenu = Ixrelin.Gui.GuiManager.ResidentResource.g_ShopWindowScrollItem.ToString();

                    // Creates the list layout as a child of this gameObject. If creation returns
                    // nothing, the setup block is skipped but the status still moves on to
                    // WaitShow.
                    var shopMenu = this.CreateControl(Ixrelin.Gui.GuiManager.ResourcePack.ResidentPack, strLayout, "__" + strLayout, new GuiProduct.CreateControlInstanceArg(this.gameObject, 1));
                    if (shopMenu)
                    {
                        var shopProduct = shopMenu.GetComponent<GuiProduct>();

                        this.m_Product = shopProduct;
                        shopProduct.SetHideDeactive(true);
                        // Hiding also deactivates the object. Show and hide transitions each take
                        // 0.25 seconds.
                        shopProduct.SetupShowHideLayoutControl(false, 0.25f, 0.25f);

                        m_MenuList = shopMenu.AddComponent<GuiFairyStoneShopList>();
                        m_MenuList.kind = GuiFairyStoneShopList.Kind.Item;
                        m_MenuList.buyMethod = m_Param.m_ShopListType;
                        m_MenuList.Create(Ixrelin.Gui.Api.GetResource(Ixrelin.Gui.GuiManager.ResourcePack.ResidentPack, strMenu));
                        // List clicks are routed to __OnClickBuy by method name.
                        m_MenuList.m_OnClickButton.Add(new EventDelegate(this, "__OnClickBuy"));
                        m_MenuList.ReBuild(true);
                        GameObject layout;

                        {
                            // Layout controls are fetched by name. Some are switched off, and
                            // others get labels or buttons.
                            layout = shopProduct.GetLayoutControl("UniqueName");
                            Util.SetActive(layout, false);

                            layout = shopProduct.GetLayoutControl("UniqueName_01");
                            Util.SetText(layout.GetComponentInChildren<UILabel>(), Util.GetGuiText("$buy_item_007"));

                            layout = shopProduct.GetLayoutControl("UniqueName_02");
                         
                            layout = shopProduct.GetLayoutControl("UniqueName_03");
                            Util.SetActive(layout, false);

                            layout = shopProduct.GetLayoutControl("UniqueName_04");
                            Util.SetActive(layout, false);

                            layout = shopProduct.GetLayoutControl("UniqueName_05");
                            // These three labels are cached for _UpdateBuyInfo. The false argument
                            // is passed on each lookup.
                            m_LabelStone = Util.GetComponent<UILabel>(layout, "Label_Cost", false);
                            m_LabelAge = Util.GetComponent<UILabel>(layout, "Label_Select", false);
                            m_LabelMoney = Util.GetComponent<UILabel>(layout, "Label_Card", false);
                            
                            layout = shopProduct.GetLayoutControl("UniqueName_09");
                            Util.SetActive(layout, true);

                            Util.SetText(Util.GetComponent<UILabel>(layout, "Label_header"), Util.GetGuiText("$main_info_028"));

                            layout = shopProduct.GetLayoutControl("UniqueName_10");
                            // The close button calls __OnClickCloseButton, which acts only in
                            // WaitSelect.
                            Util.SetUpButton(layout, this.gameObject, "__OnClickCloseButton", "$field_msg_003");
                            Util.SetActive(layout, true);
                        }

                        
                    }
                    _UpdateBuyInfo();
                    // Marks the list window as shown, so a later _ShowHideStoneWindow(true) does
                    // nothing until the window has been hidden.
                    m_IsShowStoneWindow = true;
                     Ixrelin.Gui.Api.PlaySE(Constants.SoundEffectKind.system_se_window_in);
                    this.m_Status = Status.WaitShow;
                }
                break;
            case Status.WaitShow:
                {
                    // Waits for the child list product, not this popup, to reach its show loop.
                    if (!m_Product.IsShowLoop) { break; }
                    this.m_Status = Status.WaitSelect;
                }
                break;

            case Status.WaitFairyStoneBuy:
                {
                    if (!Ixrelin.Gui.Api.IsFinishFairyStoneCheckFlow()) { break; }
                    // Whatever the stone flow's outcome, control returns through BackTo.
                    this.m_Status = Status.BackTo;
                }
                break;

            case Status.BackTo:
                {
                    // The direct-buy and stone paths from Init never create the list, so there is
                    // nothing to return to and the popup hides. Otherwise the list is shown again
                    // and accepts clicks.
                    if (this.m_Product == null)
                    {
                        this.Hide();
                        break;
                    }
                    this._ShowHideStoneWindow(true);
                    this.m_Status = Status.WaitSelect;
                }
                break;

            case Status.AskBuy:
                {
                    string message = null;
                    var ShopItemData = m_SelectData.Value;
                    // The prompt text is built only while no box handle exists. Later frames pass
                    // null and poll the open box through the same handle.
                    if (m_MsgHandle == null)
                    {
                        message = ShopItemData.m_MailItem.getBuyShopText(ShopItemData.m_iPrice);
                    }
                    var result = Util.CheckMessageBox(ref m_MsgHandle, "$buy_item_002", message, GuiMessageBox.Buttons.FromText, GuiMessageBox.Skin.Default, true, GuiMessageBox.DefaultFromTextButtonSE, Ixrelin.Gui.Constants.SoundEffectKind.system_se_window_in);
                    switch (result)
                    {

                        case 0: //? OK Btn
                            {
                                // Price type 0 is paid in fairy stones. When
                                // CreateFairyStoneCheckFlow returns true, the code waits for that
                                // flow and records ReTry instead of buying. A false return goes on
                                // to the purchase.
                                if (ShopItemData.m_iPriceType == 0)
                                {
                                    int iNeedFS = ShopItemData.m_iPrice;
                                    if (Ixrelin.Gui.Api.CreateFairyStoneCheckFlow(iNeedFS))
                                    {
                                        this.m_Status = Status.WaitFairyStoneBuy;
                                        s_ProcResult = Result.ReTry;
                                    }
                                    else
                                    {
                                        this.m_Status = Status.CheckOverFlow;
                                    }
                                }
                                else
                                {
                                    int iNeedFS = ShopItemData.m_iPrice;
                                    // Other price types are checked against Gill. Example: price
                                    // 500 with 300 Gill goes to BackTo without buying; 500 with
                                    // 800 Gill goes to CheckOverFlow.
                                    if (iNeedFS <= Ixrelin.Db.Api.GetParameter(Ixrelin.Db.DbManager.ParameterType.Gill))
                                    {
                                        this.m_Status = Status.CheckOverFlow;
                                    }
                                    else
                                    {
                                        this.m_Status = Status.BackTo;
                                    }
                                }
                            }
                            break;

                        case 1: //Close Btn
                            {
                                this.m_Status = Status.BackTo;
                            }
                            break;
                    }
                }
                break;

            case Status.CheckOverFlow:
                {
                    var ShopItemData = m_SelectData.Value;
                    // Example: folder max 100, current count 98 and an item count of 3 gives 100 <
                    // 101, so the purchase is refused and the card tab is opened. A count of 2
                    // gives 100 < 100, which is false, so the purchase goes ahead.
                    if (ShopItemData.m_MailItem.isCard() &&
                        Ixrelin.Db.Api.GetCardFolderMaxCount() < Ixrelin.Db.Api.GetCardFolderCount() + ShopItemData.m_MailItem.itemCount)
                    {//カードならファイルサイズで判定     
                        Util.CheckMessageBox(ref m_MsgHandle, "$buy_item_002", "$field_msg_007", GuiMessageBox.Buttons.FromText, GuiMessageBox.Skin.Default, true, null, Constants.SoundEffectKind.system_se_attention_01);
                        GuiManager.Instance.MainMenuTabOpen(GuiMainMenu.TabKind.Card);
                        this.m_Status = Status.WaitMsg;
                    }
                    else
                    {
                        this.m_Status = Status.BuyDoIt;
                    }
                }
                break;

            case Status.BuyDoIt:
                {
                    var ShopItemData = m_SelectData.Value;
                    // The shop sale id and item id are stored before the command is queued.
                    Ixrelin.Db.Api.SetConnectItemShopId(Ixrelin.Db.Api.GetShopSaleId(), ShopItemData.m_strItemId); //? セーブ
                    // Queues the network command under the identifier "ItemShop". m_TaskId is
                    // polled in WaitBuyCommand.
                    this.m_TaskId = Ixrelin.App.Api.AddMainAsyncCommand(NetworkManager.execCommandCoordinateWithIdentifier, "ItemShop");
                    this.m_Status = Status.WaitBuyCommand;
                }
                break;

            case Status.WaitBuyCommand:
                {
                    // Waits while the task id still exists, which means the command has not
                    // finished.
                    if (Util.IsExistTaskId(ref m_TaskId)) { break; }

                    NetworkManager.SessionResultType iResult = Ixrelin.Network.Api.GetSessionResult();
                    String strErrMsg = null;
                    // Only these two session results map to error texts. Every other result falls
                    // through to the success branch below.
                    switch (iResult)
                    {
                        case NetworkManager.SessionResultType.SessionResultType_TERM_OUT: { strErrMsg = "$buy_item_004"; break; }
                        case NetworkManager.SessionResultType.SessionResultType_ITEM_FULL: { strErrMsg = "$buy_item_005"; break; }
                    }
                    if (String.IsNullOrEmpty(strErrMsg))
                    {
                        var ShopItemData = m_SelectData.Value;
                        // On success the message text is the item's purchase-complete text. The
                        // same path plays the bonus sound, records Buy and runs the caller's
                        // BuyEvent.
                        strErrMsg = ShopItemData.m_MailItem.getBuyFixShopText();
                        Ixrelin.Gui.Api.PlaySE(Constants.SoundEffectKind.system_se_bonus_get, false);
                        s_ProcResult = Result.Buy;
                        if (this.m_Param.m_BuyEvent != null)
                        {
                            this.m_Param.m_BuyEvent.Execute();
                        }
                    }
                    // Clearing the selection means the next purchase needs a new click or a new
                    // popup.
                    m_SelectData = null;
                    Util.CheckMessageBox(ref m_MsgHandle, "$buy_item_002", strErrMsg, GuiMessageBox.Buttons.OK, GuiMessageBox.Skin.Default, true, null, Constants.SoundEffectKind.system_se_window_in);
                    this.m_Status = Status.WaitMsg;
                }
                break;

            case Status.WaitMsg:
                {
                    var msgResult = Util.CheckMessageBox(ref m_MsgHandle);
                    // -1 means the box is still open. Any button result returns to BackTo, which
                    // either shows the list again or hides the popup.
                    if (msgResult != -1)
                    {
                        this.m_Status = Status.BackTo;
                    }
                }
                break;

            case Status.WaitHide:
                {
                    // Returning here has the same effect as break, because no code follows the
                    // switch.
                    if (!IsHideLoop) return;
                    m_bHideDestroy = true;
                    this.m_Status = Status.End;
                }
                break;
        }
    }

    protected override void OnHide()
    {
        base.OnHide();
        // A Hide() from any state, including the ones called inside the update switch, sends the
        // state machine here.
        m_Status = Status.WaitHide;
    }

    protected override void OnFallThroughClick()
    {
        Ixrelin.Gui.Util.ConsoleLog(MainLoop.IsTTY() ? "__OnFallThroughClick" : string.Empty);
    }


    public override bool IsEnableTabButton(ref bool bEnableCollision)
    {
        // Returns false in every status, including WaitSelect.
        switch (m_Status)
        {
            case Status.WaitSelect: return false;
        }
        return false;
    }

    public override bool OnAndroidBackButtonClick()
    {
        switch (m_Status)
        {
            // In WaitSelect the back button reports true here. Other states defer to the base
            // class.
            case Status.WaitSelect: return true;
        }
        return base.OnAndroidBackButtonClick();
    }

    /// <summary>
    /// Static and free of GUI calls, but it may change param.m_ShopListType and param.m_iNeedStone.
    /// Example: no item, ticket cost 10, 3 tickets needed and 1 held, outside the worldwide
    /// service. The shortfall is 30 - 10 = 20 stones. Fewer than 20 stones gives BuyStone with
    /// m_iNeedStone = 20; otherwise the method returns OK.
    /// </summary>
    public static Result CheckBuyFlow(Param param)
    {

        var buyItem = param.m_BuyItem;
        var shopListType = param.m_ShopListType;
        var iNeedTicketCount = param.m_iNeedTicketCount;
        if (buyItem == null
            && shopListType == Ixrelin.Db.Api.ShopListType.ShopListType_ALL)
        {
            return Result.Error;
        }
        // 直接買う商品があるならＯＫ
        if (buyItem != null)
        {
            // A direct item replaces the list type with its own filter type, so the ticket checks
            // below are skipped.
            shopListType = buyItem.getShopFilterType();
            param.m_ShopListType = shopListType;
            return Result.BuyDirect;
        }

        // チケットトレードのチェック
        if (shopListType != Ixrelin.Db.Api.ShopListType.ShopListType_ALL)
        {
            var iTicketCost = Util.GetTicketCost(shopListType);
            // A ticket cost of -1 marks a list type without ticket trading, which opens the item
            // list instead.
            if (iTicketCost != -1)
            {

                int iTicketCount = Util.GetTicketCount(shopListType);

                if (iNeedTicketCount <= iTicketCount)
                {
                    return Result.OK;
                }
                else
                {
                    // The worldwide service asks about buying tickets before any stone check is
                    // made.
                    if (GuiManager.Instance.IsServiceWorldWide())
                    {
                        return Result.BuyTicket;
                    }
                    
                    int _stone = Ixrelin.Db.Api.GetParameter(DbManager.ParameterType.MagicStone);
                    // Equals cost × (needed − held), the stone price of the missing tickets.
                    int i = (iTicketCost * iNeedTicketCount) - (iTicketCost * iTicketCount);
                    if (_stone < i)
                    {
                        param.m_iNeedStone = i;
                        return Result.BuyStone;
                    }
                }
            }
            else
            {
                return Result.BuyList;
            }
        }

        return Result.OK;
    }


    void _ShowHideStoneWindow(bool bIsShow)
    {
        // Does nothing without a list product or when the window is already in the requested
        // state, so repeated calls do not repeat the show or hide.
        if (this.m_Product == null) return;
        if (this.m_IsShowStoneWindow == bIsShow) return;

        GuiProduct layoutData = this.m_Product;
        if (bIsShow)
        {
            // The labels are refreshed before the window reappears, so stone counts reflect any
            // purchase made in between.
            this._UpdateBuyInfo();
            layoutData.Show();
        }
        else
        {
            layoutData.Hide();
        }
        this.m_IsShowStoneWindow = bIsShow;
    }

    void _UpdateBuyInfo()
    {
        GuiText strParam = Util.GetMagicStoneStr();
        // The stone and age labels get the one-argument SetText. Only the money label receives the
        // magic-stone text.
        Util.SetText(this.m_LabelStone);
        Util.SetText(this.m_LabelAge);
        Util.SetText(this.m_LabelMoney, strParam);
    }



    #region UI
    void __OnClickCloseButton()
    {
        // Ignored outside WaitSelect. Hide() then leads through OnHide to WaitHide and
        // destruction.
        if (this.m_Status != Status.WaitSelect) return;
        Ixrelin.Gui.Api.PlaySE(Constants.SoundEffectKind.system_se_cancel_01);
        Hide();
    }

    void __OnClickBuy()
    {
        if (this.m_Status != Status.WaitSelect) return;
        // The clicked row's data becomes the selection that AskBuy, CheckOverFlow and BuyDoIt
        // read.
        GuiFairyStoneShopList.ItemInfo info = this.m_MenuList.GetClickItem() as GuiFairyStoneShopList.ItemInfo;
        this.m_SelectData = info.m_ShopItemData;
        Util.PlayDecideSE();

        // The list is hidden while the confirmation box is up, and BackTo shows it again.
        _ShowHideStoneWindow(false);
        this.m_Status = Status.AskBuy;
    }
    #endregion
}
