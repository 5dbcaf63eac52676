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
		/// コリジョンオブジェクトの種類です。
		/// </summary>
		public enum PhysicsCollisionType
		{
			Null 				 = -1,		///< NULLコリジョンオブジェクト
			Sphere 				 =  0,		///< 球コリジョンオブジェクト(多分使わない)
			InsideSphere		 =  1,		///< 球コリジョンオブジェクト(inside)
			Capsule				 =  2,		///< カプセルコリジョンオブジェクト
			InsideCapsule 		 =  3,		///< カプセルコリジョンオブジェクト(inside)
			Ellipsoid			 =  4,		///< 楕円体コリジョンオブジェクト(多分使わない)
			InsideEllipsoid      =  5,		///< 楕円体コリジョンオブジェクト(inside)
			Plane				 =  6,		///< 平面コリジョンオブジェクト
			LockPlane            =  7,		///< 平面コリジョンオブジェクト(同軸ボーン用)(使わない)
			ThreePointPlane      =  8,		///< 非対称平面コリジョンオブジェクト
		}
		#endregion
	}
#if UNITY_EDITOR || UNITY_ANDROID || UNITY_IPHONE
}
#endif
