/*
 * Holds a serialized table of records, each keyed by a string id and carrying a title plus three
 * string arrays, and makes registered tables searchable through static lookups. Register builds a
 * per-instance dictionary from dataLines and adds the instance to a shared static list with a
 * reference count. Unregister counts that down and, at the last release, drops the instance and
 * empties its dictionary. The static Find, GetRecordNum and GetRecords walk the shared list in
 * registration order, so a table is visible to them only between its first Register and its final
 * Unregister. SheetRecordRef sits on top of Find and caches one record until the value from
 * Api.GetDsPackIndex changes.
 */
using System.Collections.Generic;
using UnityEngine;
namespace Ixrelin.DataSheet
{
	/// <summary>
	/// Each instance owns its own dictionary and reference count, while the static list is shared
	/// by all instances, so every static query sees the combined contents of whichever instances
	/// are registered at that moment.
	/// </summary>
	[System.Serializable]
	public class RecordSheet16 : DatasheetBase
	{
		/// <summary>
		/// Handle to one record by id that looks it up lazily. GetData writes the cache fields, and
		/// because this is a struct the cached record lives only in the copy GetData is called on.
		/// A copy taken before the first call, or a call made through a temporary copy, repeats the
		/// lookup.
		/// </summary>
		public struct SheetRecordRef
		{
			/// <summary>
			/// The id passed to Find; a default-constructed struct leaves this null, and Find then
			/// returns null without searching.
			/// </summary>
			private string m_id;
			/// <summary>
			/// Holds the Api.GetDsPackIndex value seen at the last lookup; GetData compares against
			/// it on every call, and a change invalidates the cached record.
			/// </summary>
			private int m_dsPackIndex;
			private RecordSheet16.SheetRecord m_ds;
			/// <summary>
			/// Only stores the id and performs no lookup, so the struct can be built before any
			/// sheet is registered.
			/// </summary>
			public SheetRecordRef(string id)
			{
				this.m_id = id;
				this.m_dsPackIndex = -1;
				this.m_ds = null;
			}
			public RecordSheet16.SheetRecord GetData()
			{
				// The lookup reruns when nothing is cached or when Api.GetDsPackIndex reports a
				// value different from the last lookup. A miss leaves m_ds null, so an id that is
				// not registered is searched again on every call. A record found once is kept
				// until that index changes, even if its sheet has since been unregistered.
				if (this.m_ds == null || this.m_dsPackIndex != Api.GetDsPackIndex())
				{
					this.m_dsPackIndex = Api.GetDsPackIndex();
					this.m_ds = RecordSheet16.Find(this.m_id);
				}
				return this.m_ds;
			}
		}
		/// <summary>
		/// One row of the table. Unity serializes the private fields marked SerializeField, so the
		/// array sizes in their initializers hold only until serialized data replaces them. Every
		/// numbered getter goes through a bounds-checked ...At method that reads the current array
		/// length.
		/// </summary>
		[System.Serializable]
		public class SheetRecord
		{
			/// <summary>
			/// Set by init to the object hash code from base.GetHashCode; Register calls init on
			/// each row before indexing it.
			/// </summary>
			private int _hashCode;
			[SerializeField]
			private string m910b27ba5f5e62c0bff058948491a5f9;
			[SerializeField]
			private string m9e87c99e5c9d5f6386cbdbcaa3cd124d;
			[SerializeField]
			private string[] mbb46a8cfb628942f6ffba1bc738acc57 = new string[16];
			[SerializeField]
			private string[] m7b8e7f343c7f24fbe93bca76db1bb875 = new string[96];
			[SerializeField]
			private string[] m0e6571a5798e78ef6749b088adaa802d = new string[96];
			/// <summary>
			/// Folds a 32-bit int into 16 bits by adding its low and high halves and masking the
			/// sum. Addition binds tighter than the masks, so this evaluates as ((value &amp;
			/// 65535) + (value &gt;&gt; 16)) &amp; 65535. Example: 0x00030005 gives 5 + 3 = 8. The
			/// shift is arithmetic, so -1 gives 65535 + -1 = 65534.
			/// </summary>
			private ushort getHash(int value)
			{
				return (ushort)((value & 65535) + (value >> 16) & 65535);
			}
			/// <summary>
			/// Register calls this for every row, in dataLines order, before it adds the row to the
			/// dictionary.
			/// </summary>
			public void init()
			{
				this._hashCode = base.GetHashCode();
			}
			/// <summary>
			/// May return null or empty if the serialized row has no id. A null id makes Register's
			/// Dictionary.Add throw, and static Find never matches an empty id because it returns
			/// early.
			/// </summary>
			public string GetRecordId()
			{
				return this.m910b27ba5f5e62c0bff058948491a5f9;
			}
			/// <summary>
			/// Changes only the field. A row already added to _recordDic stays under its old key
			/// until Register runs again.
			/// </summary>
			public void SetRecordId(string id)
			{
				this.m910b27ba5f5e62c0bff058948491a5f9 = id;
			}
			public string GetRecordTitle()
			{
				return this.m9e87c99e5c9d5f6386cbdbcaa3cd124d;
			}
			/// <summary>
			/// The sixteen numbered primary getters map one to one onto GetPrimaryValueAt with
			/// indices 0 to 15. Each returns string.Empty rather than throwing when the serialized
			/// array is shorter than its index.
			/// </summary>
			public string GetPrimaryValue0()
			{
				return this.GetPrimaryValueAt(0);
			}
			public string GetPrimaryValue1()
			{
				return this.GetPrimaryValueAt(1);
			}
			public string GetPrimaryValue2()
			{
				return this.GetPrimaryValueAt(2);
			}
			public string GetPrimaryValue3()
			{
				return this.GetPrimaryValueAt(3);
			}
			public string GetPrimaryValue4()
			{
				return this.GetPrimaryValueAt(4);
			}
			public string GetPrimaryValue5()
			{
				return this.GetPrimaryValueAt(5);
			}
			public string GetPrimaryValue6()
			{
				return this.GetPrimaryValueAt(6);
			}
			public string GetPrimaryValue7()
			{
				return this.GetPrimaryValueAt(7);
			}
			public string GetPrimaryValue8()
			{
				return this.GetPrimaryValueAt(8);
			}
			public string GetPrimaryValue9()
			{
				return this.GetPrimaryValueAt(9);
			}
			public string GetPrimaryValue10()
			{
				return this.GetPrimaryValueAt(10);
			}
			public string GetPrimaryValue11()
			{
				return this.GetPrimaryValueAt(11);
			}
			public string GetPrimaryValue12()
			{
				return this.GetPrimaryValueAt(12);
			}
			public string GetPrimaryValue13()
			{
				return this.GetPrimaryValueAt(13);
			}
			public string GetPrimaryValue14()
			{
				return this.GetPrimaryValueAt(14);
			}
			public string GetPrimaryValue15()
			{
				return this.GetPrimaryValueAt(15);
			}
			/// <summary>
			/// Ninety-six numbered getters, indices 0 to 95, over GetSecondaryValueAt. They
			/// continue past index 15 because this array defaults to 96 slots, not 16.
			/// </summary>
			public string GetSecondaryValue0()
			{
				return this.GetSecondaryValueAt(0);
			}
			public string GetSecondaryValue1()
			{
				return this.GetSecondaryValueAt(1);
			}
			public string GetSecondaryValue2()
			{
				return this.GetSecondaryValueAt(2);
			}
			public string GetSecondaryValue3()
			{
				return this.GetSecondaryValueAt(3);
			}
			public string GetSecondaryValue4()
			{
				return this.GetSecondaryValueAt(4);
			}
			public string GetSecondaryValue5()
			{
				return this.GetSecondaryValueAt(5);
			}
			public string GetSecondaryValue6()
			{
				return this.GetSecondaryValueAt(6);
			}
			public string GetSecondaryValue7()
			{
				return this.GetSecondaryValueAt(7);
			}
			public string GetSecondaryValue8()
			{
				return this.GetSecondaryValueAt(8);
			}
			public string GetSecondaryValue9()
			{
				return this.GetSecondaryValueAt(9);
			}
			public string GetSecondaryValue10()
			{
				return this.GetSecondaryValueAt(10);
			}
			public string GetSecondaryValue11()
			{
				return this.GetSecondaryValueAt(11);
			}
			public string GetSecondaryValue12()
			{
				return this.GetSecondaryValueAt(12);
			}
			public string GetSecondaryValue13()
			{
				return this.GetSecondaryValueAt(13);
			}
			public string GetSecondaryValue14()
			{
				return this.GetSecondaryValueAt(14);
			}
			public string GetSecondaryValue15()
			{
				return this.GetSecondaryValueAt(15);
			}
			public string GetSecondaryValue16()
			{
				return this.GetSecondaryValueAt(16);
			}
			public string GetSecondaryValue17()
			{
				return this.GetSecondaryValueAt(17);
			}
			public string GetSecondaryValue18()
			{
				return this.GetSecondaryValueAt(18);
			}
			public string GetSecondaryValue19()
			{
				return this.GetSecondaryValueAt(19);
			}
			public string GetSecondaryValue20()
			{
				return this.GetSecondaryValueAt(20);
			}
			public string GetSecondaryValue21()
			{
				return this.GetSecondaryValueAt(21);
			}
			public string GetSecondaryValue22()
			{
				return this.GetSecondaryValueAt(22);
			}
			public string GetSecondaryValue23()
			{
				return this.GetSecondaryValueAt(23);
			}
			public string GetSecondaryValue24()
			{
				return this.GetSecondaryValueAt(24);
			}
			public string GetSecondaryValue25()
			{
				return this.GetSecondaryValueAt(25);
			}
			public string GetSecondaryValue26()
			{
				return this.GetSecondaryValueAt(26);
			}
			public string GetSecondaryValue27()
			{
				return this.GetSecondaryValueAt(27);
			}
			public string GetSecondaryValue28()
			{
				return this.GetSecondaryValueAt(28);
			}
			public string GetSecondaryValue29()
			{
				return this.GetSecondaryValueAt(29);
			}
			public string GetSecondaryValue30()
			{
				return this.GetSecondaryValueAt(30);
			}
			public string GetSecondaryValue31()
			{
				return this.GetSecondaryValueAt(31);
			}
			public string GetSecondaryValue32()
			{
				return this.GetSecondaryValueAt(32);
			}
			public string GetSecondaryValue33()
			{
				return this.GetSecondaryValueAt(33);
			}
			public string GetSecondaryValue34()
			{
				return this.GetSecondaryValueAt(34);
			}
			public string GetSecondaryValue35()
			{
				return this.GetSecondaryValueAt(35);
			}
			public string GetSecondaryValue36()
			{
				return this.GetSecondaryValueAt(36);
			}
			public string GetSecondaryValue37()
			{
				return this.GetSecondaryValueAt(37);
			}
			public string GetSecondaryValue38()
			{
				return this.GetSecondaryValueAt(38);
			}
			public string GetSecondaryValue39()
			{
				return this.GetSecondaryValueAt(39);
			}
			public string GetSecondaryValue40()
			{
				return this.GetSecondaryValueAt(40);
			}
			public string GetSecondaryValue41()
			{
				return this.GetSecondaryValueAt(41);
			}
			public string GetSecondaryValue42()
			{
				return this.GetSecondaryValueAt(42);
			}
			public string GetSecondaryValue43()
			{
				return this.GetSecondaryValueAt(43);
			}
			public string GetSecondaryValue44()
			{
				return this.GetSecondaryValueAt(44);
			}
			public string GetSecondaryValue45()
			{
				return this.GetSecondaryValueAt(45);
			}
			public string GetSecondaryValue46()
			{
				return this.GetSecondaryValueAt(46);
			}
			public string GetSecondaryValue47()
			{
				return this.GetSecondaryValueAt(47);
			}
			public string GetSecondaryValue48()
			{
				return this.GetSecondaryValueAt(48);
			}
			public string GetSecondaryValue49()
			{
				return this.GetSecondaryValueAt(49);
			}
			public string GetSecondaryValue50()
			{
				return this.GetSecondaryValueAt(50);
			}
			public string GetSecondaryValue51()
			{
				return this.GetSecondaryValueAt(51);
			}
			public string GetSecondaryValue52()
			{
				return this.GetSecondaryValueAt(52);
			}
			public string GetSecondaryValue53()
			{
				return this.GetSecondaryValueAt(53);
			}
			public string GetSecondaryValue54()
			{
				return this.GetSecondaryValueAt(54);
			}
			public string GetSecondaryValue55()
			{
				return this.GetSecondaryValueAt(55);
			}
			public string GetSecondaryValue56()
			{
				return this.GetSecondaryValueAt(56);
			}
			public string GetSecondaryValue57()
			{
				return this.GetSecondaryValueAt(57);
			}
			public string GetSecondaryValue58()
			{
				return this.GetSecondaryValueAt(58);
			}
			public string GetSecondaryValue59()
			{
				return this.GetSecondaryValueAt(59);
			}
			public string GetSecondaryValue60()
			{
				return this.GetSecondaryValueAt(60);
			}
			public string GetSecondaryValue61()
			{
				return this.GetSecondaryValueAt(61);
			}
			public string GetSecondaryValue62()
			{
				return this.GetSecondaryValueAt(62);
			}
			public string GetSecondaryValue63()
			{
				return this.GetSecondaryValueAt(63);
			}
			public string GetSecondaryValue64()
			{
				return this.GetSecondaryValueAt(64);
			}
			public string GetSecondaryValue65()
			{
				return this.GetSecondaryValueAt(65);
			}
			public string GetSecondaryValue66()
			{
				return this.GetSecondaryValueAt(66);
			}
			public string GetSecondaryValue67()
			{
				return this.GetSecondaryValueAt(67);
			}
			public string GetSecondaryValue68()
			{
				return this.GetSecondaryValueAt(68);
			}
			public string GetSecondaryValue69()
			{
				return this.GetSecondaryValueAt(69);
			}
			public string GetSecondaryValue70()
			{
				return this.GetSecondaryValueAt(70);
			}
			public string GetSecondaryValue71()
			{
				return this.GetSecondaryValueAt(71);
			}
			public string GetSecondaryValue72()
			{
				return this.GetSecondaryValueAt(72);
			}
			public string GetSecondaryValue73()
			{
				return this.GetSecondaryValueAt(73);
			}
			public string GetSecondaryValue74()
			{
				return this.GetSecondaryValueAt(74);
			}
			public string GetSecondaryValue75()
			{
				return this.GetSecondaryValueAt(75);
			}
			public string GetSecondaryValue76()
			{
				return this.GetSecondaryValueAt(76);
			}
			public string GetSecondaryValue77()
			{
				return this.GetSecondaryValueAt(77);
			}
			public string GetSecondaryValue78()
			{
				return this.GetSecondaryValueAt(78);
			}
			public string GetSecondaryValue79()
			{
				return this.GetSecondaryValueAt(79);
			}
			public string GetSecondaryValue80()
			{
				return this.GetSecondaryValueAt(80);
			}
			public string GetSecondaryValue81()
			{
				return this.GetSecondaryValueAt(81);
			}
			public string GetSecondaryValue82()
			{
				return this.GetSecondaryValueAt(82);
			}
			public string GetSecondaryValue83()
			{
				return this.GetSecondaryValueAt(83);
			}
			public string GetSecondaryValue84()
			{
				return this.GetSecondaryValueAt(84);
			}
			public string GetSecondaryValue85()
			{
				return this.GetSecondaryValueAt(85);
			}
			public string GetSecondaryValue86()
			{
				return this.GetSecondaryValueAt(86);
			}
			public string GetSecondaryValue87()
			{
				return this.GetSecondaryValueAt(87);
			}
			public string GetSecondaryValue88()
			{
				return this.GetSecondaryValueAt(88);
			}
			public string GetSecondaryValue89()
			{
				return this.GetSecondaryValueAt(89);
			}
			public string GetSecondaryValue90()
			{
				return this.GetSecondaryValueAt(90);
			}
			public string GetSecondaryValue91()
			{
				return this.GetSecondaryValueAt(91);
			}
			public string GetSecondaryValue92()
			{
				return this.GetSecondaryValueAt(92);
			}
			public string GetSecondaryValue93()
			{
				return this.GetSecondaryValueAt(93);
			}
			public string GetSecondaryValue94()
			{
				return this.GetSecondaryValueAt(94);
			}
			/// <summary>
			/// Last slot of a 96-length array; an index of 96 would fall outside and return
			/// string.Empty.
			/// </summary>
			public string GetSecondaryValue95()
			{
				return this.GetSecondaryValueAt(95);
			}
			/// <summary>
			/// The tertiary getters mirror the secondary set, covering indices 0 to 95 through
			/// GetTertiaryValueAt.
			/// </summary>
			public string GetTertiaryValue0()
			{
				return this.GetTertiaryValueAt(0);
			}
			public string GetTertiaryValue1()
			{
				return this.GetTertiaryValueAt(1);
			}
			public string GetTertiaryValue2()
			{
				return this.GetTertiaryValueAt(2);
			}
			public string GetTertiaryValue3()
			{
				return this.GetTertiaryValueAt(3);
			}
			public string GetTertiaryValue4()
			{
				return this.GetTertiaryValueAt(4);
			}
			public string GetTertiaryValue5()
			{
				return this.GetTertiaryValueAt(5);
			}
			public string GetTertiaryValue6()
			{
				return this.GetTertiaryValueAt(6);
			}
			public string GetTertiaryValue7()
			{
				return this.GetTertiaryValueAt(7);
			}
			public string GetTertiaryValue8()
			{
				return this.GetTertiaryValueAt(8);
			}
			public string GetTertiaryValue9()
			{
				return this.GetTertiaryValueAt(9);
			}
			public string GetTertiaryValue10()
			{
				return this.GetTertiaryValueAt(10);
			}
			public string GetTertiaryValue11()
			{
				return this.GetTertiaryValueAt(11);
			}
			public string GetTertiaryValue12()
			{
				return this.GetTertiaryValueAt(12);
			}
			public string GetTertiaryValue13()
			{
				return this.GetTertiaryValueAt(13);
			}
			public string GetTertiaryValue14()
			{
				return this.GetTertiaryValueAt(14);
			}
			public string GetTertiaryValue15()
			{
				return this.GetTertiaryValueAt(15);
			}
			public string GetTertiaryValue16()
			{
				return this.GetTertiaryValueAt(16);
			}
			public string GetTertiaryValue17()
			{
				return this.GetTertiaryValueAt(17);
			}
			public string GetTertiaryValue18()
			{
				return this.GetTertiaryValueAt(18);
			}
			public string GetTertiaryValue19()
			{
				return this.GetTertiaryValueAt(19);
			}
			public string GetTertiaryValue20()
			{
				return this.GetTertiaryValueAt(20);
			}
			public string GetTertiaryValue21()
			{
				return this.GetTertiaryValueAt(21);
			}
			public string GetTertiaryValue22()
			{
				return this.GetTertiaryValueAt(22);
			}
			public string GetTertiaryValue23()
			{
				return this.GetTertiaryValueAt(23);
			}
			public string GetTertiaryValue24()
			{
				return this.GetTertiaryValueAt(24);
			}
			public string GetTertiaryValue25()
			{
				return this.GetTertiaryValueAt(25);
			}
			public string GetTertiaryValue26()
			{
				return this.GetTertiaryValueAt(26);
			}
			public string GetTertiaryValue27()
			{
				return this.GetTertiaryValueAt(27);
			}
			public string GetTertiaryValue28()
			{
				return this.GetTertiaryValueAt(28);
			}
			public string GetTertiaryValue29()
			{
				return this.GetTertiaryValueAt(29);
			}
			public string GetTertiaryValue30()
			{
				return this.GetTertiaryValueAt(30);
			}
			public string GetTertiaryValue31()
			{
				return this.GetTertiaryValueAt(31);
			}
			public string GetTertiaryValue32()
			{
				return this.GetTertiaryValueAt(32);
			}
			public string GetTertiaryValue33()
			{
				return this.GetTertiaryValueAt(33);
			}
			public string GetTertiaryValue34()
			{
				return this.GetTertiaryValueAt(34);
			}
			public string GetTertiaryValue35()
			{
				return this.GetTertiaryValueAt(35);
			}
			public string GetTertiaryValue36()
			{
				return this.GetTertiaryValueAt(36);
			}
			public string GetTertiaryValue37()
			{
				return this.GetTertiaryValueAt(37);
			}
			public string GetTertiaryValue38()
			{
				return this.GetTertiaryValueAt(38);
			}
			public string GetTertiaryValue39()
			{
				return this.GetTertiaryValueAt(39);
			}
			public string GetTertiaryValue40()
			{
				return this.GetTertiaryValueAt(40);
			}
			public string GetTertiaryValue41()
			{
				return this.GetTertiaryValueAt(41);
			}
			public string GetTertiaryValue42()
			{
				return this.GetTertiaryValueAt(42);
			}
			public string GetTertiaryValue43()
			{
				return this.GetTertiaryValueAt(43);
			}
			public string GetTertiaryValue44()
			{
				return this.GetTertiaryValueAt(44);
			}
			public string GetTertiaryValue45()
			{
				return this.GetTertiaryValueAt(45);
			}
			public string GetTertiaryValue46()
			{
				return this.GetTertiaryValueAt(46);
			}
			public string GetTertiaryValue47()
			{
				return this.GetTertiaryValueAt(47);
			}
			public string GetTertiaryValue48()
			{
				return this.GetTertiaryValueAt(48);
			}
			public string GetTertiaryValue49()
			{
				return this.GetTertiaryValueAt(49);
			}
			public string GetTertiaryValue50()
			{
				return this.GetTertiaryValueAt(50);
			}
			public string GetTertiaryValue51()
			{
				return this.GetTertiaryValueAt(51);
			}
			public string GetTertiaryValue52()
			{
				return this.GetTertiaryValueAt(52);
			}
			public string GetTertiaryValue53()
			{
				return this.GetTertiaryValueAt(53);
			}
			public string GetTertiaryValue54()
			{
				return this.GetTertiaryValueAt(54);
			}
			public string GetTertiaryValue55()
			{
				return this.GetTertiaryValueAt(55);
			}
			public string GetTertiaryValue56()
			{
				return this.GetTertiaryValueAt(56);
			}
			public string GetTertiaryValue57()
			{
				return this.GetTertiaryValueAt(57);
			}
			public string GetTertiaryValue58()
			{
				return this.GetTertiaryValueAt(58);
			}
			public string GetTertiaryValue59()
			{
				return this.GetTertiaryValueAt(59);
			}
			public string GetTertiaryValue60()
			{
				return this.GetTertiaryValueAt(60);
			}
			public string GetTertiaryValue61()
			{
				return this.GetTertiaryValueAt(61);
			}
			public string GetTertiaryValue62()
			{
				return this.GetTertiaryValueAt(62);
			}
			public string GetTertiaryValue63()
			{
				return this.GetTertiaryValueAt(63);
			}
			public string GetTertiaryValue64()
			{
				return this.GetTertiaryValueAt(64);
			}
			public string GetTertiaryValue65()
			{
				return this.GetTertiaryValueAt(65);
			}
			public string GetTertiaryValue66()
			{
				return this.GetTertiaryValueAt(66);
			}
			public string GetTertiaryValue67()
			{
				return this.GetTertiaryValueAt(67);
			}
			public string GetTertiaryValue68()
			{
				return this.GetTertiaryValueAt(68);
			}
			public string GetTertiaryValue69()
			{
				return this.GetTertiaryValueAt(69);
			}
			public string GetTertiaryValue70()
			{
				return this.GetTertiaryValueAt(70);
			}
			public string GetTertiaryValue71()
			{
				return this.GetTertiaryValueAt(71);
			}
			public string GetTertiaryValue72()
			{
				return this.GetTertiaryValueAt(72);
			}
			public string GetTertiaryValue73()
			{
				return this.GetTertiaryValueAt(73);
			}
			public string GetTertiaryValue74()
			{
				return this.GetTertiaryValueAt(74);
			}
			public string GetTertiaryValue75()
			{
				return this.GetTertiaryValueAt(75);
			}
			public string GetTertiaryValue76()
			{
				return this.GetTertiaryValueAt(76);
			}
			public string GetTertiaryValue77()
			{
				return this.GetTertiaryValueAt(77);
			}
			public string GetTertiaryValue78()
			{
				return this.GetTertiaryValueAt(78);
			}
			public string GetTertiaryValue79()
			{
				return this.GetTertiaryValueAt(79);
			}
			public string GetTertiaryValue80()
			{
				return this.GetTertiaryValueAt(80);
			}
			public string GetTertiaryValue81()
			{
				return this.GetTertiaryValueAt(81);
			}
			public string GetTertiaryValue82()
			{
				return this.GetTertiaryValueAt(82);
			}
			public string GetTertiaryValue83()
			{
				return this.GetTertiaryValueAt(83);
			}
			public string GetTertiaryValue84()
			{
				return this.GetTertiaryValueAt(84);
			}
			public string GetTertiaryValue85()
			{
				return this.GetTertiaryValueAt(85);
			}
			public string GetTertiaryValue86()
			{
				return this.GetTertiaryValueAt(86);
			}
			public string GetTertiaryValue87()
			{
				return this.GetTertiaryValueAt(87);
			}
			public string GetTertiaryValue88()
			{
				return this.GetTertiaryValueAt(88);
			}
			public string GetTertiaryValue89()
			{
				return this.GetTertiaryValueAt(89);
			}
			public string GetTertiaryValue90()
			{
				return this.GetTertiaryValueAt(90);
			}
			public string GetTertiaryValue91()
			{
				return this.GetTertiaryValueAt(91);
			}
			public string GetTertiaryValue92()
			{
				return this.GetTertiaryValueAt(92);
			}
			public string GetTertiaryValue93()
			{
				return this.GetTertiaryValueAt(93);
			}
			public string GetTertiaryValue94()
			{
				return this.GetTertiaryValueAt(94);
			}
			public string GetTertiaryValue95()
			{
				return this.GetTertiaryValueAt(95);
			}
			/// <summary>
			/// Returns string.Empty for a negative index or one at or past the array length, for
			/// example -1 or 16 on a 16-slot array. A slot that was never assigned holds null,
			/// because new string[16] starts with null elements, so an in-range result may still be
			/// null.
			/// </summary>
			public string GetPrimaryValueAt(int index)
			{
				if (index < 0 || index >= this.mbb46a8cfb628942f6ffba1bc738acc57.Length)
				{
					return string.Empty;
				}
				return this.mbb46a8cfb628942f6ffba1bc738acc57[index];
			}
			/// <summary>
			/// Reports the live array length that GetPrimaryValueAt checks against. A loop from 0
			/// up to this count therefore never hits the empty-string fallback.
			/// </summary>
			public int CountPrimaryValues()
			{
				return this.mbb46a8cfb628942f6ffba1bc738acc57.Length;
			}
			/// <summary>
			/// Same bounds rule as GetPrimaryValueAt, applied to the secondary array.
			/// </summary>
			public string GetSecondaryValueAt(int index)
			{
				if (index < 0 || index >= this.m7b8e7f343c7f24fbe93bca76db1bb875.Length)
				{
					return string.Empty;
				}
				return this.m7b8e7f343c7f24fbe93bca76db1bb875[index];
			}
			public int CountSecondaryValues()
			{
				return this.m7b8e7f343c7f24fbe93bca76db1bb875.Length;
			}
			/// <summary>
			/// Same bounds rule as GetPrimaryValueAt, applied to the tertiary array.
			/// </summary>
			public string GetTertiaryValueAt(int index)
			{
				if (index < 0 || index >= this.m0e6571a5798e78ef6749b088adaa802d.Length)
				{
					return string.Empty;
				}
				return this.m0e6571a5798e78ef6749b088adaa802d[index];
			}
			public int CountTertiaryValues()
			{
				return this.m0e6571a5798e78ef6749b088adaa802d.Length;
			}
			/// <summary>
			/// Returns the same number as CountTertiaryValues by forwarding to it.
			/// </summary>
			public int GetTertiaryValueCount() { return CountTertiaryValues(); }
		}
		/// <summary>
		/// Rows read by Register. The array and its entries must be non-null, and every id must be
		/// non-null and distinct, because Register uses Dictionary.Add, which throws on a null or
		/// duplicate key.
		/// </summary>
		public RecordSheet16.SheetRecord[] dataLines;
		/// <summary>
		/// Number of outstanding Register calls on this instance. The first call sets it to 1,
		/// later calls raise it, and Unregister lowers it.
		/// </summary>
		private int _refCounter;
        /// <summary>
        /// Per-instance id index, rebuilt on each Register. Static queries read it through find and
        /// GetRecords.
        /// </summary>
        private Dictionary<string, RecordSheet16.SheetRecord> _recordDic = new Dictionary<string, RecordSheet16.SheetRecord>();
		/// <summary>
		/// Shared by every RecordSheet16 instance. The order of first registration decides which
		/// sheet wins when two sheets hold the same id.
		/// </summary>
		private static List<RecordSheet16> s_SheetList = new List<RecordSheet16>();
		/// <summary>
		/// Instance lookup with no null check of its own: TryGetValue throws on a null key, and a
		/// miss leaves result at its default of null. The static Find screens out null and empty
		/// ids before it calls this.
		/// </summary>
		public RecordSheet16.SheetRecord find(string id)
		{
			RecordSheet16.SheetRecord result;
			this._recordDic.TryGetValue(id, out result);
			return result;
		}
		/// <summary>
		/// Counts indexed rows. After a successful Register this equals dataLines.Length, and after
		/// the final Unregister it drops to 0.
		/// </summary>
		public int getRecordNum()
		{
			return this._recordDic.Count;
		}
		/// <summary>
		/// Clears and rebuilds the index from dataLines on every call, including repeat calls on an
		/// already registered instance, so edits to dataLines or to record ids take effect on
		/// re-registration. If Add throws partway, the instance keeps a partial index and is
		/// neither added to the list nor counted.
		/// </summary>
		public override void Register()
		{
			this._recordDic.Clear();
			for (int i = 0; i < this.dataLines.Length; i++)
			{
				this.dataLines[i].init();
				this._recordDic.Add(this.dataLines[i].GetRecordId(), this.dataLines[i]);
			}
			// A first registration adds the instance to the shared list with a count of 1. A
			// repeat registration leaves the list alone and only raises the count.
			if (!RecordSheet16.s_SheetList.Contains(this))
			{
				RecordSheet16.s_SheetList.Add(this);
				this._refCounter = 1;
				return;
			}
			this._refCounter++;
		}
		/// <summary>
		/// Undoes one Register. Calls for an instance not in the list are ignored, so extra
		/// Unregister calls cannot push the count below zero. Example: after two Register calls the
		/// count is 2. The first Unregister lowers it to 1 and keeps the sheet visible; the second
		/// removes the sheet from the list, empties its index and resets the count to 0.
		/// </summary>
		public override void Unregister()
		{
			if (!RecordSheet16.s_SheetList.Contains(this))
			{
				return;
			}
			if (this._refCounter > 1)
			{
				this._refCounter--;
				return;
			}
			RecordSheet16.s_SheetList.Remove(this);
			this._recordDic.Clear();
			this._refCounter = 0;
		}
		/// <summary>
		/// Searches registered sheets in list order and returns the first match. Returns null for a
		/// null or empty id, or when no sheet has the id. If sheets A and then B both hold id x,
		/// A's record is returned for as long as A stays registered.
		/// </summary>
		public static RecordSheet16.SheetRecord Find(string id)
		{
			if (string.IsNullOrEmpty(id))
			{
				return null;
			}
			for (int i = 0; i < RecordSheet16.s_SheetList.Count; i++)
			{
				RecordSheet16.SheetRecord record = RecordSheet16.s_SheetList[i].find(id);
				if (record != null)
				{
					return record;
				}
			}
			return null;
		}
		/// <summary>
		/// Sums the index size of each registered sheet, so an id present in two sheets is counted
		/// twice even though Find can reach only the first one.
		/// </summary>
		public static int GetRecordNum()
		{
			int num = 0;
			for (int i = 0; i < RecordSheet16.s_SheetList.Count; i++)
			{
				num += RecordSheet16.s_SheetList[i].getRecordNum();
			}
			return num;
		}
		/// <summary>
		/// Lazy iterator: nothing is read until enumeration starts, and the sheet list is re-read
		/// at each step of the outer loop. Registering or unregistering sheets mid-enumeration
		/// changes which sheets are visited. A Register, or a final Unregister, on the sheet
		/// currently being walked modifies its dictionary, and the dictionary enumerator then
		/// throws InvalidOperationException.
		/// </summary>
		public static IEnumerable<RecordSheet16.SheetRecord> GetRecords()
		{
			for (int i = 0; i < RecordSheet16.s_SheetList.Count; i++)
			{
				// Order within one sheet is whatever Dictionary enumeration yields, which the
				// Dictionary type does not promise will match dataLines order.
				foreach (KeyValuePair<string, RecordSheet16.SheetRecord> current in RecordSheet16.s_SheetList[i]._recordDic)
				{
					yield return current.Value;
				}
			}
		}
	}
}
