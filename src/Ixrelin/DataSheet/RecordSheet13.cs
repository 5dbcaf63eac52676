/*
 * Record entries are kept in serialized sheets that register into one static list, which gives id
 * lookup on a single sheet or across all registered sheets in registration order. Register must
 * run before any lookup. It calls init on each entry, rebuilds the id dictionary, and counts
 * repeat registrations so that paired Unregister calls drop the sheet only after the last one.
 * RecordRef caches a static Find result keyed to Api.GetDsPackIndex(). RecordEntry exposes
 * serialized scalar fields through getters, and its array fields through bounds-checked indexed
 * getters with numbered shorthands and Count methods.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Ixrelin.DataSheet
{
	#region Datasheet
	
	[System.Serializable]
	public class RecordSheet13 : DatasheetBase
	{
		/// <summary>
		/// Register reads every row, so each element must be non-null and carry a unique, non-null
		/// id, or init or Dictionary.Add throws partway through.
		/// </summary>
		public RecordEntry[] dataLines;
		private int _refCounter;
		private Dictionary<string, RecordEntry> _recordDic = new Dictionary<string, RecordEntry>();
		private static List<RecordSheet13> s_SheetList = new List<RecordSheet13>();
		
		/// <summary>
		/// Returns null for an unknown id but throws for a null id, because TryGetValue rejects
		/// null keys; the static Find filters that case out first.
		/// </summary>
		public RecordEntry find(string id)
		{
			RecordEntry record;
			_recordDic.TryGetValue(id, out record);
			return record;
		}
		
		public int getRecordNum()
		{
			return _recordDic.Count;
		}
		
		public override void Register()
		{
			// Clearing first lets a repeat Register reload changed dataLines without duplicate-key
			// errors from the keys added by the earlier pass.
			_recordDic.Clear();
			for (int i = 0; i < dataLines.Length; i++) {
				dataLines[i].init();
				_recordDic.Add(dataLines[i].GetRecordId(), dataLines[i]);
			}
			if (!s_SheetList.Contains(this)) {
				s_SheetList.Add(this);
				_refCounter = 1;
			} else {
				_refCounter++;
			}
		}
		
		/// <summary>
		/// Example: Register, Register, Unregister leaves the count at 1 and the sheet listed; the
		/// next Unregister removes it and empties its index. Unregister on a sheet that is not
		/// listed does nothing.
		/// </summary>
		public override void Unregister()
		{
			if (s_SheetList.Contains(this)) {
				if (_refCounter > 1) {
					_refCounter--;
				} else {
					s_SheetList.Remove(this);
					_recordDic.Clear();
					_refCounter = 0;
				}
			}
		}
		
		/// <summary>
		/// Sheets are tried in list order, and a sheet that unregisters and registers again moves
		/// to the end, so it loses priority for shared ids.
		/// </summary>
		public static RecordEntry Find(string id)
		{
			if (string.IsNullOrEmpty(id)) {
				return null;
			}
			for (int i = 0; i < s_SheetList.Count; i++) {
				RecordEntry record = s_SheetList[i].find(id);
				if (record != null) {
					return record;
				}
			}
			return null;
		}
		
		/// <summary>
		/// Adds up each listed sheet's dictionary size. An id present in two sheets counts twice
		/// here, even though Find returns only one of them.
		/// </summary>
		public static int GetRecordNum()
		{
			int total = 0;
			for (int i = 0; i < s_SheetList.Count; i++) {
				total += s_SheetList[i].getRecordNum();
			}
			return total;
		}
		
		/// <summary>
		/// The iterator is lazy and reads the live dictionaries as the caller advances. Changing a
		/// sheet's dictionary during enumeration, for example through Register or Unregister, makes
		/// the dictionary enumerator throw.
		/// </summary>
		public static IEnumerable<RecordEntry> GetRecords()
		{
			for (int i = 0; i < s_SheetList.Count; i++) {
				foreach (RecordEntry record in s_SheetList[i]._recordDic.Values) {
					yield return record;
				}
			}
		}
		
		/// <summary>
		/// Holds only the id until the first GetData. A default value built without the constructor
		/// has a null id, and Find turns that into a null result.
		/// </summary>
		public struct RecordRef
		{
			private string m_id;
			private int m_dsPackIndex;
			private RecordEntry m_ds;
			
			public RecordRef(string id)
			{
				m_id = id;
				m_dsPackIndex = -1;
				m_ds = null;
			}
			
			public RecordEntry GetData()
			{
				// Comparing the stored index re-resolves the record whenever Api.GetDsPackIndex()
				// changes, so the ref follows whichever sheets are registered at that point; the
				// -1 from the constructor never matches on the first call.
				if (m_ds == null || m_dsPackIndex != Api.GetDsPackIndex()) {
					m_dsPackIndex = Api.GetDsPackIndex();
					m_ds = RecordSheet13.Find(m_id);
				}
				return m_ds;
			}
		}
		
		[Serializable]
		public class RecordEntry
		{
			/// <summary>
			/// init sets this to the object's default hash code each time Register runs, since the
			/// class does not override GetHashCode.
			/// </summary>
			private int _hashCode;
			
			[SerializeField] string m561911c05ca8bc1fed32768099ad3577;
			[SerializeField] int m2f4cf4e2151055e056bbecaf8f8c8128;
			[SerializeField] string m444a33ee38e5c6ea2872cf4e03cdd23e;
			[SerializeField] int m30171f7d7c160b476e2e05e1114c99c9;
			[SerializeField] int m0f24fe547a9e63336ac190a14489f48b;
			[SerializeField] int m29a04eaca613711b2c212411c5adba00;
			[SerializeField] int mf741ef22e161db5dc5c9e678a6515a20;
			[SerializeField] int m0e769015a7f40ca1cf01b00fbd1e00c1;
			[SerializeField] int m925b3425f833e7d97f56ab3dfd35e8e9;
			[SerializeField] int m94f683205da400a1721e41fbb4f64bcf;
			[SerializeField] int mf329451950873242b1a509e680d801f5;
			[SerializeField] int ma06733ce6f07e610ea7b615f62b71d4c;
			[SerializeField] int m53432fe6cab202f58f1941791c922f4b;
			[SerializeField] int m0b12ced120560f5c980619715453fcdc;
			[SerializeField] int m65f36a460136a62ae3f0fa6c042dcea4;
			[SerializeField] string md3ee36d4e473e0213ac18a4a07ce7a64;
			[SerializeField] float m4a455fed9e4ebd3f4d2ed0ef5b9b1c5c;
			[SerializeField] int mf1060835dcff0b7e1e74df32c59fe2ea;
			[SerializeField] string m1a2e95e37825389b0d0207eb0a72537f;
			[SerializeField] string m496df2dd877bf75f574517e139345ff7;
			/// <summary>
			/// These initial sizes (3, 3, 1, 1, 1, 1, 32) hold only until serialized data replaces
			/// the arrays; the Count methods report whatever length is actually present.
			/// </summary>
			[SerializeField] int[] m86c10a91363c59801024bcc0d3a26d3c = new int[3];
			[SerializeField] int[] mc1b859c05bc7cff73cb85458a1cdad0e = new int[3];
			[SerializeField] int[] m78468531de91c20b946c3a803204bb41 = new int[1];
			[SerializeField] int[] mb57e26cd0e324c1a15a0a5ac67c8bcb8 = new int[1];
			[SerializeField] int[] me5d5c6d2316ad2303385cbf063a73233 = new int[1];
			[SerializeField] int[] me01060234782049bdd1f5ff48e2ff798 = new int[1];
			[SerializeField] string[] mc31f3c5e3576613d1d3d82708c5dd7af = new string[32];
			
			/// <summary>
			/// Adds the low and high 16-bit halves and keeps the low 16 bits; because the shift is
			/// arithmetic, -1 gives 0xFFFF + (-1) = 0xFFFE.
			/// </summary>
			private ushort getHash(int value) {
				return (ushort)((value & 0xffff) + (value >> 16) & 0xffff);
			}
			
			public void init() {
				_hashCode = GetHashCode();
			}
			
			public string GetRecordId()
			{
				return m561911c05ca8bc1fed32768099ad3577;
			}
			/// <summary>
			/// Changing the id after Register does not rekey _recordDic, so the entry stays filed
			/// under its old id until Register runs again.
			/// </summary>
			public void SetRecordId(string id)
			{
				m561911c05ca8bc1fed32768099ad3577 = id;
			}
			public int GetRank()
			{
				return m2f4cf4e2151055e056bbecaf8f8c8128;
			}
			/// <summary>
			/// Shorthands for indices 0 to 2 of the level array; they return 0 instead of throwing
			/// if the loaded array is shorter.
			/// </summary>
			public int GetLevelValue0()
			{
				return GetLevelValue(0);
			}
			public int GetLevelValue1()
			{
				return GetLevelValue(1);
			}
			public int GetLevelValue2()
			{
				return GetLevelValue(2);
			}
			public string GetName()
			{
				return m444a33ee38e5c6ea2872cf4e03cdd23e;
			}
			/// <summary>
			/// Same pattern for the cost array: indices 0 to 2, with 0 for any slot that is
			/// missing.
			/// </summary>
			public int GetCostValue0()
			{
				return GetCostValue(0);
			}
			public int GetCostValue1()
			{
				return GetCostValue(1);
			}
			public int GetCostValue2()
			{
				return GetCostValue(2);
			}
			public int GetCost()
			{
				return m30171f7d7c160b476e2e05e1114c99c9;
			}
			public int GetPower()
			{
				return m0f24fe547a9e63336ac190a14489f48b;
			}
			public int GetSpeed()
			{
				return m29a04eaca613711b2c212411c5adba00;
			}
			public int GetDefense()
			{
				return mf741ef22e161db5dc5c9e678a6515a20;
			}
			public int GetRange()
			{
				return m0e769015a7f40ca1cf01b00fbd1e00c1;
			}
			public int GetCooldown()
			{
				return m925b3425f833e7d97f56ab3dfd35e8e9;
			}
			public int GetDuration()
			{
				return m94f683205da400a1721e41fbb4f64bcf;
			}
			public int GetPriority()
			{
				return mf329451950873242b1a509e680d801f5;
			}
			public int GetSlotCount()
			{
				return ma06733ce6f07e610ea7b615f62b71d4c;
			}
			public int GetMaxLevel()
			{
				return m53432fe6cab202f58f1941791c922f4b;
			}
			public int GetMinLevel()
			{
				return m0b12ced120560f5c980619715453fcdc;
			}
			public int GetIconIndex()
			{
				return m65f36a460136a62ae3f0fa6c042dcea4;
			}
			public string GetDescription()
			{
				return md3ee36d4e473e0213ac18a4a07ce7a64;
			}
			public float GetScale()
			{
				return m4a455fed9e4ebd3f4d2ed0ef5b9b1c5c;
			}
			/// <summary>
			/// Each of these reads slot 0 of its one-element array and returns 0 if the loaded
			/// array is empty.
			/// </summary>
			public int GetBonusValue0()
			{
				return GetBonusValue(0);
			}
			public int GetRewardValue0()
			{
				return GetRewardValue(0);
			}
			public int GetTierValue0()
			{
				return GetTierValue(0);
			}
			public int GetUnlockValue0()
			{
				return GetUnlockValue(0);
			}
			public int GetSoundIndex()
			{
				return mf1060835dcff0b7e1e74df32c59fe2ea;
			}
			public string GetIconName()
			{
				return m1a2e95e37825389b0d0207eb0a72537f;
			}
			public string GetPrefabPath()
			{
				return m496df2dd877bf75f574517e139345ff7;
			}
			/// <summary>
			/// Fixed shorthands for label slots 0 to 31; any slot beyond the loaded array's length
			/// yields string.Empty.
			/// </summary>
			public string GetLabel0()
			{
				return GetLabel(0);
			}
			public string GetLabel1()
			{
				return GetLabel(1);
			}
			public string GetLabel2()
			{
				return GetLabel(2);
			}
			public string GetLabel3()
			{
				return GetLabel(3);
			}
			public string GetLabel4()
			{
				return GetLabel(4);
			}
			public string GetLabel5()
			{
				return GetLabel(5);
			}
			public string GetLabel6()
			{
				return GetLabel(6);
			}
			public string GetLabel7()
			{
				return GetLabel(7);
			}
			public string GetLabel8()
			{
				return GetLabel(8);
			}
			public string GetLabel9()
			{
				return GetLabel(9);
			}
			public string GetLabel10()
			{
				return GetLabel(10);
			}
			public string GetLabel11()
			{
				return GetLabel(11);
			}
			public string GetLabel12()
			{
				return GetLabel(12);
			}
			public string GetLabel13()
			{
				return GetLabel(13);
			}
			public string GetLabel14()
			{
				return GetLabel(14);
			}
			public string GetLabel15()
			{
				return GetLabel(15);
			}
			public string GetLabel16()
			{
				return GetLabel(16);
			}
			public string GetLabel17()
			{
				return GetLabel(17);
			}
			public string GetLabel18()
			{
				return GetLabel(18);
			}
			public string GetLabel19()
			{
				return GetLabel(19);
			}
			public string GetLabel20()
			{
				return GetLabel(20);
			}
			public string GetLabel21()
			{
				return GetLabel(21);
			}
			public string GetLabel22()
			{
				return GetLabel(22);
			}
			public string GetLabel23()
			{
				return GetLabel(23);
			}
			public string GetLabel24()
			{
				return GetLabel(24);
			}
			public string GetLabel25()
			{
				return GetLabel(25);
			}
			public string GetLabel26()
			{
				return GetLabel(26);
			}
			public string GetLabel27()
			{
				return GetLabel(27);
			}
			public string GetLabel28()
			{
				return GetLabel(28);
			}
			public string GetLabel29()
			{
				return GetLabel(29);
			}
			public string GetLabel30()
			{
				return GetLabel(30);
			}
			public string GetLabel31()
			{
				return GetLabel(31);
			}
			/// <summary>
			/// An out-of-range index returns 0, the same as a stored zero, so use CountLevelValues
			/// to tell the two apart. Example: with three elements, index 3 or -1 returns 0.
			/// </summary>
			public int GetLevelValue( int index )
			{
				if(index < 0 || index >= m86c10a91363c59801024bcc0d3a26d3c.Length) { 
					return 0;
				}
				return m86c10a91363c59801024bcc0d3a26d3c[index];
			}
			public int CountLevelValues()
			{
				return m86c10a91363c59801024bcc0d3a26d3c.Length;
			}
			/// <summary>
			/// Bounds rule as for levels: with three stored costs, GetCostValue(5) returns 0 rather
			/// than throwing.
			/// </summary>
			public int GetCostValue( int index )
			{
				if(index < 0 || index >= mc1b859c05bc7cff73cb85458a1cdad0e.Length) { 
					return 0;
				}
				return mc1b859c05bc7cff73cb85458a1cdad0e[index];
			}
			public int CountCostValues()
			{
				return mc1b859c05bc7cff73cb85458a1cdad0e.Length;
			}
			/// <summary>
			/// The bonus, reward, tier and unlock getters below follow the same rule: an
			/// out-of-range index gives 0 and an in-range index gives the stored value.
			/// </summary>
			public int GetBonusValue( int index )
			{
				if(index < 0 || index >= m78468531de91c20b946c3a803204bb41.Length) { 
					return 0;
				}
				return m78468531de91c20b946c3a803204bb41[index];
			}
			public int CountBonusValues()
			{
				return m78468531de91c20b946c3a803204bb41.Length;
			}
			public int GetRewardValue( int index )
			{
				if(index < 0 || index >= mb57e26cd0e324c1a15a0a5ac67c8bcb8.Length) { 
					return 0;
				}
				return mb57e26cd0e324c1a15a0a5ac67c8bcb8[index];
			}
			public int CountRewardValues()
			{
				return mb57e26cd0e324c1a15a0a5ac67c8bcb8.Length;
			}
			public int GetTierValue( int index )
			{
				if(index < 0 || index >= me5d5c6d2316ad2303385cbf063a73233.Length) { 
					return 0;
				}
				return me5d5c6d2316ad2303385cbf063a73233[index];
			}
			public int CountTierValues()
			{
				return me5d5c6d2316ad2303385cbf063a73233.Length;
			}
			public int GetUnlockValue( int index )
			{
				if(index < 0 || index >= me01060234782049bdd1f5ff48e2ff798.Length) { 
					return 0;
				}
				return me01060234782049bdd1f5ff48e2ff798[index];
			}
			public int CountUnlockValues()
			{
				return me01060234782049bdd1f5ff48e2ff798.Length;
			}
			/// <summary>
			/// An out-of-range index gives string.Empty, while an unset slot in the initial array
			/// holds null, so callers may see either value.
			/// </summary>
			public string GetLabel( int index )
			{
				if(index < 0 || index >= mc31f3c5e3576613d1d3d82708c5dd7af.Length) { 
					return string.Empty;
				}
				return mc31f3c5e3576613d1d3d82708c5dd7af[index];
			}
			public int CountLabels()
			{
				return mc31f3c5e3576613d1d3d82708c5dd7af.Length;
			}
			
		}
	}
	#endregion
}
