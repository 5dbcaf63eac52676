// Stand-in for the social-network SDK: nobody is signed in on this machine (see README).
using System.Collections.Generic;
using UnityEngine;

namespace Ixrelin.Network
{
	public class FacebookInviteData
	{
		/// <summary>
		/// Fields default to null except To, which starts as an empty list so recipients can be
		/// added directly.
		/// </summary>
		public string Message = null;
		public string Data = null;
		public string Title = null;
		public List<string> To = new List<string>();
	}
}
