using System;
using System.Collections.Generic;
using Xunit;

/// <summary>
/// The zoo's jobs, through the game's own managers as its screens call them: eggs (spawn, incubate,
/// hatch, queue), the board (merge), habitats and animals (unlock, populate, profit, level up),
/// perks, lucky events and the animal gacha; then the rules they rest on.
/// </summary>
[Collection("Game")]
public class ZooTests
{
	const HabitatType MEADOW = HabitatType.GrasslandMeadow;
	const HabitatType JUNGLE = HabitatType.JungleAmazon;

	/// <summary>Takes everything off the board, as playing it would (open, feed, donate).</summary>
	static void clear_board()
	{
		for (int i = 0; i < BoardManager.NumSockets; i++) {
			BoardObject board_object = BoardManager.get_socket(i).BoardObject;
			if (board_object is CandyBox) board_object = BoardManager.open_candy_box((CandyBox)board_object, OpenType.Tap);
			if (board_object is EggBox) board_object = BoardManager.open_egg_box((EggBox)board_object, OpenType.Tap);
			if (board_object is Candy) BoardManager.consume((Candy)board_object);
			if (board_object is Egg) BoardManager.consume((Egg)board_object);
		}
		GameFixture.frames(1);
		Assert.Equal(BoardManager.NumSockets, BoardManager.get_num_empty_sockets());
	}

	/// <summary>A new animal living in the habitat, with a socket made free for it if need be.</summary>
	static Animal animal_in(HabitatType habitat_type, AnimalType animal_type)
	{
		if (!HabitatManager.is_socket_animal_available(habitat_type)) HabitatManager.remove_animal(HabitatManager.get_animal(habitat_type, 0));
		Animal animal = AnimalManager.create_animal(LineageType.Earth, animal_type, false, AnimalSource.Debug);
		Assert.True(HabitatManager.assign_habitat(animal, habitat_type));
		return animal;
	}

	static Candy candy_on_board(int level)
	{
		return BoardManager.open_candy_box(BoardManager.create_candy_box(CandyManager.get_definition(level), CandySource.Debug), OpenType.Tap);
	}

	static Egg egg_in_meadow()
	{
		Egg old = HabitatManager.get_egg(MEADOW);
		if (old != null) { old.accelerate_hatch(AccelerationType.Product); Assert.NotNull(old.hatch()); GameFixture.frames(1); }
		if (HabitatManager.get_num_animals(MEADOW) == 0) animal_in(MEADOW, AnimalType.Giraffe);
		clear_board();
		Egg egg = BoardManager.open_egg_box(BoardManager.create_egg_box(EggManager.get_definition(EggType.Basic_01_02), EggSource.Default), OpenType.Tap);
		Assert.True(BoardManager.consume(egg, MEADOW));
		Assert.True(HabitatManager.assign_habitat(egg, MEADOW));
		return egg;
	}

	/// <summary>Runs frames for the given real seconds: the game's clock is the device's.</summary>
	static void play_for(double seconds)
	{
		DateTime end = DateTime.UtcNow.AddSeconds(seconds);
		while (DateTime.UtcNow < end) GameFixture.frames(5);
	}

	// ---- the jobs ----

	[Fact]
	public void an_egg_spawns_on_the_board_incubates_in_a_habitat_and_hatches_an_animal()
	{
		if (HabitatManager.get_num_animals(MEADOW) == 0) animal_in(MEADOW, AnimalType.Giraffe);
		Egg old = HabitatManager.get_egg(MEADOW);
		if (old != null) { old.accelerate_hatch(AccelerationType.Product); old.hatch(); GameFixture.frames(1); }
		clear_board();
		int animals = AnimalManager.NumAnimals;

		EggBox box = BoardManager.create_egg_box(EggManager.get_definition(EggType.Basic_01_02), EggSource.Default);
		Egg egg = BoardManager.open_egg_box(box, OpenType.Tap);
		Assert.NotNull(egg);
		Assert.Same(egg, BoardManager.get_socket(egg).BoardObject);
		Assert.True(BoardManager.consume(egg, MEADOW));
		Assert.True(HabitatManager.assign_habitat(egg, MEADOW));
		Assert.Same(egg, HabitatManager.get_egg(MEADOW));

		Assert.True(egg.start_incubation());
		Assert.True(egg.IsIncubating);
		Assert.Null(egg.hatch());
		egg.accelerate_hatch(AccelerationType.Product);
		Animal animal = egg.hatch();
		Assert.NotNull(animal);
		Assert.Equal(animals + 1, AnimalManager.NumAnimals);
		Assert.True(AnimalManager.is_unlocked(animal.AnimalType));
		GameFixture.frames(1);
		Assert.Null(HabitatManager.get_egg(MEADOW));
		Assert.DoesNotContain(egg, EggManager.get_eggs());
	}

