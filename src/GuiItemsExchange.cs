/*
 * A two-level item exchange menu runs as a frame-by-frame state machine in OnUpdateProduct. Init
 * builds the item list and the detail layouts. BeginMenu syncs party item data and fills the list
 * for the active tab, and WaitShow waits for that sync and the show animation before accepting
 * clicks. Clicking an item opens the detail list of exchange options, and clicking an option goes
 * through a confirm window, a network purchase command and then a result window or an error box.
 * Button and back handlers only set m_Status, and the matching case does the work on a later
 * frame, so m_lastClickItem and m_lastClickDetailItem must be set before the states that read
 * them.
 */
using System.Collections.Generic;
using UnityEngine;
using Ixrelin.Party;
using Ixrelin.Gui;
using Ixrelin;

/// <summary>
/// メニュー処理
/// </summary>
public class GuiItemsExchange : GuiBaseMenu, GuiTouchEventComponent.IPressEvent
{
	/// <summary>ステータス</summary>
	private enum Status
	{
		/// <summary>
		/// Each member names one step of the OnUpdateProduct switch; states with no case there
		/// change only through callbacks or OnBackButtonClick.
		/// </summary>
		Init,                           /// <summary>初期化</summary>
		WaitShow,                       /// <summary>表示ループタイミング待ち</summary>
		BeginMenu,                      /// <summary>メニュー開始</summary>
		WaitSelect,                     /// <summary>選択待ち</summary>
		SelectItem,                     /// <summary>アイテム選択</summary>
		WaitHide,                       /// <summary>非表示/メニュー終了待ち</summary>
		WaitMsg,                        /// <summary>メッセージ表示待ち</summary>
		WaitDetailWindow,               /// <summary>御神薬詳細ウィンドウ表示待ち</summary>
		WaitExchange,                   /// <summary>御神薬交換のアクション待ち</summary>
		AskBuy,                         /// <summary>購入確認待ち</summary>
		WaitConfirmResult,              /// <summary>購入確認結果</summary>
		BuyDoIt,                        /// <summary>購入</summary>
		WaitBuyCommand,                 /// <summary>購入コマンド待ち</summary>
		WaitErrMsg,                     /// <summary>エラーメッセージ表示待ち</summary>
		WaitFinishMsg,                  /// <summary>購入完了結果</summary>
		WaitCloseConfirmWindow,         /// <summary>確認ウィンドウ閉じたあと</summary>
        /// <summary>
        /// Entered from GuiOnLongPress once the card detail menu accepts the card; left when its
        /// resources report loaded.
        /// </summary>
        WaitCardPreview,                /// <summary>カードの表示完了待ち</summary>
        WaitCardPreviewEnd,             /// <summary>カードの表示/非表示完了待ち</summary>
		ShowCardDetail,                 /// <summary>カードの表示中</summary>
        /// <summary>
        /// Entered by Back in WaitExchange or after a single-use item's result OK; it returns to
        /// the list only when m_PrevStatus is WaitExchange.
        /// </summary>
        BackToSelectWindow,
		/// <summary>
		/// Reached from WaitHide; it restores the main menu tab set and sleeps the product in a
		/// single frame before End.
		/// </summary>
		WaitUnLoadResource,
		End,                            /// <summary>終了</summary>
	}
	
	/// <summary>現在のステータス</summary>
	private Status m_Status = Status.Init;
	/// <summary>一覧画面プロダクト</summary>
	private GuiProduct m_MainProduct;
	/// <summary>詳細一覧画面プロダクト</summary>
	private GuiProduct m_DetailProduct;
	/// <summary>購入確認/ウィンドウ画面プロダクト</summary>
	private GuiProduct m_ConfirmWindowProduct;
	/// <summary>購入結果プロダクト</summary>
	private GuiProduct m_ResultWindowProduct;
	/// <summary>タイトルのオブジェクトを制御用</summary>
	private GameObject m_TitleLabelObj;
	/// <summary>詳細ウィンドウクラス</summary>
	private g_LayoutRaidBattleItemChange2 m_DetailWindow;
    /// <summary>下部のメッセージラベル</summary>
    private UILabel m_LabelBottom;
	/// <summary>ターゲットアイテム</summary>
	private Ixrelin.Gui.CardDisplayInfo m_TargetItemDisplayInfo;
	/// <summary>一覧</summary>
	private GuiItemsExchangeList m_ItemList;
	/// <summary>詳細一覧</summary>
	private GuiItemsExchangeDetailList m_ItemDetailList;
	/// <summary>確認ウィンドウ側ラベル制御</summary>
	private g_LayoutRaidBattleItemChangeWindow m_ConfirmWindow;
	/// <summary>購入成功ウィンドウ側ラベル制御</summary>
	private g_LayoutRaidBattleItemChangeWindow2 m_ResultWindow;
	/// <summary>タブ</summary>
	private Ixrelin.Gui.TabControl m_TabControl;
	/// <summary>購入確認ウィンドウ側の衝突</summary>
	private GuiCollisionMask m_ConfirmWindowCollisionMask;
	/// <summary>購入結果ウィンドウ側の衝突</summary>
	private GuiCollisionMask m_ResultWindowCollisionMask;
	/// <summary>カードの詳細画面</summary>
	private GuiCardDetailInfoMenu m_CardDetailInfo;
	/// <summary>カードの長押しイベント</summary>
	private EventDelegate m_OnCardLongPress;
	/// <summary>前回選択したステータス保持</summary>
	private Status m_PrevStatus = Status.WaitSelect;
	/// <summary>選択したアイテム</summary>
	private Ixrelin.Party.PartyManager.PartyItem m_BuyPartyItem;
	/// <summary>フェードのインスタンスID</summary>
	private string m_Fade = "ItemExchangeFade";
	/// <summary>最後に選択したアイテム</summary>
	private GuiItemsExchangeList.ItemInfo m_lastClickItem;
	/// <summary>詳細で最後に選択したアイテム</summary>
	private GuiItemsExchangeDetailList.ItemInfo m_lastClickDetailItem;
	/// <summary>初回表示かどうか</summary>
	private bool m_bIsFirstTime;

