/*
 * Loads a serialized array of records into a per-instance dictionary keyed by each record's key,
 * and keeps a static list of registered sheets so that static lookups search every registered
 * sheet at once. Register builds the dictionary and adds the sheet to the list, counting repeat
 * registrations. Unregister undoes one registration, and only on the last one does it drop the
 * sheet and empty its dictionary. Static Find, GetRecordNum and GetRecords walk that shared list,
 * and PrimaryRecordRef caches a Find result until Api.GetDsPackIndex returns a different value.
 * Register must run before any record of a sheet can be found.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using UnityEngine;

namespace Ixrelin.DataSheet
{
	[Serializable]
	public class PrimarySheet2 : DatasheetBase
	{
 
		/// <summary>
		/// These are the serialized source rows that Register reads, so the array must not be null
		/// when Register runs. Each key must be non-null and unique within the array, or
		/// Dictionary.Add throws.
		/// </summary>
		public PrimarySheet2.PrimaryRecord[] dataLines;
		
		/// <summary>
		/// Because this is a struct, GetData writes its cache into the copy it is called on, so
		/// calling it on a temporary copy repeats the lookup every time.
		/// </summary>
		public struct PrimaryRecordRef
		{
			public PrimaryRecordRef(string id)
			{
				m_id = id;
				m_dsPackIndex = -1;
				m_ds = null;
			}
        
			public PrimarySheet2.PrimaryRecord GetData()
			{
				// The cache is refreshed when nothing is cached yet or when the pack index differs
				// from the stored one. A null result from Find leaves m_ds null, so a missing id
				// is searched again on every call.
				if ( m_ds==null || m_dsPackIndex!=Api.GetDsPackIndex() )
				{
					m_dsPackIndex = Api.GetDsPackIndex();
					m_ds = Find(m_id);
				}
				return m_ds;
			}
        
			string m_id;
			int m_dsPackIndex;
			PrimarySheet2.PrimaryRecord m_ds;
		};

		[Serializable]
		public class PrimaryRecord
		{
			private int _hashCode;

			private UInt16 getHash(int value)
			{
				// Since + binds tighter than &, this adds the low 16 bits to the shifted high part
				// and keeps the low 16 bits of the sum. For example, 0x00030005 gives 5 + 3 = 8,
				// and -1 gives 0xFFFF + (-1) = 0xFFFE because >> keeps the sign.
				return (UInt16)((value & 0xffff) + (value >> 16) & 0xffff);
			}

			public void init()
			{
				// Register calls this on every record before indexing it.
				_hashCode = GetHashCode();
			}
		
			[UnityEngine.SerializeField]
			private string mce09cd7a92d75d17777e8623e59cac96;
			public string GetKey() { return mce09cd7a92d75d17777e8623e59cac96; }
			/// <summary>
			/// Register keys the dictionary by this value, so a key set after Register is not seen
			/// by Find until Register runs again.
			/// </summary>
			public void SetKey(string id) { mce09cd7a92d75d17777e8623e59cac96 = id;  }


			/// <summary>
			/// This field and the ones after it have getters only, so their values come from
			/// serialized data.
			/// </summary>
			[UnityEngine.SerializeField]
			private string m88ab0081f0ff2708c0b29cc337f5469a;
			public string GetTitle() { return m88ab0081f0ff2708c0b29cc337f5469a; }

			[UnityEngine.SerializeField]
			private string md4c4afe31db7aab3e31bd3f9c2aa329c;
			public string GetSummary() { return md4c4afe31db7aab3e31bd3f9c2aa329c; }

			[UnityEngine.SerializeField]
			private sbyte m870734e1ccd6b74850dd1b8ccaa827ec;
			public sbyte GetFlags() { return m870734e1ccd6b74850dd1b8ccaa827ec; }

			[UnityEngine.SerializeField]
			private string md4c9afd25c5a03d5a4e1b4131a8516dc;
			public string GetDetail() { return md4c9afd25c5a03d5a4e1b4131a8516dc; }

			[UnityEngine.SerializeField]
			private sbyte mb919a038ff1dbc4ed1026e334927127a;
			public sbyte GetGrade() { return mb919a038ff1dbc4ed1026e334927127a; }

			[UnityEngine.SerializeField]
			private short m4d5566dce975bc63187d8375d462d9f3;
			public short GetWeight() { return m4d5566dce975bc63187d8375d462d9f3; }

			[UnityEngine.SerializeField]
			private sbyte mdc04f9e6e6f75dd91278a9d12e9ac5dc;
			public sbyte GetRank() { return mdc04f9e6e6f75dd91278a9d12e9ac5dc; }

			[UnityEngine.SerializeField]
			private sbyte m920d992d553ebefda2fb0ed9a9f48040;
			public sbyte GetTier() { return m920d992d553ebefda2fb0ed9a9f48040; }

			[UnityEngine.SerializeField]
			private string md470084ada715df1557fa4eb5e5efddd;
			public string GetLabel() { return md470084ada715df1557fa4eb5e5efddd; }

			[UnityEngine.SerializeField]
			private string m7eebd6249afc4218e34501e617bdfb63;
			public string GetCaption() { return m7eebd6249afc4218e34501e617bdfb63; }

			[UnityEngine.SerializeField]
			private string m975697e8649ffda0a7a1c85580a5de03;
			public string GetComment() { return m975697e8649ffda0a7a1c85580a5de03; }

			[UnityEngine.SerializeField]
			private sbyte m2fac26b6d3dabf765c6449f7f36dc2ba;
			public sbyte GetMode() { return m2fac26b6d3dabf765c6449f7f36dc2ba; }

			[UnityEngine.SerializeField]
			private string m38fa56792763ed510569247714d683c1;
			public string GetAlias() { return m38fa56792763ed510569247714d683c1; }

			[UnityEngine.SerializeField]
			private string mb91b8fdb67e4fdfa2e25da1bc5008411;
			public string GetRemark() { return mb91b8fdb67e4fdfa2e25da1bc5008411; }

			[UnityEngine.SerializeField]
			private sbyte m80d8bda5916d4728ca2a4fdc26e7e26c;
			public sbyte GetStage() { return m80d8bda5916d4728ca2a4fdc26e7e26c; }

			[UnityEngine.SerializeField]
			private string m37f3a9576d186c2efbe5ada493a8e3c1;
			public string GetCode() { return m37f3a9576d186c2efbe5ada493a8e3c1; }

			[UnityEngine.SerializeField]
			private sbyte m98b569a373e7224a2dee7a71ecde19e4;
			public sbyte GetPhase() { return m98b569a373e7224a2dee7a71ecde19e4; }

			[UnityEngine.SerializeField]
			private string m724455c4afd31ac5765bf74eb91ed3ac;
			public string GetExtra() { return m724455c4afd31ac5765bf74eb91ed3ac; }

			[UnityEngine.SerializeField]
			private sbyte m83ffe96be2974c667fc3da09e441add7;
			public sbyte GetLevel() { return m83ffe96be2974c667fc3da09e441add7; }

			[UnityEngine.SerializeField]
			private string m771e48773bda8e38f41c71a7bcc8f649;
			public string GetHint() { return m771e48773bda8e38f41c71a7bcc8f649; }

			[UnityEngine.SerializeField]
			private sbyte m54fb7bf6423e67231461bc6eaf2858e4;
			public sbyte GetStatus() { return m54fb7bf6423e67231461bc6eaf2858e4; }
		}

		Dictionary<string, PrimarySheet2.PrimaryRecord> _recordDic = new Dictionary<string, PrimarySheet2.PrimaryRecord>();
		public PrimaryRecord FindRecord(string id)
		{
			PrimaryRecord ret;
			// TryGetValue leaves ret null on a miss and throws on a null id; static Find filters
			// out null and empty ids before calling this.
			_recordDic.TryGetValue(id, out ret);
			return ret;
		}
		public int getRecordNum()
		{
			return _recordDic.Count;
		}

		private int _refCounter = 0;
		private static List<PrimarySheet2> s_SheetList = new List<PrimarySheet2>();
		public override void Register()
		{
			// Clearing first lets a repeat Register rebuild the index from the current dataLines
			// instead of failing on keys that were already added.
			_recordDic.Clear();
			for (int i = 0; i < dataLines.Length; ++i)
			{
				dataLines[i].init();
				_recordDic.Add(dataLines[i].GetKey(), dataLines[i]);
			}
			// The counter pairs Register with Unregister: after two Register calls, two Unregister
			// calls are needed before the sheet leaves the list.
			if (!s_SheetList.Contains(this))
			{
				s_SheetList.Add(this);
				_refCounter = 1;
			}
			else
			{
				_refCounter += 1;
			}
		}
		public override void Unregister()
		{
			// Calling Unregister on a sheet that is not in the list does nothing.
			if (s_SheetList.Contains(this))
			{
				if (_refCounter > 1)
				{
					_refCounter -= 1;
				}
				else
				{
					s_SheetList.Remove(this);
					_recordDic.Clear();
					_refCounter = 0;
				}
			}
		}
		public static PrimaryRecord Find(string id)
		{
			if (string.IsNullOrEmpty(id))
			{
				return null;
			}
			// Sheets are searched in registration order, so when two sheets hold the same id, the
			// one registered first wins.
			for (int i = 0; i < s_SheetList.Count; ++i)
			{
				PrimaryRecord ret = s_SheetList[i].FindRecord(id);
				if (ret != null)
				{
					return ret;
				}
			}
			return null;
		}

		public static int GetRecordNum()
		{
			int num = 0;
			// Counts are summed per sheet, so an id present in two sheets is counted twice.
			for (int i = 0; i < s_SheetList.Count; ++i)
			{
				num += s_SheetList[i].getRecordNum();
			}
			return num;
		}
		public static IEnumerable<PrimaryRecord> GetRecords()
		{
			// This is a lazy iterator: the sheet list is read when enumeration runs, not when
			// GetRecords is called.
			for (int i = 0; i < s_SheetList.Count; ++i)
			{
				foreach (var kvp in s_SheetList[i]._recordDic)
				{
					yield return kvp.Value;
				}
			}
		}

		
	}
}
