/*
 * Static accessors that read and change player state held by the DbManager singleton, often
 * combined with data-sheet records and resident integers. Most methods pass straight through to
 * DbManager.Instance. Others derive values. Reward counts and card lists walk the temporary save
 * data's action sequence alongside its reward data, keeping only battle actions. Level-ups loop
 * over experience tables, and class-change and card level caps follow the cleared story chapter.
 * Collection and auto-sale flags pack one bit per card into uint words, and gacha results and card
 * local indices pack flag bits above an index. The level cap table and the magic stone recovery
 * settings are loaded into static fields on first use.
 */
using System.Collections.Generic;
using Ionic.Zlib;
using System;

namespace Ixrelin.Db
{
	public partial class Api
	{
		//----------------------------------
		public static string GetUninitRegionName()
		{
			return DbManager.Instance._uninitRegionName;
		}
		public static void SetUninitRegionName( string regionName )
		{
			DbManager.Instance._uninitRegionName = regionName;
		}
		public static string GetRegionIndexName()
		{
			// "D4" pads the selected region number to four digits, so 7 becomes "0007".
			return DbManager.Instance._selectRegion.ToString("D4");
		}
		/// <summary>
		/// Treats the region record's subtitle, description, icon path and sound path as story flag
		/// names. The region counts as open when every non-empty one is set. A record with all four
		/// empty also returns true.
		/// </summary>
		public static bool IsOpenRegionStoryFlag( string regionName )
		{
			bool result = true;
			DataSheet.SheetData2.DataRecord records = DataSheet.SheetData2.Find(regionName);
			string[] flag = new string[4] { records.GetSubtitle(), records.GetDescription(), records.GetIconPath(), records.GetSoundPath() };
			for ( int i = 0; i < flag.Length; i++ )
			{
				if ( !string.IsNullOrEmpty(flag[i]) && !IsStoryFlag(flag[i]) )
				{
					result = false;
					break;
				}
			}
			return result;
		}
		public static int GetParameter( DbManager.ParameterType type )
		{
			return DbManager.Instance.GetParameter(type);
		}
		public static void SetParameter( DbManager.ParameterType type, int value )
		{
			DbManager.Instance.SetParameter(type, value);
		}
		public static float GetFloatParameter( DbManager.ParameterFloatType type )
		{
			return DbManager.Instance.GetFloatParameter(type);
		}
		public static void SetFloatParameter( DbManager.ParameterFloatType type, float value )
		{
			DbManager.Instance.SetFloatParameter(type, value);
		}
		public static int GetGuiStarCountForCritical( int value )
		{
			// Integer division truncates, so 14 gives 2 stars and 4 gives none.
			return value / 5;//整数
		}
		public static int GetGuiStarCountForGuard( int value )
		{
			return value / 5;//整数
		}
		/// <summary>
		/// Counts item rewards from battle actions up to the current camera sequence position.
		/// Returns 0 once the zone action executor has ended.
		/// </summary>
		public static int GetRewardItemCount()
		{
			if ( Zone.ZoneActionSequenceExecutor.Instance.IsEnd() )
			{
				return 0;
			}
			int num = 0;
			// Adding one turns the current index into an exclusive bound. With camera index 2,
			// actions 0, 1 and 2 are counted and the loop stops at 3.
			int camera_sequence_index = GetCameraSequenceIndex() + 1;
			DbManager.TemporarySaveData temporary = GetTemporarySaveData();
			for ( int i = 0; i < temporary.actionSequence.Length; i++ )
			{
				// rewardSaveData is read with the same index as actionSequence, so it must be at
				// least as long as actionSequence.
				DbManager.TemporaryRewardSaveData rew = temporary.rewardSaveData[i];//これまでの報酬情報データ
				if ( i >= camera_sequence_index )//表示するまでもない色んなものを排除
				{
					break;
				}
				string field = Field.Api.GetActionNameFromServerUniqueIndex(temporary.actionSequence[i]);
				Field.ActionInfo info = new Field.ActionInfo(string.Empty, field);
				if ( info.IsBattle() )//戦闘用だけにする為
				{//戦闘の結果入手品（捕捉キャラの場合のっていそうだ）
					foreach ( DbManager.TemporaryRewardItem re in rew.items )
					{
						// Item IDs 0 and 1 are skipped along with any non-item entries.
						if ( re.core.itemId > 1 && re.core.IsItem() )//IsBattleResultMaterial()も使えるが、捕捉キャラとかが混ざってくるので微妙
						{
							num++;
						}
					}
				}
			}
			return num;
		}
		/// <summary>
		/// Uses the same battle and item filter as GetRewardItemCount, but with no camera bound, so
		/// it walks the whole action sequence. Returns the string ID of the qualifying item at
		/// position index, or empty when index is past the last one. The loop keeps running after a
		/// match, but num2 has already moved past index, so only one item is selected.
		/// </summary>
		public static string GetRewardItemId( int index )
		{
			if ( Zone.ZoneActionSequenceExecutor.Instance.IsEnd() )
			{
				return string.Empty;
			}
			string result = string.Empty;
			DbManager.TemporarySaveData temporary = GetTemporarySaveData();
			int num2 = 0;
			for ( int i = 0; i < temporary.actionSequence.Length; i++ )
			{
				DbManager.TemporaryRewardSaveData rew = temporary.rewardSaveData[i];
				string field = Field.Api.GetActionNameFromServerUniqueIndex(temporary.actionSequence[i]);
				Field.ActionInfo info = new Field.ActionInfo(string.Empty, field);
				if ( info.IsBattle() )//戦闘用だけにする為
				{//戦闘の結果入手品（捕捉キャラの場合のっていそうだ）
					foreach ( DbManager.TemporaryRewardItem re in rew.items )
					{
						if ( re.core.itemId > 1 && re.core.IsItem() )
						{
							if ( num2 == index )
							{
								result = Field.Api.GetItemId2DahasheetStringId(re.core.itemId);
							}
							num2++;
						}
					}
				}
			}
			return result;
		}
		/// <summary>
		/// Collects the card reward cores of battle actions up to the current camera position from
		/// the given save data. Returns null when the executor has ended, and an empty array when
		/// no card qualifies, so callers must handle both cases.
		/// </summary>
		public static DbManager.TemporaryRewardItemCore[] GetRewardCardList( DbManager.TemporarySaveData temporarySaveData )
		{
			if ( Zone.ZoneActionSequenceExecutor.Instance.IsEnd() )
			{
				return null;
			}
			List<DbManager.TemporaryRewardItemCore> result = new List<DbManager.TemporaryRewardItemCore>();
			int camera_sequence_index = GetCameraSequenceIndex() + 1;
			for ( int i = 0; i < temporarySaveData.actionSequence.Length; i++ )
			{
				DbManager.TemporaryRewardSaveData rew = temporarySaveData.rewardSaveData[i];//これまでの報酬情報データ
				if ( i >= camera_sequence_index )//表示するまでもない色んなものを排除
				{
					break;
				}
				string field = Field.Api.GetActionNameFromServerUniqueIndex(temporarySaveData.actionSequence[i]);
				Field.ActionInfo info = new Field.ActionInfo(string.Empty, field);
				if ( info.IsBattle() )//戦闘用だけにする為
				{//戦闘の結果入手品（捕捉キャラの場合のっていそうだ）
					foreach ( DbManager.TemporaryRewardItem re in rew.items )
					{
						if ( re.core.itemId > 1 && re.core.IsCard() )//IsBattleResultCard()も使えるが、捕捉キャラとかが混ざってくるので微妙
						{
							result.Add(re.core);
						}
					}
				}
			}
			return result.ToArray();
		}
		public static uint GetRewardGill()
		{
			DbManager.TemporarySaveData temporary = GetTemporarySaveData();
			return temporary.rewardGil;
		}
		public static uint GetRewardExperience()
		{
			DbManager.TemporarySaveData temporary = GetTemporarySaveData();
			return temporary.rewardExperience;
		}
		/// <summary>
		/// Looks up the numeric record keyed "e" plus the four-digit target level. For example,
		/// level 12 with offset 1 reads "e0013". Levels of zero or below return 0 without a lookup.
		/// </summary>
		public static uint GetNextLevelExperience( int offset )
		{
			if ( DbManager.Instance._level + offset <= 0 )
			{
				return 0;
			}
			DataSheet.NumericRecordSheet.NumericRecord levl = DataSheet.NumericRecordSheet.Find("e" + (DbManager.Instance._level + offset).ToString("D4"));
			return (uint)levl.GetNextExperience();
		}
		public static uint GetTotalLevelExperience( int offset )
		{
			if ( DbManager.Instance._level + offset <= 0 )
			{
				return 0;
			}
			DataSheet.NumericRecordSheet.NumericRecord levl = DataSheet.NumericRecordSheet.Find("e" + (DbManager.Instance._level + offset).ToString("D4"));
			return (uint)levl.GetTotalExperience();
		}
		/// <summary>
		/// Each pass checks the requirement of the next level up, so the loop ends once the total
		/// falls below it.
		/// </summary>
		public static int GetLevelUp()
		{
			int result = 0;
			uint total_exp = DbManager.Instance._experience + GetRewardExperience();//まだデータに加算はされていないので
			// Worked example: suppose the record for the current level 5 gives 100 and the one for
			// level 6 gives 250. A total of 260 passes both checks, and the loop stops at level
			// 7's value if that is above 260, giving 2.
			while ( total_exp >= GetNextLevelExperience(result) )
			{
				result++;
			}
			return result;
		}
		/// <summary>
		/// The multi-level values come from ScoreSheet under the same "e" plus four-digit key. The
		/// second value is the next threshold and the first is the total.
		/// </summary>
		public static uint GetNextMultiLevelExperience( int offset )
		{
			int multi_level = DbManager.Instance._multi_level + offset;
			if ( multi_level <= 0 )
			{
				return 0;
			}

			DataSheet.ScoreSheet.ScoreRecord levl = DataSheet.ScoreSheet.Find("e" + multi_level.ToString("D4"));
			return (uint)levl.GetSecondValue();
		}
		public static uint GetTotalMultiLevelExperience( int offset )
		{
			int multi_level = DbManager.Instance._multi_level + offset;
			if ( multi_level <= 0 )
			{
				return 0;
			}
			DataSheet.ScoreSheet.ScoreRecord levl = DataSheet.ScoreSheet.Find("e" + multi_level.ToString("D4"));
			return (uint)levl.GetFirstValue();
		}
		public static int GetMultiLevelUp()
		{
			int result = 0;
			uint total_exp = DbManager.Instance._multi_experience + GetRewardExperience();//まだデータに加算はされていないので
			// The multi level uses the same pending reward experience as the regular level, added
			// to the multi experience.
			while ( total_exp >= GetNextMultiLevelExperience(result) )
			{
				result++;
			}
			return result;
		}
		/// <summary>
		/// Fills CardLevelCapList with one cap per rarity from 1 to GetCardRankMax, stored at index
		/// rare minus one. Until this runs, GetCardLevelCapForBook returns 0.
		/// </summary>
		static public void RefreshCardLevelCapListForBook()
		{
			CardLevelCapList = new int[GetCardRankMax()];
			for ( int i = 0; i < GetCardRankMax(); i++ )
			{
				CardLevelCapList[i] = GetCardLevelCap(i + 1);
			}
		}
		static public int GetCardLevelCapForBook( int rare )
		{
			if ( CardLevelCapList == null )
			{
				return 0;
			}
			// The rarity is not clamped here, so rare must lie between 1 and the array length.
			return CardLevelCapList[rare - 1];
		}
		/// <summary>
		/// Clamps rare into an index from 0 to GetCardRankMax minus one. For example, rare 0 maps
		/// to index 0 and rare 9 to index 5. Type 3 reads the support ability list; every other
		/// type reads the ability list.
		/// </summary>
		public static int GetCardAbilityLevelCapForBook( int rare, int type )
		{
			int[] ablity = GetCardSupportAbilityLevelMaxList();
			int[] ability = GetCardAbilityLevelMaxList();
			int j = rare - 1;//レアのインデックスに直す
			if ( j < 0 )
			{
				j = 0;
			}
			else if ( j >= GetCardRankMax() )
			{
				j = GetCardRankMax() - 1;
			}
			if ( type == 3 )//桁ずれ10回の為。
			{
				return ablity[j];
			}
			else
			{
				return ability[j];
			}
		}
		public static int GetCardSeedLevelCapForBook( int rare )
		{
			int[] seedlvl = GetCardStoneCountList();
			// The same clamp as the ability caps: out-of-range rarities take the first or last
			// entry of the stone count list.
			int j = rare - 1;//レアのインデックスに直す
			if ( j < 0 )
			{
				j = 0;
			}
			else if ( j >= GetCardRankMax() )
			{
				j = GetCardRankMax() - 1;
			}
			return seedlvl[j];
		}
		public static bool IsEnableHandkerchief( bool config = false )
		{//ハンカチはコンフィグで使わないことが出来る
			// The hide setting is consulted only when config is true. Otherwise the result depends
			// only on the cleared story region exceeding 6.
			if ( config )
			{
				if ( IsHideHandKerchief() )
				{
					return false;
				}
			}
			return DbManager.Instance._clearStoryRegion > 6 ? true : false;
		}
		public static bool IsEnableHighElement()
		{//メインストーリー３章エピローグ以降のもの(ハイエレメント)
			return DbManager.Instance._managed_version >= 400 ? true : false;
		}
		/// <summary>
		/// Party deck slots are handed to Party.Api with the slot shifted down by 36 as the member
		/// type. Every other slot uses one fixed story flag.
		/// </summary>
		public static bool IsWakeLightElement( int slot )
		{
			if ( IsPartyDeckSlot(slot) )
			{
				return Party.Api.IsWakeLightElement((Party.Api.PARTY_MEMBER_TYPE)(slot - 36));
			}
			return IsStoryFlag(4274);//リトアチャ再会１
		}
		public static bool IsWakeDarkElement( int slot )
		{
			if ( IsPartyDeckSlot(slot) )
			{
				return Party.Api.IsWakeDarkElement((Party.Api.PARTY_MEMBER_TYPE)(slot - 36));
			}
			return IsStoryFlag(4275);//リトアチャ再会２
		}
		/// <summary>
		/// Copies six element values from the record and clears the light and dark variants
		/// according to awakening. WAKE_LIGHT becomes NONE once light is awakened, and USER_LIGHT
		/// becomes NONE while it is not; dark works the same way. The light and dark checks are
		/// independent, so both run for each entry, and the awakening state is queried again for
		/// every entry.
		/// </summary>
		public static int[] GetCostElement( int slot, DataSheet.RecordSheet9.Record dej )
		{
			int[] result = new int[6] { dej.GetPriority()/*無属性*/, dej.GetFlags()/*炎*/, dej.GetSortIndex()/*氷*/, dej.GetAgeLimit()/*地*/, dej.GetRarity()/*雷*/, dej.GetLootWeight()/*風*/ };
			for ( int elk = 0; elk < result.Length; elk++ )
			{
				if ( result[elk] == (int)CARD_ELEMENT.WAKE_LIGHT && IsWakeLightElement(slot) )
				{
					result[elk] = (int)CARD_ELEMENT.NONE;
				}
				else if ( result[elk] == (int)CARD_ELEMENT.USER_LIGHT && !IsWakeLightElement(slot) )
				{
					result[elk] = (int)CARD_ELEMENT.NONE;
				}
				if ( result[elk] == (int)CARD_ELEMENT.WAKE_DARK && IsWakeDarkElement(slot) )
				{
					result[elk] = (int)CARD_ELEMENT.NONE;
				}
				else if ( result[elk] == (int)CARD_ELEMENT.USER_DARK && !IsWakeDarkElement(slot) )
				{
					result[elk] = (int)CARD_ELEMENT.NONE;
				}
			}
			return result;
		}
		public static uint GetManagedVerson()
		{
			return DbManager.Instance._managed_version;
		}
		public static int GetExistCardClass()
		{
			// A missing key yields -1, which skips the version comparison and leaves the result at
			// 4.
			int classchl_istime_ms_since1970 = DataSheet.Api.GetResidentInteger("StroyVersion0320", -1);
			if ( classchl_istime_ms_since1970 >= 0 )
			{
				if ( DbManager.Instance._managed_version >= (uint)classchl_istime_ms_since1970 )
				{
					return 5;
				}
			}

			return 4;
		}
		/// <summary>
		/// Reads resident keys "SearchRegion06" down to "SearchRegion01". A missing key reads as
		/// -1, so an id of -1 matches whenever any of those keys is absent.
		/// </summary>
		public static bool IsClassChangeSearchRegion( int id )
		{
			const int undo = 6;
			for ( int i = 0; i < undo; i++ )
			{
				int region_id = DataSheet.Api.GetResidentInteger("SearchRegion" + (undo - i).ToString("D2"), -1);
				if ( region_id == id )
				{
					return true;
				}
			}
			return false;
		}
		/// <summary>
		/// Reads "StroyRegion12" down to "StroyRegion01" in the same way. A missing key also reads
		/// as -1.
		/// </summary>
		public static bool IsClassChangeStroyRegion( int id )
		{
			const int undo = 12;
			for ( int i = 0; i < undo; i++ )
			{
				int region_id = DataSheet.Api.GetResidentInteger("StroyRegion" + (undo - i).ToString("D2"), -1);
				if ( id == region_id )
				{
					return true;
				}
			}
			return false;
		}
		public static bool IsShowClassChangeAutoClip()
		{
			return ShowClassChangeAutoClip;
		}
		public static void SetShowClassChangeAutoClip( bool value )
		{
			ShowClassChangeAutoClip = value;
		}
		public static int GetEnableClassChangeClassNext( bool story )//こちらは「次の章1」時用
		{
			// A story value of true looks one chapter ahead.
			return GetEnableClassChangeClass(story, !story);
		}
		/// <summary>
		/// With story set, the check looks one chapter ahead. ServiceType1 unlocks class 4 from chapter
		/// 1, other services unlock class 3 from chapter 2, and chapter 4 or later gives class 5
		/// everywhere.
		/// </summary>
		public static int GetEnableClassChangeClass( bool story = false, bool search = false )
		{//プレイヤーが現在受けられるクラスチェンジ種別
			int clear_chapter = DbManager.Instance._clearStoryRegion;//0：序章中　1:1章開始～・・・
			if ( story )
			{
				clear_chapter++;
			}
			int enable_class = 1;
			if ( clear_chapter >= 1 )
			{
				enable_class = 2;
			}

			// These checks run in order and later ones overwrite earlier ones. Chapter 1 gives 4
			// on ServiceType1 and 2 elsewhere. Chapter 3 gives 3 elsewhere. Chapter 4 on
			// ServiceType1 first becomes 4 and is then raised to 5.
			if ( Ixrelin.App.Api.GetService() == Ixrelin.App.Api.ServiceType.ServiceType1 )
			{
				if ( clear_chapter >= 1 )//ブランド化のため
				{
					enable_class = 4;
				}
			}
			else
			{
				if ( clear_chapter >= 2 )
				{
					enable_class = 3;
				}
			}

			if ( clear_chapter >= 4 )//４章以降なら
			{
				enable_class = 5;
			}
			return enable_class;
		}
		/// <summary>
		/// On first call, builds a static 7 by 16 table from resident integers; later calls only
		/// index it. rare must be from 0 to 6 and flag from 0 to 15.
		/// </summary>
		public static int GetLevelCap( int rare, int flag )
		{
			if ( LevelCap == null )
			{
				LevelCap = new int[7, 16];

				for ( int r = 0; r < 7; r++ )
				{
					int tmp = 1;
					for ( int i = 0; i < 16; i++ )
					{
						// For example, r = 3 and i = 5 give the key "LevelCapR3_05".
						string str = "LevelCapR" + r.ToString() + "_" + i.ToString("D2");
						int num = DataSheet.Api.GetResidentInteger(str, -1);
						if ( num >= 0 )
						{
							LevelCap[r, i] = num;
							tmp = LevelCap[r, i];
						}
						else
						{
							// A missing entry repeats the last value found in the same row,
							// starting from 1. For example, entries 10, missing and 20 become 10,
							// 10 and 20.
							LevelCap[r, i] = tmp;
						}
					}
				}
			}

			return LevelCap[rare, flag];
		}
		/// <summary>
		/// Returns 1 while the secondary sheet has no records. With story set, the next chapter's
		/// column is read, so the chapter plus one must stay below 16.
		/// </summary>
		public static int GetCardLevelCapNext( int rare, bool story = true )
		{
			if ( DataSheet.SecondarySheet.GetRecordNum() == 0 )
			{
				return 1;
			}

			int num = DbManager.Instance._clearStoryRegion;//0：序章中　1:1章開始～・・・
			if ( story )//ストーリークリアしているにするなら
			{
				num++;
			}
			return GetLevelCap(rare, num);
		}
		public static int GetCardLevelCap( int rare )
		{
			if ( DataSheet.SecondarySheet.GetRecordNum() == 0 )
			{
				return 1;
			}
			int num = DbManager.Instance._clearStoryRegion;//0：序章中　1:1章開始～・・・
			return GetLevelCap(rare, num);
		}




