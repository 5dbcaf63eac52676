/*
 * Drives a chromatic aberration filter over the effect's lifetime. OnConstruct adds the filter to
 * this object and assigns it to the effect control section. Each OnUpdate sets the scale and three
 * coefficients from curves sampled at ElapsedRate, and OnFinish disables the filter without
 * removing it.
 */
using UnityEngine;
using Ixrelin.Effect;
using Ixrelin.Renderer;

public class VfxChromaticAberration : VfxBaseControl
{
	private ChromaticAberration	m_Filter;

	/// <summary>
	/// All four curves default to a flat 0 from time 0 to 1, matching the 0-to-1 range of
	/// ElapsedRate.
	/// </summary>
	[AnimationCurveRange(0, 1)]
	[Separator] public AnimationCurve m_scale = AnimationCurve.Linear(0, 0 , 1, 0);
	
	[AnimationCurveRange(0, 1)]
	public AnimationCurve m_coefficient5 = AnimationCurve.Linear(0, 0 , 1, 0);
	
	[AnimationCurveRange(0, 1)]
	public AnimationCurve	m_coefficient3 = AnimationCurve.Linear(0, 0 , 1, 0);
	
	[AnimationCurveRange(0, 1)]
	public AnimationCurve	m_coefficient1 = AnimationCurve.Linear(0, 0 , 1, 0);
	
	protected override void OnConstruct()
	{
		m_Filter = gameObject.AddComponent<ChromaticAberration>();
		m_Filter.SetControlSectionType( Ixrelin.Renderer.RenderContext.ControlSectionType.Effect );
	}
	protected override void OnFinish()
	{
		if( m_Filter )
		{
			m_Filter.enabled = false;
		}
	}
	protected override void OnUpdate(float deltaTime)
	{
		// m_Filter is already set here because the base Start calls OnConstruct before any Update;
		// the final OnUpdate also runs just before OnFinish disables the filter.
		m_Filter.SetScale( m_scale.Evaluate(ElapsedRate) );
		m_Filter.SetCoefficient5( m_coefficient5.Evaluate(ElapsedRate) );
		m_Filter.SetCoefficient3( m_coefficient3.Evaluate(ElapsedRate) );
		m_Filter.SetCoefficient1( m_coefficient1.Evaluate(ElapsedRate) );
	}
}
