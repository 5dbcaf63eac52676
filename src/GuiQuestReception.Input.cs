/*
 * Runs the quest reception menu as a state machine held in m_Status. Each button, list and back
 * handler first checks that m_Status matches the screen it belongs to. It then swaps which layout
 * panel is shown and sets the next status, usually a WaitShow…, WaitHide…, Check… or Ask… value,
 * instead of doing the follow-up work itself. There are two paths: hosting (top, quest level,
 * quest, deck, party edit, stamina check) and searching (search, result list, stamina check, role
 * choice, join). _ProcUpdateHost polls party readiness while recruiting and sends one async
 * network command per call, tracked through m_TaskId.
 */
using System.Collections.Generic;
using UnityEngine;
using Ixrelin.Common;
using Ixrelin.Db;
using Ixrelin.Gui;
using Ixrelin.Network;
using Ixrelin.Party;
using Api = Ixrelin.Gui.Api;
using DbApi = Ixrelin.Db.Api;
using PartyApi = Ixrelin.Party.Api;

public partial class GuiQuestReception : GuiBaseMenu {
	/// <summary>
	/// True only after the menu has reached Status.End.
	/// </summary>
	public bool IsFinish {
		get {
			return m_Status == Status.End;
		}
	}
	/// <summary>
	/// Setting WaitHide after the base hide makes every handler below fail its status check, so
	/// clicks that arrive during the hide are ignored.
	/// </summary>
	protected override void OnHide() {
		base.OnHide();
		// メインメニューの戻る無効化
		Ixrelin.Gui.GuiManager.Instance.MainMenuShowHideBackButton(false);
		m_Status = Status.WaitHide;
	}
	/// <summary>
	/// Tab buttons are allowed only in the settled selection and edit states listed here.
	/// Transitional, stamina-check, recruiting and joining states fall through to false.
	/// bEnableCollision is never written.
	/// </summary>
	public override bool IsEnableTabButton(ref bool bEnableCollision) {
		switch(m_Status) {
			case Status.WaitSelectQuestLv:
			case Status.WaitSelectQuest:
			case Status.WaitSelectDeck:
			case Status.WaitSelect:
			case Status.StartBattle:
			case Status.WaitSelectSearchQuestResult: {
				return true;
			}
			case Status.WaitEditParty: {
				return true;
			}
			case Status.WaitSelectSearchQuest: {
				return true;
			}
		}
		return false;
	}
	/// <summary>
	/// Returns true to block a top-button click. Input is allowed only in WaitSelect, and only
	/// while IsAndroidBackKeyToHome() is false.
	/// </summary>
	private bool _IsUserDisable() {
		switch(m_Status) {
			case Status.WaitSelect: {
				if(Ixrelin.Gui.GuiManager.Instance.IsAndroidBackKeyToHome() == true) {
					return true;
				}
				return false;
			}
		}
		return true;
	}
	/// <summary>
	/// Products are woken before the status is set, so later steps triggered by BeginMenu find them
	/// ready.
	/// </summary>
	public void BeginMenu() {
		_WakeUpProduct();
		m_Status = Status.BeginMenu;
	}
	/// <summary>
	/// GUI input is enabled only in WaitEditParty, WaitSelectSearchQuest and End, and turned off in
	/// every other status. The earlier value is kept so the log line is written only when the flag
	/// actually flips.
	/// </summary>
	private void _UpdateInputStatus() {
		bool bBackup = UIInput.GuiEnableInput;
		switch(m_Status) {
			case Status.WaitEditParty:
			case Status.WaitSelectSearchQuest:
			case Status.End: {
				UIInput.GuiEnableInput = true;
				break;
			}
			default: {
				UIInput.GuiEnableInput = false;
				break;
			}
		}
		if(bBackup != UIInput.GuiEnableInput) {
			// As in the other log calls, the message is built only when MainLoop.IsTTY() is true;
			// otherwise an empty string is logged.
			Util.ConsoleLog((MainLoop.IsTTY() == false ? string.Empty : "GuiQuestReception._UpdateInputStatus(): select:"+ UIInput.GuiEnableInput.ToString()));
		}
	}
	/// <summary>
	/// Static so any deck list can report its selection. The list's current index is stored
	/// directly as the current card deck.
	/// </summary>
	public static void _OnChangeCurrentDeck(GuiCardDeckList list) {
		int iIndex = list.CurrentIndex;
		Util.ConsoleLog((MainLoop.IsTTY() == false ? string.Empty : "__OnChangeCurrentDeck() idx: "+ iIndex.ToString()));
		DbApi.SetCurrentCardDeck2(iIndex);
	}
	/// <summary>
	/// Does nothing unless party items need syncing. The returned task id goes into m_TaskId, which
	/// _ProcUpdateHost waits on before doing anything else.
	/// </summary>
	private void _SetWriteRoleInfo() {
		if(DbApi.IsNeedSyncPartyItem()) {
			PartyApi.SetWriteRoleInfo();
			m_TaskId = Ixrelin.App.Api.AddMainAsyncCommand(
				NetworkManager.execOriginalCommandCoordinate,
				new NetworkManager.OriginalCommandArg[] { new NetworkManager.OriginalCommandArg(NetworkManager.execPartyItem) }
				);
		}
	}
	/// <summary>
	/// Returns true only on the call where a finished party command has produced a header (phsd).
	/// Every other call returns false: while a task is pending, when a command is sent, or when the
	/// result is empty.
	/// </summary>
	private bool _ProcUpdateHost() {
		if(_IsExistTaskId(ref m_TaskId) == true) {
			return false;
		}
		if(m_bIsUpdatePartyCommand == true) {
			// PartyCommand通信完了
			m_bIsUpdatePartyCommand = false;
			// When phsd is null the flag is already cleared, so the next call goes back to the
			// polling branch and may send another command.
			if(m_ExecPartyCommandArg.phsd != null) {
				m_PartyHeaderSaveData = m_ExecPartyCommandArg.phsd;
				// レコードに流す。
				PartyApi.SetCurrentPary(m_PartyHeaderSaveData, false);
				return true;
			}
		}
		else {
			// The timer runs only while no party-command result is awaited, and it drives the
			// periodic UpdateHost below.
			m_RecruitPartyCommandTime += Api.GetDeltaTime();
			// Deck sync takes priority. Both commands are queued, but m_TaskId keeps only the
			// rebuild task's id, so the next call's wait tracks that one.
			if(PartyApi.IsReadyParty() == true && DbApi.IsNeedSyncCardDeck(false) == true) {
				// デッキカードを送信
				m_TaskId = Ixrelin.App.Api.AddMainAsyncCommand(
					NetworkManager.execCommand,
					"CardDeck"
					);
				// プレイヤーデータ作る。
				m_TaskId = Ixrelin.App.Api.AddMainAsyncCommand(
					DbPartyManager.rebulidPlayer,
					null
					);
			}
			else if(PartyApi.IsReadyParty() == true) {
				// ここで、ホストID差し替え必要か確認。
				NetworkManager.ExecPartyCommandArg arg = new NetworkManager.ExecPartyCommandArg();
				// Ready, with the deck in sync: send FixHost using the party's magic value as host
				// id. Setting m_bIsUpdatePartyCommand makes the next finished call read arg.phsd.
				// This needs m_PartyHeaderSaveData to be set.
				m_ExecPartyCommandArg = arg;
				arg.command = "FixHost";
				PartyApi.SetHostId((int)m_PartyHeaderSaveData.magic);
				m_TaskId = Ixrelin.App.Api.AddMainAsyncCommand(
					NetworkManager.execPartyCommand,
					arg
					);
				m_bIsUpdatePartyCommand = true;
			}
			else if(PartyApi.IsReadyCancelParty() == true) {
				// ここで、ホストID差し替え必要か確認。
				NetworkManager.ExecPartyCommandArg arg = new NetworkManager.ExecPartyCommandArg();
				m_ExecPartyCommandArg = arg;
				arg.command = "FixHost";
				PartyApi.SetHostId((int)m_PartyHeaderSaveData.magic);
				m_TaskId = Ixrelin.App.Api.AddMainAsyncCommand(
					NetworkManager.execPartyCommand,
					arg
					);
				m_bIsUpdatePartyCommand = true;
			}
			else if(3.0f < m_RecruitPartyCommandTime ) {
				// 再取得。
				m_RecruitPartyCommandTime = 0.0f;
				// Periodic refresh when no ready state applies. For example, with deltas of 0.5 s
				// the total reaches 3.0 on the sixth call, which is not above 3.0. On the seventh
				// call it is 3.5, so the timer resets and UpdateHost is sent.
				m_bIsUpdatePartyCommand = true;
				NetworkManager.ExecPartyCommandArg arg = new NetworkManager.ExecPartyCommandArg();
				m_ExecPartyCommandArg = arg;
				arg.command = "UpdateHost";
				PartyApi.SetHostId((int)m_PartyHeaderSaveData.magic);
				m_TaskId = Ixrelin.App.Api.AddMainAsyncCommand(
					NetworkManager.execPartyCommand,
					arg
					);
			}
		}
		return false;
	}
	
