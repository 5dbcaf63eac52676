/*
 * Keeps a table of key-only rows that Unity serializes as KeyData, wraps each row in a KeyRecord,
 * and indexes the wrappers by key. Both the per-sheet find and the static lookups across all
 * listed sheets read that index. Register and Unregister keep a reference count per sheet and add
 * the sheet to, or remove it from, the shared s_SheetList, so a sheet stays searchable until every
 * Register has been matched by an Unregister.
 */
using Ionic.Zlib;
using Ixrelin.DataSheet;
using System;
using System.Linq;
using System.Collections.Generic;
#region datasheet.Body_Skeleton.RobotSettings
namespace Ixrelin.DataSheet
{
    [Serializable]
    public class KeySheet : DatasheetBase
    {
        /// <summary>
        /// Only these raw rows are serialized; the KeyRecord wrappers exist only after Register has
        /// run.
        /// </summary>
        public KeySheet.KeyData[] dataLines;

        private System.Int32           _refCounter;
        private Dictionary<string, KeySheet.KeyRecord> _recordDic = new Dictionary<string, KeySheet.KeyRecord>();


        public KeySheet() { }


        private static List<KeySheet> s_SheetList = new List<KeySheet>();
        public KeySheet.KeyRecord find(string  id)
        {            
            KeySheet.KeyRecord ret;
            _recordDic.TryGetValue(id, out ret);
            return ret;
        }
        
        public int getRecordNum() { return _recordDic.Count; }

        override public void Register()
        {
            _recordDic.Clear();
                                      
            for (int i = 0; i < dataLines.Length; i++)
            {
                var m_dataSheetData = dataLines[i];
                
                // Each Register builds fresh KeyRecord objects. Records fetched before a
                // re-Register are therefore not the ones now in the index, though they share the
                // same KeyData.
                var me = new KeySheet.KeyRecord(m_dataSheetData);
                // A null KeyData element passes the constructor but throws NullReferenceException
                // at GetKey. A repeated or null key makes Add throw before the sheet is listed or
                // counted.
                _recordDic.Add(me.GetKey(), me);
            }
                          
                            
                if(!s_SheetList.Contains(this))
                {
                    s_SheetList.Add(this);
                    _refCounter = 1;
                }
                else
                {
                    ++_refCounter;
                }                                                                     
        }
        override public void Unregister()
        {
            if(s_SheetList.Contains(this))
            {
                if(_refCounter > 1)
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
        
        
        public static KeySheet.KeyRecord Find(string id)
        {
            if (string.IsNullOrEmpty(id))
                return null;
            
            for (int i = 0; i < s_SheetList.Count; ++i)
            {
                var retVal = s_SheetList[i].find(id);
                if (retVal != null)
                    return retVal;
            }
        
            return null;
        }
        public static int GetRecordNum() 
        {
            int retVal = 0;
            for(int i = 0; i < s_SheetList.Count; ++i)
                retVal += s_SheetList[i].getRecordNum();
        
            return retVal;
        }
        public static IEnumerable<KeySheet.KeyRecord> GetRecords()
        {
            for (int i = 0; i < s_SheetList.Count; ++i)
            {
                foreach (var e in s_SheetList[i]._recordDic)
                    yield return e.Value;
            }
        }

        [Serializable]
        public class KeyData
        {
            public string Key;
    	
        }
        public class KeyRecord
        {
            /// <summary>
            /// Holds the row by reference, so a later change to KeyData.Key changes GetKey while
            /// the dictionary still files the record under the old key.
            /// </summary>
            private KeyData _data;

            private int _hashCode;
        

            public KeyRecord(KeyData data)
            {
                _data = data;
                _hashCode = GetHashCode();
            }

            public	string		GetKey()		{ return _data.Key; }
		}
	}
}
#endregion
