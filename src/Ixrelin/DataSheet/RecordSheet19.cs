/*
 * Holds a serializable array of records keyed by string id and, once registered, makes them
 * searchable through static lookups across every registered sheet. Register indexes dataLines into
 * a per-instance dictionary and adds the sheet to a shared static list, counting repeated
 * registrations. Unregister lowers that count, and removes the sheet and clears its index only
 * when the count is at 1. Static Find, GetRecordNum and GetRecords walk the shared list in
 * registration order. SheetRecordRef caches a looked-up record and refreshes it when the pack
 * index reported by Api changes.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Ixrelin.DataSheet
{
    
    [System.Serializable]
    public class RecordSheet19 : DatasheetBase
    {
        public RecordSheet19.SheetRecord[] dataLines;
        
        /// <summary>
        /// Number of Register calls not yet matched by Unregister; it is 0 while the sheet is not
        /// in s_SheetList.
        /// </summary>
        private int _refCounter = 0;
        
        /// <summary>
        /// Filled from dataLines by Register and empty before that, so find returns null until the
        /// sheet is registered.
        /// </summary>
        private Dictionary<string, SheetRecord> _recordDic = new Dictionary<string, SheetRecord>();
            
        /// <summary>
        /// Stores only the id and defers resolution through the static Find until GetData is
        /// called.
        /// </summary>
        public struct SheetRecordRef
        {
            string m_id;
            int m_dsPackIndex;
            SheetRecord m_ds;
            
            public SheetRecordRef(string id)
            {
                m_id = id;
                m_dsPackIndex = -1;
                m_ds = null;
            }
            
            public SheetRecord GetData()
            {
                // Looks the record up again on first use, after a null result, or when the pack
                // index has changed; for example, a cached index of 2 and a current index of 3
                // forces a new Find.
                if (m_ds == null || m_dsPackIndex != Api.GetDsPackIndex())
                {
                    m_dsPackIndex = Api.GetDsPackIndex();
                    m_ds = RecordSheet19.Find(m_id);
                }
                
                return m_ds;
            }
        }
        
        [System.Serializable]
        public class SheetRecord
        {
            [SerializeField]
            string m379c9cf0c2eb752637de983d20b1fb6f;
            [SerializeField]
            int m3a11614c8690a6c95f7f3eef3b99abbd;
            [SerializeField]
            string mfdfea2c5097b92cdb9bc6682e157a0ff;
            
            int _hashCode;
                
            ushort getHash(int value)
            {
                return (ushort)(((value & 0xffff) + (value >> 16)) & 0xffff);
            }
            
            public void init()
            {
                // Caches the object's hash code when the sheet registers it.
                _hashCode = GetHashCode();
            }
            
            public string GetRecordId() { return m379c9cf0c2eb752637de983d20b1fb6f; }
            public void SetRecordId(string id) { m379c9cf0c2eb752637de983d20b1fb6f = id; }
            public int GetNumericValue() { return m3a11614c8690a6c95f7f3eef3b99abbd; }
            public string GetTextValue() { return mfdfea2c5097b92cdb9bc6682e157a0ff; }
        }
        
        
        public SheetRecord find(string id)
        {
            SheetRecord ret;
            // TryGetValue leaves ret null when the id is absent.
            _recordDic.TryGetValue(id, out ret);
            return ret;
        }
        
        public int getRecordNum()
        {
            return _recordDic.Count;
        }

        override public void Register()
        {
            _recordDic.Clear();
            // Rebuilds the index on every call; Dictionary.Add throws if two records share an id,
            // leaving the index partly filled.
            for (int i = 0; i < dataLines.Length; i++)
            {
                dataLines[i].init();
                _recordDic.Add(dataLines[i].GetRecordId(), dataLines[i]);
            }
            
            // Registering an already listed sheet only raises the counter, so each sheet appears
            // once in the list.
            if (!s_SheetList.Contains(this))
            {
                s_SheetList.Add(this);
                _refCounter = 1;
            }
            else
            {
                _refCounter++;
            }
        }
        
        override public void Unregister()
        {
            if (s_SheetList.Contains(this))
            {
                // After two registrations, the first Unregister only lowers the count to 1, and
                // the second removes the sheet and clears its index.
                if (_refCounter > 1)
                {
                    _refCounter--;
                }
                else
                {
                    s_SheetList.Remove(this);
                    _recordDic.Clear();
                    _refCounter = 0;
                }
            }
        }
        
        static List<RecordSheet19> s_SheetList = new List<RecordSheet19>();

        public static SheetRecord Find(string id)
        {
            // Null or empty ids return null without searching any sheet.
            if (string.IsNullOrEmpty(id))
            {
                return null;
            }
            
            // If two sheets hold the same id, the one registered earlier wins.
            for (int i = 0; i < s_SheetList.Count; i++)
            {
                SheetRecord ret = s_SheetList[i].find(id);
                if (ret != null)
                {
                    return ret;
                }
            }
            
            return null;
        }
        
        public static int GetRecordNum()
        {
            int num = 0;
            for (int i = 0; i < s_SheetList.Count; i++)
            {
                // Sums the entries of each sheet, so an id present in two sheets is counted twice.
                num += s_SheetList[i].getRecordNum();
            }
            return num;
        }
        
        /// <summary>
        /// Yields lazily; if a sheet's dictionary changes during enumeration, the dictionary
        /// enumerator throws InvalidOperationException.
        /// </summary>
        public static IEnumerable<SheetRecord> GetRecords()
        {
            for (int i = 0; i < s_SheetList.Count; ++i)
            {
                foreach (var kvp in s_SheetList[i]._recordDic)
                {
                    yield return kvp.Value;
                }
            }
        }
    }
}
