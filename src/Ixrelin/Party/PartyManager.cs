/*
 * Holds the state of a multiplayer party battle and builds the party-related lists shown to the
 * player, all reached through the static Instance. Update runs a resource-refresh state machine
 * one step per call, driven by flags that RefreshResource and RefresParameter set. LateUpdateEnd
 * polls the battle server on a timer, queuing at most one async party command at a time and
 * tracking it through m_TaskId. GetPartyQuestPack and GetPartyQuest turn quest sheet records into
 * PartyQuest entries grouped by level. GetPartyItems turns item sheet records into PartyItem
 * entries, each with a chain of PartyItemExchangeInfo recipes.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Ixrelin.App;
using Ixrelin.Db;
using Ixrelin.Battle;
using Ixrelin.Network;

namespace Ixrelin.Party
{
	/// <summary>
	/// Most fields are public and are read and written through PartyManager.Instance, so the battle
	/// fields act as state shared with other code.
	/// </summary>
	public class PartyManager
		: IManager
	{
		/// <summary>
		/// Steps of the refresh state machine in Update. NONE is the idle state and the default
		/// value of partyStatus.
		/// </summary>
		public enum PartyStatus
		{
			PartyStatus_NONE,
			PartyStatus_RefreshResource,
			PartyStatus_LoadResource,
			PartyStatus_LoadResourceWait,
			PartyStatus_LoadAbilityResource,
			PartyStatus_LoadAbilityResourceWait,
		}

		/// <summary>
		/// Display data for one party quest, filled by GetPartyQuest. The two-dimensional summon
		/// arrays are indexed by summon first and by slot second.
		/// </summary>
		public class PartyQuest
		{
			/// <summary>
			/// Column index into summon_attributes. Max (3) is the column count, not a slot.
			/// </summary>
			public enum SummonAttributeIndex
			{
				AttributeMain,
				AttributeSub0,
				AttributeSub1,
				Max,
			};
			/// <summary>
			/// Column index into summon_enemytype_spritenames. Max (4) is the column count.
			/// </summary>
			public enum SummonEnemyTypeSpriteIndex
			{
				EnemyTypeMain0,
				EnemyTypeMain1,
				EnemyTypeSub0,
				EnemyTypeSub1,
				Max,
			};

			public string							quest_id;
			public int								level;
			public int								priority;
			public string							title;
			public int								battle_time_second;
			public string							campaignId;
			public string							term_label;
			public string							term_id;
			/// <summary>
			/// Equals the length of the first dimension of every summon_* array.
			/// </summary>
			public int								summon_count;
			public ElementAttributeType[,]	summon_attributes;
			public string[,]						summon_enemytype_spritenames;
			public string[]							summon_label;
			public string[]							summon_image;
			public string[]							summon_helps;
			public int								battle_count;
			public int								battle_stamina;
			public string							noticeTextId;
			public bool								clear;

			/// <summary>
			/// Returns true only when the term string is exactly "on". Any other value, including
			/// an empty string, gives false.
			/// </summary>
			public bool IsEnableTerm()
			{
				if (App.Api.GetTermString(term_id) == "on") return true;
				return false;
			}

			public bool IsNoticeTerm()
			{
				// ■U7663 有効期限の猶予に関する調査および対応
				// notice の場合もenable扱いにして問題ない
				if (App.Api.GetTermString(term_id) == "notice") return true;
				return false;
			}

			/// <summary>
			/// Can call GetTermString twice, once for "on" and once for "notice".
			/// </summary>
			public bool IsTermQuest() // Notice QuestとEnable Questの総称。
			{
				return IsEnableTerm() || IsNoticeTerm();
			}

			/// <summary>
			/// Uses the overload that fills a TermStringTime and ignores its string result. Callers
			/// read start_time and end_time from the returned object.
			/// </summary>
			public App.Api.TermStringTime GetTermTime()
			{
				App.Api.TermStringTime ret = new App.Api.TermStringTime();
				App.Api.GetTermString(term_id, ret);
				return ret;
			}

			/// <summary>
			/// Follows quest, then battle data, then enemy pack, then enemy, then drop table, then
			/// item. It collects each item ID once, orders the IDs by the integer value in
			/// StringRecordSheet, and returns their labels. The list is empty when no drops are
			/// found.
			/// </summary>
			public List<DbManager.ItemLabel> GetDropItemList()
			{
				HashSet<string> itemSet = new HashSet<string>();
				// QuestIDからドロップテーブル名の配列を取り出す。
				DataSheet.TextSheet2.TextRecord questTable = DataSheet.TextSheet2.Find(quest_id);
				// Each non-empty line of the quest record is a battle data ID.
				for (int battleDataIndex = 0; battleDataIndex < questTable.CountLines(); battleDataIndex++)
				{
					// 出現するエネミーパックからドロップテーブルを出す。
					string battleDataID = questTable.GetLine(battleDataIndex);
					if (string.IsNullOrEmpty(battleDataID))
					{
						continue;
					}

					DataSheet.RecordSheet15.Record battleTable = DataSheet.RecordSheet15.Find(battleDataID);
					// The battle record's icon field holds the enemy pack ID.
					string enemyPackID = battleTable.GetIcon();
					// 出現するエネミーパックからドロップテーブルを出す。
					DataSheet.LevelSheet.LevelRecord enemyPackTable = DataSheet.LevelSheet.Find(enemyPackID);
					for (int enemyDataIndex = 0; enemyDataIndex < enemyPackTable.CountTags(); enemyDataIndex++)
					{
						// ドロップテーブルからドロップするアイテムを出す。
						string enemyDataID = enemyPackTable.GetTag(enemyDataIndex);
						if (string.IsNullOrEmpty(enemyDataID))
						{
							continue;
						}
						DataSheet.ConfigSheet2.Record enemyTable = DataSheet.ConfigSheet2.Find(enemyDataID);

						// もとのドロップテーブルから設定されているアイテム列を装備ID順に並び替える。
						for (int dropItemListIndex = 0; dropItemListIndex < enemyTable.CountStrings(); dropItemListIndex++)
						{
							string dorpItemListID = enemyTable.GetStringAt(dropItemListIndex);
							string tableChenege = string.Empty;
							// For drop-list slots 0 to 3, a non-empty note, label, code or icon on
							// the enemy pack at the same enemy index replaces the enemy's own drop
							// list ID. Slots 4 and above always keep the enemy's value. For
							// example, slot 1 with pack label "X" reads table "X".
							switch (dropItemListIndex)
							{
								case 0:
									tableChenege = enemyPackTable.GetNote(enemyDataIndex);
									break;
								case 1:
									tableChenege = enemyPackTable.GetLabel(enemyDataIndex);
									break;
								case 2:
									tableChenege = enemyPackTable.GetCode(enemyDataIndex);
									break;
								case 3:
									tableChenege = enemyPackTable.GetIcon(enemyDataIndex);
									break;
								default:
									break;
							}
							if (!string.IsNullOrEmpty(tableChenege))
							{
								dorpItemListID = tableChenege;
							}

							DataSheet.MultiColumnSheet.MultiColumnRecord dropItemListTable = DataSheet.MultiColumnSheet.Find(dorpItemListID);
							for (int itemIndex = 0; itemIndex < dropItemListTable.CountStringsA(); itemIndex++)
							{
								string itemID = dropItemListTable.ReadStringA(itemIndex);
								// Empty IDs and the "iNone" marker are not counted as drops.
								if (string.IsNullOrEmpty(itemID) ||
									(itemID == "iNone"))
								{
									continue;
								}
								// The set drops duplicates, so an item dropped by several enemies
								// or tables appears once.
								itemSet.Add(itemID);
							}
						}
					}
				}

				// sortアイテムで小さい番号から並び替えして、リスト化して返す。
				List<DbManager.ItemLabel> itemLableList = new List<DbManager.ItemLabel>();
				if (0 < itemSet.Count)
				{
					// The set is copied into an array because a HashSet has no index to sort by.
					// Items with equal sort values keep the set's enumeration order.
					string[] resultItemsCList = new string[itemSet.Count];
					int itemIndex = 0;
					foreach (string itemID in itemSet)
					{
						resultItemsCList[itemIndex] = itemID;
						itemIndex++;
					}

					// アイテムの並び替え
					for (int targetIndex = 0; targetIndex < resultItemsCList.Length - 1; targetIndex++)
					{
						// 要素番号の大きい配列と小さい配列を比べる。
						for (int i = targetIndex + 1; i < resultItemsCList.Length; i++)
						{
							DataSheet.StringRecordSheet.StringRecord item_l = DataSheet.StringRecordSheet.Find(resultItemsCList[targetIndex]);
							DataSheet.StringRecordSheet.StringRecord item_s = DataSheet.StringRecordSheet.Find(resultItemsCList[i]);
							if (item_l.GetIntValue() > item_s.GetIntValue())
							{
								string swapItemID = resultItemsCList[targetIndex];
								resultItemsCList[targetIndex] = resultItemsCList[i];
								resultItemsCList[i] = swapItemID;
							}
						}
					}

					for (int resultIndex = 0; resultIndex < resultItemsCList.Length; resultIndex++)
					{
						// Labels are added in sorted order.
						itemLableList.Add(Db.Api.GetItemLabel(resultItemsCList[resultIndex]));
					}
				}
				return itemLableList;
			}
		}

		/// <summary>
		/// questPacks[n] holds the quests whose level (line count) is n+1. An index stays null when
		/// no record has that level.
		/// </summary>
		public class PartyQuestPack
		{
			public List<PartyQuest>[]	questPacks;
		}

		/// <summary>
		/// Chooses the grade filter in GetPartyItems: AbilityCard takes grade 0, MaterialCard takes
		/// grade 1, and Other takes grade 2 and above.
		/// </summary>
		public enum PartyItemType
		{
			PartyItemType_AbilityCard,
			PartyItemType_MaterialCard,
			PartyItemType_Other,
		}

		/// <summary>
		/// One stamp with a lazily cached sheet record. deck_index -1 means the stamp is not placed
		/// in a deck table.
		/// </summary>
		public class StampInfo
		{
			/// <summary>
			/// Builds the key from "st" plus the ID padded to four digits. For example, 7 gives
			/// "st0007".
			/// </summary>
			public static DataSheet.RecordSheetTwo2.SheetRecordTwo getStamp(int stampid)
			{
				return DataSheet.RecordSheetTwo2.Find("st" + stampid.ToString("D4"));
			}
			/// <summary>
			/// Looks the record up again when the cache is empty or the data pack index has changed
			/// since the last lookup, so a pack switch never serves a record from the old pack.
			/// </summary>
			public DataSheet.RecordSheetTwo2.SheetRecordTwo getStamp()
			{
				if (dsStamp == null || dsPackIndex != DataSheet.Api.GetDsPackIndex())
				{
					dsPackIndex = DataSheet.Api.GetDsPackIndex();
					dsStamp = getStamp(this.stampid);
				}
				return dsStamp;
			}

			public int							stampid;
			public int							sort;
			public bool							new_flag;
			public Api.PARTY_ROLE_TYPE			type;
			public int							deck_index = -1;

			/// <summary>
			/// When the stamp sits in a deck, writes the new ID into the role's table at row
			/// deck_index/8 and column deck_index%8. For example, deck_index 11 goes to [1,3].
			/// Clearing dsStamp afterwards makes the next getStamp fetch the new record.
			/// </summary>
			public void ResetStampId(int id)
			{
				if (deck_index >= 0)
				{
					uint[,] info = null;
					if (type == Api.PARTY_ROLE_TYPE.PARTY_ROLE_TYPE_ATTAKER)
					{
						info = DbManager.Instance.stamp_info;
					}
					else if (type == Api.PARTY_ROLE_TYPE.PARTY_ROLE_TYPE_BREAKER)
					{
						info = DbManager.Instance.stamp_info2;
					}
					else if (type == Api.PARTY_ROLE_TYPE.PARTY_ROLE_TYPE_DEFFENDER)
					{
						info = DbManager.Instance.stamp_info3;
					}
					else if (type == Api.PARTY_ROLE_TYPE.PARTY_ROLE_TYPE_SUPORTOR)
					{
						info = DbManager.Instance.stamp_info4;
					}
					int aidx = deck_index / 8;
					int bidx = deck_index % 8;
					info[aidx, bidx] = (uint)id;
				}

				stampid = id;
				dsStamp = null;
			}

			public string GetImage()
			{
				return getStamp().GetImage();
			}
			public string GetSound()
			{
				return getStamp().GetSound();
			}
			public string GetText()
			{
				return getStamp().GetText();
			}
			/// <summary>
			/// stamp_table_new is a bitfield of 32-bit words. Stamp 37 maps to word 1, bit 5. IDs
			/// above 1000 always report false.
			/// </summary>
			public bool IsNewFlag()
			{
				if (stampid > 1000) return false;
				int idx = stampid / 32;
				int bit = stampid % 32;
				if ((DbManager.Instance.stamp_table_new[idx] & (1 << bit)) != 0)
				{
					return true;
				}
				return false;
			}
			/// <summary>
			/// Clears the same bit IsNewFlag reads. The shift is done on uint so the mask for bit
			/// 31 stays unsigned.
			/// </summary>
			public void ClearNewFlag()
			{
				if (stampid > 1000) return;
				int idx = stampid / 32;
				int bit = stampid % 32;
				DbManager.Instance.stamp_table_new[idx] &= ~((uint)1 << bit);
			}

			private DataSheet.RecordSheetTwo2.SheetRecordTwo dsStamp;
			private int dsPackIndex;
		}

		/// <summary>
		/// One exchange recipe: up to four materials, a multiplier exchangeNum kept between 1 and
		/// exchangeNumMax by the can* checks, and a priority that List.Sort uses through CompareTo.
		/// </summary>
		public class PartyItemExchangeInfo: IComparable
		{
			const int exchangeNumMax = 10;

			/// <summary>
			/// Fills all four slots so SetInfo and the material checks never meet a null entry.
			/// </summary>
			public PartyItemExchangeInfo()
			{
				for(int i = 0 ; i < exchangeMaterials.Length; i++)
				{
					exchangeMaterials[i] = new MaterialInfo();
				}
			}

			/// <summary>
			/// Negative when this recipe has the lower priority, so sorting puts lower priorities
			/// first.
			/// </summary>
			public int CompareTo(object other)
			{
				return priority - ((PartyItemExchangeInfo)other).priority;
			}

			/// <summary>
			/// True only if every material covers n exchanges. Unused slots always pass.
			/// </summary>
			public bool CanNExchange(int n)
			{
				for (int i = 0; i < exchangeMaterials.Length; i++)
				{
					if (!exchangeMaterials[i].IsNItemEnough(n))
						return false;
				}

				return true;
			}

			/// <summary>
			/// Allows one more exchange only if the count is below 10, materials cover
			/// exchangeNum+1, the recipe is not once-only, and the card folder would not overflow.
			/// For example, 95 of 100 cards, itemCount 2 and exchangeNum 2 give 95+6=101, which
			/// exceeds 100, so the result is false.
			/// </summary>
			public bool canIncreaseExchangeNum()
			{
				return exchangeNum < exchangeNumMax &&
					CanNExchange(exchangeNum + 1) && !isOnce &&
					!(Db.Api.GetCardFolderCount(false) + (itemCount * (exchangeNum + 1)) > Db.Api.GetCardFolderMaxCount(false));
			}

			public bool canDecleaseExchangeNum()
			{
				return exchangeNum > 1;
			}

			/// <summary>
			/// Adds n without clamping against 1 or exchangeNumMax and returns the new count.
			/// </summary>
			public int AddExchangeNum(int n)
			{
				exchangeNum += n;
				return exchangeNum;
			}

			public void resetExchangeNum()
			{
				exchangeNum = 1;
			}

			public bool CanExchange()
			{
				return CanNExchange(1);
			}

			/// <summary>
			/// Both ulong.MaxValue (the default) and 0 mean the recipe has no end time.
			/// </summary>
			public bool HasEndTime()
			{
				return endTime != ulong.MaxValue && endTime != 0;
			}

			/// <summary>
			/// Whole days are truncated and then 1 is added. For example, 1.5 days left gives 2,
			/// and under one day gives 1.
			/// </summary>
			public int DayLeft()
			{
				ulong serverTime = Db.Api.GetRealtimeFromServer();
				return (int)((endTime - serverTime) / 86400) + 1;
			}

			/// <summary>
			/// Recomputes owned totals from partyItem. The index is parsed from characters 6 to 9
			/// of the item ID, so "0012" there selects index 12. A failed parse leaves idx at 0.
			/// </summary>
			public void UpdateExchangeItemTotal()
			{
				for(int i = 0 ; i < exchangeMaterials.Length; i++)
				{
					if (exchangeMaterials [i].itemId != string.Empty)
					{
						int idx;
						int.TryParse (exchangeMaterials [i].itemId.Substring (6, 4), out idx);
						exchangeMaterials [i].itemTotal = (int)DbManager.Instance.partyItem [idx];
					}
				}
			}

			/// <summary>
			/// One material slot: the count required per exchange and the count owned.
			/// </summary>
			public class MaterialInfo
			{
				public MaterialInfo()
				{

				}
				public void SetInfo(string itemId, int itemCount, int itemTotal)
				{
					this.itemId		 = itemId;
					this.itemRequiredNum = itemCount;
					this.itemTotal   = itemTotal;
				}
				public bool IsItemEnough()
				{
					return IsNItemEnough(1);
				}
				/// <summary>
				/// An empty itemId marks an unused slot and always counts as enough. For example, 3
				/// required, n=2 and 5 owned gives 6&gt;5, so the result is false.
				/// </summary>
				public bool IsNItemEnough(int n)
				{
					if (itemId == string.Empty)
						return true;
					
					return !(itemRequiredNum * n > itemTotal);
				}
				public bool IsTermItem()
				{
					return Db.Api.isTermItem (itemId);
				}

				public string itemId;
				public int itemRequiredNum;
				public int itemTotal;
			}

			public string itemId;
			public MaterialInfo[] exchangeMaterials = new MaterialInfo[4];
			public int priority;
			public bool isOnce = false;
			public int exchangeNum = 1;
			public int itemCount = 0;
			public ulong endTime = ulong.MaxValue;
		}

		/// <summary>
		/// A shop entry built by GetPartyItems, holding the active exchange recipes from its record
		/// chain.
		/// </summary>
		public class PartyItem
		{
			public PartyItem()
			{

			}

			public bool CanExchangeAny()
			{
				for (int i = 0; i < exchangeInfo.Count; i++)
				{
					if (exchangeInfo[i].CanExchange ())
						return true;
				}
				return false;
			}

			public bool HasEndTimeAny()
			{
				for(int i = 0 ; i < exchangeInfo.Count; i++)
				{
					if (exchangeInfo[i].HasEndTime ())
						return true;
				}
				return false;
			}

			/// <summary>
			/// Returns true for an empty recipe list, because no recipe fails the check.
			/// </summary>
			public bool HasEndTimeAll()
			{
				for(int i = 0 ; i < exchangeInfo.Count; i++)
				{
					if (!exchangeInfo[i].HasEndTime ())
						return false;
				}
				return true;
			}

			public void UpdateExchangeInfo()
			{
				for (int i = 0; i < exchangeInfo.Count; i++)
				{
					exchangeInfo [i].UpdateExchangeItemTotal ();
				}
			}
		 
			/// <summary>
			/// True when at least one recipe was active when the item was built.
			/// </summary>
			public bool IsSale()
			{
				return exchangeInfo.Count > 0;
			}

			public string							itemid;
			public int								priority;
			public List<PartyItemExchangeInfo>		exchangeInfo = new List< PartyItemExchangeInfo >();	// 交換できるもの
			public bool								once;
			public bool								fair; // フェアか
			public DbManager.MailItem				mailItem;
		}

		/// <summary>
		/// Capacity of each slot's row in the stock_command_* arrays.
		/// </summary>
		public const int						PARTY_COMMAND_MAX = 16;

		public PartyHeaderSaveData				current_party;
		public PartySaveData					current_data = new PartySaveData();
		public PartyCommonSaveData				current_command;
		public ulong							player_stamp_create_time;
		public ulong							player_stamp_create_time_snap;
		public ulong							player_stamp_do_time;
		/// <summary>
		/// Per-slot arrays sized 4 match PARTY_MEMBER_MAX and are indexed by party slot.
		/// </summary>
		public ulong[]							stamp_create_time = new ulong[4];
		public ulong[]							stamp_do_time = new ulong[4];
		public int								player_stamp_id;
		public int								my_slot = -1;
		public uint[]							command_index = new uint[4];
		public uint[]							send_hp = new uint[4];
		public uint[,]							send_ele = new uint[4,2];
		/// <summary>
		/// Enemy-side arrays hold 8 entries, one per enemy.
		/// </summary>
		public uint[]							send_e_hp = new uint[8];
		public bool								create_quest_reception;
		public bool								create_item_exchange;
		/// <summary>
		/// InitHost restores this same starting value.
		/// </summary>
		public uint								snap_magic = 0x03000000u;
		public uint[]							snap_e_hp = new uint[8];
		public uint[]							snap_hp = new uint[4];
		public uint[]							snap_revival = new uint[4];
		/// <summary>
		/// The stock_command_* arrays are indexed by [slot, entry]. stock_command_index holds a
		/// per-slot index that LateUpdateEnd compares against the send index.
		/// </summary>
		public int[,]							stock_command_type = new int[4,PARTY_COMMAND_MAX];
		public int[,]							stock_command_arg1 = new int[4,PARTY_COMMAND_MAX];
		public int[,]							stock_command_arg2 = new int[4,PARTY_COMMAND_MAX];
		public int[]							stock_command_index = new int[4];

		public byte[]							snap_data;
		public uint								send_sequenceIndex;

		public bool								write_role_info;
		public bool								need_update_command;

		public bool								destroy_emeny;
		public int								snap_battleStep;
		public bool								exit_battle;
		public bool								exec_battle;
		public bool								ready_battle;
		public bool								force_battle_step;
		public PartyHeaderSaveData				froce_party;
		public uint								froce_sequenceIndex;

		public int								restart_party_id = 0;

		public int[]							connect_command_count = new int[4];
		public string							connect_quest_id = string.Empty;
		public Api.PARTY_SLOT_TYPE[]			connect_role_type = new Api.PARTY_SLOT_TYPE[4];
		public int[]							connect_role_deck_type = new int[4];
		public int								connect_party_id;
		public int								connect_find_party_level;
		public int								connect_find_party_elem;
		public int								connect_join_party_slot;
		public int								connect_exec_key;
		public int								connect_my_role;
		public string							connect_party_comment = string.Empty;
		/// <summary>
		/// uint.MaxValue is the starting value before any stamp is chosen.
		/// </summary>
		public uint								connect_stamp_id = uint.MaxValue;
		public int								connect_find_range;
		/// <summary>
		/// -1 means no revival slot.
		/// </summary>
		public int								connect_revival_slot = -1;

		public int								test_step;
		public int								test_party_current;
		public int								test_snap_step;
		public bool								test_send_snap;
		public Api.SnapStepType					test_snap_type;

		public bool								connect_ready_ok;
		public bool								connect_ready_cancel;
		public int 								connect_low_level;

		/// <summary>
		/// Created once when the type loads. The instance methods also reach shared state through
		/// this field.
		/// </summary>
		public static PartyManager				Instance = new PartyManager();
		public const int						PARTY_MEMBER_MAX = 4;	// 1 パーティの人数 (PARTY_MEMBER_TYPE の NPC1..NPC3 と ME)

		/// <summary>
		/// True while the refresh state machine is idle, so no resource load is in progress.
		/// </summary>
		public bool IsPartyStatusNone()
		{
			if (partyStatus == PartyStatus.PartyStatus_NONE) return true;
			return false;
		}
		private PartyStatus						partyStatus;

		private bool							request_refresh_resource;
		private bool							request_refresh_parameter;
		/// <summary>
		/// ID of the last queued async task. LateUpdateEnd waits until this task no longer exists
		/// before queuing another.
		/// </summary>
		private uint							m_TaskId;

		/// <summary>
		/// Tick count of the last send. It starts at 0, so the first poll sends at once.
		/// </summary>
		private long							connectDate;

        public string							Name() { return "PartyManager"; }
        public void								Init() { }
        public void								Final() { }

		/// <summary>
		/// These calls only set flags. Update consumes them over the following frames.
		/// </summary>
		public void								RefreshResource() { request_refresh_resource = true; }
		public void								RefresParameter() { request_refresh_parameter = true; }

		/// <summary>
		/// Prepares state for hosting a battle. It reuses or creates current_data, resets the
		/// snapshot and battle flags, and clears the command stock. It then sets every player HP to
		/// 1, every element value to 0, and every enemy HP to int.MaxValue.
		/// </summary>
		public void InitHost()
		{
			if (current_data == null) current_data = new PartySaveData();
			else current_data.Init();
			snap_magic = 0x03000000u;
			connect_revival_slot = -1;
			connect_exec_key = 0;
			snap_battleStep = 0;
			exit_battle = false;
			exec_battle = true;
			Api.ClearCommandStock();
			PartyManager.Instance.send_hp[0] = 1;
			PartyManager.Instance.send_hp[1] = 1;
			PartyManager.Instance.send_hp[2] = 1;
			PartyManager.Instance.send_hp[3] = 1;
			PartyManager.Instance.send_ele[0,0] = 0;
			PartyManager.Instance.send_ele[0,1] = 0;
			PartyManager.Instance.send_ele[1,0] = 0;
			PartyManager.Instance.send_ele[1,1] = 0;
			PartyManager.Instance.send_ele[2,0] = 0;
			PartyManager.Instance.send_ele[2,1] = 0;
			PartyManager.Instance.send_ele[3,0] = 0;
			PartyManager.Instance.send_ele[3,1] = 0;
			// int.MaxValue stored into the uint array becomes 2147483647.
			PartyManager.Instance.send_e_hp[0] = int.MaxValue;
			PartyManager.Instance.send_e_hp[1] = int.MaxValue;
			PartyManager.Instance.send_e_hp[2] = int.MaxValue;
			PartyManager.Instance.send_e_hp[3] = int.MaxValue;
			PartyManager.Instance.send_e_hp[4] = int.MaxValue;
			PartyManager.Instance.send_e_hp[5] = int.MaxValue;
			PartyManager.Instance.send_e_hp[6] = int.MaxValue;
			PartyManager.Instance.send_e_hp[7] = int.MaxValue;
		}
		
        /// <summary>
        /// Advances one step per call, so the wait states span frames. A parameter request goes
        /// from RefreshResource straight back to NONE. A resource request loads NPC1 to NPC3, waits
        /// for them, and loads their ability resources. Because request_refresh_resource is cleared
        /// only at the final wait, a single request runs the whole chain twice before returning to
        /// NONE. If both flags are set, the parameter pass finishes first and the resource flag
        /// starts a new pass on the next call.
        /// </summary>
        public void								Update()
		{
			switch (partyStatus)
			{
			case PartyStatus.PartyStatus_NONE:
				if (request_refresh_resource) 
				{
					partyStatus = PartyStatus.PartyStatus_RefreshResource;
				}
				// Both flags lead to the same state. RefreshResource decides which path follows.
				if (request_refresh_parameter) 
				{
					partyStatus = PartyStatus.PartyStatus_RefreshResource;
				}
				break;
			case PartyStatus.PartyStatus_RefreshResource:
				Db.Api.CalcPartyPlayerStatus();
				if (current_data != null)
				{
					current_data.InitMultiBattleData();
				}
				if (request_refresh_parameter) 
				{
					request_refresh_parameter = false;
					partyStatus = PartyStatus.PartyStatus_NONE;
				}
				else 
				{
					partyStatus = PartyStatus.PartyStatus_LoadResource;
				}
				break;
			case PartyStatus.PartyStatus_LoadResource:
				Db.Api.ReloadPartyResource(Api.PARTY_MEMBER_TYPE.PARTY_MEMBER_TYPE_NPC1);
				Db.Api.ReloadPartyResource(Api.PARTY_MEMBER_TYPE.PARTY_MEMBER_TYPE_NPC2);
				Db.Api.ReloadPartyResource(Api.PARTY_MEMBER_TYPE.PARTY_MEMBER_TYPE_NPC3);
				partyStatus = PartyStatus.PartyStatus_LoadResourceWait;
				break;
			case PartyStatus.PartyStatus_LoadResourceWait:
				// Each NPC must report idle before the machine moves on. Otherwise the state is
				// kept and checked again on the next call.
				if (!Db.Api.IsPartyStatusNone(Api.PARTY_MEMBER_TYPE.PARTY_MEMBER_TYPE_NPC1)) break;
				if (!Db.Api.IsPartyStatusNone(Api.PARTY_MEMBER_TYPE.PARTY_MEMBER_TYPE_NPC2)) break;
				if (!Db.Api.IsPartyStatusNone(Api.PARTY_MEMBER_TYPE.PARTY_MEMBER_TYPE_NPC3)) break;
				partyStatus = PartyStatus.PartyStatus_LoadAbilityResource;
				break;
			case PartyStatus.PartyStatus_LoadAbilityResource:
				Db.Api.RefreshPartyAbilityResource(Api.PARTY_MEMBER_TYPE.PARTY_MEMBER_TYPE_NPC1);
				Db.Api.RefreshPartyAbilityResource(Api.PARTY_MEMBER_TYPE.PARTY_MEMBER_TYPE_NPC2);
				Db.Api.RefreshPartyAbilityResource(Api.PARTY_MEMBER_TYPE.PARTY_MEMBER_TYPE_NPC3);
				partyStatus = PartyStatus.PartyStatus_LoadAbilityResourceWait;
				break;
			case PartyStatus.PartyStatus_LoadAbilityResourceWait:
				if (!Db.Api.IsPartyStatusNone(Api.PARTY_MEMBER_TYPE.PARTY_MEMBER_TYPE_NPC1)) break;
				if (!Db.Api.IsPartyStatusNone(Api.PARTY_MEMBER_TYPE.PARTY_MEMBER_TYPE_NPC2)) break;
				if (!Db.Api.IsPartyStatusNone(Api.PARTY_MEMBER_TYPE.PARTY_MEMBER_TYPE_NPC3)) break;
				if (request_refresh_resource)
				{
					request_refresh_resource = false;
					partyStatus = PartyStatus.PartyStatus_RefreshResource;
				}
				else
				{
					partyStatus = PartyStatus.PartyStatus_NONE;
				}
				break;
			}
		}
        public void								UpdateEnd() { }
        public void								LateUpdate() { }
        /// <summary>
        /// Runs only in party mode while the battle executes, with both headers present, the host
        /// not lost, the battle not exited, no earlier task still running and no party mutex held.
        /// The send interval is 0 ms when there is pending work, 500 ms when a command update is
        /// requested, and 1000 ms otherwise. The revival check below runs on every such call,
        /// whether or not the interval elapsed.
        /// </summary>
        public void								LateUpdateEnd()
		{
			if (App.Api.IsPartyMode() &&
				exec_battle &&
				current_command != null &&
				current_party != null &&
				!current_command.IsLoseHost() &&
				!current_command.IsExitBattle() &&
				!App.Api.IsExistTaskId(m_TaskId) &&
				!PartyMutex.IsPartyMutex())
			{
				int interval = 1000;
				if (snap_data != null || current_data.snapMagic != current_command.snapMagic || Api.GetSendCommandIndex() != Instance.stock_command_index[0])
				{
					interval = 0;
				}
				else if (Instance.need_update_command)
				{
					interval = 500;
				}
				// Ticks are 100 ns, so dividing by 10000 gives milliseconds. A gap of 6,000,000
				// ticks is 600 ms, which passes the 500 ms interval but not the 1000 ms one. Abs
				// also lets a clock moved backwards trigger a send.
				long curtick = System.DateTime.Now.Ticks;
				if (System.Math.Abs((int)((curtick - connectDate) / 10000)) > interval)
				{
					Instance.need_update_command = false;
					connectDate = System.DateTime.Now.Ticks;
					// Commands are chosen in this order: resync the snapshot when the magic
					// differs, send this slot's input while in the input step, upload pending
					// snapshot data, or else a plain battle update.
					if (current_data.snapMagic != current_command.snapMagic)
					{
						NetworkManager.ExecPartyCommandArg arg = new NetworkManager.ExecPartyCommandArg();
						arg.command = "UpdateSnapBattle";
						Api.SetHostId((int)current_party.magic);
						m_TaskId = App.Api.AddMainAsyncCommand(
							NetworkManager.execPartyCommand,
							arg);
					}
					else if (Api.GetSnapStepType() == Api.SnapStepType.SnapStepType_INPUT &&
						Api.GetSendCommandIndex(Instance.my_slot) != Instance.stock_command_index[Instance.my_slot])
					{
						NetworkManager.ExecPartyCommandArg arg = new NetworkManager.ExecPartyCommandArg();
						arg.command = "UpdateBattle";
						Api.SetHostId((int)current_party.magic);
						m_TaskId = App.Api.AddMainAsyncCommand(
							NetworkManager.execPartyCommand,
							arg);
					}
					else if (Instance.snap_data != null)
					{
						NetworkManager.ExecPartyCommandArg arg = new NetworkManager.ExecPartyCommandArg();
						arg.command = "SnapBattle";
						Api.SetHostId((int)current_party.magic);
						m_TaskId = App.Api.AddMainAsyncCommand(
							NetworkManager.execPartyCommand,
							arg);
					}
					else
					{
						NetworkManager.ExecPartyCommandArg arg = new NetworkManager.ExecPartyCommandArg();
						arg.command = "UpdateBattle";
						Api.SetHostId((int)current_party.magic);
						m_TaskId = App.Api.AddMainAsyncCommand(
							NetworkManager.execPartyCommand,
							arg);
					}
				}
				// When the client and server continue identifiers differ, a BattleContinue command
				// is queued. Otherwise the exec key is derived from the seed times this slot's
				// revival key, truncated to int.
				if (Api.IsReserveRevival(true))
				{
					if (Db.Api.GetClientContinueIdentifier() !=
						Db.Api.GetServerConnectIdentifier())
					{
						m_TaskId = App.Api.AddMainAsyncCommand(
							NetworkManager.execCommand,
							"BattleContinue");
					}
					else
					{
						Instance.connect_exec_key = (int)(Instance.current_command.initSeed * Instance.current_command.revival_key[Instance.my_slot]);
					}
				}
				Api.CheckAppSuspend();
			}
		}

		/// <summary>
		/// Linear scan that returns the description of the first row whose quantity equals the enum
		/// value, or an empty string when no row matches.
		/// </summary>
		private string _GetEnemyType2SpriteName(EnemyType type)
		{
			foreach (var row in DataSheet.SimpleSheet.GetRecords())
			{
				if (row.GetQuantity() == (int)type)
				{
					return row.GetDescription();
				}
			}
			return string.Empty;
		}

		/// <summary>
		/// Copies the record fields, then sorts each battle's enemies into summons (those with an
		/// asset path) and other enemies. otherMonsterIDLClist holds one list per non-empty battle
		/// and is read by summon index, pairing summon i with battle i's other enemies.
		/// </summary>
		public PartyQuest GetPartyQuest(DataSheet.TextSheet2.TextRecord elem)
		{
			PartyQuest ret = new PartyQuest();
			ret.quest_id               = elem.GetId();
			ret.level                  = elem.GetLineCount();
			ret.title                  = elem.GetFooter();
			ret.clear                  = Api.IsClearQuest(elem.GetId());
			ret.battle_stamina         = elem.GetPage();
			ret.battle_time_second     = elem.GetPosition();
			ret.noticeTextId           = elem.GetCategory();
			ret.campaignId             = elem.GetLabel();
			ret.term_label             = elem.GetBody();
			ret.term_id                = elem.GetHeader();
			// Priority is the term start time, truncated to int, plus the record version.
			// GetPartyQuestPack sorts by this value.
			ret.priority               = (int)ret.GetTermTime().start_time + elem.GetVersion();
			ret.battle_count           = 0;
			List<string> sumnonIDList = new List<string>();
			List<List<string>> otherMonsterIDLClist = new List<List<string>>();
			for (int battleDataIndex = 0; battleDataIndex < elem.CountLines(); battleDataIndex++)
			{
				string battleDataid = elem.GetLine(battleDataIndex);
				if (!string.IsNullOrEmpty(battleDataid))
				{
					// Counts only non-empty battle lines.
					ret.battle_count++;
					DataSheet.RecordSheet15.Record battleDataTable = DataSheet.RecordSheet15.Find(battleDataid);
					string enemyPackid = battleDataTable.GetIcon();
					DataSheet.LevelSheet.LevelRecord enemyPackTable = DataSheet.LevelSheet.Find(enemyPackid);
					List<string> otherMonsterList = new List<string>();
					for (int enemyIndex = 0; enemyIndex < enemyPackTable.CountTags(); enemyIndex++)
					{
						string enemyDataid = enemyPackTable.GetTag(enemyIndex);
						if (!string.IsNullOrEmpty(enemyDataid))
						{
							DataSheet.ConfigSheet2.Record enemyDataTable = DataSheet.ConfigSheet2.Find(enemyDataid);
							if (!string.IsNullOrEmpty(enemyDataTable.GetAssetPath()))
							{
								sumnonIDList.Add(enemyDataid);
							}
							else
							{
								otherMonsterList.Add(enemyDataid);
							}
						}
					}
					otherMonsterIDLClist.Add(otherMonsterList);
				}
			}
			ret.summon_count = sumnonIDList.Count;
			ret.summon_attributes = new ElementAttributeType[sumnonIDList.Count, (int)PartyQuest.SummonAttributeIndex.Max];
			ret.summon_enemytype_spritenames = new string[sumnonIDList.Count, (int)PartyQuest.SummonEnemyTypeSpriteIndex.Max];
			ret.summon_label = new string[sumnonIDList.Count];
			ret.summon_image = new string[sumnonIDList.Count];
			ret.summon_helps = new string[sumnonIDList.Count];
			for (int sumnonIndex = 0; sumnonIndex < sumnonIDList.Count; sumnonIndex++)
			{
				for (int attributeIndex = 0; attributeIndex < (int)PartyQuest.SummonAttributeIndex.Max; attributeIndex++)
				{
					// Every slot is preset so unfilled slots read None and empty strings.
					ret.summon_attributes[sumnonIndex, attributeIndex] = ElementAttributeType.None;
				}

				for (int spriteIndex = 0; spriteIndex < (int)PartyQuest.SummonEnemyTypeSpriteIndex.Max; spriteIndex++)
				{
					ret.summon_enemytype_spritenames[sumnonIndex, spriteIndex] = string.Empty;
				}

				DataSheet.ConfigSheet2.Record sumonTable = DataSheet.ConfigSheet2.Find(sumnonIDList[sumnonIndex]);
				ret.summon_attributes[sumnonIndex, (int)PartyQuest.SummonAttributeIndex.AttributeMain] = BattleUtility.GetElementAttributeType(sumonTable);
				ret.summon_label[sumnonIndex] = sumonTable.GetTitle();
				ret.summon_enemytype_spritenames[sumnonIndex, (int)PartyQuest.SummonEnemyTypeSpriteIndex.EnemyTypeMain0] = _GetEnemyType2SpriteName((EnemyType)sumonTable.GetEnemyType());
				ret.summon_enemytype_spritenames[sumnonIndex, (int)PartyQuest.SummonEnemyTypeSpriteIndex.EnemyTypeMain1] = _GetEnemyType2SpriteName((EnemyType)sumonTable.GetSubEnemyType());
				ret.summon_helps[sumnonIndex] = sumonTable.GetCategory();
				List<string> otherMonsterString = otherMonsterIDLClist[sumnonIndex];
				for (int enemyIndex = 0; enemyIndex < otherMonsterString.Count; enemyIndex++)
				{
					DataSheet.ConfigSheet2.Record enemyDataTable = DataSheet.ConfigSheet2.Find(otherMonsterString[enemyIndex]);
					// The first other enemy fills Sub0 and the second fills Sub1. A third or later
					// enemy writes Sub0 again, so with [a,b,c], c replaces a.
					int attributeIndex = (int)PartyQuest.SummonAttributeIndex.AttributeSub0;
					int spriteIndex = (int)PartyQuest.SummonEnemyTypeSpriteIndex.EnemyTypeSub0;
					if (enemyIndex == 1)
					{
						attributeIndex = (int)PartyQuest.SummonAttributeIndex.AttributeSub1;
						spriteIndex = (int)PartyQuest.SummonEnemyTypeSpriteIndex.EnemyTypeSub1;
					}
					ret.summon_attributes[sumnonIndex, attributeIndex] = BattleUtility.GetElementAttributeType(enemyDataTable);
					ret.summon_enemytype_spritenames[sumnonIndex, spriteIndex] = _GetEnemyType2SpriteName((EnemyType)enemyDataTable.GetEnemyType());
				}
				// With two or more summons the image comes from the description, and with one
				// summon from the display name.
				if (2 <= sumnonIDList.Count)
				{
					ret.summon_image[sumnonIndex] = sumonTable.GetDescription();
				}
				else
				{
					ret.summon_image[sumnonIndex] = sumonTable.GetDisplayName();
				}
			}
			return ret;
		}

		/// <summary>
		/// The first pass sizes the array by the highest level. The second pass drops quests whose
		/// term is neither "on" nor "notice". It delays notice quests by 31,536,000 seconds of
		/// priority so they sort after enabled quests with a similar start time.
		/// </summary>
		public PartyQuestPack GetPartyQuestPack()
		{
			PartyQuestPack ret = new PartyQuestPack();
			// パック数の計算
			int partyQuestMaxPack = 0;
			foreach (DataSheet.TextSheet2.TextRecord elem in DataSheet.TextSheet2.GetRecords())
			{
				if (partyQuestMaxPack < elem.GetLineCount())
				{
					partyQuestMaxPack = elem.GetLineCount();
				}
			}
			ret.questPacks = new List<PartyQuest>[partyQuestMaxPack];

			// パック何にlistの生成
			foreach (DataSheet.TextSheet2.TextRecord elem in DataSheet.TextSheet2.GetRecords())
			{
				if (0 < elem.GetLineCount())
				{
					// The list is created before the term filter, so a level whose quests were all
					// filtered out holds an empty list instead of null.
					if (ret.questPacks[elem.GetLineCount() - 1] == null)
					{
						ret.questPacks[elem.GetLineCount() - 1] = new List<PartyQuest>();
					}
					PartyQuest newPartyQuest = GetPartyQuest(elem);
					if (newPartyQuest.IsEnableTerm())
					{
					}
					else if (newPartyQuest.IsNoticeTerm())
					{
						newPartyQuest.priority += 31536000; //1年経過的な
					}
					else
					{
						continue;
					}
					bool found = false;
					// Inserts before the first strictly greater priority, which keeps the list
					// ascending and leaves ties in record order. For example, [10,20] plus 15
					// becomes [10,15,20], and a new 20 goes after the existing 20.
					for (int questIndex = 0; questIndex < ret.questPacks[elem.GetLineCount() - 1].Count; questIndex++)
					{
						if (newPartyQuest.priority < ret.questPacks[elem.GetLineCount() - 1][questIndex].priority)
						{
							ret.questPacks[elem.GetLineCount() - 1].Insert(questIndex, newPartyQuest);
							found = true;
							break;
						}
					}
					if (!found)
					{
						ret.questPacks[elem.GetLineCount() - 1].Add(newPartyQuest);
					}
				}
			}

			return ret;
		}

		/// <summary>
		/// Filters records by visibility flag, grade for the requested type, ownership of once-only
		/// weapons and stamps, a required owned weapon in the label, and an "on" title term. It
		/// then follows each record's GetDetail chain to collect active exchange recipes and
		/// returns the items in ascending priority.
		/// </summary>
		public List<PartyItem> GetPartyItems(PartyItemType type)
		{
			List<PartyItem> ret2 = new List<PartyItem>();
			foreach (DataSheet.PrimarySheet2.PrimaryRecord elem in DataSheet.PrimarySheet2.GetRecords())
			{
				if (elem.GetFlags() == 0)	// 非表示設定
					continue;
				if (type == PartyItemType.PartyItemType_AbilityCard && elem.GetGrade() != 0)	// 非表示設定
					continue;
				if (type == PartyItemType.PartyItemType_MaterialCard && elem.GetGrade() != 1)	// 非表示設定
					continue;
				if (type == PartyItemType.PartyItemType_Other && elem.GetGrade() < 2)	// 非表示設定
					continue;
				// A nonzero rank marks a once-only reward. It is hidden when the weapon (caption
				// starting "w") or stamp (caption starting "st") is already owned.
				if(elem.GetRank() != 0)
				{
					if(elem.GetCaption()[0] == 'w' && Db.Api.IsExistWeapon(elem.GetCaption()))
						continue;
					if(elem.GetCaption()[0] == 's' && elem.GetCaption()[1] == 't' && Api.hasStamp(elem.GetCaption()))
						continue;
				}

				// A label naming a weapon means the item is listed only while that weapon is
				// owned.
				if(elem.GetLabel() != string.Empty && elem.GetLabel()[0] == 'w' && !Db.Api.IsExistWeapon(elem.GetLabel()))
					continue;
				
				// TermFlag lets an item with an "on" title term stay listed even with no active
				// recipe.
				bool TermFlag = false;
				if(elem.GetTitle() != null && elem.GetTitle() != "")
				{
					//有効期限チェック
					if(App.Api.GetTermString(elem.GetTitle()) != "on")
						continue;
					TermFlag = true;
				}

				PartyItem newItem = new PartyItem();
				newItem.mailItem = new DbManager.MailItem();
				newItem.itemid                      = elem.GetKey();
				// once is set for rank above 0, and termItem and priority both come from the
				// weight.
				newItem.once                        = elem.GetRank() > 0 ? true : false;
				newItem.fair                        = false;
				newItem.mailItem.sTitle             = elem.GetKey();
				newItem.mailItem.sItem              = elem.GetCaption();
				newItem.mailItem.sSentence          = elem.GetAlias();
				newItem.mailItem.itemCount          = elem.GetMode();
				newItem.mailItem.termItem			= elem.GetWeight() > 0 ? true : false;
				newItem.priority					= elem.GetWeight();
				DataSheet.PrimarySheet2.PrimaryRecord itemTable = elem;
				bool enough = false;
				while(itemTable != null)
				{
					PartyItemExchangeInfo exchangeInfo = new PartyItemExchangeInfo();
					// Material slot i pairs itemids[i] with itemreqs[i]: remark with stage, code
					// with phase, extra with level, and hint with status.
					string[] itemids = new string[4] {
						itemTable.GetRemark(),
						itemTable.GetCode(),
						itemTable.GetExtra(),
						itemTable.GetHint()};

					int[] itemreqs = new int[4] {
						itemTable.GetStage(),
						itemTable.GetPhase(),
						itemTable.GetLevel(),
						itemTable.GetStatus()};

					for (int i = 0; i < 4 ;i++)
					{
						exchangeInfo.exchangeMaterials[i].SetInfo(itemids[i], itemreqs[i], 0);

						if (exchangeInfo.exchangeMaterials [i].itemId != string.Empty)
						{
							int idx;
							// Parses the owned-count index the same way as
							// UpdateExchangeItemTotal.
							int.TryParse (exchangeInfo.exchangeMaterials [i].itemId.Substring (6, 4), out idx);
							exchangeInfo.exchangeMaterials [i].itemTotal = (int)DbManager.Instance.partyItem [idx];
						}

						exchangeInfo.isOnce = newItem.once;
						exchangeInfo.itemCount = newItem.mailItem.itemCount;
					}

					App.Api.TermStringTime time = new App.Api.TermStringTime();
					// Each record in the chain becomes a recipe only while its summary term is
					// "on". The same call supplies the recipe's end time.
					if (App.Api.GetTermString(itemTable.GetSummary(), time) == "on")
					{
						if (exchangeInfo.CanExchange ())
							enough = true;
						exchangeInfo.endTime    = time.end_time;
						exchangeInfo.itemId     = itemTable.GetKey();
						exchangeInfo.priority   = itemTable.GetWeight();
						newItem.exchangeInfo.Add(exchangeInfo);
						// Any active recipe with a nonzero tier marks the whole item as fair.
						if(itemTable.GetTier() != 0)
						{
							newItem.fair = true;
						}
					}
					// Moves to the next linked record. The loop stops once Find yields null.
					itemTable = DataSheet.PrimarySheet2.Find(itemTable.GetDetail());
				}
				// An item with no active recipe is dropped unless its title term was on.
				if(newItem.exchangeInfo.Count == 0)
				{
					if(!TermFlag) continue;
				}
				else
				{
					// Sorts recipes by ascending priority through CompareTo.
					newItem.exchangeInfo.Sort();
				}

				bool found = false;
				// The same insertion as in GetPartyQuestPack: ascending by priority, with ties
				// kept in sheet order.
				for(int i = 0 ; i < ret2.Count; i++)
				{
					if(newItem.priority < ret2[i].priority)
					{
						ret2.Insert(i, newItem);
						found = true;
						break;
					}
				}
				if(!found)
				{
					ret2.Add(newItem);
				}
			}
			return ret2;
		}
	}
}
