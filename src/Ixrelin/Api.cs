/*
 * Gives static get and set access to game state held on DbManager.Instance, and most methods are
 * thin accessors for its fields. SetServerSequenceId does the most work. On a new sequence id it
 * recomputes player status, resets the current job, HP and ability points, and rebuilds the battle
 * data's starting mana stones from the main card and its auto abilities. The resolution code also
 * shares the class-level base_reso array and staticResoScaleIndex: SetStaticResoScale rewrites a
 * base_reso slot and moves the index to at least 2, which keeps SetResoScale's offsets of 0, -1 or
 * -2 inside the array. The login bonus helpers share one scheme: a sheet row keyed from the bonus
 * id, up to twelve text and count columns, and bit masks that mark what has been received.
 */
namespace Ixrelin
{
    namespace Db
    {
        public partial class Api
        {
            /// <summary>
            /// Stores the new sequence id. If it equals _serverSequenceId, only player status is
            /// recomputed; otherwise the run state is also reset and the battle data's starting
            /// mana is rebuilt. Stones go into manaElements from slot 0 in a fixed order: ability
            /// 339 stones, then ability 338 stones, then stones for abilities 332 to 337. Once the
            /// array is full, further stones are dropped.
            /// </summary>
            public static void SetServerSequenceId(uint id)
            {
                DbManager.Instance._sequenceId = id;
                var indexCardDack = GetCurrentCardDeck();
                // Resolved before the early-return check, but only the reset branch reads
                // job_ability_point and start_element_count from it.
                DbManager.JobCardInfo jbcardInfo = GetJobCardInfoLoaclIndex(GetMainCardLoaclIndex(indexCardDack));
                // _serverSequenceId is not written in this method, so whether the reset runs
                // depends on whatever last set that field; a matching id keeps HP, job and battle
                // data as they are.
                if (DbManager.Instance._serverSequenceId == id)
                {
                    CalcPlayerStatus();
                    return;
                }

                // Runs before the resets, so any change CalcPlayerStatus makes to _hp is what the
                // following lines copy into _current_hp.
                CalcPlayerStatus();
                DbManager.Instance._current_job = 0;// リセット
                DbManager.Instance._current_hp = DbManager.Instance._hp;// リセットhp
                DbManager.Instance._current_ability_point = jbcardInfo.job_ability_point;// リセットabilitypoint
                // Clearing comes first so the values written below are not undone by the clear.
                DbManager.Instance._battleData.Clear();
                // The card's own start count is the base; the 307 override and the per-attribute
                // increments below adjust it.
                DbManager.Instance._battleData.createStartManaNum = jbcardInfo.start_element_count;
                var Works = GetAutoAbility(indexCardDack);
                Db.DbManager.AutoAbilityItem abItem;
                // A 307 entry replaces the card's start count outright rather than adding to it;
                // e.g. start_element_count 3 and ability_param 5 give 5.
                if (Works.TryGetValue(307, out abItem))
                {
                    DbManager.Instance._battleData.createStartManaNum = (byte)abItem.ability_param;
                }

                // manaMax caps both the stone slots filled below and, at the end,
                // createStartManaNum.
                int manaMax = DbManager.Instance._battleData.manaElements.Length;
                // elementIndex is the next free slot and is shared by all three fill loops, so
                // later stone kinds go after earlier ones. E.g. with 4 slots, two 339 stones and
                // three 338 stones, slots 0-1 get 7, slots 2-3 get 6, and the third 338 stone is
                // dropped.
                int elementIndex = 0;

                if (Works.TryGetValue(339, out abItem))
                {
                    var num = abItem.ability_param;
                    for (int i = 0; i < num; i++)
                    {
                        if (elementIndex < manaMax)
                        {
                            // Value 7 is the stone kind that the overflow comment below labels
                            // Full Cure.
                            DbManager.Instance._battleData.manaElements[elementIndex] = 7;
                            elementIndex++;
                        }
                        else
                        {
                            // 収めきれないFull Cureストーン
                        }
                    }
                }

                if (Works.TryGetValue(338, out abItem))
                {
                    var num = abItem.ability_param;
                    for (int i = 0; i < num; i++)
                    {
                        if (elementIndex < manaMax)
                        {
                            // Value 6 is the stone kind that the overflow comment below labels
                            // recovery.
                            DbManager.Instance._battleData.manaElements[elementIndex] = 6;
                            elementIndex++;
                        }
                        else
                        {
                            // 収めきれない回復ストーン
                        }
                    }
                }

                // ジョブ順列
                Ixrelin.Battle.ElementAttributeType[] jobArray = Ixrelin.Battle.BattleUtility.GetJobUseAttributeArray(indexCardDack, true);
                // Checks abilities 332 to 337 in turn, where ability 332 + i stands for attribute
                // value i of the deck's job attribute array.
                for (int i = 0; i <= 5; i++)
                {
                    if (Works.TryGetValue(332 + i, out abItem))
                    {
                        var num = abItem.ability_param;
                        bool isMatch = false;
                        for (int j = 0; j < jobArray.Length; j++)
                        {
                            // Matches by the enum's integer value, so an array entry whose
                            // underlying value is i counts as a match for ability 332 + i.
                            if ((int)jobArray[j] == i)
                            {
                                isMatch = true;
                                break;
                            }
                        }
                        // Stones of attribute i are placed only when the job attribute array
                        // contains i; each stone stores that attribute value as a byte.
                        if (isMatch)
                        {
                            for (int j = 0; j < num; j++)
                            {
                                if (elementIndex < manaMax)
                                {
                                    DbManager.Instance._battleData.manaElements[elementIndex] = (byte)i;
                                    elementIndex++;
                                }
                                else
                                {
                                    // 収めきれないサブジョブ属性ストーン
                                }
                            }
                        }
                        else
                        {
                            // An ability whose attribute is not in the job array adds exactly one
                            // to the starting count, whatever its ability_param. E.g. ability 334
                            // with param 3 and no attribute 2 in the array raises
                            // createStartManaNum by one.
                            DbManager.Instance._battleData.createStartManaNum++;
                        }
                    }
                }
                // The clamp comes after all additions, so neither the 307 override nor the
                // per-ability increments can push the starting count past the number of mana
                // slots; e.g. 6 slots and a count of 8 end at 6.
                if (DbManager.Instance._battleData.createStartManaNum > manaMax)
                {
                    DbManager.Instance._battleData.createStartManaNum = manaMax;
                }

                // Reads the deck's auto abilities again. When 410 is absent,
                // playerJobChangeChargeTurn keeps its value from after the clear.
                if (GetAutoAbility(indexCardDack).TryGetValue(410, out abItem))
                {
                    DbManager.Instance._battleData.playerJobChangeChargeTurn = (byte)abItem.ability_param;
                }

                // Looks up the current region by name. For a row whose GetDuration is non-zero,
                // the first three optimaUseCount slots are each set to 3; otherwise they keep
                // their values from after the clear.
                var activeRegionItem = Ixrelin.DataSheet.SheetData2.Find(Db.Api.GetRegionName());
                if (activeRegionItem != null)
                {
                    if (activeRegionItem.GetDuration() != 0)
                    {
                        DbManager.Instance._battleData.optimaUseCount[0] = 3;
                        DbManager.Instance._battleData.optimaUseCount[1] = 3;
                        DbManager.Instance._battleData.optimaUseCount[2] = 3;
                    }
                }
            }

