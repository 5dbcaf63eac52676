/*
 * Frames two combatants, placing the eye on the far side of the bottom one and the aim at the top
 * one or partway toward it. The Init overloads take the top as an actor or as a fixed position
 * (the boss form). Type 0 follows at once. Any other type sets up a move-attack shot that holds a
 * start eye for a wait time read from resident settings, then blends toward the live position.
 * Both call Update, which recomputes the points each frame from current positions and runs its
 * timers on frame time.
 */
namespace Ixrelin.Battle
{
	using UnityEngine;
	using DataSheet;

	public class BattleCameraTwoShot : BattleCameraBase
	{
		/// <summary>
		/// Fraction of the bottom-to-top vector by which the aim is pulled from the bottom toward
		/// the top.
		/// </summary>
		static float ratio = 0.25f;

		/// <summary>
		/// Extra eye height per unit of separation, used only by the plain follow shot.
		/// </summary>
		static float DistanceHeightRate = 0.25f;
		static float HeightOffset = 1.0f;
		static float EyeHeight;

		BattleActor m_topActor;
		BattleActor m_bottomActor;

		GameObject m_top;
		GameObject m_bottom;

		Vector3 m_startEye;
		float m_waitSec;
		/// <summary>
		/// Blend from m_startEye to the live eye, from 0 to 1; a value of 1 means no blending.
		/// </summary>
		float m_followRatio;


		/// <summary>
		/// Signed sideways offset of the eye; type 1 negates it.
		/// </summary>
		float m_slideAxis;
		float m_localEyeHeight;

		bool moveAttack;


		float dist = 6.0f;

		public float Distance
		{
			set {
				dist = value;
			}

			get {
				return dist;
			}
		}

		public void Init( BattleActor topActor, BattleActor bottomActor, int type, bool air ) {
			m_topActor    = topActor;
			m_bottomActor = bottomActor;

			m_top    = m_topActor.chara.gameObject;
			m_bottom = m_bottomActor.chara.gameObject;

			// Type 0 is a plain follow: no wait, no blend, and the eye 6 units out.
			if( type == 0 ) {
				m_followRatio = 1.0f;
				m_waitSec = 0.0f;

				m_localEyeHeight = 0.0f;
				dist = 6.0f;
				m_slideAxis = 0.0f;

				moveAttack = false;
			} else {
				m_followRatio = 0.0f;

				var d = m_bottom.transform.position - m_top.transform.position;
				var height = d.magnitude * DistanceHeightRate;

				var v = m_top.transform.position - m_bottom.transform.position;
				v = v.normalized;
				var cross = Vector3.Cross( Vector3.up, v );
				var up = Vector3.Cross( v, cross );

				// The start eye sits 4 units beyond the bottom on the side away from the top,
				// raised 2.5 along the part of world up perpendicular to that line (2.0 in the
				// boss overload).
				var start = m_bottom.transform.position + v * -4.0f;
				start += up * 2.5f;

				var s = d.normalized;
				s.y = 0.0f;
				s = s.normalized;
				{
					// Turns the horizontal direction 90 degrees in the XZ plane; e.g. (1,0,0)
					// becomes (0,0,1).
					var tx = s.x;
					s.x = -s.z;
					s.z = tx;
				}
				s *= m_slideAxis;
				start += s;

				m_startEye = start;

				// Hold time before the eye starts to move, with a default of 0.5 seconds; airborne
				// attacks read their own key.
				if( air ) {
					m_waitSec = Field.Api.GetResidentFloat( "moveAttackCameraAirWaitSec", 0.5f );
				} else {
					m_waitSec = Field.Api.GetResidentFloat( "moveAttackCameraWaitSec", 0.5f );
				}
				m_localEyeHeight = 0.25f;
				dist			= Field.Api.GetResidentFloat( "moveAttackCameraDistance", 2.0f );
				m_slideAxis    = Field.Api.GetResidentFloat( "moveAttackCameraSlideOffset", 0.75f );
				// Type 1 mirrors the slide to the other side; other nonzero types keep it
				// positive.
				if( type == 1 ) {
					m_slideAxis *= -1.0f;
				}

				moveAttack = true;
			}

			Update();
		}

		bool m_boss;
		Vector3 m_topPos;

