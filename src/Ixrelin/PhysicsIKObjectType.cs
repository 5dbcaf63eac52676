using UnityEngine;

#if UNITY_EDITOR || UNITY_ANDROID || UNITY_IPHONE
namespace Ixrelin{ 
#endif
	namespace Motion
	{
		/// <summary>
		/// IK処理の種類です。
		/// </summary>
		public enum PhysicsIKObjectType
		{
			HipAdjustment		= 0,			///< 腰調整
			HipRotate		    = 1,			///< 腰回転
			LookAt				= 2,			///< ルックアット
			ConstraintDirection	= 3,			///< 向き補正
            FootPlacement		= 4,			///< 防踏ん張り
            FootFixation		= 5,			///< 足固定
            JointFixation		= 6,			///< ボーン固定
            JointPlacement		= 7,			///< ボーン貫通防止
            TowJoint		    = 8,			///< 二関節IK
		}
	}
#if UNITY_EDITOR || UNITY_ANDROID || UNITY_IPHONE
}
#endif
