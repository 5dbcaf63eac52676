/*
 * Holds grade rows serialized by Unity. Once Register runs, it indexes them by key in a per-sheet
 * dictionary and adds the sheet to a static list shared by every registered GradeSheet. The static
 * Find, GetRecordNum and GetRecords read only sheets in that list, so a sheet's rows are invisible
 * to them before Register and after its last Unregister. Register and Unregister keep a per-sheet
 * count, and only the Unregister that brings it down from one removes the sheet and empties its
 * dictionary. GradeRecordRef caches one Find result and repeats the lookup when Api.GetDsPackIndex
 * returns a new value.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Ixrelin.DataSheet
{
    [System.Serializable]
    public class GradeSheet : DatasheetBase
    {
        /// <summary>
        /// Lookups read only the dictionary built from this array by Register, so elements replaced
        /// or added afterwards are not seen by Find until Register runs again.
        /// </summary>
        public GradeRecord[] dataLines;

        /// <summary>
        /// Searches only this sheet's dictionary, so it returns null before Register, after the
        /// final Unregister, or for an absent key; a null id makes TryGetValue throw, which the
        /// static Find guards against.
        /// </summary>
        public GradeRecord FindRecordById(string id)
        {
            GradeRecord ret;
            _recordDic.TryGetValue(id, out ret);
            return ret;
        }
        /// <summary>
        /// Counts indexed records rather than dataLines entries, so it is 0 before Register and
        /// after the last Unregister.
        /// </summary>
        public int getRecordNum()
        {
            return this._recordDic.Count;
        }

        //--------------------------------------------------------------
        // 参照カウンター
        //--------------------------------------------------------------
        private int _refCounter = 0;

        //--------------------------------------------------------------
        // レコードマップ
        //--------------------------------------------------------------
        private Dictionary<string, GradeRecord> _recordDic
            = new Dictionary<string, GradeRecord>();

        //--------------------------------------------------------------
        // ランタイムデータ初期化
        //--------------------------------------------------------------
        public override void Register()
        {
            // Clearing first lets a repeated Register rebuild the index from the current dataLines
            // instead of failing on keys added by the previous pass.
            _recordDic.Clear();
            for (var i = 0; i < dataLines.Length; ++i)
            {
                dataLines[i].init();
                // Add throws on a null or repeated key, so two rows sharing a key stop Register
                // partway, with the earlier rows indexed but the sheet neither listed nor counted.
                _recordDic.Add(dataLines[i].GetKey(), dataLines[i]);
            }
            // Sheets stay in first-registration order, which decides the winner in Find when
            // several hold the same key.
            if (!s_SheetList.Contains(this))
            {
                s_SheetList.Add(this);
                _refCounter = 1;
            }
            else
            {
                // A repeat Register keeps the sheet's place and only raises the count: two
                // Register calls leave it at 2, so the first Unregister merely drops it to 1.
                _refCounter++;
            }
        }

        /// <summary>
        /// Does nothing for a sheet not in the list, so an extra Unregister cannot push the count
        /// below zero.
        /// </summary>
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
                    // Reached when the count is 1; emptying the dictionary makes FindRecordById on
                    // this instance return null as well.
                    s_SheetList.Remove(this);
                    _recordDic.Clear();
                    _refCounter = 0;
                }
            }
        }


        //--------------------------------------------------------------
        // シート管理メソッド
        //--------------------------------------------------------------
        static private List<GradeSheet> s_SheetList = new List<GradeSheet>();

        //--------------------------------------------------------------
        // レコード検索
        //--------------------------------------------------------------
        static public GradeRecord Find(string id)
        {
            // Returning early keeps a null id away from TryGetValue, which throws on null keys; an
            // empty id counts as not found.
            if (string.IsNullOrEmpty(id))
            {
                return null;
            }
            // Returns the first match in registration order, so if key "a" exists in two
            // registered sheets, the earlier-registered one supplies the record.
            for (var sheetIter = 0; sheetIter < s_SheetList.Count; ++sheetIter)
            {
                var ds = s_SheetList[sheetIter].FindRecordById(id);
                if (ds != null)
                {
                    return ds;
                }
            }
            return null;
        }

        //--------------------------------------------------------------
        // 全レコード数取得
        //--------------------------------------------------------------
        static public int GetRecordNum()
        {
            // Sums per-sheet counts, so a key present in two sheets is counted twice, matching
            // what GetRecords yields.
            int ret = 0;
            for (var sheetIter = 0; sheetIter < s_SheetList.Count; ++sheetIter)
            {
                ret += s_SheetList[sheetIter].getRecordNum();
            }
            return ret;
        }

		//--------------------------------------------------------------
        // 全レコード列挙
        //--------------------------------------------------------------
        static public IEnumerable<GradeRecord> GetRecords()
        {
            // Lazy: nothing is read until enumeration, and records come sheet by sheet in
            // registration order, each sheet in its dictionary's enumeration order, which need not
            // follow dataLines.
            for (var i = 0; i < s_SheetList.Count; ++i)
            {
                // Register or a final Unregister on this sheet mid-enumeration clears its
                // dictionary, which makes this enumerator throw.
                foreach (var v in s_SheetList[i]._recordDic)
                {
                    yield return v.Value;
                }
            }
        }

		//--------------------------------------------------------------
        // データ参照クラス
        //--------------------------------------------------------------
        public struct GradeRecordRef
        {
            private string m_id;
            /// <summary>
            /// -1 together with a null record forces the first GetData call to do a lookup.
            /// </summary>
            private int m_dsPackIndex;
            private GradeRecord m_ds;
            public GradeRecordRef(string id)
            {
                m_id = id;
                m_dsPackIndex = -1;
                m_ds = null;
            }
            /// <summary>
            /// Because this is a struct, the cache lives in the copy GetData is called on; a copy,
            /// or a readonly field holding one, does not keep the result for later calls.
            /// </summary>
            public GradeRecord GetData()
            {
                var packIndex = Api.GetDsPackIndex();
                // A failed lookup leaves m_ds null, so an id with no record is searched again on
                // every call.
                if (m_ds == null || m_dsPackIndex != packIndex)
                {
                    m_dsPackIndex = packIndex;
                    m_ds = GradeSheet.Find(m_id);
                }
                return m_ds;
            }
        }

		//--------------------------------------------------------------
        // データスプレッドシート用データクラス
        //--------------------------------------------------------------
        [System.Serializable]
        public class GradeRecord
        {
            /// <summary>
            /// Without SerializeField Unity does not save this field; init fills it at Register
            /// time.
            /// </summary>
            private int _ref;
            [SerializeField]
            private string _key;
            [SerializeField]
            private string _label;
            [SerializeField]
            private int _level;
            /// <summary>
            /// Unity deserialization can replace these 16-element arrays with stored arrays of
            /// another length, which is why the getters check bounds and the Count methods report
            /// the real length.
            /// </summary>
            [SerializeField]
            private int[] _intOne = new int[16];
            [SerializeField]
            private int[] _intTwo = new int[16];
            [SerializeField]
            private int[] _intThree = new int[16];
            [SerializeField]
            private string[] _names = new string[16];

            public void init()
            {
                _ref = GetHashCode();
            }

            public string GetKey()
            {
                return this._key;
            }
            /// <summary>
            /// Changing the key after Register leaves the record indexed under its old key until
            /// Register runs again.
            /// </summary>
            public void SetKey(string id)
            {
                _key = id;
            }
            public string GetLabel()
            {
                return this._label;
            }
            public int GetLevel()
            {
                return this._level;
            }

            /// <summary>
            /// Each accessor passes a literal index to GetIntOne, so with a 4-element array
            /// GetIntOneAt5 returns 0 instead of throwing.
            /// </summary>
            public int GetIntOneAt0() { return GetIntOne(0); }
            public int GetIntOneAt1() { return GetIntOne(1); }
            public int GetIntOneAt2() { return GetIntOne(2); }
            public int GetIntOneAt3() { return GetIntOne(3); }
            public int GetIntOneAt4() { return GetIntOne(4); }
            public int GetIntOneAt5() { return GetIntOne(5); }
            public int GetIntOneAt6() { return GetIntOne(6); }
            public int GetIntOneAt7() { return GetIntOne(7); }
            public int GetIntOneAt8() { return GetIntOne(8); }
            public int GetIntOneAt9() { return GetIntOne(9); }
            public int GetIntOneAt10() { return GetIntOne(10); }
            public int GetIntOneAt11() { return GetIntOne(11); }
            public int GetIntOneAt12() { return GetIntOne(12); }
            public int GetIntOneAt13() { return GetIntOne(13); }
            public int GetIntOneAt14() { return GetIntOne(14); }
            public int GetIntOneAt15() { return GetIntOne(15); }

            /// <summary>
            /// Interleaved GetIntTwo and GetIntThree accessors for indexes 0 to 15, with the same 0
            /// result out of range.
            /// </summary>
            public int GetIntTwoAt0() { return GetIntTwo(0); }
            public int GetIntThreeAt0() { return GetIntThree(0); }
            public int GetIntTwoAt1() { return GetIntTwo(1); }
            public int GetIntThreeAt1() { return GetIntThree(1); }
            public int GetIntTwoAt2() { return GetIntTwo(2); }
            public int GetIntThreeAt2() { return GetIntThree(2); }
            public int GetIntTwoAt3() { return GetIntTwo(3); }
            public int GetIntThreeAt3() { return GetIntThree(3); }
            public int GetIntTwoAt4() { return GetIntTwo(4); }
            public int GetIntThreeAt4() { return GetIntThree(4); }
            public int GetIntTwoAt5() { return GetIntTwo(5); }
            public int GetIntThreeAt5() { return GetIntThree(5); }
            public int GetIntTwoAt6() { return GetIntTwo(6); }
            public int GetIntThreeAt6() { return GetIntThree(6); }
            public int GetIntTwoAt7() { return GetIntTwo(7); }
            public int GetIntThreeAt7() { return GetIntThree(7); }
            public int GetIntTwoAt8() { return GetIntTwo(8); }
            public int GetIntThreeAt8() { return GetIntThree(8); }
            public int GetIntTwoAt9() { return GetIntTwo(9); }
            public int GetIntThreeAt9() { return GetIntThree(9); }
            public int GetIntTwoAt10() { return GetIntTwo(10); }
            public int GetIntThreeAt10() { return GetIntThree(10); }
            public int GetIntTwoAt11() { return GetIntTwo(11); }
            public int GetIntThreeAt11() { return GetIntThree(11); }
            public int GetIntTwoAt12() { return GetIntTwo(12); }
            public int GetIntThreeAt12() { return GetIntThree(12); }
            public int GetIntTwoAt13() { return GetIntTwo(13); }
            public int GetIntThreeAt13() { return GetIntThree(13); }
            public int GetIntTwoAt14() { return GetIntTwo(14); }
            public int GetIntThreeAt14() { return GetIntThree(14); }
            public int GetIntTwoAt15() { return GetIntTwo(15); }
            public int GetIntThreeAt15() { return GetIntThree(15); }

            /// <summary>
            /// Out of range these yield string.Empty, while an in-range element can still be null.
            /// </summary>
            public string GetNameAt0() { return GetName(0); }
            public string GetNameAt1() { return GetName(1); }
            public string GetNameAt2() { return GetName(2); }
            public string GetNameAt3() { return GetName(3); }
            public string GetNameAt4() { return GetName(4); }
            public string GetNameAt5() { return GetName(5); }
            public string GetNameAt6() { return GetName(6); }
            public string GetNameAt7() { return GetName(7); }
            public string GetNameAt8() { return GetName(8); }
            public string GetNameAt9() { return GetName(9); }
            public string GetNameAt10() { return GetName(10); }
            public string GetNameAt11() { return GetName(11); }
            public string GetNameAt12() { return GetName(12); }
            public string GetNameAt13() { return GetName(13); }
            public string GetNameAt14() { return GetName(14); }
            public string GetNameAt15() { return GetName(15); }

            public int GetIntOne(int index)
            {
                // A stored 0 and an out-of-range index look the same; compare with CountIntOne
                // when the difference matters.
                if (index < 0 || index >= _intOne.Length)
                {
                    return 0;
                }
                return _intOne[index];
            }
            public int CountIntOne()
            {
                return _intOne.Length;
            }
            public int GetIntTwo(int index)
            {
                if (index < 0 || index >= _intTwo.Length)
                {
                    return 0;
                }
                return _intTwo[index];
            }
            public int CountIntTwo()
            {
                return _intTwo.Length;
            }
            public int GetIntThree(int index)
            {
                if (index < 0 || index >= _intThree.Length)
                {
                    return 0;
                }
                return _intThree[index];
            }
            public int CountIntThree()
            {
                return _intThree.Length;
            }
            public string GetName(int index)
            {
                if (index < 0 || index >= _names.Length)
                {
                    return string.Empty;
                }
                return _names[index];
            }
            public int CountName()
            {
                return _names.Length;
            }
            /// <summary>
            /// CountInts reports only the length of _intTwo, which can differ from _intOne and
            /// _intThree; GetBgCommonNumber returns the same value as GetLevel.
            /// </summary>
            public int CountInts() { return CountIntTwo(); }
            public int GetBgCommonNumber() { return GetLevel(); }
        }
    }
}
