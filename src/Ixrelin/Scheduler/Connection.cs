/*
 * BlockInstance pairs a block index with the index of the block instance that follows it, both
 * fixed when it is constructed.
 */
using System.Collections.Generic;

namespace Ixrelin.Scheduler {
    public class Connection {}
    public class BlockInstance
    {
        private readonly int _nextBlockInstance;

        /// <summary>
        /// The constructor is internal, so only this assembly creates instances; BlockIndex has a
        /// private setter and the next index is readonly, so neither changes afterwards.
        /// </summary>
        internal BlockInstance(int index, int nextIndex) {
            BlockIndex = index;
            _nextBlockInstance = nextIndex;
        }

        public int BlockIndex {
            get;
            private set;
        }

        public int ConnectionCount {
            get;
            private set;
        }

        public Connection GetConnection(int index)
        {
            return null;
        }

        public int GetNextBlockInstanceIndex(IEnumerable<ClipBase> clips = null)
        {
            return _nextBlockInstance;
        }
    }
}
