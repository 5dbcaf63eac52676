/*
 * Holds one sheet of item rows that Unity deserializes into dataLines, indexes them by record id
 * in a per-instance dictionary, and exposes them through static lookups over every sheet currently
 * registered. Register builds the index and adds the sheet to a shared static list. Unregister
 * removes it again once the last holder lets go, tracked by a reference count. The static Find,
 * GetRecordNum and GetRecords walk that list in registration order, so rows become visible only
 * after Register. ItemRecordRef caches one lookup and repeats it whenever Api.GetDsPackIndex()
 * returns a new value.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Ixrelin.DataSheet
{
	[Serializable]
	public class ItemSheet6 : DatasheetBase
	{
		/// <summary>
		/// One serialized row with a string record id, one int and twenty-one strings, each read
		/// through a plain getter; only the id has a setter.
		/// </summary>
		[Serializable]
		public class ItemRecord
		{
			int _hash;
			[SerializeField]
			private string m394b5115f96de5963d60df298674f541;
			[SerializeField]
			private int ma0fbf6ac5809241697407ef95427b5cb;
			[SerializeField]
			private string ma5e9831a72dc09cbe4a8b15e9afd8bc7;
			[SerializeField]
			private string m20fc9ea6036052f7ffb1fbf1170c6b71;
			[SerializeField]
			private string m4ebd18ab79edb9243e14c3fa8261d354;
			[SerializeField]
			private string maa5901c334d5d5e6ba687e0330842487;
			[SerializeField]
			private string m5761f97a9a26c8cf73ec321f405c6ff0;
			[SerializeField]
			private string m20481eb9b30dbfad80289f755d19e9da;
			[SerializeField]
			private string m7132ba2c77e344ca2c2f7268331cbf7e;
			[SerializeField]
			private string mc81445acd457d94c2d5274863a5eb79e;
			[SerializeField]
			private string md788bf92fad5253b8780d97721c71876;
			[SerializeField]
			private string m50daa5c0332ce8dd6bf23b51f10f6543;
			[SerializeField]
			private string m2efdfc470586a382f78d905d2cfb09cc;
			[SerializeField]
			private string m4810589521ecbf0ec490e3d86b4a5491;
			[SerializeField]
			private string m100ca7ad615b8b2bd4797c86b7c12851;
			[SerializeField]
			private string m7bc8e00af30755089fbeceaba2e3ba27;
			[SerializeField]
			private string m280edc17d3e53daaa2f78f731c6b2a4d;
			[SerializeField]
			private string ma29e980e592f22c1d0edd96f9082efe0;
			[SerializeField]
			private string mdf88463c06ca3ceb048ceed45e64545a;
			[SerializeField]
			private string mf35a19b2e27e8b11e48edbe39fbabd3d;
			[SerializeField]
			private string me71839f90a229e0d1203f7f0c5a4b29c;
			[SerializeField]
			private string m374f85083602fd46a6c23e1d94ff0b68;
			[SerializeField]
			private string m47cf5e7a7ead08cdf056b86c6c5fb41e;
			private UInt16 getHash(int value)
			{
				return (UInt16)(((value & 0xffff) + (value >> 16))&0xffff);
			}
			/// <summary>
			/// Stores this object's hash code in _hash; Register calls it on every row before
			/// indexing that row.
			/// </summary>
			public void init()
			{
				_hash = (int)this.GetHashCode();
			}
			public String GetRecordId() { return m394b5115f96de5963d60df298674f541; }
			public void SetRecordId( String id ) { m394b5115f96de5963d60df298674f541 = id; }
			public int GetNumber01() { return ma0fbf6ac5809241697407ef95427b5cb; }
			public String GetText01() { return ma5e9831a72dc09cbe4a8b15e9afd8bc7; }
			public String GetText02() { return m20fc9ea6036052f7ffb1fbf1170c6b71; }
			public String GetText03() { return m4ebd18ab79edb9243e14c3fa8261d354; }
			public String GetText04() { return maa5901c334d5d5e6ba687e0330842487; }
			public String GetText05() { return m5761f97a9a26c8cf73ec321f405c6ff0; }
			public String GetText06() { return m20481eb9b30dbfad80289f755d19e9da; }
			public String GetText07() { return m7132ba2c77e344ca2c2f7268331cbf7e; }
			public String GetText08() { return mc81445acd457d94c2d5274863a5eb79e; }
			public String GetText09() { return md788bf92fad5253b8780d97721c71876; }
			public String GetText10() { return m50daa5c0332ce8dd6bf23b51f10f6543; }
			public String GetText11() { return m2efdfc470586a382f78d905d2cfb09cc; }
			public String GetText12() { return m4810589521ecbf0ec490e3d86b4a5491; }
			public String GetText13() { return m100ca7ad615b8b2bd4797c86b7c12851; }
			public String GetText14() { return m7bc8e00af30755089fbeceaba2e3ba27; }
			public String GetText15() { return m280edc17d3e53daaa2f78f731c6b2a4d; }
			public String GetText16() { return ma29e980e592f22c1d0edd96f9082efe0; }
			public String GetText17() { return mdf88463c06ca3ceb048ceed45e64545a; }
			public String GetText18() { return mf35a19b2e27e8b11e48edbe39fbabd3d; }
			public String GetText19() { return me71839f90a229e0d1203f7f0c5a4b29c; }
			public String GetText20() { return m374f85083602fd46a6c23e1d94ff0b68; }
			public String GetText21() { return m47cf5e7a7ead08cdf056b86c6c5fb41e; }
		}
		/// <summary>
		/// Filled by Unity serialization and read by Register, so by then it must be non-null and
		/// contain no null entries.
		/// </summary>
		public ItemRecord[] dataLines;

		#region Member variables
		 /// <summary>
		 /// Number of Register calls not yet matched by Unregister: 1 after the first Register, and
		 /// 0 again once the sheet leaves s_SheetList.
		 /// </summary>
		 private int _refCounter; // 参照カウンター
		 /// <summary>
		 /// Id-to-row index, rebuilt from scratch by every Register and emptied by the final
		 /// Unregister.
		 /// </summary>
		 private Dictionary<string, ItemRecord> _recordDic = new Dictionary<string, ItemRecord>();
		#endregion

		#region public Methods
	
		/// <summary>
		/// Returns null for an unknown id; a null id makes TryGetValue throw, which the static Find
		/// avoids by checking first.
		/// </summary>
		public ItemRecord FindRecord(string id)
		{
			ItemRecord record;
			_recordDic.TryGetValue(id, out record);
			return record;
		}
		
		/// <summary>
		/// Returns 0 before Register and after the final Unregister, because only the dictionary is
		/// counted.
		/// </summary>
		public int getRecordNum()
		{
			return _recordDic.Count;
		}

		/*
			Public override Methods
		 */
		public override void Register()
		{
			// クリアしてから登録
			 _recordDic.Clear();
			for (int i = 0; i < dataLines.Length; ++i)
			{ 
				dataLines[i].init();
				 // Dictionary.Add throws on a duplicate or null id, which leaves the index half
				 // built and the sheet not added to s_SheetList.
				 _recordDic.Add(dataLines[i].GetRecordId(), dataLines[i]);
			}
			// カウンター調整
			if (!s_SheetList.Contains ( this ) ) 
			{
				s_SheetList.Add(this);
				 _refCounter = 1;
			} 
			else 
			{
				++ _refCounter;
			}
		}

		/// <summary>
		/// Does nothing for a sheet that is not in s_SheetList, so extra calls are harmless.
		/// </summary>
		public override void Unregister()
		{
			// カウンター調整
			if (s_SheetList.Contains ( this ) ) 
			{
				// Example: two Register calls leave the counter at 2; the first Unregister drops
				// it to 1 and the sheet stays searchable; the second Unregister removes it.
				if (_refCounter > 1) 
				{   // 自分が最後で無い場合
					-- _refCounter;
				} 
				else 
				{
					s_SheetList.Remove ( this ); // リストと自分の中身をクリア
					 _recordDic.Clear();  // 辞書もクリア
					 _refCounter = 0;
				}
			}
		}
		#endregion        

		#region static Methods
		 /// <summary>
		 /// Shared by all ItemSheet6 instances; the order of first registration sets lookup
		 /// priority.
		 /// </summary>
		 static List<ItemSheet6> s_SheetList = new List<ItemSheet6>();
		
		public static ItemRecord Find(string id)
		{
			if( string.IsNullOrEmpty(id) ) return null;
		
			// The first match wins, so an id present in two sheets resolves to the sheet that was
			// registered earlier.
			for (int i = 0; i < s_SheetList.Count; ++i)
			{
				ItemRecord record = s_SheetList[i].FindRecord(id);
				if (record != null) return record;

			}
			return null;
		}

		/// <summary>
		/// An id present in several sheets is counted once per sheet.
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
		/// Lazy iterator: nothing is read until enumeration starts, and rows within one sheet
		/// follow dictionary order rather than dataLines order.
		/// </summary>
		public static IEnumerable<ItemRecord> GetRecords()
		{
			for (int i=0; i<s_SheetList.Count; ++i)
			{
				foreach (KeyValuePair<string, ItemRecord> pair in s_SheetList[i]._recordDic)
				{
					yield return pair.Value;
				}
			}
			yield break;
		}
		#endregion

		/// <summary>
		/// Because this is a struct, each copy keeps its own cache, so a copy made before GetData
		/// does not see the record that GetData fetches.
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
				// Looks the record up again when nothing is cached or the pack index has changed;
				// an id that is not found keeps m_ds null, so every later call searches again.
				if (m_ds == null || m_dsPackIndex != Api.GetDsPackIndex())
				{
					m_dsPackIndex = Api.GetDsPackIndex();
					m_ds = Find(m_id);
				}
				return m_ds;
			}
		}
	}
}
