/*
 * Drives a battle camera cut from a data-sheet record that is looked up by cut id on every frame.
 * The record's fields choose the anchor objects, offsets, curves and timings. Update recomputes
 * Aim, then Eye, then Fov and Roll, and only afterwards advances the elapsed time. UpdateFix
 * resolves two anchor points and derives Aim from them. UpdateView builds Eye from its own anchor,
 * and in trigger modes 4 and 5 it also reads the two points UpdateFix has just stored, so that
 * call order matters. Latch flags freeze a position or rotation the first time it is resolved;
 * Init resets the time but not these flags.
 */
namespace Ixrelin.Battle
{
	using UnityEngine;
	using System.Collections.Generic;
	using Ixrelin.DataSheet;
	using Ixrelin.Renderer;
	using Ixrelin.Field;
	using Ixrelin.App;

	public class BattleCameraCut : BattleCameraBase
	{
		/// <summary>
		/// Id used for the record lookup on every Update.
		/// </summary>
		private	string		m_cutId;
		private	IBaseActor	m_owner;
		/// <summary>
		/// Seconds elapsed since Init, counted in battle delta time; every timed blend in this
		/// class is measured against it.
		/// </summary>
		private	float		m_sec;

		/// <summary>
		/// Index 0 and index 1 hold the two anchor points that UpdateFix resolves. Once a flag is
		/// set, that base stays frozen for the rest of the cut.
		/// </summary>
		private	bool[]		m_fixPosFixFlags	= new bool[2];
		private	bool[]		m_fixRotFixFlags	= new bool[2];
		private	Vector3[]	m_fixPositionBases	= new Vector3[2];
		private	Quaternion[]	m_fixRotationBases	= new Quaternion[2];
		/// <summary>
		/// Anchor positions after their offsets are applied; Aim and the view modes 4 and 5 are
		/// built from these.
		/// </summary>
		private	Vector3[]	m_fixPositions		= new Vector3[2];
		private	Quaternion[]	m_fixRotations		= new Quaternion[2];

		private	bool		m_viewPosFixFlag;
		private	bool		m_viewRotFixFlag;
		private	Vector3		m_viewPosition		= new Vector3();
		private	Quaternion	m_viewRotation		= new Quaternion();

		/// <summary>
		/// Cached so the attacker anchor (object type 5) keeps its last pose while no damage source
		/// exists; it starts at the origin with no rotation.
		/// </summary>
		private	Vector3		m_lastDamageSourcePos	= Vector3.zero;
		private	Quaternion	m_lastDamageSourceRot	= Quaternion.identity;

		private bool m_chaosSequenceIdFlag;

		public BattleCameraCut()
		{
		}

		public void Init(string sequenceId, string cutId, IBaseActor owner)
		{
			// When this is true, view modes 4 and 5 skip the extra chaos-battle distance.
			m_chaosSequenceIdFlag = sequenceId.StartsWith("c_");
			m_cutId = cutId;
			m_owner = owner;
			m_sec = 0.0f;
		}

		public override void Start()
		{
		}

		public override void Update()
		{
			// If no record is found, nothing is updated and the time does not advance.
			var dse = StatSheet2.Find(m_cutId);
			if(dse != null)
			{
				UpdateFix(dse);
				UpdateView(dse);
				UpdateFov(dse);
				UpdateRoll(dse);

				// Time is advanced after evaluation, so the first frame runs at m_sec 0. There,
				// any blend with a non-negative start time keeps its begin value, because relTime
				// must be strictly positive.
				m_sec += Ixrelin.App.Api.GetDeltaTimeForBattle();
			}
		}

