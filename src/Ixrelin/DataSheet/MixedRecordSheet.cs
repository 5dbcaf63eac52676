/*
 * Serves rows that each pair a string key with nine floats and four strings, read from a
 * serialized array. Register copies the rows into a key dictionary and enters the sheet in a
 * static list. A counter makes nested Register/Unregister pairs keep the sheet registered until
 * the outermost release. Static queries scan that list in first-registration order. MixedRecordRef
 * memoizes a single Find result per id and pack index.
 */
using Ixrelin.DataSheet;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Ixrelin.DataSheet
{

	[System.Serializable]
	public class MixedRecordSheet : DatasheetBase
	{
		/// <summary>
		/// Values are reached only through getters, and SetKey is the only mutator. Changing a key
		/// after Register leaves the dictionary entry under the old key.
		/// </summary>
		[System.Serializable]
		public class MixedRecord
		{
			private int _tickInit;
			[SerializeField]
			private string key;
			[SerializeField]
			private float value1;
			[SerializeField]
			private float value2;
			[SerializeField]
			private float value3;
			[SerializeField]
			private float value4;
			[SerializeField]
			private float value5;
			[SerializeField]
			private float value6;
			[SerializeField]
			private float value7;
			[SerializeField]
			private float value8;
			[SerializeField]
			private float value9;
			[SerializeField]
			private string text1;
			[SerializeField]
			private string text2;
			[SerializeField]
			private string text3;
			[SerializeField]
			private string text4;
			/// <summary>
			/// Folds an int into a ushort by adding its halves modulo 65536. For example, 65536
			/// (high 1, low 0) gives 1.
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
				this.key = id;
			}
			public float GetValue1()
			{
				return value1;
			}
			public float GetValue2()
			{
				return value2;
			}
			public float GetValue3()
			{
				return value3;
			}
			public float GetValue4()
			{
				return value4;
			}
			public float GetValue5()
			{
				return value5;
			}
			public float GetValue6()
			{
				return value6;
			}
			public float GetValue7()
			{
				return value7;
			}
			public float GetValue8()
			{
				return value8;
			}
			public float GetValue9()
			{
				return value9;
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
		}
		private static List<MixedRecordSheet> s_SheetList = new List<MixedRecordSheet>();
		public MixedRecordSheet.MixedRecord find(string id)
		{
			MixedRecordSheet.MixedRecord item;
			_recordDic.TryGetValue(id, out item);
			return item;
		}
		public int getRecordNum()
		{
			return _recordDic.Count;
		}
		public MixedRecordSheet.MixedRecord[] dataLines;
		private int _refCounter;
		private Dictionary<string, MixedRecordSheet.MixedRecord> _recordDic = new Dictionary<string, MixedRecordSheet.MixedRecord>();
		/// <summary>
		/// Indexing is rebuilt from scratch. If Add throws on a repeated key partway through, the
		/// dictionary is left partly filled and the sheet is not added to the list.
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
		/// With a counter of 3, two calls only decrement it, and the third call removes and clears
		/// the sheet.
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
		/// An id found in no registered sheet returns null, and so does a null or empty id.
		/// </summary>
		public static MixedRecordSheet.MixedRecord Find(string id)
		{
			if (string.IsNullOrEmpty(id))
			{
				return null;
			}
			for (int i = 0; i < s_SheetList.Count; i++)
			{
				MixedRecordSheet.MixedRecord item = s_SheetList[i].find(id);
				if (item != null)
				{
					return item;
				}
			}
			return null;
		}
		/// <summary>
		/// The count adds each sheet's dictionary size, so a key present in two sheets is counted
		/// twice.
		/// </summary>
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
		/// Yields values straight from each sheet's dictionary, so callers receive the same
		/// instances that Find returns.
		/// </summary>
		public static System.Collections.Generic.IEnumerable<MixedRecord> GetRecords()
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
		public struct MixedRecordRef
		{
			public MixedRecordRef(string id)
			{
				this.m_id = id;
				this.m_dsPackIndex = -1;
				this.m_ds = null;
			}
            string m_id;
			int m_dsPackIndex;
			MixedRecordSheet.MixedRecord m_ds;
			/// <summary>
			/// A changed pack index forces a fresh Find even when a record is cached. A record
			/// removed by Unregister stays cached until that index changes.
			/// </summary>
			public MixedRecordSheet.MixedRecord GetData()
			{
				if (this.m_ds == null || this.m_dsPackIndex != Api.GetDsPackIndex())
				{
					this.m_dsPackIndex = Api.GetDsPackIndex();
					this.m_ds = MixedRecordSheet.Find(this.m_id);
				}
				return this.m_ds;
			}
		}
	}

}
