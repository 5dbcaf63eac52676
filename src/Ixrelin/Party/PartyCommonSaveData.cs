/*
 * Holds the battle state kept for every party slot: access times, turn and snapshot counters, HP
 * and element snapshots, revival and exit flags, and up to 16 commands per slot. SetUpData fills
 * it from a fixed binary layout and returns the next offset. Init zeroes it in place, and CopyFrom
 * copies another instance element by element. The query methods compare these fields with
 * PartyManager.Instance's my_slot and snap_magic to decide turn order and snapshot sync. Some
 * calls act outside the object: SetUpData may set DbManager timers, IsWaitSendSnap may set
 * need_update_command, and WaitPartySnap may call Api.SetBattleReady(false).
 */
using System;

namespace Ixrelin.Party
{
    public class PartyCommonSaveData
    {
        /// <summary>
        /// Reads the fields in a fixed order from offset, with no length check, using
        /// BitConverter's host byte order, and returns the offset just past the block. With M =
        /// PartyManager.PARTY_MEMBER_MAX the block is 120 + 166 × M bytes, so M = 4 consumes 784
        /// bytes.
        /// </summary>
        public int SetUpData( byte[] data, int offset = 0 )
        {
            for ( int i = 0; i < PartyManager.PARTY_MEMBER_MAX; i++ ) {
                accessTime[i] = BitConverter.ToUInt64 ( data, offset );
                offset += 8;
            }
            // accessTime must already be parsed at this point. When the local player has a slot
            // and that slot's access time is non-zero, the local clock ticks are stored and the
            // next 8 bytes become DbManager's _updateDecTime. Otherwise those 8 bytes are not read
            // at all.
            if ( PartyManager.Instance.my_slot >= 0 && accessTime[PartyManager.Instance.my_slot] > 0 ) {
                Ixrelin.Db.DbManager.Instance._realtimeSinceStartup = ( ulong ) System.DateTime.Now.Ticks;
                Ixrelin.Db.DbManager.Instance._updateDecTime = BitConverter.ToUInt64 ( data, offset );
            }
            // The offset moves past the conditional 8-byte value whether or not it was read, so
            // the later fields stay aligned. The following 8 bytes are skipped unconditionally.
            offset += 8;
            offset += 8;
            for ( int i = 0; i < PartyManager.PARTY_MEMBER_MAX; i++ ) {
                accessSnapMagic[i] = BitConverter.ToUInt32 ( data, offset );
                offset += 4;
            }
            for ( int i = 0; i < PartyManager.PARTY_MEMBER_MAX; i++ ) {
                stampTime[i] = BitConverter.ToUInt64 ( data, offset );
                offset += 8;
            }
            for ( int i = 0; i < PartyManager.PARTY_MEMBER_MAX; i++ ) {
                stampId[i] = BitConverter.ToUInt32 ( data, offset );
                offset += 4;
            }
            snapTime = BitConverter.ToUInt64 ( data, offset );
            offset += 8;
                                        
            turnTime = BitConverter.ToUInt64 ( data, offset );
            offset += 8;

            snapMagic = BitConverter.ToUInt32 ( data, offset );
            offset += 4;

            battleStep = BitConverter.ToInt32 ( data, offset );
            offset += 4;
                    
            turnMagic = BitConverter.ToUInt32 ( data, offset );
            offset += 4;
            
            turnSync = BitConverter.ToInt32 ( data, offset );
            offset += 4;

            initSeed = BitConverter.ToUInt32 ( data, offset );
            offset += 4;
            
            // turnLimitTime and deadLimitTime are uint fields, but each takes only 2 bytes in the
            // buffer, so their values range from 0 to 65535.
            turnLimitTime = BitConverter.ToUInt16 ( data, offset );
            offset += 2;

            deadLimitTime = BitConverter.ToUInt16 ( data, offset );
            offset += 2;

            startTime = BitConverter.ToUInt64 ( data, offset );
            offset += 8;
                       
            for ( uint i = 0; i < PartyManager.PARTY_MEMBER_MAX; i++ ) {
                snap_hp[i] = BitConverter.ToUInt32 ( data, offset );
                offset += 4;
            }                    
            
            // There are two enemy HP entries per slot, stored as one flat array of length 2 ×
            // PARTY_MEMBER_MAX.
            for ( uint i = 0; i < PartyManager.PARTY_MEMBER_MAX * 2; i++ ) {
                snap_e_hp[i] = BitConverter.ToUInt32 ( data, offset );
                offset += 4;
            }

            // The two element values of a slot are adjacent, so the layout runs slot 0 value 0,
            // slot 0 value 1, slot 1 value 0, and so on.
            for ( uint i = 0; i < PartyManager.PARTY_MEMBER_MAX; i++ ) {
                snap_ele[i, 0] = BitConverter.ToUInt32 ( data, offset );
                offset += 4;
                snap_ele[i, 1] = BitConverter.ToUInt32 ( data, offset );
                offset += 4;
            }

            for ( uint i = 0; i < PartyManager.PARTY_MEMBER_MAX; i++ ) {
                // Like turnLimitTime, revival_key and revival are 2 bytes per slot, widened into
                // uint arrays.
                revival_key[i] = BitConverter.ToUInt16 ( data, offset );
                offset += 2;
            }

            for ( uint i = 0; i < PartyManager.PARTY_MEMBER_MAX; i++ ) {
                revival[i] = BitConverter.ToUInt16 ( data, offset );
                offset += 2;
            }
            
            // These 32 bytes are skipped and not stored.
            offset += (32);
            
            for ( uint i = 0; i < PartyManager.PARTY_MEMBER_MAX; i++ ) {
                deadTime[i] = BitConverter.ToUInt64 ( data, offset );
                offset += 8;
            }
            
            // These 14 bytes are skipped, so dead_count starts 16 bytes after the end of deadTime.
            offset += (14);
            dead_count = BitConverter.ToUInt16 ( data, offset );
            offset += 2;

            for (int i = 0; i < PartyManager.PARTY_MEMBER_MAX; i++) {
                // exit and snap_revival take one byte per slot, so each entry is between 0 and
                // 255.
                exit[i] = data[offset];
                offset++;
            }

            for (int i = 0; i < PartyManager.PARTY_MEMBER_MAX; i++) {
                snap_revival[i] = data[offset];
                offset++;
            }

            sequenceIndex = BitConverter.ToUInt32 ( data, offset );
            offset += 4;
                                        
            command_finish = BitConverter.ToUInt32 ( data, offset );
            offset += 4;

            for (uint i = 0; i < PartyManager.PARTY_MEMBER_MAX; i++) {
                command_time[i] = BitConverter.ToUInt64 ( data, offset );
                offset += 8;
            }

            for (int i = 0; i < PartyManager.PARTY_MEMBER_MAX; i++) {
                command_step[i] = BitConverter.ToInt32 ( data, offset );
                offset += 4;
            }

            // The command tables are slot-major, with all 16 entries of slot 0 before slot 1. Each
            // entry is 2 bytes, so stored values stay within 0 to 65535, a range that includes
            // EMPTY_COMMAND_TYPE.
            for ( int i = 0; i < PartyManager.PARTY_MEMBER_MAX; i++ ) {
                for ( int n = 0; n < 16; n++ ) {
                    command_type[i, n] = BitConverter.ToUInt16 ( data, offset );
                    offset += 2;
                }
            }

            for ( int i = 0; i < PartyManager.PARTY_MEMBER_MAX; i++ ) {
                for ( int n = 0; n < 16; n++ ) {
                    command_arg1[i, n] = BitConverter.ToUInt16 ( data, offset );
                    offset += 2;
                }
            }

            for ( int i = 0; i < PartyManager.PARTY_MEMBER_MAX; i++ ) {
                for ( int n = 0; n < 16; n++ ) {
                    command_arg2[i, n] = BitConverter.ToUInt16 ( data, offset );
                    offset += 2;
                }
            }

            return offset;
        }

