/*
 * Base component for physics chain objects. Init stores the owning instance and the native
 * pointer, and subclasses override Type, which defaults to Null.
 */
using UnityEngine;
using System;

namespace Ixrelin.Motion
{
	[ExecuteInEditMode]
	public class PhysicsChainObject : MonoBehaviour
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
		/// ChainObjectの種類.
		/// </summary>
		public virtual PhysicsChainObjectType Type{ get{ return PhysicsChainObjectType.Null; } }
	}
}
