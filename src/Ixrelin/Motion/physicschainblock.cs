/*
 * Chain-type physics block holding arrays of chain objects and collisions. The count properties
 * return 0 and the getters return null while an array is null. Otherwise an index outside the
 * array throws.
 */
using UnityEngine;

namespace Ixrelin.Motion
{
	public class PhysicsChainBlock : PhysicsBlock
	{
		private PhysicsChainObject[] chainObjectList = null;
		private PhysicsCollision[] collisionList = null;
		private PhysicsForce[] forceList = null;

		public override void Init(PhysicsInstance instance, System.IntPtr ptr)
		{
			base.Init(instance, ptr);

		}

		public override string Name { get { return string.Empty; } }
		public override PhysicsBlockType Type { get { return PhysicsBlockType.Chain; } }


		#region chainObject
		public int ChainObjectCount
		{
			get
			{
				if (chainObjectList != null) return chainObjectList.Length;

				return 0;
			}
		}

		public PhysicsChainObject GetChainObject(int index)
		{
			// Gives direct element access with no bounds check.
			if (chainObjectList != null) return chainObjectList[index];

			return null;
		}
		#endregion

		#region collision
		public int CollisionCount
		{
			get
			{
				if (collisionList != null) return collisionList.Length;

				return 0;
			}
		}
		
		public PhysicsCollision GetCollision(int index)
		{
			if (collisionList != null) return collisionList[index];
			
			return null;
		}
		#endregion
	}
}
