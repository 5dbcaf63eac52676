/*
 * Wraps one native sound, driven through SoundManager's static Sd_SoundCtrl calls, in a
 * MonoBehaviour whose transform follows a bind target or the manager's instance root. Init must
 * run first: it takes the sound ID, parents the object and, for Field_3D sounds, pushes the world
 * position. PlaySound then moves the state to Play. While playing, each Update refreshes the 3D
 * position, and once the native sound no longer exists Update asks the manager to destroy the
 * object through its handle. User pause and mute are tracked in separate flags, so enabling the
 * object or unmuting never resumes a sound that is still held by the other.
 */
using UnityEngine;

namespace Ixrelin.Sound
{
	/// <summary>
	/// サウンドオブジェクト
	/// </summary>
	public class SoundObject : MonoBehaviour
	{
		/// <summary>
		/// 状態
		/// </summary>
		private enum Status
		{
			Stop,
			Play,
			Destroy,
		}

		/// <summary>
		/// Starts as Stop by default. Update only acts in Play, and Destroy keeps OnDestroy from
		/// requesting destruction a second time.
		/// </summary>
		Status m_status;
		SoundManager.SoundCategory m_category;

		/// <summary>
		/// 再生タグ
		/// </summary>
		int m_soundID;

		/// <summary>
		/// 識別タグ
		/// </summary>
		int m_handle;
		bool m_b3DSound;
		bool m_bLoop;
		bool m_bUpdated;
		bool m_bPaused;
		bool m_bEvacuated;
		float m_fVolume = 1f;

		/// <summary>
		/// ループ再生中のサウンドかどうか
		/// </summary>
		public bool IsLoop { get { return m_bLoop; } }

		/// <summary>
		/// 3Dサウンドか
		/// </summary>
		public bool Is3DSound { get { return m_b3DSound; } }

		/// <summary>
		/// Updateが呼ばれたチェック
		/// </summary>
		public bool IsUpdated { get { return m_bUpdated; } set { m_bUpdated = value; } }

		/// <summary>
		/// Either a user pause or a mute counts as paused, so OnEnable leaves a muted or
		/// user-paused sound silent.
		/// </summary>
		public bool IsPaused { get { return m_bPaused || m_bEvacuated; } }

		public bool IsEvaculated { get { return m_bEvacuated; } }

		/// <summary>
		/// 音響カテゴリ
		/// </summary>
		public SoundManager.SoundCategory Category { get { return m_category; } }

		/// <summary>
		/// Start
		/// </summary>
		void Start()
		{
		}

		/// <summary>
		/// OnEnable
		/// </summary>
		void OnEnable()
		{
			// An ID of 0 means Init never received a sound, so enable and disable skip the native
			// calls.
			if (m_soundID > 0 && IsPaused == false)
			{
				SoundManager.Sd_SoundCtrl_SetPause(m_soundID, 0, 0);
			}
		}

		/// <summary>
		/// OnDisable
		/// </summary>
		void OnDisable()
		{
			if (m_soundID > 0)
			{
				// Disabling pauses at once with no fade; OnEnable reverses this only when no pause
				// or mute is active.
				SoundManager.Sd_SoundCtrl_SetPause(m_soundID, 1, 0);
			}
		}

		/// <summary>
		/// OnDestroy
		/// </summary>
		void OnDestroy()
		{
			// When Update has already set Destroy and asked for removal, nothing more is done;
			// otherwise the object is being destroyed from outside, so the sound is stopped
			// immediately and the manager entry removed.
			if (m_status != Status.Destroy)
			{
				StopSound(0);
				SoundManager.Instance.DestroySoundObject(m_handle);
			}
		}

		/// <summary>
		/// Update
		/// </summary>
		void Update()
		{
			// The flag is set every frame, so a caller that clears it through IsUpdated can tell
			// whether Update has run since.
			m_bUpdated = true;

			switch (m_status)
			{
				case Status.Play:
					if (m_b3DSound)
					{
						Vector3 pos = this.gameObject.transform.position;
						SoundManager.Sd_SoundCtrl_SetPosition(m_soundID, pos.x, pos.y, pos.z);
					}

					// Once the native side reports that the sound is gone, the status moves to
					// Destroy before the manager removes the object.
					if (IsSoundExit() == false)
					{
						m_status = Status.Destroy;
						SoundManager.Instance.DestroySoundObject(m_handle);
					}
					break;
			}
		}

