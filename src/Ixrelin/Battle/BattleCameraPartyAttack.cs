/*
 * Drives the battle camera during a party attack by blending between two camera records from a
 * data sheet. Init chooses the start record, averages the positions of the player actors into a
 * party reference point, sets the distance and angle statics from job type and boss/break state,
 * then runs Update once. Each Update advances a timer, turns it into a 0–1 blend factor, and lerps
 * every record value (target blend, horizontal angle, distances, height, roll, FOV) to place Aim
 * and Eye. AddVrtAngle applies soft-limited vertical angle input, and the focus methods hold a
 * target position and flag set from outside.
 */
using System.Collections.Generic;
using UnityEngine;

using Ixrelin.Common;
using Ixrelin.Field;
using Ixrelin.DataSheet;

namespace Ixrelin.Battle
{
	//------------------------------------------------------------------------------
	/**
	 * パーティーアタック　カメラ
	 */
	//------------------------------------------------------------------------------
	public class BattleCameraPartyAttack : BattleCameraBase
	{
		private BattleActor m_battleActor;
		private BattleActor m_targetActor;
		/// <summary>
		/// Names the record reached at the end of the blend; Init reads it from the start record's
		/// first text field.
		/// </summary>
		private string m_paramId;
		private string m_paramId2;
		/// <summary>
		/// Starts at 0 for each instance and rotates through the three start records on each Init
		/// call.
		/// </summary>
		private int m_paramIndex;
		private float m_interpSec;

		private float m_hrzAngle;
		private float m_vrtAngle;
		private float m_hrzAngleInput;
		private float m_vrtAngleInput;

		private bool m_boss;
		private bool m_break;
		private Vector3 m_targetPos;
		private Vector3 m_dir;
		private Vector3 m_partyRefPos;

		private bool m_focus;
		private float m_spd;

		private float m_bossHeight;

		static float BossVrtAngleAdj = 0f;

		public void Init(bool boss, BattleActor actor, List<BattleActor> targetActorList, bool start)
		{
			m_battleActor = actor;
			m_targetActor = actor.TargetActor;

			string[] _paramIdArray = new string[]
			{
				"multi_btlcam_party_start",
				"multi_btlcam_party_start2",
				"multi_btlcam_party_start3"
			};

			// With index 0 this call uses the first record and stores 1, the next call uses the
			// second, and after the third call it wraps back to the first.
			m_paramId = _paramIdArray[m_paramIndex % _paramIdArray.Length];
			m_paramIndex = (m_paramIndex + 1) % _paramIdArray.Length;

			MixedRecordSheet.MixedRecord param = MixedRecordSheet.Find(m_paramId);
            if (param != null)
            {
                m_paramId2 = param.GetText1();
            }

			m_interpSec = 0f;
			m_targetPos = actor.TargetActor.chara.transform.position;

			// パーティの真ん中座標を算出
			float _count = 0f;
			m_partyRefPos = Vector3.zero;

			// Only player actors are averaged, so a boss in the list does not pull the reference
			// point toward itself.
			foreach (BattleActor _item in targetActorList)
			{
				// targetActorListの中にボスが混ざっている。
				if (_item.IsPlayer() == true)
				{
					m_partyRefPos += _item.chara.transform.position;
					_count++;
				}
			}
			m_partyRefPos *= 1f / _count;

			// パーティ→ターゲットの方向を算出
			Vector3 _dir = m_targetPos - m_battleActor.chara.transform.position;
			_dir.y = 0f;
			_dir = _dir.normalized;

			m_hrzAngle = 120f;

			m_boss = boss;
			m_break = actor.TargetActor.IsBreak();

			if (m_battleActor.JobType == Db.Api.JOB_TYPE.JOB_TYPE_WEST)
			{
				EyeDistance = 15f;
				AimDistance = 5f;
				Height = 3f;
			}
			else
			{
				EyeDistance = 15f;
				AimDistance = 6f;
				Height = 2.5f;
			}

			// A boss target uses a higher vertical angle while broken (10) than while not broken
			// (-15); a non-boss target always gets 30.
			if (m_boss == true)
			{
				if (m_break == true)
				{
					m_vrtAngle = 10f;
					bossRefHeight = 1f;
					BossEyeDistance = 8f;
				}
				else
				{
					m_vrtAngle = -15f;
					bossRefHeight = 2f;
					BossEyeDistance = 6.5f;
				}
			}
			else
			{
				m_vrtAngle = 30f;
			}

			// Copying into the input trackers lets AddVrtAngle continue smoothly from the starting
			// angle.
			m_hrzAngleInput = m_hrzAngle;
			m_vrtAngleInput = m_vrtAngle;

			// Running Update here places Eye and Aim right away instead of waiting for the next
			// frame.
			Update();
		}

