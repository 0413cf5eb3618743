using System;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// Tutorials: the intro starts with the game, a step completes on its tap and hands on to the next,
/// and saving opens once the intro is complete.
/// </summary>
[Collection("Game")]
public class TutorialTests
{
	[Fact]
	public void the_intro_runs_from_the_start_and_its_completion_enables_saving()
	{
		// The game shows the intro's first step at start, over the map (shown again here, as the
		// game does for a reset tutorial, when another test has already taken the intro down).
		bool saving = Main.IsSavingEnabled;
		UiTests.back_to_map();
		TutorialManager.reset<TutorialIntro_01>();
		TutorialManager.reset<TutorialIntro_00>();
		TutorialManager.show<TutorialIntro_00>();
		GameFixture.frames(5);
		var intro = TutorialManager.get_active() as TutorialIntro_00;
		Assert.NotNull(intro);
		Assert.True(intro.gameObject.activeSelf);

		// A tap on its text completes it and the next step (choosing the first animal) comes up.
		intro.on_text_step_click();
		GameFixture.frames(30);
		Assert.True(TutorialManager.is_complete<TutorialIntro_00>());
		Assert.IsType<TutorialIntro_01>(TutorialManager.get_active());

		// The rest of the chain completed (here through the game's own skip of a chain): saving opens
		// and the game writes its save when it goes to the background.
		try
		{
			TutorialManager.skip_tutorial_chain<TutorialIntro_00>();
			GameFixture.frames(30);
			Assert.False(TutorialManager.get_active() is TutorialIntro_01);
			Assert.True(TutorialManager.is_complete<TutorialIntro_08>());
			Assert.True(Main.IsSavingEnabled);

			EngineLoop.Pause(true);
			EngineLoop.Pause(false);
			GameFixture.frames(5);
			Assert.True(File.Exists(Path.Combine(GameFixture.DataPath, "ZooSave.sav")));
		}
		finally
		{
			// The other tests that share the game keep it as it was.
			Main.IsSavingEnabled = saving;
		}
	}

}
