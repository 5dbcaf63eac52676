/*
 * Wraps serialized rows that carry only a label into records keyed by that label, and makes them
 * findable through a static list of registered sheets. Register builds a fresh LabelRecord for
 * each row, indexes it, and counts repeat registrations. Unregister clears the index only on the
 * last release. Static Find, GetRecordNum and GetRecords read every registered sheet in order.
 */
using Ixrelin.DataSheet;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Ixrelin.DataSheet
{

	[System.Serializable]
	public class LabelRecordSheet : DatasheetBase
	{
		[System.Serializable]
		public class LabelRow
		{
			public string Label;
			public LabelRow()
			{
			}
		}
		/// <summary>
		/// Holds a reference to its row instead of copying the row's fields, so GetKey reads the
		/// row's current Label.
		/// </summary>
		public class LabelRecord
		{
			private LabelRecordSheet.LabelRow _data;
			private int _tickInit;
			public LabelRecord(LabelRecordSheet.LabelRow data)
			{
				this._data = data;
				this._tickInit = GetHashCode();
			}
			public string GetKey()
			{
				return _data.Label;
			}
		}
		private static List<LabelRecordSheet> s_SheetList = new List<LabelRecordSheet>();
		public LabelRecordSheet.LabelRecord find(string id)
		{
			LabelRecordSheet.LabelRecord item;
			_recordDic.TryGetValue(id, out item);
			return item;
		}
		public int getRecordNum()
		{
			return _recordDic.Count;
		}
		public LabelRecordSheet.LabelRow[] dataLines;
		private int _refCounter;
		private Dictionary<string, LabelRecordSheet.LabelRecord> _recordDic = new Dictionary<string, LabelRecordSheet.LabelRecord>();
		/// <summary>
		/// New wrappers are created on each call, so earlier LabelRecord instances stop being
		/// reachable through the sheet. A null or duplicate Label makes Dictionary.Add throw.
		/// </summary>
		public override void Register()
		{
			_recordDic.Clear();
			for (int i = 0; i < dataLines.Length; i++)
			{
				LabelRecordSheet.LabelRecord item = new LabelRecordSheet.LabelRecord(dataLines[i]);
				_recordDic.Add(item.GetKey(), item);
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
		/// The sheet leaves the list and its index is emptied only when the counter is 1 or lower.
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

		public static LabelRecordSheet.LabelRecord Find(string id)
		{
			if (string.IsNullOrEmpty(id))
			{
				return null;
			}
			for (int i = 0; i < s_SheetList.Count; i++)
			{
				LabelRecordSheet.LabelRecord item = s_SheetList[i].find(id);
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
		/// <summary>
		/// Records are returned sheet by sheet, in dictionary order within each sheet.
		/// </summary>
		public static System.Collections.Generic.IEnumerable<LabelRecord> GetRecords()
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
	}

}
