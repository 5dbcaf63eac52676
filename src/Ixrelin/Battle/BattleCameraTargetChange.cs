/*
 * Computes Aim and Eye for the target-change camera, with one of two layouts chosen every frame by
 * whether the battle is a chaos battle. Init records the player, the target position and the
 * centre of the living non-player targets, picks distances by job, seeds the angles, then runs
 * Update once. In a chaos battle Update puts both points on one line through a point between the
 * boss and the player. Otherwise it orbits that centre using m_hrzAngle and m_vrtAngle, which
 * AddVrtAngle and the HrzAngle setter change between frames.
 */
namespace Ixrelin.Battle {
	using System.Collections.Generic;
	using UnityEngine;

	public class BattleCameraTargetChange : BattleCameraBase {
		const float s_MinEyeY = 0.1f;
		static float nn = 30.0f;
		/// <summary>
		/// These are static, so the values Init writes here stay in force for every later instance
		/// until the next Init writes them again.
		/// </summary>
		static float EyeDistance = 4.0f;
		static float AimDistance = 6.0f;
		static float Height = 2.5f;

		static float BossEyeDistance = 6.5f;
		static float BossAimDistance = 8.0f;
		static float BossEyeHeight = 0.4f;
		static float BossAimHeight = 4.500f;
		static float BossHrzAngleAdj = 10.0f;
		static float BossHrzAngleAdjMin = 1.0f;

		/// <summary>
		/// Share of the way from the target point toward the player at which the chaos layout's
		/// reference point sits.
		/// </summary>
		static float refScale = 0.6f;
		static float playerHeight = 1.65f;
		static float playerHeightBreak = 2.2f;
		static float bossRefHeight = 2.0f;

		/// <summary>
		/// Soft pitch bounds for AddVrtAngle. The linear band runs from 0 to 10 degrees, each bound
		/// moved inward by vrtAngleConvergence.
		/// </summary>
		static float maxVrtAngle = 25.0f;
		static float minVrtAngle = -15.0f;
		static float vrtAngleConvergence = 15.0f;

		BattleActor m_battleActor;

		float m_hrzAngle;
		float m_vrtAngle;
		float m_hrzAngleInput;
		float m_vrtAngleInput;

		bool m_boss;
		bool m_break;
		Vector3 m_targetPos;
		Vector3 m_dir;
		Vector3 m_refPos;
		bool m_focus;
		float m_spd;
		float m_bossHeight;

		/// <summary>
		/// Set once when the type initialises: 0.4 - 4.5 * 0.5 = -1.85 degrees, added to the
		/// chaos-layout pitch.
		/// </summary>
		static float BossVrtAngleAdj = BossEyeHeight - BossAimHeight * 0.5f;

		public void Init(
			bool boss,
			BattleActor actor,
			List<BattleActor> targetActorList
			) {
			m_battleActor = actor;

			m_targetPos = actor.TargetActor.chara.transform.position;

			float cnt = 0.0f;
			m_refPos = Vector3.zero;
			// Only living non-player actors are averaged into m_refPos, the centre that the
			// non-chaos layout orbits.
			foreach( var a in targetActorList ) {
				if( a.IsPlayer() == false && a.IsDead() == false ) {
					m_refPos += a.chara.transform.position;
					cnt += 1.0f;
				}
			}
			m_refPos *= 1.0f / cnt;

			var dir = m_targetPos - m_battleActor.chara.transform.position;
			dir.y = 0.0f;
			dir = dir.normalized;
			m_hrzAngle = 120.0f;

			m_boss = boss;
			m_break = actor.TargetActor.IsBreak();
			// The job picks the aim distance and height; the eye distance is 22 for either job.
			if( m_battleActor.JobType == ConstantValues.ePlayerJob.Swordman ) {
				EyeDistance = 22.0f;
				AimDistance = 5.0f;
				Height = 3.0f;
			} else {
				EyeDistance = 22.0f;
				AimDistance = 6.0f;
				Height = 2.5f;
			}

			if( BattleManager.Instance.ChaosBattle ) {
				if( m_break ) {
					m_vrtAngle = 10.0f;
					bossRefHeight = 1.0f;
					BossEyeDistance = 8.0f;
				} else {
					m_vrtAngle = -15.0f;
					bossRefHeight = 2.0f;
					BossEyeDistance = 6.5f;
				}
			} else {
				// A pitch of 60 gives a steep overhead view, with the eye about 22 * sin 60 ≈ 19
				// units above the centre.
				m_vrtAngle = 60.0f;
			}

			m_hrzAngleInput = m_hrzAngle;
			m_vrtAngleInput = m_vrtAngle;

			Update();
		}