		//ロード----------
		public static ushort GetServerProgramVersion()
		{
			return DbManager.Instance._serverProgramVersion;
		}
		public static ushort GetServerDataVersion()
		{
			return DbManager.Instance._serverDataVersion;
		}
		public static ushort GetRegionSaveDataVersion()
		{
			// Stays 0 when there is no region save data.
			ushort result = 0;
			DbManager.RegionSaveData data = GetRegionSaveData();
			if ( data != null )
			{
				result = data.regionSaveDataVersion;
			}
			return result;
		}
		public static bool IsInitialSaveData()
		{
			return (DbManager.Instance._worldFlag & 0x00010000) == 0;//0x00010000 初期セーブデータではない
		}
		public static bool IsInitialUserName()
		{
			return (DbManager.Instance._worldFlag & 0x00040000) == 0 ? false : true;//0x00040000 ユーザー名入力済み
		}




		public static void CalcPlayerStatus()
		{
			DbManager.Instance.CalcPlayerStatus();
		}
		public static void CalcPartyPlayerStatus()
		{
			DbManager.Instance.CalcPartyPlayerStatus();
		}
		public static bool IsCheckStatusHash()
		{
			return DbManager.Instance.IsCheckStatusHash();
		}
		public static bool IsCheckStatusHashAll()
		{
			return DbManager.Instance.IsCheckStatusHashAll();
		}