            public static void SetServerSequenceIndex(uint index)
            {
                DbManager.Instance._sequenceIndex = index;
            }

            public static uint GetServerSequenceIndex()
            {
                return DbManager.Instance._sequenceIndex;
            }

            /// <summary>
            /// The value is stored only while IsTutorial is true. Outside the tutorial the call
            /// does nothing, and GetBackSequenceIndex reports 0 anyway.
            /// </summary>
            public static void BackSequenceIndex(uint step)
            {
                if (Ixrelin.Db.Api.IsTutorial() == true)
                {
                    DbManager.Instance._backSequenceIndex = step;
                }
            }

            /// <summary>
            /// Outside the tutorial this returns 0, even if a value was stored earlier during it.
            /// </summary>
            public static uint GetBackSequenceIndex()
            {
                if (Ixrelin.Db.Api.IsTutorial() == true)
                {
                    return DbManager.Instance._backSequenceIndex;
                }
                else
                {
                    return 0;
                }
            }

            /// <summary>
            /// True only when a server foothold id is present (non-zero) and equals the local one.
            /// After ClearFootHoldServerSequenceId this stays false until _footHoldServerSequenceId
            /// is non-zero again.
            /// </summary>
            public static bool IsEnableFootHoldClientSaveData()
            {
                if (DbManager.Instance._footHoldServerSequenceId != 0 && DbManager.Instance._footHoldServerSequenceId == DbManager.Instance._footHoldSequenceId)
                {
                    return true;
                }
                return false;
            }

            public static uint GetFootHoldServerSequenceId()
            {
                return DbManager.Instance._footHoldServerSequenceId;
            }

            public static void ClearFootHoldServerSequenceId()
            {
                DbManager.Instance._footHoldServerSequenceId = 0;
            }

            /// <summary>
            /// Writes _footHoldSequenceId, the field that GetFootHoldLocalSequenceId returns and
            /// that IsEnableFootHoldClientSaveData compares with _footHoldServerSequenceId. Among
            /// these methods, only ClearFootHoldServerSequenceId writes _footHoldServerSequenceId.
            /// </summary>
            public static void SetFootHoldServerSequenceId(uint id)
            {
                DbManager.Instance._footHoldSequenceId = id;
            }

            public static uint GetFootHoldLocalSequenceId()
            {
                return DbManager.Instance._footHoldSequenceId;
            }
            public static void SetFootHoldServerSequenceIndex(int index)
            {
                DbManager.Instance._footHoldSequenceIndex = index;
            }

            public static int GetFootHoldServerSequenceIndex()
            {
                return DbManager.Instance._footHoldSequenceIndex;
            }

            public static void SetFootHoldServerSequenceMask(uint mask)
            {
                DbManager.Instance._footHoldSequenceMask = mask;
            }

            public static uint GetFootHoldServerSequenceMask()
            {
                return DbManager.Instance._footHoldSequenceMask;
            }

            /// <summary>
            /// Stored as separate floats in x, y, z order in _footHoldPos; GetFootHoldPlayerPos
            /// reads them back in the same order.
            /// </summary>
            public static void SetFootHoldPlayerPos(UnityEngine.Vector3 pos)
            {
                DbManager.Instance._footHoldPos[0] = pos.x;
                DbManager.Instance._footHoldPos[1] = pos.y;
                DbManager.Instance._footHoldPos[2] = pos.z;
            }

            public static UnityEngine.Vector3 GetFootHoldPlayerPos()
            {
                return new UnityEngine.Vector3(DbManager.Instance._footHoldPos[0], DbManager.Instance._footHoldPos[1], DbManager.Instance._footHoldPos[2]);
            }

            /// <summary>
            /// Components go into _footHoldRot as x, y, z, w, the order in which
            /// GetFootHoldPlayerRot passes them to the Quaternion constructor.
            /// </summary>
            public static void SetFootHoldPlayerRot(UnityEngine.Quaternion rot)
            {
                DbManager.Instance._footHoldRot[0] = rot.x;
                DbManager.Instance._footHoldRot[1] = rot.y;
                DbManager.Instance._footHoldRot[2] = rot.z;
                DbManager.Instance._footHoldRot[3] = rot.w;
            }

            public static UnityEngine.Quaternion GetFootHoldPlayerRot()
            {
                return new UnityEngine.Quaternion(DbManager.Instance._footHoldRot[0], DbManager.Instance._footHoldRot[1], DbManager.Instance._footHoldRot[2], DbManager.Instance._footHoldRot[3]);
            }

            public static DbManager.RegionSaveData GetRegionSaveData()
            {
                return DbManager.Instance._regionSaveData;
            }

