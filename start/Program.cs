// The start program: does the engine's part and nothing more. It builds the objects that the loading
// scene and the main scene hold, as the scenes would, loads the loading scene, and runs frames through
// the engine stand-in (printing the game's log) until the game quits or the frame count is reached;
// then it quits the application, as closing the app does. It also runs the stand-in of the NTP time
// servers, whose host names start/hosts points at this machine.
//   start [--frames N] [--data DIR] [--store google|amazon]
// --store amazon starts the Amazon store build (the AppIDs asset under the "Amazon" platform); Google Play is the default.
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Program
{
	public static int Main(string[] args)
	{
		int frames = 0;
		string data = "data";
		for (int i = 0; i + 1 < args.Length; i += 2) {
			if (args[i] == "--frames") frames = int.Parse(args[i + 1]);
			else if (args[i] == "--data") data = args[i + 1];
			else if (args[i] == "--store") NetworkAssets.Store = args[i + 1];
		}
		run(data, frames);
		return 0;
	}

	/// <summary>Runs the game on the data folder for a number of frames (0: until it quits).</summary>
	public static int run(string data, int frames)
	{
		EngineLoop.DataPath = System.IO.Path.GetFullPath(data);
		EngineLoop.FixedFrameTime = 1f / 30f;
		NtpServer.start();
		DataPortalServer.start();
		Scenes.register();
		SceneManager.LoadScene(Scenes.LOADING);
		int run_frames = EngineLoop.Run(frames);
		if (!EngineLoop.HasQuit) {
			EngineLoop.Quit();
		}
		return run_frames;
	}
}
