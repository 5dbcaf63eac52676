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
		/// チェーンオブジェクトの種類です。
		/// </summary>
		public enum PhysicsChainObjectType
		{
			Null         = -1,			///< NULLチェーンオブジェクト
			SphereChain	 = 0 	,		///< 球チェーンオブジェクト
			Cloth        = 3 	,		///< クロスオブジェクト
			CapsuleChain = 4 	,		///< カプセルチェーンオブジェクト
		}
		#endregion
	}
#if UNITY_EDITOR || UNITY_ANDROID || UNITY_IPHONE
}
#endif
