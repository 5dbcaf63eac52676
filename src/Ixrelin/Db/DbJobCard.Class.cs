/*
 * Decides which panels of a job card's element sheets can be opened, and holds the per-card state
 * those decisions read. The shared state is JobCardInfo.elementSheet: entry 0 holds one open bit
 * per sheet, and each later entry is a 16-bit panel mask whose bit 15 marks that sheet complete.
 * ElementPanel.canOpenPanel tests one panel against those masks and against the manager's tickets,
 * color stones and crystal stock. ElementSheet.getAutoOpenPanel walks a sheet's panels in order
 * and passes one offset array through every call, so each accepted panel's cost is reserved before
 * the next panel is tested. JobCardInfo also packs the current box and per-box sheet numbers into
 * one ushort, and caches its data-sheet record until the data pack index changes.
 */
using UnityEngine;
using System.Collections.Generic;

using Ixrelin.Party;
using Ixrelin.DataSheet;
using Ixrelin.Gui;



namespace Ixrelin.Db
{
    //------------------------------------------------------------------------------
    public partial class DbManager : IManager
    {
        // エレメントパネル
        public partial class ElementPanel
        {
            //----------------------------------------
            public enum PanelExConditionType
            {
                /// <summary>
                /// hasExConditionType returns only NORMAL or END, and END only for a panel whose
                /// last flag is set.
                /// </summary>
                PanelExConditionType_NORMAL,
                PanelExConditionType_EX,
                PanelExConditionType_END,
            };

            //
            public void GetJobAbiliyParam(out int prev_bonus, out int prev_chargeElement, out int bonus, out int chargeElement)
            {
                // Only ability slot 0 is read, under the card's own name. jp, teatp, value and
                // comment are filled by both calls below and then thrown away.
                int idx = 0;
                string name = this.GetJobCardInfo().card_name;
                int jp, teatp, value;
                string comment;

                // The two calls differ only in the final flag: the call with false writes
                // prev_bonus and prev_chargeElement, and the call with true writes bonus and
                // chargeElement.
                this.GetJobCardInfo().GetAbiliyParam(idx, name, out jp, out teatp, out value, out prev_bonus, out prev_chargeElement, out comment, false);
                this.GetJobCardInfo().GetAbiliyParam(idx, name, out jp, out teatp, out value, out bonus, out chargeElement, out comment, true);
            }

            //
            public JobCardInfo GetJobCardInfo()
            {
                // Returns the card this panel belongs to, the same object whose elementSheet masks
                // the open checks read.
                return jobCard;
            }

            //
            public MailItem getShopItem()
            {
                // Each ticket check overwrites the earlier pick, so when several needPanelTicket
                // values equal 1 the last one wins: tickets 1 and 3 both at 1 give s0013. Only a
                // count of exactly 1 selects an item; 0 or 2 select none.
                ShopSheet.ShopRecord dsItem = null;

                if (needPanelTicket1 == 1)
                {
                    dsItem = ShopSheet.Find("s0011");
                }

                if (needPanelTicket2 == 1)
                {
                    dsItem = ShopSheet.Find("s0012");
                }

                if (needPanelTicket3 == 1)
                {
                    dsItem = ShopSheet.Find("s0013");
                }

                // The record's fields are copied into a new MailItem. With no ticket count equal
                // to 1, the method returns null instead.
                if (dsItem != null)
                {
                    return new MailItem
                    {
                        sTitle = dsItem.GetKey(),
                        sItem = dsItem.GetFirstText(),
                        sItemOverrideName = dsItem.GetThirdText(),
                        sSentence = dsItem.GetFourthText(),
                        itemCount = dsItem.GetFifthValue(),
                        itemPrice = dsItem.GetSixthValue(),
                        itemPriceType = dsItem.GetSeventhValue(),
                        index = (uint)dsItem.GetFourthValue()
                    };
                }
                else
                {
                    return null;
                }
            }

            //
            public Ixrelin.DataSheet.SkillSheet3.SkillRecord getPanelSkill()
            {
                // GetPanelTitle, GetPanelTitle2, GetPanelParam and canOpenPanelEnable call members
                // on the returned record directly, so they need panelType to resolve to a record.
                return Ixrelin.DataSheet.SkillSheet3.Find(panelType);
            }

            //
            public NameSheet.NameRecord getPanelSkillLevel01()
            {
                return Ixrelin.DataSheet.NameSheet.Find(conditionType01);
            }

            //
            public NameSheet.NameRecord getPanelSkillLevel02()
            {
                return Ixrelin.DataSheet.NameSheet.Find(conditionType02);
            }

            //
            public NameSheet.NameRecord getPanelSkillLevel03()
            {
                return Ixrelin.DataSheet.NameSheet.Find(conditionType03);
            }

            //
            public NameSheet.NameRecord getPanelSkillLevel(int idx)
            {
                // Index 0 and any out-of-range index, such as -1 or 3, fall to the first
                // condition; 1 and 2 pick the second and third. getConditionType and
                // getConditionValue map indexes the same way, so the three stay aligned for one
                // idx.
                switch (idx)
                {
                    case 0:
                    default:
                        return getPanelSkillLevel01();
                    case 1:
                        return getPanelSkillLevel02();
                    case 2:
                        return getPanelSkillLevel03();
                }
            }