	/// <summary>
	/// Fetched from the GUI manager on every access; OnHide uses it to detach the long-press
	/// handler and close the window.
	/// </summary>
	private GuiSelectCardWindow selectCard { get { return Ixrelin.Gui.GuiManager.Instance.selectCard; } }
	
	/// <summary>
	/// 更新処理
	/// </summary>
	protected override void OnUpdateProduct()
	{
		base.OnUpdateProduct();
		
		// Each case does at most one step per frame, and cases that return early are simply polled
		// again on the next update.
		switch(m_Status) {
		case Status.Init:
			// Builds both layouts before any other state touches m_MainProduct, m_TabControl,
			// m_ItemList or m_DetailWindow.
			_InitLayout();
			m_Status = Status.BeginMenu;
			break;

		case Status.BeginMenu:
			// May store a new m_TaskId, which WaitShow polls before it lets the list become
			// selectable.
			_Sync();
			Ixrelin.Gui.GuiManager.Instance.mainMenu.SetActiveTabSet(false);
			m_CardDetailInfo = Ixrelin.Gui.GuiManager.Instance.cardDetail;
			// Sets both the toggle and ActiveIndex to tab 0, so the following _UpdateList loads
			// the item type for tab 0.
			m_TabControl.m_Toggles[0].value = true;
			m_TabControl.ActiveIndex = 0;
			m_MainProduct.ShowHideLayoutControl(true, false);
			m_DetailProduct.ShowHide(false);
			_UpdateList();
			// Set only here, so SetNextMenuFinish runs once per BeginMenu and not on later returns
			// to WaitShow from the detail view.
			m_bIsFirstTime = true;
			m_Status = Status.WaitShow;
			break;
		case Status.WaitShow:
			// Waits first for any pending sync task, then for the list's show loop to finish.
			if(_IsExistTaskId(ref m_TaskId)) {
				return;
			}
			if(!m_MainProduct.IsShowHideLoopLayoutControl(true)) {
				return;
			}
			if(m_bIsFirstTime) {
				Ixrelin.Gui.GuiManager.Instance.SetNextMenuFinish();
				m_bIsFirstTime = false;
			}
			m_Status = Status.WaitSelect;
			break;

		case Status.WaitHide:
			// The base class reports the hide loop started by OnHide.
			if(!IsHideLoop) {
				return;
			}
			m_Status = Status.WaitUnLoadResource;
			break;
		case Status.WaitUnLoadResource:
			Ixrelin.Gui.GuiManager.Instance.mainMenu.SetActiveTabSet(true);
			_SleepProduct();
			m_Status = Status.End;
			break;
		case Status.WaitMsg:
			// -1 means the message box is still open; any other result returns to WaitSelect.
			int msgret = Ixrelin.Gui.Util.CheckMessageBox(ref m_MsgHandle);
			if(msgret != -1) {
				m_Status = Status.WaitSelect;
			}
			break;
			
		case Status.SelectItem:
			// Reads m_lastClickItem, which __OnClickDetail set just before switching to
			// SelectItem.
			_SetTargeItemDetail();
			_ShowHideDetailWidnows(true);
			m_Status = Status.WaitDetailWindow;
			
			break;
		case Status.WaitDetailWindow:
			// Both animations must finish, with the list hidden and the detail shown, before the
			// detail window starts.
			if(!m_MainProduct.IsShowHideLoopLayoutControl(false) || !m_DetailProduct.IsShowHideLoopLayoutControl(true)) {
				return;
			}
			m_DetailWindow.Begin();
			m_ItemDetailList.UpdateInfo();
			// Recording WaitExchange here is what allows BackToSelectWindow to proceed later.
			m_PrevStatus = Status.WaitExchange;
			m_Status = Status.WaitExchange;
			break;
		case Status.WaitCloseConfirmWindow:
			// Input returns only after the fade named by m_Fade has finished, which prevents
			// clicks during the fade-out started by the cancel handler.
			if(!Ixrelin.Gui.Api.IsFadeing(this.m_Fade) ) {
				m_Status = Status.WaitExchange;
			}
			break;
		case Status.WaitExchange:
			m_DetailWindow.OnUpdate();
			break;

		case Status.AskBuy:
			// Retried every frame until the window is created and shown.
			if(_CreateConfirmWindow()) {
				m_Status = Status.WaitConfirmResult;
			}
			break;

		case Status.WaitConfirmResult:
			// The confirm window is updated each frame while its OK and Cancel callbacks decide
			// the next state.
			m_ConfirmWindow.OnUpdate();
			break;

		case Status.BuyDoIt:
			// Queues the purchase command; the following state polls its task id.
			_BuyItem();
			m_Status = Status.WaitBuyCommand;
			break;
		case Status.WaitBuyCommand:
			// Sets m_Status itself once the task is gone, to WaitFinishMsg on success or
			// WaitErrMsg on the two known failures.
			_IsBuyCommandFinished();
			break;
		case Status.WaitErrMsg:
			// Once the error box closes, the detail list becomes active again.
			if(Ixrelin.Gui.Util.CheckMessageBox(ref m_MsgHandle) != -1) {
				m_Status = Status.WaitExchange;
			}
			break;
		case Status.WaitFinishMsg:
			m_ResultWindow.OnUpdate();
			break;
		case Status.BackToSelectWindow:
			// Leaves the detail view, refreshes the list for the current tab and waits for the
			// list to show again; m_bIsFirstTime is already false, so SetNextMenuFinish is not
			// repeated.
			if(m_PrevStatus == Status.WaitExchange) {
				_ShowHideDetailWidnows(false);
				_UpdateList();
				m_Status = Status.WaitShow;
			}
			break;
		case Status.WaitCardPreview:
			// After the card detail resources load, the detail product, title and back button are
			// hidden.
			if(m_CardDetailInfo.IsLoadResource()) {
				m_Status = Status.WaitCardPreviewEnd;
				_OnSwitchCardDetail(true);
			}
			break;
		case Status.WaitCardPreviewEnd:
			// After unloading, the UI is restored and WaitDetailWindow runs Begin and UpdateInfo
			// again once both show loops settle.
			if(m_CardDetailInfo.IsUnLoadResource()) {
				_OnSwitchCardDetail(false);
				m_Status = Status.WaitDetailWindow;
			}
			break;
		}
	}
	
