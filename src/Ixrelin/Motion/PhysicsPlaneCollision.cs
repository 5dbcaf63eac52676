/*
 * Collision component reporting the Plane kind; Init only forwards to PhysicsCollision.Init, and
 * its LateUpdate and gizmo hooks do nothing.
 */
using System;
using UnityEngine;

namespace Ixrelin.Motion
{
    public class PhysicsPlaneCollision : PhysicsCollision
    {
        public override void Init(PhysicsInstance instance, IntPtr ptr)
        {
            base.Init(instance, ptr);
        }

        public override PhysicsCollisionType Type
        {
            get
            {
                return PhysicsCollisionType.Plane;
            }
        }

        private void LateUpdate()
        {
        }

        private void OnDrawGizmos()
        {
        }
    }
}