		/// <summary>
		/// Boss form: the top is a fixed world point. Setting m_boss makes Update measure from
		/// m_topPos and keep the aim's own height.
		/// </summary>
		public void Init( Vector3 topPos, BattleActor bottomActor, int type, bool air ) {
			m_boss       = true;
			m_topPos = topPos;
			m_bottomActor = bottomActor;
			m_bottom = m_bottomActor.chara.gameObject;

			if( type == 0 ) {
				m_followRatio = 1.0f;
				m_waitSec = 0.0f;

				m_localEyeHeight = 0.0f;
				dist = 6.0f;
				m_slideAxis = 0.0f;

				moveAttack = false;
			} else {
				m_followRatio = 0.0f;

				var d = m_bottom.transform.position - m_topPos;
				var height = d.magnitude * DistanceHeightRate;

				var v = m_topPos - m_bottom.transform.position;
				v = v.normalized;
				var cross = Vector3.Cross( Vector3.up, v );
				var up = Vector3.Cross( v, cross );

				var start = m_bottom.transform.position + v * -4.0f;
				start += up * 2.0f;

				var s = d.normalized;
				s.y = 0.0f;
				s = s.normalized;
				{
					var tx = s.x;
					s.x = -s.z;
					s.z = tx;
				}
				s *= m_slideAxis;
				start += s;

				m_startEye = start;

				if( air ) {
					m_waitSec = Field.Api.GetResidentFloat( "moveAttackCameraAirWaitSec", 0.5f );
				} else {
					m_waitSec = Field.Api.GetResidentFloat( "moveAttackCameraWaitSec", 0.5f );
				}
				m_localEyeHeight = 0.25f;
				dist = Field.Api.GetResidentFloat( "moveAttackCameraDistance", 2.0f );
				m_slideAxis = Field.Api.GetResidentFloat( "moveAttackCameraSlideOffset", 0.75f );
				if( type == 1 ) {
					m_slideAxis *= -1.0f;
				}

				moveAttack = true;
			}

			Update();
		}

		public override void Start()
		{
		}

		public override void Update() {
			Vector3 d;
			if( m_boss ) {
				d = m_bottom.transform.position - m_topPos;
			} else {
				d = m_bottom.transform.position - m_top.transform.position;
			}
			var height = d.magnitude * DistanceHeightRate;

			// Example: with the top 8 units away, the aim sits 2 units from the bottom toward it;
			// non-boss shots then set its height to 1.
			var aim = m_bottom.transform.position - d * ratio;
			if( m_boss == false ) {
				aim.y = HeightOffset;
			}
			Aim = aim;
			// Whenever m_top is set, its position replaces the aim. The boss overload never
			// assigns m_top.
			if( m_top != null ) {
				Aim = m_top.transform.position;
			}

			// During the wait the eye stays at the start position while the timer counts down; the
			// live eye is used only once the timer reaches zero.
			if( 0.0f < m_waitSec ) {
				m_waitSec -= Ixrelin.App.Api.GetDeltaTime();
				Eye = m_startEye;
			} else {
				// The eye is dist beyond the bottom, away from the top, raised by HeightOffset and
				// m_localEyeHeight. The plain shot also adds a quarter of the separation: 8 units
				// apart gives 1 + 2 = 3 above the bottom, with EyeHeight left at its default of 0.
				var eye = m_bottom.transform.position + d.normalized * dist;
				eye.y += EyeHeight + HeightOffset + m_localEyeHeight;
				if( moveAttack == false ) {
					eye.y += height;
				}
				var sa = d.normalized;
				{
					var tx = sa.x;
					sa.x = -sa.z;
					sa.z = tx;
				}
				sa *= m_slideAxis;
				eye += sa;


				// With followSec 0.5 at 60 frames per second the ratio grows by about 0.033 a
				// frame and arrives after 30 frames. A followSec of 0, or a ratio already at 1,
				// snaps straight to the live eye.
				var followSec = Field.Api.GetResidentFloat( "moveAttackCameraFollowSec", 0.5f );
				if( m_followRatio < 1.0f && followSec != 0.0f ) {
					m_followRatio += Ixrelin.App.Api.GetDeltaTime() / followSec;
					if( m_followRatio > 1.0f ) {
						m_followRatio = 1.0f;
					}
					Eye = Vector3.Lerp( m_startEye, eye, m_followRatio );
				} else {
					Eye = eye;
				}
			}
		}
	}
}