            //
            public string getConditionType(int idx)
            {
                switch (idx)
                {
                    case 0:
                    default:
                        return conditionType01;
                    case 1:
                        return conditionType02;
                    case 2:
                        return conditionType03;
                }
            }

            //
            public Ixrelin.Gui.Constants.ColorStoneKind getConditionKind(int idx)
            {
                // The index maps as in getConditionType, so an out-of-range idx reads the first
                // condition.
                string type_name = getConditionType(idx);

                // 開放に必要なエレメントがない
                if (string.IsNullOrEmpty(type_name))
                {
                    // A null or empty condition returns Max without any parsing.
                    return Ixrelin.Gui.Constants.ColorStoneKind.Max;
                }

                // The first two characters are dropped and the rest is parsed as a number, then
                // one is subtracted: "ck0003" becomes "0003", then 3, then kind 2. ck0001 to
                // ck0006 thus give 0 to 5, the same indexes canOpenPanel uses for _colorStones,
                // and ck0008 gives 7. A non-numeric remainder makes int.Parse throw
                // FormatException.
                Ixrelin.Gui.Constants.ColorStoneKind type = (Ixrelin.Gui.Constants.ColorStoneKind)(int.Parse(type_name.Remove(0, 2)) - 1);

                return type;
            }

            //
            public int getConditionValue(int idx)
            {
                switch (idx)
                {
                    case 0:
                    default:
                        return conditionValue01;
                    case 1:
                        return conditionValue02;
                    case 2:
                        return conditionValue03;
                }
            }

            //
            public bool usingCrystal()
            {
                // Returns true as soon as any of the three conditions is ck0008, the same test
                // isCrystalPanel makes.
                string[] conditionType = new string[3] { conditionType01, conditionType02, conditionType03 };
                int[] conditionValue = new int[3] { conditionValue01, conditionValue02, conditionValue03 };

                for (int i = 0; i < conditionType.Length; i++)
                {
                    if (conditionType[i] == "ck0008") // クリスタル
                    {
                        return true;
                    }
                }

                return false;
            }



            //
            public bool canOpenPanelEnable(int[] offset = null)
            {
                // 開放されていない
                if ((jobCard.elementSheet[0] & (1 << (sheetIndex - 1))) == 0)
                {
                    // elementSheet[0] holds one open bit per sheet, and sheetIndex counts from 1:
                    // sheetIndex 3 tests bit 2, mask 4. A closed sheet blocks every panel on it.
                    return false;
                }

                // 取得済み
                if (enable)
                {
                    return false;
                }

                // A panel of type cs1998 is never openable through this check, whatever the masks
                // hold.
                if (panelType == "cs1998")
                {
                    return false;
                }

                // 32767 has bits 0 to 14 set and bit 15 clear. So on any sheet but 8, panel 15
                // needs the other fifteen bits of elementSheet[sheetIndex] set and the complete
                // bit still clear.
                if (sheetIndex != 8)
                {
                    if (panelIndex == 15 &&
                        jobCard.elementSheet[sheetIndex] != 32767)
                    {
                        return false;
                    }
                }


                // On sheet 8, getPanelSkill is not called, because || stops at the first true
                // test. On other sheets, a positive skill flag01 adds the stricter panel 15 rule
                // below.
                if (sheetIndex == 8 || getPanelSkill().GetFlag01() > 0)
                {
                    if (panelIndex == 15)
                    {
                        // 一個前のパネルをすべて解放済み
                        for (int i = 1; i <= 4; i++)
                        {
                            // 65535 sets all sixteen bits, so entries 1 to 4 must each have every
                            // panel bit and the complete bit set.
                            if (jobCard.elementSheet[i] != 65535)
                            {
                                return false;
                            }
                        }

                        // 前シートが解放済み
                        if (jobCard.elementSheet[sheetIndex] != 32767)
                        {
                            return false;
                        }
                    }
                }

                // No ticket, stone or crystal cost is checked here, so true only means the panel's
                // position and prerequisites allow it.
                return true;
            }

            //
            public bool isCrystalPanel()
            {
                // クリスタル使用は自動開放出来ない
                string[] conditionType = new string[3] { conditionType01, conditionType02, conditionType03 };

                // getAutoOpenPanel calls this to drop panels with a ck0008 condition before any
                // cost is checked.
                for (int i = 0; i < conditionType.Length; i++)
                {
                    if (conditionType[i] == "ck0008") // クリスタル
                    {
                        return true;
                    }
                }

                return false;
            }


