/*
 * Drives cut-scene playback as the single background loader registered for cut-scene sequence
 * actions. CreateScheduler builds a Scheduler from resource data, wires it to the shared cinema
 * light manager and adds it to the running list. Execute then advances every listed scheduler each
 * tick, at a speed derived from the elapsed time. Finished schedulers are moved aside by
 * RequestRelease and are quit and disposed later in ReleaseScheduler. The loader callbacks read
 * the scheduler count and the _exec and _active flags to tell the zone sequence when the cut scene
 * is over.
 */
using System;
using System.Collections.Generic;
using Ixrelin.Zone;
using Ixrelin.Common;
using Ixrelin.Field;

namespace Ixrelin.Scheduler
{
	public class CutScenePlayer : BackgroundLoader
	{
		private bool _exec;
		private bool _active;
		private Effect.Api.EffectHandle _effectHandle;
		private readonly CinemaLightManager _lightManager = new CinemaLightManager();
		private float _totalSpeed = 1f;
		//戦闘背景やカットシーンの同時に一つ存在する
		public CutScenePlayer()
		{
			// Because registration happens in the constructor, the static instance joins the zone
			// sequence executor as soon as the class is first used.
			ZoneActionSequenceExecutor.Instance.AddBackgourdLoader(ActionInfo.Type.Sequence_CutScene, this);
		}
		private static CutScenePlayer _instance = new CutScenePlayer();
		private readonly List<Scheduler> _schedulers = new List<Scheduler>();
		private readonly List<Scheduler> _waitRelease = new List<Scheduler>();
		private static float _skipSpeed = 128f;
		public static CutScenePlayer Instance { get { return _instance; } }
		public CinemaLightManager LightManager { get { return _lightManager; } }
		public Scheduler CreateScheduler(CutSceneResourceData resourceData)
		{
			Scheduler scheduler = new Scheduler(resourceData);
			List<string> mapsetNameList = resourceData.GetMapsetNameList();
			// The mapset field switches only when at least two background resource names exist,
			// and it uses the first two found.
			if(2 <= mapsetNameList.Count)
			{
				Field.Api.ChangeMapsetField(mapsetNameList[0], mapsetNameList[1]);
			}
			// The light manager receives this scheduler's events until RequestRelease detaches it.
			scheduler.AttachEventListener(_lightManager);
			_schedulers.Add(scheduler);
			// IsEndActionCamera needs this flag, and only Deactive clears it.
			_active = true;
			return scheduler;
		}
		public void RequestRelease(Scheduler scheduler)
		{
			//DisposeはまとめてReleaseSchedulerで行うためここでは廃棄リストにいれるだけ
			if(_schedulers.Remove(scheduler))
			{
				_waitRelease.Add(scheduler);
				scheduler.DetachEventListener(_lightManager);
			}
		}
		public int ScheduleCount { get { return _schedulers.Count; } }
		public Scheduler GetScheduler(int index)
		{
			return _schedulers[index];
		}
		public static float SkipSpeed { get { return _skipSpeed; } set { _skipSpeed = value; } }
		public bool Pause { get; set; }
		public void SetSpeed(float speed)
		{
			_totalSpeed = speed;
		}
		public bool IsSkipping()
		{
			return App.Api.GetTimeEventScale() > 1f;
		}
		public void Execute(float deltaSecond)
		{
			if(Pause)
			{
				return;
			}
			// A zero delta freezes light animation while schedulers exist and does not touch the
			// schedulers.
			if(0f == deltaSecond)
			{
				if(0 < _schedulers.Count)
				{
					_lightManager.SetAnimationSpeed(0f);
				}
				return;
			}
			PreciseTime delta = new PreciseTime(deltaSecond * App.Api.GetTimeScale());
			// Speed times CDevFramePerFrame equals the scaled delta, so a timer advancing by that
			// product moves by exactly the elapsed time. For example, a delta of 3000 units at
			// 1000 units per frame gives speed 3.
			float speed = (float)delta.Get() / ScheduleTimer.CDevFramePerFrame;
			speed *= _totalSpeed;
			for(int i = 0;i < _schedulers.Count;i++)
			{
				Scheduler scheduler = _schedulers[i];
				scheduler.Speed = speed;
				scheduler.Execute();
			}
		}
		public void ReleaseScheduler()
		{
			foreach(Scheduler scheduler in _waitRelease)
			{
				// The quit request takes effect at once, so the scheduler reaches its quit state
				// before Dispose runs.
				scheduler.RequestTo(SchedulerStatus.Quit);
				scheduler.UpdateToRequestStatus();
				scheduler.Dispose();
			}
			_waitRelease.Clear();
		}
		public override void Load(int actionIndex)
		{
			//リソースはアクション開始時にロードする
			_exec = true;
		}
		public override bool IsLoaded(int actionIndex)
		{
			//アクション開始時にロードされているので即完了するようtrue
			return true;
		}
		public override void Active(int actionIndex)
		{
			ActionInfo actionInfo = Zone.Api.GetAction(actionIndex);
			string residentEffectName = actionInfo.GetElementAction().GetOnEffectName();
			// A resident effect is created only when the element action names one.
			if(!string.IsNullOrEmpty(residentEffectName))
			{
				Effect.Api.CreateInstanceArg arg = new Effect.Api.CreateInstanceArg();
				arg.m_strResourceName = Effect.Api.GetResourceName(Effect.Constants.ResourceCategory.Resident, string.Empty);
				arg.m_strSubResource = residentEffectName;
				_effectHandle = Effect.Api.CreateInstance(arg);
			}
		}
		public override void Deactive(int actionIndex)
		{
			Effect.Api.DestroyEffect(_effectHandle);
			_active = false;
			_exec = false;
		}
		public override void Unload(int actionIndex)
		{
		}
		//フィールドに戻った後、初めて見える場所になるFixedCameraActionが終了し、
		//FixedCameraActionから次のActionに遷移するタイミングで呼ばれる
		public override void End(int actionIndex)
		{
			Gui.Api.ChangeFadeColorAlpha(GeneralClip.FADEOUT_INSTANCE_NAME, Gui.Api.GetFadeColor(GeneralClip.FADEOUT_INSTANCE_NAME), 0f, 1f, true);
			Ixrelin.Sound.Api.SetFieldSoundVolume(1f, Ixrelin.Sound.Api.FIELDSOUND_FADE_TIME, false);
		}
		public override bool IsUnloaded(int actionIndex)
		{
			return 0 >= _schedulers.Count;
		}
		public override bool IsEndActionCamera(int actionIndex)
		{
			//カメラアクションシーケンスの有無に関係なく挙動を統一
			const bool active = true;
			// Comparing with the constant is the same as reading _active. The result is true only
			// when every scheduler is gone and CreateScheduler has run since the last Deactive.
			return (0 >= _schedulers.Count && _active == active);
		}
		public override bool IsEndResource(int actionIndex)
		{
			// True once no scheduler runs and Deactive has cleared _exec.
			return (0 >= _schedulers.Count && !_exec);
		}
		//ロードアンロードタイミングを独立して設定する時に、再ロードしないように実装
		//基本的には IsEndActionCamera と同じ実装にして使われないようにして良い
		public override bool IsUnloadable(int actionIndex, string resourceName)
		{
			return IsEndActionCamera(actionIndex);
		}
		public override bool IsRequestNext(int actionIndex)
		{
			return IsEndActionCamera(actionIndex);
		}
	}
}
