/*
 * Drives the field camera from a small array of camera sequences, one slot per
 * CameraSequenceLayer. Setup methods and the ChangeCameraEnd callback put new sequences into those
 * slots, and ChangeCameraEnd is hooked to the zone action executor in the constructor and unhooked
 * in Dispose. Once per frame, LateUpdateEnd checks whether battle, cut-scene or foothold state
 * owns the view. If not, it picks the Telepo layer over Main, advances every non-null sequence,
 * and copies the chosen one's eye, look-at, roll and field of view onto the camera object. When a
 * sequence finishes, NextCameraSequence replaces it in its slot. Suspend and Resume drop and
 * recreate that camera object, and per-frame work is skipped while it is null.
 */
using System;
using UnityEngine;

using Ixrelin.App;
using Ixrelin.Common;
using Ixrelin.Db;
using Ixrelin.Zone;

using Ixrelin.DataSheet;

namespace Ixrelin.Field
{
	/// <summary>
	/// フィールドカメラ制御
	/// </summary>
	public class FieldCameraController : IDisposable
	{
		/// <summary>
		/// Values double as indices into _cameraSequenceList: Telepo is 0, Main is 1 and Max sizes
		/// the array, so None also gets a slot; None as a chosen layer means nothing is applied
		/// this frame.
		/// </summary>
		public enum CameraSequenceLayer
		{
			Telepo,				// テレポ演出用
			Main,				// メイン演出用

			None,

			Max,
		};

		public string			playerName;
		public GameObject		player;
		public FieldActorFsm	playerFsm;
		public CharacterController	charaController;

		public Character		charactor;

		public CameraObject		fieldCamera;
		/// <summary>
		/// Horizontal distance from the character's bounds centre in the test-mode orbit.
		/// </summary>
		public float			offsetZ = 4.0f;
		/// <summary>
		/// Camera height above the character's centre in the test-mode orbit.
		/// </summary>
		public float			offsetY = 1.5f;

		/// <summary>
		/// Null in a slot means that layer is inactive; LateUpdateEnd checks the slots in priority
		/// order.
		/// </summary>
		public	CameraSequence[]	_cameraSequenceList;
		public CameraSequence		MainCameraSequence {
			get { return _cameraSequenceList[(int)CameraSequenceLayer.Main]; }
			set { _cameraSequenceList[(int)CameraSequenceLayer.Main] = value; }
		}
		private			Vector3		_tapOffset;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public FieldCameraController()
		{
			// Length is (int)Max, so every enum value, None included, indexes the array without
			// going out of range.
			_cameraSequenceList = new CameraSequence[(int)CameraSequenceLayer.Max];

			_tapOffset = Vector3.zero;

			// The executor is a singleton, so it holds these handlers until Dispose removes them.
			ZoneActionSequenceExecutor.Instance.changeCameraStartCallback1 += ChangeCameraStart;
			ZoneActionSequenceExecutor.Instance.changeCameraEndCallback1 += ChangeCameraEnd;
		}

		public void Dispose()
		{
			ZoneActionSequenceExecutor.Instance.changeCameraEndCallback1 -= ChangeCameraEnd;
			ZoneActionSequenceExecutor.Instance.changeCameraStartCallback1 -= ChangeCameraStart;
		}

		/// <summary>
		/// 休止
		/// </summary>
		public void	Suspend()
		{
			// Clearing the reference first makes LateUpdateEnd skip camera work and lets Resume
			// create a fresh camera.
			fieldCamera = null;
			Ixrelin.App.Api.RemoveCamera( "FieldCamera" );
		}

		/// <summary>
		/// 復帰
		/// </summary>
		public void	Resume()
		{
			if ( fieldCamera == null )
			{
				// Only creates when none exists, so repeated Resume calls do not make a second
				// "FieldCamera".
				fieldCamera = Ixrelin.App.Api.CreateCamera( "FieldCamera", Ixrelin.App.CameraLayer.CameraLayer_FIELD );
			}
		}

		/// <summary>
		/// 補正
		/// </summary>
		public void	Interporation()
		{
		   if ( fieldCamera != null ) {
				// Restarts interporation on the camera object from zero elapsed time, with a 2.0
				// limit.
				fieldCamera.interporation = true;
				fieldCamera.interporationTime = 0.0f;
				fieldCamera.interporationLimitTime = 2.0f;
			}
		}

