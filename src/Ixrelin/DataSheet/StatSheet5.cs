/*
 * Stores stat records by key and offers them to the rest of the program through a static,
 * reference-counted registry of StatSheet5 sheets. Register indexes dataLines and lists the sheet,
 * Unregister delists it once its count reaches one, and the static queries walk the listed sheets
 * in registration order. Each StatRecord carries float values, an int level and an int slot array
 * read through bounds-checked accessors.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Ixrelin.DataSheet
{
	[Serializable]
	public class StatSheet5 : DatasheetBase
	{

		#region DBに渡すリスト
		public StatRecord[] dataLines;
		#endregion

		private static List<StatSheet5> s_SheetList = new List<StatSheet5>();
		private int _refCounter = 0;

		public StatRecord find(string id)
		{
			StatRecord ret;
			_recordDic.TryGetValue(id, out ret);
			return ret;
		}

		private Dictionary<string, StatRecord> _recordDic = new Dictionary<string, StatRecord>();

		public int getRecordNum()
		{
			return _recordDic.Count;
		}

		public override void Register()
		{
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
			if(s_SheetList.Contains(this))
			{
				// When more than one Register is outstanding, only the count drops. The last
				// Unregister also clears the dictionary, so find on this instance returns null
				// afterward until it is registered again.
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

		public struct StatRecordRef
		{
			string m_id;
			int m_dsPackIndex;
			StatRecord m_ds;

			public StatRecordRef(string id)
			{
				m_id = id;
				m_dsPackIndex = -1;
				m_ds = null;
			}

			public StatRecord GetData()
			{
				if (m_ds == null || m_dsPackIndex != Api.GetDsPackIndex())
				{
					m_dsPackIndex = Api.GetDsPackIndex();
					m_ds = Find(m_id);
				}
				return m_ds;
			}
		}

		/// <summary>
		/// Returns the first non-null hit: with sheets A then B registered, an id in both comes
		/// from A, and after A is unregistered it comes from B.
		/// </summary>
		public static StatRecord Find(string id)
		{
			if(string.IsNullOrEmpty(id) == true)
			{
				return null;
			}
			for (int i = 0; i < s_SheetList.Count; i++)
			{
				StatRecord m_ds = s_SheetList[i].find(id);
				if (m_ds != null)
				{
					return m_ds;
				}
			}
			return null;
		}

		public static int GetRecordNum()
		{
			int num = 0;
			for (int i = 0; i < s_SheetList.Count; i++)
			{
				num += s_SheetList[i].getRecordNum();
			}
			return num;
		}

		public static IEnumerable<StatRecord> GetRecords()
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
		public class StatRecord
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
			string m_name;
			[SerializeField]
			float m_hp;
			[SerializeField]
			float m_attack;
			[SerializeField]
			float m_defense;
			[SerializeField]
			float m_speed;
			[SerializeField]
			float m_critRate;
			[SerializeField]
			float m_critDamage;
			[SerializeField]
			float m_evasion;
			[SerializeField]
			float m_accuracy;
			[SerializeField]
			float m_resistance;
			[SerializeField]
			int m_level;
			/// <summary>
			/// Starts as four zeros; Unity serialization replaces it with the stored array, whose
			/// length CountSlots and GetSlot then follow.
			/// </summary>
			[SerializeField]
			int[] m_slots = new int[4];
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

			public string GetName()
			{
				return m_name;
			}

			public float GetHp()
			{
				return m_hp;
			}

			public float GetAttack()
			{
				return m_attack;
			}

			public float GetDefense()
			{
				return m_defense;
			}

			public float GetSpeed()
			{
				return m_speed;
			}

			public float GetCritRate()
			{
				return m_critRate;
			}

			public float GetCritDamage()
			{
				return m_critDamage;
			}

			public float GetEvasion()
			{
				return m_evasion;
			}

			public float GetAccuracy()
			{
				return m_accuracy;
			}

			public float GetResistance()
			{
				return m_resistance;
			}

			public int GetLevel()
			{
				return m_level;
			}

			/// <summary>
			/// Fixed positions 0 to 3; on an array shorter than four, the missing positions read as
			/// 0 through GetSlot's range check.
			/// </summary>
			public int GetFirstSlot()
			{
				return GetSlot(0);
			}

			public int GetSecondSlot()
			{
				return GetSlot(1);
			}

			public int GetThirdSlot()
			{
				return GetSlot(2);
			}

			public int GetFourthSlot()
			{
				return GetSlot(3);
			}

			public int GetSlot(int index)
			{
				// Out-of-range indexes return 0 rather than throwing: with four slots, GetSlot(4)
				// and GetSlot(-1) both give 0, the same as a stored zero.
				if (index < 0 || index >= m_slots.Length)
				{
					return 0;
				}
				return m_slots[index];
			}

			public int CountSlots()
			{
				return m_slots.Length;
			}
		#endregion
		}
	}
}
