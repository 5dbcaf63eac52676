/*
 * Holds a serializable table of DataRecord rows and makes every registered table searchable by key
 * through static lookups. Register runs init on each row, indexes the rows by GetKey in a
 * per-sheet dictionary, and adds the sheet to a shared static list with a reference count.
 * Unregister undoes this once the count is down to one. The static Find, GetRecordNum and
 * GetRecords walk that list in registration order, so a key present in two sheets resolves to the
 * earlier sheet. DataRecordRef caches a Find result and refreshes it whenever Api.GetDsPackIndex
 * returns a different value.
 */
namespace Ixrelin.DataSheet
{
    [System.Serializable]
    public class SheetData2 : DatasheetBase
    {
		/// <summary>
		/// Rows filled in by serialization; Register dereferences this array, so it must be
		/// assigned before Register is called.
		/// </summary>
		public DataRecord[] dataLines = null;

        /// <summary>
        /// Counts Register calls on this sheet since it last left the shared list; Unregister only
        /// removes the sheet when this reaches one.
        /// </summary>
        private int _refCounter = 0;
        /// <summary>
        /// Per-sheet index from GetKey to row, rebuilt on every Register and emptied when the sheet
        /// leaves the shared list.
        /// </summary>
        private System.Collections.Generic.Dictionary<string, DataRecord> _recordDic = new System.Collections.Generic.Dictionary<string,DataRecord>();


        /// <summary>
        /// A struct, so each copy keeps its own cache; calling GetData on a copy, or on a struct
        /// held in a readonly field, refreshes only that copy.
        /// </summary>
        public struct DataRecordRef
        {
		    private string m_id;
		    private int m_dsPackIndex;
		    private DataRecord m_ds;

		    public DataRecordRef(string id)
		    {
			    m_id = id;
			    m_dsPackIndex = -1;
			    m_ds = null;
		    }

		    /// <summary>
		    /// Starts with a cached index of -1, so the first call always looks the key up through
		    /// the static Find over all registered sheets.
		    /// </summary>
		    public DataRecord GetData()
		    {
			    // A null cached row forces a new lookup, so an id that Find cannot resolve is
			    // searched again on every call rather than being cached as missing.
			    if (m_ds == null || m_dsPackIndex != Api.GetDsPackIndex())
			    {
				    m_dsPackIndex = Api.GetDsPackIndex();
				    m_ds = SheetData2.Find(m_id);
			    }
			    return m_ds;
		    }
        }
                
        /// <summary>
        /// One serialized row; the getters return stored fields, while the two time values and the
        /// bounded array accessors depend on init and on the serialized array lengths.
        /// </summary>
        [System.Serializable]
		public class DataRecord
		{
            private int _hashCode = 0;

			[UnityEngine.SerializeField]
			private string mccf54dfea517d9d4d029d8cb3a02780a;
			public string GetKey() { return mccf54dfea517d9d4d029d8cb3a02780a; }
			/// <summary>
			/// The sheet dictionary keeps the key a row had when Register ran, so changing it
			/// afterwards leaves the row findable only under the old key until the next Register.
			/// </summary>
			public void SetKey(string id) { mccf54dfea517d9d4d029d8cb3a02780a = id; }


			[UnityEngine.SerializeField]
			private string ma1878029c22f58a9d2dc9175b679fe26;
			public string GetLabel() { return ma1878029c22f58a9d2dc9175b679fe26; }


			[UnityEngine.SerializeField]
			private int m7932a100246c02bf56bad2d890e932eb;
			public int GetLevel() { return m7932a100246c02bf56bad2d890e932eb; }


			[UnityEngine.SerializeField]
			private int mb117ec01e14218f7ebac2ffd2309c39b;
			public int GetRank() { return mb117ec01e14218f7ebac2ffd2309c39b; }


			[UnityEngine.SerializeField]
			private int m619f03a3f3e0dc8d5e0a796bac751b49;
			public int GetScore() { return m619f03a3f3e0dc8d5e0a796bac751b49; }


			[UnityEngine.SerializeField]
			private int ma9cc3063018bf74e7b068497c5eb56e2;
			public int GetSlot() { return ma9cc3063018bf74e7b068497c5eb56e2; }


