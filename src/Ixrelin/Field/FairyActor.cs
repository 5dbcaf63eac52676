/*
 * Drives a fairy companion that follows an anchor transform on its partner character. The
 * constructor works out the partner's actor name and left or right attachment from the actor name
 * and builds a FairyFsm. Update advances the FSM, and LateUpdateEnd does the positioning: it picks
 * an anchor from the partner's state, eases its distance settings, blends between anchors when the
 * choice changes, moves toward the anchor by distance band, and turns to face the movement or the
 * anchor. Resume subscribes to background-change callbacks that request a position reset, and
 * Suspend removes that subscription.
 */
using System;
using UnityEngine;
using Ixrelin;
using Ixrelin.App;
using Ixrelin.Common;
using Ixrelin.Zone;
using Ixrelin.Field;

/// <summary>
/// Gdan主人公の妖精
/// </summary>
namespace Ixrelin.Field
{
	/// <summary>
	/// フェアリー君のアクターの実装
	/// </summary>
	public class FairyActor: IDisposable, IBaseActor
	{
		// アクター名
		private string name = null;
		// ゲームオブジェクト
		private GameObject instance = null;
		// キャラ
		private Character chara = null;
		// Fsm
		private FairyFsm fsm = null;

		/// <summary>
		/// The actor name looked up in each LateUpdateEnd to find the partner.
		/// </summary>
		private string _parentActorName = string.Empty;
		private PreciseTime _blendPositionTimer;
		private Vector3 _blendStartPosition = Vector3.zero;
		private Vector3 _oldTargetPosition = Vector3.zero;
		private string _oldElementIdName = string.Empty;
		/// <summary>
		/// These start at -1, so the first _BlendValue call snaps each of them to its target.
		/// </summary>
		private float _currentMasterSpeed = -1.0f;
		private float _currentNearLength = -1.0f;
		private float _currentFarLength = -1.0f;
		private float _currentRotLength = -1.0f;
		/// <summary>
		/// Set on entering GoodbyEnd; the fairy then follows the captured line instead of the
		/// anchor.
		/// </summary>
		private bool _enableCapturePosition = false;
		private PreciseTime _captureTimer;
		private Vector3 _capturePosition0 = Vector3.zero;
		private Vector3 _capturePosition1 = Vector3.zero;
		/// <summary>
		/// True at start and after a background change; the next LateUpdateEnd jumps the fairy onto
		/// its anchor.
		/// </summary>
		private bool _resetPosition = true;
		private bool _moveAction;
		private float _moveAttachOffsetY;
		/// <summary>
		/// Last frame's movement direction, used to detect a reversal.
		/// </summary>
		private Vector3 _oldMoveVec = Vector3.zero;

		public FairyActor(string name_, GameObject instance_)
		{
			name = name_;
			instance = instance_;
			chara = instance_.GetComponent<Character>();
			FairyFsm.AttachPosition attachPosition = FairyFsm.AttachPosition.Normal;
			// A name such as "x@y@0" puts the fairy on the left of player "_@y@0"; any third part
			// other than "0" means right. A name with exactly one '@' has no names[2] and means right.
			string[] names = name_.Split('@');
			// Without an '@' the partner is the player itself and the attachment stays Normal.
			if(names.Length > 1)
			{
				_parentActorName = Ixrelin.Db.Api.GetPlayerName() + "_";
				for(int i = 1; i < names.Length; ++i)
				{
					_parentActorName += "@" + names[i];
				}

				if(names.Length > 2 && names[2] == "0") {
					attachPosition = FairyFsm.AttachPosition.Left;
				} else {
					attachPosition = FairyFsm.AttachPosition.Right;
				}
			}
			else
			{
				_parentActorName = Ixrelin.Db.Api.GetPlayerName();
			}
			fsm = new FairyFsm(chara);
            fsm.SetAttachPosition(attachPosition);
		}
		public Character Chara
		{
			get { return chara; }
		}

		public void Dispose()
		{
		}

		public FairyFsm.State GetFsmState()
		{
			return fsm.state;
		}

		public bool IsMotionContains(string motion)
		{
			return fsm.IsMotionContains(motion);
		}

		public void OnPlayMotion(string motion)
		{
			fsm.OnTrigger(FairyFsm.Trigger.Action, motion);
		}

		public void ResetOldPlayMotion()
		{
			fsm.ResetOldPlayMotion();
		}

		public void ResetPosition()
		{
			_resetPosition = true;
		}

		public void Update(int threadIndex)
		{
			if(!instance.activeInHierarchy)
				return;
			// Skipped while the fairy is inactive, so the FSM does not advance then.
			fsm.Update();
		}

