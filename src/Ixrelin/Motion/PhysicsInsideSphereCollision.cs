/*
 * Collision component reporting the InsideSphere kind; Init only forwards to
 * PhysicsCollision.Init, and its gizmo hook draws nothing.
 */
using System;
using UnityEngine;

namespace Ixrelin.Motion
{
    public class PhysicsInsideSphereCollision : PhysicsCollision
    {
        public override void Init(PhysicsInstance instance, IntPtr ptr)
        {
            base.Init(instance, ptr);
        }

        public override PhysicsCollisionType Type
        {
            get
            {
                return PhysicsCollisionType.InsideSphere;
            }
        }

        private void OnDrawGizmos()
        {
        }
    }
}
