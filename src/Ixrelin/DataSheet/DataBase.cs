/*
 * Holds three kinds of serialized record tables and gives lookup by string key across every
 * registered table of each kind. Each sheet class keeps its records in a serialized array.
 * Register calls init on each record, indexes it by key in a per-instance dictionary and adds the
 * sheet to a static list shared by all instances of that class, counting repeated registrations.
 * The static Find, GetRecordNum and GetRecords walk that list in registration order, so a sheet is
 * visible to them only from its first Register until its final Unregister. The nested ref structs
 * hold a key and cache the Find result, looking it up again whenever Api.GetDsPackIndex() returns
 * a different value from the one seen at the last lookup.
 */
namespace Ixrelin.DataSheet
{
    using System;
    using System.Collections.Generic;
    using UnityEngine;

    [Serializable]
    public class ScoreSheet : DatasheetBase
    {
        /// <summary>
        /// Holds a key and lazily caches the record that ScoreSheet.Find returns for it. Because
        /// this is a struct, GetData writes its cache into the copy it is called on, so a copy
        /// passed by value or held in a readonly field refreshes only itself.
        /// </summary>
        public struct ScoreRecordRef
        {
            private string m_id;
            private int m_dsPackIndex;
            private ScoreRecord m_ds;

            /// <summary>
            /// m_ds starts null, so the first GetData call always does a lookup, whatever the pack
            /// index is.
            /// </summary>
            public ScoreRecordRef(string id)
            {
                m_id = id;
                m_dsPackIndex = -1;
                m_ds = null;
            }

            public ScoreRecord GetData()
            {
                // A missing key leaves m_ds null, so every later call searches again until a
                // registered sheet holds the key.
                if (m_ds == null || m_dsPackIndex != Api.GetDsPackIndex())
                {
                    m_dsPackIndex = Api.GetDsPackIndex();
                    m_ds = ScoreSheet.Find(m_id);
                }

                return m_ds;
            }
        }

        /// <summary>
        /// Filled by Unity serialization. Register needs the array to be non-null and every key in
        /// it to be non-null and unique within this sheet.
        /// </summary>
        public ScoreRecord[] dataLines;

        /// <summary>
        /// Counts Register calls since this sheet entered s_SheetList. Unregister takes the sheet
        /// out only when the count would drop from 1.
        /// </summary>
        private int _refCounter;
        private Dictionary<string, ScoreRecord> _recordDic = new Dictionary<string, ScoreRecord>();

        /// <summary>
        /// Shared by every ScoreSheet instance and kept apart from the LevelSheet and ItemSheet3
        /// lists. The static lookups search sheets in the order they were first registered.
        /// </summary>
        private static List<ScoreSheet> s_SheetList = new List<ScoreSheet>();

        /// <summary>
        /// Returns null for an absent key or before Register has run. A null id makes TryGetValue
        /// throw ArgumentNullException, and the static Find screens that out first.
        /// </summary>
        public ScoreRecord FindRecord(string id)
        {
            ScoreRecord line;
            _recordDic.TryGetValue(id, out line);
            return line;
        }

        [Serializable]
        public class ScoreRecord
        {
            private int _hashCode;
            [SerializeField]
            private string key;
            [SerializeField]
            private int firstValue;
            [SerializeField]
            private int secondValue;
            [SerializeField]
            private int thirdValue;

            /// <summary>
            /// Folds a 32-bit value into 16 bits by adding its low half to its arithmetically
            /// shifted high half. For example, 0x00030005 gives 5 + 3 = 8, and -1 gives 0xffff +
            /// (-1) = 0xfffe.
            /// </summary>
            private ushort getHash(Int32 value)
            {
                return (ushort)(((value & 0xffff) + (value >> 16)) & 0xffff);
            }

            /// <summary>
            /// Caches the value of GetHashCode() in _hashCode. Register calls this for each record
            /// before indexing it.
            /// </summary>
            public void init()
            {
                _hashCode = GetHashCode();
            }

#region ValueGet

		public string GetKey()
		{
			return key;
		}

		public void SetKey(string id)
		{
			key = id;
		}

		public int GetFirstValue()
		{
			return firstValue;
		}

		public int GetSecondValue()
		{
			return secondValue;
		}

		public int GetThirdValue()
		{
			return thirdValue;
		}
#endregion
        }

