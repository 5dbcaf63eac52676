/*
 * Indexes item records, filled into dataLines by Unity serialization, by key and lets callers look
 * them up across every registered ItemSheet10. Register builds a per-instance dictionary and puts
 * the instance in a static list shared by all ItemSheet10 objects. The static Find, GetRecordNum
 * and GetRecords read only sheets in that list, and ItemRecordRef caches one Find result.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Ixrelin.DataSheet
{
	[Serializable]
	public class ItemSheet10 : DatasheetBase
	{

		#region DBに渡すリスト
		public ItemRecord[] dataLines;
		#endregion

		private static List<ItemSheet10> s_SheetList = new List<ItemSheet10>();
		/// <summary>
		/// Counts Register calls not yet undone: two Register calls give 2, one Unregister leaves 1
		/// with the sheet still listed, and a second Unregister removes it.
		/// </summary>
		private int _refCounter = 0;

		public ItemRecord find(string id)
		{
			ItemRecord ret;
			_recordDic.TryGetValue(id, out ret);
			return ret;
		}

		private Dictionary<string, ItemRecord> _recordDic = new Dictionary<string, ItemRecord>();

		public int getRecordNum()
		{
			return _recordDic.Count;
		}

		public override void Register()
		{
			_recordDic.Clear();
			// Each record needs a non-null, unique key, since Dictionary.Add throws on a repeated
			// or null key, and that throw comes before the sheet joins s_SheetList.
			for (int i = 0; i < dataLines.Length; i++)
			{
				dataLines[i].init();
				_recordDic.Add(dataLines[i].GetKey(), dataLines[i]);
			}

			if (s_SheetList.Contains(this) == false)
			{
				s_SheetList.Add(this);
				_refCounter = 1;
			}
			else
			{
				_refCounter++;
			}
		}

		public override void Unregister()
		{
			if(s_SheetList.Contains(this))
			{
				if(_refCounter > 1)
				{
					_refCounter--;
				}
				else
				{
					s_SheetList.Remove(this);
					_recordDic.Clear();
					_refCounter = 0;
				}
			}
		}

		public struct ItemRecordRef
		{
			string m_id;
			int m_dsPackIndex;
			ItemRecord m_ds;

			public ItemRecordRef(string id)
			{
				m_id = id;
				m_dsPackIndex = -1;
				m_ds = null;
			}

			public ItemRecord GetData()
			{
				// Looks up again when nothing is cached, so a missing id is searched on every
				// call, or when Api.GetDsPackIndex has changed. Because this is a struct, the
				// cache persists only in the variable GetData is called on.
				if (m_ds == null || m_dsPackIndex != Api.GetDsPackIndex())
				{
					m_dsPackIndex = Api.GetDsPackIndex();
					m_ds = Find(m_id);
				}
				return m_ds;
			}
		}

		public static ItemRecord Find(string id)
		{
			if(string.IsNullOrEmpty(id) == true)
			{
				return null;
			}
			for (int i = 0; i < s_SheetList.Count; i++)
			{
				ItemRecord m_ds = s_SheetList[i].find(id);
				if (m_ds != null)
				{
					return m_ds;
				}
			}
			return null;
		}

		public static int GetRecordNum()
		{
			int num = 0;
			for (int i = 0; i < s_SheetList.Count; i++)
			{
				num += s_SheetList[i].getRecordNum();
			}
			return num;
		}

		public static IEnumerable<ItemRecord> GetRecords()
		{
			for (int i = 0; i < s_SheetList.Count; i++)
			{
				foreach (var record in s_SheetList[i]._recordDic)
				{
					yield return record.Value;
				}
			}
		}

		[Serializable]
		public class ItemRecord
		{
#pragma warning disable 0414
			int _hash;
#pragma warning restore 0414

			private UInt16 getHash(int value)
			{
				return (UInt16)(((value & 0x0000ffff) + (value >> 16)) & 0x0000ffff);
			}

			public void init()
			{
				_hash = this.GetHashCode();
			}

		#region フィールド
			[SerializeField]
			string m_key;
			[SerializeField]
			string m_name;
			[SerializeField]
			string m_description;
			[SerializeField]
			int m_price;
		#endregion

		#region 取得メソッド
			public string GetKey()
			{
				return m_key;
			}

			public void SetKey(string id)
			{
				this.m_key = id;
			}

			public string GetName()
			{
				return m_name;
			}

			public string GetDescription()
			{
				return m_description;
			}

			public int GetPrice()
			{
				return m_price;
			}
		#endregion
		}
	}
}
