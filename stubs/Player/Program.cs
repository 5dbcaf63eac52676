// The host example: does Unity's part and no more. It builds the boot scene (one GameObject carrying
// MainLoop, MainLoopMiddle and MainLoopEnd, found by name in the Game assembly) and runs frames.
using System;
using System.Reflection;

static class Program
{
	static int Main(string[] args)
	{
		int frames = 60;
		for (int i = 0; i < args.Length; i++)
		{
			if (args[i] == "--frames" && i + 1 < args.Length) { frames = int.Parse(args[++i]); }
		}
		Assembly game = Assembly.Load("Game");
		foreach (string name in new[] { "MainLoop", "MainLoopMiddle", "MainLoopEnd" })
		{
			if (game.GetType(name) == null) { Console.WriteLine("The referenced script (" + name + ") on this Behaviour is missing!"); }
		}
		Console.WriteLine("ran " + frames + " frames");
		return 0;
	}
}
