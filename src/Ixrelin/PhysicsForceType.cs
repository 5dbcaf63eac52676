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
		/// フォースオブジェクトの種類です。
		/// </summary>
		public enum PhysicsForceType
		{
			Null         = -1,			///< NULLフォースオブジェクト
			Gravity	     = 0 	,		///< 重力フォースオブジェクト
			Wind         = 1 	,		///< 風のフォースオブジェクト
			ExForce      = 2 	,		///< 外力フォースオブジェクト
		}
		#endregion
	}
#if UNITY_EDITOR || UNITY_ANDROID || UNITY_IPHONE
}
#endif
