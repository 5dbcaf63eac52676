/*
 * Holds serialized Record rows and indexes them by id in a per-sheet dictionary once Register
 * runs, adding the sheet to a static list shared by every RecordSheet. Static Find, GetRecordNum
 * and GetRecords search or walk that list in registration order, so they only see sheets that are
 * currently registered. Register and Unregister are reference counted: each Register rebuilds the
 * index and raises a counter, and the sheet leaves the list only when Unregister lowers the
 * counter from one. RecordRef keeps an id and caches the Find result until Api.GetDsPackIndex
 * reports a different value.
 */
using System.Collections;
using System.Collections.Generic;
using System;
#pragma warning disable 0414

namespace Ixrelin.DataSheet
{
    [Serializable]
    public class RecordSheet : DatasheetBase
    {
        /// <summary>
        /// Counts Register calls not yet matched by Unregister; it is 0 while the sheet is out of
        /// s_SheetList and at least 1 while it is in.
        /// </summary>
        private int _refCounter = 0;

        /// <summary>
        /// Serialized rows; Register reads every element, so when it runs the array must be
        /// non-null and hold no null entries.
        /// </summary>
        public Record[] dataLines;
        /// <summary>
        /// Id index rebuilt from dataLines on each Register and emptied when the last Unregister
        /// removes the sheet.
        /// </summary>
        private Dictionary<string, Record> _recordDic = new Dictionary<string, Record>();

        /// <summary>
        /// Static, so shared by every RecordSheet; its order is registration order, and that order
        /// decides which sheet wins in Find.
        /// </summary>
        private static List<RecordSheet> s_SheetList = new List<RecordSheet>();

        /// <summary>
        /// Because this is a struct, the cache written by GetData lives in the copy it is called
        /// on; a copy passed by value, or one held in a readonly field, starts its own lookup and
        /// keeps no result.
        /// </summary>
        public struct RecordRef
        {
            string m_id;
            int m_dsPackIndex;
            Record m_ds;

            /// <summary>
            /// Index -1 and a null record mean the first GetData always calls Find.
            /// </summary>
            public RecordRef(string id)
            {
                m_id = id;
                m_dsPackIndex = -1;
                m_ds = null;
            }

            public Record GetData()
            {
                // A miss leaves m_ds null, so an id with no registered record is searched again on
                // every call; a hit is reused until the pack index changes, even if the sheet
                // holding it is unregistered in between.
                if (m_ds == null || m_dsPackIndex != Api.GetDsPackIndex())
                {
                    m_dsPackIndex = Api.GetDsPackIndex();
                    m_ds = Find(m_id);
                }
                return m_ds;
            }
        }

        [Serializable]
        public class Record
        {
            /// <summary>
            /// Set only by Init, which stores the object's own GetHashCode result when the sheet
            /// registers its rows.
            /// </summary>
            private int _hashCode;

            [UnityEngine.SerializeField]
            private string id;
            [UnityEngine.SerializeField]
            private int level;
            [UnityEngine.SerializeField]
            private int rank;
            [UnityEngine.SerializeField]
            private int power;
            /// <summary>
            /// Slot counts at construction are 32 tags and 16 each of names, stats and weights; the
            /// getters below go by the current array length, not by these sizes.
            /// </summary>
            [UnityEngine.SerializeField]
            private string[] tags = new string[32];
            [UnityEngine.SerializeField]
            private string[] names = new string[16];
            [UnityEngine.SerializeField]
            private int[]    stats = new int[16];
            [UnityEngine.SerializeField]
            private float[]  weights = new float[16];

            /// <summary>
            /// Folds a 32-bit value to 16 bits by adding its high half to its low half and keeping
            /// the low 16 bits, e.g. 0x00012345 gives 0x2345 + 0x0001 = 0x2346.
            /// </summary>
            private ushort getHash(int value)
            {
                return (ushort)(((value & 0x00FFFF) + (value >> 16)) & 0x00FFFF);
            }

            /// <summary>
            /// Called by RecordSheet.Register on each row just before the row is indexed.
            /// </summary>
            public void Init()
            {
                _hashCode = GetHashCode();
            }

            public string GetId()
            {
                return id;
            }

            public void SetId(string _id)
            {
                id = _id;
            }

            public int GetLevel()
            {
                return level;
            }

            public int GetRank()
            {
                return rank;
            }

            public int GetPower()
            {
                return power;
            }

            /// <summary>
            /// GetTag0 to GetTag31 are fixed-index shortcuts over GetTag, so an index past the
            /// current array length yields an empty string rather than an exception.
            /// </summary>
            public string GetTag0()
            {
                return GetTag(0);
            }

            public string GetTag1()
            {
                return GetTag(1);
            }

            public string GetTag2()
            {
                return GetTag(2);
            }

            public string GetTag3()
            {
                return GetTag(3);
            }

