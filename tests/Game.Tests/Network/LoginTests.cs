using System;
using System.IO;
using GameServer;
using Ixrelin.Network;
using Xunit;

namespace Game.Tests.Network
{
	// The game-server client against the stand-in server, over plain records and over the handshake.
	[Collection("Network")]
	public class LoginTests : IDisposable
	{
		readonly GameServerHost server = GameServerHost.Start(Path.Combine(AppContext.BaseDirectory, "no-files"), 0, 0, null, 4);

		public void Dispose()
		{
			server.Dispose();
		}

		IxrelinClient Client(bool encrypted = false)
		{
			return new IxrelinClient("127.0.0.1", server.GamePort, encrypted) { ConnectTimeout = 5000 };
		}

		Guid Login(Guid user, Guid password)
		{
			return Client().Login(user, password, "device", "gpu", "gl", "os");
		}

		[Fact]
		public void NewAccountRegistersThenLogsInWithTheSameIds()
		{
			Guid user = Guid.NewGuid(), password = Guid.NewGuid();
			Assert.Equal(Guid.Empty, Login(user, password));

			var client = Client();
			client.Register(user, password);
			Assert.Equal("127.0.0.1", client.HostName);

			Guid session = Login(user, password);
			Assert.NotEqual(Guid.Empty, session);
			Assert.Equal(user, IxrelinClient.GetUserId());
			Assert.Equal(password, IxrelinClient.GetPassword());

			var save = new IxrelinClient("127.0.0.1", server.GamePort, false) { SessionId = session }
				.StartAction((uint)ActionType.ActionType_INIT, 0, 0, 0, string.Empty, -1, -1, -1, 0, 0, 0);
			Assert.Equal(7, BitConverter.ToInt16(save, 0));
			// The client reads the whole save (its temporary region included) into a DbManager of its own.
			var db = Ixrelin.Db.DbManager.Instance;
			Ixrelin.Db.DbManager.Instance = new Ixrelin.Db.DbManager();
			try { Ixrelin.Db.DbManager.Instance.ServerToClientServerSaveData(save); }
			finally { Ixrelin.Db.DbManager.Instance = db; }
		}

		[Fact]
		public void TheDeviceThatLoggedInLastOwnsTheSave()
		{
			Guid user = Guid.NewGuid(), password = Guid.NewGuid();
			Client().Register(user, password);
			string first = Ixrelin.App.Api.GetMd5FromString("first"), device = NetworkManager.deviceId;
			var db = Ixrelin.Db.DbManager.Instance;
			Func<Guid, bool> otherDevice = session =>
			{
				NetworkManager.deviceId = first;
				Ixrelin.Db.DbManager.Instance = new Ixrelin.Db.DbManager();
				Ixrelin.Db.DbManager.Instance.ServerToClientServerSaveData(
					new IxrelinClient("127.0.0.1", server.GamePort, false) { SessionId = session }
						.StartAction((uint)ActionType.ActionType_INIT, 0, 0, 0, string.Empty, -1, -1, -1, 0, 0, 0));
				return Ixrelin.Db.Api.IsOtherDeviceData();
			};
			try
			{
				NetworkManager.deviceId = first;
				Guid session = Login(user, password);
				Assert.False(otherDevice(session));

				NetworkManager.deviceId = Ixrelin.App.Api.GetMd5FromString("second");
				Login(user, password);
				Assert.True(otherDevice(session));
			}
			finally
			{
				Ixrelin.Db.DbManager.Instance = db;
				NetworkManager.deviceId = device;
			}
		}

		[Fact]
		public void ServerErrorsArriveWithTheirCode()
		{
			Guid user = Guid.NewGuid(), password = Guid.NewGuid();
			Client().Register(user, password);

			var wrong = Assert.Throws<IxrelinServerException>(() => Login(user, Guid.NewGuid()));
			Assert.Equal(ErrorCode.BadSignature, wrong.Code);

			for (int i = 0; i < 4; ++i)
			{
				Login(user, password);
			}
			var restricted = Assert.Throws<IxrelinServerException>(() => Login(user, password));
			Assert.Equal(ErrorCode.Restricted, restricted.Code);
			Assert.Contains("4", restricted.Message);
		}

		[Fact]
		public void HandshakeWithAnotherServersKeyIsRefusedAtTheFinished()
		{
			// The pre-master secret goes to the other server's key, so this server derives other keys,
			// finds the client's Finished wrong and closes the connection before its own Finished.
			using (var other = GameServerHost.Start(Path.Combine(AppContext.BaseDirectory, "no-files")))
			{
				Ixrelin.SystemConfig.configCollection["game_server_rsa_modulus"] = other.RsaModulus;
				try
				{
					var refused = Assert.ThrowsAny<Exception>(() => Client(true).Login(Guid.NewGuid(), Guid.NewGuid(), "d", "g", "gl", "os"));
					Assert.Equal("Invalid TLS Finished", refused.Message);
				}
				finally { Ixrelin.SystemConfig.configCollection.Remove("game_server_rsa_modulus"); }
			}
		}
	}
}