        /// <summary>
        /// Number of keys indexed in this sheet alone. It is 0 before Register and after the final
        /// Unregister.
        /// </summary>
        public int getRecordNum()
        {
            return _recordDic.Count;
        }

        /// 注册sheet数据
        public override void Register()
        {
            // Clearing first lets a repeated Register rebuild the index from the current dataLines
            // instead of failing on keys it already holds.
            _recordDic.Clear();

            for (int i = 0; i < dataLines.Length; i++)
            {
                dataLines[i].init();
                // Add throws on a duplicate or null key. The dictionary then keeps the records
                // added so far, and the sheet is neither listed nor counted, because the code
                // below never runs.
                _recordDic.Add(dataLines[i].GetKey(), dataLines[i]);
            }

            // On the first Register the counter is set to 1. Example: Register twice gives 2, the
            // first Unregister lowers it to 1 with lookups still working, and the second
            // Unregister removes the sheet.
            if (!s_SheetList.Contains(this))
            {
                s_SheetList.Add(this);
                _refCounter = 1;
                return;
            }

            _refCounter += 1;
        }

        /// 注销sheet数据
        public override void Unregister()
        {
            // Unregistering a sheet that is not listed does nothing, so extra calls are harmless.
            if (s_SheetList.Contains(this))
            {
                if (_refCounter > 1)
                {
                    _refCounter -= 1;
                    return;
                }

                // Clearing the index makes FindRecord on this instance return null as well, not
                // just the static lookups.
                s_SheetList.Remove(this);
                _recordDic.Clear();
                _refCounter = 0;
            }
        }


		/// <summary>
		/// Returns the first match in registration order. If two registered sheets share a key, the
		/// record from the earlier sheet wins.
		/// </summary>
		public static ScoreRecord Find(string id)
		{
			if (string.IsNullOrEmpty(id))
			{
				return null;
			}
			for (int i = 0; i < s_SheetList.Count; i++)
			{
				ScoreRecord line = s_SheetList[i].FindRecord(id);
				if (line != null)
				{
					return line;
				}
			}
			return null;
		}

		/// <summary>
		/// Adds up per-sheet counts, so a key present in two registered sheets is counted twice.
		/// </summary>
		public static int GetRecordNum()
		{
			int recordNum = 0;
			for (int i = 0; i < s_SheetList.Count; i++)
			{
				recordNum += s_SheetList[i].getRecordNum();
			}
			return recordNum;
		}

		/// <summary>
		/// Lazy iterator that visits sheets in list order and each sheet's dictionary in its own
		/// enumeration order. Registering or unregistering a sheet while enumerating can throw
		/// InvalidOperationException from the list or dictionary enumerator. A key duplicated
		/// across sheets is yielded once per sheet.
		/// </summary>
		public static IEnumerable<ScoreRecord> GetRecords()
		{
			for (int i = 0; i < s_SheetList.Count; i++)
			{
				foreach (var item in s_SheetList[i]._recordDic)
				{
					 yield return item.Value;
				}
			}
		}
    }


    [Serializable]
    public class LevelSheet : DatasheetBase
    {
        /// <summary>
        /// Same caching and copy rules as ScoreRecordRef, but the lookup goes through
        /// LevelSheet.Find.
        /// </summary>
        public struct LevelRecordRef
        {
            private string m_id;
            private int m_dsPackIndex;
            private LevelRecord m_ds;

            public LevelRecordRef(string id)
            {
                m_id = id;
                m_dsPackIndex = -1;
                m_ds = null;
            }

            public LevelRecord GetData()
            {
                if (m_ds == null || m_dsPackIndex != Api.GetDsPackIndex())
                {
                    m_dsPackIndex = Api.GetDsPackIndex();
                    m_ds = LevelSheet.Find(m_id);
                }

                return m_ds;
            }
        }

        public LevelRecord[] dataLines;

        private int _refCounter;
        private Dictionary<string, LevelRecord> _recordDic = new Dictionary<string, LevelRecord>();

        /// <summary>
        /// A separate static list from ScoreSheet's, so LevelSheet lookups never see ScoreSheet
        /// records.
        /// </summary>
        private static List<LevelSheet> s_SheetList = new List<LevelSheet>();

        public LevelRecord FindRecord(string id)
        {
            LevelRecord line;
            _recordDic.TryGetValue(id, out line);
            return line;
        }

