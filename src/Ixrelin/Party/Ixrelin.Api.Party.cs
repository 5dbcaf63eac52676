/*
 * Exposes the multiplayer party layer as static calls over shared state in PartyManager.Instance
 * and DbManager.Instance: quests, the current party and command snapshot, member cards and
 * equipment, room and search settings, stamps, revival, snapshot exchange and per-slot command
 * stocks. SetCurrentPary sets current_party, my_slot and current_command together. Most queries
 * null-check current_party or current_command and fall back to fixed defaults or the player's own
 * deck data. SendSnap and SetUpSnap pack hp and mana into send_* fields, and SetUpSnapHp unpacks
 * current_command into the battle data. Commands are queued by SetCommandStock, compared with the
 * server list by GetSendCommandIndex and consumed by IsExistPartyCommand.
 */
namespace Ixrelin.Party
{
	using System;
	using System.Collections.Generic;

	/// <summary>
	/// Every member is static. Most state lives on PartyManager.Instance and DbManager.Instance. A
	/// few process-wide caches live here: current_hp, s_snap_data, commandStockBuffer, chainBonus
	/// and the two chain-count tables. Every caller therefore shares them, and a value returned
	/// from one of them can be overwritten by the next call.
	/// </summary>
	public class Api
	{
		// クエスト関連
		#region

		public static List<global::Ixrelin.Party.PartyManager.PartyItem> GetPartyItems(global::Ixrelin.Party.PartyManager.PartyItemType type)
		{
			// Pure pass-through to the manager. The list it returns is whatever the manager holds
			// for that type, with no filtering here.
			return global::Ixrelin.Party.PartyManager.Instance.GetPartyItems(type);
		}

		/// <summary>
		/// パーティクエストパックを取得
		/// </summary>
		public static global::Ixrelin.Party.PartyManager.PartyQuestPack GetPartyQuestPack()
		{
			return global::Ixrelin.Party.PartyManager.Instance.GetPartyQuestPack();
		}

		/// <summary>
		/// パーティクエスト取得
		/// </summary>
		public static global::Ixrelin.Party.PartyManager.PartyQuest GetPartyQuest(string id)
		{
			// The id is resolved to a TextSheet2 record here, and the manager only ever receives
			// the record, never the raw id string. What happens when Find returns null for an
			// unknown id depends on the manager's GetPartyQuest.
			global::Ixrelin.DataSheet.TextSheet2.TextRecord record = global::Ixrelin.DataSheet.TextSheet2.Find(id);

			return global::Ixrelin.Party.PartyManager.Instance.GetPartyQuest(record);
		}

		/// <summary>
		/// 現在進行中のパーティクエストの取得。
		/// </summary>
		/// <returns>パーティ中ではない場合は、string.Empty。</returns>
		public static string GetExecPartyQuestId()
		{
			global::Ixrelin.Db.DbManager.TemporarySaveData temporary_data = global::Ixrelin.Db.Api.GetTemporarySaveData();

			// クエストしていない。
			if (0 == temporary_data.partyQuestServerUniqueIndex)
			{
				return string.Empty;
			}

			// Linear scan over every record. The first record whose GetOrder equals the stored
			// server index wins, so with duplicate orders later records are never returned. If no
			// record matches, the method falls through to string.Empty, the same result as "not in
			// a quest". For example, a stored index of 12 returns the id of the first record with
			// order 12.
			foreach (global::Ixrelin.DataSheet.TextSheet2.TextRecord record in global::Ixrelin.DataSheet.TextSheet2.GetRecords())
			{
				if (record.GetOrder() == temporary_data.partyQuestServerUniqueIndex)
				{
					return record.GetId();
				}
			}

			return string.Empty;
		}

		#endregion


		// パーティ保存情報関連
		#region

		public static bool IsCurrentPary()
		{
			// Only checks that current_party is non-null. It says nothing about current_command,
			// which is set separately and can be null while a party exists.
			return null == global::Ixrelin.Party.PartyManager.Instance.current_party ? false : true;
		}


		// セットアップコマンド
		public static void SetCurrentPary(PartyHeaderSaveData party, bool resource = false)
		{
			// The order matters. my_slot is derived before SetCurrentParyCommond runs, because
			// that call triggers UpdateChainCommand, which goes through GetCommandStock and
			// compares each slot with my_slot to choose between the local stock and the server
			// command list.
			global::Ixrelin.Party.PartyManager.Instance.current_party = party;

			if (null != party)
			{
				global::Ixrelin.Party.PartyManager.Instance.my_slot = global::Ixrelin.Party.PartyManager.Instance.current_party.GetJoinHostSlot();
				// Installs the command snapshot by reference, not by copy, then the server
				// sequence index from that same snapshot is saved into Db. GetSnapStepType later
				// compares this saved index against current_command.sequenceIndex.
				global::Ixrelin.Party.Api.SetCurrentParyCommond(party.commandData);

				// パーティ側のシーケンスインデックスの保存
				global::Ixrelin.Db.Api.SetServerSequenceIndex(party.commandData.sequenceIndex);
			}
			else
			{
				// Clearing the party resets my_slot to -1. Callers that index with my_slot (for
				// example IsPayStamina) must not run in this state. The wrappers that take no slot
				// argument map a negative my_slot to slot 0 instead.
				global::Ixrelin.Party.PartyManager.Instance.my_slot = -1;
				global::Ixrelin.Party.PartyManager.Instance.exec_battle = false;
				global::Ixrelin.Party.Api.SetCurrentParyCommond(null);
			}

			if (resource)
			{
				// The optional reload runs after all assignments above, so InitHost and
				// RefreshResource see the new party (or the cleared state when party is null).
				global::Ixrelin.Party.PartyManager.Instance.InitHost();
				global::Ixrelin.Party.PartyManager.Instance.RefreshResource();
			}
		}

		public static void SetCurrentParyCommond(PartyCommonSaveData common)
		{
			// Replaces the command reference outright, so any holder of the old object keeps the
			// old data. The chain counts are then rebuilt from the new command.
			global::Ixrelin.Party.PartyManager.Instance.current_command = common;

			global::Ixrelin.Party.Api.UpdateChainCommand();
		}

		public static void SetCurrentParyCommondCopy(PartyCommonSaveData common)
		{
			// Unlike SetCurrentParyCommond, this keeps the existing object and copies into it,
			// allocating one only the first time. Anyone already holding current_command sees the
			// new contents. The chain counts are recomputed afterwards, as in the
			// reference-replacing variant.
			if (null == global::Ixrelin.Party.PartyManager.Instance.current_command)
			{
				global::Ixrelin.Party.PartyManager.Instance.current_command = new PartyCommonSaveData();
			}

			global::Ixrelin.Party.PartyManager.Instance.current_command.CopyFrom(common);
			global::Ixrelin.Party.Api.UpdateChainCommand();
		}

		public static void SetCurrentParyData(PartySaveData data)
		{
			// Stores the reference. Code that reads current_data (snapMagic, battle_data) will see
			// later changes made to the passed object.
			global::Ixrelin.Party.PartyManager.Instance.current_data = data;
		}

		public static void SetCurrentParyDataCopy(PartySaveData data)
		{
			// Copies into the existing current_data instead of replacing it. There is no
			// allocation step here, so SetCurrentParyData must have installed an object before
			// this is called.
			global::Ixrelin.Party.PartyManager.Instance.current_data.CopyFrom(data);
		}

		// パーティの情報に合わせてリソースを再読み込みする
		public static void RefreshResource()
		{
			global::Ixrelin.Party.PartyManager.Instance.RefreshResource();
		}

		// パーティの情報に合わせてパラメータを再セットアップする
		public static void RefresParameter()
		{
			global::Ixrelin.Party.PartyManager.Instance.RefresParameter();
		}


		// パーティの情報を持っているのか
		public static bool IsPartyStatusNone()
		{
			return global::Ixrelin.Party.PartyManager.Instance.IsPartyStatusNone();
		}

		#endregion


		// パーティの情報を取得する
		#region

		public static global::Ixrelin.Db.DbManager.JobCardInfo GetPartyJobCardInfo(int local_id)
		{
			// local_id values below npc_count are other members, mapped through party_slot_convert
			// to an index into the party's jobCardWork. Any higher local_id is the player, read
			// from the player's own card slot. For example, with npc_count 3, local ids 0–2 read
			// party data and 3 reads the player's deck.
			if (null != global::Ixrelin.Party.PartyManager.Instance.current_party)
			{
				if (local_id < global::Ixrelin.Party.PartyManager.Instance.current_party.npc_count)
				{
					int slot = global::Ixrelin.Party.PartyManager.Instance.current_party.party_slot_convert[local_id];
					return global::Ixrelin.Party.PartyManager.Instance.current_party.jobCardWork[slot];
				}
				else
				{
					// The player's own job card sits at GetCurrentCardDeck2() plus 24. The
					// equipment and role helpers below use the same offset.
					int index = global::Ixrelin.Db.Api.GetCurrentCardDeck2() + 24;

					return global::Ixrelin.Db.Api.GetJobCardInfoSlot(index);
				}
			}

			// Without a party header, party mode indexes the card slots directly by local_id.
			// Outside party mode, the slot from GetCurrentCardDeck (not GetCurrentCardDeck2) is
			// used regardless of local_id.
			if (global::Ixrelin.App.Api.IsPartyMode())
			{
				return global::Ixrelin.Db.Api.GetJobCardInfoSlot(local_id);
			}

			return global::Ixrelin.Db.Api.GetJobCardInfoSlot(global::Ixrelin.Db.Api.GetCurrentCardDeck());
		}

		public static global::Ixrelin.Db.DbManager.CardInfo[] GetPartyAbilityCardInfo(int local_id)
		{
			if (null != global::Ixrelin.Party.PartyManager.Instance.current_party)
			{
				if (local_id < global::Ixrelin.Party.PartyManager.Instance.current_party.npc_count)
				{
					// Each member has four ability cards, stored as the second dimension of
					// cardWork. They are copied into a fresh array, so the caller may modify it
					// without touching the party data.
					global::Ixrelin.Db.DbManager.CardInfo[] infos = new Db.DbManager.CardInfo[4];
					int slot = global::Ixrelin.Party.PartyManager.Instance.current_party.party_slot_convert[local_id];
					infos[0] = global::Ixrelin.Party.PartyManager.Instance.current_party.cardWork[slot, 0];
					infos[1] = global::Ixrelin.Party.PartyManager.Instance.current_party.cardWork[slot, 1];
					infos[2] = global::Ixrelin.Party.PartyManager.Instance.current_party.cardWork[slot, 2];
					infos[3] = global::Ixrelin.Party.PartyManager.Instance.current_party.cardWork[slot, 3];

					return infos;
				}

				// With a party present, the player's own entry (local_id at or above npc_count)
				// gets a fresh four-element array with default entries rather than the player's
				// deck cards.
				return new global::Ixrelin.Db.DbManager.CardInfo[4];
			}

			if (global::Ixrelin.App.Api.IsPartyMode())
			{
				return global::Ixrelin.Db.Api.GetCardInfoSlot(local_id);
			}

			return new global::Ixrelin.Db.DbManager.CardInfo[4];
		}

		public static int GetNpcCount()
		{
			if (null != global::Ixrelin.Party.PartyManager.Instance.current_party)
			{
				return global::Ixrelin.Party.PartyManager.Instance.current_party.npc_count;
			}

			// Without a party header the count defaults to 3. That matches the three NPC members
			// of PARTY_MEMBER_TYPE and the three entries of current_hp.
			return 3;
		}

		public static int[] GetPartyType()
		{
			if (null != global::Ixrelin.Party.PartyManager.Instance.current_party)
			{
				return global::Ixrelin.Party.PartyManager.Instance.current_party.party_type;
			}

			// The default values 3, 0, 1, 2 equal PARTY_MEMBER_TYPE_ME, NPC1, NPC2 and NPC3, so
			// the player comes first. The array is built anew on each call. The party's own array
			// is returned by reference, so writing into it changes the party header.
			return new int[]
			{
				3,
				0,
				1,
				2,
			};
		}

		public static bool IsActivePartyType(int type)
		{
			int[] types = global::Ixrelin.Party.Api.GetPartyType();

			// The value 4 equals PARTY_MEMBER_TYPE_EMPTY. type indexes the array returned by
			// GetPartyType, so it must be within 0–3 for the default array.
			if (4 == types[type])
			{
				return false;
			}

			return true;
		}


		public static int GetReadyPartyTime()
		{
			// Read from the resident data sheet by key, with 60 (and 90 in the cancel variant)
			// used when the key is absent. The units are whatever the sheet stores.
			return global::Ixrelin.DataSheet.Api.GetResidentInteger("MultiReadyTime", 60);
		}

		public static int GetReadyCancelPartyTime()
		{
			return global::Ixrelin.DataSheet.Api.GetResidentInteger("MultiCancelTime", 90);
		}

		public static void SetReadyParty()
		{
			global::Ixrelin.Party.PartyManager.Instance.connect_ready_ok = true;
		}

		public static bool IsReadyParty()
		{
			// Reading has a side effect. Outside party mode, the ready flag is cleared before it
			// is returned, so a flag set earlier cannot leak past the end of party mode.
			if (false == global::Ixrelin.App.Api.IsPartyMode())
			{
				global::Ixrelin.Party.PartyManager.Instance.connect_ready_ok = false;
			}

			return global::Ixrelin.Party.PartyManager.Instance.connect_ready_ok;
		}

		public static void SetReadyCancelParty()
		{
			global::Ixrelin.Party.PartyManager.Instance.connect_ready_cancel = true;
		}

		public static bool IsReadyCancelParty()
		{
			// Same clear-on-read rule as IsReadyParty, applied to the cancel flag.
			if (false == global::Ixrelin.App.Api.IsPartyMode())
			{
				global::Ixrelin.Party.PartyManager.Instance.connect_ready_cancel = false;
			}

			return global::Ixrelin.Party.PartyManager.Instance.connect_ready_cancel;
		}

		#endregion


		// カードデッキ情報
		#region
		public static int[] GetPartyDeckSlot()
		{
			if (null != global::Ixrelin.Party.PartyManager.Instance.current_party)
			{
				return global::Ixrelin.Party.PartyManager.Instance.current_party.party_deck_slot;
			}

			// Default deck list when there is no party header. The first entry is the player's own
			// deck (offset 24, as elsewhere) and the other three are the fixed slots 36, 37 and
			// 38.
			return new int[]
			{
				global::Ixrelin.Db.Api.GetCurrentCardDeck2() + 24,
				36,
				37,
				38,
			};
		}

		public static bool IsMySlot(int slot)
		{
			// Any slot index below 36 counts as the player's own. The fixed default entries 36–38
			// from GetPartyDeckSlot therefore fail this test, and the first entry passes whenever
			// GetCurrentCardDeck2() plus 24 is below 36.
			return (36 > slot) ? true : false;
		}

		public static string GetPlayerName(int slot)
		{
			if (null != global::Ixrelin.Party.PartyManager.Instance.current_party)
			{
				return global::Ixrelin.Party.PartyManager.Instance.current_party.playerName[slot];
			}

			// The literal "empty" is returned when no party header exists. slot must be within the
			// party's playerName array otherwise.
			return "empty";
		}


		public static int[] GetPartyParameterType()
		{

			if (null != global::Ixrelin.Party.PartyManager.Instance.current_party)
			{
				return global::Ixrelin.Party.PartyManager.Instance.current_party.party_parameter_type;
			}

			// Fixed defaults used without a party header, one per member position in the same
			// order as GetPartyType's default. A fresh array is built on each call.
			return new int[]
			{
				2000,
				2100,
				2200,
				2300,
			};
		}

		#endregion