            public static DbManager.TemporarySaveData GetTemporarySaveData()
            {
                return DbManager.Instance._temporarySaveData;
            }

            /// <summary>
            /// Maps a gadget route name to a slot of the region's statePools. The system gadget
            /// name uses its fixed index, and any other name uses its server target id minus one,
            /// so ids are one-based: id 1 gives slot 0, and id 0 gives -1 and a null result.
            /// </summary>
            public static DbManager.StatePoolSaveData GetStatePool(string name)
            {
                var statePoolIndex = 0;
                var region_data = GetRegionSaveData();
                if (name == Field.StatePoolManager.sc_SystemGadgetName)
                {
                    statePoolIndex = (int)Field.StatePoolManager.sc_SystemGadgetStatePoolIndex;
                }
                else
                {
                    statePoolIndex = Field.Api.GetServerTargetIdFromGadgetRouteName(name) - 1;
                }
                // Any negative index returns null instead of indexing statePools.
                if (statePoolIndex < 0)
                {
                    return null;
                }
                return region_data.statePools[statePoolIndex];
            }

            public static string GetStateChangeName(uint stateChangeServerUniqueIndex)
            {
                return Field.Api.GetStateChangeNameFromServerUniqueIndex(stateChangeServerUniqueIndex);
            }

            public static bool HasBattleData()
            {
                return DbManager.Instance._hasBattleData;
            }

            public static void SetHasBattleData(bool value)
            {
                DbManager.Instance._hasBattleData = value;
            }

            /// <summary>
            /// The sheet key is one-based, so level 0 reads partyLevelSeed1; a missing key yields
            /// 0.
            /// </summary>
            public static float GetPartyLevelSeedBouns(int level)
            {
                return Ixrelin.DataSheet.Api.GetResidentFloat("partyLevelSeed" + (level + 1), 0.0f);
            }

            /// <summary>
            /// Returns the multiplier of the highest of eight tiers whose threshold the score
            /// reaches, or 1 when the score is below every tier. Each tier's threshold and
            /// multiplier are read from the same key, scoreSeedBonus1 to scoreSeedBonus8, once as
            /// an integer and once as a float.
            /// </summary>
            public static float GetSeedScaleBouns(int score)
            {
                var LINE = 8;

                int[] line = new int[LINE];
                float[] mul = new float[LINE];

                for (int i = 0; i < LINE; i++)
                {
                    line[i] = Ixrelin.DataSheet.Api.GetResidentInteger("scoreSeedBonus" + (i + 1), 10000);
                    mul[i] = Ixrelin.DataSheet.Api.GetResidentFloat("scoreSeedBonus" + (i + 1), 1.5f);
                }

                // Scanning down from tier 8 returns the first tier whose threshold is at or below
                // the score. With thresholds 100, 200, 300 in tiers 1-3 and higher ones above, a
                // score of 250 returns tier 2's multiplier. Without sheet values every threshold
                // is 10000, so any score of 10000 or more gets 1.5.
                for (int i = LINE - 1; i >= 0; i--)
                {
                    if (line[i] <= score)
                    {
                        return mul[i];
                    }
                }
                return 1;
            }


            /// <summary>
            /// Each call builds a new array, so a caller that changes its contents does not affect
            /// later calls; GetDropElementTypeTable works the same way.
            /// </summary>
            public static int[] GetDropElementCountTable()
            {
                return new int[] { 1, 2, 3 };
            }

            public static int[] GetDropElementTypeTable()
            {
                return new int[] { 100, 100, 100, 100, 100, 100, 20 };
            }

            /// <summary>
            /// These values are fixed in code, unlike the seed bonuses above, which come from
            /// resident sheet data.
            /// </summary>
            public static float GetEelementalGaugeInterval()
            {
                return 7.0f;
            }

            public static float GetEelementalInfluence()
            {
                return 20.0f;
            }

            public static int GetEelementalPromiseTurn()
            {
                return 20;
            }

            public static DbManager.BattleData GetBattleData()
            {
                return DbManager.Instance._battleData;
            }

            /// <summary>
            /// Creates the multi-battle data on first use and sets all four playerHp entries to 1
            /// at that point; later calls return the same instance untouched.
            /// </summary>
            public static DbManager.MultiBattleData GetMultiBattleData()
            {
                if (DbManager.Instance._multiBattleData == null)
                {
                    DbManager.Instance._multiBattleData = new DbManager.MultiBattleData();
                    DbManager.Instance._multiBattleData.playerHp[0] = 1;
                    DbManager.Instance._multiBattleData.playerHp[1] = 1;
                    DbManager.Instance._multiBattleData.playerHp[2] = 1;
                    DbManager.Instance._multiBattleData.playerHp[3] = 1;
                }
                return DbManager.Instance._multiBattleData;
            }

            /// <summary>
            /// A missing instance is created here without the playerHp preset that
            /// GetMultiBattleData applies. Either way the incoming data is handed to CopyFrom on
            /// the held instance, so the field keeps referring to the same object and
            /// multiBattleData itself is not stored.
            /// </summary>
            public static void SetMultiBattleData(DbManager.MultiBattleData multiBattleData)
            {
                if (DbManager.Instance._multiBattleData == null)
                {
                    DbManager.Instance._multiBattleData = new DbManager.MultiBattleData();
                }
                DbManager.Instance._multiBattleData.CopyFrom(multiBattleData);
            }

            public static DbManager.OuterPlayer[] GetOuterPlayer()
            {
                return DbManager.Instance._outerPlayers;
            }

