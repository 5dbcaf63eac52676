// Stand-in for the video SDK's frame hook: with no recorder there is no frame to capture.
namespace Beltelio.Lobi.SDK
{
	public static class LobiRec
	{
		public static void CameraPreRender() { }
	}
}
