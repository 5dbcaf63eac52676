using UnityEngine;

#if UNITY_EDITOR || UNITY_ANDROID || UNITY_IPHONE
namespace Ixrelin{ 
#endif
	namespace Motion
	{

		#region aggregation enum
		//////////////////////////////////////////////////////////////////
		/// enum
		//////////////////////////////////////////////////////////////////
		
		/// <summary>
		/// 物理演算アセットのタイプです。
		/// </summary>
		public enum PhysicsAssetType
		{
			Default = 0,
			Battle,
			Cutscene,
		}

		/// <summary>
		/// 物理演算ブロックのタイプです。
		/// </summary>
		public enum PhysicsBlockType
		{
			Null = 0,		///< ヌルブロック
			StaticBody,		///< 静的オブジェクトブロック
			Overlap,		///< 重複判定ブロック
			Ragdoll,		///< ラグドールブロック
			Chain,			///< チェーンブロック
			Cloth,			///< クロスブロック
			CharacterProxy,	///< キャラクタ用制御ブロック
			IK,				///< IKプロセッサブロック
			Clipping,		///< クリッピングブロック
			WorldWind,		///< dokan風ブロック
		}
		#endregion
	}
#if UNITY_EDITOR || UNITY_ANDROID || UNITY_IPHONE
}
#endif
