/*
 * Keeps rows of string and int values keyed by a string id. Register indexes dataLines into a
 * per-sheet dictionary and adds the sheet to a static list shared by all StringRecordSheet
 * instances, counting repeated registrations, and Unregister undoes one count. The static Find,
 * GetRecordNum and GetRecords search only listed sheets, in registration order. StringRecordRef
 * caches a looked-up row until Api.GetDsPackIndex changes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Ixrelin.DataSheet
{
	[Serializable]
	public class StringRecordSheet : DatasheetBase
	{
		public StringRecord FindRecord(string id)
		{
			StringRecord result;
			this._recordDic.TryGetValue(id, out result);
			return result;
		}

		public int getRecordNum()
		{
			return this._recordDic.Count;
		}

		/// <summary>
		/// Runs init and indexes each row on every call. A duplicate or null id makes
		/// Dictionary.Add throw before the sheet is listed or counted.
		/// </summary>
		public override void Register()
		{
			this._recordDic.Clear();
			for (int i = 0; i < this.dataLines.Length; i++)
			{
				this.dataLines[i].init();
				this._recordDic.Add(this.dataLines[i].GetRecordId(), this.dataLines[i]);
			}
			if (!StringRecordSheet.s_SheetList.Contains(this))
			{
				StringRecordSheet.s_SheetList.Add(this);
				this._refCounter = 1;
				return;
			}
			this._refCounter++;
		}

		/// <summary>
		/// Removes the sheet and clears its rows only when the count is 1; otherwise it only lowers
		/// the count.
		/// </summary>
		public override void Unregister()
		{
			if (StringRecordSheet.s_SheetList.Contains(this))
			{
				if (this._refCounter > 1)
				{
					this._refCounter--;
					return;
				}
				StringRecordSheet.s_SheetList.Remove(this);
				this._recordDic.Clear();
				this._refCounter = 0;
			}
		}

		/// <summary>
		/// Returns null for a null or empty id. Otherwise it returns the first match across the
		/// listed sheets, so the earliest-registered sheet wins when ids repeat.
		/// </summary>
		public static StringRecord Find(string id)
		{
			if (string.IsNullOrEmpty(id))
			{
				return null;
			}
			for (int i = 0; i < StringRecordSheet.s_SheetList.Count; i++)
			{
				StringRecordSheet.StringRecord record = StringRecordSheet.s_SheetList[i].FindRecord(id);
				if (record != null)
				{
					return record;
				}
			}
			return null;
		}

		public static int GetRecordNum()
		{
			int num = 0;
			for (int i = 0; i < StringRecordSheet.s_SheetList.Count; i++)
			{
				num += StringRecordSheet.s_SheetList[i].getRecordNum();
			}
			return num;
		}

		/// <summary>
		/// Reads each sheet lazily as enumeration advances.
		/// </summary>
		public static IEnumerable<StringRecord> GetRecords()
		{
			for (int i = 0; i < StringRecordSheet.s_SheetList.Count; i++)
			{
				foreach (StringRecord record in StringRecordSheet.s_SheetList[i]._recordDic.Values)
				{
					yield return record;
				}
			}
		}

		public StringRecordSheet.StringRecord[] dataLines;

		private int _refCounter;

		private Dictionary<string, StringRecordSheet.StringRecord> _recordDic = new Dictionary<string, StringRecordSheet.StringRecord>();

		private static List<StringRecordSheet> s_SheetList = new List<StringRecordSheet>();

		public struct StringRecordRef
		{
			public StringRecordRef(string id)
			{
				this.m_id = id;
				this.m_dsPackIndex = -1;
				this.m_ds = null;
			}

			/// <summary>
			/// Looks up again when nothing is cached or the pack index has changed. A failed lookup
			/// caches null, so later calls keep searching.
			/// </summary>
			public StringRecordSheet.StringRecord GetData()
			{
				if (this.m_ds == null || this.m_dsPackIndex != Api.GetDsPackIndex())
				{
					this.m_dsPackIndex = Api.GetDsPackIndex();
					this.m_ds = StringRecordSheet.Find(this.m_id);
				}
				return this.m_ds;
			}

			private string m_id;

			private int m_dsPackIndex;

			private StringRecordSheet.StringRecord m_ds;
		}

		[Serializable]
		public class StringRecord
		{
			private ushort getHash(int value)
			{
				return (ushort)((value & 65535) + (value >> 16) & 65535);
			}

			public void init()
			{
				this._instanceHash = this.GetHashCode();
			}

			public string GetRecordId()
			{
				return this.m8e3edd1170ca12879d77f09bfa48ae3c;
			}

			/// <summary>
			/// Changing the id after Register leaves the dictionary keyed by the old id.
			/// </summary>
			public void SetRecordId(string id)
			{
				this.m8e3edd1170ca12879d77f09bfa48ae3c = id;
			}

			/// <summary>
			/// Reads a field separate from the ones behind GetIntValue1 and GetIntValue2.
			/// </summary>
			public int GetIntValue()
			{
				return this.md97ad485c1a154cb07e71cdc9a475725;
			}

			public string GetStringValue1()
			{
				return this.m326d572de3bbde2e6c3c9af42f2671c0;
			}

			public string GetStringValue2()
			{
				return this.ma0551aa895342f4241ae0d7428914783;
			}

			public string GetStringValue3()
			{
				return this.md0b0bafbbf2463b466fd5af290213e32;
			}

			public int GetIntValue1()
			{
				return this.m45a04af3cb3669d6eb3c1aa52853282f;
			}

			public int GetIntValue2()
			{
				return this.m683a8c26f884a5632d9b17b02a6cb68c;
			}

			public string GetStringValue4()
			{
				return this.m19967099545570d5836e8c7cc7bedd71;
			}

			private int _instanceHash;

			[SerializeField]
			private string m8e3edd1170ca12879d77f09bfa48ae3c;

			[SerializeField]
			private int md97ad485c1a154cb07e71cdc9a475725;

			[SerializeField]
			private string m326d572de3bbde2e6c3c9af42f2671c0;

			[SerializeField]
			private string ma0551aa895342f4241ae0d7428914783;

			[SerializeField]
			private string md0b0bafbbf2463b466fd5af290213e32;

			[SerializeField]
			private int m45a04af3cb3669d6eb3c1aa52853282f;

			[SerializeField]
			private int m683a8c26f884a5632d9b17b02a6cb68c;

			[SerializeField]
			private string m19967099545570d5836e8c7cc7bedd71;
		}
	}
}