		public override void Start()
		{
		}

		public override void Update()
		{
			MixedRecordSheet.MixedRecord p0 = MixedRecordSheet.Find(m_paramId);
            MixedRecordSheet.MixedRecord p1 = MixedRecordSheet.Find(m_paramId2);
            if (p0 != null && p1 != null)
            {
                m_interpSec += Ixrelin.App.Api.GetDeltaTimeForBattle();
                // Blend factor: with the default 80 seconds, 40 seconds elapsed gives t = 0.5; the
                // clamps keep t within 0 to 1.
                float t = m_interpSec / Ixrelin.Field.Api.GetResidentFloat("partyAttackCameraSec", 80f);
                if (t < 0f)
                {
                    t = 0f;
                }

                if (1f < t)
                {
                    t = 1f;
                }

                // Bosses read value 2 and other targets read value 1; the result weights the
                // target toward the party centre, so 0 stays on the target and 1 reaches the party
                // reference point.
                float _timeScale0 = m_boss ? p0.GetValue2() : p0.GetValue1();
                float _timeScale1 = m_boss ? p1.GetValue2() : p1.GetValue1();
				float _timeScale = Lerp(_timeScale0, _timeScale1, t);

                Vector3 _targetPos_ = Vector3.Lerp(m_targetActor.chara.transform.position, m_partyRefPos, _timeScale);

                // 水平方向の基準方向
                Vector3 _hrzVec = Vector3.back;
                Vector3 _dir = _hrzVec;
                _dir.y = 0f;
                _dir = _dir.normalized;

                // 水平方向に角度を求める
                float horzAngleAdjust0 = p0.GetValue3();
                float horzAngleAdjust1 = p1.GetValue3();
				float _hrzAngle = Lerp(horzAngleAdjust0, horzAngleAdjust1, t);
                // Rotates world back around the Y axis by the blended horizontal angle to get the
                // aim offset direction.
                Vector3 _v3 = Quaternion.Euler(0f, _hrzAngle, 0f) * _dir;

                // 注視点を求める
                float distance0 = p0.GetValue4();
                float distance1 = p1.GetValue4();
				float _GIKARIGimasutance = Lerp(distance0, distance1, t);
                Vector3 _aim = _targetPos_ + _v3 * _GIKARIGimasutance;
                // The aim is flattened to ground level and then raised by the blended height, so
                // the actors' own heights do not affect it.
                _aim.y = 0f;

                float height0 = m_boss ? p0.GetValue6() : p0.GetValue6();
                float height1 = p1.GetValue6();
				float _height = Lerp(height0, height1, t);
                _aim += Vector3.up * _height;
                Aim = _aim;

                // 垂直方向の方向ベクトルを求める
                _hrzVec = _hrzVec.normalized;
                Vector3 _rightVec = Vector3.Cross(Vector3.up, _hrzVec);
                // With a back reference vector these crosses give left, then world up, so _upVec
                // is straight up.
                Vector3 _upVec = Vector3.Cross(_hrzVec, _rightVec);

                float vrtAngleAdjust0 = p0.GetValue5();
                float vrtAngleAdjust1 = p1.GetValue5();
				float _vrtAngle = Lerp(vrtAngleAdjust0, vrtAngleAdjust1, t);
                // Value 5 scales the rotated horizontal vector, so it sets how far the eye is
                // pulled back from the blended target position.
                Vector3 _v10 = Quaternion.Euler(0f, _hrzAngle, 0f) * _hrzVec * _vrtAngle;

                float distance00 = p0.GetValue7();
                float distance11 = p1.GetValue7();
				float _distance0 = Lerp(distance00, distance11, t);

                // 目線を求める
                Vector3 _eyePos = _targetPos_ - _v10;
                Vector3 _v3_ = _upVec * _distance0;
                _eyePos += _v3_;

                // 目線の高さの下限
                if (_eyePos.y < 0.1f)
                {
                    _eyePos.y = 0.1f;
                }

                Eye = _eyePos;

                Roll = Lerp(p0.GetValue8(), p1.GetValue8(), t);

                float fieldOfView = Lerp(p0.GetValue9(), p1.GetValue9(), t);
                // A zero FOV in the records leaves the previous Fov unchanged.
                if (fieldOfView != 0f)
                {
                    Fov = fieldOfView;
                }
            }

			UnityEngine.Debug.DrawLine (Aim, Eye, Color.green);
		}