		/// <summary>
		/// 位置をリセット
		/// </summary>
		public void	Reset()
		{
			if ( fieldCamera != null && charaController != null && player != null ) {
				// Starts at the character's bounds centre, then moves 3 units back along the
				// player's facing; with identity rotation the camera ends at centre + (0, 0, -3).
				fieldCamera.position = charaController.bounds.center;
				fieldCamera.position += player.transform.rotation * new Vector3( 0.0f, 0.0f, -3.0f );
			}
			else if ( fieldCamera != null ) {
				// Fixed fallback position, used when the camera exists but the character
				// controller or player is missing.
				fieldCamera.position = new Vector3( 0.0f, 5.0f, -5.0f );
			}
		}

		/// <summary>
		/// カメラシーケンスのレイヤー解放
		/// </summary>
		/// <param name="layer">タイプ</param>
		public void ClearCameraSequenceLayer( CameraSequenceLayer layer )
		{
			// Clearing Telepo lets LateUpdateEnd fall back to Main on the next frame; clearing
			// Main lets the idle setup run once the executor is done.
			_cameraSequenceList[(int)layer] = null;
		}

		/// <summary>
		/// カメラ演出終了検査
		/// </summary>
		/// <returns></returns>
		public bool IsEnd()
		{
			// Looks only at the Main layer and needs it to be non-null; the Telepo layer is not
			// considered.
			return MainCameraSequence.End;
		}

		/// <summary>
		/// カメラ演出経過時間を取得
		/// </summary>
		/// <returns></returns>
		public PreciseTime GetTotalTime()
		{
			return MainCameraSequence.GetTotalTime();
		}

		//		外部アクションから呼ばれる
		public void ChangeCameraStart()
		{
		}

		//		カメラアクション終了
		public void ChangeCameraEnd()
		{
			ActionInfo prevAction = Zone.Api.GetPrevActionCamera();
			ActionInfo currentAction = Zone.Api.GetCurrentActionCamera();
			ActionInfo nextAction = Zone.Api.GetNextActionCamera();

		 	// Only the current action picks the sequence; the previous one is used just to detect
		 	// a mapset change.
		 	if ( currentAction != null )
			{
				// A move either opens a special shot or, when GetMoveEndCount is above zero, a
				// battle-end shot.
				if ( currentAction.ActionType == ActionInfo.Type.Sequence_Move ) {
					var regionData = Ixrelin.Db.Api.GetRegionSaveData();
					var tempData = Ixrelin.Db.Api.GetTemporarySaveData();

					// Sleepの後の移動時は特殊演出を行わない
					if ( Ixrelin.Zone.Api.GetMoveEndCount() <= 0 ) {
						// 特殊演出有効か
						bool enableSpeciaSequence = true;
						// A negative camera mode defers to the route between the current and
						// target gadgets: that route's IntValue05 is used as a situation type when
						// it is above zero.
						if ( currentAction.GetElementAction().GetCameraMode() < 0 ) {
							string route = FieldManager.FindRoute( Ixrelin.Field.Api.GetCurrentGadgetName(), Ixrelin.Field.Api.GetTargetGadgetName() );
							if ( !string.IsNullOrEmpty( route ) ) {
								FullRecordSheet.FullRecord entity = FullRecordSheet.Find( route );
								if ( entity.GetIntValue05() > 0 ) {
									MainCameraSequence = new CameraSequence( (CameraSequence.SituationType)entity.GetIntValue05(), charactor, playerFsm );
									enableSpeciaSequence = false;
								}
							}
						}
						else if ( currentAction.GetElementAction().GetCameraMode() > 0 ) {
							// A positive camera mode is cast straight to SituationType, so mode
							// values share that enum's numbering.
							MainCameraSequence = new CameraSequence( (CameraSequence.SituationType)currentAction.GetElementAction().GetCameraMode(), charactor, playerFsm );
							enableSpeciaSequence = false;
						}

						// Reached for camera mode 0, an empty route, or a route value of zero or
						// less, all of which give MoveStart.
						if ( enableSpeciaSequence ) {
							MainCameraSequence = new CameraSequence( CameraSequence.SituationType.MoveStart, charactor, playerFsm );
						}
					}
					else {
						// A null previous action counts as no mapset change and yields BattleEnd.
						if ( prevAction != null && prevAction.Mapset != currentAction.Mapset ) {
							MainCameraSequence = new CameraSequence( CameraSequence.SituationType.BattleEndChangeMapset, charactor, playerFsm );
						}
						else {
							MainCameraSequence = new CameraSequence( CameraSequence.SituationType.BattleEnd, charactor, playerFsm );
						}
					}
				}

				else if ( currentAction.ActionType == ActionInfo.Type.Sequence_Reward ) {
					// Replaces Main only when one exists and is not already Reward or Reward_Eco,
					// so a running reward shot is not restarted; with Main null nothing is set.
					if ( ( MainCameraSequence != null ) && ( MainCameraSequence.GetSituationType() != CameraSequence.SituationType.Reward ) && ( MainCameraSequence.GetSituationType() != CameraSequence.SituationType.Reward_Eco ) ) {
						MainCameraSequence = new CameraSequence( CameraSequence.SituationType.Reward, charactor, playerFsm );
					}
				}
				else if ( currentAction.ActionType == ActionInfo.Type.Sequence_PreEndReward ) {
					// Same rule as Sequence_Reward, so both action types lead to one Reward shot.
					if ( ( MainCameraSequence != null ) && ( MainCameraSequence.GetSituationType() != CameraSequence.SituationType.Reward ) && ( MainCameraSequence.GetSituationType() != CameraSequence.SituationType.Reward_Eco ) ) {
						MainCameraSequence = new CameraSequence( CameraSequence.SituationType.Reward, charactor, playerFsm );
					}
				}
			}
		}


