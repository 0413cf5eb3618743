using UnityEngine;

/// <summary>
/// Class holding various details about our current change in level for an animal.
/// </summary>
public class AnimalLevelDelta {
	public AnimalLevelDelta(Animal animal, int level_previous, int level_new, Candy candy, int level_max_previous) {
		Animal = animal;
		Candy = candy;
		// Only a level strictly above the previous maximum counts, so reaching it again does not
		// set the flag.
		IsNewMax = level_new > level_max_previous;
		LevelPrevious = level_previous;
		LevelNew = level_new;
		LevelMaxPrevious = level_max_previous;
	}

	public Animal Animal { get; private set; }
	public Candy Candy { get; private set; }
	public bool IsNewMax { get; private set; }
	public int LevelMaxPrevious { get; private set; }
	public int LevelNew { get; private set; }
	public int LevelPrevious { get; private set; }
}