        [Serializable]
        public class LevelRecord
        {
            private int _hashCode;
            [SerializeField]
            private string key;
            [SerializeField]
            private string title;
            [SerializeField]
            private byte rank;
            [SerializeField]
            private byte grade;
            [SerializeField]
            private float weight;
            [SerializeField]
            private float scale;
            [SerializeField]
            private float ratio;
            [SerializeField]
            private string summary;
            [SerializeField]
            private string description;
            [SerializeField]
            private byte tier;
            /// <summary>
            /// These eight-element defaults apply only to records built in code. Serialized data
            /// replaces the arrays, so their real lengths come from the Count methods.
            /// </summary>
            [SerializeField]
            private string[] tags = new string[8];
            [SerializeField]
            private string[] aliases = new string[8];
            [SerializeField]
            private string[] notes = new string[8];
            [SerializeField]
            private string[] labels = new string[8];
            [SerializeField]
            private string[] codes = new string[8];
            [SerializeField]
            private string[] icons = new string[8];

            private ushort getHash(Int32 value)
            {
                return (ushort)(((value & 0xffff) + (value >> 16)) & 0xffff);
            }

            public void init()
            {
                _hashCode = GetHashCode();
            }

#region ValueGet

		public string GetKey()
		{
			return key;
		}

		public void SetKey(string id)
		{
			key = id;
		}

		public string GetTitle()
		{
			return title;
		}

		/// <summary>
		/// GetTag0 to GetTag7 use fixed indices. Any index at or past the array's actual length
		/// returns String.Empty, while an in-range slot that holds null returns null.
		/// </summary>
		public string GetTag0()
		{
			return GetTag(0);
		}

		public string GetTag1()
		{
			return GetTag(1);
		}

		public string GetTag2()
		{
			return GetTag(2);
		}

		public string GetTag3()
		{
			return GetTag(3);
		}

		public string GetTag4()
		{
			return GetTag(4);
		}

		public string GetTag5()
		{
			return GetTag(5);
		}

		public string GetTag6()
		{
			return GetTag(6);
		}

		public string GetTag7()
		{
			return GetTag(7);
		}

		public byte GetRank()
		{
			return rank;
		}

		public byte GetGrade()
		{
			return grade;
		}

		public float GetWeight()
		{
			return weight;
		}

		public float GetScale()
		{
			return scale;
		}

		public float GetRatio()
		{
			return ratio;
		}

		public string GetSummary()
		{
			return summary;
		}

		public string GetDescription()
		{
			return description;
		}

		public byte GetTier()
		{
			return tier;
		}

		public string GetAlias0()
		{
			return GetAlias(0);
		}

		public string GetAlias1()
		{
			return GetAlias(1);
		}

		public string GetAlias2()
		{
			return GetAlias(2);
		}

		public string GetAlias3()
		{
			return GetAlias(3);
		}

		public string GetAlias4()
		{
			return GetAlias(4);
		}

		public string GetAlias5()
		{
			return GetAlias(5);
		}

		public string GetAlias6()
		{
			return GetAlias(6);
		}

		public string GetAlias7()
		{
			return GetAlias(7);
		}

		public string GetNote0()
		{
			return GetNote(0);
		}

		public string GetLabel0()
		{
			return GetLabel(0);
		}

		public string GetCode0()
		{
			return GetCode(0);
		}

		public string GetIcon0()
		{
			return GetIcon(0);
		}

		public string GetNote1()
		{
			return GetNote(1);
		}

		public string GetLabel1()
		{
			return GetLabel(1);
		}

		public string GetCode1()
		{
			return GetCode(1);
		}

		public string GetIcon1()
		{
			return GetIcon(1);
		}

		public string GetNote2()
		{
			return GetNote(2);
		}

		public string GetLabel2()
		{
			return GetLabel(2);
		}

		public string GetCode2()
		{
			return GetCode(2);
		}

		public string GetIcon2()
		{
			return GetIcon(2);
		}

		public string GetNote3()
		{
			return GetNote(3);
		}

		public string GetLabel3()
		{
			return GetLabel(3);
		}

		public string GetCode3()
		{
			return GetCode(3);
		}

		public string GetIcon3()
		{
			return GetIcon(3);
		}

		public string GetNote4()
		{
			return GetNote(4);
		}

		public string GetLabel4()
		{
			return GetLabel(4);
		}

		public string GetCode4()
		{
			return GetCode(4);
		}

		public string GetIcon4()
		{
			return GetIcon(4);
		}

		public string GetNote5()
		{
			return GetNote(5);
		}

