/*
 * Holds a serialized array of records and builds an id-to-record dictionary for each sheet
 * instance. Static lookups then search every sheet in a shared static list. Register must run
 * before either the instance find or the static Find can see a sheet's records: it calls init on
 * each record, fills the dictionary, and either adds the sheet to the list or raises its reference
 * count. Unregister undoes this only when the last reference goes, by clearing the dictionary and
 * removing the sheet. RecordRef caches one looked-up record and repeats the static Find whenever
 * the value from Api.GetDsPackIndex changes.
 */
namespace Ixrelin.DataSheet
{
    using System;
    using System.Collections.Generic;
    using UnityEngine;

    // データシートクラス
    [Serializable]
    public class SheetData : DatasheetBase
    {
        // データ格納配列
        public Record[] dataLines;

        // 参照カウンタ
        private int _refCounter;

        // レコードハッシュ（検索用）
        private Dictionary<string, Record> _recordDic = new Dictionary<string, Record>();

        // レコードデータクラス
        [System.Serializable]
        public class Record
        {
            // レコードハッシュ
            private int _recordHash;

            // ユニークID
            [SerializeField]
            private string id;

            // ユニットテーブルID
            [SerializeField]
            private string unitTableId;
            /// <summary>
            /// Not serialized; init fills it from unitTableId, so it reads 0 until init has run.
            /// </summary>
            private long unitTableId_rt;

            // 能力値式
            [SerializeField]
            private string power;
            /// <summary>
            /// Not serialized; init fills it from power, and it stays 0 until then.
            /// </summary>
            private long power_rt;

            // 成長度(最終設置フロア差で決まる)
            [SerializeField]
            private int growrateNoMax;

            // 成長度(最終設置フロア差で決まる)
            [SerializeField]
            private int growrateNoMin;

            // 成長度(プレイ時間で決まる)
            [SerializeField]
            private int growrate1;

            // 成長度(プレイ時間で決まる)
            [SerializeField]
            private int growrate2;

            // 成長度(プレイ時間で決まる)
            [SerializeField]
            private int growrate3;

            // 成長度(プレイ時間で決まる)
            [SerializeField]
            private int growrate4;

            // 成長度(プレイ時間で決まる)
            [SerializeField]
            private int growrate5;

            // 成長度(プレイ時間で決まる)
            [SerializeField]
            private int growrate6;

            // 成長度(プレイ時間で決まる)
            [SerializeField]
            private int growrate7;

            // 成長度(プレイ時間で決まる)
            [SerializeField]
            private int growrate8;

            // 成長度(プレイ時間で決まる)
            [SerializeField]
            private int growrate9;

            // 成長度(プレイ時間で決まる)
            [SerializeField]
            private int growrate10;

            // 成長度(プレイ時間で決まる)
            [SerializeField]
            private int growrate11;

            // 成長度(プレイ時間で決まる)
            [SerializeField]
            private int growrate12;

            // 成長度(プレイ時間で決まる)
            [SerializeField]
            private int growrate13;

            // 成長度(プレイ時間で決まる)
            [SerializeField]
            private int growrate14;

            // 成長度(プレイ時間で決まる)
            [SerializeField]
            private int growrate15;

            // 成長度(プレイ時間で決まる)
            [SerializeField]
            private int growrate16;

            // 成長度(プレイ時間で決まる)
            [SerializeField]
            private int growrate17;

            // 成長度(プレイ時間で決まる)
            [SerializeField]
            private int growrate18;

            // 成長度(プレイ時間で決まる)
            [SerializeField]
            private int growrate19;

            // 成長度(プレイ時間で決まる)
            [SerializeField]
            private int growrate20;

            // 成長度(プレイ時間で決まる)
            [SerializeField]
            private int growrate21;

            // 成長度(プレイ時間で決まる)
            [SerializeField]
            private int growrate22;

            // 成長度(プレイ時間で決まる)
            [SerializeField]
            private int growrate23;