            public string GetTag4()
            {
                return GetTag(4);
            }

            public string GetTag5()
            {
                return GetTag(5);
            }

            public string GetTag6()
            {
                return GetTag(6);
            }

            public string GetTag7()
            {
                return GetTag(7);
            }

            public string GetTag8()
            {
                return GetTag(8);
            }

            public string GetTag9()
            {
                return GetTag(9);
            }

            public string GetTag10()
            {
                return GetTag(10);
            }

            public string GetTag11()
            {
                return GetTag(11);
            }

            public string GetTag12()
            {
                return GetTag(12);
            }

            public string GetTag13()
            {
                return GetTag(13);
            }

            public string GetTag14()
            {
                return GetTag(14);
            }

            public string GetTag15()
            {
                return GetTag(15);
            }

            public string GetTag16()
            {
                return GetTag(16);
            }

            public string GetTag17()
            {
                return GetTag(17);
            }

            public string GetTag18()
            {
                return GetTag(18);
            }

            public string GetTag19()
            {
                return GetTag(19);
            }

            public string GetTag20()
            {
                return GetTag(20);
            }

            public string GetTag21()
            {
                return GetTag(21);
            }

            public string GetTag22()
            {
                return GetTag(22);
            }

            public string GetTag23()
            {
                return GetTag(23);
            }

            public string GetTag24()
            {
                return GetTag(24);
            }

            public string GetTag25()
            {
                return GetTag(25);
            }

            public string GetTag26()
            {
                return GetTag(26);
            }

            public string GetTag27()
            {
                return GetTag(27);
            }

            public string GetTag28()
            {
                return GetTag(28);
            }

            public string GetTag29()
            {
                return GetTag(29);
            }

            public string GetTag30()
            {
                return GetTag(30);
            }

            public string GetTag31()
            {
                return GetTag(31);
            }

            /// <summary>
            /// Fixed-index shortcuts over GetName; an index past the array length yields an empty
            /// string.
            /// </summary>
            public string GetName0()
            {
                return GetName(0);
            }

            public string GetName1()
            {
                return GetName(1);
            }

            public string GetName2()
            {
                return GetName(2);
            }

            public string GetName3()
            {
                return GetName(3);
            }

            public string GetName4()
            {
                return GetName(4);
            }

            public string GetName5()
            {
                return GetName(5);
            }

            public string GetName6()
            {
                return GetName(6);
            }

            public string GetName7()
            {
                return GetName(7);
            }

            public string GetName8()
            {
                return GetName(8);
            }

            public string GetName9()
            {
                return GetName(9);
            }

            public string GetName10()
            {
                return GetName(10);
            }

            public string GetName11()
            {
                return GetName(11);
            }

            public string GetName12()
            {
                return GetName(12);
            }

            public string GetName13()
            {
                return GetName(13);
            }

            public string GetName14()
            {
                return GetName(14);
            }

            public string GetName15()
            {
                return GetName(15);
            }

            /// <summary>
            /// Fixed-index shortcuts over GetStat; an index past the array length yields 0.
            /// </summary>
            public int GetStat0()
            {
                return GetStat(0);
            }

            public int GetStat1()
            {
                return GetStat(1);
            }

            public int GetStat2()
            {
                return GetStat(2);
            }

            public int GetStat3()
            {
                return GetStat(3);
            }

            public int GetStat4()
            {
                return GetStat(4);
            }

            public int GetStat5()
            {
                return GetStat(5);
            }

            public int GetStat6()
            {
                return GetStat(6);
            }

            public int GetStat7()
            {
                return GetStat(7);
            }

            public int GetStat8()
            {
                return GetStat(8);
            }

            public int GetStat9()
            {
                return GetStat(9);
            }

            public int GetStat10()
            {
                return GetStat(10);
            }

            public int GetStat11()
            {
                return GetStat(11);
            }

            public int GetStat12()
            {
                return GetStat(12);
            }

            public int GetStat13()
            {
                return GetStat(13);
            }

            public int GetStat14()
            {
                return GetStat(14);
            }

            public int GetStat15()
            {
                return GetStat(15);
            }

            /// <summary>
            /// Fixed-index shortcuts over GetWeight; an index past the array length yields 0.0f.
            /// </summary>
            public float GetWeight0()
            {
                return GetWeight(0);
            }

            public float GetWeight1()
            {
                return GetWeight(1);
            }

            public float GetWeight2()
            {
                return GetWeight(2);
            }

            public float GetWeight3()
            {
                return GetWeight(3);
            }

            public float GetWeight4()
            {
                return GetWeight(4);
            }

            public float GetWeight5()
            {
                return GetWeight(5);
            }

            public float GetWeight6()
            {
                return GetWeight(6);
            }

            public float GetWeight7()
            {
                return GetWeight(7);
            }

