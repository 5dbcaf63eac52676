/*
 * On Register, builds a dictionary from each serialized LabelData's Text to a LabelEntry that
 * wraps it, so find(id) answers whether that exact text is present. Registered sheets join a
 * static list that the static Find, GetRecordNum and GetRecords search or walk. Register and
 * Unregister are reference counted, and the sheet leaves the list and empties its dictionary only
 * when the count would drop below 1.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Ixrelin.DataSheet
{
    [Serializable]
    public class LabelSheet : DatasheetBase
    {
        public class LabelEntry
        {
            private LabelData _data;
            int _hash;
            public LabelEntry(LabelData data)
            {
                _data = data;
                _hash = GetHashCode();
            }

            public string GetKey()
            {
                // The text is also the dictionary key, so Find with a text returns the entry
                // wrapping that same text.
                return _data.Text;
            }

        }
        [Serializable]
        public class LabelData
        {
            public string Text;
        }
        public LabelData[] dataLines;
        private int _refCounter;
        private Dictionary<string, LabelEntry> _recordDic = new Dictionary<string, LabelEntry>();
        public LabelEntry find(string id)
        {
            LabelEntry result;
            _recordDic.TryGetValue(id, out result);
            return result;
        }
        public int getRecordNum()
        {
            return _recordDic.Count;
        }
        public override void Register()
        {
            _recordDic.Clear();
            for (int i = 0; i < dataLines.Length; i++)
            {
                // Entries are created anew on every Register, so entries held from an earlier call
                // are no longer the ones in the dictionary. Add throws on a repeated or null Text.
                LabelEntry ds = new LabelEntry(dataLines[i]);
                _recordDic.Add(ds.GetKey(), ds);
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

        private static List<LabelSheet> s_SheetList = new List<LabelSheet>();

        /// <summary>
        /// Null or empty ids return null at once. Otherwise the first registered sheet holding the
        /// text wins.
        /// </summary>
        public static LabelEntry Find(string id)
        {
            if (string.IsNullOrEmpty(id))
            {
                return null;
            }

            for (int i = 0; i < s_SheetList.Count; i++)
            {
                LabelEntry ds = s_SheetList[i].find(id);
                if (ds != null)
                {
                    return ds;
                }
            }
            return null;
        }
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
        /// Items are produced lazily, so the result reflects registrations at the time each item is
        /// pulled.
        /// </summary>
        public static IEnumerable<LabelEntry> GetRecords()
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
