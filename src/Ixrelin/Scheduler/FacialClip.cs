/*
 * Plays a facial expression on the clip's actor from entry to exit. The serialized enableLipsync
 * int holds two flags, and OnExit ends the expression, going back to the default expression when
 * changeDefaultOnExit is set.
 */
using Ixrelin.Motion;

namespace Ixrelin.Scheduler
{
	public class FacialClip : ResizableClip
	{
		[UnityEngine.SerializeField]
        FacialExpressionType facialType;
		/// <summary>
		/// Bit 0 is lip sync and bit 1 is close eyes: the default 1 means lip sync only, and 3
		/// means both.
		/// </summary>
		[UnityEngine.SerializeField]
        int enableLipsync = 1;
		[UnityEngine.SerializeField]
		bool changeDefaultOnExit = true;

	    public FacialClip()
	    {
	    }

	    public FacialExpressionType FacialType 
		{ 
			get { return facialType; }
			set { facialType = value; }
		}

		public bool EnableLipsync 
		{
			get { return 0 != (enableLipsync & 0x1); }
			set
			{
				if (value)
				{
					enableLipsync |= 0x1;
				}
				else
				{
					enableLipsync &= ~0x1;
				}
			}
		}

		public bool CloseEyes 
		{
			get { return 0 != (enableLipsync & 0x2); }
			set
			{
				if (value)
				{
					enableLipsync |= 0x2;
				}
				else
				{
					enableLipsync &= ~0x2;
				}
			}
		}

		public bool ChangeDefaultOnExit 
		{ 
			get { return changeDefaultOnExit; }
			set { changeDefaultOnExit = value; }
		}

	    protected override void OnEnter(ClipParameter clipParameter)
	    {
			ProxyActor actor = clipParameter.GetActor(actorIndex) as ProxyActor;
			if(null != actor)
			{
				// With lip sync on, the length passed is endFrame - frame, e.g. 100 and 160 give
				// 60; with it off, 0 is passed.
				actor.StartFacialExpression(facialType, EnableLipsync ? endFrame - frame : 0, CloseEyes);
			}
	    }

	    protected override void OnExit(ClipParameter clipParameter)
	    {
			ProxyActor actor = clipParameter.GetActor(actorIndex) as ProxyActor;
			if(null != actor)
			{
				actor.EndFacialExpression(changeDefaultOnExit, EnableLipsync);
			}
	    }
	}
}
