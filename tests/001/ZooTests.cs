/*
 * Drives the zoo game's managers and screens inside one running game that every test in the "Game"
 * collection shares, advancing it with GameFixture.frames so its updates, events and screen
 * transitions take effect between steps. The first tests call the managers as the screens would
 * (board, eggs, habitats, animals, perks, lucky events, gacha), the middle ones press the screens'
 * and widgets' own click and drag handlers, and the last ones check the single rules those jobs
 * depend on. Since state carries from test to test, each test first brings the game to what it
 * needs through helpers such as clear_board, animal_in, egg_in_meadow, free_the_incubator and
 * back_to_map, and most assertions compare against counts or amounts read just before the action.
 * Private fields that the tests need, such as colliders, scale transforms and lucky event
 * definitions, are read through reflection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;

/// <summary>
/// The zoo's jobs, through the game's own managers as its screens call them: eggs (spawn, incubate,
/// hatch, queue), the board (merge), habitats and animals (unlock, populate, profit, level up),
/// perks, lucky events and the animal gacha; then the rules they rest on.
/// </summary>
[Collection("Game")]
public class ZooTests
{
	/// <summary>
	/// The meadow is the default habitat for most tests: it holds the animals that are fed, donated
	/// and that let its nest's egg incubate.
	/// </summary>
	const HabitatType MEADOW = HabitatType.GrasslandMeadow;
	/// <summary>
	/// The jungle is used where a habitat has to be bought or filled up, which leaves the meadow's
	/// animals alone.
	/// </summary>
	const HabitatType JUNGLE = HabitatType.JungleAmazon;

	/// <summary>Takes everything off the board, as playing it would (open, feed, donate).</summary>
	internal static void clear_board()
	{
		// The box checks come before the content checks within one pass, so an opened box's candy
		// or egg falls through to the consume calls in that same pass; a socket holding anything
		// else stays occupied and the count assertion below fails.
		for (int i = 0; i < BoardManager.NumSockets; i++) {
			BoardObject board_object = BoardManager.get_socket(i).BoardObject;
			if (board_object is CandyBox) board_object = BoardManager.open_candy_box((CandyBox)board_object, OpenType.Tap);
			if (board_object is EggBox) board_object = BoardManager.open_egg_box((EggBox)board_object, OpenType.Tap);
			if (board_object is Candy) BoardManager.consume((Candy)board_object);
			if (board_object is Egg) BoardManager.consume((Egg)board_object);
		}
		// One frame lets the board apply the removals before the empty-socket count is compared
		// with the socket total.
		GameFixture.frames(1);
		Assert.Equal(BoardManager.NumSockets, BoardManager.get_num_empty_sockets());
	}

	/// <summary>A new animal living in the habitat, with a socket made free for it if need be.</summary>
	static Animal animal_in(HabitatType habitat_type, AnimalType animal_type)
	{
		// When the habitat has no free animal socket, the animal at index 0 is taken out so the
		// new one has room; that animal is not donated and stays in the collection.
		if (!HabitatManager.is_socket_animal_available(habitat_type)) HabitatManager.remove_animal(HabitatManager.get_animal(habitat_type, 0));
		Animal animal = AnimalManager.create_animal(LineageType.Earth, animal_type, false, AnimalSource.Debug);
		// The assignment has to succeed, so a habitat that still refuses the animal fails the
		// calling test here instead of later.
		Assert.True(HabitatManager.assign_habitat(animal, habitat_type));
		return animal;
	}

	/// <summary>
	/// Spawns a box holding the candy definition of the given level and opens it with a tap,
	/// returning the candy that now sits in a board socket.
	/// </summary>
	static Candy candy_on_board(int level)
	{
		return BoardManager.open_candy_box(BoardManager.create_candy_box(CandyManager.get_definition(level), CandySource.Debug), OpenType.Tap);
	}

	/// <summary>
	/// Returns a fresh basic egg placed in the meadow's nest but not yet incubating; any egg
	/// already in the nest is hatched first, because the habitat takes only one egg.
	/// </summary>
	static Egg egg_in_meadow()
	{
		Egg old = HabitatManager.get_egg(MEADOW);
		// Product acceleration makes the old egg ready, its hatch must return an animal, and the
		// frame lets the nest empty before the new egg is assigned.
		if (old != null) { old.accelerate_hatch(AccelerationType.Product); Assert.NotNull(old.hatch()); GameFixture.frames(1); }
		clear_board();
		Egg egg = BoardManager.open_egg_box(BoardManager.create_egg_box(EggManager.get_definition(EggType.Basic_01_02), EggSource.Default), OpenType.Tap);
		// The egg is consumed off the board toward the meadow and then assigned to it; both steps
		// have to succeed before the nest holds it.
		Assert.True(BoardManager.consume(egg, MEADOW));
		Assert.True(HabitatManager.assign_habitat(egg, MEADOW));
		return egg;
	}

	/// <summary>Raises the player to the level, no further, as playing would.</summary>
	static void reach_level(int level)
	{
		// Each pass grants the amount get_xp_required reports; the cap of 20 passes stops an
		// unreachable level from looping forever, and the assertion then fails the test. If the
		// player already stands at or above the level, no XP is granted at all.
		for (int i = 0; i < 20 && PlayerManager.Level < level; i++) CurrencyManager.add_amount(CurrencyType.XP, PlayerManager.get_xp_required(), CurrencySource.Debug);
		Assert.True(PlayerManager.Level >= level);
	}

	/// <summary>Runs frames for the given real seconds: the game's clock is the device's.</summary>
	static void play_for(double seconds)
	{
		// Wall-clock time is used because the game reads the device's clock; frames run in batches
		// of five until the deadline, so play_for(1.5) lasts about 1.5 s whatever the frame rate.
		DateTime end = DateTime.UtcNow.AddSeconds(seconds);
		while (DateTime.UtcNow < end) GameFixture.frames(5);
	}

	// ---- the jobs ----

	[Fact]
	public void an_egg_spawns_on_the_board_incubates_in_a_habitat_and_hatches_an_animal()
	{
		// The meadow needs an animal, since an egg with no animals in its habitat cannot start
		// incubating.
		if (HabitatManager.get_num_animals(MEADOW) == 0) animal_in(MEADOW, AnimalType.Giraffe);
		Egg old = HabitatManager.get_egg(MEADOW);
		// Any egg left in the nest is hatched so the new one can be assigned.
		if (old != null) { old.accelerate_hatch(AccelerationType.Product); old.hatch(); GameFixture.frames(1); }
		clear_board();
		// The animal count is read before the hatch so it can be checked to rise by exactly one.
		int animals = AnimalManager.NumAnimals;

		EggBox box = BoardManager.create_egg_box(EggManager.get_definition(EggType.Basic_01_02), EggSource.Default);
		Egg egg = BoardManager.open_egg_box(box, OpenType.Tap);
		Assert.NotNull(egg);
		// The opened egg sits in a board socket before it is moved into the habitat.
		Assert.Same(egg, BoardManager.get_socket(egg).BoardObject);
		Assert.True(BoardManager.consume(egg, MEADOW));
		Assert.True(HabitatManager.assign_habitat(egg, MEADOW));
		Assert.Same(egg, HabitatManager.get_egg(MEADOW));

		// Hatching is refused while the egg only incubates: hatch returns null until the egg is
		// ready.
		Assert.True(egg.start_incubation());
		Assert.True(egg.IsIncubating);
		Assert.Null(egg.hatch());
		// The acceleration product is aimed at this egg, and the player is given exactly its
		// premium price, so the balance must fall by that price once the purchase completes.
		ProductEggAccelerate product = ProductManager.ProductEggAccelerate;
		product.assign(egg);
		CurrencyManager.add_amount(CurrencyType.Premium, product.Price.Amount, CurrencySource.Debug);
		double premium = CurrencyManager.get_amount(CurrencyType.Premium);
		product.finalize_purchase();
		Assert.Equal(premium - product.Price.Amount, CurrencyManager.get_amount(CurrencyType.Premium));
		Assert.True(egg.IsReadyToHatch);
		// The hatch returns the new animal, adds one to the animal count and unlocks its type.
		Animal animal = egg.hatch();
		Assert.NotNull(animal);
		Assert.Equal(animals + 1, AnimalManager.NumAnimals);
		Assert.True(AnimalManager.is_unlocked(animal.AnimalType));
		// A frame passes before the nest reads empty and the egg leaves EggManager's list.
		GameFixture.frames(1);
		Assert.Null(HabitatManager.get_egg(MEADOW));
		Assert.DoesNotContain(egg, EggManager.get_eggs());
	}

	[Fact]
	public void a_hybrid_egg_incubates_with_two_chosen_parents_and_hatches_their_hybrid()
	{
		// The nest is freed first and the meadow given an animal, as in the plain egg test.
		Egg old = HabitatManager.get_egg(MEADOW);
		if (old != null) { old.accelerate_hatch(AccelerationType.Product); old.hatch(); GameFixture.frames(1); }
		if (HabitatManager.get_num_animals(MEADOW) == 0) animal_in(MEADOW, AnimalType.Giraffe);
		clear_board();
		// The hybrid definition is spawned with the objective source, as the game's objective
		// would spawn it.
		Egg egg = BoardManager.open_egg_box(BoardManager.create_egg_box(EggManager.get_definition_hybrid(), EggSource.Objective), OpenType.Tap);
		Assert.True(egg.IsHybrid);
		Assert.True(BoardManager.consume(egg, MEADOW));
		Assert.True(HabitatManager.assign_habitat(egg, MEADOW));
		// A hybrid egg cannot incubate until its two parents are assigned, and the pair Giraffe
		// and Girapir is refused.
		Assert.False(egg.start_incubation());
		Assert.False(egg.assign_animal_types(AnimalType.Giraffe, AnimalType.Girapir));

		// The valid pair Giraffe and Tapir is accepted and incubation starts; once it has started,
		// the parents can no longer be changed, even in the other order.
		Assert.True(egg.assign_animal_types(AnimalType.Giraffe, AnimalType.Tapir));
		Assert.True(egg.start_incubation());
		Assert.False(egg.assign_animal_types(AnimalType.Tapir, AnimalType.Giraffe));
		egg.accelerate_hatch(AccelerationType.Product);
		Animal animal = egg.hatch();
		Assert.NotNull(animal);
		// The hatched animal is the hybrid or one of its two parents.
		Assert.Contains(animal.AnimalType, new[] { AnimalType.Girapir, AnimalType.Giraffe, AnimalType.Tapir });
		// When this is the first hybrid egg hatched in the game's statistics, the result has to be
		// the Girapir itself.
		if (Statistics.get_num_eggs_hatched(EggType.Hybrid) == 1) Assert.Equal(AnimalType.Girapir, animal.AnimalType);
	}

	[Fact]
	public void hatching_up_to_the_hybrid_requirement_offers_a_hybrid_egg_once_its_parents_are_acquired()
	{
		// Both parents of the hybrid have to be acquired before the objective can offer a hybrid
		// egg.
		foreach (AnimalType parent in new[] { AnimalType.Giraffe, AnimalType.Tapir }) {
			if (!AnimalManager.is_acquired(parent)) animal_in(MEADOW, parent);
		}
		// The `i == 0` term forces at least one hatch even when the objective already reads
		// complete, and 25 hatches at most are tried before the assertions below judge the result.
		for (int i = 0; i < 25 && (i == 0 || !EggManager.IsHybridObjectiveComplete); i++) {
			Egg egg = egg_in_meadow();
			egg.accelerate_hatch(AccelerationType.Product);
			Assert.NotNull(egg.hatch());
			GameFixture.frames(1);
		}
		Assert.True(EggManager.IsHybridObjectiveComplete);
		Assert.True(EggManager.IsHybridUnlocked);
		// Once the objective is complete, the objective source's definition is the hybrid one.
		Assert.True(EggManager.get_definition(EggSource.Objective).IsHybrid);

		clear_board();
		// Spawning the objective egg box uses up the objective: the box holds a hybrid egg, the
		// objective reads incomplete again and the objective source then has no definition.
		EggBox box = BoardManager.create_egg_box(EggSource.Objective);
		Assert.Equal(EggType.Hybrid, box.Definition.EggType);
		Assert.False(EggManager.IsHybridObjectiveComplete);
		Assert.Null(EggManager.get_definition(EggSource.Objective));
		clear_board();
	}

	[Fact]
	public void a_lucky_events_egg_that_finds_no_room_on_a_board_of_eggs_waits_in_the_queue_until_a_socket_frees()
	{
		clear_board();
		// The board is filled with exactly one egg per socket, so no socket is left empty.
		for (int i = BoardManager.NumSockets; i > 0; i--) BoardManager.open_egg_box(BoardManager.create_egg_box(EggManager.get_definition(EggType.Basic_01_02), EggSource.Default), OpenType.Tap);
		Assert.False(BoardManager.has_empty_socket());
		int queued = QueueManager.NumEgg;

		// Random eggs spawn only where a candy can be pushed off the board; an egg the board is given
		// (the scene's lucky-event egg) waits in the queue.
		var data = typeof(ManagerSingleton<LuckyEventManager>).GetField("Data", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null);
		// The lucky event definitions come from the private static Data instance of the manager
		// singleton and its private m_definitions array; the single-egg event is built from them
		// and claimed directly.
		var definitions = (LuckyEventDefinition[])typeof(LuckyEventManager).GetField("m_definitions", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(data);
		// The claim succeeds although the board is full: the egg goes into the queue, which grows
		// by one.
		Assert.True(new LuckyEvent(definitions.Single(x => x.LuckyEventType == LuckyEventType.EggSingle), LineageType.Earth).claim());
		Assert.Equal(queued + 1, QueueManager.NumEgg);
		// Dequeuing fails while every socket is taken.
		Assert.False(QueueManager.dequeue());

		// Consuming one egg frees a socket, so the next dequeue places the queued egg's box and
		// the queue returns to its earlier size.
		BoardManager.consume(BoardManager.get_egg());
		Assert.True(QueueManager.dequeue());
		Assert.Equal(queued, QueueManager.NumEgg);
		Assert.NotNull(BoardManager.find<EggBox>());
		clear_board();
	}

	[Fact]
	public void two_candies_of_a_level_merge_into_one_of_the_next_level()
	{
		clear_board();
		// Two level-1 candies are opened, and the first is then moved onto the second's socket.
		Candy a = candy_on_board(1), b = candy_on_board(1);
		BoardSocket target = BoardManager.get_socket(b);
		CandyMergeData merged = default(CandyMergeData);
		Action<CandyMergeData> listener = data => merged = data;
		// The listener keeps the merge data, and it is removed in finally so a failing move does
		// not leave it subscribed for later tests.
		BoardManager.on_candy_merged_event += listener;
		try { BoardManager.move_object(a, target); }
		finally { BoardManager.on_candy_merged_event -= listener; }

		// The target socket now holds one level-2 candy, the same one the merge event reported,
		// and the board has one occupied socket where it had two.
		Candy candy = target.BoardObject as Candy;
		Assert.NotNull(candy);
		Assert.Equal(2, candy.Level);
		Assert.Same(candy, merged.CandyNew);
		Assert.True(CandyManager.CandyLevelReached >= 2);
		Assert.Equal(BoardManager.NumSockets - 1, BoardManager.get_num_empty_sockets());
	}

	[Fact]
	public void a_habitat_bought_with_soft_currency_unlocks_and_its_animals_earn_profit_over_time()
	{
		// The jungle is bought only if an earlier test has not unlocked it; its price in soft
		// currency is granted first, so the balance must fall by exactly that price.
		ProductHabitat product = ProductManager.get<ProductHabitat>(x => x.HabitatType == JUNGLE);
		if (!HabitatManager.is_unlocked(JUNGLE)) {
			// The macaw stays locked until its habitat is unlocked; after the purchase it is
			// unlocked.
			Assert.False(AnimalManager.is_unlocked(AnimalType.MacawBlueYellow));
			CurrencyManager.add_amount(CurrencyType.Soft, product.Price.Amount, CurrencySource.Debug);
			double soft = CurrencyManager.get_amount(CurrencyType.Soft);
			product.finalize_purchase();
			Assert.Equal(soft - product.Price.Amount, CurrencyManager.get_amount(CurrencyType.Soft));
			Assert.True(HabitatManager.is_unlocked(JUNGLE));
		}
		Assert.True(AnimalManager.is_unlocked(AnimalType.MacawBlueYellow));

		Animal animal = animal_in(JUNGLE, AnimalType.MacawBlueYellow);
		Assert.Contains(animal, HabitatManager.get_animals(JUNGLE));
		double before = CurrencyManager.get_amount(CurrencyType.Soft);
		// Profit accrues over real time, so the soft balance must grow during the 1.5 s, and the
		// habitat's rate covers at least this animal's rate.
		play_for(1.5);
		Assert.True(animal.ProfitPerSecond > 0);
		Assert.True(HabitatManager.get_profit_per_second(JUNGLE) >= animal.ProfitPerSecond);
		Assert.True(CurrencyManager.get_amount(CurrencyType.Soft) > before);
	}

	[Fact]
	public void feeding_an_animal_a_candy_levels_it_up_and_raises_its_profit()
	{
		clear_board();
		// A new tapir is placed in the meadow and given ten frames before its profit at its
		// current level is read.
		Animal animal = animal_in(MEADOW, AnimalType.Tapir);
		GameFixture.frames(10);
		double profit = animal.get_profit_per_second(animal.Level);
		Candy candy = candy_on_board(2);

		// Fed a level-2 candy, the new tapir has to reach level 3 with a higher profit per second,
		// and the candy leaves the board.
		Assert.True(animal.feed(candy));
		Assert.Equal(3, animal.Level);
		Assert.True(animal.ProfitPerSecond > profit);
		Assert.Null(BoardManager.get_socket(candy));
		// A level-1 candy is then refused by the animal.
		Assert.False(animal.feed(candy_on_board(1)));
	}

	[Fact]
	public void a_perk_bought_with_perk_currency_raises_animal_profit_and_its_branch_adds_a_board_socket()
	{
		// Perk "1" is the root and "3" is the branch that adds a board socket; each is bought only
		// if an earlier test has not bought it.
		PerkDefinition root = PerkManager.get_definition("1"), socket = PerkManager.get_definition("3");
		Animal animal = animal_in(MEADOW, AnimalType.Giraffe);
		GameFixture.frames(10);
		if (!PerkManager.is_active(root)) {
			double profit = animal.ProfitPerSecond;
			// One perk currency is granted for the root; after it activates, the giraffe's profit
			// has to be 1.5 times its earlier value when both are rounded to whole units, so 10
			// per second must become 15.
			CurrencyManager.add_amount(CurrencyType.Perk, 1, CurrencySource.Debug);
			ProductManager.ProductPerk.finalize_purchase(root);
			Assert.True(PerkManager.is_active(root));
			GameFixture.frames(10);
			Assert.Equal(profit * 1.5, animal.ProfitPerSecond, 0);
		}
		// The socket branch is available here because the root is active, whether bought just now
		// or before.
		Assert.True(socket.IsAvailable);
		if (!PerkManager.is_active(socket)) {
			int sockets = BoardManager.NumSockets;
			// Two perk currency are granted, the balance must fall by 2 and the board must gain
			// one socket.
			CurrencyManager.add_amount(CurrencyType.Perk, 2, CurrencySource.Debug);
			double perk = CurrencyManager.get_amount(CurrencyType.Perk);
			ProductManager.ProductPerk.finalize_purchase(socket);
			Assert.Equal(perk - 2, CurrencyManager.get_amount(CurrencyType.Perk));
			Assert.Equal(sockets + 1, BoardManager.NumSockets);
		}
	}

	[Fact]
	public void a_lucky_event_is_offered_once_unlocked_and_claiming_it_pays_its_reward()
	{
		// The lucky event's player level is reached first, and the meadow gets an animal; up to
		// 120 batches of five frames are played while waiting for an event to be offered.
		reach_level(LuckyEventManager.PlayerLevelRequirement);
		if (HabitatManager.get_num_animals(MEADOW) == 0) animal_in(MEADOW, AnimalType.Giraffe);
		for (int i = 0; i < 120 && LuckyEventManager.PendingLuckyEvent == null; i++) GameFixture.frames(5);
		LuckyEvent lucky_event = LuckyEventManager.PendingLuckyEvent;
		Assert.NotNull(lucky_event);

		back_to_map();
		// Claimed as the player does: the toast's tap opens the popup, whose claim pays.
		var errors = new List<string>();
		// Only error and exception logs are collected; the list must be empty after the claim, so
		// any exception thrown while the screens run fails the test.
		UnityEngine.Application.LogCallback listener = (text, trace, type) => { if (type == UnityEngine.LogType.Error || type == UnityEngine.LogType.Exception) errors.Add(text); };
		UnityEngine.Application.logMessageReceived += listener;
		try {
			// The toast's tap opens the lucky event popup, which gets 30 frames to come up before
			// the balances are read.
			HUD.Toaster.get<ToastLuckyEvent>().on_click();
			GameFixture.frames(30);
			double soft = CurrencyManager.get_amount(CurrencyType.Soft);
			int eggs = QueueManager.NumEgg;
			PopupManager.get<PopupLuckyEvent>().on_claim_click();
			// The reward depends on the event's kind: an egg lands on the board as a lucky-event
			// box or in the queue, an instant event adds its soft-currency delta, and a timed
			// event becomes the active one with time left.
			if (lucky_event.IsEgg) {
				Assert.True(BoardManager.get_egg_box(EggSource.LuckyEvent) != null || QueueManager.NumEgg > eggs);
			}
			else if (lucky_event.IsInstant) {
				Assert.Equal(soft + lucky_event.CurrencyDelta.Amount, CurrencyManager.get_amount(CurrencyType.Soft));
			}
			else {
				Assert.Equal(lucky_event.LuckyEventType, LuckyEventManager.ActiveTimedEvent.LuckyEventType);
				Assert.True(LuckyEventManager.ActiveSecondsRemaining > 0);
			}
			GameFixture.frames(60);
		}
		finally { UnityEngine.Application.logMessageReceived -= listener; }
		Assert.Empty(errors);
		// After the claim the popup is closed, nothing is pending, a second claim of the same
		// event is refused, and 60 more frames offer no new event.
		Assert.False(PopupManager.is_active<PopupLuckyEvent>());
		Assert.Null(LuckyEventManager.PendingLuckyEvent);
		Assert.False(LuckyEventManager.claim(lucky_event));
		GameFixture.frames(60);
		Assert.Null(LuckyEventManager.PendingLuckyEvent);
	}

	[Fact]
	public void a_gacha_token_spin_awards_an_animal_into_a_habitat()
	{
		ProductGacha product = ProductManager.ProductGachaBronze;
		// A meadow socket is freed so the awarded animal can be placed in a habitat.
		if (!HabitatManager.is_socket_animal_available(MEADOW)) HabitatManager.remove_animal(HabitatManager.get_animal(MEADOW, 0));
		CurrencyManager.add_amount(CurrencyType.TokenGachaBronze, 1, CurrencySource.Debug);
		double tokens = CurrencyManager.get_amount(CurrencyType.TokenGachaBronze);
		int animals = AnimalManager.NumAnimals;

		// A token spin costs exactly one bronze token and adds one animal, which sits in a habitat
		// and matches the gacha's selected definition.
		product.finalize_purchase(PurchaseType.Token);
		Animal animal = AnimalGachaManager.AwardedAnimal;
		Assert.Equal(animals + 1, AnimalManager.NumAnimals);
		Assert.Equal(tokens - 1, CurrencyManager.get_amount(CurrencyType.TokenGachaBronze));
		Assert.True(animal.IsInHabitat);
		Assert.Equal(animal.AnimalType, AnimalGachaManager.SelectedDefinition.AnimalType);
	}

	// ---- played through the screens ----

	/// <summary>Back to the map through the HUD's map button, as a player leaves a screen.</summary>
	static void back_to_map()
	{
		// The map counts as reached only when it is the active screen, nothing is transitioning
		// and the UI is not loading; up to three map-button taps are tried, each waited on for up
		// to 100 frames.
		Func<bool> on_map = () => ScreenManager.get_active() is ScreenMap && !ScreenManager.is_any_transitioning() && !UIManager.IsLoading;
		for (int i = 0; i < 3 && !on_map(); i++) {
			HUD.Bottom.on_map_click();
			GameFixture.frames_until(on_map, 100);
		}
		Assert.True(on_map());
	}

	[Fact]
	public void a_perk_tapped_in_the_perk_tree_and_bought_from_its_info_becomes_active()
	{
		PerkDefinition root = PerkManager.get_definition("1");
		// The first perk among "1", "3" and "2" that is neither active nor available is skipped;
		// when all three are bought or closed, the test returns without checking anything.
		PerkDefinition perk = new[] { "1", "3", "2" }.Select(PerkManager.get_definition).FirstOrDefault(x => !PerkManager.is_active(x) && x.IsAvailable);
		if (perk == null) return;
		if (HabitatManager.get_num_animals(MEADOW) == 0) animal_in(MEADOW, AnimalType.Giraffe);
		back_to_map();
		// Exactly the perk's price is granted, and the meadow's profit is read before the purchase
		// for the root's check below.
		CurrencyManager.add_amount(CurrencyType.Perk, perk.Price.Amount, CurrencySource.Debug);
		double profit = HabitatManager.get_profit_per_second(MEADOW);

		HUD.Bottom.on_perks_click();
		GameFixture.frames(30);
		ScreenPerks screen = ScreenManager.get<ScreenPerks>();
		// The perk's widget opens its info panel, which must show this perk, and the purchase
		// button inside that panel buys it.
		WidgetPerk widget = screen.get_widget_perk(perk);
		Assert.NotNull(widget);
		widget.on_show_info_click();
		GameFixture.frames(10);
		Assert.Same(perk, screen.WidgetPerkInfo.Definition);
		screen.WidgetPerkInfo.WidgetProduct.on_purchase_click();
		GameFixture.frames(10);
		Assert.True(PerkManager.is_active(perk));
		// Only the root perk raises animal profit, so the profit rise is checked for the root
		// alone.
		if (perk == root) Assert.True(HabitatManager.get_profit_per_second(MEADOW) > profit);
		// The activation popup is dismissed before leaving, so it does not block later tests.
		PopupManager.get<PopupPerkActivated>().on_dismiss_click();
		GameFixture.frames(10);
		back_to_map();
	}

	[Fact]
	public void the_collection_lists_the_owned_animals_and_a_tapped_one_opens_its_info()
	{
		if (AnimalManager.NumAnimals == 0) animal_in(MEADOW, AnimalType.Giraffe);
		back_to_map();
		HUD.Bottom.on_animal_collection_click();
		GameFixture.frames(30);
		Assert.IsType<ScreenAnimalCollection>(ScreenManager.get_active());

		// Only cards that hold an animal are checked; each one must belong to the animal
		// collection.
		WidgetAnimalCollection[] cards = Array.FindAll(UnityEngine.Object.FindObjectsOfType<WidgetAnimalCollection>(), x => x.Animal != null);
		Assert.NotEmpty(cards);
		Assert.All(cards, x => Assert.Contains(x.Animal, AnimalManager.get_animal_collection()));
		// Tapping a card opens the info screen for that card's animal, and its back button returns
		// to the collection.
		cards[0].on_click();
		GameFixture.frames(30);
		Assert.IsType<ScreenAnimalInfo>(ScreenManager.get_active());
		Assert.Same(cards[0].Animal, ScreenManager.get<ScreenAnimalInfo>().Animal);
		ScreenManager.get<ScreenAnimalInfo>().on_back_click();
		GameFixture.frames(30);
		Assert.IsType<ScreenAnimalCollection>(ScreenManager.get_active());
		// The card's info button opens the info of the card's animal too.
		cards[0].on_info_click();
		GameFixture.frames(30);
		// The `as` cast with `?.` turns a wrong active screen into null, so Assert.Same fails
		// instead of throwing.
		Assert.Same(cards[0].Animal, (ScreenManager.get_active() as ScreenAnimalInfo)?.Animal);
		back_to_map();
	}

	/// <summary>
	/// Hatches the egg that incubates and the meadow's egg, and donates what hatches (the shared
	/// game's collection stays as full as it was): the meadow's nest is free and no egg incubates.
	/// </summary>
	static void free_the_incubator()
	{
		// The list is copied first because hatching removes eggs from EggManager while the loop
		// runs; eggs that neither incubate nor sit in the meadow are left alone.
		foreach (Egg egg in EggManager.get_eggs().ToArray()) {
			if (egg == null || !(egg.IsIncubating || egg.HabitatType == MEADOW)) continue;
			egg.accelerate_hatch(AccelerationType.Product);
			Animal animal = egg.hatch();
			// Each hatched animal is taken out of its habitat and donated, so the collection's
			// size stays the same.
			if (animal != null) { HabitatManager.remove_animal(animal); AnimalManager.donate_animal(animal); }
		}
		GameFixture.frames(1);
	}

	/// <summary>
	/// A drag of a board widget as the drag-drop item runs it: start, its center moved to each point
	/// in turn, drop.
	/// </summary>
	static void drag(WidgetDragDrop widget, IWidgetBoardObject board_object, params Func<UnityEngine.Vector3>[] points)
	{
		// SendMessage calls the drag-drop handlers by name on the widget's object, so the drag
		// runs through the same start and end code that input uses.
		widget.SendMessage("on_drag_drop_start");
		GameFixture.frames(5);
		foreach (var point in points) {
			// The widget is moved by the gap between the target and the object's centre, so the
			// centre lands on the point; the points are functions, so each is computed only after
			// the frames of the move before it, letting a later point depend on what that move
			// brought up.
			widget.transform.position += point() - board_object.Center;
			GameFixture.frames(10);
		}
		widget.SendMessage("on_drag_drop_end");
		// Thirty frames let the drop resolve before the caller checks where the object went.
		GameFixture.frames(30);
	}

	/// <summary>A point just above the board's top on the map, inside the collider.</summary>
	static UnityEngine.Vector3 above_board(UnityEngine.BoxCollider2D collider)
	{
		// The point lies half the collider's half-height above its centre: for a collider centred
		// at (0, 0) with extents.y of 2, the point is (0, 1), still inside the collider.
		return collider.bounds.center + new UnityEngine.Vector3(0, collider.bounds.extents.y / 2, 0);
	}

	[Fact]
	public void an_egg_dragged_from_the_board_onto_its_habitat_is_placed_there_and_incubated_from_the_egg_menu()
	{
		// The meadow needs an animal, its nest must be free and the board empty, and the map must
		// be showing before the drag starts.
		if (HabitatManager.get_num_animals(MEADOW) == 0) animal_in(MEADOW, AnimalType.Giraffe);
		free_the_incubator();
		clear_board();
		back_to_map();
		Egg egg = BoardManager.open_egg_box(BoardManager.create_egg_box(EggManager.get_definition(EggType.Basic_01_02), EggSource.Default), OpenType.Tap);
		// The egg's widget appears on the HUD only after some frames, so up to 300 are waited for.
		Assert.True(GameFixture.frames_until(() => HUD.Bottom.get_widget_egg(egg) != null, 300));
		WidgetEgg widget = HUD.Bottom.get_widget_egg(egg);
		WidgetMapSocketEgg nest = ScreenManager.get<ScreenMap>().get_socket_egg(MEADOW);

		// Dragged up over the meadow, the habitat offers its nest; dropped onto it, the egg is placed.
		drag(widget, widget, () => nest.transform.position + new UnityEngine.Vector3(0, 0.25f, 0), () => {
			// After the first move over the nest the map has to be in egg mode; the meadow's
			// assign widget is then found and its private collider read, and the second point
			// drops the egg just above its centre.
			Assert.True(ScreenMap.IsEggMode);
			WidgetMapEggAssign assign = Array.Find(UnityEngine.Object.FindObjectsOfType<WidgetMapEggAssign>(), x => x.HabitatType == MEADOW);
			return above_board((UnityEngine.BoxCollider2D)typeof(WidgetMapEggAssign).GetField("m_collider", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(assign));
		});
		// The drop places the egg in the meadow's nest and takes it off the board.
		Assert.Same(egg, HabitatManager.get_egg(MEADOW));
		Assert.Null(BoardManager.get_socket(egg));

		// The egg menu's incubate button starts incubation at once, and the incubator is then
		// freed for later tests.
		HUD.Bottom.WidgetEggMenu.on_incubate_click();
		Assert.True(egg.IsIncubating);
		free_the_incubator();
	}

	[Fact]
	public void a_candy_dragged_from_the_board_onto_an_animal_on_the_map_feeds_it_and_levels_it_up()
	{
		clear_board();
		back_to_map();
		// The least grown animal of the meadow (a new one only if none can eat a candy of the board).
		Animal animal = HabitatManager.get_animals(MEADOW).Where(x => x != null).OrderBy(x => x.Level).FirstOrDefault();
		// A new tapir is added when the meadow has no animal or its least grown one has reached
		// the number of candy levels, since such an animal can no longer be fed a candy.
		if (animal == null || animal.Level >= CandyManager.NumCandyDefinitions) animal = animal_in(MEADOW, AnimalType.Tapir);
		Func<WidgetMapSocketAnimal> socket = () => Array.Find(UnityEngine.Object.FindObjectsOfType<WidgetMapSocketAnimal>(), x => x.Animal == animal);
		// The animal's socket and its world object appear on the map after some frames, so up to
		// 300 are waited for.
		Assert.True(GameFixture.frames_until(() => socket() != null && socket().WorldObjectAnimal != null, 300));
		int level = animal.Level;
		// A candy of the animal's own level is spawned, and feeding it has to raise the animal
		// exactly one level.
		Candy candy = candy_on_board(level);
		Assert.True(GameFixture.frames_until(() => HUD.Bottom.get_widget_candy(candy) != null, 300));
		WidgetCandy widget = HUD.Bottom.get_widget_candy(candy);

		// Dragged up over the animal, the map offers it to be fed; dropped onto it, the animal eats.
		drag(widget, widget, () => socket().transform.position + new UnityEngine.Vector3(0, 0.25f, 0), () => {
			// After the first move over the animal the map has to be in feed mode; the drop point
			// is then taken from the private collider of the socket's feed widget.
			Assert.True(ScreenMap.IsFeedMode);
			return above_board((UnityEngine.BoxCollider2D)typeof(WidgetMapAnimalFeed).GetField("m_collider", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(socket().WidgetMapAnimalFeed));
		});
		// The animal gained one level and the candy left the board.
		Assert.Equal(level + 1, animal.Level);
		Assert.Null(BoardManager.get_socket(candy));
		back_to_map();
	}

	[Fact]
	public void an_animal_enlarged_and_shrunk_on_the_map_keeps_the_side_it_faces()
	{
		back_to_map();
		// The first meadow animal is used, or a new tapir when the meadow is empty.
		Animal animal = HabitatManager.get_animals(MEADOW).FirstOrDefault(x => x != null) ?? animal_in(MEADOW, AnimalType.Tapir);
		Func<WidgetMapSocketAnimal> socket = () => Array.Find(UnityEngine.Object.FindObjectsOfType<WidgetMapSocketAnimal>(), x => x.Animal == animal);
		Assert.True(GameFixture.frames_until(() => socket() != null && socket().WorldObjectAnimal != null, 300));
		WorldObjectAnimal world_object = socket().WorldObjectAnimal;
		// The private m_transform_scale field holds the transform whose local scale enlarge and
		// shrink change.
		var scale = (UnityEngine.Transform)typeof(WorldObjectBase).GetField("m_transform_scale", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(world_object);
		// Its default tweens are built on the first call, facing right, and serve it facing left too.
		foreach (Direction direction in new[] { Direction.Right, Direction.Left }) {
			// Pathing is stopped so walking cannot turn the animal while its scale is measured.
			world_object.stop_pathing();
			world_object.set_direction(direction);
			float x = scale.localScale.x;
			world_object.enlarge();
			GameFixture.frames(15);
			// Enlarging multiplies the x scale by 1.25, checked to three decimals, and shrinking
			// restores it; multiplying keeps the sign, so for a starting x of -1 the enlarged
			// value is -1.25 and the facing side is kept.
			Assert.Equal(x * 1.25f, scale.localScale.x, 3);
			world_object.shrink();
			GameFixture.frames(15);
			Assert.Equal(x, scale.localScale.x, 3);
		}
	}

	/// <summary>The animal's tap on the map opens its radial menu, whose donate is tapped at once (a candy
	/// box spawning on the board closes the menu); the popup it opens is confirmed.</summary>
	static void confirm_donation_from_the_radial_menu(Animal animal)
	{
		// The animal's socket is tapped and the donate button pressed in the same frame, because a
		// candy box spawning on the board would close the menu; ten frames then let the donate
		// popup come up.
		ScreenManager.get<ScreenMap>().get_socket(animal).on_click();
		Array.Find(UnityEngine.Object.FindObjectsOfType<WidgetMapAnimalRadial>(), x => x.Animal == animal).on_donate_click();
		GameFixture.frames(10);
		PopupManager.get<PopupAnimalDonate>().on_confirm_click();
	}

	[Fact]
	public void an_animal_donated_from_its_radial_menu_on_the_map_leaves_its_habitat_for_perk_currency()
	{
		// The intro is skipped, due tutorials included, and a new polar bear is placed in the
		// meadow for donation.
		UiTests.skip_intro(UiTests.skip_due_tutorials);
		Animal animal = animal_in(MEADOW, AnimalType.BearPolar);
		back_to_map();
		UiTests.tap_tutorials_away();
		Assert.True(GameFixture.frames_until(() => ScreenManager.get<ScreenMap>().get_socket(animal).WorldObjectAnimal != null, 300));
		// The perk balance, the animal's donation amount and the meadow's profit are read before
		// the donation so each change can be checked against them.
		double perk = CurrencyManager.get_amount(CurrencyType.Perk), donation = AnimalManager.get_donation(animal).Amount, profit = HabitatManager.get_profit_per_second(MEADOW);
		int animals = AnimalManager.NumAnimals;

		confirm_donation_from_the_radial_menu(animal);
		// The donation ends once the animal leaves the collection; the perk balance must rise by
		// exactly the amount read earlier, and the meadow's profit must fall.
		GameFixture.frames_until(() => !AnimalManager.is_in_collection(animal), 300);
		Assert.Equal(animals - 1, AnimalManager.NumAnimals);
		Assert.Equal(perk + donation, CurrencyManager.get_amount(CurrencyType.Perk));
		Assert.False(animal.IsInHabitat);
		Assert.True(HabitatManager.get_profit_per_second(MEADOW) < profit);
		GameFixture.frames(60);
		back_to_map();
	}

	[Fact]
	public void a_favourite_donated_from_its_radial_menu_pays_once_the_second_confirmation_is_confirmed()
	{
		UiTests.skip_intro(UiTests.skip_due_tutorials);
		Animal animal = animal_in(MEADOW, AnimalType.BearPolar);
		// The animal is marked a favourite, which makes its donation ask for a second
		// confirmation.
		animal.set_favorite(true);
		// Level-ups that the shared game queued come up once the map is back, and go with the back key.
		back_to_map();
		GameFixture.frames(60);
		// The screen-level back_to_map closes with the back key what the game brings up over the
		// map before the donation begins.
		UiTests.back_to_map();
		UiTests.tap_tutorials_away();
		Assert.True(GameFixture.frames_until(() => ScreenManager.get<ScreenMap>().get_socket(animal).WorldObjectAnimal != null, 300));
		double perk = CurrencyManager.get_amount(CurrencyType.Perk), donation = AnimalManager.get_donation(animal).Amount;
		int animals = AnimalManager.NumAnimals;

		// A favourite's donate popup, confirmed, asks again; that confirmation, confirmed, donates.
		confirm_donation_from_the_radial_menu(animal);
		GameFixture.frames(10);
		((PopupConfirmation)PopupManager.get_active()).on_confirm_click();
		// The test waits until the animal is gone and no popup is active or transitioning, then
		// checks the count and perk balance as for a plain donation.
		GameFixture.frames_until(() => !AnimalManager.is_in_collection(animal) && !PopupManager.is_any_active(true) && !PopupManager.is_any_transitioning(), 300);
		Assert.Equal(animals - 1, AnimalManager.NumAnimals);
		Assert.Equal(perk + donation, CurrencyManager.get_amount(CurrencyType.Perk));
		Assert.False(PopupManager.is_any_active(true));
		back_to_map();
	}

	[Fact]
	public void a_candy_dropped_on_an_animal_of_the_centred_meadow_feeds_that_animal_and_is_not_sold()
	{
		UiTests.skip_intro();
		clear_board();
		// Two animals of the meadow that a candy can still grow (a grown one makes room for a new one).
		Func<Animal[]> growing = () => HabitatManager.get_animals(MEADOW).Where(x => x != null && x.Level < CandyManager.NumCandyDefinitions).ToArray();
		// Up to two animals are added, a grown one being removed first when there is one, until
		// the meadow holds two growing animals.
		foreach (AnimalType type in new[] { AnimalType.Tapir, AnimalType.Appaloosa }) {
			if (growing().Length >= 2) break;
			Animal grown = HabitatManager.get_animals(MEADOW).FirstOrDefault(x => x != null && x.Level >= CandyManager.NumCandyDefinitions);
			if (grown != null) HabitatManager.remove_animal(grown);
			animal_in(MEADOW, type);
		}
		// The candy goes to the second growing animal; the first one's level is checked to stay
		// the same.
		Animal animal = growing()[1], other = growing()[0];
		int level = animal.Level, level_other = other.Level;
		UiTests.back_to_map();
		UiTests.tap_tutorials_away();
		ScreenMap map = ScreenManager.get<ScreenMap>();
		// The meadow is scrolled to the centre, and 60 frames let the map settle after it becomes
		// the visible habitat.
		map.scroll_to_habitat(MEADOW, null);
		Assert.True(GameFixture.frames_until(() => map.HabitatTypeVisible == MEADOW, 300));
		GameFixture.frames(60);
		Func<WidgetMapSocketAnimal> socket = () => Array.Find(UnityEngine.Object.FindObjectsOfType<WidgetMapSocketAnimal>(), x => x.Animal == animal);
		// The level-up screens that earlier tests' meals left pending come up over the idle map
		// meanwhile: each closed by a tap, as the player closes it.
		Assert.True(GameFixture.frames_until(() => {
			// Level-up screens are closed by tapping only once their input is enabled; the wait
			// ends with the map active, no level-up pending and the animal's world object shown,
			// within 900 frames.
			if (ScreenManager.get_active() is ScreenAnimalLevelUp animal_up && !animal_up.IsInputDisabled) animal_up.on_screen_click();
			if (ScreenManager.get_active() is ScreenPlayerLevelUp player_up && !player_up.IsInputDisabled) player_up.on_screen_click();
			return !ScreenAnimalLevelUp.IsPending && !ScreenPlayerLevelUp.IsPending && ScreenManager.get_active() is ScreenMap && socket() != null && socket().WorldObjectAnimal != null;
		}, 900));
		Candy candy = candy_on_board(level);
		Assert.True(GameFixture.frames_until(() => HUD.Bottom.get_widget_candy(candy) != null, 300));
		WidgetCandy widget = HUD.Bottom.get_widget_candy(candy);
		int sold = 0;
		// Every candy sale is counted; the count must stay at zero, since a candy dropped on an
		// animal is eaten and not sold.
		Action<Candy, CurrencyDelta> on_sold = (c, delta) => sold++;
		CandyManager.on_candy_sold_event += on_sold;
		try {
			// Dropped where the animal stands on the map: that animal eats it, the other one does not.
			drag(widget, widget, () => socket().WorldObjectAnimal.Center);
		}
		finally {
			CandyManager.on_candy_sold_event -= on_sold;
		}
		// Only the target animal levels up, and the candy has left the board.
		Assert.Equal(level + 1, animal.Level);
		Assert.Equal(level_other, other.Level);
		Assert.Null(BoardManager.get_socket(candy));
		Assert.Equal(0, sold);
		// The level-up screen that the meal brings up (after the popups that the shared game left
		// pending, closed by the back key), closed by a tap as the player closes it.
		Assert.True(UiTests.frames_until_tapping_tutorials_away(() => {
			// Any settled popup is closed with the back key while waiting up to 600 frames for the
			// meal's level-up screen to accept input.
			if (PopupManager.is_any_active() && !PopupManager.is_any_transitioning()) UiTests.press_back();
			return ScreenManager.get_active() is ScreenAnimalLevelUp && !ScreenManager.get_active().IsInputDisabled;
		}, 600));
		((ScreenAnimalLevelUp)ScreenManager.get_active()).on_screen_click();
		// The level-up screen is tapped away, and 30 frames pass before returning to the map.
		GameFixture.frames(30);
		UiTests.back_to_map();
	}

	[Fact]
	public void a_hybrid_eggs_parents_are_chosen_on_its_screen_and_confirming_incubates_it()
	{
		// Both hybrid parents are acquired first, and the meadow gets an animal so the egg can be
		// placed and incubated.
		foreach (AnimalType parent in new[] { AnimalType.Giraffe, AnimalType.Tapir }) if (!AnimalManager.is_acquired(parent)) animal_in(MEADOW, parent);
		if (HabitatManager.get_num_animals(MEADOW) == 0) animal_in(MEADOW, AnimalType.Giraffe);
		free_the_incubator();
		clear_board();
		Egg egg = BoardManager.open_egg_box(BoardManager.create_egg_box(EggManager.get_definition_hybrid(), EggSource.Objective), OpenType.Tap);
		// The hybrid egg is moved into the meadow's nest, not yet incubating, before the map is
		// shown.
		Assert.True(BoardManager.consume(egg, MEADOW));
		Assert.True(HabitatManager.assign_habitat(egg, MEADOW));
		back_to_map();

		// The nest's tap brings up the egg menu; its incubate button opens the parents' screen.
		ScreenManager.get<ScreenMap>().get_socket_egg(MEADOW).on_click();
		GameFixture.frames(10);
		HUD.Bottom.WidgetEggMenu.on_incubate_click();
		// The parents' screen opens after a transition, so up to 300 frames are waited for it to
		// become active and settle.
		Assert.True(GameFixture.frames_until(() => ScreenManager.get_active() is ScreenEggHybrid && !ScreenManager.is_any_transitioning(), 300));
		ScreenEggHybrid screen = ScreenManager.get<ScreenEggHybrid>();
		// Each parent is selected by tapping its widget, and confirming starts incubation.
		screen.get_widget<WidgetAnimalSelect>(AnimalType.Giraffe).on_click();
		GameFixture.frames(5);
		screen.get_widget<WidgetAnimalSelect>(AnimalType.Tapir).on_click();
		GameFixture.frames(5);
		screen.on_confirm_click();
		GameFixture.frames(30);
		Assert.True(egg.IsIncubating);
		// The parents are sorted by name so the comparison does not depend on the order in which
		// they were stored.
		Assert.Equal(new[] { AnimalType.Giraffe, AnimalType.Tapir }, egg.AnimalTypes.OrderBy(x => x.ToString()));
		back_to_map();
		free_the_incubator();
	}

	// ---- the rules they rest on ----

	[Fact]
	public void a_habitat_takes_one_egg_and_an_egg_needs_the_habitats_animals_to_incubate()
	{
		if (HabitatManager.get_num_animals(MEADOW) == 0) animal_in(MEADOW, AnimalType.Giraffe);
		// A copy of the meadow's animals is kept so they can be put back once the egg has been
		// tested with an empty habitat.
		Animal[] animals = (Animal[])HabitatManager.get_animals(MEADOW).Clone();
		foreach (Animal animal in animals) HabitatManager.remove_animal(animal);
		Egg egg;
		try {
			egg = egg_in_meadow();
			// With no animals in its habitat, the egg has no animal types and cannot start
			// incubating.
			Assert.Empty(egg.AnimalTypes);
			Assert.False(egg.start_incubation());
		}
		finally { foreach (Animal animal in animals) if (animal != null) HabitatManager.assign_habitat(animal, MEADOW); }
		Egg second = BoardManager.open_egg_box(BoardManager.create_egg_box(EggManager.get_definition(EggType.Basic_01_02), EggSource.Default), OpenType.Tap);
		// A second egg is refused by the meadow, whose nest is taken, and by the desert habitat,
		// and the meadow keeps the first egg.
		Assert.False(HabitatManager.assign_habitat(second, MEADOW));
		Assert.False(HabitatManager.assign_habitat(second, HabitatType.DesertCactus));
		Assert.Same(egg, HabitatManager.get_egg(MEADOW));

		// Incubation starts only once, and the egg takes the meadow's base animal types.
		Assert.True(egg.start_incubation());
		Assert.False(egg.start_incubation());
		Assert.Equal(HabitatManager.get_animal_types_base(MEADOW), egg.AnimalTypes);
	}

	[Fact]
	public void a_donated_egg_leaves_the_board_and_an_egg_in_a_habitat_cannot_be_donated()
	{
		Egg placed = egg_in_meadow();
		// An egg in a habitat's nest cannot be donated.
		Assert.False(EggManager.donate_egg(placed));
		Egg egg = BoardManager.open_egg_box(BoardManager.create_egg_box(EggManager.get_definition(EggType.Basic_01_02), EggSource.Default), OpenType.Tap);
		BoardSocket socket = BoardManager.get_socket(egg);

		// A donated board egg empties its socket at once and leaves EggManager's list after a
		// frame, while the placed egg stays in it.
		Assert.True(EggManager.donate_egg(egg));
		Assert.True(socket.IsEmpty);
		GameFixture.frames(1);
		Assert.DoesNotContain(egg, EggManager.get_eggs());
		Assert.Contains(placed, EggManager.get_eggs());
	}

	[Fact]
	public void random_eggs_unlock_after_candy_purchases_that_follow_a_hatch()
	{
		if (!EggManager.IsRandomEggUnlocked) {
			ProductCandy product = ProductManager.get_first<ProductCandy>();
			// Random eggs stay locked until the player can buy candy, has hatched an egg and has
			// then bought candy.
			reach_level(product.PlayerLevelRequirement);
			Egg egg = egg_in_meadow();
			egg.accelerate_hatch(AccelerationType.Product);
			Assert.NotNull(egg.hatch());
			CandyDefinition definition = CandyManager.get_definition(1);
			// The board is cleared before each purchase so the bought candy has room, the exact
			// price of a level-1 candy is granted, and each purchase must raise the candy purchase
			// count by one until random eggs unlock.
			while (!EggManager.IsRandomEggUnlocked) {
				clear_board();
				CurrencyManager.add_amount(CurrencyType.Soft, ProductCandy.get_price(definition).Amount, CurrencySource.Debug);
				int purchases = EggManager.NumPurchaseProductCandy;
				product.finalize_purchase(definition, CandySource.Product);
				Assert.Equal(purchases + 1, EggManager.NumPurchaseProductCandy);
			}
			// Once unlocked, a random egg is ready to spawn.
			Assert.True(EggManager.IsSpawnReady);
		}
		clear_board();
		// Spawning a random egg box starts its cooldown, so another one is not ready.
		EggBox box = BoardManager.create_egg_box(EggSource.Random);
		Assert.NotNull(box);
		Assert.False(EggManager.IsSpawnReady);
		Assert.True(EggManager.IsOnCooldown);
	}

	[Fact]
	public void the_queue_gives_back_eggs_before_candy_and_a_front_queued_egg_first()
	{
		clear_board();
		int eggs = QueueManager.NumEgg, candy = QueueManager.NumCandy;
		// A level-3 candy, a basic egg and a hybrid egg with the Enqueue source are queued;
		// queuing candy with QUEUE_LIMIT as its count is refused.
		Assert.True(QueueManager.enqueue(CandyManager.get_definition(3), CandySource.Debug));
		Assert.True(QueueManager.enqueue(EggManager.get_definition(EggType.Basic_01_02), EggSource.Default));
		Assert.True(QueueManager.enqueue(EggManager.get_definition(EggType.Hybrid), EggSource.Enqueue));
		Assert.False(QueueManager.enqueue(CandyManager.get_definition(1), QueueManager.QUEUE_LIMIT, CandySource.Debug));
		// Both eggs are counted, and the level-3 candy is last in the candy queue.
		Assert.Equal(eggs + 2, QueueManager.NumEgg);
		Assert.Equal(3, QueueManager.get_queue_candy().Last.Value.Definition.Level);

		// The first dequeue places the hybrid egg, queued with the Enqueue source, before the
		// basic egg, and the candy stays queued.
		Assert.True(QueueManager.dequeue());
		Assert.Equal(EggType.Hybrid, BoardManager.find<EggBox>().Definition.EggType);
		Assert.Equal(candy + 1, QueueManager.NumCandy);
		// The board is cleared before every dequeue so each queued item has a socket.
		while (QueueManager.NumQueued > 0) { clear_board(); Assert.True(QueueManager.dequeue()); }
		// The last box placed is the level-3 candy, so candy comes back only after the eggs.
		Assert.Equal(3, BoardManager.open_candy_box(BoardManager.find<CandyBox>(), OpenType.Tap).Level);
		clear_board();
	}

	[Fact]
	public void candies_of_different_levels_swap_places_and_merges_in_a_row_end_in_a_combo_bonus()
	{
		clear_board();
		Candy a = candy_on_board(1), b = candy_on_board(2);
		BoardSocket socket_a = BoardManager.get_socket(a), socket_b = BoardManager.get_socket(b);
		// Candies of different levels do not merge: moving the level-1 candy onto the level-2 one
		// swaps their sockets.
		BoardManager.move_object(a, socket_b);
		Assert.Same(a, socket_b.BoardObject);
		Assert.Same(b, socket_a.BoardObject);

		clear_board();
		double xp = CurrencyManager.get_amount(CurrencyType.XP);
		int combo = 0;
		// The listener keeps the combo's length when the combo ends.
		Action<BoardSocket, int, double, int> listener = (socket, length, bonus, level) => combo = length;
		BoardManager.on_merge_combo_ended_event += listener;
		try {
			// Two merges in a row make a combo of length 2; 100 frames let it end.
			BoardManager.move_object(candy_on_board(1), BoardManager.get_socket(candy_on_board(1)));
			BoardManager.move_object(candy_on_board(1), BoardManager.get_socket(candy_on_board(1)));
			Assert.Equal(2, BoardManager.ComboLength);
			GameFixture.frames(100);
		}
		finally { BoardManager.on_merge_combo_ended_event -= listener; }
		// The ended combo reported length 2, the running combo reset to 0, and XP rose by exactly
		// the bonus for a combo of 2.
		Assert.Equal(2, combo);
		Assert.Equal(0, BoardManager.ComboLength);
		Assert.Equal(xp + BoardManager.get_combo_bonus(2), CurrencyManager.get_amount(CurrencyType.XP));
	}

	[Fact]
	public void a_habitat_holds_three_animals_until_its_fourth_socket_is_bought()
	{
		HabitatType habitat = JUNGLE;
		// The jungle is unlocked if needed and filled with polar bears until no socket is free.
		if (!HabitatManager.is_unlocked(habitat)) HabitatManager.unlock_habitat(habitat);
		while (HabitatManager.is_socket_animal_available(habitat)) animal_in(habitat, AnimalType.BearPolar);
		// The unlocked socket count decides below whether the fourth socket can still be bought.
		int sockets = HabitatManager.get_num_sockets_unlocked(habitat);
		Animal animal = AnimalManager.create_animal(LineageType.Earth, AnimalType.BearPolar, false, AnimalSource.Debug);
		int outside = AnimalManager.NumAnimalsOutOfHabitat;
		// The full habitat refuses the extra animal, which stays outside any habitat.
		Assert.False(HabitatManager.assign_habitat(animal, habitat));
		ProductHabitatSocket product = ProductManager.get<ProductHabitatSocket>(x => x.HabitatType == habitat);
		// When the habitat already has every socket, the socket product is unavailable and the
		// test stops here.
		if (sockets == HabitatManager.NUM_SOCKETS_ANIMAL) {
			Assert.False(product.IsAvailable);
			return;
		}

		// Otherwise the habitat still has its starting socket count.
		Assert.Equal(HabitatManager.NUM_SOCKETS_START, sockets);
		reach_level(5);		// the scene data's habitat upgrade level
		Assert.True(HabitatManager.IsHabitatUpgradeUnlocked);
		// The exact premium price is granted, and the purchase must take it all and add one
		// socket.
		CurrencyManager.add_amount(CurrencyType.Premium, product.Price.Amount, CurrencySource.Debug);
		double premium = CurrencyManager.get_amount(CurrencyType.Premium);
		product.finalize_purchase();
		Assert.Equal(premium - product.Price.Amount, CurrencyManager.get_amount(CurrencyType.Premium));
		Assert.Equal(sockets + 1, HabitatManager.get_num_sockets_unlocked(habitat));
		// The new socket takes the waiting animal, one fewer animal is outside a habitat, and the
		// socket product can no longer be bought.
		Assert.True(HabitatManager.assign_habitat(animal, habitat));
		Assert.Equal(outside - 1, AnimalManager.NumAnimalsOutOfHabitat);
		Assert.False(product.IsAvailable);
	}

	[Fact]
	public void only_an_animal_outside_a_habitat_and_not_a_favorite_is_able_to_donate_for_perk_currency()
	{
		Animal animal = animal_in(MEADOW, AnimalType.BearPolar);
		// An animal in a habitat cannot be donated, nor can a favourite once it is out of its
		// habitat.
		Assert.False(AnimalManager.is_able_to_donate(animal));
		HabitatManager.remove_animal(animal);
		animal.set_favorite(true);
		Assert.False(AnimalManager.is_able_to_donate(animal));
		animal.set_favorite(false);

		double perk = CurrencyManager.get_amount(CurrencyType.Perk);
		int animals = AnimalManager.NumAnimals;
		// With the favourite flag cleared, the donation succeeds: this new polar bear pays 2 perk
		// currency, and the animal leaves the count and the collection.
		Assert.True(AnimalManager.donate_animal(animal));
		Assert.Equal(perk + 2, CurrencyManager.get_amount(CurrencyType.Perk));
		Assert.Equal(animals - 1, AnimalManager.NumAnimals);
		Assert.False(AnimalManager.is_in_collection(animal));
	}

	[Fact]
	public void a_perk_branch_opens_once_its_root_is_active()
	{
		PerkDefinition root = PerkManager.get_definition("1"), branch = PerkManager.get_definition("2");
		// The root is always available, and the branch is available exactly when the root is
		// active.
		Assert.True(root.IsAvailable);
		Assert.Equal(PerkManager.is_active(root), branch.IsAvailable);
		// The branch is listed under the root's branches and names the root as its requirement.
		Assert.Contains(branch, root.Branches);
		Assert.Same(root, branch.Requirement);
	}

	[Fact]
	public void the_free_gacha_spin_waits_its_cooldown_after_use()
	{
		ProductGacha product = ProductManager.ProductGachaBronze;
		// The free spin is used only if it is available; it adds one animal.
		if (product.IsFreeSpinAvailable) {
			int animals = AnimalManager.NumAnimals;
			product.finalize_purchase(PurchaseType.Free);
			Assert.Equal(animals + 1, AnimalManager.NumAnimals);
		}
		Assert.True(product.IsFreeSpinOnCooldown);
		// The remaining cooldown has to be within 60 s of the full cooldown, so a 3600 s cooldown
		// needs more than 3540 s left.
		Assert.True(product.SecondsRemaining > AnimalGachaManager.CooldownFreeSpin - 60);
		int before = AnimalManager.NumAnimals;
		// A free spin during the cooldown adds no animal.
		product.finalize_purchase(PurchaseType.Free);
		Assert.Equal(before, AnimalManager.NumAnimals);
	}
}
