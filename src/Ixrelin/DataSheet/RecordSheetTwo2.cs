/*
 * Holds a sheet of records deserialized by Unity and resolves them by string id across all
 * registered instances of RecordSheetTwo2. Register fills a dictionary for the instance and joins
 * a static list under a reference count, and Unregister reverses it once the count runs out. The
 * static lookups read only the instances in that list, in registration order. SheetRecordTwoRef
 * caches a record found by id.
 */
using UnityEngine;
using Ixrelin;
using Ixrelin.DataSheet;

namespace Ixrelin.DataSheet
{
    [System.Serializable]
    public class RecordSheetTwo2 : DatasheetBase
    {
        public RecordSheetTwo2.SheetRecordTwo[] dataLines;
        /// <summary>
        /// Stores an id and caches the record Find returned for it. GetData assigns to the struct's
        /// own fields, so the cache survives only when the call is made on a stored variable, not
        /// on a copy.
        /// </summary>
        public struct SheetRecordTwoRef
        {
            private string m_id;

            private int m_dsPackIndex;

            private RecordSheetTwo2.SheetRecordTwo m_ds;

            public SheetRecordTwoRef(string id)
            {
                this.m_id = id;
                this.m_dsPackIndex = -1;
                this.m_ds = null;
            }
            public RecordSheetTwo2.SheetRecordTwo GetData()
            {
                // Searches when nothing is cached or when Api.GetDsPackIndex no longer returns the
                // stored value. A failed search caches null, so it is retried on the next call.
                if (m_ds == null || m_dsPackIndex != Api.GetDsPackIndex())
                {
                    m_dsPackIndex = Api.GetDsPackIndex();
                    m_ds = RecordSheetTwo2.Find(m_id);
                }
                return m_ds;
            }
        }

        /// <summary>
        /// One row of the sheet, filled by Unity from the private SerializeField members, and keyed
        /// by the value GetId returns.
        /// </summary>
        [System.Serializable]
        public class SheetRecordTwo
        {
            private int _hashCode;
            [SerializeField]
            private string mb71c726ff105ab65ed486370526c2fd0;
            [SerializeField]
            private int m625154967b4717643e9ea459d46c8770;
            [SerializeField]
            private int md8df989242ff2308654cfafbca88350a;
            [SerializeField]
            private int m384941de7eea26e5dcfd587753fd2683;
            [SerializeField]
            private string m002fbf547d45da3938fc51b68bc2c805;
            [SerializeField]
            private string mb5dbee10b70ed1f21028b8a2fa36e450;
            [SerializeField]
            private int mbc2aad20df6f20c3439ef3268029f461;
            [SerializeField]
            private string m7074f7fd8cfbf698c6622607cc14b02e;

            #region INIT
            public void init()
            {
                this._hashCode = GetHashCode();
            }
            #endregion

            #region Getter

            public string GetId()
            {
                return mb71c726ff105ab65ed486370526c2fd0;
            }

            /// <summary>
            /// A new id does not move the row within the sheet's dictionary; lookups use the old id
            /// until the next Register.
            /// </summary>
            public void SetId(string id)
            {
                this.mb71c726ff105ab65ed486370526c2fd0 = id;
            }
            
            public int GetIntValue1()
            {
                return m625154967b4717643e9ea459d46c8770;
            }
            public int GetIntValue2()
            {
                return md8df989242ff2308654cfafbca88350a;
            }
            public int GetIntValue3()
            {
                return m384941de7eea26e5dcfd587753fd2683;
            }
            public string GetTextValue1()
            {
                return m002fbf547d45da3938fc51b68bc2c805;
            }
            public string GetTextValue2()
            {
                return mb5dbee10b70ed1f21028b8a2fa36e450;
            }
            public int GetIntValue4()
            {
                return mbc2aad20df6f20c3439ef3268029f461;
            }
            public string GetTextValue3()
            {
                return m7074f7fd8cfbf698c6622607cc14b02e;
            }
            #endregion
            // スタンプ: its server index and sort order, its image and text, and its sound effect with
            // the voice flag of the sound.
            public int GetServerUniqueIndex() { return GetIntValue1(); }
            public int GetSortNo() { return GetIntValue2(); }
            /// <summary>
            /// GetImage and GetImageName read the same field, as do GetText and GetLabel, and
            /// GetSound and GetSoundEffectPath, so each pair always returns the same value.
            /// </summary>
            public string GetImage() { return GetTextValue1(); }
            public string GetImageName() { return GetTextValue1(); }
            public string GetText() { return GetTextValue2(); }
            public string GetLabel() { return GetTextValue2(); }
            public int GetSoundEffectId() { return GetIntValue4(); }
            public string GetSound() { return GetTextValue3(); }
            public string GetSoundEffectPath() { return GetTextValue3(); }
        }
        private int _refCounter;
        /// <summary>
        /// Id-to-record index for this instance, rebuilt by Register and cleared when the instance
        /// is removed from s_SheetList.
        /// </summary>
        private System.Collections.Generic.Dictionary<string, RecordSheetTwo2.SheetRecordTwo> _recordDic = new System.Collections.Generic.Dictionary<string, RecordSheetTwo2.SheetRecordTwo>();
        
        /// <summary>
        /// DataSheetファイル内で検索するためのメソッド
        /// </summary>
        public RecordSheetTwo2.SheetRecordTwo find(string id)
        {
            // Returns null for an unknown id. A null id throws ArgumentNullException, which the
            // static Find rules out beforehand.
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
            _recordDic.Clear();
            for( var i = 0; i < dataLines.Length;++i )
            {
                dataLines[i].init();
                // Two lines with the same id make Add throw ArgumentException, which ends Register
                // before the instance is listed or counted.
                _recordDic.Add(dataLines[i].GetId(),dataLines[i]);
            }

            // The first Register lists the instance with a count of 1, and each later one adds 1.
            // Two registrations therefore need two Unregister calls.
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
            // Unregister on an instance that is not listed does nothing. Otherwise it lowers the
            // count, or removes and clears the instance at the last reference.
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
                    _recordDic.Clear();
                    _refCounter = 0;
                }
            }
        }
        /// <summary>
        /// Registry for RecordSheetTwo2 only, separate from any other sheet class's list. Its order
        /// is the order of first registration.
        /// </summary>
        private static System.Collections.Generic.List<RecordSheetTwo2> s_SheetList = new System.Collections.Generic.List<RecordSheetTwo2>();

        /// <summary>
        /// レコードの中からＩＤを検索して一致するレコードの参照を返す
        /// </summary>
        public static RecordSheetTwo2.SheetRecordTwo Find(string id)
        {
            if (string.IsNullOrEmpty(id))
            {
                return null;
            }
            // The first sheet in registration order that holds the id wins, so a duplicate id in a
            // later sheet is never returned.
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
            // Adds each listed sheet's record count. Ids shared by two sheets are counted once per
            // sheet.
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
        public static System.Collections.Generic.IEnumerable<RecordSheetTwo2.SheetRecordTwo> GetRecords()
        {
            // Deferred iteration over the sheets listed at enumeration time. Re-registering a
            // non-empty sheet mid-walk changes its dictionary, and the walk then throws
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
