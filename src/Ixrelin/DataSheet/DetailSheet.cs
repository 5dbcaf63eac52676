/*
 * Holds a table of text records that Unity serializes into dataLines, indexes them by their key
 * column, and publishes registered sheets through a static list so any code can look a key up
 * without holding a sheet. Register builds the per-sheet dictionary and either adds the sheet to
 * s_SheetList or raises its reference count. Unregister lowers the count and delists the sheet at
 * the last call. The static Find, GetRecordNum and GetRecords read across every listed sheet in
 * registration order, and DetailRecordRef caches a Find result until Api.GetDsPackIndex() returns
 * a different value.
 */
using Ionic.Zlib;
using Ixrelin.DataSheet;
using System;
using System.Linq;
using System.Collections.Generic;
#region datasheet.Body_Skeleton.Convert
namespace Ixrelin.DataSheet
{
    [Serializable]
    public class DetailSheet : DatasheetBase
    {
        /// <summary>
        /// Filled by Unity serialization and read by Register, which throws NullReferenceException
        /// if the array is still null; a null element fails the same way at its init call.
        /// </summary>
        public DetailSheet.DetailRecord[] dataLines;

        /// <summary>
        /// Counts Register calls since this sheet joined s_SheetList; Unregister delists the sheet
        /// only when the count is 1, so two Register calls need two Unregister calls.
        /// </summary>
        private System.Int32           _refCounter;
        /// <summary>
        /// Key-to-record index for this sheet alone, rebuilt from dataLines on every Register and
        /// emptied by the last Unregister.
        /// </summary>
        private Dictionary<string, DetailSheet.DetailRecord> _recordDic = new Dictionary<string, DetailSheet.DetailRecord>();


        public DetailSheet() { }


        /// <summary>
        /// Shared by all DetailSheet instances in registration order; the static lookups walk it
        /// front to back, so its order decides which sheet answers for a repeated key.
        /// </summary>
        private static List<DetailSheet> s_SheetList = new List<DetailSheet>();
        public DetailSheet.DetailRecord find(string  id)
        {            
            DetailSheet.DetailRecord ret;
            // TryGetValue leaves ret null when the key is absent, so a miss returns null; a null
            // id throws ArgumentNullException, which is why the static Find checks for it first.
            _recordDic.TryGetValue(id, out ret);
            return ret;
        }
        
        /// <summary>
        /// Returns 0 after the last Unregister, since that call empties the index.
        /// </summary>
        public int getRecordNum() { return _recordDic.Count; }

        override public void Register()
        {
            // Clearing first lets a repeated Register rebuild the index from the current dataLines
            // instead of throwing on keys added the previous time.
            _recordDic.Clear();
                                      
            for (int i = 0; i < dataLines.Length; i++)
            {
                // init runs before the key is read, so each record stores its hash again on every
                // Register.
                dataLines[i].init(); 
                // Dictionary.Add throws ArgumentException on a key repeated within this sheet and
                // ArgumentNullException on a null key; either one stops Register before the sheet
                // is listed or counted, leaving the index partly filled.
                _recordDic.Add(dataLines[i].GetKey(), dataLines[i]);
            }
                          
                            
                // The first registration lists the sheet with count 1, and later ones only raise
                // the count, so three Register calls leave it at 3.
                if(!s_SheetList.Contains(this))
                {
                    s_SheetList.Add(this);
                    _refCounter = 1;
                }
                else
                {
                    ++_refCounter;
                }                                                                     
        }
        override public void Unregister()
        {
            // A sheet that was never registered, or is already fully unregistered, is left
            // untouched, so extra Unregister calls do nothing.
            if(s_SheetList.Contains(this))
            {
                // Example: after two Register calls the count is 2. The first Unregister lowers it
                // to 1 and the sheet stays searchable; the second takes the else branch.
                if(_refCounter > 1)
                {
                    --_refCounter;
                }
                else
                {
                    s_SheetList.Remove(this);
                    // Once the sheet is out of the list and its index is emptied, both its own
                    // find and the static lookups stop returning its records.
                    _recordDic.Clear();
                    _refCounter = 0;
                }
            }
        }
        
        
        public static DetailSheet.DetailRecord Find(string id)
        {
            // Null or empty ids return null before any dictionary is touched, because TryGetValue
            // would throw on a null key.
            if (string.IsNullOrEmpty(id))
                return null;
            
            // The first sheet in registration order that has the key wins; the same key in a later
            // sheet stays hidden until the earlier sheet is fully unregistered.
            for (int i = 0; i < s_SheetList.Count; ++i)
            {
                var retVal = s_SheetList[i].find(id);
                if (retVal != null)
                    return retVal;
            }
        
            return null;
        }
        public static int GetRecordNum() 
        {
            int retVal = 0;
            // Sums the per-sheet counts, so a key present in two sheets is counted twice even
            // though Find returns only one of those records.
            for(int i = 0; i < s_SheetList.Count; ++i)
                retVal += s_SheetList[i].getRecordNum();
        
            return retVal;
        }
        /// <summary>
        /// Lazy iterator over live state: records are read as the caller advances. A Register on a
        /// sheet whose dictionary is being walked can make the next step throw
        /// InvalidOperationException.
        /// </summary>
        public static IEnumerable<DetailSheet.DetailRecord> GetRecords()
        {
            for (int i = 0; i < s_SheetList.Count; ++i)
            {
                foreach (var e in s_SheetList[i]._recordDic)
                    yield return e.Value;
            }
        }