		/// <summary>
		/// Any object type or base-position type that is not handled leaves pos at the origin and
		/// rot at identity. For example, object type 1 always gives zero and identity.
		/// </summary>
		private void GetPosRot(out Vector3 pos, out Quaternion rot, int objectType, int basePosType, int elementId)
		{
			pos = Vector3.zero;
			rot = Quaternion.identity;

			switch(objectType)
			{
				// Only the rotation changes here, turned 180 degrees about y in chaos battle; the
				// position stays at the origin.
				case 0: // シーケンス起動プレイヤーに正対する(カオス戦闘用)
					if (BattleManager.Instance.ChaosBattle)
					{
						rot = Quaternion.Euler(0.0f, 180.0f, 0.0f);
					}
					break;
				case 2: // 注視点
					pos = this.Aim;
					// Reads the current Aim and Eye. When UpdateFix calls this, they still hold
					// last frame's values; when UpdateView calls it, Aim has already been updated
					// this frame.
					rot = Quaternion.LookRotation(this.Eye - this.Aim);
					break;
				case 3: // シーケンス起動オブジェクト
					switch(basePosType)
					{
						case 0: // オブジェクト原点
							Character ch = null;
							{
								// The owner may be either actor kind; its Character supplies the
								// transform.
								BattleActor ba = m_owner as BattleActor;
								if(ba != null)
								{
									ch = ba.chara;
								}
								else
								{
									BattleFairyActor fa = m_owner as BattleFairyActor;
									if(fa != null)
									{
										ch = fa.Chara;
									}
								}
								if(ch != null)
								{
									Transform t = ch.transform;
									if(t)
									{
										pos = t.position;
										if (BattleManager.Instance.ChaosBattle)
										{
											// Height is flattened to 0 in chaos battle, so the
											// camera ignores jumps.
											pos.y = 0.0f;
										}
										rot = t.rotation;
									}
								}
							}
							break;
						case 1: // エレメントの位置
							Character ch1 = null;
							{
								BattleActor ba = m_owner as BattleActor;
								if(ba != null)
								{
									ch1 = ba.chara;
								}
								else
								{
									BattleFairyActor fa = m_owner as BattleFairyActor;
									if(fa != null)
									{
										ch1 = fa.Chara;
									}
								}
								if(ch1 != null)
								{
									Transform t = ch1.GetElementIdTransform(ExtensionElementIdDefinition.GetName(elementId));
									if(t)
									{
										pos = t.position;
										rot = t.rotation;
									}
								}
							}
							break;
						case 2: // カメラ起動開始時
							BattleManager.Instance.CameraManager.GetActionOwnerStartInfo(ref pos, ref rot);
							break;
					}
					break;
				case 4: // ターゲット
					{
						BattleActor ba = m_owner as BattleActor;
						// The target is only available when the owner is a BattleActor with a
						// TargetActor.
						if(ba != null && ba.TargetActor != null)
						{
							switch(basePosType)
							{
								case 0: // オブジェクト原点
									Transform t = ba.TargetActor.chara.transform;
									if(t)
									{
										pos = t.position;
										if (BattleManager.Instance.ChaosBattle)
										{
											pos.y = 0.0f;
										}
										rot = t.rotation;
									}
									break;
								case 1: // エレメントの位置
									Transform et = ba.TargetActor.chara.GetElementIdTransform(ExtensionElementIdDefinition.GetName(elementId));
									if(et)
									{
										pos = et.position;
										rot = et.rotation;
									}
									break;
							}
						}
					}
					break;
				case 5: // 攻撃者
					{
						BattleActor ba = m_owner as BattleActor;
						if(ba != null)
						{
							// Uses Unity's object truthiness. A destroyed source falls through to
							// the cached pose.
							if (ba.DamageSource)
							{
								Transform tr = ba.DamageSource.transform;
								if(tr)
								{
									pos = tr.position;
									rot = tr.rotation;
									m_lastDamageSourcePos = pos;
									m_lastDamageSourceRot = rot;
								}
							}
							else
							{
								// ダメージソースが発生する前にフレームが終わった場合
								pos = m_lastDamageSourcePos;
								rot = m_lastDamageSourceRot;
							}
						}
					}
					break;
				case 6: // フェアリー
					{
						BattleFairyActor bfa = BattleManager.Instance.FairyActor;
						// The fairy counts only while it is active in the hierarchy; otherwise the
						// result is zero and identity.
						if (bfa != null && bfa.Chara.gameObject.activeInHierarchy) {
							switch(basePosType)
							{
								case 0: // オブジェクト原点
									Transform t = bfa.Chara.gameObject.transform;
									if(t)
									{
										pos = t.position;
										rot = t.rotation;
									}
									break;
								case 1: // エレメントの位置
									Transform et = bfa.Chara.GetElementIdTransform(ExtensionElementIdDefinition.GetName(elementId));
									if(et)
									{
										pos = et.position;
										rot = et.rotation;
									}
									break;
							}
						}
					}
					break;
				case 7: // プレイシリーズサイコロ(パーティバトルの場合プレイヤーキャラ全員の中間地点)
					// In party mode the anchor is the centre of the bounding box of all actors,
					// not their average. For example, actors at (0,0,0), (2,0,0) and (10,0,4) give
					// min (0,0,0) and max (10,0,4), so the anchor is (5,0,2). An empty list leaves
					// the origin.
					if (Ixrelin.App.Api.IsPartyMode() == true)
					{
						List<BattleActor> list = BattleManager.Instance.GetMultiBattleActorList();
						
						//バトルキャラの位置を参照し、中間地点を算出
						if (1 == list.Count)
						{
							pos = (list[0].chara.transform).position;
						}
						else
						{
							Vector3 vec_Max = Vector3.zero;
							Vector3 vec_Min = Vector3.zero;
							for(int i=0; i< list.Count; i++)
							{
								if (i == 0)
								{
									// Seeding both bounds from the first actor keeps the origin
									// out of the box.
									vec_Min = vec_Max = list[i].chara.transform.position;
								}
								vec_Min = Vector3.Min(vec_Min, list[i].chara.transform.position);
								vec_Max = Vector3.Max(vec_Max, list[i].chara.transform.position);
							}
							
							pos = (vec_Min + vec_Max) * 0.5f;
						}
					}
					else
					{
						BattleActor ba = BattleManager.Instance.GetPlayerActor();
						if(ba != null)
						{
							pos = ba.chara.transform.position;
						}
					}

					if (BattleManager.Instance.ChaosBattle)
					{
						rot = Quaternion.Euler(0.0f, 180.0f, 0.0f);
					}
					break;
			}
		}

