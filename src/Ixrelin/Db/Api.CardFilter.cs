/*
 * Static helpers on DbManager.Instance covering card lists, decks, filters and exchange state.
 * GetCardInfo builds preview cards from sheet data. Sort and filter settings live in three slots,
 * each with a warehouse copy (the ware flag) and a separate book copy; sort entries are stored
 * plus one and the "other" filter is stored bit-inverted. PushCardDeck and PopCardDeck save and
 * restore the deck layout around an edit. Price tables and the sale multiplier are read from
 * resident data on first use and cached.
 */
using System;
using UnityEngine;
using SecondarySheet = Ixrelin.DataSheet.SecondarySheet;
using ItemRecord = Ixrelin.DataSheet.ItemSheet12.ItemRecord;
using StringRecordSheet = Ixrelin.DataSheet.StringRecordSheet;
using StringRecord = Ixrelin.DataSheet.StringRecordSheet.StringRecord;

namespace Ixrelin.Db{
public partial class Api{

    /// <summary>
    /// Counts job cards that are both occupied (local_index not -1) and still flagged new. Empty
    /// entries are skipped even if their new_flag is set.
    /// </summary>
    public static int GetNewJobCardCount()
    {
        int count = 0;
        for(int i=0; i<DbManager.Instance._jobCardInfo.Length; i++)
	    {
            if(DbManager.Instance._jobCardInfo[i].local_index != -1
             && DbManager.Instance._jobCardInfo[i].new_flag
            )
            {
                count++;
            }
	    }
        return count;
    }

    /// <summary>
    /// Same count as GetNewJobCardCount, but over the ability card array.
    /// </summary>
    public static int GetNewAbilityCardCount()
    {
        int count = 0;
	    for(int i=0; i<DbManager.Instance._cardInfo.Length; i++)
	    {
            if(DbManager.Instance._cardInfo[i].local_index != -1
             && DbManager.Instance._cardInfo[i].new_flag
            )
            {
                count++;
            }
        }
        return count;
    }


    /// <summary>
    /// Builds an unowned preview card (local_index -1) for the named card. Its level, ability
    /// level, factor and skill bits come from the sheet record and the *_max flags. A non-zero
    /// GetValueSbyte23 forces abi_max on whatever the caller passed.
    /// </summary>
    public static DbManager.CardInfo GetCardInfo(string name, bool level_max = false, bool abi_max = false, bool seed_max = false, bool expand_max = false)
    {
        DbManager.CardInfo card = new DbManager.CardInfo();
        card.card_name = name;
        card.local_index = -1;
        ItemRecord data = card.getCard();

        if(data.GetValueSbyte23() != 0)
        {
            abi_max = true;
        }

        // Level is 1 unless level_max is set. Then it takes the book cap for the record's
        // GetValueSbyte6 group, except records whose GetValueSbyte8 is 4, which stay at 1.
        card.level = 1;
        if (level_max)
        {
            card.level = GetCardLevelCapForBook(data.GetValueSbyte6());
            if(data.GetValueSbyte8() == 4){   // EMPTつまり、セットアップカード
                card.level = 1;
            }
        }

        // When GetValueSbyte7 is non-zero the default ability level is half the cap, rounded up:
        // cap 5 gives (5+1)/2 = 3, cap 6 gives 3. abi_max then overwrites this with the full cap.
        card.ability_level = 1;
        if(data.GetValueSbyte7() != 0)
        {
            card.ability_level = GetCardAbilityLevelCapForBook(data.GetValueSbyte6(), data.GetValueSbyte8());
            card.ability_level = (card.ability_level + 1) / 2;
        }
        if(abi_max)
        {
            card.ability_level = GetCardAbilityLevelCapForBook(data.GetValueSbyte6(), data.GetValueSbyte8());
        }

        // GetValueSbyte6 is used as a 1-based index here, so a value of 1 reads stone_list[0]. The
        // stone count is narrowed to ushort.
        card.factor = 0;
        if (seed_max)
        {
            int[] stone_list = GetCardStoneCountList();
            card.factor = (ushort)stone_list[data.GetValueSbyte6()-1];
        }

        // Each even ability threshold from 2 to 12 unlocks two skill bits, but only where the
        // matching sheet short (13 through 24) is non-zero. The bits are ORed onto whatever
        // skill_level the new CardInfo started with.
        if (expand_max)
        {
            int ability_level = card.ability_level;
            // For GetValueSbyte8 == 3 the level is rescaled before the threshold tests: ability
            // level 4 becomes (4-1)*2 = 6, which unlocks bits 0x0001 through 0x0020.
            if(data.GetValueSbyte8() == 3 ){    // カーオブパーティはレアカードは2で上げる
                ability_level = (ability_level-1) * 2;
            }
            if(2 <= ability_level && data.GetValueShort13() != 0)
            {
                card.skill_level |= 0x0001;
            }
            if (2 <= ability_level && data.GetValueShort14() != 0)
            {
                card.skill_level |= 0x0002;
            }
            if (4 <= ability_level && data.GetValueShort15() != 0)
            {
                card.skill_level |= 0x0004;
            }
            if (4 <= ability_level && data.GetValueShort16() != 0)
            {
                card.skill_level |= 0x0008;
            }
            if (6 <= ability_level && data.GetValueShort17() != 0)
            {
                card.skill_level |= 0x0010;
            }
            if (6 <= ability_level && data.GetValueShort18() != 0)
            {
                card.skill_level |= 0x0020;
            }
            if (8 <= ability_level && data.GetValueShort19() != 0)
            {
                card.skill_level |= 0x0040;
            }
            if (8 <= ability_level && data.GetValueShort20() != 0)
            {
                card.skill_level |= 0x0080;
            }
            if (10 <= ability_level && data.GetValueShort21() != 0)
            {
                card.skill_level |= 0x0100;
            }
            if (10 <= ability_level && data.GetValueShort22() != 0)
            {
                card.skill_level |= 0x0200;
            }
            if (12 <= ability_level && data.GetValueShort23() != 0)
            {
                card.skill_level |= 0x0400;
            }
            if (12 <= ability_level && data.GetValueShort24() != 0)
            {
                card.skill_level |= 0x0800;
            }
        }



        return card;
    }