            // 成長度(プレイ時間で決まる)
            [SerializeField]
            private int growrate24;

            // 成長度(プレイ時間で決まる)
            [SerializeField]
            private int growrate25;

            // 成長度(プレイ時間で決まる)
            [SerializeField]
            private int growrate26;

            // 成長度(プレイ時間で決まる)
            [SerializeField]
            private int growrate27;

            // 成長度(プレイ時間で決まる)
            [SerializeField]
            private int growrate28;

            // 成長度(プレイ時間で決まる)
            [SerializeField]
            private int growrate29;

            // 成長度(プレイ時間で決まる)
            [SerializeField]
            private int growrate30;

            // 成長度(プレイ時間で決まる)
            [SerializeField]
            private int growrate31;

            // 成長度(プレイ時間で決まる)
            [SerializeField]
            private int growrate32;

            // 成長度(プレイ時間で決まる)
            [SerializeField]
            private int growrate33;

            // 成長度(プレイ時間で決まる)
            [SerializeField]
            private int growrate34;

            // 成長度(プレイ時間で決まる)
            [SerializeField]
            private int growrate35;

            // 成長度(プレイ時間で決まる)
            [SerializeField]
            private int growrate36;

            // 成長度(プレイ時間で決まる)
            [SerializeField]
            private int growrate37;

            // 成長度(プレイ時間で決まる)
            [SerializeField]
            private int growrate38;

            // 成長度(プレイ時間で決まる)
            [SerializeField]
            private int growrate39;

            // 成長度(プレイ時間で決まる)
            [SerializeField]
            private int growrate40;

            // 成長度(プレイ時間で決まる)
            [SerializeField]
            private int growrate41;

            // 成長度(プレイ時間で決まる)
            [SerializeField]
            private int growrate42;

            // 成長度(プレイ時間で決まる)
            [SerializeField]
            private int growrate43;

            // 成長度(プレイ時間で決まる)
            [SerializeField]
            private int growrate44;

            // 成長度(プレイ時間で決まる)
            [SerializeField]
            private int growrate45;

            // 成長度(プレイ時間で決まる)
            [SerializeField]
            private int growrate46;

            // 成長度(プレイ時間で決まる)
            [SerializeField]
            private int growrate47;

            // 成長度(プレイ時間で決まる)
            [SerializeField]
            private int growrate48;

            // 成長度(プレイ時間で決まる)
            [SerializeField]
            private int growrate49;

            // 成長度(プレイ時間で決まる)
            [SerializeField]
            private int growrate50;

            // 成長度(プレイ時間で決まる)
            [SerializeField]
            private int growrate51;

            // 成長度(プレイ時間で決まる)
            [SerializeField]
            private int growrate52;

            // 成長度(プレイ時間で決まる)
            [SerializeField]
            private int growrate53;

            // 成長度(プレイ時間で決まる)
            [SerializeField]
            private int growrate54;

            // 成長度(プレイ時間で決まる)
            [SerializeField]
            private int growrate55;

            /// <summary>
            /// Register calls this for every record each time it runs, so changes to the serialized
            /// strings reach the parsed fields only at the next Register.
            /// </summary>
            public void init()
            {
                _recordHash = GetHashCode();
                // TryParse's result is ignored. Null, empty, non-numeric or out-of-range text
                // leaves 0, so "42" gives 42 but "4.2" or "abc" gives 0 with no error.
                long.TryParse(unitTableId, out unitTableId_rt);
                // Parsed the same way: "-5" gives -5, and a cell too large for a long gives 0.
                long.TryParse(power, out power_rt);
            }

            // ユニークID
            public string GetId()
            {
                return id;
            }

            // ユニークID
            public void SetId(string id)
            {
                this.id = id;
            }

            // ユニットテーブルID
            public long GetStartTicks()
            {
                // Returns the value parsed from unitTableId by init, not the string itself.
                return unitTableId_rt;
            }

