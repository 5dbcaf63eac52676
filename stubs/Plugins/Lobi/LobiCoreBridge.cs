// Stand-in for the video SDK's account bridge: nobody is signed in to the community on this machine.
namespace Beltelio.Lobi.SDK
{
	public static class LobiCoreBridge
	{
		public static bool IsSignedIn() { return false; }
		public static void PrepareExternalId(string encryptedExternalId, string iv, string userName) { }
	}
}
