/*
 * Indexes rows of a key and nine strings from a serialized array so callers can fetch them by key
 * from any registered sheet. Register fills the sheet's dictionary, runs init on each row, and
 * adds the sheet to a static list or increments its reference counter. Unregister reverses one
 * registration, and the last one removes the sheet and empties its index. TextRecordRef caches the
 * result of the static Find until Api.GetDsPackIndex reports a different value.
 */
using Ixrelin.DataSheet;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Ixrelin.DataSheet
{

	[System.Serializable]
	public class TextRecordSheet2 : DatasheetBase
	{
		[System.Serializable]
		public class TextRecord
		{
			private int _tickInit;
			[SerializeField]
			private string key;
			[SerializeField]
			private string text1;
			[SerializeField]
			private string text2;
			[SerializeField]
			private string text3;
			[SerializeField]
			private string text4;
			[SerializeField]
			private string text5;
			[SerializeField]
			private string text6;
			[SerializeField]
			private string text7;
			[SerializeField]
			private string text8;
			[SerializeField]
			private string text9;
			/// <summary>
			/// Computes (low 16 bits + arithmetic high 16 bits) &amp; 65535. For -65536 (high -1,
			/// low 0), that is -1 &amp; 65535 = 65535.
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
			public string GetText1()
			{
				return text1;
			}
			public string GetText2()
			{
				return text2;
			}
			public string GetText3()
			{
				return text3;
			}
			public string GetText4()
			{
				return text4;
			}
			public string GetText5()
			{
				return text5;
			}
			public string GetText6()
			{
				return text6;
			}
			public string GetText7()
			{
				return text7;
			}
			public string GetText8()
			{
				return text8;
			}
			public string GetText9()
			{
				return text9;
			}
		}
		private static List<TextRecordSheet2> s_SheetList = new List<TextRecordSheet2>();
		public TextRecordSheet2.TextRecord find(string id)
		{
			TextRecordSheet2.TextRecord item;
			_recordDic.TryGetValue(id, out item);
			return item;
		}
		public int getRecordNum()
		{
			return _recordDic.Count;
		}
		public TextRecordSheet2.TextRecord[] dataLines;
		private int _refCounter;
		private Dictionary<string, TextRecordSheet2.TextRecord> _recordDic = new Dictionary<string, TextRecordSheet2.TextRecord>();
		/// <summary>
		/// A repeat call re-reads dataLines, so edits to the array are picked up, and the reference
		/// counter rises by one.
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
		/// Calling this more times than Register is harmless: once the sheet is out of the list,
		/// later calls do nothing.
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

		/// <summary>
		/// The search is linear over registered sheets, with one dictionary lookup per sheet. It
		/// stops at the first non-null hit.
		/// </summary>
		public static TextRecordSheet2.TextRecord Find(string id)
		{
			if (string.IsNullOrEmpty(id))
			{
				return null;
			}
			for (int i = 0; i < s_SheetList.Count; i++)
			{
				TextRecordSheet2.TextRecord item = s_SheetList[i].find(id);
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
		/// Enumeration reads s_SheetList.Count on each loop step, so a sheet removed mid-iteration
		/// shifts the indices of later sheets.
		/// </summary>
		public static System.Collections.Generic.IEnumerable<TextRecord> GetRecords()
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
		public struct TextRecordRef
		{
			public TextRecordRef(string id)
			{
				this.m_id = id;
				this.m_dsPackIndex = -1;
				this.m_ds = null;
			}
            string m_id;
			int m_dsPackIndex;
			TextRecordSheet2.TextRecord m_ds;
			/// <summary>
			/// Each GetData call reads the pack index, and a second read happens only when a
			/// refetch is needed.
			/// </summary>
			public TextRecordSheet2.TextRecord GetData()
			{
				if (this.m_ds == null || this.m_dsPackIndex != Api.GetDsPackIndex())
				{
					this.m_dsPackIndex = Api.GetDsPackIndex();
					this.m_ds = TextRecordSheet2.Find(this.m_id);
				}
				return this.m_ds;
			}
		}
	}

}