		// 装備情報
		#region
		public enum PARTY_MEMBER_TYPE
		{
			/// <summary>
			/// The numeric values double as indices. Values 0–2 index current_hp and are compared
			/// against npc_count, ME is 3, and EMPTY (4) is the marker that IsActivePartyType tests
			/// for.
			/// </summary>
			PARTY_MEMBER_TYPE_NPC1 = 0,
			PARTY_MEMBER_TYPE_NPC2 = 1,
			PARTY_MEMBER_TYPE_NPC3 = 2,
			PARTY_MEMBER_TYPE_ME = 3,
			PARTY_MEMBER_TYPE_EMPTY = 4,
		};

		public static ushort GetPartyEquipmentWeapon(PARTY_MEMBER_TYPE local_id)
		{
			if (null != global::Ixrelin.Party.PartyManager.Instance.current_party)
			{
				if ((int)local_id < global::Ixrelin.Party.PartyManager.Instance.current_party.npc_count)
				{
					int slot = global::Ixrelin.Party.PartyManager.Instance.current_party.party_slot_convert[(int)local_id];
					return global::Ixrelin.Party.PartyManager.Instance.current_party.selectEquipment[slot, 0];
				}
				else
				{
					int index = global::Ixrelin.Db.Api.GetCurrentCardDeck2() + 24;
					// The player's weapon sits in _selectEquipment at deck plus 24. The same index
					// is used with and without a party header. Other members read column 0 of
					// selectEquipment through party_slot_convert.
					return global::Ixrelin.Db.DbManager.Instance._selectEquipment[index];
				}
			}

			return global::Ixrelin.Db.DbManager.Instance._selectEquipment[global::Ixrelin.Db.Api.GetCurrentCardDeck2() + 24];
		}

		public static ushort GetPartyEquipmentJob(PARTY_MEMBER_TYPE local_id)
		{
			if (null != global::Ixrelin.Party.PartyManager.Instance.current_party)
			{
				if ((int)local_id < global::Ixrelin.Party.PartyManager.Instance.current_party.npc_count)
				{
					int slot = global::Ixrelin.Party.PartyManager.Instance.current_party.party_slot_convert[(int)local_id];
					return global::Ixrelin.Party.PartyManager.Instance.current_party.selectEquipment[slot, 1];
				}
				else
				{
					// The job entry lies a further 36 places past the weapon entry. For example,
					// deck 2 reads weapon at 26 and job at 62. Other members read column 1 of
					// selectEquipment.
					int index = global::Ixrelin.Db.Api.GetCurrentCardDeck2() + 24 + 36;
					return global::Ixrelin.Db.DbManager.Instance._selectEquipment[index];
				}
			}

			return global::Ixrelin.Db.DbManager.Instance._selectEquipment[global::Ixrelin.Db.Api.GetCurrentCardDeck2() + 24 + 36];
		}

		public static bool GetJobMasterEnable(PARTY_MEMBER_TYPE local_id)
		{
			if (null != global::Ixrelin.Party.PartyManager.Instance.current_party)
			{
				if ((int)local_id < global::Ixrelin.Party.PartyManager.Instance.current_party.npc_count)
				{
					int slot = global::Ixrelin.Party.PartyManager.Instance.current_party.party_slot_convert[(int)local_id];
					// Bit 0 of equipment_flag. For the player, or with no party, the result is
					// true without any lookup, and the light and dark element checks below use the
					// same default.
					return (0 != (global::Ixrelin.Party.PartyManager.Instance.current_party.equipment_flag[slot] & (1u << 0))) ? true : false;
				}

				return true;
			}

			return true;
		}

		public static string GetWeaponFix(PARTY_MEMBER_TYPE local_id)
		{
			if (null != global::Ixrelin.Party.PartyManager.Instance.current_party)
			{
				if ((int)local_id < global::Ixrelin.Party.PartyManager.Instance.current_party.npc_count)
				{
					int slot = global::Ixrelin.Party.PartyManager.Instance.current_party.party_slot_convert[(int)local_id];
					// Bits 1, 2 and 3 map to "c", "b" and "a", tested in that order, so the lowest
					// set bit wins. For example, a flag of 0b1100 (bits 2 and 3) returns "b". The
					// player, an unflagged member, or no party yields an empty string.
					if (0 != (global::Ixrelin.Party.PartyManager.Instance.current_party.equipment_flag[slot] & (1u << 1)))
					{
						return "c";
					}
					else if (0 != (global::Ixrelin.Party.PartyManager.Instance.current_party.equipment_flag[slot] & (1u << 2)))
					{
						return "b";
					}
					else if (0 != (global::Ixrelin.Party.PartyManager.Instance.current_party.equipment_flag[slot] & (1u << 3)))
					{
						return "a";
					}

					return string.Empty;
				}

				return string.Empty;
			}

			return string.Empty;
		}

		public static bool IsWakeLightElement(PARTY_MEMBER_TYPE local_id)
		{
			if (null != global::Ixrelin.Party.PartyManager.Instance.current_party)
			{
				if ((int)local_id < global::Ixrelin.Party.PartyManager.Instance.current_party.npc_count)
				{
					int slot = global::Ixrelin.Party.PartyManager.Instance.current_party.party_slot_convert[(int)local_id];
					// Bit 4 of equipment_flag for other members. IsWakeDarkElement below reads bit
					// 5 the same way.
					return (0 != (global::Ixrelin.Party.PartyManager.Instance.current_party.equipment_flag[slot] & (1u << 4))) ? true : false;
				}

				return true;
			}

			return true;
		}

		public static bool IsWakeDarkElement(PARTY_MEMBER_TYPE local_id)
		{
			if (null != global::Ixrelin.Party.PartyManager.Instance.current_party)
			{
				if ((int)local_id < global::Ixrelin.Party.PartyManager.Instance.current_party.npc_count)
				{
					int slot = global::Ixrelin.Party.PartyManager.Instance.current_party.party_slot_convert[(int)local_id];
					return (0 != (global::Ixrelin.Party.PartyManager.Instance.current_party.equipment_flag[slot] & (1u << 5))) ? true : false;
				}

				return true;
			}

			return true;
		}

		/// <summary>
		/// Holds three values shared across the process, indexed by PARTY_MEMBER_TYPE. Only
		/// NPC1–NPC3 (0–2) are valid indices, so passing ME or EMPTY throws
		/// IndexOutOfRangeException.
		/// </summary>
		static int[] current_hp = new int[3];

		public static int GetCurrentHp(PARTY_MEMBER_TYPE type)
		{
			return current_hp[(int)type];
		}

		public static void SetCurrentHp(PARTY_MEMBER_TYPE type, int value)
		{
			current_hp[(int)type] = value;
		}
		#endregion


		// 部屋作成情報
		#region
		public static void SetWriteStampInfo()
		{
			global::Ixrelin.Party.PartyManager.Instance.write_role_info = true;
		}

		public static void SetWriteRoleInfo()
		{
			// write_role_info is a plain flag. Setting it and clearing it are separate calls, and
			// IsWriteRoleInfo only reads it.
			global::Ixrelin.Party.PartyManager.Instance.write_role_info = true;
		}

		public static void ClearWriteRoleInfo()
		{
			global::Ixrelin.Party.PartyManager.Instance.write_role_info = false;
		}

		public static bool IsWriteRoleInfo()
		{
			return global::Ixrelin.Party.PartyManager.Instance.write_role_info;
		}

		public static uint GetPartySlotIndex()
		{
			// The room slot index is kept in DbManager, not in PartyManager, so it belongs to the
			// saved data rather than to the live party.
			return global::Ixrelin.Db.DbManager.Instance.party_index;
		}

		public static void SetPartySlotIndex(uint slot)
		{
			 global::Ixrelin.Db.DbManager.Instance.party_index = slot;
		}

		public enum PARTY_ROLE_TYPE
		{
			/// <summary>
			/// The values are used as array indices in CreateHostSetup and as the selector for the
			/// stamp decks and stamp pages. Note that supporter is 2 and defender is 3.
			/// </summary>
			PARTY_ROLE_TYPE_ATTAKER = 0,
			PARTY_ROLE_TYPE_BREAKER = 1,
			PARTY_ROLE_TYPE_SUPORTOR = 2,
			PARTY_ROLE_TYPE_DEFFENDER = 3,

			PARTY_ROLE_TYPE_MAX = 4,
		}

		public enum PARTY_SLOT_TYPE
		{
			/// <summary>
			/// Every value fits in four bits (the largest is 13), which the low-nibble packing in
			/// party_role requires. IsConnectStatus compares role_type against 13, the value of
			/// PARTY_SLOT_TYPE_AI.
			/// </summary>
			PARTY_SLOT_TYPE_AUTO = 0,
			PARTY_SLOT_TYPE_0001 = 1,
			PARTY_SLOT_TYPE_0002 = 2,
			PARTY_SLOT_TYPE_0003 = 3,
			PARTY_SLOT_TYPE_0004 = 4,

			PARTY_SLOT_TYPE_MY = 10,
			PARTY_SLOT_TYPE_EMPTY = 11,
			PARTY_SLOT_TYPE_RESERVE = 12,
			PARTY_SLOT_TYPE_AI = 13,
		}


		public static PARTY_SLOT_TYPE[] GetPartyRoleTypes(int slot)
		{
			PARTY_SLOT_TYPE[] ret = new PARTY_SLOT_TYPE[4];

			// Each party_role entry packs the slot type in its low nibble and the deck in the next
			// nibble. For example, 0x3A gives type 10 (PARTY_SLOT_TYPE_MY), and GetPartyRoleDecks
			// reads deck 3 from the same value. slot selects one of the saved room settings, and
			// each has four positions.
			ret[0] = (PARTY_SLOT_TYPE)(global::Ixrelin.Db.DbManager.Instance.party_role[slot, 0] & 0x0f);
			ret[1] = (PARTY_SLOT_TYPE)(global::Ixrelin.Db.DbManager.Instance.party_role[slot, 1] & 0x0f);
			ret[2] = (PARTY_SLOT_TYPE)(global::Ixrelin.Db.DbManager.Instance.party_role[slot, 2] & 0x0f);
			ret[3] = (PARTY_SLOT_TYPE)(global::Ixrelin.Db.DbManager.Instance.party_role[slot, 3] & 0x0f);
			return ret;
		}

		public static int[] GetPartyRoleDecks(int slot)
		{
			int[] ret = new int[4];
			// Shifts down by four and masks, so only deck numbers 0–15 come back as stored.
			ret[0] = ((int)global::Ixrelin.Db.DbManager.Instance.party_role[slot, 0] >> 4) & 0x0f;
			ret[1] = ((int)global::Ixrelin.Db.DbManager.Instance.party_role[slot, 1] >> 4) & 0x0f;
			ret[2] = ((int)global::Ixrelin.Db.DbManager.Instance.party_role[slot, 2] >> 4) & 0x0f;
			ret[3] = ((int)global::Ixrelin.Db.DbManager.Instance.party_role[slot, 3] >> 4) & 0x0f;
			return ret;
		}

		public static void SetPartyRoleTypes(int slot, PARTY_SLOT_TYPE[] roles)
		{
			// Keeps bits 4–7 (the deck) and replaces the low nibble. Masking with 0xf0 also drops
			// any bits above bit 7. roles needs at least four entries.
			global::Ixrelin.Db.DbManager.Instance.party_role[slot, 0] = (global::Ixrelin.Db.DbManager.Instance.party_role[slot, 0] & 0xf0) | (uint)roles[0];
			global::Ixrelin.Db.DbManager.Instance.party_role[slot, 1] = (global::Ixrelin.Db.DbManager.Instance.party_role[slot, 1] & 0xf0) | (uint)roles[1];
			global::Ixrelin.Db.DbManager.Instance.party_role[slot, 2] = (global::Ixrelin.Db.DbManager.Instance.party_role[slot, 2] & 0xf0) | (uint)roles[2];
			global::Ixrelin.Db.DbManager.Instance.party_role[slot, 3] = (global::Ixrelin.Db.DbManager.Instance.party_role[slot, 3] & 0xf0) | (uint)roles[3];
		}

		public static void SetPartyRoleDecks(int slot, int[] roles)
		{
			// Keeps the low nibble (the type) and places the deck above it. A deck above 15 spills
			// into bits that GetPartyRoleDecks masks away.
			global::Ixrelin.Db.DbManager.Instance.party_role[slot, 0] = (global::Ixrelin.Db.DbManager.Instance.party_role[slot, 0] & 0x0f) | (uint)(roles[0] << 4);
			global::Ixrelin.Db.DbManager.Instance.party_role[slot, 1] = (global::Ixrelin.Db.DbManager.Instance.party_role[slot, 1] & 0x0f) | (uint)(roles[1] << 4);
			global::Ixrelin.Db.DbManager.Instance.party_role[slot, 2] = (global::Ixrelin.Db.DbManager.Instance.party_role[slot, 2] & 0x0f) | (uint)(roles[2] << 4);
			global::Ixrelin.Db.DbManager.Instance.party_role[slot, 3] = (global::Ixrelin.Db.DbManager.Instance.party_role[slot, 3] & 0x0f) | (uint)(roles[3] << 4);
		}


		public static uint GetPartyLevel(int slot)
		{
			// Direct array access into DbManager, with no range check. Levels are raw uints and
			// are not clamped to PARTY_ROLE_MAX_LEVEL here.
			return global::Ixrelin.Db.DbManager.Instance.party_level[slot];
		}

		public static void SetPartyLevel(int slot, uint level)
		{
			global::Ixrelin.Db.DbManager.Instance.party_level[slot] = level;
		}

		public static string GetPartyComment(int slot)
		{
			return global::Ixrelin.Db.DbManager.Instance.party_comment[slot];
		}

		public static void SetPartyComment(int slot, string comment)
		{
			global::Ixrelin.Db.DbManager.Instance.party_comment[slot] = comment;
		}


		public static ushort GetFindRangeFilter()
		{
			// The filter is narrowed to ushort on read. The level and element filters below work
			// the same way, so only the low 16 bits round-trip.
			return (ushort)global::Ixrelin.Db.DbManager.Instance.find_range_filter;
		}

		public static void SetFindRangeFilter(ushort value)
		{
			global::Ixrelin.Db.DbManager.Instance.find_range_filter = value;
		}

		public static ushort GetFindLevelFilter()
		{
			return (ushort)global::Ixrelin.Db.DbManager.Instance.find_level_filter;
		}

		public static void SetFindLevelFilter(ushort value)
		{
			global::Ixrelin.Db.DbManager.Instance.find_level_filter = value;
		}

		public static ushort GetFindLevelEnableFilter()
		{
			// 0x000f enables bits 0–3, which are PARTY_LEVEL_MASK_001 to _004. Levels 005 and 006
			// are never offered by this filter.
			return 0x000f;
		}



		public static ushort GetFindElementFilter()
		{
			return (ushort)global::Ixrelin.Db.DbManager.Instance.find_element_filter;
		}

		public static void SetFindElementFilter(ushort value)
		{
			global::Ixrelin.Db.DbManager.Instance.find_element_filter = value;
		}

		public static ushort GetFindElementEnableFilter()
		{
			// Bits 0–5 and 7 map to FIRE through DARK and NONE in PARTY_ELEMENT_MASK. SUPPORT (bit
			// 6) and FULL (bit 8) are left out.
			return 0x00bf;  // 1011 1111
		}

