/*
 * Loads item rows from a serialized array into a per-sheet lookup by id, and joins each registered
 * sheet into one static list so that item records can be found by id across all of them. Register
 * builds the lookup and adds the sheet to the list, counting repeat calls. Unregister undoes one
 * call and drops the sheet only on the last one. The static Find, GetRecordNum and GetRecords walk
 * that list in registration order, and ItemRecordRef keeps one Find result until
 * Api.GetDsPackIndex() changes.
 */
namespace Ixrelin.DataSheet
{
    using System;
    using System.Collections.Generic;
    using UnityEngine;

    [Serializable]
    public class ItemSheet2 : DatasheetBase
    {
        /// <summary>
        /// Number of Register calls not yet matched by Unregister; the sheet stays in s_SheetList
        /// while this is at least one.
        /// </summary>
        private int _refCounter;
        private Dictionary<string, ItemRecord> _recordDic = new Dictionary<string, ItemRecord>();
        /// <summary>
        /// Shared by all ItemSheet2 instances; its order is registration order and decides which
        /// sheet wins in Find.
        /// </summary>
        private static List<ItemSheet2> s_SheetList = new List<ItemSheet2>();
        public ItemRecord[] dataLines;

        /// <summary>
        /// Searches this sheet only and returns null for an unknown id; a null id makes TryGetValue
        /// throw, which the static Find avoids by checking first.
        /// </summary>
        public ItemRecord find(string id)
        {
            ItemRecord local1;
            this._recordDic.TryGetValue(id, out local1);
            return local1;
        }

        public int getRecordNum()
        {
            return this._recordDic.Count;
        }

        public override void Register()
        {
            this._recordDic.Clear();
            for (int i = 0; i < this.dataLines.Length; i++)
            {
                this.dataLines[i].init();
                // Dictionary.Add throws on a null or repeated record id, which stops Register
                // before the sheet joins the list.
                this._recordDic.Add(this.dataLines[i].GetRecordId(), this.dataLines[i]);
            }
            if (!s_SheetList.Contains(this))
            {
                s_SheetList.Add(this);
                this._refCounter = 1;
            }
            else
            {
                this._refCounter++;
            }
        }

        public override void Unregister()
        {
            if (s_SheetList.Contains(this))
            {
                // Example: after two Register calls the count is 2; the first Unregister lowers it
                // to 1, and the second removes the sheet and empties its lookup.
                if (this._refCounter > 1)
                {
                    this._refCounter--;
                }
                else
                {
                    s_SheetList.Remove(this);
                    this._recordDic.Clear();
                    this._refCounter = 0;
                }
            }
        }

        public static ItemRecord Find(string id)
        {
            if (string.IsNullOrEmpty(id))
            {
                return null;
            }
            // The first hit wins: if sheets A and then B both hold id "x", A's record is returned.
            for (int i = 0; i < s_SheetList.Count; i++)
            {
                ItemRecord local1 = s_SheetList[i].find(id);
                if (local1 != null)
                {
                    return local1;
                }
            }
            return null;
        }

        public static int GetRecordNum()
        {
            int num = 0;
            for (int i = 0; i < s_SheetList.Count; i++)
            {
                num += s_SheetList[i].getRecordNum();
            }
            return num;
        }

        public static IEnumerable<ItemRecord> GetRecords()
        {
            int index = 0;
            while (index < s_SheetList.Count)
            {
                // Records are yielded lazily, one sheet at a time, in the dictionary's own order
                // rather than dataLines order.
                Dictionary<string, ItemRecord>.Enumerator enumerator = s_SheetList[index]._recordDic.GetEnumerator();
                while (enumerator.MoveNext())
                {
                    yield return enumerator.Current.Value;
                }
                index++;
            }
        }

        [Serializable]
        public class ItemRecord
        {
            private int _hashCode;
            [SerializeField]
            private string _recordId;
            [SerializeField]
            private string _title;
            [SerializeField]
            private int _quantity;
            [SerializeField]
            private string _description;
            [SerializeField]
            private string _category;
            [SerializeField]
            private string _notes;

            private ushort getHash(int value)
            {
                return (ushort)(((value & 0xFFFF) + (value >> 0x10)) & 0xFFFF);
            }

            public void init()
            {
                this._hashCode = base.GetHashCode();
            }

            public string GetRecordId()
            {
                return this._recordId;
            }

            public void SetRecordId(string id)
            {
                this._recordId = id;
            }

            public string GetTitle()
            {
                return this._title;
            }

            public int GetQuantity()
            {
                return this._quantity;
            }

            public string GetDescription()
            {
                return this._description;
            }

            public string GetCategory()
            {
                return this._category;
            }

            public string GetNotes()
            {
                return this._notes;
            }
        }

        public struct ItemRecordRef
        {
            private string m_id;
            private int m_dsPackIndex;
            private ItemSheet2.ItemRecord m_ds;
            public ItemRecordRef(string id)
            {
                this.m_id = id;
                this.m_dsPackIndex = -1;
                this.m_ds = null;
            }

            public ItemSheet2.ItemRecord GetData()
            {
                // A null result does not count as cached, so a missing id is searched again on
                // every call. Because this is a struct, the cache lives only in the copy that
                // GetData runs on.
                if ((this.m_ds == null) || (this.m_dsPackIndex != Api.GetDsPackIndex()))
                {
                    this.m_dsPackIndex = Api.GetDsPackIndex();
                    this.m_ds = ItemSheet2.Find(this.m_id);
                }
                return this.m_ds;
            }
        }
    }
}