            //
            public bool canOpenPanel(int[] offset = null, bool ignore_crtstal = false, bool ticket = false)
            {
                // 開放されていない
                if ((jobCard.elementSheet[0] & (1 << (sheetIndex - 1))) == 0)
                {
                    // The open-bit and enable checks match canOpenPanelEnable. Here, though, the
                    // panel 15 prerequisites come from the ck0300 and ck0301 conditions rather
                    // than from panelIndex.
                    return false;
                }

                // 取得済み
                if (enable)
                {
                    return false;
                }

                // reserve collects this panel's costs per slot while the checks run, and is added
                // to offset only at the end, so a panel that fails part way reserves nothing.
                // Slots 0 to 2 serve tickets in ticket mode and slots 0 to 5 serve color stones
                // otherwise; one call never uses both.
                int[] reserve = new int[6];

                // 拡張パネル
                if (ticket)
                {
                    // The stock is cast to long, so the subtraction runs in signed 64-bit
                    // arithmetic and a stock below offset yields a negative remainder. With offset
                    // null, the full ticket-8 stock is compared to needPanelTicket1.
                    if ((long)Instance._ticket[8] - (offset == null ? 0 : offset[0]) < needPanelTicket1)
                    {
                        return false;
                    }
                    // offset holds what earlier checks in the same pass have already reserved.
                    // This panel's cost is added to it once the panel passes, so the next panel
                    // checks against what is left. In ticket mode offset[0] to [2] hold ticket
                    // types 8 to 10.
                    if (offset != null)
                    {
                        reserve[0] += needPanelTicket1;
                    }

                    // Ticket 9 pairs with offset[1] and needPanelTicket2, and ticket 10 pairs with
                    // offset[2] and needPanelTicket3.
                    if ((long)Instance._ticket[9] - (offset == null ? 0 : offset[1]) < needPanelTicket2)
                    {
                        return false;
                    }
                    if (offset != null)
                    {
                        reserve[1] += needPanelTicket2;
                    }

                    if ((long)Instance._ticket[10] - (offset == null ? 0 : offset[2]) < needPanelTicket3)
                    {
                        return false;
                    }
                    if (offset != null)
                    {
                        reserve[2] += needPanelTicket3;
                    }
                }

                string[] conditionType = new string[3] { conditionType01, conditionType02, conditionType03 };
                int[] conditionValue = new int[3] { conditionValue01, conditionValue02, conditionValue03 };

                for (int i = 0; i < conditionType.Length; i++)
                {
                    // ck0000 marks an empty condition slot and is skipped.
                    if (conditionType[i] == "ck0000") // 無し
                    {
                        continue;
                    }

                    // チケット処理はそんなにないので色は無視
                    if (!ticket)
                    {
                        //
                        for (int colorStone = 0; colorStone < 6; colorStone++)
                        {
                            // "D4" pads to four digits, so colorStone 2 builds "ck0003". A
                            // condition string matches at most one of the six built strings.
                            if (conditionType[i] == "ck" + (colorStone + 1).ToString("D4")) // ck0001～6
                            {
                                // With offset given, the stock left is _colorStones minus what
                                // earlier panels reserved and what this panel has already
                                // reserved, so two conditions of one color add up. Example: stock
                                // 10, offset 4, need 5 gives 6 >= 5, which passes with reserve 5,
                                // and offset ends at 9. With offset null, each condition is
                                // compared with the full stock alone.
                                if ((long)Instance._colorStones[colorStone] - (offset == null ? 0 : offset[colorStone] + reserve[colorStone]) < (uint)conditionValue[i])
                                {
                                    return false;
                                }
                                if (offset != null)
                                {
                                    reserve[colorStone] += conditionValue[i];
                                }
                            }
                        }
                    }
                    // Crystal is checked in both modes. It reads _colorStone, not _colorStones,
                    // and is never added to reserve or offset. With ignore_crtstal set, any panel
                    // needing crystal fails.
                    if (conditionType[i] == "ck0008") // クリスタル
                    {
                        if (ignore_crtstal)
                        {
                            return false;
                        }

                        if (Instance._colorStone < (uint)conditionValue[i])
                        {
                            return false;
                        }
                    }

                    // 特殊条件
                    if (conditionType[i] == "ck0300")
                    {
                        // ck0300 applies the rule canOpenPanelEnable uses for panel 15:
                        // elementSheet[sheetIndex] must equal 32767.
                        if (jobCard.elementSheet[sheetIndex] != 32767)
                        {
                            return false;
                        }
                    }

                    // 特殊条件
                    if (conditionType[i] == "ck0301")
                    {
                        // 一個前のパネルをすべて解放済み
                        for (int j = 1; j <= 4; j++)
                        {
                            // ck0301 also requires entries 1 to 4 to be 65535 each, as
                            // canOpenPanelEnable does for sheet 8 or for flagged skills.
                            if (jobCard.elementSheet[j] != 65535)
                            {
                                return false;
                            }
                        }

                        // 前シートが解放済み
                        if (jobCard.elementSheet[sheetIndex] != 32767)
                        {
                            return false;
                        }
                    }
                    // 特殊条件
                    if (conditionType[i] == "ck0302")
                    {
                        // A ck0302 condition makes the panel unopenable here, whatever the stock.
                        return false;
                    }

                }

                // Reached only when every check passed, so offset grows by this panel's full cost
                // at once. Skipped when offset is null.
                if (offset != null)
                {
                    for (int k = 0; k < reserve.Length; k++)
                    {
                        if (reserve[k] != 0)
                        {
                            offset[k] += reserve[k];
                        }
                    }
                }

                return true;
            }