		public static ushort GetFindOpenElementEnableFilter()
		{
			// Builds a mask from every quest in every pack, taking column 0 of each
			// summon_attributes row. Each attribute other than None sets bit 1 shifted by its
			// numeric value. The value must be below 16 to land inside the ushort.
			ushort filter = 0x0000;
			global::Ixrelin.Party.PartyManager.PartyQuestPack pack = global::Ixrelin.Party.Api.GetPartyQuestPack();

			// 開放されているクエストに出現する属性精霊情報を取得する
			for (int i = 0; i < pack.questPacks.Length; i++)
			{
				List<global::Ixrelin.Party.PartyManager.PartyQuest> quests = pack.questPacks[i];

				for (int j = 0; j < quests.Count; j++)
				{
					for (int l = 0; l < quests[j].summon_attributes.GetLength(0); l++)
					{
						if (quests[j].summon_attributes[l, 0] != global::Ixrelin.Battle.ElementAttributeType.None)
						{
							filter |= (ushort)(1 << (int)quests[j].summon_attributes[l, 0]);
						}
					}
				}
			}

			return filter;
		}
		#endregion


		// クエスト受付情報
		#region
		public static void StartPartyBattle()
		{
			// Starts the fade first, then runs the "asExistCoopFootHold" sequence list and clears
			// the talk icon, all in the same call.
			global::Ixrelin.Gui.Api.AddFadeInstance( global::Ixrelin.Script.Resident.sc_CoopBattleStartFade,
				global::Ixrelin.Gui.FadeManager.FadeLayer.FadeLayer_3D,
				0.0f, 0.0f, 0.0f, 0.0f, 1.0f, 0.0f, false, 0);

			global::Ixrelin.Zone.ZoneFootHoldSequenceExecutor._i.ExecSequenceList( "asExistCoopFootHold" );
			global::Ixrelin.Zone.ZoneFootHoldSequenceExecutor._i.ClearTalkIcon();
		}
		#endregion


		//  クエスト情報取得
		#region
		public static bool IsClearQuest(string id)
		{
			global::Ixrelin.DataSheet.TextSheet2.TextRecord pquest = global::Ixrelin.DataSheet.TextSheet2.Find(id);
			if (null != pquest)
			{
				// The cleared-quest mask stores 32 quests per array element. For example, order 70
				// tests element 2, bit 6. An unknown id returns false.
				int index = pquest.GetOrder();
				int n0 = index / 32;
				int n1 = index % 32;

				if (0 != (global::Ixrelin.Db.DbManager.Instance._quest_mask[n0] & (1L << n1)))
				{
					return true;
				}
			}

			return false;
		}


		public static bool hasStamp(string id)
		{
			global::Ixrelin.DataSheet.RecordSheetTwo2.SheetRecordTwo pstamp = global::Ixrelin.DataSheet.RecordSheetTwo2.Find(id);
			if ( null != pstamp )
			{
				// Same 32-per-word layout as IsClearQuest, keyed by the stamp's server unique
				// index in stamp_table.
				int n0 = pstamp.GetServerUniqueIndex() / 32;
				int n1 = pstamp.GetServerUniqueIndex() % 32;

				if (0 != (global::Ixrelin.Db.DbManager.Instance.stamp_table[n0] & (1L << n1)))
				{
					return true;
				}
			}

			return false;
		}

		static int SortStampFunc(global::Ixrelin.Party.PartyManager.StampInfo a, global::Ixrelin.Party.PartyManager.StampInfo b)
		{
			if (a.sort < b.sort)
			{
				return -1;
			}
			else if (a.sort > b.sort)
			{
				return 1;
			}

			return 0;
		}

		public static List<global::Ixrelin.Party.PartyManager.StampInfo> GetStampList()
		{
			List<global::Ixrelin.Party.PartyManager.StampInfo> list = new List<global::Ixrelin.Party.PartyManager.StampInfo>();
			// Scans ids 0–999, which covers words 0–31 of stamp_table. An owned id whose
			// getStamp() returns null is skipped. Each entry gets its sort number, and its new
			// flag from the matching bit of stamp_table_new.
			for (int i = 0; i < 1000; ++i)
			{
				int n0 = i / 32;
				int n1 = i % 32;

				if (0 != (global::Ixrelin.Db.DbManager.Instance.stamp_table[n0] & (1L << n1)))
				{
					global::Ixrelin.Party.PartyManager.StampInfo stamp = new global::Ixrelin.Party.PartyManager.StampInfo();
					stamp.stampid = i;

					if (null != stamp.getStamp())
					{
						stamp.sort = stamp.getStamp().GetSortNo();
					}

					if (0 != (global::Ixrelin.Db.DbManager.Instance.stamp_table_new[n0] & (1L << n1)))
					{
						stamp.new_flag = true;
					}

					if ( null != stamp.getStamp() )
					{
						list.Add(stamp);
					}
				}
			}

			// List.Sort is not stable, so stamps with equal sort numbers may come back in any
			// order.
			list.Sort(new Comparison<global::Ixrelin.Party.PartyManager.StampInfo>(SortStampFunc));

			return list;
		}

		public static int GetNewStampCount()
		{
			int count = 0;
			// Counts ids whose bit is set in both stamp_table and stamp_table_new, over the same
			// 0–999 range as GetStampList. A new bit without ownership is not counted.
			for (int i = 0; i < 1000; ++i)
			{
				int n0 = i / 32;
				int n1 = i % 32;
				if ( 0 != (global::Ixrelin.Db.DbManager.Instance.stamp_table[n0] & (1L << n1)) )
				{
					if (0 != (global::Ixrelin.Db.DbManager.Instance.stamp_table_new[n0] & (1L << n1)))
					{
						++count;
					}
				}
			}

			return count;
		}


		// スタンプデッキ情報を取得
		public static global::Ixrelin.Party.PartyManager.StampInfo[,] GetStampDeck(PARTY_ROLE_TYPE type = PARTY_ROLE_TYPE.PARTY_ROLE_TYPE_ATTAKER)
		{
			// Picks one of four stored decks by role. Any other value, such as
			// PARTY_ROLE_TYPE_MAX, leaves deck null and the loop below throws.
			uint[,] deck = null;
			if (PARTY_ROLE_TYPE.PARTY_ROLE_TYPE_ATTAKER == type)
			{
				deck = global::Ixrelin.Db.DbManager.Instance.stamp_info;
			}
			else if (PARTY_ROLE_TYPE.PARTY_ROLE_TYPE_BREAKER == type)
			{
				deck = global::Ixrelin.Db.DbManager.Instance.stamp_info2;
			}
			else if (PARTY_ROLE_TYPE.PARTY_ROLE_TYPE_DEFFENDER == type)
			{
				deck = global::Ixrelin.Db.DbManager.Instance.stamp_info3;
			}
			else if (PARTY_ROLE_TYPE.PARTY_ROLE_TYPE_SUPORTOR == type)
			{
				deck = global::Ixrelin.Db.DbManager.Instance.stamp_info4;
			}

			global::Ixrelin.Party.PartyManager.StampInfo[,] ret = new global::Ixrelin.Party.PartyManager.StampInfo[Ixrelin.Party.Api.StampDeckMax, Ixrelin.Party.Api.StampDeckSlotMax];
			for (int i = 0; i < Ixrelin.Party.Api.StampDeckMax; ++i)
			{
				for (int j = 0; j < Ixrelin.Party.Api.StampDeckSlotMax; ++j)
				{
					int n = (int)deck[i, j];

					global::Ixrelin.Party.PartyManager.StampInfo info = new global::Ixrelin.Party.PartyManager.StampInfo();
					info.stampid = n;
					// The flat position is page times 8 plus slot. For example, page 1, slot 2
					// gives 10, and the grid holds 3 by 8, or 24, entries.
					info.deck_index = (i*Ixrelin.Party.Api.StampDeckSlotMax) + j;
					info.type = type;

					ret[i, j] = info;
				}
			}

			return ret;
		}


		// スタンプデッキの選択位置を取得します
		// ページ1 スロット1
		public static uint GetStampPage1(PARTY_ROLE_TYPE type = PARTY_ROLE_TYPE.PARTY_ROLE_TYPE_ATTAKER)
		{
			// Each role has its own page value: attacker uses stamp_page1, breaker stamp_page3,
			// defender stamp_page4 and supporter stamp_page5. Any other role returns 0 here and is
			// ignored by SetStampPage1.
			if (PARTY_ROLE_TYPE.PARTY_ROLE_TYPE_ATTAKER == type)
            {
                return global::Ixrelin.Db.DbManager.Instance.stamp_page1;
            }
			else if (PARTY_ROLE_TYPE.PARTY_ROLE_TYPE_BREAKER == type)
            {
                return global::Ixrelin.Db.DbManager.Instance.stamp_page3;
            }
            else if (PARTY_ROLE_TYPE.PARTY_ROLE_TYPE_DEFFENDER == type)
            {
                return global::Ixrelin.Db.DbManager.Instance.stamp_page4;
            }
            else if (PARTY_ROLE_TYPE.PARTY_ROLE_TYPE_SUPORTOR == type)
            {
                return global::Ixrelin.Db.DbManager.Instance.stamp_page5;
            }

			return 0;
		}


		// スタンプデッキの選択位置を設定します
		// ページ1 スロット1
		public static void SetStampPage1(uint value, PARTY_ROLE_TYPE type = PARTY_ROLE_TYPE.PARTY_ROLE_TYPE_ATTAKER)
		{
			if (PARTY_ROLE_TYPE.PARTY_ROLE_TYPE_ATTAKER == type)
			{
				global::Ixrelin.Db.DbManager.Instance.stamp_page1 = value;
			}
			else if (PARTY_ROLE_TYPE.PARTY_ROLE_TYPE_BREAKER == type)
			{
				global::Ixrelin.Db.DbManager.Instance.stamp_page3 = value;
			}
			else if (PARTY_ROLE_TYPE.PARTY_ROLE_TYPE_DEFFENDER == type)
			{
				global::Ixrelin.Db.DbManager.Instance.stamp_page4 = value;
			}
			else if (PARTY_ROLE_TYPE.PARTY_ROLE_TYPE_SUPORTOR == type)
			{
				global::Ixrelin.Db.DbManager.Instance.stamp_page5 = value;
			}
		}

		// スタンプデッキの選択位置を取得します
		// ページ2 スロット2
		public static uint GetStampPage2()
		{
			// stamp_page2 is a single value that does not depend on role.
			return global::Ixrelin.Db.DbManager.Instance.stamp_page2;
		}

		// スタンプデッキの選択位置を設定します
		// ページ2 スロット2
		public static void SetStampPage2(uint value)
		{
			global::Ixrelin.Db.DbManager.Instance.stamp_page2 = value;
		}
		#endregion


		// 部屋作成情報
		#region


		public static void CreateQuestReception()
		{
			// Hides the main menu tab set and raises a request flag. The flag stays set until
			// ClearCreateQuestReception runs. CreateItemExchange follows the same pattern with its
			// own flag.
			global::Ixrelin.Gui.GuiManager.Instance.mainMenu.SetActiveTabSet(false);
			global::Ixrelin.Party.PartyManager.Instance.create_quest_reception = true;
		}

		public static void CreateItemExchange()
		{
			global::Ixrelin.Gui.GuiManager.Instance.mainMenu.SetActiveTabSet(false);
			global::Ixrelin.Party.PartyManager.Instance.create_item_exchange = true;
		}

		public static bool IsCreateQuestReception()
		{
			return global::Ixrelin.Party.PartyManager.Instance.create_quest_reception;
		}

		public static bool IsCreateItemExchange()
		{
			return global::Ixrelin.Party.PartyManager.Instance.create_item_exchange;
		}


		public static void ClearCreateQuestReception()
		{
			global::Ixrelin.Party.PartyManager.Instance.create_quest_reception = false;
		}

		public static void ClearCreateItemExchange()
		{
			global::Ixrelin.Party.PartyManager.Instance.create_item_exchange = false;
		}


		public static void CreateHostSetup( string questid, int low_level, PARTY_SLOT_TYPE[] role_type, int[] role_deck, string comment )
		{
			// Copies role decks and role types index by index using PARTY_ROLE_TYPE values. Both
			// arrays therefore need at least four entries, ordered attacker, breaker, supporter,
			// defender.
			global::Ixrelin.Party.PartyManager.Instance.connect_quest_id = questid;
			global::Ixrelin.Party.PartyManager.Instance.connect_low_level = low_level;
			global::Ixrelin.Party.PartyManager.Instance.connect_role_deck_type[(int)PARTY_ROLE_TYPE.PARTY_ROLE_TYPE_ATTAKER] = role_deck[(int)PARTY_ROLE_TYPE.PARTY_ROLE_TYPE_ATTAKER];
			global::Ixrelin.Party.PartyManager.Instance.connect_role_deck_type[(int)PARTY_ROLE_TYPE.PARTY_ROLE_TYPE_BREAKER] = role_deck[(int)PARTY_ROLE_TYPE.PARTY_ROLE_TYPE_BREAKER];
			global::Ixrelin.Party.PartyManager.Instance.connect_role_deck_type[(int)PARTY_ROLE_TYPE.PARTY_ROLE_TYPE_DEFFENDER] = role_deck[(int)PARTY_ROLE_TYPE.PARTY_ROLE_TYPE_DEFFENDER];
			global::Ixrelin.Party.PartyManager.Instance.connect_role_deck_type[(int)PARTY_ROLE_TYPE.PARTY_ROLE_TYPE_SUPORTOR] = role_deck[(int)PARTY_ROLE_TYPE.PARTY_ROLE_TYPE_SUPORTOR];
			global::Ixrelin.Party.PartyManager.Instance.connect_role_type[(int)PARTY_ROLE_TYPE.PARTY_ROLE_TYPE_ATTAKER] = role_type[(int)PARTY_ROLE_TYPE.PARTY_ROLE_TYPE_ATTAKER];
			global::Ixrelin.Party.PartyManager.Instance.connect_role_type[(int)PARTY_ROLE_TYPE.PARTY_ROLE_TYPE_BREAKER] = role_type[(int)PARTY_ROLE_TYPE.PARTY_ROLE_TYPE_BREAKER];
			global::Ixrelin.Party.PartyManager.Instance.connect_role_type[(int)PARTY_ROLE_TYPE.PARTY_ROLE_TYPE_DEFFENDER] = role_type[(int)PARTY_ROLE_TYPE.PARTY_ROLE_TYPE_DEFFENDER];
			global::Ixrelin.Party.PartyManager.Instance.connect_role_type[(int)PARTY_ROLE_TYPE.PARTY_ROLE_TYPE_SUPORTOR] = role_type[(int)PARTY_ROLE_TYPE.PARTY_ROLE_TYPE_SUPORTOR];
			global::Ixrelin.Party.PartyManager.Instance.connect_party_comment = comment;
		}

		public static void SetHostId(int party_id)
		{
			// Choosing a specific host id also refreshes connect_my_role from the current
			// equipment.
			global::Ixrelin.Party.PartyManager.Instance.connect_party_id = party_id;

			RefreshConnectMySlot();
		}

		public static bool IsExistMySlot()
		{
			if (null != global::Ixrelin.Party.PartyManager.Instance.current_party)
			{
				// Asks the party header directly. IsHostPlayer, by contrast, uses my_slot as
				// cached by SetCurrentPary.
				return (global::Ixrelin.Party.PartyManager.Instance.current_party.GetJoinHostSlot() >= 0) ? true : false;
			}

			return false;
		}

		public static bool IsHostPlayer()
		{
			if (null != global::Ixrelin.Party.PartyManager.Instance.current_party)
			{
				// False when there is no party. Otherwise the cached my_slot must equal the
				// header's host slot.
				if (global::Ixrelin.Party.PartyManager.Instance.my_slot == global::Ixrelin.Party.PartyManager.Instance.current_party.GetHostSlot())
				{
					return true;
				}
			}

			return false;
		}

		public static bool IsPayStamina()
		{
			if (null != global::Ixrelin.Party.PartyManager.Instance.current_party)
			{
				// Indexes payStamina with my_slot. That requires my_slot to be non-negative, which
				// holds only while SetCurrentPary has installed a party.
				return global::Ixrelin.Party.PartyManager.Instance.current_party.payStamina[global::Ixrelin.Party.PartyManager.Instance.my_slot];
			}

			return false;
		}