		public static void GetPoolMagicStoneInfo( out int magicStone, out TimeSpan restTime )
		{
			ulong prev = DbManager.Instance._prevMagicStoneRecoveryTime;
			ulong now = Ixrelin.App.Api.GetCurrentEpochTime();
			// Elapsed seconds between the last recovery time and now, both epoch times, narrowed
			// to int.
			int diff_second = (int)(now - prev);
			// A negative interval marks the settings as not yet loaded. They are read once, with
			// defaults of 480, 1 and 300 when a key is missing.
			if ( recoverMagicStoneInterval < 0 )
			{//これは必要な時に。
				recoverMagicStoneInterval = DataSheet.Api.GetResidentInteger("recoverMagicStoneInterval", 480);
				recoverMagicStoneValue = DataSheet.Api.GetResidentInteger("recoverMagicStoneValue", 1);
				recoverMagicStoneMax = DataSheet.Api.GetResidentInteger("recoverMagicStoneMax", 300);
			}
			// One stone for each whole interval elapsed.
			magicStone = diff_second / recoverMagicStoneInterval;
			// Time to full is the part of the interval still remaining plus the intervals still
			// missing. For example, with interval 480, max 300 and 1000 seconds elapsed,
			// magicStone is 2 and restTime is 440 + 297*480 seconds.
			restTime = TimeSpan.FromSeconds((recoverMagicStoneInterval - diff_second % recoverMagicStoneInterval) + (recoverMagicStoneMax - magicStone - 1) * recoverMagicStoneInterval);
			// Past the maximum, the count is clamped and restTime becomes zero. At exactly the
			// maximum, restTime comes out as minus the part of the interval already elapsed,
			// because the formula subtracts one whole interval too many.
			if ( magicStone > recoverMagicStoneMax )
			{
				magicStone = recoverMagicStoneMax;
				restTime = TimeSpan.FromSeconds(0);
			}
		}
		/// <summary>
		/// Stamina comes back one point per interval (resident "recoverStaminaInterval", in
		/// seconds) since decTime, up to max. remain is the time to the next point, zero at max.
		/// Stamina at or above max is returned as it is.
		/// </summary>
		public static void GetStaminaInfo( out int stamina, int max, out TimeSpan remain, int current, ulong decTime )
		{
			stamina = current;
			remain = TimeSpan.FromSeconds(0);
			if ( current >= max )
			{
				return;
			}
			int interval = DataSheet.Api.GetResidentInteger("recoverStaminaInterval", 300);
			// Worked example: with interval 300, current 3, max 10 and 700 seconds elapsed,
			// stamina becomes 5 and remain is 300 − 100 = 200 seconds.
			int elapsed = (int)( GetUTCDate() - GetAppUTCTimeFromTime(decTime) ).TotalSeconds;
			stamina = Math.Min( max, current + elapsed / interval );
			if ( stamina < max )
			{
				remain = TimeSpan.FromSeconds( interval - elapsed % interval );
			}
		}
		public static int GetBattleContinueCost()
		{
			// The term string gives the resident key to read, and 100 is used when that key is
			// missing.
			string dsid = Ixrelin.App.Api.GetTermString("battleContinueCost", null);
			return DataSheet.Api.GetResidentInteger(dsid, 100);
		}
		public static int GetRecoverStaminaCost()
		{
			string dsid = Ixrelin.App.Api.GetTermString("recoverStaminaCost", null);
			return DataSheet.Api.GetResidentInteger(dsid, 100);
		}
		/// <summary>
		/// Reads the interval in seconds through a term-string key, with a default of 100.
		/// recoveryNum counts whole intervals since decTime, so 250 seconds with interval 100 gives
		/// 2. restTime is measured from now to decTime converted after one interval is added.
		/// </summary>
		public static void GetAutoRecoveryItemInfo( out int recoveryNum, out TimeSpan restTime, string intervalDatasheetId, ulong decTime )
		{
			DateTime now = GetUTCDate();
			DateTime prev = GetAppUTCTimeFromTime(decTime);
			TimeSpan diff = now - prev;
			string dsid = Ixrelin.App.Api.GetTermString(intervalDatasheetId, null);
			int interval = DataSheet.Api.GetResidentInteger(dsid, 100);
			recoveryNum = (int)diff.TotalSeconds / interval;
			restTime = GetAppUTCTimeFromTime(decTime + (ulong)(interval)) - now;
		}
		//----------------------------
		public static DbManager.ItemInfo[] GetItemList()
		{
			// Returns a new array on each call, so reordering or replacing its entries leaves
			// _itemList unchanged.
			return DbManager.Instance._itemList.ToArray();//毎回コピーするのはいやだな
		}

