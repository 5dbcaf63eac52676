/*
 * Keeps a shared registry of loaded ItemSheet4 tables, indexing each sheet's serialized ItemRecord
 * rows by item id and exposing lookups across all registered sheets. Register builds the per-sheet
 * dictionary and adds the sheet to a static list with a registration count; Unregister removes it
 * once that count runs out. ItemRecordRef caches a Find result until Api.GetDsPackIndex returns a
 * different value.
 */
namespace Ixrelin.DataSheet
{
    using System.Collections.Generic;

    [System.Serializable]
    public class ItemSheet4 : DatasheetBase
    {
        /// <summary>
        /// Registration order here decides which sheet's record Find returns when ids collide.
        /// </summary>
        private static List<ItemSheet4> s_SheetList = new List<ItemSheet4>(); 
        public ItemSheet4.ItemRecord[] dataLines;
        private Dictionary<string, ItemSheet4.ItemRecord> _recordDic = new Dictionary<string, ItemSheet4.ItemRecord>();
        private int _refCounter;

        /// <summary>
        /// A null id makes TryGetValue throw; the static Find screens null and empty ids before
        /// reaching here.
        /// </summary>
        public ItemRecord find(string id)
        {
            ItemRecord ds = null;
            _recordDic.TryGetValue(id, out ds);
            return ds;
        }

        public int getRecordNum()
        {
            return _recordDic.Count;
        }