            // 能力値式
            public long GetEndTicks()
            {
                // Returns the value parsed from power by init, not the string itself.
                return power_rt;
            }

            // 成長度(最終設置フロア差で決まる)
            public int GetColumn01()
            {
                // Returns growrateNoMax and GetColumn02 returns growrateNoMin, so the column
                // numbers are not the field suffixes.
                return growrateNoMax;
            }

            // 成長度(最終設置フロア差で決まる)
            public int GetColumn02()
            {
                return growrateNoMin;
            }

            // 成長度(プレイ時間で決まる)
            public int GetColumn03()
            {
                // From here the column number runs two ahead of the field suffix: GetColumn03
                // returns growrate1, GetColumn10 returns growrate8.
                return growrate1;
            }

            // 成長度(プレイ時間で決まる)
            public int GetColumn04()
            {
                return growrate2;
            }

            // 成長度(プレイ時間で決まる)
            public int GetColumn05()
            {
                return growrate3;
            }

            // 成長度(プレイ時間で決まる)
            public int GetColumn06()
            {
                return growrate4;
            }

            // 成長度(プレイ時間で決まる)
            public int GetColumn07()
            {
                return growrate5;
            }

            // 成長度(プレイ時間で決まる)
            public int GetColumn08()
            {
                return growrate6;
            }

            // 成長度(プレイ時間で決まる)
            public int GetColumn09()
            {
                return growrate7;
            }

            // 成長度(プレイ時間で決まる)
            public int GetColumn10()
            {
                return growrate8;
            }

            // 成長度(プレイ時間で決まる)
            public int GetColumn11()
            {
                return growrate9;
            }

            // 成長度(プレイ時間で決まる)
            public int GetColumn12()
            {
                return growrate10;
            }

            // 成長度(プレイ時間で決まる)
            public int GetColumn13()
            {
                return growrate11;
            }

            // 成長度(プレイ時間で決まる)
            public int GetColumn14()
            {
                return growrate12;
            }

            // 成長度(プレイ時間で決まる)
            public int GetColumn15()
            {
                return growrate13;
            }

            // 成長度(プレイ時間で決まる)
            public int GetColumn16()
            {
                return growrate14;
            }

            // 成長度(プレイ時間で決まる)
            public int GetColumn17()
            {
                return growrate15;
            }

            // 成長度(プレイ時間で決まる)
            public int GetColumn18()
            {
                return growrate16;
            }

            // 成長度(プレイ時間で決まる)
            public int GetColumn19()
            {
                return growrate17;
            }

            // 成長度(プレイ時間で決まる)
            public int GetColumn20()
            {
                return growrate18;
            }

            // 成長度(プレイ時間で決まる)
            public int GetColumn21()
            {
                return growrate19;
            }

            // 成長度(プレイ時間で決まる)
            public int GetColumn22()
            {
                return growrate20;
            }

            // 成長度(プレイ時間で決まる)
            public int GetColumn23()
            {
                return growrate21;
            }

            // 成長度(プレイ時間で決まる)
            public int GetColumn24()
            {
                return growrate22;
            }

            // 成長度(プレイ時間で決まる)
            public int GetColumn25()
            {
                return growrate23;
            }

            // 成長度(プレイ時間で決まる)
            public int GetColumn26()
            {
                return growrate24;
            }

            // 成長度(プレイ時間で決まる)
            public int GetColumn27()
            {
                return growrate25;
            }

            // 成長度(プレイ時間で決まる)
            public int GetColumn28()
            {
                return growrate26;
            }

            // 成長度(プレイ時間で決まる)
            public int GetColumn29()
            {
                return growrate27;
            }

            // 成長度(プレイ時間で決まる)
            public int GetColumn30()
            {
                return growrate28;
            }

            // 成長度(プレイ時間で決まる)
            public int GetColumn31()
            {
                return growrate29;
            }

            // 成長度(プレイ時間で決まる)
            public int GetColumn32()
            {
                return growrate30;
            }

            // 成長度(プレイ時間で決まる)
            public int GetColumn33()
            {
                return growrate31;
            }

