// Stand-in for the video SDK's recording bridge. There is no recorder on this machine: recording is
// not supported, capturing never starts, and the post and community views never open.
namespace Beltelio.Lobi.SDK
{
	public static class LobiRecBridge
	{
		public enum LiveWipeStatus
		{
			None,
			InCamera,
		}

		public static bool IsSupported() { return false; }
		public static bool IsCapturing() { return false; }
		public static void StartCapturing() { }
		public static void StopCapturing() { }
		public static void PauseCapturing() { }
		public static void ResumeCapturing() { }
		public static void RemoveUnretainedVideo() { }
		public static void SetMicEnable(bool enabled) { }
		public static void SetMicVolume(float volume) { }
		public static void SetGameSoundVolume(float volume) { }
		public static void SetLiveWipeStatus(LiveWipeStatus status) { }
		public static void SetWipeSquareSize(float size) { }
		public static void SetWipePositionX(float x) { }
		public static void SetWipePositionY(float y) { }
		public static void SetPreventSpoiler(bool prevent) { }
		public static void SetStickyRecording(bool sticky) { }
		public static void SetCapturePerFrame(int frames) { }
		public static void RegisterDismissingPostVideoViewNotification(string gameObjectName, string methodName) { }
		public static void PresentLobiPost(string title, string postDescription, long postScore, string postCategory, string postMetadata) { }
		public static void PresentLobiPlay() { }
		public static void PresentLobiPlay(string userExid, string category, bool letsplay, string metaJson) { }
	}
}