    /// <summary>
    /// With ignore_check false, this reports no pending sync while the zone state machine has not
    /// finished game init, the resident GUI is not initialised, or a return to title is in
    /// progress. Only then does it ask DbManager.
    /// </summary>
    public static bool IsNeedSyncCardDeck(bool ignore_check = false)
    {
        if (!ignore_check)
        {
            if (!Ixrelin.Zone.ZoneStateMachine.Instance.IsInitGame() || !Script.Resident.InitedGuiInstance())
            {
                return false;            
            }
        }
        if (!ignore_check && Zone.Api.IsReturnToTitle())
        {
            return false;
        }
        return DbManager.Instance.IsNeedSyncCardDeck();
    }

    public static bool IsNeedSyncSeedPanel()
    {
        return DbManager.Instance.IsNeedSyncSeedPanel();
    }

    public static bool IsNeedSyncCardNewIcon()
    {
        return DbManager.Instance.IsNeedSyncCardNewIcon();
    }

    public static bool IsNeedSyncWareHouse()
    {
        return DbManager.Instance.IsNeedSyncWareHouse();
    }
    
    public static bool IsNeedSyncPartyItem()
    {
        return DbManager.Instance.IsNeedSyncPartyItem();
    }

    public static bool IsNeedSyncCardSaleTable()
    {
        return DbManager.Instance.IsNeedSyncCardSaleTable();
    }

    /// <summary>
    /// ware selects the warehouse copy (_filter_type_), otherwise the regular _filter_type.
    /// </summary>
    public static uint GetFilterType(bool ware=false)
    {
        if (ware)
        {
            return DbManager.Instance._filter_type_;
        }
        return DbManager.Instance._filter_type;
    }

    /// <summary>
    /// The value is narrowed to UInt16, so bits above 16 are dropped: 0x10001 is stored as 1.
    /// </summary>
    public static void SetFilterType(uint value, bool ware=false)
    {
        if (ware)
        {
            DbManager.Instance._filter_type_ = (UInt16)value;
        }
        else
        {
            DbManager.Instance._filter_type = (UInt16)value;
        }
    }
    /// <summary>
    /// slot 0, 1 and 2 pick _selectSort, _selectSort2 and _selectSort3, or their
    /// underscore-suffixed warehouse copies when ware is set. Any other slot changes nothing. Each
    /// entry is stored as sort key + 1, so 0 marks an unused position. Example: {3,0} is stored as
    /// 4,1,0,0,...
    /// </summary>
    public static void SetCardSort(int[] sort, int slot=0, bool ware = false)
    {
        if (slot == 0)
        {
            for (int i = 0; i < DbManager.Instance._selectSort.Length; i++)
            {
                if (ware)
                {
                    DbManager.Instance._selectSort_[i] = 0;
                }
                else
                {
                    DbManager.Instance._selectSort[i] = 0;
                }
            }
            for (int i = 0; i < sort.Length; i++)
            {
                if (ware)
                {
                    DbManager.Instance._selectSort_[i] = (byte)(sort[i] + 1);
                }
                else
                {
                    DbManager.Instance._selectSort[i] = (byte)(sort[i] + 1);
                }
            }
        }
        else if (slot == 1)
        {
            for (int i = 0; i < DbManager.Instance._selectSort2.Length; i++)
            {
                if (ware)
                {
                    DbManager.Instance._selectSort2_[i] = 0;
                }
                else
                {
                    DbManager.Instance._selectSort2[i] = 0;
                }
            }
            for (int i = 0; i < sort.Length; i++)
            {
                if (ware)
                {
                    DbManager.Instance._selectSort2_[i] = (byte)(sort[i] + 1);
                }
                else
                {
                    DbManager.Instance._selectSort2[i] = (byte)(sort[i] + 1);
                }
            }
        }
        else if (slot == 2)
        {
            for (int i = 0; i < DbManager.Instance._selectSort3.Length; i++)
            {
                if (ware)
                {
                    DbManager.Instance._selectSort3_[i] = 0;
                }
                else
                {
                    DbManager.Instance._selectSort3[i] = 0;
                }
            }
            for (int i = 0; i < sort.Length; i++)
            {
                if (ware)
                {
                    DbManager.Instance._selectSort3_[i] = (byte)(sort[i] + 1);
                }
                else
                {
                    DbManager.Instance._selectSort3[i] = (byte)(sort[i] + 1);
                }
            }
        }
    }

    /// <summary>
    /// Reverses SetCardSort by subtracting 1 from each stored byte, so unused positions come back
    /// as -1: stored 4,1,0 yields 3,0,-1. The result is always sized by _selectSort.Length. For a
    /// slot outside 0 to 2 no entry is filled and every element stays 0.
    /// </summary>
    public static int[] GetCardSort(int slot=0, bool ware=false)
    {
        int[] value = new int[DbManager.Instance._selectSort.Length];
        if (slot == 0)
        {
            for (int i = 0; i < DbManager.Instance._selectSort.Length; i++)
            {
                if (ware)
                {
                    value[i] = DbManager.Instance._selectSort_[i];
                    value[i] -= 1;
                }
                else
                {
                    value[i] = DbManager.Instance._selectSort[i];
                    value[i] -= 1;
                }
            }
        }
        else if (slot == 1)
        {
            for (int i = 0; i < DbManager.Instance._selectSort2.Length; i++)
            {
                if (ware)
                {
                    value[i] = DbManager.Instance._selectSort2_[i];
                    value[i] -= 1;
                }
                else
                {
                    value[i] = DbManager.Instance._selectSort2[i];
                    value[i] -= 1;
                }
            }
        }
        else if (slot == 2)
        {
            for (int i = 0; i < DbManager.Instance._selectSort3.Length; i++)
            {
                if (ware)
                {
                    value[i] = DbManager.Instance._selectSort3_[i];
                    value[i] -= 1;
                }
                else
                {
                    value[i] = DbManager.Instance._selectSort3[i];
                    value[i] -= 1;
                }
            }
        }
        return value;
    }