            public float GetWeight8()
            {
                return GetWeight(8);
            }

            public float GetWeight9()
            {
                return GetWeight(9);
            }

            public float GetWeight10()
            {
                return GetWeight(10);
            }

            public float GetWeight11()
            {
                return GetWeight(11);
            }

            public float GetWeight12()
            {
                return GetWeight(12);
            }

            public float GetWeight13()
            {
                return GetWeight(13);
            }

            public float GetWeight14()
            {
                return GetWeight(14);
            }

            public float GetWeight15()
            {
                return GetWeight(15);
            }

            /// <summary>
            /// Out-of-range indexes return string.Empty, but an in-range slot that was never filled
            /// returns null, since elements of a new string array start as null.
            /// </summary>
            public string GetTag(int index)
            {
                if (index < 0 || index >= tags.Length)
                {
                    return string.Empty;
                }
                return tags[index];
            }

            /// <summary>
            /// Reports the array length, which is the bound GetTag accepts; it counts slots, not
            /// filled tags.
            /// </summary>
            public int CountTags()
            {
                return tags.Length;
            }

            public string GetName(int index)
            {
                if (index < 0 || index >= names.Length)
                {
                    return string.Empty;
                }
                return names[index];
            }

            public int CountNames()
            {
                return names.Length;
            }

            /// <summary>
            /// Out-of-range gives 0, which cannot be told apart from a stored 0.
            /// </summary>
            public int GetStat(int index)
            {
                if (index < 0 || index >= stats.Length)
                {
                    return 0;
                }
                return stats[index];
            }

            public int CountStats()
            {
                return stats.Length;
            }

            /// <summary>
            /// Out-of-range gives 0.0f, which cannot be told apart from a stored zero weight.
            /// </summary>
            public float GetWeight(int index)
            {
                if (index < 0 || index >= weights.Length)
                {
                    return 0.0f;
                }
                return weights[index];
            }

            public int CountWeights()
            {
                return weights.Length;
            }
        }

        public RecordSheet()
        {
        }

        /// <summary>
        /// Looks only in this sheet's index, which is empty before Register and after the last
        /// Unregister; a null id makes Dictionary throw, which is why static Find checks for it
        /// first.
        /// </summary>
        public Record FindRecord(string id)
        {
            _recordDic.TryGetValue(id, out var data);
            return data;
        }

        /// <summary>
        /// Counts indexed rows, not dataLines, so it is 0 before Register.
        /// </summary>
        public int getRecordNum()
        {
            return _recordDic.Count;
        }

        public override void Register()
        {
            // 既存のレコードを削除
            _recordDic.Clear();

            // 新規レコードを登録
            for (int i = 0; i < dataLines.Length; ++i)
            {
                // Init runs before indexing, so each row has its hash stored by the time it can be
                // found.
                dataLines[i].Init();
                // Dictionary.Add throws on a duplicate or null id; the loop then stops with only
                // part of the rows indexed, and the list and counter below are left unchanged.
                _recordDic.Add(dataLines[i].GetId(), dataLines[i]);
            }

            // First registration adds the sheet and sets the counter to 1; a repeat call has
            // already re-indexed above and only counts up, e.g. two Register calls leave 2, so two
            // Unregister calls are needed to remove the sheet.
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
            // A sheet not in the list is ignored, so extra Unregister calls do nothing.
            if (s_SheetList.Contains(this) == true)
            {
                // Above one only the count drops and the index stays searchable; at one the sheet
                // is removed and its index emptied.
                if (_refCounter > 1)
                {
                    _refCounter--;
                }
                else
                {
                    s_SheetList.Remove(this);

                    // 既存のレコードを削除
                    _recordDic.Clear();
                    _refCounter = 0;
                }
            }
        }

        /// <summary>
        /// Searches sheets in registration order and returns the first match, so when two
        /// registered sheets share an id the earlier one wins; null or empty ids return null
        /// without a search.
        /// </summary>
        public static Record Find(string id)
        {
            if (string.IsNullOrEmpty(id) == true) { 	return null; }

            for (int i = 0; i < s_SheetList.Count; ++i)
            {
                Record data = s_SheetList[i].FindRecord(id);
                if (data != null) { return data; }
            }

            return null;
        }

        /// <summary>
        /// Sums indexed rows over registered sheets; an id present in two sheets is counted once
        /// for each.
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
        /// Yields lazily, sheet by sheet in registration order and in dictionary order within a
        /// sheet; registering the sheet being walked during enumeration clears and refills its
        /// dictionary, so the next step throws InvalidOperationException.
        /// </summary>
        public static IEnumerable<Record> GetRecords()
        {
            for (int i = 0; i < s_SheetList.Count; ++i)
            {
                foreach (var record in s_SheetList[i]._recordDic)
                {
                    yield return record.Value;
                }
            }
        }
    }
}
#pragma warning restore 0414
