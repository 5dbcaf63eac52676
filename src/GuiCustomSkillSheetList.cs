/*
 * Extends GuiCycleList with empty item subclasses, four items per sheet and a tab-group scale of
 * ten.
 */
using UnityEngine;
using Ixrelin.Gui;

/// <summary>
/// シートリスト
/// </summary>
public class GuiCustomSkillSheetList : GuiCycleList
{
    public class ItemInfo : GuiCycleList.ItemInfo
    {
    }

    public class Item : GuiCycleList.Item
    {
    }

    public const int ITEM_PER_SHEET = 4;    //!< シート辺りのアイテム数
    public const int TAB_GROUP_SCALE = 10;  //!<選択肢群の最大値
}
