/*
 * Holds item rows serialized by Unity, which the static Find, GetRecordNum and GetRecords can see
 * only after Register has indexed them by key and added the sheet to a list shared by all
 * ItemSheet11 instances. Register and Unregister keep a per-sheet count, and the sheet leaves the
 * list, with its index emptied, only when that count falls from one. ItemRecordRef caches one Find
 * result until Api.GetDsPackIndex returns a new value.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Ixrelin.DataSheet
{
    [System.Serializable]
    public class ItemSheet11 : DatasheetBase
    {
        public ItemRecord[] dataLines;

        public ItemRecord FindRecordById(string id)
        {
            ItemRecord ret;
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
        private Dictionary<string, ItemRecord> _recordDic
            = new Dictionary<string, ItemRecord>();

        //--------------------------------------------------------------
        // ランタイムデータ初期化
        //--------------------------------------------------------------
        public override void Register()
        {
            // Clearing first lets Register run again on a listed sheet, rebuilding the index from
            // dataLines without duplicate-key failures from the previous pass.
            _recordDic.Clear();
            for (var i = 0; i < dataLines.Length; ++i)
            {
                dataLines[i].init();
                // Add throws on a null or repeated key, which aborts Register before the sheet is
                // listed or counted.
                _recordDic.Add(dataLines[i].GetKey(), dataLines[i]);
            }
            if (!s_SheetList.Contains(this))
            {
                s_SheetList.Add(this);
                _refCounter = 1;
            }
            else
            {
                // A listed sheet is never added twice: a third Register makes the count 3, and
                // three Unregister calls are then needed to remove it.
                _refCounter++;
            }
        }

        public override void Unregister()
        {
            // Ignored for a sheet that is not in the list.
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


        //--------------------------------------------------------------
        // シート管理メソッド
        //--------------------------------------------------------------
        static private List<ItemSheet11> s_SheetList = new List<ItemSheet11>();

        //--------------------------------------------------------------
        // レコード検索
        //--------------------------------------------------------------
        static public ItemRecord Find(string id)
        {
            // A null id would make TryGetValue throw, so null and empty ids return null without
            // searching.
            if (string.IsNullOrEmpty(id))
            {
                return null;
            }
            // The first match in registration order wins when several sheets hold the same key.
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
        static public IEnumerable<ItemRecord> GetRecords()
        {
            // Yields lazily; Register or a final Unregister on a sheet while it is being
            // enumerated clears its dictionary and makes the enumerator throw.
            for (var i = 0; i < s_SheetList.Count; ++i)
            {
                foreach (var v in s_SheetList[i]._recordDic)
                {
                    yield return v.Value;
                }
            }
        }

		//--------------------------------------------------------------
        // データ参照クラス
        //--------------------------------------------------------------
        public struct ItemRecordRef
        {
            private string m_id;
            private int m_dsPackIndex;
            private ItemRecord m_ds;
            public ItemRecordRef(string id)
            {
                m_id = id;
                m_dsPackIndex = -1;
                m_ds = null;
            }
            public ItemRecord GetData()
            {
                var packIndex = Api.GetDsPackIndex();
                // A missing id leaves m_ds null and is retried on every call; as this is a struct,
                // the cache stays in the copy the call is made on.
                if (m_ds == null || m_dsPackIndex != packIndex)
                {
                    m_dsPackIndex = packIndex;
                    m_ds = ItemSheet11.Find(m_id);
                }
                return m_ds;
            }
        }

		//--------------------------------------------------------------
        // データスプレッドシート用データクラス
        //--------------------------------------------------------------
        [System.Serializable]
        public class ItemRecord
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
            private string _tag;

            public void init()
            {
                _ref = GetHashCode();
            }

            public string GetKey()
            {
                return this._key;
            }
            /// <summary>
            /// The index key is read at Register time, so a later SetKey leaves the record findable
            /// only under its old key.
            /// </summary>
            public void SetKey(string id)
            {
                _key = id;
            }
            public string GetLabel()
            {
                return this._label;
            }
            public string GetTag()
            {
                return this._tag;
            }
        }
    }
}
