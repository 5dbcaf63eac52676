using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using GameServer;
using Ixrelin.Network;
using Xunit;

namespace Game.Tests.Network
{
	// NetworkManager's login and account file, against the stand-in server. The account file key
	// comes from the native plug-in, which has none to give (hidden data), so these tests set a key
	// of their own.
	[Collection("Network")]
	public class NetworkManagerLoginTests : IDisposable
	{
		const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance;
		readonly GameServerHost server = GameServerHost.Start(Path.Combine(AppContext.BaseDirectory, "no-files"), 0, 0, null, 0);
		readonly string dir = Directory.CreateTempSubdirectory().FullName;
		readonly string accountPath;
		readonly string savedKey = Ixrelin.App.Api.AesKey;

		public NetworkManagerLoginTests()
		{
			typeof(MainLoop).GetField("dataPath", Private).SetValue(null, dir + "/" + Ixrelin.App.Api.GetDataName() + "/");
			Ixrelin.SystemConfig.configCollection["game_server"] = "127.0.0.1:" + server.GamePort;
			Ixrelin.App.Api.AesKey = "0123456789abcdef";
			NetworkManager.refrashAccountKey();
			accountPath = (string)Invoke("GetAccountPath");
			typeof(NetworkManager).GetField("accountPath", Private).SetValue(NetworkManager.Instance, accountPath);
			Ixrelin.Network.Api.ClearSessionError();
			Ixrelin.Network.Api.ClearSessionNoneAccount();
		}

		public void Dispose()
		{
			server.Dispose();
			Ixrelin.App.Api.AesKey = savedKey;
			Ixrelin.SystemConfig.configCollection.Remove("game_server");
			Directory.Delete(dir, true);
		}

		static object Invoke(string method, params object[] args)
		{
			return typeof(NetworkManager).GetMethod(method, Private).Invoke(null, args);
		}

		[Fact]
		public void AccountFileIsWrittenAndReadBack()
		{
			Guid user = Guid.NewGuid(), password = Guid.NewGuid();
			Invoke("WriteAccountData", accountPath, user, password, "127.0.0.1");

			Assert.EndsWith("account-127.0.0.1-" + server.GamePort + ".dat", accountPath);
			Assert.Equal(16 + 96, new FileInfo(accountPath).Length);
			var account = (AccountData)Invoke("ReadAccountData", accountPath);
			Assert.Equal(user, account.userid);
			Assert.Equal(password, account.password);
			Assert.Equal("127.0.0.1", account.hostname);
		}

		[Fact]
		public void LoginKeepsTheNewAccountAndEndsInTheErrorPathAtTheBuiltInKey()
		{
			// The connection is encrypted (IsEncryptNetwork), and the handshake cannot encrypt to
			// the built-in RSA key, a zero placeholder: the login fails with NetworkManager's code 12.
			IEnumerator login = NetworkManager.execLogin(null);
			var clock = Stopwatch.StartNew();
			while (login.MoveNext() && clock.ElapsedMilliseconds < 10000)
			{
				System.Threading.Thread.Sleep(1);
			}

			Assert.True(Ixrelin.Network.Api.IsSessionError());
			Assert.Equal(12, Ixrelin.Network.Api.GetSessionErrorCode());
			Assert.Equal(Guid.Empty, NetworkManager.Instance.sessionId);
			var account = (AccountData)Invoke("ReadAccountData", accountPath);
			Assert.NotEqual(Guid.Empty, account.userid);
			Assert.Equal("127.0.0.1", account.hostname);
		}
	}
}