	/// <summary>
	/// 非表示処理
	/// </summary>
	protected override void OnHide()
	{
		base.OnHide();
		// Detaches the long-press handler from the shared card thumbnail list before closing that
		// window, then waits for the hide animation.
		selectCard.m_ThumbnailList.m_OnLongPressItem.Remove(m_OnCardLongPress);
		this.selectCard.Close();
		m_Status = Status.WaitHide;
	}

	/// <summary>
	/// メニュー終了したかどうか
	/// </summary>
	public bool IsFinish
	{
		get
		{
			// True only after WaitUnLoadResource has run, meaning the menu is hidden and its
			// product has been put to sleep.
			return m_Status == Status.End;
		}
	}

	public override bool IsEnableTabButton(ref bool bEnableCollision)
	{
		// Tab buttons are enabled only while the list accepts selection; bEnableCollision is left
		// unchanged.
		switch(m_Status) {
		case Status.WaitSelect:
			return true;
		}
		return false;
	}

	/// <summary>
	/// ユーザー選択操作そのものが抑制されているか
	/// </summary>
	/// <returns>ユーザー操作がMenu以下で禁止されていればtrue</returns>
	private bool _IsUserDisable()
	{
		// Any state other than WaitSelect, or an active Android back-to-home, blocks list
		// interaction.
		if(m_Status != Status.WaitSelect) {
			return true;
		}
		if(Ixrelin.Gui.GuiManager.Instance.IsAndroidBackKeyToHome()) {
			return true;
		}
		return false;
	}

	
	/// <summary>
	/// Menuを開始する
	/// </summary>
	public void BeginMenu()
	{
		// The product is woken first; the next update then syncs data and shows the list.
		_WakeUpProduct();
		m_Status = Status.BeginMenu;
		
	}

	/// <summary>
	/// パーティアイテム情報を取得する
	/// </summary>
	private void _Sync()
	{
		// A task is added only when the database reports that party items need syncing; otherwise
		// m_TaskId is not touched here.
		if(Ixrelin.Db.Api.IsNeedSyncPartyItem()) {
			m_TaskId = Ixrelin.App.Api.AddMainAsyncCommand(
				Ixrelin.Network.NetworkManager.execOriginalCommandCoordinate,
				new Ixrelin.Network.NetworkManager.OriginalCommandArg(
					Ixrelin.Network.NetworkManager.execPartyItem,
					null
					)
				);
		}
	}
	
	

	/// <summary>
	/// タブ切り替え
	/// </summary>
	private void __OnChangeTab()
	{
		// Tab changes are ignored outside WaitSelect, so the list is not reloaded while the detail
		// view or a dialog is active.
		if(_IsUserDisable()) {
			return;
		}

		int idx = m_TabControl.ActiveIndex;
		_UpdateList();
		// The log text is built only when MainLoop.IsTTY() is true; otherwise an empty string is
		// logged.
		Ixrelin.Gui.Util.ConsoleLog((!MainLoop.IsTTY()) ? string.Empty : "__OnChangeTab() idx:" + idx.ToString());
	}

	/// <summary>
	/// アイテムをクリック
	/// </summary>
	private void __OnClickDetail()
	{
		Ixrelin.Gui.Util.ConsoleLog((!MainLoop.IsTTY()) ? string.Empty : "__OnClickDetail");
		if(m_Status == Status.WaitSelect) {
			// Stores the clicked item and its party item; the detail view opens on the next frame
			// through SelectItem.
			GuiItemsExchangeList.ItemInfo info = m_ItemList.GetClickItem() as GuiItemsExchangeList.ItemInfo;
			m_lastClickItem = info;
			m_BuyPartyItem = info.m_PartyItem;
			m_Status = Status.SelectItem;
		}
	}

