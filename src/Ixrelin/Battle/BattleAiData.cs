/*
 * Defines the serialized enemy AI data assets and a manager that looks them up by id. Each
 * BattleAiData holds an id, a version and patterns; each pattern is tagged with a timing and lists
 * behaviors. Each behavior carries a layer, target conditions, conditions and processes, all
 * encoded as integer type codes with int and string arguments. BattleAiDataManager builds its id
 * dictionary from the serialized elements array in OnEnable. The static GetAiData lookup works
 * only after an instance has been assigned through Instance.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace Ixrelin.Battle
{
	#region Definitions
	[Serializable]
	public class BattleAiData : ScriptableObject
	{
		[Serializable]
		public class Pattern
		{
			/// <summary>
			/// Names the moments at which a pattern applies; stored by value in timing, so
			/// reordering or inserting members changes the meaning of serialized data.
			/// </summary>
			public enum TimingType
			{
				BattleStart,
				TurnBegin,
				Action,
				DamageHit,
				Break,
				BreakRecover,
				Dead,
				DamageHitFirst,
			}
			/// <summary>
			/// Bit numbers of BattleAi.TakeDamageBit, in the order of BattleAi.TakeDamageTypeBit.
			/// </summary>
			public enum TakeDamageType
			{
				Weakness,
				SameAttribute,
				Break,
			}
			public TimingType timing;
			public Behavior[] behaviors;
		}

		[Serializable]
		public class Behavior
		{
			public int layer;
			public Condition[] targetConditions;
			public Condition[] conditions;
			public Process[] processes;
		}

		[Serializable]
		public class Condition
		{
			/// <summary>
			/// Stored per condition, so it links each condition to the one after it.
			/// </summary>
			public enum ConnectType
			{
				None,
				And,
				Or,
			}

			public int parenthesisBeginNum;
			public bool not; // trueは条件が逆（条件でMevius.Battle.BattleAiCondition.BaseのisSatisfiedに渡す値がfalseの場合にtrueを返す）
			public int type;
			public int[] argInts;
			public string[] argStrings;
			public int parenthesisEndNum;
			public ConnectType connectType;
		}

		[Serializable]
		public class Process
		{
			public int type;
			public int[] argInts;
			public string[] argStrings;
		}

		public string id;
		public int version;

		public Pattern[] pattern;
	}
	#endregion

	#region Manager
	public class BattleAiDataManager : ScriptableObject
	{
		public static BattleAiDataManager Instance
		{
			get { return instance; }
			set { instance = value; }
		}

		/// <summary>
		/// Returns null in two cases: when no manager has been assigned to Instance, and when the
		/// id is not a key. A null id passed while an instance exists throws ArgumentNullException
		/// from TryGetValue.
		/// </summary>
		public static BattleAiData GetAiData( string id ) 
		{
			BattleAiData bad = null;
			bool r = false;
			if( instance )
				r = instance.dictionary.TryGetValue( id, out bad );
			return r ? bad : null;
		}

		public Dictionary<string,BattleAiData> Dictionary { get { return dictionary; } }

		void OnEnable()
		{
			// The dictionary is rebuilt from scratch on every enable. Null array entries are
			// skipped. Dictionary.Add throws ArgumentException if two elements share an id and
			// ArgumentNullException if an element's id is null, so ids must be unique and set.
			dictionary = new Dictionary<string, BattleAiData>();
			foreach ( BattleAiData element in elements )
			{
				if ( element != null )
				{
					dictionary.Add( element.id, element );
				}
			}
		}

		private static BattleAiDataManager instance;

		[SerializeField]
		private BattleAiData[] elements;

		Dictionary<string,BattleAiData> dictionary;
	}
	#endregion
}