		//	シチュエーションごとに次の状況に推移
		public static void NextCameraSequence( ref CameraSequence sequence, Character character, FieldActorFsm playerFsm )
		{
			// Maps a finished situation to its follow-up. Opening and transition shots lead into a
			// loop, for example MoveStart becomes Move and Telepo becomes TelepoLoop. Other types
			// restart themselves.
			CameraSequence.SituationType type = CameraSequence.SituationType.Move;
			
			switch( sequence.GetSituationType() )
			{
			case CameraSequence.SituationType.MoveStart:
				type = CameraSequence.SituationType.Move;
				break;
			case CameraSequence.SituationType.BattleEnd:
				type = CameraSequence.SituationType.Move;
				break;
			case CameraSequence.SituationType.IdleStart:
				type = CameraSequence.SituationType.Idle;
				break;
			case CameraSequence.SituationType.FootHoldArrive:
				type = CameraSequence.SituationType.Idle;
				break;
			case CameraSequence.SituationType.FootHoldDeparture:		//添乗モード出発
				type = CameraSequence.SituationType.Move;
				break;
			case CameraSequence.SituationType.EncountBoss:				// ボス扱いのシーケンス終了後は、アイドルを再生するように
				type = CameraSequence.SituationType.EncountNormal;
				break;
			case CameraSequence.SituationType.BattleEndChangeMapset:
				type = CameraSequence.SituationType.Move;
				break;
			case CameraSequence.SituationType.OuterPlayer0BustupSkip:	// バストアップどっかーんが途中なら、引きに
				type = CameraSequence.SituationType.OuterPlayer0;
				break;
			case CameraSequence.SituationType.OuterPlayer1BustupSkip:	// バストアップどっかーんが途中なら、引きに
				type = CameraSequence.SituationType.OuterPlayer1;
				break;
			case CameraSequence.SituationType.Telepo:
				type = CameraSequence.SituationType.TelepoLoop;
				break;
			default:
				// Any type not listed restarts itself, for example a finished Move becomes a new
				// Move and a finished TelepoStart a new TelepoStart.
				type = sequence.GetSituationType();
				break;
			}
			// Always builds a new sequence and writes it through the ref, so callers pass the
			// array slot itself to replace that layer.
			sequence = new CameraSequence( type, character, playerFsm );
		}

		/// <summary>
		/// メインカメラ演出を設定する
		/// </summary>
		/// <param name="situation">状況</param>
		public void	SetupMainCamera( CameraSequence.SituationType situation )
		{
			MainCameraSequence = new CameraSequence( situation, charactor, playerFsm );
		}

