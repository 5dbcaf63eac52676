/*
 * Keeps a static list of registered record sheets and looks records up by id across all of them.
 * Register rebuilds a sheet's id-to-record dictionary from its serialized dataLines and adds the
 * sheet to the shared list, counting repeat registrations. Unregister undoes one registration and
 * drops the sheet only when the last one goes. The static Find, GetRecordNum and GetRecords walk
 * the shared list in registration order, and RecordRef caches one lookup.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Ixrelin;

namespace Ixrelin.DataSheet
{
    [Serializable]
    public class ReferencedRecordSheet : DatasheetBase
    {

        public ReferencedRecord[] dataLines;

        private Dictionary<string, ReferencedRecord> _recordDic = new Dictionary<string, ReferencedRecord>();
        private int _refCounter = 0;

        /// <summary>
        /// Shared by all instances; its order is registration order, which decides which sheet wins
        /// in Find.
        /// </summary>
        static private List<ReferencedRecordSheet> s_SheetList = new List<ReferencedRecordSheet>();
        /// <summary>
        /// Returns null for an absent id; a null id makes TryGetValue throw, which static Find
        /// prevents by checking first.
        /// </summary>
        public ReferencedRecord find(string id)
        {
            ReferencedRecord data;
            _recordDic.TryGetValue(id, out data);
            return data;
        }

        public int getRecordNum()
        {
            return _recordDic.Count;
        }

        public override void Register()
        {
            // Clearing first lets a repeat Register rebuild without Add throwing on ids already
            // present; two lines sharing an id still throw ArgumentException.
            _recordDic.Clear();
            for (int ii = 0; ii < this.dataLines.Length; ii++)
            {
                dataLines[ii].init();
                _recordDic.Add(dataLines[ii].GetRecordId(), dataLines[ii]);
            }

            // Example: two Register calls give a count of 2; one Unregister drops it to 1 and the
            // sheet stays listed; a second removes it and empties the dictionary.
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
        /// A null or empty id returns null without searching. Otherwise the first listed sheet
        /// holding the id wins, so an earlier-registered sheet shadows later ones with the same id.
        /// </summary>
        static public ReferencedRecord Find(string id)
        {
            if (String.IsNullOrEmpty(id))
            {
                return null;
            }

            for (int ii = 0; ii < s_SheetList.Count; ii++)
            {
                ReferencedRecord data = s_SheetList[ii].find(id);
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

        /// <summary>
        /// Lazy: calling Register or Unregister on the sheet being walked changes its dictionary,
        /// and the next step then throws InvalidOperationException.
        /// </summary>
        static public IEnumerable<ReferencedRecord> GetRecords()
        {
            for (var ii = 0; ii < s_SheetList.Count; ii++)
            {
                foreach (var item in s_SheetList[ii]._recordDic)
                {
                    yield return item.Value;
                }
            }
        }

        /// <summary>
        /// GetData looks the id up again when nothing is cached or Api.GetDsPackIndex() returns a
        /// new value. A failed lookup leaves the cache null, so the search repeats on each call.
        /// Each copy of the struct keeps its own cache.
        /// </summary>
        public struct RecordRef
        {
            private string m_id;
            private int m_dsPackIndex;
            private ReferencedRecord m_ds;

            public RecordRef(string id)
            {
                this.m_id = id;
              this.m_dsPackIndex = -1;
              this.m_ds = null;
            }

            public ReferencedRecord GetData()
            {
              if (this.m_ds == null || this.m_dsPackIndex != Api.GetDsPackIndex())
              {
                this.m_dsPackIndex = Api.GetDsPackIndex();
                this.m_ds = ReferencedRecordSheet.Find(this.m_id);
              }
              return this.m_ds;
            }
        }

        [Serializable]
        public class ReferencedRecord
        {
            [SerializeField] private string _recordId;
            [SerializeField] private int _level;
            [SerializeField] private int _category;

            private int _hashCode;

            private UInt16 getHash(int value)
            {
                return (ushort)(((value & 0xffff) + (value >> 16)) & 0xffff);
            }

            public void init()
            {
                _hashCode = this.GetHashCode();
            }

            public string GetRecordId()
            {
                return _recordId;
            }
            
            public void SetRecordId(string id)
            {
                _recordId = id;
            }

            public int GetLevel()
            {
                return _level;
            }

            public int GetCategory()
            {
                return _category;
            }
        }
    }
}