            //
            public PanelExConditionType hasExConditionType()
            {

                if (last)
                {
                    return PanelExConditionType.PanelExConditionType_END;
                }

                return PanelExConditionType.PanelExConditionType_NORMAL;
            }


            //
            public string GetPanelTitle2()
            {
                SkillSheet3.SkillRecord skill = getPanelSkill();

                // Both texts pass through GuiText.GetDisplayText first, so the tests below run on
                // display text.
                string title = new GuiText(skill.GetText01()).GetDisplayText();
                string comment = new GuiText(skill.GetText02()).GetDisplayText();

                // An empty second text returns just the title, with no trailing space.
                if (comment == string.Empty)
                {
                    return title;
                }

                int find = comment.IndexOf("{0}");
                // Only text containing {0} goes through string.Format, with panelValue as the
                // value: title "Attack", text "+{0}%" and panelValue 5 give "Attack +5%". Other
                // text is appended unchanged after one space.
                if (find != -1)
                {
                    title += " " + string.Format(comment, panelValue);
                }
                else
                {
                    title += " " + comment;
                }

                return title;
            }

            //
            public string GetPanelTitle()
            {
                SkillSheet3.SkillRecord skill = getPanelSkill();

                // Only the first text is shown here; panelValue is not used.
                string title = new GuiText(skill.GetText01()).GetDisplayText();
                return title;
            }

            //
            public string GetPanelParam()
            {
                SkillSheet3.SkillRecord skill = getPanelSkill();

                string param = new GuiText(skill.GetText02()).GetDisplayText();

                // Empty text returns without the @r prefix that non-empty text gets.
                if (param == string.Empty)
                {
                    return param;
                }

                // As in GetPanelTitle2, panelValue is filled in only when {0} is present.
                int find = param.IndexOf("{0}");
                if (find != -1)
                {
                    param = string.Format(param, panelValue);
                }

                return "@r" + param;
            }

        };

        //--------------------------
        public class ElementSheet
        {
            public bool enable;                     // シートを開放しているか
            public bool visible;                    // シートを表示中かどうか
            public int index;                       // シート番号
            public JobCardInfo jobCard;             // 所属するジョブカード
            public List<ElementPanel> panel_list;   // 所属するパネル

            //----------------------------------------
            public ElementSheet()
            {
                // panel_list starts empty. The auto-open methods treat position i in it as bit i
                // of the sheet's panel mask.
                this.panel_list = new List<ElementPanel>();
            }

            //
            public bool IsVisible()
            {
                return visible;
            }

            //
            public bool IsCompleteSheet()
            {
                // 全パネルを開放していたら
                if ((jobCard.elementSheet[index + 1] & 32768) != 0)
                {
                    // The panel mask for sheet index sits at elementSheet[index + 1], because
                    // entry 0 holds the sheet-open bits. 32768 is bit 15, the complete flag.
                    return true;
                }

                return false;
            }

            //
            public bool canAutoOpenPanel(bool ticket = false)
            {
                // The last panel in the list is never checked, so only positions 0 to Count-2
                // count. An empty list makes Count-1 negative, so the loop does not run and the
                // result is false. Panels whose mask bit is already set are skipped.
                for (int i = 0; i < this.panel_list.Count - 1; i++)
                {
                    // A null offset tests each panel alone against the full stock, and
                    // ignore_crtstal true fails any crystal panel. So true means at least one
                    // non-crystal panel is affordable by itself.
                    if ((jobCard.elementSheet[this.index + 1] & (1 << i)) == 0 && this.panel_list[i].canOpenPanel(null, true, ticket))
                    {
                        return true;
                    }
                }

                return false;
            }

            //
            public int[] getAutoOpenPanel(bool ticket = false)
            {
                List<int> auto = new List<int>();
                // One offset array is shared across the loop, so each accepted panel's cost is
                // reserved before the next panel is tested.
                int[] offset = new int[6];
                // Panels are taken greedily in index order; a panel that no longer fits is
                // skipped, while later ones may still fit. Example: ck0001 costs of 6, 6 and 3
                // against 10 stones. Panel 0 passes (offset 6), panel 1 fails (4 < 6), panel 2
                // passes (offset 9), giving [0, 2].
                for (int i = 0; i < this.panel_list.Count - 1; i++)
                {
                    // クリスタル除外
                    if ((jobCard.elementSheet[this.index + 1] & (1 << i)) == 0 && this.panel_list[i].isCrystalPanel() == false && this.panel_list[i].canOpenPanel(offset, false, ticket))
                    {
                        auto.Add(i);
                    }
                }

                // Holds positions within panel_list, not bit masks; the last panel is never
                // included.
                return auto.ToArray();
            }

        };

