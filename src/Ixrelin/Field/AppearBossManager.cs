/*
 * Runs the boss appearance for the Sequence_AppearBoss and Sequence_HitBossVisibleModel action
 * types as their background loader in ZoneActionSequenceExecutor. Two state machines advance in
 * Update. The resource step loads the boss chara spec after Load and unloads it after Unload,
 * polling the loader task id. The presentation step, started by Active, goes from the timer wait
 * through hiding the display to End. Active spawns the boss actor along the start-to-end path,
 * resets the player, sets up the camera, shows the display and plays a sound; End removes the
 * actor and restores the idle camera. Update must keep being called for either machine to move on.
 */
using System;

using UnityEngine;

using Ixrelin.Debug;
using Ixrelin.Sound;
using Ixrelin.Common;
using Ixrelin.Battle;
using Ixrelin.Db;
using Ixrelin.DataSheet;

using Ixrelin.Zone;
using Ixrelin.App;
using Ixrelin.Loader;

namespace Ixrelin.Field
{
    public class AppearBossManager:BackgroundLoader, IDisposable
    {
        public enum Step
        {
            None,
            TimerWait,
            HideWait,
            End,
        }
		/// <summary>
		/// One instance registers itself for both action types and subscribes two callbacks;
		/// Dispose must run to unsubscribe, because the executor's events keep references to this
		/// object until then.
		/// </summary>
		public AppearBossManager()
		{
			ZoneActionSequenceExecutor.Instance.AddBackgourdLoader( ActionInfo.Type.Sequence_AppearBoss, this );
			ZoneActionSequenceExecutor.Instance.AddBackgourdLoader( ActionInfo.Type.Sequence_HitBossVisibleModel, this );
			ZoneActionSequenceExecutor.Instance.changeActionEndCallback1 += changeActionEnd;
			ZoneActionSequenceExecutor.Instance.changeCameraEndCallback1 += changeCameraEnd;
		}

		/// <summary>
		/// Active creates the actor under this name and End removes it under the same name, so both
		/// must use one value.
		/// </summary>
		public static string s_actorName = "bossActor";

        public void Dispose()
        {
			ZoneActionSequenceExecutor.Instance.changeActionEndCallback1 -= changeActionEnd;
			ZoneActionSequenceExecutor.Instance.changeCameraEndCallback1 -= changeCameraEnd;
        }
		public void changeActionEnd()
		{
		}
		public void changeCameraEnd()
		{
        }