	/// <summary>
	/// Rebuilds the level list, then refills the quest list from the rebuilt entry for the selected
	/// level. If that level is no longer listed (index -1), the quest list is left as it was.
	/// </summary>
	private void _UpdateQuestList() {
		m_QuestLevelList.ReBuild(true);
		
		int index = m_QuestLevelList.GetIndexFromQuestLevel(m_SelectQuestLevel);
		if(index == -1) return;
		
		GuiQuestLvList.ItemInfo item = m_QuestLevelList.GetItemInfo(index) as GuiQuestLvList.ItemInfo;
		m_QuestList.Set(m_SelectQuestLevel, item.m_QuestList);
		m_QuestList.ReBuild(true);
		_RestoreQuestListScroll();
	}
	
	/// <summary>
	/// Scroll positions are stored per level-list index. RestrictWithinBounds and Scroll(0) clamp a
	/// stored value that no longer fits the rebuilt content.
	/// </summary>
	private void _RestoreQuestListScroll() {
		int index = m_QuestLevelList.GetIndexFromQuestLevel(m_SelectQuestLevel);
		if(index == -1) return;
		
		m_QuestList.scrollView.verticalScrollBar.value = m_QuestListScrollValues[index];
		m_QuestList.scrollView.RestrictWithinBounds(true);
		m_QuestList.scrollView.Scroll(0f);
	}
	