        //--------------------------
        public partial class JobCardInfo
        {
            public string card_name;
            public byte job_ability_level;
            public ushort job_ability_point;
            public ushort start_element_count;
            public ushort break_count;
            /// <summary>
            /// Holds four 3-bit sheet numbers, one per box at bits 4*box to 4*box+2, plus the box
            /// flags that getCurrentBox reads. 8 is bit 3 and 32768 is bit 15.
            /// </summary>
            public ushort currentSheet;
            public byte job_type;
            public byte add_job_type;
            public bool new_flag;
            public uint job_new;
            public uint count;
            public bool classChange;
            public bool classChangeNew;
            public bool jobMaster;
            public bool showEnable;
            public ulong decTime;
            /// <summary>
            /// Cached record for card_name, valid only while dsPackIndex matches the current data
            /// pack index. Read it through getJobCard.
            /// </summary>
            private RecordSheet9.Record dsCard;
            /// <summary>
            /// Set to -1 by Init. isEquipmentCard compares this value with the deck slots.
            /// </summary>
            public short local_index = -1;
            /// <summary>
            /// Entry 0 holds one open bit per sheet. Entries 1 to 16 each hold one sheet's panel
            /// bits, with bit 15 marking the sheet complete.
            /// </summary>
            public ushort[] elementSheet = new ushort[17];
            private int dsPackIndex = -1;
            /// <summary>
            /// Reused buffer that getSheetNames refills and returns on every call.
            /// </summary>
            private string[] sheet_name = new string[12];
            /// <summary>
            /// Reused 16 by 8 buffer that getPanelInfos refills and returns.
            /// </summary>
            private int[,] panels = new int[16, 8];

            public JobCardInfo()
            {
                for (int i = 0; i < 17; i++)
                {
                    this.elementSheet[i] = 0;
                }
            }


            //
            public void Init()
            {
                //
                this.card_name = null;
                this.local_index = -1;

                this.job_ability_level = 0;
                this.job_ability_point = 0;
                this.start_element_count = 0;
                this.break_count = 0;
                this.currentSheet = 0;
                this.job_type = 0;
                this.add_job_type = 0;
                this.new_flag = false;
                for (int i = 0; i < 17; i++)
                {
                    this.elementSheet[i] = 0;
                }
                this.job_new = 0;
                this.count = 0;

                this.classChange = false;
                this.classChangeNew = false;
                this.jobMaster = false;
                this.showEnable = false;

                this.decTime = 0;

                // Clearing the cache forces getJobCard to look the record up again under whatever
                // card_name is set next.
                dsPackIndex = -1;
                dsCard = null;
            }


            //
            public void CopyFrom(JobCardInfo from)
            {
                //
                this.card_name = from.card_name;
                this.local_index = from.local_index;

                this.job_ability_level = from.job_ability_level;
                this.job_ability_point = from.job_ability_point;
                this.start_element_count = from.start_element_count;
                this.break_count = from.break_count;
                this.currentSheet = from.currentSheet;
                this.job_type = from.job_type;
                this.add_job_type = from.add_job_type;
                this.new_flag = from.new_flag;
                for (int i = 0; i < 17; i++)
                {
                    // elementSheet is copied entry by entry, so each card keeps its own array and
                    // later changes to one do not reach the other.
                    this.elementSheet[i] = from.elementSheet[i];
                }
                this.job_new = from.job_new;
                this.count = from.count;

                this.classChange = from.classChange;
                this.classChangeNew = from.classChangeNew;
                this.jobMaster = from.jobMaster;
                this.showEnable = from.showEnable;

                this.decTime = from.decTime;

                dsPackIndex = from.dsPackIndex;
                // The cached record and its pack index are carried over, so the copy needs no new
                // lookup while the pack index holds. sheet_name and panels are not copied.
                dsCard = from.dsCard;
            }



            // 現在の山をゲッタ／セッタ
            public int getCurrentBox()
            {
                // ジョブカード

                if ((currentSheet & 8) != 0)
                {
                    // Flags are tested in the order 8, ITEM_INFO_MAX, WARE_HOUSE_CARD_INFO_MAX,
                    // 32768, and the first one set wins. With none set, the result is box 0.
                    return 0;
                }

                // アイテム

                if ((currentSheet & (ITEM_INFO_MAX)) != 0)
                {
                    return 1;
                }

                // 自宅

                if ((currentSheet & (WARE_HOUSE_CARD_INFO_MAX)) != 0)
                {
                    return 2;
                }

                // エレメント

                if ((currentSheet & 32768) != 0)
                {
                    return 3;
                }

                return 0;
            }

            //
            public void setCurrentBox(int index)
            {
                // 119 keeps bits 0 to 2 and 4 to 6, the sheet fields of boxes 0 and 1, and clears
                // every box flag before one is set. An index outside 0 to 3 leaves no flag set,
                // which getCurrentBox reads as box 0.
                currentSheet &= 119;
                if (index == 0)
                {
                    currentSheet |= 8;
                }
                else if (index == 1)
                {
                    currentSheet |= ITEM_INFO_MAX;
                }
                else if (index == 2)
                {
                    currentSheet |= WARE_HOUSE_CARD_INFO_MAX;
                }
                else if (index == 3)
                {
                    currentSheet |= 32768;
                }
            }

            // 現在の山にある該当部分
            public int getCurrentSheet(int box)
            {
                // Each box owns a 4-bit slot whose low 3 bits hold its sheet: box 2 shifts by 8
                // and reads bits 8 to 10, giving a value from 0 to 7.
                int ret = (((int)currentSheet >> (box * 4)) & 7);

                return ret;
            }

