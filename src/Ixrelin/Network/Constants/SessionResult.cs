namespace Ixrelin.Network.Constants
{
	/// <summary>
	/// Session results as the screens compare them with Api.GetSessionResult().
	/// </summary>
	public static class SessionResult
	{
		public const NetworkManager.SessionResultType SESSION_ERROR_NONE = NetworkManager.SessionResultType.SessionResultType_NONE;
	}
}
