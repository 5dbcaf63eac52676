/*
 * Computes Aim, Eye, Fov and Roll for the target-select camera. Boss and shadow-blank battles use
 * tuning from data-sheet rows; other battles use a fixed view behind the player. Init builds a
 * MixedRecordSheet row id from the break state, the battle kind and, in party mode, the player's
 * side, then sets statics and defaults and runs Update once. Update reads that row every frame and
 * puts Aim and Eye on one line through a point between player and target; without a row layout it
 * orbits the player. AddHrzAngle and AddVrtAngle add bounded user offsets to either layout, and
 * OnJobChange keeps the tracked player current.
 */
namespace Ixrelin.Battle
{
	using UnityEngine;
	using DataSheet;

	public class BattleCameraTargetSelect : BattleCameraBase
	{
		/// <summary>
		/// Minimum eye height. Init raises it to 0.3, and because it is static that value persists
		/// for every instance.
		/// </summary>
		static float s_MinEyeY = 0.1f;
		static float nn = 30.0f;
		static float EyeDistance = 4.0f;
		static float AimDistance = 6.0f;
		static float BossEyeDistance = 6.5f;
		static float BossAimDistance = 8.0f;
		static float BossEyeHeight = 0.4f;
		static float BossAimHeight = 4.500f;
		static float BossHrzAngleAdj = 10.0f;
		static float BossHrzAngleAdjMin = 1.0f;

		static float refScale = 0.6f;
		static float playerHeight = 1.65f;
		static float playerHeightBreak = 2.2f;
		static float bossRefHeight = 2.0f;

		/// <summary>
		/// Soft pitch bounds for AddVrtAngle. The linear band ends at ±5, each bound moved inward
		/// by vrtAngleConvergence.
		/// </summary>
		static float maxVrtAngle = 20.0f;
		static float minVrtAngle = -20.0f;
		static float vrtAngleConvergence = 15.0f;

		BattleActor m_battleActor;
		BattleActor m_targetActor;
		float m_hrzAngle;
		float m_vrtAngle;
		float m_hrzAngleInput;
		float m_vrtAngleInput;
		bool m_boss;
		bool m_shadowBlank;
		bool m_break;
		/// <summary>
		/// Row key in MixedRecordSheet. Init builds it from the break state and the optional
		/// shadow_, multi_, chaos and side parts.
		/// </summary>
		string m_paramId;
		Vector3 m_targetPos;
		Vector3 m_dir;
		bool m_focus;
		float m_spd;
		float m_bossHeight;

		/// <summary>
		/// Set once when the type initialises: -1.85 degrees, added to the boss-layout pitch.
		/// </summary>
		static float BossVrtAngleAdj = BossEyeHeight - BossAimHeight * 0.5f;