		public override void Start() {
		}

		public override void Update() {
			if( BattleManager.Instance.ChaosBattle ) {
				// The target height is sheet value 22 when broken and 21 otherwise. A missing row
				// keeps last frame's height, and a height of zero or less falls back to
				// bossRefHeight.
				var tagSpec = Ixrelin.DataSheet.UnitSheet2.Find( m_battleActor.TargetActor.chara.spec );
				if( tagSpec != null ) {
					m_bossHeight = m_break ? tagSpec.GetValue22() : tagSpec.GetValue21();
				}
				if( m_bossHeight <= 0.0f ) {
					m_bossHeight = bossRefHeight;
				}

				var targetPos = m_battleActor.TargetActor.chara.transform.position;
				targetPos.y = m_bossHeight * 0.5f;
				// Example: an unbroken boss of height 4 puts the target point at y 2 and the
				// player at 1.65, so the 0.6 lerp gives refPos y = 2 + 0.6 * (1.65 - 2) = 1.79.
				var playerPos = m_battleActor.chara.transform.position;
				playerPos.y = m_break ? playerHeightBreak : playerHeight;
				// 基準座標
				var refPos = Vector3.Lerp( targetPos, playerPos, refScale );
				// 対象からみたプレイヤー位置
				var vec = targetPos - playerPos;
				// In rot's own frame vec lies along local +Z, so dist below is the full
				// player-to-target distance.
				var rot = Quaternion.LookRotation( vec );

				var vecRot = Quaternion.Inverse( rot ) * vec;
				var xzVec = vecRot;
				xzVec.y = 0.0f;
				m_hrzAngle = AngleLR( Vector3.forward, xzVec.normalized, Vector3.up );
				var dist = xzVec.magnitude;
				// Vector2.Lerp clamps its factor. The nudge is 10 degrees at 7 units or closer, 1
				// degree from 15 units on, and 5.5 at 11 units.
				var hrzAngleAdj = Vector2.Lerp(
					new Vector2( BossHrzAngleAdj, 0.0f ),
					new Vector2( BossHrzAngleAdjMin, 0.0f ),
					( dist - 7.0f ) / ( 15.0f - 7.0f )
				).x;

				var yzVec = vecRot;
				yzVec.x = 0.0f;
				var frontDir = Vector3.forward;
				m_vrtAngle = AngleLR( frontDir, yzVec.normalized, Vector3.left );

				var dir = m_battleActor.TargetActor.chara.transform.position - m_battleActor.chara.transform.position;

				// Aim lies ahead of refPos and the eye lies behind it, both along this same
				// direction, so refPos stays on the line of sight.
				var aimDir = rot * Quaternion.Euler( 0.0f, m_hrzAngle + hrzAngleAdj, 0.0f ) * Quaternion.Euler( m_vrtAngle + BossVrtAngleAdj, 0.0f, 0.0f ) * Vector3.forward;
				var aimPos = refPos + aimDir * BossAimDistance;
				Aim = aimPos;

				dir = dir.normalized;
				var cross = Vector3.Cross( Vector3.up, dir );
				var up = Vector3.Cross( dir, cross );

				var eyeDir = rot * Quaternion.Euler( 0.0f, m_hrzAngle + hrzAngleAdj, 0.0f ) * Quaternion.Euler( m_vrtAngle + BossVrtAngleAdj, 0.0f, 0.0f ) * Vector3.forward * -BossEyeDistance;
				var eyePos = refPos + eyeDir;
				// This branch holds the eye at or above y 0.1.
				if( eyePos.y < s_MinEyeY ) {
					eyePos.y = s_MinEyeY;
				}
				Eye = eyePos;

				var aimBase = refPos;
				aimBase.y = 0.0f;
				UnityEngine.Debug.DrawLine( refPos, aimBase, Color.white );
			} else {
				// Focus re-aims the yaw every frame at the stored target position and overrides
				// any value set through HrzAngle.
				if( m_focus ) {
					var dir = m_targetPos - m_battleActor.chara.transform.position;
					var xzDir = dir;
					xzDir.y = 0.0f;
					xzDir = xzDir.normalized;
					m_hrzAngle = AngleLR( Vector3.forward, xzDir, Vector3.up );
				}

				// A positive pitch tilts the forward vector down, so the eye, placed behind the
				// centre, ends up above it. This branch applies no ground clamp.
				var dir2 = Quaternion.Euler( 0.0f, m_hrzAngle, 0.0f ) * Quaternion.Euler( m_vrtAngle, 0.0f, 0.0f ) * Vector3.forward;
				var refPos = m_refPos;
				refPos.y = playerHeight;
				var aimDir = dir2;
				var aimPos = refPos + aimDir * AimDistance;
				Aim = aimPos;

				var cross = Vector3.Cross( Vector3.up, dir2 );
				var up = Vector3.Cross( dir2, cross );

				var eyeDir = dir2;

				var eyePos = refPos + eyeDir * -EyeDistance;
				Eye = eyePos;

				var aimBase = refPos;
				aimBase.y = 0.0f;
				UnityEngine.Debug.DrawLine( refPos, aimBase, Color.white );
			}
			UnityEngine.Debug.DrawLine( Aim, Eye, Color.green );
		}