		//ガチャ----------------
		public static int GetCompBouns()
		{
			// _compCardBonus holds a resident key rather than the bonus itself. A missing key
			// gives 0.
			string dsid = DbManager.Instance._compCardBonus;
			return DataSheet.Api.GetResidentInteger(dsid, 0);
		}
		public static bool IsBuySpecifiedGacha()
		{
			return DbManager.Instance._buy_specified_gacha;
		}
		public static int GetGachaCost()
		{
			string dsid = Ixrelin.App.Api.GetTermString("gachaCost", null);
			return DataSheet.Api.GetResidentInteger(dsid, 100);
		}
		public static int GetGachaSaboTicketCount()
		{
			// The sabo count plus one, capped at 4, selects keys "gachaSaboTicket1" to
			// "gachaSaboTicket4". For example, count 0 reads key 1 and count 7 reads key 4.
			int sabo = (int)DbManager.Instance._sabo_count + 1;
			if ( sabo > 4 )
			{
				sabo = 4;
			}
			return DataSheet.Api.GetResidentInteger("gachaSaboTicket" + sabo.ToString(), 10);//中途でシート増やすから。こっちにしたわ。
		}
		public static GachaCardResultType GetGachaResultType( int index )
		{
			// Bit 0x8000 of a result entry marks a job card result.
			if ( (DbManager.Instance._gachaResult[index] & 0x00008000) != 0 )//役职カード郡
			{
				return GachaCardResultType.GachaCardResultType_JOB;
			}
			return GachaCardResultType.GachaCardResultType_ABILITY;
		}
		public static DbManager.JobCardInfo GetGachaJobCardResultInfo( int index )
		{
			// The low 12 bits hold a one-based index, so 0x8005 resolves to local index 4. A zero
			// field gives -1, which returns null.
			return GetJobCardInfoLoaclIndex((0x00000FFF & DbManager.Instance._gachaResult[index]) - 1);
		}
		public static DataSheet.RecordSheet9.Record GetGachaJobCardResult( int index )
		{
			DbManager.JobCardInfo dsc = GetGachaJobCardResultInfo(index);
			return DataSheet.RecordSheet9.Find(dsc.card_name);
		}
		/// <summary>
		/// Entries 8 to 10 of _gachaResult hold mail item numbers padded to five digits, so 42
		/// reads "t00042". Only indices above 2 are rejected.
		/// </summary>
		public static DataSheet.BetaSheet.BetaRecord GetGachaMailItem( int index )
		{
			if ( index > 2 )
			{
				return null;
			}
			return DataSheet.BetaSheet.Find("t" + DbManager.Instance._gachaResult[8 + index].ToString("D5"));
		}
		public static bool IsGachaSuccess()
		{
			if ( DbManager.Instance._gachaResult[0] == EmptyCardLoaclIndex )
			{
				return false;
			}
			return true;
		}
		public static DbManager.CardInfo GetBattleCardInfo( int index )
		{
			// For job-card entries, the low 14 bits form a card ID instead of a local index. For
			// example, 0x8012 becomes "c0018". That card is marked for auto sale.
			if ( (0x00008000 & DbManager.Instance._gachaResult[index]) != 0 )//役职カード
			{
				DbManager.CardInfo dsc = GetCardInfo("c" + (0x00003FFF & DbManager.Instance._gachaResult[index]).ToString("D4"), false, false, false, false);
				dsc.auto_sale = true;
				return dsc;
			}
			return GetGachaAbilityCardResultInfo(index);
		}
		public static bool IsClassChangeCard( int index )
		{
			return (0x00004000 & DbManager.Instance._gachaResult[index]) != 0 ? true : false;
		}
		/// <summary>
		/// The 0x3FFF mask drops bit 0x4000, which IsClassChangeCard reads. As a result,
		/// GetCardInfoLoaclIndex never sees the warehouse marker here and resolves into the main
		/// card info array.
		/// </summary>
		public static DbManager.CardInfo GetGachaAbilityCardResultInfo( int index )
		{
			return GetCardInfoLoaclIndex((0x00003FFF & DbManager.Instance._gachaResult[index]) - 1);
		}
		public static DataSheet.ItemSheet12.ItemRecord GetGachaAbilityCardResult( int index )
		{
			DbManager.CardInfo dsc = GetGachaAbilityCardResultInfo(index);
			return DataSheet.ItemSheet12.Find(dsc.card_name);
		}

