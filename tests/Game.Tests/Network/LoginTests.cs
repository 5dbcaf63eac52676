using System;
using System.IO;
using System.Security.Cryptography;
using GameServer;
using Ixrelin.Network;
using Xunit;

namespace Game.Tests.Network
{
	// The game-server client against the stand-in server, over plain records (the encrypted
	// handshake cannot complete: see EncryptedLoginStopsAtTheBuiltInKey).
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
		public void EncryptedLoginStopsAtTheBuiltInKey()
		{
			// The server answers the hello; the client then cannot encrypt its pre-master secret to
			// the built-in RSA key, whose modulus is a zero placeholder.
			Assert.ThrowsAny<CryptographicException>(() => Client(true).Login(Guid.NewGuid(), Guid.NewGuid(), "d", "g", "gl", "os"));
		}
	}
}
