namespace Ixrelin.Network.Constants
{
	/// <summary>
	/// Session error codes the screens set themselves; NetworkManager sets its own as numbers.
	/// </summary>
	public static class SessionErrorCode
	{
		/// <summary>
		/// The catch-all code, the same one a failed party command sets.
		/// </summary>
		public const int SESSION_ERROR_CODE_UNKNOWN_ERROR = 99999;
	}
}
