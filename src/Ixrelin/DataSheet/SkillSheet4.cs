/*
 * Turns the serialized array of skill records into a key lookup and shares it through a static
 * list of registered SkillSheet4 sheets. Callers register a sheet, then query by key through the
 * static Find, count through GetRecordNum or walk through GetRecords; all three see only sheets
 * currently listed. Registration is reference counted, so a sheet registered twice stays reachable
 * until it is unregistered twice. SkillRecordRef holds an id and caches the record Find returns
 * for it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Ixrelin.DataSheet
{
	[Serializable]
	public class SkillSheet4 : DatasheetBase
	{

		#region DBに渡すリスト
		public SkillRecord[] dataLines;
		#endregion

		/// <summary>
		/// One list for the whole SkillSheet4 type, shared by every instance and holding no other
		/// sheet types.
		/// </summary>
		private static List<SkillSheet4> s_SheetList = new List<SkillSheet4>();
		private int _refCounter = 0;

		public SkillRecord find(string id)
		{
			SkillRecord ret;
			_recordDic.TryGetValue(id, out ret);
			return ret;
		}

		private Dictionary<string, SkillRecord> _recordDic = new Dictionary<string, SkillRecord>();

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
				// The dictionary stores the same SkillRecord objects as dataLines, so callers of
				// Find receive those instances.
				_recordDic.Add(dataLines[i].GetKey(), dataLines[i]);
			}

			// Listing happens only after every record is indexed, so a failing Add leaves the
			// sheet out of s_SheetList and its count unchanged.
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

		public struct SkillRecordRef
		{
			string m_id;
			int m_dsPackIndex;
			SkillRecord m_ds;

			public SkillRecordRef(string id)
			{
				m_id = id;
				// With m_ds null, the first GetData always calls Find, whatever the starting index
				// of -1.
				m_dsPackIndex = -1;
				m_ds = null;
			}

			public SkillRecord GetData()
			{
				if (m_ds == null || m_dsPackIndex != Api.GetDsPackIndex())
				{
					m_dsPackIndex = Api.GetDsPackIndex();
					m_ds = Find(m_id);
				}
				return m_ds;
			}
		}

		public static SkillRecord Find(string id)
		{
			// Null or empty ids return null before any sheet is asked, which keeps a null key away
			// from the dictionary lookup in find.
			if(string.IsNullOrEmpty(id) == true)
			{
				return null;
			}
			for (int i = 0; i < s_SheetList.Count; i++)
			{
				SkillRecord m_ds = s_SheetList[i].find(id);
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

		public static IEnumerable<SkillRecord> GetRecords()
		{
			// Runs lazily, reading s_SheetList and each dictionary as the caller iterates. A
			// Register or Unregister that changes them mid-loop can make the dictionary enumerator
			// throw.
			for (int i = 0; i < s_SheetList.Count; i++)
			{
				foreach (var record in s_SheetList[i]._recordDic)
				{
					yield return record.Value;
				}
			}
		}

		/// <summary>
		/// One row of skill data. Unity serialization sets the fields, and the getters only read
		/// them; SetKey is the one way to change the key.
		/// </summary>
		[Serializable]
		public class SkillRecord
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
			int m_rank;
			[SerializeField]
			string m_tooltip;
			[SerializeField]
			int m_cost;
			[SerializeField]
			int m_cooldown;
			[SerializeField]
			int m_duration;
			[SerializeField]
			int m_range;
			[SerializeField]
			int m_radius;
			[SerializeField]
			int m_damage;
			[SerializeField]
			int m_healing;
			[SerializeField]
			int m_shield;
			[SerializeField]
			int m_speed;
			[SerializeField]
			int m_mana;
			[SerializeField]
			int m_stamina;
			[SerializeField]
			int m_chance;
			[SerializeField]
			int m_stacks;
			[SerializeField]
			int m_delay;
			[SerializeField]
			int m_interval;
			[SerializeField]
			int m_count;
			[SerializeField]
			int m_slot;
			[SerializeField]
			int m_tier;
			[SerializeField]
			int m_priority;
			[SerializeField]
			int m_weight;
			[SerializeField]
			int m_limit;
			[SerializeField]
			int m_bonus;
			[SerializeField]
			int m_penalty;
			[SerializeField]
			int m_threshold;
			[SerializeField]
			int m_variant;
		#endregion

		#region 取得メソッド
			public string GetKey()
			{
				return m_key;
			}

			/// <summary>
			/// Changing the key after Register does not move the record in _recordDic, which keeps
			/// it under the old key until Register runs again.
			/// </summary>
			public void SetKey(string id)
			{
				this.m_key = id;
			}

			public int GetRank()
			{
				return m_rank;
			}

			public string GetTooltip()
			{
				return m_tooltip;
			}

			public int GetCost()
			{
				return m_cost;
			}

			public int GetCooldown()
			{
				return m_cooldown;
			}

			public int GetDuration()
			{
				return m_duration;
			}

			public int GetRange()
			{
				return m_range;
			}

			public int GetRadius()
			{
				return m_radius;
			}

			public int GetDamage()
			{
				return m_damage;
			}

			public int GetHealing()
			{
				return m_healing;
			}

			public int GetShield()
			{
				return m_shield;
			}

			public int GetSpeed()
			{
				return m_speed;
			}

			public int GetMana()
			{
				return m_mana;
			}

			public int GetStamina()
			{
				return m_stamina;
			}

			public int GetChance()
			{
				return m_chance;
			}

			public int GetStacks()
			{
				return m_stacks;
			}

			public int GetDelay()
			{
				return m_delay;
			}

			public int GetInterval()
			{
				return m_interval;
			}

			public int GetCount()
			{
				return m_count;
			}

			public int GetSlot()
			{
				return m_slot;
			}

			public int GetTier()
			{
				return m_tier;
			}

			public int GetPriority()
			{
				return m_priority;
			}

			public int GetWeight()
			{
				return m_weight;
			}

			public int GetLimit()
			{
				return m_limit;
			}

			public int GetBonus()
			{
				return m_bonus;
			}

			public int GetPenalty()
			{
				return m_penalty;
			}

			public int GetThreshold()
			{
				return m_threshold;
			}

			public int GetVariant()
			{
				return m_variant;
			}
		#endregion
		}
	}
}
