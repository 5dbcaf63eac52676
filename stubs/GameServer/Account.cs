// One account the stand-in server registered, with everything it keeps for it.
using System;
using System.Collections.Generic;

namespace GameServer
{
	public sealed class Account
	{
		public Guid UserId { get; set; }
		public Guid Password { get; set; }
		/// <summary>The 6-byte id players see and type, as 12 hex digits.</summary>
		public string PlayerId { get; set; }
		public byte[] Save { get; set; }
		/// <summary>The warehouse and party item data in the forms of SaveData; null until first stored.</summary>
		public byte[] WareHouse { get; set; }
		public byte[] PartyItem { get; set; }
		public List<string> Following { get; set; } = new List<string>();
		public string FacebookId { get; set; } = string.Empty;
		public List<string> FacebookFriends { get; set; } = new List<string>();
		public List<string> DeviceTokens { get; set; } = new List<string>();
		public string Device { get; set; } = string.Empty;
		public long LastLogin { get; set; }
	}
}