		/// <summary>
		/// 初期化
		/// </summary>
		/// <param name="arg"></param>
		public void Init(SoundManager.CreateSoundArg arg)
		{
			// A zero ID leaves every field at its default, including m_soundID, so later calls
			// keep passing 0.
			if (arg.soundID == 0)
				return;

			// The handle used with the manager and the native sound ID are the same value.
			m_handle = arg.soundID;
			m_soundID = arg.soundID;
			m_category = arg.category;

			Transform transform = this.gameObject.transform;
			if (arg.bindTarget != null)
			{
				// localPosition is set after parenting, so arg.position is an offset from the bind
				// target or from the instance root.
				transform.parent = arg.bindTarget;
				transform.localPosition = arg.position;
			}
			else
			{
				transform.parent = SoundManager.Instance.InstanceRoot.transform;
				transform.localPosition = arg.position;
			}

			m_b3DSound = arg.category == SoundManager.SoundCategory.Field_3D;
			if (m_b3DSound)
			{
				Vector3 pos = transform.position;
				SoundManager.Sd_SoundCtrl_SetPosition(m_soundID, pos.x, pos.y, pos.z);
			}

			// The loop flag is read once here; MuteSound uses it to pause loops rather than stop
			// them.
			m_bLoop = SoundManager.Sd_SoundCtrl_IsLoop(m_soundID) > 0;
		}

		public void PlaySound(float volume, int transTimeMSec, int offsetTimeMSec)
		{
			SoundManager.Sd_SoundCtrl_Start(m_soundID, offsetTimeMSec);
			SoundManager.Sd_SoundCtrl_SetVolume(m_soundID, volume, transTimeMSec);
			m_status = Status.Play;
			m_fVolume = volume;
		}

		public void StopSound(int transTimeMSec)
		{
			SoundManager.Sd_SoundCtrl_Stop(m_soundID, transTimeMSec);
			// Detaching means the object no longer follows the old parent and is not destroyed
			// along with it; Update removes it once the sound ends.
			this.transform.parent = null;
		}

		public void PauseSound(bool pauseOn, int transTimeMSec)
		{
			m_bPaused = pauseOn;
			// The native call takes 1 to pause and 0 to resume, faded over transTimeMSec.
			SoundManager.Sd_SoundCtrl_SetPause(m_soundID, pauseOn ? 1 : 0, transTimeMSec);
		}

		public bool IsSoundExit()
		{
			// A nonzero native result means the sound still exists.
			return SoundManager.Sd_SoundCtrl_IsExist(m_soundID) != 0;
		}

		/// <summary>
		/// ボリュームを変える
		/// </summary>
		/// <param name="volume"></param>
		/// <param name="transTimeMSec"></param>
		public void SetVolume(float volume, int transTimeMSec)
		{
			SoundManager.Sd_SoundCtrl_SetVolume(m_soundID, volume, transTimeMSec);
			m_fVolume = volume;
		}

		/// <summary>
		/// 再生時間を取得する
		/// </summary>
		/// <returns></returns>
		public int GetPlayTime()
		{
			return SoundManager.Sd_SoundCtrl_GetPlayTime(m_soundID);
		}

		/// <summary>
		/// 音響をミュートする
		/// </summary>
		/// <param name="muteOn"></param>
		/// <param name="transTimeMSec"></param>
		public void MuteSound(bool muteOn, int transTimeMSec)
		{
			// Muting a loop pauses it so it can resume later; a one-shot sound is stopped
			// outright. In both cases the evacuated flag is set.
			if (muteOn)
			{
				if (m_bLoop)
				{
					SoundManager.Sd_SoundCtrl_SetPause(m_soundID, 1, transTimeMSec);
				}
				else
				{
					StopSound(transTimeMSec);
				}
				m_bEvacuated = true;
			}
			else
			{
				// Unmuting resumes playback only when no user pause is in effect; a user pause
				// stays active until PauseSound(false).
				if (m_bPaused == false)
				{
					SoundManager.Sd_SoundCtrl_SetPause(m_soundID, 0, transTimeMSec);
				}

				m_bEvacuated = false;
			}
		}
	}
}