        /// <summary>
        /// Every field is zeroed in place, and the existing arrays are reused. command_type entries
        /// become PartyCommandType.NONE, which is 0, not EMPTY_COMMAND_TYPE. The DbManager timers
        /// that SetUpData may set are not touched.
        /// </summary>
        public void Init()
        {
            for ( int i = 0; i < PartyManager.PARTY_MEMBER_MAX; i++ ) {
                accessTime[i] = ( ulong ) 0;
            }
            
            for ( int i = 0; i < PartyManager.PARTY_MEMBER_MAX; i++ ) {
                accessSnapMagic[i] = (uint) 0;
            }

            for ( int i = 0; i < PartyManager.PARTY_MEMBER_MAX; i++ ) {
                stampTime[i] = ( ulong ) 0;
            }

            for ( int i = 0; i < PartyManager.PARTY_MEMBER_MAX; i++ ) {
                stampId[i] = ( uint ) 0;
            }

            snapTime = ( ulong ) 0;

            turnTime = (ulong) 0;
            snapMagic = (uint) 0;
            battleStep = 0;
            turnMagic = 0;
            turnSync = 0;

            initSeed = 0;
            turnLimitTime = 0;
            deadLimitTime = 0;
            startTime = 0;

            for ( int i = 0; i < PartyManager.PARTY_MEMBER_MAX; i++ ) {
                deadTime[i] = (ulong) 0;
            }
            dead_count = 0;

            sequenceIndex = 0;

            for ( int i = 0; i < PartyManager.PARTY_MEMBER_MAX; i++ ) {
                snap_hp[i] = 0;
            }
            for ( int i = 0; i < PartyManager.PARTY_MEMBER_MAX * 2; i++ ) {
                snap_e_hp[i] = 0;
            }
            for ( int i = 0; i < PartyManager.PARTY_MEMBER_MAX; i++ ) {
                snap_ele[i, 0] = 0;
                snap_ele[i, 1] = 0;
            }
            for ( int i = 0; i < PartyManager.PARTY_MEMBER_MAX; i++ ) {
                revival_key[i] = 0;
            }
            for ( int i = 0; i < PartyManager.PARTY_MEMBER_MAX; i++ ) {
                revival[i] = 0;
            }
            for ( int i = 0; i < PartyManager.PARTY_MEMBER_MAX; i++ ) {
                snap_revival[i] = 0;
            }
            for ( int i = 0; i < PartyManager.PARTY_MEMBER_MAX; i++ ) {
                exit[i] = 0;
            }
            command_finish = 0;
            for ( int i = 0; i < PartyManager.PARTY_MEMBER_MAX; i++ ) {
                command_time[i] = 0;
            }
            for ( int i = 0; i < PartyManager.PARTY_MEMBER_MAX; i++ ) {
                command_step[i] = 0;
            }

            for ( int i = 0; i < PartyManager.PARTY_MEMBER_MAX; i++ ) {
                for ( int n = 0; n < 16; n++ ) {
                    command_type[i, n] = (int) PartyCommandType.NONE;
                }
            }

            for ( int i = 0; i < PartyManager.PARTY_MEMBER_MAX; i++ ) {
                for ( int n = 0; n < 16; n++ ) {
                    command_arg1[i, n] = 0;
                }
            }

            for ( int i = 0; i < PartyManager.PARTY_MEMBER_MAX; i++ ) {
                for ( int n = 0; n < 16; n++ ) {
                    command_arg2[i, n] = 0;
                }
            }
        }

