using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Tutorials: a new player's intro, played through the handlers its steps' buttons and drags call,
/// enables saving, and a restart on the saved folder restores the game; then the level-up screen the
/// intro rests on.
/// </summary>
[Collection("Game")]
public class TutorialTests
{
	/// <summary>
	/// The step, once it is up. Another tutorial that the shared game's state has made due (the
	/// candy shop's, say) and that takes its turn is tapped away, as a player would.
	/// </summary>
	static T step<T>() where T : TutorialBase
	{
		Assert.True(GameFixture.frames_until(() => {
			TutorialBase up = TutorialManager.get_active();
			if (up != null && up.IsIdle && !up.GetType().Name.StartsWith("TutorialIntro")) up.on_text_step_click();
			return up is T && up.gameObject.activeInHierarchy;
		}, 900), typeof(T).Name + " did not come up (up: " + TutorialManager.get_active() + ", " + ScreenManager.get_active() + ")");
		GameFixture.frames(30);
		return (T)TutorialManager.get_active();
	}

	/// <summary>A drag of the candy's widget, as the touch moves it, dropped at the point.</summary>
	static void drag(Candy candy, Vector3 to)
	{
		WidgetCandy widget = HUD.Bottom.get_widget_candy(candy);
		widget.on_drag_drop_start();
		GameFixture.frames(5);
		widget.transform.position = to;
		widget.on_drag_drop_end();
		GameFixture.frames(30);
	}

	/// <summary>The step is closed while the settings are up over the map; then the player goes back to the map.</summary>
	static void dismiss_over_the_settings(Action dismiss) { ScreenManager.show<ScreenSettings>(); GameFixture.frames(60); dismiss(); GameFixture.frames(90); UiTests.back_to_map(); }
	static void quick_buy() { HUD.Bottom.TransformWidgetQuickBuy.GetComponent<WidgetProductCandyQuickBuy>().on_purchase_click(); GameFixture.frames(10); }

	static void close_level_up()
	{
		for (int tap = 0; tap < 3 && ScreenManager.get_active() is ScreenAnimalLevelUp; tap++) {
			var screen = (ScreenAnimalLevelUp)ScreenManager.get_active();
			GameFixture.frames_until(() => !screen.IsInputDisabled, 900);
			screen.on_screen_click();
			GameFixture.frames(30);
		}
		Assert.False(ScreenManager.get_active() is ScreenAnimalLevelUp);
	}

	static Dictionary<string, int> ints;
	static Dictionary<string, double> doubles;
	static void read_save(string folder)
	{
		Dictionary<string, float> f = null; Dictionary<string, string> s = null;
		ints = null; doubles = null;
		Assert.True(SaveStateExporter.load_from_path(Path.Combine(folder, "ZooSave.sav"), ref ints, ref f, ref doubles, ref s));
	}