		private void UpdateFix(StatSheet2.StatRecord dse)
		{
			// Packs the settings for anchors 0 and 1 into arrays, so the loop below can treat both
			// anchors the same way.
			int[] FbTypes				= new int[2]{ dse.GetCategory(), dse.GetLevel() };
			int[] FoTypes				= new int[2]{ dse.GetElement(), dse.GetRank() };
			int[] FeIds					= new int[2]{ dse.GetGrade(), dse.GetGroup() };
			int[] FpCalcTypes			= new int[2]{ dse.GetSlot(), dse.GetOrder() };
			int[] FrCalcTypes			= new int[2]{ dse.GetStage(), dse.GetFlag() };
			int[] FtTypes				= new int[2]{ dse.GetPriority(), dse.GetShape() };
			float[] FtDurations			= new float[2]{ dse.GetCritDamage(), dse.GetAngle() };
			float[] FtResetTimes		= new float[2]{ dse.GetMana(), dse.GetPitch() };
			Vector3[] FixPositions		= new Vector3[2]{ new Vector3(dse.GetDuration(), dse.GetCooldown(), dse.GetRange()), new Vector3(dse.GetHeight(), dse.GetWidth(), dse.GetLength()) };
			Vector3[] FixTrans			= new Vector3[2]{ new Vector3(dse.GetAccuracy(), dse.GetEvasion(), dse.GetCritRate()), new Vector3(dse.GetInset(), dse.GetOffset(), dse.GetScale()) };

			for(int i = 0; i < 2; ++i)
			{
				// The object is resolved unless both the position and the rotation of this anchor
				// are already latched.
				if(m_fixPosFixFlags[i] == false || m_fixRotFixFlags[i] == false)
				{
					Vector3 objPos;
					Quaternion objRot;
					GetPosRot(out objPos, out objRot, FoTypes[i], FbTypes[i], FeIds[i]);

					// Calc type 1 freezes the first resolved value; any other value follows the
					// object on every frame.
					if(FpCalcTypes[i] == 1)
					{
						if(m_fixPosFixFlags[i] == false)
						{
							m_fixPositionBases[i] = objPos;
							m_fixPosFixFlags[i] = true;
						}
					}
					else
					{
						m_fixPositionBases[i] = objPos;
					}

					if(FrCalcTypes[i] == 1)
					{
						if(m_fixRotFixFlags[i] == false)
						{
							m_fixRotationBases[i] = objRot;
							m_fixRotFixFlags[i] = true;
						}
					}
					else
					{
						m_fixRotationBases[i] = objRot;
					}
				}

				{
					// The offset is rotated into the anchor's frame and blended from FixPositions
					// toward FixTrans. For example, with a reset time of 0.5, a duration of 1 and
					// m_sec at 1.0, t is 0.5. Before the reset time, or with a zero duration, the
					// begin offset is used.
					float duration = FtDurations[i];
					float relTime = m_sec - FtResetTimes[i];
					Vector3 fixTran = FixTrans[i];
					if(0.0f < relTime && 0.0f < duration)
					{
						float t = relTime / duration;
						Vector3 tranBegin = FixPositions[i];
						Vector3 tranEnd = fixTran;

						m_fixPositions[i] = m_fixPositionBases[i] + (m_fixRotationBases[i] * GetTransVector(FtTypes[i], tranBegin, tranEnd, t));
					}
					else
					{
						m_fixPositions[i] = m_fixPositionBases[i] + (m_fixRotationBases[i] * FixPositions[i]);
					}
				}
			}

			// Base type 0 aims straight at anchor 0. Other types blend between the two anchors,
			// and any type above 2 leaves Aim unchanged.
			int fBaseType = dse.GetRarity();
			if(fBaseType == 0)
			{
				this.Aim = m_fixPositions[0];
			}
			else
			{
				float usePointBlend;
				{
					float duration = dse.GetDefense();
					float relTime = m_sec - dse.GetSpeed();
					if(0.0f < relTime && 0.0f < duration)
					{
						float t = relTime / duration;
						float usePointBlendBegin = dse.GetWeight();
						float usePointBlendEnd = dse.GetPower();

						// The blend factor follows its own curve and timing; Vector3.Lerp below
						// clamps it to the range 0 to 1.
						usePointBlend = GetTransValue(dse.GetTier(), usePointBlendBegin, usePointBlendEnd, t);
					}
					else
					{
						usePointBlend = dse.GetWeight();
					}
				}

				switch(fBaseType)
				{
					case 1: // 中間補間
						this.Aim = Vector3.Lerp(m_fixPositions[0], m_fixPositions[1], usePointBlend);
						break;
					case 2: // 視点空間補間
						// On the first frame there is no settled view, so a world-space lerp is
						// used. After that the lerp runs in the viewport space of the current view
						// camera, so the blend is even on screen; viewport depth is interpolated
						// as well. If there is no camera manager or camera, Aim keeps its previous
						// value.
						if(m_sec == 0.0f)
						{
							this.Aim = Vector3.Lerp(m_fixPositions[0], m_fixPositions[1], usePointBlend);
						}
						else
						{
							Ixrelin.Renderer.CameraManager man = Ixrelin.Renderer.CameraManager.GetInstance();
							if(man != null)
							{
								GameObject goViewCamera = man.GetViewCameraGameObject();
								Camera viewCamera = goViewCamera.GetComponent<Camera>();
								if(goViewCamera && viewCamera)
								{
									Vector3[] viewFixPoses = new Vector3[2];
									viewFixPoses[0] = viewCamera.WorldToViewportPoint(m_fixPositions[0]);
									viewFixPoses[1] = viewCamera.WorldToViewportPoint(m_fixPositions[1]);
									
									Vector3 viewInterpolatedFixPos = Vector3.Lerp(viewFixPoses[0], viewFixPoses[1], usePointBlend);
									
									this.Aim = viewCamera.ViewportToWorldPoint(viewInterpolatedFixPos);
								}
							}
						}
						break;
				}
			}
		}