            //
            public void setCurrentSheet(int box, int current)
            {
                // current is not masked to 3 bits, so a value above 7 spills into the next bits:
                // box 0 with current 8 sets bit 3, the box-0 flag.
                current <<= (box * 4);

                if (box == 0)
                {
                    // Each mask clears only that box's 3-bit field: 65528 clears bits 0-2, 65423
                    // bits 4-6, 63743 bits 8-10 and 36863 bits 12-14. A box outside 0 to 3 clears
                    // nothing before the OR.
                    currentSheet &= 65528;
                }
                else if (box == 1)
                {
                    currentSheet &= 65423;
                }
                else if (box == 2)
                {
                    currentSheet &= 63743;
                }
                else if (box == 3)
                {
                    currentSheet &= 36863;
                }

                currentSheet |= (ushort)current;
            }

            //
            public bool isClassChangeCard()
            {
                return classChange;
            }

            //
            public bool isClassChangeCardNew()
            {
                return classChangeNew;
            }

            //
            public bool isJobMaster()
            {
                return jobMaster;
            }

            //
            public bool isEquipmentCard(int idxDeck = -1)
            {
                // idxDeck -1 scans decks 0 to _cardDeckMax-1, including the sub and party slots
                // when those features are enabled. A given idxDeck checks only that deck's main
                // slot.
                int deck_s = idxDeck == -1 ? 0 : idxDeck;
                int deck_e = idxDeck == -1 ? Instance._cardDeckMax : deck_s + 1;
                for (int i = deck_s; i < deck_e; i++)
                {
                    // カードデッキ優先
                    if (DbManager.Instance._mainCardDeck[(i)] == local_index)
                    {
                        return true;
                    }

                    // サブ
                    if (idxDeck == -1 && Api.IsEnableJobChange() && DbManager.Instance._mainCardDeck[(12 + i)] == local_index)
                    {
                        // The sub slot for deck i is entry 12 + i; party slots start at
                        // CARD_DECK_PARTY_SLOT.
                        return true;
                    }

                    if (idxDeck == -1 && Api.IsEnablePartyBattle() && DbManager.Instance._mainCardDeck[(CARD_DECK_PARTY_SLOT + i)] == local_index) // パーティ用専用スロット
                    {
                        return true;
                    }
                }

                return false;
            }

            /* DSパック対策 ジョブカード情報取得 */
            public RecordSheet9.Record getJobCard()
            {
                // The record is looked up again when nothing is cached or the pack index has
                // changed since the last lookup, so a pack switch is picked up on the next call.
                // Changing card_name alone does not refresh the cache; Init clears it.
                if (this.dsCard == null || this.dsPackIndex != Ixrelin.DataSheet.Api.GetDsPackIndex())
                {
                    dsPackIndex = Ixrelin.DataSheet.Api.GetDsPackIndex();
                    dsCard = Ixrelin.DataSheet.RecordSheet9.Find(this.card_name);
                }
                return this.dsCard;
            }

            //
            public Ixrelin.Party.Api.PARTY_ROLE_TYPE getJobRoleType()
            {
                return getJobRoleType(this.getJobCard());
            }

            //
            static public Ixrelin.Party.Api.PARTY_ROLE_TYPE getJobRoleType(Ixrelin.DataSheet.RecordSheet9.Record card)
            {
                // The class code is cast straight to the role enum. getJobSlotType adds 1 to the
                // same code, so class code 0 gives slot type 1.
                return (Ixrelin.Party.Api.PARTY_ROLE_TYPE)card.GetClassCode();
            }

            //
            public Ixrelin.Party.Api.PARTY_SLOT_TYPE getJobSlotType()
            {
                return getJobSlotType(this.getJobCard());
            }

            //
            static public Ixrelin.Party.Api.PARTY_SLOT_TYPE getJobSlotType(Ixrelin.DataSheet.RecordSheet9.Record card)
            {
                return (Ixrelin.Party.Api.PARTY_SLOT_TYPE)(card.GetClassCode() + 1);
            }


            //
            public uint CompleteSheetCount()
            {
                uint count = 0;

                // Counts entries 1 to STORY_FLAG_MAX whose bit 15 is set. The index stays inside
                // the 17-entry array only while STORY_FLAG_MAX is at most 16.
                for (int i = 0; i < STORY_FLAG_MAX; i++)
                {
                    if ((this.elementSheet[i + 1] & 32768) != 0)
                    {
                        count++;
                    }
                }

                return count;
            }


            //
            public Ixrelin.DataSheet.RecordSheet18.Record getAbility(int slot, string job_name)
            {
                // Only the empty string takes this branch, which passes no card to GetJobParam.
                // null or any other name passes this card instead.
                if (job_name == string.Empty)
                {
                    JobCardParameter param = Instance.GetJobParam(slot, null, job_name, 0);
                    if (param == null)
                    {
                        return null;
                    }
                    else
                    {
                        // Both branches turn the parameter's _job into a job record and then into
                        // its battle ability; a null parameter gives null.
                        return getBattleAbility(Ixrelin.DataSheet.RecordSheet9.Find(param._job));
                    }
                }
                else
                {
                    JobCardParameter param = Instance.GetJobParam(slot, this, job_name, 0);
                    if (param == null)
                    {
                        return null;
                    }
                    else
                    {
                        return getBattleAbility(Ixrelin.DataSheet.RecordSheet9.Find(param._job));
                    }
                }
            }