	/// <summary>
	/// Each case steps back exactly one screen and returns true to consume the press. Any other
	/// status falls back to the base menu.
	/// </summary>
	public override bool OnBackButtonClick() {
		switch(m_Status) {
			case Status.WaitSelectQuestLv:
				Ixrelin.Gui.GuiManager.Instance.MainMenuShowHideBackButton(false);
				m_QuestLevelProduct.ShowHideLayoutControl(false);
				m_TopProduct.ShowHideLayoutControl(true);
				m_Status = Status.WaitShowTop;
				return true;
			case Status.WaitSelectQuest:
				// Saves the scroll position before leaving, so reopening this level restores it
				// through _RestoreQuestListScroll.
				m_QuestListScrollValues[m_QuestLevelList.GetIndexFromQuestLevel(m_SelectQuestLevel)] = m_QuestList.scrollView.verticalScrollBar.value;
				Ixrelin.Gui.GuiManager.Instance.MainMenuShowHideBackButton(false);
				_UpdateQuestList();
				m_QuestLevelProduct.ShowHideLayoutControl(true);
				m_QuestProduct.ShowHideLayoutControl(false);
				m_Status = Status.WaitSelectQuestLv;
				return true;
			case Status.WaitSelectDeck:
				Ixrelin.Gui.GuiManager.Instance.MainMenuShowHideBackButton(false);
				// Goes to WaitShowSelectQuest rather than WaitSelectQuest, because the quest panel
				// has to finish showing first.
				_UpdateQuestList();
				m_QuestProduct.ShowHideLayoutControl(true);
				m_QuestDetail.m_Product.ShowHideLayoutControl(false);
				m_Status = Status.WaitShowSelectQuest;
				return true;
			case Status.WaitEditParty:
				Ixrelin.Gui.GuiManager.Instance.MainMenuShowHideBackButton(false);
				m_QuestDetail.m_Product.ShowHideLayoutControl(true);
				m_EditParty.m_Product.ShowHideLayoutControl(false);
				m_Status = Status.WaitSelectDeck;
				return true;
			case Status.WaitRecruitParty:
				m_EditParty.m_Product.ShowHideLayoutControl(true);
				m_RecruitParty.m_Product.ShowHideLayoutControl(false);
				m_Status = Status.WaitEditParty;
				return true;
			case Status.WaitSelectSearchQuest: {
				// The search conditions are saved before returning to the top screen, so the next
				// Load in __OnClickTopButton restores them.
				m_SearchQuest.Save();
				Ixrelin.Gui.GuiManager.Instance.MainMenuShowHideBackButton(false);
				m_SearchQuest.m_Product.ShowHideLayoutControl(false);
				m_TopProduct.ShowHideLayoutControl(true);
				m_Status = Status.WaitShowTop;
				return true;
			}
			case Status.WaitSelectSearchQuestResult: {
				Ixrelin.Gui.GuiManager.Instance.MainMenuShowHideBackButton(false);
				m_SearchQuest.m_Product.ShowHideLayoutControl(true);
				// The search panel's deck display is refreshed on return, since the deck may have
				// changed while viewing results.
				m_SearchQuest.UpdateDeck();
				m_SearchQuestResult.m_Product.ShowHideLayoutControl(false);
				m_Status = Status.WaitShowSelectSearchQuest;
				return true;
			}
		}
		return base.OnBackButtonClick();
	}
	/// <summary>
	/// While recruiting or joining, the Android back key opens the matching cancel or leave prompt
	/// instead of stepping back a screen.
	/// </summary>
	public override bool OnAndroidBackButtonClick () {
		switch(m_Status) {
			case Status.WaitRecruitParty: {
				__OnClickCancelRecruitParty();
				return true;
			}
			case Status.WaitSelectPartyRole:
			case Status.WaitJoinParty: {
				__OnClickCancelJoinParty();
				return true;
			}
		}
		return base.OnAndroidBackButtonClick();
	}
	/// <summary>
	/// Parameterless wrappers, one per top button, each forwarding its fixed index.
	/// </summary>
	private void __OnClickTopButton_0() {
		__OnClickTopButton(0);
	}
	private void __OnClickTopButton_1() {
		__OnClickTopButton(1);
	}
	private void __OnClickTopButton_2() {
		__OnClickTopButton(2);
	}
	/// <summary>
	/// Index 0 opens quest-level selection and index 1 opens search. The top panel is hidden before
	/// the switch for any index.
	/// </summary>
	private void __OnClickTopButton (int idx) {
		Util.ConsoleLog((MainLoop.IsTTY() == false ? string.Empty : "__OnClickTopButton() idx: "+ idx.ToString()));
		if( _IsUserDisable() == true ) {
			return;
		}
		Api.PlaySE(Constants.SoundEffectKind.system_se_cursor_01);
		m_TopProduct.ShowHideLayoutControl(false);
		switch(idx) {
			case 0: {
				m_QuestLevelProduct.ShowHideLayoutControl(true);
				m_QuestLevelList.ReBuild(true);
				m_Status = Status.WaitShowSelectQuestLv;
				break;
			}
			case 1: {
				m_SearchQuest.m_Product.ShowHideLayoutControl(true);
				m_SearchQuest.Load();
				m_Status = Status.WaitShowSelectSearchQuest;
				break;
			}
		}
	}
	
