/*
 * Drives a field character by giving move directions to its Character component and firing
 * triggers on a FieldActorFsm, using walk and run speeds read from the unit sheet. Each Update
 * casts a ray down for the ground, advances the FSM and applies the first non-empty look-at slot.
 * Further control happens only for the actor whose name matches the current player. In test play
 * modes it turns emulated touch drags into movement. Otherwise it follows the zone action
 * sequence, walking from the "MoveStart" marker to the "MoveEnd" marker or starting a camera
 * sequence. The constructor adds handlers to the sequence executor's camera callbacks and Dispose
 * removes them.
 */
using Ixrelin.App;
using Ixrelin.DataSheet;
using Ixrelin.Renderer;
using Ixrelin.Sound;
using Ixrelin.Zone;
using static Ixrelin.Field.PathFinder;
using System;
using UnityEngine;
using CameraManager = Ixrelin.Renderer.CameraManager;

namespace Ixrelin.Field
{
	public class FieldPlayerActor : IDisposable, IBaseActor
	{
		/// <summary>
		/// Records whether StartPathFinder or SetPosition was called last.
		/// </summary>
		public enum MoveType
		{
			PathFinder,
			SetPosition
		}

		/// <summary>
		/// Indexes _lookatTarget; Max is the slot count rather than a layer, so the array has one
		/// slot per real layer.
		/// </summary>
		public enum LookAtLayer
		{
			OuterPlayer,

			Max
		}

		private string name;

		private GameObject instance;
		private Character chara;
		private CharacterController charaController;
		private FieldActorFsm fsm;
		private RaycastHit _hit;

		/// <summary>
		/// Progress of the scripted Sequence_Move walk: Init snaps to the start marker and Loop
		/// moves the character each frame; ChangeCameraEnd puts it back to Init so the next move
		/// starts again from the marker.
		/// </summary>
		private MoveStep _moveStep = MoveStep.Init;
		private MoveType _moveType;
		private float _walkSpeed;
		private float _walkStartSpeed;
		private float _walkEndSpeed;
		private float _runSpeed;
		private string[] _lookatTarget;
		private float _moveDistanceOnPress;
		/// <summary>
		/// One-element buffer reused each frame to pass a camera sequence number with the Sequence
		/// trigger.
		/// </summary>
		private int[] integerArgs = new int[1];
		/// <summary>
		/// Controller position captured at touch-down; MoveDistanceOnPress is the straight-line
		/// distance from it, not the length of the path walked.
		/// </summary>
		private Vector3 _playerPositionOnPress = Vector3.zero;
		private Vector3 _rotateDir = Vector3.zero;

		private enum MoveStep
		{
			Init,
			Loop,
			End
		}

		public Finder _finder;
		/// <summary>
		/// -1 marks a path not yet started; StartPathFinder sets it back to -1 for every new
		/// finder.
		/// </summary>
		public int _pathCounter = -1;

		public FieldPlayerActor(string name_, GameObject instance_)
		{
			name = name_;
			instance = instance_;
			chara = instance_.GetComponent<Character>();
			charaController = instance_.GetComponent<CharacterController>();
			// The FSM gets the fairy name only when this actor is the player; every other actor,
			// including the fairy itself, gets an empty string.
			fsm = new FieldActorFsm(chara, name == Db.Api.GetPlayerName() ? Db.Api.GetPlayerFairyName() : string.Empty);

			// 見えないびらばらのMukaJoを作成してしまうので、回避
			if (name_ == Db.Api.GetPlayerFairyName())
			{
				GameObject.Destroy(instance_.GetComponent<CharacterController>());
			}

			// The speeds come from the unit sheet row keyed by the Character's spec: walk start,
			// walk, walk end and run map to value columns 04, 05, 06 and 14.
			UnitSheet2.UnitRecord spec = UnitSheet2.Find(chara.spec);
			_walkSpeed = spec.GetValue05();
			_walkStartSpeed = spec.GetValue04();
			_walkEndSpeed = spec.GetValue06();
			_runSpeed = spec.GetValue14();

			_lookatTarget = new string[(int)LookAtLayer.Max];
			for (int i = 0; i < (int)LookAtLayer.Max; i++)
			{
				_lookatTarget[i] = string.Empty;
			}

			// Outside the foothold the actor is placed on the MoveStart marker as soon as it is
			// created; inside the foothold its scene position is kept.
			if (!Api.IsFieldFootHold())
			{
				ResetPosition();
			}

			// These handlers keep this instance reachable from the executor singleton until
			// Dispose removes them.
			ZoneActionSequenceExecutor.Instance.changeCameraStartCallback1 += ChangeCameraStart;
			ZoneActionSequenceExecutor.Instance.changeCameraEndCallback1 += ChangeCameraEnd;
		}

