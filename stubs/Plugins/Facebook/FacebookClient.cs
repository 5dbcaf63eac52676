// Stand-in for the social-network SDK: nobody is signed in on this machine (see README).
using System;
using System.Collections;
using System.Collections.Generic;

namespace Ixrelin.Network
{
	/// <summary>
	/// Stand-in for the social network client, which wraps the social network SDK. There is no such
	/// service on this machine: the client initializes, but nobody is ever signed in, so login and
	/// every request that needs a signed-in user fail.
	/// </summary>
	public static class FacebookClient
	{
		private static bool s_Initialized = false;

		public static bool IsInitialized
		{
			get { return s_Initialized; }
		}

		public static bool IsLoggedIn
		{
			get { return false; }
		}

		public static string UserId
		{
			get { return null; }
		}

		public static void Init()
		{
			s_Initialized = true;
		}

		public static void Logout()
		{
		}

		public static IEnumerator Login()
		{
			return NotSignedIn();
		}

		public static IEnumerator GetAppRequests(List<FacebookRequest> requests)
		{
			return NotSignedIn();
		}

		public static IEnumerator DeleteRequest(string requestId)
		{
			return NotSignedIn();
		}

		public static IEnumerator GetInvitableFriends(List<FacebookUser> friends)
		{
			return NotSignedIn();
		}

		public static IEnumerator GetFriends(List<FacebookUser> friends)
		{
			return NotSignedIn();
		}

		public static IEnumerator AppRequest(string message, string[] to, string data, string title, Reference<FacebookAppRequest> response)
		{
			return NotSignedIn();
		}

		private static IEnumerator NotSignedIn()
		{
			if (!IsLoggedIn)
			{
				throw new InvalidOperationException("No social network service on this machine");
			}
			yield break;
		}
	}
}
