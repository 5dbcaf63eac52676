/*
 * Registers serialized record sheets in a static list and looks up records by string ID across all
 * of them. Register builds each sheet's ID dictionary from dataLines and counts repeated
 * registrations. Unregister undoes one registration and drops the sheet on the last one. The
 * static Find, GetRecordNum and GetRecords walk the list in registration order, so a sheet's
 * records are only visible after Register. SheetRecordRef caches one lookup and repeats it when
 * Api.GetDsPackIndex() changes, while each SheetRecord holds an ID, a name and three string arrays
 * read through bounds-checked getters.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Ixrelin.DataSheet
{
	[System.Serializable]
	public class RecordSheet5 : DatasheetBase
	{
		/// <summary>
		/// Caches the result of the static Find for one ID. Because this is a struct, it is copied
		/// on assignment, so the cache that GetData fills lives only in the copy it was called on.
		/// A default-constructed value has a null ID and always resolves to null.
		/// </summary>
		public struct SheetRecordRef
		{
			private string m_id;
			/// <summary>
			/// Holds the value of Api.GetDsPackIndex() at the last lookup. The constructor's -1,
			/// together with the null m_ds, makes the first GetData call do a lookup.
			/// </summary>
			private int m_dsPackIndex;
			private RecordSheet5.SheetRecord m_ds;
			public SheetRecordRef(string id)
			{
				this.m_id = id;
				this.m_dsPackIndex = -1;
				this.m_ds = null;
			}
			/// <summary>
			/// Returns the cached record or null. The record is the same object held in the sheet's
			/// dataLines, so changes made through it show in every other lookup of that ID.
			/// </summary>
			public RecordSheet5.SheetRecord GetData()
			{
				// Looks up again when nothing is cached or when the pack index differs from the
				// recorded one. A failed lookup leaves m_ds null, so every later call repeats the
				// search until the ID is registered.
				if (m_ds == null || m_dsPackIndex != Api.GetDsPackIndex())
				{
					m_dsPackIndex = Api.GetDsPackIndex();
					m_ds = RecordSheet5.Find(m_id);
				}
				return m_ds;
			}
		}
		/// <summary>
		/// Holds the serialized rows. Register indexes all of them, so this array must be non-null
		/// and every row needs a distinct, non-null ID.
		/// </summary>
		public RecordSheet5.SheetRecord[] dataLines;
		/// <summary>
		/// Counts Register calls not yet matched by Unregister while this sheet is in s_SheetList.
		/// </summary>
		private int _refCounter;
		private Dictionary<string, RecordSheet5.SheetRecord> _recordDic = new Dictionary<string, RecordSheet5.SheetRecord>();
		/// <summary>
		/// Shared by every instance. The order of registration decides which sheet answers first in
		/// Find and which comes first in GetRecords.
		/// </summary>
		private static List<RecordSheet5> s_SheetList = new List<RecordSheet5>();
		/// <summary>
		/// Looks up in this sheet only and returns null on a miss. Unlike the static Find, it has
		/// no null check, and Dictionary.TryGetValue throws ArgumentNullException for a null ID.
		/// </summary>
		public RecordSheet5.SheetRecord find(string id)
		{
			RecordSheet5.SheetRecord result;
			this._recordDic.TryGetValue(id, out result);
			return result;
		}
		/// <summary>
		/// Counts indexed records, which is zero before Register and after the last Unregister,
		/// whatever dataLines holds.
		/// </summary>
		public int getRecordNum()
		{
			return this._recordDic.Count;
		}
		public override void Register()
		{
			// Clearing first lets a repeated Register rebuild the index from the current dataLines
			// without duplicate-key errors left over from the previous pass.
			this._recordDic.Clear();
			for (int i = 0; i < this.dataLines.Length; i++)
			{
				this.dataLines[i].init();
				// Dictionary.Add throws ArgumentException on a duplicate ID and
				// ArgumentNullException on a null one. Either exception aborts before the sheet
				// joins s_SheetList and leaves the dictionary partly filled.
				this._recordDic.Add(this.dataLines[i].GetId(), this.dataLines[i]);
			}
			// The first registration adds the sheet and starts the count at 1, and later calls
			// only increment it. Example: Register followed by Register gives a count of 2, and it
			// then takes two Unregister calls to remove the sheet.
			if (!RecordSheet5.s_SheetList.Contains(this))
			{
				RecordSheet5.s_SheetList.Add(this);
				this._refCounter = 1;
				return;
			}
			// A repeated registration still rebuilds the dictionary above before the count goes
			// up.
			this._refCounter++;
		}
		public override void Unregister()
		{
			// A sheet not in the list is ignored, so extra Unregister calls change nothing.
			if (RecordSheet5.s_SheetList.Contains(this))
			{
				// A count above 1 means other registrations remain, so the method only decrements
				// and leaves the dictionary intact. Example: a count of 2 becomes 1 and the sheet
				// stays listed.
				if (this._refCounter > 1)
				{
					this._refCounter--;
					return;
				}
				// On the last registration the sheet leaves the static list and its index is
				// emptied. Its records then vanish from Find, GetRecordNum and GetRecords, and
				// also from its own find.
				RecordSheet5.s_SheetList.Remove(this);
				this._recordDic.Clear();
				this._refCounter = 0;
			}
		}
		public static RecordSheet5.SheetRecord Find(string id)
		{
			// Returns null for a null or empty ID before any dictionary is touched, which also
			// keeps find from ever receiving null.
			if (string.IsNullOrEmpty(id))
			{
				return null;
			}
			// Sheets are searched in registration order and the first hit wins, so an ID present
			// in two sheets resolves to the one registered earlier.
			for (int i = 0; i < RecordSheet5.s_SheetList.Count; i++)
			{
				RecordSheet5.SheetRecord record = RecordSheet5.s_SheetList[i].find(id);
				if (record != null)
				{
					return record;
				}
			}
			return null;
		}
		public static int GetRecordNum()
		{
			// Sums the per-sheet counts. An ID that appears in two sheets is counted twice, so the
			// total can exceed the number of distinct IDs that Find can reach.
			int num = 0;
			for (int i = 0; i < RecordSheet5.s_SheetList.Count; i++)
			{
				num += RecordSheet5.s_SheetList[i].getRecordNum();
			}
			return num;
		}
		/// <summary>
		/// Works as a lazy iterator, so nothing runs until enumeration starts and sheets are read
		/// as it advances. It yields every record of each registered sheet, sheet by sheet in list
		/// order and within a sheet in dictionary order, and it yields duplicates across sheets
		/// too.
		/// </summary>
		public static IEnumerable<RecordSheet5.SheetRecord> GetRecords()
		{
			int i = 0;
			// Count is re-read on each pass, so a sheet added to the list during enumeration is
			// still reached.
			while (i < RecordSheet5.s_SheetList.Count)
			{
				// Registering a sheet again while its dictionary is being walked modifies that
				// dictionary, and the next MoveNext then throws InvalidOperationException. The
				// using block disposes the enumerator even if the caller stops early.
				using (Dictionary<string, RecordSheet5.SheetRecord>.Enumerator enumerator = RecordSheet5.s_SheetList[i]._recordDic.GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
						yield return enumerator.Current.Value;
					}
				}
				i++;
			}
			yield break;
		}
		/// <summary>
		/// Holds a record with an ID, a name and three string arrays. Element access goes through
		/// GetListA, GetListB and GetListC, which check bounds.
		/// </summary>
		[System.Serializable]
		public class SheetRecord
		{
			private int _instanceHash;
			[SerializeField]
			private string m5499780839657bf3967ff17b2e110cab;
			[SerializeField]
			private string m42ad9e0a75143a90b3e0650bb26402a8;
			[SerializeField]
			private string[] mb079d7388403daaa5b83df84e65e9c34 = new string[64];
			[SerializeField]
			private string[] m6465798ff065a222f4639175ed97fc81 = new string[32];
			[SerializeField]
			private string[] m6a4368b5fe6aba2db679cb8d847e76b1 = new string[64];
			private ushort getHash(int value)
			{
				return (ushort)((value & 65535) + (value >> 16 & 65535));
			}
			/// <summary>
			/// Register calls this for each row before it is indexed.
			/// </summary>
			public void init()
			{
				this._instanceHash = base.GetHashCode();
			}
			public string GetId()
			{
				return this.m5499780839657bf3967ff17b2e110cab;
			}
			/// <summary>
			/// Changing the ID after Register does not re-key _recordDic, so the record stays filed
			/// under its old ID until the next Register.
			/// </summary>
			public void SetId(string id)
			{
				this.m5499780839657bf3967ff17b2e110cab = id;
			}
			public string GetName()
			{
				return this.m42ad9e0a75143a90b3e0650bb26402a8;
			}
			/// <summary>
			/// The numbered getters cover fixed indexes: 0 to 63 for A and C, and 0 to 31 for B. An
			/// index beyond the current array length returns string.Empty rather than throwing.
			/// </summary>
			public string GetListA0()
			{
				return this.GetListA(0);
			}
			public string GetListA1()
			{
				return this.GetListA(1);
			}
			public string GetListA2()
			{
				return this.GetListA(2);
			}
			public string GetListA3()
			{
				return this.GetListA(3);
			}
			public string GetListA4()
			{
				return this.GetListA(4);
			}
			public string GetListA5()
			{
				return this.GetListA(5);
			}
			public string GetListA6()
			{
				return this.GetListA(6);
			}
			public string GetListA7()
			{
				return this.GetListA(7);
			}
			public string GetListA8()
			{
				return this.GetListA(8);
			}
			public string GetListA9()
			{
				return this.GetListA(9);
			}
			public string GetListA10()
			{
				return this.GetListA(10);
			}
			public string GetListA11()
			{
				return this.GetListA(11);
			}
			public string GetListA12()
			{
				return this.GetListA(12);
			}
			public string GetListA13()
			{
				return this.GetListA(13);
			}
			public string GetListA14()
			{
				return this.GetListA(14);
			}
			public string GetListA15()
			{
				return this.GetListA(15);
			}
			public string GetListA16()
			{
				return this.GetListA(16);
			}
			public string GetListA17()
			{
				return this.GetListA(17);
			}
			public string GetListA18()
			{
				return this.GetListA(18);
			}
			public string GetListA19()
			{
				return this.GetListA(19);
			}
			public string GetListA20()
			{
				return this.GetListA(20);
			}
			public string GetListA21()
			{
				return this.GetListA(21);
			}
			public string GetListA22()
			{
				return this.GetListA(22);
			}
			public string GetListA23()
			{
				return this.GetListA(23);
			}
			public string GetListA24()
			{
				return this.GetListA(24);
			}
			public string GetListA25()
			{
				return this.GetListA(25);
			}
			public string GetListA26()
			{
				return this.GetListA(26);
			}
			public string GetListA27()
			{
				return this.GetListA(27);
			}
			public string GetListA28()
			{
				return this.GetListA(28);
			}
			public string GetListA29()
			{
				return this.GetListA(29);
			}
			public string GetListA30()
			{
				return this.GetListA(30);
			}
			public string GetListA31()
			{
				return this.GetListA(31);
			}
			public string GetListA32()
			{
				return this.GetListA(32);
			}
			public string GetListA33()
			{
				return this.GetListA(33);
			}
			public string GetListA34()
			{
				return this.GetListA(34);
			}
			public string GetListA35()
			{
				return this.GetListA(35);
			}
			public string GetListA36()
			{
				return this.GetListA(36);
			}
			public string GetListA37()
			{
				return this.GetListA(37);
			}
			public string GetListA38()
			{
				return this.GetListA(38);
			}
			public string GetListA39()
			{
				return this.GetListA(39);
			}
			public string GetListA40()
			{
				return this.GetListA(40);
			}
			public string GetListA41()
			{
				return this.GetListA(41);
			}
			public string GetListA42()
			{
				return this.GetListA(42);
			}
			public string GetListA43()
			{
				return this.GetListA(43);
			}
			public string GetListA44()
			{
				return this.GetListA(44);
			}
			public string GetListA45()
			{
				return this.GetListA(45);
			}
			public string GetListA46()
			{
				return this.GetListA(46);
			}
			public string GetListA47()
			{
				return this.GetListA(47);
			}
			public string GetListA48()
			{
				return this.GetListA(48);
			}
			public string GetListA49()
			{
				return this.GetListA(49);
			}
			public string GetListA50()
			{
				return this.GetListA(50);
			}
			public string GetListA51()
			{
				return this.GetListA(51);
			}
			public string GetListA52()
			{
				return this.GetListA(52);
			}
			public string GetListA53()
			{
				return this.GetListA(53);
			}
			public string GetListA54()
			{
				return this.GetListA(54);
			}
			public string GetListA55()
			{
				return this.GetListA(55);
			}
			public string GetListA56()
			{
				return this.GetListA(56);
			}
			public string GetListA57()
			{
				return this.GetListA(57);
			}
			public string GetListA58()
			{
				return this.GetListA(58);
			}
			public string GetListA59()
			{
				return this.GetListA(59);
			}
			public string GetListA60()
			{
				return this.GetListA(60);
			}
			public string GetListA61()
			{
				return this.GetListA(61);
			}
			public string GetListA62()
			{
				return this.GetListA(62);
			}
			public string GetListA63()
			{
				return this.GetListA(63);
			}
			public string GetListB0()
			{
				return this.GetListB(0);
			}
			public string GetListB1()
			{
				return this.GetListB(1);
			}
			public string GetListB2()
			{
				return this.GetListB(2);
			}
			public string GetListB3()
			{
				return this.GetListB(3);
			}
			public string GetListB4()
			{
				return this.GetListB(4);
			}
			public string GetListB5()
			{
				return this.GetListB(5);
			}
			public string GetListB6()
			{
				return this.GetListB(6);
			}
			public string GetListB7()
			{
				return this.GetListB(7);
			}
			public string GetListB8()
			{
				return this.GetListB(8);
			}
			public string GetListB9()
			{
				return this.GetListB(9);
			}
			public string GetListB10()
			{
				return this.GetListB(10);
			}
			public string GetListB11()
			{
				return this.GetListB(11);
			}
			public string GetListB12()
			{
				return this.GetListB(12);
			}
			public string GetListB13()
			{
				return this.GetListB(13);
			}
			public string GetListB14()
			{
				return this.GetListB(14);
			}
			public string GetListB15()
			{
				return this.GetListB(15);
			}
			public string GetListB16()
			{
				return this.GetListB(16);
			}
			public string GetListB17()
			{
				return this.GetListB(17);
			}
			public string GetListB18()
			{
				return this.GetListB(18);
			}
			public string GetListB19()
			{
				return this.GetListB(19);
			}
			public string GetListB20()
			{
				return this.GetListB(20);
			}
			public string GetListB21()
			{
				return this.GetListB(21);
			}
			public string GetListB22()
			{
				return this.GetListB(22);
			}
			public string GetListB23()
			{
				return this.GetListB(23);
			}
			public string GetListB24()
			{
				return this.GetListB(24);
			}
			public string GetListB25()
			{
				return this.GetListB(25);
			}
			public string GetListB26()
			{
				return this.GetListB(26);
			}
			public string GetListB27()
			{
				return this.GetListB(27);
			}
			public string GetListB28()
			{
				return this.GetListB(28);
			}
			public string GetListB29()
			{
				return this.GetListB(29);
			}
			public string GetListB30()
			{
				return this.GetListB(30);
			}
			public string GetListB31()
			{
				return this.GetListB(31);
			}
			public string GetListC0()
			{
				return this.GetListC(0);
			}
			public string GetListC1()
			{
				return this.GetListC(1);
			}
			public string GetListC2()
			{
				return this.GetListC(2);
			}
			public string GetListC3()
			{
				return this.GetListC(3);
			}
			public string GetListC4()
			{
				return this.GetListC(4);
			}
			public string GetListC5()
			{
				return this.GetListC(5);
			}
			public string GetListC6()
			{
				return this.GetListC(6);
			}
			public string GetListC7()
			{
				return this.GetListC(7);
			}
			public string GetListC8()
			{
				return this.GetListC(8);
			}
			public string GetListC9()
			{
				return this.GetListC(9);
			}
			public string GetListC10()
			{
				return this.GetListC(10);
			}
			public string GetListC11()
			{
				return this.GetListC(11);
			}
			public string GetListC12()
			{
				return this.GetListC(12);
			}
			public string GetListC13()
			{
				return this.GetListC(13);
			}
			public string GetListC14()
			{
				return this.GetListC(14);
			}
			public string GetListC15()
			{
				return this.GetListC(15);
			}
			public string GetListC16()
			{
				return this.GetListC(16);
			}
			public string GetListC17()
			{
				return this.GetListC(17);
			}
			public string GetListC18()
			{
				return this.GetListC(18);
			}
			public string GetListC19()
			{
				return this.GetListC(19);
			}
			public string GetListC20()
			{
				return this.GetListC(20);
			}
			public string GetListC21()
			{
				return this.GetListC(21);
			}
			public string GetListC22()
			{
				return this.GetListC(22);
			}
			public string GetListC23()
			{
				return this.GetListC(23);
			}
			public string GetListC24()
			{
				return this.GetListC(24);
			}
			public string GetListC25()
			{
				return this.GetListC(25);
			}
			public string GetListC26()
			{
				return this.GetListC(26);
			}
			public string GetListC27()
			{
				return this.GetListC(27);
			}
			public string GetListC28()
			{
				return this.GetListC(28);
			}
			public string GetListC29()
			{
				return this.GetListC(29);
			}
			public string GetListC30()
			{
				return this.GetListC(30);
			}
			public string GetListC31()
			{
				return this.GetListC(31);
			}
			public string GetListC32()
			{
				return this.GetListC(32);
			}
			public string GetListC33()
			{
				return this.GetListC(33);
			}
			public string GetListC34()
			{
				return this.GetListC(34);
			}
			public string GetListC35()
			{
				return this.GetListC(35);
			}
			public string GetListC36()
			{
				return this.GetListC(36);
			}
			public string GetListC37()
			{
				return this.GetListC(37);
			}
			public string GetListC38()
			{
				return this.GetListC(38);
			}
			public string GetListC39()
			{
				return this.GetListC(39);
			}
			public string GetListC40()
			{
				return this.GetListC(40);
			}
			public string GetListC41()
			{
				return this.GetListC(41);
			}
			public string GetListC42()
			{
				return this.GetListC(42);
			}
			public string GetListC43()
			{
				return this.GetListC(43);
			}
			public string GetListC44()
			{
				return this.GetListC(44);
			}
			public string GetListC45()
			{
				return this.GetListC(45);
			}
			public string GetListC46()
			{
				return this.GetListC(46);
			}
			public string GetListC47()
			{
				return this.GetListC(47);
			}
			public string GetListC48()
			{
				return this.GetListC(48);
			}
			public string GetListC49()
			{
				return this.GetListC(49);
			}
			public string GetListC50()
			{
				return this.GetListC(50);
			}
			public string GetListC51()
			{
				return this.GetListC(51);
			}
			public string GetListC52()
			{
				return this.GetListC(52);
			}
			public string GetListC53()
			{
				return this.GetListC(53);
			}
			public string GetListC54()
			{
				return this.GetListC(54);
			}
			public string GetListC55()
			{
				return this.GetListC(55);
			}
			public string GetListC56()
			{
				return this.GetListC(56);
			}
			public string GetListC57()
			{
				return this.GetListC(57);
			}
			public string GetListC58()
			{
				return this.GetListC(58);
			}
			public string GetListC59()
			{
				return this.GetListC(59);
			}
			public string GetListC60()
			{
				return this.GetListC(60);
			}
			public string GetListC61()
			{
				return this.GetListC(61);
			}
			public string GetListC62()
			{
				return this.GetListC(62);
			}
			public string GetListC63()
			{
				return this.GetListC(63);
			}
			public string GetListA(int index)
			{
				// An out-of-range index returns string.Empty, while an in-range slot that was
				// never filled returns null. Example: with a 10-element array, GetListA(12) and
				// GetListA12 both return an empty string, and GetListA(3) returns whatever slot 3
				// holds, possibly null.
				if (index < 0 || index >= this.mb079d7388403daaa5b83df84e65e9c34.Length)
				{
					return string.Empty;
				}
				return this.mb079d7388403daaa5b83df84e65e9c34[index];
			}
			/// <summary>
			/// Reports the array's length, not how many of its slots are filled.
			/// </summary>
			public int CountListA()
			{
				return this.mb079d7388403daaa5b83df84e65e9c34.Length;
			}
			public string GetListB(int index)
			{
				// Applies the same bounds rule as GetListA to the B array, so indexes at or past
				// its length, such as 32 on a fresh record, return string.Empty.
				if (index < 0 || index >= this.m6465798ff065a222f4639175ed97fc81.Length)
				{
					return string.Empty;
				}
				return this.m6465798ff065a222f4639175ed97fc81[index];
			}
			public int CountListB()
			{
				return this.m6465798ff065a222f4639175ed97fc81.Length;
			}
			public string GetListC(int index)
			{
				// Applies the same bounds rule to the C array.
				if (index < 0 || index >= this.m6a4368b5fe6aba2db679cb8d847e76b1.Length)
				{
					return string.Empty;
				}
				return this.m6a4368b5fe6aba2db679cb8d847e76b1[index];
			}
			public int CountListC()
			{
				return this.m6a4368b5fe6aba2db679cb8d847e76b1.Length;
			}
			// A region's route locks and boss encounters.
			public int CountRouteLocks() { return CountListA(); }
			/// <summary>
			/// The route-lock accessors read the A array and the boss-encounter accessors read the
			/// B array. The C array has no named accessor here, only the indexed and numbered ones.
			/// </summary>
			public string GetRouteLockAt(int index) { return GetListA(index); }
			public int CountBossEncounts() { return CountListB(); }
			public string GetBossEncountAt(int index) { return GetListB(index); }
		}
	}
}
