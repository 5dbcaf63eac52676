/*
 * Base timeline for effect controls. Each Update advances a local clock by the effect's delta time
 * and waits out m_StartTime, then can loop a window of the duration. It calls OnUpdate until the
 * duration ends, then disables itself and calls OnFinish. Subclasses hook OnConstruct, OnUpdate,
 * OnFinish and OnDestruct, and read ElapsedRate for progress from 0 to 1.
 */
using UnityEngine;
using Ixrelin.Effect;

public class VfxBaseControl : MonoBehaviour
{
	protected VfxEffectComponent m_EffectComponent;
	protected bool m_EffectComponentEnabled;

	protected float m_fTime;

	[Range(0.0f,100000.0f)]
	public float m_StartTime;
	/// <summary>
	/// The inspector range keeps the duration above zero, which ElapsedRate divides by.
	/// </summary>
	[Range(0.00001f,100000.0f)]
	public float m_DurationTime = 1.0f;

	public bool m_EnableLoop = false;
	[Range(0.0f,1.0f)]
	public float m_BeginLoop = 0.5f;
	[Range(0.0f,1.0f)]
	public float m_EndLoop = 0.5f;

	void Start()
	{
		m_EffectComponent = gameObject.GetComponentInParent<VfxEffectComponent>();
		m_EffectComponentEnabled = ( m_EffectComponent != null );
		
		// エラー対策
		if( m_EnableLoop && m_EndLoop < m_BeginLoop )
		{
			// An inverted window collapses to a single point, so while looping the time is pinned
			// there.
			m_EndLoop = m_BeginLoop;
		}

		// Runs last so subclasses see the parent effect component and the corrected loop bounds.
		OnConstruct();
	}
	void Update()
	{
		float fDeltaTime = GetDeltaTime();
		m_fTime += fDeltaTime;
		if( m_fTime<m_StartTime )	// ディレイ
		{
			return;
		}

		// ループ
		if( m_EnableLoop )
		{
			// Loop bounds are fractions of the duration after the start: start 1, duration 2,
			// begin 0.25 and end 0.75 give 1.5 to 2.5, and a time of 2.6 jumps back to 1.5.
			float start = m_StartTime + (m_DurationTime * m_BeginLoop);
			float end   = m_StartTime + (m_DurationTime * m_EndLoop);

			// ループ
			if( end<m_fTime )
			{
				m_fTime = start;
			}
		}

		//task control
		if( m_StartTime+m_DurationTime<m_fTime )
		{
			// With looping on and m_EndLoop at most 1, time is reset before it can pass the end,
			// so this branch is reached only after SetLoopOff. The last step still gets OnUpdate,
			// with ElapsedRate clamped to 1, before the component disables itself and OnFinish
			// runs.
			OnUpdate(fDeltaTime);

			this.enabled=false;
			OnFinish();
		}
		else
		{
			OnUpdate(fDeltaTime);
		}
	}

	void OnDestroy()
	{
		OnDestruct();
	}

	/// <summary>
	/// 経過割合
	/// </summary>
	/// <value>The elapsed rate.</value>
	protected float ElapsedRate
	{
		get{
			// Time 2, start 1 and duration 2 give 0.5; values before the start or after the end
			// clamp to 0 or 1.
			float rate = ((m_fTime - m_StartTime) / m_DurationTime);
			return Mathf.Clamp01(rate);
		}
	}
	
	protected float GetDeltaTime()
	{
		// Uses the parent effect component's delta when Start found one, otherwise the engine's
		// general delta.
		return m_EffectComponentEnabled ? EffectManager.GetEngineDeltaTime( m_EffectComponent ) : EffectManager.GetEngineDeltaTime();
	}

	public GameObject GetBoundGameObject()
	{
		return m_EffectComponentEnabled ? m_EffectComponent.m_BindActor : null;
	}

	
	protected virtual void OnConstruct()
	{
	}
	protected virtual void OnDestruct()
	{
	}
	
	// task finish
	protected virtual void OnFinish()
	{
	}

	// task update
	protected virtual void OnUpdate(float fDeltaTime)
	{
	}

	public bool IsPlaying()
	{
		// Update clears enabled when the duration ends, so this turns false at finish; disabling
		// the component by other means reads the same.
		return this.enabled;
	}

	public void SetLoopOff()
	{
		m_EnableLoop = false;
	}
}