	/// <summary>
	/// 釣銭を選択する
	/// </summary>
	private void __OnClickBuy()
	{
		Ixrelin.Gui.Util.ConsoleLog((!MainLoop.IsTTY()) ? string.Empty : "__OnClickBuy");
		if(m_Status == Status.WaitExchange) {
			GuiItemsExchangeDetailList.ItemInfo detailInfo = m_ItemDetailList.GetClickItem() as GuiItemsExchangeDetailList.ItemInfo;
			m_lastClickDetailItem = detailInfo;
			// Card rewards check folder capacity first. For example, with max 100 and 98 held,
			// itemCount 3 gives 100 < 101 and shows the full message; itemCount 2 gives 100 < 100,
			// which is false, so the exchange continues.
			if(detailInfo.m_PartyItem.mailItem.isCard()) {
				if(Ixrelin.Db.Api.GetCardFolderMaxCount(false) < Ixrelin.Db.Api.GetCardFolderCount(false) + detailInfo.m_PartyItem.mailItem.itemCount) {
					// 仲間画面がいっぱい
					Ixrelin.Gui.Util.CheckMessageBox(ref m_MsgHandle , "$mb_shop_win_13" ,"$field_msg_007", GuiMessageBox.Buttons.FromText, GuiMessageBox.Skin.Default, true, null, Ixrelin.Gui.Constants.SoundEffectKind.system_se_attention_01);
					m_Status = Status.WaitErrMsg;
					return;
				}
			}
			// If the option cannot be exchanged, the click is ignored and the state stays
			// WaitExchange.
			if(detailInfo.m_ExchangeInfo.CanExchange()) {
				m_Status = Status.AskBuy;
			}
		}
	}

	/// <summary>
	/// 購入確認のOKを押した
	/// </summary>
	private void __OnClickConfirmOK()
	{
		Ixrelin.Gui.Util.ConsoleLog((!MainLoop.IsTTY()) ? string.Empty : "__OnClickConfirmOK");
		// Closes the confirm window and fades out before the purchase is queued on the next frame.
		_HideConfirmWindow();
		_ShowHideFade(false);
		m_Status = Status.BuyDoIt;
	}
	
	/// <summary>
	/// 購入確認のキャッセルを押した
	/// </summary>
	private void __OnClickConfirmCancel()
	{
		Ixrelin.Gui.Util.ConsoleLog((!MainLoop.IsTTY()) ? string.Empty : "__OnClickConfirmCancel");
		// Clears the count picked in the confirm window, because no purchase happened.
		m_lastClickDetailItem.m_ExchangeInfo.resetExchangeNum();
		_HideConfirmWindow();
		_ShowHideFade(false);
		m_Status = Status.WaitCloseConfirmWindow;
	}
	
	/// <summary>
	/// 購入成功のOKを押した
	/// </summary>
	private void __OnClickResultOK()
	{
		Ixrelin.Gui.Util.ConsoleLog((!MainLoop.IsTTY()) ? string.Empty : "__OnClickResultOK");
		// Clears the picked count after a successful purchase; the detail list was already
		// refreshed by _SuccessBuyCommand.
		m_lastClickDetailItem.m_ExchangeInfo.resetExchangeNum();
		_HideResultWindow();
		_ShowHideFade(false);
		if (m_BuyPartyItem.once) {
			// 使い捨てアイテムは一つでも御札を消費したらやり直し
			m_Status = Status.BackToSelectWindow;
		} else {
			m_Status = Status.WaitExchange;
		}
	}

	/// <summary>
	/// 釣り銭増やし
	/// </summary>
	private void __OnClickRight()
	{
		// Raises the exchange count held by the confirm window's detail info.
		m_ConfirmWindow.m_DetailInfo.__OnClickRight();
	}

	/// <summary>
	/// 釣り銭減らし
	/// </summary>
	private void __OnClickLeft()
	{
		// Lowers the exchange count held by the confirm window's detail info.
		m_ConfirmWindow.m_DetailInfo.__OnClickLeft();
	}

	public override bool OnBackButtonClick()
	{
		// Back leaves the detail view from WaitExchange and ends a card preview from
		// WaitCardPreview; every other state defers to the base menu.
		switch(m_Status) {
			case Status.WaitExchange:
				m_Status = Status.BackToSelectWindow;
				return true;
			case Status.WaitCardPreview:
				m_Status = Status.WaitCardPreviewEnd;
				return true;
			default:
				break;
		}
		return base.OnBackButtonClick();
	}
	
	/// <summary>
	/// 指が離れた
	/// </summary>
	public void GuiOnPress(bool isPressed)
	{
	}
	
	/// <summary>
	/// 長押し
	/// </summary>
	public bool GuiOnLongPress(GameObject go)
	{
		Ixrelin.Gui.Util.ConsoleLog((!MainLoop.IsTTY()) ? string.Empty : "LONGPRESS __GuiOnLongPress");

		// Long press works only in the detail view.
		if(m_Status != Status.WaitExchange) {
			return false;
		}

		// Previews the target item picked in the list, not the clicked detail row.
		GuiItemsExchangeList.ItemInfo info = m_lastClickItem;
		PartyManager.PartyItem partyItem = info.m_PartyItem;
		if(partyItem.mailItem.isCard()) {
			Ixrelin.DataSheet.ItemSheet12.ItemRecord cardItem = partyItem.mailItem.getCard();
			// The card record's short value 1 is passed as the dictionary id for the thumbnail
			// info.
			int dictinaryId = cardItem.GetValueShort1();
			GuiCardThumbnailList.ItemInfo ThumnailInfo = new GuiCardThumbnailList.ItemInfo();
			ThumnailInfo.SetDictionary(dictinaryId, false, false, false, false, false);
			
			// If the card detail menu refuses the card, false is returned and the state stays
			// WaitExchange.
			if( m_CardDetailInfo.ShowCardDetail(ThumnailInfo,false)) {
				m_Status = Status.WaitCardPreview;
				Ixrelin.Gui.Util.PlayDecideSE(true);
				return true;
			}
		}
		return false;
	}


