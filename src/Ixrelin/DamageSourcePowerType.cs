using UnityEngine;

namespace Ixrelin
{
	namespace Battle
	{
		/// <summary>
		/// 攻撃力のタイプ
		/// </summary>
		public enum DamageSourcePowerType
		{
			Normal = 0,						///< 通常				[  power ]
			PcParamReference,				///< プレイヤステ参照	[ ref表 ]
			TargetHpMaxRate,				///< 対象HP最大値％		[  %    ]
			Fix,							///< 固定値				[  fix  ]
			OwnerHpMaxRate,					///< 自分HP最大値％		[  %    ]
			TargetHpRate,					///< 対象HP現在値％		[  %    ]
			OwnerHpRate,					///< 自分HP現在値％		[  %    ]
			Death,							///< 即死				[  888  ]
			TargetFixHpMaxRate,				///< 対象に固定値を含めた上でHP最大値	[  % + 888 ]
			TargetFixHpRate,				///< 対象に固定値を含めた上でHP残%		[  % + 888 ]
			/// <summary>
			/// AttributeFrom kinds run 10 to 17 in the element order of ElementAttributeType.
			/// </summary>
			AttributeFromFire,				///< 火属性レベル%
			AttributeFromWater,				///< 水属性レベル%
			AttributeFromWind,				///< 風属性レベル%
			AttributeFromEarth,				///< 地属性レベル%
			AttributeFromLight,				///< 光属性レベル%
			AttributeFromDark,				///< 闇属性レベル%
			AttributeFromRecover,			///< 回復属性レベル%
			AttributeFromAll,				///< 全属性レベル%
			/// <summary>
			/// Jumps to 20, so 18 and 19 are unused; JobAbilityGaugeMaxRate follows as 21.
			/// </summary>
			JobAbilityGaugeRate = 20,		///< アビリティゲージ参照(絶対量) [fix ]
			JobAbilityGaugeMaxRate,			///< アビリティゲージ参照(最大を参照) [power% ]

			/// <summary>
			/// Names the battle code reads the same kinds by. The damage branches of BattleDamage give
			/// them away: JobStatus scales the player's drawing power, EnableTurnNum uses the power as it
			/// is, BpDamage takes the whole current HP, MaxHpDamage and HpDamage are the overriding
			/// percentages of HP. For mana kinds Param and NONE mean the plain power, and the
			/// Syncro_* and ELEMENT_ATTACK_* ranges read the element as the offset from their first kind.
			/// </summary>
			Param							= Normal,
			NONE							= Normal,
			JobStatus						= PcParamReference,
			TargetMaxHpRate					= TargetHpMaxRate,
			EnableTurnNum					= Fix,
			OwnerMaxHpRate					= OwnerHpMaxRate,
			BpDamage						= Death,
			MaxHpDamage						= TargetFixHpMaxRate,
			HpDamage						= TargetFixHpRate,
			Syncro_Add						= AttributeFromFire,
			Syncro_End						= AttributeFromAll,
			ELEMENT_ATTACK_FIRE				= AttributeFromFire,
			ELEMENT_ATTACK_DARKNESS			= AttributeFromDark,
			
		}
	}
}