	/// <summary>
	/// Uses the level item that was clicked to set the title and fill the quest list, then restores
	/// that level's saved scroll.
	/// </summary>
	private void __OnClickQuestLvList() {
		if(m_Status != Status.WaitSelectQuestLv) return;
		
		GuiQuestLvList.ItemInfo item = m_QuestLevelList.GetClickItem() as GuiQuestLvList.ItemInfo;
		
		Util.ConsoleLog(MainLoop.IsTTY() == false ? string.Empty : "__OnClickQuestLvList() Level: " + item.m_iLevel);

		Api.PlaySE(Constants.SoundEffectKind.system_se_cursor_01);
		
		m_SelectQuestLevel = item.m_iLevel;
		Util.SetText(m_QuestListTitleLabel, Util.GetQuestLevelStr(item.m_iLevel));
		m_QuestList.Set(item.m_iLevel, item.m_QuestList);
		m_QuestList.ReBuild(true);
		_RestoreQuestListScroll();
		m_QuestLevelProduct.ShowHideLayoutControl(false);
		m_QuestProduct.ShowHideLayoutControl(true);
		
		Ixrelin.Gui.GuiManager.Instance.MainMenuShowHideBackButton(false);
		m_Status = Status.WaitShowSelectQuest;
	}
	
	private void __OnClickQuestList() {
		if(m_Status != Status.WaitSelectQuest) return;
		
		GuiQuestList.ItemInfo item = m_QuestList.GetClickItem () as GuiQuestList.ItemInfo;
		// Quests whose term is not enabled are ignored silently, with no sound and no change of
		// status.
		bool bTerm = item.m_Quest.IsEnableTerm();
		Util.ConsoleLog(MainLoop.IsTTY() == false ? string.Empty : "__OnClickQuestList()");
		if(bTerm == false) {
			return;
		}

		Api.PlaySE(Constants.SoundEffectKind.system_se_cursor_01);
			
		// Stores the scroll position now, so backing out of the detail screen returns to the same
		// place in the list.
		m_QuestListScrollValues[m_QuestLevelList.GetIndexFromQuestLevel(m_SelectQuestLevel)] = m_QuestList.scrollView.verticalScrollBar.value;
		
		m_SelectQuest = item.m_Quest;
		m_QuestDetail.Set(m_SelectQuestLevel, m_SelectQuest);
		
		m_QuestProduct.ShowHideLayoutControl(false);
		m_QuestDetail.m_Product.ShowHideLayoutControl(true);

		Ixrelin.Gui.GuiManager.Instance.MainMenuShowHideBackButton(false);
		m_Status = Status.WaitShowSelectDeck;
	}
	private void __OnChangeCurrentDeck() {
		_OnChangeCurrentDeck(m_QuestDetail.m_DeckList);
	}
	
