/*
 * Maps each serialized TextData's Text to a TextEntry wrapping it when Register runs, so a lookup
 * tells whether that exact text is present and returns its wrapper. The sheet joins a static list,
 * shared by all instances, that the static Find, GetRecordNum and GetRecords search or walk.
 * Register and Unregister are reference counted, and the sheet leaves the list and clears its
 * dictionary only on the Unregister that brings the count down from 1.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Ixrelin.DataSheet
{
    [Serializable]
    public class TextSheet : DatasheetBase
    {
        public class TextEntry
        {
            private TextData _data;
            int _hash;
            public TextEntry(TextData data)
            {
                _data = data;
                _hash = GetHashCode();
            }

            public string GetKey()
            {
                // Returns the wrapped text, which Register also uses as the dictionary key.
                return _data.Text;
            }

        }
        [Serializable]
        public class TextData
        {
            public string Text;
        }
        public TextData[] dataLines;
        private int _refCounter;
        private Dictionary<string, TextEntry> _recordDic = new Dictionary<string, TextEntry>();
        public TextEntry find(string id)
        {
            TextEntry result;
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
                // Register builds new TextEntry objects each time, so references kept from an
                // earlier call no longer sit in the dictionary. Add throws on a repeated or null
                // Text.
                TextEntry ds = new TextEntry(dataLines[i]);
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

        private static List<TextSheet> s_SheetList = new List<TextSheet>();

        /// <summary>
        /// Null or empty text returns null at once. Otherwise the earliest registered sheet holding
        /// the text wins.
        /// </summary>
        public static TextEntry Find(string id)
        {
            if (string.IsNullOrEmpty(id))
            {
                return null;
            }

            for (int i = 0; i < s_SheetList.Count; i++)
            {
                TextEntry ds = s_SheetList[i].find(id);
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
        /// Items are produced lazily as they are pulled, walking the sheets in registration order.
        /// </summary>
        public static IEnumerable<TextEntry> GetRecords()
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
