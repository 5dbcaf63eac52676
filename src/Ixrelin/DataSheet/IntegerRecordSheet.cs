/*
 * Keeps rows of three int and three ushort values keyed by a string id. Register, Unregister,
 * Find, GetRecordNum and GetRecords work as in the float sheet: a per-sheet dictionary, plus a
 * static list of registered sheets searched in registration order with a reference count. Each row
 * records a 16-bit hash of every value when Register calls init. Each getter recomputes that hash
 * and returns 0 instead of the value when the two differ.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Ixrelin.DataSheet
{
	[Serializable]
	public class IntegerRecordSheet : DatasheetBase
	{
		public IntegerRecord FindRecord(string id)
		{
			IntegerRecord result;
			this._recordDic.TryGetValue(id, out result);
			return result;
		}

		public int getRecordNum()
		{
			return this._recordDic.Count;
		}

		/// <summary>
		/// Calls init on each row before indexing it, so the stored hashes are taken from the
		/// values present at this registration. A duplicate or null id makes Dictionary.Add throw
		/// before the sheet is listed or counted.
		/// </summary>
		public override void Register()
		{
			this._recordDic.Clear();
			for (int i = 0; i < this.dataLines.Length; i++)
			{
				this.dataLines[i].init();
				this._recordDic.Add(this.dataLines[i].GetRecordId(), this.dataLines[i]);
			}
			if (!IntegerRecordSheet.s_SheetList.Contains(this))
			{
				IntegerRecordSheet.s_SheetList.Add(this);
				this._refCounter = 1;
				return;
			}
			this._refCounter++;
		}

		/// <summary>
		/// Only the call made at a count of 1 unlists the sheet and empties its dictionary.
		/// </summary>
		public override void Unregister()
		{
			if (IntegerRecordSheet.s_SheetList.Contains(this))
			{
				if (this._refCounter > 1)
				{
					this._refCounter--;
					return;
				}
				IntegerRecordSheet.s_SheetList.Remove(this);
				this._recordDic.Clear();
				this._refCounter = 0;
			}
		}

		/// <summary>
		/// Returns the match from the earliest-registered sheet; null or empty ids return null.
		/// </summary>
		public static IntegerRecord Find(string id)
		{
			if (string.IsNullOrEmpty(id))
			{
				return null;
			}
			for (int i = 0; i < IntegerRecordSheet.s_SheetList.Count; i++)
			{
				IntegerRecordSheet.IntegerRecord record = IntegerRecordSheet.s_SheetList[i].FindRecord(id);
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
			for (int i = 0; i < IntegerRecordSheet.s_SheetList.Count; i++)
			{
				num += IntegerRecordSheet.s_SheetList[i].getRecordNum();
			}
			return num;
		}

		public static IEnumerable<IntegerRecord> GetRecords()
		{
			for (int i = 0; i < IntegerRecordSheet.s_SheetList.Count; i++)
			{
				foreach (IntegerRecord record in IntegerRecordSheet.s_SheetList[i]._recordDic.Values)
				{
					yield return record;
				}
			}
		}

		public IntegerRecordSheet.IntegerRecord[] dataLines;

		private int _refCounter;

		private Dictionary<string, IntegerRecordSheet.IntegerRecord> _recordDic = new Dictionary<string, IntegerRecordSheet.IntegerRecord>();

		private static List<IntegerRecordSheet> s_SheetList = new List<IntegerRecordSheet>();

		/// <summary>
		/// Caches like the other record refs: it looks up again when nothing is cached or when
		/// Api.GetDsPackIndex changes.
		/// </summary>
		public struct IntegerRecordRef
		{
			public IntegerRecordRef(string id)
			{
				this.m_id = id;
				this.m_dsPackIndex = -1;
				this.m_ds = null;
			}

			public IntegerRecordSheet.IntegerRecord GetData()
			{
				if (this.m_ds == null || this.m_dsPackIndex != Api.GetDsPackIndex())
				{
					this.m_dsPackIndex = Api.GetDsPackIndex();
					this.m_ds = IntegerRecordSheet.Find(this.m_id);
				}
				return this.m_ds;
			}

			private string m_id;

			private int m_dsPackIndex;

			private IntegerRecordSheet.IntegerRecord m_ds;
		}

		[Serializable]
		public class IntegerRecord
		{
			/// <summary>
			/// Adds the high 16 bits to the low 16 and keeps the low 16 bits of the sum. For
			/// 0x00030005 this gives 5 + 3 = 8. The shift is arithmetic, so -1 gives 65535 + (-1) =
			/// 65534.
			/// </summary>
			private ushort getHash(int value)
			{
				return (ushort)((value & 65535) + (value >> 16) & 65535);
			}

			/// <summary>
			/// Before this runs, _instanceHash and every stored hash are 0, so each getter compares
			/// getHash(0) = 0 with 0 and returns its raw value. Each value is multiplied by this
			/// object's hash code before folding, so equal values in different rows usually get
			/// different stored hashes.
			/// </summary>
			public void init()
			{
				this._instanceHash = this.GetHashCode();
				this._intValue1Hash = this.getHash(this.ma9f360f88af25a30fa1babde0e27e3ec.GetHashCode() * this._instanceHash);
				this._shortValue1Hash = this.getHash(this.m20493f5e45776ffeca80f6b9cb7000aa.GetHashCode() * this._instanceHash);
				this._intValue2Hash = this.getHash(this.meb73b21ea79fd033c6ab87e8174bd3cf.GetHashCode() * this._instanceHash);
				this._shortValue2Hash = this.getHash(this.m41b67be84f53b4426be973b826c6c847.GetHashCode() * this._instanceHash);
				this._intValue3Hash = this.getHash(this.m33ecd82be43619048ddce252958eec6f.GetHashCode() * this._instanceHash);
				this._shortValue3Hash = this.getHash(this.md970ed73bdbf1f555e28c09a3f676ae8.GetHashCode() * this._instanceHash);
			}

			public string GetRecordId()
			{
				return this.m7c6486b8c3ec81137e79b92f87364c99;
			}

			public void SetRecordId(string id)
			{
				this.m7c6486b8c3ec81137e79b92f87364c99 = id;
			}

			/// <summary>
			/// Returns 0 when the folded hash of the field times _instanceHash no longer equals
			/// _intValue1Hash. The five getters below follow the same pattern, each with its own
			/// stored hash.
			/// </summary>
			public int GetIntValue1()
			{
				if (this.getHash(this.ma9f360f88af25a30fa1babde0e27e3ec.GetHashCode() * this._instanceHash) != this._intValue1Hash)
				{
					return 0;
				}
				return this.ma9f360f88af25a30fa1babde0e27e3ec;
			}

			public ushort GetShortValue1()
			{
				if (this.getHash(this.m20493f5e45776ffeca80f6b9cb7000aa.GetHashCode() * this._instanceHash) != this._shortValue1Hash)
				{
					return 0;
				}
				return this.m20493f5e45776ffeca80f6b9cb7000aa;
			}

			public int GetIntValue2()
			{
				if (this.getHash(this.meb73b21ea79fd033c6ab87e8174bd3cf.GetHashCode() * this._instanceHash) != this._intValue2Hash)
				{
					return 0;
				}
				return this.meb73b21ea79fd033c6ab87e8174bd3cf;
			}

			public ushort GetShortValue2()
			{
				if (this.getHash(this.m41b67be84f53b4426be973b826c6c847.GetHashCode() * this._instanceHash) != this._shortValue2Hash)
				{
					return 0;
				}
				return this.m41b67be84f53b4426be973b826c6c847;
			}

			public int GetIntValue3()
			{
				if (this.getHash(this.m33ecd82be43619048ddce252958eec6f.GetHashCode() * this._instanceHash) != this._intValue3Hash)
				{
					return 0;
				}
				return this.m33ecd82be43619048ddce252958eec6f;
			}

			public ushort GetShortValue3()
			{
				if (this.getHash(this.md970ed73bdbf1f555e28c09a3f676ae8.GetHashCode() * this._instanceHash) != this._shortValue3Hash)
				{
					return 0;
				}
				return this.md970ed73bdbf1f555e28c09a3f676ae8;
			}

			private int _instanceHash;

			[SerializeField]
			private string m7c6486b8c3ec81137e79b92f87364c99;

			[SerializeField]
			private int ma9f360f88af25a30fa1babde0e27e3ec;

			[SerializeField]
			private ushort m20493f5e45776ffeca80f6b9cb7000aa;

			[SerializeField]
			private int meb73b21ea79fd033c6ab87e8174bd3cf;

			[SerializeField]
			private ushort m41b67be84f53b4426be973b826c6c847;

			[SerializeField]
			private int m33ecd82be43619048ddce252958eec6f;

			[SerializeField]
			private ushort md970ed73bdbf1f555e28c09a3f676ae8;

			/// <summary>
			/// Set only by init, one for each checked value.
			/// </summary>
			private ushort _intValue1Hash;

			private ushort _shortValue1Hash;

			private ushort _intValue2Hash;

			private ushort _shortValue2Hash;

			private ushort _intValue3Hash;

			private ushort _shortValue3Hash;
		}
	}
}
