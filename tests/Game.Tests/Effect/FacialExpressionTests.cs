using Ixrelin.Motion;
using UnityEngine;
using Xunit;

namespace Game.Tests.Effect
{
	public class FacialExpressionTests
	{
		// A talk scene sets an expression: it reads the frame pair 2*type, 2*type+1 of each facial
		// curve, and blinking blends toward the second frame.
		[Fact]
		public void ExpressionReadsItsFramePairAndBlinkBlendsTowardTheSecond()
		{
			AnimationCurve ramp = AnimationCurve.Linear(0.0f, 0.0f, 30.0f, 30.0f);
			AnimationCurve zero = AnimationCurve.Linear(0.0f, 0.0f, 30.0f, 0.0f);
			AnimationCurve one = AnimationCurve.Linear(0.0f, 1.0f, 30.0f, 1.0f);
			var node = new FacialNode { tx = ramp, ty = zero, tz = zero, rx = zero, ry = ramp, rz = zero, sx = one, sy = one, sz = one };
			FacialAsset asset = ScriptableObject.CreateInstance<FacialAsset>();
			Vector3 translation, scaling;
			Quaternion rotation;

			asset.EvaluateExpression(node, FacialExpressionType.Smile, 0.0f, out translation, out rotation, out scaling);
			Assert.Equal(6.0f, translation.x, 3);
			Assert.Equal(6.0f, rotation.eulerAngles.y, 2);
			Assert.Equal(1.0f, scaling.z, 3);

			asset.EvaluateExpression(node, FacialExpressionType.Smile, 0.5f, out translation, out rotation, out scaling);
			Assert.Equal(6.5f, translation.x, 3);
		}
	}
}