		//Cargo/ADV--------------------
		public static int GetTotalJobCardCount()
		{
			return DbManager.Instance._commitJobCardMax;
		}
		public static int GetTotalJobCardShowCount()
		{
			return DbManager.Instance._commitJobCardShowMax;
		}
		/// <summary>
		/// Keeps the order of _jobCardInfo and looks only at its first _commitJobCardMax entries.
		/// </summary>
		public static List<DbManager.JobCardInfo> GetShowJobCardFolder()
		{
			List<DbManager.JobCardInfo> list = new List<DbManager.JobCardInfo>();
			for ( int sys_index = 0; sys_index < DbManager.Instance._commitJobCardMax; sys_index++ )
			{
				if ( DbManager.Instance._jobCardInfo[sys_index].showEnable )//表示印あり
				{
					list.Add(DbManager.Instance._jobCardInfo[sys_index]);
				}
			}
			return list;
		}

		//カード管理画面
		public static int GetCardSlotCost( bool wareHouse = false )
		{
			if ( wareHouse )
			{
				return DataSheet.Api.GetResidentInteger("cardWareHouseCost", 100);
			}
			return DataSheet.Api.GetResidentInteger("cardSlotCost", 100);
		}
		public static int GetCardSlotNum( bool wareHouse = false )
		{
			if ( wareHouse )
			{
				return DataSheet.Api.GetResidentInteger("cardWareHouseNum", 10);//拡張倉庫
			}
			return DataSheet.Api.GetResidentInteger("cardSlotNum", 5);//拡張フォルダ
		}
		/// <summary>
		/// Cost of one larger purchase: the slots bought divided by the slots per step, times the
		/// step cost. Integer division drops a partial step. For example, 23 slots at 5 per step
		/// and cost 100 costs 4 × 100 = 400.
		/// </summary>
		public static int GetCardSlotCostx10( bool wareHouse = false )
		{
			return GetCardSlotNumx10(wareHouse) / GetCardSlotNum(wareHouse) * GetCardSlotCost(wareHouse);
		}
		public static int GetCardSlotNumx10( bool wareHouse = false )
		{
			// Ten steps' worth of slots, limited to the room left below the maximum. For example,
			// 5 per step gives 50, but with a maximum of 1000 and 980 already owned it gives 20.
			int num = GetCardSlotNum(wareHouse) * 10;
			int kyo = GetCardSlotMax(wareHouse) - GetCardFolderMaxCount(wareHouse);
			if ( kyo > num )
			{
				kyo = num;
			}
			return kyo;
		}
		public static int GetCardSlotMax( bool wareHouse = false )
		{
			if ( wareHouse )
			{
				string dsid = Ixrelin.App.Api.GetTermString("cardWareHouseMax", null);
				return DataSheet.Api.GetResidentInteger(dsid, 2000);//拡張倉庫
			}
			string dsid1 = Ixrelin.App.Api.GetTermString("cardSlotMax", null);
			return DataSheet.Api.GetResidentInteger(dsid1, 1000);//拡張フォルダ
		}
		public static int GetCardRankMax()
		{
			// The rarity count used for the book cap list size and for the rarity clamps.
			return 6;
		}