        /// <summary>
        /// Rebuilds the index from dataLines; a duplicate or null item id makes Dictionary.Add
        /// throw partway, and on a first registration the sheet is then never listed.
        /// </summary>
        public override void Register()
        {
            _recordDic.Clear();
            for (int i = 0; i < dataLines.Length; i++)
            {
                dataLines[i].init();
                _recordDic.Add(dataLines[i].GetItemId(), dataLines[i]);
            }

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
        /// Only the call that finds the count at 1 removes the sheet and clears its index; unlisted
        /// sheets are ignored.
        /// </summary>
        public override void Unregister()
        {
            if (s_SheetList.Contains(this))
            {
                if (_refCounter > 1)
                {
                    --_refCounter;
                }
                else
                {
                    s_SheetList.Remove(this);
                    _recordDic.Clear();
                    _refCounter = 0;
                }
            }
        }

        /// <summary>
        /// First match in registration order wins; null, empty or unknown ids yield null.
        /// </summary>
        public static ItemRecord Find(string id)
        {
            if (string.IsNullOrEmpty(id))
			{
				return null;
			}
			for (int i = 0; i < s_SheetList.Count; i++)
			{
				ItemRecord ds = s_SheetList[i].find(id);
				if (ds !=  null)
				{
					return ds;
				}
			}
			return null;
        }

        /// <summary>
        /// An id present in two sheets is counted twice.
        /// </summary>
        public static int GetRecordNum()
        {
            int count = 0;
            for (int i = 0; i < s_SheetList.Count; i++)
            {
                count += s_SheetList[i].getRecordNum();
            }
            return count;
        }

		/// <summary>
		/// Records are produced lazily, sheet by sheet in registration order.
		/// </summary>
		public static IEnumerable<ItemRecord> GetRecords()
		{
			for (int i = 0; i < s_SheetList.Count; i++)
			{
				foreach (var kv in s_SheetList[i]._recordDic)
				{
					yield return kv.Value;
				}
			}
		}

        public struct ItemRecordRef
        {
            public ItemRecordRef(string id)
            {
                m_id = id;
                m_dsPackIndex = -1;
                m_ds = null;
            }

            public ItemRecord GetData() {
                // Both the -1 from the constructor and a null cache force a lookup, and a failed
                // lookup is retried on each call; a copied struct does not share the cache.
                if( m_ds==null || m_dsPackIndex != Api.GetDsPackIndex() ){
                    m_dsPackIndex = Api.GetDsPackIndex();
                    m_ds = ItemSheet4.Find(m_id);
                }
                return m_ds;
            }


            string m_id;
            int m_dsPackIndex;
            ItemRecord m_ds;
        }
        /// <summary>
        /// One serialized item row; the id field is its index key.
        /// </summary>
        [System.Serializable]
        public class ItemRecord
        {
            private int _hashCode;
			[UnityEngine.SerializeField]
            private string mf496ddefd08edc9fcd99efd16fde0273;
			[UnityEngine.SerializeField]
            private int m017a1ace81c9ab6eebc99dae644c1b01;
			[UnityEngine.SerializeField]
            private string m810b8fcb3658734a32c41c8ed92e2095;
			[UnityEngine.SerializeField]
            private string m3b21fc6840e958dd615565da12ecc4b8;
			[UnityEngine.SerializeField]
            private string mbc1b6a7d41b6b13a43e392516c82390f;
			[UnityEngine.SerializeField]
            private string m11fefb723f94a0d1093145098ecb4da5;
			[UnityEngine.SerializeField]
            private string m623419016ba68b1a503b3a9b61f4eed6;
			[UnityEngine.SerializeField]
            private string mc31e9c3c8f57c703deaad94f47fc28b7;
			[UnityEngine.SerializeField]
            private string m807614c155b5dd88a0ccfd2782173017;
			[UnityEngine.SerializeField]
            private string mdb6e3ca3235afe962a9abc2576db1419;
			[UnityEngine.SerializeField]
            private string mc9cb6ed595b892347449998cc566ba8b;
			[UnityEngine.SerializeField]
            private string ma117269b0f019fcd92964dce893753bc;
			[UnityEngine.SerializeField]
            private string mc8a4d2f871f05b91768caba312b1b02a;
			[UnityEngine.SerializeField]
            private string me31d758f5aa2d3239166eba7ab247383;

            /// <summary>
            /// Sums the two 16-bit halves and truncates: 0x00030002 gives 5, 0xFFFFFFFF gives
            /// 0xFFFE.
            /// </summary>
            private ushort getHash(int value)
            {
                return (ushort)((value & 0xffff) + ((value >> 16) & 0xffff));
            }

            /// <summary>
            /// Register calls this for each row before indexing it.
            /// </summary>
            public void init()
            {
                _hashCode = GetHashCode() ;
            }

            public string GetItemId(){ return mf496ddefd08edc9fcd99efd16fde0273; }
            /// <summary>
            /// Setting a new id after Register leaves the row indexed under its old id until
            /// Register runs again.
            /// </summary>
            public void SetItemId( string id ){ mf496ddefd08edc9fcd99efd16fde0273 = id; }

            public int GetGrade(){ return m017a1ace81c9ab6eebc99dae644c1b01; }

            public string GetCategory(){ return m810b8fcb3658734a32c41c8ed92e2095; }

            public string GetSubtitle(){ return m3b21fc6840e958dd615565da12ecc4b8; }

            public string GetSummary(){ return mbc1b6a7d41b6b13a43e392516c82390f; }

            public string GetNotes(){ return m11fefb723f94a0d1093145098ecb4da5; }

            public string GetRemarks(){ return m623419016ba68b1a503b3a9b61f4eed6; }

            public string GetOwner(){ return mc31e9c3c8f57c703deaad94f47fc28b7; }

            public string GetRegion(){ return m807614c155b5dd88a0ccfd2782173017; }

            public string GetSource(){ return mdb6e3ca3235afe962a9abc2576db1419; }

            public string GetReference(){ return mc9cb6ed595b892347449998cc566ba8b; }

            public string GetOrigin(){ return ma117269b0f019fcd92964dce893753bc; }

            public string GetComment(){ return mc8a4d2f871f05b91768caba312b1b02a; }

            public string GetExtra(){ return me31d758f5aa2d3239166eba7ab247383; }


        }
    }
}
