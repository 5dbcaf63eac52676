/*
 * Holds key-indexed rows of six integers taken from a serialized array and exposes them through a
 * static registry of every live sheet. Register fills the per-sheet dictionary and records the
 * sheet in s_SheetList, and a reference counter lets several Register calls be paired with the
 * same number of Unregister calls. Static lookups search the sheets in the order they were first
 * registered. IntRecordRef keeps a record and refetches it when Api.GetDsPackIndex changes.
 */
using Ixrelin.DataSheet;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Ixrelin.DataSheet
{

	[System.Serializable]
	public class IntRecordSheet : DatasheetBase
	{
		[System.Serializable]
		public class IntRecord
		{
			private int _tickInit;
			[SerializeField]
			private string key;
			[SerializeField]
			private int value1;
			[SerializeField]
			private int value2;
			[SerializeField]
			private int value3;
			[SerializeField]
			private int value4;
			[SerializeField]
			private int value5;
			[SerializeField]
			private int value6;
			/// <summary>
			/// Adds the two 16-bit halves of value and keeps the low 16 bits. For example, 131074
			/// (high 2, low 2) yields 4.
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
			public int GetValue1()
			{
				return value1;
			}
			public int GetValue2()
			{
				return value2;
			}
			public int GetValue3()
			{
				return value3;
			}
			public int GetValue4()
			{
				return value4;
			}
			public int GetValue5()
			{
				return value5;
			}
			public int GetValue6()
			{
				return value6;
			}
		}
		private static List<IntRecordSheet> s_SheetList = new List<IntRecordSheet>();
		public IntRecordSheet.IntRecord find(string id)
		{
			IntRecordSheet.IntRecord item;
			_recordDic.TryGetValue(id, out item);
			return item;
		}
		public int getRecordNum()
		{
			return _recordDic.Count;
		}
		public IntRecordSheet.IntRecord[] dataLines;
		private int _refCounter;
		private Dictionary<string, IntRecordSheet.IntRecord> _recordDic = new Dictionary<string, IntRecordSheet.IntRecord>();
		/// <summary>
		/// Call this after dataLines is populated, because a null array throws at its Length. Every
		/// record runs init before it is indexed under its own key.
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
		/// Null or empty ids return null without touching any dictionary, which also keeps
		/// TryGetValue from getting a null key. When several sheets hold the same key, the
		/// first-registered sheet wins.
		/// </summary>
		public static IntRecordSheet.IntRecord Find(string id)
		{
			if (string.IsNullOrEmpty(id))
			{
				return null;
			}
			for (int i = 0; i < s_SheetList.Count; i++)
			{
				IntRecordSheet.IntRecord item = s_SheetList[i].find(id);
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
		/// The iteration is lazy. Registering or unregistering a sheet while a caller is still
		/// enumerating clears that sheet's dictionary, and Dictionary then throws on the next step.
		/// </summary>
		public static System.Collections.Generic.IEnumerable<IntRecord> GetRecords()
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
		public struct IntRecordRef
		{
			public IntRecordRef(string id)
			{
				this.m_id = id;
				this.m_dsPackIndex = -1;
				this.m_ds = null;
			}
            string m_id;
			int m_dsPackIndex;
			IntRecordSheet.IntRecord m_ds;
			/// <summary>
			/// Starting m_dsPackIndex at -1 means the first call always runs Find. A missing id
			/// runs Find again on every call.
			/// </summary>
			public IntRecordSheet.IntRecord GetData()
			{
				if (this.m_ds == null || this.m_dsPackIndex != Api.GetDsPackIndex())
				{
					this.m_dsPackIndex = Api.GetDsPackIndex();
					this.m_ds = IntRecordSheet.Find(this.m_id);
				}
				return this.m_ds;
			}
		}
	}

}