		private void UpdateView(StatSheet2.StatRecord dse)
		{
			Vector3 viewOffsetPos = new Vector3();
			Quaternion viewOffsetRot = new Quaternion();

			// When both the position and the rotation are latched, the anchor is not resolved
			// again.
			if(m_viewPosFixFlag && m_viewRotFixFlag)
			{
				viewOffsetPos = m_viewPosition;
				viewOffsetRot = m_viewRotation;
			}
			else
			{
				GetPosRot(out viewOffsetPos, out viewOffsetRot, dse.GetMode(), dse.GetPhase(), dse.GetLayer());

				// A channel value of 1 latches the position and a bank value of 1 latches the
				// rotation; each latch is independent, so only one may freeze.
				if(dse.GetChannel() == 1)
				{
					if(m_viewPosFixFlag)
					{
						viewOffsetPos = m_viewPosition;
					}
					else
					{
						m_viewPosition = viewOffsetPos;
						m_viewPosFixFlag = true;
					}
				}

				if(dse.GetBank() == 1)
				{
					if(m_viewRotFixFlag)
					{
						viewOffsetRot = m_viewRotation;
					}
					else
					{
						m_viewRotation = viewOffsetRot;
						m_viewRotFixFlag = true;
					}
				}
			}
			
			{
				// This offset is rotated by the anchor's rotation, so it moves with the object it
				// is attached to.
				float duration = dse.GetRelease();
				float relTime = m_sec - dse.GetGain();
				Vector3 addOffsetVecBegin = new Vector3(dse.GetVolume(), dse.GetPan(), dse.GetTempo());
				if(0.0f < relTime && 0.0f < duration)
				{
					float t = relTime / duration;
					Vector3 addOffsetVecEnd = new Vector3(dse.GetAttack(), dse.GetDecay(), dse.GetSustain());

					viewOffsetPos += viewOffsetRot * GetTransVector(dse.GetLoop(), addOffsetVecBegin, addOffsetVecEnd, t);
				}
				else
				{
					viewOffsetPos += viewOffsetRot * addOffsetVecBegin;
				}
			}

			// Three scalars, each with its own start time, duration and curve; the trigger mode
			// below decides how they are combined.
			float addRot_x = 0.0f;
			float addRot_y = 0.0f;
			float addDistance = 0.0f;
			{
				float duration = dse.GetPadding();
				float relTime = m_sec - dse.GetMargin();
				if(0.0f < relTime && 0.0f < duration)
				{
					float t = relTime / duration;
					addRot_y = GetTransValue(dse.GetVisible(), dse.GetMinX(), dse.GetMaxY(), t);
				}
				else
				{
					addRot_y = dse.GetMinX();
				}
			}
			{
				float duration = dse.GetBrightness();
				float relTime = m_sec - dse.GetContrast();
				if(0.0f < relTime && 0.0f < duration)
				{
					float t = relTime / duration;
					addRot_x = GetTransValue(dse.GetIcon(), dse.GetMinY(), dse.GetOpacity(), t);
				}
				else
				{
					addRot_x = dse.GetMinY();
				}
			}
			{
				float duration = dse.GetReward();
				float relTime = m_sec - dse.GetBonus();
				if(0.0f < relTime && 0.0f < duration)
				{
					float t = relTime / duration;
					addDistance = GetTransValue(dse.GetLocked(), dse.GetMaxX(), dse.GetCost(), t);
				}
				else
				{
					addDistance = dse.GetMaxX();
				}
			}

			switch(dse.GetTrigger())
			{
				// The values are added directly along the world axes: addRot_y goes to x, addRot_x
				// to y and addDistance to z.
				case 1: // 静的オフセット
					viewOffsetPos += new Vector3(addRot_y, addRot_x, addDistance);
					break;
				case 2: // 注視点－動的オフセット
					{
						// Orbits around the anchor. The camera is pulled back by addDistance and
						// raised by addRot_x, then turned by pitch addRot_x and yaw addRot_y
						// relative to the anchor's rotation.
						Vector3 viewOffset = new Vector3(0.0f, addRot_x, -addDistance);
						Quaternion viewOffsetQ = viewOffsetRot * Quaternion.Euler(addRot_x, addRot_y, 0);
						viewOffset = viewOffsetQ * viewOffset;
						viewOffsetPos += viewOffset;
					}
					break;
				case 3: // ケース2のy軸のみのバージョン
					{
						// Same as mode 2, but pitch is dropped, so the orbit only turns about y.
						Vector3 viewOffset = new Vector3(0.0f, addRot_x, -addDistance);
						Quaternion viewOffsetQ = viewOffsetRot * Quaternion.Euler(0, addRot_y, 0);
						viewOffset = viewOffsetQ * viewOffset;
						viewOffsetPos += viewOffset;
					}
					break;
				case 4: // パーツ用動的オフセット
					if (BattleManager.Instance.ChaosBattle && !m_chaosSequenceIdFlag)
					{
						// Non-chaos sequences in a chaos battle get extra pull-back from a
						// resident setting, which defaults to 6.
						addDistance += Ixrelin.Field.Api.GetResidentFloat("chaosBattleViewControllPairDistanceOffset", 6.0f);
					}
					{
						// Frames both anchors. The pull-back grows with half their horizontal
						// separation; for example, anchors 8 apart with addDistance 3 give z = -7,
						// along the horizontal line from anchor 0 to anchor 1.
						Vector3 dirChar = m_fixPositions[1] - m_fixPositions[0];
						dirChar.y = 0.0f;
						Vector3 viewOffset = new Vector3(0.0f, 0.0f, -(addDistance + 0.5f * dirChar.magnitude));
						Quaternion viewOffsetQ = Quaternion.LookRotation(dirChar) * Quaternion.Euler(addRot_x, addRot_y, 0);
						viewOffset = viewOffsetQ * viewOffset;
						viewOffsetPos += viewOffset;
					}
					break;
				case 5: // パーツ用動的オフセットの水平バージョン
					if (BattleManager.Instance.ChaosBattle && !m_chaosSequenceIdFlag)
					{
						addDistance += Ixrelin.Field.Api.GetResidentFloat("chaosBattleViewControllPairDistanceOffset", 6.0f);
					}
					{
						Vector3 dirChar = m_fixPositions[1] - m_fixPositions[0];
						dirChar.y = 0.0f;
						// Horizontal variant: only yaw is applied, and addRot_x raises the camera
						// instead of pitching it.
						Vector3 viewOffset = new Vector3(0.0f, addRot_x, -(addDistance + 0.5f * dirChar.magnitude));
						Quaternion viewOffsetQ = Quaternion.LookRotation(dirChar) * Quaternion.Euler(0, addRot_y, 0);
						viewOffset = viewOffsetQ * viewOffset;
						viewOffsetPos += viewOffset;
					}
					break;
			}

			// With any other trigger value, Eye is the anchor plus the rotated offset.
			this.Eye = viewOffsetPos;
		}

