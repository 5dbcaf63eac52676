/*
 * Loads a sheet of records through Unity serialization and lets them be found by string id across
 * every registered instance of the sheet. Register indexes dataLines into a dictionary on the
 * instance and adds the instance to a static list shared by all instances. A reference counter
 * means an instance registered several times needs as many Unregister calls before it leaves that
 * list. The static Find, GetRecordNum and GetRecords walk that list in registration order, so they
 * only see sheets that are currently registered. SheetRecordRef stores an id and caches the record
 * Find returns for it.
 */
using UnityEngine;

namespace Ixrelin.DataSheet
{
    [System.Serializable]
    public class RecordSheetOne2 : DatasheetBase
    {
        public Ixrelin.DataSheet.RecordSheetOne2.SheetRecord[] dataLines;
        /// <summary>
        /// Handle that stores only an id and resolves the record lazily through the static Find.
        /// GetData writes its cache into the struct's own fields, so it must be called on a stored
        /// variable. Called on a copy, such as one read from a readonly field, it updates only the
        /// copy, and each call repeats the search.
        /// </summary>
        public struct SheetRecordRef
        {
            private string m_id;

            private int m_dsPackIndex;

            private Ixrelin.DataSheet.RecordSheetOne2.SheetRecord m_ds;

            public SheetRecordRef(string id)
            {
                this.m_id = id;
                // Together with the null m_ds, this makes the first GetData call perform the
                // search.
                this.m_dsPackIndex = -1;
                this.m_ds = null;
            }
            public Ixrelin.DataSheet.RecordSheetOne2.SheetRecord GetData()
            {
                // Searches again when nothing is cached or when Api.GetDsPackIndex returns a value
                // other than the one stored at the last search. A missing id leaves m_ds null, so
                // it is searched for again on every call rather than remembered.
                if (m_ds == null || m_dsPackIndex != Api.GetDsPackIndex())
                {
                    m_dsPackIndex = Api.GetDsPackIndex();
                    m_ds = Ixrelin.DataSheet.RecordSheetOne2.Find(m_id);
                }
                return m_ds;
            }
        }

        /// <summary>
        /// One row of the sheet, filled by Unity from the private SerializeField members. The value
        /// GetId returns is the key Register files the row under.
        /// </summary>
        [System.Serializable]
        public class SheetRecord
        {
            private int _hashCode;
            [SerializeField]
            private string m7245c6269ea32cfc6de02a163aeeb1d4;
            [SerializeField]
            private int m0455c8ac936781fae25d05100a74d8ad;
            [SerializeField]
            private int mdbdf718e497ee9cd9815f2c99d62fddf;
            [SerializeField]
            private string ma633213295c4782cdb0781f07b28ae7b;
            [SerializeField]
            private int m0cc065516e5e6032c094fe740ceea295;
            [SerializeField]
            private int m55d166006f4ea0654460e1170f3c892a;
            [SerializeField]
            private string mb36d183076795c26ef0bdd23e0a13a74;
            [SerializeField]
            private string m50280244e46dade9e31c406b7942954d;
            [SerializeField]
            private string m73cdc4d2f64091b104d0dea713d2cbfe;
            [SerializeField]
            private string md9c3bc22b7b484701ca384d9e4f15439;
            [SerializeField]
            private string m4305e50b8fbb72b6a34566d8af23e398;
            [SerializeField]
            private string m16286773229f638cde679ace8bdb1e9f;
            [SerializeField]
            private string m6202279993c034cc7827616e061935d1;
            [SerializeField]
            private string m8bdaf9bb78a32eb423900a5b8d09e008;
            [SerializeField]
            private int m9f6218cb81d042e3c9339e2abefc13cc;
            [SerializeField]
            private string md90af18db8e19831f65ca493a4ec7015;

            #region INIT
            public void init()
            {
                this._hashCode = GetHashCode();
            }
            #endregion

            #region Getter

