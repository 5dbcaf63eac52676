/*
 * Holds the party lobby header for every member slot: ids, names, comments, levels, role types,
 * ready flags, job and card loadouts, and equipment, plus the battle state embedded in
 * commandData. SetUpData parses a fixed binary layout, hands the job cards and cards to DbManager
 * and the tail to commandData.SetUpData, then derives party_type, party_deck_slot and
 * party_parameter_type per slot. Init and CopyFrom reset or duplicate the fields in place and
 * create card objects only where an entry is still null. The query methods find the local player
 * by comparing userId entries with Ixrelin.Db.Api.GetUserId().
 */
using System;
using System.Text;
using System.Collections.Generic;
using Ixrelin.Db;

namespace Ixrelin.Party
{
    public class PartyHeaderSaveData
    {
        public enum ReadyPlayerStatus
        {
            ReadyPlayerStatus_NONE,
            ReadyPlayerStatus_READY,
            ReadyPlayerStatus_OK,
            ReadyPlayerStatus_OK_CANCEL,
        }

        public PartyHeaderSaveData()
        {
        }

        /// <summary>
        /// Strings are set to string.Empty rather than null, so the userId == string.Empty checks
        /// below see an unused slot. Existing card objects are kept and reset through their own
        /// Init. commandData is reset too, and party_slot_convert is cleared.
        /// </summary>
        public void Init()
        {
            magic = 0;
            version = 0;
            createTime = 0;

            battle_id = string.Empty;
            for ( int i = 0; i < PartyManager.PARTY_MEMBER_MAX; i++ )
            {
                role_type[i] = 0;
            }
            step = 0;
            level = 0;
            battleTime = 0;
            host_index = 0;
            readyTime = 0;

            party_comment = string.Empty;
            for ( int i = 0; i < PartyManager.PARTY_MEMBER_MAX; i++ )
            {
                playerLevel[i] = 0;
                userId[i] = string.Empty;
                deviceId[i] = string.Empty;
                player_comment[i] = string.Empty;
                playerName[i] = string.Empty;
                payStamina[i] = false;
                readyPartyTime[i] = 0;
                readyDecide[i] = 0;
            }

            for ( int i = 0; i < PartyManager.PARTY_MEMBER_MAX; i++ )
            {
                if ( jobCardWork[i] == null )
                {
                    jobCardWork[i] = new DbManager.JobCardInfo();
                }
                jobCardWork[i].Init();

                for ( int n = 0; n < 4; n++ )
                {
                    if ( cardWork[i, n] == null )
                    {
                        cardWork[i, n] = new DbManager.CardInfo();
                    }
                    cardWork[i, n].Init();
                }

                for ( int n = 0; n < 2; n++ )
                {
                    selectEquipment[i, n] = 0;
                }
                equipment_flag[i] = 0;
            }

            commandData.Init();
            party_slot_convert.Clear();
            npc_count = 0;
            for ( uint i = 0; i < PartyManager.PARTY_MEMBER_MAX; i++ )
            {
                party_type[i] = 0;
                party_deck_slot[i] = 0;
                party_parameter_type[i] = 0;
            }
        }

