// Stand-in for the social-network SDK: nobody is signed in on this machine (see README).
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
