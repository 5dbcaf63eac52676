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
		/// グループの物理演算を有効にするレイヤーの定義です。
		/// </summary>
		[System.Flags]
		public enum PhysicsGroupEnableLayer
		{
			User      = 0x1,			///< ユーザーが設定する演算は有効にする
			Internal  = 0x2,			///< 内部的に設定する演算は有効にする
			CutScene  = 0x4,			///< CutSceneの演算は有効にする
			CharaSpec = 0x8,			///< キャラクター指定の演算は有効にする
			Battle    = 0x10,			///< バトルの演算は有効にする
			All      = User|Internal|CutScene|CharaSpec|Battle,
		}
		#endregion
	}
#if UNITY_EDITOR || UNITY_ANDROID || UNITY_IPHONE
}
#endif
