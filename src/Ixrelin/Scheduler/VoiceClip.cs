/*
 * Plays VoiceName on entry unless the cut scene is skipping, and keeps the clip in Auto sub-status
 * until the sound handle no longer exists, then sets Normal. Skipping during playback stops the
 * sound so the existence check can end the clip.
 */
using UnityEngine;
using Ixrelin.DataSheet;
using Ixrelin.App;
using Ixrelin.Sound;


namespace Ixrelin.Scheduler
{
	// ボイス再生
	public class VoiceClip : ResizableClip
	{
		public string VoiceName;
		private int sound_handle;

		public VoiceClip()
		{
		}

		protected override void OnEnter( ClipParameter clipParameter )
		{
			if ( !CutScenePlayer.Instance.IsSkipping() ) {
				// Without a ProxyActor, the sound comes from the scheduler's voice pack, the same
				// name UnloadClip's voice path builds.
				var proxyActor = clipParameter.GetActor( actorIndex ) as ProxyActor;
				if ( proxyActor != null ) {
					// キャラに付加されているボイスハンドラーで再生
					sound_handle = proxyActor.CreateVoice( VoiceName );
				}
				else {
					var job_name = Db.Api.GetEquipment( Db.Api.GetCurrentCardDeck(), Db.Api.EQUIPMENT_TYPE.EQUIPMENT_TYPE_JOB );
					var job = Ixrelin.DataSheet.RecordSheet9.Find( job_name );
					// This flag is true only when the job record exists and its GetDuration()
					// returns 1.
					var is_name = job == null ? false : (job.GetDuration() == 1);
					var packname = clipParameter.Scheduler.Name + "Voice__" + App.Api.GetVoice();
					sound_handle = Sound.Api.CreateSound(Sound.SoundManager.SoundCategory.Voice, packname, VoiceName, 1, 0, 0, is_name, -1, 1);
				}
				SubStatus = ClipSubStatus.Auto;
			}
		}

		protected override void OnIdle( ClipParameter clipParameter )
		{
			// A handle of zero or less means no sound is tracked, so idle does nothing.
			if ( sound_handle > 0 ) {
				if ( !Sound.Api.IsSoundExist( sound_handle ) ) {
					sound_handle = 0;
					SubStatus = ClipSubStatus.Normal;
				}
				else if ( CutScenePlayer.Instance.IsSkipping() ) {
					Sound.Api.StopSound( sound_handle, 0 );
				}
			}
		}

		protected override void OnExit( ClipParameter clipParameter )
		{
		}
	}
}