		public string GetLabel5()
		{
			return GetLabel(5);
		}

		public string GetCode5()
		{
			return GetCode(5);
		}

		public string GetIcon5()
		{
			return GetIcon(5);
		}

		public string GetNote6()
		{
			return GetNote(6);
		}

		public string GetLabel6()
		{
			return GetLabel(6);
		}

		public string GetCode6()
		{
			return GetCode(6);
		}

		public string GetIcon6()
		{
			return GetIcon(6);
		}

		public string GetNote7()
		{
			return GetNote(7);
		}

		public string GetLabel7()
		{
			return GetLabel(7);
		}

		public string GetCode7()
		{
			return GetCode(7);
		}

		public string GetIcon7()
		{
			return GetIcon(7);
		}
		/// <summary>
		/// Example: with tags of length 8, GetTag(8) and GetTag(-1) return String.Empty and
		/// GetTag(7) returns the last slot. The same bounds rule holds for GetAlias, GetNote,
		/// GetLabel, GetCode and GetIcon.
		/// </summary>
		public string GetTag(int index)
        {
			if(index < 0 || index >= tags.Length)
			{
				return String.Empty;
			}
			return tags[index];
        }

		/// <summary>
		/// Returns the array length, including empty or null slots, so it is not a count of filled
		/// tags.
		/// </summary>
		public int CountTags()
        {
            return tags.Length;
        }

		public string GetAlias(int index)
        {
			if(index < 0 || index >= aliases.Length)
			{
				return String.Empty;
			}
			return aliases[index];
        }

		public int CountAliases()
        {
            return aliases.Length;
        }

		public string GetNote(int index)
        {
			if(index < 0 || index >= notes.Length)
			{
				return String.Empty;
			}
			return notes[index];
        }

		public int CountNotes()
        {
            return notes.Length;
        }

		public string GetLabel(int index)
        {
			if(index < 0 || index >= labels.Length)
			{
				return String.Empty;
			}
			return labels[index];
        }

		public int CountLabels()
        {
            return labels.Length;
        }

		public string GetCode(int index)
        {
			if(index < 0 || index >= codes.Length)
			{
				return String.Empty;
			}
			return codes[index];
        }

		public int CountCodes()
        {
            return codes.Length;
        }

		public string GetIcon(int index)
        {
			if(index < 0 || index >= icons.Length)
			{
				return String.Empty;
			}
			return icons[index];
        }

		public int CountIcons()
        {
            return icons.Length;
        }
#endregion
        }

        public int getRecordNum()
        {
            return _recordDic.Count;
        }

        /// 注册sheet数据
        public override void Register()
        {
            // Same rebuild, duplicate-key and ref-count rules as ScoreSheet.Register.
            _recordDic.Clear();

            for (int i = 0; i < dataLines.Length; i++)
            {
                dataLines[i].init();
                _recordDic.Add(dataLines[i].GetKey(), dataLines[i]);
            }

            if (!s_SheetList.Contains(this))
            {
                s_SheetList.Add(this);
                _refCounter = 1;
                return;
            }

            _refCounter += 1;
        }

        /// 注销sheet数据
        public override void Unregister()
        {
            // Same countdown as ScoreSheet.Unregister: only the last call removes the sheet and
            // clears its index.
            if (s_SheetList.Contains(this))
            {
                if (_refCounter > 1)
                {
                    _refCounter -= 1;
                    return;
                }

                s_SheetList.Remove(this);
                _recordDic.Clear();
                _refCounter = 0;
            }
        }


		/// <summary>
		/// Null or empty ids return null without touching any sheet. Otherwise the first LevelSheet
		/// in registration order that holds the key wins.
		/// </summary>
		public static LevelRecord Find(string id)
		{
			if (string.IsNullOrEmpty(id))
			{
				return null;
			}
			for (int i = 0; i < s_SheetList.Count; i++)
			{
				LevelRecord line = s_SheetList[i].FindRecord(id);
				if (line != null)
				{
					return line;
				}
			}
			return null;
		}

		public static int GetRecordNum()
		{
			int recordNum = 0;
			for (int i = 0; i < s_SheetList.Count; i++)
			{
				recordNum += s_SheetList[i].getRecordNum();
			}
			return recordNum;
		}

