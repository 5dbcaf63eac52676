/*
 * Kinds of special parameter an ability may carry; None is zero.
 */
using UnityEngine;

namespace Ixrelin
{
	namespace Battle
	{
		/// <summary>
		/// アビリティの特殊パラメータのタイプ
		/// </summary>
		public enum AbilitySpecialParamType
		{
			None = 0,
			TargetForceMove,
			EnemyMove,
			MultiAttackAll,
		}
	}
}