		// 横角度をセットする
		public float HrzAngle
		{
			get
			{
				return m_hrzAngle;
			}

			set
			{
				m_hrzAngle = value;
			}
		}

		public float VrtAngle
		{
			get
			{
				return m_vrtAngle;
			}
		}

		// 縦角度を加算する
		public void AddVrtAngle(float angleInput)
		{
			// Soft limits: with the defaults, _max = 10 and _min = 0. Beyond them the angle eases
			// toward 25 or -15 without reaching them.
			float _max = maxVrtAngle - vrtAngleConvergence;
			float _min = minVrtAngle + vrtAngleConvergence;

			if (0f < angleInput)
			{
				if (_max < m_vrtAngleInput)
				{
					m_vrtAngleInput += angleInput;
					// Example: raw input 25 gives 25 - 225 / (25 - 10 + 15) = 17.5; at input 10
					// this equals 10, so the curve joins the linear range.
					m_vrtAngle = maxVrtAngle - vrtAngleConvergence * vrtAngleConvergence / (m_vrtAngleInput - _max + vrtAngleConvergence);
				}
				else
				{
					m_vrtAngleInput = m_vrtAngle;
					m_vrtAngleInput += angleInput;
					m_vrtAngle = m_vrtAngleInput;
				}
			}
			else if (angleInput < 0f)
			{
				if (m_vrtAngleInput < _min)
				{
					m_vrtAngleInput += angleInput;
					// Example: raw input -10 gives -15 + 225 / (10 + 0 + 15) = -6; at input 0 it
					// returns 0.
					m_vrtAngle = minVrtAngle + vrtAngleConvergence * vrtAngleConvergence / (-m_vrtAngleInput + _min + vrtAngleConvergence);
				}
				else
				{
					m_vrtAngleInput = m_vrtAngle;
					m_vrtAngleInput += angleInput;
					m_vrtAngle = m_vrtAngleInput;
				}
			}
		}

		public void SetTargetPos(Vector3 pos, bool focus)
		{
			m_targetPos = pos;

			// Passing false never clears the flag; only SetUnfocus does. A new focus also resets
			// m_spd.
			if (focus == true)
			{
				m_focus = focus;
				m_spd = 0f;
			}
		}

		public bool IsForcus()
		{
			return m_focus;
		}

		public void SetUnfocus()
		{
			m_focus = false;
		}

		/// <summary>
		/// Signed angle: positive when v0 × v1 points along up. Forward to right with world up
		/// gives +90, and right to forward gives -90.
		/// </summary>
		public float AngleLR(Vector3 v0, Vector3 v1, Vector3 up)
		{
			float _angle = Vector3.Angle(v0, v1);

			if (Vector3.Dot(up, Vector3.Cross(v0, v1)) < 0)
			{
				_angle *= -1;
			}

			return _angle;
		}

		float Lerp(float start, float end, float t)
		{
			return start * (1f - t) + end * t;
		}


		/// <summary>
		/// These are static, so every instance shares them, and each Init overwrites the distance
		/// and height values for all.
		/// </summary>
		static float EyeDistance = 4f;
		static float AimDistance = 6f;
		static float Height = 2.5f;
		static float BossEyeDistance = 6.5f;
		static float BossAimDistance = 8f;
		static float BossEyeHeight = 0.4f;
		static float BossAimHeight = 4.5f;
		static float BossHrzAngleAdj = 10f;
		static float BossHrzAngleAdjMin = 1f;
		static float refScale = 0.6f;
		static float playerHeight = 1.65f;
		static float playerHeightBreak = 2.2f;
		static float bossRefHeight = 2f;
		static float maxVrtAngle = 25f;
		static float minVrtAngle = -15f;
		static float vrtAngleConvergence = 15f;
		private static float nn = 30f;
	}
}
