/*
 * Resolves GammaRecord keys against every registered GammaSheet. Each sheet indexes its dataLines
 * into a dictionary on Register and joins a static list. Registrations are counted, so repeated
 * Register calls need as many Unregister calls before the sheet leaves. GammaRecordRef stores an
 * id and re-resolves it when Api.GetDsPackIndex changes.
 */
using Ixrelin.DataSheet;
using System.Collections.Generic;

namespace Ixrelin.DataSheet
{
    public partial class GammaSheet
    {
        private static List<GammaSheet> s_SheetList = new List<GammaSheet>();
        /// <summary>
        /// Looks only in this sheet's dictionary; a miss returns null and a null id throws
        /// ArgumentNullException.
        /// </summary>
        public GammaSheet.GammaRecord FindRecord(string id)
        {
            GammaSheet.GammaRecord result;
            this._recordDic.TryGetValue(id, out result);
            return result;
        }

        public int getRecordNum()
        {
            return this._recordDic.Count;
        }

        public override void Register()
        {
            // Clearing first lets a repeated call start from dataLines alone; adding on top of old
            // entries would throw at the first reused key.
            this._recordDic.Clear();
            for (int i = 0; i < this.dataLines.Length; i++)
            {
                this.dataLines[i].InitHash();
                this._recordDic.Add(this.dataLines[i].GetKey(), this.dataLines[i]);
            }
            if (!GammaSheet.s_SheetList.Contains(this))
            {
                GammaSheet.s_SheetList.Add(this);
                this._refCounter = 1;
                return;
            }
            this._refCounter++;
        }

        public override void Unregister()
        {
            // With a count of 3, two calls only decrement; the third finds the count at 1, delists
            // the sheet and resets the count to 0.
            if (GammaSheet.s_SheetList.Contains(this))
            {
                if (this._refCounter > 1)
                {
                    this._refCounter--;
                    return;
                }
                GammaSheet.s_SheetList.Remove(this);
                this._recordDic.Clear();
                this._refCounter = 0;
            }
        }

        /// <param name="id">ID</param>
        public static GammaSheet.GammaRecord Find(string id)
        {
            // Empty ids are treated like null and return null without touching any sheet.
            if (string.IsNullOrEmpty(id))
            {
                return null;
            }
            for (int i = 0; i < GammaSheet.s_SheetList.Count; i++)
            {
                GammaSheet.GammaRecord record = GammaSheet.s_SheetList[i].FindRecord(id);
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
            for (int i = 0; i < GammaSheet.s_SheetList.Count; i++)
            {
                num += GammaSheet.s_SheetList[i].getRecordNum();
            }
            return num;
        }

        public static IEnumerable<GammaSheet.GammaRecord> GetRecords()
        {
            for (int i = 0; i < GammaSheet.s_SheetList.Count; i++)
            {
                // Each dictionary's enumeration order is unspecified, so records within one sheet
                // come in no guaranteed order.
                Dictionary<string, GammaSheet.GammaRecord>.Enumerator enumerator = GammaSheet.s_SheetList[i]._recordDic.GetEnumerator();
                while (enumerator.MoveNext())
                {
                    yield return enumerator.Current.Value;
                }
            }
            yield break;
        }

        public struct GammaRecordRef
        {
            private string m_id;
            private int m_dsPackIndex;
            private GammaSheet.GammaRecord m_ds;

            /// <summary>
            /// The -1 index and null record make the first GetData call perform a lookup.
            /// </summary>
            public GammaRecordRef(string id)
            {
                this.m_id = id;
                this.m_dsPackIndex = -1;
                this.m_ds = null;
            }

            public GammaSheet.GammaRecord GetData()
            {
                // A default-constructed value has a null id and index 0, so GetData returns null
                // through Find's null check.
                if(this.m_ds == null || this.m_dsPackIndex != Api.GetDsPackIndex())
                {
                    this.m_dsPackIndex = Api.GetDsPackIndex();
                    this.m_ds = GammaSheet.Find(this.m_id);
                }
                return this.m_ds;
            }
        }
    }
}
