/*
 * Picks and plays a scripted camera path for a field situation. The constructor collects the sheet
 * records whose level equals the situation, gives each a weight and draws one at random. Update
 * then walks that record's keys, up to eight of them: it holds each key for its time and then
 * blends into the next one. A key names a camera point record, and its offsets are applied along
 * the character's axes from an anchor transform, so the path follows the character on every frame.
 * Callers read LookAt, Eye, Fov and Roll after each Update and stop once End is true.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Ixrelin.Common;
using Ixrelin.DataSheet;
using Ixrelin.Zone;
using Ixrelin.App;
using Ixrelin.Debug.DebugMenu;
using Renderer = Ixrelin.Renderer;
using Gui = Ixrelin.Gui.Api;
using Fld = Ixrelin.Field.Api;



namespace Ixrelin.Field
{
	public partial class CameraSequence
	{
		/// <summary>
		/// Each value is compared with the level column of the sequence records, so the numbers
		/// must not shift. From Idle_Eco (0x30) the values are implicit: Reward_Eco is 0x31,
		/// OuterPlayerMy_Eco is 0x32 and BattleResultGeneral00 is 0x33. Inserting a member anywhere
		/// before the end renumbers every later one.
		/// </summary>
		public enum SituationType
		{
			None = 0x00,
			EncountNormal = 0x01,
			MoveStart = 0x02,
			BattleEnd = 0x03,
			Idle = 0x04,
			IdleStart = 0x05,
			BattleResult = 0x06,
			________EncountWeak = 0x07,
			___________EncountCaution = 0x08,
			FootHoldArrive = 0x09,
			FootHoldDeparture = 0x0a,
			Reward = 0x0b,
			EncountContinue = 0x0c,
			EncountBoss = 0x0d,
			BattleEndChangeMapset = 0x0e,
			OuterPlayer0 = 0x0f,
			OuterPlayer1 = 0x10,
			OuterPlayer0Bustup = 0x11,
			OuterPlayer1Bustup = 0x12,
			OuterPlayer0BustupSkip = 0x13,
			OuterPlayer1BustupSkip = 0x14,
			OuterPlayerMy = 0x15,
			EncountNormalMany = 0x16,
			____________EncountCautionMany = 0x17,
			EncountContinueMany = 0x18,
			EncountBossMany = 0x19,
			OpenTresure = 0x1a,
			HiddenBoss = 0x1b,
			HitBoss = 0x1c,
			Telepo = 0x1d,
			TelepoStart = 0x1e,
			TelepoLoop = 0x1f,
			General00 = 0x20,
			General01 = 0x21,
			General02 = 0x22,
			General03 = 0x23,
			General04 = 0x24,
			General05 = 0x25,
			General06 = 0x26,
			General07 = 0x27,
			General08 = 0x28,
			General09 = 0x29,
			General10 = 0x2a,
			General11 = 0x2b,
			General12 = 0x2c,
			General13 = 0x2d,
			General14 = 0x2e,
			General15 = 0x2f,
			Idle_Eco = 0x30,
			Reward_Eco,
			OuterPlayerMy_Eco,
			BattleResultGeneral00,
			BattleResultGeneral01,
			BattleResultGeneral02,
			BattleResultGeneral03,
			BattleResultGeneral04,
			BattleResultGeneral05,
			BattleResultGeneral06,
			BattleResultGeneral07,
			BattleResultGeneral08,
			BattleResultGeneral09,
			BattleResultGeneral10,
			BattleResultGeneral11,
			BattleResultGeneral12,
			BattleResultGeneral13,
			BattleResultGeneral14,
			BattleResultGeneral15,
			BattleResultGeneral16,
			BattleResultGeneral17,
			BattleResultGeneral18,
			BattleResultGeneral19,
			BattleResultGeneral20,
			BattleResultGeneral21,
			BattleResultGeneral22,
			BattleResultGeneral23,
			BattleResultGeneral24,
			BattleResultGeneral25,
			BattleResultGeneral26,
			BattleResultGeneral27,
			BattleResultGeneral28,
			BattleResultGeneral29,
			BattleResultGeneral30,
			BattleResultGeneral31,
			EncountNormalOne,
			EncountContinueOne,
			EncountBossOne,
			Dezion,
			CoopEncountBoss1,
			CoopEncountBoss2,
			CoopEncountBoss3,
			Move,
			FinishAreaFreeTalk
		}

		/// <summary>
		/// One candidate sequence in the weighted draw, holding its record id, its weight and the
		/// direction of its first key.
		/// </summary>
		private class Frequency
		{
			public string id;
			public int frequency;
			/// <summary>
			/// Unit direction from the eye to the look-at of the candidate's first key.
			/// </summary>
			public Vector3 dir = Vector3.forward;
		}

		private SituationType _situationType;
		/// <summary>
		/// Index of the key being held in Play, or of the target key while blending from the key
		/// before it.
		/// </summary>
		private int _sequenceIndex;
		/// <summary>
		/// In Play this holds time spent on the current key, and in Blend time spent in the
		/// transition. The excess is carried over when the state switches.
		/// </summary>
		private PreciseTime _timer;
		private PlayType _playType;
		private Vector3 _lookAt;
		private Vector3 _eye;
		private float _fov;
		private float _roll;
		/// <summary>
		/// Once set, Update returns at once and the last pose stays in LookAt, Eye, Fov and Roll.
		/// </summary>
		private bool _end;
		private Vector3 _currentLookAt;
		private Vector3 _currentEye;
		private float _currentFov;
		private Vector3 _captureEye;
		private Vector3 _captureLookat;
		private string _currentSequence = string.Empty;
		private int _currentIndex = -1;
		private int _captureSequenceIndex = -1;

		/// <summary>
		/// Chooses the sequence once, at construction. If there are no candidate records, it
		/// freezes the live camera pose and marks the sequence ended.
		/// </summary>
		public CameraSequence(SituationType type, Character chara, FieldActorFsm playerFsm)
		{
			var a = false;

			var camera = Renderer.CameraManager.GetInstance().GetViewCameraGameObject().GetComponent<Camera>();
			var viewForward = camera.transform.forward;

			_situationType = type;
			// With the ecology pack, three situations are swapped for their _Eco variants before
			// the lookup, so only records at the eco level take part in the draw.
			if (Db.Api.IsEcology())
			{
				/*エコロジーパックのシチュエーションを登録し直す */
				if (_situationType == SituationType.Idle)
				{
					_situationType = SituationType.Idle_Eco;
				}
				else if (_situationType == SituationType.Reward)
				{
					_situationType = SituationType.Reward_Eco;
				}
				else if (_situationType == SituationType.OuterPlayerMy)
				{
					_situationType = SituationType.OuterPlayerMy_Eco;
				}
			}
			List<Frequency> tmpList = new List<Frequency>();
			foreach (var e in RecordSheet12.GetRecords())
			{
				if (e.GetLevel() == (int)_situationType)
				{
					if (Db.Api.IsEcology() && _situationType == SituationType.OuterPlayerMy)
					{
						//エコロジーパックの場合は情勢判断め(part2)はスキップする。
						if (e.GetId() == "outerplayer_loop_1")
						{
							continue;
						}
					}
					var frequency = new Frequency();
					frequency.id = e.GetId();
					// The rank column is the base weight, and a weight of 0 means the record is
					// never drawn.
					frequency.frequency = e.GetRank();

					if (e.GetCost() != 0)
					{
						// A record with a non-zero cost keeps its weight only when all three hold:
						// play is not coop, the fairy-friend story flag is set, and the situation
						// is not BattleResult unless the last-battle action camera is active.
						if ((Fld.IsCoop()) || (Db.Api.IsStoryFlagFairyFriend() == false)||
							(
								(_situationType == SituationType.BattleResult)
								&&
								(Zone.Api.IsLastBattleCurrentActionCamera() == false)
							))
						{
							frequency.frequency = 0;
						}
					}

					// These defaults stay in place when the character or its anchor transform is
					// missing.
					Vector3 lookat = Vector3.zero;
					Vector3 eye = Vector3.one;
					float fov = 53.0f;
					float roll = 0.0f;
					if (chara != null)
					{
						var baseTransform = _GetBaseTransform(chara, playerFsm, e);
						if (baseTransform != null)
						{
							// Prefilling with the live camera means a first key named "current"
							// yields the present pose.
							_GetCurrentCameraParameter(out lookat,
							 out eye, out fov, out roll, baseTransform.position);

							GetCameraParameter(e, 0, baseTransform,
							 chara.gameObject.transform, ref lookat, ref eye, ref fov, ref roll);
						}
						frequency.dir = lookat - eye;
						frequency.dir.Normalize();
					}
					else
					{
						a = false;
					}
					tmpList.Add(frequency);
				}
			}
			bool processed = false;
			if (tmpList.Count > 0)
			{
				if (a)
				{
					var dotMin = FieldManager.Instance.cameraSequencePrevParameter.dotMin;
					dotMin = dotMin * 0.5f + 0.5f;
					var dotMax = FieldManager.Instance.cameraSequencePrevParameter.dotMax;
					dotMax = dotMax * 0.5f + 0.5f;
					float param = 1.0f / (dotMax - dotMin);
					foreach (var e in tmpList)
					{
						float dot = Vector3.Dot(e.dir, viewForward);
						float dot2 = dot * 0.5f + 0.5f;
						dot2 = (dot2 - dotMin) * param;
						if (dot2 > 1.0f || dot2 < 0.0f)
						{
							e.frequency = 0;
						}
						else
						{
							e.frequency += (int)((dot2) * 100.0f);
						}
					}
				}
				// The total of all weights. A uniform value below it selects each candidate with
				// probability weight divided by total.
				uint total = 0;
				foreach (var e in tmpList)
				{
					total += (uint)e.frequency;
				}
				// Example with weights 3, 1, 0 and 6 (total 10) and rand = 5. 5 is not below 3, so
				// rand becomes 2. 2 is not below 1, so rand becomes 1. 1 is not below 0. 1 is
				// below 6, so the fourth record is chosen.
				var rand = Common.Random.GetInstance().GetUnsignedInteger() % total;
				foreach (var e in tmpList)
				{
					var elemCameraSequence7 = RecordSheet12.Find(e.id);

					if (rand < e.frequency)
					{
						_currentSequence = e.id;
						// The chosen record was filtered by level, so this stores the current
						// situation, after any eco remap, for the next sequence to read.
						FieldManager.Instance.cameraSequencePrevParameter.situationType = (SituationType)elemCameraSequence7.GetLevel();
						processed = true;
						break;
					}
					rand -= (uint)e.frequency;
				}
				// Playback starts by holding key 0.
				_sequenceIndex = 0;
				_playType = PlayType.Play;
				// When the first key is a real camera point and no action camera has begun yet,
				// the field dynamic shadow is set up at its default far length.
				var name = _GetCameraParameterName(RecordSheet12.Find(_currentSequence), 0);
				if (name != "current")
				{
					var info = Zone.Api.GetCurrentActionCamera();
					if (info == null)
					{
						// まだ一度たりともbegin()が呼ばれていない。
						Fld.SetupDynamicShadow(Fld.FieldDynamicShadowLayer.Field, true,
							FieldDynamicShadowContainer.GetFieldDefaultDynamicShadowFarLength());
					}
				}
			}
			if (processed == false)
			{
				// もしもカメラデータがない場合は、これまでのカメラを継続する。
				var matrix = Matrix4x4.TRS(Vector3.zero, FieldManager.Instance.fieldCameraController.fieldCamera.rotation, Vector3.one);
				// The look-at is placed one unit ahead along the camera's forward axis. Roll keeps
				// its default of 0.
				_eye = camera.transform.position;
				_fov = camera.fieldOfView;
				_lookAt = _eye + new Vector3(camera.transform.forward.x,
				  camera.transform.forward.y, camera.transform.forward.z);
				_end = true;
			}
			// Debug history keeps the newest entry first and holds at most 32, so the oldest is
			// dropped.
			var str = _situationType.ToString() + "/" + _currentSequence;
			if (Ixrelin.Debug.DebugMenu.CameraSequence._i != null)
			{
				Ixrelin.Debug.DebugMenu.CameraSequence._i.sequenceHistory.AddFirst(str);
				if (Ixrelin.Debug.DebugMenu.CameraSequence._i.sequenceHistory.Count > 32)
				{
					Ixrelin.Debug.DebugMenu.CameraSequence._i.sequenceHistory.RemoveLast();
				}
			}
		}
		/// <summary>
		/// Scratch buffers shared by every instance. Each call overwrites their contents, so values
		/// must be read before the next call.
		/// </summary>
		static float[][] s_floatArray_2_8 = new float[][] { new float[8], new float[8] };
		/// <summary>
		/// Slot 0 receives the four blended channels. Slots 1 to 4 hold the previous values,
		/// previous tangents, next values and next tangents used in the Hermite blend.
		/// </summary>
		static Vector3[][] s_vectorArray_5_4 = new Vector3[][] {
													new Vector3[4], new Vector3[4], new Vector3[4], new Vector3[4], new Vector3[4]
												};
		/// <summary>
		/// Per-key buffers used by Update while blending: look-at and eye (slots 0 and 1), their
		/// differences (2 and 3) and their tangents (4 and 5). Only the first eight entries are
		/// used.
		/// </summary>
		static Vector3[][] s_vectorArray = new Vector3[][] {
											new Vector3[16], new Vector3[16], new Vector3[16], new Vector3[16], new Vector3[16], new Vector3[16]
										};
		/// <summary>
		/// Fov and roll counterparts of s_vectorArray, with the same slot layout.
		/// </summary>
		static float[][] s_floatArray = new float[][] {
											new float[16], new float[16], new float[16], new float[16], new float[16], new float[16]
										};
		/// <summary>
		/// Per-key tangent scales. Update writes only indices 0 to 6, so key 7 always has a scale
		/// of 0.
		/// </summary>
		static float[] s_getTangentScale = new float[8];

		public SituationType GetSituationType()
		{
			return _situationType;
		}

		public string CurrentSequence
		{
			get
			{
				return _currentSequence;
			}
		}

		public Vector3 LookAt
		{
			get
			{
				return _lookAt;
			}
		}

		public Vector3 Eye
		{
			get
			{
				return _eye;
			}
		}

		public float Fov
		{
			get
			{
				return _fov;
			}
		}

		public float Roll
		{
			get
			{
				return _roll;
			}
		}

		public bool End
		{
			get
			{
				return _end;
			}
		}

		/// <summary>
		/// The _Eco variant counts too, because the constructor may have replaced Idle with it.
		/// </summary>
		public bool IsIdle()
		{
			return _situationType == SituationType.Idle || _situationType == SituationType.IdleStart
				|| _situationType == SituationType.Idle_Eco;
		}

		/// <summary>
		/// Returns the base position plus scale.x along root.right, scale.y along root.up and
		/// scale.z along root.forward. With no baseTransform, the world origin and world axes are
		/// used and root is not read. Example: base (2,0,0), identity root and scale (0,1.5,-3)
		/// give (2,1.5,-3).
		/// </summary>
		static public Vector3 CalcOffset(Transform baseTransform, Transform root, Vector3 scale)
		{
			Vector3 pos = Vector3.zero;
			Vector3 dir;
			Vector3 vX = Vector3.right;
			Vector3 vY = Vector3.up;
			Vector3 vZ = Vector3.forward;
			if (baseTransform != null)
			{
				pos = baseTransform.position;
				vX = root.right;
				vZ = root.forward;
				vY = root.up;
			}
			dir = vX;
			dir.Scale(new Vector3(scale.x, scale.x, scale.x));
			pos += dir;
			dir = vY;
			dir.Scale(new Vector3(scale.y, scale.y, scale.y));
			pos += dir;
			dir = vZ;
			dir.Scale(new Vector3(scale.z, scale.z, scale.z));
			pos += dir;
			return pos;
		}

		/// <summary>
		/// Sums each key's hold time and blend time, in key order, up to the first key that has no
		/// camera point. Keys named "current" still count. Example: keys 0 to 2 valid and key 3
		/// empty gives time0+blend0+time1+blend1+time2+blend2. At most eight keys can be counted,
		/// because index 8 has no name.
		/// </summary>
		public PreciseTime GetTotalTime()
		{
			if (FieldManager.Instance.fieldCameraController.fieldCamera == null)
			{
				return new PreciseTime(0);
			}


			var elemCameraSequence7 = RecordSheet12.Find(_currentSequence);

			var roll_0 =Vector3.one;
			var roll_1 = Vector3.one;
			float roll_2 = 0;
			float roll_3 = 0;

			var totalTime = new PreciseTime(0);

			// These columns match GetTime index for index.
			var roll_4 = s_floatArray_2_8[0];
			roll_4[0] = elemCameraSequence7.GetSpeed();
			roll_4[1] = elemCameraSequence7.GetWeight();
			roll_4[2] = elemCameraSequence7.GetDelay();
			roll_4[3] = elemCameraSequence7.GetDuration();
			roll_4[4] = elemCameraSequence7.GetDamage();
			roll_4[5] = elemCameraSequence7.GetAngle();
			roll_4[6] = elemCameraSequence7.GetHeight();
			roll_4[7] = elemCameraSequence7.GetOffsetX();
			// These columns match GetBlendTime. Index 7 has no blend column, so it adds 0.
			var roll_5 = s_floatArray_2_8[1];
			roll_5[0] = elemCameraSequence7.GetRange();
			roll_5[1] = elemCameraSequence7.GetRadius();
			roll_5[2] = elemCameraSequence7.GetScale();
			roll_5[3] = elemCameraSequence7.GetPower();
			roll_5[4] = elemCameraSequence7.GetChance();
			roll_5[5] = elemCameraSequence7.GetMass();
			roll_5[6] = elemCameraSequence7.GetWidth();
			roll_5[7] = 0.0f;
			for (int i = 0; GetCameraParameter(elemCameraSequence7, i, null, null,
				  ref roll_0, ref roll_1, ref roll_2, ref roll_3) == false; ++i)
			{
				totalTime += new PreciseTime(roll_4[i]);
				totalTime += new PreciseTime(roll_5[i]);
			}
			return totalTime;
		}

		static Vector3 _GetLookatPosition(CameraObject camera, Vector3 planePosition, Vector3 rayOrigin)
		{
			var matrix = Matrix4x4.TRS(Vector3.zero, camera.rotation, Vector3.one);
			Plane plane = new Plane(matrix.GetColumn(2), planePosition);
			Ray ray = new Ray(rayOrigin, matrix.GetColumn(2));
			float distance;

			plane.Raycast(ray, out distance);
			return ray.GetPoint(distance);
		}

		/// <summary>
		/// Maps a key index to one of eight name columns. Any other index returns an empty name,
		/// which ends the sequence, so a sequence has at most eight keys.
		/// </summary>
		string _GetCameraParameterName(Ixrelin.DataSheet.RecordSheet12.SheetRecord elemSequence, int index)
		{
			switch (index)
			{
				case 0:
					return elemSequence.GetSoundName();
				case 1:
					return elemSequence.GetTag();
				case 2:
					return elemSequence.GetModel();
				case 3:
					return elemSequence.GetEffect();
				case 4:
					return elemSequence.GetText();
				case 5:
					return elemSequence.GetIcon();
				case 6:
					return elemSequence.GetPrefab();
				case 7:
					return elemSequence.GetHint();
			}
			return string.Empty;
		}

		/// <summary>
		/// Reads key index of the sequence. True means there is no such key (empty name or no camera
		/// point record): the sequence ends there. "current" keeps the values passed in. Otherwise
		/// the camera point record (StatSheet5, as the talk camera reads it) gives the look-at and
		/// eye offsets along the root axes from baseTransform, the fov and the roll.
		/// </summary>
		bool GetCameraParameter(Ixrelin.DataSheet.RecordSheet12.SheetRecord elemSequence, int index, Transform baseTransform, Transform root,
		 ref Vector3 lookat, ref Vector3 eye, ref float fov, ref float roll)
		{
			var name = _GetCameraParameterName(elemSequence, index);
			if (string.IsNullOrEmpty(name))
			{
				return true;
			}
			if (name == "current")
			{
				// The ref values are left as they were, which is why callers prefill them from
				// _GetCurrentCameraParameter.
				return false;
			}
			var point = StatSheet5.Find(name);
			if (point == null)
			{
				return true;
			}
			lookat = CalcOffset(baseTransform, root, new Vector3(point.GetHp(), point.GetAttack(), point.GetDefense()));
			eye = CalcOffset(baseTransform, root, new Vector3(point.GetSpeed(), point.GetCritRate(), point.GetCritDamage()));
			fov = point.GetEvasion();
			roll = point.GetAccuracy();
			return false;
		}

		/// <summary>
		/// The look-at is one unit ahead of the active camera along its rotation. cameraPosition is
		/// not read.
		/// </summary>
		private void _GetCurrentCameraParameter(out Vector3 lookat, out Vector3 eye, out float fov, out float roll, Vector3 cameraPosition)
		{
			var camera = Ixrelin.App.Api.GetActiveCamera();
			eye = camera.position;
			fov = camera.fieldOfView;
			lookat = camera.rotation * Vector3.forward + eye;
			roll = camera.roll;
		}

		/// <summary>
		/// Writes a pose between the previous and next keys for blendRatio, which runs from 0 at
		/// the previous key to 1 at the next. Only the Hermite type reads the tangent arguments.
		/// </summary>
		public static void BlendCamera(ref Vector3 lookat, ref Vector3 eye, ref float fov, ref float roll,
		 Vector3 lookatPrev, Vector3 eyePrev, float fovPrev, float rollPrev,
		 Vector3 lookatNext, Vector3 eyeNext, float fovNext, float rollNext, float blendRatio, BlendType type,
		 Vector3 lookatPrevTangent, Vector3 eyePrevTangent, float fovPrevTangent, float rollPrevTangent,
		 Vector3 lookatNextTangent, Vector3 eyeNextTangent, float fovNextTangent, float rollNextTangent)
		{
			var cameras = s_vectorArray_5_4[0];

			if (type == BlendType.Hermite)
			{
				var prevs = s_vectorArray_5_4[1];
				var prevTangents = s_vectorArray_5_4[2];
				var nexts = s_vectorArray_5_4[3];
				var nextTangents = s_vectorArray_5_4[4];
				prevs[0] = lookatPrev;
				prevs[1] = eyePrev;
				// Fov and roll ride in the y component, so one Hermite routine can interpolate all
				// four channels in the same loop.
				prevs[2] = new Vector3(0, fovPrev, 0);
				prevs[3] = new Vector3(0, rollPrev, 0);
				prevTangents[0] = lookatPrevTangent;
				prevTangents[1] = eyePrevTangent;
				prevTangents[2] = new Vector3(0, fovPrevTangent, 0);
				prevTangents[3] = new Vector3(0, rollPrevTangent, 0);
				nexts[0] = lookatNext;
				nexts[1] = eyeNext;
				nexts[2] = new Vector3(0, fovNext, 0);
				nexts[3] = new Vector3(0, rollNext, 0);
				nextTangents[0] = lookatNextTangent;
				nextTangents[1] = eyeNextTangent;
				nextTangents[2] = new Vector3(0, fovNextTangent, 0);
				nextTangents[3] = new Vector3(0, rollNextTangent, 0);
				for (int i = 0; i < 4; ++i)
				{
					Gui.Util.GetHermitePos(out cameras[i], prevs[i], prevTangents[i], nexts[i], nextTangents[i], blendRatio);
				}
				lookat = cameras[0];
				eye = cameras[1];
				fov = cameras[2].y;
				roll = cameras[3].y;
			}
			else
			{
				// A type with no case here leaves the ratio unchanged, which acts as a plain
				// linear blend.
				var totalBlendTime = blendRatio;
				var totalBlendTimeFov = blendRatio;
				switch (type)
				{
					case BlendType.Linear:
						totalBlendTime = Fld.GetCurveValue(Fld.CurveType.Linear, blendRatio);
						totalBlendTimeFov = totalBlendTime;
						break;
					case BlendType.Curve:
						totalBlendTime = Fld.GetCurveValue(Fld.CurveType.Curve, blendRatio);
						totalBlendTimeFov = totalBlendTime;
						break;
					case BlendType.LinearLengthFovCurve:
						totalBlendTime = Fld.GetCurveValue(Fld.CurveType.Linear, blendRatio);
						// Only this type gives fov, roll and distance a different curve from the
						// position and direction.
						totalBlendTimeFov = Fld.GetCurveValue(Fld.CurveType.Curve, blendRatio);
						break;
					case BlendType.EaseIn:
						totalBlendTime = Fld.GetCurveValue(Fld.CurveType.SlowInFastOut, blendRatio);
						totalBlendTimeFov = totalBlendTime;
						break;
					case BlendType.EaseOut:
						totalBlendTime = Fld.GetCurveValue(Fld.CurveType.FastInSlowOut, blendRatio);
						totalBlendTimeFov = totalBlendTime;
						break;
				}
				// Direction and distance are blended apart: the look-at moves along a straight
				// line, while the eye keeps an arc around it.
				var quaternionPrev = Quaternion.LookRotation(lookatPrev - eyePrev);
				var lengthPrev = lookatPrev - eyePrev;
				var lengthPrev2 = Vector3.Magnitude(lengthPrev);
				var quaternionNext = Quaternion.LookRotation(lookatNext - eyeNext);
				var lengthNext = lookatNext - eyeNext;
				var lengthNext2 = Vector3.Magnitude(lengthNext);

				fov = fovPrev * (1.0f - totalBlendTimeFov) + totalBlendTimeFov * (fovNext);
				roll = rollPrev * (1.0f - totalBlendTimeFov) + totalBlendTimeFov * (rollNext);
				// Example: a previous distance of 4 and a next distance of 8 at an eased ratio of
				// 0.5 give 6.
				var length = lengthPrev2 * (1.0f - totalBlendTimeFov) + totalBlendTimeFov * lengthNext2;

				lookat = Vector3.Lerp(lookatPrev, lookatNext, totalBlendTime);
				var quaternion = Quaternion.Slerp(quaternionPrev, quaternionNext, totalBlendTime);
				var matrix = Matrix4x4.TRS(Vector3.zero, quaternion, Vector3.one);
				Vector3 v2 = matrix.GetColumn(2);
				v2.Scale(new Vector3(length, length, length));
				// The eye sits behind the blended look-at, along the slerped forward axis, at the
				// blended distance.
				eye = lookat - v2;
			}
		}

		/// <summary>
		/// Finds the anchor element named by the record. While the player is in WalkStart a fixed
		/// element id is used instead. A null result makes Update skip the frame.
		/// </summary>
		static Transform _GetBaseTransform(Character chara, FieldActorFsm playerFsm, Ixrelin.DataSheet.RecordSheet12.SheetRecord elemCameraSequence)
		{
			var id = elemCameraSequence.GetIconPath();
			if (playerFsm != null)
			{
				if (playerFsm.state == FieldActorFsm.State.WalkStart)
				{
					id = "camera_region02";
				}
			}
			return chara.GetElementIdTransform(id);
		}

		/// <summary>
		/// How long key index is held before the sequence moves on. Any index other than 0 to 7
		/// gives 0.
		/// </summary>
		float GetTime(Ixrelin.DataSheet.RecordSheet12.SheetRecord elemCameraSequence, int index)
		{
			switch (index)
			{
				case 0:
					return elemCameraSequence.GetSpeed();
				case 1:
					return elemCameraSequence.GetWeight();
				case 2:
					return elemCameraSequence.GetDelay();
				case 3:
					return elemCameraSequence.GetDuration();
				case 4:
					return elemCameraSequence.GetDamage();
				case 5:
					return elemCameraSequence.GetAngle();
				case 6:
					return elemCameraSequence.GetHeight();
				case 7:
					return elemCameraSequence.GetOffsetX();
			}
			return 0;
		}

		/// <summary>
		/// Length of the transition from key index to key index+1. Index 7 and beyond give 0, so
		/// the state stays in Play.
		/// </summary>
		float GetBlendTime(Ixrelin.DataSheet.RecordSheet12.SheetRecord elemCameraSequence, int index)
		{
			switch (index)
			{
				case 0:
					return elemCameraSequence.GetRange();
				case 1:
					return elemCameraSequence.GetRadius();
				case 2:
					return elemCameraSequence.GetScale();
				case 3:
					return elemCameraSequence.GetPower();
				case 4:
					return elemCameraSequence.GetChance();
				case 5:
					return elemCameraSequence.GetMass();
				case 6:
					return elemCameraSequence.GetWidth();
			}
			return 0;
		}

		/// <summary>
		/// Easing used for the transition out of key index. It is cast from sheet integers, so the
		/// BlendType order must match the sheet values. Indices beyond 6 give Linear.
		/// </summary>
		BlendType GetBlendType(Ixrelin.DataSheet.RecordSheet12.SheetRecord elemCameraSequence, int index)
		{
			switch (index)
			{
				case 0:
					return (BlendType)elemCameraSequence.GetCount();
				case 1:
					return (BlendType)elemCameraSequence.GetSlot();
				case 2:
					return (BlendType)elemCameraSequence.GetGroup();
				case 3:
					return (BlendType)elemCameraSequence.GetPrice();
				case 4:
					return (BlendType)elemCameraSequence.GetPriority();
				case 5:
					return (BlendType)elemCameraSequence.GetQuality();
				case 6:
					return (BlendType)elemCameraSequence.GetMaxCount();
			}
			return BlendType.Linear;
		}

		/// <summary>
		/// Advances one frame. Keys are re-evaluated from the anchor on every call, so the camera
		/// follows the character while it moves.
		/// </summary>
		public void Update(PreciseTime delta, Character chara, FieldActorFsm playerFsm)
		{
			if (_end)
			{
				return;
			}
			var elemCameraSequence7 = RecordSheet12.Find(_currentSequence);
			var baseTransform = _GetBaseTransform(chara, playerFsm, elemCameraSequence7);
			if (baseTransform != null)
			{
				switch (_playType)
				{
					case PlayType.Play:
						_GetCurrentCameraParameter(out _lookAt, out _eye, out _fov, out _roll, baseTransform.position);
						// A true result means the key has no camera point, and the sequence ends
						// holding the pose from the previous frame.
						if (GetCameraParameter(elemCameraSequence7, _sequenceIndex, baseTransform,
						  chara.gameObject.transform, ref _lookAt, ref _eye, ref _fov, ref _roll) == false)
						{
							var time = new PreciseTime(GetTime(elemCameraSequence7, _sequenceIndex));
							_timer += delta;
							if (_timer.Get() > time.Get())
							{
								// Subtracting rather than zeroing carries the overshoot into the
								// next state. Example: a hold of 1.0 s reached at 1.03 s starts
								// the blend at 0.03 s.
								_timer -= time;
								_sequenceIndex += 1;
								var blendTime = GetBlendTime(elemCameraSequence7, _sequenceIndex - 1);
								// A blend time under 1 ms skips blending, and the next frame holds
								// the new key straight away.
								if (blendTime < 0.001f)
								{
									_playType = PlayType.Play;
								}
								else
								{
									_playType = PlayType.Blend;
								}
							}
						}
						else
						{
							_end = true;
						}
						break;

					case PlayType.Blend:
						var blendTime2 = GetBlendTime(elemCameraSequence7, _sequenceIndex - 1);
						var blendTime3 = new PreciseTime(blendTime2);
						// The ratio is taken from the timer before this frame's delta is added.
						// Each frame therefore shows the pose for the time reached at the end of
						// the previous frame.
						float totalBlendTime = _timer.GetSecond() / blendTime2;

						int length = 0;
						Vector3[] cameras_0 = s_vectorArray[0];
						Vector3[] cameras_1 = s_vectorArray[1];
						float[] cameras_2 = s_floatArray[0];
						float[] cameras_3 = s_floatArray[1];
						// Evaluates every key up to the first one with no camera point, and length
						// ends up as the count of valid keys, at most 8.
						for (int i = 0; i < 8; ++i)
						{

							_GetCurrentCameraParameter(out cameras_0[i], out cameras_1[i], out cameras_2[i], out cameras_3[i], baseTransform.position);
							if (GetCameraParameter(elemCameraSequence7, i, baseTransform,
							  chara.gameObject.transform, ref cameras_0[i], ref cameras_1[i], ref cameras_2[i], ref cameras_3[i]))
							{
								break;
							}
							length = i + 1;
						}
						// シミュレータでここに来るケースがあったので率直に再生処理を抜けてもらった方がいいだろう。
						if (length <= _sequenceIndex)
						{
							// The target key is missing, so the camera snaps to the last valid key
							// and stops. This needs at least one valid key.
							_lookAt = cameras_0[length - 1];
							_eye = cameras_1[length - 1];
							_fov = cameras_2[length - 1];
							_roll = cameras_3[length - 1];
							_end = true;
							break;
						}
						var cameraDiffs_0 = s_vectorArray[2];
						var cameraDiffs_1 = s_vectorArray[3];
						var cameraDiffs_2 = s_floatArray[2];
						var cameraDiffs_3 = s_floatArray[3];

						// diff[i] is key[i+1] minus key[i]. The last entry copies the one before
						// it, which is valid because the blend target index is at least 1 and
						// below length, so length is at least 2.
						for (int i = 0; i < length - 1; ++i)
						{
							cameraDiffs_0[i] = cameras_0[i + 1] - cameras_0[i];
							cameraDiffs_1[i] = cameras_1[i + 1] - cameras_1[i];
							cameraDiffs_2[i] = cameras_2[i + 1] - cameras_2[i];
							cameraDiffs_3[i] = cameras_3[i + 1] - cameras_3[i];
						}
						cameraDiffs_0[length - 1] = cameraDiffs_0[length - 2];
						cameraDiffs_1[length - 1] = cameraDiffs_1[length - 2];
						cameraDiffs_2[length - 1] = cameraDiffs_2[length - 2];
						cameraDiffs_3[length - 1] = cameraDiffs_3[length - 2];

						s_getTangentScale[0] = elemCameraSequence7.GetOffsetY();
						s_getTangentScale[1] = elemCameraSequence7.GetOffsetZ();
						s_getTangentScale[2] = elemCameraSequence7.GetMultiplier();
						s_getTangentScale[3] = elemCameraSequence7.GetBonus();
						s_getTangentScale[4] = elemCameraSequence7.GetModifier();
						s_getTangentScale[5] = elemCameraSequence7.GetThreshold();
						s_getTangentScale[6] = elemCameraSequence7.GetLimit();
						// Each key's differences are scaled by its tangent scale column. A scale
						// of 0 flattens the curve at that key.
						for (int i = 0; i < length; ++i)
						{
							var getTangentScale = s_getTangentScale[i]; 
							cameraDiffs_0[i].Scale(new Vector3(getTangentScale, getTangentScale, getTangentScale));
							cameraDiffs_1[i].Scale(new Vector3(getTangentScale, getTangentScale, getTangentScale));
							cameraDiffs_2[i] *= getTangentScale;
							cameraDiffs_3[i] *= getTangentScale;
						}
						var halfVec3 = new Vector3(0.5f, 0.5f, 0.5f);
						var tangent_0 = s_vectorArray[4];
						var tangent_1 = s_vectorArray[5];
						var tangent_2 = s_floatArray[4];
						var tangent_3 = s_floatArray[5];

						// Interior tangents average the two neighbouring differences, and the end
						// keys use their single difference. Example: eye x at 0, 2 and 6 with
						// scale 1 gives differences 2, 4 and 4, and tangents 2, 3 and 4.
						for (int i = 1; i < length - 1; ++i)
						{
							tangent_0[i] = (cameraDiffs_0[i - 1] + cameraDiffs_0[i]);
							tangent_1[i] = (cameraDiffs_1[i - 1] + cameraDiffs_1[i]);
							tangent_2[i] = (cameraDiffs_2[i - 1] + cameraDiffs_2[i]);
							tangent_3[i] = (cameraDiffs_3[i - 1] + cameraDiffs_3[i]);
							tangent_0[i].Scale(halfVec3);
							tangent_1[i].Scale(halfVec3);
							tangent_2[i] *= 0.5f;
							tangent_3[i] *= 0.5f;
						}
						tangent_0[0] = cameraDiffs_0[0];
						tangent_1[0] = cameraDiffs_1[0];
						tangent_2[0] = cameraDiffs_2[0];
						tangent_3[0] = cameraDiffs_3[0];

						tangent_0[length - 1] = cameraDiffs_0[length - 1];
						tangent_1[length - 1] = cameraDiffs_1[length - 1];
						tangent_2[length - 1] = cameraDiffs_2[length - 1];
						tangent_3[length - 1] = cameraDiffs_3[length - 1];

						// Blends from the key before _sequenceIndex to the key at _sequenceIndex,
						// using the blend type of the earlier key.
						BlendCamera(ref _lookAt, ref _eye, ref _fov, ref _roll, cameras_0[_sequenceIndex - 1], cameras_1[_sequenceIndex - 1],
						 cameras_2[_sequenceIndex - 1], cameras_3[_sequenceIndex - 1],
						  cameras_0[_sequenceIndex], cameras_1[_sequenceIndex], cameras_2[_sequenceIndex], cameras_3[_sequenceIndex],
						   totalBlendTime, GetBlendType(elemCameraSequence7, _sequenceIndex - 1),
						   tangent_0[_sequenceIndex - 1], tangent_1[_sequenceIndex - 1], tangent_2[_sequenceIndex - 1], tangent_3[_sequenceIndex - 1],
						    tangent_0[_sequenceIndex], tangent_1[_sequenceIndex], tangent_2[_sequenceIndex], tangent_3[_sequenceIndex]);
						_timer += delta;
						// Once the blend time has passed, the new key is held in Play with the
						// leftover time already counted.
						if (_timer.Get() > blendTime3.Get())
						{
							_timer -= blendTime3;
							_playType = PlayType.Play;
						}
						break;
				}
			}
		}
		/// <summary>
		/// Values are read from the sheet as integers (0 to 5), so the order must stay as it is.
		/// </summary>
		public enum BlendType
		{
			Linear = 0,
			Curve,
			LinearLengthFovCurve,
			EaseIn,
			EaseOut,
			Hermite
		}

		/// <summary>
		/// Play holds the current key and Blend moves toward the next key.
		/// </summary>
		enum PlayType
		{
			Play,
			Blend
		}

		enum Option
		{
			None = 0x00,
			OuterPlayerDiffY = 0x01,
			AppearBossDiffY = 0x02,
			CameraDiffY = 0x03,
		}

		private delegate float getFloat();
		private delegate int getInteger();
		private delegate string getString();
	}

}
