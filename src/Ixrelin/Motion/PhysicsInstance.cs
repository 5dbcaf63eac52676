/*
 * Component that links a PhysicsController to a native instance pointer, both set by Init and
 * exposed read-only. BlockCount and GetBlock read blockList, returning 0 and null while it is
 * null. GetColor maps a GameObject to a debug color by the kind of physics component it carries.
 */
using System;
using UnityEngine;

namespace Ixrelin.Motion
{
    [ExecuteInEditMode]
    public class PhysicsInstance : MonoBehaviour
    {
        private PhysicsController ownerController = null;

        private PhysicsBlock[] blockList = null;

        private IntPtr instancePtr = IntPtr.Zero;

        public PhysicsController OwnerController
        {
            get
            {
                return this.ownerController;
            }
        }

        public IntPtr Instance
        {
            get
            {
                return this.instancePtr;
            }
        }

        public void Init(PhysicsController controller, IntPtr ptr)
        {
            this.ownerController = controller;
            this.instancePtr = ptr;
        }

        public int BlockCount
        {
            get
            {
                return (this.blockList != null) ? this.blockList.Length : 0;
            }
        }

        public PhysicsBlock GetBlock(int index)
        {
            if (this.blockList == null)
            {
                return null;
            }
            return this.blockList[index];
        }

        /// <summary>
        /// Checks in a fixed order, first match wins: chain is blue, collision green, force red. An
        /// object with both a chain and a force is therefore blue; null or none gives black.
        /// </summary>
        public Color GetColor(GameObject go)
        {
            if (go != null)
            {
                PhysicsChainObject cs1 = go.GetComponent<PhysicsChainObject>();
                if (cs1 != null)
                {
                    return Color.blue;
                }

                PhysicsCollision co = go.GetComponent<PhysicsCollision>();
                if (co != null)
                {
                    return Color.green;
                }

                PhysicsForce cf = go.GetComponent<PhysicsForce>();
                if (cf != null)
                {
                    return Color.red;
                }
            }
            return Color.black;
        }
    }
}
