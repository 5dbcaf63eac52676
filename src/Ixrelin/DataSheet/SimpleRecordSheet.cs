/*
 * Keeps a static list of registered sheets whose serialized RecordData lines are wrapped in
 * RecordWrapper objects and indexed by RecordId, so records can be found by id across every
 * registered sheet. Register builds fresh wrappers on each call and counts repeat registrations.
 * Unregister releases one registration and removes the sheet and its wrappers only on the last
 * one. The static Find, GetRecordNum and GetRecords walk the sheets in registration order.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Ixrelin;

namespace Ixrelin.DataSheet
{
    [Serializable]
    public class SimpleRecordSheet : DatasheetBase
    {

        public RecordData[] dataLines;

        /// <summary>
        /// Register refills this with new wrapper objects, so wrappers fetched before a re-register
        /// are not the ones Find returns afterwards.
        /// </summary>
        private Dictionary<string, RecordWrapper> _recordDic = new Dictionary<string, RecordWrapper>();
        private int _refCounter = 0;

        static private List<SimpleRecordSheet> s_SheetList = new List<SimpleRecordSheet>();
        public RecordWrapper find(string id)
        {
            RecordWrapper data;
            _recordDic.TryGetValue(id, out data);
            return data;
        }

        public int getRecordNum()
        {
            return _recordDic.Count;
        }

        public override void Register()
        {
            _recordDic.Clear();
            for (int ii = 0; ii < this.dataLines.Length; ii++)
            {
                var item = new RecordWrapper(dataLines[ii]);
                // A null RecordId makes Add throw ArgumentNullException and a repeated one throws
                // ArgumentException; on a first Register the sheet then stays out of the list.
                _recordDic.Add(item.GetId(), item);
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
        /// Null or empty ids return null at once; otherwise the first registered sheet holding the
        /// id wins.
        /// </summary>
        static public RecordWrapper Find(string id)
        {
            if (String.IsNullOrEmpty(id))
            {
                return null;
            }

            for (int ii = 0; ii < s_SheetList.Count; ii++)
            {
                RecordWrapper data = s_SheetList[ii].find(id);
                if (data != null)
                {
                    return data;
                }
            }
            return null;
        }

        static public int GetRecordNum()
        {
            int num = 0;
            for (var ii = 0; ii < s_SheetList.Count; ii++)
            {
                num += s_SheetList[ii].getRecordNum();
            }
            return num;
        }

        static public IEnumerable<RecordWrapper> GetRecords()
        {
            for (var ii = 0; ii < s_SheetList.Count; ii++)
            {
                foreach (var item in s_SheetList[ii]._recordDic)
                {
                    yield return item.Value;
                }
            }
        }

        [Serializable]
        public class RecordData
        {
            public string RecordId;

        }

        public class RecordWrapper
        {
            private RecordData _data;

            private int _hashCode;

            /// <summary>
            /// The wrapper holds a reference to the RecordData, so GetId shows later changes to
            /// RecordId while the dictionary key stays the id read at Register.
            /// </summary>
            public RecordWrapper(RecordData data)
            {
                this._data = data;
                this._hashCode = this.GetHashCode();
            }

            public string GetId()
            {
                return _data.RecordId;
            }
        }
    }
}