			[UnityEngine.SerializeField]
			private int mbba9d58aec760e67a8ab7988f249e922;
			public int GetGroup() { return mbba9d58aec760e67a8ab7988f249e922; }


			[UnityEngine.SerializeField]
			private int m081b477db952ce3469d75a9f2ef2af12;
			public int GetKind() { return m081b477db952ce3469d75a9f2ef2af12; }


			[UnityEngine.SerializeField]
			private string m4cde664502b749a9366c9f4b96035f62;
			public string GetTitle() { return m4cde664502b749a9366c9f4b96035f62; }


			[UnityEngine.SerializeField]
			private string m6436fbcfda8664b0c6d0b3e470d7af03;
			public string GetSubtitle() { return m6436fbcfda8664b0c6d0b3e470d7af03; }


			[UnityEngine.SerializeField]
			private string mdaa44540c588fa886f738c3f2c30e841;
			public string GetDescription() { return mdaa44540c588fa886f738c3f2c30e841; }


			[UnityEngine.SerializeField]
			private string m06e9b1a84f038efde5282aaf723c27ab;
			public string GetIconPath() { return m06e9b1a84f038efde5282aaf723c27ab; }


			[UnityEngine.SerializeField]
			private string me6e1b9a4149767d21c8775c9ddb0a7ff;
			public string GetSoundPath() { return me6e1b9a4149767d21c8775c9ddb0a7ff; }


			/// <summary>
			/// Kept as text in serialized data; init parses it into _startTimeValue, which reads 0
			/// until init has run.
			/// </summary>
			[UnityEngine.SerializeField]
			private string m4bb586f8130da53f4996beb5428e6bd5;
			private long _startTimeValue = 0;
			public long GetStartTimeValue() { return _startTimeValue; }


			/// <summary>
			/// Parsed by init into _endTimeValue in the same way as the start value.
			/// </summary>
			[UnityEngine.SerializeField]
			private string m7ed50167b769f67165dcdcadd10954c0;
			private long _endTimeValue = 0;
			public long GetEndTimeValue() { return _endTimeValue; }


			[UnityEngine.SerializeField]
			private int mb71df3cb5ee513f12d17d80a02be7f9b;
			public int GetCost() { return mb71df3cb5ee513f12d17d80a02be7f9b; }


			[UnityEngine.SerializeField]
			private int md668390e5b56381a4d0f3a06abdb8108;
			public int GetReward() { return md668390e5b56381a4d0f3a06abdb8108; }


			[UnityEngine.SerializeField]
			private string m3a4c0148be1411b178795eedf54c57c7;
			public string GetHint() { return m3a4c0148be1411b178795eedf54c57c7; }


			[UnityEngine.SerializeField]
			private string mf4e575f25ffe3b141c701873399a4584;
			public string GetTag() { return mf4e575f25ffe3b141c701873399a4584; }


			[UnityEngine.SerializeField]
			private string m6ed3538c2dcad27ed3454af013a4e54c;
			public string GetPrefab() { return m6ed3538c2dcad27ed3454af013a4e54c; }


			[UnityEngine.SerializeField]
			private string m90985eb7023a818e7f45fd93e6f8ec08;
			public string GetMaterial() { return m90985eb7023a818e7f45fd93e6f8ec08; }


			[UnityEngine.SerializeField]
			private string m705a8bbf90995940beacb0683198d74e;
			public string GetColorCode() { return m705a8bbf90995940beacb0683198d74e; }


			[UnityEngine.SerializeField]
			private string m4f6033d366f4d6de37167c23d412128a;
			public string GetShape() { return m4f6033d366f4d6de37167c23d412128a; }


			[UnityEngine.SerializeField]
			private string m5130e78074848dc30ecb2954de3d1d64;
			public string GetExtra() { return m5130e78074848dc30ecb2954de3d1d64; }


			[UnityEngine.SerializeField]
			private string m43d5e9e78ca041c2b7e7b95980c804eb;
			public string GetNote() { return m43d5e9e78ca041c2b7e7b95980c804eb; }


			[UnityEngine.SerializeField]
			private int m3b682e7303a7e8f7414cd934c35d8ad0;
			public int GetWeight() { return m3b682e7303a7e8f7414cd934c35d8ad0; }


			[UnityEngine.SerializeField]
			private string m184cdc7ec2e53f9c47a371268c52d229;
			public string GetRemark() { return m184cdc7ec2e53f9c47a371268c52d229; }


