/*
 * Declares the serialized contents of a sheet whose records carry a key, a level, several texts
 * and a sort order. It also holds the runtime dictionary and registration count that Register and
 * Unregister maintain.
 */
using Ixrelin.DataSheet;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Ixrelin.DataSheet
{
    [Serializable]
    public partial class BetaSheet : DatasheetBase
    {
        [Serializable]
        public class BetaRecord
        {
            /// <summary>
            /// ID
            /// </summary>
            [SerializeField]
            private string m_key;

            [SerializeField]
            private int m_level;

            [SerializeField]
            private string m_name;

            [SerializeField]
            private string m_title;

            [SerializeField]
            private string m_description;

            [SerializeField]
            private int m_sortOrder;

            [SerializeField]
            private string m_note;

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
            /// <summary>
            /// Changing the key does not re-file the record in the sheet's dictionary; it stays
            /// under the old key until Register runs again.
            /// </summary>
            public void SetKey(string id) { m_key = id; }
            public int GetLevel() { return m_level; }
            public string GetName() { return m_name; }
            public string GetTitle() { return m_title; }
            public string GetDescription() { return m_description; }
            public int GetSortOrder() { return m_sortOrder; }
            public string GetNote() { return m_note; }
        }

        /// <summary>
        /// Filled by serialization and read by Register; a null array makes Register throw after
        /// the dictionary has already been cleared.
        /// </summary>
        public BetaRecord[] dataLines;
        
        private int _refCounter;
        private Dictionary<string, BetaSheet.BetaRecord> _recordDic =
            new Dictionary<string, BetaSheet.BetaRecord>();
    }
}
