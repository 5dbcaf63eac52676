/*
 * Registered BetaSheet instances are kept in a static list that the static Find, GetRecordNum and
 * GetRecords search, each instance answering from its own key dictionary. Register and Unregister
 * are counted, so a sheet stays searchable until it has been unregistered as often as it was
 * registered.
 */
using Ixrelin.DataSheet;
using System.Collections.Generic;

namespace Ixrelin.DataSheet
{
    public partial class BetaSheet
    {
        private static List<BetaSheet> s_SheetList = new List<BetaSheet>();
        public BetaSheet.BetaRecord FindRecord(string id)
        {
            BetaSheet.BetaRecord result;
            this._recordDic.TryGetValue(id, out result);
            return result;
        }

        public int getRecordNum()
        {
            return this._recordDic.Count;
        }

        /// <summary>
        /// Re-registering an already listed sheet still clears and rebuilds its dictionary from
        /// dataLines, so edits to the array or to keys take effect here.
        /// </summary>
        public override void Register()
        {
            this._recordDic.Clear();
            for (int i = 0; i < this.dataLines.Length; i++)
            {
                this.dataLines[i].InitHash();
                this._recordDic.Add(this.dataLines[i].GetKey(), this.dataLines[i]);
            }
            if (!BetaSheet.s_SheetList.Contains(this))
            {
                BetaSheet.s_SheetList.Add(this);
                this._refCounter = 1;
                return;
            }
            this._refCounter++;
        }

        /// <summary>
        /// Calls on an unlisted sheet do nothing. Clearing the dictionary on the final call makes
        /// later direct FindRecord calls on this instance return null.
        /// </summary>
        public override void Unregister()
        {
            if (BetaSheet.s_SheetList.Contains(this))
            {
                if (this._refCounter > 1)
                {
                    this._refCounter--;
                    return;
                }
                BetaSheet.s_SheetList.Remove(this);
                this._recordDic.Clear();
                this._refCounter = 0;
            }
        }

        /// <param name="id">ID</param>
        public static BetaSheet.BetaRecord Find(string id)
        {
            if (string.IsNullOrEmpty(id))
            {
                return null;
            }
            for (int i = 0; i < BetaSheet.s_SheetList.Count; i++)
            {
                BetaSheet.BetaRecord record = BetaSheet.s_SheetList[i].FindRecord(id);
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
            for (int i = 0; i < BetaSheet.s_SheetList.Count; i++)
            {
                num += BetaSheet.s_SheetList[i].getRecordNum();
            }
            return num;
        }

        /// <summary>
        /// Lazy: records are produced while the caller iterates, sheet by sheet in registration
        /// order. Rebuilding a sheet through Register while its records are being iterated makes
        /// the next MoveNext throw InvalidOperationException.
        /// </summary>
        public static IEnumerable<BetaSheet.BetaRecord> GetRecords()
        {
            for (int i = 0; i < BetaSheet.s_SheetList.Count; i++)
            {
                Dictionary<string, BetaSheet.BetaRecord>.Enumerator enumerator = BetaSheet.s_SheetList[i]._recordDic.GetEnumerator();
                while (enumerator.MoveNext())
                {
                    yield return enumerator.Current.Value;
                }
            }
            yield break;
        }

        public struct BetaRecordRef
        {
            private string m_id;
            private int m_dsPackIndex;
            private BetaSheet.BetaRecord m_ds;

            public BetaRecordRef(string id)
            {
                this.m_id = id;
                this.m_dsPackIndex = -1;
                this.m_ds = null;
            }

            public BetaSheet.BetaRecord GetData()
            {
                // A miss leaves m_ds null, so every later call repeats Find. Being a struct, the
                // cache lives in whichever copy GetData runs on; calling it on a copy leaves the
                // original uncached.
                if(this.m_ds == null || this.m_dsPackIndex != Api.GetDsPackIndex())
                {
                    this.m_dsPackIndex = Api.GetDsPackIndex();
                    this.m_ds = BetaSheet.Find(this.m_id);
                }
                return this.m_ds;
            }
        }
    }
}
