/*
 * Builds an id-to-RecordEntry dictionary for each sheet and tracks registered sheets in one static
 * list shared by every IdValueSheet. Register may be called more than once for the same sheet;
 * each call rebuilds the dictionary and raises a reference count. Unregister lowers the count, and
 * removes the sheet and clears its dictionary only when the count is at one.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Ixrelin.DataSheet
{
    [System.Serializable]
    public class IdValueSheet : DatasheetBase
    {
        public ValueRow[] dataLines;

        private int _refCounter;
        private Dictionary<string, RecordEntry> _recordDic = new Dictionary<string, RecordEntry>();

        private static List<IdValueSheet> s_SheetList = new List<IdValueSheet>();

        /// <summary>
        /// Unknown ids yield null; a null id throws since dictionary keys cannot be null.
        /// </summary>
        public RecordEntry FindRecord(string id)
        {
            RecordEntry retData;
            _recordDic.TryGetValue(id, out retData);
            return retData;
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
                var record = new RecordEntry(dataLines[i]);
                // Dictionary.Add throws on a repeated Id, leaving the sheet out of s_SheetList and
                // its count unchanged.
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
            // Unregister on a sheet never registered, or already removed, does nothing.
            if (s_SheetList.Contains(this))
            {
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
        /// The search runs over sheets in the order they entered the list and stops at the first
        /// hit.
        /// </summary>
        public static RecordEntry Find(string id)
        {
            if (string.IsNullOrEmpty(id))
                return null;

            for (int i = 0; i < s_SheetList.Count; ++i)
            {
                RecordEntry retData = s_SheetList[i].FindRecord(id);
                if (retData != null)
                    return retData;
            }

            return null;
        }

        /// <summary>
        /// Sums current dictionary sizes, so a sheet registered twice still contributes its rows
        /// once.
        /// </summary>
        public static int GetRecordNum()
        {
            int total = 0;
            for (int i = 0; i < s_SheetList.Count; ++i)
                total += s_SheetList[i].getRecordNum();

            return total;
        }

        public static IEnumerable<RecordEntry> GetRecords()
        {
            for (int i = 0; i < s_SheetList.Count; i++)
                foreach (var item in s_SheetList[i]._recordDic)
                    yield return item.Value;
        }

        [System.Serializable]
        public class ValueRow
        {
            public string Id;
        }

        public class RecordEntry
        {
            private ValueRow _data;
            private int _recordIndex;

            /// <summary>
            /// Keeps a reference to the row, so later edits to its Id change GetKey but not the
            /// dictionary key already stored.
            /// </summary>
            public RecordEntry(ValueRow data)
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