    /// <summary>
    /// Filter arrays hold job at index 0, attribute at 1 and other at 2. book routes to the book
    /// store and ignores slot and ware. An unknown slot stores nothing.
    /// </summary>
    public static void SetCardJobFilter(UInt16 mask, bool book = false, int slot=0, bool ware = false)
    {
        if (book)
        {
            SetCardJobFilterBook(mask);
            return;
        }
        if (slot == 0)
        {
            if (ware)
            {
                DbManager.Instance._selectFilter_[0] = mask;
            }
            else
            {
                DbManager.Instance._selectFilter[0] = mask;
            }
        }
        else if (slot == 1)
        {
            if (ware)
            {
                DbManager.Instance._selectFilter2_[0] = mask;
            }
            else
            {
                DbManager.Instance._selectFilter2[0] = mask;
            }
        }
        else if (slot == 2)
        {
            if (ware)
            {
                DbManager.Instance._selectFilter3_[0] = mask;
            }
            else
            {
                DbManager.Instance._selectFilter3[0] = mask;
            }
        }
    }

    /// <summary>
    /// Returns 0 for a slot outside 0 to 2. That is indistinguishable from a stored mask of 0.
    /// </summary>
    public static UInt16 GetCardJobFilter(bool book = false, int slot=0, bool ware = false)
    {
        if (book)
        {
            return GetCardJobFilterBook();
        }
        if (slot == 0)
        {
            return (ware ? DbManager.Instance._selectFilter_[0] : DbManager.Instance._selectFilter[0]);
        }
        else if (slot == 1)
        {
            return (ware ? DbManager.Instance._selectFilter2_[0] : DbManager.Instance._selectFilter2[0]);
        }
        else if (slot == 2)
        {
            return (ware ? DbManager.Instance._selectFilter3_[0] : DbManager.Instance._selectFilter3[0]);
        }
        return 0;
    }

    /// <summary>
    /// Same slot, ware and book routing as SetCardJobFilter, writing element 1 of the chosen filter
    /// array.
    /// </summary>
    public static void SetCardAttributeFilter(UInt16 mask, bool book = false, int slot = 0, bool ware = false)
    {
        if (book)
        {
            SetCardAttributeFilterBook(mask);
            return;
        }
        if (slot == 0)
        {
            if (ware)
            {
                DbManager.Instance._selectFilter_[1] = mask;
            }
            else
            {
                DbManager.Instance._selectFilter[1] = mask;
            }
        }
        else if (slot == 1)
        {
            if (ware)
            {
                DbManager.Instance._selectFilter2_[1] = mask;
            }
            else
            {
                DbManager.Instance._selectFilter2[1] = mask;
            }
        }
        else if (slot == 2)
        {
            if (ware)
            {
                DbManager.Instance._selectFilter3_[1] = mask;
            }
            else
            {
                DbManager.Instance._selectFilter3[1] = mask;
            }
        }
    }

    /// <summary>
    /// Reads element 1 with the same routing. An unknown slot gives 0.
    /// </summary>
    public static UInt16 GetCardAttributeFilter(bool book = false, int slot = 0, bool ware = false)
    {
        if (book)
        {
            return GetCardAttributeFilterBook();
        }
        if (slot == 0)
        {
            return (ware ? DbManager.Instance._selectFilter_[1] : DbManager.Instance._selectFilter[1]);
        }
        else if (slot == 1)
        {
            return (ware ? DbManager.Instance._selectFilter2_[1] : DbManager.Instance._selectFilter2[1]);
        }
        else if (slot == 2)
        {
            return (ware ? DbManager.Instance._selectFilter3_[1] : DbManager.Instance._selectFilter3[1]);
        }
        return 0;
    }

    /// <summary>
    /// The mask is inverted before storing, including on the book path, so the database holds the
    /// complement. Example: caller mask 0x0003 is stored as 0xFFFC.
    /// </summary>
    public static void SetCardOtherFilter(UInt16 mask, bool book=false, int slot=0, bool ware=false)
    {
        mask = (ushort)~mask;
        if (book)
        {
            SetCardOtherFilterBook(mask);
            return;
        }
        if (slot == 0)
        {
            if (ware)
            {
                DbManager.Instance._selectFilter_[2] = mask;
            }
            else
            {
                DbManager.Instance._selectFilter[2] = mask;
            }
        }
        else if (slot == 1)
        {
            if (ware)
            {
                DbManager.Instance._selectFilter2_[2] = mask;
            }
            else
            {
                DbManager.Instance._selectFilter2[2] = mask;
            }
        }
        else if (slot == 2)
        {
            if (ware)
            {
                DbManager.Instance._selectFilter3_[2] = mask;
            }
            else
            {
                DbManager.Instance._selectFilter3[2] = mask;
            }
        }
    }

    /// <summary>
    /// Undoes the inversion from SetCardOtherFilter: stored 0xFFFC reads back as 0x0003. An unknown
    /// slot returns 0 without inversion.
    /// </summary>
    public static UInt16 GetCardOtherFilter(bool book = false, int slot = 0, bool ware = false)
    {
        if (book)
        {
            return (ushort)(~GetCardOtherFilterBook());
        }
        if (slot == 0)
        {
            return (ushort)(~(ware ? DbManager.Instance._selectFilter_[2] : DbManager.Instance._selectFilter[2]));
        }
        else if (slot == 1)
        {
            return (ushort)(~(ware ? DbManager.Instance._selectFilter2_[2] : DbManager.Instance._selectFilter2[2]));
        }
        else if (slot == 2)
        {
            return (ushort)(~(ware ? DbManager.Instance._selectFilter3_[2] : DbManager.Instance._selectFilter3[2]));
        }
        return 0;
    }