		public Character Chara
		{
			get { return chara; }
		}

		public RaycastHit Hit
		{
			get { return _hit; }
		}

		public FieldActorFsm.State GetFsmState()
		{
			return fsm.state;
		}

		public FieldActorFsm GetFsm()
		{
			return fsm;
		}

		public void SetLookatTarget(LookAtLayer layer, string target)
		{
			_lookatTarget[(int)layer] = target;
		}

		public float MoveDistanceOnPress
		{
			get { return _moveDistanceOnPress; }
		}

		public void Dispose()
		{
			ZoneActionSequenceExecutor.Instance.changeCameraEndCallback1 -= ChangeCameraEnd;
			ZoneActionSequenceExecutor.Instance.changeCameraStartCallback1 -= ChangeCameraStart;
		}

		public void StartPathFinder(Finder finder)
		{
			_moveType = MoveType.PathFinder;
			_finder = finder;
			_pathCounter = -1;
		}

		public void SetPosition(Vector3 pos)
		{
			_moveType = MoveType.SetPosition;
			chara.SetPosition(pos);
		}

		/// <summary>
		/// Places the character on MoveStart facing MoveEnd, resets physics and, if the fairy actor
		/// exists, resets the fairy too. If either marker is missing, position and facing stay as
		/// they are, but physics and the fairy are still reset.
		/// </summary>
		public void ResetPosition()
		{
			PositionMarkerManager.SRT startSrt = Api.FindPositionMarker("MoveStart");
			PositionMarkerManager.SRT endSrt = Api.FindPositionMarker("MoveEnd");
			if (null != startSrt && null != endSrt)
			{
				// 位置
				Chara.SetPosition(startSrt.position);

				// 方向
				Vector3 dir = endSrt.position - startSrt.position;
				dir.y = 0.0f;
				dir.Normalize();
				// Vector3.Angle is unsigned (0 to 180), so the sign comes from the cross product's
				// y. For dir (1,0,0), cross((0,0,1),(1,0,0)).y is 1 and the yaw stays +90; for dir
				// (-1,0,0) it is -1 and the yaw becomes -90.
				float angle = Vector3.Angle(Vector3.forward, dir);
				if (Vector3.Cross(Vector3.forward, dir).y < 0f)
				{
					angle = -angle;
				}
				Chara.SetRotationLocalEulerAngles(new Vector3(0f, angle, 0f));
			}

			ResetPhysics();

			AppActor AActorFairy = Ixrelin.App.Api.FindAppActor(Db.Api.GetPlayerFairyName());
			if (null != AActorFairy)
			{
				FairyActor fairy = AActorFairy.actors[0] as FairyActor;
				fairy.ResetPosition();
			}
		}

		public void ResetPhysics()
		{
			Api.ResetPhysics(Chara);
		}

		public bool IsMotionContains(string motion)
		{
			return fsm.IsMotionContains(motion);
		}

		public void ChangeCameraStart()
		{
			var seqAction = ZoneActionSequenceExecutor.Instance.GetCurrentAction();
			if (seqAction.ActionType == ActionInfo.Type.Sequence_Move)
			{
			}
		}