	#region 部品制御
	
	/// <summary>
	/// 詳細ウィンドウの表示非表示制御
	/// </summary>
	/// <param name="isShowDetail"></param>
	private void _ShowHideDetailWidnows(bool isShowDetail)
	{
		// The detail window is cleared only when leaving the detail view.
		if(!isShowDetail) {
			m_DetailWindow.Clear();
		}
		m_MainProduct.ShowHideLayoutControl(!isShowDetail, false);
		m_DetailProduct.ShowHideLayoutControl(isShowDetail, false);
		// The back button is visible only while the detail view is shown.
		Ixrelin.Gui.GuiManager.Instance.MainMenuShowHideBackButton(isShowDetail);
	}
	
	/// <summary>
	/// 素材のアイテムアイコンを取得する
	/// </summary>
	private string _GetMaterialIcon(GuiItemsExchangeDetailList.ItemInfo itemInfo, int index)
	{
		// 材料がないなら隠すので、空文字を返す
		if(itemInfo.m_ExchangeInfo.exchangeMaterials[index].itemId == string.Empty) {
			// An empty itemId marks an unused material slot, which the caller hides.
			return string.Empty;
		}

		// The format pads the name with spaces on the right to at least 15 characters, so a
		// 5-character name gets 10 trailing spaces; longer names are not cut.
		const string c_FMT = "{0, -15}";
		string itemName = string.Format(c_FMT, Ixrelin.Gui.Util.GetGuiText(itemInfo.m_ExchangeInfo.exchangeMaterials[index].itemId).GetText());
		// Fills the text's placeholders with the held total first and the required count second.
		string guiTxt = string.Format(Ixrelin.Gui.Util.GetGuiText("$mb_shop_04").GetText(), itemInfo.m_ExchangeInfo.exchangeMaterials[index].itemTotal, itemInfo.m_ExchangeInfo.exchangeMaterials[index].itemRequiredNum);
		// Builds an inline sprite tag from the resident atlas and the material's image type.
		string icon = "$(#Sprite," + Ixrelin.Gui.GuiManager.AtlasResource.ResidentAtlas.ToString() + "," + Ixrelin.Db.Api.GetItemLabel(itemInfo.m_ExchangeInfo.exchangeMaterials[index].itemId).imageType + ")";
		return icon + " " + itemName + " " + guiTxt;
	}
	
	/// <summary>
	/// 購入確認ウィンドウ側のコマンドが同期しているかどうか
	/// </summary>
	/// <returns></returns>
	private bool _IsBuyCommandFinished()
	{
		// While the task exists it returns false and leaves the state unchanged, so WaitBuyCommand
		// polls again next frame.
		if(Ixrelin.Gui.Util.IsExistTaskId(ref m_TaskId)) {
			return false;
		}
		// Defaults to the success state; only the two session results below override it.
		m_Status = Status.WaitFinishMsg;
		Ixrelin.Network.NetworkManager.SessionResultType sessionResultType = Ixrelin.Network.Api.GetSessionResult();
		string key = null;
		switch(sessionResultType) {
		case Ixrelin.Network.NetworkManager.SessionResultType.SessionResultType_TERM_OUT:
			key = "$buy_item_004";
			m_Status = Status.WaitErrMsg;
			break;
		case Ixrelin.Network.NetworkManager.SessionResultType.SessionResultType_ITEM_FULL:
			key = "$buy_item_005";
			m_Status = Status.WaitErrMsg;
			break;
		}
		// Every other session result counts as success.
		if(string.IsNullOrEmpty(key)) {
			_SuccessBuyCommand();
		} else {
			// 失敗したので、リセットし、元の出せるトータルを元に戻して失敗させる
			m_lastClickDetailItem.m_ExchangeInfo.resetExchangeNum();
			// The error box opened here is polled by WaitErrMsg until it closes.
			Ixrelin.Gui.Util.CheckMessageBox(ref m_MsgHandle , "$mb_shop_win_11" , key, GuiMessageBox.Buttons.OK, GuiMessageBox.Skin.Default, true, null, Ixrelin.Gui.Constants.SoundEffectKind.system_se_window_in);
		}
		return true;
	}
	
	/// <summary>
	/// 購入のコマンドに成功した
	/// </summary>
	private void _SuccessBuyCommand()
	{
		// 更新
		_UpdateDetailList(false);
		// 購入完了画面
		_CreateResultWindow();
	}
	
