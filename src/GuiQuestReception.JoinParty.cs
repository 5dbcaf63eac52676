/*
 * Drives the party-member view of the quest reception screen. Each SetUp method switches m_Kind,
 * locks the deck list, sets the loading indicator, sets the cancel and confirm buttons and hides
 * the role-error labels, then calls _Update(true). Set keeps the party header data and battle id
 * and fills the quest widgets. __OnChangeCurrentDeck re-checks whether the current deck fits the
 * role slot for the outer GuiQuestReception.status. The member-click handlers pass a slot index to
 * m_OnClickRole, and OnDelete releases the child widgets.
 */
using Ixrelin;
using Ixrelin.DataSheet;
using Ixrelin.Db;
using Ixrelin.Gui;
using UnityEngine;

public partial class GuiQuestReception : GuiBaseMenu
{
	public partial class JoinParty : MonoBehaviour
	{
		/// <summary>
		/// View state held in m_Kind; the SetUp methods return at once when the view is already in
		/// the requested state, so repeated calls do not repeat the setup.
		/// </summary>
		public enum Kind
		{
			SelectRole,
			WaitHostBattleStart,
			JoinPartyReadyGo,
			JoinPartyReadyCancel,
			WaitBattle,
			Max
		}

		/// <summary>
		/// Signature of m_OnClickRole; the member-click handlers pass slot 0 to 3 as idx and always
		/// pass true for bIsPlaySE.
		/// </summary>
		public delegate void OnClickRoleDelegate(int idx, bool bIsPlaySE);

		public void SetUpJoinPartyReadyCancel()
		{
			if (this.m_Kind == Kind.JoinPartyReadyCancel)
			{
				return;
			}
			this.m_Kind = Kind.JoinPartyReadyCancel;
			// Turns off dragging and arrow paging so the deck cannot be changed in this state;
			// UpdateInfo is called after the two flags are set.
			this.m_DeckList.EnableDragDeck = false;
			this.m_DeckList.EnableLeftRightArrow = false;
			this.m_DeckList.UpdateInfo();
			this.m_RaidBattleQuestCardDeckBase.SetUpSelectRole(false, null);
			Ixrelin.Gui.Util.SetText(this.m_LabelButton, Ixrelin.Gui.Util.GetGuiText("$quest_rece_045"), true);
			this.m_RaidBattleQuestPartyLoading.LoadingKind = g_RaidBattleQuestPartyLoading.Kind.WaitMemberReady;
			Ixrelin.Gui.Util.SetButtonEnable(this.m_CancelButtonObj, false);
			if (this.m_ConfirmButtonObjArray != null)
			{
				// SelectRoleSlot is one-based against the confirm button array, so slot 2 shows
				// and enables only m_ConfirmButtonObjArray[1], while EnableConfirmButtonIndex
				// receives the unshifted value 2.
				int num = GuiQuestReception.SelectRoleSlot;
				int num2 = num - 1;
				this.m_RaidBattleQuestCardDeckBase.EnableConfirmButtonIndex = num;
				for (int i = 0; i < this.m_ConfirmButtonObjArray.Length; i++)
				{
					bool flag = num2 == i;
					Ixrelin.Gui.Util.SetActive(this.m_ConfirmButtonObjArray[i], flag);
					Ixrelin.Gui.Util.SetButtonEnable(this.m_ConfirmButtonObjArray[i], flag);
					// Every confirm label gets the same text, although only the button for the
					// selected slot is active.
					Ixrelin.Gui.Util.SetText(this.m_ConfirmButtonLabelArray[i], Ixrelin.Gui.Util.GetGuiText("$quest_rece_107"), true);
				}
			}
			Ixrelin.Gui.Util.SetEnable(this.m_LabelRoleError, false);
			Ixrelin.Gui.Util.SetEnable(this.m_LabelRoleErrorTween, false);
			// Runs last, so _Update sees the new m_Kind and the button states.
			_Update(true);
		}

		public void SetUpWaitBattle()
		{
			if (this.m_Kind == Kind.WaitBattle)
			{
				return;
			}
			this.m_Kind = Kind.WaitBattle;
			this.m_DeckList.EnableDragDeck = false;
			this.m_DeckList.EnableLeftRightArrow = false;
			this.m_DeckList.UpdateInfo();
			this.m_RaidBattleQuestPartyLoading.LoadingKind = g_RaidBattleQuestPartyLoading.Kind.WaitBattle;
			Ixrelin.Gui.Util.SetButtonEnable(this.m_CancelButtonObj, false);
			// Hides every confirm button and sets EnableConfirmButtonIndex to -1, so no slot's
			// confirm stays usable while waiting for the battle.
			this._DeActiveConfirmButton();
			Ixrelin.Gui.Util.SetEnable(this.m_LabelRoleError, false);
			Ixrelin.Gui.Util.SetEnable(this.m_LabelRoleErrorTween, false);
			_Update(true);
		}

