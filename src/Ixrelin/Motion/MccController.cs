/*
 * Runs cut-scene schedulers in five layers per actor and keeps the motion-bound layers in step
 * with the actor's animation. MccCollection is a global registry of loaded resource packs, keyed
 * by skeleton name and a two-character motion group, and FindSheculeData resolves a "group/name"
 * motion string to schedule data. SetSheduler retires a layer's current scheduler into
 * exitScheduler with a finishing speed, then starts the new one bound to the actor. On the next
 * Update the retired schedulers are run out and disposed before each live layer runs in order;
 * UnInit unbinds and disposes the schedulers still held.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Ixrelin.Motion
{
	internal class MccCollectionInfo{
		/// <summary>
		/// Keyed by the two-character motion group cut from the pack name.
		/// </summary>
		public Dictionary<string, Ixrelin.Loader.ScriptableResourceComponent> mccPackCollection = new Dictionary<string, Ixrelin.Loader.ScriptableResourceComponent>();   // skeletonName/gorupName
		public string skeletionName;
	}

	public class MccCollection {	// skeletoneName
		/// <summary>
		/// The shared registry used by the static load and unload callbacks and by Api.FindMccData.
		/// </summary>
		public static MccCollection Instance = new MccCollection();

		private Dictionary<string /*skeleton name*/,MccCollectionInfo>  skeletionCollection= new Dictionary<string, MccCollectionInfo>();

		/// <summary>
		/// Takes the ScriptableResourceComponent from the loaded GameObject and registers it under
		/// the given name; the tag is not read.
		/// </summary>
		public static void deleteAddMccPack(string name, UnityEngine.Object instance, System.Object tag)
		{
			GameObject		   gameObject   = instance as GameObject;
			var scriptRC     = gameObject.GetComponent<Ixrelin.Loader.ScriptableResourceComponent>();

			Instance.AddMccPack(name, scriptRC);
		}
		public static void deleteRemoveMccPack(string name, UnityEngine.Object instance, System.Object tag)
		{
			Instance.RemoveMccPack(name);
		}
		public void AddMccPack(string name, Ixrelin.Loader.ScriptableResourceComponent mccPack)
		{
			// アーマチュア名_モーショングループ名_バリエーション名
			
			int digLen = "_TA_h00".Length;
			// Example: "Keitai_TA_h00" (13 characters) gives skeleton "Keitai", the first 13 - 7 =
			// 6 characters, and group "TA", 2 characters from index 7. The trailing variation part
			// is not in the key, so a second pack with the same skeleton and group makes
			// Dictionary.Add throw.
			string skeletonName = name.Substring(0, name.Length - digLen);
			string motionGroupName = name.Substring(name.Length - (digLen - 1), 2);
	
			if(!skeletionCollection.ContainsKey(skeletonName))
			{
				MccCollectionInfo info = new MccCollectionInfo();
				info.skeletionName = skeletonName;
				skeletionCollection.Add(skeletonName, info);
			}
			skeletionCollection[skeletonName].mccPackCollection.Add(motionGroupName, mccPack);
		}
		public void RemoveMccPack(string name)
		{
			int digLen = "_TA_h00".Length;
			string skeletonName = name.Substring(0, name.Length - digLen);
			string motionGroupName = name.Substring(name.Length - (digLen - 1), 2);

			// The indexer throws if the skeleton was never added. The skeleton entry is dropped
			// once its last group is removed.
			var skelInfo = skeletionCollection[skeletonName];

			skelInfo.mccPackCollection.Remove(motionGroupName);
			if(skelInfo.mccPackCollection.Keys.Count == 0)
			{
				skeletionCollection.Remove(skeletonName);
			}
		}

		public Ixrelin.Scheduler.CutSceneResourceData FindSheculeData(string skeletion, string motion)		// skeleton "Keitai", motion "TA/TA_XXXX"
		{
			Ixrelin.Scheduler.CutSceneResourceData cutSceneData = null; 

			MccCollectionInfo skelCollection;
			if(skeletionCollection.TryGetValue(skeletion, out skelCollection))
			{
				// "TA/TA_XXXX" looks up group "TA" and resource "TA_XXXX". The result is null when
				// the skeleton or group is not registered, or when the resource is not
				// CutSceneResourceData.
				string[] fields = motion.Split('/');

				Ixrelin.Loader.ScriptableResourceComponent mccPack;
				if(skelCollection.mccPackCollection.TryGetValue(fields[0], out mccPack))
				{
						cutSceneData = mccPack.GetResource(fields[1]) as Ixrelin.Scheduler.CutSceneResourceData;
				}
			}
			return cutSceneData;
		}
	}
	public class MccController {	// actorName

		/// <summary>
		/// These are indices into schedulers; Update runs the live layers in this order after
		/// finishing the retired schedulers.
		/// </summary>
		public enum MccLayer
		{
			MccLayer_RESIDENT = 0,
                       MccLayer_STATE,
                       MccLayer_MOTION,
			MccLayer_EVENT_MOTION,
			MccLayer_ADD_MOTION,
			MccLayer_MAX,
		}

		/// <summary>
		/// One 30 fps frame in seconds; dividing a time in seconds by it gives a count of such
		/// frames.
		/// </summary>
		private const float _internalFrame = 1.0f / 30;
		private MccScheduler[]       schedulers = new MccScheduler[(int)MccLayer.MccLayer_MAX];
		/// <summary>
		/// Schedulers replaced by SetSheduler; each is run out and disposed on the next Update.
		/// </summary>
		private List<MccScheduler> exitScheduler = new List<MccScheduler>();
		private MotionController     motionController;
	
		private string actorName;
		/// <summary>
		/// Found by name on the first SetSheduler. While it cannot be found, SetSheduler does
		/// nothing.
		/// </summary>
		private Ixrelin.App.AppActor appActor;



		public MccController(MotionController motionController_, string actorName_) {
			actorName = actorName_;
			motionController = motionController_;
			for(int i = 0;i < (int)MccLayer.MccLayer_MAX; ++i)
			{
				schedulers[i] = null;
			}
		}
		
		public void SetSheduler(MccLayer layer, Ixrelin.Scheduler.CutSceneResourceData resourceData, string stateName, float deltaSecond = 0)
		{
			if(appActor == null) 
			{
				appActor = Ixrelin.App.Api.FindAppActor(actorName);
			}
			if(appActor == null)
			{
				return;
			}
			
			// 前回終了時の残り時間をはかる
			if(schedulers[(int)layer] != null) {

				// 値調整を行います
				MccScheduler s = schedulers[(int)layer];

				// Update reads this Speed: 0 means use that frame's normal step, a negative value
				// means flush, replay from 0, then step by that many seconds, and a positive value
				// is used as it is.
				float interval = 0; // layerが0,や1など使用時に速度調整が必要ない時は0
				if(layer == MccLayer.MccLayer_MOTION)
				{
					// flushの後に securedMotionController.Update 呼び基底layerのモーションを更新します。
					// CrossFade開始時点のcurrentMotionのplaySecondからscheduler再生終了時点のplaySecondを引いて速度にもとめます
					// シーンスケジューララブロックが中途で終了しているため値がずれ,最押しを行わないと位置がずれています
					Ixrelin.Common.PreciseTime deltaTime = new Ixrelin.Common.PreciseTime(deltaSecond);
					
					float time = motionController.GetPlaySecond(s.stateName, 0);
					// When this delta would pass the block's end, a looping motion gets -time, so
					// Update flushes, replays and steps by the play time. Otherwise CalcFlushSpeed
					// gives the step that reaches the block end.
					if(s.GetLength() < (long)s.TimeLineFrame + deltaTime.Get())
					{
						// 強制flushのフレーム数が一周期に収まっている場合
						if(motionController.IsLoop(0))
						{
							interval = -time;
						}
						else{
							interval = s.CalcFlushSpeed();
						}
					}else{
						// Otherwise the speed is the gap between the animation's play time and the
						// scheduler's timeline, in 30 fps frames, so the scheduler catches up to
						// the animation.
						float schedulerTime = (float)s.TimeLineFrame / Ixrelin.Scheduler.ScheduleTimer.InternalPrecision;

						float currentTime = time - schedulerTime;
						interval = currentTime / _internalFrame;
					}
				}
				s.Speed = interval; 

				exitScheduler.Add(s);
			}
			// The layer is cleared even when no new data is given, so passing null simply retires
			// the current scheduler.
			schedulers[(int)layer] = null ;

			if(resourceData)
			{
				MccScheduler newScheduler = new MccScheduler(resourceData);
				newScheduler.stateName = stateName;
				newScheduler.Reset();
	            Ixrelin.Scheduler.ProxyActor proxyActor = newScheduler.GetActor(0) as Ixrelin.Scheduler.ProxyActor;
	            proxyActor.Bind(appActor);
	
				newScheduler.RequestTo(Ixrelin.Scheduler.SchedulerStatus.Run);
				schedulers[(int)layer] = newScheduler;
			}
		}
		public void Update(float deltaSecond) {

			// 経過時間
			var delta = new Ixrelin.Common.PreciseTime(deltaSecond);
			float time = (float)delta.Get() / Ixrelin.Scheduler.ScheduleTimer.CDevFramePerFrame;

			for(int i = 0 ; i < exitScheduler.Count; ++i)		// あるだけUpdateする
			{
				MccScheduler schedulerL = exitScheduler[i];

				if(schedulerL.Speed == 0)
				{
					schedulerL.Speed = time;
				}else if(schedulerL.Speed < 0) {
					// flushの処理は小数点が発生してしまい、curFrameがスケジューラの終端にたどり着けなかったり、
					// ブレンドの仕方が違く感じるので、かならずブレンド時間ちょうどにどちらもわるようにしました。
					schedulerL.Flush();
					schedulerL.Replay(0);

					float interval = -schedulerL.Speed;
					schedulerL.Speed = interval / _internalFrame;
				}

				// Each retired scheduler gets exactly one Update: it is executed, aborted and
				// executed again, then unbound and disposed, so none survives past this frame.
				schedulerL.Execute();
				schedulerL.AbortSchedule();
				schedulerL.Execute();

				Ixrelin.Scheduler.ProxyActor proxyActor = schedulerL.GetActor(0) as Ixrelin.Scheduler.ProxyActor;
				if(proxyActor != null)
				{
					proxyActor.Unbind();
				}

				schedulerL.Dispose();
			}
			exitScheduler.Clear();

			// MccController_RESIDENT -----------------------------------------------------
			if(schedulers[(int)MccLayer.MccLayer_RESIDENT] != null) {
				schedulers[(int)MccLayer.MccLayer_RESIDENT].Speed = time;
				schedulers[(int)MccLayer.MccLayer_RESIDENT].Execute();
			}
			// MccController_STATE --------------------------------------------------------
			if(schedulers[(int)MccLayer.MccLayer_STATE] != null) {
				schedulers[(int)MccLayer.MccLayer_STATE].Speed = time;
	            schedulers[(int)MccLayer.MccLayer_STATE].Execute();
			}
			
			// MccController_MOTION -------------------------------------------------------　最下レイヤーで速度合わせないといけないレイヤー
            if (schedulers[(int)MccLayer.MccLayer_MOTION] != null) {
	            var schedulerMotion = schedulers[(int)MccLayer.MccLayer_MOTION];

				float calcTime = motionController.GetPlaySecond(schedulerMotion.stateName, 0);

				// This is the scheduler's timeline position in seconds. The step is the gap to the
				// animation's play time, which keeps the two aligned.
				float sDeltaTime = (float)schedulerMotion.TimeLineFrame / Ixrelin.Scheduler.ScheduleTimer.InternalPrecision;

				// 現行モーションの再生フレームとブレンド終了時間をフラッシュしてブレンド終了時の目安とします。
				// CrossFadeが呼ばれても、securedMotionController.Updateまで把握できないため
				float sec = calcTime - sDeltaTime;

				// When this frame would pass the block's end, the scheduler is flushed and, for a
				// looping motion, replayed from 0; the step then becomes the full play time.
				if(schedulerMotion.GetLength() < (long)schedulerMotion.TimeLineFrame + delta.Get()) {
					var schedulerMotion2 = schedulers[(int)MccLayer.MccLayer_MOTION];
					schedulerMotion2.Flush();
					//ループならばリプレイ
					if(motionController.IsLoop(0))
					{
						schedulerMotion2.Replay(0);
					}

					// 最後だからdeltaは0
					sec = calcTime;
				}

			       float speed = sec / _internalFrame;
	               schedulerMotion.Speed = speed;

	               schedulerMotion.Execute();
			}	
			// MccController_EVENT_MOTION ---------------------------------------------------
			if(schedulers[(int)MccLayer.MccLayer_EVENT_MOTION] != null) {
				schedulers[(int)MccLayer.MccLayer_EVENT_MOTION].Speed = time;
	            schedulers[(int)MccLayer.MccLayer_EVENT_MOTION].Execute();
			}
			// MccController_ADD_MOTION ---------------------------------------------------
			if(schedulers[(int)MccLayer.MccLayer_ADD_MOTION] != null) {
				// ADD のレイヤーは基底layerの経過時間とあわせるためには 
				// ブレンドのためにとってある区間(NextMotionによる本体ソースコード側からの上書き区間なしの区間中)
				// でaddLayerを p-1 がもっていた時間以内に終了することを期待します
				// そのためにEndFrameを見て本体ソースコード側からの上書き区間に突入しているか否かを手動で判定します。
				var schedulerMotion = schedulers[(int)MccLayer.MccLayer_ADD_MOTION];

				// Compares against the play time of layer index 2. Once the scheduler's timeline
				// is ahead of it, the layer is flushed and retired through SetSheduler with null
				// data, and is disposed on the next Update.
				float beforeTime = motionController.GetPlaySecond(schedulerMotion.stateName, 2);
				float tg = (float)schedulerMotion.TimeLineFrame / Ixrelin.Scheduler.ScheduleTimer.InternalPrecision;
				float sec = beforeTime - tg;

				if(sec < 0) {
					schedulerMotion.Flush();
					SetSheduler(MccLayer.MccLayer_ADD_MOTION, null, null);
				}else{
					float intervalTime = sec / _internalFrame;
			        schedulerMotion.Speed = intervalTime;
	                schedulerMotion.Execute();
				}
			}
		}
		/// <summary>
		/// Returns an empty sequence for an empty layer instead of null.
		/// </summary>
		public IEnumerable<T> GetClips<T>(MccLayer layer) where T : Ixrelin.Scheduler.ClipBase
		{
		    if(schedulers[(int)layer] != null) {
		        return schedulers[(int)layer].GetClipOf<T>();
		    }

		    return Enumerable.Empty<T>();
		}

		public void SetShortCutInFrame(MccLayer layer, int frame) {
		    if(schedulers[(int)layer] != null) {
		        schedulers[(int)layer].SetShortCutInFrame(frame);
		    }
		}

		// ネイティブ外部参照切れなどが起こりそうなので手動解放する
		public void UnInit() {
			for (int i = 0; i < schedulers.Length; ++i)
			{
				if(schedulers[i] != null) {
	                Ixrelin.Scheduler.ProxyActor proxyActor = schedulers[i].GetActor(0) as Ixrelin.Scheduler.ProxyActor;
					if(proxyActor != null)
					{
		                proxyActor.Unbind();
					}
					schedulers[i].Dispose();
		        }
			}
			// Schedulers still waiting in exitScheduler are disposed here without the unbind step
			// used for the layers.
			for (int i = 0; i < exitScheduler.Count; ++i) {
		        exitScheduler[i].Dispose();
		    }
		}
	}
}