	/// <summary>
	/// Fade
	/// </summary>
	/// <param name="isShow"></param>
	private void _ShowHideFade(bool isShow)
	{
		// A zero duration makes the fade change take effect immediately.
		float duration = 0.0f;
		float alpha = 0.3f;
		Color p = Color.black;
		
		if(isShow) {
			// Showing adds a fade instance under the name m_Fade with target alpha 0.3; hiding
			// changes that instance to black at alpha 0, and WaitCloseConfirmWindow polls this
			// name through IsFadeing.
			Ixrelin.Gui.Api.AddFadeInstance(
				m_Fade
				, Ixrelin.Gui.FadeManager.FadeLayer.FadeLayer_Default
				, 0.0f
				, 0.0f
				, 0.0f
				, 0.0f
				, alpha
				, duration
				, false
				, 0
				);
		} else {
			Ixrelin.Gui.Api.ChangeFadeColorAlpha(
				m_Fade
				, p
				, 0.0f
				, duration
				, true);
		}
		
		// バックボタン操作してもらうためここに置く
		Ixrelin.Gui.GuiManager.Instance.MainMenuShowHideBackButton(!isShow);
	}

	/// <summary>
	/// ショップのアイテムを購入する
	/// </summary>
	private void _BuyItem()
	{
		// Reads the clicked detail row from the list again, not from m_lastClickDetailItem.
		GuiItemsExchangeDetailList.ItemInfo detailInfo = m_ItemDetailList.GetClickItem() as GuiItemsExchangeDetailList.ItemInfo;
		// Passes the item id and chosen exchange count to the PartyShop command.
		Ixrelin.Db.Api.SetConnectPartyShopId(detailInfo.m_ExchangeInfo.itemId, detailInfo.m_ExchangeInfo.exchangeNum);
		// Queues the PartyShop command followed by the same party-item command that _Sync uses,
		// all under the one task id that WaitBuyCommand polls.
		m_TaskId = Ixrelin.App.Api.AddMainAsyncCommand(
			Ixrelin.Network.NetworkManager.execOriginalCommandCoordinate,
			new Ixrelin.Network.NetworkManager.OriginalCommandArg(
				Ixrelin.Network.NetworkManager.execCommand,
				"PartyShop"
				),
			new Ixrelin.Network.NetworkManager.OriginalCommandArg(
				Ixrelin.Network.NetworkManager.execPartyItem,
				null
				)
			);
		
	}

	
	/// <summary>
	/// ターゲットアイテムの詳細を取得する
	/// </summary>
	private void _SetTargeItemDetail()
	{
		GuiItemsExchangeList.ItemInfo info = m_lastClickItem;
		PartyManager.PartyItem partyItem = info.m_PartyItem;
		
		// The detail window is set before the list is rebuilt with its scroll reset.
		m_DetailWindow.Set(partyItem);
		_UpdateDetailList(true);
	}

	/// <summary>
	/// リストを更新する
	/// </summary>
	private void _UpdateDetailList(bool isResetScroll = true)
	{
		GuiItemsExchangeList.ItemInfo info = m_lastClickItem;
		PartyManager.PartyItem partyItem = info.m_PartyItem;

		// Exchange info is recomputed from the party item before the list is rebuilt; after a
		// purchase, isResetScroll is false, so the scroll position is kept.
		partyItem.UpdateExchangeInfo();
		m_ItemDetailList.UpdateDetailData(partyItem);
		m_ItemDetailList.ReBuild(isResetScroll);
	}

	/// <summary>
	/// リストを更新する
	/// </summary>
	private void _UpdateList()
	{
		// The tab index is cast directly to the item type, matching _InitMainLayout, which creates
		// one tab for each value of that enum.
		m_ItemList.UpdateShopData((PartyManager.PartyItemType)m_TabControl.ActiveIndex);
	}

	/// <summary>
	/// カード詳細ウィンドウを作る
	/// </summary>
	private void _CreateCardDetailWindow()
	{
		
	}
	
	/// <summary>
	/// カード画面の表示/非表示
	/// </summary>
	/// <param name="isShow"></param>
	private void _OnSwitchCardDetail(bool isShow)
	{
		// While the card detail is shown, the detail product, title and back button are hidden;
		// they return when isShow is false.
		m_CardDetailInfo.AutoFadeIn = true;
		m_DetailProduct.ShowHide(!isShow);
		
		Ixrelin.Gui.Util.SetActive(m_TitleLabelObj, !isShow);
		Ixrelin.Gui.GuiManager.Instance.MainMenuShowHideBackButton(!isShow);
	}

	#endregion

	#region UI生成
	
	/// <summary>
	/// レイアウト初期化
	/// </summary>
	private void _InitLayout()
	{
		// The main layout is built first, then the detail layout, whose root stays inactive until
		// an item is selected.
		_InitMainLayout();
		_InitDetailLayout();
	}
	
