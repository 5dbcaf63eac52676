/*
 * Indexes serialized rows by id and keeps a static list of registered sheets so an id can be found
 * in any of them. Register rebuilds the instance index and lists the sheet or raises its count;
 * Unregister undoes one Register and drops the sheet only at its last reference. The static
 * members read listed sheets in first-registration order.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Ixrelin.DataSheet
{
    [System.Serializable]
    public class IdOnlySheet : DatasheetBase
    {
        public KeyRow[] dataLines;

        private int _refCounter;
        private Dictionary<string, KeyEntry> _recordDic = new Dictionary<string, KeyEntry>();

        private static List<IdOnlySheet> s_SheetList = new List<IdOnlySheet>();

        public KeyEntry find(string id)
        {
            KeyEntry retData;
            _recordDic.TryGetValue(id, out retData);
            return retData;
        }

        public int getRecordNum()
        {
            return _recordDic.Count;
        }

        public override void Register()
        {
            // Clearing first lets a repeated Register rebuild the index rather than fail on keys
            // already present.
            _recordDic.Clear();
            for (int i = 0; i < dataLines.Length; i++)
            {
                var record = new KeyEntry(dataLines[i]);
                // A duplicate or null Id throws here, before the sheet is listed or counted.
                _recordDic.Add(record.GetKey(), record);
            }

            if (s_SheetList.Contains(this) == false)
            {
                s_SheetList.Add(this);
                _refCounter = 1;
            }
            else
            {
                _refCounter++;
            }
        }

        public override void Unregister()
        {
            if (s_SheetList.Contains(this))
            {
                // Example: two Registers give a count of 2; the first Unregister lowers it to 1,
                // the second removes the sheet and empties its index.
                if (_refCounter > 1)
                    _refCounter--;
                else
                {
                    s_SheetList.Remove(this);
                    _recordDic.Clear();
                    _refCounter = 0;
                }
            }
        }

        /// <summary>
        /// Null or empty ids return null; otherwise the first listed sheet holding the id wins, so
        /// ids repeated across sheets resolve by list order.
        /// </summary>
        public static KeyEntry Find(string id)
        {
            if (string.IsNullOrEmpty(id))
                return null;

            for (int i = 0; i < s_SheetList.Count; ++i)
            {
                KeyEntry retData = s_SheetList[i].find(id);
                if (retData != null)
                    return retData;
            }

            return null;
        }

        public static int GetRecordNum()
        {
            int total = 0;
            for (int i = 0; i < s_SheetList.Count; ++i)
                total += s_SheetList[i].getRecordNum();

            return total;
        }

        /// <summary>
        /// Enumeration is deferred, so a Register or Unregister that clears a dictionary
        /// mid-enumeration makes the next step throw.
        /// </summary>
        public static IEnumerable<KeyEntry> GetRecords()
        {
            for (int i = 0; i < s_SheetList.Count; i++)
                foreach (var item in s_SheetList[i]._recordDic)
                    yield return item.Value;
        }

        [System.Serializable]
        public class KeyRow
        {
            public string Id;
        }

        public class KeyEntry
        {
            private KeyRow _data;
            private int _recordIndex;

            public KeyEntry(KeyRow data)
            {
                _data = data;
                _recordIndex = GetHashCode();
            }

            public string GetKey()
            {
                return _data.Id;
            }
        }
    }
}
