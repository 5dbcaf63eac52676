/*
 * Keeps a static list of registered sheets and answers key lookups across all of them. Register
 * indexes a sheet's records and either lists the sheet or raises its count. Unregister lowers the
 * count and delists the sheet only once the count is at 1 or less. The static queries walk the
 * list in registration order, and AlphaRecordRef caches one Find result until Api.GetDsPackIndex
 * returns a different value.
 */
using Ixrelin.DataSheet;
using System.Collections.Generic;

namespace Ixrelin.DataSheet
{
    public partial class AlphaSheet
    {
        private static List<AlphaSheet> s_SheetList = new List<AlphaSheet>();
        /// <summary>
        /// Yields null when the key is absent; a null id would make TryGetValue throw, and the
        /// static Find screens it out first.
        /// </summary>
        public AlphaSheet.AlphaRecord FindRecord(string id)
        {
            AlphaSheet.AlphaRecord result;
            this._recordDic.TryGetValue(id, out result);
            return result;
        }

        public int getRecordNum()
        {
            return this._recordDic.Count;
        }

        /// <summary>
        /// Example: two Register calls leave the count at 2. One Unregister brings it to 1 with the
        /// sheet still listed, and a second removes it and empties its dictionary. A duplicate key
        /// throws midway, leaving the dictionary partly filled and the count unchanged.
        /// </summary>
        public override void Register()
        {
            this._recordDic.Clear();
            for (int i = 0; i < this.dataLines.Length; i++)
            {
                this.dataLines[i].InitHash();
                this._recordDic.Add(this.dataLines[i].GetKey(), this.dataLines[i]);
            }
            if (!AlphaSheet.s_SheetList.Contains(this))
            {
                AlphaSheet.s_SheetList.Add(this);
                this._refCounter = 1;
                return;
            }
            this._refCounter++;
        }

        public override void Unregister()
        {
            if (AlphaSheet.s_SheetList.Contains(this))
            {
                if (this._refCounter > 1)
                {
                    this._refCounter--;
                    return;
                }
                AlphaSheet.s_SheetList.Remove(this);
                this._recordDic.Clear();
                this._refCounter = 0;
            }
        }

        /// <param name="id">ID</param>
        public static AlphaSheet.AlphaRecord Find(string id)
        {
            // The first sheet holding the key wins, so a key present in two sheets resolves to the
            // one registered first.
            if (string.IsNullOrEmpty(id))
            {
                return null;
            }
            for (int i = 0; i < AlphaSheet.s_SheetList.Count; i++)
            {
                AlphaSheet.AlphaRecord record = AlphaSheet.s_SheetList[i].FindRecord(id);
                if (record != null)
                {
                    return record;
                }
            }
            return null;
        }

        public static int GetRecordNum()
        {
            int num = 0;
            for (int i = 0; i < AlphaSheet.s_SheetList.Count; i++)
            {
                // Sums per sheet, so a key held by two sheets counts twice here although Find
                // returns only one of them.
                num += AlphaSheet.s_SheetList[i].getRecordNum();
            }
            return num;
        }

        public static IEnumerable<AlphaSheet.AlphaRecord> GetRecords()
        {
            for (int i = 0; i < AlphaSheet.s_SheetList.Count; i++)
            {
                Dictionary<string, AlphaSheet.AlphaRecord>.Enumerator enumerator = AlphaSheet.s_SheetList[i]._recordDic.GetEnumerator();
                while (enumerator.MoveNext())
                {
                    yield return enumerator.Current.Value;
                }
            }
            yield break;
        }

        public struct AlphaRecordRef
        {
            private string m_id;
            private int m_dsPackIndex;
            private AlphaSheet.AlphaRecord m_ds;

            public AlphaRecordRef(string id)
            {
                this.m_id = id;
                this.m_dsPackIndex = -1;
                this.m_ds = null;
            }

            public AlphaSheet.AlphaRecord GetData()
            {
                if(this.m_ds == null || this.m_dsPackIndex != Api.GetDsPackIndex())
                {
                    this.m_dsPackIndex = Api.GetDsPackIndex();
                    this.m_ds = AlphaSheet.Find(this.m_id);
                }
                return this.m_ds;
            }
        }
    }
}