		/// <summary>
		/// バトルリザルトのカメラ演出を設定する
		/// </summary>
		public void	SetupBattleResultCamera()
		{
			// Finds the player's actor by the saved player name, looks up its spec in UnitSheet2
			// and casts that record's Flag02 to the situation type.
			AppActor actor = Ixrelin.App.Api.FindAppActor( Ixrelin.Db.Api.GetPlayerName() );
			UnitSheet2.UnitRecord entity = UnitSheet2.Find( actor.getSpec() );
			MainCameraSequence = new CameraSequence( (CameraSequence.SituationType)entity.GetFlag02(), charactor, playerFsm );
		}

		/// <summary>
		/// 添乗0のカメラ演出を設定する
		/// </summary>
		public void	SetupOuterPlayer0Camera()
		{
			// Needs Main to be non-null. From a bust-up or my-view shot it switches to the skip
			// variant, which NextCameraSequence turns into OuterPlayer0 when it ends; otherwise it
			// goes straight to OuterPlayer0.
			if ( MainCameraSequence.GetSituationType() == CameraSequence.SituationType.OuterPlayer0Bustup ||
				 MainCameraSequence.GetSituationType() == CameraSequence.SituationType.OuterPlayer1Bustup || 
				 MainCameraSequence.GetSituationType() == CameraSequence.SituationType.OuterPlayerMy ||
				 MainCameraSequence.GetSituationType() == CameraSequence.SituationType.OuterPlayerMy_Eco
				 ) {
				MainCameraSequence = new CameraSequence( CameraSequence.SituationType.OuterPlayer0BustupSkip, charactor, playerFsm );
			}
			else {
				MainCameraSequence = new CameraSequence( CameraSequence.SituationType.OuterPlayer0, charactor, playerFsm );
			}
		}

		/// <summary>
		/// 添乗1のカメラ演出を設定する
		/// </summary>
		public void	SetupOuterPlayer1Camera()
		{
			// Same rule as SetupOuterPlayer0Camera, resolving to OuterPlayer1 instead.
			if ( MainCameraSequence.GetSituationType() == CameraSequence.SituationType.OuterPlayer0Bustup ||
				 MainCameraSequence.GetSituationType() == CameraSequence.SituationType.OuterPlayer1Bustup || 
				 MainCameraSequence.GetSituationType() == CameraSequence.SituationType.OuterPlayerMy ||
				 MainCameraSequence.GetSituationType() == CameraSequence.SituationType.OuterPlayerMy_Eco
				 ) {
				MainCameraSequence = new CameraSequence( CameraSequence.SituationType.OuterPlayer1BustupSkip, charactor, playerFsm );
			}
			else {
				MainCameraSequence = new CameraSequence( CameraSequence.SituationType.OuterPlayer1, charactor, playerFsm );
			}
		}

		/// <summary>
		/// 添乗バストアップのカメラ演出を設定する
		/// </summary>
		public void	SetupOuterPlayerBustup()
		{
			// Chooses the bust-up for whichever outer player view is active, counting its skip
			// variant. Any other current situation leaves Main unchanged.
			if ( MainCameraSequence.GetSituationType() == CameraSequence.SituationType.OuterPlayer0 || MainCameraSequence.GetSituationType() == CameraSequence.SituationType.OuterPlayer0BustupSkip ) {
				MainCameraSequence = new CameraSequence( CameraSequence.SituationType.OuterPlayer0Bustup, charactor, playerFsm );
			}
			else if ( MainCameraSequence.GetSituationType() == CameraSequence.SituationType.OuterPlayer1 || MainCameraSequence.GetSituationType() == CameraSequence.SituationType.OuterPlayer1BustupSkip ) {
				MainCameraSequence = new CameraSequence( CameraSequence.SituationType.OuterPlayer1Bustup, charactor, playerFsm );
			}
		}

		/// <summary>
		/// 添乗リザルト表示中
		/// </summary>
		public void	SetupOuterViweMy()
		{
			MainCameraSequence = new CameraSequence( CameraSequence.SituationType.OuterPlayerMy, charactor, playerFsm );
		}