            public string GetId()
            {
                return m7245c6269ea32cfc6de02a163aeeb1d4;
            }

            /// <summary>
            /// Changing the id after Register does not re-key the owning sheet's dictionary. find
            /// and Find keep matching the old id until Register runs again.
            /// </summary>
            public void SetId(string id)
            {
                this.m7245c6269ea32cfc6de02a163aeeb1d4 = id;
            }
            
            public int GetIntValue1()
            {
                return m0455c8ac936781fae25d05100a74d8ad;
            }
            public int GetIntValue2()
            {
                return mdbdf718e497ee9cd9815f2c99d62fddf;
            }
            public string GetTextValue1()
            {
                return ma633213295c4782cdb0781f07b28ae7b;
            }
            public int GetIntValue3()
            {
                return m0cc065516e5e6032c094fe740ceea295;
            }
            public int GetIntValue4()
            {
                return m55d166006f4ea0654460e1170f3c892a;
            }
            public string GetTextValue2()
            {
                return mb36d183076795c26ef0bdd23e0a13a74;
            }
            public string GetTextValue3()
            {
                return m50280244e46dade9e31c406b7942954d;
            }
            public string GetTextValue4()
            {
                return m73cdc4d2f64091b104d0dea713d2cbfe;
            }
            public string GetTextValue5()
            {
                return md9c3bc22b7b484701ca384d9e4f15439;
            }
            public string GetTextValue6()
            {
                return m4305e50b8fbb72b6a34566d8af23e398;
            }
            public string GetTextValue7()
            {
                return m16286773229f638cde679ace8bdb1e9f;
            }
            public string GetTextValue8()
            {
                return m6202279993c034cc7827616e061935d1;
            }
            public string GetTextValue9()
            {
                return m8bdaf9bb78a32eb423900a5b8d09e008;
            }
            public int GetIntValue5()
            {
                return m9f6218cb81d042e3c9339e2abefc13cc;
            }
            public string GetTextValue10()
            {
                return md90af18db8e19831f65ca493a4ec7015;
            }
            #endregion
            // ガチャ: its texts, banner and link, and its price, draw count and tickets.
            public int GetSpecialSymbol() { return GetIntValue1(); }
            public int GetMaseki() { return GetIntValue2(); }
            public int GetFriendTicket() { return GetIntValue3(); }
            public int GetCount() { return GetIntValue4(); }
            public string GetName() { return GetTextValue1(); }
            public string GetDesc() { return GetTextValue2(); }
            public string GetButton01() { return GetTextValue3(); }
            public string GetSpecialSymbolLabel() { return GetTextValue4(); }
            public string GetBannerIcon() { return GetTextValue5(); }
            public string GetDescUnique() { return GetTextValue6(); }
            public string GetRequireItem() { return GetTextValue7(); }
            public string GetBodyText() { return GetTextValue8(); }
            public string GetButtonOk() { return GetTextValue9(); }
            public string GetUrl() { return GetTextValue10(); }
        }
        private int _refCounter;
        /// <summary>
        /// Index from record id to record for this instance. Register rebuilds it, and it is
        /// emptied when the last Unregister removes the instance.
        /// </summary>
        private System.Collections.Generic.Dictionary<string, Ixrelin.DataSheet.RecordSheetOne2.SheetRecord> _recordDic = new System.Collections.Generic.Dictionary<string, Ixrelin.DataSheet.RecordSheetOne2.SheetRecord>();
        
        /// <summary>
        /// DataSheetファイル内で検索するためのメソッド
        /// </summary>
        public Ixrelin.DataSheet.RecordSheetOne2.SheetRecord find(string id)
        {
            // TryGetValue leaves ret null when the id is absent. A null id throws
            // ArgumentNullException here, which the static Find avoids by rejecting null and empty
            // ids first.
            _recordDic.TryGetValue(id, out var ret);
            return ret;
        }

        /// <summary>
        /// DataSheetファイルが持つレコード数を返す
        /// </summary>
        public int getRecordNum()
        {
            return _recordDic.Count;
        }