            public static void SetOuterPlayers(System.Collections.Generic.List<System.Byte[]> rawData)
            {
                DbManager.Instance.SetOuterPlayers(rawData);
            }
            public static void SetFollowingOuterPlayers(System.Collections.Generic.List<System.Byte[]> rawData)
            {
                DbManager.Instance.SetFollowingOuterPlayers(rawData);
            }
            public static void SetFollowersOuterPlayers(System.Collections.Generic.List<System.Byte[]> rawData)
            {
                DbManager.Instance.SetFollowersOuterPlayers(rawData);
            }
            /// <summary>
            /// Passes the DbManager field by out, so SetSingleOuterPlayer assigns _foundOuterPlayer
            /// itself; SetActiveFollowOuterPlayer does the same for _activeFollowOuterPlayer.
            /// </summary>
            public static void SetFoundOuterPlayer(System.Byte[] rawData)
            {
                DbManager.Instance.SetSingleOuterPlayer(out DbManager.Instance._foundOuterPlayer, rawData);
            }
            public static void SetActiveFollowOuterPlayer(System.Byte[] rawData)
            {
                DbManager.Instance.SetSingleOuterPlayer(out DbManager.Instance._activeFollowOuterPlayer, rawData);
            }

            public static DbManager.OuterPlayer[] GetFoundOuterPlayer()
            {
                return DbManager.Instance._foundOuterPlayers;
            }

            public static void SetFoundOuterPlayers(System.Collections.Generic.List<System.Byte[]> rawData)
            {
                DbManager.Instance.SetFoundOuterPlayers(rawData);
            }

            public static void SetWeeklyRanking(Network.RankingData rawData)
            {
                DbManager.Instance.SetWeeklyRanking(rawData);
            }
            public static void SetWeeklyRankingFacebook(Network.RankingData rawData)
            {
                DbManager.Instance.SetWeeklyRankingFacebook(rawData);
            }
            public static void SetEventRanking(Network.RankingData rawData)
            {
                DbManager.Instance.SetEventRanking(rawData);
            }
            public static void SetLastWeeklyRanking(Network.RankingData rawData)
            {
                DbManager.Instance.SetLastWeeklyRanking(rawData);
            }
            public static void SetLastWeeklyRankingFacebook(Network.RankingData rawData)
            {
                DbManager.Instance.SetLastWeeklyRankingFacebook(rawData);
            }
            public static void SetLastEventRanking(Network.RankingData rawData)
            {
                DbManager.Instance.SetLastEventRanking(rawData);
            }
            public static void SetGlobalCounter(System.Collections.Generic.Dictionary<string, long> globalCounter)
            {
                DbManager.Instance.SetGlobalCounter(globalCounter);
            }
            public static long GetGlobalCounter(string id)
            {
                return DbManager.Instance.GetGlobalCounter(id);
            }
            // 情報が新規でないならレコートをリターン、新規なら-1
            public static int GetWeeklyRanking()
            {
                // Missing ranking data, an empty id list or no own records all give -1, so neither
                // list is indexed while empty.
                if (DbManager.Instance.WeeklyRanking == null || DbManager.Instance.WeeklyRanking.rankingIdList.Count == 0 || DbManager.Instance.WeeklyRanking.myRecords.Count == 0)
                {
                    return -1;
                }
                // The first ranking id is read as a time and converted to app UTC time; the own
                // rank is returned only while the current UTC date is still before that time.
                var newTime = Db.Api.GetAppUTCTimeFromTime((ulong)DbManager.Instance.WeeklyRanking.rankingIdList[0]);
                if (GetUTCDate() < newTime)
                {
                    return DbManager.Instance.WeeklyRanking.myRecords[0].rank;
                }
                return -1;
            }
            // 情報が新規でないならレコートをリターン、新規なら-1
            public static int GetEventRanking()
            {
                // Applies the same checks and time comparison as GetWeeklyRanking to EventRanking.
                if (DbManager.Instance.EventRanking == null || DbManager.Instance.EventRanking.rankingIdList.Count == 0 || DbManager.Instance.EventRanking.myRecords.Count == 0)
                {
                    return -1;
                }
                var newTime = Db.Api.GetAppUTCTimeFromTime((ulong)DbManager.Instance.EventRanking.rankingIdList[0]);
                if (GetUTCDate() < newTime)
                {
                    return DbManager.Instance.EventRanking.myRecords[0].rank;
                }
                return -1;
            }

            public static uint GetFollowCount()
            {
                return DbManager.Instance._followCount;
            }

            public static void SetFollowCount(uint count)
            {
                DbManager.Instance._followCount = count;
            }

            public static uint GetFollowMax()
            {
                return DbManager.Instance._followMax;
            }

            public static bool GetInvalidAccountLogin()
            {
                return DbManager.Instance._invalid_accountLogin;
            }

            public static void SetInvalidAccountLogin(bool value)
            {
                DbManager.Instance._invalid_accountLogin = value;
            }

            public static bool GetAccountLogin()
            {
                return DbManager.Instance._accountLogin;
            }

            public static void SetAccountLogin(bool value)
            {
                DbManager.Instance._accountLogin = value;
            }

            public static bool GetMainMenuSwitch()
            {
                return DbManager.Instance._mainMenuSwitch;
            }

            public static void SetMainMenuSwitch(bool value)
            {
                DbManager.Instance._mainMenuSwitch = value;
            }

            /// <summary>
            /// Reads _disable_sound_stock, which SetDisableSoundDb does not write; IsDisableSoundDb
            /// reads the field that the setter changes.
            /// </summary>
            public static bool IsDisableSound()
            {
                return DbManager.Instance._disable_sound_stock;
            }
            public static bool IsDisableSoundDb()
            {
                return DbManager.Instance._disable_sound;
            }

            public static void SetDisableSoundDb(bool enable)
            {
                DbManager.Instance._disable_sound = enable;
            }


            public static float GetBgmVolume()
            {
                return DbManager.Instance._bgmVolume;
            }

            public static void SetBgmVolume(float value)
            {
                DbManager.Instance._bgmVolume = value;
            }

            public static float GetSeVolume()
            {
                return DbManager.Instance._seVolume;
            }

            public static void SetSeVolume(float value)
            {
                DbManager.Instance._seVolume = value;
            }


            public static float GetVoiceVolume()
            {
                return DbManager.Instance._voiceVolume;
            }

