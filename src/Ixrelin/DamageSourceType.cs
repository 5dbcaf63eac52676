using UnityEngine;

namespace Ixrelin
{
	namespace Battle
	{
		/// <summary>
		/// ダメージソースのタイプ
		/// </summary>
		public enum DamageSourceType
		{
			Attack = 0,				///< 攻撃
			Recover,				///< 回復
			BuffRemove,				///< バフ消し
			DebuffRemove,			///< デバフ消し
			/// <summary>
			/// Convert kinds run 4 to 11 and Remove kinds 12 to 19, in ElementAttributeType order;
			/// ConvertFire is Fire plus 4.
			/// </summary>
			ConvertFire,			///< 属性変更（火）
			ConvertWater,			///< 属性変更（水）
			ConvertWind,			///< 属性変更（風）
			ConvertEarth,			///< 属性変更（土）
			ConvertLight,			///< 属性変更（光）
			ConvertDark,			///< 属性変更（闇）
			ConvertRecover,			///< 属性変更（回復）
			ConvertAll,				///< 属性変更（全属性）
			RemoveFire,				///< 属性変更（火消し）
			RemoveWater,			///< 属性変更（水消し）
			RemoveWind,				///< 属性変更（風消し）
			RemoveEarth,			///< 属性変更（土消し）
			RemoveLight,			///< 属性変更（光消し）
			RemoveDark,				///< 属性変更（闇消し）
			RemoveRecover,			///< 属性変更（回復消し）
			RemoveAll,				///< 属性変更（全属性消し）
			RemoveElement,			///< 属性変更（任意の属性を１つ消し）
			JobAbilityGauge,		///< アビリティゲージ増減
			BpRecover,				///< BP回復
			BpArmorRecover,			///< BPアーマー回復
			BpAndBpArmorRecover,	///< BP・BPアーマー回復
			ElementRatio,			///< 基礎属性係数変更
			/// <summary>
			/// ElementRatio and ElementRing kinds stop at Dark and have no recovery entry.
			/// </summary>
			ElementRatioFire,		///< 火属性係数値変更
			ElementRatioWater,		///< 水属性係数値変更
			ElementRatioWind,		///< 風属性係数値変更
			ElementRatioEarth,		///< 地属性係数値変更
			ElementRatioLight,		///< 光属性係数値変更
			ElementRatioDark,		///< 闇属性係数値変更
			StatusEffectRemove,		///< バフ・デバフの解除
			ElementRingFire,		///< 火属性リング変更
			ElementRingWater,		///< 水属性リング変更
			ElementRingWind,		///< 風属性リング変更
			ElementRingEarth,		///< 地属性リング変更
			ElementRingLight,		///< 光属性リング変更
			ElementRingDark,		///< 闇属性リング変更
			PartyBuffCombine,		///< パーティに掛かっているバフを指定数掛け合わせてパーティへ
			PartyDebuffCombine,		///< パーティに掛かっているデバフを指定数掛け合わせてパーティへ
			BuffTurnMul,			///< パーティに掛かっている全バフのターンを増減する
			DebuffTurnMul,			///< パーティに掛かっている全デバフのターンを増減する
			ActionNumAttack,		///< 行動回数増減(攻撃)
			ActionNumRecover,		///< 行動回数増減(回復)
			/// <summary>
			/// Fixed at 50; ActionNumRecover ends at 44, so 45 to 49 are unused and new kinds can
			/// go there without moving it.
			/// </summary>
			PadAttack = 50,			///< パッド攻撃
		}
	}
}