			/// <summary>
			/// Default length 8, but serialized data can replace the array with another length, so
			/// GetIntValueAt checks bounds and CountIntValues reports the actual length.
			/// </summary>
			[UnityEngine.SerializeField]
			private int[] m186bd915c061f0e5b715b2dba0b156fb = new int[8];

			[UnityEngine.SerializeField]
			private int m545371e987dd8b427775291d4d7bc648;
			public int GetMinLevel() { return m545371e987dd8b427775291d4d7bc648; }


			[UnityEngine.SerializeField]
			private int m83bfc9573effbf4b79bbbcddb4a12f0f;
			public int GetMaxLevel() { return m83bfc9573effbf4b79bbbcddb4a12f0f; }


			[UnityEngine.SerializeField]
			private string m25533cebfee10c60cb1592f2c8c4f1af;
			public string GetCaption() { return m25533cebfee10c60cb1592f2c8c4f1af; }


			[UnityEngine.SerializeField]
			private int m48451d06aff321db13941e0a7bac169d;
			public int GetSpawnCount() { return m48451d06aff321db13941e0a7bac169d; }


			[UnityEngine.SerializeField]
			private int ma57d56250458fc3c8d650414624ca615;
			public int GetSpawnRate() { return ma57d56250458fc3c8d650414624ca615; }


			[UnityEngine.SerializeField]
			private int m6f50e3f683898d8f6e2da3fc9ae4d5b5;
			public int GetDelay() { return m6f50e3f683898d8f6e2da3fc9ae4d5b5; }


			[UnityEngine.SerializeField]
			private int m936bb5edaa3a149b7b1c226b7b8bd7a9;
			public int GetDuration() { return m936bb5edaa3a149b7b1c226b7b8bd7a9; }


            /// <summary>
            /// Default length 4; elements start null, so in-range reads can return null while
            /// out-of-range reads return string.Empty.
            /// </summary>
            [UnityEngine.SerializeField]
			private string[] m7f3728504ab944acfa8fe8461c739788 = new string[4];


            /// <summary>
            /// Default length 16, read through GetLongStringAt with the same bounds rule as the
            /// other arrays.
            /// </summary>
            [UnityEngine.SerializeField]
			private string[] md39211e6bfd075d5603b1663f1d8d6d2 = new string[16];


			[UnityEngine.SerializeField]
			private string m20f96d8165336b6cf24d0236044641e9;
			public string GetTextA() { return m20f96d8165336b6cf24d0236044641e9; }


            /// <summary>
            /// Default length 5, read through GetChoiceAt.
            /// </summary>
            [UnityEngine.SerializeField]
			private string[] m6fef5b9ff680a62f157812d0200504d0 = new string[5];


			[UnityEngine.SerializeField]
			private string mf2cd1dc6785aa6470cd218e138397c12;
			public string GetTextB() { return mf2cd1dc6785aa6470cd218e138397c12; }


			[UnityEngine.SerializeField]
			private string m0a69b935ec4ca0edf000ff00dd1f58af;
			public string GetTextC() { return m0a69b935ec4ca0edf000ff00dd1f58af; }


			[UnityEngine.SerializeField]
			private float m93e467e70f62236e66f200483ee23880;
			public float GetScale() { return m93e467e70f62236e66f200483ee23880; }

			[UnityEngine.SerializeField]
			private float md560bfc0acf848c1c0d8fefa328d3a92;
			public float GetSpeed() { return md560bfc0acf848c1c0d8fefa328d3a92; }


			[UnityEngine.SerializeField]
			private string m9d4acb5d2c4abf3410fbb73d59cbaab5;
			public string GetNameKey() { return m9d4acb5d2c4abf3410fbb73d59cbaab5; }


			[UnityEngine.SerializeField]
			private string m5be62cee81fece4440303efc20b5d7ac;
			public string GetIconKey() { return m5be62cee81fece4440303efc20b5d7ac; }