		private void UpdateFov(StatSheet2.StatRecord dse)
		{
			// Only type 1 drives Fov; any other value leaves the current Fov untouched.
			byte fovCalcType = dse.GetUnlocked();
			switch(fovCalcType)
			{
				case 1:
					{
						float duration = dse.GetInterval();
						float relTime = m_sec - dse.GetLifetime();
						if(0.0f < relTime && 0.0f < duration)
						{
							float t = relTime / duration;
							float fovBegin = dse.GetDelay();
							float fovEnd = dse.GetTimeout();

							this.Fov = GetTransValue(dse.GetRepeat(), fovBegin, fovEnd, t);
						}
						else
						{
							this.Fov = dse.GetDelay();
						}
					}
					break;
			}
		}

		private void UpdateRoll(StatSheet2.StatRecord dse)
		{
			// Only type 1 drives Roll; any other value leaves the current Roll untouched.
			byte rollCalcType = dse.GetEnabled();
			switch(rollCalcType)
			{
				case 1:
					{
						float duration = dse.GetMultiplier();
						float relTime = m_sec - dse.GetModifier();
						if(0.0f < relTime && 0.0f < duration)
						{
							float t = relTime / duration;
							float rollBegin = dse.GetThreshold();
							float rollEnd = dse.GetFactor();
							
							this.Roll = GetTransValue(dse.GetCount(), rollBegin, rollEnd, t);
						}
						else
						{
							Roll = dse.GetThreshold();
						}
					}
					break;
			}
		}

