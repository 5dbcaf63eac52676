/*
 * Static singleton that owns the input, thread, actor and camera managers and passes each frame
 * phase on to them. Init must run before the phase calls. Each actor phase goes through AppThread,
 * which calls the matching AppActorManager method on the calling thread.
 */
using UnityEngine;

namespace Ixrelin
{
	namespace App
	{

	public class AppManager : IManager
	{
		public static AppManager Instance = new AppManager();
		/// <summary>
		/// Second name for Instance.
		/// </summary>
		public static AppManager _i { get { return Instance; } }

		public AppManager()
		{
		}

		public string Name()
		{
			return "AppManager";
		}

		public void Init()
		{
			//スレッド.
			appThread.Init();
			//コマンド.
			ThreadCommandManager.Instance.Init();
		}

		public void Final()
		{
		}

		/// <summary>
		/// タッチフェーズが飛ぶので入力は毎フレーム呼ぶ.
		/// </summary>
		public void UpdateInput()
		{
			appInput.Update();
		}

		public void Update()
		{
			appThread.WakeUpThread(AppThread.ThreadWorkType.ThreadWorkType_CHARA_UPDATE);
		}

		public void UpdateEnd()
		{
			appThread.WakeUpThread(AppThread.ThreadWorkType.ThreadWorkType_CHARA_UPDATE_END);
		}

		public void LateUpdate()
		{
			appThread.WakeUpThread(AppThread.ThreadWorkType.ThreadWorkType_CHARA_LATE_UPDATE);
		}

		public void LateUpdateEnd()
		{
			appThread.WakeUpThread(AppThread.ThreadWorkType.ThreadWorkType_CHARA_LATE_UPDATE_END);
		}

		public void UpdateCamera()
		{
			cameraManager.LateUpdateEnd();
		}

		/// <summary>
		/// AppThread reaches the actor manager through Instance, so these fields must exist before
		/// any phase call.
		/// </summary>
		public AppThread appThread = new AppThread();
		public AppInput appInput = new AppInput();
		public AppActorManager appActorManager = new AppActorManager();
		public CameraManager cameraManager = new CameraManager();
	}
	}
}