					/// <summary>
					/// Called by Register for each row before it is indexed; it can be called
					/// again, and each call re-parses both time strings.
					/// </summary>
					public void init()
					{
						this._hashCode = this.GetHashCode();

									// TryParse writes 0 when the text is null or not a whole
									// number, so "1500" gives 1500 while "abc" or a missing value
									// gives 0.
									long.TryParse(m4bb586f8130da53f4996beb5428e6bd5, out _startTimeValue);
									long.TryParse(m7ed50167b769f67165dcdcadd10954c0, out _endTimeValue);
									}

					private System.UInt16 getHash(System.Int32 value){
                        return (System.UInt16)(((value & 0xffff) + (value >> 16 & 0xffff)) & 0xffff);
                    }
                    public int GetIntValue0() { return GetIntValueAt(0); }
                    public int GetIntValue1() { return GetIntValueAt(1); }
                    public int GetIntValue2() { return GetIntValueAt(2); }
                    public int GetIntValue3() { return GetIntValueAt(3); }
                    public int GetIntValue4() { return GetIntValueAt(4); }
                    public int GetIntValue5() { return GetIntValueAt(5); }
                    public int GetIntValue6() { return GetIntValueAt(6); }
                    public int GetIntValue7() { return GetIntValueAt(7); }
                    /// <summary>
                    /// An index outside the array returns 0 instead of throwing; with an array of
                    /// length 8, index 8 or -1 yields 0, and GetIntValue7 also yields 0 if the
                    /// serialized array is shorter.
                    /// </summary>
                    public int GetIntValueAt(int index){
                        return (index >= 0 && index < this.m186bd915c061f0e5b715b2dba0b156fb.Length) ? this.m186bd915c061f0e5b715b2dba0b156fb[index] : 0;
                    }

                    public int CountIntValues() { return m186bd915c061f0e5b715b2dba0b156fb.Length; }
                    public string GetShortString0() { return GetShortStringAt(0); }
                    public string GetShortString1() { return GetShortStringAt(1); }
                    public string GetShortString2() { return GetShortStringAt(2); }
                    public string GetShortString3() { return GetShortStringAt(3); }
                    /// <summary>
                    /// Out-of-range indices return string.Empty, but an in-range slot that was
                    /// never filled still returns its null element.
                    /// </summary>
                    public string GetShortStringAt(int index){
                        return (index >= 0 && index < this.m7f3728504ab944acfa8fe8461c739788.Length) ? this.m7f3728504ab944acfa8fe8461c739788[index] : string.Empty;
                    }

                    public int CountShortStrings() { return m7f3728504ab944acfa8fe8461c739788.Length; }
                    public string GetLongString0() { return GetLongStringAt(0); }
                    public string GetLongString1() { return GetLongStringAt(1); }
                    public string GetLongString2() { return GetLongStringAt(2); }
                    public string GetLongString3() { return GetLongStringAt(3); }
                    public string GetLongString4() { return GetLongStringAt(4); }
                    public string GetLongString5() { return GetLongStringAt(5); }
                    public string GetLongString6() { return GetLongStringAt(6); }
                    public string GetLongString7() { return GetLongStringAt(7); }
                    public string GetLongString8() { return GetLongStringAt(8); }
                    public string GetLongString9() { return GetLongStringAt(9); }
                    public string GetLongString10() { return GetLongStringAt(10); }
                    public string GetLongString11() { return GetLongStringAt(11); }
                    public string GetLongString12() { return GetLongStringAt(12); }
                    public string GetLongString13() { return GetLongStringAt(13); }
                    public string GetLongString14() { return GetLongStringAt(14); }
                    public string GetLongString15() { return GetLongStringAt(15); }
                    /// <summary>
                    /// Same bounds rule as GetShortStringAt, over the 16-slot default array.
                    /// </summary>
                    public string GetLongStringAt(int index){
                        return (index >= 0 && index < this.md39211e6bfd075d5603b1663f1d8d6d2.Length) ? this.md39211e6bfd075d5603b1663f1d8d6d2[index] : string.Empty;
                    }

                    public int CountLongStrings() { return md39211e6bfd075d5603b1663f1d8d6d2.Length; }
                    public string GetChoice0() { return GetChoiceAt(0); }
                    public string GetChoice1() { return GetChoiceAt(1); }
                    public string GetChoice2() { return GetChoiceAt(2); }
                    public string GetChoice3() { return GetChoiceAt(3); }
                    public string GetChoice4() { return GetChoiceAt(4); }
                    /// <summary>
                    /// Same bounds rule, over the 5-slot default array.
                    /// </summary>
                    public string GetChoiceAt(int index){
                        return (index >= 0 && index < this.m6fef5b9ff680a62f157812d0200504d0.Length) ? this.m6fef5b9ff680a62f157812d0200504d0[index] : string.Empty;
                    }

