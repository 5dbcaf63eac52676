namespace Ixrelin.Network
{
	/// <summary>
	/// A user of the social network, as the social network client lists friends.
	/// </summary>
	public class FacebookUser
	{
		public string Id;
	}
}