		/// <summary>
		/// Curve type 0, or a negative t, holds the begin value, and a t above 1 gives the end
		/// value. Types 1 to 3 choose a curve, and any other type falls back to linear. For
		/// example, a begin of 30, an end of 60 and a curve value of 0.25 give 37.5.
		/// </summary>
		private float	GetTransValue(int curveType, float valueBegin, float valueEnd, float t)
		{
			float res;
			
			if(t < 0.0f || curveType == 0)
			{
				res = valueBegin;
			}
			else if(1.0f < t)
			{
				res = valueEnd;
			}
			else
			{
				Ixrelin.Field.Api.CurveType[] ctypes = new Ixrelin.Field.Api.CurveType[]
				{
					Ixrelin.Field.Api.CurveType.Linear,
					Ixrelin.Field.Api.CurveType.Linear,
					Ixrelin.Field.Api.CurveType.FastInSlowOut,
					Ixrelin.Field.Api.CurveType.SlowInFastOut,
				};
				Ixrelin.Field.Api.CurveType ct = Ixrelin.Field.Api.CurveType.Linear;
				if(0 <= curveType && curveType < ctypes.Length)
				{
					ct = ctypes[curveType];
				}

				float changeRate = Ixrelin.Field.Api.GetCurveValue(ct, t, 0.0f, 0.0f);
				res = (valueEnd - valueBegin) * changeRate + valueBegin;
			}
			
			return res;
		}

