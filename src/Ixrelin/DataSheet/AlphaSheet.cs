/*
 * Declares the serialized contents of a sheet and the runtime state that Register builds from
 * them. Each record carries a key and a level, and the runtime state is a key-to-record dictionary
 * and a registration count.
 */
using Ixrelin.DataSheet;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Ixrelin.DataSheet
{
    [Serializable]
    public partial class AlphaSheet : DatasheetBase
    {
        [Serializable]
        public class AlphaRecord
        {
            /// <summary>
            /// ID
            /// </summary>
            [SerializeField]
            private string m_key;

            [SerializeField]
            private int m_level;

            private ushort getHash(int value)
            {
                return (ushort)(((value & 65535) + (value >> 16)) & 65535);
            }

            private int _hash;

            public void InitHash()
            {
                this._hash = this.GetHashCode();
            }

            public string GetKey() { return m_key; }
            public void SetKey(string id) { m_key = id; }
            public int GetLevel() { return m_level; }
        }

        /// <summary>
        /// Register indexes each element by its key, so a null element, a null key or two elements
        /// sharing a key make it throw.
        /// </summary>
        public AlphaRecord[] dataLines;
        
        private int _refCounter;
        private Dictionary<string, AlphaSheet.AlphaRecord> _recordDic =
            new Dictionary<string, AlphaSheet.AlphaRecord>();
    }
}