                    public int CountChoices() { return m6fef5b9ff680a62f157812d0200504d0.Length; }
                    /// <summary>
                    /// Same value as CountChoices.
                    /// </summary>
                    public int GetChoiceCount() { return CountChoices(); }
            }

        /// <summary>
        /// Shared by every instance; list order is registration order and decides which sheet wins
        /// when the same key appears in more than one.
        /// </summary>
        private static System.Collections.Generic.List<SheetData2>   s_SheetList = new System.Collections.Generic.List<SheetData2>();

        /// <summary>
        /// Looks only at this sheet's index, which is empty until Register runs; a null id makes
        /// the dictionary throw ArgumentNullException, which the static Find avoids by rejecting
        /// null first.
        /// </summary>
        public DataRecord find(string id)
        {
            DataRecord record;
            _recordDic.TryGetValue(id, out record);
            return record;
        }

        /// <summary>
        /// Counts indexed rows, not dataLines entries, so it reads 0 before Register and after the
        /// final Unregister.
        /// </summary>
        public int getRecordNum()
        {
            return _recordDic.Count;
        }

        /// <summary>
        /// Re-registering an already listed sheet still rebuilds its index and re-runs init on
        /// every row, then only raises the reference count.
        /// </summary>
        public override void Register()
        {
            _recordDic.Clear();

            for (int i = 0; i < dataLines.Length; ++i){
                dataLines[i].init();
                // Dictionary.Add throws on a duplicate or null key, so two rows with the same key
                // stop registration part-way and leave the sheet out of the shared list.
                _recordDic.Add(dataLines[i].GetKey(), dataLines[i]);
            }
            
            // First registration sets the count to exactly 1; later ones increment it, e.g. three
            // Register calls leave it at 3.
            if (!s_SheetList.Contains(this)){
                s_SheetList.Add(this);
                _refCounter = 1;
            }else{
                _refCounter++;
            }
        }

        
        /// <summary>
        /// Does nothing for a sheet that is not in the shared list, so extra calls are harmless.
        /// </summary>
        public override void Unregister()
        {
            if (true == s_SheetList.Contains(this))
            {
	            // With a count of 3, two calls bring it to 1 while the sheet stays listed, and the
	            // third call removes it.
	            if (1 < _refCounter)
	            {
		            _refCounter--;
	            }
	            else
	            {
		            // Clearing the index here makes the instance find return null for every key
		            // until the next Register.
		            s_SheetList.Remove(this);
                    _recordDic.Clear();
                    _refCounter = 0;
                }
            }
        }
        


		/// <summary>
		/// Returns the first match in registration order, or null when no registered sheet holds
		/// the key.
		/// </summary>
		public static DataRecord    Find(string         id)
		{
            // Exits before any dictionary lookup, since a null key would make TryGetValue throw.
            if (string.IsNullOrEmpty(id)) { return null; }
			
            for (int i = 0; i < s_SheetList.Count; ++i){
                var record = s_SheetList[i].find(id);
                if (record != null){
                    return record;
                }
            }
            return null;
		}
        /// <summary>
        /// Adds each sheet's indexed count, so a key present in two sheets counts twice even though
        /// Find returns only one of them.
        /// </summary>
        public static int GetRecordNum()
        {
            int sum = 0;
            for (int i = 0; i < s_SheetList.Count; ++i)
            {
                sum += s_SheetList[i].getRecordNum();
            }
            return sum;
        }

        /// <summary>
        /// Lazy iterator that yields sheet by sheet in registration order, including keys that
        /// appear in more than one sheet.
        /// </summary>
        public static System.Collections.Generic.IEnumerable<DataRecord> GetRecords()
        {
            for (int i = 0; i < s_SheetList.Count; ++i)  {
                // Registering or unregistering while this loop runs changes the dictionary, and
                // its enumerator then throws InvalidOperationException.
                foreach(var item in s_SheetList[i]._recordDic)
                {
                    yield return item.Value;
                }
            }
        }
	}
}
