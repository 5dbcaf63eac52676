/*
 * Base component for a force tied to a physics instance. Init stores the owning PhysicsInstance
 * and a native pointer, both exposed read-only. Subclasses override Type to report their kind,
 * which is Null here.
 */
using System;
using UnityEngine;

namespace Ixrelin.Motion
{
    [ExecuteInEditMode]
    public class PhysicsForce : MonoBehaviour
    {
        private PhysicsInstance ownerInstance = null;

        private IntPtr nativePtr = IntPtr.Zero;

        public PhysicsInstance OwnerInstance
        {
            get
            {
                return this.ownerInstance;
            }
        }

        public IntPtr NativePtr
        {
            get
            {
                return this.nativePtr;
            }
        }

        public virtual void Init(PhysicsInstance instance, IntPtr ptr)
        {
            this.ownerInstance = instance;
            this.nativePtr = ptr;
        }

        public virtual PhysicsForceType Type
        {
            get
            {
                return PhysicsForceType.Null;
            }
        }
    }
}
