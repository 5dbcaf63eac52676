/*
 * Holds a Unity-serialized array of records, each keyed by a string ID, and lets every registered
 * sheet of this type be searched as one set. Register builds the per-sheet ID dictionary and adds
 * the sheet to a static list shared by all instances, counting repeated registrations. Unregister
 * takes one count away and drops the sheet at the last one. The static Find, GetRecordNum and
 * GetRecords walk that list in registration order, and CompactRecordRef caches a Find result until
 * Api.GetDsPackIndex returns a different value.
 */
namespace Ixrelin.DataSheet
{
    using System;
    using System.Collections.Generic;
    using UnityEngine;
    [Serializable]
    public class CompactRecordSheet : DatasheetBase
    {
        public CompactRecordSheet.CompactRecord[] dataLines;
        private int _refCounter = 0;
        private Dictionary<string, CompactRecordSheet.CompactRecord> _recordDic = new Dictionary<string, CompactRecordSheet.CompactRecord>();

        private static List<CompactRecordSheet> s_SheetList = new List<CompactRecordSheet>();

        
        public CompactRecordSheet.CompactRecord find(string id)
        {
            CompactRecordSheet.CompactRecord line;
            // A missing ID leaves line at its default of null, but a null id makes TryGetValue
            // throw, unlike the static Find.
            this._recordDic.TryGetValue(id, out line);
            
            return line;
        }
        
        public int getRecordNum() {
            
            return _recordDic.Count;
        }
        
        /// <summary>
        /// The dictionary is cleared first, so a repeat call rebuilds it instead of failing on keys
        /// already added. Add throws on a duplicate or null ID, which skips the listing step below.
        /// </summary>
        public override void Register()
        {
            this._recordDic.Clear();
            for (int i = 0; i < this.dataLines.Length; i++)
            {
                this.dataLines[i].init();
                this._recordDic.Add(this.dataLines[i].GetRecordId(), this.dataLines[i]);
            }
            if (!s_SheetList.Contains( this )){
                s_SheetList.Add( this );
                _refCounter = 1;
            } else {
                _refCounter++;
            }
        }

        
        public override void Unregister()
        {
            // A sheet registered twice needs two calls here before it leaves the list, and calls
            // on an unlisted sheet do nothing.
            if (s_SheetList.Contains( this ) ){
                if (_refCounter > 1){
                    _refCounter--;
                } else {
                    s_SheetList.Remove(this);
                    this._recordDic.Clear();
                    _refCounter = 0;
                }
            }
        }
        

        
        public static CompactRecordSheet.CompactRecord Find(string id)
        {
            if (string.IsNullOrEmpty(id))
            {
                return null;
            }
            
            // The first sheet in registration order that holds the ID wins, so an ID repeated
            // across sheets resolves to the earliest sheet.
            for ( int i = 0; i < s_SheetList.Count; i++)
            {
                CompactRecordSheet.CompactRecord line = s_SheetList[i].find(id);
                if (line != null)
                {
                    return line;
                }
            }

            return null;
        }

        /// <summary>
        /// An ID is counted once for each sheet that holds it.
        /// </summary>
        public static int GetRecordNum() {
            int c = 0;
            for ( int i = 0; i < s_SheetList.Count; i++)
            {
                c += s_SheetList[i].getRecordNum();
            }
            return c;
        }

        /// <summary>
        /// This is lazy, so sheets are read only as the caller enumerates. A Register on the sheet
        /// being walked modifies its dictionary and makes the enumeration throw.
        /// </summary>
        public static System.Collections.Generic.IEnumerable<CompactRecordSheet.CompactRecord> GetRecords()
        {
            for ( int i = 0; i < s_SheetList.Count; i++)
            {
                foreach (CompactRecordSheet.CompactRecord record in s_SheetList[i]._recordDic.Values)
                {
                    yield return record;
                }
            }
        }
		
        public struct CompactRecordRef
        {
            public CompactRecordRef(string id )
            {
                m_id = id;
                m_dsPackIndex = -1;
                m_ds = null;
            }
			
            /// <summary>
            /// The record is looked up again when nothing is cached, which includes every call
            /// after a miss, or when the pack index has changed. Because this is a struct, the
            /// cache survives only in the copy this is called on.
            /// </summary>
            public CompactRecordSheet.CompactRecord GetData()
            {
                if (m_ds == null || m_dsPackIndex != Api.GetDsPackIndex() )
                {
                    m_dsPackIndex = Api.GetDsPackIndex();
                    m_ds = CompactRecordSheet.Find( m_id );
                }
                return m_ds;
            }
			
            private string m_id;
            private int m_dsPackIndex;
            private CompactRecord m_ds;
        }

        
        
        
        [Serializable]
        public class CompactRecord
        {

            private int _hashCode;
            [SerializeField]
            private string mcb21f44345767f5ee62ac8f461f8d202;
            [SerializeField]
            private int m69f9d9094c34b21433b46d83d211597f;
            [SerializeField]
            private string m88a5496169eb7bb2460fd8e9309d857e;
            [SerializeField]
            private int m71a8705038ec0795fd0702a74ebfa857;
            [SerializeField]
            private string m52cc93ed1788bc9ca5ebe2b3b5e6723a;

            /// <summary>
            /// Folds 32 bits into 16 by adding the low half to the arithmetically shifted high
            /// half. For example, 0x00030005 gives 5 + 3 = 8, and -1 gives 0xFFFF + (-1) = 0xFFFE.
            /// </summary>
            private ushort getHash(int value) {
                return ( ushort )( (( value & 0xFFFF ) + ( value >> 16 )) & 0xFFFF );
            }

            public void init()
            {
                // Register calls this on each record before indexing it. _hashCode has no
                // SerializeField, so Unity does not save it.
                _hashCode = this.GetHashCode();
            }
	        
            public string GetRecordId() {
                return mcb21f44345767f5ee62ac8f461f8d202;
            }
            public void SetRecordId(string id) {
	    	    mcb21f44345767f5ee62ac8f461f8d202 = id;
	        }
	        
            
            /// <summary>
            /// The numbered int and string getters read their fields in declaration order after the
            /// ID.
            /// </summary>
            public int GetIntValue01() {
                return m69f9d9094c34b21433b46d83d211597f;
            }
            
            public string GetTextValue01() {
                return m88a5496169eb7bb2460fd8e9309d857e;
            }
            
            public int GetIntValue02() {
                return m71a8705038ec0795fd0702a74ebfa857;
            }
            
            public string GetTextValue02() {
                return m52cc93ed1788bc9ca5ebe2b3b5e6723a;
            }
            
            
        }

    }
}
