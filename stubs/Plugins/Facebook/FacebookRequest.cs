// Stand-in for the social-network SDK: nobody is signed in on this machine (see README).
namespace Ixrelin.Network
{
	/// <summary>
	/// An app request the social network client lists for the signed-in user.
	/// </summary>
	public class FacebookRequest
	{
	}
}
