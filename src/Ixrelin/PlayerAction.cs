namespace Ixrelin
{
	namespace Battle
	{
		//! 属性の種類
		#region
		//! 属性の種類
		public enum ElementAttributeType
		{
			None		= -1,	// なし
			Fire		, 		// 火属性
			Water		, 		// 水属性
			Wind		, 		// 風属性
			Earth		, 		// 地属性
			Light		, 		// 光属性
			Dark		, 		// 闇属性
			Recovery	, 		// 回復属性

			/// <summary>
			/// OriginalMax and Almighty share 7; Max is 8, counting Almighty.
			/// </summary>
			OriginalMax	 , 		// おりしなる属性タイプの数
			
			Almighty	= OriginalMax, 		// 全属性
			
			Max			, 		// トータルの数

			/// <summary>
			/// Other names of the values above used by the battle code: the first and last element that
			/// an element crystal can take (Fire to Dark), the seventh element (MissionCountType calls
			/// index 6 "時"), the former white and black elements, the count of elements and the size of
			/// the per-element mana arrays (BattleManaManager holds 8).
			/// </summary>
			ElementAttributeType_Up	= Fire,
			ElementAttributeType_Min	= Dark,
			Time		= Recovery,
			LifeElement	= Recovery,
			WhiteElementOld	= Light,
			BlackElementOld	= Dark,
			Num			= OriginalMax,
			ElementMax	= Max,
		}
		
		//! 属性の種類（ビットフラグてきな）
		public enum ElementAttributeBitType
		{
			None		= 0x00,		// なし
			/// <summary>
			/// Each bit is 1 shifted by the ElementAttributeType value: Fire 0 gives 0x01, Almighty
			/// 7 gives 0x80.
			/// </summary>
			Fire		= 0x01 , 	// 火属性
			Water		= 0x02 , 	// 水属性
			Wind		= 0x04 , 	// 風属性
			Earth		= 0x08 , 	// 地属性
			Light		= 0x10 , 	// 光属性
			Dark		= 0x20 , 	// 闇属性
			Recovery	= 0x40 , 	// 回復属性
			Almighty	= 0x80 , 	// 全属性
		}
		#endregion


		#region
		public enum EnemyAbilitySkillType
		{
			Id5005 = 5005,
			Id5055 = 5055, 
			Id5153 = 5153,
			Id5165 = 5165,
			Id5201 = 5201,
			Id5202 = 5202,
			Id5251 = 5251,
			Id5252 = 5252,
			Id5253 = 5253,
			Id5303 = 5303,
			Id5402 = 5402,
		}
		#endregion
		
		//! プレイヤーのアクション
		#region
		//! バトルで使われる専用のパッドボタンタイプ定義
		public enum PlayerActionType
		{
			None = 0,

			NormalAttack,
			/// <summary>
			/// CardAbility0 to 4 are 2 to 6, and ElementDrive0 to 7 are 8 to 15.
			/// </summary>
			CardAbility0,
			CardAbility1,
			CardAbility2,
			CardAbility3,
			CardAbility4,
			JobAbility,
			ElementDrive0,
			ElementDrive1,
			ElementDrive2,
			ElementDrive3,
			ElementDrive4,
			ElementDrive5,
			ElementDrive6,
			ElementDrive7,
			JobChange,
			OptimaChange0,
			OptimaChange1,
			OptimaChange2,

			/// <summary>
			/// Base values that an element or form offset is added to: Recast + element gives
			/// ElementDrive0 to 7, OptimaChange + form gives OptimaChange0 to 2.
			/// </summary>
			Recast		= ElementDrive0,
			OptimaChange	= OptimaChange0,
		}
		#endregion
	}
}
