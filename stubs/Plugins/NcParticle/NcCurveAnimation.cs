// Stand-in for the particle-effect plug-in's curve animation component, with the loop flag the
// project added to it (m_VfxEnableLoop); only the members the Vfx scripts use.
public class NcCurveAnimation : NcEffectBehaviour
{
	public bool m_VfxEnableLoop = false;
}