	/// <summary>
	/// メインレイアウト初期化
	/// </summary>
	private bool _InitMainLayout()
	{
		// The "UniqueName" control holds the title label and is also the object toggled during a
		// card preview.
		GameObject senterItem = GetLayoutControl("UniqueName");
		
		UILabel titleLabel = Ixrelin.Gui.Util.GetComponent<UILabel>(senterItem, "Label_Title");
		Ixrelin.Gui.Util.SetText(titleLabel, Ixrelin.Gui.Util.GetGuiText(GuiManager.Instance.GetMainMenuTitleTextId(GuiManager.Instance.menuMode)));
		m_TitleLabelObj = senterItem;
		
		GameObject obj = null;
		Ixrelin.Gui.GuiManager.Instance.CreateMainMenuBg( this, Ixrelin.Gui.GuiManager.ResourcePack.RaidBattlePack, Ixrelin.Gui.GuiManager.RaidBattleResource.g_RaidBattleItemChangeBg.ToString() );
		// 画面作成
		string menuName = Ixrelin.Gui.GuiManager.RaidBattleResource.g_LayoutRaidBattleItemChange.ToString();
		string itemName = Ixrelin.Gui.GuiManager.RaidBattleResource.g_RaidBattleItemChangeScrollItem.ToString();
		obj = CreateControl(GuiManager.ResourcePack.RaidBattlePack, menuName, "__" + menuName, new CreateControlInstanceArg(this.gameObject));
		if(!obj) {
			return false;
		}
		
		GuiProduct p = obj.GetComponent<GuiProduct>();
		// SkipShowAction is set on the list product only; the detail product animates normally.
		p.SetupShowHideLayoutControl(true, 0.25f, 0.25f);
		p.SkipShowAction = true;
		m_MainProduct = p;
		// アイテム一覧
		m_ItemList = obj.AddComponent<GuiItemsExchangeList>();
		m_ItemList.Create(Ixrelin.Gui.Api.GetResource(GuiManager.ResourcePack.RaidBattlePack, itemName));
		// The handler is bound by method name, so renaming __OnClickDetail breaks the click.
		m_ItemList.m_OnClickButton.Add(new EventDelegate(this, "__OnClickDetail"));

		// 操作説明
		obj = p.GetLayoutControl("UniqueName_01");
		Ixrelin.Gui.Util.SetText(obj.GetComponentInChildren<UILabel>(), Ixrelin.Gui.Util.GetGuiText("$mb_shop_06"));

		// 下部の長押しメッセージ
		obj = p.GetLayoutControl("UniqueName_05");
		m_LabelBottom = obj.GetComponentInChildren<UILabel>();
		Ixrelin.Gui.Util.SetText(m_LabelBottom, Ixrelin.Gui.Util.GetGuiText("$mb_shop_90"));

		// タブ
		obj = p.GetLayoutControl("Tab");
		// One tab is created for each value of PartyItemType, and the labels use keys
		// $mb_shop_tab_0 through $mb_shop_tab_{count-1}.
		int tabCount = System.Enum.GetValues(typeof(PartyManager.PartyItemType)).Length;
		m_TabControl = obj.AddComponent<Ixrelin.Gui.TabControl>();
		m_TabControl.Create(obj, tabCount, 200);

		// 文字設定
		for(int i = 0; i < tabCount; i++) {
			Ixrelin.Gui.Util.SetText(m_TabControl.m_Labels[i], Ixrelin.Gui.Util.GetGuiText("$mb_shop_tab_" + i));
		}
		// The tab change handler is bound as a delegate rather than by name.
		m_TabControl.m_OnChangeEvent.Add(new EventDelegate(__OnChangeTab));

		return true;
	}
	
	
	/// <summary>
	/// 詳細レイアウト初期化
	/// </summary>
	private bool _InitDetailLayout()
	{
		// 画面作成 ここから
		string menuName = Ixrelin.Gui.GuiManager.RaidBattleResource.g_LayoutRaidBattleItemChange2.ToString();
		string itemName = Ixrelin.Gui.GuiManager.RaidBattleResource.g_RaidBattleItemChangeScrollItem2.ToString();
		GameObject obj_ = CreateControl(GuiManager.ResourcePack.RaidBattlePack, menuName, "__" + menuName, new CreateControlInstanceArg(this.gameObject));
		if(!obj_) {
			return false;
		}
		
		m_DetailProduct = obj_.GetComponent<GuiProduct>();
		m_DetailProduct.SetupShowHideLayoutControl(true, 0.25f, 0.25f);
		
		// アイテム一覧
		m_ItemDetailList = obj_.AddComponent<GuiItemsExchangeDetailList>();
		m_ItemDetailList.Create(Ixrelin.Gui.Api.GetResource(GuiManager.ResourcePack.RaidBattlePack, itemName));
		// Detail row clicks are bound by name to __OnClickBuy.
		m_ItemDetailList.m_OnClickButton.Add(new EventDelegate(this, "__OnClickBuy"));
		
		m_DetailWindow = new g_LayoutRaidBattleItemChange2(obj_, this);
		// The detail root starts inactive and is shown later through SelectItem.
		Ixrelin.Gui.Util.SetActive(obj_, false);
		return true;
	}

