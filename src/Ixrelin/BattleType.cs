/*
 * Battle kinds; Normal is zero, so a default field reads Normal.
 */
using UnityEngine;

namespace Ixrelin
{
	namespace Battle
	{
		/// <summary>
		/// バトルのタイプ
		/// </summary>
		public enum BattleType
		{
			Normal = 0,
			Accent,
		}
	}
}