		public static int GetNoneDeadCount()
		{
			if (null != global::Ixrelin.Party.PartyManager.Instance.current_command)
			{
				return (int)global::Ixrelin.Party.PartyManager.Instance.current_command.dead_count;
			}
			return 0;
		}

		/// <summary>
		/// ジェム獲得数のボーナス表示
		/// </summary>
		public static bool IsShowNoneDeadBonus(List<global::Ixrelin.Db.DbManager.TemporaryRewardItemCore>  rewardItems)
		{
			bool isShowBonus = false;

			// Looks for any reward item whose data-sheet record has a positive GetIntValue2 and
			// stops at the first one. A reward id with no record makes Find return null, and the
			// call then throws.
			for (int i = 0; i < rewardItems.Count; i++)
			{
				string rewardItemStringId = global::Ixrelin.Field.Api.GetItemId2DahasheetStringId(rewardItems[i].itemId);
				global::Ixrelin.DataSheet.StringRecordSheet.StringRecord pnumeratendata = global::Ixrelin.DataSheet.StringRecordSheet.Find(rewardItemStringId);
				if (pnumeratendata.GetIntValue2() > 0)
				{
					isShowBonus = true;
					break;
				}
			}

			if (isShowBonus)
			{
				// Beyond a qualifying reward, all of these must hold: party mode, a dead_count of
				// 0, and a quest record for the current battle_id with exactly four lines.
				if (global::Ixrelin.App.Api.IsPartyMode() && Ixrelin.Party.Api.GetNoneDeadCount() == 0)
				{
					string questId = global::Ixrelin.Party.Api.GetQuestName();
					if (!string.IsNullOrEmpty(questId))
					{
						global::Ixrelin.DataSheet.TextSheet2.TextRecord pPartyQuest = global::Ixrelin.DataSheet.TextSheet2.Find(questId);

						if (pPartyQuest != null && pPartyQuest.GetLineCount() == 4)
						{
							return true;
						}
					}
				}
			}
			return false;
		}

		public static void SetFindHostInfo(int level, int elem, int range)
		{
			global::Ixrelin.Party.PartyManager.Instance.connect_find_party_level = level;
			global::Ixrelin.Party.PartyManager.Instance.connect_find_party_elem = elem;
			global::Ixrelin.Party.PartyManager.Instance.connect_find_range = range;
			// Searching by filters resets connect_party_id to 0, so an earlier SetHostId choice
			// does not carry over.
			global::Ixrelin.Party.PartyManager.Instance.connect_party_id = 0;

			RefreshConnectMySlot();
		}

		public static void RefreshConnectMySlot()
		{
			global::Ixrelin.Party.PartyManager.Instance.connect_my_role = 0;

			// The role is the class code of the equipment-job record at the player's deck plus 24,
			// or 0 when there is no record.
			global::Ixrelin.DataSheet.RecordSheet9.Record et = global::Ixrelin.Db.Api.GetEquipmentJobDatasheetElemSlot(global::Ixrelin.Db.Api.GetCurrentCardDeck2() + 24);
			if (null != et)
			{
				global::Ixrelin.Party.PartyManager.Instance.connect_my_role = (int)et.GetClassCode();
			}
		}


		public static void SetFindHostInfo(int slot, bool stamina = false)
		{
			// Bit 28 carries the stamina choice alongside the slot. For example, slot 2 with
			// stamina gives 2 | 0x10000000 = 268435458. slot must stay below 1 << 28 or it
			// collides with the flag.
			global::Ixrelin.Party.PartyManager.Instance.connect_join_party_slot = slot | ((true == stamina) ? (1 << 28) : 0);

			RefreshConnectMySlot();
		}

		public static bool IsBattleReady()
		{
			return global::Ixrelin.Party.PartyManager.Instance.ready_battle;
		}

		public static void SetBattleReady(bool value)
		{
			global::Ixrelin.Party.PartyManager.Instance.ready_battle = value;
		}

		public static bool IsForceBattleStep()
		{
			return global::Ixrelin.Party.PartyManager.Instance.force_battle_step;
		}

		public static void SetForceBattleStep(bool value, PartyHeaderSaveData party = null, uint sequenceIndex = 0)
		{
			// The party and sequence index are stored together with the flag. Calling with only
			// false clears both back to null and 0.
			global::Ixrelin.Party.PartyManager.Instance.force_battle_step = value;
			global::Ixrelin.Party.PartyManager.Instance.froce_party = party;
			global::Ixrelin.Party.PartyManager.Instance.froce_sequenceIndex = sequenceIndex;
		}

		public static void SetRevicalSlot(int slot)
		{
			// Takes a random value and forces bit 0: it is cleared when a raise ticket is
			// available and set otherwise. For example, 0x17 becomes 0x16 when tickets exist. The
			// value goes to Db before the revival slot is recorded.
			uint continueIndentifier = global::Ixrelin.Common.Random.GetInstance().GetUnsignedInteger();
			if (0 < global::Ixrelin.Db.Api.getTicketCount(global::Ixrelin.Db.Api.TICKET_TYPE.TICKET_TYPE_RAISE))
			{
				// チケット使うほうとマスク
				continueIndentifier &= ~(1U << 0);
			}
			else
			{
				continueIndentifier |= (1U << 0);
			}
			global::Ixrelin.Db.Api.SetClientContinueIdentifier(continueIndentifier);
			global::Ixrelin.Party.PartyManager.Instance.connect_revival_slot = slot;
		}

		public static bool IsReserveRevival( int slot )
		{
			if ( null != global::Ixrelin.Party.PartyManager.Instance.current_command)
			{
				// 予約が入ったのでそれを即時反映
				if ( global::Ixrelin.Party.PartyManager.Instance.connect_revival_slot == slot )
				{
					return true;
				}
				// Without a matching local reservation, any positive revival entry for that slot
				// counts as reserved. ExecRevivalSlot is stricter and reacts only to 0x0008.
				if ( global::Ixrelin.Party.PartyManager.Instance.current_command.revival[ slot ] > 0 )
				{
					return true;
				}
			}

			return false;
		}

		public static bool IsReserveRevival(bool ignore_ready = false)
		{
			if ( null != global::Ixrelin.Party.PartyManager.Instance.current_command)
			{
				// 予約が入ったのでそれを即時反映
				if (!ignore_ready && (global::Ixrelin.Party.PartyManager.Instance.connect_revival_slot >= 0) )
				{
					return true;
				}
				// A server-side entry counts when bit 0x8000 is set and its low byte equals
				// my_slot. For example, 0x8002 matches my_slot 2.
				for ( int i = 0; i < 4; ++i )
				{
					if (0 != ( global::Ixrelin.Party.PartyManager.Instance.current_command.revival[ i ] & 0x00008000 ) )
					{
						if ( ((int)global::Ixrelin.Party.PartyManager.Instance.current_command.revival[ i ] & 0xff) == global::Ixrelin.Party.PartyManager.Instance.my_slot )
						{
							return true;
						}
					}
				}
			}

			return false;
		}

		public static bool IsDestroyParty()
		{
			if (null != global::Ixrelin.Party.PartyManager.Instance.current_command)
			{
				// Returns true when every snapshot hp is 0. It also returns true when there is no
				// command at all.
				for (int i = 0; i < 4; ++i)
				{
					if ( 0 < global::Ixrelin.Party.PartyManager.Instance.snap_hp[i] )
					{
						return false;
					}
				}
			}
			return true;
		}


		public static bool IsEnableRevival()
		{
			if (null != global::Ixrelin.Party.PartyManager.Instance.current_command)
			{
				// 予約が入ったのでそれを即時反映
				if ( IsReserveRevival(false) )
				{
					return false;
				}

				// Revival is offered only if no reservation is pending. At least one slot must
				// then have a non-zero accessTime, no revival entry and a snapshot hp of 0.
				for ( int i = 0; i < 4; ++i )
				{
					if ( 0 < global::Ixrelin.Party.PartyManager.Instance.current_command.accessTime[ i ] )
					{
						if ( 0 == global::Ixrelin.Party.PartyManager.Instance.current_command.revival[ i ] )
						{
							if ( 0 == global::Ixrelin.Party.PartyManager.Instance.snap_hp[ i ] )
							{
								return true;
							}
						}
					}
				}
			}

			return false;
		}

		public static bool IsEnableRevivalSlot( int slot )
		{
			if (null != global::Ixrelin.Party.PartyManager.Instance.current_command)
			{
				// Only checks the snapshot hp for the given slot. It does not consider
				// reservations or connection state.
				if (0 == global::Ixrelin.Party.PartyManager.Instance.snap_hp[ slot ] )
				{
					return true;
				}
			}

			return false;
		}

		// 行動開始のタイミングで行う
		public enum ExecRevival
		{
			ExecRevival_NONE = 0,
			ExecRevival_FULL = 1,
		}

		public static ExecRevival ExecRevivalSlot( int slot )
		{
			if (null != global::Ixrelin.Party.PartyManager.Instance.current_command)
			{
				if ( 0 != global::Ixrelin.Party.PartyManager.Instance.current_command.revival[ slot ] )
				{
					// Only the exact value 0x0008 yields FULL. Any other non-zero entry returns
					// NONE. IsNeedRevivalStep relies on this when it scans the four slots.
					if ( 0x0008 == global::Ixrelin.Party.PartyManager.Instance.current_command.revival[ slot ] )
					{
						return ExecRevival.ExecRevival_FULL;
					}
				}
			}

			return ExecRevival.ExecRevival_NONE;
		}

		public static bool IsNeedRevivalStep()
		{
			for ( int i = 0; i < 4; ++i )
			{
				if ( ExecRevival.ExecRevival_NONE != global::Ixrelin.Party.Api.ExecRevivalSlot( i ) )
				{
					return true;
				}
			}

			return false;
		}

		public static void SetStampId(uint stamp)
		{
			// Records the stamp and its creation time from server realtime. GetStampId(int) uses
			// that time to decide whether the player's own stamp is still showable.
			global::Ixrelin.Party.PartyManager.Instance.connect_stamp_id = stamp;
			global::Ixrelin.Party.PartyManager.Instance.player_stamp_create_time = global::Ixrelin.Db.Api.GetRealtimeFromServer();
			global::Ixrelin.Party.PartyManager.Instance.player_stamp_id = (int)stamp;
		}

		public static uint GetStampId()
		{
			return global::Ixrelin.Party.PartyManager.Instance.connect_stamp_id;
		}

		public static void ClearStampId()
		{
			// 0xffffffff marks "no stamp". player_stamp_id and its creation time are left as they
			// are.
			global::Ixrelin.Party.PartyManager.Instance.connect_stamp_id = 0xffffffff;
		}


		public static global::Ixrelin.Party.PartyManager.StampInfo GetStampId(int slot)
		{
			if (null != global::Ixrelin.Party.PartyManager.Instance.current_command)
			{
				// The player's own stamp is shown only while fewer than 12 units have passed since
				// SetStampId and more than 2 since it was last shown, and each creation time is
				// shown at most once. For example, created at 100, last shown at 101, now 105: 5 <
				// 12 and 4 > 2, so it is shown.
				if (slot == global::Ixrelin.Party.PartyManager.Instance.my_slot)
				{
					// 自分の場合
					ulong diff = global::Ixrelin.Db.Api.GetRealtimeFromServer() - global::Ixrelin.Party.PartyManager.Instance.player_stamp_create_time;
					ulong diff2 = global::Ixrelin.Db.Api.GetRealtimeFromServer() - global::Ixrelin.Party.PartyManager.Instance.player_stamp_do_time;
					if ((12 > diff) && (2 < diff2))
					{
						if (global::Ixrelin.Party.PartyManager.Instance.player_stamp_create_time_snap != global::Ixrelin.Party.PartyManager.Instance.player_stamp_create_time)
						{
							global::Ixrelin.Party.PartyManager.Instance.player_stamp_create_time_snap = global::Ixrelin.Party.PartyManager.Instance.player_stamp_create_time;

							// 自分の場合
							global::Ixrelin.Party.PartyManager.StampInfo info = new global::Ixrelin.Party.PartyManager.StampInfo();
							info.stampid = global::Ixrelin.Party.PartyManager.Instance.player_stamp_id;

							global::Ixrelin.Party.PartyManager.Instance.player_stamp_do_time = global::Ixrelin.Db.Api.GetRealtimeFromServer();
							return info;
						}
					}
				}
				else
				{
					// Other players use the server's stampTime with the same 12 and 2 windows,
					// keyed per slot. The subtraction is unsigned, so a stampTime later than the
					// current time gives a huge difference and fails the 12 check.
					if (0 < global::Ixrelin.Party.PartyManager.Instance.current_command.stampTime[slot])
					{
						ulong diff = global::Ixrelin.Db.Api.GetRealtimeFromServer() - global::Ixrelin.Party.PartyManager.Instance.current_command.stampTime[slot];
						ulong diff2 = global::Ixrelin.Db.Api.GetRealtimeFromServer() - global::Ixrelin.Party.PartyManager.Instance.stamp_create_time[slot];

						if ((12 > diff) && (2 < diff2))
						{
							if (global::Ixrelin.Party.PartyManager.Instance.stamp_do_time[slot] != global::Ixrelin.Party.PartyManager.Instance.current_command.stampTime[slot])
							{
								global::Ixrelin.Party.PartyManager.Instance.stamp_do_time[ slot ] = global::Ixrelin.Party.PartyManager.Instance.current_command.stampTime[slot];

								// 他人の場合
								global::Ixrelin.Party.PartyManager.StampInfo info = new global::Ixrelin.Party.PartyManager.StampInfo();
								info.stampid = (int)global::Ixrelin.Party.PartyManager.Instance.current_command.stampId[slot];

								global::Ixrelin.Party.PartyManager.Instance.stamp_create_time[slot] = global::Ixrelin.Db.Api.GetRealtimeFromServer();
								return info;
							}
						}
					}
				}
			}

			return null;
		}

		// 最後に入ったパーティIDの取得
		public static int GetSuspendPartyId()
		{
			return global::Ixrelin.Party.PartyManager.Instance.restart_party_id;
		}

		public static void ClearSuspendPartyId()
		{
			// Clearing writes 0. GetSuspendPartyId then returns 0 until the manager stores another
			// id.
			global::Ixrelin.Party.PartyManager.Instance.restart_party_id = 0;
		}

		#endregion


		// 戦闘情報
		#region
		public static bool IsLoseHost()
		{
			if ( null != global::Ixrelin.Party.PartyManager.Instance.current_command)
			{
				return global::Ixrelin.Party.PartyManager.Instance.current_command.IsLoseHost();
			}

			return false;
		}

		// 最後のターンを行ったプレイヤー
		public static int GetBattleStep()
		{
			if (null != global::Ixrelin.Party.PartyManager.Instance.current_command)
			{
				// Returns the battle step captured by SetUpSnap, not the live
				// current_command.battleStep. It is 0 when there is no command.
				return (int)global::Ixrelin.Party.PartyManager.Instance.snap_battleStep;
			}

			return 0;
		}

		// パーティクエストクエスト名
		public static string GetQuestName()
		{
			if ( null != global::Ixrelin.Party.PartyManager.Instance.current_party)
			{
				// battle_id serves as the quest id. IsShowNoneDeadBonus looks it up in TextSheet2.
				return global::Ixrelin.Party.PartyManager.Instance.current_party.battle_id;
			}

			return string.Empty;
		}

		public static uint GetBaseBattleTime()
		{
			if (null != global::Ixrelin.Party.PartyManager.Instance.current_party)
			{
				return global::Ixrelin.Party.PartyManager.Instance.current_party.battleTime;
			}

			// 30 * 60 = 1800 by default. The minute variant divides battleTime by 60 with integer
			// division, so 1799 gives 29.
			return (30 * 60);
		}

