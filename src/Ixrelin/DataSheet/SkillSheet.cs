/*
 * Stores skill records, each with a key, name, category and three separate arrays read by index,
 * and resolves keys across all registered SkillSheet instances. Register fills this sheet's
 * dictionary from dataLines and enrols the sheet in a static list with a registration count.
 * Unregister reverses one registration and removes the sheet after the last. Static lookups scan
 * that list in order, and SkillRef keeps a found record until Api.GetDsPackIndex() changes.
 */
#pragma warning disable 0414
#pragma warning disable 0219
using System;
using UnityEngine;
using System.Collections.Generic;
namespace Ixrelin.DataSheet
{
    [Serializable]
    public class SkillSheet : DatasheetBase
    {
        [Serializable]
        public class SkillRecord
        {
            [SerializeField] private string m1fb62a932300ad5716a25cd3271efaff;
            [SerializeField] private string m1a1ad7d3835cd6a184722a2697ffab12;
            [SerializeField] private string m0e710c9c6f659691cb8c9f4198c00a9b;
            /// <summary>
            /// Starts with three slots, but deserialized data may replace it with an array of
            /// another length; the Get*At bounds checks and Get*Count methods follow the actual
            /// length.
            /// </summary>
            [SerializeField] private string[] me54091c7cc62673e1520add6cdb84748=new string[3];
            [SerializeField] private string[] m498adae7651b9264bc8c0a76eff15158=new string[3];
            /// <summary>
            /// The tag, label and level arrays are independent and may differ in length, so a valid
            /// tag index is not necessarily a valid level index.
            /// </summary>
            [SerializeField] private int[] m0664b05ddc00783bd49d321e0b61048e=new int[3];
            
            /// <summary>
            /// Assigned in init from this record object's GetHashCode.
            /// </summary>
            int _hashSeed;

            ushort getHash(int value)
            {
                // Adds the high 16 bits to the low 16 bits: 0x0002FFFF gives 0xFFFF + 2 = 0x10001,
                // which the ushort cast cuts to 1.
                return (ushort)((value & 0xffff) + (value >> 16 & 0xffff));
            }                        
            
            public void init()
            {
                _hashSeed = GetHashCode();
            }
                public string GetKey()
                {
                    return m1fb62a932300ad5716a25cd3271efaff;
                }
                public void SetKey(string id)
                {
                    m1fb62a932300ad5716a25cd3271efaff = id;
                }
                public string GetName()
                {
                    return m1a1ad7d3835cd6a184722a2697ffab12;
                }
                public string GetCategory()
                {
                    return m0e710c9c6f659691cb8c9f4198c00a9b;
                }
                /// <summary>
                /// The First, Second and Third accessors are fixed indices 0, 1 and 2, so on a
                /// shorter array they fall back to string.Empty or 0 rather than throwing.
                /// </summary>
                public string GetFirstTag()
                {
					return GetTagAt(0);
                }
                public string GetFirstLabel()
                {
					return GetLabelAt(0);
                }
                public Int32 GetFirstLevel()
                {
					return GetLevelAt(0);
                }
                public string GetSecondTag()
                {
					return GetTagAt(1);
                }
                public string GetSecondLabel()
                {
					return GetLabelAt(1);
                }
                public Int32 GetSecondLevel()
                {
					return GetLevelAt(1);
                }
                public string GetThirdTag()
                {
					return GetTagAt(2);
                }
                public string GetThirdLabel()
                {
					return GetLabelAt(2);
                }
                public Int32 GetThirdLevel()
                {
					return GetLevelAt(2);
                }

                public string GetTagAt(int index)
                {
                    // Any out-of-range index, negative ones included, returns string.Empty instead
                    // of throwing IndexOutOfRangeException.
                    if(index<0 || index>=me54091c7cc62673e1520add6cdb84748.Length)
                    {
                        return string.Empty;
                    }
                    return me54091c7cc62673e1520add6cdb84748[index];
                }
                /// <summary>
                /// Length of the tag array, not the number of non-empty tags.
                /// </summary>
                public int GetTagCount()
                {
                    return me54091c7cc62673e1520add6cdb84748.Length;
                }
                public string GetLabelAt(int index)
                {
                    if(index<0 || index>=m498adae7651b9264bc8c0a76eff15158.Length)
                    {
                        return string.Empty;
                    }
                    return m498adae7651b9264bc8c0a76eff15158[index];
                }
                public int GetLabelCount()
                {
                    return m498adae7651b9264bc8c0a76eff15158.Length;
                }
                public int GetLevelAt(int index)
                {
                    // Out of range yields 0, which a caller cannot tell apart from a stored level
                    // of 0.
                    if(index<0 || index>=m0664b05ddc00783bd49d321e0b61048e.Length)
                    {
                        return 0;
                    }
                    return m0664b05ddc00783bd49d321e0b61048e[index];
                }
                public int GetLevelCount()
                {
                    return m0664b05ddc00783bd49d321e0b61048e.Length;
                }

