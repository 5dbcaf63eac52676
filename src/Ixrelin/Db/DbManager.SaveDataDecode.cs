/*
 * Decodes fixed-layout binary save buffers into DbManager state. Each decoder walks its buffer
 * with a running byte offset, reading fields in order and stepping over bytes it does not keep, so
 * every read depends on all the advances before it. GetTemporarySaveData builds and returns a new
 * TemporarySaveData, filters its action sequence and sets the MainLoop battle flags.
 * ServerToWareHouseServerSaveData and ServerToPartyItemServerSaveData write straight into the
 * manager's fields and then refresh the stored MD5 values. UpdateMaterialCardInfo is run after the
 * warehouse load, and UpdateRegionName rebuilds a display key from the selected region.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Ionic.Zlib;
using Ixrelin.DataSheet;
using Ixrelin.Network;
using Ixrelin.Field;

namespace Ixrelin.Db
{
    public partial class DbManager  : IManager
    {
        /// <summary>
        /// Returns a TemporarySaveData decoded from savedata, or an empty one when savedata is
        /// null. After decoding it removes some action sequences, shifts their reward slots, and
        /// may strip or replace battle actions based on item and MainLoop flags.
        /// </summary>
        private TemporarySaveData GetTemporarySaveData(byte[] savedata)
        {
            TemporarySaveData data = new TemporarySaveData();
            // On null input the arrays and actionSequence stay unset, and MainLoop.SeBanishBattle
            // is not called, so the banish flag keeps whatever value it already had.
            if( savedata == null )
            {
                return data;
            }
            // The start offset comes from the network API, not from the buffer itself, so every
            // later read is relative to it.
            int pos = Ixrelin.Network.Api.GetTemporarySaveDataOffset();
            data.targetGadgetId = BitConverter.ToUInt16( savedata, pos );
            pos += 2;
            data.type = (ActionSequenceType)savedata[ pos ];
            pos += 1;
            // One byte after the type is skipped to keep the next 4-byte hash at its expected
            // position.
            pos += 1;
            data.hash = BitConverter.ToUInt32( savedata, pos );
            pos += 4;
            data.actionSequenceServerId16 = BitConverter.ToUInt16( savedata, pos );
            pos += 2;
            pos += 2;
            data.overDriveValue = BitConverter.ToInt16( savedata, pos );
            pos += 2;
            data.hasFootHold = BitConverter.ToUInt16( savedata, pos );
            pos += 2;
            data.actionSequenceServerId32 = BitConverter.ToUInt32( savedata, pos );
            pos += 4;
            data.advantageJob = BitConverter.ToUInt16( savedata, pos );
            pos += 2;
            data.advantageLevel = BitConverter.ToUInt16( savedata, pos );
            pos += 2;
            data.partyQuestServerUniqueIndex = BitConverter.ToUInt32( savedata, pos );
            pos += 4;
            // A 116-byte block and three 4-byte fields are skipped (128 bytes in all) before the
            // item mask; changing any of these advances moves every later field.
            pos += 116;
            pos += 4;
            pos += 4;
            pos += 4;
            // 使用アイテム
            data.useItemMask = BitConverter.ToUInt32( savedata, pos );
            pos += 4;
            // Each reward entry takes 16 bytes: step, rarityRank and entryIndex (2 bytes each), 2
            // skipped bytes, then itemCount and itemId (4 bytes each).
            data.__rewardItem = new TemporaryRewardItemCore[ DbManager.CHALLENGE_REGION_CLEAR_GADGET_MAX ];
            for( int i = 0; i < DbManager.CHALLENGE_REGION_CLEAR_GADGET_MAX; i++ )
            {
                TemporaryRewardItemCore item = new TemporaryRewardItemCore();
                item.step = BitConverter.ToUInt16( savedata, pos );
                pos += 2;
                item.rarityRank = BitConverter.ToUInt16( savedata, pos );
                pos += 2;
                item.entryIndex = BitConverter.ToUInt16( savedata, pos );
                pos += 2;
                pos += 2;
                item.itemCount = BitConverter.ToUInt32( savedata, pos );
                pos += 4;
                item.itemId = BitConverter.ToUInt32( savedata, pos );
                pos += 4;
                data.__rewardItem[ i ] = item;
            }
            data.campaign = new float[ DbManager.STORY_FLAG_MAX ];
            for( int i = 0; i < DbManager.STORY_FLAG_MAX; i++ )
            {
                data.campaign[ i ] = BitConverter.ToSingle( savedata, pos );
                pos += 4;
            }
            // After the STORY_FLAG_MAX floats, a further STORY_FLAG_MAX bytes, one per entry, are
            // skipped before the stones.
            pos += DbManager.STORY_FLAG_MAX;

            data.stones = new uint[ DbManager.STORY_FLAG_MAX ];
            for( int i = 0; i < data.stones.Length; i++ )
            {
                data.stones[ i ] = BitConverter.ToUInt32( savedata, pos );
                pos += 4;
            }

            // Only nonzero indices are collected, in buffer order, so questMask can be shorter
            // than QUEST_MASK_MAX. A zero entry still uses its 4 bytes.
            List<uint> questMask = new List<uint>();
            for( int i = 0; i < DbManager.QUEST_MASK_MAX; i++ )
            {
                uint serverQuestIndex = BitConverter.ToUInt32( savedata, pos );
                pos += 4;
                if( serverQuestIndex != 0 )
                {
                    string name = Ixrelin.Field.Api.GetActionNameFromServerUniqueIndex( serverQuestIndex );
                    questMask.Add( serverQuestIndex );
                }
            }
            // Reward slots are read for every one of the QUEST_MASK_MAX positions, whether or not
            // the matching mask entry was zero.
            data.rewardSaveData = new TemporaryRewardSaveData[ DbManager.QUEST_MASK_MAX ];
            for( int i = 0; i < DbManager.QUEST_MASK_MAX; i++ )
            {
                data.rewardSaveData[ i ] = new TemporaryRewardSaveData();
                // Each enemy takes 16 bytes: gil and exp, then 8 skipped bytes.
                data.rewardSaveData[ i ].enemys = new TemporaryRewardEnemy[ 8 ];
                for( int j = 0; j < 8; j++ )
                {
                    TemporaryRewardEnemy     enemy = new TemporaryRewardEnemy();
                    enemy.gil = BitConverter.ToUInt32( savedata, pos );
                    pos += 4;
                    enemy.exp = BitConverter.ToUInt32( savedata, pos );
                    pos += 4;
                    pos += 8;
                    data.rewardSaveData[ i ].enemys[ j ] = enemy;
                }
                // Each item takes 32 bytes: the 16-byte core, two 4-byte indices, a 2-byte level
                // and 6 skipped bytes.
                data.rewardSaveData[ i ].items = new TemporaryRewardItem[ SKILL_MAX ];
                for( int j = 0; j < DbManager.SKILL_MAX; j++ )
                {
                    TemporaryRewardItemCore core = new TemporaryRewardItemCore();
                    core.step = BitConverter.ToUInt16( savedata, pos );
                    pos += 2;
                    core.rarityRank = BitConverter.ToUInt16( savedata, pos );
                    pos += 2;
                    core.entryIndex = BitConverter.ToUInt16( savedata, pos );
                    pos += 2;
                    pos += 2;
                    core.itemCount = BitConverter.ToUInt32( savedata, pos );
                    pos += 4;
                    core.itemId = BitConverter.ToUInt32( savedata, pos );
                    pos += 4;

                    TemporaryRewardItem item = new TemporaryRewardItem();
                    item.core = core;
                    item.delayRewardBranchServerUniqueIndex = BitConverter.ToUInt32( savedata, pos );
                    pos += 4;
                    item.delayBattleCharaSpecServerUniqueIndex = BitConverter.ToUInt32( savedata, pos );
                    pos += 4;
                    item.delayLevel = BitConverter.ToUInt16( savedata, pos );
                    pos += 2;
                    pos += 6;
                    data.rewardSaveData[ i ].items[ j ] = item;
                }
            }
            // アクションシーケンスのチェック
            for( int i = questMask.Count - 1; i >= 0; i-- )
            {
                string name = Ixrelin.Field.Api.GetActionNameFromServerUniqueIndex( questMask[ i ] );
                var act = RecordSheet15.Find( name );
                bool push = false;
                // A sequence with no RecordSheet15 record is kept. Only a record whose GetLevel()
                // equals 1032 causes removal.
                if( act != null )
                {
                    if( act.GetLevel() == 1032 )
                    {
                        push = true;
                    }
                }
                if( push == true )
                {
                    // Later reward slots move down one place to stay next to their sequence.
                    // Example: questMask [A,B,C] with B removed (i=1) copies slot 2 into slot 1,
                    // resets slot 2, and leaves [A,C].
                    for( int j = i + 1; j < questMask.Count; j++ )
                    {
                        data.rewardSaveData[ j - 1 ] = data.rewardSaveData[ j ];
                    }
                    // The slot freed at the end is reset to 8 empty enemies and SKILL_MAX empty
                    // items rather than left holding stale rewards. A fresh object is used so the
                    // slot before it, which now holds the shifted rewards, keeps them.
                    TemporaryRewardSaveData saveData = new TemporaryRewardSaveData();
                    saveData.enemys = new TemporaryRewardEnemy[ 8 ];
                    for( int j = 0; j < 8; j++ )
                    {
                        saveData.enemys[ j ] = new TemporaryRewardEnemy();
                    }
                    saveData.items = new TemporaryRewardItem[ SKILL_MAX ];
                    for ( int j = 0; j < DbManager.SKILL_MAX; j++ )
                    {
                        TemporaryRewardItemCore core = new TemporaryRewardItemCore();
                        saveData.items[ j ] = new TemporaryRewardItem();
                        saveData.items[ j ].core = core;
                    }
                    data.rewardSaveData[ questMask.Count - 1 ] = saveData;
                    questMask.RemoveAt( i );
                }
            }
            data.actionSequence = questMask.ToArray();

            // Bit 0 of useItemMask sets the banish state before the check below reads it, so the
            // order of these calls matters.
            MainLoop.SeBanishBattle( (data.useItemMask & 1) != 0 );
            // 戦闘無しアイテムが入っていた場合は戦闘を行わない
            if( MainLoop.IsIgnoreBattle() == true || MainLoop.IsBanishBattle() == true )
            {
                bool result = false;
                List<uint> newList = new List<uint>();
                for( int j = 0; j < data.actionSequence.Length; j++ )
                {
                    ActionInfo act = new ActionInfo( "test", Ixrelin.Field.Api.GetActionNameFromServerUniqueIndex( data.actionSequence[ j ] ) );
                    if (   act.ActionType != ActionInfo.Type.Sequence_Battle
                        && act.ActionType != ActionInfo.Type.Sequence_BossBattle
                        && act.ActionType != ActionInfo.Type.Sequence_HiddenBoss
                        && act.ActionType != ActionInfo.Type.Sequence_HitBoss
                        && act.ActionType != ActionInfo.Type.Sequence_MissBoss
                        && act.ActionType != ActionInfo.Type.Sequence_HitBossVisibleModel
                        && act.ActionType != ActionInfo.Type.Sequence_AppearBoss
                        )
                    {
                        newList.Add( data.actionSequence[ j ] );
                    }
                    else
                    {
                        // Under banish, the first battle action found is replaced by the single
                        // value 23 and any later battle actions are dropped. When only
                        // IsIgnoreBattle is true, all of them are dropped with no replacement.
                        if( MainLoop.IsBanishBattle() == true && result == false )
                        {
                            newList.Add( 23u );
                            result = true;
                        }
                    }
                }
                data.actionSequence = newList.ToArray();
            }

            return data;
        }
        /// <summary>
        /// Rebuilds the warehouse card slots, the list of present cards and the name-keyed groups
        /// from data. It then refreshes material info and the warehouse MD5.
        /// </summary>
        public void ServerToWareHouseServerSaveData( byte[] data )
        {
            // Card records begin STORY_FLAG_MAX bytes into the buffer.
            int pos = STORY_FLAG_MAX;
            // Both collections are cleared first, so a reload never keeps cards from the previous
            // call, including on null input.
            _ware_house_card_dec.Clear();
            _wareHouseCardList.Clear();

            // 初期化
            if( data == null )
            {
                for( int j = 0; j < WARE_HOUSE_CARD_INFO_MAX; j++ )
                {
                    _wareHouseCardInfo[ j ] = new CardInfo();
                    _wareHouseCardInfo[ j ].local_index = -1;
                }
                UpdateMaterialCardInfo();
                _currentWareHouseNewIconMd5 = GetWareHouseNewIconMd5();
                return;
            }

            for( int j = 0; j < WARE_HOUSE_CARD_INFO_MAX; j++ )
            {
                _wareHouseCardInfo[ j ] = new CardInfo();
                Int16 card_index = BitConverter.ToInt16( data, pos );
                // Every record is 32 bytes, present or not. The present branch advances field by
                // field, and the empty branch skips all 32 at once, so the offsets stay aligned.
                if( card_index > 0 )
                {
                    pos += 2;
                    // The stored index is the raw index with 0x4000 set, minus one. Example:
                    // card_index 5 gives 0x4005, then 0x4004.
                    _wareHouseCardInfo[ j ].local_index = (short)( 0x4000 | card_index );
                    _wareHouseCardInfo[ j ].local_index--;
                    _wareHouseCardInfo[ j ].factor = BitConverter.ToUInt16( data, pos );
                    pos += 2;
                    UInt16 skill_data = BitConverter.ToUInt16( data, pos );
                    pos += 2;
                    // The low 12 bits hold the skill level and the top 4 bits hold skill_one.
                    // Example: 0x3005 gives skill_level 5 and skill_one 3.
                    _wareHouseCardInfo[ j ].skill_level = (UInt16)( skill_data & 0xfff );
                    _wareHouseCardInfo[ j ].skill_one   = (UInt16)( ( skill_data >> 12 ) & 0xf );
                    _wareHouseCardInfo[ j ].ability_level = data[ pos ];
                    pos++;
                    _wareHouseCardInfo[ j ].skill_count = data[ pos ];
                    pos++;
                    _wareHouseCardInfo[ j ].experience = BitConverter.ToUInt32( data, pos );
                    pos += 4;
                    _wareHouseCardInfo[ j ].level = data[ pos ];
                    pos++;
                    // Bit 0 of the flags byte sets the new flag and bit 1 sets the favorite flag.
                    // Other bits are ignored.
                    _wareHouseCardInfo[ j ].new_flag = ( (data[ pos ] & 0x01) != 0 ) ? true : false;
                    _wareHouseCardInfo[ j ].favorite_flag = ( ( data[ pos ] & 0x02 ) != 0 ) ? true : false;
                    pos++;
                    UInt16 copy = BitConverter.ToUInt16( data, pos );
                    pos += 2;
                    // The name is "c" plus the value as at least four digits. Example: 12 gives
                    // "c0012".
                    _wareHouseCardInfo[ j ].card_name = "c"+copy.ToString( "D4" );
                    _wareHouseCardInfo[ j ].experience_reserve = BitConverter.ToInt32( data, pos );
                    pos += 4;
                    _wareHouseCardInfo[ j ].auto_ability1 = BitConverter.ToUInt16( data, pos );
                    pos += 2;
                    _wareHouseCardInfo[ j ].auto_ability2 = BitConverter.ToUInt16( data, pos );
                    pos += 2;
                    _wareHouseCardInfo[ j ].decTime = BitConverter.ToUInt64( data, pos );
                    pos += 8;
                    // 倉庫から表示
                    _wareHouseCardInfo[ j ].ignore_equipment = true;
                    _wareHouseCardInfo[ j ].ware_house = true;
                    // Every present card goes into _wareHouseCardList before the type check, so
                    // the list also holds cards that are not grouped below.
                    _wareHouseCardList.Add( _wareHouseCardInfo[ j ] );
                    ItemSheet12.ItemRecord card = _wareHouseCardInfo[ j ].getCard();
                    // Only cards whose sheet record returns 4 from GetValueSbyte8 are grouped by
                    // card_name and have ability_level cleared. Other cards keep the ability level
                    // that was read.
                    if( card.GetValueSbyte8() != 4 )
                    {
                        continue;
                    }
                    // Cards with the same name share one list, kept in slot order.
                    if( _ware_house_card_dec.ContainsKey( _wareHouseCardInfo[ j ].card_name ) == false )
                    {
                        List<DbManager.CardInfo> list = new List<DbManager.CardInfo>();
                        list.Add( _wareHouseCardInfo[ j ] );
                        _ware_house_card_dec.Add( _wareHouseCardInfo[ j ].card_name, list );
                    }
                    else
                    {
                        _ware_house_card_dec[ _wareHouseCardInfo[ j ].card_name ].Add( _wareHouseCardInfo[ j ] );
                    }
                    _wareHouseCardInfo[ j ].ability_level = 0;
                }
                else
                {
                    _wareHouseCardInfo[ j ].local_index = -1;
                    pos += 2 + 2 + 2 + 1 + 1 + 4 + 1 + 1 + 2 + 4 + 2 + 2 + 8;
                }
            }
            UpdateMaterialCardInfo();
            _currentWareHouseNewIconMd5 = GetWareHouseNewIconMd5();
        }
        /// <summary>
        /// Loads party, filter and stamp state from data into the manager's fields and then
        /// refreshes the party-item MD5. On null input nothing changes, and the MD5 is left as it
        /// was.
        /// </summary>
        public void ServerToPartyItemServerSaveData( byte[] data )
        {
            if( data == null )
            {
                return;
            }
            int pos = 0;
            // The first 2048 bytes hold 1024 two-byte party item entries, followed by
            // QUEST_MASK_MAX four-byte quest mask words.
            for( int j = 0; j < 1024; j++ )
            {
                partyItem[ j ] = BitConverter.ToUInt16( data, pos );
                pos += 2;
            }

            for( int i = 0; i < QUEST_MASK_MAX; i++ )
            {
                _quest_mask[ i ] = BitConverter.ToUInt32( data, pos );
                pos += 4;
            }

            for( int j = 0; j < 6; j++ )
            {
                for( int k = 0; k < 4; k++ )
                {
                    // Six parties each have four one-byte role entries, followed by six one-byte
                    // levels.
                    party_role[ j, k ] = data[ pos ];
                    pos++;
                }
            }

            for( int j = 0; j < 6; j++ )
            {
                party_level[ j ] = data[ pos ];
                pos++;
            }

            party_index = data[ pos ];
            pos++;
            // The byte after party_index is skipped.
            pos++;

            // コメントデータ
            for( int j = 0; j < 6; j++ )
            {
                // Each comment is a fixed ITEM_INFO_MAX-byte field, and only the bytes before the
                // first zero are decoded as UTF-8. With no zero byte, the whole field is decoded.
                // The offset always advances by the full field size.
                int c;
                for( c = 0; c < ITEM_INFO_MAX; c++ )
                {
                    if( data[ c + pos ] == 0 )
                    {
                        break;
                    }
                }
                party_comment[ j ] = Encoding.UTF8.GetString( data, pos, c );
                pos += ITEM_INFO_MAX;
            }

            find_level_filter = BitConverter.ToUInt16( data, pos );
            pos += 2;
            find_element_filter = BitConverter.ToUInt16( data, pos );
            pos += 2;
            find_range_filter = BitConverter.ToUInt16( data, pos );
            pos += 2;
            // Ten bytes after the three filters are skipped before the stamp tables.
            pos += 10;
            for( int j = 0; j < CHALLENGE_REGION_CLEAR_GADGET_MAX; j++ )
            {
                stamp_table[ j ] = BitConverter.ToUInt32( data, pos );
                pos += 4;
            }
            for( int j = 0; j < CHALLENGE_REGION_CLEAR_GADGET_MAX; j++ )
            {
                stamp_table_new[ j ] = BitConverter.ToUInt32( data, pos );
                pos += 4;
            }
            for( int j = 0; j < 3; j++ )
            {
                for( int k = 0; k < 6; k++ )
                {
                    stamp_info[ j, k ] = BitConverter.ToUInt16( data, pos );
                    pos += 2;
                }
                // The top nibbles of entries 0 to 2 are packed into entry 6, and those of 3 to 5
                // into entry 7, before the six entries are cut to 12 bits. Example: 0x1abc,
                // 0x2def, 0x3000 gives entry 6 = 0x321, with entries 0xabc, 0xdef, 0x000.
                stamp_info[ j, 6 ] = ( ( stamp_info[ j, 0 ] & 0xf000 ) >> 12 ) | ( ( stamp_info[ j, 1 ] & 0xf000 ) >> 8 ) | ( ( stamp_info[ j, 2 ] & 0xf000 ) >> 4 );
                stamp_info[ j, 7 ] = ( ( stamp_info[ j, 3 ] & 0xf000 ) >> 12 ) | ( ( stamp_info[ j, 4 ] & 0xf000 ) >> 8 ) | ( ( stamp_info[ j, 5 ] & 0xf000 ) >> 4 );
                // Masking must follow the packing, because packing reads the top nibbles that this
                // loop clears.
                for( int k = 0; k < 6; k++ )
                {
                    stamp_info[ j, k ] = stamp_info[ j, k ] & 0xfff;
                }
            }

            stamp_page1 = BitConverter.ToUInt16( data, pos );
            pos += 2;
            stamp_page2 = BitConverter.ToUInt16( data, pos );
            pos += 2;
            stamp_page3 = BitConverter.ToUInt16( data, pos );
            pos += 2;
            stamp_page4 = BitConverter.ToUInt16( data, pos );
            pos += 2;
            stamp_page5 = BitConverter.ToUInt16( data, pos );
            pos += 2;
            // Two bytes after the fifth stamp page are skipped before the QUEST_MASK_MAX
            // eight-byte item limits.
            pos += 2;
            for( int j = 0; j < QUEST_MASK_MAX; j++ )
            {
                _itemLimit[ j ] = BitConverter.ToUInt64( data, pos );
                pos += 8;
            }
            // stamp_info2, stamp_info3 and stamp_info4 use the same 3 by 6 read, the same nibble
            // packing into columns 6 and 7, and the same 12-bit masking as stamp_info.
            for( int j = 0; j < 3; j++ )
            {
                for( int k = 0; k < 6; k++ )
                {
                    stamp_info2[ j, k ] = BitConverter.ToUInt16( data, pos );
                    pos += 2;
                }
                stamp_info2[ j, 6 ] = ( ( stamp_info2[ j, 0 ] & 0xf000 ) >> 12 ) | ( ( stamp_info2[ j, 1 ] & 0xf000 ) >> 8 ) | ( ( stamp_info2[ j, 2 ] & 0xf000 ) >> 4 );
                stamp_info2[ j, 7 ] = ( ( stamp_info2[ j, 3 ] & 0xf000 ) >> 12 ) | ( ( stamp_info2[ j, 4 ] & 0xf000 ) >> 8 ) | ( ( stamp_info2[ j, 5 ] & 0xf000 ) >> 4 );
                for( int k = 0; k < 6; k++ )
                {
                    stamp_info2[ j, k ] = stamp_info2[ j, k ] & 0xfff;
                }
            } 
            for( int j = 0; j < 3; j++ )
            {
                for( int k = 0; k < 6; k++ )
                {
                    stamp_info3[ j, k ] = BitConverter.ToUInt16( data, pos );
                    pos += 2;
                }
                stamp_info3[ j, 6 ] = ( ( stamp_info3[ j, 0 ] & 0xf000 ) >> 12 ) | ( ( stamp_info3[ j, 1 ] & 0xf000 ) >> 8 ) | ( ( stamp_info3[ j, 2 ] & 0xf000 ) >> 4 );
                stamp_info3[ j, 7 ] = ( ( stamp_info3[ j, 3 ] & 0xf000 ) >> 12 ) | ( ( stamp_info3[ j, 4 ] & 0xf000 ) >> 8 ) | ( ( stamp_info3[ j, 5 ] & 0xf000 ) >> 4 );
                for( int k = 0; k < 6; k++ )
                {
                    stamp_info3[ j, k ] = stamp_info3[ j, k ] & 0xfff;
                }
            } 
            for( int j = 0; j < 3; j++ )
            {
                for( int k = 0; k < 6; k++ )
                {
                    stamp_info4[ j, k ] = BitConverter.ToUInt16( data, pos );
                    pos += 2;
                }
                stamp_info4[ j, 6 ] = ( ( stamp_info4[ j, 0 ] & 0xf000 ) >> 12 ) | ( ( stamp_info4[ j, 1 ] & 0xf000 ) >> 8 ) | ( ( stamp_info4[ j, 2 ] & 0xf000 ) >> 4 );
                stamp_info4[ j, 7 ] = ( ( stamp_info4[ j, 3 ] & 0xf000 ) >> 12 ) | ( ( stamp_info4[ j, 4 ] & 0xf000 ) >> 8 ) | ( ( stamp_info4[ j, 5 ] & 0xf000 ) >> 4 );
                for( int k = 0; k < 6; k++ )
                {
                    stamp_info4[ j, k ] = stamp_info4[ j, k ] & 0xfff;
                }
            }

            // The MD5 is taken after every field has been written, so it reflects the state just
            // loaded.
            _currentPartyItemMd5 = GetPartyItemMd5();
        }
        /// <summary>
        /// Calls each occupied _cardInfo slot's own UpdateMaterialCardInfo across 1024 slots,
        /// skipping slots whose local_index is -1. Does nothing when _cardInfo is null.
        /// </summary>
        public void UpdateMaterialCardInfo()
        {
            if( _cardInfo != null )
            {
                for( int j = 0; j < 1024; j++ )
                {
                    if( _cardInfo[ j ].local_index != -1 )
                    {
                        _cardInfo[ j ].UpdateMaterialCardInfo();
                    }
                }
            }
        }
        /// <summary>
        /// Builds the region key from Instance's selected region, padded to four digits. Example: 7
        /// gives "region0007".
        /// </summary>
        public void UpdateRegionName()
        {
            _selectRegionName = "region" + Instance._selectRegion.ToString( "D4" );
        }
    }
}