            // 成長度(プレイ時間で決まる)
            public int GetColumn34()
            {
                return growrate32;
            }

            // 成長度(プレイ時間で決まる)
            public int GetColumn35()
            {
                return growrate33;
            }

            // 成長度(プレイ時間で決まる)
            public int GetColumn36()
            {
                return growrate34;
            }

            // 成長度(プレイ時間で決まる)
            public int GetColumn37()
            {
                return growrate35;
            }

            // 成長度(プレイ時間で決まる)
            public int GetColumn38()
            {
                return growrate36;
            }

            // 成長度(プレイ時間で決まる)
            public int GetColumn39()
            {
                return growrate37;
            }

            // 成長度(プレイ時間で決まる)
            public int GetColumn40()
            {
                return growrate38;
            }

            // 成長度(プレイ時間で決まる)
            public int GetColumn41()
            {
                return growrate39;
            }

            // 成長度(プレイ時間で決まる)
            public int GetColumn42()
            {
                return growrate40;
            }

            // 成長度(プレイ時間で決まる)
            public int GetColumn43()
            {
                return growrate41;
            }

            // 成長度(プレイ時間で決まる)
            public int GetColumn44()
            {
                return growrate42;
            }

            // 成長度(プレイ時間で決まる)
            public int GetColumn45()
            {
                return growrate43;
            }

            // 成長度(プレイ時間で決まる)
            public int GetColumn46()
            {
                return growrate44;
            }

            // 成長度(プレイ時間で決まる)
            public int GetColumn47()
            {
                return growrate45;
            }

            // 成長度(プレイ時間で決まる)
            public int GetColumn48()
            {
                return growrate46;
            }

            // 成長度(プレイ時間で決まる)
            public int GetColumn49()
            {
                return growrate47;
            }

            // 成長度(プレイ時間で決まる)
            public int GetColumn50()
            {
                return growrate48;
            }

            // 成長度(プレイ時間で決まる)
            public int GetColumn51()
            {
                return growrate49;
            }

            // 成長度(プレイ時間で決まる)
            public int GetColumn52()
            {
                return growrate50;
            }

            // 成長度(プレイ時間で決まる)
            public int GetColumn53()
            {
                return growrate51;
            }

            // 成長度(プレイ時間で決まる)
            public int GetColumn54()
            {
                return growrate52;
            }

            // 成長度(プレイ時間で決まる)
            public int GetColumn55()
            {
                return growrate53;
            }

            // 成長度(プレイ時間で決まる)
            public int GetColumn56()
            {
                return growrate54;
            }

            // 成長度(プレイ時間で決まる)
            public int GetColumn57()
            {
                // The last accessor; 57 columns map onto growrateNoMax, growrateNoMin and
                // growrate1 to growrate55.
                return growrate55;
            }
        }

        // 検索
        public Record find(string id)
        {
            // Looks only in this sheet's dictionary, so it returns null before Register or after
            // the final Unregister even though dataLines still holds the records.
            Record value;
            // TryGetValue leaves null in value on a miss. A null id makes the dictionary throw
            // ArgumentNullException, so the static Find rejects null and empty ids before reaching
            // here.
            this._recordDic.TryGetValue(id, out value);
            return value;
        }

        // レコード数取得
        public int getRecordNum()
        {
            // Counts dictionary entries rather than dataLines, so the result is 0 while the sheet
            // is not registered.
            return _recordDic.Count;
        }

