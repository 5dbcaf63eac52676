/*
 * Static helpers on the partial Api class that read and update region, campaign, story-flag and
 * card-shop state held in DbManager.Instance, finding rows in the DataSheet tables by key. Most
 * region and flag queries turn a number into a bit in one of the bitmask arrays: the word is the
 * number divided by 32 and the bit is the remainder. IsEnableRegion combines debug and cheat
 * settings, term strings, story flags and the managed version into one gate, and the NEW-flag
 * queries apply that gate on top of their bit tests. BackupReward fills a DbManager.BackupReward
 * with currencies, stats, deck cards, stones, the card table and rankings and stores it on
 * DbManager.Instance, where GetBackupReward returns it and RemoveBackupReward drops it. The nested
 * classes build lookup tables from ItemSheet12, and the enums give names to numeric codes for
 * cards, jobs, tickets, stones and shop lists.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Ixrelin.Db
{
	public partial class Api
	{
		/// <summary>
		/// Walks a chain of campaign records that starts at elemCampaign and follows each record's
		/// GetNextCampaign key through CampaignSheet.Find until the lookup yields null. It returns
		/// the first record that is running now, or null if none is. Server time decides the period
		/// and the local date decides the weekday.
		/// </summary>
		public static DataSheet.CampaignSheet.CampaignRecord GetCampaignInfo(DataSheet.CampaignSheet.CampaignRecord elemCampaign)
		{
			// 現在時刻から開催中のキャンペーンを取得する
			UInt64 currentRealtime = GetRealtimeFromServer();
			// Only the weekday is taken from this value; the period check below compares against
			// server time.
			DateTime localTime = GetLocalDate();
			for (DataSheet.CampaignSheet.CampaignRecord campaign = elemCampaign; campaign != null;
				campaign = DataSheet.CampaignSheet.Find(campaign.GetNextCampaign())) {
				UInt64 timeStart = (UInt64)campaign.GetStartTime();
				UInt64 timeEnd = (UInt64)campaign.GetEndTime();
				// An end time of 0 means the campaign has no end, so it is widened to the largest
				// value and the upper bound never fails.
				if (timeEnd == 0) {
					timeEnd = UInt64.MaxValue;
				}
				// The period is half-open: a campaign starting at 1000 and ending at 2000 is
				// running at 1000 and at 1999 but not at 2000.
				if (timeStart <= currentRealtime && currentRealtime < timeEnd) {
					// A mask of 0 means every day. Otherwise bit n stands for DayOfWeek n, with
					// Sunday as 0. On a Wednesday (3) the test uses bit 8, so a mask of 0x08
					// matches and a mask of 0x06 does not.
					if (campaign.GetDayOfWeekMask() == 0 || (campaign.GetDayOfWeekMask() & (1 << (int)localTime.DayOfWeek)) != 0) {
						//対象曜日の場合のみ開催中
						return campaign;
					}
				}
			}
			// Reached when the chain is empty, when every record is outside its period, or when
			// the weekday masks exclude today.
			return null;
		}

		/// <summary>
		/// Returns true when the current region's cost column is 7, the same test that BackupReward
		/// applies inline. The lookup goes by GetRegionName(), so a record for that region must
		/// exist.
		/// </summary>
		private static bool _IsCoop()
        {
            DataSheet.SheetData2.DataRecord elemRegion = DataSheet.SheetData2.Find(GetRegionName());
            return elemRegion.GetCost() == 7;
        }


        //
        // バックアップ
        //
        public static void BackupReward()
        {
            // The current region's record decides two steps below: the experience-scale override
            // and which deck supplies the support cards.
            DataSheet.SheetData2.DataRecord elemRegion = DataSheet.SheetData2.Find(GetRegionName());

            // Fields are filled one by one, and the object is stored on DbManager.Instance only at
            // the end, so GetBackupReward never returns a partly filled backup.
            DbManager.BackupReward backup = new DbManager.BackupReward();

            // 入手通貨.
            backup.gil = GetParameter(DbManager.ParameterType.Gill);
            backup.magicStone = GetParameter(DbManager.ParameterType.MagicStone);
            backup.level = GetParameter(DbManager.ParameterType.StepResultLevel);
            backup.exp= GetParameter(DbManager.ParameterType.StepResultExperienceConvert);

            // パーティメンバーの配置情報を保存.
            backup.temporarySaveData = DbManager.Instance._temporarySaveData;

            // サポートカードとジョブカードの熟練度増加率.
            backup.expScale = GetCardExpScale();

            //協力エリアの場合は1.0に補正する
            if (elemRegion.GetCost() == 7)
            {
                // Only index 0 of the scale array is forced to 1.0; the other entries keep the
                // values GetCardExpScale returned.
                backup.expScale[0] = 1.0f;
            }

            // スタミナ最大値の増加値を取得.
            backup.staminaMax = GetParameter(DbManager.ParameterType.StepResultStaminaMax);

            // カード枠数.
            backup.cardDeckMax = GetCardDeckMax();

            backup.hp = GetParameter(DbManager.ParameterType.StepResultHpConvert);
            backup.power = GetParameter(DbManager.ParameterType.StepResultPowerConvert);
            backup.pierce = GetParameter(DbManager.ParameterType.StepResultPierceConvert);
            backup.critical = GetParameter(DbManager.ParameterType.StepResultCriticalConvert);
            backup.speed = GetParameter(DbManager.ParameterType.StepResultSpeedConvert);
            backup.guard = GetParameter(DbManager.ParameterType.StepResultGuardConvert);
            backup.link = GetParameter(DbManager.ParameterType.StepResultLinkConvert);

            // サポートカード情報を保存.
            int[] supportLocalIndex = null;

            if (elemRegion.GetCost() == 7)
            {
                // For a cost-7 region the deck number passed is GetCurrentCardDeck2() plus 24; for
                // any other region it is GetCurrentCardDeck().
                supportLocalIndex = GetSupportCardLoaclIndex(GetCurrentCardDeck2() + 24);
            }
            else
            {
                supportLocalIndex = GetSupportCardLoaclIndex(GetCurrentCardDeck());
            }

            // One CardInfo is stored per support local index, in the same order, so
            // currentDeckCards[i] matches supportLocalIndex[i].
            backup.currentDeckCards = new DbManager.CardInfo[supportLocalIndex.Length];
            for (int i = 0; i < supportLocalIndex.Length; i++)
            {
                backup.currentDeckCards[i] = GetCardInfoLoaclIndex(supportLocalIndex[i]);
            }

            // 所有石数を保存.
            backup.stones = new int[8];
            // The eight-slot array is indexed by CARD_ATTRIBUTE_TYPE. Only the six colour slots (0
            // to 5) are set here, so slots 6 and 7 stay 0, and the crystal count goes to its own
            // field.
            backup.stones[(int)CARD_ATTRIBUTE_TYPE.CARD_ATTRIBUTE_TYPE_FIRE] = (int)getFireStone();
            backup.stones[(int)CARD_ATTRIBUTE_TYPE.CARD_ATTRIBUTE_TYPE_WATER] = (int)getWaterStone();
            backup.stones[(int)CARD_ATTRIBUTE_TYPE.CARD_ATTRIBUTE_TYPE_WIND] = (int)getWindStone();
            backup.stones[(int)CARD_ATTRIBUTE_TYPE.CARD_ATTRIBUTE_TYPE_SOIL] = (int)getSoilStone();
            backup.stones[(int)CARD_ATTRIBUTE_TYPE.CARD_ATTRIBUTE_TYPE_LIGHT] = (int)getLightStone();
            backup.stones[(int)CARD_ATTRIBUTE_TYPE.CARD_ATTRIBUTE_TYPE_DARK] = (int)getDarkStone();
            backup.crystal = (int)getCrystal();

            backup.fairyTicketCount = getTicketCount(TICKET_TYPE.TICKET_TYPE_FAIRY);

            //  現在取得しているカードをバックアップする.
            for (int i = 0; i < DbManager.Instance._cardTable.Length; i++)
            {
                // Copies each entry of the live card table. backup._cardTable must be at least as
                // long as DbManager.Instance._cardTable, or this line throws
                // IndexOutOfRangeException.
                backup._cardTable[i] = DbManager.Instance._cardTable[i];
            }

            backup.weeklyRanking = DbManager.Instance.WeeklyRanking;
            backup.weeklyRankingFacebook = DbManager.Instance.WeeklyRankingFacebook;
            backup.eventRanking = DbManager.Instance.EventRanking;

            // 逃げたエネミーの報酬とアイテムを削除する.
            for (int step = 0; step < DbManager.Instance._battleData.enemyEscapeActionIndex.Length; step++)
            {
                // Each entry indexes rewardSaveData for one escape step. The first negative entry
                // ends the scan, so any entries after it are ignored.
                int actionIndex = DbManager.Instance._battleData.enemyEscapeActionIndex[step];

                // これ以上、無い場合は処理を抜ける
                if (actionIndex < 0)
                {
                    break;
                }

                // The grid's rows are escape steps and its columns are enemies, so the second
                // dimension bounds the enemy loop.
                for (int enemy = 0; enemy < DbManager.Instance._battleData.enemyEscapeCharaFlags.GetLength(1); enemy++)
                {
                    if (DbManager.Instance._battleData.enemyEscapeCharaFlags[step, enemy])
                    {//逃げ
                        // For an enemy flagged at this step, its gil and exp in that reward slot
                        // are set to zero, and its items are emptied below. Example: if flags[0,2]
                        // is true and enemyEscapeActionIndex[0] is 1, enemys[2] and every item
                        // with core.step 2 in rewardSaveData[1] are cleared.
                        backup.temporarySaveData.rewardSaveData[actionIndex].enemys[enemy].gil = 0;
                        backup.temporarySaveData.rewardSaveData[actionIndex].enemys[enemy].exp = 0;

                        foreach(DbManager.TemporaryRewardItem item in backup.temporarySaveData.rewardSaveData[actionIndex].items)
                        {
                            // Items are matched by comparing core.step with the enemy index, not
                            // with the step loop variable.
                            if (item.core.step == enemy)
                            {
                                //逃げたキャラのアイテムはすべて削除する
                                item.core.itemId = 0;
                                item.core.itemCount = 0;
                            }
                        }
                    }
                }
            }

            // カード取得情報.
            backup.cardInfo = DbManager.Instance._cardInfo;

            // Unlike currentDeckCards above, this field uses GetCurrentCardDeck() for every
            // region, including cost-7 regions.
            backup.currentDeckSupportCardLocalIndexs = GetSupportCardLoaclIndex(GetCurrentCardDeck());
            backup.bossAreaBattleDisplayNames = Field.Api.GetBossAreaBattleDisplayName();


            // バックアップしたデータをセットする.
            DbManager.Instance._backupReward = backup;
        }

        //
        // バックアップを削除
        //
        public static void RemoveBackupReward()
        {
            // Clearing the reference makes GetBackupReward return null until the next BackupReward
            // call.
            DbManager.Instance._backupReward = null;
        }

        //
        // バックアップを取得
        //
        public static DbManager.BackupReward GetBackupReward()
        {
            // Returns null until BackupReward has run, and again after RemoveBackupReward.
            return DbManager.Instance._backupReward;
        }





        //
        // 探索開放フラグ.
        //
        public static bool IsClearRegion(int region)
        {
            // The flag key is "ClearRegion" followed by the region number padded to four digits;
            // region 12 checks "ClearRegion0012", the same key that IsRegionCleared builds.
            return IsStoryFlag("ClearRegion" + region.ToString("D4"));
        }

        /// <summary>
        /// Tests the story flag "OpenRegion" followed by the four-digit number. The cheat setting
        /// makes every region count as open. IsEnableRegion calls this overload with the record's
        /// score column.
        /// </summary>
        public static bool IsOpenRegion(int region)
        {
            // チート設定
            if (App.Api.IsIgnoreRegionOpenFlag())
            {
                return true;
            }

            return IsStoryFlag("OpenRegion" + region.ToString("D4"));
        }

        /// <summary>
        /// Reads one bit of the maintenance mask: region 70 gives word 70 / 32 = 2 and bit 70 % 32
        /// = 6. The word is widened to UInt64 before masking, so bit 31 is tested like any other.
        /// The region number must be non-negative and fall within the array.
        /// </summary>
        public static bool IsMaintenanceRegion(int region)
        {
            int bitIndex = region / 32;
            int bitPos = region % 32;
            return (((((UInt64)DbManager.Instance.maintenanceRegoin[bitIndex]) & (((UInt64)1) << bitPos)) != 0) ? true : false);
        }

        public static int GetClearGadgetCountChallengeRegion(int region)
        {
            // Record keys are "region" followed by the four-digit number; region 7 looks up
            // "region0007". That record must exist.
            DataSheet.SheetData2.DataRecord elemRegion = DataSheet.SheetData2.Find(string.Format("region{0:D4}", region));
            if(elemRegion.GetCost() != 5)
            {
                // チャレンジエリア以外
                return 0;
            }
            // The count is indexed by the record's slot column and returned one lower than stored,
            // but never below 0: 3 gives 2, 1 gives 0, and 0 stays 0.
            UInt16 count = DbManager.Instance.challengeRegionClearGadgetCount[elemRegion.GetSlot()];
            if (count > 0)
            {
                count--;
            }
            return count;
        }

        //
        // 開放済みの探索場所があるか調べる.
        //
        public static bool HasOpenRegion()
        {
            // Returns true as soon as any record has both its newRegion and openRegion bits set
            // and passes IsEnableRegion. A record that fails the enable test is skipped; it does
            // not end the search.
            foreach (DataSheet.SheetData2.DataRecord elem in DataSheet.SheetData2.GetRecords())
            {
                // The record's score column is the region's bit number in both the newRegion and
                // openRegion masks.
                int region = elem.GetScore();
                int bitIndex = region / 32;
                int bitPos = region % 32;
                bool isNew = (((((UInt64)DbManager.Instance.newRegion[bitIndex]) & (((UInt64)1) << bitPos)) != 0) ? true : false);
                if (isNew == true)
                {
                    bool isOpen = (((((UInt64)DbManager.Instance.openRegion[bitIndex]) & (((UInt64)1) << bitPos)) != 0) ? true : false);
                    if (isOpen == true)
                    {
                        if (IsEnableRegion(elem.GetKey()) == false)
                        {
                            continue;
                        }
                        return true;
                    }
                }
            }
            return false;
        }

        //
        // 開放済みの探索場所か調べる
        //
        public static bool IsOpenRegion(string region_name)
        {
            // Unlike IsOpenRegion(int), which reads a story flag, this overload needs both the
            // newRegion and openRegion bits for the record's score plus a passing IsEnableRegion.
            // If either bit is clear, the result is false.
            DataSheet.SheetData2.DataRecord elem = DataSheet.SheetData2.Find(region_name);
            int region = elem.GetScore();
            int bitIndex = region / 32;
            int bitPos = region % 32;
            bool isNew = (((((UInt64)DbManager.Instance.newRegion[bitIndex]) & (((UInt64)1) << bitPos)) != 0) ? true : false);
            if (isNew == true)
            {
                bool isOpen = (((((UInt64)DbManager.Instance.openRegion[bitIndex]) & (((UInt64)1) << bitPos)) != 0) ? true : false);
                if (isOpen == true)
                {
                    if (IsEnableRegion(elem.GetKey()) == false)
                    {
                        return false;
                    }
                    return true;
                }
            }
            return false;
        }

        //
        // 探索場所のNEWフラグをクリア.
        //
        public static void ClearOpenRegion(string region_name)
        {
            // Clears only the record's bit in openRegion and leaves newRegion as it is. Example:
            // score 33 clears bit 1 of openRegion[1].
            DataSheet.SheetData2.DataRecord elem = DataSheet.SheetData2.Find(region_name);
            int region = elem.GetScore();
            int bitIndex = region / 32;
            int bitPos = region % 32;
            // The int shift 1 << 31 is negative, but the cast to UInt32 keeps the bit pattern, so
            // bit 31 is cleared like any other bit.
            DbManager.Instance.openRegion[bitIndex] &= ~(UInt32)(1 << bitPos);
        }

        public static bool IsNeedSyncOpenRegion()
        {
            return DbManager.Instance.IsNeedSyncOpenRegion();
        }

        /// <summary>
        /// Returns the raw word of the openRegion mask; index is the word number, that is, score /
        /// 32.
        /// </summary>
        public static UInt32 GetOpenRegion(int index)
        {
            return DbManager.Instance.openRegion[index];
        }


        //
        // 探索場所の新着NEWフラグが立っているか.
        //
        public static bool IsNewRegion(string region_name)
        {
            // Tests only the newRegion bit plus IsEnableRegion; unlike IsOpenRegion(string), the
            // openRegion bit is not required.
            DataSheet.SheetData2.DataRecord elem = DataSheet.SheetData2.Find(region_name);
            int region = elem.GetScore();
            int bitIndex = region / 32;
            int bitPos = region % 32;
            bool isNew = (((((UInt64)DbManager.Instance.newRegion[bitIndex]) & (((UInt64)1) << bitPos)) != 0) ? true : false);
            if (isNew == true)
            {
                if (IsEnableRegion(elem.GetKey()) == false)
                {
                    return false;
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Counts records whose newRegion bit is set and that pass IsEnableRegion, the same test
        /// that IsNewRegion applies to a single record.
        /// </summary>
        public static int GetNewRegionCount()
        {
            int cnt = 0;

            foreach (DataSheet.SheetData2.DataRecord elem in DataSheet.SheetData2.GetRecords())
            {
                int region = elem.GetScore();
                int bitIndex = region / 32;
                int bitPos = region % 32;
                bool isNew = (((((UInt64)DbManager.Instance.newRegion[bitIndex]) & (((UInt64)1) << bitPos)) != 0) ? true : false);
                if (isNew == true)
                {
                    if (IsEnableRegion(elem.GetKey()) == false)
                    {
                        continue;
                    }
                    cnt++;
                }
            }
            return cnt;
        }

        //
        // 有効な探索場所か.
        //
        public static bool IsEnableRegion(string name)
        {
            // The checks run in a fixed order, and the first one that decides wins. The
            // debug-region exclusion applies even under the cheat setting, while the cheat setting
            // skips the term, open-flag, story-flag and version checks.
            DataSheet.SheetData2.DataRecord elem = DataSheet.SheetData2.Find(name);

            // 配信していないデバッグ用の探索場所.
            if (elem.GetGroup() > 0 && App.Api.IsIgnoreDebugRegion())
            {
                // Records with a group column above 0 are hidden only while the debug-region
                // setting is on.
                return false;
            }

            // チート設定
            if (App.Api.IsIgnoreRegionOpenFlag())
            {
                return true;
            }

            // 期限切れ探索場所.
            if (App.Api.GetTermString(elem.GetTitle(), null) == "off")
            {
                // The record's title column is the term key; only the exact string "off" hides the
                // region at this step.
                return false;
            }

            // 開放フラグ.
            if (IsOpenRegion(elem.GetScore()) == false)
            {
                // Passes the score column to IsOpenRegion(int), so the region also needs its
                // "OpenRegion" story flag.
                return false;
            }

            // ストーリーフラグ.
            if (IsOpenRegionStoryFlag(name) == false)
            {
                return false;
            }

            // バージョン管理
            // ManagedListはAPBundle更新以外だと更新されないので、APBundle依存にする
            if ((long)DbManager.Instance._managed_version < elem.GetLevel())
            {
                // The record's level column is compared with the managed version: a region with
                // level 5 stays hidden while _managed_version is 4.
                return false;
            }

            return true;
        }

		//
		// 立回り表現で表示するべきリージョンを取得.
		// list に指定した領域を順番にたどり、最初に見つかった解放済みの領域を返す
		//
		public static int GetCurrentRegion(int[] list)
		{
			// The outer loop keeps the caller's priority order, so list[0] wins whenever it is
			// found. The inner loop reads historyRegion at indexes 0 to list.Length - 1. list must
			// not be empty, because the fallback returns list[0].
			for (int i = 0; i < list.Length; i++)
			{
				for (int j = 0; j < list.Length; j++)
				{
					if (DbManager.Instance.historyRegion[j] == list[i])
					{
						return list[i];
					}
				}
			}
			//ここが呼ばれたらバグ！
			return list[0];
		}

#region 管理キー

        /// <summary>
        /// Returns true when the record's second integer value is above 0; an unknown id gives
        /// false.
        /// </summary>
        public static bool isTermItem(string id)
        {
            DataSheet.StringRecordSheet.StringRecord senetElem = DataSheet.StringRecordSheet.Find(id);
            if (senetElem != null)
            {
                return senetElem.GetIntValue2() > 0 ? true : false;
            }
            return false;
        }

        //
        // 管理キーを持っているかチェック
        //
        public static bool IsEntryManagementKey(string itemName)
        {
            // The record maps the name to an item id (GetIntValue). An unknown name returns false
            // without reading the save data.
            DataSheet.StringRecordSheet.StringRecord senetElem = DataSheet.StringRecordSheet.Find(itemName);
            if (senetElem == null)
            {
                return false;
            }

            DbManager.RegionSaveData regionSaveData = GetRegionSaveData();
            for (int cnt = 0; cnt < regionSaveData.itemList.Length; ++cnt)
            {
                // Any entry with the matching item id counts, whatever its itemCount is.
                if (regionSaveData.itemList[cnt].itemId == senetElem.GetIntValue())
                {
                    return true;
                }
            }
            return false;
        }

        //
        // 管理キーの個数を取得
        //
        public static int GetManagementKeyCount(string itemName)
        {
            int count = 0;

            // Returns 0 for an unknown name or when no entry matches. Otherwise it returns the
            // itemCount of the first matching entry, converted to int.
            DataSheet.StringRecordSheet.StringRecord senetElem = DataSheet.StringRecordSheet.Find(itemName);
            if (senetElem == null)
            {
                return count;
            }

            DbManager.RegionSaveData regionSaveData = GetRegionSaveData();
            for (int cnt = 0; cnt < regionSaveData.itemList.Length; ++cnt)
            {
                if (regionSaveData.itemList[cnt].itemId == senetElem.GetIntValue())
                {
                    count = (int)regionSaveData.itemList[cnt].itemCount;
                    break;
                }
            }

            return count;
        }

#endregion

        //
        // ストーリーフラグ.
        //

        public static bool IsStoryFlag(string storyFlagId)
        {
            // A flag name resolves to its bit number through the label record's rank column; an
            // unknown name gives false rather than an error.
            DataSheet.LabelSheet2.LabelRecord elem = DataSheet.LabelSheet2.Find(storyFlagId);
            if (elem == null)
            {
                return false;
            }
            return IsStoryFlag((int)elem.GetRank());
        }

        public static bool IsStoryFlag(int storyFlag)
        {
            // Bit n is stored in storyFlag[n / 32] at position n % 32, so flag 100 reads bit 4 of
            // word 3.
            int bitIndex = storyFlag / 32;
            int bitPos = storyFlag % 32;
            return (((((UInt64)DbManager.Instance.storyFlag[bitIndex]) & (((UInt64)1) << bitPos)) != 0) ? true : false);
        }

        public static bool IsCoopActionSequence(string actionSequenceId)
        {
            // Follows the same pattern as IsStoryFlag: the row's second number is the bit in
            // coopActionSequence, and an unknown id gives false.
            DataSheet.TypedColumnSheet.TypedRow elem = DataSheet.TypedColumnSheet.Find(actionSequenceId);
            if (elem == null)
            {
                return false;
            }
            return IsCoopActionSequence((int)elem.GetSecondNumber());
        }

        public static bool IsCoopActionSequence(int coopServerUniqueIndex)
        {
            int bitIndex = coopServerUniqueIndex / 32;
            int bitPos = coopServerUniqueIndex % 32;
            return (((((UInt64)DbManager.Instance.coopActionSequence[bitIndex]) & (((UInt64)1) << bitPos)) != 0) ? true : false);
        }

        //
        // フェアリーフレンド獲得.
        //
        public static bool IsStoryFlagFairyFriend()
        {
            return IsStoryFlag("FairyFriend");
        }

        //
        // 探索クリア.
        //
        public static bool IsRegionCleared(int regionId)
        {
            string storyFlagId = "ClearRegion" + regionId.ToString("D4");
            return IsStoryFlag(storyFlagId);
        }

        //
        // 探索クリア.
        //
        public static bool IsRegionCompleted(int regionId)
        {
            // Follows the same pattern as IsRegionCleared with the "CompleteRegion" prefix; region
            // 5 checks "CompleteRegion0005".
            string storyFlagId = "CompleteRegion" + regionId.ToString("D4");
            return IsStoryFlag(storyFlagId);
        }

        /// <summary>
        /// Members without initializers are numbered from 0, so ShopListType_ALL is 10 and
        /// SheetSkip is 11. Inserting a member earlier in the list shifts every later value.
        /// </summary>
        public enum ShopListType
        {
            ShopListType_MAGIC_CARD,
            ShopListType_MAGIC_ITEM,
            ShopListType_GILL,
            ShopListType_PANEL_TICKET,
            ShopListType_STAMINA_TICKET,
            ShopListType_RAISE_TICKET,
            ShopListType_GACHA_TICKET,
            ShopListType_REVIVAL_TICKET,
            ShopListType_FAIRY_TICKET,
            ShopListType_CRYSTAL,
            ShopListType_ALL,
            // The skill sheet's paid skip of a panel and of its final panel: the shop list of panel
            // tickets and crystal (DbManager.MailItem.isShopFilterType), with no ticket cost.
            SheetSkip,
            SheetFinishSkip,
        }

        /// <summary>
        /// At construction, builds a map from each ItemSheet12 record's ValueShort2 column to its
        /// record key, then turns a card id into a local id through that key.
        /// </summary>
        public class CollectionCard
        {
            Dictionary<int, string> card_list = new Dictionary<int, string>();

            public CollectionCard()
            {
                foreach (DataSheet.ItemSheet12.ItemRecord elem in DataSheet.ItemSheet12.GetRecords())
                {
                    // When several records share a ValueShort2 value, the first one enumerated
                    // keeps the entry.
                    if (!card_list.ContainsKey((int)elem.GetValueShort2()))
                    {
                        card_list.Add((int)elem.GetValueShort2(), elem.GetRecordKey());
                    }
                }
            }

            /// <summary>
            /// Returns -1 for an unknown card id. Otherwise characters 1 to 4 of the key are
            /// parsed, so a key whose characters 1 to 4 are "0123" gives 123. If those characters
            /// are not a number, TryParse sets localId to 0 and 0 is returned. A key shorter than
            /// five characters makes Substring throw.
            /// </summary>
            public int GetCardLocalId(int cardId)
            {
                int localId = -1;
                if (!card_list.ContainsKey(cardId))
                {
                    return localId;
                }
                string card_id = card_list[cardId];
                card_id = card_id.Substring(1, 4);
                int.TryParse(card_id, out localId);
                return localId;
            }
        }

        /// <summary>
        /// Holds a name to compare against; set name before passing Match as a predicate. Match
        /// uses ordinal string equality, so case matters.
        /// </summary>
        private class FindEequipmentByNamePredicate
        {
            public string name;

            public FindEequipmentByNamePredicate()
            {
            }

            public bool Match(string ol)
            {
                return ol == name;
            }
        }

        /// <summary>
        /// Holds two 128-word bitmasks covering 4096 cards, indexed by a 1-based local index: one
        /// marks which cards the shop shows and the other which of those are new. Both start all
        /// zero, so every query returns false until Init has filled them.
        /// </summary>
        public class AbilityShopCardListInfo
        {
            UInt32[] _showCardTable = new UInt32[128];  // 表示ビットマスク
            UInt32[] _newCardTable = new UInt32[128];   // Newビットマスク

            public AbilityShopCardListInfo()
            {

            }

            //
            // 初期化
            //
            public void Init()
            {
                for (int i = 0; i < 128; ++i)
                {
                    _showCardTable[i] = 0;
                    _newCardTable[i] = 0;
                }

                // 期限切れチェックはサーバー時間と全カード登場判定で行うので、ここでは行わない
                // とりあえずstringのtermを解析しておく

                Dictionary<string, string> mutalTerm = new Dictionary<string, string>();
                foreach (DataSheet.ItemSheet12.ItemRecord Elem in DataSheet.ItemSheet12.GetRecords())
                {
                    // ValueShort1 is a 1-based local index: 33 becomes index 32, which is word 1,
                    // bit 0. The value must be between 1 and 4096 to stay within the tables.
                    int local_index = Elem.GetValueShort1() - 1;
                    int ControlKeyIndex = local_index / 32;
                    int ShiftKey = local_index % 32;

                    // ValueSbyte2 selects the rule. With 1, visibility follows the term string;
                    // with 2, the card is shown only once it is owned. With any other value the
                    // card stays hidden.
                    if (Elem.GetValueSbyte2() == 1)
                    {
                        string sw = Elem.GetValueString1();
                        // A term-controlled card with an empty term string stays hidden.
                        if (sw == string.Empty)
                        {
                            continue;
                        }

                        // Each distinct term string is evaluated once per Init and cached, so all
                        // cards that share a term get the same result.
                        if (!mutalTerm.ContainsKey(sw))
                        {
                            //新規だったので登録する

                            App.Api.TermStringTime timeData = new App.Api.TermStringTime();
                            // The start time read below comes from timeData after this call.
                            string on = App.Api.GetTermString(sw, timeData);

                            // This gives whole days since the term started: 10 days and 5 hours is
                            // 882000 seconds, which divides down to 10.
                            ulong diff_time = Api.GetRealtimeFromServer() - timeData.start_time;
                            diff_time /= 24 * 60 * 60; //秒を日に直す
                            // A term that is "on" and started no more than 14 days ago is recorded
                            // as "new": day 14 still counts, while day 15 stays plain "on". Any
                            // other result, such as "off", is stored unchanged and hides the card.
                            if (on == "on" && diff_time <= 14)
                            {
                                //期限がオンの場合は新規登録
                                mutalTerm.Add(sw, "new");
                            }
                            else
                            {
                                mutalTerm.Add(sw, on);
                            }
                        }

                        //最新の状態を取得
                        sw = mutalTerm[sw];


                        if (sw == "on")
                        {
                            _showCardTable[ControlKeyIndex] |= (UInt32)(1 << ((int)ShiftKey & 0x1F));
                        }
                        else if (sw == "new")
                        {
                            // A "new" card is always shown. It is also marked new, but only while
                            // its bit in DbManager.Instance._cardTable is clear.
                            _showCardTable[ControlKeyIndex] |= (UInt32)(1 << ((int)ShiftKey & 0x1F));
                            //未取得だったらNewにする
                            if ((((UInt64)DbManager.Instance._cardTable[ControlKeyIndex]) & (((UInt64)1) << ShiftKey)) == 0)
                            {
                                _newCardTable[ControlKeyIndex] |= (UInt32)(1 << ((int)ShiftKey & 0x1F));
                            }
                        }
                    }
                    else if(Elem.GetValueSbyte2() == 2)
                    {
                        // A card of this kind is shown only when its _cardTable bit is set, and it
                        // is never marked new.
                        if ((((UInt64)DbManager.Instance._cardTable[ControlKeyIndex]) & (((UInt64)1) << ShiftKey)) != 0)
                        {
                            _showCardTable[ControlKeyIndex] |= (UInt32)(1 << ((int)ShiftKey & 0x1F));
                        }
                    }
                }
            }

            //
            // 指定したカードを開放済みで販売対象か
            //
            public bool IsShowCardFlag(int loacal_index)
            {
                // Takes the same 1-based index as ValueShort1 in Init, so index 1 reads bit 0 of
                // word 0.
                loacal_index--;
                int ControlKeyIndex = loacal_index / 32;
                int ShiftKey = loacal_index % 32;
                return (((((UInt64)_showCardTable[ControlKeyIndex]) & (((UInt64)1) << ShiftKey)) != 0) ? true : false);
            }

            //
            // 指定したカードが未取得で新着登場か
            //
            public bool IsNewCardFlag(int loacal_index)
            {
                // Uses the same 1-based indexing as IsShowCardFlag. A card can be new only if it
                // is also shown, because Init sets the show bit whenever it sets the new bit.
                loacal_index--;
                int ControlKeyIndex = loacal_index / 32;
                int ShiftKey = loacal_index % 32;
                return (((((UInt64)_newCardTable[ControlKeyIndex]) & (((UInt64)1) << ShiftKey)) != 0) ? true : false);
            }
        }

        /// <summary>
        /// Looks up the named gadget record and stores its rank plus 1 as the current gadget. When
        /// the name is unknown, it returns false and leaves the save data untouched.
        /// </summary>
        public static bool SetDebugCurrentGadgetName(string name)
        {
            bool is_ok = true;
            DataSheet.RecordSheet10.DataRecord field_gadget_table_elem = DataSheet.RecordSheet10.Find(name);
            if (field_gadget_table_elem != null)
            {
                // The stored value is one above the rank, so rank 0 is saved as 1.
                DbManager.Instance._regionSaveData.currentGadget = (UInt16)(field_gadget_table_elem.GetRank()+1);
            }
            else
            {
                is_ok = false;
            }
            return is_ok;
        }

        //
        // カードスキル対象タイプ.
        //
        public enum CARD_ABILITY_TARGET_TYPE
        {
			/// <summary>
			/// NONE is -1, outside the range from 0 to MAX, so a loop that counts up to MAX never
			/// reaches it.
			/// </summary>
			CARD_ABILITY_TARGET_TYPE_SINGLE = 0
			, CARD_ABILITY_TARGET_TYPE_RANGE = 1
			, CARD_ABILITY_TARGET_TYPE_ALL = 2
			, CARD_ABILITY_TARGET_TYPE_MAX = 3
			, CARD_ABILITY_TARGET_TYPE_NONE = -1
		};

        public enum CARD_ATTRIBUTE_TYPE
        {
            /// <summary>
            /// These values index the stones array in BackupReward.
            /// </summary>
            CARD_ATTRIBUTE_TYPE_FIRE = 0,
            CARD_ATTRIBUTE_TYPE_WATER = 1,
            CARD_ATTRIBUTE_TYPE_WIND = 2,
            CARD_ATTRIBUTE_TYPE_SOIL = 3,
            CARD_ATTRIBUTE_TYPE_LIGHT = 4,
            CARD_ATTRIBUTE_TYPE_DARK = 5,
            CARD_ATTRIBUTE_TYPE_SUPPORT = 6,
            CARD_ATTRIBUTE_TYPE_NONE = 7,
            CARD_ATTRIBUTE_TYPE_FULL = 8,
			/// <summary>
			/// CARD_ATTRIBUTE_TYPE_MAX follows FULL and is therefore 9; MAX is an alias for it, and
			/// NORMAL is an alias for NONE (7).
			/// </summary>
			CARD_ATTRIBUTE_TYPE_MAX,
			MAX = CARD_ATTRIBUTE_TYPE_MAX,
			CARD_ATTRIBUTE_TYPE_NORMAL = CARD_ATTRIBUTE_TYPE_NONE,
        }


		//
		// 生年月日.
		//
		public enum BIRTHDAY_TYPE {
			/// <summary>
			/// NONE is 0, and the three age bands follow as 1, 2 and 3.
			/// </summary>
			BIRTHDAY_TYPE_NONE = 0,
			BIRTHDAY_TYPE_UNDER_16,
			BIRTHDAY_TYPE_UNDER_20,
			BIRTHDAY_TYPE_OVER_20,
		};

		public enum COLOR_STONE_TYPE
		{
			COLOR_STONE_TYPE_FIRE = 0,
			COLOR_STONE_TYPE_WATER = 1,
            /// <summary>
            /// Soil is 2 and wind is 3 here, the reverse of CARD_ATTRIBUTE_TYPE, so for those two
            /// colours a value cannot be cast directly between the enums.
            /// </summary>
            COLOR_STONE_TYPE_SOIL = 2,
            COLOR_STONE_TYPE_WIND = 3,
			COLOR_STONE_TYPE_LIGHT = 4,
			COLOR_STONE_TYPE_DARK = 5,
			COLOR_STONE_TYPE_NONE = 6,
			COLOR_STONE_TYPE_CRYSTAL = 7,
			COLOR_STONE_TYPE_MAX,
			TYPE_NULL = COLOR_STONE_TYPE_NONE,
		};

		public enum COLOR_STONE_TYPE_OLD_____
		{
			/// <summary>
			/// Wind is 2 and soil is 3 here, matching CARD_ATTRIBUTE_TYPE, and this enum has no
			/// TYPE_NULL alias.
			/// </summary>
			COLOR_STONE_TYPE_FIRE = 0,
			COLOR_STONE_TYPE_WATER = 1,
			COLOR_STONE_TYPE_WIND = 2,
			COLOR_STONE_TYPE_SOIL = 3,
			COLOR_STONE_TYPE_LIGHT = 4,
			COLOR_STONE_TYPE_DARK = 5,
			COLOR_STONE_TYPE_NONE = 6,
			COLOR_STONE_TYPE_CRYSTAL = 7,
			COLOR_STONE_TYPE_MAX
		};


		//
		// コンプボーナス.
		//
		public enum COMP_BONUS_TYPE
		{
			COMP_BONUS_TYPE_SAME_CARD = 0,
			COMP_BONUS_TYPE_SAME_JOB = 1,
			COMP_BONUS_TYPE_SAME_ATTRIBUTE = 2,
			COMP_BONUS_TYPE_SAME_MATERIAL = 3,
		};


		//
		// エクスパンドカード判定結果.
		//
		public enum EXPAND_CARD_COMP
		{
			EXPAND_CARD_COMP_ERROR1 = 0,
			EXPAND_CARD_COMP_ERROR2 = 1,
			EXPAND_CARD_COMP_OK = 2,
		};


		//
		// 転写判定結果.
		//
		public enum TRANSFER_CARD_COMP
		{
			/// <summary>
			/// The later members are numbered in declaration order, so ERROR4 is 6, ERROR5 is 7 and
			/// OK is 8.
			/// </summary>
			TRANSFER_CARD_COMP_ERROR1 = 0,      //同じベースカード.
			TRANSFER_CARD_COMP_ERROR2,          //属性が存在していない.
			TRANSFER_CARD_COMP_ERROR3,          //共通属性を持っていない.
			TRANSFER_CARD_COMP_VALID1,          //共通属性for６個判定１.
			TRANSFER_CARD_COMP_VALID2,          //共通属性for６個判定２.
			TRANSFER_CARD_COMP_VALID3,          //共通属性for６個判定３.
			TRANSFER_CARD_COMP_ERROR4,          //遷移レベルを持っていない.
			TRANSFER_CARD_COMP_ERROR5,          //素材カードの使用数オーバー.
			TRANSFER_CARD_COMP_OK
		};

		//
		// 自動スキル覚醒判定結果
		//
		public enum WAKE_AUTO_ABILITY_COMP
		{
			WAKE_AUTO_ABILITY_COMP_ERROR1 = 0,      // ベースカードが存在しない
			WAKE_AUTO_ABILITY_COMP_ERROR2 = 1,      // 覚醒を保持していない
			WAKE_AUTO_ABILITY_COMP_ERROR3 = 2,      // 素材カードの使用数オーバー
			WAKE_AUTO_ABILITY_COMP_OK = 3
		};

		//
		// カード復活判定結果.
		//
		public enum CARD_COMP_REVIVAL
		{
			/// <summary>
			/// BOOST follows NORMAL and is therefore 2.
			/// </summary>
			CARD_COMP_REVIVAL_NONE = 0,                  // なにもできず.
			CARD_COMP_REVIVAL_NORMAL = 1,                  // 共通復活.
			CARD_COMP_REVIVAL_BOOST,
		};


		//
		// 宝箱紐づけ目利き結果.
		//
		public enum CHARM_MATERIAL_COMP
		{
			CHARM_MATERIAL_COMP_ERROR1 = 0,      // 同じベースカード.
			CHARM_MATERIAL_COMP_ERROR2 = 1,      // 目利きがない.
			CHARM_MATERIAL_COMP_ERROR3 = 2,      // レベルオーバー.
			CHARM_MATERIAL_COMP_ERROR4 = 3,      // 目利きアイテム数以下.
			CHARM_MATERIAL_COMP_ERROR5 = 4,      // χカードor魔宝箱は無効適用.
			CHARM_MATERIAL_COMP_OK = 5,
		};

		//
		// 宝箱紐づけ目利き結果.
		//
		public enum CHARM_MATERIAL_EX_COMP
		{
			CHARM_MATERIAL_EX_COMP_ERROR1 = 0,      // 同じベースカード.
			CHARM_MATERIAL_EX_COMP_ERROR2 = 1,      // 目利きがない.
			CHARM_MATERIAL_EX_COMP_ERROR3 = 2,      // レベルオーバー.
			CHARM_MATERIAL_EX_COMP_OK = 3,
		};

		//
		// スキルカード 配置タイプ
		//
		public enum SKILL_CARD_PANEL_TYPE
		{
			SKILL_CARD_PANEL_TYPE_GENERAL = 0,
			SKILL_CARD_PANEL_TYPE_SPECIAL = 1,
			SKILL_CARD_PANEL_TYPE_JOB = 2,
			SKILL_CARD_PANEL_TYPE_MAX
		};

		//
		// ジョブタイプ.
		//
		public enum JOB_TYPE {
			JOB_TYPE_FORCE = 0,
			JOB_TYPE_INTELLECT,
			JOB_TYPE_TECHNIQUE,
			JOB_TYPE_SUPPORT,
			JOB_TYPE_MATERIAL,
			JOB_TYPE_MARTIAL,   // 専門ジョブ
			/// <summary>
			/// JOB_TYPE_MAX is 6. KNIGHT, MOTION, EXPLOSION and WEST follow it as 7 to 10, so a
			/// loop bounded by JOB_TYPE_MAX skips them.
			/// </summary>
			JOB_TYPE_MAX,
			JOB_TYPE_KNIGHT,
			JOB_TYPE_MOTION,
			JOB_TYPE_EXPLOSION,
			JOB_TYPE_WEST,
			// Job 0 under the names of its weapons (s_weapon, GetWeaponNewCount) and its auto ability (cs1326).
			JOB_TYPE_STRONG = JOB_TYPE_FORCE,
			JOB_TYPE_FIGHTER = JOB_TYPE_FORCE,
		};

        //
        // ガチャ演出用のカード情報
        //
        public enum GachaCardResultType
        {
            /// <summary>
            /// JOB is an alias with the same value, 0, as GachaCardResultType_JOB.
            /// </summary>
            GachaCardResultType_JOB,
            GachaCardResultType_ABILITY,
            JOB = GachaCardResultType_JOB,
        }

        //
        // 装備タイプ
        //
        public enum EQUIPMENT_TYPE
        {
            EQUIPMENT_TYPE_JOB = 0,
            EQUIPMENT_TYPE_WEAPON = 1,
            EQUIPMENT_TYPE_FAIRY = 2,
        }

        public enum AutoAbilityItemFromEquipmentType
        {
            AutoAbilityItemFromEquipmentType_0,
            AutoAbilityItemFromEquipmentType_1,
            AutoAbilityItemFromEquipmentType_2,
        }

        //
        // チケット.
        //
        public enum TICKET_TYPE
		{
			TICKET_TYPE_GACHA = 0,          // ガチャ券.
			TICKET_TYPE_STAMINA,            // スタミナ回復券.
			TICKET_TYPE_RAISE,              // 熟練度加速券.
			TICKET_TYPE_REVIVAL,            // 共通復活券.
			TICKET_TYPE_FRIEND,             // Ex所持.
			TICKET_TYPE_FAIRY,              // 妖精契約券.
			TICKET_TYPE_BANISH,             // 妖精バニッシュ券.
			/// <summary>
			/// NONE is 7 and sits between the banish ticket (6) and the three panel tickets (8 to
			/// 10), so a range bounded by NONE leaves the panel tickets out.
			/// </summary>
			TICKET_TYPE_NONE,
			TICKET_TYPE_PANEL_TICKET1,	        // パネル交換チケット①
			TICKET_TYPE_PANEL_TICKET2,          // パネル交換チケット②
			TICKET_TYPE_PANEL_TICKET3           // パネル交換チケット③
		};


        //
        // ＤＬＣ用.
        //
        public enum WebListItemType
        {
            WebListItemType_Web,
            WebListItemType_Code,
            WebListItemType_Link,
        }


		//
		// 探索キャンペーン種別.
		//

		public enum REGION_CAMPAIGN
		{
			REGION_CAMPAIGN_FIRE_STONE,
			REGION_CAMPAIGN_WATER_STONE,
			REGION_CAMPAIGN_WIND_STONE,
			REGION_CAMPAIGN_SOIL_STONE,
			REGION_CAMPAIGN_LIGHT_STONE,
			REGION_CAMPAIGN_DARK_STONE,
			REGION_CAMPAIGN_GILL,
			REGION_CAMPAIGN_EXPERIENCE,
			/// <summary>
			/// MAX is 8. The EXP_STONE and GIL_STONE aliases after it reuse 7 and 6 and do not
			/// raise the count.
			/// </summary>
			REGION_CAMPAIGN_MAX,
			REGION_CAMPAIGN_EXP_STONE = REGION_CAMPAIGN_EXPERIENCE,
			REGION_CAMPAIGN_GIL_STONE = REGION_CAMPAIGN_GILL,
		}

		public enum FieldTutorialStep
		{
			FieldTutorialStep_FIELD,
			FieldTutorialStep_BATTLE,
		}

		public enum GIFT_BENEFIT
		{
			GIFT_BENEFIT_GOLD,
			GIFT_BENEFIT_RAINBOW,
		}

		//
		// ジョブのコスト属性 (GetCostElement). 0 is an element the job cannot use; the other
		// values mark light and dark costs that depend on the awakening.
		//
		public enum CARD_ELEMENT
		{
			NONE = 0,
			/// <summary>
			/// No member has the value 1; the light and dark members run from 2 to 5.
			/// </summary>
			WAKE_LIGHT = 2,
			USER_LIGHT,
			WAKE_DARK,
			USER_DARK,
		}

		//
		// 自動売却フラグ (card column Sbyte3).
		//
		public enum AUTO_SALE_STATUS
		{
			ENABLE = 1,
		}

		//
		// Job groups of a job card under their role names; the same numbers as JOB_TYPE
		// (icons as in GuiBattleMenu.GetJobTypeIcon).
		//
		public enum CARD_JOB_TYPE
		{
			CARD_JOB_TYPE_ATTACK = 0,
			CARD_JOB_TYPE_DEFENCE = 1,
			CARD_JOB_TYPE_HEAL = 2,
			CARD_JOB_TYPE_SUPPORT = 5,
		}

		//
		// Skins of the card composition screen; the revival (warehouse) skin is 3.
		//
		public enum CARD_COMP_SKIN_TYPE
		{
			CARD_COMP_SKIN_DEFAULT = 0,
			CARD_COMP_SKIN_WAREHOUSE = 3,
		}

		//
		// Item groups (item column IntValue1); accessories and A materials use the management icons.
		//
		public enum ITEM_GROUP
		{
			ITEM_GROUP_NORMAL = 0,
			ITEM_GROUP_ACCESSORY = 4,
			ITEM_GROUP_MATERIAL_ARESULT = 11,
		}



	}


}
