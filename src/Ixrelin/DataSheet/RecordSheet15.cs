/*
 * Loads a table of 37-column rows from Unity serialization, indexes them by their id column, and
 * exposes them through a per-sheet find and static lookups that search every listed sheet in
 * registration order. Register rebuilds the index and either lists the sheet or raises its
 * reference count. Unregister lowers the count and, at the last call, delists the sheet and
 * empties its index. RecordRef caches a looked-up Record until Api.GetDsPackIndex() changes, and
 * each Record offers plain getters per column plus action-oriented names that read the same
 * columns.
 */
using Ionic.Zlib;
using Ixrelin.DataSheet;
using System;
using System.Linq;
using System.Collections.Generic;
#region datasheet.SeamToTannerLegacy.StandingSeam
namespace Ixrelin.DataSheet
{
    [Serializable]
    public class RecordSheet15 : DatasheetBase
    {
        /// <summary>
        /// Filled by Unity serialization; a null array or a null element makes Register throw
        /// NullReferenceException.
        /// </summary>
        public RecordSheet15.Record[] dataLines;

        /// <summary>
        /// Number of Register calls not yet matched by an Unregister while the sheet is listed;
        /// reset to 0 when the sheet leaves s_SheetList.
        /// </summary>
        private System.Int32           _refCounter;
        private Dictionary<string, RecordSheet15.Record> _recordDic = new Dictionary<string, RecordSheet15.Record>();


        public RecordSheet15() { }


        /// <summary>
        /// Shared by all RecordSheet15 instances; its order decides which sheet answers Find for a
        /// repeated id.
        /// </summary>
        private static List<RecordSheet15> s_SheetList = new List<RecordSheet15>();
        public RecordSheet15.Record find(string  id)
        {            
            RecordSheet15.Record ret;
            // A missing id leaves ret null; a null id would throw ArgumentNullException, which the
            // static Find guards against.
            _recordDic.TryGetValue(id, out ret);
            return ret;
        }
        
        public int getRecordNum() { return _recordDic.Count; }

        override public void Register()
        {
            // Emptying first lets a second Register add the same ids again without Add throwing on
            // them.
            _recordDic.Clear();
                                      
            for (int i = 0; i < dataLines.Length; i++)
            {
                dataLines[i].init(); 
                // Rows are filed under GetId. Two rows with the same id, or a row with a null id,
                // make Add throw and stop Register before the sheet is listed, leaving this index
                // partly filled.
                _recordDic.Add(dataLines[i].GetId(), dataLines[i]);
            }
                          
                            
                // Example: Register, Register, Unregister leaves the count at 1 and the sheet
                // still listed; one more Unregister delists it.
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
            // Calls on an unlisted sheet do nothing, so the count never goes below 0.
            if(s_SheetList.Contains(this))
            {
                if(_refCounter > 1)
                {
                    --_refCounter;
                }
                else
                {
                    // After this, neither this sheet's find nor the static lookups can see its
                    // rows.
                    s_SheetList.Remove(this);
                    _recordDic.Clear();
                    _refCounter = 0;
                }
            }
        }
        
        
        public static RecordSheet15.Record Find(string id)
        {
            // Rejects null and empty ids up front and returns null, instead of letting TryGetValue
            // throw.
            if (string.IsNullOrEmpty(id))
                return null;
            
            // Returns the first hit in registration order; an id also present in a later sheet is
            // never returned while the earlier sheet is listed.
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
            // Counts rows per sheet, so an id present in two sheets adds 2 even though Find
            // resolves it to one record.
            int retVal = 0;
            for(int i = 0; i < s_SheetList.Count; ++i)
                retVal += s_SheetList[i].getRecordNum();
        
            return retVal;
        }
        /// <summary>
        /// Yields lazily from the live dictionaries. A Register on a sheet that is being walked can
        /// make the enumerator throw InvalidOperationException, and sheets added or removed
        /// mid-walk shift which ones are visited.
        /// </summary>
        public static IEnumerable<RecordSheet15.Record> GetRecords()
        {
            for (int i = 0; i < s_SheetList.Count; ++i)
            {
                foreach (var e in s_SheetList[i]._recordDic)
                    yield return e.Value;
            }
        }

