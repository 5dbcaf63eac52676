/*
 * Builds a string-keyed index of Record wrappers over serialized RecordData rows and pools
 * registered sheets for lookup. Registration is reference-counted per instance in the same way as
 * the other sheets: Register rebuilds the index and joins the static list, and the last balancing
 * Unregister leaves it and clears the index.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Ixrelin.DataSheet
{
    [System.Serializable]
    public class KeyedSheet : DatasheetBase
    {
        public RecordData[] dataLines;

        private int _refCounter;
        private Dictionary<string, Record> _recordDic = new Dictionary<string, Record>();

        /// <summary>
        /// Shared by all KeyedSheet instances; the static lookups scan it in registration order.
        /// </summary>
        static List<KeyedSheet> s_SheetList = new List<KeyedSheet>();

        /// <summary>
        /// 查找一项
        /// </summary>
        /// <param name="id"> 唯一标识 </param>
        /// <returns></returns>
        public Record find(string id)
        {
            // A miss returns null; a null id throws ArgumentNullException.
            _recordDic.TryGetValue(id, out var record);
            return record;
        }

        /// <summary>
        /// 数据条数
        /// </summary>
        /// <returns></returns>
        public int getRecordNum()
        {
            return _recordDic.Count;
        }

        public override void Register()
        {
            _recordDic.Clear();
            for (int i = 0; i < dataLines.Length; i++)
            {
                // New wrappers are made on every Register, so Records handed out before a repeated
                // Register are no longer the ones in the index.
                Record record = new Record(dataLines[i]);
                // A duplicate or null Key throws and leaves the index partly filled.
                _recordDic.Add(record.GetKey(), record);
            }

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

        public override void Unregister()
        {
            if (s_SheetList.Contains(this))
            {
                // Two Registers need two Unregisters before the sheet leaves the list.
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

        /// <summary>
        /// 查找一项 从所有加载的表中查找
        /// </summary>
        /// <param name="id"> 唯一标识 </param>
        /// <returns></returns>
        public static Record Find(string id)
        {
            if (string.IsNullOrEmpty(id))
                return null;

            // The earliest registered sheet holding the key wins.
            for (int i = 0; i < s_SheetList.Count; i++)
            {
                Record reader = s_SheetList[i].find(id);
                if (reader != null)
                {
                    return reader;
                }
            }

            return null;
        }

        /// <summary>
        /// 数据条数
        /// </summary>
        /// <returns></returns>
        public static int GetRecordNum()
        {
            int num = 0;
            for (int i = 0; i < s_SheetList.Count; i++)
            {
                num += s_SheetList[i].getRecordNum();
            }

            return num;
        }

        public static IEnumerable<Record> GetRecords()
        {
            for (int i = 0; i < s_SheetList.Count; i++)
            {
                // Lazy; changing this dictionary while enumerating throws
                // InvalidOperationException.
                foreach (var pair in s_SheetList[i]._recordDic)
                {
                    yield return pair.Value;
                }
            }
        }

        [System.Serializable]
        public class RecordData
        {
            public string Key;
        }

        public class Record
        {
            private RecordData _data;
            private int _hashCode;

            public Record(RecordData data)
            {
                _data = data;
                _hashCode = GetHashCode();
            }

            public string GetKey()
            {
                // Reads the live row, so editing Key after Register changes this value but not the
                // dictionary key it was stored under.
                return _data.Key;
            }
        }
    }
}
