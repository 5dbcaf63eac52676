using System;
using System.IO;
using System.Net;
using GameServer;
using Ixrelin.Network;
using Ixrelin.Party;
using Xunit;

namespace Game.Tests.Network
{
	[Collection("Network")]
	public class PartyTests : IDisposable
	{
		readonly GameServerHost server = GameServerHost.Start(Path.Combine(AppContext.BaseDirectory, "no-files"), 0, 0, null, 0);

		public void Dispose()
		{
			server.Dispose();
		}

		// A player logged in to the game server (lobby) and, at the address it names, to the
		// party server with its player id (the save's user id, DbManager.ServerSaveData.cs).
		(IxrelinClient lobby, IxrelinPartyClient party, string id) Player()
		{
			Guid user = Guid.NewGuid(), password = Guid.NewGuid();
			var lobby = new IxrelinClient("127.0.0.1", server.GamePort, false) { ConnectTimeout = 5000 };
			lobby.Register(user, password);
			lobby.SessionId = lobby.Login(user, password, "device", "gpu", "gl", "os");
			byte[] save = lobby.StartAction((uint)ActionType.ActionType_NONE, 0, 0, 0, string.Empty, -1, -1, -1, 0, 0, 0);
			string id = Convert.ToHexString(save, 41568, 6).ToLowerInvariant();
			var party = new IxrelinPartyClient(lobby.GetRemoteAddress(), server.GamePort, false) { ConnectTimeout = 5000 };
			party.Login(id, password);
			return (lobby, party, id);
		}

		static PartyHeaderSaveData Header(byte[] data, int offset = 0)
		{
			var header = new PartyHeaderSaveData();
			header.Init();
			header.SetUpData(data, offset);
			return header;
		}

		// A created party is found by the search and by its id; a member joins, the host's stamp
		// reaches the member's poll, and once both leave the party is gone.
		[Fact]
		public void PartyIsCreatedFoundJoinedAndLeft()
		{
			var host = Player();
			var guest = Player();
			PartyHeaderSaveData created = Header(host.party.CreateParty("q0001", 5, 10, 0, 0, 11, "come"));
			int id = (int)created.magic;
			Assert.Equal(("q0001", "come", host.id, 0u), (created.battle_id, created.party_comment, created.userId[0], created.host_index));

			byte[] found = guest.lobby.FindHost(0, 0, 0, 0);
			var list = new FindPartyIdList();
			int offset = list.SetUpData(found);
			Assert.Equal((1u, (uint)id), (list.count, list.partyids[0]));
			Assert.Equal(host.id, Header(found, offset).userId[0]);
			Assert.Equal(IPAddress.Loopback, guest.lobby.GetServerAddress(id));

			Assert.Equal(guest.id, Header(guest.party.JoinParty(id, 1, 0)).userId[1]);
			Assert.Equal(string.Empty, Header(guest.party.JoinParty(id, 3, 0)).userId[3]);
			host.party.UpdateParty(id, 0, 0, 7);
			PartyHeaderSaveData polled = Header(guest.party.UpdateParty(id, 0, 0, uint.MaxValue));
			Assert.Equal((7u, host.id), (polled.commandData.stampId[0], polled.userId[0]));

			Assert.Equal(string.Empty, Header(guest.party.LeaveParty(id, 0)).userId[1]);
			host.party.LeaveParty(id, 0);
			Assert.Equal(IPAddress.Any, guest.lobby.GetServerAddress(id));
		}
	}
}