		/// <summary>
		/// Only requests a load; the load call itself is made on the next Update, and IsLoaded
		/// stays false until that task id disappears.
		/// </summary>
		public override void Load( int actionIndex )
		{
			_resourceStep = ResourceStep.Load;
        }
		public override bool IsLoaded( int actionIndex ) 
		{
			return ( _resourceStep == ResourceStep.EndRequestWait ) ? true : false;
		}
		public override void Active( int actionIndex )
		{
			// The timer restarts at zero on each activation, so the display time is measured from
			// here.
			_timer = new PreciseTime( 0L );
			Ixrelin.Gui.Api.SetFieldMenuMode( GuiFieldMenu.Mode.ViewFull, true );

			var action = Ixrelin.Zone.Api.GetAction( actionIndex );
            
			// 出現ボスのセットアップ
			var args = new GameInstanceManager.CreateInstanceArg();
			args.resource = SequenceAction.GetViewModelCharaSpec( Api.GetTargetGadgetName() );
			args.callback = AppManager._i.appActorManager.delegateCreateActor;
			var callbackArg = new delegateCreateActorArg();
            callbackArg.spec = SequenceAction.GetViewModelCharaSpec(Api.GetTargetGadgetName());
            callbackArg.mode = ActorMode.ActorMode_FIELD;
			callbackArg.fieldType = FieldControllerType.FieldControllerType_MONSTER;
            callbackArg.cinemaType = CinemaControllerType.CinemaControllerType_NONE;
			callbackArg.battleType = BattleControllerType.BattleControllerType_NONE;
			callbackArg.talkType = TalkControllerType.TalkControllerType_NONE;
            callbackArg.battleCharaSpec = SequenceAction.GetViewBattleCharaSpec(Api.GetTargetGadgetName() );

			// モンスターの位置をセット
			var startPmarker = Api.FindPositionMarker("MoveStart");
			var endPmarker = Api.FindPositionMarker("MoveEnd");
			var between = endPmarker.position - startPmarker.position;
			between.Normalize();
			var forward = -between;
			Vector3 pos = between;
			float len = 10.0f;
			UnitSheet2.UnitRecord appearBoss = Ixrelin.DataSheet.UnitSheet2.Find(SequenceAction.GetViewModelCharaSpec(Api.GetTargetGadgetName()));
			// The length is 10 unless the unit record's value exceeds 0.01, so zero or negative
			// data keeps 10.
			float occurLen = appearBoss.GetValue23();
			if( occurLen > 0.01f )
			{
				len = occurLen;
			}
			pos.Scale( new Vector3(len, len, len) );
			callbackArg.pos = startPmarker.position + pos;
			// 出現ボスの地面の高さを合わせる
			RaycastHit hit;
			// Casts down from one unit above the spawn point, for up to 10 units, against the Phy
			// Bg layer only; if nothing is hit the height from the path is kept.
			int layerMask = 1 << LayerMask.NameToLayer("Phy Bg");
			if (Physics.Raycast(callbackArg.pos + Vector3.up, -Vector3.up, out hit, 10.0f, layerMask))
			{
				callbackArg.pos = hit.point;
			}

			string playerIconMotionName = action.GetElementAction().GetDescription();
			if( ! string.IsNullOrEmpty( playerIconMotionName ) )
			{
				callbackArg.playMotionName = playerIconMotionName;
			}

			// Only the yaw is kept, so the boss faces back toward MoveStart without tilting on a
			// sloped path.
			callbackArg.rot = new Vector3(0.0f, Quaternion.LookRotation(forward).eulerAngles.y, 0.0f);
			args.callbacktag = callbackArg;
			Ixrelin.App.Api.CreateCharaInstanceCommand( s_actorName, args );

			// プレイヤーをリセット
			AppActor playerActor = Ixrelin.App.Api.FindAppActor( Db.Api.GetPlayerName() );
			FieldPlayerActor player = playerActor.actors[0] as FieldPlayerActor;
			player.ResetPosition();
			player.OnIdle();

			// カメラをセットアップ
			FieldManager.Instance.fieldCameraController.SetupHitBoss();

			// 演出指定格パネルを表示
			string camera = string.Empty;
			string cameraName = action.GetElementAction().GetName();
			if( ! string.IsNullOrEmpty( cameraName ) )
			{
				camera = cameraName;
			}
			// Update reads the same HitBossDisplayTime setting with the same 3.0 argument, so the
			// time given to the display matches the timer wait.
			Ixrelin.Gui.Api.CreateHitBossDisplay( camera, Api.GetResidentFloat( "HitBossDisplayTime", 3.0f ) );

			// SEを鳴らす
			Sound.Api.CreateSound( Sound.SoundManager.SoundCategory.Gui, Sound.Api.GetSoundResourceName( "Resident" ), "system_se_kyouteki_pop", 1.0f, 0, 0, false, -1, 1.0f );

			_step = Step.TimerWait;
		}
		public override void Deactive( int actionIndex )
		{
		}
		/// <summary>
		/// _loadSpec is true only from the Update that issues a load until an Update sees
		/// ResourceStep.None, so Unload does nothing when no load was issued.
		/// </summary>
		public override void Unload( int actionIndex )
		{
			if( _loadSpec )
			{
				_resourceStep = ResourceStep.Unload;
			}
		}
		/// <summary>
		/// Puts the presentation step back to None, after which IsUnloadable, which needs Step.End,
		/// returns false; callers must ask it before calling End.
		/// </summary>
		public override void End( int actionIndex )
		{
			var args = new GameInstanceManager.RemoveInstanceArg();
			args.callback = AppManager._i.appActorManager.delegateRemoveActor;
			args.callbacktag = null;
			Ixrelin.App.Api.RemoveCharaInstanceCommand( s_actorName, args );
            
			FieldManager.Instance.fieldCameraController.SetupIdleCamera();

			_step = Step.None;
		}
		public override bool IsUnloaded( int actionIndex )
		{
			return ( _resourceStep == ResourceStep.None ) ? true : false;
		}
		public override bool IsUnloadable( int actionIndex, string resourceName )
		{
			// Compares by enum order: the presentation must have reached End and the resource step
			// must be EndRequestWait or later, so reordering either enum changes this test.
			if( _step >= Step.End && _resourceStep >= ResourceStep.EndRequestWait )
			{
				return true;
			}
			else
			{
				return false;
			}
		}
		public override bool IsEndActionCamera( int actionIndex ) 
		{
			return ( _step == Step.End ) ? true : false;
		}
		public override bool IsEndResource( int actionIndex )
		{
			return true;
		}
		public override bool IsRequestNext( int actionIndex )
		{
			return IsEndActionCamera( actionIndex );
		}
		public void Update( PreciseTime delta )
		{
			switch( _step )
			{
				case Step.None:
					break;
				case Step.TimerWait:
				{
					_timer += delta;

					float hitBossDisplayTime = Api.GetResidentFloat("HitBossDisplayTime", 3.0f); 
					// Example: with the setting at 3.0, the display is destroyed on the first
					// Update whose accumulated time passes 3 seconds, and HideWait then polls
					// until the GUI reports it finished.
					if (_timer.GetSecond() > hitBossDisplayTime)
					{
						Ixrelin.Gui.Api.DestroyHitBossDisply();
						_step = Step.HideWait;
					}
				}
				break;
				case Step.HideWait:
				{
					if( Ixrelin.Gui.Api.IsHitBossDisplyFinish() )
					{
						_step = Step.End;
					}
				}
				break;
				case Step.End:
					break;
			}

			switch( _resourceStep )
			{
				case ResourceStep.None:
					// _loadSpec is cleared on every Update while the resource machine is idle.
					_loadSpec = false;
					break;
				case ResourceStep.Load:
					_taskid = Ixrelin.Loader.Api.LoadCharaSpec( SequenceAction.GetViewModelCharaSpec( Api.GetTargetGadgetName() ) );
					_resourceStep = ResourceStep.LoadWait;
					_loadSpec = true;
					break;
				case ResourceStep.LoadWait:
					// Loading counts as done once the task id is no longer registered; the machine
					// then stays at EndRequestWait, which IsLoaded reports.
					if( ! Ixrelin.App.Api.IsExistTaskId( _taskid ) )
					{
						_resourceStep = ResourceStep.EndRequestWait;
					}
					break;
				case ResourceStep.EndRequestWait:
					break;
				case ResourceStep.Unload:
					_taskid = Ixrelin.Loader.Api.UnLoadCharaSpec( SequenceAction.GetViewModelCharaSpec( Api.GetTargetGadgetName() ) );
					_resourceStep = ResourceStep.UnloadWait;
					break;
                case ResourceStep.UnloadWait:
                    // Unloading mirrors loading and returns to None, which IsUnloaded reports and
                    // from which a new Load can start.
                    if (!Ixrelin.App.Api.IsExistTaskId(_taskid))
                    {
                        _resourceStep = ResourceStep.None;
                    }
                    break;
            }
        }

		/// <summary>
		/// Member order matters, because IsUnloadable compares these values with &gt;=.
		/// </summary>
		public enum ResourceStep
		{
			None,
			Load,
			LoadWait,
			EndRequestWait,
			Unload,
			UnloadWait,
		}
		public ResourceStep _resourceStep;

		private Step _step;
		private bool _loadSpec;
		private uint _taskid;
		private PreciseTime _timer;
	}
}
