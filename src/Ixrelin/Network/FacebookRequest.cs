namespace Ixrelin.Network
{
	/// <summary>
	/// An app request the social network client lists for the signed-in user.
	/// </summary>
	public class FacebookRequest
	{
	}
}
