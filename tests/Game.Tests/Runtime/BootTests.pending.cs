using System.IO;
using System.Reflection;
using Ixrelin.Zone;
using UnityEngine;
using Xunit;

namespace Game.Tests.Runtime
{
	[Collection("MainLoop statics")]
	public class BootTests
	{
		// The boot scene as the Player builds it, over a data folder holding gamedata/ (the config points the
		// client at the stand-in server, which must be running): frames run until the title state is reached.
		[Fact]
		public void BootReachesTheTitleState()
		{
			string data = Path.Combine(Path.GetTempPath(), "rt-boot-" + System.Guid.NewGuid().ToString("N"));
			string source = Path.GetFullPath("gamedata");
			for (string dir = System.AppContext.BaseDirectory; dir != null && !Directory.Exists(source); dir = Path.GetDirectoryName(dir))
			{
				source = Path.Combine(dir, "gamedata");
			}
			foreach (string f in Directory.GetFiles(source, "*", SearchOption.AllDirectories))
			{
				string to = Path.Combine(data, Path.GetRelativePath(source, f));
				Directory.CreateDirectory(Path.GetDirectoryName(to));
				File.Copy(f, to);
			}
			typeof(Application).GetMethod("SetDataFolder", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { data });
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