		/// <summary>
		/// When the executor finishes a camera change during a move action, the next Sequence_Move
		/// frame snaps to the start marker again.
		/// </summary>
		public void ChangeCameraEnd()
		{
			var seqAction = ZoneActionSequenceExecutor.Instance.GetCurrentAction();
			if (seqAction.ActionType == ActionInfo.Type.Sequence_Move)
			{
				_moveStep = MoveStep.Init;
			}
		}

		public bool IsIdle()
		{
			return (fsm.state == FieldActorFsm.State.Idle);
		}

		/// <summary>
		/// Called at touch-down so the distance counts from where the press began, starting at 0.
		/// </summary>
		public void ResetMoveDistanceOnPress()
		{
			_playerPositionOnPress = charaController.transform.position;
			UpdateMoveDistanceOnPress();
		}

		public void UpdateMoveDistanceOnPress()
		{
			_moveDistanceOnPress = Vector3.Distance(_playerPositionOnPress, charaController.transform.position);
		}

		// タップ移動
		// ※エミュレーションタッチのみし、実タッチではない
		Vector2 touchPos;
		/// <summary>
		/// Turns an emulated touch drag into a camera-relative move direction for the Character,
		/// then switches the FSM to Run or Idle. If either right stick axis is held, isValidTouch
		/// starts true while touchNormalize stays zero, so touch is skipped and the character gets
		/// a zero direction. The drag anchor is kept in touchPos between frames.
		/// </summary>
		public void UpdateTouchPlayer()
		{
			// アナログパッドから正規化するか、移動方向から正規化するか求める
			Vector3 analogNormalize = Vector3.zero;
			bool isRightAnalogPadH = Ixrelin.App.Api.IsButtionStay(InputType.InputType_RightAxisH);
			bool isRightAnalogPadV = Ixrelin.App.Api.IsButtionStay(InputType.InputType_RightAxisV);
			Vector2 rightAnalogPad = Ixrelin.App.Api.GetRightAxis();

			// タッチが有効フラグ
			// タッチまたは、アナログバットのいずれかが操作入力されている場合は、強制的に操作を塞ぐ
			bool isValidTouch = isRightAnalogPadH || isRightAnalogPadV;

			Vector3 touchNormalize = Vector3.zero;
			if (false == isValidTouch)
			{
				CameraManager camera = CameraManager.GetInstance();
				Vector2 marginPresentationScreenPixel = new Vector2((camera.GetDisplayScreenWidth() - camera.GetPresentationWidth()) >> 1, (camera.GetDisplayScreenHeight() - camera.GetPresentationHeight()) >> 1);

				// タッチダウン時に、開始位置にタッチ判定を設ける
				if (Ixrelin.App.Api.IsButtionDown(InputType.InputType_TouchEmulate))
				{
					// キャラクタのコライダ位置をスクリーン座標に変換して判定を作成する
					var viewCameraComponent = CameraManager.GetInstance().GetViewCameraGameObject().GetComponent<Camera>();

					// 腰からコライダの中心
					Vector2 touchPosWaist = viewCameraComponent.WorldToViewportPoint(charaController.bounds.center);
					// Both anchors are lowered by 0.02 viewport units. The foot point is used
					// while it stays above 0.05, the bottom 5% of the view; for example, a foot at
					// 0.04 falls back to the waist.
					touchPosWaist.y -= 0.02f;

					// 足元
					Vector3 footPosWld = charaController.bounds.center;
					footPosWld.y -= charaController.bounds.extents.y;
					Vector2 touchPosFoot = viewCameraComponent.WorldToViewportPoint(footPosWld);
					touchPosFoot.y -= 0.02f;

					// 画面外の場合は足元基準、画面内の足元の位置が画面外の場合は腰からコライダの中心
					if (0.05f < touchPosFoot.y)
					{
						touchPos = touchPosFoot;
					}
					else
					{
						touchPos = touchPosWaist;
					}

					// 移動量を更新
					ResetMoveDistanceOnPress();
				}

				// タッチ入力はドラッグ方式
				if (Ixrelin.App.Api.IsButtionStay(InputType.InputType_TouchEmulate))
				{
					// タッチされている位置
					Vector2 viewportPos = Ixrelin.App.Api.GetTouchEmulatePosition();
					viewportPos = camera.GetPresentationPosition(viewportPos);
					if (float.IsNaN(viewportPos.x) || float.IsNaN(viewportPos.y))
					{
						// 異常値
					}
					else
					{
						// キャラクタの足元の座標
						Vector3 footPosWld = charaController.bounds.center;
						footPosWld.y -= charaController.bounds.extents.y;

						// タッチを開始して、移動方向を向くまでは移動できない。
						// タッチして開始判定を満たしていない場合は、移動しない
						Vector2 dragOffset = viewportPos - this.touchPos;
						// The dot product of a vector with itself is its squared length, so zero
						// means no drag yet and no direction is produced.
						if (0f < Vector2.Dot(dragOffset, dragOffset))
						{
							// X is scaled by the aspect so horizontal and vertical viewport units
							// match; with aspect 16/9 a drag of (0.1, 0.1) becomes (0.178, 0, 0.1)
							// before normalizing.
							Vector3 moveDir = new Vector3(dragOffset.x * camera.GetPresentationAspect(), 0f, dragOffset.y);
							moveDir = moveDir.normalized;

							// カメラの水平面XZにしてから、方向成分に適応する
							Vector3 cameraFront = Vector3.forward;
							// The camera forward is flattened to the XZ plane, and LookRotation
							// then turns the screen-space drag into a world direction relative to
							// the camera.
							cameraFront = Ixrelin.App.Api.GetActiveCamera().rotation * cameraFront;
							cameraFront.y = 0;

							moveDir = Quaternion.LookRotation(cameraFront.normalized) * moveDir;

							// 移動方向決定
							// タッチ開始位置より下にドラッグした場合は、無条件に後方移動する
							if (viewportPos.y < this.touchPos.y)
							{
								isValidTouch = true;
								touchNormalize = moveDir;
							}
							else
							{
								CameraManager camera1 = CameraManager.GetInstance();
								var viewCameraComponent = camera1.GetViewCameraGameObject().GetComponent<Camera>();
								// For upward and sideways drags, a point is taken along the ray
								// through the touch at the camera-to-foot distance plus 3, and the
								// flattened direction from the foot to that point is used.
								Ray ray = viewCameraComponent.ViewportPointToRay(new Vector3(viewportPos.x, viewportPos.y, 0f));
								if (!float.IsNaN(ray.origin.x) && !float.IsNaN(ray.origin.y) && !float.IsNaN(ray.origin.z))
								{
									var point = ray.origin + ray.direction * ((ray.origin - footPosWld).magnitude + 3f);
									var dir = point - footPosWld;
									dir.y = 0f;
									if (0f < Vector3.Dot(dir, dir))
									{
										UnityEngine.Debug.DrawLine(footPosWld, footPosWld + dir.normalized * 5f, Color.yellow);
										isValidTouch = true;
										// The blend weight is the cosine of the drag's angle from
										// screen up. A straight-up drag (0°) gives weight 1, so
										// only the ray direction is used; a sideways drag (90°)
										// gives weight 0, so only the camera-relative drag
										// direction is used.
										float angle = Vector2.Angle(Vector2.up, viewportPos - this.touchPos);
										touchNormalize = Vector3.Lerp(moveDir, dir, Mathf.Cos(angle * Mathf.Deg2Rad));
									}
								}
							}
						}
					}

					// タッチ中は移動量を更新
					UpdateMoveDistanceOnPress();
				}
			}

			// While a talk event is running, all touch and stick movement is dropped and the
			// direction becomes zero.
			if (false == Api.IsTalkEventEnd())
			{
				isValidTouch = false;
			}

			// タッチによる移動方向を決定
			if (isValidTouch)
			{
				// Normalizing a zero vector yields zero in Unity, so no input gives a zero
				// direction rather than NaN.
				analogNormalize = touchNormalize.normalized;
			}

			// アニメーション方向、歩行/走行を決定
			if (false == (float.IsNaN(analogNormalize.x) || float.IsNaN(analogNormalize.y) || float.IsNaN(analogNormalize.z)))
			{
				chara.OnSetMoveDirection(analogNormalize);
			}

			// Run or Idle follows whatever the Character's Move flag reports once the direction
			// has been set.
			if (chara.CheckFlag(Character.Flag.Move))
			{
				fsm.OnTrigger(FieldActorFsm.Trigger.Run);
			}
			else
			{
				fsm.OnTrigger(FieldActorFsm.Trigger.Idle);
			}
		}