		/// <summary>
		/// Caches the Record for one id and looks it up again whenever the cached record is null or
		/// Api.GetDsPackIndex() returns a different value than at the last lookup. GetData assigns
		/// the struct's fields, so a RecordRef held in a readonly field or passed by value updates
		/// only a copy and repeats the lookup each time.
		/// </summary>
		public struct RecordRef
        {
            private string m_id;
                    
            private int m_dsPackIndex;
            private Record m_ds;
            public RecordRef(string id) 
            {
                m_id = id;
                // Starts at -1 with m_ds null, so the first GetData always calls Find.
                m_dsPackIndex = -1;
                m_ds = null;
            }
            public Record GetData() 
            { 
                // Example: the first call stores index 0 and the record, and later calls return
                // that record while the index stays 0; when the index becomes 1, the id is
                // searched again. An id with no record stays null and is searched on every call.
                if (m_ds == null || m_dsPackIndex != Api.GetDsPackIndex())
                 { 
                     m_dsPackIndex = Api.GetDsPackIndex();
                     m_ds = RecordSheet15.Find(m_id);   
                 }
                 return m_ds; 
            }
        }
        /// <summary>
        /// One serialized row of 37 columns holding strings, ints and sbytes; the first string is
        /// the id Register files the row under.
        /// </summary>
        [Serializable]
        public class Record
        {
            private int _hashCode;

        
            [UnityEngine.SerializeField]			private string			m88de4f6b0e128f8df27cbd3fd9c6d83a;
            [UnityEngine.SerializeField]			private string			m0fde2ecb97708e92fb9e06f7e912aa4c;
            [UnityEngine.SerializeField]			private System.Int32	ma99a6ae9eb74a027cecd70e7cc625d3d;
            [UnityEngine.SerializeField]			private System.Int32	m92b12084dde1022a15ca55be5164b8f5;
            [UnityEngine.SerializeField]			private string			mfb482ea9db4161f7037245b5f9bd54db;
            [UnityEngine.SerializeField]			private string			mfdd1c1e40445fe51816f3134ea2d2bf4;
            [UnityEngine.SerializeField]			private string			m7b0fa3ef5da4e56a327fb9eb79fd44af;
            [UnityEngine.SerializeField]			private string			m403e7d9a7d143943b3a9cd8d42f81072;
            [UnityEngine.SerializeField]			private string			m1ca05ca3fc34513ceb7ae20f10baf673;
            [UnityEngine.SerializeField]			private string			m741bc4d805e6763782a5c8201caf1d13;
            [UnityEngine.SerializeField]			private string			m011c744e2836d8605df6d1585c44df2f;
            [UnityEngine.SerializeField]			private string			m212d5bfa79b26c9a3c1446060dbf8c1b;
            [UnityEngine.SerializeField]			private string			m34573ebc99201e20271cea4c4b466959;
            [UnityEngine.SerializeField]			private System.Int32	m645418b03bfe63c2aecd3106736442d7;
            [UnityEngine.SerializeField]			private System.Int32	m88dcd85f2fdd89288d7e3943fb41db55;
            [UnityEngine.SerializeField]			private System.Int32	m874b717260aef0f16dcc5a1d41cd204a;
            [UnityEngine.SerializeField]			private System.Int32	m0a99e150637664fbe001d13cddc60ffa;
            [UnityEngine.SerializeField]			private System.Int32	m2fdee890e5b394593de24ae21c5f0453;
            [UnityEngine.SerializeField]			private System.Int32	m072431fe7cb6021f1a8aa58ba2fc3a22;
            [UnityEngine.SerializeField]			private System.Int32	m46503819cbbdffb48ad42afbdb4396e2;
            [UnityEngine.SerializeField]			private System.Int32	m90830cda10ca0c6c0adff2c5bc80bee5;
            [UnityEngine.SerializeField]			private System.Int32	mbd5dc1a777b11871ca3bd6847458a144;
            [UnityEngine.SerializeField]			private string			mc9d555845f31c0f91260119ed6101ecc;
            [UnityEngine.SerializeField]			private string			me16da8f91b27267aeecdc5bc02b655e7;
            [UnityEngine.SerializeField]			private string			mc8b3170fb4dd48af519dd692da1bbe7a;
            [UnityEngine.SerializeField]			private string			m250733c460ef8ff4846cde5893128ff1;
            [UnityEngine.SerializeField]			private string			m689cce5fd4d89898eda182320a28b1e8;
            [UnityEngine.SerializeField]			private string			mbdc095970c6e8c9a8822d102a749c360;
            [UnityEngine.SerializeField]			private string			m3893f9d00280974f3c2a118146ebbeb7;
            [UnityEngine.SerializeField]			private string			md2800534d495ca830dd537fa5bda87ec;
            [UnityEngine.SerializeField]			private System.SByte	m7a17160891658a47791667c5b6faf4e7;
            [UnityEngine.SerializeField]			private System.SByte	mb2dd70f6d703462a24347f113fd65271;
            [UnityEngine.SerializeField]			private System.SByte	m666495193674380518076f761e7dd052;
            [UnityEngine.SerializeField]			private System.SByte	md4cd9c9b0bc7a8a90596a263ff03d411;
            [UnityEngine.SerializeField]			private System.SByte	mdb6d790a29e881e58c1a6efd7815d3a7;
            [UnityEngine.SerializeField]			private System.SByte	m4311dd2795ad9d5b6be1afde6109bc20;
            [UnityEngine.SerializeField]			private string			m955c09502da5b6ae4b3b28f9cef21b3c;
            /// <summary>
            /// Adds the upper 16 bits of the value to the lower 16 bits and keeps only 16 bits of
            /// the sum: 0x00020010 gives 0x10 + 0x2 = 0x12, and 0x8000FFFF gives 0xFFFF + 0x8000 =
            /// 0x17FFF, kept as 0x7FFF.
            /// </summary>
            private ushort getHash(int value) { return (ushort)((((uint)value & 0xffff) + ((uint)value >> 16)) & 0xffff); }
            public void init()
            {
                // Records the hash code at Register time; Record does not override GetHashCode, so
                // this is the default object hash.
                _hashCode = GetHashCode();


            }

