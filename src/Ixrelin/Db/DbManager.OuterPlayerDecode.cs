/*
 * Turns server byte blobs into in-memory player, deck and card records, pads the list of players
 * to follow with generated players taken from sheet records, copies network ranking data into
 * local ranking objects, merges global counters, and reads a region block out of a raw save buffer
 * at fixed offsets. Player decoding runs in layers: a version number chosen per blob decides which
 * fields the deck, job card and support card decoders read. Every decoder reads its bytes even
 * when it has no target object, so the stream stays aligned. Failures while decoding a single blob
 * leave that player cleared instead of stopping the batch.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Ixrelin.Network;
using Ixrelin.Field;

namespace Ixrelin.Db {

public partial class DbManager : IManager
{
    /// <summary>
    /// Reads one deck from the stream into deck, or only consumes its bytes when deck is null. The
    /// stored support card count may differ from the deck's array length. Extra encoded cards are
    /// read and dropped, and array slots past the encoded count are cleared. For example, count 3
    /// with a 4-slot array decodes slots 0 to 2 and clears slot 3.
    /// </summary>
    private static void DecodeOuterPlayerDeck(DbManager.OuterPlayerDeck deck, IxrelinDecoder dec,uint version)
    {
        DbManager.OuterPlayerJobCard jobCard;
        
        if (deck!=null)
        {
            jobCard = deck.jobCard;
        }
        else
        {
            jobCard = null;
        }
        
        // The job card comes first in every version, ahead of the support card count.
        DecodeOuterPlayerJobCard(jobCard,dec,version);
        uint count = dec.ReadUI32();
        uint i;
        
        for (i = 0; i < count; i++)
        {
            DbManager.OuterPlayerSupportCard supportCard;
            
            // A null target still makes DecodeOuterPlayerSupportCard read the card's bytes, which
            // keeps the position right for the fields after it.
            if (deck!=null&&i<deck.supportCards.Length)
            {
                supportCard = deck.supportCards[i];
            }
            else
            {
                supportCard = null;
            }
            
            DecodeOuterPlayerSupportCard(supportCard,dec,version);
        }

        if (deck!=null)
        {
            // i resumes from the encoded count, so only the unused trailing slots are cleared.
            for (; i < deck.supportCards.Length; i++)
            {
                deck.supportCards[i].Clear();
            }
        }

        // Before version 5 the deck holds numeric equipment and job selections. From version 5 on
        // it holds string ids, and the fields of the other format are reset so no stale values
        // survive a reload.
        if (version < 5)
        {
            ushort selectEquipment = dec.ReadUI16();
            
            if (deck!=null)
            {
                deck.selectEquipment = selectEquipment;
            }
            
            // Version 0 has no job selection in the stream, so it defaults to 0.
            if (version >= 1)
            {
                ushort selectJob = dec.ReadUI16();
                
                if (deck!=null)
                {
                    deck.selectJob = selectJob;
                }
            }
            else if (deck!=null)
            {
                deck.selectJob = 0;
            }

            if (deck!=null)
            {
                deck.weaponId = string.Empty;
                deck.jobId = string.Empty;
            }
        }
        else
        {
            string weaponId = dec.ReadStr();
            string jobId = dec.ReadStr();
            
            if (deck!=null)
            {
                deck.selectEquipment = 0;
                deck.selectJob = 0;
                deck.weaponId = weaponId;
                deck.jobId = jobId;
            }
        }
        
        if (deck!=null)
        {
            // Repair runs once all fields are set, whichever format branch was taken.
            deck.Repair();
        }
    }

    /// <summary>
    /// Reads all the job card fields first, including those gated by version, and returns before
    /// writing anything when jobCard is null. The card name is built from a symbol letter and a
    /// four-digit number. For example, symbol 2 and number 37 give "jr0037".
    /// </summary>
    private static void DecodeOuterPlayerJobCard(DbManager.OuterPlayerJobCard jobCard, IxrelinDecoder dec,uint version)
    {
        ushort jobNamaber = dec.ReadUI16();
        byte jobSymbol = dec.ReadUI8();
        byte abilityLevel = dec.ReadUI8();
        byte completeSheetCount = 0;

        bool classChange = false;
        byte add_job_type = 0;

        // Each newer version appends one byte. Version 4 adds the sheet count, 6 adds a flags byte
        // and 7 adds the extra job type. Older versions keep the zero or false defaults.
        if (version >= 4)
        {
            completeSheetCount = dec.ReadUI8();
        }

        if (version >= 6)
        {
            byte flags = dec.ReadUI8();
            // Only bit 0 of the flags byte is used here, and the other bits are ignored.
            classChange = (flags&0x01) != 0;
        }

        if (version >= 7)
        {
            add_job_type = dec.ReadUI8();
        }

        if (jobCard == null)
        {
            return;
        }

        char jobSymbolChar;
        
        switch (jobSymbol)
        {
        case 1:
            jobSymbolChar = 's';
            break;
        case 2:
            jobSymbolChar = 'r';
            break;
        case 3:
            jobSymbolChar = 'm';
            break;
        case 4:
            jobSymbolChar = 'f';
            break;
        default:
            jobSymbolChar = '\0';
            break;
        }

        // An unknown symbol or a zero number falls back to the fixed name "js0101", so the card
        // always has a name.
        if (jobSymbolChar!='\0'&&jobNamaber!=0)
        {
            jobCard.cardName = "j" + jobSymbolChar + jobNamaber.ToString("D4");
        }
        else
        {
            jobCard.cardName = "js0101";
        }
        
        jobCard.ability_level = abilityLevel;
        jobCard.complete_sheet_count = completeSheetCount;
        jobCard.classChange = classChange;
        jobCard.add_job_type = add_job_type;
    }

    /// <summary>
    /// Reads the support card fields, adding skill_level from version 3 on, and returns after
    /// reading when supportCard is null. A nonzero number becomes a name such as "c0012" for 12.
    /// Number 0 gives an empty name, which marks an empty slot.
    /// </summary>
    private static void DecodeOuterPlayerSupportCard(DbManager.OuterPlayerSupportCard supportCard, IxrelinDecoder dec,uint version)
    {
        ushort cardNumber = dec.ReadUI16();
        ushort factor = dec.ReadUI16();
        byte level = dec.ReadUI8();
        byte abilityLevel = dec.ReadUI8();
        ushort skill_level = 0;
        
        if (version >= 3)
        {
            skill_level = dec.ReadUI16();
        }
        
        if (supportCard == null)
        {
            return;
        }
        
        if (cardNumber!=0)
        {
            supportCard.cardName = "c" + cardNumber.ToString("D4");
        }
        else
        {
            supportCard.cardName = string.Empty;
        }
        
        supportCard.factor = factor;
        supportCard.ability_level = abilityLevel;
        supportCard.level = level;
        supportCard.skill_level = skill_level;
    }

    /// <summary>
    /// Formats the first 6 bytes as lowercase two-digit hex, giving a 12-character id. For example,
    /// bytes 0A FF start the id with "0aff". Bytes past index 5 are not used, and the array must
    /// hold at least 6 bytes.
    /// </summary>
    private static string DecodeUserId(byte[] bytes)
    {
        System.Text.StringBuilder builder = new System.Text.StringBuilder();

        for (int i = 0; i < 6; i++)
        {
            builder.Append(bytes[i].ToString("x2"));
        }
        
        return builder.ToString();
    }

    private static void DecodeOuterPlayerImpl2(DbManager.OuterPlayer player, IxrelinDecoder dec,uint version)
    {
        // The id field always takes 8 bytes of the stream, even though DecodeUserId uses only 6 of
        // them.
        byte[] userIdRawData = dec.ReadBytes(8);
        string playerName = dec.ReadStr();
        string comment = dec.ReadStr();
        long lastLoginTime = dec.ReadSI64();
        ushort jobLevel = dec.ReadUI16();
        ushort currentDeck = dec.ReadUI16();

        player.userId = DecodeUserId(userIdRawData);
        player.playerName = playerName;
        player.comment = comment;
        player.lastLoginTime = lastLoginTime;
        player.jobLevel = jobLevel;
        player.currentDeck = currentDeck;
        // Like the support cards within a deck, the deck count in the stream need not match
        // player.decks.Length.
        uint deckCount = dec.ReadUI32();
        uint i;
        
        //コピーするデータ数が
        // デコードする数より少ない場合はデコードする数でループ(mode版1以前の場合)
        // コピーするデータ数以上はコピーするデータ数で止める
        for (i = 0; i < deckCount; i++)
        {
            DbManager.OuterPlayerDeck deck;
            
            if (i<player.decks.Length)
            {
                deck = player.decks[i];
            }
            else
            {
                deck = null;
            }
            
            DecodeOuterPlayerDeck(deck,dec,version);
        }

        //残りのデッキを削除
        for (; i < player.decks.Length; i++)
        {
            player.decks[i].Clear();
        }

        // Version 0 ends after the decks, so the else branch resets every later field to empty
        // defaults.
        if (version >= 1)
        {
            DecodeOuterPlayerSupportCard(player.rentalCard,dec,version);
            player.fairyId = dec.ReadStr();
            
            if (version >= 2)
            {
                player.currentRegion = dec.ReadUI16();
                player.currentGadget = dec.ReadUI16();
            }
            else
            {
                player.currentRegion = 0;
                player.currentGadget = 0;
            }

            // The two ranking indexes, the flags byte and the last string are optional tails. Each
            // is read only while bytes remain, so a shorter blob of the same version still decodes
            // with zero or empty defaults.
            if (!dec.IsEof())
            {
                player.lastWeeklyRankingRankIndex = dec.ReadUI8();
                player.lastEventRankingRankIndex = dec.ReadUI8();
            }
            else
            {
                player.lastWeeklyRankingRankIndex = 0;
                player.lastEventRankingRankIndex = 0;
            }

            if (!dec.IsEof())
            {
                // The byte is cast straight to the flag enum, so unknown bits are kept as they
                // are.
                player.flags = (OuterPlayerFlag) dec.ReadUI8();
            }
            else
            {
                player.flags = OuterPlayerFlag.None;
            }

            if (!dec.IsEof())
            {
                player.facebookId = dec.ReadStr();
            }
            else
            {
                player.facebookId = string.Empty;
            }
        }
        else
        {
            player.rentalCard.Clear();
            player.fairyId = string.Empty;
            player.currentRegion = 0;
            player.currentGadget = 0;
            player.lastWeeklyRankingRankIndex = 0;
            player.lastEventRankingRankIndex = 0;
            player.flags = OuterPlayerFlag.None;
            player.facebookId = string.Empty;
        }
    }

    /// <summary>
    /// The blob starts with a 32-bit version. Versions 0 to 7 share one decoder that branches on
    /// the version inside. Any other value clears the player and reads nothing more.
    /// </summary>
    private static void DecodeOuterPlayer(DbManager.OuterPlayer player, IxrelinDecoder dec)
    {
        uint version = dec.ReadUI32();
        
        switch (version)
        {
        case 0:
        case 1:
        case 2:
        case 3:
        case 4:
        case 5:
        case 6:
        case 7:
            DecodeOuterPlayerImpl2(player,dec,version);
            break;
        default:
            player.Clear();
            break;
        }
    }

    /// <summary>
    /// Builds one new player per blob, so the result has the same length and order as rawData. Any
    /// exception during a blob's decode leaves that entry cleared instead of aborting the rest.
    /// </summary>
    private static DbManager.OuterPlayer[] _DecodeOuterPlayers(List<byte[]> rawData)
    {
        DbManager.OuterPlayer[] outerPlayers = new DbManager.OuterPlayer[rawData.Count];
        
        for (int i = 0; i < rawData.Count; i++)
        {
            outerPlayers[i] = new DbManager.OuterPlayer();
            try
            {
                IxrelinDecoder dec = new IxrelinDecoder(rawData[i]);
                DecodeOuterPlayer(outerPlayers[i], dec);
            }
            catch
            {
                outerPlayers[i].Clear();
            }
        }

        return outerPlayers;
    }

    /// <summary>
    /// Fills a player from a sheet record instead of from network data. Deck 0 must exist with at
    /// least four support card slots. The record's getters feed names, levels, ability levels and
    /// skill levels slot by slot. The narrowing casts keep only the low bits in C#'s default
    /// unchecked context, so 300 cast to byte becomes 44.
    /// </summary>
    public static void SetupOuterPlayer(
        ref DbManager.OuterPlayer player,
        DataSheet.GammaSheet.GammaRecord elemOuterPlayer)
    {
        // Every generated player gets the same id from the Api call, not a decoded one.
        player.userId = Api.GetNoneFollowUserId();
        player.playerName = Gui.Util.GetGuiText(elemOuterPlayer.GetCategory()).GetText();
        player.comment = Gui.Util.GetGuiText(elemOuterPlayer.GetIcon()).GetText();
        
        player.jobLevel = (ushort)elemOuterPlayer.GetRank();
        
        player.fairyId = elemOuterPlayer.GetTooltip();
        
        player.decks[0].jobCard.cardName = elemOuterPlayer.GetPrefab();
        player.decks[0].supportCards[0].cardName = elemOuterPlayer.GetSound();
        player.decks[0].supportCards[1].cardName = elemOuterPlayer.GetEffect();
        player.decks[0].supportCards[2].cardName = elemOuterPlayer.GetDescription();
        player.decks[0].supportCards[3].cardName = elemOuterPlayer.GetAnimation();
		
        player.decks[0].supportCards[0].level = (byte)elemOuterPlayer.GetCost();
        player.decks[0].supportCards[1].level = (byte)elemOuterPlayer.GetDamage();
        player.decks[0].supportCards[2].level = (byte)elemOuterPlayer.GetArmor();
        player.decks[0].supportCards[3].level = (byte)elemOuterPlayer.GetMaxLevel();
		
        player.decks[0].supportCards[0].ability_level = (byte)elemOuterPlayer.GetDuration();
        player.decks[0].supportCards[1].ability_level = (byte)elemOuterPlayer.GetHealth();
        player.decks[0].supportCards[2].ability_level = (byte)elemOuterPlayer.GetCooldown();
        player.decks[0].supportCards[3].ability_level = (byte)elemOuterPlayer.GetBuffDuration();
        
        player.decks[0].supportCards[0].skill_level = (ushort)elemOuterPlayer.GetRange();
        player.decks[0].supportCards[1].skill_level = (ushort)elemOuterPlayer.GetSpeed();
        player.decks[0].supportCards[2].skill_level = (ushort)elemOuterPlayer.GetRadius();
        player.decks[0].supportCards[3].skill_level = (ushort)elemOuterPlayer.GetStock();

        // Repair runs only after all four slots and the job card are assigned.
        player.decks[0].Repair();
        
        
        //レンタルサポートカード
        player.rentalCard.cardName = elemOuterPlayer.GetFlavor();
        player.rentalCard.level = (byte)elemOuterPlayer.GetPrice();
        player.rentalCard.ability_level = (byte)elemOuterPlayer.GetTier();
        player.rentalCard.skill_level = (ushort)elemOuterPlayer.GetWeight();
        
        // Sets the last login to 60 seconds before the server's current time.
        player.lastLoginTime = (long)Api.GetRealtimeFromServer()-60;
    }

    /// <summary>
    /// Replaces the list of players to follow, tops it up with generated players, and then
    /// increments the reload counter once per call.
    /// </summary>
    public void SetOuterPlayers(List<byte[]> rawData)
    {
        _outerPlayers = _DecodeOuterPlayers(rawData);
        RepairOuterPlayer();
        _outerPlayerReloadCount++;
    }

    /// <summary>
    /// Pads _outerPlayers up to the resident count "SelectBattleFollowPlayerCount", which defaults
    /// to 5. Padding uses records named outer_reserve_00, outer_reserve_01 and so on, in random
    /// order. It never trims a list that is already long enough. For example, a need of 5 with 2
    /// players and 4 records generates 3 players. The same need with 7 players changes nothing.
    /// </summary>
    public void RepairOuterPlayer()
    {
        int needLength = Field.Api.GetResidentInteger("SelectBattleFollowPlayerCount",5);
        int number;

        if (_outerPlayers==null)
        {
            number = 0;
        }
        else
        {
            number = _outerPlayers.Length;
        }

        if (number<needLength)
        {
            var elems = new List<DataSheet.GammaSheet.GammaRecord>();

            int i = 0;
            // The scan stops at the first missing number, so a gap hides every record after it.
            for (;;i++)
            {
                DataSheet.GammaSheet.GammaRecord elem = DataSheet.GammaSheet.Find("outer_reserve_" + i.ToString("D2"));
                if (elem ==null)
                {
                    break;
                }
                elems.Add(elem);
            }
            
            DataSheet.GammaSheet.GammaRecord[] array = new DataSheet.GammaSheet.GammaRecord[elems.Count];
            
            // Draws a random remaining record and removes it, giving a shuffle without repeats.
            // elems never empties before the loop ends, since array.Length equals its starting
            // count.
            for (i = 0; i < array.Length; i++)
            {
                int r = (int)(Common.Random.GetInstance().GetUnsignedInteger() % elems.Count);
                
                array[i] = elems[r];
                elems.Remove(elems[r]);
            }
            
            // When there are too few records, the list ends up shorter than needLength.
            int generateCount = needLength - number;
            if (generateCount>array.Length)
            {
                generateCount = array.Length;
            }
            
            OuterPlayer[] newArray = new OuterPlayer[number + generateCount];
            // Existing players keep their positions at the front, and generated ones follow.
            for (i = 0; i < number; i++)
            {
                newArray[i] = _outerPlayers[i];
            }
            
            for (i = 0; i < generateCount ; i++)
            {
                OuterPlayer newPlayer = new OuterPlayer();
                SetupOuterPlayer(ref newPlayer, array[i]);
                newArray[i + number] = newPlayer;
            }
            _outerPlayers = newArray;
        }
    }

    /// <summary>
    /// Keeps only the first player and then pads back to the required count. The list needs at
    /// least one entry beforehand.
    /// </summary>
    public void SetOuterPlayerOne()
    {
        OuterPlayer[] array = new OuterPlayer[]{_outerPlayers[0]};
        _outerPlayers = array;
        
        RepairOuterPlayer();
    }

    /// <summary>
    /// The following, followers and found lists are decoded the same way but, unlike
    /// SetOuterPlayers, are not padded.
    /// </summary>
    public void SetFollowingOuterPlayers(List<byte[]> rawData)
    {
        _followingOuterPlayers = _DecodeOuterPlayers(rawData);
    }

    public void SetFollowersOuterPlayers(List<byte[]> rawData)
    {
        _followersOuterPlayers = _DecodeOuterPlayers(rawData);
    }

    public void SetFoundOuterPlayers(List<byte[]> rawData)
    {
        _foundOuterPlayers = _DecodeOuterPlayers(rawData);
    }

    /// <summary>
    /// A null blob gives a null player. Any other blob gives a new player, cleared if decoding
    /// throws.
    /// </summary>
    public void SetSingleOuterPlayer(out OuterPlayer player, byte[] rawData)
    {
        if (rawData==null)
        {
            player = null;
            return;
        }
        
        player = new DbManager.OuterPlayer();
        try
        {
            IxrelinDecoder dec = new IxrelinDecoder(rawData);
            DecodeOuterPlayer(player, dec);
        }
        catch
        {
            player.Clear();
        }
    }

    /// <summary>
    /// The ranking getters return whatever the matching Set method last stored.
    /// </summary>
    public RankingData WeeklyRanking
    {
        get
        {
            return _weeklyRanking;
        }
    }

    public RankingData WeeklyRankingFacebook
    {
        get
        {
            return _weeklyRankingFacebook;
        }
    }
    
    public RankingData EventRanking
    {
        get
        {
            return _eventRanking;
        }
    }
    
    public RankingData LastWeeklyRanking
    {
        get
        {
            return _lastWeeklyRanking;
        }
    }

    public RankingData LastWeeklyRankingFacebook
    {
        get
        {
            return _lastWeeklyRankingFacebook;
        }
    }
    
    public RankingData LastEventRanking
    {
        get
        {
            return _lastEventRanking;
        }
    }

    /// <summary>
    /// Copies rank, count and score directly and decodes the embedded player blob. A decode failure
    /// only clears the player, so the scores are still kept.
    /// </summary>
    private static RankingRecordDetail DecodeRankingRecordDetail(Network.RankingRecordDetail src)
    {
        RankingRecordDetail dest = new RankingRecordDetail();
        dest.rank = src.rank;
        dest.count = src.count;
        dest.score = src.score;
        
        try
        {
            IxrelinDecoder dec = new IxrelinDecoder(src.data);
            DecodeOuterPlayer(dest.player, dec);
        }
        catch
        {
            dest.player.Clear();
        }
        return dest;
    }

    /// <summary>
    /// Copies the border values and converts each reward entry into a new local reward object,
    /// keeping their order.
    /// </summary>
    private static RankingBorderInfo ConvertRankingBorderInfo(Network.RankingBorderInfo rawData)
    {
        DbManager.RankingBorderInfo newData = new DbManager.RankingBorderInfo();
        
        newData.rank = rawData.rank;
        newData.count = rawData.count;
        newData.score = rawData.score;

        foreach (Network.RankingRewardInfo rewardInfo in rawData.rewards)
        {
            DbManager.RankingRewardInfo newRewardInfo = new DbManager.RankingRewardInfo();
            newRewardInfo.trigerMailId = rewardInfo.trigerMailId;
            newRewardInfo.trigerMailCount = rewardInfo.trigerMailCount;
            
            newData.rewards.Add(newRewardInfo);
        }
        
        return newData;
    }
    
    /// <summary>
    /// Builds a new local RankingData from the network one, copying every list in order. It decodes
    /// each player in the top and own-rank lists separately through DecodeRankingRecordDetail.
    /// </summary>
    private static RankingData ConvertRankingData(Network.RankingData rawData)
    {
        DbManager.RankingData newData = new DbManager.RankingData();

        foreach (var rankingId in rawData.rankingIdList)
        {
            newData.rankingIdList.Add(rankingId);
        }
        
        foreach (Network.RankingRecord record in rawData.myRecords)
        {
            DbManager.RankingRecord newRecord = new DbManager.RankingRecord();
            newRecord.rank = record.rank;
            newRecord.count = record.count;
            newRecord.score = record.score;

            newData.myRecords.Add(newRecord);
        }
        
        // When there is no record above, aboveRecord keeps the defaults of the new object.
        if (rawData.aboveRecord != null)
        {
            newData.aboveRecord.rank = rawData.aboveRecord.rank;
            newData.aboveRecord.score = rawData.aboveRecord.score;
        }

        foreach (KeyValuePair<int,int> pair in rawData.borderScores)
        {
            newData.borderScores.Add(pair.Key,pair.Value);
        }
        
        foreach (Network.RankingRecordDetail recordDetail in rawData.topRanking)
        {
            newData.topRanking.Add(DecodeRankingRecordDetail(recordDetail));
        }

        foreach (Network.RankingRecordDetail recordDetail in rawData.myRanking)
        {
            newData.myRanking.Add(DecodeRankingRecordDetail(recordDetail));
        }
        
        foreach (Network.RankingBorderInfo borderInfo in rawData.borderInfoList)
        {
            newData.borderInfoList.Add(ConvertRankingBorderInfo(borderInfo));
        }
        
        return newData;
    }

    public void SetWeeklyRanking(Network.RankingData rawData)
    {
        _weeklyRanking = ConvertRankingData(rawData);
    }

    public void SetWeeklyRankingFacebook(Network.RankingData rawData)
    {
        _weeklyRankingFacebook = ConvertRankingData(rawData);
    }

    public void SetEventRanking(Network.RankingData rawData)
    {
        _eventRanking = ConvertRankingData(rawData);
    }

    public void SetLastWeeklyRanking(Network.RankingData rawData)
    {
        _lastWeeklyRanking = ConvertRankingData(rawData);
    }
    
    public void SetLastWeeklyRankingFacebook(Network.RankingData rawData)
    {
        _lastWeeklyRankingFacebook = ConvertRankingData(rawData);
    }

    public void SetLastEventRanking(Network.RankingData rawData)
    {
        _lastEventRanking = ConvertRankingData(rawData);
    }
    
    /// <summary>
    /// Merges counters and keeps the larger value per key. For example, a stored 10 stays 10 when 7
    /// arrives and becomes 12 when 12 arrives. Unknown keys are added, and keys missing from the
    /// input are kept unchanged.
    /// </summary>
    public void SetGlobalCounter(Dictionary<string,long> globalCounter)
    {
        foreach(KeyValuePair<string, long> pair in globalCounter)
        {
            if (_globalCounter.ContainsKey(pair.Key))
            {
                if (_globalCounter[pair.Key] < pair.Value)
                {
                    _globalCounter[pair.Key] = pair.Value;
                }
            }
            else
            {
                _globalCounter.Add(pair.Key,pair.Value);
            }
        }
    }
    
    /// <summary>
    /// An unknown id reads as 0.
    /// </summary>
    public long GetGlobalCounter(string id)
    {
        if (_globalCounter.ContainsKey(id))
        {
            return _globalCounter[id];
        }
        else
        {
            return 0;
        }
    }

    /// <summary>
    /// Reads the region block from a raw save buffer using a fixed sequential layout. It starts at
    /// the Api-provided offset plus STORY_FLAG_MAX bytes. Each read or skip advances offset by the
    /// field's size, so changing any size shifts every field after it. BitConverter uses the
    /// platform's byte order. A buffer shorter than the layout throws, and nothing here catches it.
    /// </summary>
    private RegionSaveData GetRegionSaveData(byte[] savedata)
    {
        RegionSaveData save_data = new RegionSaveData();

        // A null buffer returns an empty RegionSaveData with default fields.
        if (savedata == null)
            return save_data;

        int offset = Network.Api.GetRegionSaveDataOffset();		//!< リージョンデータの開始アドレス

        offset += STORY_FLAG_MAX;

        save_data.regionSaveDataVersion = BitConverter.ToUInt16(savedata, offset);
        offset += 2;

        save_data.regionBgmIndex = BitConverter.ToUInt16(savedata, offset);
        offset += 2;

        save_data.gadgetTopBgmIndex = BitConverter.ToUInt16(savedata, offset);
        offset += 2;

        save_data.gadgetBottomBgmIndex = BitConverter.ToUInt16(savedata, offset);
        offset += 2;

        save_data.crowdIndex = BitConverter.ToUInt16(savedata, offset);
        offset += 2;

        save_data.mapsetIndex = BitConverter.ToUInt16(savedata, offset);
        offset += 2;

        save_data.regionTextureIndex = BitConverter.ToUInt16(savedata, offset);
        offset += 2;

        offset += 2; // reserve

        // Each of the 192 pool entries takes 16 bytes: a 4-byte flag, 2 skipped bytes, a 2-byte
        // index, 4 skipped bytes and a 4-byte state value. The action field is left null.
        save_data.statePools = new StatePoolSaveData[192];
        for (int i = 0; i < save_data.statePools.Length; ++i)
        {
            StatePoolSaveData save_pool = new StatePoolSaveData((uint)i);
            save_pool.localFlag = BitConverter.ToUInt32(savedata, offset);
            offset += 4;
            offset += 2; // backgroundBgmIndex
            save_pool.gadgetLocalBgmIndex = BitConverter.ToUInt16(savedata, offset);
            offset += 2;
            offset += 4; // knockback_direction
            save_pool.currentStateChange = BitConverter.ToUInt32(savedata, offset);
            offset += 4;
            save_pool.action = null;
            save_data.statePools[i] = save_pool;
        }

        offset += 8; // padding

        // This is a run of 11 two-byte indexes, 22 bytes in all.
        save_data.colosseumBattleInfoIndex = new ushort[11];

        for (int i = 0; i < save_data.colosseumBattleInfoIndex.Length; ++i)
        {
            save_data.colosseumBattleInfoIndex[i] = BitConverter.ToUInt16(savedata, offset);
            offset += 2;
        }

        save_data.colosseumBattleStage = BitConverter.ToUInt16(savedata, offset);
        offset += 2;

        save_data.colosseumBattlePreset = new ushort[3];

        for (int i = 0; i < save_data.colosseumBattlePreset.Length; ++i)
        {
            save_data.colosseumBattlePreset[i] = BitConverter.ToUInt16(savedata, offset);
            offset += 2;
        }

        save_data.colosseumBattleEntryLevel = BitConverter.ToUInt16(savedata, offset);
        offset += 2;

        save_data.regionEnemyKillCount = BitConverter.ToUInt32(savedata, offset);
        offset += 4;

        save_data.regionMaxBattleScore = BitConverter.ToUInt32(savedata, offset);
        offset += 4;

        offset += 4; // padding

        save_data.regionOneShotBgmIndex = BitConverter.ToUInt16(savedata, offset);
        offset += 2;

        offset += 2; // padding

        save_data.actionStateExecBits = new uint[2];
        for (int i = 0; i < save_data.actionStateExecBits.Length; ++i)
        {
            save_data.actionStateExecBits[i] = BitConverter.ToUInt32(savedata, offset);
            offset += 4;
        }

        save_data.regionSaveDataWork = new uint[CHALLENGE_REGION_CLEAR_GADGET_MAX];
        for (int i = 0; i < save_data.regionSaveDataWork.Length; ++i)
        {
            save_data.regionSaveDataWork[i] = BitConverter.ToUInt32(savedata, offset);
            offset += 4;
        }

        offset += 832; // padding

        // Each boss entry takes 32 fixed bytes, then two arrays of STORY_FLAG_MAX two-byte values,
        // then QUEST_MASK_MAX skipped bytes.
        save_data.boss = new BossSaveData[CHALLENGE_REGION_CLEAR_GADGET_MAX];

        for (int i = 0; i < CHALLENGE_REGION_CLEAR_GADGET_MAX; ++i)
        {
            BossSaveData boss = new BossSaveData();
            boss.time = BitConverter.ToUInt64(savedata, offset);
            offset += 8;
            boss.currentGadget = BitConverter.ToUInt16(savedata, offset);
            offset += 2;
            offset++; // invincible
            // Reads a single byte widened to char, unlike the multi-byte fields around it.
            boss.step = (char)savedata[offset];
            offset++;
            boss.bossFlag = BitConverter.ToUInt32(savedata, offset);
            offset += 4;
            boss.repopValue = BitConverter.ToUInt16(savedata, offset);
            offset += 2;
            boss.currentAddLevel = BitConverter.ToUInt16(savedata, offset);
            offset += 2;
            offset += 2; // currentActionStart
            boss.targetRepopValue = BitConverter.ToUInt16(savedata, offset);
            offset += 2;
            boss.battleCount = BitConverter.ToUInt16(savedata, offset);
            offset += 2;
            boss.targetBattleCount = BitConverter.ToUInt16(savedata, offset);
            offset += 2;
            offset += 4; // failed, padding

            boss.hiddenHitGadget = new ushort[STORY_FLAG_MAX];
            for (int j = 0; j < STORY_FLAG_MAX; ++j)
            {
                boss.hiddenHitGadget[j] = BitConverter.ToUInt16(savedata, offset);
                offset += 2;
            }

            boss.hiddenMissGadget = new ushort[STORY_FLAG_MAX];
            for (int j = 0; j < STORY_FLAG_MAX; ++j)
            {
                boss.hiddenMissGadget[j] = BitConverter.ToUInt16(savedata, offset);
                offset += 2;
            }

            offset += QUEST_MASK_MAX;

            save_data.boss[i] = boss;
        }

        save_data.regionFlag = BitConverter.ToUInt32(savedata, offset);
        offset += 4;
        save_data.currentGadget = BitConverter.ToUInt16(savedata, offset);
        offset += 2;

        offset += 10; // padding

        List<ItemInfo> item_list = new List<ItemInfo>();

        // Each of the STORY_FLAG_MAX item slots takes 20 bytes. Only slots with a nonzero item
        // number reach itemList, so its length can be anything from 0 to STORY_FLAG_MAX.
        for (int i = 0; i < STORY_FLAG_MAX; ++i)
        {
            ushort gadgetItemno = BitConverter.ToUInt16(savedata, offset);
            offset += 2;
            offset += 2; // pad
            uint quantity = BitConverter.ToUInt32(savedata, offset);
            offset += 4;

            offset += 4; // gadgetId
            offset += 4; // massageId
            offset += 4; // useType

            if (gadgetItemno > 0)
            {
                ItemInfo itemInfo = new ItemInfo();
                itemInfo.itemId = gadgetItemno;
                itemInfo.itemCount = quantity;
                item_list.Add(itemInfo);
            }
        }

        save_data.itemList = item_list.ToArray();
        
        // Reward visits exist only for the first 96 of the 192 pools, with two 32-byte slots each.
        // A slot is kept only when its end time is positive, so a pool can get 0, 1 or 2 visits.
        for (int poolCount = 0; poolCount < 96; ++poolCount)
        {
            StatePoolSaveData saveData = save_data.statePools[poolCount];
            List<RewardVisit> rewardVisit = new List<RewardVisit>();

            for (int j = 0; j < 2; ++j)
            {
                RewardVisit reward = new RewardVisit();
                reward.startTime = BitConverter.ToInt64(savedata, offset);
                offset += 8;
                reward.endTime = BitConverter.ToInt64(savedata, offset);
                offset += 8;
                reward.reward = BitConverter.ToUInt16(savedata, offset);
                offset += 2;
                offset += 14; // padding

                if (reward.endTime > 0)
                {
                    rewardVisit.Add(reward);
                }
            }

            saveData.rewardVisit = rewardVisit.ToArray();
        }

        List<RouteLock> lockData = new List<RouteLock>();

        // Each route lock takes 16 bytes, holding four 4-byte condition totals.
        for (int i = 0; i < CHALLENGE_REGION_CLEAR_GADGET_MAX; ++i)
        {
            RouteLock route = new RouteLock();
            route.conditionTotalValue = new uint[4];
            for (int j = 0; j < route.conditionTotalValue.Length; ++j)
            {
                route.conditionTotalValue[j] = BitConverter.ToUInt32(savedata, offset);
                offset += 4;
            }

            lockData.Add(route);
        }

        save_data.routeLockList = lockData.ToArray();

        offset += STORY_FLAG_MAX;

        return save_data;
    }
}

} // namespace Ixrelin.Db