    /// <summary>
    /// Returns the stored, still inverted value (0xFFFC in the example above). Use it where the raw
    /// database form is needed, and GetCardOtherFilter where the caller's mask is needed.
    /// </summary>
    public static UInt16 GetCardOtherFilterDb(bool book = false, int slot=0, bool ware=false)
    {
        if (book)
        {
            return GetCardOtherFilterBook();
        }
        if (slot == 0)
        {
            return (ware ? DbManager.Instance._selectFilter_[2] : DbManager.Instance._selectFilter[2]);
        }
        else if (slot == 1)
        {
            return (ware ? DbManager.Instance._selectFilter2_[2] : DbManager.Instance._selectFilter2[2]);
        }
        else if (slot == 2)
        {
            return (ware ? DbManager.Instance._selectFilter3_[2] : DbManager.Instance._selectFilter3[2]);
        }
        return 0;
    }
    /// <summary>
    /// Book sort uses the same plus-one encoding as SetCardSort: positions past sort.Length are
    /// reset to 0.
    /// </summary>
    public static void SetCardSortBook(int[] sort)
    {
        for (int i = 0; i < DbManager.Instance._selectSortBook.Length; i++)
        {
            DbManager.Instance._selectSortBook[i] = 0;
        }
        for (int i = 0; i < sort.Length; i++)
        {
            DbManager.Instance._selectSortBook[i] = (byte)(sort[i] + 1);
        }
    }

    /// <summary>
    /// Stored bytes minus one; unused positions read as -1.
    /// </summary>
    public static int[] GetCardSortBook()
    {
        int[] value = new int[DbManager.Instance._selectSortBook.Length];
        for (int i = 0; i < DbManager.Instance._selectSortBook.Length; i++)
        {
            value[i] = DbManager.Instance._selectSortBook[i];
            value[i] -= 1;
        }
        return value;
    }

    public static void SetCardJobFilterBook(UInt16 mask)
    {
        DbManager.Instance._selectFilterBook[0] = mask;
    }

    public static UInt16 GetCardJobFilterBook()
    {
        return DbManager.Instance._selectFilterBook[0];
    }

    public static void SetCardAttributeFilterBook(UInt16 mask)
    {
        DbManager.Instance._selectFilterBook[1] = mask;
    }

    public static UInt16 GetCardAttributeFilterBook()
    {
        return DbManager.Instance._selectFilterBook[1];
    }

    /// <summary>
    /// Callers that go through SetCardOtherFilter already pass an inverted mask here. Calling this
    /// directly bypasses that inversion.
    /// </summary>
    public static void SetCardOtherFilterBook(UInt16 mask)
    {
        DbManager.Instance._selectFilterBook[2] = mask;
    }

    public static UInt16 GetCardOtherFilterBook()
    {
        return DbManager.Instance._selectFilterBook[2];
    }
    /// <summary>
    /// Builds the card currently set for sharing from _current_card_name and its stored ability
    /// level and skill bits. Returns null when no name is set or the record's GetValueSbyte8 is 4.
    /// The ability level is clamped to the book cap, so a stored 9 with cap 7 yields 7.
    /// </summary>
    public static DbManager.CardInfo GetFriendCard()
    {
        if (string.IsNullOrEmpty(DbManager.Instance._current_card_name))
        {
            return null;
        }
        DbManager.CardInfo card = new DbManager.CardInfo();
        card.card_name = DbManager.Instance._current_card_name;
        card.experience = 0;
        card.factor = 0;
        card.decTime = 0;
        card.level = 0;
        card.ability_level = (int)DbManager.Instance._current_card_ability_level;
        card.skill_level = (ushort)DbManager.Instance._current_card_ability_skill;
        card.local_index = 0;

        ItemRecord data = card.getCard();
        if (data.GetValueSbyte8() == 4)   // セットアップカードは公開しない(公開できない)
        {
            return null;
        }
        int level_cap = GetCardAbilityLevelCapForBook(data.GetValueSbyte6(), data.GetValueSbyte8());
        if (card.ability_level >= level_cap)
        {
            card.ability_level = level_cap;
        }

        return card;
    }

    public static int GetCurrentCardDeck()
    {
        return DbManager.Instance._currentCardDeck;
    }


    public static int GetCurrentCardDeck2()
    {
        return DbManager.Instance._currentCardDeck2;
    }

    /// <summary>
    /// Switching the deck recalculates player status straight away, so the new deck's stats apply
    /// on the next read.
    /// </summary>
    public static void SetCurrentCardDeck(int slot)
    {
        DbManager.Instance._currentCardDeck = (ushort)slot;
        DbManager.Instance.CalcPlayerStatus();
    }
    public static void SetCurrentCardDeck2(int slot)
    {
        DbManager.Instance._currentCardDeck2 = (ushort)slot;
        DbManager.Instance.CalcPlayerStatus();
    }