	/// <summary>
	/// Moves from quest detail to party editing, passing along the selected level and quest.
	/// </summary>
	private void __OnClickDecideDeck() {
		if(m_Status != Status.WaitSelectDeck) return;
		
		Util.ConsoleLog(MainLoop.IsTTY() == false ? string.Empty : "__OnClickDecideDeck()");

		Api.PlaySE(Constants.SoundEffectKind.system_se_cursor_01);

		m_QuestDetail.m_Product.ShowHideLayoutControl(false);
		m_EditParty.m_Product.ShowHideLayoutControl(true);
		m_EditParty.Set(m_SelectQuestLevel, m_SelectQuest);
		Ixrelin.Gui.GuiManager.Instance.MainMenuShowHideBackButton(false);
		m_Status = Status.WaitShowEditParty;
	}
	
	/// <summary>
	/// Syncs role info before hosting. m_bIsHost marks this as the host path before the stamina
	/// check.
	/// </summary>
	private void __OnClickDecideParty() {
		if(m_Status != Status.WaitEditParty) return;
		
		Util.ConsoleLog(MainLoop.IsTTY() == false ? string.Empty : "__OnClickDecideParty()");

		Api.PlaySE(Constants.SoundEffectKind.system_se_cursor_01);

		m_EditParty.m_Product.ShowHideLayoutControl(false);
		Ixrelin.Gui.GuiManager.Instance.MainMenuShowHideBackButton(false);
		_SetWriteRoleInfo();
		m_bIsHost = true;
		// クエスト開始時のスタミナチェックを行う。
		m_Status = Status.CheckStamina;
	}
	/// <summary>
	/// If every member is ready the host command is created directly. Otherwise the player is asked
	/// to confirm starting short-handed.
	/// </summary>
	private void __OnClickStartBattle() {
		if( m_Status != Status.WaitRecruitParty ) return;
		
		Util.ConsoleLog(MainLoop.IsTTY() == false ? string.Empty : "__OnClickStartBattle()");

		if( m_PartyHeaderSaveData.IsReadyAllMember() ) {
			// 全員そろっているので、スタート
			m_Status = Status.CreateReadyHostCommand;
		}
		else {
			// 足りないけどスタート
			m_Status = Status.AskNotRecruitPartyBattleStart;
		}
	}
	