            public static void SetVoiceVolume(float value)
            {
                DbManager.Instance._voiceVolume = value;
            }
            /// <summary>
            /// The field holds the opposite sense: delete true is stored as _autoMailKeep false,
            /// and the getter negates it back.
            /// </summary>
            public static bool GetAutoMailDelete()
            {
                return !DbManager.Instance._autoMailKeep;
            }

            public static void SetAutoMailDelete(bool value)
            {
                DbManager.Instance._autoMailKeep = !value;
            }

            public static bool GetBattleCameraVrtRotReverse()
            {
                return DbManager.Instance._battleCameraVrtRotReverse;
            }

            public static void SetBattleCameraVrtRotReverse(bool value)
            {
                DbManager.Instance._battleCameraVrtRotReverse = value;
            }

            public static bool GetBattleCameraHrzRotReverse()
            {
                return DbManager.Instance._battleCameraHrzRotReverse;
            }

            public static void SetBattleCameraHrzRotReverse(bool value)
            {
                DbManager.Instance._battleCameraHrzRotReverse = value;
            }



            /// <summary>
            /// Reads a class-level flag rather than a DbManager field.
            /// </summary>
            public static bool IsOnlyResourceQuality()
            {
                return onlyResourceQuality;
            }
            public static bool GetResourceQuality()
            {
                return DbManager.Instance._resource_high;
            }

            public static void SetResourceQuality(bool value)
            {
                DbManager.Instance._resource_high = value;
            }

            public static bool IsResourceConfirm()
            {
                return DbManager.Instance._resource_confirm;
            }

            public static void SetResourceConfirm(bool value)
            {
                DbManager.Instance._resource_confirm = value;
            }

            /// <summary>
            /// _rare_card_confirm is stored inverted. SetRareCardConfirm negates on write and this
            /// negates on read, so the pair round-trips.
            /// </summary>
            public static bool IsRareCardConfirm()
            {
                return !DbManager.Instance._rare_card_confirm;
            }

            public static void SetRareCardConfirm(bool confirm)
            {
                DbManager.Instance._rare_card_confirm = !confirm;
            }
            public static bool IsWeaponConfirm()
            {
                return !DbManager.Instance._weapon_confirm;
            }

            public static void SetWeaponConfirm(bool confirm)
            {
                DbManager.Instance._weapon_confirm = confirm;
            }

            public static bool IsJobConfirm()
            {
                return !DbManager.Instance._job_confirm;
            }

            public static void SetJobConfirm(bool confirm)
            {
                DbManager.Instance._job_confirm = confirm;
            }
            public static bool IsJobChangeConfirm()
            {
                return !DbManager.Instance._job_change_confirm;
            }

            public static void SetJobChangeConfirm(bool confirm)
            {
                DbManager.Instance._job_change_confirm = confirm;
            }

            public static bool IsAutoJobChange()
            {
                return DbManager.Instance._auto_job_change;
            }

            public static void SetAutoJobChange(bool enable)
            {
                DbManager.Instance._auto_job_change = enable;
            }

            public static bool IsAutoJobAbility()
            {
                return DbManager.Instance._auto_job_ability;
            }

            public static void SetAutoJobAbility(bool enable)
            {
                DbManager.Instance._auto_job_ability = enable;
            }

            public static bool IsHideHandKerchief()
            {
                return DbManager.Instance._hide_hand_kerchief;
            }

            public static void SetHideHandKerchief(bool enable)
            {
                DbManager.Instance._hide_hand_kerchief = enable;
            }


            public static bool IsDisableCompDirection()
            {
                return DbManager.Instance._disable_comp_direction;
            }

            public static void SetDisableCompDirection(bool enable)
            {
                DbManager.Instance._disable_comp_direction = enable;
            }

            public static bool IsEnableMessage()
            {
                return !DbManager.Instance._disable_message;
            }

            /// <summary>
            /// Stores the inverse as _disable_message and raises the dirty flag only on a real
            /// change; setting the current value again leaves both fields untouched. Nothing among
            /// these methods lowers the dirty flag.
            /// </summary>
            public static void SetEnableMessage(bool enable)
            {
                var new_disable_message = !enable;
                if (DbManager.Instance._disable_message != new_disable_message)
                {
                    DbManager.Instance._dirty_disable_message = true;
                    DbManager.Instance._disable_message = new_disable_message;
                }
            }

            public static bool IsDirtyMessage()
            {
                return DbManager.Instance._dirty_disable_message;
            }


            /// <summary>
            /// Picks the first base_reso entry that scale does not exceed by more than 0.01,
            /// overwrites it with scale, and sets staticResoScaleIndex from that slot: slots 0 and
            /// 1 map to 2, slot 2 to 3, and higher slots stay as they are. The remap keeps the
            /// index at 2 or more, so SetResoScale's -2 offset stays in range. If no entry
            /// qualifies, nothing changes.
            /// </summary>
            public static void SetStaticResoScale(float scale)
            {
                for (int loop = 0; loop < base_reso.Length; loop++)
                {
                    if (scale <= base_reso[loop] + 0.01f)
                    {
                        // A stored quality of 0 or below gets a default, 0.5 for slot 0 and 0.75
                        // otherwise; that default reaches DbManager only through the SetResoScale
                        // call below.
                        var store_quailty = DbManager.Instance._reso_scale;
                        base_reso[loop] = scale;
                        staticResoScaleIndex = loop;
                        if (staticResoScaleIndex == 0)
                        {
                            staticResoScaleIndex = 2;
                            if (store_quailty <= 0)
                            {
                                store_quailty = 0.5f;
                            }
                        }
                        else if (staticResoScaleIndex == 1)
                        {
                            staticResoScaleIndex = 2;
                            if (store_quailty <= 0)
                            {
                                store_quailty = 0.75f;
                            }
                        }
                        else if (staticResoScaleIndex == 2)
                        {
                            staticResoScaleIndex = 3;
                            if (store_quailty <= 0)
                            {
                                store_quailty = 0.75f;
                            }
                        }
                        else
                        {
                            if (store_quailty <= 0)
                            {
                                store_quailty = 0.75f;
                            }
                        }
                        // force makes SetResoScale reapply the view scale even when the quality is
                        // unchanged, because base_reso and the index may have just changed. E.g.
                        // scale matches slot 0 with no stored quality: the index becomes 2, and
                        // quality 0.5 gives offset -2, so base_reso[0], now equal to scale, is
                        // applied.
                        SetResoScale(store_quailty, true);
                        break;
                    }
                }
            }


