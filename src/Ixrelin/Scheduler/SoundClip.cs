/*
 * Plays a sound for the clip unless the cut-scene is skipping. The sound is bound to a proxy actor
 * when there is one and played directly otherwise. OnIdle tracks the handle: it ends the clip when
 * the sound is gone, pauses loops while skipping and stops one-shots when skipping begins. OnExit
 * stops the sound only when stopOnExit is set. Otherwise the clip is Auto and runs until the sound
 * ends.
 */
using Ixrelin.Sound;

namespace Ixrelin.Scheduler
{
	public class SoundClip : ResizableClip
	{
		public string bindElement = string.Empty;

		public string PackName;

		public string SoundName;

		public bool stopOnExit;

		public bool moveWithBindtarget;

		public bool gayaVoice;

		public int fadeInMSec;

		public int fadeOutMSec;

		private bool bInited;

		private int sound_handle;

		protected override void OnEnter(ClipParameter clipParameter)
		{
			if (!CutScenePlayer.Instance.IsSkipping())
			{
				ScheduleActor actor = clipParameter.GetActor(this.actorIndex);
				if (actor is ProxyActor)
				{
					this.sound_handle = (actor as ProxyActor).CreateSound(this.PackName, this.SoundName, this.bindElement, this.moveWithBindtarget, this.fadeInMSec, this.gayaVoice);
				}
				else
				{
					string soundResourceName = Api.GetSoundResourceName(this.PackName);
					// gayaVoice selects the cut-voice category; otherwise the sound plays as
					// DireSe.
					SoundManager.SoundCategory category = (!this.gayaVoice) ? SoundManager.SoundCategory.DireSe : SoundManager.SoundCategory.CutVoice;
					this.sound_handle = Api.CreateSound(category, soundResourceName, this.SoundName, 1f, this.fadeInMSec, 0, false, -1, 1f);
				}
				if (!this.stopOnExit)
				{
					this.SubStatus = ClipSubStatus.Auto;
				}
			}
			// Set even when skipping, so the next idle call is consumed without checking the
			// sound.
			this.bInited = true;
		}

		protected override void OnIdle(ClipParameter clipParameter)
		{
			// A handle of 0 means no sound, so idle does nothing.
			if (this.sound_handle > 0)
			{
				// The first idle after enter returns early, so the existence check starts one call
				// later.
				if (this.bInited)
				{
					this.bInited = false;
					return;
				}
				if (!Api.IsSoundExist(this.sound_handle))
				{
					this.sound_handle = 0;
					this.SubStatus = ClipSubStatus.Normal;
					return;
				}
				// Loops are paused while skipping and resumed when skipping ends; one-shots are
				// stopped instead.
				if (Api.IsSoundLoop(this.sound_handle))
				{
					if (CutScenePlayer.Instance.IsSkipping())
					{
						if (!Api.IsPaused(this.sound_handle))
						{
							Api.PauseSound(this.sound_handle, true, 0);
						}
					}
					else if (Api.IsPaused(this.sound_handle))
					{
						Api.PauseSound(this.sound_handle, false, 0);
					}
				}
				else if (CutScenePlayer.Instance.IsSkipping())
				{
					Api.StopSound(this.sound_handle, 0);
				}
			}
		}

		protected override void OnExit(ClipParameter clipParameter)
		{
			// With stopOnExit false, the sound outlives the clip, and OnIdle ends the clip when it
			// finishes.
			if (this.sound_handle > 0 && this.stopOnExit)
			{
				Api.StopSound(this.sound_handle, this.fadeOutMSec);
				this.sound_handle = 0;
			}
		}
	}
}