    /// <summary>
    /// Snapshots the deck layout so an edit can be undone with PopCardDeck. It copies 36 main
    /// slots, four support entries per slot, both halves of _selectEquipment (0 to 35 and 36 to 71)
    /// and the three job master words. Calling it again overwrites the earlier snapshot.
    /// </summary>
    public static void PushCardDeck()
    {
        pushCardDeck = true;
        for (int i = 0; i < 36; i++)
        {
            mainCardDeckTemp[i] = DbManager.Instance._mainCardDeck[i];
            supportCardDeckTemp[i, 0] = DbManager.Instance._supportCardDeck[i, 0];
            supportCardDeckTemp[i, 1] = DbManager.Instance._supportCardDeck[i, 1];
            supportCardDeckTemp[i, 2] = DbManager.Instance._supportCardDeck[i, 2];
            supportCardDeckTemp[i, 3] = DbManager.Instance._supportCardDeck[i, 3];
            selectEquipmentTemp[i] = DbManager.Instance._selectEquipment[i];
            selectEquipmentTemp[36 + i] = DbManager.Instance._selectEquipment[36 + i];
        }
        jobMasterTemp[0] = DbManager.Instance._job_master[0];
        jobMasterTemp[1] = DbManager.Instance._job_master[1];
        jobMasterTemp[2] = DbManager.Instance._job_master[2];
    }

    /// <summary>
    /// Restores only if a snapshot is pending and clears the flag first, so a second pop without a
    /// new push does nothing. Cached job card parameters and player status are then rebuilt from
    /// the restored data.
    /// </summary>
    public static void PopCardDeck()
    {
        if (pushCardDeck)
        {
            pushCardDeck = false;
            for (int i = 0; i < 36; i++)
            {
                DbManager.Instance._mainCardDeck[i] = mainCardDeckTemp[i];
                DbManager.Instance._supportCardDeck[i, 0] = supportCardDeckTemp[i, 0];
                DbManager.Instance._supportCardDeck[i, 1] = supportCardDeckTemp[i, 1];
                DbManager.Instance._supportCardDeck[i, 2] = supportCardDeckTemp[i, 2];
                DbManager.Instance._supportCardDeck[i, 3] = supportCardDeckTemp[i, 3];
                DbManager.Instance._selectEquipment[i] = selectEquipmentTemp[i];
                DbManager.Instance._selectEquipment[36 + i] = selectEquipmentTemp[36 + i];
            }
            DbManager.Instance._job_master[0] = jobMasterTemp[0];
            DbManager.Instance._job_master[1] = jobMasterTemp[1];
            DbManager.Instance._job_master[2] = jobMasterTemp[2];
            DbManager.ClearJobCardParameters();
            DbManager.Instance.CalcPlayerStatus();
        }
    }

    /// <summary>
    /// Drops the pending snapshot without restoring it. A later PopCardDeck then leaves the current
    /// deck untouched.
    /// </summary>
    public static void ClearPushPopCardDeck()
    {
        pushCardDeck = false;
    }

    /// <summary>
    /// 12 slots in each of 3 groups, 36 total. Slot numbers from here upward are treated as party
    /// slots.
    /// </summary>
    public static int GetCardDeckSlotMax()
    {
        return 12 * 3;
    }

    /// <summary>
    /// Slots 24 and above, the third group of 12, also including the party range from 36.
    /// </summary>
    public static bool IsPartyDeckSlotEx(int slot)
    {
        if (24 <= slot)
        {
            return true;
        }
        return false;
    }

    public static bool IsPartyDeckSlot(int slot)
    {
        if (GetCardDeckSlotMax() <= slot)
        {
            return true;
        }
        return false;
    }
    /// <summary>
    /// Returns the main deck entry for a deck slot. Slot must be within _mainCardDeck or the
    /// indexing throws.
    /// </summary>
    public static int GetMainCardLoaclIndex(int slot)
    {
        return DbManager.Instance._mainCardDeck[slot];
    }

    /// <summary>
    /// When the main card changes, the slot's setup entry (36 + slot) is reset to empty. Its
    /// equipment entry is also zeroed if the second character of the two job card names differs.
    /// The new index is stored and status is recalculated even when it did not change.
    /// </summary>
    public static void SetMainCardLoaclIndex(int slot, int localIndex)
    {
        if (DbManager.Instance._mainCardDeck[slot] != localIndex)
        {
            DbManager.JobCardInfo old_job_card = GetJobCardInfoLoaclIndex(DbManager.Instance._mainCardDeck[slot]);
            DbManager.JobCardInfo new_job_card = GetJobCardInfoLoaclIndex(localIndex);
            if (old_job_card.card_name[1] != new_job_card.card_name[1])
            {   // ジョブ切替:レアアビリティ解除
                DbManager.Instance._selectEquipment[slot] = 0;
            }
            // メイン変更:セットアップカード解除
            DbManager.Instance._selectEquipment[36 + slot] = EmptyCardLoaclIndex;
        }
        DbManager.Instance._mainCardDeck[slot] = (UInt16)localIndex;
        DbManager.ClearJobCardParameters();
        DbManager.Instance.CalcPlayerStatus();
    }

    /// <summary>
    /// Six values per slot: four support card indices, then the two equipment entries at slot and
    /// 36 + slot.
    /// </summary>
    public static int[] GetSupportCardLoaclIndex(int slot)
    {
        return new int[] { DbManager.Instance._supportCardDeck[slot, 0],
                           DbManager.Instance._supportCardDeck[slot, 1],
                           DbManager.Instance._supportCardDeck[slot, 2],
                           DbManager.Instance._supportCardDeck[slot, 3],
                            DbManager.Instance._selectEquipment[slot],
                           DbManager.Instance._selectEquipment[36 + slot],
        };
    }

    /// <summary>
    /// index selects one of the four support positions (0 to 3). Status is recalculated after each
    /// single change.
    /// </summary>
    public static void SetSupportCardLoaclIndex(int slot, int index, int localIndex)
    {
        DbManager.Instance._supportCardDeck[slot, index] = (UInt16)localIndex;
        DbManager.ClearJobCardParameters();
        DbManager.Instance.CalcPlayerStatus();
    }

    public static int GetRentalCardLoaclIndex()
    {
        return DbManager.Instance._rentalCard;
    }