	[Fact]
	public void a_new_players_intro_enables_saving_and_a_restart_restores_the_game()
	{
		bool saving = Main.IsSavingEnabled;
		try
		{
			// The intro from its first step, as a new player gets it, with no animals and an empty
			// board: the chain is completed and each step reset (which hooks its trigger up again, as
			// the game does for a reset tutorial), since other tests may have taken steps down.
			UiTests.back_to_map();
			TutorialManager.skip_tutorial_chain<TutorialIntro_00>();
			// (A dismissed step's object goes a second later; till then the game makes no other.)
			GameFixture.frames_until(() => !TutorialManager.is_any_active(), 300);
			GameFixture.frames(45);
			foreach (Animal other in AnimalManager.get_animal_collection().ToList()) {
				HabitatManager.remove_animal(other);
				AnimalManager.donate_animal(other);
			}
			for (int i = 0; i < BoardManager.NumSockets; i++) {
				BoardObject board_object = BoardManager.get_socket(i).BoardObject;
				if (board_object is CandyBox) board_object = BoardManager.open_candy_box((CandyBox)board_object, OpenType.Tap);
				if (board_object is EggBox) board_object = BoardManager.open_egg_box((EggBox)board_object, OpenType.Tap);
				if (board_object is Candy) BoardManager.consume((Candy)board_object);
				if (board_object is Egg) BoardManager.consume((Egg)board_object);
			}
			foreach (Action reset in new Action[] { TutorialManager.reset<TutorialIntro_10>, TutorialManager.reset<TutorialIntro_09>, TutorialManager.reset<TutorialIntro_08>, TutorialManager.reset<TutorialIntro_07>,
				TutorialManager.reset<TutorialIntro_06>, TutorialManager.reset<TutorialIntro_05>, TutorialManager.reset<TutorialIntro_04>, TutorialManager.reset<TutorialIntro_03>,
				TutorialManager.reset<TutorialIntro_02>, TutorialManager.reset<TutorialIntro_01>, TutorialManager.reset<TutorialIntro_00> }) reset();
			UiTests.back_to_map();
			TutorialManager.show<TutorialIntro_00>();

			// Steps 00, 02 and 05 are dismissed while a screen is up over the map (the settings): the
			// next step comes up once the player is back on the map.
			dismiss_over_the_settings(step<TutorialIntro_00>().on_text_step_click);
			step<TutorialIntro_01>().on_animal_00_click();
			dismiss_over_the_settings(step<TutorialIntro_02>().on_text_step_click);
			step<TutorialIntro_03>();
			quick_buy();
			// The candy dropped far from the animal goes back to its socket; dropped on it, it is eaten.
			WorldObjectAnimal animal = step<TutorialIntro_04>().GetComponentInChildren<WidgetAnimalInfo>(true).WorldObjectAnimal;
			Candy candy = BoardManager.find<Candy>(0);
			drag(candy, animal.transform.position + new Vector3(0f, 0.8f, 0f));
			Assert.True(candy.IsOnBoard);
			Assert.True(Vector3.Distance(HUD.Bottom.get_widget_board_socket(candy).Center, HUD.Bottom.get_widget_candy(candy).transform.position) < 0.001f);
			Assert.IsType<TutorialIntro_04>(TutorialManager.get_active());
			drag(candy, animal.transform.position);
			Assert.False(candy.IsOnBoard);
			step<TutorialIntro_05>();
			ScreenManager.show<ScreenSettings>();
			GameFixture.frames(90);
			UiTests.back_to_map();
			step<TutorialIntro_06>();
			quick_buy();
			quick_buy();
			step<TutorialIntro_07>();
			var pair = BoardManager.find_merge_pair();
			drag(pair.Key, HUD.Bottom.get_widget_board_socket(pair.Value).Center);
			animal = step<TutorialIntro_08>().GetComponentInChildren<WidgetAnimalInfo>(true).WorldObjectAnimal;
			drag(BoardManager.find<Candy>(0), animal.transform.position);
			step<TutorialIntro_09>();
			close_level_up();
			step<TutorialIntro_10>().on_text_step_click();
			GameFixture.frames(30);
			Assert.True(TutorialManager.is_complete<TutorialIntro_10>());
			Assert.True(Main.IsSavingEnabled);

			// The game saves when it goes to the background; the start program on that folder (a
			// second session) restores it and saves it again on quit.
			EngineLoop.Pause(true);
			EngineLoop.Pause(false);
			GameFixture.frames(5);
			string folder = Path.Combine(Path.GetTempPath(), "intro-restart-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);
			foreach (string file in Directory.GetFiles(GameFixture.DataPath)) File.Copy(file, Path.Combine(folder, Path.GetFileName(file)));
			read_save(folder);
			int session = ints["Main::Session"];
			var habitats = ints.Where(k => k.Key.EndsWith("HabitatType")).ToList();
			double premium = doubles["CurrencyPremiumAmount"], soft = doubles["CurrencySoftAmount"];
			Assert.Contains(habitats, k => k.Value == (int)HabitatType.GrasslandMeadow);

			StartTests.run(folder, 150);
			read_save(folder);
			Assert.Equal(session + 1, ints["Main::Session"]);
			foreach (var habitat in habitats) Assert.Equal(habitat.Value, ints[habitat.Key]);
			Assert.Equal(premium, doubles["CurrencyPremiumAmount"]);
			Assert.True(doubles["CurrencySoftAmount"] >= soft);
		}
		finally
		{
			// The other tests that share the game keep it as it was.
			Main.IsSavingEnabled = saving;
		}
	}

	/// <summary>
	/// The profit boost's steps, for a player who has not boosted: the toast's tap opens the boost
	/// popup, which closes step 00; step 01 gives the price, and only then step 02 points at the
	/// popup's activate button.
	/// </summary>
	[Fact]
	public void the_profit_boost_steps_come_one_after_another()
	{
		UiTests.back_to_map();
		var counts = EnumList.LINEAGE_TYPE.Skip(1).Select(l => "Statistics::NumProfitBoost" + EnumCache.LINEAGE_TYPE[l]).ToDictionary(k => k, k => SaveSystem.get_int(k));
		try
		{
			foreach (string key in counts.Keys) SaveSystem.set_int(key, 0);
			TutorialManager.reset<TutorialProfitBoost_02>(); TutorialManager.reset<TutorialProfitBoost_01>(); TutorialManager.reset<TutorialProfitBoost_00>();
			Assert.True(UiTests.frames_until_tapping_tutorials_away(() => { TutorialManager.show<TutorialProfitBoost_00>(); return TutorialManager.get_active() is TutorialProfitBoost_00 && TutorialManager.get_active().IsIdle; }, 300));
			HUD.Toaster.get<ToastProfitBoost>().on_click();
			Assert.True(GameFixture.frames_until(() => TutorialManager.get_active() is TutorialProfitBoost_01 && TutorialManager.get_active().IsIdle, 300));
			((TutorialProfitBoost_01)TutorialManager.get_active()).on_button_click();
			Assert.True(GameFixture.frames_until(() => TutorialManager.get_active() is TutorialProfitBoost_02, 300), "up: " + TutorialManager.get_active());
			GameFixture.frames(30);
			TutorialManager.get_active().on_text_step_click();
			GameFixture.frames(60);
		}
		finally
		{
			foreach (var count in counts) SaveSystem.set_int(count.Key, count.Value);
			UiTests.back_to_map();
		}
	}

	/// <summary>
	/// The perks steps on the perks screen: steps 02 and 03 closed while the player has the game menu
	/// open; the next step comes up once the menu is closed.
	/// </summary>
	[Fact]
	public void the_perks_steps_go_on_after_a_step_closed_with_the_game_menu_open()
	{
		UiTests.back_to_map();
		UiTests.tap_tutorials_away();
		// (A player past the intro saves; a game that does not waits for its save, which keeps the UI
		// busy.)
		bool saving = Main.IsSavingEnabled;
		Main.IsSavingEnabled = true;
		try
		{
			TutorialManager.reset<TutorialPerks_04>(); TutorialManager.reset<TutorialPerks_03>(); TutorialManager.reset<TutorialPerks_02>();
			ScreenManager.show<ScreenPerks>();
			GameFixture.frames(60);
			Assert.True(UiTests.frames_until_tapping_tutorials_away(() => { TutorialManager.show<TutorialPerks_02>(); return TutorialManager.get_active() is TutorialPerks_02 && TutorialManager.get_active().IsIdle; }, 300));
			var menu = HUD.Bottom.GetComponentInChildren<WidgetGameMenu>(true);
			HUD.Bottom.on_menu_click();
			GameFixture.frames(40);
			TutorialManager.get_active().on_text_step_click();
			GameFixture.frames(40);
			menu.on_dismiss_click();
			Assert.True(GameFixture.frames_until(() => TutorialManager.get_active() is TutorialPerks_03 && TutorialManager.get_active().IsIdle, 300), "up: " + TutorialManager.get_active());
			HUD.Bottom.on_menu_click();
			GameFixture.frames(40);
			ScreenManager.get<ScreenPerks>().get_widget_perk(0, 0).on_show_info_click();
			GameFixture.frames(40);
			menu.on_dismiss_click();
			Assert.True(GameFixture.frames_until(() => TutorialManager.get_active() is TutorialPerks_04, 300), "up: " + TutorialManager.get_active());
		}
		finally
		{
			UiTests.tap_tutorials_away();
			UiTests.back_to_map();
			Main.IsSavingEnabled = saving;
		}
	}

	/// <summary>
	/// The level-up screen (one instance, shown again for each level-up) closes each time it comes
	/// up: a tap while it plays skips the play and the next tap closes it, also when an earlier
	/// showing was skipped.
	/// </summary>
	[Fact]
	public void the_level_up_screen_closes_again_after_a_skipped_showing()
	{
		UiTests.back_to_map();
		// A player below level 3 can't skip (the screen takes input only once it has played).
		for (int i = 0; i < 5 && PlayerManager.Level < 3; i++) CurrencyManager.add_amount(CurrencyType.XP, PlayerManager.get_xp_required(), CurrencySource.Debug);
		UiTests.back_to_map();
		Animal animal = AnimalManager.get_animal_oldest() ?? AnimalManager.create_animal(LineageType.Earth, AnimalType.Giraffe, false, AnimalSource.Debug);
		for (int showing = 1; showing <= 2; showing++)
		{
			ScreenAnimalLevelUp.set_pending(new AnimalLevelDelta(animal, animal.Level, animal.Level + 1, null, animal.Level + 1));
			Assert.True(ScreenAnimalLevelUp.show_if_pending(UISource.Invalid));
			Assert.True(GameFixture.frames_until(() => ScreenManager.get_active() is ScreenAnimalLevelUp && !ScreenManager.get_active().IsInputDisabled, 300));
			var screen = (ScreenAnimalLevelUp)ScreenManager.get_active();
			screen.on_screen_click();
			GameFixture.frames(90);
			screen.on_screen_click();
			GameFixture.frames(30);
			Assert.False(screen.gameObject.activeSelf, "showing " + showing + " did not close");
		}
	}
}