        /// <summary>
        /// Values are copied one by one into this object's own arrays, so later changes to from do
        /// not show here. from's arrays must be at least PARTY_MEMBER_MAX long, and snap_e_hp twice
        /// that.
        /// </summary>
        public void CopyFrom( PartyCommonSaveData from )
        {
            for ( int i = 0; i < PartyManager.PARTY_MEMBER_MAX; i++ ) {
                accessTime[i] = from.accessTime[i];
            }
            for ( int i = 0; i < PartyManager.PARTY_MEMBER_MAX; i++ ) {
                accessSnapMagic[i] = from.accessSnapMagic[i];
            }
            
            for ( int i = 0; i < PartyManager.PARTY_MEMBER_MAX; i++ ) {
                stampTime[i] = from.stampTime[i];
            }
            for ( int i = 0; i < PartyManager.PARTY_MEMBER_MAX; i++ ) {
                stampId[i] = from.stampId[i];
            }

            snapTime = from.snapTime;

            turnTime = from.turnTime;
            snapMagic = from.snapMagic;
            battleStep = from.battleStep;
            turnMagic = from.turnMagic;
            turnSync = from.turnSync;
            initSeed = from.initSeed;
            turnLimitTime = from.turnLimitTime;
            deadLimitTime = from.deadLimitTime;
            startTime = from.startTime;

            for ( int i = 0; i < PartyManager.PARTY_MEMBER_MAX; i++ ) {
                deadTime[i] = from.deadTime[i];
            }
            dead_count = from.dead_count;

            sequenceIndex = from.sequenceIndex;

            for ( int i = 0; i < PartyManager.PARTY_MEMBER_MAX; i++) {
                snap_hp[i] = from.snap_hp[i];
            }
            for ( int i = 0; i < PartyManager.PARTY_MEMBER_MAX * 2; i++) {
                snap_e_hp[i] = from.snap_e_hp[i];
            }
            for ( int i = 0; i < PartyManager.PARTY_MEMBER_MAX; i++) {
                snap_ele[i, 0] = from.snap_ele[i, 0];
                snap_ele[i, 1] = from.snap_ele[i, 1];
            }
            for ( int i = 0; i < PartyManager.PARTY_MEMBER_MAX; i++) {
                revival_key[i] = from.revival_key[i];
            }
            for ( int i = 0; i < PartyManager.PARTY_MEMBER_MAX; i++) {
                revival[i] = from.revival[i];
            }
            for ( int i = 0; i < PartyManager.PARTY_MEMBER_MAX; i++) {
                snap_revival[i] = from.snap_revival[i];
            }
            for ( int i = 0; i < PartyManager.PARTY_MEMBER_MAX; i++) {
                exit[i] = from.exit[i];
            }

            command_finish = from.command_finish;
            for (int i = 0; i < PartyManager.PARTY_MEMBER_MAX; i++) {
                command_time[i] = from.command_time[i];
            }
            for (int i = 0; i < PartyManager.PARTY_MEMBER_MAX; i++) {
                command_step[i] = from.command_step[i];
            }
            for (int i = 0; i < PartyManager.PARTY_MEMBER_MAX; i++) {
                for (int n = 0; n < 16; n++) {
                    command_type[i, n] = from.command_type[i, n];
                }
            }
            for (int i = 0; i < PartyManager.PARTY_MEMBER_MAX; i++) {
                for (int n = 0; n < 16; n++) {
                    command_arg1[i, n] = from.command_arg1[i, n];
                }
            }
            for (int i = 0; i < PartyManager.PARTY_MEMBER_MAX; i++) {
                for (int n = 0; n < 16; n++) {
                    command_arg2[i, n] = from.command_arg2[i, n];
                }
            }
        }