		public static uint GetBaseBattleTimeMinitue()
		{
			if (null != global::Ixrelin.Party.PartyManager.Instance.current_party)
			{
				return (global::Ixrelin.Party.PartyManager.Instance.current_party.battleTime / 60);
			}

			return 30;
		}

		// 戦闘時間の計測開始時間
		public static ulong GetBeginBattleTime()
		{
			if (null != global::Ixrelin.Party.PartyManager.Instance.current_command)
			{
				return global::Ixrelin.Party.PartyManager.Instance.current_command.startTime;
			}

			return 0;
		}


		public static uint GetBaseLimitTime()
		{
			if (null != global::Ixrelin.Party.PartyManager.Instance.current_command)
			{
				return global::Ixrelin.Party.PartyManager.Instance.current_command.turnLimitTime;
			}

			return 20;
		}

		public static ulong GetBeginLimitTime()
		{
			// Returns turnTime only when a command exists, turnTime is non-zero and turnMagic's
			// top byte is not 0xff. Otherwise it returns 0.
			if ( ( null != global::Ixrelin.Party.PartyManager.Instance.current_command )
				&& ( 0 != global::Ixrelin.Party.PartyManager.Instance.current_command.turnTime )
				&& ( 0xff000000 != ( global::Ixrelin.Party.PartyManager.Instance.current_command.turnMagic & 0xff000000 ) ) )
			{
				return global::Ixrelin.Party.PartyManager.Instance.current_command.turnTime;
			}

			return 0;
		}

		// 全滅時のゲームオーバー制限時間
		public static uint GetBaseDeadTime()
		{
			if ( null != global::Ixrelin.Party.PartyManager.Instance.current_command)
			{
				// Uses the command's deadLimitTime when a command exists and 300 otherwise.
				// GetDeadLimitTime below reads the start time per slot.
				return global::Ixrelin.Party.PartyManager.Instance.current_command.deadLimitTime;
			}

			return 300;
		}

		// 全滅時のゲームオーバー制限開始時間
		public static ulong GetDeadLimitTime(int slot)
		{
			if ( null != global::Ixrelin.Party.PartyManager.Instance.current_command)
			{
				return global::Ixrelin.Party.PartyManager.Instance.current_command.deadTime[slot];
			}

			return 0;
		}

		// 退席カウンター確認
		public static bool IsExitPlayer()
		{
			if (null != global::Ixrelin.Party.PartyManager.Instance.current_command)
			{
				// Returns true when the player's own slot reports EXIT, which happens when its
				// accessTime is 0 or its exit flag is set.
				if (global::Ixrelin.Party.Api.IsConnectStatus(global::Ixrelin.Party.PartyManager.Instance.my_slot) == global::Ixrelin.Party.Api.ConnectStatus.ConnectStatus_EXIT)
				{
					return true;
				}
			}

			return false;
		}

		// 自動操作対象確認

		public static bool IsAutoAiStatus(int slot)
		{
			// Only applies while IsNeedSendSnap (with its default once=true) reports true. The
			// player's own slot is never auto-driven, and any other status than NONE (AI, EXIT or
			// ERROR) counts.
			if (false == global::Ixrelin.Party.Api.IsNeedSendSnap())
			{
				return false;
			}

			// 自分と同じスロットは判定しない
			if (global::Ixrelin.Party.PartyManager.Instance.my_slot == slot)
			{
				return false;
			}

			ConnectStatus ret = global::Ixrelin.Party.Api.IsConnectStatus(slot);
			if (global::Ixrelin.Party.Api.ConnectStatus.ConnectStatus_NONE != ret)
			{
				return true;
			}
			return false;
		}


		/// <summary>
		/// The values are ordered as IsConnectStatus tests them.
		/// </summary>
		public enum ConnectStatus
		{
			ConnectStatus_NONE = 0,
			ConnectStatus_ERROR,
			ConnectStatus_EXIT,
			ConnectStatus_AI,
		};

		// ほかの人の通信状況を確認(AI)
		public static ConnectStatus IsConnectStatus(int slot)
		{
			if (null != global::Ixrelin.Party.PartyManager.Instance.current_command)
			{
				// Order of checks: an AI role wins, then an accessTime of 0 or a set exit flag
				// gives EXIT, then staleness gives ERROR. current_party is read without its own
				// null check, so it must be set whenever current_command is.
				if (13 == global::Ixrelin.Party.PartyManager.Instance.current_party.role_type[slot])
				{
					return ConnectStatus.ConnectStatus_AI;
				}
				if (0 == global::Ixrelin.Party.PartyManager.Instance.current_command.accessTime[slot])
				{
					return ConnectStatus.ConnectStatus_EXIT;
				}

				if (0 != global::Ixrelin.Party.PartyManager.Instance.current_command.exit[slot])
				{
					return ConnectStatus.ConnectStatus_EXIT;
				}

				// Six or more units since the last access is an error. For example, with now at
				// 1000, an accessTime of 994 gives ERROR and 995 gives NONE.
				ulong diff = global::Ixrelin.Db.Api.GetRealtimeFromServer() - global::Ixrelin.Party.PartyManager.Instance.current_command.accessTime[slot];

				if (6 <= diff)
				{
					return ConnectStatus.ConnectStatus_ERROR;
				}
			}

			return ConnectStatus.ConnectStatus_NONE;
		}

		// 現在のスナップタイミング(スナップデータ)を確認
		public static bool IsMyTurnSnap()
		{
			if (null != global::Ixrelin.Party.PartyManager.Instance.current_command)
			{
				// Compares against the step captured at the last SetUpSnap. IsMyTurn below asks
				// the live server command instead.
				if (global::Ixrelin.Party.PartyManager.Instance.my_slot == global::Ixrelin.Party.PartyManager.Instance.snap_battleStep)
				{
					return true;
				}
			}

			return false;
		}

		// 現在のスナップタイミング(サーバーデータ)を確認
		public static bool IsMyTurn()
		{
			if (null != global::Ixrelin.Party.PartyManager.Instance.current_command)
			{
				return global::Ixrelin.Party.PartyManager.Instance.current_command.IsMyTurn();
			}

			return false;
		}

		// スナップの送信要求を確認
		public static bool IsNeedSendSnap(bool once = true)
		{
			if (null != global::Ixrelin.Party.PartyManager.Instance.current_command)
			{
				return global::Ixrelin.Party.PartyManager.Instance.current_command.IsNeedSendSnap(once);
			}

			return false;
		}

		// 初期配布タイマー
		public static uint GetInitSeed()
		{
			if (null != global::Ixrelin.Party.PartyManager.Instance.current_command)
			{
				return global::Ixrelin.Party.PartyManager.Instance.current_command.GetInitSeed();
			}

			return 0;
		}

		public static void SetExitBattle()
		{
			global::Ixrelin.Party.PartyManager.Instance.exit_battle = true;
		}

		// スナップの送受信状況と通信状況を確認
		public static bool IsWaitSendSnap()
		{
			if (null != global::Ixrelin.Party.PartyManager.Instance.current_command)
			{
				return global::Ixrelin.Party.PartyManager.Instance.current_command.IsWaitSendSnap();
			}

			return false;
		}

		/// <summary>
		/// A single 4096-byte buffer reused by every SendSnap call and handed to getSnapData.
		/// </summary>
		static byte[] s_snap_data = new byte[4096];

		// スナップの送信処理
		public static void SendSnap()
		{
			// Copies four player hp values and eight enemy hp values from the local battle data
			// into the send fields.
			global::Ixrelin.Party.PartyManager.Instance.snap_data = global::Ixrelin.Db.Api.GetMultiBattleData().getSnapData(Ixrelin.Party.Api.s_snap_data);
			global::Ixrelin.Party.PartyManager.Instance.send_hp[0] = (uint)global::Ixrelin.Db.Api.GetMultiBattleData().playerHp[0];
			global::Ixrelin.Party.PartyManager.Instance.send_hp[1] = (uint)global::Ixrelin.Db.Api.GetMultiBattleData().playerHp[1];
			global::Ixrelin.Party.PartyManager.Instance.send_hp[2] = (uint)global::Ixrelin.Db.Api.GetMultiBattleData().playerHp[2];
			global::Ixrelin.Party.PartyManager.Instance.send_hp[3] = (uint)global::Ixrelin.Db.Api.GetMultiBattleData().playerHp[3];
			global::Ixrelin.Party.PartyManager.Instance.send_e_hp[0] = (uint)global::Ixrelin.Db.Api.GetMultiBattleData().enemyHps[0];
			global::Ixrelin.Party.PartyManager.Instance.send_e_hp[1] = (uint)global::Ixrelin.Db.Api.GetMultiBattleData().enemyHps[1];
			global::Ixrelin.Party.PartyManager.Instance.send_e_hp[2] = (uint)global::Ixrelin.Db.Api.GetMultiBattleData().enemyHps[2];
			global::Ixrelin.Party.PartyManager.Instance.send_e_hp[3] = (uint)global::Ixrelin.Db.Api.GetMultiBattleData().enemyHps[3];
			global::Ixrelin.Party.PartyManager.Instance.send_e_hp[4] = (uint)global::Ixrelin.Db.Api.GetMultiBattleData().enemyHps[4];
			global::Ixrelin.Party.PartyManager.Instance.send_e_hp[5] = (uint)global::Ixrelin.Db.Api.GetMultiBattleData().enemyHps[5];
			global::Ixrelin.Party.PartyManager.Instance.send_e_hp[6] = (uint)global::Ixrelin.Db.Api.GetMultiBattleData().enemyHps[6];
			global::Ixrelin.Party.PartyManager.Instance.send_e_hp[7] = (uint)global::Ixrelin.Db.Api.GetMultiBattleData().enemyHps[7];

			// マナ圧縮誤差をスナップ送信用データにも反映する
			for (int i = 0; i < 4; ++i)
			{
				for (int j = 0; j < 2; ++j)
				{
					// Packs 16 mana values per member into two uints. Each value gets 1 added and
					// is stored in a nibble, so -1 becomes 0 and 14 becomes 15. For example,
					// values 0, 2, -1 fill the low nibbles with 1, 3, 0, which gives 0x031.
					// SetUpSnapHp subtracts the 1 again.
					global::Ixrelin.Party.PartyManager.Instance.send_ele[i, j] = (uint)(((0x0f & (global::Ixrelin.Db.Api.GetMultiBattleData().manaElements[i, j * 8 + 0] + 1)) << 0) |
						((0x0f & (global::Ixrelin.Db.Api.GetMultiBattleData().manaElements[i, j * 8 + 1] + 1)) << 4) |
						((0x0f & (global::Ixrelin.Db.Api.GetMultiBattleData().manaElements[i, j * 8 + 2] + 1)) << 8) |
						((0x0f & (global::Ixrelin.Db.Api.GetMultiBattleData().manaElements[i, j * 8 + 3] + 1)) << 12) |
						((0x0f & (global::Ixrelin.Db.Api.GetMultiBattleData().manaElements[i, j * 8 + 4] + 1)) << 16) |
						((0x0f & (global::Ixrelin.Db.Api.GetMultiBattleData().manaElements[i, j * 8 + 5] + 1)) << 20) |
						((0x0f & (global::Ixrelin.Db.Api.GetMultiBattleData().manaElements[i, j * 8 + 6] + 1)) << 24) |
						((0x0f & (global::Ixrelin.Db.Api.GetMultiBattleData().manaElements[i, j * 8 + 7] + 1)) << 28));
				}
			}

			// Starts true and is cleared only by a boss (enemyBoss of 1) with hp left. If no boss
			// is present, living non-boss enemies never clear it.
			global::Ixrelin.Party.PartyManager.Instance.destroy_emeny = true;

			// ボスは居る場合に限り、 敵を全滅しなければ勝利しない
			for (int i = 0; i < 8; ++i)
			{
				if (0 != global::Ixrelin.Db.Api.GetMultiBattleData().enemyHps[i])
				{
					if (1 == global::Ixrelin.Db.Api.GetMultiBattleData().enemyBoss[i])
					{
						global::Ixrelin.Party.PartyManager.Instance.destroy_emeny = false;
					}
				}
			}
			
			// Records the sequence index that was current when this snapshot was taken.
			global::Ixrelin.Party.PartyManager.Instance.send_sequenceIndex = global::Ixrelin.Db.Api.GetServerSequenceIndex();
		}


		// スナップの受信状態の確認
		public static bool IsExistNextSnap()
		{
			if (null != global::Ixrelin.Party.PartyManager.Instance.current_command)
			{
				// True when the player has exited, or when no snapshot is pending and the server's
				// snapMagic differs from the local one. Every false result sets
				// need_update_command, including when there is no command.
				if ( ConnectStatus.ConnectStatus_EXIT == global::Ixrelin.Party.Api.IsConnectStatus(global::Ixrelin.Party.PartyManager.Instance.my_slot) )
				{
					return true;
				}

				if (null == global::Ixrelin.Party.PartyManager.Instance.snap_data)
				{
					if (global::Ixrelin.Party.PartyManager.Instance.snap_magic != global::Ixrelin.Party.PartyManager.Instance.current_data.snapMagic)
					{
						return true;
					}
				}
			}

			global::Ixrelin.Party.PartyManager.Instance.need_update_command = true;

			return false;
		}

		// スナップの種類
		public enum SnapStepType
		{
			SnapStepType_NONE = 0,
			SnapStepType_INIT,
			SnapStepType_INPUT,
			SnapStepType_PARTY,
			SnapStepType_ENEMY,
			SnapStepType_UNINIT,
		};

		// スナップの中身の判定
		public static SnapStepType GetSnapStepType()
		{
			// Reads current_command without a null check, so it must be set. A locally saved
			// sequence index behind the server's means UNINIT before any magic is looked at.
			if (global::Ixrelin.Db.Api.GetServerSequenceIndex() < global::Ixrelin.Party.PartyManager.Instance.current_command.sequenceIndex)
			{
				return SnapStepType.SnapStepType_UNINIT;
			}

			// Only the exact value 0x03000000 is INIT. A value such as 0x03000001 matches none of
			// the top-byte tests below and falls through to ENEMY.
			if ( 0x03000000 == global::Ixrelin.Party.PartyManager.Instance.snap_magic )
			{
				return SnapStepType.SnapStepType_INIT;
			}

			if ( 0x01000000 == ( global::Ixrelin.Party.PartyManager.Instance.snap_magic & 0xff000000 ) )
			{
				return SnapStepType.SnapStepType_INPUT;
			}

			if ( 0x02000000 == ( global::Ixrelin.Party.PartyManager.Instance.snap_magic & 0xff000000 ) )
			{
				return SnapStepType.SnapStepType_PARTY;
			}

			if ( 0x04000000 == ( global::Ixrelin.Party.PartyManager.Instance.snap_magic & 0xff000000 ) )
			{
				return SnapStepType.SnapStepType_UNINIT;
			}

			// Every top byte other than 01, 02 and 04 (and the exact INIT value) ends up as ENEMY.
			return SnapStepType.SnapStepType_ENEMY;
		}