		/// <summary>
		/// The order is ground raycast, FSM update, look-at, and then player-only control. Inactive
		/// instances skip all of these.
		/// </summary>
		public void Update(int threadIndex)
		{
			if (!instance.activeInHierarchy)
			{
				return;
			}

			// Field 地形との接触判定
			// キャラクタのY方向になるべく被らない程度から下方向に向けてキャストして、対象との距離を求める
			Physics.Raycast(instance.transform.position + Vector3.up, -Vector3.up * 50.0f, out _hit);

			fsm.Update();

			// LookAt
			// 層が上のlookatを対象にする
			string lookatTarget = string.Empty;
			// The first non-empty slot wins, so lower LookAtLayer indexes take priority.
			foreach (string lookat in _lookatTarget)
			{
				if (false == string.IsNullOrEmpty(lookat))
				{
					lookatTarget = lookat;
					break;
				}
			}
			if (string.IsNullOrEmpty(lookatTarget))
			{
				chara.ClearLookAtTarget();
			}
			else
			{
				chara.SetLookAtTarget(lookatTarget, ExtensionElementIdDefinition.GetName(ExtensionElementIdDefinition.Index.BODY_HEAD));
			}

			// The live player actor's name, when one exists, overrides the name from the database.
			string sysPlayerName = Db.Api.GetPlayerName();
			if (null != Api.GetPlayer())
			{
				sysPlayerName = Api.GetPlayer().name;
			}

			// In normal foothold play this method does no further control of the player.
			if (sysPlayerName == name
				&& Api.IsFieldFootHold() && (ZoneStateMachine.PlayMode.PlayMode_NORMAL == Ixrelin.Zone.Api.GetPlayMode()))
			{
				return;
			}

			// カメラシーケンスから位置合わせ
			if (sysPlayerName == name
				&& ((ZoneStateMachine.PlayMode.PlayMode_CHARA_TEST == Ixrelin.Zone.Api.GetPlayMode())
					|| (ZoneStateMachine.PlayMode.PlayMode_EVENT_TEST == Ixrelin.Zone.Api.GetPlayMode())
					|| (ZoneStateMachine.PlayMode.PlayMode_BATTLE_TEST == Ixrelin.Zone.Api.GetPlayMode())
					|| (ZoneStateMachine.PlayMode.PlayMode_FOOT_HOLD_TEST == Ixrelin.Zone.Api.GetPlayMode())))
			{
				UpdateTouchPlayer();
			}
			else if (sysPlayerName == name)
			{
				bool canMoveControl = true;
				bool walk5m = true;

				PositionMarkerManager.SRT startSrt = Api.FindPositionMarker("MoveStart");
				PositionMarkerManager.SRT endSrt = Api.FindPositionMarker("MoveEnd");
				ActionInfo seqAction = ZoneActionSequenceExecutor.Instance.GetCurrentAction();
				ActionInfo seqActionCamera = ZoneActionSequenceExecutor.Instance.GetCurrentActionCamera();
				// With no current action, walk5m is cleared but canMoveControl stays true, so the
				// stop direction is still set below.
				if (null != ZoneActionSequenceExecutor.Instance.GetCurrentAction())
				{
					if (null == seqActionCamera)
					{
						if (null != seqAction)
						{
							switch (seqAction.ActionType)
							{
								case ActionInfo.Type.Sequence_Start:
								case ActionInfo.Type.Sequence_End:
									canMoveControl = false;
									walk5m = false;
									break;
								default:
									break;
							}
						}
					}
					else
					{
						switch (seqActionCamera.ActionType)
						{
							case ActionInfo.Type.Sequence_Move:
								{
									canMoveControl = false;
									walk5m = false;

									switch (_moveStep)
									{
										// Init takes one frame to snap to the start marker;
										// movement begins in Loop on the following frame.
										case MoveStep.Init:
											{
												if (null != startSrt)
												{
													chara.SetPosition(startSrt.position);
												}
												_moveStep = MoveStep.Loop;
												break;
											}
										case MoveStep.Loop:
											{
												if ((endSrt != null) && (startSrt != null))
												{
													// 移動処理
													bool doWalk = true;

													// テレポの場合
													if (seqActionCamera.GetElementAction().GetCameraSequence() < 0)
													{
														// テレポの移動先のGadgetの方角カメラに切り替える
														string routeName = FieldManager.FindRoute(Api.GetCurrentGadgetName(), Api.GetTargetGadgetName());
														if (false == string.IsNullOrEmpty(routeName))
														{
															FullRecordSheet.FullRecord sheet = FullRecordSheet.Find(routeName);
															if (0 < sheet.GetIntValue04())
															{
																integerArgs[0] = sheet.GetIntValue04();
																fsm.OnTrigger(FieldActorFsm.Trigger.Sequence, integerArgs);
																doWalk = false;
															}
														}
													}
													else if (0 < seqActionCamera.GetElementAction().GetCameraSequence())
													{
														integerArgs[0] = seqActionCamera.GetElementAction().GetCameraSequence();
														fsm.OnTrigger(FieldActorFsm.Trigger.Sequence, integerArgs);
														doWalk = false;
													}

													// カメラシーケンスがない場合は移動する
													if (doWalk)
													{
														Vector3 dist = endSrt.position - startSrt.position;
														float walkDistance = dist.magnitude;
														Vector3 dist1 = chara.transform.position - startSrt.position;
														// Overshoot check: once the character is farther
														// from the start than the route length, it goes back
														// to the start and the fairy is moved by the same
														// offset. For example, with start (0,0,0), end
														// (0,0,10) and the character at (0,0,10.5), 10.5 >
														// 10 gives fix (0,0,-10.5).
														if (walkDistance < dist1.magnitude)
														{
															// 自機補正

															// back to original position
															Vector3 fix = startSrt.position - chara.transform.position;
															AppActor aactorFairy = Ixrelin.App.Api.FindAppActor(Db.Api.GetPlayerFairyName());
															if (null != aactorFairy)
															{
																FairyActor fairyActor = aactorFairy.actors[0] as FairyActor;
																fairyActor.Chara.SetPosition(fairyActor.Chara.transform.position + fix);
															}
															chara.SetPosition(startSrt.position);

															// 移動直後にカメラをちらつかせないようにカメラ演出を開始する
															FieldCameraController.NextCameraSequence(ref FieldManager.Instance.fieldCameraController._cameraSequenceList[1], FieldManager.Instance.fieldCameraController.charactor, FieldManager.Instance.fieldCameraController.playerFsm);

															// back to original physics mode
															Api.ResetPhysics(instance);
														}

														dist.Normalize();

														// walk or run

														// auto walk when skipping only
														FieldActorFsm.Trigger walkRunTrigger = FieldActorFsm.Trigger.Walk;
														// The scripted walk uses the Walk trigger, and the
														// Run trigger while the current action is being
														// skipped.
														if (FieldManager.Instance.currentActionSkip)
														{
															walkRunTrigger = FieldActorFsm.Trigger.Run;
														}

														// Idle and WalkStart use the walk start speed, Run
														// uses the run speed, and any other state uses the
														// walk speed.
														float moveSpeed = _walkSpeed;
														switch (fsm.state)
														{
															default:
																break;
															case FieldActorFsm.State.Idle:
															case FieldActorFsm.State.WalkStart:
																moveSpeed = _walkStartSpeed;
																break;
															case FieldActorFsm.State.Walk:
																moveSpeed = _walkSpeed;
																break;
															case FieldActorFsm.State.Run:
																moveSpeed = _runSpeed;
																break;
														}

														// Dividing by the Character's own speed turns the
														// direction's length into a ratio; a walk speed of 2
														// with chara.moveSpeed 4 gives a direction of length
														// 0.5.
														moveSpeed /= chara.moveSpeed;

														dist.Scale(new Vector3(moveSpeed, moveSpeed, moveSpeed));
														chara.OnSetMoveDirection(dist);

														fsm.OnTrigger(walkRunTrigger);
													}
												}
												break;
											}
										default:
											break;
									}

									break;
								}
							// Battle actions stop the character without firing any FSM trigger.
							case ActionInfo.Type.Sequence_Battle:
							case ActionInfo.Type.Sequence_BossBattle:
								{
									canMoveControl = false;
									walk5m = false;

									chara.OnSetMoveDirection(Vector3.zero);
									break;
								}
							// Reward and boss actions keep canMoveControl true so the stop
							// direction below is applied, but no Idle trigger is sent.
							case ActionInfo.Type.Sequence_EndReward:
							case ActionInfo.Type.Sequence_HiddenBoss:
							case ActionInfo.Type.Sequence_HitBoss:
							case ActionInfo.Type.Sequence_MissBoss:
							case ActionInfo.Type.Sequence_HitBossVisibleModel:
							case ActionInfo.Type.Sequence_AppearBoss:
							case ActionInfo.Type.Sequence_Reward:
								{
									canMoveControl = true;
									walk5m = false;
								}
								break;
							// Any other camera action stops the character and fires Idle; in the
							// foothold it also skips the stop direction.
							default:
								{
									if (Api.IsFieldFootHold())
									{
										// 拠点では振り向かない
										canMoveControl = false;
										walk5m = false;
									}

									chara.OnSetMoveDirection(Vector3.zero);
									fsm.OnTrigger(FieldActorFsm.Trigger.Idle);
								}
								break;
						}
					}
				}
				else
				{
					walk5m = false;
				}

				// Sets the stop direction along the start-to-end line, so a stopped character
				// faces MoveEnd.
				if (canMoveControl && null != startSrt && null != endSrt)
				{
					Vector3 dist = endSrt.position - startSrt.position;
					Vector3 dir = dist;
					dir.Normalize();
					chara.OnSetStopDirection(dir);

					AppActor aactorFairy = Ixrelin.App.Api.FindAppActor(Db.Api.GetPlayerFairyName());
					AppActor aactorPlayer = Ixrelin.App.Api.FindAppActor(Db.Api.GetPlayerName());

					if (null != aactorPlayer && null != aactorFairy)
					{
						FieldPlayerActor fairyActor = aactorFairy.actors[0] as FieldPlayerActor;
						FieldPlayerActor playerActor = aactorPlayer.actors[0] as FieldPlayerActor;
					}
				}

				// walk5m is still true only when a current action exists and no case cleared it;
				// Idle is then fired every frame.
				if (walk5m)
				{
					fsm.OnTrigger(FieldActorFsm.Trigger.Idle);
				}
			}
		}