        /// <summary>
        /// SheetListに各種マネージャから読みだしたデータシートが登録されます。
        /// </summary>
        public override void Register()
        {
            // The index is rebuilt on every Register, including a repeat registration of an
            // instance already listed, so after a successful call it matches dataLines.
            _recordDic.Clear();
            for( var i = 0; i < dataLines.Length;++i )
            {
                dataLines[i].init();
                // Add throws ArgumentException when two lines share an id, and
                // ArgumentNullException for a null id. The exception ends Register before the list
                // and counter are touched and leaves the dictionary partly filled.
                _recordDic.Add(dataLines[i].GetId(),dataLines[i]);
            }

            // The counter tracks outstanding Register calls. Registering twice sets it to 1 and
            // then 2, and the instance leaves s_SheetList only on the second Unregister.
            if (!s_SheetList.Contains(this))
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
        /// SheetListから指定したデータシートを解除します。
        /// </summary>
        public override void Unregister()
        {
            // An instance that was never registered, or was already removed, is ignored, so extra
            // Unregister calls leave the counter at 0.
            if (s_SheetList.Contains(this))
            {
                if (_refCounter > 1)
                {
                    // 他のマネージャーに参照されている場合にはカウンタを減らすだけ
                    --_refCounter;
                }
                else
                {
                    // 誰からも参照されていない場合にはデータシートリストから削除する
                    s_SheetList.Remove(this);
                    // Clearing the index as well means a direct find on this instance returns null
                    // after removal.
                    _recordDic.Clear();
                    _refCounter = 0;
                }
            }
        }
        /// <summary>
        /// Static registry shared by every RecordSheetOne2 instance. Its order is registration
        /// order, which decides which sheet answers a lookup.
        /// </summary>
        private static System.Collections.Generic.List<Ixrelin.DataSheet.RecordSheetOne2> s_SheetList = new System.Collections.Generic.List<Ixrelin.DataSheet.RecordSheetOne2>();

        /// <summary>
        /// レコードの中からＩＤを検索して一致するレコードの参照を返す
        /// </summary>
        public static Ixrelin.DataSheet.RecordSheetOne2.SheetRecord Find(string id)
        {
            // Null or empty ids return null without searching any sheet.
            if (string.IsNullOrEmpty(id))
            {
                return null;
            }
            // Sheets are tried in registration order and the first hit is returned. When two
            // registered sheets hold the same id, the one registered earlier shadows the other.
            for( var i = 0; i < s_SheetList.Count; ++i )
            {
                var result = s_SheetList[i].find(id);

                if (result != null)
                {
                    return result;
                }
            }
            return null;
        }
        
        /// <summary>
        /// リストに保存したレコードの総数を返す
        /// </summary>
        /// <returns>レコードの総数</returns>
        public static int GetRecordNum()
        {
            // Sums the per-sheet counts, so an id present in two sheets is counted twice. Sheets
            // of 3 and 2 records sharing one id give 5, though Find can reach only 4 distinct ids.
            var result = 0;
            for( var i = 0; i < s_SheetList.Count; ++i )
            {
                result += s_SheetList[i].getRecordNum();
            }
            return result;
        }
        /// <summary>
        /// レコード一覧を返す
        /// </summary>
        /// <returns>レコード一覧</returns>
        public static System.Collections.Generic.IEnumerable<Ixrelin.DataSheet.RecordSheetOne2.SheetRecord> GetRecords()
        {
            // The iterator is deferred: nothing runs until the result is enumerated, and it reads
            // s_SheetList as it stands then. Calling Register on a non-empty sheet while its
            // dictionary is being walked changes that dictionary, and the next step throws
            // InvalidOperationException.
            for( var i = 0; i < s_SheetList.Count; ++i )
            {
                foreach (var line in s_SheetList[i]._recordDic)
                {
                    yield return line.Value;
                }
            }
        }
    }
}
