using System;
using UnityEngine;
using Xunit;

/// <summary>
/// The UI flow: screens and popups come up from their prefabs through their managers, stack, and go
/// back; alerts follow the state they watch.
/// </summary>
[Collection("Game")]
public class UiTests
{
	/// <summary>
	/// Takes the intro down as the game's skip of a chain does (and skips the given tutorial too);
	/// saving, which the intro's completion opens, is left as it was for the other tests that share
	/// the game.
	/// </summary>
	internal static void skip_intro(Action skip = null)
	{
		bool saving = Main.IsSavingEnabled;
		TutorialManager.skip_tutorial_chain<TutorialIntro_00>();
		skip?.Invoke();
		Main.IsSavingEnabled = saving;
	}

	[Fact]
	public void a_screen_shown_through_the_screen_manager_comes_up_and_back_returns_to_the_map()
	{
		ScreenManager.show<ScreenSettings>(UISource.Invalid);
		GameFixture.frames(10);

		var screen = ScreenManager.get_active();
		Assert.IsType<ScreenSettings>(screen);
		Assert.True(screen.gameObject.activeSelf);
		// A core screen closes the map under it.
		Assert.False(ScreenManager.is_active<ScreenMap>());

		Assert.True(ScreenManager.navigate_backwards());
		GameFixture.frames(10);
		Assert.False(screen.gameObject.activeSelf);
		Assert.IsType<ScreenMap>(ScreenManager.get_active());
	}

	[Fact]
	public void a_screen_with_a_title_loads_behind_the_transition_and_comes_up_once_loaded()
	{
		ScreenManager.show<ScreenShop>(UISource.Invalid);
		Assert.True(ScreenManager.IsInstantiating);
		Assert.True(ScreenManager.IsTransitionActive);
		GameFixture.frames(10);

		Assert.False(ScreenManager.IsInstantiating);
		Assert.IsType<ScreenShop>(ScreenManager.get_active());
		ScreenManager.navigate_backwards();
		GameFixture.frames(10);
		Assert.IsType<ScreenMap>(ScreenManager.get_active());
	}

	[Fact]
	public void a_popup_over_a_popup_hides_it_until_back_closes_the_top_one()
	{
		PopupManager.show<PopupGenericMessage>("TITLE", "MESSAGE");
		GameFixture.frames(5);
		var first = PopupManager.get_active();
		Assert.IsType<PopupGenericMessage>(first);

		PopupManager.show<PopupNoInternet>(UISource.Invalid);
		GameFixture.frames(5);
		var second = PopupManager.get_active();
		Assert.IsType<PopupNoInternet>(second);
		Assert.True(first.IsTombstoned);
		Assert.False(first.gameObject.activeSelf);

		PopupManager.navigate_backwards();
		GameFixture.frames(5);
		Assert.False(second.gameObject.activeSelf);
		Assert.Same(first, PopupManager.get_active());
		Assert.True(first.gameObject.activeSelf);

		PopupManager.navigate_backwards();
		GameFixture.frames(5);
		Assert.Null(PopupManager.get_active());
		Assert.False(PopupManager.is_any_active());
	}

	[Fact]
	public void a_reward_is_claimed_at_once_and_its_popup_queued_until_no_tutorial_covers_the_map()
	{
		bool saving = Main.IsSavingEnabled;
		TutorialManager.reset<TutorialIntro_00>();
		TutorialManager.show<TutorialIntro_00>();
		Main.IsSavingEnabled = saving;
		GameFixture.frames(5);
		Assert.NotNull(TutorialManager.get_active());
		double keys = CurrencyManager.get_amount(CurrencyType.CrateKey);

		PopupManager.handle_reward(new RewardCurrency(CurrencyType.CrateKey, 5, RewardSource.DailyGift, TierType.Bronze, false), false, UISource.Invalid);
		Assert.Equal(keys + 5, CurrencyManager.get_amount(CurrencyType.CrateKey));
		GameFixture.frames(60);
		Assert.False(PopupManager.is_active<PopupReward>());

		skip_intro();
		GameFixture.frames(60);
		Assert.True(PopupManager.is_active<PopupReward>());
		PopupManager.navigate_backwards();
		GameFixture.frames(10);
		Assert.False(PopupManager.is_any_active());
	}

	internal static void press_back()
	{
		Input.SetKey(KeyCode.Escape, true);
		GameFixture.frames(1);
		Input.SetKey(KeyCode.Escape, false);
		GameFixture.frames(10);
	}

