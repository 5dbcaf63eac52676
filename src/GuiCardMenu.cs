/// <summary>
/// Runs a card-list menu whose behaviour depends on the MenuMode given at Init: selling cards,
/// moving them between the deck and the warehouse, reviving cards with tickets, browsing a
/// dictionary with auto-sale flags, and viewing support or skill cards. OnUpdateProduct is a state
/// machine over m_Status. It sets up the shared select-card window and hooks its click and
/// long-press events, waits for show animations and resources, then idles in WaitSelect. From
/// WaitSelect, the card, long-press, OK, clear and toggle handlers move it into detail-preview,
/// sell, move or revival flows, and each of those handlers first checks _IsUserDisable. Those flows
/// queue network commands, keep the task id in m_TaskId and return to WaitSelect once the task is
/// gone and the connection check passes. OnHide unhooks everything and enters WaitHide, where
/// pending deck, warehouse and auto-sale data are synced before the product is marked for destroy.
/// </summary>
public class GuiCardMenu : GuiProduct {
    /// <summary>
    /// Carries the caller's menu mode into Init. m_Kind picks the list kind, the background tab and
    /// which branch each handler takes.
    /// </summary>
    public class Param {
        public Ixrelin.Gui.GuiManager.MenuMode m_Kind;
        public Param(Ixrelin.Gui.GuiManager.MenuMode kind)
        {
            this.m_Kind = kind;
            return;
        }
    }
    /// <summary>
    /// Sizes the ten-slot index arrays built for sell and move requests, and is shown as the
    /// denominator of the selection label. The Set*CardList calls take exactly ten arguments, so
    /// changing this value also means changing those calls.
    /// </summary>
    public const int MAX_SELL_CARD = 10;
    /// <summary>
    /// The current step of the state machine. WaitSelect is the only value in which _IsUserDisable
    /// lets input through and IsEnableTabButton returns true.
    /// </summary>
    private GuiCardMenu.Status m_Status;
    private GuiCardMenu.Param m_Param;
    private UnityEngine.GameObject m_TitleObj;
    private UnityEngine.GameObject m_BgObj;
    private UnityEngine.GameObject m_CardSellLabelObj;
    /// <summary>
    /// Created only in CardSell and CardWarehouse modes, so it is null in all other modes.
    /// __OnOKButtonClick enters the sell and move states only in those two modes, which keeps this
    /// field from being read while null.
    /// </summary>
    private GuiSellRareCardConfrimWindow m_SellRareCardConfrimWindow;
    /// <summary>
    /// Assigned in WaitLoadResource, so it is null until then. Long-press and preview states can
    /// only be reached from WaitSelect, which comes after that assignment.
    /// </summary>
    private GuiCardDetailInfoMenu m_CardDetailInfo;
    /// <summary>
    /// The exact delegate instances added to the thumbnail list's event lists are kept, so that
    /// OnHide can remove those same instances.
    /// </summary>
    private EventDelegate m_OnCardClick;
    private EventDelegate m_OnCardLongPress;
    /// <summary>
    /// Created only in RePurchase mode. InitLayout, WaitShow and _RivivalSelect test it for null
    /// because it is absent in every other mode.
    /// </summary>
    private GuiCardMenu.RevivalDialog m_RevivalDialog;
    /// <summary>
    /// The thumbnail item chosen for revival. _ToRevival reads it again when the dialog is reopened
    /// after the ticket buy flow.
    /// </summary>
    private GuiCardThumbnailList.ItemInfo m_RevivalItemInfo;
    /// <summary>
    /// A second background created hidden by _CreateWarehouse. __OnToggleButtonClick shows it
    /// instead of m_BgObj while the warehouse side is displayed.
    /// </summary>
    private UnityEngine.GameObject m_ShopBgObj;
    /// <summary>
    /// Filled by selectCard._CreateWarehouse. OnHide destroys each component in this list and then
    /// clears it, so the buttons do not outlive this menu.
    /// </summary>
    private System.Collections.Generic.List<UIButtonMessage> m_ButtonMessageList;
    public GuiCardMenu()
    {
        this.m_ButtonMessageList = new System.Collections.Generic.List<UIButtonMessage>();
        return;
    }
    /// <summary>
    /// The select-card window belongs to GuiManager and is shared, not owned by this menu. For that
    /// reason, everything attached to it here is detached again in OnHide.
    /// </summary>
    private GuiSelectCardWindow selectCard
    {
        get
        {
            return Ixrelin.Gui.GuiManager.Instance.selectCard;
        }
    }
    /// <summary>
    /// The cast requires a GuiCardMenu.CreateInstanceArg and throws InvalidCastException for any
    /// other argument type. m_Param has to be set before the first update, because the Init state
    /// reads m_Kind straight away.
    /// </summary>
    public override void Init(Ixrelin.Gui.Api.CreateInstanceArg tag)
    {
        GuiCardMenu.CreateInstanceArg arg = (GuiCardMenu.CreateInstanceArg)tag;
        base.Init(arg);
        this.m_bIsCanFocus = true;
        this.m_Param = arg.m_Param;
    }
    protected override void OnStartProduct()
    {
        this.m_bIsSkipShowAction = true;
        base.OnStartProduct();
    }
    protected override void OnDestroyProduct()
    {
        base.OnDestroyProduct();
        // This pairs with SetNextMenuFinish, which is called once resources are loaded in
        // WaitLoadResource.
        Ixrelin.Gui.GuiManager.Instance.SetPrevMenuFinish();
    }
    protected override void OnUpdateProduct()
    {
        base.OnUpdateProduct();
        // Each case handles one step. A case that returns early, or breaks without changing
        // m_Status, is simply run again on the next update until its condition holds.
        switch (this.m_Status)
        {
        case GuiCardMenu.Status.Init:
        {
            string titleTextId = Ixrelin.Gui.GuiManager.Instance.GetMainMenuTitleTextId(this.m_Param.m_Kind);
            // These are the defaults for any mode the inner switch does not list, so such a mode
            // gets the Default list and the Card tab background.
            GuiCardThumbnailList.Kind listKind = GuiCardThumbnailList.Kind.Default;
            GuiMainMenu.TabKind tabKind = GuiMainMenu.TabKind.Card;
            switch (this.m_Param.m_Kind)
            {
            case Ixrelin.Gui.GuiManager.MenuMode.AbilityCard:
                listKind = GuiCardThumbnailList.Kind.SupportCard;
                break;
            case Ixrelin.Gui.GuiManager.MenuMode.CardDictionary:
                listKind = GuiCardThumbnailList.Kind.Dictionary;
                // The static auto-sale toggle is reset on entry. With it off, a long-press in the
                // dictionary opens card details instead of flipping auto-sale flags.
                GuiCardThumbnailList.IsEnableAutoSaleClickToggle = false;
                break;
            case Ixrelin.Gui.GuiManager.MenuMode.RePurchase:
                listKind = GuiCardThumbnailList.Kind.Revival;
                tabKind = GuiMainMenu.TabKind.Shop;
                // Boosted revival is reset, so the first dialog uses the normal skin and texts.
                // The dialog is built here and hidden in InitLayout, and WaitShow then waits for
                // that hide to finish.
                GuiCardThumbnailList.IsBoostRevival = false;
                this._UpdateRevivalLabel();
                this.m_RevivalDialog = new GuiCardMenu.RevivalDialog();
                this.m_RevivalDialog.Create(this);
                if (Ixrelin.Gui.GuiManager.Instance.IsServiceWorldWide())
                {
                    Ixrelin.Db.Api.RefreshAbilityShopCardListInfo();
                }
                break;
            case Ixrelin.Gui.GuiManager.MenuMode.CardSell:
                listKind = GuiCardThumbnailList.Kind.CardSell;
                // Builds the warehouse buttons and the hidden shop background. _UpdateSellSelect
                // does nothing outside CardSell, and _UpdateWarehouse does nothing outside
                // CardWarehouse, so each mode refreshes only its own labels.
                this._CreateWarehouse();
                this._UpdateSellSelect();
                this.m_SellRareCardConfrimWindow = GuiSellRareCardConfrimWindow.Create(this, GuiSellRareCardConfrimWindow.Kind.Sell);
                this.m_SellRareCardConfrimWindow.ShowHide(false, false);
                break;
            case Ixrelin.Gui.GuiManager.MenuMode.CardWarehouse:
                listKind = GuiCardThumbnailList.Kind.CardWarehouse;
                this._CreateWarehouse();
                this._UpdateWarehouse();
                this.m_SellRareCardConfrimWindow = GuiSellRareCardConfrimWindow.Create(this, GuiSellRareCardConfrimWindow.Kind.CardWarehouse);
                // The warehouse confirm window starts with the rare check ignored. CheckMoveCard
                // never changes this flag.
                this.m_SellRareCardConfrimWindow.m_List.IgnoreRareCheck = true;
                this.m_SellRareCardConfrimWindow.ShowHide(false, false);
                break;
            case Ixrelin.Gui.GuiManager.MenuMode.SkillCard:
                listKind = GuiCardThumbnailList.Kind.SkillCard;
                break;
            }
            // The handlers are attached before SetUp and Show, so clicks on the freshly built list
            // already reach this menu.
            this.m_OnCardClick = new EventDelegate(this.__OnCardClick);
            this.selectCard.m_ThumbnailList.m_OnClickButton.Add(this.m_OnCardClick);
            this.m_OnCardLongPress = new EventDelegate(this.__OnCardLongPress);
            this.selectCard.m_ThumbnailList.m_OnLongPressItem.Add(this.m_OnCardLongPress);
            // Every mode opens on the non-warehouse side of the list. The toggle button changes
            // the side later.
            this.selectCard.m_ThumbnailList.IsWareHouse = false;
            this.selectCard.SetUp(listKind, true);
            this.selectCard.Show();
            this.m_BgObj = Ixrelin.Gui.GuiManager.Instance.CreateMainMenuBg(this, tabKind);
            this.m_TitleObj = this.GetLayoutControl((int)GuiCardMenu.LayoutControl.Title);
            Ixrelin.Gui.Util.SetText(Ixrelin.Gui.Util.GetComponent<UILabel>(this.m_TitleObj, "Label_Title", false), Ixrelin.Gui.Util.GetGuiText(titleTextId), true);
            this.m_Status = GuiCardMenu.Status.InitLayout;
            break;
        }
        case GuiCardMenu.Status.InitLayout:
            // Hides the revival dialog. The next state waits for that hide animation to finish.
            if (this.m_RevivalDialog != null)
            {
                this.m_RevivalDialog.ShowHide(false);
            }
            this.m_Status = GuiCardMenu.Status.WaitShow;
            break;
        case GuiCardMenu.Status.WaitShow:
            // Waits for any task that _CreateWarehouse put into m_TaskId through its ref
            // parameter.
            if (this._IsExistTaskId(ref this.m_TaskId))
            {
                return;
            }
            // The revival dialog must have finished hiding, and the select window must have
            // finished showing, before the labels are refreshed.
            if (this.m_RevivalDialog != null && !this.m_RevivalDialog.m_Product.IsShowHideLoopLayoutControl(false))
            {
                return;
            }
            if (!this.selectCard.IsShowHideLoopLayoutControl(true))
            {
                return;
            }
            // The check box is cleared, and the sell or warehouse labels are recomputed, once the
            // list is visible.
            this.selectCard.CheckBoxInfo.toggle.value = false;
            this._UpdateSellSelect();
            this._UpdateWarehouse();
            this.m_Status = GuiCardMenu.Status.WaitLoadResource;
            break;
        case GuiCardMenu.Status.WaitLoadResource:
            // Polls until the card manager reports loaded. Only then is the shared detail view
            // taken and input allowed.
            if (!Ixrelin.Gui.GuiManager.Instance.cardManager.IsLoaded())
            {
                return;
            }
            this.m_CardDetailInfo = Ixrelin.Gui.GuiManager.Instance.cardDetail;
            Ixrelin.Gui.GuiManager.Instance.SetNextMenuFinish();
            this.m_Status = GuiCardMenu.Status.WaitSelect;
            break;
        case GuiCardMenu.Status.WaitHide:
        {
            // Entered from OnHide. Nothing is synced until the select window has finished hiding.
            if (!this.selectCard.IsShowHideLoopLayoutControl(false))
            {
                return;
            }
            Ixrelin.App.AsyncCommandManager.AsyncCommandCallBack coordinate = Ixrelin.Network.NetworkManager.execOriginalCommandCoordinate;
            Ixrelin.App.AsyncCommandManager.AsyncCommandCallBack execCommand = Ixrelin.Network.NetworkManager.execCommand;
            Ixrelin.App.AsyncCommandManager.AsyncCommandCallBack execWareHouse = Ixrelin.Network.NetworkManager.execWareHouse;
            // Deck and warehouse syncs are combined into one coordinated batch when both are
            // pending, with the warehouse refresh last. Only the pending part is sent otherwise,
            // and no batch is queued when neither is pending.
            if (Ixrelin.Db.Api.IsNeedSyncCardDeck(false) && Ixrelin.Db.Api.IsNeedSyncWareHouse())
            {
                this.m_TaskId = Ixrelin.App.Api.AddMainAsyncCommand(coordinate, new Ixrelin.Network.NetworkManager.OriginalCommandArg[] {
                    new Ixrelin.Network.NetworkManager.OriginalCommandArg(execCommand, "CardDeck"),
                    new Ixrelin.Network.NetworkManager.OriginalCommandArg(execCommand, "WareHouse"),
                    new Ixrelin.Network.NetworkManager.OriginalCommandArg(execWareHouse, null)
                });
            }
            else if (Ixrelin.Db.Api.IsNeedSyncCardDeck(false))
            {
                this.m_TaskId = Ixrelin.App.Api.AddMainAsyncCommand(coordinate, new Ixrelin.Network.NetworkManager.OriginalCommandArg[] {
                    new Ixrelin.Network.NetworkManager.OriginalCommandArg(execCommand, "CardDeck")
                });
            }
            else if (Ixrelin.Db.Api.IsNeedSyncWareHouse())
            {
                this.m_TaskId = Ixrelin.App.Api.AddMainAsyncCommand(coordinate, new Ixrelin.Network.NetworkManager.OriginalCommandArg[] {
                    new Ixrelin.Network.NetworkManager.OriginalCommandArg(execCommand, "WareHouse"),
                    new Ixrelin.Network.NetworkManager.OriginalCommandArg(execWareHouse, null)
                });
            }
            // Auto-sale flags are sent through a separate identifier command when they need
            // syncing.
            if (Ixrelin.Db.Api.IsNeedSyncCardSaleTable())
            {
                Ixrelin.App.AsyncCommandManager.AsyncCommandCallBack withIdentifier = Ixrelin.Network.NetworkManager.execCommandCoordinateWithIdentifier;
                this.m_TaskId = Ixrelin.App.Api.AddMainAsyncCommand(withIdentifier, "AutoSaleCard");
            }
            this.m_Status = GuiCardMenu.Status.WaitCommand;
            break;
        }
        case GuiCardMenu.Status.WaitCommand:
            if (this._IsExistTaskId(ref this.m_TaskId))
            {
                return;
            }
            // The product is marked for destroy and ended only after the connection check passes.
            // Otherwise m_Status stays WaitCommand.
            if (this._CheckNetworkConnection())
            {
                this.m_bHideDestroy = true;
                this.m_Status = GuiCardMenu.Status.End;
            }
            break;
        case GuiCardMenu.Status.WaitSelect:
            break;
        case GuiCardMenu.Status.WaitCardPreviewBegin:
            // Once the detail resources are loaded, the title and sell label are hidden and the
            // detail view is switched in. The end state reverses this after unload.
            if (this.m_CardDetailInfo.IsLoadResource())
            {
                this._OnSwitchCardDetail(true);
                this.m_Status = GuiCardMenu.Status.WaitCardPreviewEnd;
            }
            break;
        case GuiCardMenu.Status.WaitCardPreviewEnd:
            if (this.m_CardDetailInfo.IsUnLoadResource())
            {
                this._OnSwitchCardDetail(false);
                this.m_Status = GuiCardMenu.Status.WaitSelect;
            }
            break;
        case GuiCardMenu.Status.CheckSellRareCard:
        {
            Ixrelin.Db.DbManager.CardInfo[] sellCards = this.selectCard.m_ThumbnailList.m_SelectCardList.ToArray();
            // Turns the rare check on, so that a selection containing rare cards goes to the
            // rare-card question first. Any other selection skips straight to CreateSellWindow.
            this.m_SellRareCardConfrimWindow.m_List.IgnoreRareCheck = false;
            this.m_Status = this.m_SellRareCardConfrimWindow.CheckRareCard(sellCards, false) ? GuiCardMenu.Status.AskSellRareCard : GuiCardMenu.Status.CreateSellWindow;
            break;
        }
        case GuiCardMenu.Status.AskSellRareCard:
        {
            // The confirm window's Result is polled each update. A result of 0 continues, 1
            // cancels back to WaitSelect, and any other value keeps waiting.
            int result = this.m_SellRareCardConfrimWindow.Result;
            if (result == 0)
            {
                this.m_Status = GuiCardMenu.Status.CreateSellWindow;
            }
            else if (result == 1)
            {
                this.m_Status = GuiCardMenu.Status.WaitSelect;
            }
            break;
        }
        case GuiCardMenu.Status.CreateSellWindow:
        {
            Ixrelin.Db.DbManager.CardInfo[] sellCards = this.selectCard.m_ThumbnailList.m_SelectCardList.ToArray();
            // The rare check is switched off for the plain sell confirmation. The state changes
            // only when CheckRareCard returns true; otherwise it is retried on the next update.
            this.m_SellRareCardConfrimWindow.m_List.IgnoreRareCheck = true;
            if (this.m_SellRareCardConfrimWindow.CheckRareCard(sellCards, true))
            {
                this.m_Status = GuiCardMenu.Status.AskSellCard;
            }
            break;
        }
        case GuiCardMenu.Status.AskSellCard:
        {
            // Polled the same way as AskSellRareCard: a result of 0 goes on to queue the sale, and
            // 1 cancels.
            int result = this.m_SellRareCardConfrimWindow.Result;
            if (result == 0)
            {
                this.m_Status = GuiCardMenu.Status.CreateSellTask;
            }
            else if (result == 1)
            {
                this.m_Status = GuiCardMenu.Status.WaitSelect;
            }
            break;
        }
        case GuiCardMenu.Status.CreateSellTask:
        {
            // Selected cards fill the slots in order, and each unused slot gets 65535. For
            // example, with three cards selected the array is their three local_index values
            // followed by seven 65535 entries. Only the first ten selected cards are read.
            int[] localIndexList = new int[MAX_SELL_CARD];
            Ixrelin.Db.DbManager.CardInfo[] sellCards = this.selectCard.m_ThumbnailList.m_SelectCardList.ToArray();
            for (int i = 0; i < MAX_SELL_CARD; i++)
            {
                localIndexList[i] = (i < sellCards.Length) ? sellCards[i].local_index : 65535;
            }
            // The sale list is stored before the SaleCard command is queued, so the command is
            // sent with the current selection.
            Ixrelin.Db.Api.SetSaleCardList(localIndexList[0], localIndexList[1], localIndexList[2], localIndexList[3], localIndexList[4], localIndexList[5], localIndexList[6], localIndexList[7], localIndexList[8], localIndexList[9]);
            Ixrelin.App.AsyncCommandManager.AsyncCommandCallBack coordinate = Ixrelin.Network.NetworkManager.execOriginalCommandCoordinate;
            Ixrelin.App.AsyncCommandManager.AsyncCommandCallBack execCommand = Ixrelin.Network.NetworkManager.execCommand;
            Ixrelin.App.AsyncCommandManager.AsyncCommandCallBack execWareHouse = Ixrelin.Network.NetworkManager.execWareHouse;
            // Batch order: pending deck sync, pending warehouse sync, SaleCard, and finally a
            // warehouse refresh when the sale list contains warehouse cards.
            System.Collections.Generic.List<Ixrelin.Network.NetworkManager.OriginalCommandArg> commandList = new System.Collections.Generic.List<Ixrelin.Network.NetworkManager.OriginalCommandArg>();
            if (Ixrelin.Db.Api.IsNeedSyncCardDeck(false))
            {
                commandList.Add(new Ixrelin.Network.NetworkManager.OriginalCommandArg(execCommand, "CardDeck"));
            }
            if (Ixrelin.Db.Api.IsNeedSyncWareHouse())
            {
                commandList.Add(new Ixrelin.Network.NetworkManager.OriginalCommandArg(execCommand, "WareHouse"));
            }
            commandList.Add(new Ixrelin.Network.NetworkManager.OriginalCommandArg(execCommand, "SaleCard"));
            if (Ixrelin.Db.Api.HasSaleWareHouseCardList())
            {
                commandList.Add(new Ixrelin.Network.NetworkManager.OriginalCommandArg(execWareHouse, null));
            }
            this.m_TaskId = Ixrelin.App.Api.AddMainAsyncCommand(coordinate, commandList.ToArray());
            this.m_Status = GuiCardMenu.Status.WaitSellTask;
            break;
        }
        case GuiCardMenu.Status.WaitSellTask:
            if (this._IsExistTaskId(ref this.m_TaskId))
            {
                return;
            }
            // The selection is cleared before the rebuild. _ReBuildCardList then runs
            // _UpdateSellSelect on an empty list, so the count and cost labels go blank and the
            // selection label reads 0/10.
            if (this._CheckNetworkConnection())
            {
                Ixrelin.Gui.Api.PlaySE(Ixrelin.Gui.Constants.SoundEffectKind.system_se_sale, false);
                this.selectCard.m_ThumbnailList.m_SelectCardList.Clear();
                this._ReBuildCardList();
                this.m_Status = GuiCardMenu.Status.WaitSelect;
            }
            break;
        case GuiCardMenu.Status.AskRevivalCard2:
            // The revival dialog is open. Only its card item is updated here; the dialog buttons
            // and the Android back key leave this state through _OnClickRevival.
            this.m_RevivalDialog.m_Item.OnUpdate();
            break;
        case GuiCardMenu.Status.AskRevivalCard:
        {
            // The message box result goes to _RivivalSelect. That method acts only on 0 or 1, but
            // it hides the revival dialog on every call.
            int result = Ixrelin.Gui.Util.CheckMessageBox(ref this.m_MsgHandle, "$revival_001", this.m_RevivalDialog.m_AskMsg, GuiMessageBox.Buttons.FromText, GuiMessageBox.Skin.Default, true, GuiMessageBox.DefaultFromTextButtonSE, Ixrelin.Gui.Constants.SoundEffectKind.system_se_window_in);
            this._RivivalSelect(result);
            break;
        }
        case GuiCardMenu.Status.WaitRevivalTask:
        {
            if (this._IsExistTaskId(ref this.m_TaskId))
            {
                return;
            }
            // On a failed connection check the state is left unchanged.
            if (!this._CheckNetworkConnection())
            {
                break;
            }
            // Guarded by a null m_MsgHandle, so the shop refresh, list update, label update and
            // sound run once, before CheckMessageBox below is given the handle, and not on every
            // poll.
            if (this.m_MsgHandle == null)
            {
                if (Ixrelin.Gui.GuiManager.Instance.IsAbilityShop)
                {
                    Ixrelin.Db.Api.RefreshAbilityShopCardListInfo();
                }
                this.selectCard.m_ThumbnailList.UpdateInfo();
                this._UpdateRevivalLabel();
                Ixrelin.Gui.Api.PlaySE(Ixrelin.Gui.Constants.SoundEffectKind.system_se_card_open, false);
            }
            int result = Ixrelin.Gui.Util.CheckMessageBox(ref this.m_MsgHandle, "$revival_001", "$revival_005", GuiMessageBox.Buttons.OK, GuiMessageBox.Skin.Default, true, (Ixrelin.Gui.Constants.SoundEffectKind[])null, Ixrelin.Gui.Constants.SoundEffectKind.system_se_window_in);
            // A result of -1 means the box is still open. Any other result returns to WaitSelect.
            if (result != -1)
            {
                this.m_Status = GuiCardMenu.Status.WaitSelect;
            }
            break;
        }
        case GuiCardMenu.Status.ErrorRevivalMsg:
        {
            // World-wide service offers a purchase button; otherwise only OK is shown. A result of
            // 0 starts the revival-ticket buy flow only on world-wide service, and every other
            // answer returns to WaitSelect.
            GuiMessageBox.Buttons buttons = Ixrelin.Gui.GuiManager.Instance.IsServiceWorldWide() ? GuiMessageBox.Buttons.PurchaseCancel : GuiMessageBox.Buttons.OK;
            int result = Ixrelin.Gui.Util.CheckMessageBox(ref this.m_MsgHandle, "$revival_001", "$revival_004", buttons, GuiMessageBox.Skin.Default, true, (Ixrelin.Gui.Constants.SoundEffectKind[])null, Ixrelin.Gui.Constants.SoundEffectKind.system_se_window_in);
            if (result == -1)
            {
                break;
            }
            if (Ixrelin.Gui.GuiManager.Instance.IsServiceWorldWide() && result == 0)
            {
                // Requests m_CardCount tickets, the price of the chosen card. After a purchase,
                // the buy event refreshes the revival count label.
                GuiPopUpItemShop.Param shopParam = new GuiPopUpItemShop.Param(null, Ixrelin.Db.Api.ShopListType.ShopListType_REVIVAL_TICKET, this.m_RevivalDialog.m_CardCount, null);
                shopParam.m_BuyEvent = new EventDelegate(this._UpdateRevivalLabel);
                Ixrelin.Gui.Api.BuyCheckFlow(shopParam);
                this.m_Status = GuiCardMenu.Status.WaitRevivalBuyFlow;
            }
            else
            {
                this.m_Status = GuiCardMenu.Status.WaitSelect;
            }
            break;
        }
        case GuiCardMenu.Status.WaitRevivalBuyFlow:
            // When the buy flow finishes, the dialog is reopened for the same card whatever the
            // purchase outcome. _RivivalSelect checks the ticket count again when OK is pressed.
            if (Ixrelin.Gui.Api.IsFinishBuyCheckFlow())
            {
                this._ToRevival();
            }
            break;
        case GuiCardMenu.Status.ErrorRevivalCardOverMsg:
        {
            // Shown when the card folder is full. After it is acknowledged, the Card tab is opened
            // and input resumes.
            int result = Ixrelin.Gui.Util.CheckMessageBox(ref this.m_MsgHandle, "$msg_title_009", "$field_msg_007", GuiMessageBox.Buttons.FromText, GuiMessageBox.Skin.Default, true, (Ixrelin.Gui.Constants.SoundEffectKind[])null, Ixrelin.Gui.Constants.SoundEffectKind.system_se_attention_01);
            if (result != -1)
            {
                Ixrelin.Gui.GuiManager.Instance.MainMenuTabOpen(GuiMainMenu.TabKind.Card);
                this.m_Status = GuiCardMenu.Status.WaitSelect;
            }
            break;
        }
        case GuiCardMenu.Status.CheckMoveCard:
        {
            Ixrelin.Db.DbManager.CardInfo[] moveCards = this.selectCard.m_ThumbnailList.m_SelectCardList.ToArray();
            // Stays in this state until CheckRareCard returns true. The warehouse window was
            // created with the rare check ignored.
            if (this.m_SellRareCardConfrimWindow.CheckRareCard(moveCards, false))
            {
                this.m_Status = GuiCardMenu.Status.AskMoveCard;
            }
            break;
        }
        case GuiCardMenu.Status.AskMoveCard:
        {
            int result = this.m_SellRareCardConfrimWindow.Result;
            if (result == 0)
            {
                this.m_Status = GuiCardMenu.Status.CreateMoveTask;
            }
            else if (result == 1)
            {
                this.m_Status = GuiCardMenu.Status.WaitSelect;
            }
            break;
        }
        case GuiCardMenu.Status.CreateMoveTask:
        {
            // Uses the same ten-slot packing as CreateSellTask, with 65535 in every unused slot.
            int[] localIndexList = new int[MAX_SELL_CARD];
            Ixrelin.Db.DbManager.CardInfo[] moveCards = this.selectCard.m_ThumbnailList.m_SelectCardList.ToArray();
            for (int i = 0; i < MAX_SELL_CARD; i++)
            {
                localIndexList[i] = (i < moveCards.Length) ? moveCards[i].local_index : 65535;
            }
            Ixrelin.App.AsyncCommandManager.AsyncCommandCallBack coordinate = Ixrelin.Network.NetworkManager.execOriginalCommandCoordinate;
            Ixrelin.App.AsyncCommandManager.AsyncCommandCallBack execCommand = Ixrelin.Network.NetworkManager.execCommand;
            Ixrelin.App.AsyncCommandManager.AsyncCommandCallBack execWareHouse = Ixrelin.Network.NetworkManager.execWareHouse;
            // The direction follows the side currently shown. The warehouse side sends
            // FromWareHouse; the other side sends ToWareHouse, preceded by a deck sync when one is
            // needed.
            if (this.selectCard.m_ThumbnailList.IsWareHouse)
            {
                Ixrelin.Db.Api.SetFromWareHouseCardList(localIndexList[0], localIndexList[1], localIndexList[2], localIndexList[3], localIndexList[4], localIndexList[5], localIndexList[6], localIndexList[7], localIndexList[8], localIndexList[9]);
                // When the warehouse has unsynced changes, they are pushed first, and
                // "FromWareHouse" is queued after the WareHouse sync.
                if (Ixrelin.Db.Api.IsNeedSyncWareHouse())
                {
                    this.m_TaskId = Ixrelin.App.Api.AddMainAsyncCommand(coordinate, new Ixrelin.Network.NetworkManager.OriginalCommandArg[] {
                        new Ixrelin.Network.NetworkManager.OriginalCommandArg(execCommand, "WareHouse"),
                        new Ixrelin.Network.NetworkManager.OriginalCommandArg(execCommand, "FromWareHouse"),
                        new Ixrelin.Network.NetworkManager.OriginalCommandArg(execWareHouse, null)
                    });
                }
                else
                {
                    this.m_TaskId = Ixrelin.App.Api.AddMainAsyncCommand(coordinate, new Ixrelin.Network.NetworkManager.OriginalCommandArg[] {
                        new Ixrelin.Network.NetworkManager.OriginalCommandArg(execCommand, "FromWareHouse"),
                        new Ixrelin.Network.NetworkManager.OriginalCommandArg(execWareHouse, null)
                    });
                }
            }
            else
            {
                // Moving to the warehouse: the ten slots are stored, then the batch ends with a
                // warehouse refresh.
                Ixrelin.Db.Api.SetToWareHouseCardList(localIndexList[0], localIndexList[1], localIndexList[2], localIndexList[3], localIndexList[4], localIndexList[5], localIndexList[6], localIndexList[7], localIndexList[8], localIndexList[9]);
                if (Ixrelin.Db.Api.IsNeedSyncCardDeck(true))
                {
                    this.m_TaskId = Ixrelin.App.Api.AddMainAsyncCommand(coordinate, new Ixrelin.Network.NetworkManager.OriginalCommandArg[] {
                        new Ixrelin.Network.NetworkManager.OriginalCommandArg(execCommand, "CardDeck"),
                        new Ixrelin.Network.NetworkManager.OriginalCommandArg(execCommand, "ToWareHouse"),
                        new Ixrelin.Network.NetworkManager.OriginalCommandArg(execWareHouse, null)
                    });
                }
                else
                {
                    this.m_TaskId = Ixrelin.App.Api.AddMainAsyncCommand(coordinate, new Ixrelin.Network.NetworkManager.OriginalCommandArg[] {
                        new Ixrelin.Network.NetworkManager.OriginalCommandArg(execCommand, "ToWareHouse"),
                        new Ixrelin.Network.NetworkManager.OriginalCommandArg(execWareHouse, null)
                    });
                }
            }
            this.m_Status = GuiCardMenu.Status.WaitMoveTask;
            break;
        }
        case GuiCardMenu.Status.WaitMoveTask:
            if (this._IsExistTaskId(ref this.m_TaskId))
            {
                return;
            }
            // After success the selection is cleared and the list rebuilt, which also resets the
            // warehouse select limit and labels.
            if (this._CheckNetworkConnection())
            {
                Ixrelin.Gui.Api.PlaySE(Ixrelin.Gui.Constants.SoundEffectKind.system_se_card_open, false);
                this.selectCard.ClearCardSelect();
                this._ReBuildCardList();
                this.m_Status = GuiCardMenu.Status.WaitSelect;
            }
            break;
        }
    }
    /// <summary>
    /// Input is refused outside WaitSelect, and also whenever GuiManager reports that the Android
    /// back key is set to go home.
    /// </summary>
    private bool _IsUserDisable()
    {
        if (this.m_Status != GuiCardMenu.Status.WaitSelect)
        {
            return true;
        }
        return Ixrelin.Gui.GuiManager.Instance.IsAndroidBackKeyToHome();
    }
    public override bool OnBackButtonClick()
    {
        return base.OnBackButtonClick();
    }
    /// <summary>
    /// While a confirm window is asking, the back key is treated as that window's cancel button. If
    /// _OnClickButton returns false, handling falls through to the base class. While the revival
    /// dialog is open, the back key cancels it.
    /// </summary>
    public override bool OnAndroidBackButtonClick()
    {
        if ((this.m_Status == GuiCardMenu.Status.AskSellCard || this.m_Status == GuiCardMenu.Status.AskSellRareCard || this.m_Status == GuiCardMenu.Status.AskMoveCard) && this.m_SellRareCardConfrimWindow._OnClickButton(false))
        {
            return true;
        }
        if (this.m_Status == GuiCardMenu.Status.AskRevivalCard2)
        {
            this._OnClickRevival(false);
            return true;
        }
        return base.OnAndroidBackButtonClick();
    }
    /// <summary>
    /// The revival dialog wires its buttons to these methods by their names as strings in
    /// RevivalDialog.Create, so renaming either method breaks that binding.
    /// </summary>
    private void __OnClickRevival_0()
    {
        this._OnClickRevival(true);
        return;
    }
    private void __OnClickRevival_1()
    {
        this._OnClickRevival(false);
        return;
    }
    /// <summary>
    /// OK maps to index 0 and cancel to index 1, the same values _RivivalSelect receives from a
    /// message box.
    /// </summary>
    private void _OnClickRevival(bool bIsOk)
    {
        Ixrelin.Gui.Util.PlayDecideSE(bIsOk);
        this._RivivalSelect(bIsOk ? 0 : 1);
        return;
    }
    /// <summary>
    /// m_RevivalItemInfo must already be set, either by __OnCardClick or from the earlier visit in
    /// the buy-flow path. The method fills the dialog's card, job display and message, shows the
    /// dialog and waits in AskRevivalCard2.
    /// </summary>
    private void _ToRevival()
    {
        int ticketCount = (int)Ixrelin.Db.Api.getTicketCount(Ixrelin.Db.Api.TICKET_TYPE.TICKET_TYPE_REVIVAL);
        this.m_RevivalDialog.m_Card = this.m_RevivalItemInfo.CardId;
        Ixrelin.Gui.Util.PlayDecideSE(true);
        this.m_RevivalDialog.m_ItemInfo.SetDictionary(this.m_RevivalDialog.m_Card, false, false, GuiCardThumbnailList.IsBoostRevival, GuiCardThumbnailList.IsBoostRevival, false);
        this.m_RevivalDialog.m_Item.SetItem(0, itemInfo:  this.m_RevivalDialog.m_ItemInfo);
        this.m_RevivalDialog.m_Item.CardDisplayItem.SetStatusSimple(GuiSortCardWindow.SortKind.Rare, this.m_RevivalDialog.m_ItemInfo.Sheet);
        this.m_RevivalDialog.m_CardDetailJobDisplay.Set(card:  this.m_RevivalDialog.m_ItemInfo.Card);
        Ixrelin.Gui.Util.SetText(label:  this.m_RevivalDialog.m_Label_Ticket);
        // Boosted revival uses a different message and sets the boost flags on the dictionary
        // entry above.
        string messageId = GuiCardThumbnailList.IsBoostRevival != false ? "$revival_009" : "$revival_002";
        string messageFormat = new Ixrelin.Gui.GuiText(messageId).GetText();
        // The display name has the rarity string appended. It is passed to the format with the
        // price and the ticket count, in that order.
        string cardName = new Ixrelin.Gui.GuiText(this.m_RevivalItemInfo.Sheet.GetNameTextId()).GetDisplayText() + Ixrelin.Gui.Util.GetRareStr(this.m_RevivalDialog.m_ItemInfo.Sheet.GetRare(), this.m_RevivalDialog.m_ItemInfo.Sheet.GetRareStyle() != 0).ToString();
        Ixrelin.Gui.Util.SetText(label:  this.m_RevivalDialog.m_Label_Message, Ixrelin.Gui.Util.GetGuiText(text:  string.Format(messageFormat, cardName, new Ixrelin.Gui.GuiFormatArg("$item_0033", this.m_RevivalDialog.m_CardCount), new Ixrelin.Gui.GuiFormatArg("$item_0033", ticketCount))), true);
        this.m_RevivalDialog.ShowHide(true);
        Ixrelin.Gui.Api.PlaySE(Ixrelin.Gui.Constants.SoundEffectKind.system_se_window_in, false);
        this.m_Status = GuiCardMenu.Status.AskRevivalCard2;
        return;
    }
    /// <summary>
    /// Rebuilds the list, then refreshes whichever mode's labels apply. Each update method returns
    /// at once for modes that are not its own.
    /// </summary>
    private void _ReBuildCardList()
    {
        this.selectCard.m_ThumbnailList.ReBuild(false);
        this._UpdateSellSelect();
        this._UpdateWarehouse();
    }
    protected override void _OnNetworkConnectionError()
    {
    }
    protected override void OnHide()
    {
        // GuiCardThumbnailList's boost and auto-sale flags are static, so they are reset here and
        // do not carry over to the list's next user.
        base.OnHide();
        GuiCardThumbnailList.IsBoostRevival = false;
        GuiCardThumbnailList.IsEnableAutoSaleClickToggle = false;
        this.selectCard.m_ThumbnailList.IsWareHouse = false;
        // Removes the same delegate instances that were added in the Init state, leaving the
        // shared thumbnail list free of this menu's handlers.
        this.selectCard.m_ThumbnailList.m_OnClickButton.Remove(this.m_OnCardClick);
        this.selectCard.m_ThumbnailList.m_OnLongPressItem.Remove(this.m_OnCardLongPress);
        for (int i = 0; i < this.m_ButtonMessageList.Count; i++)
        {
            UnityEngine.Object.Destroy(this.m_ButtonMessageList[i]);
        }
        this.m_ButtonMessageList.Clear();
        this.selectCard.Close();
        // From here the update loop waits for the hide to finish and then syncs any pending data.
        this.m_Status = GuiCardMenu.Status.WaitHide;
    }
    /// <summary>
    /// Tab buttons work only while waiting for a selection. bEnableCollision is left untouched.
    /// </summary>
    public override bool IsEnableTabButton(ref bool bEnableCollision)
    {
        return this.m_Status == GuiCardMenu.Status.WaitSelect;
    }
    /// <summary>
    /// The title and sell label are hidden while the detail view is open. When the view closes
    /// after a favourite change, sell mode drops a card that has just become a favourite from the
    /// selection, and warehouse mode re-sorts the list.
    /// </summary>
    private void _OnSwitchCardDetail(bool bIsShow)
    {
        Ixrelin.Gui.Util.SetActive(this.m_TitleObj, !bIsShow);
        Ixrelin.Gui.Util.SetActive(this.m_CardSellLabelObj, !bIsShow);
        this.selectCard.SwitchCardDetail(bIsShow);
        this.m_CardDetailInfo.AutoFadeIn = true;
        if (bIsShow || !this.m_CardDetailInfo.IsChangeFavorite)
        {
            return;
        }
        if (this.m_Param.m_Kind == Ixrelin.Gui.GuiManager.MenuMode.CardSell)
        {
            if (this.m_CardDetailInfo.itemInfo.Card.isFavoriteCard())
            {
                this.selectCard.m_ThumbnailList.RemoveSelectCard(this.m_CardDetailInfo.itemInfo.Card);
                this._UpdateSellSelect();
            }
        }
        else if (this.m_Param.m_Kind == Ixrelin.Gui.GuiManager.MenuMode.CardWarehouse)
        {
            this.selectCard.m_ThumbnailList._OnFinishEditSort();
        }
    }
    /// <summary>
    /// Used only in CardSell. Three labels are rebuilt from the current selection: count, total
    /// price and selected/maximum.
    /// </summary>
    private void _UpdateSellSelect()
    {
        if(this.m_Param.m_Kind != Ixrelin.Gui.GuiManager.MenuMode.CardSell)
        {
                return;
        }
        
        int saleCount = 0;
        Ixrelin.Db.DbManager.CardInfo[] selectCards = this.selectCard.m_ThumbnailList.m_SelectCardList.ToArray();
        // Returns the total sale price and reports the number of cards through saleCount.
        int saleGil = Ixrelin.Gui.Util.GetSaleInfo(selectCards, out saleCount);
        // The count label is blank when saleCount is 0, and the price label is blank when the
        // price is 0. With three cards selected, the last label reads its prefix followed by 3/10.
        Ixrelin.Gui.Util.SetText(label:  this.selectCard.m_CardSellLabelDisplayItem.m_Label_Card, Ixrelin.Gui.Util.GetGuiText(text:  (saleCount > 0) ? (string.Format(new Ixrelin.Gui.GuiText("$revival_007").GetDisplayText(), saleCount)) : (string.Empty)), true);
        Ixrelin.Gui.Util.SetText(label:  this.selectCard.m_CardSellLabelDisplayItem.m_Label_Cost, Ixrelin.Gui.Util.GetGuiText(text:  (saleGil > 0) ? ((Ixrelin.Gui.Util.GetGuiText(text:  "$card_info_003").GetText() + ":") + Ixrelin.Gui.Util.GetGilStr(gil:  saleGil, isUnit:  true)) : (string.Empty)), true);
        Ixrelin.Gui.Util.SetText(label:  this.selectCard.m_CardSellLabelDisplayItem.m_Label_Select, Ixrelin.Gui.Util.GetGuiText(text:  Ixrelin.Gui.Util.GetGuiText(text:  "$card_info_004").GetText() + ":" + selectCards.Length.ToString() + "/" + MAX_SELL_CARD.ToString()), true);
        this.selectCard.UpdateHaveCardLabel();
        this.selectCard.UpdateWarehouseButtonStatus(true);
        this.selectCard.m_ThumbnailList._OnFinishEditSort();
        return;
    }
    /// <summary>
    /// The revival count goes in the card label. The cost and select labels are set without text,
    /// using the same calls that fill them in sell mode.
    /// </summary>
    private void _UpdateRevivalLabel()
    {
        Ixrelin.Gui.Util.SetText(label:  this.selectCard.m_CardSellLabelDisplayItem.m_Label_Card, Ixrelin.Gui.Util.GetRevivalCountStr(), true);
        Ixrelin.Gui.Util.SetText(label:  this.selectCard.m_CardSellLabelDisplayItem.m_Label_Cost);
        Ixrelin.Gui.Util.SetText(label:  this.selectCard.m_CardSellLabelDisplayItem.m_Label_Select);
        return;
    }
    /// <summary>
    /// Index 0 asks for revival and is checked against the ticket count: a price of 3 with 5
    /// tickets queues the request, while a price of 3 with 2 tickets plays a warning and shows the
    /// error message. Index 1 returns to WaitSelect, and other values change no state.
    /// </summary>
    private void _RivivalSelect(int idx)
    {
        if(idx == 0)
        {
            int ticketCount = (int)Ixrelin.Db.Api.getTicketCount(Ixrelin.Db.Api.TICKET_TYPE.TICKET_TYPE_REVIVAL);
            if(this.m_RevivalDialog.m_CardCount <= ticketCount)
            {
                // The card and the boost flag are stored before the RevivalCard command is queued,
                // so the command sends this choice.
                Ixrelin.Db.Api.SetRevivalCard(cardId:  this.m_RevivalDialog.m_Card, isBoost:  GuiCardThumbnailList.IsBoostRevival);
                Ixrelin.App.AsyncCommandManager.AsyncCommandCallBack withIdentifier = Ixrelin.Network.NetworkManager.execCommandCoordinateWithIdentifier;
                this.m_TaskId = Ixrelin.App.Api.AddMainAsyncCommand(withIdentifier, "RevivalCard");
                this.m_Status = GuiCardMenu.Status.WaitRevivalTask;
            }
            else
            {
                Ixrelin.Gui.Api.PlaySE(Ixrelin.Gui.Constants.SoundEffectKind.system_se_attention_01, false);
                this.m_Status = GuiCardMenu.Status.ErrorRevivalMsg;
            }
        }
        else if(idx == 1)
        {
            this.m_Status = GuiCardMenu.Status.WaitSelect;
        }
        
        // In every case the dialog is hidden whenever it exists.
        if(this.m_RevivalDialog == null)
        {
                return;
        }
        
        this.m_RevivalDialog.ShowHide(false);
    }
    /// <summary>
    /// m_TaskId is passed by ref so that WaitShow can wait for anything this setup starts.
    /// </summary>
    private void _CreateWarehouse()
    {
        this.selectCard._CreateWarehouse(this.m_ButtonMessageList, this.gameObject, ref  this.m_TaskId);
        this.m_ShopBgObj = Ixrelin.Gui.GuiManager.Instance.CreateMainMenuBg(this, GuiMainMenu.TabKind.Shop);
        Ixrelin.Gui.Util.SetActive(this.m_ShopBgObj, false);
    }
    /// <summary>
    /// Used only in CardWarehouse. The select limit is raised to the move limit before the
    /// selection and the labels are recomputed.
    /// </summary>
    private void _UpdateWarehouse()
    {
        if(this.m_Param.m_Kind != Ixrelin.Gui.GuiManager.MenuMode.CardWarehouse)
        {
                return;
        }
        
        this.selectCard.m_ThumbnailList.MaxSelect = this.selectCard.m_ThumbnailList.MaxMoveCardCount;
        this.selectCard.UpdateWarehouseButtonStatus(false);
        this.selectCard.m_ThumbnailList._UpdateSelect();
        this.selectCard.UpdateHaveCardLabel();
    }
    private void __OnCardClick()
    {
        Ixrelin.Gui.Util.ConsoleLog(MainLoop.IsTTY() ? "__OnCardClick" : string.Empty);
        // Clicks are ignored outside WaitSelect, and also while the select window is not itself
        // waiting for a selection.
        if(this._IsUserDisable() != false)
        {
                return;
        }
        
        if(!this.selectCard.IsWaitSelect)
        {
                return;
        }
        
        GuiCardThumbnailList.Item item = (GuiCardThumbnailList.Item)this.selectCard.m_ThumbnailList.GetSelectItem();
        switch(this.m_Param.m_Kind)
        {
        case Ixrelin.Gui.GuiManager.MenuMode.CardSell:
            this.selectCard.OnCardClickSelect(item, true);
            this._UpdateSellSelect();
            break;
        case Ixrelin.Gui.GuiManager.MenuMode.CardWarehouse:
            this.selectCard.OnCardClickSelect(item, true);
            this._UpdateWarehouse();
            break;
        case Ixrelin.Gui.GuiManager.MenuMode.AbilityCard:
        // A normal click in these modes behaves like a long-press.
        case Ixrelin.Gui.GuiManager.MenuMode.CardDictionary:
            this.__OnCardLongPress();
            break;
        case Ixrelin.Gui.GuiManager.MenuMode.RePurchase:
            // An ImageId of -1 is refused with an error sound, here and in the long-press handler.
            if(item.itemInfo.ImageId == -1)
            {
                Ixrelin.Gui.Api.PlaySE(Ixrelin.Gui.Constants.SoundEffectKind.system_se_error_01, false);
                return;
            }
            this.m_RevivalDialog.m_CardCount = GuiCardThumbnailList.GetRevivalPrice(item.itemInfo.Sheet);
            // A card whose revival price is 0 cannot be revived.
            if(this.m_RevivalDialog.m_CardCount == 0)
            {
                Ixrelin.Gui.Api.PlaySE(Ixrelin.Gui.Constants.SoundEffectKind.system_se_error_01, false);
                return;
            }
            // Refuses revival when one more card would not fit. For example, with a maximum of 100
            // and 100 cards held, 100 < 101, so the over-limit message is shown.
            if(Ixrelin.Db.Api.GetCardFolderMaxCount(false) < Ixrelin.Db.Api.GetCardFolderCount(false) + 1)
            {
                this.m_Status = GuiCardMenu.Status.ErrorRevivalCardOverMsg;
                return;
            }
            this.m_RevivalItemInfo = item.itemInfo;
            this._ToRevival();
            break;
        }
    }
    /// <summary>
    /// In the dictionary with the auto-sale toggle on, a long-press flips that card's auto-sale
    /// flag. In SkillCard mode it does nothing. In every other case it opens the detail preview.
    /// </summary>
    private void __OnCardLongPress()
    {
        if(this._IsUserDisable() != false)
        {
                return;
        }
        
        GuiCardThumbnailList.Item item = (GuiCardThumbnailList.Item)this.selectCard.m_ThumbnailList.GetSelectItem();
        if(item.itemInfo.ImageId == -1)
        {
            Ixrelin.Gui.Api.PlaySE(Ixrelin.Gui.Constants.SoundEffectKind.system_se_error_01, false);
            return;
        }
        
        if(this.m_Param.m_Kind == Ixrelin.Gui.GuiManager.MenuMode.CardDictionary)
        {
            if(GuiCardThumbnailList.IsEnableAutoSaleClickToggle)
            {
                if(Ixrelin.Db.Api.IsAutoSaleCardValid(card:  item.itemInfo.Card) == false)
                {
                    Ixrelin.Gui.Api.PlaySE(Ixrelin.Gui.Constants.SoundEffectKind.system_se_error_01, false);
                    return;
                }
                string belongsId = item.itemInfo.Card.getCard().GetBelongsId();
                // The flag is keyed by the card's belongs id, not by the card itself, and its
                // current value is inverted.
                bool isAutoSale = !Ixrelin.Db.Api.IsAutoSaleCardFlag(gconst:  belongsId);
                Ixrelin.Db.Api.SetAutoSaleCardFlag(gconst:  belongsId, flag:  isAutoSale);
                item.CardDisplayItem.IsAutoSale = isAutoSale;
                Ixrelin.Gui.Api.PlaySE(Ixrelin.Gui.Constants.SoundEffectKind.system_se_cursor_01, false);
                // The list is rebuilt only when it is sorted by auto-sale, so the order reflects
                // the new flag.
                if(this.selectCard.m_ThumbnailList.SortKindList.Contains(GuiSortCardWindow.SortKind.AutoSale))
                {
                    this.selectCard.m_ThumbnailList.ReBuild(false);
                }
                return;
            }
        }
        else if(this.m_Param.m_Kind == Ixrelin.Gui.GuiManager.MenuMode.SkillCard)
        {
            return;
        }
        
        // The preview state is entered only when the detail view accepts the item.
        if(this.m_CardDetailInfo.ShowCardDetail(item))
        {
            Ixrelin.Gui.Util.PlayDecideSE(true);
            this.m_Status = GuiCardMenu.Status.WaitCardPreviewBegin;
        }
    }
    /// <summary>
    /// Sell and move require at least one selected card. In other modes the decide sound plays
    /// without any state change.
    /// </summary>
    private void __OnOKButtonClick()
    {
        if(this._IsUserDisable() != false)
        {
                return;
        }
        
        if(this.m_Param.m_Kind == Ixrelin.Gui.GuiManager.MenuMode.CardSell)
        {
            if(this.selectCard.m_ThumbnailList.m_SelectCardList.Count == 0)
            {
                return;
            }
            this.m_Status = GuiCardMenu.Status.CheckSellRareCard;
        }
        else if(this.m_Param.m_Kind == Ixrelin.Gui.GuiManager.MenuMode.CardWarehouse)
        {
            if(this.selectCard.m_ThumbnailList.m_SelectCardList.Count == 0)
            {
                return;
            }
            this.m_Status = GuiCardMenu.Status.CheckMoveCard;
        }
        
        Ixrelin.Gui.Util.PlayDecideSE(true);
    }
    /// <summary>
    /// Clears the selection in sell or warehouse mode and refreshes that mode's labels. The cancel
    /// sound plays in any mode.
    /// </summary>
    private void __OnClearButtonClick()
    {
        if(this._IsUserDisable() != false)
        {
                return;
        }
        
        if(this.m_Param.m_Kind == Ixrelin.Gui.GuiManager.MenuMode.CardSell)
        {
            this.selectCard.ClearCardSelect();
            this._UpdateSellSelect();
        }
        else if(this.m_Param.m_Kind == Ixrelin.Gui.GuiManager.MenuMode.CardWarehouse)
        {
            this.selectCard.ClearCardSelect();
            this._UpdateWarehouse();
        }
        
        Ixrelin.Gui.Api.PlaySE(Ixrelin.Gui.Constants.SoundEffectKind.system_se_cancel_01, false);
    }
    /// <summary>
    /// Swaps between the warehouse and non-warehouse sides. Sell mode keeps the selection, while
    /// warehouse mode clears it first. The backgrounds then follow IsWareHouse, so the shop
    /// background shows on the warehouse side.
    /// </summary>
    private void __OnToggleButtonClick()
    {
        if(this._IsUserDisable() != false)
        {
                return;
        }
        
        if(this.m_Param.m_Kind == Ixrelin.Gui.GuiManager.MenuMode.CardSell)
        {
            this.selectCard.SwapWareHouse(kind:  GuiCardThumbnailList.Kind.CardSell);
            this._UpdateSellSelect();
        }
        else if(this.m_Param.m_Kind == Ixrelin.Gui.GuiManager.MenuMode.CardWarehouse)
        {
            this.selectCard.ClearCardSelect();
            this.selectCard.SwapWareHouse(kind:  GuiCardThumbnailList.Kind.CardWarehouse);
            this._UpdateWarehouse();
        }
        
        Ixrelin.Gui.Util.SetActive(this.m_BgObj, !this.selectCard.m_ThumbnailList.IsWareHouse);
        Ixrelin.Gui.Util.SetActive(this.m_ShopBgObj, this.selectCard.m_ThumbnailList.IsWareHouse);
        Ixrelin.Gui.Api.PlaySE(Ixrelin.Gui.Constants.SoundEffectKind.system_se_cursor_01, false);
    }
    /// <summary>
    /// The argument type that Init casts its tag to. It uses the default sort id and no parent
    /// object or transform.
    /// </summary>
    public class CreateInstanceArg : Ixrelin.Gui.Api.CreateInstanceArg
    {
        public GuiCardMenu.Param m_Param;
        public CreateInstanceArg(GuiCardMenu.Param param) : base(Ixrelin.Gui.Constants.SortId.Default, (UnityEngine.GameObject)null, (UnityEngine.Transform)null)
        {
            this.m_Param = param;
        }
    }
    /// <summary>
    /// The revival confirmation popup used only in RePurchase mode. It holds the chosen card id and
    /// price, and the labels and skins that ShowHide restyles for boosted revival.
    /// </summary>
    private class RevivalDialog
    {
        public int m_CardCount;
        public GuiProduct m_Product;
        public UILabel m_Label_Ticket;
        public UILabel m_Label_Message;
        public GuiCardThumbnailList.Item m_Item;
        public GuiCardThumbnailList.ItemInfo m_ItemInfo;
        public GuiCardDetailList.g_CardDetailJobDisplay m_CardDetailJobDisplay;
        private UILabel m_Label_header;
        private UILabel m_Label_Ok;
        private Ixrelin.Gui.WindowSkin m_WindowSkin;
        /// <summary>
        /// The message text passed to the AskRevivalCard message box. The only assignment in this
        /// class is this initial empty value.
        /// </summary>
        public string m_AskMsg = string.Empty;
        /// <summary>
        /// The card id to revive. It is set by _ToRevival and read by _RivivalSelect.
        /// </summary>
        public int m_Card = -1;
        /// <summary>
        /// Index 0 holds the OK button skin and index 1 the cancel button skin, restyled together
        /// in ShowHide.
        /// </summary>
        private Ixrelin.Gui.ButtonSkin[] m_ButtonSkins = new Ixrelin.Gui.ButtonSkin[2];
        /// <summary>
        /// Builds the layout under the parent with 0.25 show and hide timings, places it in a panel
        /// above the card detail depth behind a collision mask, and binds the two buttons by name
        /// to the parent's __OnClickRevival_0 and __OnClickRevival_1.
        /// </summary>
        public void Create(GuiProduct parent)
        {
            UnityEngine.GameObject control = parent.CreateControl(Ixrelin.Gui.GuiManager.ResourcePack.ResidentPack, Ixrelin.Gui.GuiManager.ResidentResource.g_LayoutCardRivivalConfirm, (string)null, new GuiProduct.CreateControlInstanceArg(parent.gameObject, 0));
            GuiProduct product = control.GetComponent<GuiProduct>();
            product.SetupShowHideLayoutControl(false, 0.25f, 0.25f);
            product.HideLayoutAutoDeActive = true;
            this.m_Product = product;
            UIPanel panel = control.AddComponent<UIPanel>();
            panel.depth = Ixrelin.Gui.Util.GetCardDetailPanelDepthHigh();
            Ixrelin.Gui.GuiManager.Instance.CreateCollisionMask(control, false);
            control = product.GetLayoutControl("window");
            this.m_WindowSkin = new Ixrelin.Gui.WindowSkin(control);
            this.m_Label_header = Ixrelin.Gui.Util.GetComponent<UILabel>(control, "Label_header", true);
            control = product.GetLayoutControl("CardLabel");
            this.m_CardDetailJobDisplay = new GuiCardDetailList.g_CardDetailJobDisplay(control);
            control = product.GetLayoutControl("CardFrame");
            this.m_ItemInfo = new GuiCardThumbnailList.ItemInfo();
            this.m_ItemInfo.IsUpdateGetCard = false;
            this.m_Item = new GuiCardThumbnailList.Item(0);
            this.m_Item.Create(control, control);
            this.m_Item.CardDisplayItem.CreateStatus();
            control = product.GetLayoutControl("titleLine1");
            UILabel titleLabel = Ixrelin.Gui.Util.GetComponent<UILabel>(control, "Label_title", true);
            Ixrelin.Gui.Util.SetText(titleLabel, Ixrelin.Gui.Util.GetGuiText("$card_info_015"), true);
            this.m_Label_Ticket = Ixrelin.Gui.Util.GetComponent<UILabel>(control, "Label_Ticket", true);
            this.m_Label_Message = Ixrelin.Gui.Util.GetComponent<UILabel>(control, "Label_Message", true);
            control = product.GetLayoutControl("UniqueName");
            control = Ixrelin.Gui.Util.SetUpButton(control, parent.gameObject, "__OnClickRevival_0", "$revival_008", "Button");
            this.m_Label_Ok = Ixrelin.Gui.Util.GetComponent<UILabel>(control, "Label", true);
            this.m_ButtonSkins[0] = new Ixrelin.Gui.ButtonSkin(control, true);
            control = product.GetLayoutControl("UniqueName_06");
            control = Ixrelin.Gui.Util.SetUpButton(control, parent.gameObject, "__OnClickRevival_1", "$sys_cancel", "Button");
            this.m_ButtonSkins[1] = new Ixrelin.Gui.ButtonSkin(control, true);
        }
        public void ShowHide(bool bIsShow)
        {
            if (bIsShow)
            {
                // Boosted revival selects a different skin index for the window and both buttons,
                // and swaps the header and OK texts.
                int skin = GuiCardThumbnailList.IsBoostRevival ? 3 : 0;
                this.m_WindowSkin.SetSkin(skin);
                ((Ixrelin.Gui.BaseSkin)this.m_ButtonSkins[0]).SetSkin(skin);
                ((Ixrelin.Gui.BaseSkin)this.m_ButtonSkins[1]).SetSkin(skin);
                Ixrelin.Gui.Util.SetText(this.m_Label_header, Ixrelin.Gui.Util.GetGuiText(GuiCardThumbnailList.IsBoostRevival ? "$card_info_026" : "$revival_001"), true);
                Ixrelin.Gui.Util.SetText(this.m_Label_Ok, Ixrelin.Gui.Util.GetGuiText(GuiCardThumbnailList.IsBoostRevival ? "$revival_010" : "$revival_008"), true);
            }
            this.m_Product.ShowHideLayoutControl(bIsShow, false);
        }
    }
    /// <summary>
    /// Indices passed to GetLayoutControl. The Init state reads Title.
    /// </summary>
    public enum LayoutControl
    {
        Title = 0,
        CardList = 1,
        BackButton = 2,
        OKButton = 3,
        CardSellLabel = 4,
        Max = 5,
    }
    /// <summary>
    /// The numeric values do not follow the flow order. The update switch matches on names only.
    /// </summary>
    private enum Status
    {
        Init = 0,
        InitLayout = 1,
        WaitShow = 2,
        WaitSelect = 3,
        WaitHide = 4,
        WaitLoadResource = 5,
        WaitCommand = 6,
        WaitCardPreviewBegin = 7,
        WaitCardPreviewEnd = 8,
        AskSellCard = 9,
        CheckSellRareCard = 10,
        AskSellRareCard = 11,
        CreateSellWindow = 12,
        CreateSellTask = 13,
        WaitSellTask = 14,
        AskRevivalCard = 15,
        WaitRevivalTask = 16,
        ErrorRevivalMsg = 17,
        ErrorRevivalCardOverMsg = 18,
        AskRevivalCard2 = 19,
        WaitRevivalBuyFlow = 20,
        CheckMoveCard = 21,
        AskMoveCard = 22,
        CreateMoveTask = 23,
        WaitMoveTask = 24,
        End = 25,
    }
}