		/// <summary>
		/// Holds an id and resolves it through DetailSheet.Find on demand, keeping the result while
		/// Api.GetDsPackIndex() returns the value seen at the last lookup. GetData writes the
		/// struct's own fields, so the cache persists only when it is called on a variable or a
		/// mutable field, not on a copy or a readonly field.
		/// </summary>
		public struct DetailRecordRef
        {
            private string m_id;
                    
            private int m_dsPackIndex;
            private DetailRecord m_ds;
            public DetailRecordRef(string id) 
            {
                m_id = id;
                // The -1 index together with a null m_ds makes the first GetData call perform a
                // lookup.
                m_dsPackIndex = -1;
                m_ds = null;
            }
            public DetailRecord GetData() 
            { 
                // A null result counts as not cached, so an id with no record is searched again on
                // every call. A changed index also forces a new lookup: cached at 0, a return of 1
                // makes Find run again.
                if (m_ds == null || m_dsPackIndex != Api.GetDsPackIndex())
                 { 
                     m_dsPackIndex = Api.GetDsPackIndex();
                     m_ds = DetailSheet.Find(m_id);   
                 }
                 return m_ds; 
            }
        }
        /// <summary>
        /// One row of 21 serialized string columns; the first column is the key that Register files
        /// the row under.
        /// </summary>
        [Serializable]
        public class DetailRecord
        {
            private int _hashCode;

        
            [UnityEngine.SerializeField]			private string			m1908d09a34a66d4927468a890b7df7d1;
            [UnityEngine.SerializeField]			private string			m62776def6b7bcfa30881c13232578e8c;
            [UnityEngine.SerializeField]			private string			m083ea1897e5c75ee4fdd9d3055cec404;
            [UnityEngine.SerializeField]			private string			m98bcdc921fc8c63af0b07a68b3c69338;
            [UnityEngine.SerializeField]			private string			md716c4be2d9928784a3285a7c5cbe130;
            [UnityEngine.SerializeField]			private string			mccf252d3f3668bacab3c72e8d98a18a6;
            [UnityEngine.SerializeField]			private string			m32365b8223b52968a73389ebadec83b6;
            [UnityEngine.SerializeField]			private string			maa83a8f8b6c61c13bb341292325ce513;
            [UnityEngine.SerializeField]			private string			m22d6466d0a9f6c954e1581468da06a0e;
            [UnityEngine.SerializeField]			private string			me50c8848a2fee6651379ebb082e6034e;
            [UnityEngine.SerializeField]			private string			mdba8c2aa5bddce06c663baf1d1fdf3be;
            [UnityEngine.SerializeField]			private string			m9a9b91f48567d13440f87c2da624482b;
            [UnityEngine.SerializeField]			private string			maa243c365ffcead72a1d4707e8a13a5b;
            [UnityEngine.SerializeField]			private string			m936f4440fe50b3fa7cb8dd0ecf302d7d;
            [UnityEngine.SerializeField]			private string			m55a12efedb174cd0f4f1749105c8fb29;
            [UnityEngine.SerializeField]			private string			m5a2def31e5835a713444b5dbb4df9252;
            [UnityEngine.SerializeField]			private string			m3fdf7838cc18f2ce1cf49c1c894335fb;
            [UnityEngine.SerializeField]			private string			m75666ca438b8f4fef26728ceb12c6b17;
            [UnityEngine.SerializeField]			private string			m132eef0bbbbcfffd907586cccdea7280;
            [UnityEngine.SerializeField]			private string			mec04f7ae40059b7674ad74e507703c49;
            [UnityEngine.SerializeField]			private string			m373db7201f8f31b01d649f3e5dac38de;
            /// <summary>
            /// Folds a 32-bit value into 16 bits by adding its high half to its low half and
            /// dropping any carry: 0x00030005 gives 5 + 3 = 8, and -1 (0xFFFFFFFF) gives 0xFFFF +
            /// 0xFFFF = 0x1FFFE, masked to 0xFFFE.
            /// </summary>
            private ushort getHash(int value) { return (ushort)((((uint)value & 0xffff) + ((uint)value >> 16)) & 0xffff); }
            public void init()
            {
                // DetailRecord declares no GetHashCode override, so this stores the default object
                // hash.
                _hashCode = GetHashCode();


            }