	/// <summary>
	/// Backs out of whatever the shared game has left up (popups and screens that other tests' play
	/// queued, such as level-ups) until only the map is left and done loading (the game ignores the
	/// back key behind its loading screen), as a player would.
	/// </summary>
	internal static void back_to_map()
	{
		for (int i = 0; i < 20 && (PopupManager.is_any_active() || !(ScreenManager.get_active() is ScreenMap) || ScreenManager.is_any_transitioning() || UIManager.IsLoading); i++)
		{
			press_back();
			GameFixture.frames(20);
		}
	}

	/// <summary>
	/// Runs frames until the condition holds, tapping away (as tap_tutorials_away) any tutorial
	/// that comes up over the map meanwhile.
	/// </summary>
	internal static bool frames_until_tapping_tutorials_away(Func<bool> done, int max)
	{
		return GameFixture.frames_until(() => {
			if (done()) return true;
			var up = TutorialManager.get_active();
			if (up != null && up.IsIdle) up.on_text_step_click();
			return false;
		}, max);
	}

	/// <summary>
	/// Skips the tutorials that the shared game's earlier tests leave due (an achievement's tier
	/// complete, a crate key held), which come up over the idle map at their heartbeat: in the middle
	/// of a test, the back key would go to them first.
	/// </summary>
	internal static void skip_due_tutorials()
	{
		TutorialManager.skip<TutorialAchievement_00>();
		TutorialManager.skip<TutorialAchievement_01>();
		TutorialManager.skip_tutorial_chain<TutorialRewardCrates_00>();
	}

	/// <summary>
	/// Takes down the tutorials that the shared game's state brought up over the map (a candy shop's
	/// or a reward crate's highlight), as a player does: a tap on the step's text closes it and
	/// completes it.
	/// </summary>
	internal static void tap_tutorials_away()
	{
		for (int i = 0; i < 10 && TutorialManager.get_active() != null; i++)
		{
			TutorialManager.get_active().on_text_step_click();
			GameFixture.frames(30);
		}
	}

	[Fact]
	public void the_back_key_closes_the_top_popup_then_the_screen()
	{
		skip_intro();
		back_to_map();
		ScreenManager.show<ScreenSettings>(UISource.Invalid);
		GameFixture.frames(10);
		var settings = ScreenManager.get_active();
		PopupManager.show<PopupNoInternet>(UISource.Invalid);
		GameFixture.frames(5);
		var popup = PopupManager.get_active();

		press_back();
		Assert.False(popup.gameObject.activeSelf);
		Assert.True(settings.gameObject.activeSelf);
		back_to_map();
		Assert.False(settings.gameObject.activeSelf);
	}

	[Fact]
	public void the_hud_s_quests_and_fast_travel_taps_open_their_screen_and_popup_and_back_closes_them()
	{
		skip_intro(skip_due_tutorials);
		back_to_map();
		tap_tutorials_away();

		// The quests button: the quests screen comes up over the map, and back returns to the map.
		HUD.Bottom.on_quests_click();
		GameFixture.frames(30);
		Assert.IsType<ScreenQuests>(ScreenManager.get_active());
		Assert.False(ScreenManager.IsInstantiating);
		press_back();
		GameFixture.frames(20);
		Assert.IsType<ScreenMap>(ScreenManager.get_active());

		// The fast travel button: the popup lists the lineage's habitats, and back closes it.
		HUD.Bottom.on_fast_travel_click();
		GameFixture.frames(10);
		var popup = Assert.IsType<PopupFastTravel>(PopupManager.get_active());
		Assert.Contains(popup.GetComponentsInChildren<WidgetFastTravelHabitat>(true), w => w.gameObject.activeSelf);
		press_back();
		Assert.False(PopupManager.is_any_active());
	}

	[Fact]
	public void a_fast_travel_habitat_tap_snaps_the_map_behind_the_aperture_and_gives_input_back()
	{
		skip_intro();
		back_to_map();
		tap_tutorials_away();
		var map = ScreenManager.get<ScreenMap>();
		HUD.Bottom.on_fast_travel_click();
		GameFixture.frames(10);
		PopupManager.get<PopupFastTravel>().on_habitat_click(map.HabitatTypeVisible == HabitatType.GrasslandMeadow ? HabitatType.JungleAmazon : HabitatType.GrasslandMeadow);
		GameFixture.frames(10);
		Assert.True(map.IsApertureShowing);
		GameFixture.frames(60);
		Assert.False(map.IsApertureShowing);
		Assert.False(HUD.Bottom.IsInputDisabled);
		Assert.False(PopupManager.is_any_active());
	}

