/*
 * Sets the actor's alpha on each idle call from a curve sampled at the clip's progress.
 */
using UnityEngine;
	
namespace Ixrelin.Scheduler
{	
    public class CharacterAlphaClip : ResizableClip
    {
        public CharacterAlphaClip()
        {
        }
		
		[SerializeField]
        AnimationCurve _alphaCurve = AnimationCurve.Linear(0f, 1f, 1f, 1f);
		
		public AnimationCurve Alpha 
		{ 
			get { return _alphaCurve; } 
			set { _alphaCurve = value; } 
		}

        protected override void OnIdle(ClipParameter clipParameter)
        {
			ProxyActor actor = clipParameter.GetActor(actorIndex) as ProxyActor;
			if(null != actor)
			{
				// For example, count 15 in a 30-frame clip gives t = 0.5.
				float t = (float)Count / (float)(EndFrame - BeginFrame);
				actor.SetAlpha(_alphaCurve.Evaluate(t));
			}
        }
    }
}