            public	string		GetKey()		{ return m1908d09a34a66d4927468a890b7df7d1; }
            /// <summary>
            /// Changing the key does not move the record in _recordDic; lookups keep using the old
            /// key until Register rebuilds the index.
            /// </summary>
            public  void        SetKey(string id) { m1908d09a34a66d4927468a890b7df7d1 = id; }
            public	string		GetSubtitle()		{ return m62776def6b7bcfa30881c13232578e8c; }
            public	string		GetSummary()		{ return m083ea1897e5c75ee4fdd9d3055cec404; }
            public	string		GetBody()		{ return m98bcdc921fc8c63af0b07a68b3c69338; }
            public	string		GetFooter()		{ return md716c4be2d9928784a3285a7c5cbe130; }
            public	string		GetHeader()		{ return mccf252d3f3668bacab3c72e8d98a18a6; }
            public	string		GetPrompt()		{ return m32365b8223b52968a73389ebadec83b6; }
            public	string		GetReward()		{ return maa83a8f8b6c61c13bb341292325ce513; }
            public	string		GetCondition()		{ return m22d6466d0a9f6c954e1581468da06a0e; }
            public	string		GetTrigger()		{ return me50c8848a2fee6651379ebb082e6034e; }
            public	string		GetTarget()		{ return mdba8c2aa5bddce06c663baf1d1fdf3be; }
            public	string		GetSource()		{ return m9a9b91f48567d13440f87c2da624482b; }
            public	string		GetResult()		{ return maa243c365ffcead72a1d4707e8a13a5b; }
            public	string		GetMessage()		{ return m936f4440fe50b3fa7cb8dd0ecf302d7d; }
            public	string		GetAlert()		{ return m55a12efedb174cd0f4f1749105c8fb29; }
            public	string		GetNotice()		{ return m5a2def31e5835a713444b5dbb4df9252; }
            public	string		GetTip()		{ return m3fdf7838cc18f2ce1cf49c1c894335fb; }
            public	string		GetCaption()		{ return m75666ca438b8f4fef26728ceb12c6b17; }
            public	string		GetAlias()		{ return m132eef0bbbbcfffd907586cccdea7280; }
            public	string		GetExtra()		{ return mec04f7ae40059b7674ad74e507703c49; }
            public	string		GetRemark()		{ return m373db7201f8f31b01d649f3e5dac38de; }
		}
	}
}
#endregion
