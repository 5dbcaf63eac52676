/*
 * Two sheet classes hold arrays of serialized records keyed by string id, and each exposes the
 * same static lookup across every sheet of its kind that is currently registered. Register indexes
 * a sheet's dataLines into a per-sheet dictionary and adds the sheet to a static list, counting
 * repeated registrations; Unregister undoes one registration and drops the sheet and its index
 * only when the count falls to one or below. The static Find, GetRecordNum and GetRecords walk
 * that list in registration order, so lookups see only records from sheets that are registered.
 * The nested Ref structs cache a Find result and look again whenever Api.GetDsPackIndex() reports
 * a different value.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;


namespace Ixrelin.DataSheet
{
    /// <summary>
    /// AuxRecordSheet's records carry only an id and an integer rank, and it is the simplest of the
    /// two sheet types.
    /// </summary>
    [System.Serializable]
    public class AuxRecordSheet : DatasheetBase
    {
        /// <summary>
        /// The id is the lookup key once the owning sheet is registered; SetRecordId after Register
        /// does not re-key the dictionary, so Find keeps answering to the old id until Register
        /// runs again.
        /// </summary>
        [System.Serializable]
        public class AuxRecord
        {
            private int _hashCode;
            /// <summary>
            /// FormerlySerializedAs lets Unity load values saved under the older field name given
            /// in the attribute, so renaming these fields again needs that attribute kept.
            /// </summary>
            [SerializeField, FormerlySerializedAs("maea6139fdda80def586422c333a7b53c")] private string _recordId;
            [SerializeField, FormerlySerializedAs("m8b6cdeb0a8e98503ff227cb39409a169")] private int _rank;
            
            private UInt16 getHash(int value)
            {
                return (UInt16)((value & 0xffff) + ((value >> 16) & 0xffff));
            }
            /// <summary>
            /// Register calls this on each record just before indexing it, storing the object's
            /// default hash code in _hashCode.
            /// </summary>
            public void init()
            {
                _hashCode = GetHashCode();
            }
            public string GetRecordId()
            {
                return _recordId;
            }
            
            public void SetRecordId(string id )
            {
                _recordId = id;
            }
            
            public int GetRank()
            {
                return _rank;
            }
        }
        /// <summary>
        /// Records as serialized on the asset; Register reads them by index, so the array must be
        /// non-null and every element non-null before it is called.
        /// </summary>
        public AuxRecord[] dataLines;
        

        /// <summary>
        /// Searches only this sheet; a null id makes Dictionary.TryGetValue throw
        /// ArgumentNullException, which the static Find avoids by rejecting null or empty ids
        /// first.
        /// </summary>
        public AuxRecord FindInSheet(string id)
        {
            AuxRecord dat = null;
            _recordDic.TryGetValue(id, out dat);
            return dat;
        }

        /// <summary>
        /// Counts indexed records, which is zero before Register and after the last Unregister even
        /// though dataLines still holds data.
        /// </summary>
        public int getRecordNum()
        {
            return _recordDic.Count;
        }
        
        /// <summary>
        /// Number of Register calls not yet balanced by Unregister while the sheet is in
        /// s_SheetList; it is 0 when the sheet is absent.
        /// </summary>
        private int _refCounter;
        private Dictionary<string, AuxRecord> _recordDic = new Dictionary<string, AuxRecord>();
        /// <summary>
        /// Each call rebuilds the index from dataLines, so registering the same sheet twice
        /// refreshes its records and raises the count to 2 rather than adding a second list entry.
        /// </summary>
        public override void Register()
        {
            
            // Clearing first lets a repeat Register pick up edits to dataLines without
            // duplicate-key failures from the previous pass.
            _recordDic.Clear();
            for (int i = 0; i < dataLines.Length; i++)
            {
                dataLines[i].init();
                // Dictionary.Add throws ArgumentException on a duplicate id and
                // ArgumentNullException on a null id, leaving the sheet partly indexed and not yet
                // added to s_SheetList.
                _recordDic.Add(dataLines[i].GetRecordId(), dataLines[i]);
            }
            
            // List.Contains compares with Equals, so a sheet appears in s_SheetList at most once
            // however often it registers.
            if (!s_SheetList.Contains(this) )
            {
                s_SheetList.Add(this);
                _refCounter = 1;
            }
            else
            {
                ++_refCounter;
            }
        }
        
        /// <summary>
        /// Unregistering a sheet that was never registered, or is already removed, returns early
        /// and leaves the count untouched.
        /// </summary>
        public override void Unregister()
        {
            if (!s_SheetList.Contains(this))
                return;
            // Example: after two Register calls the count is 2; the first Unregister lowers it to
            // 1 and keeps the sheet findable, and the second removes it and clears its index.
            if (_refCounter > 1)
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
        
        /// <summary>
        /// Being a struct, GetData updates the cache only in the copy it is called on; a copy held
        /// in a readonly field or passed by value repeats the lookup each time.
        /// </summary>
        public struct AuxRecordRef
        {
            string m_id;
            int m_dsPackIndex;
            AuxRecord m_ds;
            public AuxRecordRef(string id)
            {
                m_id = id;
                // Starting at -1 and with m_ds null forces the first GetData call to run Find.
                m_dsPackIndex = -1;
                m_ds = null;        
            }
        
            public AuxRecord GetData()
            {
                // A null result is not cached, so while the id has no registered record every call
                // searches all sheets again.
                if(m_ds == null || m_dsPackIndex != Api.GetDsPackIndex())
                {
                    m_dsPackIndex = Api.GetDsPackIndex();
                    m_ds = AuxRecordSheet.Find(m_id);
                }
                return m_ds;
            }
        }
        
        /// <summary>
        /// Registration order decides lookup priority: when two registered sheets share an id, Find
        /// returns the record from the sheet registered first.
        /// </summary>
        static List<AuxRecordSheet> s_SheetList = new List<AuxRecordSheet>();

        public static AuxRecord Find(string id)
        {
            // Null or empty ids return null without touching any sheet, which also keeps
            // FindInSheet from receiving null.
            if (string.IsNullOrEmpty(id)) return null;
            for (int i = 0; i < s_SheetList.Count; ++i)
            {
                AuxRecord dat = s_SheetList[i].FindInSheet(id);
                if (dat != null) return dat;
            }
            
            return null;
        }
        
        /// <summary>
        /// Sums per-sheet counts, so an id present in two registered sheets counts twice even
        /// though Find returns only one of them.
        /// </summary>
        public static int GetRecordNum()
        {
            int num = 0;
            for (int i = 0; i < s_SheetList.Count; ++i)
            {
                num += s_SheetList[i].getRecordNum();
            }
            return num;
        }

        /// <summary>
        /// Lazy iterator: sheets are read when enumeration reaches them, so it reflects
        /// registrations made after the call but before iteration gets there.
        /// </summary>
        public static IEnumerable<AuxRecord> GetRecords()
        {
            for (int i = 0; i < s_SheetList.Count; ++i)
            {
                // Dictionary order is not defined, so records within a sheet come out in no fixed
                // order; Register or Unregister on this sheet during the loop changes the
                // dictionary and makes the enumerator throw InvalidOperationException.
                foreach (var v in s_SheetList[i]._recordDic)
                {
                    yield return v.Value;
                }
            }
        }
    }
    
    /// <summary>
    /// RecordSheet6 has the same registration, counting and lookup rules as AuxRecordSheet, with
    /// records that hold two string arrays read by index.
    /// </summary>
    [System.Serializable]
    public class RecordSheet6 : DatasheetBase
    {
        /// <summary>
        /// Each entry holds an id plus a main and an extra array of string cells, read through
        /// bounds-checked accessors.
        /// </summary>
        [System.Serializable]
        public class RecordEntry
        {
            private int _hashCode;
            [SerializeField, FormerlySerializedAs("mb9bf9897efdb50a3adeb5a38f11c6f37")] private string _recordId;
            /// <summary>
            /// The initializer gives 64 slots, but deserialized data replaces the whole array, so
            /// its real length is whatever was saved and CountCells reports it.
            /// </summary>
            [SerializeField, FormerlySerializedAs("mf29683bb6e28207da65db17c1c7e17da")] private string[] _cells = new string[64];
            /// <summary>
            /// Same rule as _cells with an initial 32 slots; elements left unassigned are null, not
            /// empty strings.
            /// </summary>
            [SerializeField, FormerlySerializedAs("mbaed761f8525385e8e6857db31c25f3d")] private string[] _extraCells = new string[32];
            
            private UInt16 getHash(int value)
            {
                return (UInt16)((value & 0xffff) + ((value >> 16) & 0xffff));
            }
            public void init()
            {
                _hashCode = GetHashCode();
            }
            public string GetRecordId()
            {
                return _recordId;
            }
            
            public void SetRecordId(string id )
            {
                _recordId = id;
            }
            
            /// <summary>
            /// Each numbered accessor forwards to GetCellAt, so GetCell40 on an entry whose saved
            /// array has 40 elements returns string.Empty rather than throwing.
            /// </summary>
            public string GetCell0()
            {
                return GetCellAt(0);
            }
            
            public string GetCell1()
            {
                return GetCellAt(1);
            }
            
            public string GetCell2()
            {
                return GetCellAt(2);
            }
            
            public string GetCell3()
            {
                return GetCellAt(3);
            }
            
            public string GetCell4()
            {
                return GetCellAt(4);
            }
            
            public string GetCell5()
            {
                return GetCellAt(5);
            }
            
            public string GetCell6()
            {
                return GetCellAt(6);
            }
            
            public string GetCell7()
            {
                return GetCellAt(7);
            }
            
            public string GetCell8()
            {
                return GetCellAt(8);
            }
            
            public string GetCell9()
            {
                return GetCellAt(9);
            }
            
            public string GetCell10()
            {
                return GetCellAt(10);
            }
            
            public string GetCell11()
            {
                return GetCellAt(11);
            }
            
            public string GetCell12()
            {
                return GetCellAt(12);
            }
            
            public string GetCell13()
            {
                return GetCellAt(13);
            }
            
            public string GetCell14()
            {
                return GetCellAt(14);
            }
            
            public string GetCell15()
            {
                return GetCellAt(15);
            }
            
            public string GetCell16()
            {
                return GetCellAt(16);
            }
            
            public string GetCell17()
            {
                return GetCellAt(17);
            }
            
            public string GetCell18()
            {
                return GetCellAt(18);
            }
            
            public string GetCell19()
            {
                return GetCellAt(19);
            }
            
            public string GetCell20()
            {
                return GetCellAt(20);
            }
            
            public string GetCell21()
            {
                return GetCellAt(21);
            }
            
            public string GetCell22()
            {
                return GetCellAt(22);
            }
            
            public string GetCell23()
            {
                return GetCellAt(23);
            }
            
            public string GetCell24()
            {
                return GetCellAt(24);
            }
            
            public string GetCell25()
            {
                return GetCellAt(25);
            }
            
            public string GetCell26()
            {
                return GetCellAt(26);
            }
            
            public string GetCell27()
            {
                return GetCellAt(27);
            }
            
            public string GetCell28()
            {
                return GetCellAt(28);
            }
            
            public string GetCell29()
            {
                return GetCellAt(29);
            }
            
            public string GetCell30()
            {
                return GetCellAt(30);
            }
            
            public string GetCell31()
            {
                return GetCellAt(31);
            }
            
            public string GetCell32()
            {
                return GetCellAt(32);
            }
            
            public string GetCell33()
            {
                return GetCellAt(33);
            }
            
            public string GetCell34()
            {
                return GetCellAt(34);
            }
            
            public string GetCell35()
            {
                return GetCellAt(35);
            }
            
            public string GetCell36()
            {
                return GetCellAt(36);
            }
            
            public string GetCell37()
            {
                return GetCellAt(37);
            }
            
            public string GetCell38()
            {
                return GetCellAt(38);
            }
            
            public string GetCell39()
            {
                return GetCellAt(39);
            }
            
            public string GetCell40()
            {
                return GetCellAt(40);
            }
            
            public string GetCell41()
            {
                return GetCellAt(41);
            }
            
            public string GetCell42()
            {
                return GetCellAt(42);
            }
            
            public string GetCell43()
            {
                return GetCellAt(43);
            }
            
            public string GetCell44()
            {
                return GetCellAt(44);
            }
            
            public string GetCell45()
            {
                return GetCellAt(45);
            }
            
            public string GetCell46()
            {
                return GetCellAt(46);
            }
            
            public string GetCell47()
            {
                return GetCellAt(47);
            }
            
            public string GetCell48()
            {
                return GetCellAt(48);
            }
            
            public string GetCell49()
            {
                return GetCellAt(49);
            }
            
            public string GetCell50()
            {
                return GetCellAt(50);
            }
            
            public string GetCell51()
            {
                return GetCellAt(51);
            }
            
            public string GetCell52()
            {
                return GetCellAt(52);
            }
            
            public string GetCell53()
            {
                return GetCellAt(53);
            }
            
            public string GetCell54()
            {
                return GetCellAt(54);
            }
            
            public string GetCell55()
            {
                return GetCellAt(55);
            }
            
            public string GetCell56()
            {
                return GetCellAt(56);
            }
            
            public string GetCell57()
            {
                return GetCellAt(57);
            }
            
            public string GetCell58()
            {
                return GetCellAt(58);
            }
            
            public string GetCell59()
            {
                return GetCellAt(59);
            }
            
            public string GetCell60()
            {
                return GetCellAt(60);
            }
            
            public string GetCell61()
            {
                return GetCellAt(61);
            }
            
            public string GetCell62()
            {
                return GetCellAt(62);
            }
            
            public string GetCell63()
            {
                return GetCellAt(63);
            }
            
            /// <summary>
            /// Numbered extra-cell accessors forward to GetExtraCellAt and share its out-of-range
            /// rule.
            /// </summary>
            public string GetExtraCell0()
            {
                return GetExtraCellAt(0);
            }
            
            public string GetExtraCell1()
            {
                return GetExtraCellAt(1);
            }
            
            public string GetExtraCell2()
            {
                return GetExtraCellAt(2);
            }
            
            public string GetExtraCell3()
            {
                return GetExtraCellAt(3);
            }
            
            public string GetExtraCell4()
            {
                return GetExtraCellAt(4);
            }
            
            public string GetExtraCell5()
            {
                return GetExtraCellAt(5);
            }
            
            public string GetExtraCell6()
            {
                return GetExtraCellAt(6);
            }
            
            public string GetExtraCell7()
            {
                return GetExtraCellAt(7);
            }
            
            public string GetExtraCell8()
            {
                return GetExtraCellAt(8);
            }
            
            public string GetExtraCell9()
            {
                return GetExtraCellAt(9);
            }
            
            public string GetExtraCell10()
            {
                return GetExtraCellAt(10);
            }
            
            public string GetExtraCell11()
            {
                return GetExtraCellAt(11);
            }
            
            public string GetExtraCell12()
            {
                return GetExtraCellAt(12);
            }
            
            public string GetExtraCell13()
            {
                return GetExtraCellAt(13);
            }
            
            public string GetExtraCell14()
            {
                return GetExtraCellAt(14);
            }
            
            public string GetExtraCell15()
            {
                return GetExtraCellAt(15);
            }
            
            public string GetExtraCell16()
            {
                return GetExtraCellAt(16);
            }
            
            public string GetExtraCell17()
            {
                return GetExtraCellAt(17);
            }
            
            public string GetExtraCell18()
            {
                return GetExtraCellAt(18);
            }
            
            public string GetExtraCell19()
            {
                return GetExtraCellAt(19);
            }
            
            public string GetExtraCell20()
            {
                return GetExtraCellAt(20);
            }
            
            public string GetExtraCell21()
            {
                return GetExtraCellAt(21);
            }
            
            public string GetExtraCell22()
            {
                return GetExtraCellAt(22);
            }
            
            public string GetExtraCell23()
            {
                return GetExtraCellAt(23);
            }
            
            public string GetExtraCell24()
            {
                return GetExtraCellAt(24);
            }
            
            public string GetExtraCell25()
            {
                return GetExtraCellAt(25);
            }
            
            public string GetExtraCell26()
            {
                return GetExtraCellAt(26);
            }
            
            public string GetExtraCell27()
            {
                return GetExtraCellAt(27);
            }
            
            public string GetExtraCell28()
            {
                return GetExtraCellAt(28);
            }
            
            public string GetExtraCell29()
            {
                return GetExtraCellAt(29);
            }
            
            public string GetExtraCell30()
            {
                return GetExtraCellAt(30);
            }
            
            public string GetExtraCell31()
            {
                return GetExtraCellAt(31);
            }
            
            /// <summary>
            /// Negative or too-large indexes return string.Empty, while an in-range slot that was
            /// never filled returns null, so callers can tell the two cases apart.
            /// </summary>
            public string GetCellAt(int index)
            {
                // Example: with a saved length of 10, index 10 fails the index >= Length test and
                // yields string.Empty.
                if(index < 0 || index >= _cells.Length)
                    return string.Empty;
                return _cells[index];
            }
            /// <summary>
            /// Use this, not the fixed count of accessors, to loop over cells, since the saved
            /// array may be shorter or longer than 64.
            /// </summary>
            public int CountCells()
            {
                return _cells.Length;
            }
            
            /// <summary>
            /// Same bounds rule as GetCellAt, applied to the extra array.
            /// </summary>
            public string GetExtraCellAt(int index)
            {
                if(index < 0 || index >= _extraCells.Length)
                    return string.Empty;
                return _extraCells[index];
            }
            public int CountExtraCells()
            {
                return _extraCells.Length;
            }
        }
        /// <summary>
        /// Must be non-null with non-null elements before Register, which indexes every element.
        /// </summary>
        public RecordEntry[] dataLines;
        

        public RecordEntry FindInSheet(string id)
        {
            RecordEntry dat = null;
            _recordDic.TryGetValue(id, out dat);
            return dat;
        }

        public int getRecordNum()
        {
            return _recordDic.Count;
        }
        
        private int _refCounter;
        private Dictionary<string, RecordEntry> _recordDic = new Dictionary<string, RecordEntry>();
        /// <summary>
        /// Rebuilds the index on every call and counts repeated registrations, as in
        /// AuxRecordSheet.Register.
        /// </summary>
        public override void Register()
        {
            
            _recordDic.Clear();
            for (int i = 0; i < dataLines.Length; i++)
            {
                dataLines[i].init();
                // A duplicate or null id throws from Dictionary.Add and stops indexing midway,
                // before the sheet reaches s_SheetList.
                _recordDic.Add(dataLines[i].GetRecordId(), dataLines[i]);
            }
            
            // Keeps the sheet in s_SheetList at most once; a repeat call only raises the count.
            if (!s_SheetList.Contains(this) )
            {
                s_SheetList.Add(this);
                _refCounter = 1;
            }
            else
            {
                ++_refCounter;
            }
        }
        
        /// <summary>
        /// The sheet stays findable until Unregister has been called as many times as Register.
        /// </summary>
        public override void Unregister()
        {
            if (!s_SheetList.Contains(this))
                return;
            if (_refCounter > 1)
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
        
        /// <summary>
        /// Calling GetData on a copy of this struct caches only in that copy.
        /// </summary>
        public struct RecordEntryRef
        {
            string m_id;
            int m_dsPackIndex;
            RecordEntry m_ds;
            public RecordEntryRef(string id)
            {
                m_id = id;
                m_dsPackIndex = -1;
                m_ds = null;        
            }
        
            public RecordEntry GetData()
            {
                // Looks again when nothing is cached or Api.GetDsPackIndex() has changed since the
                // last lookup; a missing id therefore searches again on every call.
                if(m_ds == null || m_dsPackIndex != Api.GetDsPackIndex())
                {
                    m_dsPackIndex = Api.GetDsPackIndex();
                    m_ds = RecordSheet6.Find(m_id);
                }
                return m_ds;
            }
        }
        
        /// <summary>
        /// Separate from AuxRecordSheet's list, so the two sheet types never see each other's
        /// records.
        /// </summary>
        static List<RecordSheet6> s_SheetList = new List<RecordSheet6>();

        /// <summary>
        /// Returns the first match in registration order, or null for a null, empty or unknown id.
        /// </summary>
        public static RecordEntry Find(string id)
        {
            if (string.IsNullOrEmpty(id)) return null;
            for (int i = 0; i < s_SheetList.Count; ++i)
            {
                RecordEntry dat = s_SheetList[i].FindInSheet(id);
                if (dat != null) return dat;
            }
            
            return null;
        }
        
        /// <summary>
        /// Counts indexed entries across registered sheets, including ids duplicated between
        /// sheets.
        /// </summary>
        public static int GetRecordNum()
        {
            int num = 0;
            for (int i = 0; i < s_SheetList.Count; ++i)
            {
                num += s_SheetList[i].getRecordNum();
            }
            return num;
        }

        /// <summary>
        /// Yields each registered sheet's entries in turn; changing a sheet's registration while
        /// its dictionary is being enumerated throws InvalidOperationException.
        /// </summary>
        public static IEnumerable<RecordEntry> GetRecords()
        {
            for (int i = 0; i < s_SheetList.Count; ++i)
            {
                foreach (var v in s_SheetList[i]._recordDic)
                {
                    yield return v.Value;
                }
            }
        }
    }
}
