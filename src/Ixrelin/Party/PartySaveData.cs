/*
 * Wraps a snapshot header, a time and a magic value, around a DbManager.MultiBattleData. SetUpData
 * reads 8 + 4 bytes, skips 4 more and hands the rest to battle_data.setSnapData, returning its
 * offset. InitMultiBattleData does anything only while snapMagic still equals the value that Init
 * and the field initializer set. It then clears battle_data and fills playerHp for each slot whose
 * party parameter type is non-negative.
 */
using System;
using Ixrelin.Db;

namespace Ixrelin.Party
{
    public class PartySaveData
    {
        public PartySaveData()
        {
        }

        public void Init()
        {
            snapTime = ( ulong ) 0;
            snapMagic = 0x03000000u;

            battle_data.Init();
        }

        public void CopyFrom( PartySaveData from )
        {
            snapTime = from.snapTime;
            snapMagic = from.snapMagic;

            battle_data.CopyFrom( from.battle_data );
        }

        public int SetUpData( byte[] data, int offset = 0 )
        {
            snapTime = BitConverter.ToUInt64 ( data, offset );
            offset += 8;

            snapMagic = BitConverter.ToUInt32 ( data, offset );
            offset += 4;

            offset += 4;

            offset = battle_data.setSnapData( data, offset );

            return offset;
        }

        public void InitMultiBattleData()
        {
            if ( snapMagic == 0x03000000u )
            {
                battle_data.Clear();

                int[] party_parameter_type = Api.GetPartyParameterType();

                for ( int i = 0; i < PartyManager.PARTY_MEMBER_MAX; i++ )
                {
                    if ( party_parameter_type[i] < 0 )
                    {
                        continue;
                    }
                    // The parameter id is 26 plus the slot's parameter type, so a type of 2100
                    // reads parameter 2126.
                    battle_data.playerHp[i] = Ixrelin.Db.Api.GetParameter ( ( DbManager.ParameterType ) ( 26 + party_parameter_type[i] ) );
                }
            }
        }

        public ulong		snapTime		= 0;

        public uint			snapMagic		= 0x03000000u;

        public DbManager.MultiBattleData battle_data  = new DbManager.MultiBattleData();
    }

}
