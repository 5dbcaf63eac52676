// Stand-in for the social-network SDK: nobody is signed in on this machine (see README).
namespace Ixrelin.Network
{
	/// <summary>
	/// The answer to a sent app request: the id of the request.
	/// </summary>
	public class FacebookAppRequest
	{
		public string Request;
	}
}