            public static bool IsEcology()
            {
                return DbManager.Instance._ecology_enable;
            }
            public static bool IsMostEcology()
            {
                return DbManager.Instance._ecology_enable2;
            }
            /// <summary>
            /// Maps the slider to two flags. 0 or below enables both, above 0 up to 0.5 enables
            /// only _ecology_enable, and above 0.5 enables neither. GettEcologySlider maps them
            /// back to 0, 0.5 or 1, so e.g. 0.3 reads back as 0.5.
            /// </summary>
            public static void SetEcologySlider(float value)
            {
                if (value <= 0.0f)
                {
                    DbManager.Instance._ecology_enable = true;
                    DbManager.Instance._ecology_enable2 = true;
                }
                else if (value <= 0.5f)
                {
                    DbManager.Instance._ecology_enable = true;
                    DbManager.Instance._ecology_enable2 = false;
                }
                else
                {
                    DbManager.Instance._ecology_enable = false;
                    DbManager.Instance._ecology_enable2 = false;
                }
            }
            public static float GettEcologySlider()
            {
                if (DbManager.Instance._ecology_enable2) return 0.0f;
                if (DbManager.Instance._ecology_enable) return 0.5f;
                return 1.0f;
            }

            /// <summary>
            /// Writes only _ecology_enable. _ecology_enable2 keeps its value, and GettEcologySlider
            /// checks that flag first.
            /// </summary>
            public static void SetEcology(bool enable)
            {
                DbManager.Instance._ecology_enable = enable;
            }

            public static void SetSelectLang(string omit)
            {
                DbManager.Instance._lang_select = omit;
            }

            public static string GetSelectLang()
            {
                return DbManager.Instance._lang_select;
            }

            public static void SetSelectVoice(string omit)
            {
                DbManager.Instance._voice_select = omit;
            }

            public static string GetSelectVoice()
            {
                return DbManager.Instance._voice_select;
            }

            /// <summary>
            /// The resident string key is the given code plus _label, e.g. en gives en_label; a key
            /// not in the sheet returns the literal $none.
            /// </summary>
            public static string GetOmitLabel(string omit)
            {
                return Ixrelin.DataSheet.Api.GetResidentString(omit + "_label", "$none");
            }

            public static float GetResoScale()
            {
                return DbManager.Instance._reso_scale;
            }

            /// <summary>
            /// The log line has content only when MainLoop.IsTTY() is true; otherwise an empty
            /// string is passed. The view scale is applied only for a new value or with force. The
            /// scale picks an offset from staticResoScaleIndex: 1 or more uses the index itself,
            /// 0.5 or less uses two below it, and anything between uses one below; e.g. 0.75 with
            /// index 2 applies base_reso[1].
            /// </summary>
            public static void SetResoScale(float scale, bool force = false)
            {
                Ixrelin.Debug.Api.ConsoleLog(MainLoop.IsTTY() ? "scale:" + DbManager.Instance._reso_scale + " to " + scale : string.Empty);
                if (DbManager.Instance._reso_scale != scale || force)
                {
                    DbManager.Instance._reso_scale = scale;
                    int index = 0;
                    if (scale >= 1.0f)
                    {
                        index = 0;
                    }
                    else if (scale <= 0.5f)
                    {
                        index = -2;
                    }
                    else
                    {
                        index = -1;
                    }

                    var ren_con = Ixrelin.Renderer.RenderContext.GetInstance();
                    ren_con.SetViewResolutionScale(base_reso[staticResoScaleIndex + index]);
                }
            }

            public static void SetStoryLevel(int level)
            {
                // The cast to ushort wraps in an unchecked context, so e.g. -1 is stored as 65535.
                // GetStoryLevelMax reports 2, but nothing here enforces that limit.
                DbManager.Instance._story_level = (ushort)level;
            }

            public static int GetStoryLevel()
            {
                return DbManager.Instance._story_level;
            }

            public static int GetStoryLevelMax()
            {
                return 2;
            }

            /// <summary>
            /// bonusRegionNumber and bonusRegionEndTime are parallel arrays, and the first slot
            /// holding region gives the index of its end time. An unknown region, or an end time
            /// already past, gives TimeSpan.Zero.
            /// </summary>
            public static System.TimeSpan GetBonusRegionRestTime(int region)
            {
                var target = -1;
                for (int loop = 0; loop < DbManager.Instance.bonusRegionNumber.Length; loop++)
                {
                    if (DbManager.Instance.bonusRegionNumber[loop] == region)
                    {
                        target = loop;
                        break;
                    }
                }
                if (target < 0)
                {
                    return System.TimeSpan.Zero;
                }
                var now = GetUTCDate();
                var end = GetAppUTCTimeFromTime(DbManager.Instance.bonusRegionEndTime[target]);
                System.TimeSpan rest = end - now;
                if (rest < System.TimeSpan.Zero)
                {
                    rest = System.TimeSpan.Zero;
                }

                return rest;
            }

            /// <summary>
            /// Clamps GetPleiadesPassReserve at zero, so callers never see a negative rest time.
            /// </summary>
            public static System.TimeSpan GetPleiadesRestTime()
            {
                System.TimeSpan rest = GetPleiadesPassReserve();
                if (rest < System.TimeSpan.Zero)
                {
                    rest = System.TimeSpan.Zero;
                }

                return rest;
            }

