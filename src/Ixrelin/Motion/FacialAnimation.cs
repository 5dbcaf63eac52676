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

		/// <summary>
		/// The pose at a frame: translation and scale per axis, rotation from Euler angles in
		/// degrees.
		/// </summary>
		public void Evaluate(float frame, out Vector3 translation, out Quaternion rotation, out Vector3 scaling)
		{
			translation = new Vector3(tx.Evaluate(frame), ty.Evaluate(frame), tz.Evaluate(frame));
			rotation = Quaternion.Euler(rx.Evaluate(frame), ry.Evaluate(frame), rz.Evaluate(frame));
			scaling = new Vector3(sx.Evaluate(frame), sy.Evaluate(frame), sz.Evaluate(frame));
		}
	}
}
