/*
 * Holds a serialized table of item records and makes them searchable by key across every ItemSheet
 * that has been registered. Register builds a per-sheet dictionary from dataLines and adds the
 * sheet to a static list shared by all instances, counting repeated registrations. Unregister
 * undoes one registration and drops the sheet only on the last one. Static Find, GetRecordNum and
 * GetRecords walk that static list in registration order, and ItemRef keeps the result of Find
 * until Api.GetDsPackIndex() returns a different value.
 */
#pragma warning disable 0414
#pragma warning disable 0219
using System;
using UnityEngine;
using System.Collections.Generic;
namespace Ixrelin.DataSheet
{
    [Serializable]
    public class ItemSheet : DatasheetBase
    {
        [Serializable]
        public class ItemRecord
        {
            [SerializeField] private string mbb5e704a19aa7a605fb070993f0d3f90;
            [SerializeField] private string mbc5ec7be71744be3ddebacc84bb6bd16;
            [SerializeField] private string mdd5c0788b19a4c30c41f73464948885e;
            [SerializeField] private float mc015cf1aba5c89acbf42e79db6870898;
            [SerializeField] private float m369653ac7febb778ea9bcad165909544;
            
            /// <summary>
            /// Set by init from this record object's own GetHashCode.
            /// </summary>
            int _hashSeed;

            ushort getHash(int value)
            {
                // Folds the 32-bit value into 16 bits by adding its low and high halves:
                // 0x00030005 gives 5 + 3 = 8, and a sum above 0xffff wraps in the ushort cast.
                return (ushort)((value & 0xffff) + (value >> 16 & 0xffff));
            }                        
            
            public void init()
            {
                _hashSeed = GetHashCode();
            }
                public string GetKey()
                {
                    return mbb5e704a19aa7a605fb070993f0d3f90;
                }
                public void SetKey(string id)
                {
                    mbb5e704a19aa7a605fb070993f0d3f90 = id;
                }
                public string GetName()
                {
                    return mbc5ec7be71744be3ddebacc84bb6bd16;
                }
                public string GetCategory()
                {
                    return mdd5c0788b19a4c30c41f73464948885e;
                }
                public Single GetPrice()
                {
                    return mc015cf1aba5c89acbf42e79db6870898;
                }
                public Single GetWeight()
                {
                    return m369653ac7febb778ea9bcad165909544;
                }

        }
        
        /// <summary>
        /// Serialized rows; find sees only what the last Register copied into the dictionary, so
        /// later edits here need another Register.
        /// </summary>
        public ItemRecord[] dataLines;
        private Dictionary<string, ItemRecord> _recordDic = new Dictionary<string, ItemRecord>();
        /// <summary>
        /// Register calls not yet matched by Unregister while this sheet is in s_SheetList.
        /// </summary>
        private int _refCounter;
        
        /// <summary>
        /// Shared by all ItemSheet instances; when two sheets hold the same key, the one registered
        /// first wins in Find.
        /// </summary>
        private static List<ItemSheet> s_SheetList = new List<ItemSheet>();
        public ItemRecord find(string id)
        {
            ItemRecord d;
            // A missing key leaves d null; a null id makes TryGetValue throw
            // ArgumentNullException, which the static Find avoids by rejecting null first.
            _recordDic.TryGetValue(id, out d);
            return d;
        }
        public int getRecordNum()
        {
            return _recordDic.Count;
        }  
        public override void Register()
        {
            // Rebuilding from scratch lets a repeat Register pick up changed rows instead of
            // failing on keys already present.
            _recordDic.Clear();
            for (int i = 0; i < dataLines.Length; i++)
            {
                dataLines[i].init();
                // Add throws ArgumentException when two rows share a key in this sheet, and
                // ArgumentNullException for a null key, leaving the dictionary partly filled and
                // the sheet not yet in the list.
                _recordDic.Add(dataLines[i].GetKey(), dataLines[i]);
            }

            // A sheet registered twice is listed once with _refCounter 2, so it takes two
            // Unregister calls to remove it.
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
            // Unregister on a sheet that is not in the list does nothing.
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
        public static ItemRecord Find(string id)
        {
            if (string.IsNullOrEmpty(id))
                return(null);
            for (int i = 0; i < s_SheetList.Count; i++)
            {
                ItemRecord d=s_SheetList[i].find(id);
                if(d!=null)
                    return d;
            }
            return null;
        }

        public struct ItemRef
        {
            private string m_id;
            private ItemRecord m_ds;
            private int m_dsPackIndex;

            public ItemRef(string id)
            {
                m_id = id;
                m_ds = null;
                m_dsPackIndex = -1;
            }

            public ItemRecord GetData()
            {
                // Looks up again when nothing is held yet or the pack index changed; a miss leaves
                // m_ds null, so each later call retries Find.
                if (m_ds == null || m_dsPackIndex != Api.GetDsPackIndex())
                {
                    m_dsPackIndex = Api.GetDsPackIndex();
                    m_ds = Find(m_id);
                }
                return m_ds;
            }
        }

        public static int GetRecordNum()
        {
            int num=0;
            for (int i = 0; i < s_SheetList.Count; i++)
            {
                num +=s_SheetList[i].getRecordNum();
            }
            return num;
        }
        /// <summary>
        /// Lazy: yields sheet by sheet in list order, and within a sheet in dictionary order;
        /// changing the dictionary being enumerated makes the next step throw
        /// InvalidOperationException.
        /// </summary>
        public static IEnumerable<ItemRecord> GetRecords()
        {
            for (int sheetIndex = 0; sheetIndex < s_SheetList.Count; sheetIndex++)
            {
                foreach (var kvp in s_SheetList[sheetIndex]._recordDic)
                {
                    yield return kvp.Value;
                }
            }
        }
    }
}