        /// <summary>
        /// Returns true only when every slot's access time is zero, which is also the state Init
        /// leaves.
        /// </summary>
        public bool IsLoseHost()
        {
            for (int i = 0; i < PartyManager.PARTY_MEMBER_MAX; i++)
            {
                if ( 0 < accessTime[i] )
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// A negative my_slot, meaning no local slot, counts as exited. Otherwise the local slot's
        /// exit byte decides, and any non-zero value means exited.
        /// </summary>
        public bool IsExitBattle()
        {
            if ( PartyManager.Instance.my_slot < 0 ) {
                return true;
            }
            return ( exit[PartyManager.Instance.my_slot] != 0 );
        }

        /// <summary>
        /// The battle is finished unless some slot has not exited, has a recorded access time, and
        /// that time is less than 300 behind the server's realtime. Example: with server time 1000,
        /// an accessTime of 800 and exit 0 gives 200, so the method returns false. An accessTime of
        /// 600 gives 400, and that slot no longer keeps the battle open.
        /// </summary>
        public bool IsFinishBattle()
        {
            for (int i = 0; i < PartyManager.PARTY_MEMBER_MAX; i++)
            {
                if ( exit[i] == 0 && 
                     accessTime[i] != 0 &&
                     ( Ixrelin.Db.Api.GetRealtimeFromServer() - accessTime[i] ) < 300 ) {
                    return false;
                }
            }

            return true;
        }

        public uint GetInitSeed()
        {
            return initSeed;
        }

        /// <summary>
        /// When the local slot's connect status is EXIT, the method returns false with no side
        /// effect. Otherwise it returns true while turnSync is 0. A non-zero turnSync returns false
        /// and also sets PartyManager.Instance.need_update_command.
        /// </summary>
        public bool IsWaitSendSnap()
        {
            if ( Api.IsConnectStatus ( PartyManager.Instance.my_slot ) == Api.ConnectStatus.ConnectStatus_EXIT ) {
                return false;
            }

            bool ret_val = ( turnSync == 0 );

            if ( ret_val == false ) {
                PartyManager.Instance.need_update_command = true;
            }
            return ret_val;
        }

        /// <summary>
        /// Waiting continues while no turn time is set or the local snap_magic differs from
        /// turnMagic. An EXIT status returns false before any side effect.
        /// Api.SetBattleReady(false) is called only when waiting is over and check is true.
        /// </summary>
        public bool WaitPartySnap( bool check )
        {
            bool ret_val = ( turnTime == 0 || PartyManager.Instance.snap_magic != turnMagic );

            if ( Api.IsConnectStatus ( PartyManager.Instance.my_slot ) == Api.ConnectStatus.ConnectStatus_EXIT ) {
                return false;
            }

            if ( ret_val == false && check == true ) {
                Api.SetBattleReady(false);
            }

            return ret_val;
        }

        /// <summary>
        /// battleStep is compared directly with my_slot, so a negative my_slot can only match a
        /// negative battleStep.
        /// </summary>
        public bool IsMyTurn()
        {
            if ( PartyManager.Instance.my_slot == battleStep )
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// The checks run in order. With once set, an existing PartyManager snap_data stops a
        /// resend. A local snap_magic that differs from snapMagic stops it too. Otherwise a send is
        /// needed only when my_slot equals battleStep.
        /// </summary>
        public bool IsNeedSendSnap( bool once )
        {
            if ( once == true && PartyManager.Instance.snap_data != null )
            {
                return false;
            }

            if ( PartyManager.Instance.snap_magic != snapMagic ) {
                return false;
            }

            if ( PartyManager.Instance.my_slot == battleStep ) {
                return true;
            }

            return false;
        }

        /// <summary>
        /// These values are stored as ints in command_type. NONE is 0, and it is the value Init
        /// writes.
        /// </summary>
        public enum PartyCommandType
        {
            NONE,
            NORMAL_ATTACK,
            CARD_ABLITY,
            JOB_ABLITY,
            ELEMENT_RECAST,
            ACTION_PASS,
            AUTO_ATTACK,
            DECIDE1,
            DECIDE2,
            DECIDE3,
            DECIDE4,
            MAX,
        };


        /// <summary>
        /// 0xFFFF is the largest value that a 2-byte command_type entry in the buffer can carry.
        /// </summary>
        public const int		    EMPTY_COMMAND_TYPE				= 0xFFFF;

        public ulong			    snapTime						= 0;

        public ulong			    turnTime						= 0;
        public uint			        snapMagic						= 0;
        public int			        battleStep						= 0;
        public uint			        turnMagic						= 0;
        public int			        turnSync						= 0;
        public uint			        initSeed						= 0;
        public uint			        turnLimitTime					= 0;
        public uint			        deadLimitTime					= 0;
        public ulong			    startTime						= 0;

        public uint			        sequenceIndex                   = 0;

        public uint			        dead_count						= 0;

        public uint			        command_finish			        = 0;

        /// <summary>
        /// Zero entries are ignored by IsFinishBattle, and when every entry is zero IsLoseHost
        /// returns true. SetUpData in PartyHeaderSaveData may fill zero entries from its own
        /// per-slot times.
        /// </summary>
        public ulong[]			    accessTime						= new ulong[PartyManager.PARTY_MEMBER_MAX];
        public uint[]			    accessSnapMagic					= new uint[PartyManager.PARTY_MEMBER_MAX];
        public ulong[]			    stampTime						= new ulong[PartyManager.PARTY_MEMBER_MAX];
        public uint[]			    stampId							= new uint[PartyManager.PARTY_MEMBER_MAX];
        public ulong[]			    deadTime						= new ulong[PartyManager.PARTY_MEMBER_MAX];

        public uint[]			    snap_e_hp						= new uint[PartyManager.PARTY_MEMBER_MAX * 2];
        public uint[]			    snap_hp							= new uint[PartyManager.PARTY_MEMBER_MAX];
        public uint[,]			    snap_ele                        = new uint[PartyManager.PARTY_MEMBER_MAX, 2];
        public uint[]			    revival_key						= new uint[PartyManager.PARTY_MEMBER_MAX];
        public uint[]			    revival							= new uint[PartyManager.PARTY_MEMBER_MAX];
        public uint[]			    snap_revival					= new uint[PartyManager.PARTY_MEMBER_MAX];
        public uint[]			    exit							= new uint[PartyManager.PARTY_MEMBER_MAX];

        public ulong[]			    command_time					= new ulong[PartyManager.PARTY_MEMBER_MAX];
        public int[]			    command_step					= new int[PartyManager.PARTY_MEMBER_MAX];
        public int[, ]			    command_type					= new int[PartyManager.PARTY_MEMBER_MAX, 16];
        public int[, ]			    command_arg1					= new int[PartyManager.PARTY_MEMBER_MAX, 16];
        public int[, ]			    command_arg2					= new int[PartyManager.PARTY_MEMBER_MAX, 16];
    }

}
