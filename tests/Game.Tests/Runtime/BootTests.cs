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
		// server on the ports gamedata/config.txt names, frames at the Player's pace. INIT_GAME goes through
		// (the GUI packs are blank placeholders) while the login chain runs; with no AES key (hidden data) the
		// login ends in NetworkManager's error code 12, and INIT_SERVER's checks take the connection-failure
		// branch: the reconnect prompt, which then waits for an answer.
		[Fact]
		public void BootEndsAtTheReconnectPromptOfTheServerChecks()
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
			const int RECONNECT = 1;	// ZoneInitServerState_RECONNECT
			ZoneStateMachine zone = ZoneStateMachine.Instance;
			using (GameServerHost.Start(Path.Combine(data, "server"), 18443, 18080))
			{
				PlayerLoop.SetDataFolder(data);
				PlayerLoop.ScriptOrder.Clear();
				PlayerLoop.ScriptOrder.AddRange(new[] { "MainLoop", "MainLoopMiddle", "MainLoopEnd" });
				GameObject scene = new GameObject("MainLoop");
				scene.SetActive(false);
				scene.AddComponent<MainLoop>();
				scene.AddComponent<MainLoopMiddle>();
				scene.AddComponent<MainLoopEnd>();
				scene.SetActive(true);

				for (int frame = 0; frame < 900 && !(zone.GetZoneState() == ZoneStateMachine.ZoneState.ZoneState_INIT_SERVER_IDLE && zone.GetZoneStateStep() == RECONNECT); frame++)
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
			Assert.Equal(RECONNECT, zone.GetZoneStateStep());
			Assert.True(Ixrelin.Network.Api.IsSessionError());
			Assert.Equal(12, Ixrelin.Network.Api.GetSessionErrorCode());
			Directory.Delete(data, true);
		}
	}
}