		public void Set(Ixrelin.Party.PartyHeaderSaveData phsd, bool bIsPlaySE = true)
		{
			// An incoming record with no battle id takes the last remembered one (and is changed
			// in place); a record with an id replaces the remembered value.
			if (string.IsNullOrEmpty(phsd.battle_id))
			{
				phsd.battle_id = this.m_battle_id;
			}
			else
			{
				this.m_battle_id = phsd.battle_id;
			}
			this.m_PartyHeaderSaveData = phsd;
			// The quest widgets are filled only when a battle id is known from this call or an
			// earlier one; otherwise the data is only stored.
			if (!string.IsNullOrEmpty(phsd.battle_id))
			{
				// The log text is built only on a TTY build; other builds log an empty string.
				Ixrelin.Gui.Util.ConsoleLog(!MainLoop.IsTTY() ? string.Empty : "JoinParty.Set() battle_id: " + phsd.battle_id);
				Ixrelin.Party.PartyManager.PartyQuest partyQuest = Ixrelin.Party.Api.GetPartyQuest(phsd.battle_id);
				Ixrelin.Gui.Util.SetText(this.m_Label_header, Ixrelin.Gui.Util.GetGuiText(partyQuest.title), true);
				this.m_RaidBattleQuestCardDeckBase.Set(phsd, bIsPlaySE);
				this.m_RaidBattleQuestClearLabel.Set(partyQuest);
				this.m_RaidBattleQuestInfoTitle.Set(partyQuest);
				this.m_RaidBattleQuestComment.Set(phsd.party_comment);
				_Update(true);
			}
		}

		private void _DeActiveConfirmButton()
		{
			// -1 is the no-slot value, where SetUpJoinPartyReadyCancel stores the one-based slot
			// number.
			this.m_RaidBattleQuestCardDeckBase.EnableConfirmButtonIndex = -1;
			if (this.m_ConfirmButtonObjArray != null)
			{
				for (int i = 0; i < this.m_ConfirmButtonObjArray.Length; i++)
				{
					Ixrelin.Gui.Util.SetActive(this.m_ConfirmButtonObjArray[i], false);
				}
			}
		}

		public void __OnChangeCurrentDeck()
		{
			GuiQuestReception._OnChangeCurrentDeck(this.m_DeckList);
			Status status = GuiQuestReception.status;
			bool flag = false;
			switch (status)
			{
			case Status.WaitShowSelectPartyRole:
			case Status.WaitSelectPartyRole:
			{
				this.m_RaidBattleQuestCardDeckBase.SetUpSelectRole(true, null);
				// During role selection the error shows when the party already has no free slot of
				// the deck's job-card role type.
				flag = !this.m_PartyHeaderSaveData.IsEmptyYourSlot((Ixrelin.Party.Api.PARTY_ROLE_TYPE)GuiQuestReception.DeckJobCard.GetRoleType(), GuiQuestReception.Instance.IsUsePartyId);
				Ixrelin.Gui.Util.SetText(this.m_LabelRoleError, Ixrelin.Gui.Util.GetGuiText("$quest_rece_109"), true);
				break;
			}
			case Status.WaitJoinParty:
			{
				int num = GuiQuestReception.SelectRoleSlot;
				bool[] partySlotEnable = GuiQuestReception.Instance.GetPartySlotEnable(null);
				// partySlotEnable is indexed by the one-based slot itself, while the button array
				// uses slot minus one; slot 1 reads partySlotEnable[1] and enables or disables
				// button 0.
				flag = !partySlotEnable[num];
				Ixrelin.Gui.Util.SetButtonEnable(this.m_ConfirmButtonObjArray[num - 1], partySlotEnable[num]);
				Ixrelin.Gui.Util.SetText(this.m_LabelRoleError, Ixrelin.Gui.Util.GetGuiText("$quest_rece_102"), true);
				break;
			}
			}
			// For every other status flag stays false, so the error label and its tween are
			// hidden.
			Ixrelin.Gui.Util.SetEnable(this.m_LabelRoleError, flag);
			Ixrelin.Gui.Util.SetEnable(this.m_LabelRoleErrorTween, flag);
		}

		/// <summary>
		/// Fixed handlers for the four member buttons, each passing its own index 0 to 3.
		/// </summary>
		private void __OnClickPartyMember_0()
		{
			__OnClickPartyMember(0);
		}

