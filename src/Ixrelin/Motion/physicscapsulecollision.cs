/*
 * Collision component reporting the capsule type. Init only passes its arguments to the base
 * class.
 */
using UnityEngine;
using System;

namespace Ixrelin.Motion
{
	public class PhysicsCapsuleCollision : PhysicsCollision
	{
		public override void Init(PhysicsInstance instance, IntPtr ptr)
		{
			base.Init(instance, ptr);
		}

		public override PhysicsCollisionType Type { get { return PhysicsCollisionType.Capsule; } }

		private void OnDrawGizmos()
		{
		}
	}
}
