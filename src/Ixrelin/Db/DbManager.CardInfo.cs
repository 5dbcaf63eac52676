/*
 * Builds the view data and derived values for job cards and ordinary cards held by DbManager. For
 * a job card, getElementSheet creates one ElementSheet per sheet name that ConfigSheet3 resolves,
 * then getRefreshElementSheet fills each sheet's panels from the unlock bitmasks in elementSheet
 * and the panel table returned by getPanelInfos. Other job-card methods work out which cards a job
 * may use, compute ability figures, and collect auto-granted abilities through
 * DbManager.Instance.CalcJobCardJob. CardInfo caches its static card and ability records in
 * refreshDataSheet and fetches them again whenever the data-sheet pack index changes, so callers
 * should read them through getCard and getAbility. Equipment queries scan rows of
 * DbManager.Instance._supportCardDeck, which has four columns: main decks start at row 0, reserve
 * decks sit 12 rows later, and party decks sit CARD_DECK_PARTY_SLOT rows later.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Ixrelin.DataSheet;
using Ixrelin.Battle;
using Ixrelin.Field;

namespace Ixrelin.Db
{
    public partial class DbManager : IManager
    {
        // エレメントシート関連
        #region JobCardInfo, MaterialCardInfo
        public partial class JobCardInfo	
        {
            /// カードの解放状況をエレメントリストへ反映
            public void getRefreshElementSheet(List<ElementSheet> list)
            {
                // シート名
                string[] sheetNames = getSheetNames();

                // アビリティレベル
                int ability_level = 2;

                // Sheets are handled in blocks of four, and ability_level restarts at 2 for each
                // block. A resolved sheet is visible while ability_level is above zero, the level
                // drops by one per resolved sheet, and a fully unlocked sheet gives one back. With
                // nothing unlocked, sheets 0 and 1 are shown (2→1→0) and sheets 2 and 3 are
                // hidden. If sheet 0 is fully unlocked, sheet 2 is shown as well.
                for (int i = 0; i < sheetNames.Length; i++)
                {
                    // 問題ブロック ４つに１つ調整
                    if (i % 4 == 0)
                        ability_level = 2;

                    // シートブロック 
                    ConfigSheet3.SheetRecord sheet
                        = ConfigSheet3.Find(sheetNames[i]);
                    // Sheet names that do not resolve are skipped without touching ability_level.
                    // The block reset still uses the raw position i, so skipped names still count
                    // toward the four.
                    if (sheet != null)
                    {
                        // The entry for this sheet is the one whose index matches the sheet
                        // position; the list may skip sheet names that do not resolve.
                        ElementSheet es = list.Find(e => e.index == i);

                        // Visibility is cleared first and set again below. Bit i of
                        // elementSheet[0] holds the sheet-level unlock, so sheet 3 is enabled when
                        // bit 8 (1 << 3) is set.
                        es.visible = false;

                        // ブロックの解放状態に応じて有効フラグを設定
                        if ((elementSheet[0] & (1 << i)) != 0)
                            es.enable = true;
                        else
                            es.enable = false;

                        // アビリティレベルによるエレメントシートの表示コントロール
                        if (ability_level > 0)
                            es.visible = true;
                        // レベル減算
                        ability_level--;

                        // パネル情報を取得
                        int[,] blankPanel = getPanelInfos(sheet);

                        // This stays true only if every one of the STORY_FLAG_MAX panels ends up
                        // enabled. Once the loop finishes, it decides whether the next sheet in
                        // the block gets an extra visibility step.
                        bool sheetEnable = true;

                        // パネル
                        for (int j = 0; j < STORY_FLAG_MAX; j++)
                        {
                            // Panels already in panel_list are reused and overwritten in place, so
                            // calling the refresh again on the same list does not duplicate
                            // panels. A missing panel is created here and appended after it is
                            // filled, which keeps the list index equal to j.
                            bool add = (j >= es.panel_list.Count);
                            ElementPanel ep = (add) ? new ElementPanel() : es.panel_list[j];

                            // パネルの情報取得
                            ep.panelIndex = j;

                            // ジョブカードの情報を受け渡す
                            ep.jobCard = this;

                            // シートの番号を記録する
                            ep.sheetIndex = i + 1;

                            // Panel 15 is marked as the last one of the sheet; every other panel
                            // is cleared. The last panel gets the condition overrides further
                            // down.
                            ep.last = false;

                            if (j == 15)
                                ep.last = true;

                            // 解放情報
                            if (((elementSheet[i + 1] & (1 << j)) != 0) || (blankPanel[j, 2] + blankPanel[j, 4] + blankPanel[j, 6]) == 0)
                            {
                                // Panel bits for sheet i live in elementSheet[i + 1], because
                                // element 0 holds the sheet bits. A panel also counts as open when
                                // all three of its condition-type columns are zero, meaning it has
                                // no condition.
                                ep.enable = true;
                            }
                            else
                            {
                                ep.enable = false;
                                // A single locked panel is enough to stop this sheet from raising
                                // ability_level for the next sheet.
                                sheetEnable = false;
                            }


                            // パネルの種類
                            ep.panelType = System.String.Format("cs{0:D4}", blankPanel[j, 0]);

                            // パネルの値
                            ep.panelValue = blankPanel[j, 1];

                            // 条件１
                            ep.conditionType01 = System.String.Format("ck{0:D4}", blankPanel[j, 2]);
                            // Each row of blankPanel holds type and value pairs: columns 0 and 1
                            // are the panel itself, and columns 2–3, 4–5 and 6–7 are the three
                            // conditions. The type ids are padded to four digits, so 12 becomes
                            // "cs0012" and 3 becomes "ck0003".
                            ep.conditionValue01 = blankPanel[j, 3];

                            // 条件2
                            ep.conditionType02 = System.String.Format("ck{0:D4}", blankPanel[j, 4]);
                            ep.conditionValue02 = blankPanel[j, 5];

                            // 条件3
                            ep.conditionType03 = System.String.Format("ck{0:D4}", blankPanel[j, 6]);
                            ep.conditionValue03 = blankPanel[j, 7];

                            // パネルの必要チケット
                            ep.needPanelTicket1 = System.Convert.ToChar(0);
                            // All three ticket flags start at char 0. At most one is set to char 1
                            // below.
                            ep.needPanelTicket2 = System.Convert.ToChar(0);
                            ep.needPanelTicket3 = System.Convert.ToChar(0);
                            // A ticket is assigned only when all three condition types are 6 or
                            // lower. The tier comes from the sum of the three condition values.
                            // For example, 3000 + 1500 + 0 = 4500 selects ticket 1, 20000 + 8000 =
                            // 28000 selects ticket 2, and 20000 + 40000 = 60000 selects ticket 3.
                            if (blankPanel[j, 2] <= 6
                                && blankPanel[j, 4] <= 6
                                && blankPanel[j, 6] <= 6)
                            {
                                int total = ep.conditionValue01 + ep.conditionValue02 + ep.conditionValue03;

                                if (total <= 5000) ep.needPanelTicket1 = System.Convert.ToChar(1);
                                else if (total <= 50000) ep.needPanelTicket2 = System.Convert.ToChar(1);
                                else ep.needPanelTicket3 = System.Convert.ToChar(1);
                            }
                            // The last panel always has condition 2 rewritten here, so whatever
                            // the table held for it in columns 4 and 5 is replaced.
                            if (ep.last)
                            {
                                // The sheet at position 7 uses ck0301 for its last panel; every
                                // other sheet uses ck0300.
                                if (i == 7)
                                {
                                    ep.conditionType02 = "ck0301";
                                    ep.conditionValue02 = 0;
                                }
                                else
                                {
                                    ep.conditionType02 = "ck0300";
                                    ep.conditionValue02 = 0;
                                }

                                // When the panel's skill has a develop story above zero, the story
                                // is compared with the cleared story region. If it is already
                                // cleared, the panel gets ck0301. If not, the panel is turned into
                                // type cs1998.
                                if (ep.getPanelSkill().GetDevelopStory() > 0)
                                {
                                    if (ep.getPanelSkill().GetDevelopStory() <= DbManager.Instance._clearStoryRegion)
                                    {
                                        ep.conditionType02 = "ck0301";
                                        ep.conditionValue02 = 0;
                                    }
                                    else
                                    {
                                        ep.panelType = "cs1998";
                                    }
                                }

                                // This check has to come after the story check, because it catches
                                // both panels whose table type is cs1998 and panels just switched
                                // to it. Either way, condition 2 becomes ck0302.
                                if (ep.panelType == "cs1998")
                                {
                                    ep.conditionType02 = "ck0302";
                                    ep.conditionValue02 = 0;
                                }
                            }

                            // A new panel is appended only after all of its fields are set.
                            if (add)
                                es.panel_list.Add(ep);
                        }

                        // シート内のパネルがすべて解放されていれば、次のブロックの表示数を増やす
                        if (sheetEnable)
                            ability_level++;

                    }
                }
            }

            /// エレメントリストを取得
            public List<ElementSheet> getElementSheet()
            {
                // シート名
                string[] sheetNames = getSheetNames();
                // Only sheets whose name resolves to a record get an entry. The refresh below
                // matches entries to sheet names by their index field.
                List<ElementSheet> list = new List<ElementSheet>();

                // The list holds one entry per resolvable sheet name, in sheet order. Names that
                // do not resolve leave gaps in the index values, for example 0, 1, 3.
                for (int i = 0; i < sheetNames.Length; i++)
                {
                    // シートブロック 
                    ConfigSheet3.SheetRecord sheet
                        = ConfigSheet3.Find(sheetNames[i]);
                    // Only sheets found in ConfigSheet3 get an entry. The same test in
                    // getRefreshElementSheet keeps the two loops in step.
                    if (sheet != null)
                    {
                        // New entries start with empty panel lists. The refresh call fills in all
                        // their panels.
                        ElementSheet es = new ElementSheet();

                        // シートIndex
                        es.index = i;

                        // ジョブカードの情報を受け渡す
                        es.jobCard = this;

                        // The entry is added before any flags are set, so the refresh below is
                        // what sets enable, visible and the panels.
                        list.Add(es);
                    }
                }

                // カードの解放状況をリストへ反映
                getRefreshElementSheet(list);

                // The returned list already reflects the current unlock state. Later changes
                // require another call to getRefreshElementSheet.
                return list;
            }


            /// カードのジョブタイプから使用可能な属性を算出
            public static bool isJobMatchCard(
				Ixrelin.DataSheet.ItemSheet12.ItemRecord card, Ixrelin.DataSheet.RecordSheet9.Record jcard, byte type)
            {
				// A card matches outright when its GetValueSbyte8 value equals the job card's
				// group. Otherwise each of the values 0, 1, 2 and 5 needs its own bit in type: 1,
				// 2, 4 and 8 respectively.
				if (card.GetValueSbyte8() == jcard.GetGroup())
                    return true;
                // For example, with type = 5 (bits 1 and 4), cards whose value is 0 or 2 match,
                // while value 1 or 5 matches only through the group test above.
                if (card.GetValueSbyte8() == 0
                    && (type & 1) != 0)
                    return true;
                if (card.GetValueSbyte8() == 1
                    && (type & 2) != 0)
                    return true;
                if (card.GetValueSbyte8() == 2
                    && (type & 4) != 0)
                    return true;
                if (card.GetValueSbyte8() == 5
                    && (type & 8) != 0)
                    return true;

                // Any other value that fails the group test, such as 3 or 4, never matches.
                return false;
            }


            /// カードのジョブタイプから使用可能な属性を算出
            public bool isJobMatchCard(int slot, Ixrelin.DataSheet.ItemSheet12.ItemRecord card)
            {
                // ジョブステータスを取得
                JobCardParameter param = DbManager.Instance.GetJobParam(slot, null, "", 0);
                // When the slot has no job parameters, the card is treated as unusable.
                if (param == null){
                    return false;
                }

                // ジョブの属性を返す
                byte jobType = 0;
                // Ability 326 adds bit 1 independently of the rest. Abilities 327, 328 and 329
                // form an else-if chain, so at most one of bits 2, 4 and 8 is set, with 327 taking
                // precedence.
                if (param.autoAbility.ContainsKey(326))
                    jobType |= 1;
                if (param.autoAbility.ContainsKey(327))
                    jobType |= 2;
                else if (param.autoAbility.ContainsKey(328))
                    jobType |= 4;
                else if (param.autoAbility.ContainsKey(329))
                    jobType |= 8;

                // The bits built here are passed to the static overload together with this job
                // card's record for the group test.
                return isJobMatchCard(card, getJobCard(), jobType);
            }


            /// このカードを使用できるか判定
            public static bool isUseCard(
                Ixrelin.DataSheet.RecordSheet9.Record job_card, Ixrelin.DataSheet.ItemSheet12.ItemRecord card)
            {
                // 使用可能カードかどうかを判定
                bool ret = false;

                // Cards whose GetValueSbyte9 value is 6 can be used with any job.
                if (card.GetValueSbyte9() == 6)
                    return true;

                // Api.GetCostElement returns per-element flags for the job card. A card with value
                // n (0 to 5) is usable when flag[n] is nonzero.
                int[] flag = Api.GetCostElement(0, job_card);

                if ((flag[0]) != 0
                    && card.GetValueSbyte9() == 0)
                    return true;

                if ((flag[1]) != 0
                    && card.GetValueSbyte9() == 1)
                    return true;

                if ((flag[2]) != 0
                    && card.GetValueSbyte9() == 2)
                    return true;

                if ((flag[3]) != 0
                    && card.GetValueSbyte9() == 3)
                    return true;

                if ((flag[4]) != 0
                    && card.GetValueSbyte9() == 4)
                    return true;

                if ((flag[5]) != 0
                    && card.GetValueSbyte9() == 5)
                    return true;

                // ret is never changed, so any value outside 0 to 6 with no matching flag gives
                // false.
                return ret;
            }


            /// アビリティパラメータ取得
            public void GetAbiliyParam(int slot, string job_name,
                    out int power, out int breakPower, out int criticalProb,
                    out int bonus, out int chargeElement, out string addAbiltiy, bool next = false)
            {
                // All outputs are reset first, so an early return leaves zeros and an empty
                // ability string.
                power = 0;
                breakPower = 0;
                criticalProb = 0;
                bonus = 0;
                chargeElement = 0;
                addAbiltiy = string.Empty;

                // ジョブステータスを取得
                JobCardParameter param = null;
                // With an empty job name, figures are computed only if this card is the main card
                // of the slot. For any other card, param stays null and the outputs stay zero.
                if (job_name == "")
                {
                    if (local_index == DbManager.Instance._mainCardDeck[slot])
                    {
                        param = DbManager.Instance.GetJobParam(slot, null, "", 0);
                    }
                }
                else
                {
                    // With a named job, the parameters are built for this card acting as that job.
                    param = DbManager.Instance.GetJobParam(slot, this, job_name, 0);
                }
                if (param == null) return;

                // アビリティ情報取得
                addAbiltiy = RecordSheet9.Find(param._job).GetSkillIcon();

                // アビリティ情報を取得
                RecordSheet18.Record ca = getAbility(slot, job_name);
                // When next is true, the level is raised by one so the caller can preview the
                // following ability level.
                int al = job_ability_level;
                if (next)
                    al++;

                // The charge cost is read from a resident integer whose key ends in the level, for
                // example "jobAbilityUseManaUseNumLv3" for level 3. When the key is missing,
                // JOB_CARD_INFO_MAX is used.
                chargeElement = Ixrelin.Field.Api.GetResidentInteger("jobAbilityUseManaUseNumLv" + al, JOB_CARD_INFO_MAX);

                // ダメージ補正率を取得
                float damageCoef = BattleUtility.GetDamageCoef(ca, al);

                // The three outputs of GetAbilityDisplayInfo start at zero before the call.
                int damage1 = 0, damage2 = 0, critical = 0;
                // The damage and critical figures are read at job_ability_level, even when next is
                // set. Only chargeElement and damageCoef use the raised level.
                Ixrelin.Battle.Api.GetAbilityDisplayInfo(ca, job_ability_level, out damage1, out damage2, out critical);
                // The figures are percentages, so 150 becomes a multiplier of 1.5.
                float dmg01 = (float)damage1 / 100.0f;
                float dmg02 = (float)damage2 / 100.0f;

                // ボーナス
                bonus = (int)((damageCoef * 100.0f) + 0.999f) - JOB_CARD_INFO_MAX;

                // 基礎攻撃力
                power = (int)((((float)param._power * dmg01) + 0.999f));

                // 基礎貫通力
                breakPower = (int)((((float)param._pierce * dmg02) + 0.999f));

                // クリティカル
                criticalProb = critical;
            }




            /// 自動付与しているアビリティを計算
            public List<AutoAbilityItem> GetAutoAbility(bool party = false)
            {
                // A fresh parameter object is filled by CalcJobCardJob for this card alone, since
                // the CardInfo array is empty. It then collects every granted ability.
                JobCardParameter param = new JobCardParameter();

                // アビリティ付与情報をクリア
                DbManager.Instance.CalcJobCardJob(this, new CardInfo[0], param);

                // 付与して欲しいスキルを使用中のジョブカードから付与する
			    int[] active_jobcard_id = { getJobCard().GetGoldReward(), getJobCard().GetBuyPrice() };
                // Ids and levels are read from the job card record as pairs that match by
                // position. Each pair is passed to SetAutoAbliity.
                int[] active_jobcard_level = { getJobCard().GetSellPrice(), getJobCard().GetUnlockLevel() };

                // Two pairs come from the active job. The pairs added next are stacked into the
                // same param.autoAbility dictionary.
                for (int i = 0; i < active_jobcard_id.Length; ++i)
                    SetAutoAbliity(param, active_jobcard_id[i], active_jobcard_level[i]);

                // The reserve pairs are added only when job change is enabled.
                if (Api.IsEnableJobChange())
                {
					int[] rest_jobcard_id = { getJobCard().GetMaxStack(), getJobCard().GetSpawnCount() };
					int[] rest_jobcard_level = { getJobCard().GetSpawnWeight(), getJobCard().GetSpawnDelay() };

                    // 控えカードに付与されるアビリティを記録
                    for (int i = 0; i < rest_jobcard_id.Length; ++i)
                        SetAutoAbliity(param, rest_jobcard_id[i], rest_jobcard_level[i]);
                }

                // Four more pairs are added when party battle is enabled.
                if (Api.IsEnablePartyBattle())
                {
					int[] active_jobcard_id_party = { getJobCard().GetVerifiedVersion(), getJobCard().GetVerifiedVitality(), getJobCard().GetVerifiedLuck(), getJobCard().GetVerifiedMastery() };
					int[] active_jobcard_level_party = { getJobCard().GetVerifiedPower(), getJobCard().GetVerifiedWisdom(), getJobCard().GetVerifiedCharm(), getJobCard().GetVerifiedGrace() };

                    for (int i = 0; i < active_jobcard_id_party.Length; ++i)
                        SetAutoAbliity(param, active_jobcard_id_party[i], active_jobcard_level_party[i]);
                }

                // ジョブカードの付与アビリティをリスト化
                List<AutoAbilityItem> list = new List<AutoAbilityItem>();
                // The list is built from the dictionary values, so each key appears at most once.
                list = new List<AutoAbilityItem>(param.autoAbility.Values);
                // Entries are sorted by ascending ability_index.
                list.Sort(
                    delegate(AutoAbilityItem a, AutoAbilityItem b)
                    { return a.ability_index - b.ability_index; });

                return list;
            }



            /// <summary>
            /// Returns the job list that CalcJobCardJob builds for this card alone, with no other
            /// cards passed in.
            /// </summary>
            public List<string> GetJobList()
            {
                // 使用しているジョブカードの引っ張り出し
                JobCardParameter param = new JobCardParameter();

                // アビリティ付与情報をクリア
                DbManager.Instance.CalcJobCardJob(this, new CardInfo[0], param);

                return param.jobList;
            }


            /// <summary>
            /// True when the job card record's GetDamage value is nonzero.
            /// </summary>
            public bool isShowIllustrator()
            {
                Ixrelin.DataSheet.RecordSheet9.Record jc = getJobCard();
                return jc.GetDamage() != 0;
            }
        }


        /// 素材カード情報
        public class MaterialCardInfo
        {
            /// <summary>
            /// Both references start null; the counters keep their default of zero.
            /// </summary>
            public MaterialCardInfo()
            {
                card_name = null;
                local_card = null;
            }
            public string card_name;
            /// <summary>
            /// local_card points at the card record itself, not at a copy of it.
            /// </summary>
            public CardInfo local_card;		// 実データへの参照
            public int count;
            public int ware_house_count;
            public int lock_count;
        }
        #endregion

        #region CardInfo,イニシャライズ
        public partial class CardInfo
        {
            /// <summary>
            /// Used in GetStoneInfo as the number of stone slots and in getEquipmentSort as a
            /// multiplier. It must stay equal to the ten columns read in GetStoneInfo.
            /// </summary>
            public const int MAX_FACTOR = 10;

            /// <summary>
            /// An index of -1 marks an empty slot, and because local_index is compared against deck
            /// table entries, an empty slot never matches an equipped card. Setting dsPackIndex to
            /// -1 and dsCard to null forces getCard to look the records up again. The materials
            /// array is left as it is.
            /// </summary>
            public void Init()
            {
                // 無効なインデックスで空きスロットを表現する。
                card_name = null;
                local_index = -1;
                level = 0;
                ability_level = 0;
                experience = 0;
                experience_reserve = 0;
                decTime = 0;
                auto_ability1 = 0;
                auto_ability2 = 0;
                factor = 0;
                new_flag = false;
                favorite_flag = false;
                ware_house = false;
                auto_sale = false;
                ignore_equipment = false;
                _isEmptyCard = false;

                skill_level = 0;
                skill_one = 0;
                skill_count = 0;

				dsPackIndex = -1;
                dsCard = null;
                dsAbility = null;
            }

            /// CardInfoの各データを from からcopyする
            public void CopyFrom(CardInfo from)
            {
                // Every field except materials is copied. The cached records are copied as
                // references, so both objects share the same data-sheet records.
                card_name = from.card_name;
                local_index = from.local_index;
                level = from.level;
                ability_level = from.ability_level;
                experience = from.experience;
                experience_reserve = from.experience_reserve;
                decTime = from.decTime;
                auto_ability1 = from.auto_ability1;
                auto_ability2 = from.auto_ability2;
                factor = from.factor;
                new_flag = from.new_flag;
                favorite_flag = from.favorite_flag;
                ware_house = from.ware_house;			// ストロージ状態
                auto_sale = from.auto_sale;				// 売却対象フラグ
                ignore_equipment = from.ignore_equipment;
                _isEmptyCard = from._isEmptyCard;

                skill_level = from.skill_level;
                skill_one = from.skill_one;
                skill_count = from.skill_count;

				dsPackIndex = from.dsPackIndex;
                dsCard = from.dsCard;
                dsAbility = from.dsAbility;
            }


            /// レンタルカードの使用を許可していいかチェック
            public bool isEnableRentalCard()
            {
                // レンタルスロット用カードは使用を許可しない
				if( getCard().GetValueSbyte8() == 4 )
                    return false;

                // アビリティ無しの場合は許可しない
				if( getCard().GetValueString5() == string.Empty ){
                    // A card whose ability key is an empty string cannot be lent.
                    return false;
                }
                
                // A card passes only if it is not a rental-slot card (GetValueSbyte8 value 4) and
                // has an ability key.
                return true;
            }


            /// 装備中カードかどうか、も一緒に判定する
            public bool isEquipmentCard(int idxDeck = -1, bool bIgnoreMain = false)
            {
                // A card with ignore_equipment set counts as not equipped, whatever the deck
                // tables hold.
                if (ignore_equipment)
                {
                    return false;
                }

                // When idxDeck is -1, rows 0 to _cardDeckMax - 1 are scanned. Otherwise only row
                // idxDeck is checked, together with its partner row.
                int _idxDeck = (idxDeck == -1) ? 0 : idxDeck;
                int _idxDeckMax = (idxDeck == -1) ? DbManager.Instance._cardDeckMax : _idxDeck + 1;
                for (int i = _idxDeck; i < _idxDeckMax; ++i)
                {
                    // bIgnoreMain skips the row being scanned and checks only its partner rows.
                    if (!bIgnoreMain)
                    {
                        if (DbManager.Instance._supportCardDeck[i, 0] == local_index) return true;
                        if (DbManager.Instance._supportCardDeck[i, 1] == local_index) return true;
                        if (DbManager.Instance._supportCardDeck[i, 2] == local_index) return true;
                        if (DbManager.Instance._supportCardDeck[i, 3] == local_index) return true;
                    }

                    // 控えデッキ解放フラグ判定
                    if (Api.IsEnableJobChange())
                    {
                        // In the full scan, the reserve row i + 12 is checked alongside each main
                        // row.
                        if (idxDeck == -1)
                        {
                            if (DbManager.Instance._supportCardDeck[i + 12, 0] == local_index) return true;
                            if (DbManager.Instance._supportCardDeck[i + 12, 1] == local_index) return true;
                            if (DbManager.Instance._supportCardDeck[i + 12, 2] == local_index) return true;
                            if (DbManager.Instance._supportCardDeck[i + 12, 3] == local_index) return true;
                        }
                        else if (idxDeck < 12)
                        {
                            if (DbManager.Instance._supportCardDeck[i + 12, 0] == local_index) return true;
                            if (DbManager.Instance._supportCardDeck[i + 12, 1] == local_index) return true;
                            if (DbManager.Instance._supportCardDeck[i + 12, 2] == local_index) return true;
                            if (DbManager.Instance._supportCardDeck[i + 12, 3] == local_index) return true;
                        }
                        else if (idxDeck >= 12 && idxDeck < CARD_DECK_PARTY_SLOT)
                        {
                            // An idxDeck between 12 and CARD_DECK_PARTY_SLOT - 1 is treated as a
                            // reserve deck, so its main row is checked. For idxDeck 14, that is
                            // row 2.
                            if (DbManager.Instance._supportCardDeck[i - 12, 0] == local_index) return true;
                            if (DbManager.Instance._supportCardDeck[i - 12, 1] == local_index) return true;
                            if (DbManager.Instance._supportCardDeck[i - 12, 2] == local_index) return true;
                            if (DbManager.Instance._supportCardDeck[i - 12, 3] == local_index) return true;
                        }
                    }

                    // 協力者デッキ解放フラグ判定
                    if (idxDeck == -1 && Api.IsEnablePartyBattle())
                    {
                        if (DbManager.Instance._supportCardDeck[i + CARD_DECK_PARTY_SLOT, 0] == local_index) return true;
                        if (DbManager.Instance._supportCardDeck[i + CARD_DECK_PARTY_SLOT, 1] == local_index) return true;
                        if (DbManager.Instance._supportCardDeck[i + CARD_DECK_PARTY_SLOT, 2] == local_index) return true;
                        if (DbManager.Instance._supportCardDeck[i + CARD_DECK_PARTY_SLOT, 3] == local_index) return true;
                    }
                }

                // The rental card counts as equipped only in the full scan.
                if (idxDeck == -1 && local_index == DbManager.Instance._rentalCard)
                {
                    return true;
                }
                return false;
            }


            /// 装備中カードのクエリソートインデックスを返す・・
            public int getEquipmentSort()
            {
                // The result is higher for the current deck, so equipped cards sort first. With
                // _cardDeckMax = 5, a card in column 0 of the current main deck gets 68, column 3
                // of the current reserve deck gets 60, column 0 of another main deck gets 58, and
                // an unequipped card gets 0.
                if (ignore_equipment)
                {
                    return 0;
                }

                // Checks run in order and the first match returns, so the current main deck wins
                // over every other row.
                if (DbManager.Instance._supportCardDeck[DbManager.Instance._currentCardDeck, 0] == local_index) return ((DbManager.Instance._cardDeckMax + 1) * MAX_FACTOR + 8);
                if (DbManager.Instance._supportCardDeck[DbManager.Instance._currentCardDeck, 1] == local_index) return ((DbManager.Instance._cardDeckMax + 1) * MAX_FACTOR + 7);
                if (DbManager.Instance._supportCardDeck[DbManager.Instance._currentCardDeck, 2] == local_index) return ((DbManager.Instance._cardDeckMax + 1) * MAX_FACTOR + 6);
                if (DbManager.Instance._supportCardDeck[DbManager.Instance._currentCardDeck, 3] == local_index) return ((DbManager.Instance._cardDeckMax + 1) * MAX_FACTOR + 5);

                // The current reserve row sits 12 rows after the current deck. Columns 0 to 3 map
                // to offsets 3 down to 0.
                if (Api.IsEnableJobChange())
                {
                    if (DbManager.Instance._supportCardDeck[12 + DbManager.Instance._currentCardDeck, 0] == local_index) return ((DbManager.Instance._cardDeckMax + 1) * MAX_FACTOR + 3);
                    if (DbManager.Instance._supportCardDeck[12 + DbManager.Instance._currentCardDeck, 1] == local_index) return ((DbManager.Instance._cardDeckMax + 1) * MAX_FACTOR + 2);
                    if (DbManager.Instance._supportCardDeck[12 + DbManager.Instance._currentCardDeck, 2] == local_index) return ((DbManager.Instance._cardDeckMax + 1) * MAX_FACTOR + 1);
                    if (DbManager.Instance._supportCardDeck[12 + DbManager.Instance._currentCardDeck, 3] == local_index) return ((DbManager.Instance._cardDeckMax + 1) * MAX_FACTOR + 0);
                }

                // The party deck uses its own index, _currentCardDeck2, but shares the offsets 3
                // down to 0 with the reserve deck.
                if (Api.IsEnablePartyBattle())
                {
                    if (DbManager.Instance._supportCardDeck[CARD_DECK_PARTY_SLOT + DbManager.Instance._currentCardDeck2, 0] == local_index) return ((DbManager.Instance._cardDeckMax + 1) * MAX_FACTOR + 3);
                    if (DbManager.Instance._supportCardDeck[CARD_DECK_PARTY_SLOT + DbManager.Instance._currentCardDeck2, 1] == local_index) return ((DbManager.Instance._cardDeckMax + 1) * MAX_FACTOR + 2);
                    if (DbManager.Instance._supportCardDeck[CARD_DECK_PARTY_SLOT + DbManager.Instance._currentCardDeck2, 2] == local_index) return ((DbManager.Instance._cardDeckMax + 1) * MAX_FACTOR + 1);
                    if (DbManager.Instance._supportCardDeck[CARD_DECK_PARTY_SLOT + DbManager.Instance._currentCardDeck2, 3] == local_index) return ((DbManager.Instance._cardDeckMax + 1) * MAX_FACTOR + 0);
                }

                // For all other decks, the base drops to _cardDeckMax × MAX_FACTOR. Rows of the
                // current deck have already returned above.
                for (int i = 0; i < DbManager.Instance._cardDeckMax; ++i)
                {
                    if (DbManager.Instance._supportCardDeck[i, 0] == local_index) return (DbManager.Instance._cardDeckMax * MAX_FACTOR + 8);
                    if (DbManager.Instance._supportCardDeck[i, 1] == local_index) return (DbManager.Instance._cardDeckMax * MAX_FACTOR + 7);
                    if (DbManager.Instance._supportCardDeck[i, 2] == local_index) return (DbManager.Instance._cardDeckMax * MAX_FACTOR + 6);
                    if (DbManager.Instance._supportCardDeck[i, 3] == local_index) return (DbManager.Instance._cardDeckMax * MAX_FACTOR + 5);

                    if (Api.IsEnableJobChange())
                    {
                        if (DbManager.Instance._supportCardDeck[12 + i, 0] == local_index) return (DbManager.Instance._cardDeckMax * MAX_FACTOR + 3);
                        if (DbManager.Instance._supportCardDeck[12 + i, 1] == local_index) return (DbManager.Instance._cardDeckMax * MAX_FACTOR + 2);
                        if (DbManager.Instance._supportCardDeck[12 + i, 2] == local_index) return (DbManager.Instance._cardDeckMax * MAX_FACTOR + 1);
                        if (DbManager.Instance._supportCardDeck[12 + i, 3] == local_index) return (DbManager.Instance._cardDeckMax * MAX_FACTOR + 0);
                    }

                    if (Api.IsEnablePartyBattle())
                    {
                        // Party rows found in this loop still use the higher (_cardDeckMax + 1)
                        // base.
                        if (DbManager.Instance._supportCardDeck[CARD_DECK_PARTY_SLOT + i, 0] == local_index) return ((DbManager.Instance._cardDeckMax + 1) * MAX_FACTOR + 3);
                        if (DbManager.Instance._supportCardDeck[CARD_DECK_PARTY_SLOT + i, 1] == local_index) return ((DbManager.Instance._cardDeckMax + 1) * MAX_FACTOR + 2);
                        if (DbManager.Instance._supportCardDeck[CARD_DECK_PARTY_SLOT + i, 2] == local_index) return ((DbManager.Instance._cardDeckMax + 1) * MAX_FACTOR + 1);
                        if (DbManager.Instance._supportCardDeck[CARD_DECK_PARTY_SLOT + i, 3] == local_index) return ((DbManager.Instance._cardDeckMax + 1) * MAX_FACTOR + 0);
                    }
                }

                return 0;
            }


            /// 属性(フィギュア用)のソートインデックスを返す
            public int getAbilitySortIndex()
            {
				// This reads dsCard directly without refreshing, so it depends on an earlier call
				// to getCard or getAbility having filled the cache.
				return dsCard.GetValueInt3();
            }


            /// モーフォロジー(カード用)のソートインデックスを返す
            public int getMorphologySortIndex()
            {
				// Like the method above, this relies on dsCard already being cached.
				return dsCard.GetValueShort3();
            }


            /// お気に入りフラグを返す
            public bool isFavoriteCard()
            {
                return favorite_flag;
            }


            /// お気に入りフラグを設定する
            public void setFavoriteCard(bool value)
            {
                favorite_flag = value;
            }

            // データシートの情報を更新する
            public void refreshDataSheet()
            {
                // ビルド後、データシートが更新された時用の処理
                if (dsCard == null || dsPackIndex != Ixrelin.DataSheet.Api.GetDsPackIndex())
                {
                    // The pack index is recorded first, so a later call with the same pack skips
                    // the lookup, unless dsCard is still null.
                    dsPackIndex = Ixrelin.DataSheet.Api.GetDsPackIndex();

                    // The card record is looked up by card_name.
                    dsCard = Ixrelin.DataSheet.ItemSheet12.Find(card_name);
                    if (dsCard == null)
                    {
                        // When the name is missing from the sheet, the card is flagged as empty
                        // and falls back to the "c0001" record. The flag is set here only; Init
                        // and CopyFrom are the only places that reset it.
                        _isEmptyCard = true;
                        dsCard = ItemSheet12.Find("c0001");
                    }
                    // If even the fallback is missing, dsCard stays null and dsAbility keeps its
                    // old value. Because dsCard is null, the next call tries the lookup again.
                    if (dsCard == null) return;

                    // The ability record is found by the card's GetValueString5 key.
                    dsAbility = Ixrelin.DataSheet.RecordSheet18.Find(dsCard.GetValueString5());
                }
            }

            /// データシートに存在しないカードか判定
            public bool isEmptyCard()
            {
                return _isEmptyCard;
            }


            /// データシートからカード情報を取得
            public Ixrelin.DataSheet.ItemSheet12.ItemRecord getCard()
            {
                // Every read goes through refreshDataSheet, so a changed pack is picked up before
                // the record is returned.
                refreshDataSheet();

                return dsCard;
            }


            /// データシートからアビリティ情報を取得
            public Ixrelin.DataSheet.RecordSheet18.Record getAbility()
            {
                refreshDataSheet();

                return dsAbility;
            }


		    /// カードのタップが許可されているかを返す
		    public bool isReleaseCard(){
				// The card is released when Api.GetCommitCardMax() is at least the card's
				// GetValueShort2 value. For example, a maximum of 30 against 25 gives true.
				if (Api.GetCommitCardMax() >= getCard().GetValueShort2())
                {
			        return true;
                }

                return false;
            }


            /// 経験値データ取得
            public Ixrelin.DataSheet.ReferencedRecordSheet.ReferencedRecord getCardExperience(int offset)
            {
				// The key is the card's GetValueString4 value, an underscore, and the level plus
				// offset padded to two digits. Level 9 with offset 1 gives "_10", and level 3 with
				// offset 0 gives "_03".
				string str = getCard().GetValueString4() + "_" + (level + offset).ToString("D2");
				return Ixrelin.DataSheet.ReferencedRecordSheet.Find(str);
            }

		    /// <summary>
		    /// Returns the record's GetLevel value for the shifted level, or 0 when no record
		    /// exists.
		    /// </summary>
		    public int GetNextLevelExperience(int offset = 0)
            {
                Ixrelin.DataSheet.ReferencedRecordSheet.ReferencedRecord data = getCardExperience(offset);

			    if (data != null)
			    {
				    return data.GetLevel();
			    }

			    return 0;
		    }

		    /// <summary>
		    /// Multiplies the record's GetCategory value by the card's GetValueFloat1 and truncates
		    /// the result, so 1000 × 1.5 gives 1500. Returns 0 when no record exists.
		    /// </summary>
		    public int GetTotalLevelExperience(int offset) 
            {
                Ixrelin.DataSheet.ReferencedRecordSheet.ReferencedRecord data = getCardExperience(offset);

			    if (data != null)
			    {
				    return (int)(data.GetCategory() * getCard().GetValueFloat1());
			    }

			    return 0;
		    }


            /// カードの着せ替えステータスを取得
            public bool isShowIllustrator()
            {
                // True when the card's GetValueSbyte1 value is nonzero.
                return getCard().GetValueSbyte1() != 0;
            }


            /// アビリティレベルが上限まで達しているか判定
            public bool isAblityLevelMax()
            {
                // The limit comes from a resident integer keyed by the GetValueSbyte6 value, for
                // example "AbilityLevelR3". A missing key gives -1, which is treated as already at
                // the maximum.
                int rareity = getCard().GetValueSbyte6();

                int limitation = Ixrelin.DataSheet.Api.GetResidentInteger("AbilityLevelR" + rareity.ToString(), -1);
                if (limitation == -1) return true;

                if (ability_level >= limitation)
                    return true;

                return false;
            }


            /// スキルレベルが上限に達しているか判定
            public bool isStoneFreeMax()
            {
                int rareity = getCard().GetValueSbyte6();

                // Same rule as isAblityLevelMax, but this compares factor with the "StoneCountR"
                // limit. For example, a limit of 5 with factor 5 gives true.
                int limitation = Ixrelin.DataSheet.Api.GetResidentInteger("StoneCountR" + rareity.ToString(), -1);
                if (limitation == -1) return true;

                if (factor >= limitation)
                    return true;

                return false;
            }


            /// <summary>
            /// Rental cards (GetValueSbyte8 value 4) are fixed at level 1. Every other card takes
            /// the cap Api.GetCardLevelCap returns for its GetValueSbyte6 value.
            /// </summary>
            static public int getMaxLevel(ItemSheet12.ItemRecord card)
            {
                // レンタルカードはレベルアップしないのでカードレベルは１固定
                if (card.GetValueSbyte8() == 4)
                    return 1;

                return Api.GetCardLevelCap(card.GetValueSbyte6());
            }

            /// カードが重複したときにカードが消失から戻せるかチェック
            static public bool isEnableRevival(ItemSheet12.ItemRecord card)
            {
                // Revival is refused for rental cards, for a GetValueSbyte6 value of 6 or more,
                // and for a nonzero GetValueSbyte24 value. All other cards can be revived.
                if (card.GetValueSbyte8() == 4)
                    return false;

                if (card.GetValueSbyte6() >= 6)
                    return false;

                if (card.GetValueSbyte24() != 0)
                    return false;

                return true;
            }

            /// カードの進化上限を返す
            public int getMaxLevel()
            {
                // Forwards to the static overload with the cached card record.
                return getMaxLevel(getCard());
            }



            /// 指定したカードのコストデータを取得する
            public Api.COLOR_STONE_TYPE[] GetStoneInfo()
            {
                // Goes through getCard so the record is fresh before the static overload reads it.
                ItemSheet12.ItemRecord c = getCard();
                return GetStoneInfo(c);
            }

            public static Api.COLOR_STONE_TYPE[] GetStoneInfo(ItemSheet12.ItemRecord ce)
            {
                // Ten stone columns are read in slot order. The count must match MAX_FACTOR,
                // because both loops below index up to it.
                int[] elementStoneType = {
						    ce.GetValueSbyte29(),
						    ce.GetValueSbyte30(),
						    ce.GetValueSbyte31(),
						    ce.GetValueSbyte32(),
						    ce.GetValueSbyte33(),
						    ce.GetValueSbyte34(),
						    ce.GetValueSbyte35(),
						    ce.GetValueSbyte36(),
						    ce.GetValueSbyte37(),
						    ce.GetValueSbyte38(),
                };


                // Negative entries are flipped to positive, so -3 and 3 give the same stone type.
                for (int i = 0; i < MAX_FACTOR; ++i)
                {
                    if (elementStoneType[i] < 0)
                    {
                        elementStoneType[i] *= -1;
                    }
                }


                Api.COLOR_STONE_TYPE[] ret = new Api.COLOR_STONE_TYPE[MAX_FACTOR];
                for (int i = 0; i < MAX_FACTOR; ++i)
                {
                    // A value of 0 means no stone (TYPE_NULL). Any other value n maps to enum
                    // value n - 1, so 3 becomes value 2 and -1 becomes value 0.
                    ret[i] = (Api.COLOR_STONE_TYPE)((elementStoneType[i] == 0) ? Api.COLOR_STONE_TYPE.TYPE_NULL : (Api.COLOR_STONE_TYPE)(elementStoneType[i] - 1));
                }

                return ret;
            }


            int GetAbilitySkillExistCount_ = -1;
            int GetAbilitySkillCount_ = -1;
            int GetWakeAutoAbilityExistCount_ = -1;
            int GetWakeAutoAbilityCount_ = -1;

        // カードデータ
            #region カードデータ
            public short local_index = -1;				// カード識別インデックス
            /// <summary>
            /// This is the key refreshDataSheet uses to find the card record. A null name means an
            /// empty slot, as set by Init.
            /// </summary>
            public string card_name = null;				// カードID
            public int level = 0;						// カードレベル
            public int ability_level = 0;				// スキルレベル
            public uint experience = 0;					// 経験値
            public int experience_reserve = 0;
            public ulong decTime = 0;
            public int auto_ability1 = 0;				// 自動付与アビリティ情報
            public int auto_ability2 = 0;				// 自動付与アビリティ情報

		    /// <summary>
		    /// Compared against the "StoneCountR" limit in isStoneFreeMax.
		    /// </summary>
		    public ushort factor = 0;
			    public bool new_flag = false;
			    public bool favorite_flag = false;
                public bool ware_house = false;			// ストロージ状態
                public bool auto_sale = false;			// 売却対象フラグ
                public bool ignore_equipment = false;	// 装着状態無視フラグ
                public bool _isEmptyCard = false;

            public ushort skill_level = 0;
            public ushort skill_one = 0;
            public ushort skill_count = 0;

			/// <summary>
			/// The pack index the cached records were loaded from. -1 forces a reload on the next
			/// getCard or getAbility.
			/// </summary>
			int dsPackIndex = -1;
            Ixrelin.DataSheet.ItemSheet12.ItemRecord dsCard = null;	// このカードの静的情報
            Ixrelin.DataSheet.RecordSheet18.Record dsAbility = null;	// アビリティ情報

            /// 進化素材のカード
            public MaterialCardInfo[] materials = new MaterialCardInfo[5];	// 作成している素材カード情報
            #endregion



            static private UnityEngine.Color expandNormalColor = new UnityEngine.Color(1f, 1f, 1.0f, 1.0f);
            static private UnityEngine.Color expandEnableWakeColor = new UnityEngine.Color(1f, 1f, 1.0f, 0.4f);
            static private UnityEngine.Color expandInvalidWakeColor = new UnityEngine.Color(0.4f, 0.4f, 0.4f, 0.3f);
        };

        #endregion
    }
}