		/// <summary>
		/// Moves current a fixed fraction of the way to target on each call: current 0.5, target
		/// 0.1 and speed 0.1 give 0.46. A negative current marks an unset value and returns target.
		/// </summary>
		private float _BlendValue(float current, float target, float speed)
		{
			// 事前チェック
			if(current < 0.0f)
			{
				return target;
			}
			
			// 差分を取って指定した速度の割合だけ差し引く（減算、加算は判定に注意する事)
			float sa = target - current;
			sa *= speed;
			return current + sa;
		}

		public void UpdateEnd(int threadIndex)
		{
		}
		public void LateUpdate(int threadIndex)
		{
		}

		public void LateUpdateEnd(int threadIndex)
		{
			if(!instance.activeInHierarchy)
				return;

			AppActor appactor = Ixrelin.App.Api.FindAppActor(name);
			bool enableMove = true;
			// The player's own fairy stays parked at (0,-50,0) until the fairy-friend story flag
			// is set.
			if (name == Ixrelin.Db.Api.GetPlayerFairyName())
			{
				// 最初のアクションでのみ呼び出されるので、行動するのはもう少し先
				if (!Ixrelin.Db.Api.IsStoryFlagFairyFriend())
				{
					enableMove = false;
				}
			}
			if (enableMove)
			{
				PreciseTime dt = Ixrelin.App.Api.GetPreciseTime();
				// デフォルトIDセット(主人公セット)
				bool SetLookAt = false;
				string elementIdValue;
				string[] checkSheetNames = {"fairy_region_left","fairy_region_right"};
				// The default anchor on the partner; talking, goodbye and bored states switch to a
				// side region instead.
				elementIdValue = "gdan_level";
				
				AppActor partner = Ixrelin.App.Api.FindAppActor(_parentActorName);
				if(partner != null && appactor != null)
				{
					// アウタープレイヤーの状態遷移から外す
					float masterSpeed = 0.5f;
					float nearLength = 0.8f;
					float farLength = 1.2f;
					float rotLength = 0.6f;
					// Blend durations come from resident settings, with 1.5 and 0.5 passed as the
					// defaults.
					float lastBlendTime = Api.GetResidentFloat("FairyBlendTime0", 1.5f);
					float firstBlendTime = Api.GetResidentFloat("FairyBlendTime1", 0.5f);

					Character partnerChara = null;
					// Partners of other actor types leave partnerChara null.
					Character fairyChara = ((FairyActor)appactor.actors[0]).Chara;
					if(partner.actors[0] is FieldPlayerActor)
					{
						partnerChara = ((FieldPlayerActor)partner.actors[0]).Chara;
					}
					if(partner.actors[0] is OuterPlayerActor)
					{
						OuterPlayerActor imp = (OuterPlayerActor)partner.actors[0];
						partnerChara = imp.Chara;
						if(imp.GetFsmState() == OuterPlayerFsm.State.Talk ||
						   imp.GetFsmState() == OuterPlayerFsm.State.Goodby ||
						   imp.GetFsmState() == OuterPlayerFsm.State.GoodbyEnd ||
						   imp.GetFsmState() == OuterPlayerFsm.State.BoredStart ||
						   imp.GetFsmState() == OuterPlayerFsm.State.BoredIdle ||
						   imp.GetFsmState() == OuterPlayerFsm.State.BoredEnd ||
						   imp.GetFsmState() == OuterPlayerFsm.State.BoredFinish)
						{
							// Goodbyの時は目線を合わせる
							int routeIndex = imp.RouteIndex;
							// RouteIndex picks from the two-entry array, so it must be 0 for left
							// or 1 for right.
							elementIdValue = checkSheetNames[routeIndex];
							SetLookAt = true;
							
							if (imp.GetFsmState() == OuterPlayerFsm.State.GoodbyEnd)
							{
								if(_enableCapturePosition == false)
								{
									// おちゃらけてる時は位置を強制的に指定する
									_enableCapturePosition = true;
									// The end point is raised by FairyOffsetY and nudged 0.01
									// along the fairy's forward, so the lerp ends just above and
									// ahead of where the fairy stood. The capture is taken once,
									// and later GoodbyEnd frames reuse it.
									Vector3 offset = chara.transform.forward;
									offset.Scale(new Vector3(0.01f, 0.01f, 0.01f));
									_capturePosition0 = chara.transform.position;
									_capturePosition1 = chara.transform.position + new Vector3(0.0f, Api.GetResidentFloat("FairyOffsetY", 0.5f), 0.0f) + offset;
									_captureTimer = new PreciseTime(0);
								}
							}
						}
					}

					// App.ActorのコンポーネントはCharacterを入れないので挙動を変えるのは厳しいか。
					// たまたまCharacterが必要な箇所ではUpdate内で処理するので止まっちゃうみたい。
					ActionInfo actionInfo = Ixrelin.Zone.Api.GetCurrentActionCamera();
					bool moveAction = false;
					if(actionInfo != null
						&& actionInfo.ActionType == ActionInfo.Type.Sequence_Move)
					{
						// During a move sequence the fairy keeps much closer, and its height is
						// later pinned to the anchor.
						nearLength = 0.1f;
						farLength = 0.2f;
						moveAction = true;
					}
					
					// 現在値から目的値に移行する。
					_currentMasterSpeed = _BlendValue(_currentMasterSpeed, masterSpeed, 0.1f);
					_currentNearLength = _BlendValue(_currentNearLength, nearLength, 0.1f);
					_currentFarLength = _BlendValue(_currentFarLength, farLength, 0.1f);
					_currentRotLength = _BlendValue(_currentRotLength, rotLength, 0.1f);

					
					// A missing anchor leaves the fairy where it is for this frame.
					Transform elementIdTransform = partnerChara.GetElementIdTransform(elementIdValue);
					if(elementIdTransform != null)
					{
						Vector3 targetPosition = elementIdTransform.position;
						Vector3 nowPosition = appactor.getGameObject().transform.position;

						// 強制リセット時は最初だけ対象の方向に向く
						if(_resetPosition == true)
						{
							// y軸を抜いて回転を取得
							Vector3 forward = elementIdTransform.transform.forward;
							forward.y = 0.0f;
							forward.Normalize();
							// Vector3.Angle is unsigned, so the y of the cross product gives the
							// side: an anchor facing +x gives (0,1,0) and a yaw of +90.
							float angle = Vector3.Angle(Vector3.forward, forward);
							if(Vector3.Cross(Vector3.forward, forward)[1] < 0.0f)
							{
								angle = -angle;
							}
							chara.gameObject.transform.localEulerAngles = new Vector3(0.0f, angle, 0.0f);
							appactor.getGameObject().transform.position = targetPosition;
							nowPosition = targetPosition;
							_oldElementIdName = elementIdValue;
							_resetPosition = false;
						}
						
						if(_moveAction == false && moveAction == true)
						{
							// The height offset is captured only on the frame a move sequence
							// starts and reused while it lasts.
							_moveAttachOffsetY = appactor.getGameObject().transform.position.y - targetPosition.y;
						}
						_moveAction = moveAction;

						// An anchor change starts a blend from last frame's anchor position to the
						// new one.
						if(elementIdValue != _oldElementIdName)
						{
							// 切り替わった時の座標情報を覚えておく
							_blendStartPosition = _oldTargetPosition;
							// 補間開始の時間を記録しておく
							_blendPositionTimer = new PreciseTime(lastBlendTime);
							_oldElementIdName = elementIdValue;
						}
						
						if(_blendPositionTimer.Get() > 0)
						{
							//メインシーン切替の為の時間セット
							_blendPositionTimer -= dt;
							if(_blendPositionTimer.Get() <= 0)
							{
								_blendPositionTimer = new PreciseTime(0);
							}
							else
							{
								//残り時間0.6sec=0.2pcnt
								//残り時間0.0sec=1.0pcnt
								float old = _blendPositionTimer.GetSecond() / lastBlendTime;
								old = 1.0f - old;
								targetPosition = Vector3.Lerp(_blendStartPosition, elementIdTransform.position, old);
							}
						}
						_captureTimer += dt;
						if(_enableCapturePosition == true)
						{
							// Clamped at 1, so after firstBlendTime the fairy holds the raised end
							// point.
							float time = _captureTimer.GetSecond() / firstBlendTime;
							if(time > 1.0f)
							{
								time = 1.0f;
							}
							targetPosition = Vector3.Lerp(_capturePosition0, _capturePosition1, time);
						}

						// Stored unblended, so a later switch starts from the real anchor point.
						_oldTargetPosition = elementIdTransform.position;

						// 情報の更新
						Vector3 step = Vector3.zero;
						fairyChara.gravity = 0.0f;
						float speed = (float)masterSpeed;
						Vector3 direction = targetPosition - appactor.getGameObject().transform.position;
						float length = direction.magnitude;
						// Distance bands: within 0.01 the fairy snaps to the anchor and faces it.
						// Within near, it moves at the eased speed scaled by the curve of
						// length/near. Up to far plus 1%, it moves at the full eased speed. Beyond
						// that, it is first placed exactly far from the target and moves at
						// masterSpeed.
						if(length < 0.01f)
						{
							step = elementIdTransform.forward;
							speed = 0.0f;
						}
						else if(length <= _currentNearLength)
						{
							speed = Api.GetCurveValue(Api.CurveType.Hermite, length / _currentNearLength, Mathf.PI, 0.0f) * _currentMasterSpeed * 1.0f;
							step = direction;
							step.Normalize();
						}
						else if(length <= _currentFarLength * 1.01f)
						{
							speed = _currentMasterSpeed;
							step = direction;
							step.Normalize();
						}
						else
						{
							speed = (float)masterSpeed;
							direction.Normalize();
							step = direction;
							direction.Scale(new Vector3(_currentFarLength, _currentFarLength, _currentFarLength));
							// Example: with far at 1.2 and the target 3 units away, the fairy is
							// placed 1.2 from the target on the same line before this frame's
							// step.
							nowPosition = targetPosition - direction;
						}

						if(speed > float.Epsilon)
						{
							// The per-second speed becomes a distance for this frame.
							speed *= Ixrelin.App.Api.GetDeltaTime();
							direction.Normalize();
							// If the heading flips against last frame's, as after passing the
							// target, the fairy snaps to the target instead of stepping back.
							if(_oldMoveVec.sqrMagnitude > 0.0f && Vector3.Dot(_oldMoveVec, direction) < 0.0f)
							{
								step = elementIdTransform.forward;
								nowPosition = targetPosition;
							}
							else
							{
								Vector3 off = direction;
								off.Scale(new Vector3(speed, speed, speed));
								nowPosition += off;
							}
							_oldMoveVec = direction;
						}
						else
						{
							step = elementIdTransform.forward;
							nowPosition = targetPosition;
						}

						step.y = 0.0f;
						if(step.sqrMagnitude > float.Epsilon)
						{
							Vector3 tempPosition = new Vector3(step.x, 0.0f, step.z);
							Vector3 forward = new Vector3(elementIdTransform.forward.x, 0.0f, elementIdTransform.forward.z);
							tempPosition.Normalize();
							forward.Normalize();
							// Inside rotLength the heading is turned toward the anchor's facing by
							// the angle between them, scaled by one minus the curve of
							// length/rotLength; outside it, the fairy simply faces its heading.
							if(length < _currentRotLength)
							{
								// 目標とのベクトル差を考慮する
								float angle = Vector3.Angle(tempPosition, forward);
								angle *= (1.0f - Api.GetCurveValue(Api.CurveType.Hermite, length / _currentRotLength, Mathf.PI, 0.0f));
								if(Mathf.Abs(angle) > float.Epsilon)
								{
									if(Vector3.Cross(tempPosition, forward)[1] < 0.0f)
									{
										angle = -angle;
									}
									Quaternion look = Quaternion.LookRotation(tempPosition);
									look *= Quaternion.AngleAxis(angle, Vector3.up);
									appactor.getGameObject().transform.rotation = look;
								}
							}
							else
							{
								appactor.getGameObject().transform.rotation = Quaternion.LookRotation(tempPosition);
							}
						}
						appactor.getGameObject().transform.position = nowPosition;
						// During a move sequence only the height is overridden, keeping the offset
						// recorded at its start.
						if(_moveAction == true)
						{
							Vector3 temp = appactor.getGameObject().transform.position;
							appactor.getGameObject().transform.position = new Vector3(temp.x, elementIdTransform.position.y + _moveAttachOffsetY, temp.z);
						}

					}
				}
				// Idleの時だけ視線制御を切るようにしておく
				if(SetLookAt == true)
				{
					// Looks at the player's head element while talking, saying goodbye or bored;
					// in every other case the look-at target is cleared.
					chara.SetLookAtTarget(Ixrelin.Db.Api.GetPlayerName(), ExtensionElementIdDefinition.GetName(ExtensionElementIdDefinition.Index.BODY_HEAD));
				}
				else
				{
					chara.ClearLookAtTarget();
				}
			}
			else
			{
				appactor.getGameObject().transform.position = new Vector3(0,-50,0);
			}
		}
	
		public void Suspend()
		{
			// Must pair with Resume: each Resume adds the handler again, so two Resumes without a
			// Suspend call it twice.
			BgManager.Instance.changeActiveCallback -= ChangeActiveCallback;
		}

		public void Resume()
		{
			// もし bindObject が　true なら 動作しないインスタンスをセットするので
			// 初回起動を行わない。
			if( chara.bindObject ) {
				Animator animator = instance.GetComponent<Animator>();
				animator.enabled = false;
				chara.enabled = false;
			} else {
				Animator animator = instance.GetComponent<Animator>();
				animator.enabled = true;
				chara.EnableMoveControl( true );
				fsm.OnTrigger(FairyFsm.Trigger.Idle);
			}

			BgManager.Instance.changeActiveCallback += ChangeActiveCallback;
		}
		public void ChangeActiveCallback(GameObject obj)
		{
			// A background change snaps the fairy back onto its anchor on the next frame.
			ResetPosition();
		}
		public bool IsValidActor()
		{
			return true;
		}
	}

} // namespace Ixrelin.Field
