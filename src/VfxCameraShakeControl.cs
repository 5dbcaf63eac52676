/*
 * Produces a camera shake offset. On construct it registers with the effect manager. Each update
 * moves the offset from the previous random target toward a new one, picked every m_UpdateTime
 * seconds and scaled by the range curve at the current progress, then weights it by distance. At
 * finish it unregisters once.
 */
using UnityEngine;
using Ixrelin.Effect;

public class VfxCameraShakeControl : VfxBaseControl
{
	// シェイクの軸/振幅
	[Separator]
	public VfxVectorAnimationCurve m_ShakeRange = new VfxVectorAnimationCurve( new Vector4(1.0f,1.0f,1.0f,0.0f) );

	public float m_UpdateTime;			// ランダムの更新間隔

	public DistancePower m_DistancePower = new DistancePower();

	private Vector3	m_vOffset	= Vector3.zero;	// オフセット
	private Vector3	m_vStart	= Vector3.zero;  
	private Vector3	m_vTarget	= Vector3.zero;

	/// <summary>
	/// Starting far above any update interval makes the first OnUpdate pick a target at once,
	/// easing from zero toward it.
	/// </summary>
	private float	m_Timer	= 100000.0f; // 不正な数
	private bool	m_bRegister;

	public Vector3 Offset
	{ 
		get{ return m_vOffset; } 
	}

	protected override void OnConstruct()
	{
		// 数値を範囲内に抑える
		m_UpdateTime = Mathf.Max(m_UpdateTime, 0.01f);
		
		// アクティブなカメラシェイクスクリプトを登録
		EffectManager.Instance.AddCameraShake(this);
		m_bRegister = true;
	}
	
	protected override void OnDestruct()
	{
	}

	protected override void OnFinish()
	{
		// カメラ登録をすでにキャンセルしていたら何もしない
		if (m_bRegister == false)
		{
			return;
		}
		
		EffectManager.Instance.RemoveCameraShake(this);
		m_bRegister = false;
	}

	protected override void OnUpdate(float deltaTime)
	{
		m_Timer += deltaTime;
		if( m_Timer > m_UpdateTime )
		{
			m_vStart	= m_vTarget;

			m_vTarget = Vector3.Scale( m_ShakeRange.GetValue3(ElapsedRate), Util.GetRandomVector3() );
			
			// Resetting to zero drops any overshoot past the interval.
			m_Timer = 0.0f;
		}

		// Interpolates across the interval: m_UpdateTime 0.05 and m_Timer 0.02 give 40 percent of
		// the way to the target. The floor of 0.01 set in OnConstruct keeps this division away
		// from zero.
		m_vOffset = Vector3.Lerp(m_vStart, m_vTarget, Mathf.Clamp01(m_Timer / m_UpdateTime));

		// 距離による影響
		m_vOffset *= Util.CalcDistancePower( m_DistancePower, gameObject.transform.position, ElapsedRate );
	}
}
