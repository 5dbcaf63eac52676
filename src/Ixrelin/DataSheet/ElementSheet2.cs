/*
 * Keeps a Unity-serialized table of ElementRecord rows and answers id lookups across every
 * registered sheet. Register indexes dataLines by id into a per-instance dictionary and adds the
 * sheet to a static list shared by all ElementSheet2 instances. Unregister takes it out of that
 * list once its reference count runs out. The static lookups walk the list in registration order,
 * and ElementRef caches one result until Api.GetDsPackIndex changes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


namespace Ixrelin.DataSheet
{
    [Serializable]
    public class ElementSheet2 : DatasheetBase
    {
        #region [Class]ElementRecord
        /// <summary>
        /// One row, filled by Unity serialization; SetRecordId is its only setter.
        /// </summary>
        [Serializable]
        public class ElementRecord
        {

            #region Implement interface
            private int _hashCode;
            
            private ushort getHash(int value)
            {
                return (ushort)((value & 0xffff) + (value >> 16) & 0xffff);
            }
            
            public void init()
            {
                _hashCode = GetHashCode();
            }
                    
                    
            [SerializeField]private string _recordId; 
            [SerializeField]private int _amount; 
            [SerializeField]private float _ratio; 
            [SerializeField]private string _description; 
            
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
                // Rows are keyed by the id they held at Register time, so changing the id later
                // leaves the row under its old key until the next Register.
                _recordId = id;
            }
            
            public int GetAmount()
            {
                return _amount;
            }
            
            public float GetRatio()
            {
                return _ratio;
            }
            
            public string GetDescription()
            {
                return _description;
            }
                    
	        #endregion
        }
        #endregion
        
        #region Record
        /// <summary>
        /// Record
        /// </summary>
        public ElementRecord[] dataLines;
        
        /// <summary>
        /// Find Record
        /// </summary>
        /// <param name="id">[string] </param> 
        /// <returns>ElementRecord</returns>
        public ElementRecord FindRecord(string id)
        {
            ElementRecord line;
            // TryGetValue leaves line null on a miss, so an unknown id returns null. A null id
            // throws ArgumentNullException, which the static Find avoids by rejecting null and
            // empty ids first.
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
        private static List<ElementSheet2> s_SheetList = new List<ElementSheet2>();
        /// <summary>
        /// Counts Register calls on this instance not yet matched by Unregister.
        /// </summary>
        private int _refCounter = 0;
        private Dictionary<string, ElementRecord> _recordDic = new Dictionary<string, ElementRecord>();
        
        public override void Register()
        {
            // Clearing first lets a repeated Register rebuild the index from the current dataLines
            // without duplicate-key errors.
            _recordDic.Clear();
            for (int j = 0; j < dataLines.Length; j++)
            {
                dataLines[j].init();
                // Add throws on a duplicate or null id; rows added before the throw stay indexed,
                // but the sheet never reaches the list.
                _recordDic.Add(dataLines[j].GetRecordId(), dataLines[j]);
            }

            if (!s_SheetList.Contains(this))
            {
                s_SheetList.Add(this);
                _refCounter = 1;
            }
            else
            {
                // Already listed: the index was rebuilt above and only the count grows, so two
                // Register calls need two Unregister calls before the sheet is dropped.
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
                    // Last reference: the sheet leaves the list and its index is emptied, so no
                    // lookup finds its rows any more.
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
        public static ElementRecord Find(string id)
        {
            if (string.IsNullOrEmpty(id)) return null;

            // The first sheet in list order that has the id wins, so a later-registered sheet with
            // the same id is never reached.
            for (int i = 0; i < s_SheetList.Count; i++)
            {
                var line = s_SheetList[i].FindRecord(id);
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
                num += s_SheetList[i].getRecordNum();
            }

            return num;
        }

        /// <summary>
        /// get enumerator for all
        /// </summary>
        public static IEnumerable<ElementRecord> GetRecords()
        {
            for (int i = 0; i < s_SheetList.Count; i++)
            {
                foreach(var value in s_SheetList[i]._recordDic.Values)
                {
					yield return value;
                }
            }
        }
        #endregion

        public struct ElementRef
        {
            private string m_id;
            private int m_dsPackIndex;
            private ElementRecord m_ds;
            public ElementRef(string id)
            {
                this.m_id = id;
                this.m_dsPackIndex = -1;
                this.m_ds = null;
            }
            public ElementRecord GetData()
            {
                // Searches again when nothing is cached or the pack index differs from the one
                // saved at the last lookup. The constructor's -1 forces the first call to search,
                // and a missing id keeps m_ds null, so each such call searches anew.
                if (this.m_ds == null || this.m_dsPackIndex != Api.GetDsPackIndex())
                {
                    this.m_dsPackIndex = Api.GetDsPackIndex();
                    this.m_ds = Find(this.m_id);
                }
                return this.m_ds;
            }
        }
    }
}
