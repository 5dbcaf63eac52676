// Stand-in for the social-network SDK: nobody is signed in on this machine (see README).
using System;

namespace Ixrelin.Network
{
	/// <summary>
	/// Thrown by a social network client step that the user cancelled.
	/// </summary>
	public class FacebookCancelledException : Exception
	{
	}
}