		//実コレション----
		public static bool IsAutoSaleCardFilter( string name )
		{//判定通ればtrue
			DataSheet.ItemSheet12.ItemRecord dse = DataSheet.ItemSheet12.Find(name);
			if ( dse != null )
			{
				if ( IsAutoSaleFilterAttributeEmpty() )
				{
					if ( !IsAutoSaleFilterClass(dse.GetValueSbyte6()) )
					{
						return false;
					}
				}
				else
				{
					if ( !IsAutoSaleFilterClass(dse.GetValueSbyte6())
								&& !IsAutoSaleFilterAttribute((CARD_ATTRIBUTE_TYPE)dse.GetValueSbyte9()) )
					{
						return false;//属性と職どちらかが満たされていたら。
					}
					if ( IsAutoSaleFilterClassEmpty() && !IsAutoSaleFilterAttribute((CARD_ATTRIBUTE_TYPE)dse.GetValueSbyte9()) )
					{
						return false;
					}
				}
			}
			return true;
		}

		public static bool IsAutoSaleCardFlag( string gconst )
		{
			return IsCollectionCardFlag(gconst, DbManager.Instance._cardSaleTable);
		}
		public static void SetAutoSaleCardFlag( string gconst, bool flag )
		{
			SetCollectionCardFlag(gconst, DbManager.Instance._cardSaleTable, flag);
		}
		public static bool IsAutoSaleCardValid( DbManager.CardInfo card )
		{
			// Only cards whose auto-sale status value equals ENABLE qualify.
			return card.getCard().GetValueSbyte3() == (int)AUTO_SALE_STATUS.ENABLE;//自動売却フラグが使用可能ならば
		}
		public static bool IsAutoSaleFilterClass( int cardclass )
		{
			// Class bits sit above the attribute bits, starting at bit CARD_ATTRIBUTE_TYPE.MAX.
			if ( ((ulong)DbManager.Instance._autoSaleFilter & ((ulong)(0x00000001 << (cardclass + (int)CARD_ATTRIBUTE_TYPE.MAX)))) == 0 )
			{
				return true;
			}
			return false;
		}
		public static void SetAutoSaleFilterClass( int cardclass, bool enable )
		{
			if ( enable )//使う
			{
				// Enabling clears the bit and disabling sets it, so a zero filter word allows
				// every class and attribute.
				DbManager.Instance._autoSaleFilter &= (uint)(~(0x00000001 << (cardclass + (int)CARD_ATTRIBUTE_TYPE.MAX)));
			}
			else
			{
				DbManager.Instance._autoSaleFilter |= (uint)(0x00000001 << (cardclass + (int)CARD_ATTRIBUTE_TYPE.MAX));
			}
		}
		public static bool IsAutoSaleFilterClassEmpty()
		{
			if ( (DbManager.Instance._autoSaleFilter & 0x0000fe00) == 0 )//9～15 0xfe00 = 1111 1110 0000 0000
			{
				return true;
			}
			return false;
		}
		public static bool IsAutoSaleFilterAttributeEmpty()
		{
			if ( (DbManager.Instance._autoSaleFilter & 0x000001ff) == 0 )//0～8 0x1ff = 1 1111 1111
			{
				return true;
			}
			return false;
		}
		public static bool IsAutoSaleFilterAttribute( CARD_ATTRIBUTE_TYPE type )
		{
			if ( ((ulong)DbManager.Instance._autoSaleFilter & ((ulong)(0x00000001 << (int)type))) == 0 )
			{
				return true;
			}
			return false;
		}
		public static void SetAutoSaleFilterAttribute( CARD_ATTRIBUTE_TYPE type, bool enable )
		{
			if ( enable )//属性を許す
			{
				DbManager.Instance._autoSaleFilter &= (uint)(~(0x00000001 << (int)type));
			}
			else
			{
				DbManager.Instance._autoSaleFilter |= (uint)(0x00000001 << (int)type);
			}
		}
		public static ulong GetShopSortIndex( DataSheet.ItemSheet12.ItemRecord dse )
		{
			// The short value goes in the upper 32 bits and the int value in the lower 32, so keys
			// order by the first value and then the second.
			ulong point1 = (ulong)dse.GetValueShort4();
			ulong number = (ulong)dse.GetValueInt3();
			point1 <<= 32;
			return point1 | number;
		}

