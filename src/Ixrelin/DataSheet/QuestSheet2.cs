/*
 * Keeps quest records keyed by id and exposes them through a static registry of QuestSheet2
 * instances. An instance is searchable only between a Register call, which rebuilds its dictionary
 * from dataLines and lists it, and the Unregister call that brings its count back down.
 * QuestRecordRef wraps a lookup by id so that the lookup is redone only when the pack index
 * changes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Ixrelin.DataSheet
{
	[Serializable]
	public class QuestSheet2 : DatasheetBase
	{

		#region DBに渡すリスト
		public QuestRecord[] dataLines;
		#endregion

		private static List<QuestSheet2> s_SheetList = new List<QuestSheet2>();
		private int _refCounter = 0;

		/// <summary>
		/// Passing a null id makes TryGetValue throw; the static Find screens out null and empty
		/// ids before calling this.
		/// </summary>
		public QuestRecord find(string id)
		{
			QuestRecord ret;
			_recordDic.TryGetValue(id, out ret);
			return ret;
		}

		private Dictionary<string, QuestRecord> _recordDic = new Dictionary<string, QuestRecord>();

		public int getRecordNum()
		{
			return _recordDic.Count;
		}

		public override void Register()
		{
			// Cleared first so that a second Register picks up edits to dataLines instead of
			// failing on keys already added.
			_recordDic.Clear();
			for (int i = 0; i < dataLines.Length; i++)
			{
				dataLines[i].init();
				_recordDic.Add(dataLines[i].GetKey(), dataLines[i]);
			}

			if (s_SheetList.Contains(this) == false)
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
			// Unregister on a sheet that is not listed does nothing, so extra calls cannot drive
			// the count below zero.
			if(s_SheetList.Contains(this))
			{
				if(_refCounter > 1)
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

		public struct QuestRecordRef
		{
			string m_id;
			int m_dsPackIndex;
			QuestRecord m_ds;

			public QuestRecordRef(string id)
			{
				m_id = id;
				m_dsPackIndex = -1;
				m_ds = null;
			}

			public QuestRecord GetData()
			{
				if (m_ds == null || m_dsPackIndex != Api.GetDsPackIndex())
				{
					m_dsPackIndex = Api.GetDsPackIndex();
					m_ds = Find(m_id);
				}
				return m_ds;
			}
		}

		public static QuestRecord Find(string id)
		{
			if(string.IsNullOrEmpty(id) == true)
			{
				return null;
			}
			for (int i = 0; i < s_SheetList.Count; i++)
			{
				QuestRecord m_ds = s_SheetList[i].find(id);
				if (m_ds != null)
				{
					return m_ds;
				}
			}
			return null;
		}

		public static int GetRecordNum()
		{
			// Sums the per-sheet counts, so an id stored in two registered sheets counts twice
			// here, though Find returns only one of them.
			int num = 0;
			for (int i = 0; i < s_SheetList.Count; i++)
			{
				num += s_SheetList[i].getRecordNum();
			}
			return num;
		}

		public static IEnumerable<QuestRecord> GetRecords()
		{
			for (int i = 0; i < s_SheetList.Count; i++)
			{
				foreach (var record in s_SheetList[i]._recordDic)
				{
					yield return record.Value;
				}
			}
		}

		[Serializable]
		public class QuestRecord
		{
#pragma warning disable 0414
			int _hash;
#pragma warning restore 0414

			private UInt16 getHash(int value)
			{
				return (UInt16)(((value & 0x0000ffff) + (value >> 16)) & 0x0000ffff);
			}

			public void init()
			{
				_hash = this.GetHashCode();
			}

		#region フィールド
			[SerializeField]
			string m_key;
			[SerializeField]
			int m_reward;
		#endregion

		#region 取得メソッド
			public string GetKey()
			{
				return m_key;
			}

			public void SetKey(string id)
			{
				this.m_key = id;
			}

			public int GetReward()
			{
				return m_reward;
			}
		#endregion
		}
	}
}
