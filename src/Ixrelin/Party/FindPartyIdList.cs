/*
 * Parses a fixed 160-byte block from the start of a buffer: a count, 4 skipped bytes, six party
 * ids and 128 skipped trailing bytes. SetUpData therefore always returns 160.
 */
using System;

namespace Ixrelin.Party
{
    public class FindPartyIdList
    {
        public FindPartyIdList ()
        {
        }


        public int SetUpData ( byte[] data )
        {
            int            offset = 0;

            count = BitConverter.ToUInt32 ( data, offset );
            offset += 4;

            offset += 4;
            
            // All six slots are read every time, and the stored count does not limit the loop.
            for ( int i = 0; i < FIND_PARTYID_LIST_MAX; i++ ) {
                partyids[i] = BitConverter.ToUInt32 ( data, offset );
                offset += 4;
            }

            offset += (128);

            return offset;
        }

        public const int        FIND_PARTYID_LIST_MAX     = 6;

        public uint             count                     = 0;
        public uint[]           partyids                  = new uint[FIND_PARTYID_LIST_MAX];
    }
}