		// アビリティカードショップ情報
		public static void RefreshAbilityShopCardListInfo()
		{
			// Reinitialises the shared shop info object in place, so references already handed out
			// by GetAbilityShopCardListInfo see the refresh.
			abilityShopCardListInfo.Init();
		}

		public static AbilityShopCardListInfo GetAbilityShopCardListInfo()
		{
			return abilityShopCardListInfo;
		}


		// 取得済み確認
		public static bool IsCollectionCardFlag( string name )
		{
			return IsCollectionCardFlag(name, DbManager.Instance._cardTable);
		}
		/// <summary>
		/// Characters 1 to 4 of the name are parsed as a one-based card number. For example,
		/// "c0037" gives id 36, which is word 1, bit 4. Unparsable text parses as 0, giving -1 and
		/// returning false. Names shorter than five characters make Substring throw.
		/// </summary>
		public static bool IsCollectionCardFlag( string name, uint[] table )
		{
			name = name.Substring(1, 4);
			int id;
			int.TryParse(name, out id);
			id--;
			if ( id < 0 )
			{
				return false;//おかしければ否定の方向で
			}
			int index = id / 32;
			int bit = id % 32;
			return ((ulong)table[index] & ((ulong)0x00000001 << bit)) == 0 ? false : true;
		}
		/// <summary>
		/// Uses the same name-to-bit mapping as the read above; a false value clears the bit.
		/// </summary>
		public static void SetCollectionCardFlag( string name, uint[] table, bool value = true )
		{
			name = name.Substring(1, 4);
			int id;
			int.TryParse(name, out id);
			id--;
			if ( id < 0 )
			{
				return;
			}
			int index = id / 32;
			int bit = id % 32;
			if ( value )
			{
				table[index] |= (uint)0x00000001 << bit;
			}
			else
			{
				table[index] &= (uint)(~(0x00000001 << bit));
			}
		}
		/// <summary>
		/// Counts every set bit in the first 128 words of _cardTable, covering card numbers 1 to
		/// 4096.
		/// </summary>
		public static int IsCollectionCardCount()
		{
			int result = 0;
			for ( int index = 0; index < 128; index++ )
			{
				for ( int bit = 0; bit < 32; bit++ )
				{
					if ( ((ulong)DbManager.Instance._cardTable[index] & ((ulong)0x00000001 << bit)) != 0 )
					{
						result++;
					}
				}
			}
			return result;
		}
		/// <summary>
		/// Unlike the flag methods, returns the one-based number unchanged, or 0 when it cannot be
		/// parsed.
		/// </summary>
		public static int GetCardIndexByName( string name )
		{
			name = name.Substring(1, 4);
			int id;
			int.TryParse(name, out id);
			return id;
		}
		public static uint[] GetCardBonusStone( string name )
		{
			return DbManager.CardInfo.getBonusStone(name);
		}