	/// <summary>
	/// 購入確認ウィンドウ
	/// </summary>
	private bool _CreateConfirmWindow()
	{
		// A new window is built only when none exists or its object is gone; while a live window
		// exists it returns false and AskBuy retries on the next frame.
		if(m_ConfirmWindow == null || m_ConfirmWindow.m_Obj == null) {
			string menuName = Ixrelin.Gui.GuiManager.RaidBattleResource.g_LayoutRaidBattleItemChangeWindow.ToString();
			GameObject obj = CreateControl(GuiManager.ResourcePack.RaidBattlePack, menuName, "__" + menuName, new CreateControlInstanceArg(this.gameObject));
			if(obj == null) {
				return false;
			}
			m_ConfirmWindowProduct = obj.GetComponent<GuiProduct>();
			m_ConfirmWindowProduct.SetupShowHideLayoutControl(false, 0.25f, 0.25f);

			m_ConfirmWindow = new g_LayoutRaidBattleItemChangeWindow(obj, this.gameObject);

			// Marks the window object to be destroyed when it hides, so a later purchase builds a
			// fresh window.
			m_ConfirmWindowProduct.SetHideDestroyControl(obj.name);

			// OK and Cancel are bound by method name to this object's handlers.
			Ixrelin.Gui.Util.SetUpButton(m_ConfirmWindow.m_OKButton , this.gameObject , "__OnClickConfirmOK" ,"$mb_shop_win_02" , "Button");
			Ixrelin.Gui.Util.SetUpButtonSE(m_ConfirmWindow.m_OKButton , Ixrelin.Gui.Constants.SoundEffectKind.system_se_decision_01);
			Ixrelin.Gui.Util.SetUpButton(m_ConfirmWindow.m_CancelButton , this.gameObject , "__OnClickConfirmCancel" ,"$mb_shop_win_03" , "Button");
			Ixrelin.Gui.Util.SetUpButtonSE(m_ConfirmWindow.m_CancelButton , Ixrelin.Gui.Constants.SoundEffectKind.system_se_window_out);

			UIPanel panel = m_ConfirmWindow.m_Obj.AddComponent<UIPanel>();
			// Uses the message box panel depth so that the window draws above the menu.
			Ixrelin.Gui.Api.SetupPanelSort(m_ConfirmWindow.m_Obj, GuiManager.Instance.GetPanelDepth(Ixrelin.Gui.Constants.PanelKind.MessageBox));
		} else {
			return false;
		}
		m_ConfirmWindowProduct.ShowHideLayoutControl(true , false);
		_ShowHideFade(true);

		GuiItemsExchangeDetailList.ItemInfo info = m_lastClickDetailItem;
		m_ConfirmWindow.Set(info);

		// The collision mask is created once and then only enabled or disabled, so input below the
		// window is blocked while it is open.
		if(m_ConfirmWindowCollisionMask == null) {
			m_ConfirmWindowCollisionMask = Ixrelin.Gui.GuiManager.Instance.CreateCollisionMask(m_ConfirmWindow.m_Obj, false);
		}
		m_ConfirmWindowCollisionMask.SetEnable(true);
		Ixrelin.Gui.Api.PlaySE(Ixrelin.Gui.Constants.SoundEffectKind.system_se_window_in, false);
		return true;
		
	}
	
	/// <summary>
	/// 購入確認ウィンドウを閉じる
	/// </summary>
	private void _HideConfirmWindow()
	{
		SetHideDestroyControl(m_ConfirmWindow.m_Obj.name);
		m_ConfirmWindowCollisionMask.SetEnable(false);
	}

	/// <summary>
	/// 購入完了ウィンドウ
	/// </summary>
	private bool _CreateResultWindow()
	{
		// The result window is built only when none exists or its object is gone; otherwise the
		// existing one is shown again.
		if(m_ResultWindow == null || m_ResultWindow.m_Obj == null) {
			string menuName = Ixrelin.Gui.GuiManager.RaidBattleResource.g_LayoutRaidBattleItemChangeWindow2.ToString();
			GameObject obj = CreateControl(GuiManager.ResourcePack.RaidBattlePack, menuName, "__" + menuName, new CreateControlInstanceArg(this.gameObject));
			if(!obj) {
				return false;
			}
			
			m_ResultWindowProduct = obj.GetComponent<GuiProduct>();
			m_ResultWindowProduct.SetupShowHideLayoutControl(false, 0.25f, 0.25f);

			// Unlike the confirm window, this window gets its destroy-on-hide marking in
			// _HideResultWindow, not at creation.
			m_ResultWindow = new g_LayoutRaidBattleItemChangeWindow2(obj);
			
			Ixrelin.Gui.Util.SetUpButton(m_ResultWindow.m_OKButton , this.gameObject , "__OnClickResultOK" ,"$sys_answer_01" , "Button");
			Ixrelin.Gui.Util.SetUpButtonSE(m_ResultWindow.m_OKButton , Ixrelin.Gui.Constants.SoundEffectKind.system_se_decision_01);
			
			UIPanel panel = m_ResultWindow.m_Obj.AddComponent<UIPanel>();
			Ixrelin.Gui.Api.SetupPanelSort(m_ResultWindow.m_Obj, GuiManager.Instance.GetPanelDepth(Ixrelin.Gui.Constants.PanelKind.MessageBox));
		}
		
		m_ResultWindowProduct.ShowHideLayoutControl(true , false);
		_ShowHideFade(true);

		GuiItemsExchangeDetailList.ItemInfo info = m_lastClickDetailItem;
		if(info == null) {
			m_ResultWindow.Set(null);
		}
		m_ResultWindow.Set(info);

		if(m_ResultWindowCollisionMask == null) {
			m_ResultWindowCollisionMask = Ixrelin.Gui.GuiManager.Instance.CreateCollisionMask(m_ResultWindow.m_Obj, false);
		}
		m_ResultWindowCollisionMask.SetEnable(true);

		Ixrelin.Gui.Api.PlaySE(Ixrelin.Gui.Constants.SoundEffectKind.system_se_bonus_get, false);
		return true;
		
	}
	
	/// <summary>
	/// 購入完了ウィンドウを閉じる
	/// </summary>
	private void _HideResultWindow()
	{
		// Marks the result window for destruction on hide and re-enables input below it by
		// disabling its mask.
		SetHideDestroyControl(m_ResultWindow.m_Obj.name);
		m_ResultWindowCollisionMask.SetEnable(false);
	}

	#endregion

}