            /* DSパック対策 バトル基礎パラメータ取得 */
            private static Ixrelin.DataSheet.RecordSheet18.Record getBattleAbility(Ixrelin.DataSheet.RecordSheet9.Record card)
            {
                // A missing job record gives null rather than a lookup by skill name.
                if (card == null)
                {
                    return null;
                }
                else
                {
                    return Ixrelin.DataSheet.RecordSheet18.Find(card.GetSkillName());
                }
            }

            //
            public string[] getSheetNames()
            {
                Ixrelin.DataSheet.RecordSheet9.Record dsCard = this.getJobCard();

                // Entries 0 to 3 always come from the record. Entries 4 to 7 are filled only for
                // class-change cards and are empty otherwise. Entries 8 to 11 are always empty.
                this.sheet_name[0] = dsCard.GetCaption();
                this.sheet_name[1] = dsCard.GetHint();
                this.sheet_name[2] = dsCard.GetCategory();
                this.sheet_name[3] = dsCard.GetSource();
                if (classChange)
                {
                    this.sheet_name[4] = dsCard.GetAuthor();
                    this.sheet_name[5] = dsCard.GetComment();
                    this.sheet_name[6] = dsCard.GetLocale();
                    this.sheet_name[7] = dsCard.GetCredits();
                }
                else
                {
                    this.sheet_name[4] = string.Empty;
                    this.sheet_name[5] = string.Empty;
                    this.sheet_name[6] = string.Empty;
                    this.sheet_name[7] = string.Empty;
                }

                this.sheet_name[8] = string.Empty;
                this.sheet_name[9] = string.Empty;
                this.sheet_name[10] = string.Empty;
                this.sheet_name[11] = string.Empty;

                // The same array is returned each time, so a caller that keeps it sees it
                // overwritten by the next call.
                return this.sheet_name;
            }