            public	string		GetId()		{ return m88de4f6b0e128f8df27cbd3fd9c6d83a; }
            /// <summary>
            /// A new id leaves the index keyed by the old one until Register runs again, so Find by
            /// the new id misses until then.
            /// </summary>
            public  void        SetId(string id) { m88de4f6b0e128f8df27cbd3fd9c6d83a = id; }
            public	string		GetTitle()		{ return m0fde2ecb97708e92fb9e06f7e912aa4c; }
            public	int		    GetLevel()		{ return ma99a6ae9eb74a027cecd70e7cc625d3d; }
            public	int		    GetCost()		{ return m92b12084dde1022a15ca55be5164b8f5; }
            public	string		GetIcon()		{ return mfb482ea9db4161f7037245b5f9bd54db; }
            public	string		GetDescription()		{ return mfdd1c1e40445fe51816f3134ea2d2bf4; }
            public	string		GetName()		{ return m7b0fa3ef5da4e56a327fb9eb79fd44af; }
            public	string		GetTooltip()		{ return m403e7d9a7d143943b3a9cd8d42f81072; }
            public	string		GetCategory()		{ return m1ca05ca3fc34513ceb7ae20f10baf673; }
            public	string		GetGroup()		{ return m741bc4d805e6763782a5c8201caf1d13; }
            public	string		GetSound()		{ return m011c744e2836d8605df6d1585c44df2f; }
            public	string		GetEffect()		{ return m212d5bfa79b26c9a3c1446060dbf8c1b; }
            public	string		GetModel()		{ return m34573ebc99201e20271cea4c4b466959; }
            public	int		    GetPower()		{ return m645418b03bfe63c2aecd3106736442d7; }
            public	int		    GetDefense()		{ return m88dcd85f2fdd89288d7e3943fb41db55; }
            public	int		    GetSpeed()		{ return m874b717260aef0f16dcc5a1d41cd204a; }
            public	int		    GetRange()		{ return m0a99e150637664fbe001d13cddc60ffa; }
            public	int		    GetDuration()		{ return m2fdee890e5b394593de24ae21c5f0453; }
            public	int		    GetCooldown()		{ return m072431fe7cb6021f1a8aa58ba2fc3a22; }
            public	int		    GetAmount()		{ return m46503819cbbdffb48ad42afbdb4396e2; }
            public	int		    GetWeight()		{ return m90830cda10ca0c6c0adff2c5bc80bee5; }
            public	int		    GetValue()		{ return mbd5dc1a777b11871ca3bd6847458a144; }
            public	string		GetLabel()		{ return mc9d555845f31c0f91260119ed6101ecc; }
            public	string		GetCaption()		{ return me16da8f91b27267aeecdc5bc02b655e7; }
            public	string		GetHint()		{ return mc8b3170fb4dd48af519dd692da1bbe7a; }
            public	string		GetFlavor()		{ return m250733c460ef8ff4846cde5893128ff1; }
            public	string		GetScript()		{ return m689cce5fd4d89898eda182320a28b1e8; }
            public	string		GetPrefab()		{ return mbdc095970c6e8c9a8822d102a749c360; }
            public	string		GetSprite()		{ return m3893f9d00280974f3c2a118146ebbeb7; }
            public	string		GetExtra()		{ return md2800534d495ca830dd537fa5bda87ec; }
            /// <summary>
            /// The six sbyte columns hold values from -128 to 127, and widening them sign-extends:
            /// a stored -1 becomes int -1, not 255.
            /// </summary>
            public	sbyte		GetTier()		{ return m7a17160891658a47791667c5b6faf4e7; }
            public	sbyte		GetRarity()		{ return mb2dd70f6d703462a24347f113fd65271; }
            public	sbyte		GetFlags()		{ return m666495193674380518076f761e7dd052; }
            public	sbyte		GetStars()		{ return md4cd9c9b0bc7a8a90596a263ff03d411; }
            public	sbyte		GetQuality()		{ return mdb6d790a29e881e58c1a6efd7815d3a7; }
            public	sbyte		GetSlot()		{ return m4311dd2795ad9d5b6be1afde6109bc20; }
            public	string		GetTag()		{ return m955c09502da5b6ae4b3b28f9cef21b3c; }
            // Columns of an action under the names its callers use. The type is the level column
            // (Field.ActionInfo); the icon column names what the action runs (battle scene, talk,
            // foot hold), and the title column holds a text parameter read by the kind of action.
            public int GetActionType() { return GetLevel(); }
            /// <summary>
            /// actionId and GetParameter1 both read the icon column, so they always agree;
            /// GetParamText and GetParameter likewise both read the title column.
            /// </summary>
            public string actionId { get { return GetIcon(); } }
            public string GetParameter1() { return GetIcon(); }
            public string GetParamText() { return GetTitle(); }
            public string GetParameter() { return GetTitle(); }
            /// <summary>
            /// Each alias only forwards to a plain getter, so changing which column a plain getter
            /// reads also changes every alias built on it.
            /// </summary>
            public string GetActionName() { return GetModel(); }
            public string GetTopBgm() { return GetScript(); }
            public string GetBottomBgm() { return GetPrefab(); }
            public string GetTriggerSoundName() { return GetSprite(); }
            public string GetSpotId() { return GetExtra(); }
            public string GetOnEffectName() { return GetTag(); }
            /// <summary>
            /// The four int aliases forward to the power, defense, speed and range columns; the
            /// cost, duration, cooldown, amount, weight and value columns have no alias.
            /// </summary>
            public int GetCameraSequence() { return GetPower(); }
            public int GetCameraMode() { return GetDefense(); }
            public int GetTutorialStepResult() { return GetSpeed(); }
            public int GetRefNumber() { return GetRange(); }
            /// <summary>
            /// The fade types read tier and flags, skipping the rarity column between them;
            /// keep-cut-scene and display-3D-model read quality and slot, skipping stars. All four
            /// keep the sbyte type.
            /// </summary>
            public sbyte GetStartBgmFadeType() { return GetTier(); }
            public sbyte GetEndBgmFadeType() { return GetFlags(); }
            public sbyte GetKeepCutSceneBgm() { return GetQuality(); }
            public sbyte GetDisplay3DModel() { return GetSlot(); }
		}
	}
}
#endregion
