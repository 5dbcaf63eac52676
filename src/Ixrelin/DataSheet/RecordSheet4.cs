/*
 * Holds a serialized array of records, indexes them by id when the sheet is registered, and keeps
 * a static list of registered sheets so lookups, counts and enumeration can run across all of
 * them. Register builds the per-sheet dictionary and either adds the sheet to the shared list or
 * raises its reference count. Unregister undoes one Register and drops the sheet and its index
 * only when its last reference goes. The static Find walks sheets in registration order, and
 * DataRecordRef caches one such lookup until the pack index reported by Api changes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Ixrelin.DataSheet;
using UnityEngine.SceneManagement;
using System.Linq;
using Ixrelin;
using Ionic.Zlib;

namespace Ixrelin.DataSheet {
	[Serializable]
	public class RecordSheet4 : DatasheetBase
	{
		/// <summary>
		/// Source rows; each id must be unique within this sheet, since Register adds them to a
		/// dictionary and a repeated id makes Dictionary.Add throw ArgumentException.
		/// </summary>
		public RecordSheet4.DataRecord[] dataLines;
		/// <summary>
		/// Counts Register calls not yet matched by Unregister while the sheet is in the shared
		/// list.
		/// </summary>
		private int _refCounter;
		private Dictionary<string, RecordSheet4.DataRecord> _recordDic = new Dictionary<string, RecordSheet4.DataRecord>();

		/// <summary>
		/// Shared by all instances; the order of registration decides which sheet wins in the
		/// static Find.
		/// </summary>
		private static List<RecordSheet4> s_SheetList = new List<RecordSheet4>();

		public RecordSheet4.DataRecord find(string id)
		{
			RecordSheet4.DataRecord record;
			// TryGetValue leaves record null when the id is absent; a null id throws
			// ArgumentNullException here, unlike the static Find, which returns null for it.
			_recordDic.TryGetValue(id, out record);
			return record;
		}

		public int getRecordNum()
		{
			return _recordDic.Count;
		}

		public override void Register()
		{
			// Cleared first so a repeat Register rebuilds the index from dataLines instead of
			// failing on ids that are already present.
			_recordDic.Clear();
			for (int i = 0; i < dataLines.Length; i++)
			{
				dataLines[i].init();
				_recordDic.Add(dataLines[i].GetId(), dataLines[i]);
			}
			if (!s_SheetList.Contains(this))
			{
				s_SheetList.Add(this);
				_refCounter = 1;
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
				// Only the last matching Unregister removes the sheet; for example, two Registers
				// followed by one Unregister leave it listed with a count of 1.
				if (_refCounter > 1)
				{
					_refCounter--;
				}
				else
				{
					s_SheetList.Remove(this);
					_recordDic.Clear();
					_refCounter = 0;
				}
			}
		}

		public static RecordSheet4.DataRecord Find(string id)
		{
			if (string.IsNullOrEmpty(id))
			{
				return null;
			}
			// If two sheets share an id, the record from the sheet registered earlier is returned.
			for (int i = 0; i < s_SheetList.Count; i++)
			{
				RecordSheet4.DataRecord record = s_SheetList[i].find(id);
				if (record != null)
				{
					return record;
				}
			}
			return null;
		}

		public static int GetRecordNum()
		{
			int total = 0;
			for (int i = 0; i < s_SheetList.Count; i++)
			{
				// Adds up per-sheet counts, so an id present in two sheets is counted twice.
				total += s_SheetList[i].getRecordNum();
			}
			return total;
		}

		public static IEnumerable<RecordSheet4.DataRecord> GetRecords()
		{
			for (int i = 0; i < s_SheetList.Count; i++)
			{
				// Lazy; a Register or Unregister on the sheet being walked changes its dictionary
				// and makes this enumerator throw InvalidOperationException.
				foreach (KeyValuePair<string, RecordSheet4.DataRecord> pair in s_SheetList[i]._recordDic)
				{
					yield return pair.Value;
				}
			}
		}

		public struct DataRecordRef
		{
			private string m_id;
			private int m_dsPackIndex;
			private RecordSheet4.DataRecord m_ds;

			public DataRecordRef(string id)
			{
				m_id = id;
				m_dsPackIndex = -1;
				m_ds = null;
			}

			/// <summary>
			/// Looks the record up again when nothing is cached or when Api reports a different
			/// pack index than at the last lookup; a null result is retried on every call.
			/// </summary>
			public RecordSheet4.DataRecord GetData()
			{
				if (m_ds == null || m_dsPackIndex != Api.GetDsPackIndex())
				{
					m_dsPackIndex = Api.GetDsPackIndex();
					m_ds = RecordSheet4.Find(m_id);
				}
				return m_ds;
			}
		}

		[Serializable]
		public class DataRecord
		{
			private int _hashCode;
			[SerializeField]
			private string ma9bb6f436520a9e089795a5ce7c3e140;
			[SerializeField]
			private int m997270a6283047361cbbe311d0d6e944;
			[SerializeField]
			private string mba46e2d38fde5455dec5522551db9230;
			[SerializeField]
			private string m825b2d3340e94d1cf9f1658f9de351c5;
			[SerializeField]
			private string mca5617cec46a56147f73ff28f4f0f3cd;
			[SerializeField]
			private string md795446625d1bf515f4519cd44d8c536;
			[SerializeField]
			private string m2c83a588ef6998a0206a06f126d7665d;
			[SerializeField]
			private string mb00a7724e590ff1e08617b8b71134921;
			[SerializeField]
			private string mb8b6f9138b4a9b145aba5870317c6684;
			[SerializeField]
			private string m315018d0f8ea0e47facad9e09497e290;
			[SerializeField]
			private string mf965704fcc4aa34c2ac5b24d7fb73f59;
			[SerializeField]
			private string m8a5f15342abcca6c775f2d16311d233c;
			[SerializeField]
			private string m8a162d5f513634f70a1ebc99d78a82a6;
			[SerializeField]
			private string m9419e8ca4bd4316ff2125cacc4a8a1e8;
			[SerializeField]
			private string m78c490de761c52bc4dfa4a5a0793cd7b;
			[SerializeField]
			private string md58bdfadd90844942ede5097ddadda0a;
			[SerializeField]
			private string m2221ce396fd72a7bb236a78462d641f8;
			[SerializeField]
			private string m3784438e44b92d17b95de37abaaa2a02;
			[SerializeField]
			private string mb9c57b35a8cae8b294b0b6e7ce6b1f0c;
			[SerializeField]
			private string m1da5ad04c90912ca7d2c12fb483d7e10;
			[SerializeField]
			private string ma93c768c97eb6460d0b94c8759a180a8;
			[SerializeField]
			private string m15dfe0e67718e6cc372327e98e4708fa;
			[SerializeField]
			private string m60c4bbe9f3f7b551f8588beff5ebae91;

			private ushort getHash(int value)
			{
				// Folds the high 16 bits onto the low 16, and the sum is masked because & binds
				// looser than +. For example, 0x0001FFFF gives 65535 + 1 = 65536, which masks to
				// 0; -1 gives 65535 + (-1) = 65534, because >> keeps the sign.
				return (ushort)((value & 65535) + (value >> 16) & 65535);
			}

			public void init()
			{
				// Called by Register for every record before that record is indexed.
				_hashCode = GetHashCode();
			}

			public string GetId()
			{
				return ma9bb6f436520a9e089795a5ce7c3e140;
			}

			public void SetId(string id)
			{
				ma9bb6f436520a9e089795a5ce7c3e140 = id;
			}

			public int GetPriority()
			{
				return m997270a6283047361cbbe311d0d6e944;
			}

			public string GetName()
			{
				return mba46e2d38fde5455dec5522551db9230;
			}

			public string GetTitle()
			{
				return m825b2d3340e94d1cf9f1658f9de351c5;
			}

			public string GetDescription()
			{
				return mca5617cec46a56147f73ff28f4f0f3cd;
			}

			public string GetCategory()
			{
				return md795446625d1bf515f4519cd44d8c536;
			}

			public string GetTags()
			{
				return m2c83a588ef6998a0206a06f126d7665d;
			}

			public string GetNotes()
			{
				return mb00a7724e590ff1e08617b8b71134921;
			}

			public string GetIcon()
			{
				return mb8b6f9138b4a9b145aba5870317c6684;
			}

			public string GetPrefab()
			{
				return m315018d0f8ea0e47facad9e09497e290;
			}

			public string GetSound()
			{
				return mf965704fcc4aa34c2ac5b24d7fb73f59;
			}

			public string GetColor()
			{
				return m8a5f15342abcca6c775f2d16311d233c;
			}

			public string GetTooltip()
			{
				return m8a162d5f513634f70a1ebc99d78a82a6;
			}

			public string GetLabel()
			{
				return m9419e8ca4bd4316ff2125cacc4a8a1e8;
			}

			public string GetSummary()
			{
				return m78c490de761c52bc4dfa4a5a0793cd7b;
			}

			public string GetExtra()
			{
				return md58bdfadd90844942ede5097ddadda0a;
			}

			public string GetDetail()
			{
				return m2221ce396fd72a7bb236a78462d641f8;
			}

			public string GetEffect()
			{
				return m3784438e44b92d17b95de37abaaa2a02;
			}

			public string GetTrigger()
			{
				return mb9c57b35a8cae8b294b0b6e7ce6b1f0c;
			}

			public string GetReward()
			{
				return m1da5ad04c90912ca7d2c12fb483d7e10;
			}

			public string GetRequirement()
			{
				return ma93c768c97eb6460d0b94c8759a180a8;
			}

			public string GetScript()
			{
				return m15dfe0e67718e6cc372327e98e4708fa;
			}

			public string GetComment()
			{
				return m60c4bbe9f3f7b551f8588beff5ebae91;
			}
		}
	}
}
