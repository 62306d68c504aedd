// The start: dotnet run --project example -- [scene=game_scene] [frames=600]
// Builds the scene, runs the frame loop (60 frames a second) and prints what the screen shows once a second.
using System;
using UnityEngine;

static class Program
{
	static void Main(string[] args)
	{
		string scene = args.Length > 0 ? args[0] : "game_scene";
		int frames = args.Length > 1 ? int.Parse(args[1]) : 600;

		Host.Init();
		GameServer server = Host.StartServer();
		Host.Load(scene);
		int errors = 0;
		for (int f = 1; f <= frames; ++f)
		{
			Host.Frames(1);
			if (f % 60 == 0 || f == frames)
				Console.WriteLine(Host.Status());
			// Script exceptions: the engine logs them and goes on; so does the start.
			for (; errors < EngineLoop.Errors.Count; ++errors)
				Console.WriteLine("  exception: " + EngineLoop.Errors[errors]);
		}
		server.Stop();
	}
}