        /// <summary>
        /// battle_id is copied with the other fields. party_slot_convert is cleared before the
        /// source entries are added.
        /// </summary>
        public void CopyFrom( PartyHeaderSaveData from )
        {
            magic = from.magic;
            version = from.version;
            createTime = from.createTime;

            battle_id = from.battle_id;
            for ( int i = 0; i < PartyManager.PARTY_MEMBER_MAX; i++ )
            {
                role_type[i] = from.role_type[i];
            }
            step = from.step;
            level = from.level;
            battleTime = from.battleTime;
            host_index = from.host_index;
            readyTime = from.readyTime;

            party_comment = from.party_comment;
            for ( int i = 0; i < PartyManager.PARTY_MEMBER_MAX; i++ )
            {
                playerLevel[i] = from.playerLevel[i];
                userId[i] = from.userId[i];
                deviceId[i] = from.deviceId[i];
                player_comment[i] = from.player_comment[i];
                playerName[i] = from.playerName[i];
                payStamina[i] = from.payStamina[i];
                readyPartyTime[i] = from.readyPartyTime[i];
                readyDecide[i] = from.readyDecide[i];
            }

            // Each card object is reset first and then filled from the source's entry at the same
            // position, so this header keeps its own card objects.
            for ( int i = 0; i < PartyManager.PARTY_MEMBER_MAX; i++ )
            {
                if ( jobCardWork[i] == null )
                {
                    jobCardWork[i] = new DbManager.JobCardInfo();
                }
                jobCardWork[i].Init();
                jobCardWork[i].CopyFrom( from.jobCardWork[i] );

                for ( int n = 0; n < 4; n++ )
                {
                    if ( cardWork[i, n] == null )
                    {
                        cardWork[i, n] = new DbManager.CardInfo();
                    }
                    cardWork[i, n].Init();
                    cardWork[i, n].CopyFrom( from.cardWork[i, n] );
                }

                for ( int n = 0; n < 2; n++ )
                {
                    selectEquipment[i, n] = from.selectEquipment[i, n];
                }
                equipment_flag[i] = from.equipment_flag[i];
            }

            commandData.Init();
            commandData.CopyFrom( from.commandData );
            party_slot_convert.Clear();
            for ( int i = 0; i < from.party_slot_convert.Count; i++)
            {
                party_slot_convert.Add ( from.party_slot_convert[i] );
            }
            npc_count = from.npc_count;
            for ( uint i = 0; i < PartyManager.PARTY_MEMBER_MAX; i++ )
            {
                party_type[i] = from.party_type[i];
                party_deck_slot[i] = from.party_deck_slot[i];
                party_parameter_type[i] = from.party_parameter_type[i];
            }
        }

        /// <summary>
        /// For the local player's own slot, the method returns the live job card of the current
        /// deck (GetCurrentCardDeck2() + 24) instead of the parsed jobCardWork entry. Other slots
        /// get the stored object itself.
        /// </summary>
        public DbManager.JobCardInfo GetJobCardInfoSlot( int slot )
        {
            if ( userId[slot] == Ixrelin.Db.Api.GetUserId() )
            {
                return Ixrelin.Db.Api.GetJobCardInfoSlot ( ( Ixrelin.Db.Api.GetCurrentCardDeck2() + 24 ) );
            }
            return jobCardWork[slot];
        }

        /// <summary>
        /// Slots are split the same way as in GetJobCardInfoSlot. For other players a new
        /// four-element array is built on each call, but it holds the stored CardInfo objects
        /// themselves.
        /// </summary>
        public DbManager.CardInfo[] GetCardInfoSlot( int slot )
        {
            if ( userId[slot] == Ixrelin.Db.Api.GetUserId() )
            {
                return Ixrelin.Db.Api.GetCardInfoSlot ( ( Ixrelin.Db.Api.GetCurrentCardDeck2() + 24 ) );
            }

            DbManager.CardInfo[] ret_val = new DbManager.CardInfo[4];

            ret_val[0] = cardWork[slot, 0];
            ret_val[1] = cardWork[slot, 1];
            ret_val[2] = cardWork[slot, 2];
            ret_val[3] = cardWork[slot, 3];

            return ret_val;
        }

        /// <summary>
        /// For official accounts the name is prefixed with the official-account icon string.
        /// </summary>
        public string GetPlayerName( int slot )
        {
            if ( Ixrelin.Db.Api.IsCheckOfficialAccount ( userId[slot] ) ) {
                return Ixrelin.Gui.Api.GetOfficialAccountIcon () + playerName[slot];
            }
            return playerName[slot];
        }

        /// <summary>
        /// The host counts as lost when the slot at host_index has an empty user id. host_index
        /// comes from the buffer and must be below PARTY_MEMBER_MAX, or the lookup throws.
        /// </summary>
        public bool IsLoseHost()
        {
            if ( userId[host_index] == string.Empty ) {
                return true;
            }
            return false;
        }

