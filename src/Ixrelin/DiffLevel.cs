using UnityEngine;


namespace Ixrelin
{
	namespace Battle
	{
#region eunm & structure

		/// <summary>
		/// 難易度の難しさ
		/// </summary>
		public enum DiffLevel
		{
			/// <summary>
			/// Ordered from easiest at 0 to hardest at 4.
			/// </summary>
			IncrediblyEasyPrey = 0,	// 獲物
			EasyPrey,				// 挑戦獣
			DecentChallenge,		// 挑戦者
			VeryTough,				// むちゃむちゃ
			IncrediblyTough,		// ぶちころ
		}
		
#endregion
	}
}
