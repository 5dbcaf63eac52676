using UnityEngine;

namespace Ixrelin
{
	namespace Battle
	{
		/// <summary>
		/// ターゲット取得ロジックのタイプ
		/// </summary>
		public enum BattleSceneTargetType
		{
			/// <summary>
			/// Normal is 0, so an unset target type uses normal targeting.
			/// </summary>
			Normal = 0,						///< 通常（自分のエネミーnum-1からランダム）
			Chaos,							///< カオス（パーティメンバもエネミーもランダム）
			ShadowBlank,					///< 影二人用
		}
	}
}
