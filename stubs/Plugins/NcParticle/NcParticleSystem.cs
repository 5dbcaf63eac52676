// Stand-in for the particle-effect plug-in's particle system driver (only the members the Vfx
// scripts call). It keeps the scale and speed it is given; it emits nothing, so nothing loops.
public class NcParticleSystem : NcEffectBehaviour
{
	public bool m_bBurst = false;

	private float m_fMatrixScale = 1.0f;
	private float m_fPlaySpeed = 1.0f;

	public void SetMatrixScale(float fScale)
	{
		m_fMatrixScale = fScale;
	}

	public void SetPlaySpeed(float fSpeed)
	{
		m_fPlaySpeed = fSpeed;
	}

	public bool IsLoop()
	{
		return false;
	}

	public void SetLoopOff()
	{
	}
}