            // from Title
            public static bool IsPopupMessages()
            {
                // The tutorial suppresses popups regardless of the flags below.
                if (IsTutorial())
                {
                    return false;
                }
                // Any pending flag triggers popups. Both login sheet flags are checked, but only
                // the normal login bonus result, not the special one.
                if (IsChangedDate() ||
                    IsForceChangedRegion() ||
                    IsChangedLoginSheet() ||
                    IsChangedLoginSheet(true) ||
                    IsChangedDateLocal() ||
                    GetFriendRentalResult() != 0 ||
                    IsDailyMissionResult() ||
                    GetLoginBonusResultId() != 0
                )
                {
                    return true;
                }
                return false;
            }

            // サーバー通信に失敗して強制切り替え
            public static bool IsForceChangedRegion()
            {
                return DbManager.Instance._forceChangeRegion;
            }

            public static void ClearForceChangedRegion()
            {
                DbManager.Instance._forceChangeRegion = false;
            }


            // リゾージョンの切り替わり情報
            public static bool IsChangedDate()
            {
                return DbManager.Instance._changeDate;
            }
            public static void ClearChangedDate()
            {
                DbManager.Instance._changeDate = false;
            }
            // リゾージョンの切り替わり情報
            public static bool IsChangedLoginSheet(bool special = false)
            {
                if (special)
                {
                    return DbManager.Instance._changeLoginSheet2;
                }
                else
                {
                    return DbManager.Instance._changeLoginSheet;
                }
            }
            public static void ClearChangedLoginSheet(bool special = false)
            {
                if (special)
                {
                    DbManager.Instance._changeLoginSheet2 = false;
                }
                else
                {
                    DbManager.Instance._changeLoginSheet = false;
                }
            }
            // ローカル情報
            public static bool IsChangedDateLocal()
            {
                // False only when the local DayOfYear equals _lastDay + 1; e.g. _lastDay 41 is
                // matched only by day 42, and every other day counts as a new day. _lastDay is a
                // ushort, so the addition is done in int and does not wrap.
                if (GetLocalDate().DayOfYear != (DbManager.Instance._lastDay + 1))
                {
                    return true;// 本日初題
                }

                return false;// もう遊んでる
            }


            // 友人助っ人が貸し出しされたかのお知らせ. 包含:ページ1 削除:その他
            public static ushort GetFriendRentalResult()
            {
                return DbManager.Instance._friendRentalCount;
            }
            public static void ClearFriendRentalResult()
            {
                DbManager.Instance._friendRentalCount = 0;
            }
            // サーバーのデイリーミッション利用可能日時
            public static ushort GetLastDay()
            {
                return DbManager.Instance._lastDay;
            }
            /// <summary>
            /// Returns _last_day, a different field from the _lastDay that GetLastDay and
            /// IsChangedDateLocal use.
            /// </summary>
            public static ushort GetClientLastDay()
            {
                return DbManager.Instance._last_day;
            }
            // デイリーミッションの結果
            public static bool IsDailyMissionResult()
            {
                return DbManager.Instance._dailyMissionResult;
            }
            public static void ClearDailyMissionResult()
            {
                DbManager.Instance._dailyMissionResult = false;
            }
            public static int[] GetDailyMissionItem()
            {
                return DbManager.Instance.dailyMissionItem;
            }

            public static int[] GetDailyMissionItemCount()
            {
                return DbManager.Instance.dailyMissionItemCount;
            }
            // ログインボーナスの有無
            public static bool HasOriginalLoginBounus()
            {
                // A non-zero special bonus id means a second login bonus exists, which the special
                // variants of the methods below read.
                return DbManager.Instance._loginBonusId2 == 0 ? false : true;
            }

            // ログインボーナスのリザルト
            public static byte GetLoginBonusResultId(bool special = false)
            {
                if (special)
                {
                    return DbManager.Instance._loginBonusResultStock2;
                }
                else
                {
                    return DbManager.Instance._loginBonusResultStock;
                }
            }
            public static void ClearLoginBonusResult(bool special = false)
            {
                if (special)
                {
                    DbManager.Instance._loginBonusResultStock2 = 0;
                }
                else
                {
                    DbManager.Instance._loginBonusResultStock = 0;
                }
            }
            /// <summary>
            /// Builds the sheet key as l plus the bonus id padded to four digits, e.g. id 12 gives
            /// l0012, using _loginBonusId2 when special. The stored result stock is one-based over
            /// the text columns, so stock 1 selects Text4 and stock 3 selects Text6. A stock of 0,
            /// or one past the last filled column, leaves the result null.
            /// </summary>
            public static DbManager.MailItem GetLoginBonusResult(bool special = false)
            {
                DbManager.MailItem result = null;
                string key = "l" + DbManager.Instance._loginBonusId.ToString("D4");
                if (special)
                {
                    key = "l" + DbManager.Instance._loginBonusId2.ToString("D4");
                }
                var item = Ixrelin.DataSheet.MixedValueSheet.Find(key);
                if (item == null)
                {
                    return result;
                }
                string[] stringItems = { item.GetText4(), item.GetText5(), item.GetText6(), item.GetText7(), item.GetText8(), item.GetText9(), item.GetText10(), item.GetText11(), item.GetText12(), item.GetText13(), item.GetText14(), item.GetText15() };
                for (int i = 0; i < stringItems.Length; i++)
                {
                    // The entries form a packed run, and the first empty text ends it, so later
                    // columns are never read even if they are filled.
                    if (stringItems[i] == string.Empty == true)
                    {
                        break;
                    }
                    if (special == true)
                    {
                        if (DbManager.Instance._loginBonusResultStock2 == i + 1)
                        {
                            result = DbManager.Instance.GetPresentResult(stringItems[i]);
                            break;
                        }
                    }
                    else
                    {
                        if (DbManager.Instance._loginBonusResultStock == i + 1)
                        {
                            result = DbManager.Instance.GetPresentResult(stringItems[i]);
                            break;
                        }
                    }
                }
                return result;
            }
            public static int GetLoginBonusResultIndex(bool special = false)
            {
                if (special)
                {
                    return DbManager.Instance._loginBonusIndex2;
                }
                else
                {
                    return DbManager.Instance._loginBonusIndex;
                }
            }
            /// <summary>
            /// Counts the days remaining in the bonus term from the day-of-year gap between the
            /// bonus start and today. The term comes from loginBonusTerm (default 18), and the
            /// result never goes below 0.
            /// </summary>
            public static int GetLoginBonusReserveDay(bool special = false)
            {
                System.DateTime login = GetAppLocalTimeFromTime(DbManager.Instance._loginBonusTime);
                if (special)
                {
                    login = GetAppLocalTimeFromTime(DbManager.Instance._loginBonusTime2);
                }
                var now = GetLocalDate();
                // 年越しで失敗しているので.
                if (login.DayOfYear > 300)
                {
                    // Both dates shift by the same 40 days so that a span across the year end
                    // subtracts correctly. A start on day 362 of a 365-day year and today on day 3
                    // become days 322 and 328, a gap of 6, which leaves 18 - 6 = 12 with the
                    // default term.
                    login = login.AddDays(-40);
                    now = now.AddDays(-40);
                }
                else
                if (login.DayOfYear < 100)
                {
                    // Early-year starts shift forward by 40 days instead, so both dates move away
                    // from the year boundary in the same direction.
                    login = login.AddDays(40);
                    now = now.AddDays(40);
                }
                var rest = now.DayOfYear - login.DayOfYear;
                var reserveDay = Ixrelin.DataSheet.Api.GetResidentInteger("loginBonusTerm", 18) - rest;
                if (reserveDay < 0)
                {
                    reserveDay = 0;
                }
                return reserveDay;// 残り日数
            }