	private void __OnClickCancelRecruitParty() {
		if(m_Status != Status.WaitRecruitParty) return;
		
		Util.ConsoleLog(MainLoop.IsTTY() == false ? string.Empty : "__OnClickCancelRecruitParty()");

		m_Status = Status.WaitSelectRecruitPartyCancel;
	}
	/// <summary>
	/// The clipboard gets the party's magic value as formatted by RecruitParty.PartyIdToStr. A
	/// missing header ends the handler without changing status.
	/// </summary>
	private void __OnClickCopyPartyId() {
		if(m_Status != Status.WaitRecruitParty) return;
		if(m_PartyHeaderSaveData == null) return;
		
		string id = RecruitParty.PartyIdToStr(m_PartyHeaderSaveData.magic);
		
		Util.ConsoleLog(MainLoop.IsTTY() == false ? string.Empty : "__OnClickCopyPartyId() id: "+ id);
		
		Ixrelin.Common.Api.SetTextToClipboard(id);
		
		Util.PlayDecideSE(true);
		
		m_Status = Status.CopyPartyIdMsg;
	}
	private void __OnClickConfirmSelectDeck_0() {
		__OnClickConfirmSelectDeck(0);
	}
	private void __OnClickConfirmSelectDeck_1() {
		__OnClickConfirmSelectDeck(1);
	}
	private void __OnClickConfirmSelectDeck_2() {
		__OnClickConfirmSelectDeck(2);
	}
	/// <summary>
	/// Toggles slot editing. The first click in WaitEditParty stores the 1-based slot, so button 0
	/// gives 1 and button 2 gives 3. The next click in WaitEditPartyDeck leaves editing whatever
	/// its index and resets the slot to -1. The sound plays only if one of these states matched.
	/// </summary>
	private void __OnClickConfirmSelectDeck (int idx) {
		// index で返ってくるデッキ番号に 1 足す事で、Apiの要求するデッキ番号になります。
		idx++;
		
		Util.ConsoleLog(MainLoop.IsTTY() == false ? string.Empty : "__OnClickConfirmSelectDeck() id: "+ idx.ToString());

		switch(m_Status) {
			case Status.WaitEditParty: {
				m_EditSlotDeckIndex = idx;
				m_EditParty.EditDeckSlot(true);
				m_Status = Status.WaitEditPartyDeck;
				break;
			}
			case Status.WaitEditPartyDeck: {
				m_EditParty.EditDeckSlot(false);
				m_EditSlotDeckIndex = -1;
				m_Status = Status.WaitEditParty;
				break;
			}
			default: {
				return;
			}                                     
		}
		
		Api.PlaySE(Constants.SoundEffectKind.system_se_cursor_01);
	}
	private void __OnClickPayStamina() {
		if(m_Status != Status.WaitSelectSearchQuest) return;
		
		Util.ConsoleLog(MainLoop.IsTTY() == false ? string.Empty : "__OnClickPayStamina()");
		
		// The tab number is read from the pressed button's parent name. "Tab1" parses to 1, then
		// 0, then 1 - 0 = 1, giving SetPayStamina(false). "Tab2" gives 2, then 1, then 0, giving
		// true. If parsing fails the click is ignored.
		GameObject tabObj = UICamera.currentTouch.pressed.transform.parent.gameObject;
		int iTab = 0;
		if(int.TryParse(tabObj.name.Remove(0, "Tab".Length), out iTab)) {
			iTab--;
			iTab = 1 - iTab;
			m_SearchQuest.SetPayStamina(iTab == 0);
			Api.PlaySE(Constants.SoundEffectKind.system_se_cursor_01);
		}
	}
	/// <summary>
	/// Saves the conditions and hides the panel. WaitHideSearchQuest leads on to running the
	/// search.
	/// </summary>
	private void __OnClickSearchQuest() {
		if(m_Status != Status.WaitSelectSearchQuest) return;
		
		Util.ConsoleLog(MainLoop.IsTTY() == false ? string.Empty : "__OnClickSearchQuest()");
		
		Api.PlaySE(Constants.SoundEffectKind.system_se_cursor_01);
		
		m_SearchQuest.Save();
		m_SearchQuest.m_Product.ShowHideLayoutControl(false);
		Ixrelin.Gui.GuiManager.Instance.MainMenuShowHideBackButton(false);
		m_Status = Status.WaitHideSearchQuest;
	}
	/// <summary>
	/// Reload reuses WaitHideSearchQuest, so it repeats the same hide-then-search sequence as a
	/// fresh search.
	/// </summary>
	private void __OnClickReLoadSearchQuestResult() {
		if(m_Status != Status.WaitSelectSearchQuestResult) return;
		
		Util.ConsoleLog(MainLoop.IsTTY() == false ? string.Empty : "__OnClickReLoadSearchQuestResult()");
		
		Api.PlaySE(Constants.SoundEffectKind.system_se_cursor_01);
		
		m_SearchQuestResult.m_Product.ShowHideLayoutControl(false);
		Ixrelin.Gui.GuiManager.Instance.MainMenuShowHideBackButton(false);
		m_Status = Status.WaitHideSearchQuest;
	}
	/// <summary>
	/// Selecting a result row joins without picking a role, so m_SelectRoleSlot keeps its earlier
	/// value.
	/// </summary>
	private void __OnClickQuestResultList() {
		if(m_Status != Status.WaitSelectSearchQuestResult) return;
		
		Util.ConsoleLog(MainLoop.IsTTY() == false ? string.Empty : "__OnClickQuestResultList()");
		
		GuiQuestResultList.ItemInfo item = m_SearchQuestResult.m_QuestResultList.GetClickItem() as GuiQuestResultList.ItemInfo;
		_ToJoinFlow(item);
		
		Api.PlaySE(Constants.SoundEffectKind.system_se_cursor_01);
	}
	/// <summary>
	/// Only roles that are enabled for that party can be joined. A disabled role plays the cancel
	/// sound and leaves the state unchanged.
	/// </summary>
	private void __OnClickQuestResultRole(GuiQuestResultList.ItemInfo info, int idx) {
		if(m_Status != Status.WaitSelectSearchQuestResult) return;
		
		Util.ConsoleLog(MainLoop.IsTTY() == false ? string.Empty : "__OnClickQuestResultRole() idx: "+ idx.ToString());
		
		bool[] slotEnable = GetPartySlotEnable(info.m_PartyHeaderSaveData);
		if(slotEnable[idx]) {
			_ToJoinFlow(info);
			m_SelectRoleSlot = idx;
			Api.PlaySE(Constants.SoundEffectKind.system_se_cursor_01);
		}
		else {
			Api.PlaySE(Constants.SoundEffectKind.system_se_cancel_01);
		}
	}
	/// <summary>
	/// Records the chosen result and its party header, and looks up the quest by the header's
	/// battle_id. The join then waits on a stamina check.
	/// </summary>
	private void _ToJoinFlow(GuiQuestResultList.ItemInfo info) {
		m_SelectSearchQuestResult = info;
		m_PartyHeaderSaveData = info.m_PartyHeaderSaveData;
		m_SelectQuest = PartyApi.GetPartyQuest(info.m_PartyHeaderSaveData.battle_id);
		m_SearchQuestResult.m_Product.ShowHideLayoutControl(false);
		Ixrelin.Gui.GuiManager.Instance.MainMenuShowHideBackButton(false);
		m_Status = Status.CheckStaminaJoin;
	}
	/// <summary>
	/// Marks this player ready, updates the join panel, and waits in WaitJoinPartyReady until ready
	/// is cancelled.
	/// </summary>
	private void _ToJoinReadyFlow() {
		PartyApi.SetReadyParty();
		m_JoinParty.SetUpJoinPartyReadyGo();
		m_Status = Status.WaitJoinPartyReady;
	}
	/// <summary>
	/// When bIsPlaySE is false, the card-drag check and every sound are skipped. Slot availability
	/// comes from GetPartySlotEnable(null). A valid slot records both the slot and the current
	/// deck, then moves on to creating the join host command.
	/// </summary>
	public void _OnClickRole(int idxSlot, bool bIsPlaySE = true) {
		switch(m_Status) {
			case Status.WaitShowSelectPartyRole:
			case Status.WaitSelectPartyRole: {
				break;
			}
			default: {
				return;
			}
		}
		if(bIsPlaySE && m_JoinParty.m_DeckList.IsEnableCardDrag(-1, true) == false) {
			return;
		}
		bool[] slotEnable = GetPartySlotEnable(null);
		if(slotEnable[idxSlot]) {
			if(bIsPlaySE) {
				Api.PlaySE(Constants.SoundEffectKind.system_se_cursor_01);
			}
			m_SelectRoleSlot = idxSlot;
			m_SelectRoleDeck = DbApi.GetCurrentCardDeck2();
			m_JoinParty.SetUpWaitHostBattleStart();
			m_Status = Status.CreateJoinHostCommand;
		}
		else if(bIsPlaySE) {
			Api.PlaySE(Constants.SoundEffectKind.system_se_error_01);
		}
	}
	private void __OnClickCancelJoinParty() {
		switch(m_Status) {
			case Status.WaitSelectPartyRole:
			case Status.WaitJoinParty: {
				break;
			}
			default: {
				return;
			}
		}
		
		Util.ConsoleLog(MainLoop.IsTTY() == false ? string.Empty : "__OnClickCancelJoinParty()");
		
		Api.PlaySE(Constants.SoundEffectKind.system_se_cursor_01);
		
		// Two distinct ask states tell apart leaving before a role is chosen and leaving after
		// joining.
		m_Status = (m_Status == Status.WaitSelectPartyRole ? Status.AskLeaveParty : Status.AskLeaveParty2);
	}
	/// <summary>
	/// Toggles ready. WaitJoinParty marks ready, and WaitJoinPartyReady cancels it and returns to
	/// WaitJoinParty.
	/// </summary>
	private void __OnClickConfirmReadyJoinParty() {
		switch(m_Status) {
			case Status.WaitJoinParty: {
				_ToJoinReadyFlow();
				break;
			}
			case Status.WaitJoinPartyReady: {
				PartyApi.SetReadyCancelParty();
				m_JoinParty.SetUpWaitHostBattleStart();
				m_Status = Status.WaitJoinParty;
				break;
			}
			default: {
				return;
			}
		}
		
		Util.ConsoleLog(MainLoop.IsTTY() == false ? string.Empty : "__OnClickConfirmReadyJoinParty()");
		
		Api.PlaySE(Constants.SoundEffectKind.system_se_cursor_01);
	}
	
	public partial class QuestDetail : MonoBehaviour {
		/// <summary>
		/// m_Product is the panel the outer menu shows and hides. m_DeckList is the list whose
		/// selection __OnChangeCurrentDeck stores.
		/// </summary>
		public GuiProduct m_Product;
		public GuiCardDeckList m_DeckList;
		private UILabel m_TitleLabel;
		private UILabel m_Label_BattleNum;
		private UILabel m_Label_StaminaNum;
		private UILabel m_Label_TimeNum;
		private UILabel m_BonusLabel;
		private UILabel m_LevelLabel;
		public GameObject m_ButtonObj;
		private g_RaidBattleQuestClearLabel m_RaidBattleQuestClearLabel;
		private g_RaidBattleQuestInfoTitle m_RaidBattleQuestInfoTitle;
		/// <summary>
		/// Fixed at two entries each, allocated when the component is created.
		/// </summary>
		private UISprite[] m_NoticeIcons = new UISprite[2];
		private UILabel[] m_NoticeLabels = new UILabel[2];
		/// <summary>
		/// Serialized so this private container can be assigned in the inspector.
		/// </summary>
		[SerializeField]
		private GuiSelectBattle.BonusContainer _bonusContainer;
		public string bonusCampaignId;
	}

}
