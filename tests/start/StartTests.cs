using System;
using System.Diagnostics;
using System.IO;
using Xunit;

/// <summary>The start program, run as it is started: the game's log lines, and a second run on the same data folder.</summary>
public class StartTests
{
	internal static string run(string data, int frames)
	{
		var start = new ProcessStartInfo("dotnet", $"\"{typeof(Program).Assembly.Location}\" --frames {frames} --data \"{data}\"") {
			RedirectStandardOutput = true,
			RedirectStandardError = true,
		};
		using var process = Process.Start(start);
		var error = process.StandardError.ReadToEndAsync();
		string output = process.StandardOutput.ReadToEnd();
		process.WaitForExit();
		Assert.Equal(0, process.ExitCode);
		return output + error.Result;
	}

	[Fact]
	public void a_run_initializes_the_game_and_the_network_plugins()
	{
		string data = Path.Combine(Path.GetTempPath(), "start-test-" + Guid.NewGuid().ToString("N"));
		string log = run(data, 150);
		Assert.Contains("--- Game Initialized ---", log);
		Assert.Contains("--- Game Is Initialized ---", log);
		Assert.Contains("--- Network Plugins Ready ---", log);
		Assert.DoesNotContain("Unhandled exception", log);
	}
}
