/*
 * Indexes one sheet's rows by key and keeps a static list of registered sheets, so the static
 * Find, GetRecordNum and GetRecords cover every registered sheet in list order. Register must run
 * before rows are reachable, and Unregister removes the sheet only when its count is one.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Ixrelin.DataSheet
{
	[Serializable]
	public partial class RecordSheet14 : DatasheetBase
	{

		public RecordSheet14.RecordEntry[] dataLines;
		                    
		private int _refCounter;

		private Dictionary<string, RecordSheet14.RecordEntry> _recordDic = new Dictionary<string, RecordSheet14.RecordEntry>();


		static private List<RecordSheet14> s_SheetList = new List<RecordSheet14>();

		public RecordSheet14.RecordEntry find(string id)
		{
			RecordEntry data;
			_recordDic.TryGetValue(id, out data);
			return data;
		}

		public int getRecordNum()
		{
			return _recordDic.Count;
		}

		public override void Register()
		{
			_recordDic.Clear();
			for (int i = 0; i < dataLines.Length; ++i)
			{
				dataLines[i].init();

				// Dictionary.Add throws on a duplicate or null key, which stops the loop partway
				// through.
				_recordDic.Add(dataLines[i].GetKey(), dataLines[i]);
			}

			if (!s_SheetList.Contains(this))
			{
				s_SheetList.Add(this);
				_refCounter = 1;
			}
			else
			{
				// A repeat registration has already rebuilt the dictionary above, but the sheet
				// keeps a single list entry.
				++_refCounter;
			}
		}
		
		public override void Unregister()
		{
			if (s_SheetList.Contains(this))
			{
				if (_refCounter > 1)
				{
					--_refCounter;
				}
				else
				{
					s_SheetList.Remove(this);
					_recordDic.Clear();
					_refCounter = 0;
				}
			}
		}

		public static RecordEntry Find(string id)
		{
			if (string.IsNullOrEmpty(id)) return null;
			
			for (int i = 0; i < s_SheetList.Count; ++i)
			{
				// When two sheets share a key, the sheet registered earlier wins.
				RecordEntry param = s_SheetList[i].find(id);
				if (param != null) return param;
			}
			return null;
		}

		public static int GetRecordNum()
		{
			int recordNum = 0;
			for (int i = 0; i < s_SheetList.Count; ++i)
			{
				recordNum += s_SheetList[i].getRecordNum();
			}
			return recordNum;
		}

		public static IEnumerable<RecordEntry> GetRecords()
		{
			for (int i = 0; i < s_SheetList.Count; ++i)
			{
				foreach (var item in s_SheetList[i]._recordDic)
				{
					yield return item.Value;
				}
			}
		}
	}
}