        public bool IsJoinHost()
        {
            for ( int i = 0; i < PartyManager.PARTY_MEMBER_MAX; i++ )
            {
                if ( userId[i] == Ixrelin.Db.Api.GetUserId() ) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Any non-zero step counts as started.
        /// </summary>
        public bool IsStartHost()
        {
            return ( step > 0 ) ? true : false;
        }

        public int GetHostSlot()
        {
            return (int) host_index;
        }

        /// <summary>
        /// Returns the first slot whose user id equals the local user id, or -1 if there is none.
        /// IsExistMySlot is built on this.
        /// </summary>
        public int GetJoinHostSlot()
        {
            for ( int i = 0; i < PartyManager.PARTY_MEMBER_MAX; i++ )
            {
                if ( userId[i] == Ixrelin.Db.Api.GetUserId() )
                {
                    return i;
                }
            }

            return -1;
        }

        /// <summary>
        /// The order of checks matters. An empty slot is NONE. A non-zero readyPartyTime with
        /// readyDecide 0 is READY, and with readyDecide 1 it is OK. Everything else, including
        /// readyPartyTime 0 or readyDecide 2, is OK_CANCEL.
        /// </summary>
        public ReadyPlayerStatus GetReadyPlayerStatus ( int slot )
        {
            if ( userId[slot] == string.Empty ) {
                return ReadyPlayerStatus.ReadyPlayerStatus_NONE;
            }
            if ( readyPartyTime[slot] != 0 && readyDecide[slot] == 0 ) {
                return ReadyPlayerStatus.ReadyPlayerStatus_READY;
            }
            if ( readyPartyTime[slot] != 0 && readyDecide[slot] == 1 ) {
                return ReadyPlayerStatus.ReadyPlayerStatus_OK;
            }
            return ReadyPlayerStatus.ReadyPlayerStatus_OK_CANCEL;
        }

        /// <summary>
        /// Empty slots are skipped, so a party with no members at all returns true. Any occupied
        /// slot with readyDecide 0 returns false.
        /// </summary>
        public  bool IsReadyPlayerStatus()
        {
            for ( int i = 0; i < PartyManager.PARTY_MEMBER_MAX; i++ )
            {
                if ( userId[i] == string.Empty ) {
                    continue;
                }

                if ( readyDecide[i] == 0 ) {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Returns true at the first free slot (empty userId) the caller could take. Slots with
        /// role_type 10 or 11 are never offered. role_type 0 accepts anyone, and so does passing
        /// PARTY_ROLE_TYPE_MAX. role_type 1 to 4 require the matching role, and role_type 12
        /// matches only when private_user is true. Example: a free slot with role_type 2 matches
        /// PARTY_ROLE_TYPE_BREAKER but not PARTY_ROLE_TYPE_ATTAKER.
        /// </summary>
        public bool IsEmptyYourSlot( Api.PARTY_ROLE_TYPE role, bool private_user )
        {
            for ( int i = 0; i < PartyManager.PARTY_MEMBER_MAX; i++ )
            {
                if ( userId[i] != string.Empty ) {
                    continue;
                }
                if ( role_type[i] == 10 ) {
                    continue;
                }
                if ( role_type[i] == 11 ) {
                    continue;
                }

                if ( role_type[i] == 0 ) {
                    return true;
                }
                if ( role == Api.PARTY_ROLE_TYPE.PARTY_ROLE_TYPE_MAX ) {
                    return true;
                }
                if ( role_type[i] == 1 && role == Api.PARTY_ROLE_TYPE.PARTY_ROLE_TYPE_ATTAKER ) {
                    return true;
                }
                if ( role_type[i] == 2 && role == Api.PARTY_ROLE_TYPE.PARTY_ROLE_TYPE_BREAKER ) {
                    return true;
                }
                if ( role_type[i] == 3 && role == Api.PARTY_ROLE_TYPE.PARTY_ROLE_TYPE_SUPORTOR ) {
                    return true;
                }
                if ( role_type[i] == 4 && role == Api.PARTY_ROLE_TYPE.PARTY_ROLE_TYPE_DEFFENDER ) {
                    return true;
                }
                if ( private_user == true && role_type[i] == 12 ) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Every slot must be occupied, except slots with role_type 11, which are skipped whether
        /// they are empty or not.
        /// </summary>
        public bool IsReadyAllMember()
        {
            for ( int i = 0; i < PartyManager.PARTY_MEMBER_MAX; i++ )
            {
                if ( role_type[i] == 11 ) {
                    continue;
                }
                if ( userId[i] == string.Empty ) {
                    return false;
                }
            }
            return true;
        }

        public bool IsHostReadyBattle()
        {
            if ( readyTime == 0 )
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Both a non-zero readyTime and a step above 0 are required.
        /// </summary>
        public bool IsReadyBattle()
        {
            if ( IsHostReadyBattle() == false )
            {
                return false;
            }

            return IsStartHost();
        }

        public bool IsFinishReadyBattle()
        {
            return PartyManager.Instance.IsPartyStatusNone();
        }

        /// <summary>
        /// Reads from offset with no bounds check, using BitConverter's host byte order, and
        /// returns the offset past both this header and the embedded commandData. Besides the
        /// buffer, parsing reads GetUserId(), GetCurrentCardDeck2() and, through
        /// commandData.SetUpData, PartyManager.Instance.my_slot.
        /// </summary>
        public int SetUpData( byte[] data, int offset = 0 )
        {
            magic = BitConverter.ToUInt32 ( data, offset );
            offset += 4;

            version = BitConverter.ToUInt32 ( data, offset );
            offset += 4;

            createTime = BitConverter.ToUInt64 ( data, offset );
            offset += 8;

            step = BitConverter.ToUInt32 ( data, offset );
            offset += 4;

            host_index = BitConverter.ToUInt32 ( data, offset );
            offset += 4;

            level = BitConverter.ToUInt32 ( data, offset );
            offset += 4;

            battleTime = BitConverter.ToUInt32 ( data, offset );
            offset += 4;

            readyTime = BitConverter.ToUInt64 ( data, offset );
            offset += 8;

            for ( int i = 0; i < PartyManager.PARTY_MEMBER_MAX; i++ ) {
                playerLevel[i] = BitConverter.ToUInt16 ( data, offset );
                offset += 2;
            }

            // battle_id takes 16 ASCII bytes, and trailing NUL padding is trimmed. For example,
            // "AB" followed by 14 zero bytes gives "AB".
            battle_id = System.Text.Encoding.ASCII.GetString ( data, offset, 16 );
            battle_id = battle_id.TrimEnd ( '\0' );
            offset += 16;

            for ( int i = 0; i < PartyManager.PARTY_MEMBER_MAX; i++ ) {
                role_type[i] = BitConverter.ToUInt32 ( data, offset );
                offset += 4;
            }

            int     str_len = 0;

            // The text runs up to the first zero byte within the 128-byte field, or all 128 bytes
            // if there is none. The offset always advances by the full 128. Example: the bytes
            // 'h', 'i', 0, ... give str_len 2 and the string "hi".
            for ( ; str_len < 128; str_len++ )
            {
                if ( data[offset + str_len] == 0x00 ) {
                    break;
                }
            }

            party_comment = System.Text.Encoding.UTF8.GetString ( data, offset, str_len );
            offset += ( 128 );

            // Each user id is 6 bytes, written as 12 lowercase hex digits and followed by 2
            // skipped bytes. For example, 0a 1b 2c 3d 4e 5f gives "0a1b2c3d4e5f". An id of twelve
            // '0' characters is stored as string.Empty.
            for ( int i = 0; i < PartyManager.PARTY_MEMBER_MAX; i++ ) {
                StringBuilder sb = new StringBuilder ();
                for ( int n = 0 ; n < 6 ; n++, offset++) {
                    sb.Append ( data[offset].ToString ( "x2" ) );
                }
                userId[i] = sb.ToString ();
                if ( userId[i] == "000000000000" ) {
                    userId[i] = string.Empty;
                }
                offset += 2;
            }

            for ( int i = 0; i < PartyManager.PARTY_MEMBER_MAX; i++ ) {
                // Each device id is a fixed 32-byte ASCII field.
                deviceId[i] = System.Text.Encoding.ASCII.GetString ( data, offset, 32 );
                offset += ( 32 );
            }

            for ( int i = 0; i < PartyManager.PARTY_MEMBER_MAX; i++ ) {
                int i_len = 0;

                for ( ; i_len < 128; i_len++ ) {
                    if ( data[offset + i_len] == 0x00 ) {
                        break;
                    }
                }

                player_comment[i] = System.Text.Encoding.UTF8.GetString( data, offset, i_len );
                offset += ( 128 );
            }

            for ( int i = 0; i < PartyManager.PARTY_MEMBER_MAX; i++ ) {
                // Each player name is a fixed 48-byte UTF-8 field.
                playerName[i] = System.Text.Encoding.UTF8.GetString( data, offset, 48 );
                offset += ( 48 );
            }

            for ( int i = 0; i < PartyManager.PARTY_MEMBER_MAX; i++ )
            {
                // Any non-zero 4-byte value counts as paid stamina.
                payStamina[i] = ( BitConverter.ToUInt32 ( data, offset ) == 0 ) ? false : true;
                offset += 4;
            }

            // lastPartyTime is only kept locally. It is used after commandData has been parsed to
            // fill in missing access times.
            ulong[]     lastPartyTime = new ulong [ PartyManager.PARTY_MEMBER_MAX ];

            for ( int i = 0; i < PartyManager.PARTY_MEMBER_MAX; i++ ) {
                lastPartyTime[i] = BitConverter.ToUInt64 ( data, offset );
                offset += 8;
            }

            for ( int i = 0; i < PartyManager.PARTY_MEMBER_MAX; i++ )
            {
                readyPartyTime[i] = BitConverter.ToUInt64 ( data, offset );
                offset += 8;
            }

            for ( int i = 0; i < PartyManager.PARTY_MEMBER_MAX; i++ )
            {
                readyDecide[i] = BitConverter.ToUInt32 ( data, offset );
                offset += 4;
            }

            // These 32 bytes are skipped and not stored.
            offset += (32);

            for ( int i = 0; i < PartyManager.PARTY_MEMBER_MAX; i++ )
            {
                if ( jobCardWork[i] == null )
                {
                    jobCardWork[i] = new DbManager.JobCardInfo();
                }
                jobCardWork[i].Init();
                // DbManager.SetupJobCardInfo returns the new offset, so the size of a job card
                // record is set there, not here.
                offset = DbManager.SetupJobCardInfo ( data, offset, ( DbManager.JobCardInfo ) jobCardWork[i] );
            }

            for ( int n = 0; n < PartyManager.PARTY_MEMBER_MAX; n++ ) 
            {
                for ( int i = 0; i < 4; i++ ) 
                {
                    if ( cardWork[n, i] == null ) 
                    {
                        cardWork[n, i] = new DbManager.CardInfo();
                    }
                    cardWork[n, i].Init();
                    offset = DbManager.SetupCardInfo ( data, offset, ( DbManager.CardInfo ) cardWork[n, i] );
                    // getCard is called on each card right after that card has been parsed.
                    cardWork[n, i].getCard ();
                }
            }

            // Two 2-byte equipment selections per slot, followed by one 4-byte flag per slot.
            for ( int i = 0; i < PartyManager.PARTY_MEMBER_MAX; i++ )
            {
                selectEquipment[i, 0] = BitConverter.ToUInt16 ( data, offset );
                offset += 2;
                selectEquipment[i, 1] = BitConverter.ToUInt16 ( data, offset );
                offset += 2;
            }
            for ( int i = 0; i < PartyManager.PARTY_MEMBER_MAX; i++ )
            {
                equipment_flag[i] = BitConverter.ToUInt32 ( data, offset );
                offset += 4;
            }

            // 16 bytes per slot are skipped and not stored.
            for ( int i = 0; i < PartyManager.PARTY_MEMBER_MAX; i++ )
            {
                offset += ( 4 * 4 );
            }

            // The common battle state comes last in the buffer, and its returned offset is this
            // method's result.
            offset = commandData.SetUpData ( data, offset );

            // When the battle state has no access time for a slot but the lobby recorded a
            // non-zero last party time, that time is used. The slot then counts as present below
            // and in commandData's checks.
            for ( int i = 0; i < PartyManager.PARTY_MEMBER_MAX; i++ ) {
                if ( commandData.accessTime[i] == 0 &&
                     lastPartyTime[i] > 0 ) {
                                commandData.accessTime[i] = lastPartyTime[i];
                }
            }

            // Only slots with a non-zero access time get deck and parameter values. npc_count
            // counts the present non-local slots and is not capped.
            npc_count = 0;
            for ( int i = 0; i < PartyManager.PARTY_MEMBER_MAX; i++ ) {
                if ( commandData.accessTime[i] > 0 )
                {
                    // The local player's slot gets type 3, parameter type 2000 and the current
                    // deck plus 24.
                    if ( userId[i] == Ixrelin.Db.Api.GetUserId () ) {
                        party_type[i] = 3;
                        party_parameter_type[i] = 2000;
                        party_deck_slot[i] = ( Ixrelin.Db.Api.GetCurrentCardDeck2() + 24 );
                    } else {
                        // Other present slots are numbered in slot order, with the number capped
                        // at 2 for type, parameter and deck. Their indices are appended to
                        // party_slot_convert, which this method does not clear. Example: with the
                        // local player in slot 1 and others in slots 0, 2 and 3, the types are 0,
                        // 1 and 2, the parameter types 2100, 2200 and 2300, and the deck slots 36,
                        // 37 and 38. A fourth other slot would repeat 2, 2300 and 38.
                        party_slot_convert.Add ( i );
                        party_type[i] = ( npc_count > 2 ) ? 2 : npc_count;
                        party_parameter_type[i] = 2100 + ( ( ( npc_count > 2 ) ? 2 : npc_count ) * 100 );
                        party_deck_slot[i] = 36 + ( ( npc_count > 2 ) ? 2 : npc_count );
                        npc_count++;
                    }
                } else {
                    // Slots with no access time get type 4 and -1 for both parameter type and deck
                    // slot.
                    party_type[i] = 4;
                    party_parameter_type[i] = -1;
                    party_deck_slot[i] = -1;
                }
            }

            return offset;
        }

        public bool IsExistMySlot()
        {
            int ret = GetJoinHostSlot ();
            return ( 0<=ret )? true : false;
        }

        public uint				magic						= 0;
        public uint				version						= 0;
        public ulong			createTime					= 0;

        /// <summary>
        /// battle_id is null until Init, CopyFrom or SetUpData assigns it.
        /// </summary>
        public string			battle_id;
        public uint[]			role_type					= new uint[PartyManager.PARTY_MEMBER_MAX];
        public uint				step						= 0;
        public uint				level						= 0;
        public uint				battleTime					= 0;
        public uint				host_index					= 0;
        public ulong			readyTime					= 0;
        public int				npc_count					= 0;

        public string			party_comment				= string.Empty;
        public string[]			player_comment				= new string[PartyManager.PARTY_MEMBER_MAX];

        public uint[]			playerLevel					= new uint[PartyManager.PARTY_MEMBER_MAX];

        public string[]			userId						= new string[PartyManager.PARTY_MEMBER_MAX];
        public string[]			deviceId					= new string[PartyManager.PARTY_MEMBER_MAX];
        public string[]			playerName					= new string[PartyManager.PARTY_MEMBER_MAX];
        public bool[]			payStamina					= new bool[PartyManager.PARTY_MEMBER_MAX];
        public ulong[]			readyPartyTime				= new ulong[PartyManager.PARTY_MEMBER_MAX];
        public uint[]			readyDecide					= new uint[PartyManager.PARTY_MEMBER_MAX];

        public DbManager.JobCardInfo[]	jobCardWork = new DbManager.JobCardInfo[PartyManager.PARTY_MEMBER_MAX];
        public DbManager.CardInfo[, ]	cardWork = new DbManager.CardInfo[PartyManager.PARTY_MEMBER_MAX, 4];
        public ushort[, ]			selectEquipment				= new ushort[PartyManager.PARTY_MEMBER_MAX, 2];
        public uint[]			equipment_flag				= new uint[PartyManager.PARTY_MEMBER_MAX];

        public PartyCommonSaveData	commandData					= new PartyCommonSaveData ();

        /// <summary>
        /// Holds the slot indices of present non-local members, in the order SetUpData found them.
        /// </summary>
        public List<int>		party_slot_convert			= new List<int>();

        public int[]			party_type					= new int[PartyManager.PARTY_MEMBER_MAX];
        public int[]			party_deck_slot				= new int[PartyManager.PARTY_MEMBER_MAX];
        public int[]			party_parameter_type        = new int[PartyManager.PARTY_MEMBER_MAX];
    }
}
