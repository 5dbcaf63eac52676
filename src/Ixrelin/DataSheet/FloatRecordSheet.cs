/*
 * Keeps rows of float values keyed by a string id, loads them as a serialized array, and indexes
 * them into a dictionary when the sheet is registered. Register builds that dictionary and adds
 * the sheet to a static list shared by all FloatRecordSheet instances, counting repeated
 * registrations. Unregister undoes one count and drops the sheet only at the last one. The static
 * Find, GetRecordNum and GetRecords search that list, so a sheet's records are visible only while
 * it is registered. FloatRecordRef holds an id and caches the found record until
 * Api.GetDsPackIndex returns a different value.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Ixrelin.DataSheet
{
	[Serializable]
	public class FloatRecordSheet : DatasheetBase
	{
		/// <summary>
		/// Searches only this sheet, and returns null when the id is absent. The dictionary is
		/// empty before Register and after the last Unregister. A null id goes straight to
		/// TryGetValue, which throws ArgumentNullException, so callers that may hold null should
		/// use the static Find.
		/// </summary>
		public FloatRecord FindRecord(string id)
		{
			FloatRecord result;
			this._recordDic.TryGetValue(id, out result);
			return result;
		}

		public int getRecordNum()
		{
			return this._recordDic.Count;
		}

		/// <summary>
		/// Rebuilds the dictionary from dataLines on every call, running each row's init before
		/// indexing it. Dictionary.Add throws on a duplicate or null id, which ends the loop with
		/// only the earlier rows indexed and skips the list and count updates below.
		/// </summary>
		public override void Register()
		{
			this._recordDic.Clear();
			for (int i = 0; i < this.dataLines.Length; i++)
			{
				this.dataLines[i].init();
				this._recordDic.Add(this.dataLines[i].GetRecordId(), this.dataLines[i]);
			}
			// The first registration adds the sheet with a count of 1, and later calls only raise
			// the count. Three Register calls leave it at 3, and three Unregister calls are then
			// needed to remove it.
			if (!FloatRecordSheet.s_SheetList.Contains(this))
			{
				FloatRecordSheet.s_SheetList.Add(this);
				this._refCounter = 1;
				return;
			}
			this._refCounter++;
		}

		/// <summary>
		/// Does nothing for a sheet that is not listed. Otherwise each call lowers the count, and
		/// only a call made at a count of 1 removes the sheet and empties its dictionary.
		/// </summary>
		public override void Unregister()
		{
			if (FloatRecordSheet.s_SheetList.Contains(this))
			{
				if (this._refCounter > 1)
				{
					this._refCounter--;
					return;
				}
				FloatRecordSheet.s_SheetList.Remove(this);
				this._recordDic.Clear();
				this._refCounter = 0;
			}
		}

		/// <summary>
		/// Checks sheets in the order they were first registered and returns the first match, so if
		/// two sheets share an id, the earlier one wins. Rejecting null or empty ids here keeps a
		/// null key away from TryGetValue.
		/// </summary>
		public static FloatRecord Find(string id)
		{
			if (string.IsNullOrEmpty(id))
			{
				return null;
			}
			for (int i = 0; i < FloatRecordSheet.s_SheetList.Count; i++)
			{
				FloatRecordSheet.FloatRecord record = FloatRecordSheet.s_SheetList[i].FindRecord(id);
				if (record != null)
				{
					return record;
				}
			}
			return null;
		}

		/// <summary>
		/// An id repeated across sheets is counted once per sheet, even though Find reaches only
		/// the first.
		/// </summary>
		public static int GetRecordNum()
		{
			int num = 0;
			for (int i = 0; i < FloatRecordSheet.s_SheetList.Count; i++)
			{
				num += FloatRecordSheet.s_SheetList[i].getRecordNum();
			}
			return num;
		}

		/// <summary>
		/// Lazy: sheets are read as enumeration advances. If Register or the last Unregister
		/// changes a sheet's dictionary while its values are being enumerated, the Dictionary
		/// enumerator throws InvalidOperationException.
		/// </summary>
		public static IEnumerable<FloatRecord> GetRecords()
		{
			for (int i = 0; i < FloatRecordSheet.s_SheetList.Count; i++)
			{
				foreach (FloatRecord record in FloatRecordSheet.s_SheetList[i]._recordDic.Values)
				{
					yield return record;
				}
			}
		}

		/// <summary>
		/// Serialized rows. Register needs the array and each entry to be non-null, and every id to
		/// be unique and non-null.
		/// </summary>
		public FloatRecordSheet.FloatRecord[] dataLines;

		/// <summary>
		/// Outstanding Register calls while the sheet is listed; it is 0 when the sheet is not
		/// listed.
		/// </summary>
		private int _refCounter;

		private Dictionary<string, FloatRecordSheet.FloatRecord> _recordDic = new Dictionary<string, FloatRecordSheet.FloatRecord>();

		/// <summary>
		/// Its order sets which sheet Find prefers.
		/// </summary>
		private static List<FloatRecordSheet> s_SheetList = new List<FloatRecordSheet>();

		/// <summary>
		/// GetData stores its cache in the struct itself. Calling it on a copy, such as the
		/// defensive copy made for a readonly field, leaves the original uncached and repeats the
		/// search.
		/// </summary>
		public struct FloatRecordRef
		{
			public FloatRecordRef(string id)
			{
				this.m_id = id;
				// Because no record is cached, the first GetData call looks up the id. A
				// default-constructed value has a null id, so its GetData always returns null.
				this.m_dsPackIndex = -1;
				this.m_ds = null;
			}

			/// <summary>
			/// Looks up again when nothing is cached or when Api.GetDsPackIndex differs from the
			/// value stored at the last lookup. A failed lookup caches null, so every later call
			/// searches again.
			/// </summary>
			public FloatRecordSheet.FloatRecord GetData()
			{
				if (this.m_ds == null || this.m_dsPackIndex != Api.GetDsPackIndex())
				{
					this.m_dsPackIndex = Api.GetDsPackIndex();
					this.m_ds = FloatRecordSheet.Find(this.m_id);
				}
				return this.m_ds;
			}

			private string m_id;

			private int m_dsPackIndex;

			private FloatRecordSheet.FloatRecord m_ds;
		}

		[Serializable]
		public class FloatRecord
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
				return this.md57b64d98f4d26bdbdaaebdb5996bd51;
			}

			/// <summary>
			/// Does not re-key a registered sheet's dictionary. Find keeps using the id the row had
			/// at the last Register.
			/// </summary>
			public void SetRecordId(string id)
			{
				this.md57b64d98f4d26bdbdaaebdb5996bd51 = id;
			}

			public float GetFloatValue1()
			{
				return this.m5a4d61bee8ce1d2daa8143c513dacc3f;
			}

			public float GetFloatValue2()
			{
				return this.mb3fa9133adb496b020c8628566651dbe;
			}

			public float GetFloatValue3()
			{
				return this.m7eeaf3cf0a0aa1f6736fde8aedfc55f2;
			}

			public float GetFloatValue4()
			{
				return this.m510038a7e7bf66255197e22c53eb6872;
			}

			public float GetFloatValue5()
			{
				return this.m2d7cdc6943eac98c23b585fe9a777298;
			}

			public float GetFloatValue6()
			{
				return this.m74ce2ff324bf2693498b1da348104d59;
			}

			public float GetFloatValue7()
			{
				return this.m71ba6dae74ff39b9a8cbdb2dda41f49e;
			}

			public float GetFloatValue8()
			{
				return this.m290c1c5ac63fe8989e8a5c06501877ba;
			}

			public float GetFloatValue9()
			{
				return this.m44e1d862f7ab13e4b38f392f6ba4ee2c;
			}

			public float GetFloatValue10()
			{
				return this.m587bdabea8e8448d4faa85d2a8ed0496;
			}

			public float GetFloatValue11()
			{
				return this.md2982a7117cffebbf8bafb594c304e48;
			}

			public float GetFloatValue12()
			{
				return this.mfaf77eba361d49e614ad8edcf9f45517;
			}

			public float GetFloatValue13()
			{
				return this.m2d5eb6d202bbd2c5347c1b778328054d;
			}

			public float GetFloatValue14()
			{
				return this.mce5fe0d48bf6c769bc0bc8a04395ed8c;
			}

			public float GetFloatValue15()
			{
				return this.m982992998cfb8c09def4abe9521811cf;
			}

			public float GetFloatValue16()
			{
				return this.m182e058a10b949b5ef790109e515e0e3;
			}

			public float GetFloatValue17()
			{
				return this.m75dc03060a9a6619aba8e41f8aa77e8a;
			}

			public float GetFloatValue18()
			{
				return this.mbe0da2e8435eeaebd536af87377d89c7;
			}

			public float GetFloatValue19()
			{
				return this.m93bf9a382a6789f8594849be15c70290;
			}

			public float GetFloatValue20()
			{
				return this.m73aa625e7483948fd0e3d426a6dd1a77;
			}

			public float GetFloatValue21()
			{
				return this.ma812ca347e1e8f8151c4e47602207d58;
			}

			public float GetFloatValue22()
			{
				return this.m53442bf244c4cf1b3b77bd4a9e4c60f5;
			}

			public float GetFloatValue23()
			{
				return this.m52294b93da1e98e0778449766e72185a;
			}

			public float GetFloatValue24()
			{
				return this.m52f127561cc26366612a8fb82c422562;
			}

			public float GetFloatValue25()
			{
				return this.m3d84d722ab9a9d2cb84f894b31c75ff7;
			}

			public float GetFloatValue26()
			{
				return this.m2a727f3908ee29fcb3b18a89932131bf;
			}

			public float GetFloatValue27()
			{
				return this.mdda584ffeda71c90fe4b831efb1d865a;
			}

			public float GetFloatValue28()
			{
				return this.m5e2ffef414f2c853a0bb3b5281c64078;
			}

			public float GetFloatValue29()
			{
				return this.m05c3aabc4dfce93cecd42f2e182c0df0;
			}

			public float GetFloatValue30()
			{
				return this.m0fb4dd128ef537de630b201ac5fbfd7d;
			}

			public float GetFloatValue31()
			{
				return this.m9c1bacd18f86a842a06175978470b210;
			}

			public float GetFloatValue32()
			{
				return this.m7895e287506d949cad7cd603c76c673c;
			}

			/// <summary>
			/// This int and its field sit between the 32nd and 33rd floats in declaration order, so
			/// the float numbering continues past it.
			/// </summary>
			public int GetIntValue()
			{
				return this.md6f9bc0970a0055fc801973017175739;
			}

			public float GetFloatValue33()
			{
				return this.m890f8ce6953d96427ae9f2804c6cfc01;
			}

			public float GetFloatValue34()
			{
				return this.mbe8aab0c8eadbec51eaee099a5aa6bd6;
			}

			public float GetFloatValue35()
			{
				return this.m57d10d10322cf9ec182a9290d8974649;
			}

			public float GetFloatValue36()
			{
				return this.m575d5d449fe177bbc8a34f33701c684d;
			}

			private int _instanceHash;

			[SerializeField]
			private string md57b64d98f4d26bdbdaaebdb5996bd51;

			[SerializeField]
			private float m5a4d61bee8ce1d2daa8143c513dacc3f;

			[SerializeField]
			private float mb3fa9133adb496b020c8628566651dbe;

			[SerializeField]
			private float m7eeaf3cf0a0aa1f6736fde8aedfc55f2;

			[SerializeField]
			private float m510038a7e7bf66255197e22c53eb6872;

			[SerializeField]
			private float m2d7cdc6943eac98c23b585fe9a777298;

			[SerializeField]
			private float m74ce2ff324bf2693498b1da348104d59;

			[SerializeField]
			private float m71ba6dae74ff39b9a8cbdb2dda41f49e;

			[SerializeField]
			private float m290c1c5ac63fe8989e8a5c06501877ba;

			[SerializeField]
			private float m44e1d862f7ab13e4b38f392f6ba4ee2c;

			[SerializeField]
			private float m587bdabea8e8448d4faa85d2a8ed0496;

			[SerializeField]
			private float md2982a7117cffebbf8bafb594c304e48;

			[SerializeField]
			private float mfaf77eba361d49e614ad8edcf9f45517;

			[SerializeField]
			private float m2d5eb6d202bbd2c5347c1b778328054d;

			[SerializeField]
			private float mce5fe0d48bf6c769bc0bc8a04395ed8c;

			[SerializeField]
			private float m982992998cfb8c09def4abe9521811cf;

			[SerializeField]
			private float m182e058a10b949b5ef790109e515e0e3;

			[SerializeField]
			private float m75dc03060a9a6619aba8e41f8aa77e8a;

			[SerializeField]
			private float mbe0da2e8435eeaebd536af87377d89c7;

			[SerializeField]
			private float m93bf9a382a6789f8594849be15c70290;

			[SerializeField]
			private float m73aa625e7483948fd0e3d426a6dd1a77;

			[SerializeField]
			private float ma812ca347e1e8f8151c4e47602207d58;

			[SerializeField]
			private float m53442bf244c4cf1b3b77bd4a9e4c60f5;

			[SerializeField]
			private float m52294b93da1e98e0778449766e72185a;

			[SerializeField]
			private float m52f127561cc26366612a8fb82c422562;

			[SerializeField]
			private float m3d84d722ab9a9d2cb84f894b31c75ff7;

			[SerializeField]
			private float m2a727f3908ee29fcb3b18a89932131bf;

			[SerializeField]
			private float mdda584ffeda71c90fe4b831efb1d865a;

			[SerializeField]
			private float m5e2ffef414f2c853a0bb3b5281c64078;

			[SerializeField]
			private float m05c3aabc4dfce93cecd42f2e182c0df0;

			[SerializeField]
			private float m0fb4dd128ef537de630b201ac5fbfd7d;

			[SerializeField]
			private float m9c1bacd18f86a842a06175978470b210;

			[SerializeField]
			private float m7895e287506d949cad7cd603c76c673c;

			[SerializeField]
			private int md6f9bc0970a0055fc801973017175739;

			[SerializeField]
			private float m890f8ce6953d96427ae9f2804c6cfc01;

			[SerializeField]
			private float mbe8aab0c8eadbec51eaee099a5aa6bd6;

			[SerializeField]
			private float m57d10d10322cf9ec182a9290d8974649;

			[SerializeField]
			private float m575d5d449fe177bbc8a34f33701c684d;
		}
	}
}