		/// <summary>
		/// アイドルカメラ演出を設定する
		/// </summary>
		public void	SetupIdleCamera()
		{
			// LateUpdateEnd can call this every frame while idle, so an idle sequence already
			// running is kept, not restarted.
			if ( ( MainCameraSequence != null ) && MainCameraSequence.IsIdle() ) {
				return;		// 上書きを防ぐ
			}

			MainCameraSequence = new CameraSequence( CameraSequence.SituationType.IdleStart, charactor, playerFsm );
			// If IdleStart is already finished at creation, it moves straight to Idle, because
			// NextCameraSequence maps IdleStart to Idle.
			if( MainCameraSequence.End )
				NextCameraSequence( ref _cameraSequenceList[(int)CameraSequenceLayer.Main], charactor, playerFsm );
		}

		/// <summary>
		/// 隠れたボス演出を設定する
		/// </summary>
		public void	SetupHiddenBoss()
		{
			MainCameraSequence = new CameraSequence( CameraSequence.SituationType.HiddenBoss, charactor, playerFsm );
		}

		/// <summary>
		/// ボス攻撃演出を設定する
		/// </summary>
		public void	SetupHitBoss()
		{
			MainCameraSequence = new CameraSequence( CameraSequence.SituationType.HitBoss, charactor, playerFsm );
		}

		/// <summary>
		/// ワープ演出を設定する
		/// </summary>
		public void	SetupTelepo()
		{
			// Uses its own layer, so Main keeps its state underneath. On ending it becomes
			// TelepoLoop, so the layer stays active until ClearCameraSequenceLayer(Telepo).
			_cameraSequenceList[(int)CameraSequenceLayer.Telepo] = new CameraSequence( CameraSequence.SituationType.Telepo, charactor, playerFsm );
		}

		/// <summary>
		/// ワープ開始演出を設定する
		/// </summary>
		public void	SetupTelepoStart()
		{
			_cameraSequenceList[(int)CameraSequenceLayer.Telepo] = new CameraSequence( CameraSequence.SituationType.TelepoStart, charactor, playerFsm );
		}

		/// <summary>
		/// 宝箱演出を設定する
		/// </summary>
		public void	SetupTresureOpen()
		{
			MainCameraSequence = new CameraSequence( CameraSequence.SituationType.OpenTresure, charactor, playerFsm );
		}

		/// <summary>
		/// ボスを無視して戦う演出を設定する
		/// </summary>
		public void SetupIgnoreBattle()
		{
			// デジョンを設定
			MainCameraSequence = new CameraSequence( CameraSequence.SituationType.Dezion, charactor, playerFsm );
		}