	[Fact]
	public void a_fast_travel_tap_lands_the_map_on_the_tapped_habitat_and_another_brings_it_back()
	{
		skip_intro();
		if (!HabitatManager.is_unlocked(HabitatType.JungleAmazon)) HabitatManager.unlock_habitat(HabitatType.JungleAmazon);
		back_to_map();
		tap_tutorials_away();
		var map = ScreenManager.get<ScreenMap>();
		foreach (var habitat in new[] { HabitatType.JungleAmazon, HabitatType.GrasslandMeadow })
		{
			HUD.Bottom.on_fast_travel_click();
			GameFixture.frames(10);
			PopupManager.get<PopupFastTravel>().on_habitat_click(habitat);
			GameFixture.frames(70);
			Assert.Equal(habitat, map.HabitatTypeVisible);
		}
	}

	[Fact]
	public void a_finger_on_each_fast_travel_row_lands_the_map_on_its_habitat()
	{
		skip_intro();
		var map = jungle_bought_on_the_map();
		// The jungle's and the meadow's rows stand below the first (the locked savannah's), each touched where its button stands.
		foreach (var habitat in new[] { HabitatType.JungleAmazon, HabitatType.GrasslandMeadow })
		{
			HUD.Bottom.on_fast_travel_click();
			GameFixture.frames(10);
			var row = Array.Find(PopupManager.get<PopupFastTravel>().GetComponentsInChildren<WidgetFastTravelHabitat>(), w => w.HabitatType == habitat);
			Vector2 p = UICamera.mainCamera.WorldToScreenPoint(row.GetComponentInChildren<UIButton>().transform.position);
			finger(p, p);
			GameFixture.frames(60);
			Assert.Equal(habitat, map.HabitatTypeVisible);
		}
	}

	/// <summary>A finger put down on the screen at from, moved to to in ten steps and lifted, through the UI camera.</summary>
	internal static void finger(Vector2 from, Vector2 to)
	{
		Input.SetTouches(new Touch { fingerId = 0, position = from, phase = TouchPhase.Began });
		GameFixture.frames(1);
		for (int i = 1; i <= 10; i++) {
			Input.SetTouches(new Touch { fingerId = 0, position = Vector2.Lerp(from, to, i / 10f), phase = TouchPhase.Moved });
			GameFixture.frames(1);
		}
		Input.SetTouches(new Touch { fingerId = 0, position = to, phase = TouchPhase.Ended });
		GameFixture.frames(1);
		Input.SetTouches();
		GameFixture.frames(30);
	}