		public void Init(
			bool boss,
			BattleActor actor,
			BattleActor targetActor
			) {
			m_battleActor    = actor;
			m_targetActor    = targetActor;

			m_targetPos = targetActor.chara.transform.position;

			m_boss = boss;
			m_break = targetActor.IsBreak();
			m_shadowBlank = BattleManager.Instance.ShadowBlankBattle;

			if( m_battleActor.JobType == ConstantValues.ePlayerJob.Swordman ) {
				EyeDistance = 4.0f;
				AimDistance = 5.0f;
			} else {
				EyeDistance = 4.0f;
				AimDistance = 6.0f;
			}

			// Boss and shadow-blank battles choose their row by break state, and shadow blank adds
			// a prefix, e.g. "shadow_btlcam_target_select_break".
			if( m_boss || m_shadowBlank ) {
				if( m_break ) {
					m_paramId = "btlcam_target_select_break";
					bossRefHeight = 1.0f;
					BossEyeDistance = 8.0f;
				} else {
					m_paramId = "btlcam_target_select";
					bossRefHeight = 2.0f;
					BossEyeDistance = 7.5f;
				}
				if( m_shadowBlank ) {
					m_paramId = "shadow_" + m_paramId;
				}
			}
			// These are reset on every Init so that the negative chaos values set below cannot
			// carry over, through the statics, into a later non-chaos camera.
			BossHrzAngleAdj = 10.0f;
			BossHrzAngleAdjMin = 1.0f;

			m_hrzAngle = 0.0f;
			m_vrtAngle = 0.0f;

			m_hrzAngleInput = m_hrzAngle;
			m_vrtAngleInput = m_vrtAngle;

			// Base field of view. A nonzero value 9 in the row replaces it each frame.
			Fov = 53.0f;

			// Chaos battles replace the row id outright, whatever the break or shadow choice, and
			// also widen the view and raise the fallback height.
			if( BattleManager.Instance.ChaosBattle ) {
				BossEyeDistance = 10.0f;
				Fov = 63.0f;
				bossRefHeight = 13.0f;
				BossHrzAngleAdj = -10.0f;
				BossHrzAngleAdjMin = -1.0f;
				m_paramId = "btlcam_target_select_chaos";
			}

			s_MinEyeY = 0.3f;

			// In party mode the id gains "multi_" and then a side suffix. Comparing the sign of
			// the flattened player x against the perpendicular of the back-step direction picks
			// right or left. The angle from that direction picks the full variant over "Half" (45
			// degrees or more on the right, more than 45 on the left).
			if( Ixrelin.App.Api.IsPartyMode() ) {
				m_paramId = "multi_" + m_paramId;
				var basedir = BattleManager.Instance.GetBackStepBaseDir();
				var cross = Vector3.Cross( basedir, Vector3.up );
				var p = actor.chara.transform.position;
				p.y = 0.0f;
				var paramSuffix = m_paramId;
				if( p.x * cross.x >= 0.0f ) {
					var angle = Vector3.Angle( basedir, p );
					if( angle >= 45.0f ) {
						paramSuffix += "_right";
					} else {
						paramSuffix += "_rightHalf";
					}
				} else {
					var angle = Vector3.Angle( basedir, p );
					if( angle > 45.0f ) {
						paramSuffix += "_left";
					} else {
						paramSuffix += "_leftHalf";
					}
				}
				// The suffixed id is used only when that row exists; otherwise the plain id stays,
				// e.g. "multi_btlcam_target_select".
				if( MixedRecordSheet.Find( paramSuffix ) != null ) {
					m_paramId = paramSuffix;
				}
			}

			Update();
		}

		public override void Start()
		{
		}