        // キャッシュ登録
        public override void Register()
        {
            // Clearing first lets a repeat Register rebuild the map from the current dataLines
            // instead of failing on keys left from the previous pass.
            _recordDic.Clear();

            // A null dataLines throws here. An empty array leaves the dictionary empty, but the
            // sheet is still added to the list below.
            for (int i = 0; i < dataLines.Length; ++i)
            {
                dataLines[i].init();
                // Dictionary.Add throws on a duplicate or null id. That leaves a partial
                // dictionary and skips the list and counter update below for this call.
                _recordDic.Add(dataLines[i].GetId(), dataLines[i]);
            }

            // The first Register adds the sheet with a count of 1, and each later one adds 1.
            // After three Registers it takes three Unregisters before the sheet leaves the list.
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

        // キャッシュ破棄
        public override void Unregister()
        {
            // A sheet not in the list is ignored, so extra Unregister calls cannot push the count
            // below zero.
            if (s_SheetList.Contains(this))
            {
                // With a count of 3, this call lowers it to 2 and the sheet stays searchable.
                if (_refCounter > 1)
                {
                    --_refCounter;
                }
                else
                {
                    // Removing the sheet from the list and clearing its map hides its records from
                    // the static Find, GetRecordNum and GetRecords. The next Register starts the
                    // count at 1 again.
                    s_SheetList.Remove(this);
                    _recordDic.Clear();
                    _refCounter = 0;
                }
            }
        }

        /// <summary>
        /// Each copy of this struct keeps its own cache, so a lookup done through a copy does not
        /// fill the original. A default instance has a null id, so GetData returns null.
        /// </summary>
        public struct RecordRef
        {
            string m_id;
            int m_dsPackIndex;
            Record m_ds;
            public RecordRef(string id)
            {
                m_id = id;
                // Starting at -1 with no record, together with the null check, forces a lookup on
                // the first GetData.
                m_dsPackIndex = -1;
                m_ds = null;
            }
            public Record GetData()
            {
                // A miss is never cached. While the id is not found, each call repeats the full
                // search over all registered sheets.
                if (m_ds == null || m_dsPackIndex != Api.GetDsPackIndex())
                {
                    // The index is stored before the search, so a later change in
                    // Api.GetDsPackIndex is what triggers the next refresh of a cached hit.
                    m_dsPackIndex = Api.GetDsPackIndex();
                    // Uses the static Find, so the record comes from the earliest registered sheet
                    // that holds the id.
                    m_ds = Find(m_id);
                }
                return m_ds;
            }
        }

        // システム用
        private static List<SheetData> s_SheetList = new List<SheetData>();

        /// 検索
        public static Record Find(string id)
        {
            // Null and empty ids return null without searching. This also keeps the instance find
            // from receiving a null key.
            if (string.IsNullOrEmpty(id))
                return null;
            // Sheets are searched in registration order. If two registered sheets share an id,
            // only the earlier sheet's record is ever returned.
            for (int i = 0; i < s_SheetList.Count; ++i)
            {
                // Each sheet's dictionary lookup is constant-time on average, so the cost grows
                // with the number of registered sheets.
                Record ret = s_SheetList[i].find(id);
                if (ret != null)
                    return ret;
            }
            return null;
        }

        /// データ数を返す
        public static int GetRecordNum()
        {
            // Sums the per-sheet counts. Ids repeated across sheets are counted once per sheet, so
            // the total can exceed the number of records Find can reach.
            int num = 0;
            for (int i = 0; i < s_SheetList.Count; ++i)
            {
                // Unregistered sheets are not in the list and add nothing; a registered but empty
                // sheet adds 0.
                num += s_SheetList[i].getRecordNum();
            }
            return num;
        }

        /// 全データ取得用イテレータ
        public static IEnumerable<Record> GetRecords()
        {
            // The iterator is deferred: the list is read only while the caller enumerates. Sheets
            // registered or removed before enumeration reaches them change what is yielded.
            for (int i = 0; i < s_SheetList.Count; ++i)
            {
                // Registering or unregistering the sheet being walked changes its dictionary and
                // makes this foreach throw InvalidOperationException. Yield order within a sheet
                // follows the dictionary, not dataLines.
                foreach (var kvp in s_SheetList[i]._recordDic)
                {
                    // Records with the same id in different sheets are each yielded, unlike Find,
                    // which returns only the first.
                    yield return kvp.Value;
                }
            }
        }
    }
}
