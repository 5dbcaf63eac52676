// Stand-in for the base component of the particle-effect plug-in that the Vfx scripts use
// (only the members they call). It animates nothing, so it never reports itself as playing.
using UnityEngine;

public class NcEffectBehaviour : MonoBehaviour
{
	// 1 while playing, 0 when stopped.
	public virtual int GetAnimationState()
	{
		return 0;
	}
}
