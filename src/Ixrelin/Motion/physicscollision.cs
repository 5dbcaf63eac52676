/*
 * Base component for collision shapes. Init stores the owning PhysicsInstance and the native
 * pointer, and subclasses override Type, which defaults to Null.
 */
using UnityEngine;
using System;

namespace Ixrelin.Motion
{
	
	[ExecuteInEditMode]
	public class PhysicsCollision : MonoBehaviour
	{
		private PhysicsInstance ownerInstance = null;

		public PhysicsInstance OwnerInstance{ get{ return ownerInstance; } }

		private System.IntPtr nativePtr = System.IntPtr.Zero;

		public System.IntPtr NativePtr{ get{ return nativePtr; } }

		public virtual void Init(PhysicsInstance instance, IntPtr ptr)
		{
			ownerInstance = instance;
			nativePtr = ptr;
		}

		/// <summary>
		/// 当たり判定種類.
		/// </summary>
		public virtual PhysicsCollisionType Type{ get{ return PhysicsCollisionType.Null; } }
	}

}
