using UnityEngine;

namespace Ixrelin.Motion
{
	/// <summary>
	/// 表情のアニメーションセット（複数の顔の部品のアニメーション）
	/// </summary>
	public class FacialAnimation : ScriptableObject {
		
		/// <summary>
		/// Length in frames. The controller treats frames as 30 per second, so 60 frames last 2
		/// seconds.
		/// </summary>
		public float totalFrameCount;
		public FacialNode[] nodes;
	}
	
	/// <summary>
	/// 顔の一部位の位置と姿勢のアニメーション
	/// </summary>
	[System.Serializable]
	public class FacialNode
	{
		/// <summary>
		/// Curves for one facial bone, indexed in the same order as
		/// FacialController.FacialNodeNames.
		/// </summary>
		public AnimationCurve tx;
		public AnimationCurve ty;
		public AnimationCurve tz;
		
		public AnimationCurve rx;
		public AnimationCurve ry;
		public AnimationCurve rz;
		
		public AnimationCurve sx;
		public AnimationCurve sy;
		public AnimationCurve sz;	
	}
}
