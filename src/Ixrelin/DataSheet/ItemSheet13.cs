/*
 * Keeps a Unity-serialized table of ItemRecord rows, each holding an id, an amount and twenty-two
 * text fields, and resolves ids across all registered ItemSheet13 instances. Each sheet indexes
 * its own dataLines by id when registered and joins one static list that Find, GetRecordNum and
 * GetRecords scan from first to last. A reference count lets nested Register and Unregister pairs
 * share one listing. ItemRef caches a single Find result per id until Api.GetDsPackIndex returns a
 * new value.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


namespace Ixrelin.DataSheet
{
    [Serializable]
    public class ItemSheet13 : DatasheetBase
    {
        #region [Class]ItemRecord
        /// <summary>
        /// A serialized row whose values come from Unity serialization and are read through
        /// getters, apart from the id setter.
        /// </summary>
        [Serializable]
        public class ItemRecord
        {

            #region Implement interface
            private int _hashCode;
            
            private ushort getHash(int value)
            {
                return (ushort)((value & 0xffff) + (value >> 16) & 0xffff);
            }
            
            public void init()
            {
                // Register calls this on each row just before adding it to the dictionary.
                _hashCode = GetHashCode();
            }
                    
                    
            /// <summary>
            /// The id is the dictionary key; it must be non-null and unique within one sheet, or
            /// Register throws.
            /// </summary>
            [SerializeField]private string _recordId; 
            [SerializeField]private int _amount; 
            [SerializeField]private string _text01; 
            [SerializeField]private string _text02; 
            [SerializeField]private string _text03; 
            [SerializeField]private string _text04; 
            [SerializeField]private string _text05; 
            [SerializeField]private string _text06; 
            [SerializeField]private string _text07; 
            [SerializeField]private string _text08; 
            [SerializeField]private string _text09; 
            [SerializeField]private string _text10; 
            [SerializeField]private string _text11; 
            [SerializeField]private string _text12; 
            [SerializeField]private string _text13; 
            [SerializeField]private string _text14; 
            [SerializeField]private string _text15; 
            [SerializeField]private string _text16; 
            [SerializeField]private string _text17; 
            [SerializeField]private string _text18; 
            [SerializeField]private string _text19; 
            [SerializeField]private string _text20; 
            [SerializeField]private string _text21; 
            [SerializeField]private string _text22; 
            
            public string GetRecordId()
            {
                return _recordId;
            }
            /// <summary>
            /// set id
            /// </summary>
            /// <param name="id"> [string]</param>
            public void SetRecordId(string id)
            {
                // Only the field changes: a registered sheet keeps the row filed under its
                // previous id until Register runs again.
                _recordId = id;
            }
            
            public int GetAmount()
            {
                return _amount;
            }
            
            /// <summary>
            /// Each of the twenty-two text getters returns its matching serialized field unchanged.
            /// </summary>
            public string GetText01()
            {
                return _text01;
            }
            
            public string GetText02()
            {
                return _text02;
            }
            
            public string GetText03()
            {
                return _text03;
            }
            
            public string GetText04()
            {
                return _text04;
            }
            
            public string GetText05()
            {
                return _text05;
            }
            
            public string GetText06()
            {
                return _text06;
            }
            
            public string GetText07()
            {
                return _text07;
            }
            
            public string GetText08()
            {
                return _text08;
            }
            
            public string GetText09()
            {
                return _text09;
            }
            
            public string GetText10()
            {
                return _text10;
            }
            
            public string GetText11()
            {
                return _text11;
            }
            
            public string GetText12()
            {
                return _text12;
            }
            
            public string GetText13()
            {
                return _text13;
            }
            
            public string GetText14()
            {
                return _text14;
            }
            
            public string GetText15()
            {
                return _text15;
            }
            
            public string GetText16()
            {
                return _text16;
            }
            
            public string GetText17()
            {
                return _text17;
            }
            
            public string GetText18()
            {
                return _text18;
            }
            
            public string GetText19()
            {
                return _text19;
            }
            
            public string GetText20()
            {
                return _text20;
            }
            
            public string GetText21()
            {
                return _text21;
            }
            
            public string GetText22()
            {
                return _text22;
            }
                    
	        #endregion
        }
        #endregion
        
        #region Record
        /// <summary>
        /// Record
        /// </summary>
        public ItemRecord[] dataLines;
        
        /// <summary>
        /// Find Record
        /// </summary>
        /// <param name="id">[string] </param> 
        /// <returns>ItemRecord</returns>
        public ItemRecord FindRecord(string id)
        {
            ItemRecord line;
            // A miss leaves line at its default of null; unlike the static Find, this does not
            // guard against a null id, which makes TryGetValue throw.
            _recordDic.TryGetValue(id, out line);
            return line;
        }
        
        /// <summary>
        /// Get Num
        /// </summary>
        /// <returns> Number of records</returns>
        public int getRecordNum()
        {
            return _recordDic.Count;
        }
        #endregion

        #region Private
        /// <summary>
        /// Static, so shared by every ItemSheet13 instance; its order decides which sheet answers
        /// when an id repeats across sheets.
        /// </summary>
        private static List<ItemSheet13> s_SheetList = new List<ItemSheet13>();
        /// <summary>
        /// Set to 1 on the first Register, raised by each later one and lowered by Unregister.
        /// </summary>
        private int _refCounter = 0;
        private Dictionary<string, ItemRecord> _recordDic = new Dictionary<string, ItemRecord>();
        
        public override void Register()
        {
            // Requires dataLines and each of its entries to be non-null; otherwise the loop throws
            // NullReferenceException.
            _recordDic.Clear();
            for (int j = 0; j < dataLines.Length; j++)
            {
                dataLines[j].init();
                _recordDic.Add(dataLines[j].GetRecordId(), dataLines[j]);
            }

            // Listing happens only after every row is indexed, so a throw during indexing leaves
            // the sheet out of the list.
            if (!s_SheetList.Contains(this))
            {
                s_SheetList.Add(this);
                _refCounter = 1;
            }
            else
            {
                // Re-registration rebuilds the index above yet counts as one more reference: after
                // two Register calls the count is 2.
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
                    // At count 1 the sheet leaves the list and drops its index, so lookups through
                    // the class or the instance stop finding its rows.
                    s_SheetList.Remove(this);
                    _recordDic.Clear();
                    _refCounter = 0;
                }
            }
        }
        #endregion
        
        #region Static function
        /// <summary>
        /// Get Record by id
        /// </summary>
        public static ItemRecord Find(string id)
        {
            // Null or empty ids return null before any dictionary is touched.
            if (string.IsNullOrEmpty(id)) return null;

            for (int i = 0; i < s_SheetList.Count; i++)
            {
                var line = s_SheetList[i].FindRecord(id);
                // Returns the first hit in registration order; later sheets holding the same id
                // are not consulted.
                if (line != null) return line;
            }

            return null;
        }

        /// <summary>
        /// Get Num
        /// </summary>
        /// <returns> All records Num</returns>
        public static int GetRecordNum()
        {
            int num = 0;
            for (int i = 0; i < s_SheetList.Count; i++)
            {
                // Per-sheet counts are added, so an id present in two sheets contributes 2 even
                // though Find returns only one of those rows.
                num += s_SheetList[i].getRecordNum();
            }

            return num;
        }

        /// <summary>
        /// get enumerator for all
        /// </summary>
        public static IEnumerable<ItemRecord> GetRecords()
        {
            for (int i = 0; i < s_SheetList.Count; i++)
            {
                // Runs lazily, reading each sheet's live dictionary when iteration reaches it;
                // calling Register or Unregister mid-iteration changes the collections being
                // enumerated.
                foreach(var value in s_SheetList[i]._recordDic.Values)
                {
					yield return value;
                }
            }
        }
        #endregion

        public struct ItemRef
        {
            private string m_id;
            private int m_dsPackIndex;
            private ItemRecord m_ds;
            public ItemRef(string id)
            {
                this.m_id = id;
                this.m_dsPackIndex = -1;
                this.m_ds = null;
            }
            public ItemRecord GetData()
            {
                // A new lookup happens when no record is cached or Api.GetDsPackIndex differs from
                // the value stored at the last lookup; the -1 from the constructor forces one on
                // first use.
                if (this.m_ds == null || this.m_dsPackIndex != Api.GetDsPackIndex())
                {
                    this.m_dsPackIndex = Api.GetDsPackIndex();
                    // Null results are not cached, so an unknown id is searched on every call.
                    // Because this is a struct, the saved fields live in the copy GetData runs on,
                    // and a call on a copy leaves the original uncached.
                    this.m_ds = Find(this.m_id);
                }
                return this.m_ds;
            }
        }
    }
}
