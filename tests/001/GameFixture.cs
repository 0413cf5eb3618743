using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The game and the start program's servers are one per process: no tests run side by side.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The game, started once for the tests that share it, as the start program starts it: the loading
/// scene, then the main scene with its managers and their scene data, on a fresh data folder, run
/// until the game is playable. The engine and the game keep static state, so every test class that
/// uses the game is in the "Game" collection and runs one at a time.
/// </summary>
public sealed class GameFixture
{
	public static readonly string DataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));

	public GameFixture()
	{
		if (Main.IsGamePlayable) return;
		EngineLoop.DataPath = DataPath;
		EngineLoop.FixedFrameTime = 1f / 30f;
		NtpServer.start();
		DataPortalServer.start();
		ContentServer.start();
		CrossPromoServer.start();
		MailServer.start();
		Scenes.register();
		SceneManager.LoadScene(Scenes.LOADING);
		for (int i = 0; i < 3000 && !Main.IsGamePlayable; i++) {
			EngineLoop.Step();
		}
		Assert.True(Main.IsGamePlayable, "the game did not become playable");
	}

	/// <summary>
	/// Runs frames until the condition holds, at most the given number; each frame also gives the
	/// stand-in servers, which answer in real time, a moment. Answers whether it holds.
	/// </summary>
	public static bool frames_until(Func<bool> done, int max = 3000)
	{
		for (int i = 0; i < max && !done(); i++) {
			EngineLoop.Step();
			System.Threading.Thread.Sleep(1);
		}
		return done();
	}

	/// <summary>Runs the engine's frame loop for the given number of frames.</summary>
	public static void frames(int count)
	{
		for (int i = 0; i < count; i++) {
			EngineLoop.Step();
		}
	}
}

[CollectionDefinition("Game")]
public class GameCollection : ICollectionFixture<GameFixture> { }
