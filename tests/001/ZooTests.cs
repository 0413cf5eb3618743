using System;
using System.Collections.Generic;
using Xunit;

/// <summary>
/// The zoo's jobs, through the game's own managers as the screens call them: eggs (spawn, incubate,
/// hatch, queue), the board (merge, feed), habitats and animals (unlock, populate, profit), perks,
/// lucky events and the animal gacha.
/// </summary>
[Collection("Game")]
public class ZooTests
{
	const HabitatType MEADOW = HabitatType.GrasslandMeadow;

	/// <summary>An animal living in the first habitat, as the tutorial's first animal does.</summary>
	static Animal animal_in_meadow()
	{
		Animal animal = HabitatManager.get_animals(MEADOW)[0];
		if (animal != null) return animal;
		animal = AnimalManager.create_animal(LineageType.Earth, AnimalType.Giraffe, false, AnimalSource.Debug);
		Assert.True(HabitatManager.assign_habitat(animal, MEADOW));
		return animal;
	}

	/// <summary>Empties a board socket, so what a test spawns lands on the board.</summary>
	static void free_socket()
	{
		if (!BoardManager.has_empty_socket()) BoardManager.free_up_socket();
		Assert.True(BoardManager.has_empty_socket());
	}

	[Fact]
	public void an_egg_spawns_on_the_board_incubates_in_a_habitat_and_hatches_an_animal()
	{
		animal_in_meadow();
		Egg old = HabitatManager.get_egg(MEADOW);
		if (old != null) { old.accelerate_hatch(AccelerationType.Product); old.hatch(); GameFixture.frames(2); }
		free_socket();
		int animals = AnimalManager.NumAnimals;

		EggBox box = BoardManager.create_egg_box(EggManager.get_definition(EggType.Basic_01_02), EggSource.Default);
		Assert.NotNull(box);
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
		Assert.True(egg.IsReadyToHatch);
		Animal animal = egg.hatch();
		Assert.NotNull(animal);
		Assert.Equal(animals + 1, AnimalManager.NumAnimals);
		Assert.True(AnimalManager.is_unlocked(animal.AnimalType));
		GameFixture.frames(2);
		Assert.Null(HabitatManager.get_egg(MEADOW));
		Assert.DoesNotContain(egg, EggManager.get_eggs());
	}
}