            //
            public int[,] getPanelInfos(Ixrelin.DataSheet.ConfigSheet3.SheetRecord dedeck)
            {
                // Row r takes six cells starting at cell 5 + 6r, typed short, short, byte, int,
                // byte, int: row 2 reads cells 17 to 22 and row 15 reads cells 95 to 100. Columns
                // 6 and 7 of every row are set to 0.
                this.panels[0, 0] = dedeck.GetShortCell5();
                this.panels[0, 1] = dedeck.GetShortCell6();
                this.panels[0, 2] = dedeck.GetByteCell7();
                this.panels[0, 3] = dedeck.GetIntCell8();
                this.panels[0, 4] = dedeck.GetByteCell9();
                this.panels[0, 5] = dedeck.GetIntCell10();
                this.panels[0, 6] = 0;
                this.panels[0, 7] = 0;

                this.panels[1, 0] = dedeck.GetShortCell11();
                this.panels[1, 1] = dedeck.GetShortCell12();
                this.panels[1, 2] = dedeck.GetByteCell13();
                this.panels[1, 3] = dedeck.GetIntCell14();
                this.panels[1, 4] = dedeck.GetByteCell15();
                this.panels[1, 5] = dedeck.GetIntCell16();
                this.panels[1, 6] = 0;
                this.panels[1, 7] = 0;

                this.panels[2, 0] = dedeck.GetShortCell17();
                this.panels[2, 1] = dedeck.GetShortCell18();
                this.panels[2, 2] = dedeck.GetByteCell19();
                this.panels[2, 3] = dedeck.GetIntCell20();
                this.panels[2, 4] = dedeck.GetByteCell21();
                this.panels[2, 5] = dedeck.GetIntCell22();
                this.panels[2, 6] = 0;
                this.panels[2, 7] = 0;

                this.panels[3, 0] = dedeck.GetShortCell23();
                this.panels[3, 1] = dedeck.GetShortCell24();
                this.panels[3, 2] = dedeck.GetByteCell25();
                this.panels[3, 3] = dedeck.GetIntCell26();
                this.panels[3, 4] = dedeck.GetByteCell27();
                this.panels[3, 5] = dedeck.GetIntCell28();
                this.panels[3, 6] = 0;
                this.panels[3, 7] = 0;

                this.panels[4, 0] = dedeck.GetShortCell29();
                this.panels[4, 1] = dedeck.GetShortCell30();
                this.panels[4, 2] = dedeck.GetByteCell31();
                this.panels[4, 3] = dedeck.GetIntCell32();
                this.panels[4, 4] = dedeck.GetByteCell33();
                this.panels[4, 5] = dedeck.GetIntCell34();
                this.panels[4, 6] = 0;
                this.panels[4, 7] = 0;

                this.panels[5, 0] = dedeck.GetShortCell35();
                this.panels[5, 1] = dedeck.GetShortCell36();
                this.panels[5, 2] = dedeck.GetByteCell37();
                this.panels[5, 3] = dedeck.GetIntCell38();
                this.panels[5, 4] = dedeck.GetByteCell39();
                this.panels[5, 5] = dedeck.GetIntCell40();
                this.panels[5, 6] = 0;
                this.panels[5, 7] = 0;

                this.panels[6, 0] = dedeck.GetShortCell41();
                this.panels[6, 1] = dedeck.GetShortCell42();
                this.panels[6, 2] = dedeck.GetByteCell43();
                this.panels[6, 3] = dedeck.GetIntCell44();
                this.panels[6, 4] = dedeck.GetByteCell45();
                this.panels[6, 5] = dedeck.GetIntCell46();
                this.panels[6, 6] = 0;
                this.panels[6, 7] = 0;

                this.panels[7, 0] = dedeck.GetShortCell47();
                this.panels[7, 1] = dedeck.GetShortCell48();
                this.panels[7, 2] = dedeck.GetByteCell49();
                this.panels[7, 3] = dedeck.GetIntCell50();
                this.panels[7, 4] = dedeck.GetByteCell51();
                this.panels[7, 5] = dedeck.GetIntCell52();
                this.panels[7, 6] = 0;
                this.panels[7, 7] = 0;

                this.panels[8, 0] = dedeck.GetShortCell53();
                this.panels[8, 1] = dedeck.GetShortCell54();
                this.panels[8, 2] = dedeck.GetByteCell55();
                this.panels[8, 3] = dedeck.GetIntCell56();
                this.panels[8, 4] = dedeck.GetByteCell57();
                this.panels[8, 5] = dedeck.GetIntCell58();
                this.panels[8, 6] = 0;
                this.panels[8, 7] = 0;

                this.panels[9, 0] = dedeck.GetShortCell59();
                this.panels[9, 1] = dedeck.GetShortCell60();
                this.panels[9, 2] = dedeck.GetByteCell61();
                this.panels[9, 3] = dedeck.GetIntCell62();
                this.panels[9, 4] = dedeck.GetByteCell63();
                this.panels[9, 5] = dedeck.GetIntCell64();
                this.panels[9, 6] = 0;
                this.panels[9, 7] = 0;

                this.panels[10, 0] = dedeck.GetShortCell65();
                this.panels[10, 1] = dedeck.GetShortCell66();
                this.panels[10, 2] = dedeck.GetByteCell67();
                this.panels[10, 3] = dedeck.GetIntCell68();
                this.panels[10, 4] = dedeck.GetByteCell69();
                this.panels[10, 5] = dedeck.GetIntCell70();
                this.panels[10, 6] = 0;
                this.panels[10, 7] = 0;

                this.panels[11, 0] = dedeck.GetShortCell71();
                this.panels[11, 1] = dedeck.GetShortCell72();
                this.panels[11, 2] = dedeck.GetByteCell73();
                this.panels[11, 3] = dedeck.GetIntCell74();
                this.panels[11, 4] = dedeck.GetByteCell75();
                this.panels[11, 5] = dedeck.GetIntCell76();
                this.panels[11, 6] = 0;
                this.panels[11, 7] = 0;

                this.panels[12, 0] = dedeck.GetShortCell77();
                this.panels[12, 1] = dedeck.GetShortCell78();
                this.panels[12, 2] = dedeck.GetByteCell79();
                this.panels[12, 3] = dedeck.GetIntCell80();
                this.panels[12, 4] = dedeck.GetByteCell81();
                this.panels[12, 5] = dedeck.GetIntCell82();
                this.panels[12, 6] = 0;
                this.panels[12, 7] = 0;

                this.panels[13, 0] = dedeck.GetShortCell83();
                this.panels[13, 1] = dedeck.GetShortCell84();
                this.panels[13, 2] = dedeck.GetByteCell85();
                this.panels[13, 3] = dedeck.GetIntCell86();
                this.panels[13, 4] = dedeck.GetByteCell87();
                this.panels[13, 5] = dedeck.GetIntCell88();
                this.panels[13, 6] = 0;
                this.panels[13, 7] = 0;

                this.panels[14, 0] = dedeck.GetShortCell89();
                this.panels[14, 1] = dedeck.GetShortCell90();
                this.panels[14, 2] = dedeck.GetByteCell91();
                this.panels[14, 3] = dedeck.GetIntCell92();
                this.panels[14, 4] = dedeck.GetByteCell93();
                this.panels[14, 5] = dedeck.GetIntCell94();
                this.panels[14, 6] = 0;
                this.panels[14, 7] = 0;

                this.panels[15, 0] = dedeck.GetShortCell95();
                this.panels[15, 1] = dedeck.GetShortCell96();
                this.panels[15, 2] = dedeck.GetByteCell97();
                this.panels[15, 3] = dedeck.GetIntCell98();
                this.panels[15, 4] = dedeck.GetByteCell99();
                this.panels[15, 5] = dedeck.GetIntCell100();
                this.panels[15, 6] = 0;
                this.panels[15, 7] = 0;

                // Returns the shared buffer, refilled in full on every call.
                return this.panels;
            }


        };
    }


}