		// アプリが落ちた復帰処理
		public static void CheckAppSuspend()
		{
			// 明示的に落ちた場合
			if (true == global::Ixrelin.Party.PartyManager.Instance.exec_battle)
			{
				// When a battle was running, the low 24-bit counters of the server and local magic
				// are compared. A difference of 1 or more after the uint cast, together with an
				// ERROR status for the player's own slot, marks the battle ready. Because of the
				// cast, a local counter ahead of the server's also passes.
				if (null != global::Ixrelin.Party.PartyManager.Instance.current_command)
				{
					// 現在の次へ行く必要がある
					if (1 <= (uint)((int)(global::Ixrelin.Party.PartyManager.Instance.current_data.snapMagic & 0x00ffffff) - (int)(global::Ixrelin.Party.PartyManager.Instance.snap_magic & 0x00ffffff)))
					{
						if (Ixrelin.Party.Api.ConnectStatus.ConnectStatus_ERROR == Ixrelin.Party.Api.IsConnectStatus(global::Ixrelin.Party.PartyManager.Instance.my_slot))
						{
							Ixrelin.Party.Api.SetBattleReady(true);
						}
					}
				}
			}
		}

		// 現状のスナップより先の状態のスナップを受け取ったら、戦闘動作を強制的に継続させる
		public static bool IsExistForceSnap()
		{
			if (null != global::Ixrelin.Party.PartyManager.Instance.current_command)
			{
				if (null == global::Ixrelin.Party.PartyManager.Instance.snap_data)
				{
					// Uses the same 24-bit counter difference as CheckAppSuspend but requires at
					// least 2. For example, server 7 and local 5 gives 2 and forces the battle on.
					// The check runs only while no snapshot is pending.
					if ( (uint)(((int)(global::Ixrelin.Party.PartyManager.Instance.current_data.snapMagic & 0x00ffffff)) - ((int)(global::Ixrelin.Party.PartyManager.Instance.snap_magic & 0x00ffffff))) >= 2)
					{
						Ixrelin.Party.Api.SetBattleReady(true);
						return true;
					}
				}
			}
			return false;
		}

		// 初回 or フリーズ明け？（心拍）
		public static bool IsFirstSnap()
		{
			// Looks at the server's snapMagic: the exact value 0x03000000, or any value whose top
			// byte is 0x04.
			if (null != global::Ixrelin.Party.PartyManager.Instance.current_command)
			{
				// スナップ直後 or 死んだとき！
				if (0x03000000 == global::Ixrelin.Party.PartyManager.Instance.current_data.snapMagic || 0x04000000 == (global::Ixrelin.Party.PartyManager.Instance.current_data.snapMagic & 0xff000000))
				{
					return true;
				}
			}

			return false;
		}

		// スナップHPの読み込み
		public static void SetUpSnapHp()
		{
			if (null != global::Ixrelin.Party.PartyManager.Instance.current_command)
			{
				// Copies the server's snapshot hp into PartyManager and mirrors it into
				// _multiBattleData as int. Enemy hp follows the same two steps.
				global::Ixrelin.Party.PartyManager.Instance.snap_hp[0] = global::Ixrelin.Party.PartyManager.Instance.current_command.snap_hp[0];
				global::Ixrelin.Party.PartyManager.Instance.snap_hp[1] = global::Ixrelin.Party.PartyManager.Instance.current_command.snap_hp[1];
				global::Ixrelin.Party.PartyManager.Instance.snap_hp[2] = global::Ixrelin.Party.PartyManager.Instance.current_command.snap_hp[2];
				global::Ixrelin.Party.PartyManager.Instance.snap_hp[3] = global::Ixrelin.Party.PartyManager.Instance.current_command.snap_hp[3];

				global::Ixrelin.Db.DbManager.Instance._multiBattleData.playerHp[0] = (int)global::Ixrelin.Party.PartyManager.Instance.snap_hp[0];
				global::Ixrelin.Db.DbManager.Instance._multiBattleData.playerHp[1] = (int)global::Ixrelin.Party.PartyManager.Instance.snap_hp[1];
				global::Ixrelin.Db.DbManager.Instance._multiBattleData.playerHp[2] = (int)global::Ixrelin.Party.PartyManager.Instance.snap_hp[2];
				global::Ixrelin.Db.DbManager.Instance._multiBattleData.playerHp[3] = (int)global::Ixrelin.Party.PartyManager.Instance.snap_hp[3];

				global::Ixrelin.Party.PartyManager.Instance.snap_e_hp[0] = global::Ixrelin.Party.PartyManager.Instance.current_command.snap_e_hp[0];
				global::Ixrelin.Party.PartyManager.Instance.snap_e_hp[1] = global::Ixrelin.Party.PartyManager.Instance.current_command.snap_e_hp[1];
				global::Ixrelin.Party.PartyManager.Instance.snap_e_hp[2] = global::Ixrelin.Party.PartyManager.Instance.current_command.snap_e_hp[2];
				global::Ixrelin.Party.PartyManager.Instance.snap_e_hp[3] = global::Ixrelin.Party.PartyManager.Instance.current_command.snap_e_hp[3];
				global::Ixrelin.Party.PartyManager.Instance.snap_e_hp[4] = global::Ixrelin.Party.PartyManager.Instance.current_command.snap_e_hp[4];
				global::Ixrelin.Party.PartyManager.Instance.snap_e_hp[5] = global::Ixrelin.Party.PartyManager.Instance.current_command.snap_e_hp[5];
				global::Ixrelin.Party.PartyManager.Instance.snap_e_hp[6] = global::Ixrelin.Party.PartyManager.Instance.current_command.snap_e_hp[6];
				global::Ixrelin.Party.PartyManager.Instance.snap_e_hp[7] = global::Ixrelin.Party.PartyManager.Instance.current_command.snap_e_hp[7];

				global::Ixrelin.Db.DbManager.Instance._multiBattleData.enemyHps[0] = (int)global::Ixrelin.Party.PartyManager.Instance.snap_e_hp[0];
				global::Ixrelin.Db.DbManager.Instance._multiBattleData.enemyHps[1] = (int)global::Ixrelin.Party.PartyManager.Instance.snap_e_hp[1];
				global::Ixrelin.Db.DbManager.Instance._multiBattleData.enemyHps[2] = (int)global::Ixrelin.Party.PartyManager.Instance.snap_e_hp[2];
				global::Ixrelin.Db.DbManager.Instance._multiBattleData.enemyHps[3] = (int)global::Ixrelin.Party.PartyManager.Instance.snap_e_hp[3];
				global::Ixrelin.Db.DbManager.Instance._multiBattleData.enemyHps[4] = (int)global::Ixrelin.Party.PartyManager.Instance.snap_e_hp[4];
				global::Ixrelin.Db.DbManager.Instance._multiBattleData.enemyHps[5] = (int)global::Ixrelin.Party.PartyManager.Instance.snap_e_hp[5];
				global::Ixrelin.Db.DbManager.Instance._multiBattleData.enemyHps[6] = (int)global::Ixrelin.Party.PartyManager.Instance.snap_e_hp[6];
				global::Ixrelin.Db.DbManager.Instance._multiBattleData.enemyHps[7] = (int)global::Ixrelin.Party.PartyManager.Instance.snap_e_hp[7];

				for (int i = 0; i < 4; ++i)
				{
					for (int j = 0; j < 2; ++j)
					{
						// Reverses SendSnap's packing: each nibble minus 1. For example, 0x31
						// yields mana 0 at position 0 and 2 at position 1, and an empty nibble
						// yields -1.
						global::Ixrelin.Db.DbManager.Instance._multiBattleData.manaElements[i, j * 8 + 0] = (int)(((global::Ixrelin.Party.PartyManager.Instance.current_command.snap_ele[i, j] & 0x0f)>>0)-1);
						global::Ixrelin.Db.DbManager.Instance._multiBattleData.manaElements[i, j * 8 + 1] = (int)(((global::Ixrelin.Party.PartyManager.Instance.current_command.snap_ele[i, j] & 0xf0)>>4)-1);
						global::Ixrelin.Db.DbManager.Instance._multiBattleData.manaElements[i, j * 8 + 2] = (int)(((global::Ixrelin.Party.PartyManager.Instance.current_command.snap_ele[i, j] & 0x0f00)>>8)-1);
						global::Ixrelin.Db.DbManager.Instance._multiBattleData.manaElements[i, j * 8 + 3] = (int)(((global::Ixrelin.Party.PartyManager.Instance.current_command.snap_ele[i, j] & 0xf000)>>12)-1);
						global::Ixrelin.Db.DbManager.Instance._multiBattleData.manaElements[i, j * 8 + 4] = (int)(((global::Ixrelin.Party.PartyManager.Instance.current_command.snap_ele[i, j] & 0x0f0000)>>16)-1);
						global::Ixrelin.Db.DbManager.Instance._multiBattleData.manaElements[i, j * 8 + 5] = (int)(((global::Ixrelin.Party.PartyManager.Instance.current_command.snap_ele[i, j] & 0xf00000)>>20)-1);
						global::Ixrelin.Db.DbManager.Instance._multiBattleData.manaElements[i, j * 8 + 6] = (int)(((global::Ixrelin.Party.PartyManager.Instance.current_command.snap_ele[i, j] & 0x0f000000)>>24)-1);
						global::Ixrelin.Db.DbManager.Instance._multiBattleData.manaElements[i, j * 8 + 7] = (int)(((global::Ixrelin.Party.PartyManager.Instance.current_command.snap_ele[i, j] & 0xf0000000)>>28)-1);
					}
				}

			}
		}

		// スナップの読み出し
		public static bool SetUpSnap(bool new_type = true, bool snap_magic = true, int hp = -1, global::Ixrelin.Battle.ElementAttributeType[] ele = null, int[] ehp = null)
		{
			// Clears the debug error log, when a debug output exists, before each snapshot load.
			if (null != global::Ixrelin.Debug.DebugOutput.Instance)
			{
				global::Ixrelin.Debug.DebugOutput.Instance.ErrorLogList.Clear();
			}

			if (null != global::Ixrelin.Party.PartyManager.Instance.current_command)
			{
				// The send fields start from the server's battle_data, so anything not overridden
				// below repeats the server's values.
				global::Ixrelin.Party.PartyManager.Instance.send_hp[0] = (uint)global::Ixrelin.Party.PartyManager.Instance.current_data.battle_data.playerHp[0];
				global::Ixrelin.Party.PartyManager.Instance.send_hp[1] = (uint)global::Ixrelin.Party.PartyManager.Instance.current_data.battle_data.playerHp[1];
				global::Ixrelin.Party.PartyManager.Instance.send_hp[2] = (uint)global::Ixrelin.Party.PartyManager.Instance.current_data.battle_data.playerHp[2];
				global::Ixrelin.Party.PartyManager.Instance.send_hp[3] = (uint)global::Ixrelin.Party.PartyManager.Instance.current_data.battle_data.playerHp[3];
				global::Ixrelin.Party.PartyManager.Instance.send_e_hp[0] = (uint)global::Ixrelin.Party.PartyManager.Instance.current_data.battle_data.enemyHps[0];
				global::Ixrelin.Party.PartyManager.Instance.send_e_hp[1] = (uint)global::Ixrelin.Party.PartyManager.Instance.current_data.battle_data.enemyHps[1];
				global::Ixrelin.Party.PartyManager.Instance.send_e_hp[2] = (uint)global::Ixrelin.Party.PartyManager.Instance.current_data.battle_data.enemyHps[2];
				global::Ixrelin.Party.PartyManager.Instance.send_e_hp[3] = (uint)global::Ixrelin.Party.PartyManager.Instance.current_data.battle_data.enemyHps[3];
				global::Ixrelin.Party.PartyManager.Instance.send_e_hp[4] = (uint)global::Ixrelin.Party.PartyManager.Instance.current_data.battle_data.enemyHps[4];
				global::Ixrelin.Party.PartyManager.Instance.send_e_hp[5] = (uint)global::Ixrelin.Party.PartyManager.Instance.current_data.battle_data.enemyHps[5];
				global::Ixrelin.Party.PartyManager.Instance.send_e_hp[6] = (uint)global::Ixrelin.Party.PartyManager.Instance.current_data.battle_data.enemyHps[6];
				global::Ixrelin.Party.PartyManager.Instance.send_e_hp[7] = (uint)global::Ixrelin.Party.PartyManager.Instance.current_data.battle_data.enemyHps[7];

				// マナ圧縮誤差をスナップ送信用データにも反映する
				for (int i = 0; i < 4; ++i)
				{
					for (int j = 0; j < 2; ++j)
					{
						global::Ixrelin.Party.PartyManager.Instance.send_ele[i, j] = (uint)(((0x0f & (global::Ixrelin.Party.PartyManager.Instance.current_data.battle_data.manaElements[i, j * 8 + 0] + 1)) << 0) |
							((0x0f & (global::Ixrelin.Party.PartyManager.Instance.current_data.battle_data.manaElements[i, j * 8 + 1] + 1)) << 4) |
							((0x0f & (global::Ixrelin.Party.PartyManager.Instance.current_data.battle_data.manaElements[i, j * 8 + 2] + 1)) << 8) |
							((0x0f & (global::Ixrelin.Party.PartyManager.Instance.current_data.battle_data.manaElements[i, j * 8 + 3] + 1)) << 12) |
							((0x0f & (global::Ixrelin.Party.PartyManager.Instance.current_data.battle_data.manaElements[i, j * 8 + 4] + 1)) << 16) |
							((0x0f & (global::Ixrelin.Party.PartyManager.Instance.current_data.battle_data.manaElements[i, j * 8 + 5] + 1)) << 20) |
							((0x0f & (global::Ixrelin.Party.PartyManager.Instance.current_data.battle_data.manaElements[i, j * 8 + 6] + 1)) << 24) |
							((0x0f & (global::Ixrelin.Party.PartyManager.Instance.current_data.battle_data.manaElements[i, j * 8 + 7] + 1)) << 28));
					}
				}

				if ( true == snap_magic )
				{
					// With snap_magic true, the local magic adopts the server's. The player's slot
					// then takes hp from the argument, so ehp and ele must be non-null and my_slot
					// non-negative on this path.
					global::Ixrelin.Party.PartyManager.Instance.snap_magic = global::Ixrelin.Party.PartyManager.Instance.current_data.snapMagic;
					global::Ixrelin.Party.PartyManager.Instance.send_hp[global::Ixrelin.Party.PartyManager.Instance.my_slot] = (uint)hp;
					// Enemy hp only goes down: each entry takes the smaller of the server value
					// and ehp. For example, server 500 with local 420 sends 420, while local 600
					// keeps 500.
					if ( ehp[0] < (int)global::Ixrelin.Party.PartyManager.Instance.send_e_hp[ 0 ] )
					{
						global::Ixrelin.Party.PartyManager.Instance.send_e_hp[ 0 ] = (uint)ehp[ 0 ];
					}
					if ( ehp[1] < (int)global::Ixrelin.Party.PartyManager.Instance.send_e_hp[ 1 ] )
					{
						global::Ixrelin.Party.PartyManager.Instance.send_e_hp[ 1 ] = (uint)ehp[ 1 ];
					}
					if ( ehp[2] < (int)global::Ixrelin.Party.PartyManager.Instance.send_e_hp[ 2 ] )
					{
						global::Ixrelin.Party.PartyManager.Instance.send_e_hp[ 2 ] = (uint)ehp[ 2 ];
					}
					if ( ehp[3] < (int)global::Ixrelin.Party.PartyManager.Instance.send_e_hp[ 3 ] )
					{
						global::Ixrelin.Party.PartyManager.Instance.send_e_hp[ 3 ] = (uint)ehp[ 3 ];
					}
					if ( ehp[4] < (int)global::Ixrelin.Party.PartyManager.Instance.send_e_hp[ 4 ] )
					{
						global::Ixrelin.Party.PartyManager.Instance.send_e_hp[ 4 ] = (uint)ehp[ 4 ];
					}
					if ( ehp[5] < (int)global::Ixrelin.Party.PartyManager.Instance.send_e_hp[ 5 ] )
					{
						global::Ixrelin.Party.PartyManager.Instance.send_e_hp[ 5 ] = (uint)ehp[ 5 ];
					}
					if ( ehp[6] < (int)global::Ixrelin.Party.PartyManager.Instance.send_e_hp[ 6 ] )
					{
						global::Ixrelin.Party.PartyManager.Instance.send_e_hp[ 6 ] = (uint)ehp[ 6 ];
					}
					if ( ehp[7] < (int)global::Ixrelin.Party.PartyManager.Instance.send_e_hp[ 7 ] )
					{
						global::Ixrelin.Party.PartyManager.Instance.send_e_hp[ 7 ] = (uint)ehp[ 7 ];
					}

					for ( int j = 0; j < 2; ++j )
					{
						// Packs the player's own mana from ele with the same +1 nibble scheme.
						// Positions beyond ele's length contribute 0, so a short array leaves the
						// upper nibbles empty.
						global::Ixrelin.Party.PartyManager.Instance.send_ele[global::Ixrelin.Party.PartyManager.Instance.my_slot, j] = (uint)(
						  ((ele.Length > j*8) ? ((0x0f & ((int)ele[j * 8 + 0]+1)) << 0) : 0) |
						  ((ele.Length > j*8+1) ? ((0x0f & ((int)ele[j * 8 + 1]+1)) << 4) : 0) |
						  ((ele.Length > j*8+2) ? ((0x0f & ((int)ele[j * 8 + 2]+1)) << 8) : 0) |
						  ((ele.Length > j*8+3) ? ((0x0f & ((int)ele[j * 8 + 3]+1)) << 12) : 0) |
						  ((ele.Length > j*8+4) ? ((0x0f & ((int)ele[j * 8 + 4]+1)) << 16) : 0) |
						  ((ele.Length > j*8+5) ? ((0x0f & ((int)ele[j * 8 + 5]+1)) << 20) : 0) |
						  ((ele.Length > j*8+6) ? ((0x0f & ((int)ele[j * 8 + 6]+1)) << 24) : 0) |
						  ((ele.Length > j*8+7) ? ((0x0f & ((int)ele[j * 8 + 7]+1)) << 28) : 0)
						  );
					}
				}
				
				// Captures the server's battle step for GetBattleStep and IsMyTurnSnap. The local
				// battle data is replaced only when it does not match the server's, and true is
				// returned only in that case.
				global::Ixrelin.Party.PartyManager.Instance.snap_battleStep = global::Ixrelin.Party.PartyManager.Instance.current_command.battleStep;

				if (false == global::Ixrelin.Db.Api.GetMultiBattleData().IsMatchSnap(global::Ixrelin.Party.PartyManager.Instance.current_data.battle_data))
				{
					global::Ixrelin.Db.Api.SetMultiBattleData(global::Ixrelin.Party.PartyManager.Instance.current_data.battle_data);
					return true;
				}
			}

			return false;
		}

