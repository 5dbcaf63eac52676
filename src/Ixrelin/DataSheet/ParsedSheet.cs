/*
 * Keeps a serialized array of records whose key and range bounds are strings, indexes them by key
 * in a per-sheet dictionary on Register, and joins a static list that the static Find,
 * GetRecordNum and GetRecords scan in registration order. Register and Unregister are counted, and
 * the sheet is removed and its index cleared only when the count falls back from 1. Each record's
 * init parses its two range strings into longs once, so the range getters return 0 until init has
 * run. ParsedRecordRef keeps one found record and looks it up again whenever Api.GetDsPackIndex
 * reports a different value.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Ixrelin.DataSheet
{
    [Serializable]
    public class ParsedSheet : DatasheetBase
    {
        /// <summary>
        /// Register calls not yet matched by Unregister; 1 after the first call, 0 after the final
        /// Unregister.
        /// </summary>
        private int _refCounter = 0;
        /// <summary>
        /// Separate from HashedSheet's list, so a ParsedSheet lookup never sees HashedSheet
        /// records.
        /// </summary>
        private static List<ParsedSheet> s_SheetList = new List<ParsedSheet>();
        private Dictionary<string, ParsedSheet.ParsedRecord> _recordDic = new Dictionary<string, ParsedSheet.ParsedRecord>();

        public
        ParsedSheet.ParsedRecord[]
        dataLines;

        public ParsedSheet.ParsedRecord
        find(string id)
        {
            ParsedSheet.ParsedRecord _ds;
            _recordDic.TryGetValue(id, out _ds);
            return _ds;
        }

        public int getRecordNum()
        {
            return _recordDic.Count;
        }

        /// <summary>
        /// A repeated key or a null key throws from Dictionary.Add before the sheet joins the
        /// shared list.
        /// </summary>
        public override void Register()
        {
            _recordDic.Clear();
            for (int i = 0; i < dataLines.Length; i++)
            {
                dataLines[i].init();
                _recordDic.Add(
dataLines[i].GetKey(),
dataLines[i]);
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

        /// <summary>
        /// Unregistering a sheet that is not in the list is ignored, so extra calls cannot push the
        /// count below zero.
        /// </summary>
        public override void Unregister()
        {
            if (s_SheetList.Contains(this))
            {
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
        /// Returns the first match across registered sheets; the IsNullOrEmpty check keeps a null
        /// id away from Dictionary.TryGetValue, which would throw.
        /// </summary>
        public static ParsedSheet.ParsedRecord Find(string id)
        {
            if (string.IsNullOrEmpty(id))
            {
                return null;
            }
            for (int i = 0; i < s_SheetList.Count; i++)
            {
                ParsedSheet.ParsedRecord
                result = s_SheetList[i].find(id);
                if (result != null)
                {
                    return result;
                }
            }
            return null;
        }

        public static int GetRecordNum()
        {
            int count = 0;
            for (int i = 0; i < s_SheetList.Count; i++)
            {
                count += s_SheetList[i].getRecordNum();
            }
            return count;
        }
        /// <summary>
        /// Yields records sheet by sheet as they are enumerated; within a sheet the order is the
        /// dictionary's, which its API does not define.
        /// </summary>
        public static IEnumerable<ParsedSheet.ParsedRecord>
        GetRecords()
        {
            for (int i = 0; i < s_SheetList.Count; i++)
            {
                foreach (var cur in s_SheetList[i]._recordDic)
                {
                    yield return cur.Value;
                }
            }
        }

        /// <summary>
        /// ParsedRecord參考宣告struct
        /// </summary>
        public struct
        ParsedRecordRef
        {
            private string m_id;
            private int m_dsPackIndex;
            private ParsedSheet.ParsedRecord m_ds;

            /// <summary>
            /// Constructor
            /// </summary>
            /// <param name="id">資料id</param>
            public ParsedRecordRef(string id)
            {
                m_id = id;
                m_dsPackIndex = -1;
                m_ds = null;
            }

            /// <summary>
            /// 取得資料
            /// </summary>
            public ParsedSheet.ParsedRecord GetData()
            {
                // Looks up again when nothing is cached or the pack index differs. A missing id is
                // retried on every call, and since this is a struct the refreshed cache is stored
                // only in the value GetData is called on.
                if (m_ds == null || m_dsPackIndex != Api.GetDsPackIndex())
                {
                    m_dsPackIndex = Api.GetDsPackIndex();
                    m_ds = ParsedSheet.Find(m_id);
                }
                return m_ds;
            }
        }

        [Serializable]
        public class ParsedRecord
        {

            [SerializeField] private string key;
            /// <summary>
            /// Kept as text for serialization; init turns it into rangeStartValue, and rangeEnd
            /// likewise into rangeEndValue.
            /// </summary>
            [SerializeField] private string rangeStart;
            [SerializeField] private string rangeEnd;
            [SerializeField] private int width;
            [SerializeField] private int height;
            [SerializeField] private int depth;
            [SerializeField] private string caption;
            [SerializeField] private string text;
            [SerializeField] private string source;
            [SerializeField] private string target;
            [SerializeField] private string extra;
            private long rangeStartValue;
            private long rangeEndValue;
            private int hashSeed;

            private ushort getHash(int value)
            {
                return (ushort)((value & 65535) + (value >> 16) & 65535);
            }

            public void init()
            {
                hashSeed = GetHashCode();
                // TryParse yields 0 without raising an error when the text is null, empty or not
                // an integer in the current culture. For example, "1200" becomes 1200 but "12.5"
                // becomes 0.
                long.TryParse(rangeStart, out rangeStartValue);
                long.TryParse(rangeEnd, out rangeEndValue);
            }

            public string GetKey() { return key; }
            /// <summary>
            /// Changing the key after Register does not move the record in the sheet's index.
            /// </summary>
            public void SetKey(string id) { key = id; }

            /// <summary>
            /// Both range getters return 0 before init has run.
            /// </summary>
            public long GetRangeStartValue() { return rangeStartValue; }
            public long GetRangeEndValue() { return rangeEndValue; }
            public int GetWidth() { return width; }
            public int GetHeight() { return height; }
            public int GetDepth() { return depth; }
            public string GetCaption() { return caption; }
            public string GetText() { return text; }
            public string GetSource() { return source; }
            public string GetTarget() { return target; }
            public string GetExtra() { return extra; }
        }
    }
}
