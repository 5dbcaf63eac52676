using System.IO;
using System.Threading;
using GameServer;
using Ixrelin.App;
using Ixrelin.Zone;
using UnityEngine;
using Xunit;

namespace Game.Tests.Runtime
{
	[Collection("MainLoop statics")]
	public class BootTests
	{
		// The boot scene as the Player builds it, over a data folder laid out from gamedata/ with the stand-in
		// server on the ports gamedata/config.txt names and its RSA modulus in the settings, frames at the Player's
		// pace. INIT_GAME goes through (the GUI packs are blank placeholders) while the login chain runs over the
		// encrypted connection: the login writes the account file, the server knows no such account, and the data
		// sheets and texts load. INIT_SERVER's checks then open the user-policy prompt, which waits for an answer
		// from the system menu, whose prefab is not shipped.
		[Fact]
		public void BootEndsAtTheUserPolicyPromptOfANewAccount()
		{
			string source = null;
			for (DirectoryInfo d = new DirectoryInfo(System.AppContext.BaseDirectory); d != null && source == null; d = d.Parent)
			{
				if (File.Exists(Path.Combine(d.FullName, "Game.csproj"))) { source = Path.Combine(d.FullName, "gamedata"); }
			}
			string data = Path.Combine(Path.GetTempPath(), "rt-boot-" + System.Guid.NewGuid().ToString("N"));
			foreach (string f in Directory.GetFiles(source, "*", SearchOption.AllDirectories))
			{
				string to = Path.Combine(data, Path.GetRelativePath(source, f));
				Directory.CreateDirectory(Path.GetDirectoryName(to));
				File.Copy(f, to);
			}
			const int SETUP_WAIT = 24;	// ZoneInitServerState_SETUP_WAIT
			ZoneStateMachine zone = ZoneStateMachine.Instance;
			using (GameServerHost server = GameServerHost.Start(Path.Combine(data, "server"), 18443, 18080))
			{
				File.AppendAllText(Path.Combine(data, "mobius_data", "config.txt"), "game_server_rsa_modulus=" + server.RsaModulus + "\n");
				PlayerLoop.SetDataFolder(data);
				PlayerLoop.ScriptOrder.Clear();
				PlayerLoop.ScriptOrder.AddRange(new[] { "MainLoop", "MainLoopMiddle", "MainLoopEnd" });
				GameObject scene = new GameObject("MainLoop");
				scene.SetActive(false);
				scene.AddComponent<MainLoop>();
				scene.AddComponent<MainLoopMiddle>();
				scene.AddComponent<MainLoopEnd>();
				scene.SetActive(true);

				for (int frame = 0; frame < 900 && !(zone.GetZoneState() == ZoneStateMachine.ZoneState.ZoneState_INIT_SERVER_IDLE && zone.GetZoneStateStep() == SETUP_WAIT); frame++)
				{
					PlayerLoop.RunFrame(1f / 30f);
					Thread.Sleep(33);
				}
				// The boot stops here: later tests get no frames of it, nor the instance commands the blank
				// packs could not serve.
				Object.DestroyImmediate(scene);
				GameCommandManager.Instance = new GameCommandManager();
			}
			Assert.Equal(ZoneStateMachine.ZoneState.ZoneState_INIT_SERVER_IDLE, zone.GetZoneState());
			Assert.Equal(SETUP_WAIT, zone.GetZoneStateStep());
			Assert.False(Ixrelin.Network.Api.IsSessionError());
			Assert.True(Ixrelin.Network.Api.IsSessionNoneAccount());
			Assert.True(File.Exists(Path.Combine(data, "account-127.0.0.1-18443.dat")));
			Assert.True(Ixrelin.DataSheet.Api.IsExistResidentDatasheet());
			Directory.Delete(data, true);
		}
	}
}