    /// <summary>
    /// Party slots (36 and up) are answered by Party.Api, with slot 36 mapped to member 0. Other
    /// slots read a bit in _job_master: word slot/12, bit slot%12, where a clear bit means enabled.
    /// Example: slot 17 reads bit 5 of word 1.
    /// </summary>
    public static bool GetJobMasterEnable(int slot)
    {
        if (IsPartyDeckSlot(slot))
        {
            return Ixrelin.Party.Api.GetJobMasterEnable((Ixrelin.Party.Api.PARTY_MEMBER_TYPE)(slot - 36));
        }
        int index = slot / 12;
        int shift = slot % 12;
        return ((DbManager.Instance._job_master[index] & (1 << shift)) == 0);
    }

    /// <summary>
    /// Uses the inverted bit convention of GetJobMasterEnable: enable clears bit slot%12 in word
    /// slot/12, disable sets it. Only that slot's cached job card parameters are cleared.
    /// </summary>
    public static void SetJobMasterEnable(int slot, bool enable)
    {
        int index = slot / 12;
        int shift = slot % 12;
        if (enable)
        {
            DbManager.Instance._job_master[index] &= (UInt16)~(1 << shift);
        }
        else
        {
            DbManager.Instance._job_master[index] |= (UInt16)(1 << shift);
        }
        DbManager.ClearJobCardParameters(slot);
    }
    public static int GetJobLevel(int slot)
    {
        return DbManager.Instance.GetJobLevel(slot, true);
    }

    public static int GetMainDeckLevel(int targetDeckIndex)
    {
        return DbManager.Instance.GetJobLevel(targetDeckIndex, true);
    }

    /// <summary>
    /// Sub decks sit 12 slots after their main deck, so deck 2 reads job level slot 14.
    /// </summary>
    public static int GetSubDeckLevel(int targetDeckIndex)
    {
        return DbManager.Instance.GetJobLevel(targetDeckIndex + 12, true);
    }
    
    public static int GetHighestDeckLevel(int targetDeckIndex)
    {
        return Math.Max(GetMainDeckLevel(targetDeckIndex), GetSubDeckLevel(targetDeckIndex));
    }

    public static int GetSupportCardMax()
    {
        return DbManager.Instance._supportCardMax;
    }

    public static int GetSupportCardLimit()
    {
        return 4;
    }

    /// <summary>
    /// Only the first entry comes from DbManager; the other three are fixed at 1.0.
    /// </summary>
    public static float[] GetCardExpScale()
    {
        return new float[] { DbManager.Instance._cardExpScale, 1.0f, 1.0f, 1.0f };
    }

    /// <summary>
    /// Records which job sheet to open. The panel is set to EmptyCardLoaclIndex, which stands for
    /// no specific panel. The Get/IsOpenJobSheeet* getters below read these values back.
    /// </summary>
    public static void OpenJobSheeetAuto(UInt16 job, UInt16 sheet, bool ticket = false)
    {
        DbManager.Instance._connectJobSheetMain = job;
        DbManager.Instance._connectJobSheet = sheet;
        DbManager.Instance._connectJobPanel = EmptyCardLoaclIndex;
        DbManager.Instance._connectJobSheetUseTicket = ticket;
    }

    /// <summary>
    /// Like OpenJobSheeetAuto, but also names the panel to open.
    /// </summary>
    public static void OpenJobSheeetPanel(UInt16 job, UInt16 sheet, UInt16 panel, bool ticket=false)
    {
        DbManager.Instance._connectJobSheetMain = job;
        DbManager.Instance._connectJobSheet = sheet;
        DbManager.Instance._connectJobPanel = panel;
        DbManager.Instance._connectJobSheetUseTicket = ticket;
    }

    public static bool IsOpenJobSheeetTicket()
    {
        return DbManager.Instance._connectJobSheetUseTicket;
    }

    public static UInt16 GetOpenJobSheeetMain()
    {
        return DbManager.Instance._connectJobSheetMain;
    }

    public static UInt16 GetOpenJobSheeet()
    {
        return DbManager.Instance._connectJobSheet;
    }

    public static UInt16 GetOpenJobSheeetPanel()
    {
        return DbManager.Instance._connectJobPanel;
    }

    public static string GetConnectGachaId()
    {
        return DbManager.Instance._connectGachaId;
    }

    public static void SetConnectGachaId(string id)
    {
        DbManager.Instance._connectGachaId = id;
    }
    public static int GetConnectRegion()
    {
        return DbManager.Instance._connectSelectRegion;
    }
    public static bool GetConnectReset()
    {
        return DbManager.Instance._connectReset;
    }
    /// <summary>
    /// The region is narrowed to short when stored.
    /// </summary>
    public static void SetConnectRegion(int region, bool reset)
    {
        DbManager.Instance._connectSelectRegion = (short)region;
        DbManager.Instance._connectReset = reset;
    }

    public static UInt32 GetFariyShopId()
    {
        return DbManager.Instance._connectFairyId;
    }

    /// <summary>
    /// Stored as UInt16, so ids above 65535 lose their upper bits and GetFariyShopId returns the
    /// truncated value.
    /// </summary>
    public static void SetFariyShopId(UInt32 id)
    {
        DbManager.Instance._connectFairyId = (UInt16)id;
    }