		// 強制スナップ
		public static bool WaitPartySnap(bool check = false)
		{
			if (null != global::Ixrelin.Party.PartyManager.Instance.current_command)
			{
				return global::Ixrelin.Party.PartyManager.Instance.current_command.WaitPartySnap(check);
			}
			return false;
		}
		#endregion


		// コマンド受付影響
		#region

		public static bool HasCommandStock()
		{
			// A negative my_slot, as after SetCurrentPary(null), falls back to slot 0. The other
			// wrappers without a slot argument do the same.
			return HasCommandStock(0 > global::Ixrelin.Party.PartyManager.Instance.my_slot ? 0 : global::Ixrelin.Party.PartyManager.Instance.my_slot);
		}

		public static bool HasCommandStock(int slot)
		{
			// Looks at the stock count only, so a stock that holds nothing but an end marker still
			// counts as having commands.
			if (0 == global::Ixrelin.Party.PartyManager.Instance.stock_command_index[slot])
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Preallocates one array per row count so GetCommandStock can return without allocating.
		/// Repeated calls with the same count hand back the same array, overwriting the previous
		/// contents, so callers must copy anything they keep.
		/// </summary>
		class CommandStockBuffer
		{
			System.Collections.Generic.List<int[ , ]> ret = new System.Collections.Generic.List<int[ , ]>(); 
			public CommandStockBuffer()
			{
				for (int i = 0; i < 18; ++i )
				{
					// Array i has exactly i rows, so GetRet(count) gives a buffer whose
					// GetLength(0) equals count. Valid counts are 0 to 17.
					ret.Add(new int[i, 3]);
				}
			}

			public int[,] GetRet(int count)
			{
				return ret[count];
			}
		}

		/// <summary>
		/// Shared by every GetCommandStock call, including those made from UpdateChainCommand.
		/// </summary>
		static CommandStockBuffer commandStockBuffer = new CommandStockBuffer();

		static float[] chainBonus = null;
		public static float[] GetChainBonus()
		{
			if ( null == chainBonus )
			{
				// Built on first use and then cached. Entry 0 is fixed at 1, and entries 1–3 come
				// from the resident sheet with 1.1, 1.2 and 1.3 as fallbacks. The same array is
				// returned every time, so writing into it changes it for everyone.
				chainBonus = new float[4];
				chainBonus[0] = 1f;
				chainBonus[1] = global::Ixrelin.DataSheet.Api.GetResidentFloat("multi_chainBonus2", 1.1f);
				chainBonus[2] = global::Ixrelin.DataSheet.Api.GetResidentFloat("multi_chainBonus3", 1.2f);
				chainBonus[3] = global::Ixrelin.DataSheet.Api.GetResidentFloat("multi_chainBonus4", 1.3f);
			}

			return chainBonus;
		}

		static byte[] chainCommandAbility = new byte[9];
		static byte[] chainCommandDrive = new byte[9];

		public static void UpdateChainCommand()
		{
			// Both tables are zeroed, then rebuilt from all four slots. They are refreshed only by
			// SetCommandStock and the two command setters, so GetChainCommand reflects the state
			// at the last of those calls.
			for (int i = 0; i < 9; ++i)
			{
				chainCommandAbility[i] = 0;
				chainCommandDrive[i] = 0;
			}

			for (int slot = 0; slot < 4; ++slot)
			{
				int[ , ] pCurrentStocks = GetCommandStock(slot, false);
				if ( null == pCurrentStocks )
				{
					continue;
				}

				int ability = 0;
				int drive = 0;

				// Each slot counts an element at most once per type, tracked by the ability and
				// drive bitmasks. For example, slot 0 summoning element 3 twice and slot 1 once
				// gives chainCommandAbility[3] = 2. Element values index a nine-entry table.
				for ( int i = 0; i < pCurrentStocks.GetLength(0); ++i )
				{
					// ACTION_TYPE_SUMMON
					if ( 2 == pCurrentStocks[ i, 0 ] )
					{
						if ( 0 == ( ability & ( 1 << pCurrentStocks[ i, 1 ] ) ) )
						{
							chainCommandAbility[ pCurrentStocks[ i, 1 ] ]++;
							ability |= 1 << ( pCurrentStocks[ i, 1 ] & 0x1f );
						}
					}

					// ACTION_TYPE_DRIVE
					if ( 4 == pCurrentStocks[ i, 0 ] )
					{
						if ( 0 == ( drive & ( 1 << pCurrentStocks[ i, 1 ] ) ) )
						{
							chainCommandDrive[ pCurrentStocks[ i, 1 ] ]++;
							drive |= 1 << ( pCurrentStocks[ i, 1 ] & 0x1f );
						}
					}
				}
			}
		}

		public static byte GetChainCommand(int type, int element)
		{
			// ACTION_TYPE_SUMMON
			if ( 2 == type )
			{
				// Returns the cross-slot count for type 2 or type 4. Any other type returns 0.
				return chainCommandAbility[element];
			}

			// ACTION_TYPE_DRIVE
			if ( 4 == type )
			{
				return chainCommandDrive[element];
			}

			return 0;
		}

		public static PartyCommonSaveData.PartyCommandType GetCommandDecideIndex(int slot)
		{
			// Returns NONE unless the slot's last command is the 0xFFff end marker. Otherwise it
			// starts at DECIDE1 and steps once for each other finished slot whose command_time is
			// lower. For example, time 100 against finished slots at 90 and 80 gives two steps
			// past DECIDE1.
			PartyCommonSaveData.PartyCommandType waitIndex = PartyCommonSaveData.PartyCommandType.DECIDE1;

			if (null != global::Ixrelin.Party.PartyManager.Instance.current_command)
			{
				ulong time = 0;

				// 現在値で取ってしまうと、現状階層に直接影響が出てしまう
				int size = global::Ixrelin.Party.PartyManager.Instance.current_command.command_step[slot];

				// 操作表示の先頭にならなければならない
				if ( 0 == size )
				{
					return PartyCommonSaveData.PartyCommandType.NONE;
				}

				// A slot with no commands, or whose last command is not the end marker, has no
				// decide position.
				if (global::Ixrelin.Party.PartyManager.Instance.current_command.command_type[slot, size-1] != 0xFFff)
				{
					return PartyCommonSaveData.PartyCommandType.NONE;
				}

				time = global::Ixrelin.Party.PartyManager.Instance.current_command.command_time[slot];

				for (int i = 0; i < 4; ++i)
				{
					if (i == slot)
					{
						continue;
					}

					// 現在値で取ってしまうと、現状階層に直接影響が出てしまう
					size = global::Ixrelin.Party.PartyManager.Instance.current_command.command_step[i];

					if (0 < size)
					{
						if (global::Ixrelin.Party.PartyManager.Instance.current_command.command_type[i, size-1] == 0xFFff)
						{
							if (time > global::Ixrelin.Party.PartyManager.Instance.current_command.command_time[i])
							{
								waitIndex++;
							}
						}
					}
				}
			}

			return waitIndex;
		}

		public static int GetCommandStockCurrentIndex(int slot)
		{
			// Returns the read cursor that IsExistPartyCommand advances, not a stock count.
			// GetCommandStockStep returns the same value.
			return (int)global::Ixrelin.Party.PartyManager.Instance.command_index[slot];
		}

		public static int[ , ] GetCommandStock(int slot, bool enableOffset = true)
		{
			if ( null != global::Ixrelin.Party.PartyManager.Instance.current_command)
			{
				// The player's own slot reads the local stock while the turn is unfinished. Other
				// slots, or a finished turn, read the server's command list instead.
				if ( (slot == global::Ixrelin.Party.PartyManager.Instance.my_slot) && (0 == global::Ixrelin.Party.PartyManager.Instance.current_command.command_finish ) )
				{
					int size = global::Ixrelin.Party.PartyManager.Instance.stock_command_index[ slot ];
					int wait_cnt = 0;

					// Trailing entries of type 5 or 0x3f are trimmed. For example, types 2, 4, 5,
					// 0x3f leave a size of 2.
					for ( int i = size - 1; 0 <= i; --i )
					{
						int type = global::Ixrelin.Party.PartyManager.Instance.stock_command_type[ slot, i ] & 0x3f;
						if ( 5 == type || 0x3f == type )
						{
							++wait_cnt;
						}
						else
						{
							break;
						}
					}

					size -= wait_cnt;

					// なんらかの決定ボタンが表示されている
					PartyCommonSaveData.PartyCommandType waitIndex = GetCommandDecideIndex(slot);
					// When a decide position exists, one extra row is added for it. The row count
					// may reach 17 (16 commands plus decide), the largest buffer
					// CommandStockBuffer provides.
					if ( PartyCommonSaveData.PartyCommandType.NONE != waitIndex )
					{
						++size;
					}

					// Each packed entry is split into type (bits 0–5), element (bits 6–11) and
					// target (bits 12–15). For example, 4290 gives type 2, element 3 and target 1.
					int[,] array = commandStockBuffer.GetRet(size);

					for (int i = 0; i < size; ++i)
					{
						array[i, 0] = global::Ixrelin.Party.PartyManager.Instance.stock_command_type[slot, i] & 0x3f;
						array[i, 1] = (global::Ixrelin.Party.PartyManager.Instance.stock_command_type[slot, i] & 0xfc0) >> 6;
						array[i, 2] = (global::Ixrelin.Party.PartyManager.Instance.stock_command_type[slot, i] & 0xf000) >> 12;
					}

					if ( PartyCommonSaveData.PartyCommandType.NONE != waitIndex )
					{
						// The decide row overwrites the type with the decide index and zeroes the
						// target. Its element column keeps whatever the entry at that row held.
						array[ size-1, 0 ] = (int)waitIndex;
						array[ size-1, 2 ] = 0;
					}

					return array;
				}
				else
				{
					// With enableOffset, rows start at command_index, so entries already consumed
					// by IsExistPartyCommand are skipped. For example, a step of 5 with an index
					// of 2 shows 3 rows. UpdateChainCommand passes false and sees the full list.
					int size = (int)global::Ixrelin.Party.PartyManager.Instance.current_command.command_step[ slot ];
					int offset = 0;
					if ( true == enableOffset )
					{
						offset = (int)global::Ixrelin.Party.PartyManager.Instance.command_index[ slot ];
						size = (int)( global::Ixrelin.Party.PartyManager.Instance.current_command.command_step[ slot ] - global::Ixrelin.Party.PartyManager.Instance.command_index[ slot ] );
					}
					int wait_cnt = 0;

					for ( int i = size - 1; 0 <= i; --i )
					{
						int type = global::Ixrelin.Party.PartyManager.Instance.current_command.command_type[ slot, offset + i ] & 0x3f;
						if ( 5 == type || 0x3f == type )
						{
							++wait_cnt;
						}
						else
						{
							break;
						}
					}

					size -= wait_cnt;
					// Clamped so an offset past the step never yields a negative size.
					if ( 0 > size )
					{
						size = 0;
					}

					// なんらかの決定ボタンが表示されている
					PartyCommonSaveData.PartyCommandType waitIndex = GetCommandDecideIndex(slot);
					if ( PartyCommonSaveData.PartyCommandType.NONE != waitIndex )
					{
						++size;
					}

					int[,] array = commandStockBuffer.GetRet(size);

					for (int i = 0; i < size; ++i)
					{
						array[i, 0] = global::Ixrelin.Party.PartyManager.Instance.current_command.command_type[slot, offset + i] & 0x3f;
						array[i, 1] = (global::Ixrelin.Party.PartyManager.Instance.current_command.command_type[slot, offset + i] & 0xfc0) >> 6;
						array[i, 2] = (global::Ixrelin.Party.PartyManager.Instance.current_command.command_type[slot, offset + i] & 0xf000) >> 12;
					}

					if ( PartyCommonSaveData.PartyCommandType.NONE != waitIndex )
					{
						array[ size-1, 0 ] = (int)waitIndex;
						array[ size-1, 2 ] = 0;
					}

					return array;
				}
			}

			return null;
		}

		public static int GetCommandStockStep(int slot)
		{
			return (int)global::Ixrelin.Party.PartyManager.Instance.command_index[slot];
		}

		public static int GetStockCommandCount()
		{
			return GetStockCommandCount(0 > global::Ixrelin.Party.PartyManager.Instance.my_slot ? 0 : global::Ixrelin.Party.PartyManager.Instance.my_slot);
		}

		public static int GetStockCommandCount(int slot)
		{
			// The same trailing trim as GetCommandStock, but without a decide row, giving the
			// count of real commands.
			int size = global::Ixrelin.Party.PartyManager.Instance.stock_command_index[slot];
			int wait_cnt = 0;

			for ( int i = size - 1; 0 <= i; --i )
			{
				int type = global::Ixrelin.Party.PartyManager.Instance.stock_command_type[ slot, i ] & 0x3f;
				if ( 5 == type || 0x3f == type )
				{
					++wait_cnt;
				}
				else
				{
					break;
				}
			}

			size -= wait_cnt;

			return size;
		}

		public static void SetCommandStock(int type, int element, int target, int arg1, int arg2)
		{
			SetCommandStock(0 > global::Ixrelin.Party.PartyManager.Instance.my_slot ? 0 : global::Ixrelin.Party.PartyManager.Instance.my_slot, type, element, target, arg1, arg2);
		}

		public static void SetCommandStock(int slot, int type, int element, int target, int arg1, int arg2)
		{
			if (null != global::Ixrelin.Party.PartyManager.Instance.current_command)
			{
				// 終了コマンドを積んだ場合は以降の命令は受け付けない
				if ( 0 < global::Ixrelin.Party.PartyManager.Instance.stock_command_index[ slot ] )
				{
					// Once the last stocked entry is the 0xFFff end marker, further commands are
					// ignored.
					if ( 0xFFff == global::Ixrelin.Party.PartyManager.Instance.stock_command_type[ slot, global::Ixrelin.Party.PartyManager.Instance.stock_command_index[ slot ] - 1 ] )
					{
						return;
					}
				}

				// At most 16 commands per slot. CommandStockBuffer holds buffers for 16 commands
				// plus a decide row, so the count must never pass 16.
				if ( 16 <= global::Ixrelin.Party.PartyManager.Instance.stock_command_index[ slot ] )
				{
					return;
				}

				// Packs target << 12, element masked to 6 bits << 6, and type. For example, type
				// 2, element 3, target 1 gives 4290. target is not masked, so values above 15
				// spread into higher bits.
				global::Ixrelin.Party.PartyManager.Instance.stock_command_type[slot, global::Ixrelin.Party.PartyManager.Instance.stock_command_index[slot]] = (target << 12) | ((0x3f&element) << 6) | type;
				global::Ixrelin.Party.PartyManager.Instance.stock_command_arg1[slot, global::Ixrelin.Party.PartyManager.Instance.stock_command_index[slot]] = arg1;
				global::Ixrelin.Party.PartyManager.Instance.stock_command_arg2[slot, global::Ixrelin.Party.PartyManager.Instance.stock_command_index[slot]] = arg2;
				global::Ixrelin.Party.PartyManager.Instance.stock_command_index[slot] += 1;

				UpdateChainCommand();

				// ターン制限のトリガー処理
				if ( 5 == ( type & 0x3f ) )
				{
					// A type-5 command immediately appends the 0xffff end marker. Packed with
					// zeros, it stays 0xffff. The marker is added only if room remains under the
					// limit.
					Ixrelin.Party.Api.SetCommandStock(slot, 0xffff, 0, 0, 0, 0);
				}
			}

		}

		public static void PopCommandStock()
		{
			PopCommandStock(0 > global::Ixrelin.Party.PartyManager.Instance.my_slot ? 0 : global::Ixrelin.Party.PartyManager.Instance.my_slot);
		}

		public static void PopCommandStock(int slot)
		{
			if (null != global::Ixrelin.Party.PartyManager.Instance.current_command)
			{
				// Removal stops once the server marks the turn finished. The count is clamped at
				// 0, so popping an empty stock does nothing.
				if (1 == global::Ixrelin.Party.PartyManager.Instance.current_command.command_finish)
				{
					return;
				}
				
				global::Ixrelin.Party.PartyManager.Instance.stock_command_index[slot]--;
				if (0 > global::Ixrelin.Party.PartyManager.Instance.stock_command_index[slot])
				{
					global::Ixrelin.Party.PartyManager.Instance.stock_command_index[slot] = 0;
				}
			}
		}

		public static void ClearCommandStock()
		{
			// Only the counts are reset, and the stored entries stay in the arrays. The chain
			// counts are not recomputed here.
			global::Ixrelin.Party.PartyManager.Instance.stock_command_index[0] = 0;
			global::Ixrelin.Party.PartyManager.Instance.stock_command_index[1] = 0;
			global::Ixrelin.Party.PartyManager.Instance.stock_command_index[2] = 0;
			global::Ixrelin.Party.PartyManager.Instance.stock_command_index[3] = 0;
		}

		public static int GetSendCommandIndex()
		{
			return GetSendCommandIndex(0 > global::Ixrelin.Party.PartyManager.Instance.my_slot ? 0 : global::Ixrelin.Party.PartyManager.Instance.my_slot);
		}

		public static int GetSendCommandIndex(int slot)
		{
			if (null != global::Ixrelin.Party.PartyManager.Instance.current_command)
			{
				// 現在のターンが終了している場合は全てを送る
				if (1 == global::Ixrelin.Party.PartyManager.Instance.current_command.command_finish)
				{
					// Once the turn is finished, the full stock count is returned.
					return global::Ixrelin.Party.PartyManager.Instance.stock_command_index[slot];
				}

				// Compares the local stock with the server list up to the shorter length, checking
				// type and arg1 only. It returns the first index that differs, or the shorter
				// length when all match. For example, stock 3 with a server step of 2 that matches
				// returns 2.
				int size = ( global::Ixrelin.Party.PartyManager.Instance.stock_command_index[ slot ] > (int)global::Ixrelin.Party.PartyManager.Instance.current_command.command_step[ slot ] )
						   ? (int)global::Ixrelin.Party.PartyManager.Instance.current_command.command_step[ slot ]
						   : global::Ixrelin.Party.PartyManager.Instance.stock_command_index[ slot ];
				for ( int i = 0; i < size; ++i )
				{
					if ( global::Ixrelin.Party.PartyManager.Instance.current_command.command_type[ slot, i ] != global::Ixrelin.Party.PartyManager.Instance.stock_command_type[ slot, i ]
							|| global::Ixrelin.Party.PartyManager.Instance.current_command.command_arg1[ slot, i ] != global::Ixrelin.Party.PartyManager.Instance.stock_command_arg1[ slot, i ] )
					{
						return i;
					}
				}

				return size;
			}

			return 0;
		}

		// 手持ちのパーティコマンド情報を確認
		public static bool IsExistPartyCommand(int slot, out int type, out int element, out int target, out int arg1, out int arg2)
		{
			target = 0;
			type = 0;
			element = 0;
			arg1 = 0;
			arg2 = 0;

			if (null != global::Ixrelin.Party.PartyManager.Instance.current_command)
			{
				// Commands are handed out only while the local snap magic equals the server's
				// turnMagic.
				if ( global::Ixrelin.Party.PartyManager.Instance.snap_magic != global::Ixrelin.Party.PartyManager.Instance.current_command.turnMagic )
				{
					return false;
				}
				if ( (uint)( global::Ixrelin.Party.PartyManager.Instance.current_command.command_step[slot] ) > global::Ixrelin.Party.PartyManager.Instance.command_index[slot] )
				{
					// Decodes the entry at the cursor. An element of 0x3f becomes -1 and a type of
					// 0x3f becomes 0xFFff, so the end marker 0xffff comes back as type 0xFFff with
					// element -1 and target 15.
					target = ( global::Ixrelin.Party.PartyManager.Instance.current_command.command_type[ slot, global::Ixrelin.Party.PartyManager.Instance.command_index[slot] ] & 0xf000) >> 12;
					element = ( global::Ixrelin.Party.PartyManager.Instance.current_command.command_type[ slot, global::Ixrelin.Party.PartyManager.Instance.command_index[slot] ] & 0xFC0) >> 6;
					if ( 0x3f == element )
					{
						element = -1;
					}
					type = global::Ixrelin.Party.PartyManager.Instance.current_command.command_type[ slot, global::Ixrelin.Party.PartyManager.Instance.command_index[slot] ] & 0x3f;
					if ( 0x3f == type )
					{
						type = 0xFFff;
					}
					arg1 = global::Ixrelin.Party.PartyManager.Instance.current_command.command_arg1[ slot, global::Ixrelin.Party.PartyManager.Instance.command_index[slot] ];
					arg2 = global::Ixrelin.Party.PartyManager.Instance.current_command.command_arg2[ slot, global::Ixrelin.Party.PartyManager.Instance.command_index[slot] ];
					// Advancing the cursor makes each call return the next command. ClearCommand
					// resets the cursor for all four slots.
					global::Ixrelin.Party.PartyManager.Instance.command_index[ slot ]++;
					return true;
				}
			}

			return false;
		}


		public static ulong GetPartyCommandTime(int slot)
		{
			if (null != global::Ixrelin.Party.PartyManager.Instance.current_command)
			{
				return global::Ixrelin.Party.PartyManager.Instance.current_command.command_time[slot];
			}

			return 0;
		}

		public static void ClearCommand()
		{
			global::Ixrelin.Party.PartyManager.Instance.command_index[0] = 0;
			global::Ixrelin.Party.PartyManager.Instance.command_index[1] = 0;
			global::Ixrelin.Party.PartyManager.Instance.command_index[2] = 0;
			global::Ixrelin.Party.PartyManager.Instance.command_index[3] = 0;
		}

		public static bool IsFinishMyCommand()
		{
			return IsFinishMyCommand(0 > global::Ixrelin.Party.PartyManager.Instance.my_slot ? 0 : global::Ixrelin.Party.PartyManager.Instance.my_slot);
		}


		public static bool IsFinishMyCommand(int slot)
		{
			if (null != global::Ixrelin.Party.PartyManager.Instance.current_command)
			{
				// No commands means the slot is not finished. Otherwise the slot is finished only
				// when its last command is the end marker. Without any command at all, the result
				// is true.
				if ( 0 == global::Ixrelin.Party.PartyManager.Instance.current_command.command_step[slot] )
				{
					return false;
				}
				if ( 0xFFff != global::Ixrelin.Party.PartyManager.Instance.current_command.command_type[slot, global::Ixrelin.Party.PartyManager.Instance.current_command.command_step[slot]-1] )
				{
					return false;
				}

				return true;
			}

			return true;
		}

		public static bool IsFinishCommand()
		{
			if ( null != global::Ixrelin.Party.PartyManager.Instance.current_command )
			{
				for (int slot = 0; slot < 4; ++slot)
				{
					// Slots with an accessTime of 0 are skipped, so the turn counts as finished
					// once every connected slot has ended with the end marker.
					if ( 0 == global::Ixrelin.Party.PartyManager.Instance.current_command.accessTime[ slot ] )
					{
						continue;
					}
					if ( 0 == global::Ixrelin.Party.PartyManager.Instance.current_command.command_step[ slot ] )
					{
						return false;
					}
					if ( 0xFFff != global::Ixrelin.Party.PartyManager.Instance.current_command.command_type[ slot, global::Ixrelin.Party.PartyManager.Instance.current_command.command_step[ slot ]-1 ] )
					{
						return false;
					}
				}

				return true;
			}

			return true;
		}
		#endregion

		/// <summary>
		/// PARTY_QUEST_LEVEL_006 is 5, so this is 6, the length of PartyLevelMaskTable.
		/// </summary>
		public const int MAX_PARTY_QUEST_LEVEL = (int)PARTY_QUEST_LEVEL.PARTY_QUEST_LEVEL_006 + 1;
		/// <summary>
		/// Matches the nine entries of PartyElementMaskTable and the nine-entry chain-count tables.
		/// </summary>
		public const int MAX_PARTY_ELEMENT = 9;

		public enum PARTY_QUEST_LEVEL
		{
			PARTY_QUEST_LEVEL_001 = 0,
			PARTY_QUEST_LEVEL_002 = 1,
			PARTY_QUEST_LEVEL_003 = 2,
			PARTY_QUEST_LEVEL_004 = 3,
			PARTY_QUEST_LEVEL_005 = 4,
			PARTY_QUEST_LEVEL_006 = 5,
		}

		public enum PARTY_ELEMENT_MASK
		{
			PARTY_ELEMENT_MASK_FIRE = 1 << 0,
			PARTY_ELEMENT_MASK_WATER = 1 << 1,
			PARTY_ELEMENT_MASK_WIND = 1 << 2,
			PARTY_ELEMENT_MASK_SOIL = 1 << 3,
			PARTY_ELEMENT_MASK_LIGHT = 1 << 4,
			PARTY_ELEMENT_MASK_DARK = 1 << 5,
			PARTY_ELEMENT_MASK_SUPPORT = 1 << 6,
			PARTY_ELEMENT_MASK_NONE = 1 << 7,
			PARTY_ELEMENT_MASK_FULL = 1 << 8,
		}

		/// <summary>
		/// Indexed by PARTY_QUEST_LEVEL. For example, level 003 (value 2) gives mask 4.
		/// </summary>
		public static readonly int[] PartyLevelMaskTable = new int[]
		{
			(int) PARTY_LEVEL_MASK.PARTY_LEVEL_MASK_001,
			(int) PARTY_LEVEL_MASK.PARTY_LEVEL_MASK_002,
			(int) PARTY_LEVEL_MASK.PARTY_LEVEL_MASK_003,
			(int) PARTY_LEVEL_MASK.PARTY_LEVEL_MASK_004,
			(int) PARTY_LEVEL_MASK.PARTY_LEVEL_MASK_005,
			(int) PARTY_LEVEL_MASK.PARTY_LEVEL_MASK_006,
		};

		/// <summary>
		/// Indexed by element position 0–8. For example, position 4 gives 16,
		/// PARTY_ELEMENT_MASK_LIGHT.
		/// </summary>
		public static readonly int[] PartyElementMaskTable = new int[]
		{
			(int) PARTY_ELEMENT_MASK.PARTY_ELEMENT_MASK_FIRE,
			(int) PARTY_ELEMENT_MASK.PARTY_ELEMENT_MASK_WATER,
			(int) PARTY_ELEMENT_MASK.PARTY_ELEMENT_MASK_WIND,
			(int) PARTY_ELEMENT_MASK.PARTY_ELEMENT_MASK_SOIL,
			(int) PARTY_ELEMENT_MASK.PARTY_ELEMENT_MASK_LIGHT,
			(int) PARTY_ELEMENT_MASK.PARTY_ELEMENT_MASK_DARK,
			(int) PARTY_ELEMENT_MASK.PARTY_ELEMENT_MASK_SUPPORT,
			(int) PARTY_ELEMENT_MASK.PARTY_ELEMENT_MASK_NONE,
			(int) PARTY_ELEMENT_MASK.PARTY_ELEMENT_MASK_FULL,
		};

		public enum PARTY_LEVEL_MASK
		{
			/// <summary>
			/// Each mask is 1 shifted by its level's value, so 001–006 occupy bits 0–5.
			/// GetFindLevelEnableFilter's 0x000f covers the first four.
			/// </summary>
			PARTY_LEVEL_MASK_001 = 1 << ( ( int ) PARTY_QUEST_LEVEL.PARTY_QUEST_LEVEL_001 ),
			PARTY_LEVEL_MASK_002 = 1 << ( ( int ) PARTY_QUEST_LEVEL.PARTY_QUEST_LEVEL_002 ),
			PARTY_LEVEL_MASK_003 = 1 << ( ( int ) PARTY_QUEST_LEVEL.PARTY_QUEST_LEVEL_003 ),
			PARTY_LEVEL_MASK_004 = 1 << ( ( int ) PARTY_QUEST_LEVEL.PARTY_QUEST_LEVEL_004 ),
			PARTY_LEVEL_MASK_005 = 1 << ( ( int ) PARTY_QUEST_LEVEL.PARTY_QUEST_LEVEL_005 ),
			PARTY_LEVEL_MASK_006 = 1 << ( ( int ) PARTY_QUEST_LEVEL.PARTY_QUEST_LEVEL_006 ),
		}

		// 部屋人数上限
		public const int PARTY_MEMBER_MAX = 4;
		// ロール編成数
		public const int PARTY_ROLE_SET_MAX = 6;
		// ロール最大レベル
		public const int PARTY_ROLE_MAX_LEVEL = 200;
		// スタンプデッキの最大数
		public const int StampDeckMax = 3;
		// スタンプデッキのスロット最大数
		public const int StampDeckSlotMax = 8;
		// 全滅時回復
		public const int RevicalSlotAll = 5;
	}
}