		public void OnIdle()
		{
			fsm.OnTrigger(FieldActorFsm.Trigger.Idle);
		}

		public void OnBattleResult()
		{
			ResetPosition();
			fsm.OnTrigger(FieldActorFsm.Trigger.BattleResult);
		}

		public void OnBattleResultEnd()
		{
			fsm.OnTrigger(FieldActorFsm.Trigger.BattleResultEnd);
		}

		/// <summary>
		/// The state check means a repeated call while already in Reward neither resets physics nor
		/// fires the trigger again.
		/// </summary>
		public void OnReward()
		{
			if (fsm.state != FieldActorFsm.State.Reward)
			{
				ResetPhysics();
				fsm.OnTrigger(FieldActorFsm.Trigger.Reward);
			}
		}

		public void OnHello(int routeIndex)
		{
			// Unlike the Sequence trigger, this allocates a new array on every call.
			int[] args = new int[] { routeIndex };
			fsm.OnTrigger(FieldActorFsm.Trigger.Hello, args);
		}

		public void OnOuterPlayerRelax()
		{
			fsm.OnTrigger(FieldActorFsm.Trigger.Relax);
		}

		public void OnOuterPlayerRelaxEnd()
		{
			fsm.OnTrigger(FieldActorFsm.Trigger.RelaxEnd);
		}

