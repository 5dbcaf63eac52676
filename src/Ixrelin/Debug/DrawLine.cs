/*
 * Stores a start and end position for a line and offers a static conversion from the rotation part
 * of a 4x4 matrix to a quaternion.
 */
using UnityEngine;

namespace Ixrelin.Debug
{
	public class DrawLine : MonoBehaviour {
		private Vector3 _startPos;
		private Vector3 _endPos;
		
		public Vector3 StartPos
		{
			get { return _startPos; }
			set { _startPos = value; }
		}
		
		public Vector3 EndPos
		{
			get { return _endPos; }
			set { _endPos = value; }
		}
		
		/// <summary>
		/// Builds the quaternion from the upper-left 3x3 block and picks the branch by the largest
		/// term, which keeps the square root argument well above zero and the divisions stable.
		/// Identity example: trace 3, sqrt = 2*2 = 4, w = 0.25*4 = 1, and x, y, z = 0/4 = 0.
		/// </summary>
		public static Quaternion matrixToQuaternionx(Matrix4x4 mat){
			float sqrt;
			
			float trace = mat.m00 + mat.m11 + mat.m22;
			float quatW,quatX,quatY,quatZ;
			
			if (trace > 0.0f) {
				// sqrt here equals 4w, so dividing the off-diagonal differences by it yields x, y
				// and z.
				sqrt = Mathf.Sqrt(trace + 1.0f)*2.0f;
				quatW = 0.25f * sqrt;
				quatX = (mat.m21 - mat.m12)/sqrt;
				quatY = (mat.m02 - mat.m20)/sqrt;
				quatZ = (mat.m10 - mat.m01)/sqrt;
				// Unity's Quaternion constructor takes x, y, z, w in that order, with w last.
				return new Quaternion(quatX,quatY,quatZ,quatW);
			}
			else if (mat.m00 > mat.m11 & mat.m00 > mat.m22) {
				sqrt = Mathf.Sqrt(1.0f + mat.m00 - mat.m11 - mat.m22) * 2.0f;
				quatW = (mat.m21 - mat.m12)/sqrt;
				quatX = 0.25f * sqrt;
				quatY = (mat.m01 + mat.m10)/sqrt;
				quatZ = (mat.m02 + mat.m20)/sqrt;
				return new Quaternion(quatX,quatY,quatZ,quatW);
			} 
			else if (mat.m11 > mat.m22) {
				sqrt = Mathf.Sqrt(1.0f + mat.m11 - mat.m00 - mat.m22) * 2.0f;
				quatW = (mat.m02 - mat.m20)/sqrt;
				quatX = (mat.m01 + mat.m10)/sqrt;
				quatY = 0.25f * sqrt;
				quatZ = (mat.m12 + mat.m21)/sqrt;
				return new Quaternion(quatX,quatY,quatZ,quatW);
			} 
			else{
				sqrt = Mathf.Sqrt(1.0f + mat.m22 - mat.m00 - mat.m11) * 2.0f;
				quatW = (mat.m10 - mat.m01)/sqrt;
				quatX = (mat.m02 + mat.m20)/sqrt;
				quatY = (mat.m12 + mat.m21)/sqrt;
				quatZ = 0.25f * sqrt;
				return new Quaternion(quatX,quatY,quatZ,quatW);
			}
		}
	}
}
