/*
 * Base component for a physics block. Init stores the owning PhysicsInstance and a native pointer,
 * and subclasses override Name and Type to identify themselves. ExecuteInEditMode makes it run in
 * the editor as well.
 */
using UnityEngine;
using System;

namespace Ixrelin.Motion
{
	[ExecuteInEditMode]
	public class PhysicsBlock : MonoBehaviour
	{
		private PhysicsInstance ownerInstance = null;

		public PhysicsInstance OwnerInstance{ get{ return ownerInstance; } }

		private System.IntPtr nativePtr = System.IntPtr.Zero;

		public System.IntPtr NativePtr{ get{ return nativePtr; } }

		public virtual void Init(PhysicsInstance instance, System.IntPtr ptr)
		{
			ownerInstance = instance;
			nativePtr = ptr;
		}

		/// <summary>
		/// ブロックの名称.
		/// </summary>
		public virtual string Name{ get{ return string.Empty; } }

		/// <summary>
		/// ブロックの種類.
		/// </summary>
		public virtual PhysicsBlockType Type{ get{ return PhysicsBlockType.Null; } }
	}
}