		public void OnAction(string name)
		{
			fsm.OnTrigger(FieldActorFsm.Trigger.Action, name);
		}

		public void OnCaution()
		{
			fsm.OnTrigger(FieldActorFsm.Trigger.Caution);
		}

		public void OnCautionEnd()
		{
			fsm.OnTrigger(FieldActorFsm.Trigger.CautionEnd);
		}

		public void OnTelepo()
		{
			fsm.OnTrigger(FieldActorFsm.Trigger.Telepo);
		}

		public void OnTelepoEndToIdle()
		{
			fsm.OnTrigger(FieldActorFsm.Trigger.TelepoEndToIdle);
		}

		public void OnTelepoEndToExec()
		{
			fsm.OnTrigger(FieldActorFsm.Trigger.TelepoEndToExec);
		}

		public void OnTresureOpen()
		{
			fsm.OnTrigger(FieldActorFsm.Trigger.TresureOpen);
		}

		public void OnTresureOpenEnd()
		{
			fsm.OnTrigger(FieldActorFsm.Trigger.TresureOpenEnd);
			// The position is reset after the trigger, so the FSM changes state before the
			// character snaps back to MoveStart.
			ResetPosition();
		}

		public void OnIgnoreBattle()
		{
			fsm.OnTrigger(FieldActorFsm.Trigger.IgnoreBattle);
		}