		/// <summary>
		/// LateUpdateの終わりに呼ばれる
		/// </summary>
		public void LateUpdateEnd()
		{
			// The camera is left untouched during cut scenes, during the listed battle steps and
			// on footholds.
			ActionInfo actionInfo = Ixrelin.Zone.Api.GetCurrentActionCamera();
			if ( actionInfo != null ) {
				if ( actionInfo.ActionType == ActionInfo.Type.Sequence_CutScene ) {
					return;
				}
				if ( actionInfo.IsBattle() ) {
					Battle.BattleManager.BattleStep step = Battle.Api.GetBattleStep();
					// In these battle steps the camera is left alone; battle steps not listed here
					// fall through to normal handling.
					if ( 
						 step == Battle.BattleManager.BattleStep.PlayerTurnStart ||
						 step == Battle.BattleManager.BattleStep.PlayerTurn ||
						 step == Battle.BattleManager.BattleStep.EnemyTurnStart ||
						 step == Battle.BattleManager.BattleStep.EnemyTurn ||
						 step == Battle.BattleManager.BattleStep.EscapeCheck ||
						 step == Battle.BattleManager.BattleStep.Escape ||
						 step == Battle.BattleManager.BattleStep.EscapeWait ||
						 step == Battle.BattleManager.BattleStep.ContinueCheck ||
						 step == Battle.BattleManager.BattleStep.MagicStoneCheck ||
						 step == Battle.BattleManager.BattleStep.WaitBuyMagicStone ||
						 step == Battle.BattleManager.BattleStep.Continue ||
						 step == Battle.BattleManager.BattleStep.ContinueWait ||
						 step == Battle.BattleManager.BattleStep.ContinueCheck
					) {
						return;
					}
				}
			}

			// うぇぽんと、or、ガンポイント中は何もしない。
			if ( Ixrelin.Field.Api.IsFieldFootHold() ) {
 				return; 
			}

			// Both objects are needed: the camera to write to and the controller's bounds as the
			// anchor.
			if ( fieldCamera != null && charaController != null ) {
				// テスターだったらキャラの後に回る
                if (Ixrelin.Zone.Api.GetPlayMode() == Zone.ZoneStateMachine.PlayMode.PlayMode_CHARA_TEST ||
                    Ixrelin.Zone.Api.GetPlayMode() == Zone.ZoneStateMachine.PlayMode.PlayMode_EVENT_TEST ||
                    Ixrelin.Zone.Api.GetPlayMode() == Zone.ZoneStateMachine.PlayMode.PlayMode_BATTLE_TEST ||
                    Ixrelin.Zone.Api.GetPlayMode() == Zone.ZoneStateMachine.PlayMode.PlayMode_FOOT_HOLD_TEST ) {
					// Test modes keep the camera's current horizontal bearing from the character.
					// With defaults, a camera at centre + (0, 5, -8) gives direction (0, 0, -1),
					// offset (0, 1.5, -4), and then looks at the centre.
					Vector3 direction = ( fieldCamera.position - charaController.bounds.center );
					direction.Set( direction.x, 0.0f, direction.z );
					direction.Normalize();

					Vector3 offset = direction * offsetZ;
					offset.Set( offset.x, offsetY, offset.z );

					fieldCamera.position = charaController.bounds.center + offset;
					fieldCamera.rotation = Quaternion.LookRotation( charaController.bounds.center - fieldCamera.position );
				}
				else {
					ActionInfo currentActionInfo = Ixrelin.Zone.Api.GetCurrentActionCamera();
					CameraSequenceLayer layer = CameraSequenceLayer.None;
					if( Ixrelin.Field.Api.IsFieldFootHold() )
					{
 						Vector3 footHoldCameraTargetPosition = new Vector3( -6.5f, 0.0f, -10.0f );
						Vector3 forward = charaController.bounds.center - footHoldCameraTargetPosition;
						forward.Set( forward.x, 0.0f, forward.z );
						forward.Normalize();

						Vector3 offset = forward * 18.0f;
						offset.Set( offset.x, offsetY, offset.z );

						fieldCamera.position = footHoldCameraTargetPosition + offset;
						fieldCamera.rotation = Quaternion.LookRotation( footHoldCameraTargetPosition - charaController.bounds.center );
					}
					else if ( _cameraSequenceList[(int)CameraSequenceLayer.Telepo] != null )
					{
						// Telepo outranks Main, so a warp shot overrides the main shot while it is
						// set.
						layer = CameraSequenceLayer.Telepo;
					}
					else if ( MainCameraSequence != null )
					{
						layer = CameraSequenceLayer.Main;
					}
					else if ( Ixrelin.Zone.ZoneActionSequenceExecutor.Instance.IsEnd() || ( currentActionInfo != null && currentActionInfo.ActionType == ActionInfo.Type.Sequence_End ) )
					{
						// Runs only when no layer is active; layer stays None, so the new idle
						// sequence is first applied on the next frame.
						SetupIdleCamera();
					}
					if( layer != CameraSequenceLayer.None )
					{
						// 全レイヤーアップデート
						if ( charactor != null ) {
							// Every non-null layer advances, so Main keeps running under Telepo.
							// With no charactor nothing advances, but the chosen layer is still
							// applied.
							for ( int i = 0; i < _cameraSequenceList.Length; ++i ) {
								if ( _cameraSequenceList[i] != null ) {
									_cameraSequenceList[i].Update( new PreciseTime( App.Api.GetDeltaTime() ), charactor, playerFsm );
								}
							}
						}

						// 適用
						CameraSequence sequence = _cameraSequenceList[(int)layer];
						// The view direction runs from Eye to LookAt, and Roll is then applied
						// about that axis after LookRotation.
						Vector3 direction = sequence.LookAt - sequence.Eye;
						direction.Normalize();

						fieldCamera.position = sequence.Eye;
						fieldCamera.rotation = Quaternion.LookRotation( direction, Vector3.up ) * Quaternion.Euler( 0.0f, 0.0f, sequence.Roll );
						fieldCamera.fieldOfView = sequence.Fov;

						if ( sequence.End ) {
							// A finished layer is replaced in its slot, so the follow-up shot
							// starts on the next frame.
							NextCameraSequence( ref _cameraSequenceList[(int)layer], charactor, playerFsm );
						}
					}
				}
			}
		}
	}
}