	/// <summary>
	/// A finger on the map: pressed on the shown habitat's row (its right side, clear of its sockets),
	/// moved by dy pixels in ten frames, released; then the map is left to stop.
	/// </summary>
	static void drag_map(ScreenMap map, float dy)
	{
		var row = Array.Find(map.GetComponentsInChildren<WidgetScrollableMap>(), w => w.HabitatType == map.HabitatTypeVisible);
		var bounds = ((BoxCollider)typeof(WidgetScrollableMap).GetField("m_collider", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(row)).bounds;
		Vector2 p = UICamera.mainCamera.WorldToScreenPoint(new Vector3(bounds.max.x - 0.3f, bounds.center.y, 0f));
		finger(p, p + new Vector2(0f, dy));
		GameFixture.frames(60);
	}

	[Fact]
	public void a_finger_dragged_on_the_map_brings_the_next_habitat_to_the_centre_and_back()
	{
		skip_intro(skip_due_tutorials);
		var map = jungle_bought_on_the_map();
		map.scroll_to_habitat(HabitatType.GrasslandMeadow, null);
		Assert.True(GameFixture.frames_until(() => map.HabitatTypeVisible == HabitatType.GrasslandMeadow, 300));
		GameFixture.frames(60);
		var centre = ((UIScrollableBase)typeof(ScreenMap).GetField("m_scrollable_base", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(map)).Center;
		// The jungle stands above the meadow: a finger drawn down the screen brings it down to the
		// centre, one drawn up takes it back; each settles with its habitat's bottom on the centre.
		foreach (var (dy, habitat) in new[] { (-400f, HabitatType.JungleAmazon), (400f, HabitatType.GrasslandMeadow) })
		{
			drag_map(map, dy);
			Assert.Equal(habitat, map.HabitatTypeVisible);
			Assert.Equal(centre.position.y, map.get_widget_habitat_info(habitat).TransformBottom.position.y, 2);
		}
	}

	/// <summary>The map back with the meadow centred, and a socket of it that holds an animal (a Tapir where it has none).</summary>
	static WidgetMapSocketAnimal centred_meadow_socket_with_an_animal()
	{
		skip_intro(skip_due_tutorials);
		if (!Array.Exists(HabitatManager.get_animals(HabitatType.GrasslandMeadow), a => a != null)) HabitatManager.assign_habitat(AnimalManager.create_animal(LineageType.Earth, AnimalType.Tapir, false, AnimalSource.Debug), HabitatType.GrasslandMeadow);
		back_to_map();
		tap_tutorials_away();
		var map = ScreenManager.get<ScreenMap>();
		map.scroll_to_habitat(HabitatType.GrasslandMeadow, null);
		Assert.True(GameFixture.frames_until(() => map.HabitatTypeVisible == HabitatType.GrasslandMeadow, 300));
		GameFixture.frames(60);
		return Array.Find(map.GetComponentsInChildren<WidgetMapSocketAnimal>(), s => s.HabitatType == HabitatType.GrasslandMeadow && s.Animal != null);
	}

	[Fact]
	public void a_touch_on_an_animal_of_the_centred_row_opens_its_radial_menu()
	{
		var socket = centred_meadow_socket_with_an_animal();
		Vector2 p = UICamera.mainCamera.WorldToScreenPoint(socket.Center);
		finger(p, p);
		var radial = Array.Find(UnityEngine.Object.FindObjectsOfType<WidgetMapAnimalRadial>(), r => r.gameObject.activeInHierarchy && r.Animal == socket.Animal);
		Assert.NotNull(radial);
		radial.on_dismiss_click();
		GameFixture.frames(30);
	}

	[Fact]
	public void a_touch_on_an_empty_unlocked_socket_in_move_mode_places_the_basket_animal()
	{
		var socket = centred_meadow_socket_with_an_animal();
		// The radial's basket button: the animal goes to the basket, its socket is left empty and the map is in move mode.
		var animal = socket.Animal;
		HUD.Bottom.add_to_basket(animal, HabitatType.GrasslandMeadow);
		GameFixture.frames(30);
		Assert.Null(socket.Animal);
		Vector2 p = UICamera.mainCamera.WorldToScreenPoint(socket.Center);
		finger(p, p);
		Assert.Equal(HabitatType.GrasslandMeadow, animal.HabitatType);
		Assert.Null(HUD.Bottom.BasketAnimal);
	}

	/// <summary>The jungle, bought with soft currency as ZooTests buys it (the shared game keeps it); the map lists it.</summary>
	static void buy_the_jungle()
	{
		if (!HabitatManager.is_unlocked(HabitatType.JungleAmazon))
		{
			ProductHabitat product = ProductManager.get<ProductHabitat>(x => x.HabitatType == HabitatType.JungleAmazon && x.ProductType == ProductType.HabitatSoft);
			CurrencyManager.add_amount(CurrencyType.Soft, product.Price.Amount, CurrencySource.Debug);
			product.finalize_purchase();
			GameFixture.frames(60);
			back_to_map();
			tap_tutorials_away();
		}
	}

	/// <summary>A player at the level that lists the habitats beyond the first, with the jungle bought, back on the map.</summary>
	static ScreenMap jungle_bought_on_the_map()
	{
		// The map lists the habitats beyond the first from the player level that opens them.
		for (int i = 0; i < 20 && !HabitatManager.IsMultiHabitatUnlocked; i++) CurrencyManager.add_amount(CurrencyType.XP, PlayerManager.get_xp_required(), CurrencySource.Debug);
		back_to_map();
		tap_tutorials_away();
		buy_the_jungle();
		// The level-up screens come up once the map is back, and go with the back key.
		GameFixture.frames(60);
		back_to_map();
		return ScreenManager.get<ScreenMap>();
	}

	[Fact]
	public void a_bought_habitat_makes_fast_travel_available_and_its_popup_lists_it()
	{
		skip_intro();
		back_to_map();
		tap_tutorials_away();
		buy_the_jungle();
		Assert.True(PopupFastTravel.IsAvailable);
		HUD.Bottom.on_fast_travel_click();
		GameFixture.frames(10);
		var popup = Assert.IsType<PopupFastTravel>(PopupManager.get_active());
		Assert.Contains(popup.GetComponentsInChildren<WidgetFastTravelHabitat>(), w => w.HabitatType == HabitatType.JungleAmazon);
		press_back();
		Assert.False(PopupManager.is_any_active());
	}

	[Fact]
	public void the_reward_crates_tutorial_comes_up_over_the_map_once_a_crate_key_unlocks_the_crates()
	{
		skip_intro();
		back_to_map();
		tap_tutorials_away();
		TutorialManager.reset<TutorialRewardCrates_00>();
		// A tutorial waits while a save is due, and the game saves once its intro is complete.
		bool saving = Main.IsSavingEnabled;
		Main.IsSavingEnabled = true;
		try
		{
			// A crate key, from a reward, unlocks the reward crates.
			PopupManager.handle_reward(new RewardCurrency(CurrencyType.CrateKey, 1, RewardSource.DailyGift, TierType.Bronze, false), false, UISource.Invalid);
			Assert.True(GameFixture.frames_until(() => PopupManager.is_active<PopupReward>(), 300));
			back_to_map();
			Assert.True(FacebookRewardManager.IsAvailable);
			// Other tutorials that the shared game's state brings up first are tapped away.
			Assert.True(frames_until_tapping_tutorials_away(() => TutorialManager.get_active() is TutorialRewardCrates_00, 3000), "the reward crates tutorial did not come up");
			Assert.True(TutorialManager.get_active().gameObject.activeInHierarchy);
		}
		finally
		{
			TutorialManager.skip_tutorial_chain<TutorialRewardCrates_00>();
			tap_tutorials_away();
			Main.IsSavingEnabled = saving;
		}
	}

	[Fact]
	public void a_popup_asked_for_with_too_few_arguments_stays_hidden()
	{
		PopupManager.show<PopupGenericMessage>("TITLE");
		GameFixture.frames(5);
		Assert.False(PopupManager.is_active<PopupGenericMessage>());
	}

	[Fact]
	public void a_toast_comes_up_on_its_side_once_nothing_covers_the_map()
	{
		// The toasts wait while a tutorial is up and until the game unlocks the toaster (the perks
		// tutorial's end); a new membership level then brings up its toast on the right.
		skip_intro(() => { TutorialManager.skip<TutorialPerks_05>(); skip_due_tutorials(); });
		back_to_map();
		GameFixture.frames(30);
		Assert.True(Toaster.IsUnlocked);

		CurrencyManager.add_amount(CurrencyType.VIP, 50000, CurrencySource.Debug);
		Assert.True(VIPManager.IsNewLevel);
		// A lower toast up on the right (the shared game's player is past Tapjoy's level) gives way,
		// and the side's cooldown (5 s of the device's clock) runs from its dismissal.
		GameFixture.frames_until(() => HUD.Toaster.get_toast_active(Toaster.Side.Right) is ToastVIPStatus, 3000);
		var toast = HUD.Toaster.get_toast_active(Toaster.Side.Right);
		Assert.IsType<ToastVIPStatus>(toast);
		Assert.True(toast.gameObject.activeSelf);
	}

	[Fact]
	public void the_tapjoy_toast_s_tap_leads_through_its_tutorial_s_video_step_to_the_reward_vault_and_then_to_the_offer_wall()
	{
		skip_intro();
		back_to_map();
		tap_tutorials_away();
		double keys = CurrencyManager.get_amount(CurrencyType.CrateKey);
		try
		{
			// The first tap on the toast runs the Tapjoy tutorial's video step instead of the offer wall.
			HUD.Toaster.get<ToastTapjoy>().on_click();
			GameFixture.frames(30);
			var step = Assert.IsType<TutorialTapjoy_01>(TutorialManager.get_active());

			// The network has no video to fill: the vault comes up with the step's point.
			step.on_watch_video_click();
			Assert.True(frames_until_tapping_tutorials_away(() => PopupManager.get_active() is PopupRewardVault && !PopupManager.is_any_transitioning(), 300), "the reward vault did not come up");
			Assert.Equal(1, IncentivizeManager.get_points(IncentType.Tapjoy));
			((PopupRewardVault)PopupManager.get_active()).on_collect_click();
			Assert.Equal(keys + 1, CurrencyManager.get_amount(CurrencyType.CrateKey));
			press_back();
			Assert.False(PopupManager.is_any_active());

			// Once the tutorial is done the toast opens Tapjoy's offer wall, which has no content: the
			// game hears so (else it holds its level-up screens while it waits for the wall).
			HUD.Toaster.get<ToastTapjoy>().on_click();
			Assert.True(GameFixture.frames_until(() => UIManager.IncentRequester == null, 300), "the offer wall's answer never reached the game");
		}
		finally
		{
			TutorialManager.reset<TutorialTapjoy_01>();
			back_to_map();
		}
	}

	[Fact]
	public void a_level_up_pending_on_another_screen_comes_up_once_the_map_has_reloaded_and_its_loading_screen_goes()
	{
		skip_intro();
		back_to_map();
		tap_tutorials_away();
		var map = ScreenManager.get<ScreenMap>();
		ScreenManager.show<ScreenSettings>(UISource.Invalid);
		GameFixture.frames(10);
		// The player's last level-up, pending as ScreenManager's level listener leaves it for a level
		// gained here (one is gained only if there is none: the shared game keeps its levels).
		for (int i = 0; i < 5 && PlayerManager.Level < 2; i++) CurrencyManager.add_amount(CurrencyType.XP, PlayerManager.get_xp_required(), CurrencySource.Debug);
		ScreenPlayerLevelUp.set_pending(PlayerManager.Level - 1, PlayerManager.Level);
		// The map reloads on its return, as it does when its habitats' animals changed meanwhile.
		map.set_dirty();
		bool loaded = false;
		Action on_loaded = () => loaded = true;
		ScreenMap.on_screen_map_load_complete_event += on_loaded;
		try
		{
			ScreenManager.navigate_backwards();
			Assert.True(GameFixture.frames_until(() => ScreenMap.IsLoading, 60));
			// The pending level-up waits on the map's load flag alone, and covering the map stops the
			// map's coroutines: once the flag drops, the load must be complete.
			Assert.True(GameFixture.frames_until(() => !ScreenMap.IsLoading, 120));
			Assert.True(loaded, "the map's load flag dropped before its load completed");
		}
		finally
		{
			ScreenMap.on_screen_map_load_complete_event -= on_loaded;
		}
		Assert.True(frames_until_tapping_tutorials_away(() => EconomyTests.up<ScreenPlayerLevelUp>() != null, 300), "no level-up screen");
		var screen = EconomyTests.up<ScreenPlayerLevelUp>();
		// The first tap skips the reveal, the next closes the screen.
		screen.on_screen_click();
		GameFixture.frames(30);
		screen.on_screen_click();
		Assert.True(GameFixture.frames_until(() => ScreenManager.get_active() is ScreenMap && !UIManager.IsLoading, 120), "the map did not come back, or its loading screen stayed up: " + ScreenManager.get_active() + ", loading " + UIManager.IsLoading);
	}

	[Fact]
	public void the_reward_crate_alert_follows_the_crate_keys_held()
	{
		int before = AlertManager.get_num_active(AlertType.RewardCrate);
		CurrencyManager.add_amount(CurrencyType.CrateKey, 1000000, CurrencySource.Debug);
		int after = AlertManager.get_num_active(AlertType.RewardCrate);
		Assert.True(after > before, $"alert {before} -> {after}");
	}

	[Fact]
	public void the_soft_popup_s_video_variant_shows_its_free_offer()
	{
		back_to_map();
		Assert.True(IncentivizeManager.IsVideoAvailable);
		PopupManager.show<PopupNotEnoughCurrencySoft>(new CurrencyDelta(CurrencyType.Soft, 1e12, CurrencySource.Debug), (Action)null, UISource.Invalid);
		GameFixture.frames(10);
		var popup = PopupManager.get_active();
		Assert.IsType<PopupNotEnoughCurrencySoft>(popup);
		Assert.Equal(PopupNotEnoughCurrencySoft.Variant.Incent, PopupNotEnoughCurrencySoft.CurrentVariant);
		var offer = (GameObject)typeof(PopupNotEnoughCurrencySoft).GetField("m_display_incent_offer", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(popup);
		Assert.True(offer.activeSelf);
		back_to_map();
	}
}