    /// <summary>
    /// True only when the FairyHour term string is exactly "on". A missing term falls back to null
    /// and gives false.
    /// </summary>
    public static bool IsFariyHour()
    {
        if(Ixrelin.App.Api.GetTermString("FairyHour", null) == "on")
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Returns the multiplier for a level, read from resident floats expcomp001 to expcomp100
    /// (default 1.0). Level 1 reads index 0 and level must not exceed 100. Levels at or below 0
    /// give 0. If SecondarySheet has no records yet it returns 1.0 without building the cache, so a
    /// later call tries again.
    /// </summary>
    public static float GetSalePriceByLevel(int level)
    {
        if(level <= 0 )
        {
            return 0.0f;
        }
        // レベルから魔石の売価の倍率
        if(SalePriceByLevel == null)
        {
            if(SecondarySheet.GetRecordNum() == 0)
            {
                return 1.0f;
            }
            SalePriceByLevel = new float[100];
            for(int i=0; i<100; i++)
            {
                string key = "expcomp" + (i + 1).ToString("D3");
                SalePriceByLevel[i] = Ixrelin.DataSheet.Api.GetResidentFloat(key, 1.0f);
            }
        }
        return SalePriceByLevel[level - 1];
    }

    /// <summary>
    /// Both directions read the same sale list. GetWareHouseCardMode says which one was last set.
    /// </summary>
    public static int[] GetToWareHouseCardList()
    {
        return GetSaleCardList();
    }

    public static int[] GetFromWareHouseCardList()
    {
        return GetSaleCardList();
    }
    
    public static int GetWareHouseCardMode()
    {
        return DbManager.Instance._ware_house_mode;
    }

    /// <summary>
    /// Mode 0 marks a move into the warehouse. Up to ten local indices are accepted, and unused
    /// ones default to EmptyCardLoaclIndex.
    /// </summary>
    public static void SetToWareHouseCardList(int sale1, int sale2 = Api.EmptyCardLoaclIndex, int sale3 = Api.EmptyCardLoaclIndex, int sale4 = Api.EmptyCardLoaclIndex, int sale5 = Api.EmptyCardLoaclIndex,
                                                int sale6 = Api.EmptyCardLoaclIndex, int sale7 = Api.EmptyCardLoaclIndex, int sale8 = Api.EmptyCardLoaclIndex, int sale9 = Api.EmptyCardLoaclIndex, int sale10 = Api.EmptyCardLoaclIndex)
    {
        DbManager.Instance._ware_house_mode = 0;
        SetSaleCardList(sale1, sale2, sale3, sale4, sale5, sale6, sale7, sale8, sale9, sale10);
    }

    /// <summary>
    /// Mode 1 marks a move out of the warehouse, sharing the same ten-entry list as the sale path.
    /// </summary>
    public static void SetFromWareHouseCardList(int sale1, int sale2 = Api.EmptyCardLoaclIndex, int sale3 = Api.EmptyCardLoaclIndex, int sale4 = Api.EmptyCardLoaclIndex, int sale5 = Api.EmptyCardLoaclIndex,
                                                int sale6 = Api.EmptyCardLoaclIndex, int sale7 = Api.EmptyCardLoaclIndex, int sale8 = Api.EmptyCardLoaclIndex, int sale9 = Api.EmptyCardLoaclIndex, int sale10 = Api.EmptyCardLoaclIndex)
    {
        DbManager.Instance._ware_house_mode = 1;
        SetSaleCardList(sale1, sale2, sale3, sale4, sale5, sale6, sale7, sale8, sale9, sale10);
    }

    public static int[] GetSaleCardList()
    {
        return new int[] {DbManager.Instance._saleCard[0],DbManager.Instance._saleCard[1],DbManager.Instance._saleCard[2],DbManager.Instance._saleCard[3],DbManager.Instance._saleCard[4],
                               DbManager.Instance._saleCard[5],DbManager.Instance._saleCard[6],DbManager.Instance._saleCard[7],DbManager.Instance._saleCard[8],DbManager.Instance._saleCard[9] };
    }

    /// <summary>
    /// Sums GetSalePrice for each non-empty entry in _saleCard; an all-empty list costs 0.
    /// </summary>
    public static int GetSaleCardCost()
    {
        int cost = 0;
        for(int i=0; i<DbManager.Instance._saleCard.Length; i++)
        {
            if (DbManager.Instance._saleCard[i] == Api.EmptyCardLoaclIndex)
            {
                continue;
            }
            var card_info = Api.GetCardInfoLoaclIndex(DbManager.Instance._saleCard[i]);
            cost += card_info.GetSalePrice();
        }
        return cost;
    }

    /// <summary>
    /// Built once from resident integers salePriceR1 up to salePriceR{rank max}, each defaulting to
    /// 4800. The cached array is returned as is, so callers share and can alter it.
    /// </summary>
    public static int[] GetSaleCardPriceList()
    {
        if(SaleCardPriceList == null)
        {
            int num = Api.GetCardRankMax();
            SaleCardPriceList = new int[num];
            for(int i=0; i<num; i++)
            {
                SaleCardPriceList[i] = Ixrelin.DataSheet.Api.GetResidentInteger("salePriceR" + (i + 1).ToString(), 4800);
            }
        }
        return SaleCardPriceList;
    }

    /// <summary>
    /// Same lazy cache as GetSaleCardPriceList, using salePriceGachaR keys with a default of 10000.
    /// </summary>
    public static int[] GetSaleGachaCardPriceList()
    {
        if (SaleGachaCardPriceList == null)
        {
            int num = Api.GetCardRankMax();
            SaleGachaCardPriceList = new int[num];
            for (int i = 0; i < num; i++)
            {
                SaleGachaCardPriceList[i] = Ixrelin.DataSheet.Api.GetResidentInteger("salePriceGachaR" + (i + 1).ToString(), 10000);
            }
        }
        return SaleGachaCardPriceList;
    }

    // ガチャ:共通系
    public static uint getTicketCount(TICKET_TYPE type)
    {
        // The enum value is used directly as the index into _ticket.
        return DbManager.Instance._ticket[(int)type];
    }

    public static bool isEnableGachaByNeedItem(string id)
    {
        // ガチャのコスト内、且つミッションの対象となるガチャである
        if(string.IsNullOrEmpty(id) == false)
        {
            // The MobiusGift id is gated by the licence reserve count. Every other id goes by the
            // gift benefit count for that item name.
            if (id == "MobiusGift")
            {
                // マビウスチケット
                if (Api.GetLicenceReserve() > 0)
                {
                    return true;
                }
                return false;
            }
            else
            {
                // ギフト破損状況
                uint count = Api.getGiftBenefitCount(id);
                if (count > 0)
                {
                    return true;
                }
                return false;
            }
        }
        return false;
    }

    // ガチャ:共通系
    public static bool isSecretGachaByNeedItem(string id)
    {
        // ガチャのコスト内、且つミッションの対象となるガチャである
        if (string.IsNullOrEmpty(id) == false)
        {
            // MobiusGift is never secret; other ids defer to the item-name check, which is true
            // only for iRainbowGift.
            if (id == "MobiusGift")
            {
                // マビウスチケット
                return false;
            }
            else
            {
                //破損状況
                return Api.isGiftBenefitSecret(id);
            }
        }
        return false;
    }

    public static string getGachaOKStringByNeedItem(string id)
    {
        // Looks up the item's name and icon in StringRecordSheet and formats them into the
        // $syoukan_013 text with a 48x48 icon. Returns the literal "error" when no record exists.
        if (id == "MobiusGift")
        {
            // マビウスチケット、１度の利用しか出来ない為、回数計算はしない
            return new Gui.GuiText("$syoukan_014").GetText();
        }
        uint count = Api.getGiftBenefitCount(id);
        StringRecord data;
        data = StringRecordSheet.Find(id);
        if (data != null)
        {
            string name = Gui.Util.GetGuiText(data.GetStringValue1()).GetText();
            return string.Format(new Gui.GuiText("$syoukan_013").GetText(), Gui.Util.CreateSpriteMacro(Gui.GuiManager.AtlasResource.ResidentIcon, data.GetStringValue3(), 48, 48, 1f, 1f, 1f) + name, 1);
        }
        return "error";
    }

    // ギフト破損状態チェック
    public static string getGachaNGStringByNeedItem(string id)
    {
        // Formats four arguments into $syoukan_012: a 48x48 icon with the name, the fixed count 1,
        // a default-size icon with the name, and the item's current benefit count.
        if (id == "MobiusGift")
        {
            // マビウスチケット、１度の利用しか出来ない為、回数計算はしない
            return new Gui.GuiText("$syoukan_015").GetText();
        }
        uint count = Api.getGiftBenefitCount(id);
        StringRecord data;
        data = StringRecordSheet.Find(id);
        if( data != null)
        {
            string name = Gui.Util.GetGuiText(data.GetStringValue1()).GetText();
            return string.Format(new Gui.GuiText("$syoukan_012").GetText(),
                                 Gui.Util.CreateSpriteMacro(Gui.GuiManager.AtlasResource.ResidentIcon, data.GetStringValue3(), 48, 48, 1f, 1f, 1f) + name,
                                 1,
                                 Gui.Util.CreateSpriteMacro(Gui.GuiManager.AtlasResource.ResidentIcon, data.GetStringValue3(), -1, -1, 1f, 1f, 1f) + name,
                                 count);
        }
        return "error";
    }


    /// <summary>
    /// The enum value indexes gift_pass directly.
    /// </summary>
    public static uint getGiftBenefitCount(GIFT_BENEFIT type)
    {
        return DbManager.Instance.gift_pass[(int)type];
    }

    public static bool isGiftBenefitSecret(GIFT_BENEFIT type)
    {
        if (type == GIFT_BENEFIT.GIFT_BENEFIT_RAINBOW)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Only "iGoldGift" maps to the gold counter. Any other name, including an empty or unknown
    /// one, reads the rainbow counter.
    /// </summary>
    public static uint getGiftBenefitCount(string itemName)
    {
        if ("iGoldGift" == itemName)
        {
            return DbManager.Instance.gift_pass[(int)GIFT_BENEFIT.GIFT_BENEFIT_GOLD];
        }
        else
        {
            return DbManager.Instance.gift_pass[(int)GIFT_BENEFIT.GIFT_BENEFIT_RAINBOW];
        }
    }

    public static bool isGiftBenefitSecret(string itemName)
    {
        if ("iRainbowGift" == itemName)
        {
            return true;
        }
        return false;
    }
    /// <summary>
    /// Converts the stored gift_pass_time to app-local time.
    /// </summary>
    public static DateTime getGiftBenefitLimit()
    {
        return Api.GetAppLocalTimeFromTime(DbManager.Instance.gift_pass_time);
    }

    /// <summary>
    /// Inclusive comparison: the period still counts as active at the exact limit instant.
    /// </summary>
    public static bool isGiftBenefitPeriod()
    {
        return GetAppLocalTimeFromTime(Api.GetRealtimeFromServer()) <= getGiftBenefitLimit();
    }

    /// <summary>
    /// Forwards the slot unchanged to DbManager.getBonusStone.
    /// </summary>
    public static uint[] getBonusStone(int slot)
    {
        return DbManager.Instance.getBonusStone(slot);
    }

    public static uint getCrystal()
    {
        return DbManager.Instance._colorStone;
    }

    /// <summary>
    /// _colorStones holds six colours by index: 0 fire, 1 water, 2 wind, 3 soil, 4 light, 5 dark.
    /// </summary>
    public static uint getFireStone()
    {
        return DbManager.Instance._colorStones[0];
    }

    public static uint getWaterStone()
    {
        return DbManager.Instance._colorStones[1];
    }
    public static uint getWindStone()
    {
        return DbManager.Instance._colorStones[2];
    }

    public static uint getSoilStone()
    {
        return DbManager.Instance._colorStones[3];
    }

    public static uint getLightStone()
    {
        return DbManager.Instance._colorStones[4];
    }

    public static uint getDarkStone()
    {
        return DbManager.Instance._colorStones[5];
    }

}
}