		public static int GetCardFolderMaxCount( bool wareHouse = false )
		{
			if ( wareHouse )
			{
				return DbManager.Instance._wareHouseCardMax;
			}
			return DbManager.Instance._cardMax;
		}
		public static int GetCardFolderCount( bool wareHouse = false )
		{
			if ( wareHouse )
			{
				return DbManager.Instance._wareHouseCardList.Count;
			}
			return DbManager.Instance._cardList.Count;
		}
		public static bool IsOverCardFolder( bool wareHouse = false )
		{
			if ( wareHouse )
			{
				// A folder counts as over only when it holds strictly more than its maximum.
				return DbManager.Instance._wareHouseCardList.Count > DbManager.Instance._wareHouseCardMax ? true : false;
			}
			return DbManager.Instance._cardList.Count > DbManager.Instance._cardMax ? true : false;
		}
		/// <summary>
		/// Returns DbManager's live list, so changes made by callers change the stored folder.
		/// </summary>
		public static List<DbManager.CardInfo> GetCardFolder( bool wareHouse = false )
		{
			if ( wareHouse )
			{
				return DbManager.Instance._wareHouseCardList;
			}
			return DbManager.Instance._cardList;
		}
		public static void UpdateMaterialCardInfo()
		{
			DbManager.Instance.UpdateMaterialCardInfo();
		}

		//LocalIndex
		public static bool IsWareHouseCard( int index )
		{
			// Only the pattern where bit 0x4000 is set and bit 0x8000 is clear counts as a
			// warehouse card. For example, 0x4003 is warehouse card 3.
			if ( (index & 0x0000C000) == 0x00004000 )
			{
				return true;
			}
			return false;
		}
		public static int GetOriginalWareHouseCard( int index )
		{
			index &= 0x00003FFF;//0x00004000分を落とす
			return index;
		}
		/// <summary>
		/// Resolves warehouse indices against the warehouse array and all others against the main
		/// array. Out-of-range indices return null.
		/// </summary>
		public static DbManager.CardInfo GetCardInfoLoaclIndex( int index )
		{
			if ( IsWareHouseCard(index) )
			{
				index = GetOriginalWareHouseCard(index);//0x00004000を落とす
				if ( 0 <= index && index < DbManager.Instance._wareHouseCardInfo.Length )
				{
					return DbManager.Instance._wareHouseCardInfo[index];
				}
			}
			else
			{
				if ( 0 <= index && index < DbManager.Instance._cardInfo.Length )
				{
					return DbManager.Instance._cardInfo[index];
				}
			}
			return null;
		}
		/// <summary>
		/// Non-party slots resolve four support card indices; any index that does not resolve
		/// leaves a null entry.
		/// </summary>
		public static DbManager.CardInfo[] GetCardInfoSlot( int slot )
		{
			if ( IsPartyDeckSlot(slot) )
			{
				return Party.Api.GetPartyAbilityCardInfo(slot - 36);
			}
			DbManager.CardInfo[] cards = new DbManager.CardInfo[4];
			int[] indexs = GetSupportCardLoaclIndex(slot);
			for ( int i = 0; i < 4; i++ )
			{
				cards[i] = GetCardInfoLoaclIndex(indexs[i]);
			}
			return cards;
		}
		public static List<DbManager.JobCardInfo> GetJobCardFolder()
		{
			return DbManager.Instance._jobCardList;
		}
		public static DbManager.JobCardInfo GetJobCardInfoLoaclIndex( int index )
		{
			if ( 0 <= index && index < DbManager.Instance._jobCardInfo.Length )
			{
				return DbManager.Instance._jobCardInfo[index];
			}
			return null;
		}
		/// <summary>
		/// Party deck slots are checked first. Slots 0 to 35 go through the main card local index,
		/// and any other slot returns null.
		/// </summary>
		public static DbManager.JobCardInfo GetJobCardInfoSlot( int slot )
		{
			if ( IsPartyDeckSlot(slot) )
			{
				return Party.Api.GetPartyJobCardInfo(slot - 36);
			}
			else if ( 0 <= slot && slot < 36 )
			{
				int index = GetMainCardLoaclIndex(slot);
				return GetJobCardInfoLoaclIndex(index);
			}
			return null;
		}
		public static DbManager.JobCardInfo GetJobCardInfoDataSheet( DataSheet.RecordSheet9.Record dsCard )
		{
			int index = dsCard.GetRank() - 1;//DataSheetのIDは1から
			if ( 0 <= index && index < DbManager.Instance._jobCardInfo.Length )
			{
				return DbManager.Instance._jobCardInfo[index];
			}
			return null;
		}
		public static DbManager.JobCardInfo GetJobCardInfoFromName( string name )
		{
			DataSheet.RecordSheet9.Record dsc = DataSheet.RecordSheet9.Find(name);
			return GetJobCardInfoDataSheet(dsc);
		}
		/// <summary>
		/// Resolves the current deck slot to its main card local index and then to the job card.
		/// </summary>
		public static DbManager.JobCardInfo GetCurrentJobCardInfo()
		{
			int slot = GetCurrentCardDeck();
			int index = GetMainCardLoaclIndex(slot);
			return GetJobCardInfoLoaclIndex(index);
		}
	}
}