	[Fact]
	public void an_egg_box_that_finds_no_room_waits_in_the_queue_until_a_socket_frees()
	{
		clear_board();
		while (BoardManager.has_empty_socket()) BoardManager.open_egg_box(BoardManager.create_egg_box(EggManager.get_definition(EggType.Basic_01_02), EggSource.Default), OpenType.Tap);
		int queued = QueueManager.NumEgg;

		Assert.Null(BoardManager.create_egg_box(EggManager.get_definition(EggType.Basic_01_02), EggSource.Default));
		Assert.Equal(queued + 1, QueueManager.NumEgg);
		Assert.False(QueueManager.dequeue());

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
		Candy a = candy_on_board(1), b = candy_on_board(1);
		BoardSocket target = BoardManager.get_socket(b);
		CandyMergeData merged = default(CandyMergeData);
		Action<CandyMergeData> listener = data => merged = data;
		BoardManager.on_candy_merged_event += listener;
		try { BoardManager.move_object(a, target); }
		finally { BoardManager.on_candy_merged_event -= listener; }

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
		ProductHabitat product = ProductManager.get<ProductHabitat>(x => x.HabitatType == JUNGLE);
		if (!HabitatManager.is_unlocked(JUNGLE)) {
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
		play_for(1.5);
		Assert.True(animal.ProfitPerSecond > 0);
		Assert.True(HabitatManager.get_profit_per_second(JUNGLE) >= animal.ProfitPerSecond);
		Assert.True(CurrencyManager.get_amount(CurrencyType.Soft) > before);
	}

	[Fact]
	public void feeding_an_animal_a_candy_levels_it_up_and_raises_its_profit()
	{
		clear_board();
		Animal animal = animal_in(MEADOW, AnimalType.Tapir);
		GameFixture.frames(10);
		double profit = animal.get_profit_per_second(animal.Level);
		Candy candy = candy_on_board(2);

		Assert.True(animal.feed(candy));
		Assert.Equal(3, animal.Level);
		Assert.True(animal.ProfitPerSecond > profit);
		Assert.Null(BoardManager.get_socket(candy));
		Assert.False(animal.feed(candy_on_board(1)));
	}

	[Fact]
	public void a_perk_bought_with_perk_currency_raises_animal_profit_and_its_branch_adds_a_board_socket()
	{
		PerkDefinition root = PerkManager.get_definition("1"), socket = PerkManager.get_definition("3");
		Animal animal = animal_in(MEADOW, AnimalType.Giraffe);
		GameFixture.frames(10);
		if (!PerkManager.is_active(root)) {
			double profit = animal.ProfitPerSecond;
			CurrencyManager.add_amount(CurrencyType.Perk, 1, CurrencySource.Debug);
			ProductManager.ProductPerk.finalize_purchase(root);
			Assert.True(PerkManager.is_active(root));
			GameFixture.frames(10);
			Assert.Equal(profit * 1.5, animal.ProfitPerSecond, 0);
		}
		Assert.True(socket.IsAvailable);
		if (!PerkManager.is_active(socket)) {
			int sockets = BoardManager.NumSockets;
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
		if (!LuckyEventManager.IsUnlocked) CurrencyManager.add_amount(CurrencyType.XP, 100000, CurrencySource.Debug);
		if (HabitatManager.get_num_animals(MEADOW) == 0) animal_in(MEADOW, AnimalType.Giraffe);
		for (int i = 0; i < 120 && LuckyEventManager.PendingLuckyEvent == null; i++) GameFixture.frames(5);
		LuckyEvent lucky_event = LuckyEventManager.PendingLuckyEvent;
		Assert.NotNull(lucky_event);
		Assert.True(lucky_event.IsInstant);

		double soft = CurrencyManager.get_amount(CurrencyType.Soft);
		Assert.True(LuckyEventManager.claim(lucky_event));
		Assert.Equal(soft + lucky_event.CurrencyDelta.Amount, CurrencyManager.get_amount(CurrencyType.Soft));
		Assert.Null(LuckyEventManager.PendingLuckyEvent);
		Assert.False(LuckyEventManager.claim(lucky_event));
		GameFixture.frames(60);
		Assert.Null(LuckyEventManager.PendingLuckyEvent);
	}

	[Fact]
	public void a_gacha_token_spin_awards_an_animal_into_a_habitat()
	{
		ProductGacha product = ProductManager.ProductGachaBronze;
		if (!HabitatManager.is_socket_animal_available(MEADOW)) HabitatManager.remove_animal(HabitatManager.get_animal(MEADOW, 0));
		CurrencyManager.add_amount(CurrencyType.TokenGachaBronze, 1, CurrencySource.Debug);
		double tokens = CurrencyManager.get_amount(CurrencyType.TokenGachaBronze);
		int animals = AnimalManager.NumAnimals;

		product.finalize_purchase(PurchaseType.Token);
		Animal animal = AnimalGachaManager.AwardedAnimal;
		Assert.Equal(animals + 1, AnimalManager.NumAnimals);
		Assert.Equal(tokens - 1, CurrencyManager.get_amount(CurrencyType.TokenGachaBronze));
		Assert.True(animal.IsInHabitat);
		Assert.Equal(animal.AnimalType, AnimalGachaManager.SelectedDefinition.AnimalType);
	}
}