		public float HrzAngle {
			set {
				m_hrzAngle = value;
			}

			get {
				return m_hrzAngle;
			}
		}

		public float VrtAngle {
			get {
				return m_vrtAngle;
			}
		}

		/// <summary>
		/// Pitch follows input linearly between 0 and 10. Past 10 it becomes 25 - 225 / (input - 10
		/// + 15), which approaches 25 but never reaches it. For example, an accumulated 25 gives
		/// 17.5, and exactly 10 gives 10, so the two parts meet.
		/// </summary>
		public void AddVrtAngle( float angleInput ) {
			float angleMax = maxVrtAngle - vrtAngleConvergence;
			float angleMin = minVrtAngle + vrtAngleConvergence;
			if( angleInput > 0.0f ) {
				if( m_vrtAngleInput > angleMax ) {
					m_vrtAngleInput += angleInput;
					m_vrtAngle = maxVrtAngle - ( vrtAngleConvergence * vrtAngleConvergence ) / ( m_vrtAngleInput - angleMax + vrtAngleConvergence );
				} else {
					// Inside the band the accumulator resyncs to the current pitch before adding,
					// which drops any overshoot stored past the bound.
					m_vrtAngleInput = m_vrtAngle;
					m_vrtAngleInput += angleInput;
					m_vrtAngle = m_vrtAngleInput;
				}
			} else if( angleInput < 0.0f ) {
				if( m_vrtAngleInput < angleMin ) {
					m_vrtAngleInput += angleInput;
					// Mirror curve toward -15: an accumulated -15 gives -15 + 225 / 30 = -7.5.
					m_vrtAngle = minVrtAngle + ( vrtAngleConvergence * vrtAngleConvergence ) / ( -m_vrtAngleInput + angleMin + vrtAngleConvergence );
				} else {
					m_vrtAngleInput = m_vrtAngle;
					m_vrtAngleInput += angleInput;
					m_vrtAngle = m_vrtAngleInput;
				}
			}
		}

		/// <summary>
		/// Focus can only be switched on here; SetUnfocus switches it off.
		/// </summary>
		public void SetTargetPos( Vector3 pos, bool focus ) {
			m_targetPos = pos;
			if( focus ) {
				m_focus = focus;
				m_spd = 0.0f;
			}
		}

		public bool IsForcus() {
			return m_focus;
		}

		public void SetUnfocus() {
			m_focus = false;
		}
		
		/// <summary>
		/// Returns signed degrees. Vector3.Angle gives 0 to 180, and the result is negated when v0
		/// × v1 points against up. Turning forward to right about world up gives +90, which matches
		/// the yaw used by Quaternion.Euler.
		/// </summary>
		public float AngleLR( Vector3 v0, Vector3 v1, Vector3 up ) {
	        var angle = Vector3.Angle( v0, v1 );
			var dot = Vector3.Dot( up, Vector3.Cross( v0, v1 ) );
			if( dot < 0 ) {
				angle *= -1;
			}
			return angle;
		}
	}
}