		public override void Update()
		{
			if( m_boss || m_shadowBlank ) {
				if( m_targetActor != null ) {
					// When the row is missing, Update returns without touching Aim, Eye, Roll or
					// Fov this frame.
					var param = MixedRecordSheet.Find( m_paramId );
					if( param == null ) {
						return;
					}

					// Row columns: 4 is the aim distance, 5 the eye distance, 3 the yaw nudge, 2
					// the reference lerp, 8 the roll and 9 the Fov. Columns 6 and 7 add height to
					// the aim and the eye. refScale is static, so the last value read applies to
					// every instance.
					BossAimDistance	= param.GetValue4();
					BossEyeDistance	= param.GetValue5();
					BossHrzAngleAdj  = param.GetValue3();
					refScale = param.GetValue2();
					float roll = param.GetValue8();
					float mFov = param.GetValue9();

					// The target height is sheet value 22 when broken and 21 otherwise. A height
					// of zero or less falls back to bossRefHeight, and a missing row keeps the
					// previous height.
					var tagSpec = Ixrelin.DataSheet.UnitSheet2.Find( m_targetActor.chara.spec );
					if( tagSpec != null ) {
						m_bossHeight = m_break ? tagSpec.GetValue22() : tagSpec.GetValue21();
					}
					if( m_bossHeight <= 0.0f ) {
						m_bossHeight = bossRefHeight;
					}

					var targetPos = m_targetActor.chara.transform.position;
					targetPos.y = m_bossHeight * 0.5f;
					var playerPos = m_battleActor.chara.transform.position;
					playerPos.y = m_break ? playerHeightBreak : playerHeight;
					// 基準座標
					var refPos = Vector3.Lerp( targetPos, playerPos, refScale );
					// プレイヤーの姿勢
					var ppos = m_battleActor.chara.transform.rotation;
					// 対象からみたプレイヤー位置
					var vec = targetPos - playerPos;
					var rot = Quaternion.LookRotation( vec );

					var vecRot = Quaternion.Inverse( rot ) * vec;
					var xzVec = vecRot;
					xzVec.y = 0.0f;
					var hrzAngle = AngleLR( Vector3.forward, xzVec.normalized, Vector3.up );
					var dist = xzVec.magnitude;

					// The lerp factor is clamped: the full BossHrzAngleAdj applies at 7 units or
					// closer, and BossHrzAngleAdjMin from 15 units on.
					var hrzAngleAdj = Vector2.Lerp(
						new Vector2( BossHrzAngleAdj, 0.0f ),
						new Vector2( BossHrzAngleAdjMin, 0.0f ),
						( dist - 7.0f ) / ( 15.0f - 7.0f )
					).x;

					var yzVec = vecRot;
					yzVec.x = 0.0f;
					var frontDir = Vector3.forward;
					var vrtAngle = AngleLR( frontDir, yzVec.normalized, Vector3.right );

					var dir = m_targetActor.chara.transform.position - m_battleActor.chara.transform.position;

					// The user offsets m_hrzAngle and m_vrtAngle are added on top of the measured
					// angles and the fixed nudges, so AddHrzAngle and AddVrtAngle also turn this
					// framing. Aim and eye share the direction: the aim is ahead of refPos and the
					// eye behind it.
					var aimDir = rot * Quaternion.Euler( 0.0f, m_hrzAngle + hrzAngle + hrzAngleAdj, 0.0f ) * Quaternion.Euler( m_vrtAngle + vrtAngle + BossVrtAngleAdj, 0.0f, 0.0f ) * Vector3.forward;
					var aimPos = refPos + aimDir * BossAimDistance;
					aimPos += Vector3.up * param.GetValue6();
					Aim = aimPos;

					var eyeDir = rot * Quaternion.Euler( 0.0f, m_hrzAngle + hrzAngle + hrzAngleAdj, 0.0f ) * Quaternion.Euler( m_vrtAngle + vrtAngle + BossVrtAngleAdj, 0.0f, 0.0f ) * Vector3.forward * -BossEyeDistance;
					var eyePos = refPos + eyeDir;
					eyePos += Vector3.up * param.GetValue7();
					// After Init this floor is 0.3.
					if( eyePos.y < s_MinEyeY ) {
						eyePos.y = s_MinEyeY;
					}
					Eye = eyePos;

					Roll = roll;
					// A Fov of zero in the row means the current Fov is kept.
					if( mFov != 0.0f ) {
						Fov = mFov;
					}

					var aimBase = refPos;
					aimBase.y = 0.0f;
					UnityEngine.Debug.DrawLine( refPos, aimBase, Color.white );

					UnityEngine.Debug.DrawLine( Aim, Eye, Color.green );

					return;
				}
			}


			{
			// Fallback layout. The default pitch of 20 degrees looks down and puts the eye 4 * sin
			// 20 ≈ 1.37 above the player's height.
			var vrtAngle = 20.0f;
			var tagSpec2 = Ixrelin.DataSheet.UnitSheet2.Find( m_targetActor.chara.spec );
			if( tagSpec2 != null ) {
				var bossHeight = m_break ? tagSpec2.GetValue22() : tagSpec2.GetValue21();
				if( bossHeight > 0.0f ) {
					var taretPos = m_targetActor.chara.transform.position;
					taretPos.y = bossHeight * 0.5f;
					var playerPos = m_battleActor.chara.transform.position;
					playerPos.y = m_break ? playerHeightBreak : playerHeight;
					// 対象からみたプレイヤー位置
					var BosTovec = taretPos - playerPos;
					var BosXZvec = BosTovec;
					BosXZvec.y = 0.0f;
					// Replaces the default with the signed angle between the horizontal line and
					// the real line to the target's midpoint, signed about the look rotation's
					// right axis. A midpoint higher than the player gives a negative pitch, which
					// tilts the view up. Example: a midpoint 1.35 higher at 5 units horizontally
					// gives about -15 degrees.
					vrtAngle = AngleLR( BosXZvec, BosTovec.normalized, Quaternion.LookRotation( BosTovec ) * Vector3.right );
				}
			}

			var dir = m_targetPos - m_battleActor.chara.transform.position;
			var xzDir = dir;
			xzDir.y = 0.0f;
			xzDir = xzDir.normalized;
			var hrzAngle = AngleLR( Vector3.forward, xzDir, Vector3.up );

			// While focused, the user's yaw offset is discarded every frame, so the camera faces
			// the stored target head-on.
			if( m_focus ) {
				m_hrzAngle = 0.0f;
				m_hrzAngleInput = 0.0f;
			}

			var dir2 = Quaternion.Euler( 0.0f, m_hrzAngle + hrzAngle, 0.0f ) * Quaternion.Euler( m_vrtAngle + vrtAngle, 0.0f, 0.0f ) * Vector3.forward;
			// The view is centred on the player at the standing eye height of 1.65, even when the
			// target is broken.
			var refPos = m_battleActor.chara.transform.position;
			refPos.y = playerHeight;
			var aimDir = dir2;
			var aimPos = refPos + aimDir * AimDistance;
			Aim = aimPos;

			var cross = Vector3.Cross( Vector3.up, dir2 );
			var up = Vector3.Cross( dir2, cross );

			var eyeDir = dir2;

			// The eye sits EyeDistance behind the centre along the view line, and the aim sits
			// AimDistance ahead (5 for Swordman, 6 otherwise).
			var eyePos = refPos + eyeDir * -EyeDistance;
			if( eyePos.y < s_MinEyeY ) {
				eyePos.y = s_MinEyeY;
			}
			Eye = eyePos;

			var aimBase = refPos;
			aimBase.y = 0.0f;
			UnityEngine.Debug.DrawLine( refPos, aimBase, Color.white );

			UnityEngine.Debug.DrawLine( Aim, Eye, Color.green );
			}
		}