                /// <summary>
                /// Both return the tag array's length, exactly as GetTagCount does.
                /// </summary>
                public int GetConditionCount() { return GetTagCount(); }
                public int CountTags() { return GetTagCount(); }
        }
        
        /// <summary>
        /// Serialized rows copied into _recordDic by Register; the dictionary does not follow later
        /// changes to this array.
        /// </summary>
        public SkillRecord[] dataLines;
        /// <summary>
        /// Keyed by each row's GetKey; filled only by Register and emptied by the final Unregister.
        /// </summary>
        private Dictionary<string, SkillRecord> _recordDic = new Dictionary<string, SkillRecord>();
        private int _refCounter;
        
        /// <summary>
        /// One list for every SkillSheet; its order decides which sheet answers first in Find.
        /// </summary>
        private static List<SkillSheet> s_SheetList = new List<SkillSheet>();
        public SkillRecord find(string id)
        {
            SkillRecord d;
            // Returns null for an unknown id, but throws ArgumentNullException for a null id.
            _recordDic.TryGetValue(id, out d);
            return d;
        }
        public int getRecordNum()
        {
            return _recordDic.Count;
        }  
        public override void Register()
        {
            // Clearing first means calling Register again rebuilds the table rather than hitting
            // duplicate-key errors from the previous pass.
            _recordDic.Clear();
            for (int i = 0; i < dataLines.Length; i++)
            {
                // init runs on each row before it is added, every time the sheet registers.
                dataLines[i].init();
                // A duplicate or null key throws here, leaving the dictionary half built and the
                // list and counter untouched.
                _recordDic.Add(dataLines[i].GetKey(), dataLines[i]);
            }

            // First registration adds the sheet and sets the count to 1; later ones only raise the
            // count.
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
            // A sheet absent from the list is ignored, so extra Unregister calls are harmless.
            if (s_SheetList.Contains(this))
            {
                if (_refCounter > 1)
                {
                    _refCounter--;
                }
                else
                {
                    // Last release removes the sheet and empties its table, so later Find calls no
                    // longer see its records.
                    s_SheetList.Remove(this);
                    _recordDic.Clear();
                    _refCounter = 0;
                }
            }                       
        }
        public static SkillRecord Find(string id)
        {
            // Guards the dictionary lookups below from a null key; an empty id is also rejected.
            if (string.IsNullOrEmpty(id))
                return(null);
            // First match in registration order wins; records with the same key in later sheets
            // are shadowed.
            for (int i = 0; i < s_SheetList.Count; i++)
            {
                SkillRecord d=s_SheetList[i].find(id);
                if(d!=null)
                    return d;
            }
            return null;
        }

        /// <summary>
        /// Value type: a copy, or one read through a readonly field, holds its own cache, so
        /// refreshing it leaves the original untouched.
        /// </summary>
        public struct SkillRef
        {
            private string m_id;
            private SkillRecord m_ds;
            private int m_dsPackIndex;

            public SkillRef(string id)
            {
                m_id = id;
                m_ds = null;
                // -1 is stored as the initial pack index; with m_ds null the first GetData
                // searches anyway.
                m_dsPackIndex = -1;
            }

            public SkillRecord GetData()
            {
                // A miss keeps m_ds null, so every call repeats Find until the id resolves.
                if (m_ds == null || m_dsPackIndex != Api.GetDsPackIndex())
                {
                    m_dsPackIndex = Api.GetDsPackIndex();
                    m_ds = Find(m_id);
                }
                return m_ds;
            }
        }

        /// <summary>
        /// Sums per-sheet dictionary counts; a key held by two sheets counts twice here although
        /// Find returns only one record.
        /// </summary>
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
        /// Lazy; changing a dictionary while it is being enumerated makes the iteration throw
        /// InvalidOperationException.
        /// </summary>
        public static IEnumerable<SkillRecord> GetRecords()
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
