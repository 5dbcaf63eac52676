/*
 * Works out field-menu display data from data sheets and refreshes player displays. For an action,
 * it finds the boss icon type, pop effect, sound name and RGB tint sets by following sheet lookups
 * from the action to an icon entry, then to its tags, then to each tag's template entry. For a
 * gadget, it picks a treasure-chest sprite from the items its rewards give at the player's target
 * level. GetRewardSpriteName fills the shared static s_arrivalRewards buffer before reading it, so
 * each call overwrites what the previous one left there. RefreshStamina reads held snapshot fields
 * instead of live database values while _holdPlayerStatus is set.
 */
using Ixrelin.DataSheet;
using Ixrelin.Db;
using Ixrelin.Effect.Constants;
using System.Collections.Generic;
using System;
using UnityEngine;

public partial class GuiFieldMenu : GuiProduct
{
    /// <summary>バトルアイコンの情報を取得</summary>
    private static void GetBossIconInfo(string actionName, out BossIconType bossIconType, out MenuEffectResident effectResourceName, out List<List<Color>> colors, out string seName)
    {
        // Every out parameter gets a neutral value before any lookup, so all outputs are assigned
        // even when no tag qualifies. In that case colors stays null rather than an empty list,
        // and callers have to handle that.
        bossIconType = BossIconType.None;
        effectResourceName = MenuEffectResident.none;
        colors = null;
        seName = string.Empty;

        // The action name selects a record, that record's icon key selects a level-sheet entry,
        // and that entry's tags name the template entries that decide styling.
        var paDBEntry = RecordSheet15.Find(actionName);
        var listDBEntry = LevelSheet.Find(paDBEntry.GetIcon());
        // Every qualifying tag runs the styling branch again. The current effect, icon type and
        // sound are passed by ref to copyNotNone together with their none value, so how several
        // tags combine into one result is decided there.
        for (int i = 0; i < listDBEntry.CountTags(); ++i)
        {
            var enemyTemplateActionData = listDBEntry.GetTag(i);
            // Empty tag slots are skipped and add nothing to the outputs.
            if (!string.IsNullOrEmpty(enemyTemplateActionData))
            {
                var eteDBEntry = ConfigSheet2.Find(enemyTemplateActionData);
                // A template entry without an asset path adds no icon type, effect, sound or
                // colour set.
                if (!string.IsNullOrEmpty(eteDBEntry.GetAssetPath()))
                {
                    // The three arrays hold the red, green and blue channels of up to four
                    // colours, as the Color construction below shows. New int arrays start at
                    // zero, so any slot a branch leaves unset becomes black (0,0,0).
                    var element = new int[4];
                    var g = new int[4];
                    var b = new int[4];

                    // The icon kind is checked before any element flag. Kinds 1 to 9 pick a fixed
                    // style. The element flags are read only for kind 7 and for kinds outside 1 to
                    // 9.
                    if (eteDBEntry.GetIconKind() == 1) // ボスりん
                    {
                        copyNotNone(ref effectResourceName, MenuEffectResident.m_enemy_pop_006, MenuEffectResident.none);
                        // Kinds 1 to 3 and 8 give NormalSaboten, and kinds 4 to 6 and 9 give
                        // BigSaboten. Each big variant reads the same resident colour keys as its
                        // normal counterpart. The effects also match, except that kind 9 uses
                        // m_enemy_pop_008 where kind 8 uses m_enemy_pop_006.
                        copyNotNone(ref bossIconType, BossIconType.NormalSaboten, BossIconType.None);
                        copyNotNone(ref seName, "system_se_boss_appear", string.Empty);
                        element[0] = Ixrelin.Field.Api.GetResidentInteger("SabotenIconR", 0);
                        g[0] = Ixrelin.Field.Api.GetResidentInteger("SabotenIconG", 255);
                        b[0] = Ixrelin.Field.Api.GetResidentInteger("SabotenIconB", 100);
                    }
                    else if (eteDBEntry.GetIconKind() == 2) // 白リボン
                    {
                        copyNotNone(ref effectResourceName, MenuEffectResident.m_enemy_pop_007, MenuEffectResident.none);
                        copyNotNone(ref bossIconType, BossIconType.NormalSaboten, BossIconType.None);
                        copyNotNone(ref seName, "system_se_boss_appear", string.Empty);
                        element[0] = Ixrelin.Field.Api.GetResidentInteger("SilverSabotenIconR", 220);
                        g[0] = Ixrelin.Field.Api.GetResidentInteger("SilverSabotenIconG", 220);
                        b[0] = Ixrelin.Field.Api.GetResidentInteger("SilverSabotenIconB", 220);
                    }
                    else if (eteDBEntry.GetIconKind() == 3) // 黄色リボン
                    {
                        copyNotNone(ref effectResourceName, MenuEffectResident.m_enemy_pop_008, MenuEffectResident.none);
                        copyNotNone(ref bossIconType, BossIconType.NormalSaboten, BossIconType.None);
                        copyNotNone(ref seName, "system_se_boss_appear", string.Empty);
                        element[0] = Ixrelin.Field.Api.GetResidentInteger("GoldSabotenIconR", 255);
                        g[0] = Ixrelin.Field.Api.GetResidentInteger("GoldSabotenIconG", 255);
                        b[0] = Ixrelin.Field.Api.GetResidentInteger("GoldSabotenIconB", 0);
                    }
                    else if (eteDBEntry.GetIconKind() == 4) // ビッグボスりん
                    {
                        copyNotNone(ref effectResourceName, MenuEffectResident.m_enemy_pop_006, MenuEffectResident.none);
                        copyNotNone(ref bossIconType, BossIconType.BigSaboten, BossIconType.None);
                        copyNotNone(ref seName, "system_se_boss_appear", string.Empty);
                        element[0] = Ixrelin.Field.Api.GetResidentInteger("SabotenIconR", 0);
                        g[0] = Ixrelin.Field.Api.GetResidentInteger("SabotenIconG", 255);
                        b[0] = Ixrelin.Field.Api.GetResidentInteger("SabotenIconB", 100);
                    }
                    else if (eteDBEntry.GetIconKind() == 5) // ビッグ白リボン
                    {
                        copyNotNone(ref effectResourceName, MenuEffectResident.m_enemy_pop_007, MenuEffectResident.none);
                        copyNotNone(ref bossIconType, BossIconType.BigSaboten, BossIconType.None);
                        copyNotNone(ref seName, "system_se_boss_appear", string.Empty);
                        element[0] = Ixrelin.Field.Api.GetResidentInteger("SilverSabotenIconR", 220);
                        g[0] = Ixrelin.Field.Api.GetResidentInteger("SilverSabotenIconG", 220);
                        b[0] = Ixrelin.Field.Api.GetResidentInteger("SilverSabotenIconB", 220);
                    }
                    else if (eteDBEntry.GetIconKind() == 6) // ビッグ黄色リボン
                    {
                        copyNotNone(ref effectResourceName, MenuEffectResident.m_enemy_pop_008, MenuEffectResident.none);
                        copyNotNone(ref bossIconType, BossIconType.BigSaboten, BossIconType.None);
                        copyNotNone(ref seName, "system_se_boss_appear", string.Empty);
                        element[0] = Ixrelin.Field.Api.GetResidentInteger("GoldSabotenIconR", 255);
                        g[0] = Ixrelin.Field.Api.GetResidentInteger("GoldSabotenIconG", 255);
                        b[0] = Ixrelin.Field.Api.GetResidentInteger("GoldSabotenIconB", 0);
                    }
                    else if (eteDBEntry.GetIconKind() == 7) // カオスレギオン
                    {
                        // Kind 7 is the only branch that fills all four colour slots, and it uses
                        // its own effect and sound name instead of the shared boss-appear sound.
                        copyNotNone(ref effectResourceName, MenuEffectResident.m_chaos_001, MenuEffectResident.none);
                        copyNotNone(ref bossIconType, BossIconType.ChaosBoss, BossIconType.None);
                        copyNotNone(ref seName, "system_se_chaos_pop", string.Empty);
                        // Elements are tested in the order fire, water, wind, soil, light, dark,
                        // and only bit 0 of each value counts. The first set bit wins. If none is
                        // set, all four slots stay black.
                        if ((eteDBEntry.GetFireElement() & 1) != 0) // 火属性
                        {
                            // Slot indexes 0 to 3 line up with the LeftTop, RightTop, LeftBottom
                            // and RightBottom key prefixes. The same layout is used for every
                            // element.
                            element[0] = Ixrelin.Field.Api.GetResidentInteger("ChaosLeftTopIconElementFireR", 255);
                            g[0] = Ixrelin.Field.Api.GetResidentInteger("ChaosLeftTopIconElementFireG", 255);
                            b[0] = Ixrelin.Field.Api.GetResidentInteger("ChaosLeftTopIconElementFireB", 255);
                            element[1] = Ixrelin.Field.Api.GetResidentInteger("ChaosRightTopIconElementFireR", 255);
                            g[1] = Ixrelin.Field.Api.GetResidentInteger("ChaosRightTopIconElementFireG", 255);
                            b[1] = Ixrelin.Field.Api.GetResidentInteger("ChaosRightTopIconElementFireB", 255);
                            element[2] = Ixrelin.Field.Api.GetResidentInteger("ChaosLeftBottomIconElementFireR", 255);
                            g[2] = Ixrelin.Field.Api.GetResidentInteger("ChaosLeftBottomIconElementFireG", 255);
                            b[2] = Ixrelin.Field.Api.GetResidentInteger("ChaosLeftBottomIconElementFireB", 255);
                            element[3] = Ixrelin.Field.Api.GetResidentInteger("ChaosRightBottomIconElementFireR", 255);
                            g[3] = Ixrelin.Field.Api.GetResidentInteger("ChaosRightBottomIconElementFireG", 255);
                            b[3] = Ixrelin.Field.Api.GetResidentInteger("ChaosRightBottomIconElementFireB", 255);
                        }
                        else if ((eteDBEntry.GetWaterElement() & 1) != 0) // 水属性
                        {
                            element[0] = Ixrelin.Field.Api.GetResidentInteger("ChaosLeftTopIconElementWaterR", 255);
                            g[0] = Ixrelin.Field.Api.GetResidentInteger("ChaosLeftTopIconElementWaterG", 255);
                            b[0] = Ixrelin.Field.Api.GetResidentInteger("ChaosLeftTopIconElementWaterB", 255);
                            element[1] = Ixrelin.Field.Api.GetResidentInteger("ChaosRightTopIconElementWaterR", 255);
                            g[1] = Ixrelin.Field.Api.GetResidentInteger("ChaosRightTopIconElementWaterG", 255);
                            b[1] = Ixrelin.Field.Api.GetResidentInteger("ChaosRightTopIconElementWaterB", 255);
                            element[2] = Ixrelin.Field.Api.GetResidentInteger("ChaosLeftBottomIconElementWaterR", 255);
                            g[2] = Ixrelin.Field.Api.GetResidentInteger("ChaosLeftBottomIconElementWaterG", 255);
                            b[2] = Ixrelin.Field.Api.GetResidentInteger("ChaosLeftBottomIconElementWaterB", 255);
                            element[3] = Ixrelin.Field.Api.GetResidentInteger("ChaosRightBottomIconElementWaterR", 255);
                            g[3] = Ixrelin.Field.Api.GetResidentInteger("ChaosRightBottomIconElementWaterG", 255);
                            b[3] = Ixrelin.Field.Api.GetResidentInteger("ChaosRightBottomIconElementWaterB", 255);
                        }
                        else if ((eteDBEntry.GetWindElement() & 1) != 0) // 風属性
                        {
                            element[0] = Ixrelin.Field.Api.GetResidentInteger("ChaosLeftTopIconElementWindR", 255);
                            g[0] = Ixrelin.Field.Api.GetResidentInteger("ChaosLeftTopIconElementWindG", 255);
                            b[0] = Ixrelin.Field.Api.GetResidentInteger("ChaosLeftTopIconElementWindB", 255);
                            element[1] = Ixrelin.Field.Api.GetResidentInteger("ChaosRightTopIconElementWindR", 255);
                            g[1] = Ixrelin.Field.Api.GetResidentInteger("ChaosRightTopIconElementWindG", 255);
                            b[1] = Ixrelin.Field.Api.GetResidentInteger("ChaosRightTopIconElementWindB", 255);
                            element[2] = Ixrelin.Field.Api.GetResidentInteger("ChaosLeftBottomIconElementWindR", 255);
                            g[2] = Ixrelin.Field.Api.GetResidentInteger("ChaosLeftBottomIconElementWindG", 255);
                            b[2] = Ixrelin.Field.Api.GetResidentInteger("ChaosLeftBottomIconElementWindB", 255);
                            element[3] = Ixrelin.Field.Api.GetResidentInteger("ChaosRightBottomIconElementWindR", 255);
                            g[3] = Ixrelin.Field.Api.GetResidentInteger("ChaosRightBottomIconElementWindG", 255);
                            b[3] = Ixrelin.Field.Api.GetResidentInteger("ChaosRightBottomIconElementWindB", 255);
                        }
                        else if ((eteDBEntry.GetSoilElement() & 1) != 0) // 土属性
                        {
                            element[0] = Ixrelin.Field.Api.GetResidentInteger("ChaosLeftTopIconElementSoilR", 255);
                            g[0] = Ixrelin.Field.Api.GetResidentInteger("ChaosLeftTopIconElementSoilG", 255);
                            b[0] = Ixrelin.Field.Api.GetResidentInteger("ChaosLeftTopIconElementSoilB", 255);
                            element[1] = Ixrelin.Field.Api.GetResidentInteger("ChaosRightTopIconElementSoilR", 255);
                            g[1] = Ixrelin.Field.Api.GetResidentInteger("ChaosRightTopIconElementSoilG", 255);
                            b[1] = Ixrelin.Field.Api.GetResidentInteger("ChaosRightTopIconElementSoilB", 255);
                            element[2] = Ixrelin.Field.Api.GetResidentInteger("ChaosLeftBottomIconElementSoilR", 255);
                            g[2] = Ixrelin.Field.Api.GetResidentInteger("ChaosLeftBottomIconElementSoilG", 255);
                            b[2] = Ixrelin.Field.Api.GetResidentInteger("ChaosLeftBottomIconElementSoilB", 255);
                            element[3] = Ixrelin.Field.Api.GetResidentInteger("ChaosRightBottomIconElementSoilR", 255);
                            g[3] = Ixrelin.Field.Api.GetResidentInteger("ChaosRightBottomIconElementSoilG", 255);
                            b[3] = Ixrelin.Field.Api.GetResidentInteger("ChaosRightBottomIconElementSoilB", 255);
                        }
                        else if ((eteDBEntry.GetLightElement() & 1) != 0) // 光属性
                        {
                            element[0] = Ixrelin.Field.Api.GetResidentInteger("ChaosLeftTopIconElementLightR", 255);
                            g[0] = Ixrelin.Field.Api.GetResidentInteger("ChaosLeftTopIconElementLightG", 255);
                            b[0] = Ixrelin.Field.Api.GetResidentInteger("ChaosLeftTopIconElementLightB", 255);
                            element[1] = Ixrelin.Field.Api.GetResidentInteger("ChaosRightTopIconElementLightR", 255);
                            g[1] = Ixrelin.Field.Api.GetResidentInteger("ChaosRightTopIconElementLightG", 255);
                            b[1] = Ixrelin.Field.Api.GetResidentInteger("ChaosRightTopIconElementLightB", 255);
                            element[2] = Ixrelin.Field.Api.GetResidentInteger("ChaosLeftBottomIconElementLightR", 255);
                            g[2] = Ixrelin.Field.Api.GetResidentInteger("ChaosLeftBottomIconElementLightG", 255);
                            b[2] = Ixrelin.Field.Api.GetResidentInteger("ChaosLeftBottomIconElementLightB", 255);
                            element[3] = Ixrelin.Field.Api.GetResidentInteger("ChaosRightBottomIconElementLightR", 255);
                            g[3] = Ixrelin.Field.Api.GetResidentInteger("ChaosRightBottomIconElementLightG", 255);
                            b[3] = Ixrelin.Field.Api.GetResidentInteger("ChaosRightBottomIconElementLightB", 255);
                        }
                        else if ((eteDBEntry.GetDarkElement() & 1) != 0) // 闇属性
                        {
                            element[0] = Ixrelin.Field.Api.GetResidentInteger("ChaosLeftTopIconElementDarkR", 255);
                            g[0] = Ixrelin.Field.Api.GetResidentInteger("ChaosLeftTopIconElementDarkG", 255);
                            b[0] = Ixrelin.Field.Api.GetResidentInteger("ChaosLeftTopIconElementDarkB", 255);
                            element[1] = Ixrelin.Field.Api.GetResidentInteger("ChaosRightTopIconElementDarkR", 255);
                            g[1] = Ixrelin.Field.Api.GetResidentInteger("ChaosRightTopIconElementDarkG", 255);
                            b[1] = Ixrelin.Field.Api.GetResidentInteger("ChaosRightTopIconElementDarkB", 255);
                            element[2] = Ixrelin.Field.Api.GetResidentInteger("ChaosLeftBottomIconElementDarkR", 255);
                            g[2] = Ixrelin.Field.Api.GetResidentInteger("ChaosLeftBottomIconElementDarkG", 255);
                            b[2] = Ixrelin.Field.Api.GetResidentInteger("ChaosLeftBottomIconElementDarkB", 255);
                            element[3] = Ixrelin.Field.Api.GetResidentInteger("ChaosRightBottomIconElementDarkR", 255);
                            g[3] = Ixrelin.Field.Api.GetResidentInteger("ChaosRightBottomIconElementDarkG", 255);
                            b[3] = Ixrelin.Field.Api.GetResidentInteger("ChaosRightBottomIconElementDarkB", 255);
                        }
                    }
                    else if (eteDBEntry.GetIconKind() == 8) // 青リボン
                    {
                        copyNotNone(ref effectResourceName, MenuEffectResident.m_enemy_pop_006, MenuEffectResident.none);
                        copyNotNone(ref bossIconType, BossIconType.NormalSaboten, BossIconType.None);
                        copyNotNone(ref seName, "system_se_boss_appear", string.Empty);
                        // Kind 8 fills only slot 0, like kinds 1 to 6, so slots 1 to 3 of its
                        // colour set stay black.
                        element[0] = Ixrelin.Field.Api.GetResidentInteger("BlueSabotenIconR", 0);
                        g[0] = Ixrelin.Field.Api.GetResidentInteger("BlueSabotenIconG", 230);
                        b[0] = Ixrelin.Field.Api.GetResidentInteger("BlueSabotenIconB", 255);
                    }
                    else if (eteDBEntry.GetIconKind() == 9) // ビッグ青リボン
                    {
                        copyNotNone(ref effectResourceName, MenuEffectResident.m_enemy_pop_008, MenuEffectResident.none);
                        copyNotNone(ref bossIconType, BossIconType.BigSaboten, BossIconType.None);
                        copyNotNone(ref seName, "system_se_boss_appear", string.Empty);
                        element[0] = Ixrelin.Field.Api.GetResidentInteger("BlueSabotenIconR", 0);
                        g[0] = Ixrelin.Field.Api.GetResidentInteger("BlueSabotenIconG", 230);
                        b[0] = Ixrelin.Field.Api.GetResidentInteger("BlueSabotenIconB", 255);
                    }
                    else if ((eteDBEntry.GetFireElement() & 1) != 0) // 火属性
                    {
                        copyNotNone(ref effectResourceName, MenuEffectResident.m_enemy_pop_000, MenuEffectResident.none);
                        copyNotNone(ref bossIconType, BossIconType.NormalBoss, BossIconType.None);
                        copyNotNone(ref seName, "system_se_boss_appear", string.Empty);
                        element[0] = Ixrelin.Field.Api.GetResidentInteger("BossIconElementFireR", 255);
                        g[0] = Ixrelin.Field.Api.GetResidentInteger("BossIconElementFireG", 100);
                        b[0] = Ixrelin.Field.Api.GetResidentInteger("BossIconElementFireB", 100);
                    }
                    else if ((eteDBEntry.GetWaterElement() & 1) != 0) // 水属性
                    {
                        copyNotNone(ref effectResourceName, MenuEffectResident.m_enemy_pop_001, MenuEffectResident.none);
                        copyNotNone(ref bossIconType, BossIconType.NormalBoss, BossIconType.None);
                        copyNotNone(ref seName, "system_se_boss_appear", string.Empty);
                        element[0] = Ixrelin.Field.Api.GetResidentInteger("BossIconElementWaterR", 50);
                        g[0] = Ixrelin.Field.Api.GetResidentInteger("BossIconElementWaterG", 200);
                        b[0] = Ixrelin.Field.Api.GetResidentInteger("BossIconElementWaterB", 255);
                    }
                    else if ((eteDBEntry.GetWindElement() & 1) != 0) // 風属性
                    {
                        copyNotNone(ref effectResourceName, MenuEffectResident.m_enemy_pop_002, MenuEffectResident.none);
                        copyNotNone(ref bossIconType, BossIconType.NormalBoss, BossIconType.None);
                        copyNotNone(ref seName, "system_se_boss_appear", string.Empty);
                        element[0] = Ixrelin.Field.Api.GetResidentInteger("BossIconElementWindR", 0);
                        g[0] = Ixrelin.Field.Api.GetResidentInteger("BossIconElementWindG", 255);
                        b[0] = Ixrelin.Field.Api.GetResidentInteger("BossIconElementWindB", 100);
                    }
                    else if ((eteDBEntry.GetSoilElement() & 1) != 0) // 土属性
                    {
                        copyNotNone(ref effectResourceName, MenuEffectResident.m_enemy_pop_003, MenuEffectResident.none);
                        copyNotNone(ref bossIconType, BossIconType.NormalBoss, BossIconType.None);
                        copyNotNone(ref seName, "system_se_boss_appear", string.Empty);
                        element[0] = Ixrelin.Field.Api.GetResidentInteger("BossIconElementSoilR", 255);
                        g[0] = Ixrelin.Field.Api.GetResidentInteger("BossIconElementSoilG", 190);
                        b[0] = Ixrelin.Field.Api.GetResidentInteger("BossIconElementSoilB", 0);
                    }
                    else if ((eteDBEntry.GetLightElement() & 1) != 0) // 光属性
                    {
                        copyNotNone(ref effectResourceName, MenuEffectResident.m_enemy_pop_004, MenuEffectResident.none);
                        copyNotNone(ref bossIconType, BossIconType.NormalBoss, BossIconType.None);
                        copyNotNone(ref seName, "system_se_boss_appear", string.Empty);
                        element[0] = Ixrelin.Field.Api.GetResidentInteger("BossIconElementLightR", 255);
                        g[0] = Ixrelin.Field.Api.GetResidentInteger("BossIconElementLightG", 255);
                        b[0] = Ixrelin.Field.Api.GetResidentInteger("BossIconElementLightB", 130);
                    }
                    else if ((eteDBEntry.GetDarkElement() & 1) != 0) // 闇属性
                    {
                        copyNotNone(ref effectResourceName, MenuEffectResident.m_enemy_pop_005, MenuEffectResident.none);
                        copyNotNone(ref bossIconType, BossIconType.NormalBoss, BossIconType.None);
                        copyNotNone(ref seName, "system_se_boss_appear", string.Empty);
                        element[0] = Ixrelin.Field.Api.GetResidentInteger("BossIconElementDarkR", 210);
                        g[0] = Ixrelin.Field.Api.GetResidentInteger("BossIconElementDarkG", 120);
                        b[0] = Ixrelin.Field.Api.GetResidentInteger("BossIconElementDarkB", 255);
                    }
                    else // 無属性
                    {
                        // This runs when no element has bit 0 set. It uses m_enemy_pop_009 and a
                        // grey tint taken from the BossIconElementNone keys.
                        copyNotNone(ref effectResourceName, MenuEffectResident.m_enemy_pop_009, MenuEffectResident.none);
                        copyNotNone(ref bossIconType, BossIconType.NormalBoss, BossIconType.None);
                        copyNotNone(ref seName, "system_se_boss_appear", string.Empty);
                        element[0] = Ixrelin.Field.Api.GetResidentInteger("BossIconElementNoneR", 190);
                        g[0] = Ixrelin.Field.Api.GetResidentInteger("BossIconElementNoneG", 190);
                        b[0] = Ixrelin.Field.Api.GetResidentInteger("BossIconElementNoneB", 190);
                    }

                    // Each channel is divided by 255 to get Unity's 0 to 1 range. For example, the
                    // fire entry's literals (255,100,100) give roughly (1.0, 0.392, 0.392). The
                    // list always has exactly four colours, including the black unused slots.
                    var elementColors = new List<Color>();
                    for (int j = 0; j < 4; j++)
                    {
                        elementColors.Add(new Color(element[j] / 255.0f, g[j] / 255.0f, b[j] / 255.0f));
                    }

                    // The list is created only when a qualifying tag reaches this point. A null
                    // result therefore means that no template entry had an asset path.
                    if (colors == null)
                    {
                        colors = new List<List<Color>>();
                    }
                    // Despite its name, this flag stays true only while no stored set has matched.
                    // When a stored set equals the new one in all four colours, the flag turns
                    // false and the search stops. This keeps only distinct colour sets, so two
                    // tags that both resolve to the fire boss tint add a single entry.
                    bool isSame = true;
                    for (int k = 0; k < colors.Count; k++)
                    {
                        bool isSameInner = true;
                        // The comparison covers all four positions, so two sets that differ only
                        // in an unused black slot still count as different.
                        for (int j = 0; j < elementColors.Count; j++)
                        {
                            if (colors[k][j] != elementColors[j])
                            {
                                isSameInner = false;
                                break;
                            }
                        }
                        // isSameInner is still true only when every position matched the stored
                        // set, which is the duplicate case.
                        if (isSameInner != false)
                        {
                            isSame = false;
                            break;
                        }
                    }
                    if (isSame != false)
                    {
                        colors.Add(elementColors);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Converts one bound of a reward level range into a number. start and step come from the
    /// entry's rank and weight. For example, with start 10 and step 2, "max" gives 2 × 128 + 10 =
    /// 266, "min" gives 11, and "37.9" gives 37.
    /// </summary>
    private static int _GetLevelReward(string level, int start, int step)
    {
        // The -1 is always replaced, because every branch below assigns retInt.
        int retInt = -1;

        // "max" and "min" use the same formulas as the clamp range in GetRewardSpriteName, so the
        // range keywords agree with the clamped level.
        if (level == "max")
        {
            retInt = (step * 128) + start;
        }
        else if (level == "min")
        {
            retInt = start + 1;
        }
        else
        {
            // float.Parse uses the current culture and throws FormatException on text that is not
            // a number. The int cast truncates toward zero, so "12.7" becomes 12.
            retInt = (int)float.Parse(level);
        }

        return retInt;
    }


    /// <summary>
    /// Gathers the items that each reward slot gives at the gadget's target level, then maps the
    /// highest-priority match to a chest sprite name. It returns an empty string when no slot gives
    /// an item or no rule matches.
    /// </summary>
    public static string GetRewardSpriteName(string gadget)
    {
        // 宝箱の見た目の優先
        // １．ビッグパック　ｅ＊＊＊
        // ２．ギルチケット　Ｃｒｙｓｔａｌ
        // ３．ラッキーコイン　２
        // ４．ギアヘッドボックス　１
        // ５．ギルパック　０
        string name = string.Empty;

        var wansaDBEntry = RecordSheet10.Find(gadget);
        // The gadget's target level is the point looked up in each reward's level table below.
        int level = Ixrelin.Field.Api.GetTargetLevel(gadget, true, true, -1, Ixrelin.App.Api.JobType.None);

        // The four hints are written into the shared static array, which must have at least four
        // slots. The array is left holding these values after the method returns.
        s_arrivalRewards[0] = wansaDBEntry.GetHint0();
        s_arrivalRewards[1] = wansaDBEntry.GetHint1();
        s_arrivalRewards[2] = wansaDBEntry.GetHint2();
        s_arrivalRewards[3] = wansaDBEntry.GetHint3();

        // 所持しているアイテム一覧
        List<string> itemNames = new List<string>();
        // itemNames and itemPriority are parallel lists: the score stored at an index belongs to
        // the label at the same index.
        List<int> itemPriority = new List<int>();

        // アイテム収集
        foreach (var reward in s_arrivalRewards)
        {
            // Reward slots holding "r0001" are skipped entirely and never looked up.
            if (reward == "r0001")
            {
                continue;
            }

            var masuGadgetDBEntry = ConfigSheet.Find(reward);
            // A level value of 0 selects the level-table form. Any other value reads only the
            // entry's first label and score.
            int valueType = masuGadgetDBEntry.GetLevel();
            if (valueType == 0)
            {
                // 配列
                int startLevel = masuGadgetDBEntry.GetRank() + 1;
                // The target level is clamped into the table's full range. For example, rank 0 and
                // weight 1 give a range of 1 to 128, so level 200 is checked as 128 and level 0 as
                // 1.
                int endLevel = (masuGadgetDBEntry.GetWeight() * 128) + masuGadgetDBEntry.GetRank();

                int checkLevel = level;
                if (checkLevel < startLevel)
                {
                    checkLevel = startLevel;
                }
                if (checkLevel > endLevel)
                {
                    checkLevel = endLevel;
                }

                // Rows are scanned in order, and the first row whose inclusive range contains
                // checkLevel is used. The loop breaks even when that row's label is "iNone", so a
                // later row can never supply an item for the same reward.
                for (int j = 0; j < masuGadgetDBEntry.CountLabels(); j++)
                {
                    // The row's note string is its lower bound and its key string is its upper
                    // bound. Both go through _GetLevelReward, so each can be a number, "min" or
                    // "max".
                    int startItemLevel = _GetLevelReward(masuGadgetDBEntry.GetNoteAt(j), masuGadgetDBEntry.GetRank(), masuGadgetDBEntry.GetWeight());
                    int endItemLevel = _GetLevelReward(masuGadgetDBEntry.GetKeyAt(j), masuGadgetDBEntry.GetRank(), masuGadgetDBEntry.GetWeight());
                    if (startItemLevel <= checkLevel && checkLevel <= endItemLevel)
                    {
                        if (masuGadgetDBEntry.GetLabelAt(j) != "iNone")
                        {
                            itemNames.Add(masuGadgetDBEntry.GetLabelAt(j));
                            itemPriority.Add(masuGadgetDBEntry.GetScoreAt(j));
                        }
                        break;
                    }
                }
            }
            else
            {
                // 直接
                if (masuGadgetDBEntry.GetLabel0() != "iNone")
                {
                    // Direct rewards contribute their first label and score unless the label is
                    // "iNone".
                    itemNames.Add(masuGadgetDBEntry.GetLabel0());
                    itemPriority.Add(masuGadgetDBEntry.GetScore0());
                }
            }
        }

        // アイテム抽出
        if (0 < itemNames.Count)
        {
            // The checks run in priority order, and each one runs only if the earlier ones left
            // name empty. One qualifying item anywhere in the list therefore decides the sprite,
            // regardless of its position.
            if (string.IsNullOrEmpty(name))
            {
                for (int j = 0; j < itemNames.Count; j++)
                {
                    // Any label starting with 'e' chooses the big-pack sprite first, ahead of
                    // every score-based rule.
                    if (itemNames[j][0] == 'e')
                    {
                        name = "icon_treasure004";
                        break;
                    }
                }
            }
            if (string.IsNullOrEmpty(name))
            {
                for (int j = 0; j < itemNames.Count; j++)
                {
                    // Only the exact label "iCrystal" matches here. Other labels are left to the
                    // score rules.
                    if (itemNames[j] == "iCrystal")
                    {
                        name = "icon_treasure003";
                        break;
                    }
                }
            }
            if (string.IsNullOrEmpty(name))
            {
                for (int j = 0; j < itemNames.Count; j++)
                {
                    // Scores 2, 1 and 0 map to sprites 002, 001 and 000, in that order. Items with
                    // any other score match nothing, and if they are the only items, the result is
                    // an empty string.
                    if (itemPriority[j] == 2)
                    {
                        name = "icon_treasure002";
                        break;
                    }
                }
            }
            if (string.IsNullOrEmpty(name))
            {
                for (int j = 0; j < itemNames.Count; j++)
                {
                    if (itemPriority[j] == 1)
                    {
                        name = "icon_treasure001";
                        break;
                    }
                }
            }
            if (string.IsNullOrEmpty(name))
            {
                for (int j = 0; j < itemNames.Count; j++)
                {
                    if (itemPriority[j] == 0)
                    {
                        name = "icon_treasure000";
                        break;
                    }
                }
            }
        }


        // name is still empty when there were no items or no rule matched, and callers receive
        // that empty string.
        return name;
    }

    /// <summary>リストすべてのウィジェットをMarkAsChangeする</summary>
    public void UpdateWidgetMarkAsChange()
    {
        // Walks the linked list from head to tail and calls MarkAsChanged on every UIWidget in it.
        // An empty list does nothing.
        for (LinkedListNode<UIWidget> link = _widgetList.First; link != null; link = link.Next)
        {
            link.Value.MarkAsChanged();
        }
    }

    /// <summary> プレイヤーデータ表示カウントアップ更新 </summary>
    private void _RefreshCountup(float fTime = 1.0f)
    {
        // Each displayed value is read live from the database, cast to uint, and passed to
        // SetCountup with the same fTime.
        this.SetCountup(CountupType.Level, (uint)Ixrelin.Db.Api.GetParameter(DbManager.ParameterType.Level), fTime);
        this.SetCountup(CountupType.PartyLevel, (uint)Ixrelin.Db.Api.GetParameter(DbManager.ParameterType.MultiLevel), fTime);
        this.SetCountup(CountupType.MagicStone, (uint)Ixrelin.Db.Api.GetParameter(DbManager.ParameterType.MagicStone), fTime);
        this.SetCountup(CountupType.Gil, (uint)Ixrelin.Db.Api.GetParameter(DbManager.ParameterType.Gill), fTime);
    }

    /// <summary> スタミナの更新 </summary>
    public void RefreshStamina(float fTime = 1.0f)
    {
        int current;
        // While _holdPlayerStatus is set, the stamina maximum, the stored stamina and the last
        // decrease time all come from the held snapshot fields instead of the database. The
        // count-up then shows the frozen values.
        int max = _holdPlayerStatus ? _holdStaminaMax : Ixrelin.Db.Api.GetParameter(DbManager.ParameterType.StaminaMax);
        TimeSpan elapsedTime;

        int st = _holdPlayerStatus ? _holdStamina : Ixrelin.Db.Api.GetParameter(DbManager.ParameterType.Stamina);
        ulong lastTime = _holdPlayerStatus ? _holdStaminaDecTime : DbManager.Instance._staminaDecTime;

        // GetStaminaInfo works out the current stamina from the maximum, the stored stamina and
        // the last decrease time. It returns that value through current, along with an elapsed
        // TimeSpan that this method does not pass on.
        Ixrelin.Db.Api.GetStaminaInfo(out current,
                           max,
                           out elapsedTime,
                           st,
                           lastTime);

        // カウントアップをかける
        this.SetCountup(CountupType.Stamina, (uint)current, fTime);
        // The maximum is counted up with the same fTime as the current stamina, so both displays
        // animate together.
        this.SetCountup(CountupType.StaminaMax, (uint)max, fTime);
    }
}
