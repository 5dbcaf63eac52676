using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using GameServer;
using Ixrelin.Network;
using Xunit;

namespace Game.Tests.Network
{
	// NetworkManager's login and account file, against the stand-in server, with the key the native
	// plug-in hands out (as MainLoop.Start takes it) and the server's RSA modulus in the settings.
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
			Ixrelin.SystemConfig.configCollection["game_server_rsa_modulus"] = server.RsaModulus;
			Ixrelin.App.Api.AesKey = Marshal.PtrToStringAnsi(Ixrelin.Common.NativePlugin.getCryKey2(0)).Split(',')[1];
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
			typeof(NetworkManager).GetField("accountPath", Private).SetValue(NetworkManager.Instance, string.Empty);
			Ixrelin.SystemConfig.configCollection.Remove("game_server");
			Ixrelin.SystemConfig.configCollection.Remove("game_server_rsa_modulus");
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

		static void Run(IEnumerator job)
		{
			var clock = Stopwatch.StartNew();
			while (job.MoveNext() && clock.ElapsedMilliseconds < 10000)
			{
				System.Threading.Thread.Sleep(1);
			}
			Assert.False(Ixrelin.Network.Api.IsSessionError());
		}

		[Fact]
		public void NewAccountRegistersAndTheAccountFileLogsInOverTheEncryptedConnection()
		{
			// From an empty folder the login writes new ids to the account file; the server does not
			// know them yet, so the account is registered and the next login reads the file back.
			Run(NetworkManager.execLogin(null));
			Assert.True(Ixrelin.Network.Api.IsSessionNoneAccount());
			var account = (AccountData)Invoke("ReadAccountData", accountPath);

			Run(NetworkManager.execRegister(null));
			Assert.False(Ixrelin.Network.Api.IsSessionNoneAccount());
			Run(NetworkManager.execLogin(null));
			Assert.False(Ixrelin.Network.Api.IsSessionNoneAccount());
			Assert.NotEqual(Guid.Empty, NetworkManager.Instance.sessionId);
			Assert.Equal(account.userid, NetworkManager.Instance.userId);
		}
	}
}