            /// <summary>
            /// Counts the set bits among the first GetNumber4() positions of the normal or special
            /// mask and returns how many are still clear; e.g. Number4 5 and mask 0b01011 give 3
            /// received and 2 remaining. With no sheet row the result is 0.
            /// </summary>
            public static int GetLoginBonusReserveTicket(bool special = false)
            {
                string key = "l" + DbManager.Instance._loginBonusId.ToString("D4");
                if (special)
                {
                    key = "l" + DbManager.Instance._loginBonusId2.ToString("D4");
                }
                var item = Ixrelin.DataSheet.MixedValueSheet.Find(key);
                if (item == null)
                {
                    return 0;
                }
                var reserveTimanLogin = 0;
                for (int index = 0; index < item.GetNumber4(); index++)
                {
                    if (special == false)
                    {
                        if ((DbManager.Instance._loginBonusMask & (1 << index)) != 0)
                        {
                            reserveTimanLogin++;
                        }
                    }
                    else
                    {
                        if ((DbManager.Instance._loginBonusMask2 & (1 << index)) != 0)
                        {
                            reserveTimanLogin++;
                        }
                    }
                }
                return item.GetNumber4() - reserveTimanLogin;// 残りチケット数
            }
            /// <summary>
            /// Expands the sheet row into one entry per unit: text column i contributes table[i]
            /// entries of the same present. Each entry takes the next mask bit as its received
            /// flag, so bits run on continuously across columns; e.g. counts 2 and 3 use bits 0-1
            /// for Text4 and bits 2-4 for Text5. The list stops at 16 entries, at the first empty
            /// text column or after the twelfth column, and is empty when there is no row.
            /// </summary>
            public static System.Collections.Generic.List<DbManager.LogInItem> GetLoginBonusItem(bool special = false)
            {
                System.Collections.Generic.List<DbManager.LogInItem> result = new System.Collections.Generic.List<DbManager.LogInItem>();
                string key = "l" + DbManager.Instance._loginBonusId.ToString("D4");
                if (special)
                {
                    key = "l" + DbManager.Instance._loginBonusId2.ToString("D4");
                }
                var item = Ixrelin.DataSheet.MixedValueSheet.Find(key);
                if (item == null)
                {
                    return result;
                }
                string[] stringItems = {
                    item.GetText4(), item.GetText5(), item.GetText6(), item.GetText7(),
                    item.GetText8(), item.GetText9(), item.GetText10(), item.GetText11(),
                    item.GetText12(), item.GetText13(), item.GetText14(), item.GetText15() }
                ;
                int[] table = {
                    item.GetNumber5(), item.GetNumber6(), item.GetNumber7(), item.GetNumber8(),
                    item.GetNumber9(), item.GetNumber10(), item.GetNumber11(), item.GetNumber12(),
                    item.GetNumber13(), item.GetNumber14(), item.GetNumber15(), item.GetNumber16()
                };
                int bitIndex = 0;
                for (int i = 0; i < stringItems.Length; i++)
                {
                    if (stringItems[i] == string.Empty == true)
                    {
                        break;
                    }
                    for (int count = 0; count < table[i]; count++)
                    {
                        DbManager.LogInItem presentResult = new DbManager.LogInItem();
                        presentResult.present = DbManager.Instance.GetPresentResult(stringItems[i]);
                        // Every entry gets reserve 1; nothing here varies it.
                        presentResult.reserve = 1;// 明日

                        if (special == false)
                        {
                            if ((DbManager.Instance._loginBonusMask & (1 << bitIndex)) == 0)
                            {
                                presentResult.received = false;
                            }
                            else
                            {
                                presentResult.received = true;
                            }
                        }
                        else
                        {
                            if ((DbManager.Instance._loginBonusMask2 & (1 << bitIndex)) == 0)
                            {
                                presentResult.received = false;
                            }
                            else
                            {
                                presentResult.received = true;
                            }
                        }
                        bitIndex++;
                        result.Add(presentResult);
                        // The cap is checked both inside and after the count loop, so reaching 16
                        // ends both loops.
                        if (result.Count >= 16)
                        {
                            break;
                        }
                    }
                    if (result.Count >= 16)
                    {
                        break;
                    }
                }
                return result;
            }
            /// <summary>
            /// FixFirstShowMissionShow only ever sets this flag to true, and nothing among these
            /// methods clears it.
            /// </summary>
            public static bool IsFirstShowMissionShow()
            {
                return DbManager.Instance._firstDailyMission;
            }

            public static void FixFirstShowMissionShow()
            {
                DbManager.Instance._firstDailyMission = true;
            }
        }
    }
}
