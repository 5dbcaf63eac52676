using UnityEngine;

namespace Ixrelin.Motion
{
	public class FacialAsset : ScriptableObject {

		// facial prefab
		public GameObject facialPrefab;

		// モーフ遷移時間 [sec]
		public float facialExpressionInterpTime = 0;

		// Blink parameter
		public float minBlinkInterval = 2.0f;		// 最小瞬き時間 [sec]　待機時間
		public float maxBlinkInterval = 10.0f;		// 最大瞬き時間 [sec]　待機時間
		public float blinkRate = 0.4f;				// 瞬きの時間

		// 口パクのブレンド時間
		public float lipsyncStartBlendTime = 0.1f;
		public float lipsyncEndBlendTime = 0.1f;
		
		/// <summary>
		/// 表情指定。最後のフレームによる位置を使用
		/// </summary>
		public void EvaluateExpression(FacialNode node, FacialExpressionType type, float blendRate, out Vector3 translation, out Quaternion rotation, out Vector3 scaling) {
			// 指定の表情
			// フレーム０、１のみ使用する >>> 2フレーム
			float time = (int)type * 2;
			
			// Each expression owns two frames. Frame 2*type is the open-eye pose, and the next
			// frame is the pose that blinking blends toward. Smile (3) reads frames 6 and 7.
			node.Evaluate (time, out translation, out rotation, out scaling);
			
			if (blendRate > 0.0f)
			{
				// blendRate
				time = time + 1;
				
				Vector3 tmpT;
				Vector3 tmpS;
				Quaternion tmpR;
				node.Evaluate (time, out tmpT, out tmpR, out tmpS);
				
				translation = Vector3.Lerp(translation, tmpT, blendRate);
				rotation = Quaternion.Lerp(rotation, tmpR, blendRate);
				scaling = Vector3.Lerp(scaling, tmpS, blendRate);
			}
		}
		
		public float GetBlinkInterval()
		{
			// Clamped so that a min above max yields exactly minBlinkInterval instead of a shorter
			// wait.
			float interval = maxBlinkInterval - minBlinkInterval;
			if(interval < 0f)
			{
				interval = 0f;
			}
			// Scaled by the random factor so the wait falls between the min and max seconds.
			return minBlinkInterval + interval * Common.Random.GetInstance ().GetSingleFloat();		
		}
	}
}
