/*
 * Groups a blend definition and a group definition into one asset.
 */
using UnityEngine;

namespace Ixrelin.Motion
{
	public class MotionResidentPack : ScriptableObject
	{
		public MotionBlendDefinition	motionBlendDefinition;
		public MotionGroupDefinition	motionGroupDefinition;
	}
}
