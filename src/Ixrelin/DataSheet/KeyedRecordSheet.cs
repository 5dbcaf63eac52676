/*
 * Indexes a serialized array of records by id when Register runs, and adds the sheet to a static
 * list shared by every instance. The static Find, GetRecordNum and GetRecords search or walk that
 * list. Register and Unregister are reference counted, so a sheet leaves the list only after as
 * many Unregister calls as Register calls. KeyedRecordRef wraps Find and caches its result until
 * Api.GetDsPackIndex returns a new value.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Ixrelin.DataSheet
{
    [Serializable]
    public class KeyedRecordSheet : DatasheetBase
    {
        /// <summary>
        /// Being a struct, the cached record lives in the variable that GetData is called on, and a
        /// copy taken earlier keeps its own cache.
        /// </summary>
        public struct KeyedRecordRef
        {
            private string m_id;
            private int m_dsPackIndex;
            private KeyedRecord m_ds;

            public KeyedRecordRef(string id)
            {
                m_id = id;
                m_dsPackIndex = -1;
                m_ds = null;
            }

            public KeyedRecord GetData()
            {
                // A lookup runs when nothing is cached or when the stored index differs from the
                // current one. A missing id stays null, so it is searched again on every call.
                if (m_ds == null || m_dsPackIndex != Api.GetDsPackIndex())
                {
                    m_dsPackIndex = Api.GetDsPackIndex();
                    m_ds = Find(m_id);
                }
                return m_ds;
            }
        }

        [Serializable]
        public class KeyedRecord
        {
            int _hash;
            [SerializeField] private string recordId;
            [SerializeField] private string textOne;
            [SerializeField] private string textTwo;
            [SerializeField] private int[] values = new int[8];
            public void init()
            {
                _hash = GetHashCode();
            }
            public string GetRecordId()
            {
                return recordId;
            }
            public void SetRecordId(string id)
            {
                recordId = id;
            }
            public string GetTextOne()
            {
                return textOne;
            }
            public string GetTextTwo()
            {
                return textTwo;
            }
            public int GetValue0()
            {
                return GetValueAt(0);
            }
            public int GetValue1()
            {
                return GetValueAt(1);
            }
            public int GetValue2()
            {
                return GetValueAt(2);
            }
            public int GetValue3()
            {
                return GetValueAt(3);
            }
            public int GetValue4()
            {
                return GetValueAt(4);
            }
            public int GetValue5()
            {
                return GetValueAt(5);
            }
            public int GetValue6()
            {
                return GetValueAt(6);
            }
            public int GetValue7()
            {
                return GetValueAt(7);
            }
            /// <summary>
            /// Out-of-range indexes give 0 instead of throwing. With the default eight-element
            /// array, index 7 reads the last slot and 8 or -1 gives 0.
            /// </summary>
            public int GetValueAt(int index)
            {
                if (index < 0 || index >= values.Length)
                {
                    return default(int);
                }
                return values[index];
            }
            public int CountValues()
            {
                return values.Length;
            }
            public int CountValue() { return CountValues(); }
        }
        public KeyedRecord[] dataLines;
        private int _refCounter;
        private Dictionary<string, KeyedRecord> _recordDic = new Dictionary<string, KeyedRecord>();
        public KeyedRecord find(string id)
        {
            KeyedRecord result;
            _recordDic.TryGetValue(id, out result);
            return result;
        }
        public int getRecordNum()
        {
            return _recordDic.Count;
        }
        public override void Register()
        {
            // Clearing first lets a repeated Register rebuild the index from the current
            // dataLines.
            _recordDic.Clear();
            for (int i = 0; i < dataLines.Length; i++)
            {
                dataLines[i].init();
                // Dictionary.Add throws on a null id or one already added, so ids must be set and
                // unique within a sheet, though other sheets may repeat them.
                _recordDic.Add(dataLines[i].GetRecordId(), dataLines[i]);
            }
            if (!s_SheetList.Contains(this))
            {
                s_SheetList.Add(this);
                _refCounter = 1;
            }
            else
            {
                ++_refCounter;
            }
        }

        public override void Unregister()
        {
            if (s_SheetList.Contains(this))
            {
                // Example: two Register calls leave the count at 2, the first Unregister lowers it
                // to 1, and the second removes the sheet and empties its index.
                if (_refCounter > 1)
                {
                    --_refCounter;
                }
                else
                {
                    s_SheetList.Remove(this);
                    _recordDic.Clear();
                    _refCounter = 0;
                }
            }
        }

        private static List<KeyedRecordSheet> s_SheetList = new List<KeyedRecordSheet>();

        /// <summary>
        /// Sheets are tried in registration order and the first hit wins, so an id held by two
        /// sheets resolves to the earlier one.
        /// </summary>
        public static KeyedRecord Find(string id)
        {
            if (string.IsNullOrEmpty(id))
            {
                return null;
            }

            for (int i = 0; i < s_SheetList.Count; i++)
            {
                KeyedRecord ds = s_SheetList[i].find(id);
                if (ds != null)
                {
                    return ds;
                }
            }
            return null;
        }
        /// <summary>
        /// An id held by two registered sheets is counted once per sheet.
        /// </summary>
        public static int GetRecordNum()
        {
            int result = 0;
            for (int i = 0; i < s_SheetList.Count; i++)
            {
                result += s_SheetList[i].getRecordNum();
            }
            return result;
        }
        /// <summary>
        /// Items are produced lazily, so sheets are read as items are pulled. Order within a sheet
        /// follows the dictionary, not dataLines.
        /// </summary>
        public static IEnumerable<KeyedRecord> GetRecords()
        {
            for (int i = 0; i < s_SheetList.Count; i++)
            {
                var enumerator = s_SheetList[i]._recordDic.GetEnumerator();
                while (enumerator.MoveNext()) {
                    yield return enumerator.Current.Value;
                }
            }
        }
    }
}
