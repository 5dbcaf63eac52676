/*
 * Holds item entries in serialized sheets and looks them up by id, either on one sheet or across
 * every sheet in a shared static list. Register rebuilds a sheet's id dictionary from dataLines
 * and joins the list, counting repeat registrations; Unregister leaves the list only when that
 * count falls from one. The static Find, GetRecordNum and GetRecords walk the list in registration
 * order. ItemRef caches a Find result until Api.GetDsPackIndex() returns a different value.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Ixrelin.DataSheet
{
	#region Datasheet
	
	[System.Serializable]
	public class ItemSheet8 : DatasheetBase
	{
		public ItemEntry[] dataLines;
		private int _refCounter;
		private Dictionary<string, ItemEntry> _recordDic = new Dictionary<string, ItemEntry>();
		private static List<ItemSheet8> s_SheetList = new List<ItemSheet8>();
		
		public ItemEntry find(string id)
		{
			ItemEntry record;
			_recordDic.TryGetValue(id, out record);
			return record;
		}
		
		public int getRecordNum()
		{
			return _recordDic.Count;
		}
		
		/// <summary>
		/// Dictionary.Add throws on a duplicate or null id, which leaves the index partly filled
		/// and this sheet off the shared list.
		/// </summary>
		public override void Register()
		{
			_recordDic.Clear();
			for (int i = 0; i < dataLines.Length; i++) {
				dataLines[i].init();
				_recordDic.Add(dataLines[i].GetItemId(), dataLines[i]);
			}
			if (!s_SheetList.Contains(this)) {
				s_SheetList.Add(this);
				// Registering twice and then unregistering once keeps the sheet listed, because
				// the count only reaches removal from one.
				_refCounter = 1;
			} else {
				_refCounter++;
			}
		}
		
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
		/// When two registered sheets share an id, the one registered earlier wins. The empty check
		/// also keeps null away from the per-sheet find, whose TryGetValue throws on a null key.
		/// </summary>
		public static ItemEntry Find(string id)
		{
			if (string.IsNullOrEmpty(id)) {
				return null;
			}
			for (int i = 0; i < s_SheetList.Count; i++) {
				ItemEntry record = s_SheetList[i].find(id);
				if (record != null) {
					return record;
				}
			}
			return null;
		}
		
		public static int GetRecordNum()
		{
			int total = 0;
			for (int i = 0; i < s_SheetList.Count; i++) {
				total += s_SheetList[i].getRecordNum();
			}
			return total;
		}
		
		public static IEnumerable<ItemEntry> GetRecords()
		{
			for (int i = 0; i < s_SheetList.Count; i++) {
				foreach (ItemEntry record in s_SheetList[i]._recordDic.Values) {
					yield return record;
				}
			}
		}
		
		public struct ItemRef
		{
			private string m_id;
			private int m_dsPackIndex;
			private ItemEntry m_ds;
			
			public ItemRef(string id)
			{
				m_id = id;
				m_dsPackIndex = -1;
				m_ds = null;
			}
			
			/// <summary>
			/// A null cache forces a new search, so a missing id is searched again on every call.
			/// Because this is a struct, the cache only lasts when GetData is called on a stored
			/// variable, not on a copy.
			/// </summary>
			public ItemEntry GetData()
			{
				if (m_ds == null || m_dsPackIndex != Api.GetDsPackIndex()) {
					m_dsPackIndex = Api.GetDsPackIndex();
					m_ds = ItemSheet8.Find(m_id);
				}
				return m_ds;
			}
		}
		
		[Serializable]
		public class ItemEntry
		{
			private int _hashCode;
			
			[SerializeField] string m74b65c76b7eeb1dd3e3bcfa31bf88ab2;
			[SerializeField] string mb7b42a02bd820197de1b75fbe74f94dd;
			[SerializeField] int m7ddf91db302d9216612226be3f013b17;
			[SerializeField] int m8f0dbd97964468410acc4bae864ffc9d;
			[SerializeField] string maf5c3178769688959c5b66499eff0ceb;
			[SerializeField] string mc72f09bac8fb627c5204291fa734ce4c;
			
			/// <summary>
			/// Folds 32 bits to 16 by adding the halves: 0x00030005 gives 3+5=8, while 0x0001FFFF
			/// gives 0x10000, which the mask turns into 0.
			/// </summary>
			private ushort getHash(int value) {
				return (ushort)((value & 0xffff) + (value >> 16) & 0xffff);
			}
			
			public void init() {
				_hashCode = GetHashCode();
			}
			
			public string GetItemId()
			{
				return m74b65c76b7eeb1dd3e3bcfa31bf88ab2;
			}
			public void SetItemId(string id)
			{
				m74b65c76b7eeb1dd3e3bcfa31bf88ab2 = id;
			}
			public string GetTitle()
			{
				return mb7b42a02bd820197de1b75fbe74f94dd;
			}
			public int GetQuantity()
			{
				return m7ddf91db302d9216612226be3f013b17;
			}
			public int GetPrice()
			{
				return m8f0dbd97964468410acc4bae864ffc9d;
			}
			public string GetIconPath()
			{
				return maf5c3178769688959c5b66499eff0ceb;
			}
			public string GetTooltip()
			{
				return mc72f09bac8fb627c5204291fa734ce4c;
			}
			
		}
	}
	#endregion
}