		public float HrzAngle {
			get {
				return m_hrzAngle;
			}
		}

		/// <summary>
		/// Holds the accumulated yaw offset within ±110 degrees; e.g. 100 plus 20 gives 110.
		/// </summary>
		public void AddHrzAngle( float angleInput ) {
			float angleMax = 110.0f;
			float angleMin = -angleMax;
			float angle = m_hrzAngle + angleInput;
			if( angle > angleMax ) {
				m_hrzAngle = angleMax;
			} else if( angle < angleMin ) {
				m_hrzAngle = angleMin;
			} else {
				m_hrzAngle = angle;
			}
		}

		public float VrtAngle {
			get {
				return m_vrtAngle;
			}
		}

		/// <summary>
		/// The accumulator resyncs to m_vrtAngle only while it is still inside the ±5 band; past
		/// the band it keeps growing. Pitch is then 20 - 225 / (input - 5 + 15), which approaches
		/// 20, and the mirror formula approaches -20. An accumulated 20 gives 12.5, and 5 gives 5,
		/// so the curve meets the linear band.
		/// </summary>
		public void AddVrtAngle( float angleInput )
		{
			float angleMax = maxVrtAngle - vrtAngleConvergence;
			float angleMin = minVrtAngle + vrtAngleConvergence;
			if( angleInput > 0.0f ) {
				if( m_vrtAngleInput < angleMax ) {
					m_vrtAngleInput = m_vrtAngle;
				}
				m_vrtAngleInput += angleInput;
				if( m_vrtAngleInput > angleMax ) {
					m_vrtAngle = maxVrtAngle - ( vrtAngleConvergence * vrtAngleConvergence ) / ( m_vrtAngleInput - angleMax + vrtAngleConvergence );
				} else {
					m_vrtAngle = m_vrtAngleInput;
				}
			} else if( angleInput < 0.0f )
			{
				if( m_vrtAngleInput > angleMin ) {
					m_vrtAngleInput = m_vrtAngle;
				}
				m_vrtAngleInput += angleInput;
				if( m_vrtAngleInput < angleMin ) {
					m_vrtAngle = minVrtAngle + ( vrtAngleConvergence * vrtAngleConvergence ) / ( -m_vrtAngleInput + angleMin + vrtAngleConvergence );
				} else {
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

		
		public float AngleLR( Vector3 v0, Vector3 v1, Vector3 up ) {
	        var angle = Vector3.Angle( v0, v1 );
			var dot = Vector3.Dot( up, Vector3.Cross( v0, v1 ) );
			if( dot < 0 ) {
				angle *= -1;
			}
			return angle;
		}

		/// <summary>
		/// Only the player reference is swapped; the target actor is left unchanged.
		/// </summary>
		public override void OnJobChange( BattleActor srcActor, BattleActor destActor ) {
			if( m_battleActor == srcActor ) {
				m_battleActor = destActor;
			}
		}
	}
}