		/// <summary>
		/// Vector form of GetTransValue, with the same rules for curve type, range and fallback,
		/// applied to all three components at once.
		/// </summary>
		private Vector3 GetTransVector(int curveType, Vector3 vecBegin, Vector3 vecEnd, float t)
		{
			Vector3 res;
			
			if(t < 0.0f || curveType == 0)
			{
				res = vecBegin;
			}
			else if(1.0f < t)
			{
				res = vecEnd;
			}
			else
			{
				Ixrelin.Field.Api.CurveType[] ctypes = new Ixrelin.Field.Api.CurveType[]
				{
					Ixrelin.Field.Api.CurveType.Linear,
					Ixrelin.Field.Api.CurveType.Linear,
					Ixrelin.Field.Api.CurveType.FastInSlowOut,
					Ixrelin.Field.Api.CurveType.SlowInFastOut,
				};
				Ixrelin.Field.Api.CurveType ct = Ixrelin.Field.Api.CurveType.Linear;
				if(0 <= curveType && curveType < ctypes.Length)
				{
					ct = ctypes[curveType];
				}
				
				float changeRate = Ixrelin.Field.Api.GetCurveValue(ct, t, 0.0f, 0.0f);
				res = (vecEnd - vecBegin) * changeRate + vecBegin;
			}
			
			return res;
		}
	}
}
