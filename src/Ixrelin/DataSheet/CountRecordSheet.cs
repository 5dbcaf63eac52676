/*
 * Loads rows of a key plus four integer counts from a serialized array and makes them searchable
 * by key across every registered sheet. Register indexes dataLines into a per-sheet dictionary and
 * adds the sheet to a static list, counting repeat registrations. Unregister drops the sheet only
 * when that count falls to one. Static Find, GetRecordNum and GetRecords walk the static list in
 * registration order. CountRecordRef caches one lookup by key.
 */
using Ixrelin.DataSheet;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Ixrelin.DataSheet
{

	[System.Serializable]
	public class CountRecordSheet : DatasheetBase
	{
		[System.Serializable]
		public class CountRecord
		{
			private int _tickInit;
			[SerializeField]
			private string key;
			[SerializeField]
			private int count1;
			[SerializeField]
			private int count2;
			[SerializeField]
			private int count3;
			[SerializeField]
			private int count4;
			/// <summary>
			/// The + binds tighter than &amp;, so the low and high 16-bit halves are summed and
			/// then masked: 65537 gives 1 + 1 = 2, and -1 gives 65535 + (-1) = 65534, since
			/// &gt;&gt; keeps the sign.
			/// </summary>
			private ushort getHash(int value)
			{
				return (ushort)((value & 65535) + (value >> 16) & 65535);
			}
			public void init()
			{
				_tickInit = GetHashCode();
			}
			public string GetKey()
			{
				return key;
			}
			public void SetKey(string id)
			{
				key = id;
			}
			public int GetCount1()
			{
				return count1;
			}
			public int GetCount2()
			{
				return count2;
			}
			public int GetCount3()
			{
				return count3;
			}
			public int GetCount4()
			{
				return count4;
			}
		}
		private static List<CountRecordSheet> s_SheetList = new List<CountRecordSheet>();
		public CountRecordSheet.CountRecord find(string id)
		{
			CountRecordSheet.CountRecord item;
			_recordDic.TryGetValue(id, out item);
			return item;
		}
		public int getRecordNum()
		{
			return _recordDic.Count;
		}
		public CountRecordSheet.CountRecord[] dataLines;
		private int _refCounter;
		private Dictionary<string, CountRecordSheet.CountRecord> _recordDic = new Dictionary<string, CountRecordSheet.CountRecord>();
		/// <summary>
		/// The dictionary is rebuilt from dataLines on every call, so a sheet registered twice
		/// holds one index. Dictionary.Add throws on a null or repeated key within one sheet.
		/// </summary>
		public override void Register()
		{
			_recordDic.Clear();
			for (int i = 0; i < dataLines.Length; i++)
			{
				dataLines[i].init();
				_recordDic.Add(dataLines[i].GetKey(), dataLines[i]);
			}
			if (!s_SheetList.Contains(this))
			{
				s_SheetList.Add(this);
				this._refCounter = 1;
			}
			else
			{
				_refCounter++;
			}
		}

		/// <summary>
		/// A sheet that is not in the list is ignored, and every registration but the last one only
		/// decrements the counter.
		/// </summary>
		public override void Unregister()
		{
			if (s_SheetList.Contains(this))
			{
				if (_refCounter > 1)
				{
					_refCounter--;
					return;
				}

				s_SheetList.Remove(this);
				_recordDic.Clear();
				this._refCounter = 0;
			}
		}

		public static CountRecordSheet.CountRecord Find(string id)
		{
			if (string.IsNullOrEmpty(id))
			{
				return null;
			}
			for (int i = 0; i < s_SheetList.Count; i++)
			{
				CountRecordSheet.CountRecord item = s_SheetList[i].find(id);
				if (item != null)
				{
					return item;
				}
			}
			return null;
		}
		public static int GetRecordNum()
		{
			int count = 0;
			for (int i = 0; i < s_SheetList.Count; i++)
			{
				count += s_SheetList[i].getRecordNum();
			}
			return count;
		}
		public static System.Collections.Generic.IEnumerable<CountRecord> GetRecords()
		{
			for (int listIndex = 0; listIndex < s_SheetList.Count; listIndex++)
			{
				var recordDic = s_SheetList[listIndex]._recordDic;
				foreach(var item in recordDic)
				{
					yield return item.Value;
				}
			}
		}
		public struct CountRecordRef
		{
			public CountRecordRef(string id)
			{
				this.m_id = id;
				this.m_dsPackIndex = -1;
				this.m_ds = null;
			}
            string m_id;
			int m_dsPackIndex;
			CountRecordSheet.CountRecord m_ds;
			/// <summary>
			/// A lookup repeats while the cached record is null or the pack index has changed.
			/// Because this is a struct, a copy keeps its own cache.
			/// </summary>
			public CountRecordSheet.CountRecord GetData()
			{
				if (this.m_ds == null || this.m_dsPackIndex != Api.GetDsPackIndex())
				{
					this.m_dsPackIndex = Api.GetDsPackIndex();
					this.m_ds = CountRecordSheet.Find(this.m_id);
				}
				return this.m_ds;
			}
		}
	}

}