		public void UpdateEnd(int threadIndex)
		{
		}

		public void LateUpdate(int threadIndex)
		{
		}

		public void LateUpdateEnd(int threadIndex)
		{
		}

		public void Suspend()
		{
		}

		/// <summary>
		/// A bound character has its Animator, CharacterController and Character disabled.
		/// Otherwise the Animator and controller are enabled, move control is restored and the FSM
		/// returns to Idle.
		/// </summary>
		public void Resume()
		{
			if (chara.bindObject)
			{
				Animator animator = instance.GetComponent<Animator>();
				if (animator != null)
				{
					animator.enabled = false;
				}
				CharacterController controller = instance.GetComponent<CharacterController>();
				if (controller != null)
				{
					controller.enabled = false;
				}
				chara.enabled = false;
			}
			else
			{
				Animator animator = instance.GetComponent<Animator>();
				if (animator != null)
				{
					animator.enabled = true;
				}
				CharacterController controller = instance.GetComponent<CharacterController>();
				if (controller != null)
				{
					controller.enabled = true;
				}
				chara.EnableMoveControl(true);
				fsm.OnTrigger(FieldActorFsm.Trigger.Idle);
			}
		}

		public bool IsValidActor()
		{
			// Always true; this actor never reports itself invalid.
			return true;
		}
	}
}