		/// <summary>
		/// Lazy, like ScoreSheet.GetRecords. Changing registration during enumeration can throw,
		/// and keys shared by sheets are yielded more than once.
		/// </summary>
		public static IEnumerable<LevelRecord> GetRecords()
		{
			for (int i = 0; i < s_SheetList.Count; i++)
			{
				foreach (var item in s_SheetList[i]._recordDic)
				{
					 yield return item.Value;
				}
			}
		}
    }


    [Serializable]
    public class ItemSheet3 : DatasheetBase
    {
        /// <summary>
        /// Same cached lookup as ScoreRecordRef, resolved through ItemSheet3.Find.
        /// </summary>
        public struct ItemRecordRef
        {
            private string m_id;
            private int m_dsPackIndex;
            private ItemRecord m_ds;

            public ItemRecordRef(string id)
            {
                m_id = id;
                m_dsPackIndex = -1;
                m_ds = null;
            }

            public ItemRecord GetData()
            {
                if (m_ds == null || m_dsPackIndex != Api.GetDsPackIndex())
                {
                    m_dsPackIndex = Api.GetDsPackIndex();
                    m_ds = ItemSheet3.Find(m_id);
                }

                return m_ds;
            }
        }

        public ItemRecord[] dataLines;

        private int _refCounter;
        private Dictionary<string, ItemRecord> _recordDic = new Dictionary<string, ItemRecord>();

        /// <summary>
        /// Static list belonging to ItemSheet3 alone. Only sheets of this class take part in its
        /// static lookups.
        /// </summary>
        private static List<ItemSheet3> s_SheetList = new List<ItemSheet3>();

        public ItemRecord FindRecord(string id)
        {
            ItemRecord line;
            _recordDic.TryGetValue(id, out line);
            return line;
        }

        [Serializable]
        public class ItemRecord
        {
            private int _hashCode;
            [SerializeField]
            private string key;
            [SerializeField]
            private int value;

            /// <summary>
            /// The parameter named value hides the record's value field inside this method, so the
            /// fold below uses only the argument.
            /// </summary>
            private ushort getHash(Int32 value)
            {
                return (ushort)(((value & 0xffff) + (value >> 16)) & 0xffff);
            }

            public void init()
            {
                _hashCode = GetHashCode();
            }

#region ValueGet

		public string GetKey()
		{
			return key;
		}

		public void SetKey(string id)
		{
			key = id;
		}

		public int GetValue()
		{
			return value;
		}
#endregion
        }

        public int getRecordNum()
        {
            return _recordDic.Count;
        }

        /// 注册sheet数据
        public override void Register()
        {
            _recordDic.Clear();

            for (int i = 0; i < dataLines.Length; i++)
            {
                dataLines[i].init();
                // A duplicate or null key throws here, as in ScoreSheet.Register, and leaves the
                // sheet unlisted.
                _recordDic.Add(dataLines[i].GetKey(), dataLines[i]);
            }

            if (!s_SheetList.Contains(this))
            {
                s_SheetList.Add(this);
                _refCounter = 1;
                return;
            }

            _refCounter += 1;
        }

        /// 注销sheet数据
        public override void Unregister()
        {
            // The sheet stays findable until the number of Unregister calls matches the number of
            // Register calls.
            if (s_SheetList.Contains(this))
            {
                if (_refCounter > 1)
                {
                    _refCounter -= 1;
                    return;
                }

                s_SheetList.Remove(this);
                _recordDic.Clear();
                _refCounter = 0;
            }
        }


		/// <summary>
		/// First match across registered ItemSheet3 instances, or null for a missing, null or empty
		/// id.
		/// </summary>
		public static ItemRecord Find(string id)
		{
			if (string.IsNullOrEmpty(id))
			{
				return null;
			}
			for (int i = 0; i < s_SheetList.Count; i++)
			{
				ItemRecord line = s_SheetList[i].FindRecord(id);
				if (line != null)
				{
					return line;
				}
			}
			return null;
		}

		public static int GetRecordNum()
		{
			int recordNum = 0;
			for (int i = 0; i < s_SheetList.Count; i++)
			{
				recordNum += s_SheetList[i].getRecordNum();
			}
			return recordNum;
		}

		/// <summary>
		/// Yields every indexed record of every registered sheet, so duplicates across sheets
		/// appear more than once.
		/// </summary>
		public static IEnumerable<ItemRecord> GetRecords()
		{
			for (int i = 0; i < s_SheetList.Count; i++)
			{
				foreach (var item in s_SheetList[i]._recordDic)
				{
					 yield return item.Value;
				}
			}
		}
    }

}
