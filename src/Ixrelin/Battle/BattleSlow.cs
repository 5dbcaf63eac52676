/*
 * Runs a timed slowdown of battle time with three phases: ease in, hold, then ease out back to
 * normal speed. Start reads the tuning values from resident settings, resets the timers and,
 * except on a party member's turn, starts a looping effect and sound. Update must be called every
 * frame with the elapsed time to move through the phases. When the SlowEnd state is reached,
 * Update calls End, which stops the effect and sound, plays the closing sound and restores a time
 * scale of 1.
 */
using Ixrelin.Effect;
using Ixrelin.Sound;
using UnityEngine;

namespace Ixrelin.Battle
{
	public class BattleSlow
	{
		public enum StateType
		{
			None,
			SlowIn,			//減速イン
			Slow,			//減速維持
			SlowOut,		//減速アウト
			SlowEnd,		//減速終了
		}

		private StateType m_state;
		private float m_timer;
		private float m_totalTimer;
		
		private float m_scale;
		/// <summary>
		/// These durations are static and are overwritten by each Start, so every instance reports
		/// the durations of the most recent start.
		/// </summary>
		private static float m_slowInTime = 0.5f;
		private static float m_slowTime = 5.0f;
		private static float m_slowOutTime = 0.5f;

		private Effect.Api.EffectHandle m_effectHandle;

		private int m_soundHandle;

		public string GetDebugInfo()
		{
			string debugInfo = string.Empty;
			return debugInfo;
		}

		public StateType State
		{
			get { return m_state; }
		}

		public float CurrentSlowTime
		{
			get { return m_totalTimer; }
		}

		public float TotalSlowTime
		{
			// The full span of the three phases, which CurrentSlowTime reaches exactly at SlowEnd.
			get { return m_slowInTime + m_slowTime + m_slowOutTime; }
		}

		public void Start( bool impactSE )
		{
			m_scale = Field.Api.GetResidentFloat( "closeAttackSlowTimeScale", 0.1f );
			m_slowInTime = Field.Api.GetResidentFloat( "closeAttackSlowInTime", 0.5f );
			m_slowTime = Field.Api.GetResidentFloat( "closeAttackSlowLastingTime", 5.0f );
			// In party mode the hold time comes from the integer MultiTurnTime setting and
			// replaces the close attack lasting time.
			if( App.Api.IsPartyMode() )
			{
				m_slowTime = Field.Api.GetResidentInteger( "MultiTurnTime", 30 );
			}
			m_slowOutTime = Field.Api.GetResidentFloat( "closeAttackSlowOutTime", 0.5f );

			App.Api.SetBattleTimeScale( 1.0f );
			m_timer = 0.0f;
			m_totalTimer = 0.0f;
			m_state = StateType.SlowIn;

			// A slowdown started again while running first lets the old effect loop finish and
			// stops the old sound.
			if( m_effectHandle != null )
			{
				Effect.Api.SetEffectLoopOff( m_effectHandle );
				m_effectHandle = null;
			}

			if( m_soundHandle != 0 )
			{
				Sound.Api.StopSound( m_soundHandle, 1000 );
			}

			// On a party member's turn, the timing and time scale still run, but no effect or
			// sound is created.
			if( BattleManager.Instance.PartyMemberTurn )
			{
				return;
			}

			Effect.Api.CreateInstanceArg arg = new Effect.Api.CreateInstanceArg();
			arg.m_strResourceName = Effect.Api.GetResourceName( Effect.Constants.ResourceCategory.Resident, string.Empty );
			arg.m_strSubResource = "entry_ok_002";
			m_effectHandle = Effect.Api.CreateInstance( arg );

			string seName;
			if( impactSE )
			{
				seName = "system_se_bullet_time_loop_a";
			}
			else
			{
				seName = "system_se_bullet_time_loop_b";
			}

			string resourceName = Sound.Api.GetSoundResourceName( "Resident" );
			m_soundHandle = Sound.Api.CreateSound(Sound.SoundManager.SoundCategory.Field, resourceName, seName, 1.0f, 0, 0, false, -1, 1.0f );
		}

		public void End()
		{
			// The closing sound plays only when a slowdown was running; the time scale and total
			// timer are reset in either case.
			if( m_state != StateType.None )
			{
				if( m_effectHandle != null )
				{
					Effect.Api.SetEffectLoopOff( m_effectHandle );
					m_effectHandle = null;
				}

				if( m_soundHandle != 0 )
				{
					Sound.Api.StopSound( m_soundHandle, 1000 );
					m_soundHandle = 0;
				}

				string resourceName = Sound.Api.GetSoundResourceName( "Resident" );
				Sound.Api.CreateSound( Sound.SoundManager.SoundCategory.Field, resourceName, "system_se_bullet_time_out", 1.0f, 0, 0, false, -1, 1.0f );
			}

			m_state = StateType.None;
			App.Api.SetBattleTimeScale( 1.0f );
			m_totalTimer = 0.0f;
		}

		public bool IsInBattleSlow()
		{
			return m_state != StateType.None;
		}

		public bool IsBattleSlowEnd()
		{
			return m_state == StateType.SlowEnd;
		}

		public void Update( float deltaTime )
		{
			switch( m_state )
			{
				case StateType.SlowIn:
					m_timer += deltaTime;
					m_totalTimer += deltaTime;

					// The scale eases from 1 down to m_scale; with m_scale 0.1 and an ease-in time
					// of 0.5, a timer of 0.25 gives 0.55.
					float scale = Mathf.Lerp( 1.0f, m_scale, m_timer / m_slowInTime );

					if( m_timer >= m_slowInTime )
					{
						App.Api.SetBattleTimeScale( m_scale );
						// Subtracting the phase length instead of zeroing it carries any overshoot
						// into the next phase.
						m_timer -= m_slowInTime;
						m_state = StateType.Slow;
					}
					else
					{
						App.Api.SetBattleTimeScale( scale );
					}
					break;
				case StateType.Slow:
					m_timer += deltaTime;
					m_totalTimer += deltaTime;
					if( m_timer >= m_slowTime )
					{
						m_timer -= m_slowTime;
						m_state = StateType.SlowOut;
					}
					break;
				case StateType.SlowOut:
					m_timer += deltaTime;
					m_totalTimer += deltaTime;

					float scale2 = Mathf.Lerp( m_scale, 1.0f, m_timer / m_slowOutTime );

					if( m_timer >= m_slowOutTime )
					{
						App.Api.SetBattleTimeScale( 1.0f );
						// The total is snapped to the exact span so rounding in the frame times
						// cannot leave it short.
						m_totalTimer = TotalSlowTime;
						m_state = StateType.SlowEnd;
					}
					else
					{
						App.Api.SetBattleTimeScale( scale2 );
					}
					break;
				case StateType.SlowEnd:
					End();
					break;
			}
		}
	}
}
