using System.IO;
using GameServer;
using Ixrelin.Zone;
using UnityEngine;
using Xunit;

namespace Game.Tests.Runtime
{
	[Collection("MainLoop statics")]
	public class BootTests
	{
		// The boot scene as the Player builds it, over a data folder laid out from gamedata/ with the stand-in
		// server on the ports gamedata/config.txt names: frames run until the title state is reached.
		[Fact]
		public void BootReachesTheTitleState()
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
			using (GameServerHost.Start(Path.Combine(data, "server"), 18443, 18080))
			{
				PlayerLoop.SetDataFolder(data);
				PlayerLoop.ScriptOrder.Clear();
				PlayerLoop.ScriptOrder.AddRange(new[] { "MainLoop", "MainLoopMiddle", "MainLoopEnd" });
				GameObject scene = new GameObject("MainLoop");
				scene.AddComponent<MainLoop>();
				scene.AddComponent<MainLoopMiddle>();
				scene.AddComponent<MainLoopEnd>();

				bool title = false;
				for (int frame = 0; frame < 3000 && !title; frame++)
				{
					PlayerLoop.RunFrame(1f / 30f);
					title = ZoneStateMachine.Instance.GetZoneState() == ZoneStateMachine.ZoneState.ZoneState_TITLE_IDLE;
				}
				Assert.True(title, "boot stopped in " + ZoneStateMachine.Instance.GetZoneState());
			}
		}
	}
}
