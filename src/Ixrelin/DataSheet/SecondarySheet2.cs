/*
 * Mirrors PrimarySheet2 for a second record type. Register indexes the serialized dataLines into a
 * per-instance dictionary by key and adds the sheet to a static list with a registration count.
 * Unregister drops the sheet and empties the dictionary only on the last matching call. The static
 * Find, GetRecordNum and GetRecords search or total across every registered sheet in registration
 * order, and SecondaryRecordRef caches one Find result until Api.GetDsPackIndex changes.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using UnityEngine;

namespace Ixrelin.DataSheet
{
	[Serializable]
	public class SecondarySheet2 : DatasheetBase
	{
 
		/// <summary>
		/// Each record's key must be non-null and unique within this array, since Register adds the
		/// records with Dictionary.Add, which throws otherwise.
		/// </summary>
		public SecondarySheet2.SecondaryRecord[] dataLines;
		
		public struct SecondaryRecordRef
		{
			public SecondaryRecordRef(string id)
			{
				m_id = id;
				m_dsPackIndex = -1;
				m_ds = null;
			}
        
			public SecondarySheet2.SecondaryRecord GetData()
			{
				// A null cache or a changed pack index triggers a new Find. A lookup that finds
				// nothing leaves the cache null, so it is retried on each call.
				if ( m_ds==null || m_dsPackIndex!=Api.GetDsPackIndex() )
				{
					m_dsPackIndex = Api.GetDsPackIndex();
					m_ds = Find(m_id);
				}
				return m_ds;
			}
        
			string m_id;
			int m_dsPackIndex;
			SecondarySheet2.SecondaryRecord m_ds;
		};

		[Serializable]
		public class SecondaryRecord
		{
			private int _hashCode;

			private UInt16 getHash(int value)
			{
				// For example, 0x00020007 folds to 7 + 2 = 9, and the sum is then masked to 16
				// bits.
				return (UInt16)((value & 0xffff) + (value >> 16) & 0xffff);
			}

			public void init()
			{
				_hashCode = GetHashCode();
			}
		
			[UnityEngine.SerializeField]
			private string md621fb261caacdcbeded17f39f9faaaf;
			public string GetKey() { return md621fb261caacdcbeded17f39f9faaaf; }
			/// <summary>
			/// Changing the key after Register does not re-key the dictionary.
			/// </summary>
			public void SetKey(string id) { md621fb261caacdcbeded17f39f9faaaf = id;  }


			[UnityEngine.SerializeField]
			private string m79f575d32ed650ea9dad79b57a9222e6;
			public string GetName() { return m79f575d32ed650ea9dad79b57a9222e6; }

			[UnityEngine.SerializeField]
			private int ma78681bf365ccae022a20c85e4268cff;
			public int GetCount() { return ma78681bf365ccae022a20c85e4268cff; }

			[UnityEngine.SerializeField]
			private string m083eab119070abcd0c9af78bfc67c283;
			public string GetDescription() { return m083eab119070abcd0c9af78bfc67c283; }

			[UnityEngine.SerializeField]
			private string m338ce2e526fa2d88ad79f9dab8c0319f;
			public string GetNotes() { return m338ce2e526fa2d88ad79f9dab8c0319f; }

			[UnityEngine.SerializeField]
			private string m3b3ef30c3bc014205888fe24e106b6c0;
			public string GetTag() { return m3b3ef30c3bc014205888fe24e106b6c0; }
		}

		Dictionary<string, SecondarySheet2.SecondaryRecord> _recordDic = new Dictionary<string, SecondarySheet2.SecondaryRecord>();
		public SecondaryRecord FindRecord(string id)
		{
			SecondaryRecord ret;
			_recordDic.TryGetValue(id, out ret);
			return ret;
		}
		public int getRecordNum()
		{
			return _recordDic.Count;
		}

		private int _refCounter = 0;
		private static List<SecondarySheet2> s_SheetList = new List<SecondarySheet2>();
		public override void Register()
		{
			// Rebuilding from scratch makes a second Register valid on the same instance.
			_recordDic.Clear();
			for (int i = 0; i < dataLines.Length; ++i)
			{
				dataLines[i].init();
				_recordDic.Add(dataLines[i].GetKey(), dataLines[i]);
			}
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
			if (s_SheetList.Contains(this))
			{
				// Only the last of the matching Unregister calls removes the sheet and clears its
				// records.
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
		public static SecondaryRecord Find(string id)
		{
			if (string.IsNullOrEmpty(id))
			{
				return null;
			}
			// When more than one sheet holds the id, the sheet registered first wins.
			for (int i = 0; i < s_SheetList.Count; ++i)
			{
				SecondaryRecord ret = s_SheetList[i].FindRecord(id);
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
			for (int i = 0; i < s_SheetList.Count; ++i)
			{
				num += s_SheetList[i].getRecordNum();
			}
			return num;
		}
		public static IEnumerable<SecondaryRecord> GetRecords()
		{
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
