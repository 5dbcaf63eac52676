/*
 * When the clip starts, applies a stored visible group node value to the clip's actor, and also to
 * its battle actor when that actor reports IsVisibleGroupNodeBp.
 */
using System;
using UnityEngine;
using Ixrelin;
using Ixrelin.Scheduler;
using Ixrelin.Cinema;
using Ixrelin.Battle;

namespace Ixrelin.Scheduler
{
	public class CharaExtensionClip : ClipBase
    {
		
		/// <summary>
		/// Only element 0 is read or written, through VisibleGroupNode.
		/// </summary>
		[SerializeField]
        private int[]   _buffer = new int[16];
		
        public CharaExtensionClip()
        {
        }
		
		
		public int VisibleGroupNode
	    {
	        get { return _buffer[0]; }
	        set { _buffer[0] = value; }
	    }

        protected override void OnEnter(ClipParameter clipParameter)
        {
			ProxyActor actor = clipParameter.GetActor(actorIndex) as ProxyActor;
			if(null != actor)
			{
				actor.SetVisibleGroupNode(VisibleGroupNode);
				BattleActor battleActor = actor.GetBattleActor();
				if(null != battleActor)
				{
					if(battleActor.IsVisibleGroupNodeBp())
					{
						// The int is reinterpreted as unsigned bits, so -1 becomes 0xFFFFFFFF.
						battleActor.VisibleGroupNodeBits = (UInt32)VisibleGroupNode;
					}
				}
			}
        }
	}
}
