// The host example: does Unity's part and no more. It lays out the data folder (the shipped template gamedata/
// copied in), points the engine at it, builds the boot scene (one GameObject carrying MainLoop, MainLoopMiddle
// and MainLoopEnd, found by name in the Game assembly) and runs frames through UnityEngine.PlayerLoop. It also
// starts the stand-in game server (stubs/GameServer) on 127.0.0.1 and puts its RSA modulus into the game's
// settings.
//   dotnet run --project stubs/Player -- [--frames N] [--data DIR]
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine;

static class Program
{
	static readonly string[] BootScripts = { "MainLoop", "MainLoopMiddle", "MainLoopEnd" };
	const float FrameTime = 1f / 30f;

	static int Main(string[] args)
	{
		int frames = 60;
		string data = "data";
		for (int i = 0; i < args.Length; i++)
		{
			if (args[i] == "--frames" && i + 1 < args.Length) { frames = int.Parse(args[++i]); }
			else if (args[i] == "--data" && i + 1 < args.Length) { data = args[++i]; }
			else { Console.Error.WriteLine("usage: Player [--frames N] [--data DIR]"); return 2; }
		}
		data = Path.GetFullPath(data);
		Directory.CreateDirectory(data);
		string template = FindTemplate();
		if (template != null) { CopyTemplate(template, data); }
		PlayerLoop.SetDataFolder(data);
		PlayerLoop.ScriptOrder.AddRange(BootScripts);
		// The stand-in game server on this machine, at the ports the shipped config names.
		using GameServer.GameServerHost server = template == null ? null
			: GameServer.GameServerHost.Start(Path.Combine(template, "server"), 18443, 18080, Path.Combine(data, "gameserver-state.json"));
		if (server != null) { SetServerKey(Path.Combine(data, Ixrelin.App.Api.GetDataName(), "config.txt"), server.RsaModulus); }

		BuildBootScene(Assembly.Load("Game"));

		// Frames run at 30 per second of real time, each with a fixed delta.
		Stopwatch clock = Stopwatch.StartNew();
		int ran = 0;
		while (ran < frames && !PlayerLoop.QuitRequested)
		{
			PlayerLoop.RunFrame(FrameTime);
			ran++;
			int wait = (int)(ran * FrameTime * 1000 - clock.ElapsedMilliseconds);
			if (wait > 0) { Thread.Sleep(wait); }
		}
		PlayerLoop.Quit();
		Console.WriteLine("Player: ran " + ran + " frames, data folder " + data);
		// The game's worker threads end with the process, as when Unity's player stops.
		server?.Dispose();
		Environment.Exit(0);
		return 0;
	}

	// As Unity loads the boot scene: the object and its scripts, then Awake/OnEnable as it becomes active.
	static void BuildBootScene(Assembly game)
	{
		GameObject root = new GameObject("MainLoop");
		root.SetActive(false);
		foreach (string name in BootScripts)
		{
			Type t = game.GetType(name);
			if (t == null || !typeof(MonoBehaviour).IsAssignableFrom(t))
			{
				UnityEngine.Debug.LogWarning("The referenced script (" + name + ") on this Behaviour (Game Object '" + root.name + "') is missing!");
				continue;
			}
			root.AddComponent(t);
		}
		root.SetActive(true);
	}

	// gamedata/ at the repository root, found from the working folder or from where the Player was built.
	static string FindTemplate()
	{
		foreach (string start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
		{
			for (DirectoryInfo d = new DirectoryInfo(start); d != null; d = d.Parent)
			{
				if (File.Exists(Path.Combine(d.FullName, "Game.csproj")))
				{
					string t = Path.Combine(d.FullName, "gamedata");
					return Directory.Exists(t) ? t : null;
				}
			}
		}
		return null;
	}

	// The server's RSA modulus goes into the game's settings (read by MainLoop.Start), in place of an older one.
	static void SetServerKey(string config, string modulus)
	{
		const string Key = "game_server_rsa_modulus=";
		string[] lines = Array.FindAll(File.ReadAllLines(config), l => !l.StartsWith(Key));
		File.WriteAllLines(config, lines.Append(Key + modulus));
	}

	// A template file is copied when the data folder lacks it or holds an older copy; what the game wrote
	// since stays.
	static void CopyTemplate(string from, string to)
	{
		foreach (string file in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
		{
			string dest = Path.Combine(to, Path.GetRelativePath(from, file));
			if (File.Exists(dest) && File.GetLastWriteTimeUtc(dest) >= File.GetLastWriteTimeUtc(file)) { continue; }
			Directory.CreateDirectory(Path.GetDirectoryName(dest));
			File.Copy(file, dest, true);
		}
	}
}