		private void __OnClickPartyMember_1()
		{
			__OnClickPartyMember(1);
		}

		private void __OnClickPartyMember_2()
		{
			__OnClickPartyMember(2);
		}

		private void __OnClickPartyMember_3()
		{
			__OnClickPartyMember(3);
		}

		private void __OnClickPartyMember(int idx)
		{
			Ixrelin.Gui.Util.ConsoleLog(!MainLoop.IsTTY() ? string.Empty : "__OnClickPartyMember() idx: " + idx.ToString());
			// Clicks do nothing when no callback is set.
			if (this.m_OnClickRole != null)
			{
				this.m_OnClickRole(idx, true);
			}
		}

		/// <summary>
		/// Child widgets that have their own OnDelete are torn down before their fields are
		/// cleared; the other references are simply cleared.
		/// </summary>
		public void OnDelete()
		{
			this.m_Product = null;
			this.m_CancelButtonObj = null;
			this.m_Label_header = null;
			this.m_LabelButton = null;
			this.m_DeckList = null;
			this.m_RaidBattleQuestInfoTitle.OnDelete();
			this.m_RaidBattleQuestInfoTitle = null;
			this.m_RaidBattleQuestClearLabel.OnDelete();
			this.m_RaidBattleQuestClearLabel = null;
			this.m_RaidBattleQuestComment.OnDelete();
			this.m_RaidBattleQuestComment = null;
			this.m_RaidBattleQuestCardDeckBase.OnDelete();
			this.m_RaidBattleQuestCardDeckBase = null;
			this.m_RaidBattleQuestPartyLoading.OnDelete();
			this.m_RaidBattleQuestPartyLoading = null;
			this.m_PartyHeaderSaveData = null;
			this.m_Parent = null;
			this.m_OnClickRole = null;
		}
	}

	/// <summary>
	/// Steps of the outer reception flow; JoinParty reads WaitShowSelectPartyRole,
	/// WaitSelectPartyRole and WaitJoinParty.
	/// </summary>
	public enum Status
	{
		Init,
		InitWait,
		WaitShow,
		WaitSelect,
		WaitHide,
		WaitMsg,
		WaitUnLoadResource,
		BeginMenu,
		WaitShowTop,
		WaitShowSelectQuestLv,
		WaitSelectQuestLv,
		WaitShowSelectQuest,
		WaitSelectQuest,
		WaitShowSelectDeck,
		WaitSelectDeck,
		WaitShowEditParty,
		WaitEditParty,
		WaitEditPartyDeck,
		WaitCreatePartyCommand,
		CreateHostError,
		CheckStamina,
		AskRecoverStamina,
		WaitBuyMagicStone,
		WaitRecoverStaminaCommand,
		QuestTermError,
		BackToEditParty,
		WaitShowRecruitParty,
		WaitRecruitParty,
		RecruitPartyTimeOver,
		WaitSelectRecruitPartyCancel,
		AskNotRecruitPartyBattleStart,
		WaitHideRecruitParty,
		WaitDeleteRecruitPartyCommand,
		CreateReadyHostCommand,
		WaitReadyHostCommand,
		WaitReadyBattle,
		ReadyBattleError,
		ReadyBattleIsExistMySlotError,
		WaitFinishReadyBattle,
		StartBattle,
		ReadyBattleTimeOver,
		HostIsExistMySlotError,
		RecruitPartyToEditParty,
		CopyPartyIdMsg,
		WaitShowSelectSearchQuest,
		WaitSelectSearchQuest,
		WaitHideSearchQuest,
		WaitSearchQuestCommand,
		SearchQuestResultEmpty,
		WaitShowSearchQuestResult,
		WaitSelectSearchQuestResult,
		BackToSearchQuest,
		WaitHideSearchQuestResult,
		CheckStaminaJoin,
		WaitShowSelectPartyRole,
		WaitSelectPartyRole,
		CreateJoinHostCommand,
		WaitJoinHostCommand,
		JoinPartyFullError,
		JoinPartyStartHostError,
		SelectRoleError,
		WaitJoinParty,
		WaitJoinPartyReady,
		AskLeaveParty,
		AskLeaveParty2,
		JoinPartyToSearchResult,
		WaitLeaveHostCommand,
		WaitHostReadyBattle,
		HostReadyBattleError,
		HostDestroyError,
		JoinIsExistMySlotError,
		WaitFinishHostReadyBattle,
		WaitSelectPartyQuest,
		End
	}

	private enum TopBannerKind
	{
		RecruitParty,
		SearchQuest,
		Max
	}
}
