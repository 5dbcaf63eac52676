using System;

namespace Ixrelin.Network
{
	/// <summary>
	/// The credentials of one account: the ids the server knows it by and the host that keeps it.
	/// </summary>
	public class AccountData
	{
		public Guid userid;
		public Guid password;
		public string hostname;
	}
}
