/*
 * Holds shop rows serialized by Unity, each with a key, a label, seven ints and four strings.
 * Register indexes the rows by key in a per-sheet dictionary and adds the sheet to a static list
 * that the static Find, GetRecordNum and GetRecords search. A per-sheet count pairs Register with
 * Unregister, so the sheet leaves the list and its dictionary is emptied only when the last
 * registration is undone. ShopRecordRef keeps a cached Find result and repeats the lookup when
 * Api.GetDsPackIndex returns a new value.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Ixrelin.DataSheet
{
    [System.Serializable]
    public class ShopSheet : DatasheetBase
    {
        /// <summary>
        /// Only Register reads this array; later changes to which elements it holds are not seen by
        /// lookups until Register runs again.
        /// </summary>
        public ShopRecord[] dataLines;

        /// <summary>
        /// Null before Register, after the final Unregister, or for an absent key; a null id throws
        /// inside TryGetValue.
        /// </summary>
        public ShopRecord FindRecordById(string id)
        {
            ShopRecord ret;
            _recordDic.TryGetValue(id, out ret);
            return ret;
        }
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
        private Dictionary<string, ShopRecord> _recordDic
            = new Dictionary<string, ShopRecord>();

        //--------------------------------------------------------------
        // ランタイムデータ初期化
        //--------------------------------------------------------------
        public override void Register()
        {
            // Clearing first lets a repeat Register rebuild the index rather than fail on keys
            // added by the previous pass.
            _recordDic.Clear();
            for (var i = 0; i < dataLines.Length; ++i)
            {
                dataLines[i].init();
                // Add throws on a null or repeated key, stopping Register after the earlier rows
                // are indexed and before the sheet is listed or counted.
                _recordDic.Add(dataLines[i].GetKey(), dataLines[i]);
            }
            // List order is first-registration order and decides which sheet answers Find for a
            // key held by several.
            if (!s_SheetList.Contains(this))
            {
                s_SheetList.Add(this);
                _refCounter = 1;
            }
            else
            {
                // A sheet registered twice has count 2, so one Unregister leaves it listed and
                // searchable.
                _refCounter++;
            }
        }

        public override void Unregister()
        {
            // Does nothing for a sheet outside the list, so extra calls never make the count
            // negative.
            if (s_SheetList.Contains(this))
            {
                if (_refCounter > 1)
                {
                    _refCounter--;
                }
                else
                {
                    // Emptying the dictionary also makes this instance's FindRecordById return
                    // null.
                    s_SheetList.Remove(this);
                    _recordDic.Clear();
                    _refCounter = 0;
                }
            }
        }


        //--------------------------------------------------------------
        // シート管理メソッド
        //--------------------------------------------------------------
        static private List<ShopSheet> s_SheetList = new List<ShopSheet>();

        //--------------------------------------------------------------
        // レコード検索
        //--------------------------------------------------------------
        static public ShopRecord Find(string id)
        {
            // Guards TryGetValue against a null key; an empty id is treated as not found.
            if (string.IsNullOrEmpty(id))
            {
                return null;
            }
            // Stops at the first sheet, in registration order, whose dictionary holds the id.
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
            // A key present in two sheets counts twice, the same number of records GetRecords
            // yields.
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
        static public IEnumerable<ShopRecord> GetRecords()
        {
            // Runs only as the caller enumerates, sheet by sheet in registration order, each in
            // dictionary order rather than dataLines order.
            for (var i = 0; i < s_SheetList.Count; ++i)
            {
                // Clearing this dictionary through Register or a final Unregister while it is
                // being enumerated makes the enumerator throw.
                foreach (var v in s_SheetList[i]._recordDic)
                {
                    yield return v.Value;
                }
            }
        }

		//--------------------------------------------------------------
        // データ参照クラス
        //--------------------------------------------------------------
        public struct ShopRecordRef
        {
            private string m_id;
            private int m_dsPackIndex;
            private ShopRecord m_ds;
            public ShopRecordRef(string id)
            {
                m_id = id;
                m_dsPackIndex = -1;
                m_ds = null;
            }
            /// <summary>
            /// Looks up again when nothing is cached or the pack index differs from the last
            /// lookup; an id with no record is retried each call, and the cache stays in whichever
            /// struct copy the call is made on.
            /// </summary>
            public ShopRecord GetData()
            {
                var packIndex = Api.GetDsPackIndex();
                if (m_ds == null || m_dsPackIndex != packIndex)
                {
                    m_dsPackIndex = packIndex;
                    m_ds = ShopSheet.Find(m_id);
                }
                return m_ds;
            }
        }

		//--------------------------------------------------------------
        // データスプレッドシート用データクラス
        //--------------------------------------------------------------
        [System.Serializable]
        public class ShopRecord
        {
            /// <summary>
            /// Without SerializeField Unity does not save this field; init fills it during
            /// Register.
            /// </summary>
            private int _ref;
            [SerializeField]
            private string _key;
            [SerializeField]
            private string _label;
            [SerializeField]
            private int _firstValue;
            [SerializeField]
            private int _secondValue;
            [SerializeField]
            private int _thirdValue;
            [SerializeField]
            private int _fourthValue;
            [SerializeField]
            private string _firstText;
            [SerializeField]
            private string _secondText;
            [SerializeField]
            private string _thirdText;
            [SerializeField]
            private string _fourthText;
            /// <summary>
            /// The fifth to seventh ints are declared after the four strings and are serialized
            /// under their own names like the other fields.
            /// </summary>
            [SerializeField]
            private int _fifthValue;
            [SerializeField]
            private int _sixthValue;
            [SerializeField]
            private int _seventhValue;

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
            public int GetFirstValue()
            {
                return this._firstValue;
            }
            public int GetSecondValue()
            {
                return this._secondValue;
            }
            public int GetThirdValue()
            {
                return this._thirdValue;
            }
            public int GetFourthValue()
            {
                return this._fourthValue;
            }
            public string GetFirstText()
            {
                return this._firstText;
            }
            public string GetSecondText()
            {
                return this._secondText;
            }
            public string GetThirdText()
            {
                return this._thirdText;
            }
            public string GetFourthText()
            {
                return this._fourthText;
            }
            public int GetFifthValue()
            {
                return this._fifthValue;
            }
            public int GetSixthValue()
            {
                return this._sixthValue;
            }
            public int GetSeventhValue()
            {
                return this._seventhValue;
            }
        }
    }
}
