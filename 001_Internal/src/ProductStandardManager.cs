/*
 * Chooses the animals offered in the shop's animal slots and keeps each choice in the save system
 * until its stored expiry passes. setup parses the day names in ABVariables.SHOP_DOUBLE_DAYS into
 * s_double_animal_days, which IsDoubleAnimalDay tests against Main.Date. get_animal_definition
 * returns the saved animal for a slot, or rolls a new one by rarity through AnimalGachaManager and
 * stores its name with Main.Midnight as the expiry. Slots Animal_03 to Animal_05 yield an animal
 * only on double days.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static class ProductStandardManager
{
	private static readonly Dictionary<ProductType, string> SAVE_KEY_ANIMAL_ID = new Dictionary<ProductType, string>(default(EnumEqualityComparer<ProductType>))
	{
		{
			ProductType.Animal_00,
			"ProductManager::Animal_00"
		},
		{
			ProductType.Animal_01,
			"ProductManager::Animal_01"
		},
		{
			ProductType.Animal_02,
			"ProductManager::Animal_02"
		},
		{
			ProductType.Animal_03,
			"ProductManager::Animal_03"
		},
		{
			ProductType.Animal_04,
			"ProductManager::Animal_04"
		},
		{
			ProductType.Animal_05,
			"ProductManager::Animal_05"
		}
	};

	private static readonly Dictionary<ProductType, string> SAVE_KEY_ANIMAL_TIME = new Dictionary<ProductType, string>(default(EnumEqualityComparer<ProductType>))
	{
		{
			ProductType.Animal_00,
			"ProductManager::AnimalTime_00"
		},
		{
			ProductType.Animal_01,
			"ProductManager::AnimalTime_01"
		},
		{
			ProductType.Animal_02,
			"ProductManager::AnimalTime_02"
		},
		{
			ProductType.Animal_03,
			"ProductManager::AnimalTime_03"
		},
		{
			ProductType.Animal_04,
			"ProductManager::AnimalTime_04"
		},
		{
			ProductType.Animal_05,
			"ProductManager::AnimalTime_05"
		}
	};

	private static DayOfWeek[] s_double_animal_days = null;

	public static bool IsDoubleAnimalDay
	{
		get
		{
			return ZooHelper.contains_enum(s_double_animal_days, Main.Date.DayOfWeek);
		}
	}

	public static void setup()
	{
		List<DayOfWeek> list = new List<DayOfWeek>(7);
		// E.g. "Saturday|Sunday" yields Saturday and Sunday; empty entries and unrecognised names
		// are dropped.
		string[] array = ABVariables.SHOP_DOUBLE_DAYS.Value.Split(new char[1] { '|' }, StringSplitOptions.RemoveEmptyEntries);
		foreach (string text in array)
		{
			switch (text)
			{
			case "Sunday":
				list.Add(DayOfWeek.Sunday);
				break;
			case "Monday":
				list.Add(DayOfWeek.Monday);
				break;
			case "Tuesday":
				list.Add(DayOfWeek.Tuesday);
				break;
			case "Wednesday":
				list.Add(DayOfWeek.Wednesday);
				break;
			case "Thursday":
				list.Add(DayOfWeek.Thursday);
				break;
			case "Friday":
				list.Add(DayOfWeek.Friday);
				break;
			case "Saturday":
				list.Add(DayOfWeek.Saturday);
				break;
			}
		}
		s_double_animal_days = list.ToArray();
	}

	public static AnimalDefinition get_animal_definition(ProductType product_type)
	{
		if (Statistics.get_num_animals_unlocked(LineageType.Earth) == 0)
		{
			return null;
		}
		if (!EnumHelper.is_product_animal(product_type))
		{
			return null;
		}
		// Relies on enum order: Animal_03 and later return null unless it is a double day.
		if (product_type >= ProductType.Animal_03 && !IsDoubleAnimalDay)
		{
			return null;
		}
		string text = SAVE_KEY_ANIMAL_ID[product_type];
		string text2 = SAVE_KEY_ANIMAL_TIME[product_type];
		// An expiry later than Main.Midnight is capped to it.
		if (SaveSystem.get_double(text2) > Main.Midnight)
		{
			SaveSystem.set_double(text2, Main.Midnight);
		}
		AnimalDefinition animalDefinition = AnimalManager.get_definition(EnumHelper.get_animal_type(SaveSystem.get_string(text, string.Empty)));
		double num = SaveSystem.get_double(text2) - Main.CurrentTime;
		// A missing or expired choice clears both keys and rolls a new animal.
		if (animalDefinition == null || num <= 0.0)
		{
			SaveSystem.set_string(text, string.Empty);
			SaveSystem.set_double(text2, 0.0);
			Rarity rarity = Rarity._01;
			switch (product_type)
			{
			case ProductType.Animal_00:
			case ProductType.Animal_03:
				rarity = Rarity._01;
				break;
			case ProductType.Animal_01:
			case ProductType.Animal_04:
				rarity = Rarity._02;
				break;
			case ProductType.Animal_02:
			case ProductType.Animal_05:
				// Animal_02 and Animal_05 pick rarity _03 or _04 with even odds; the other slots
				// use fixed rarities paired by position.
				rarity = ((!(UnityEngine.Random.value < 0.5f)) ? Rarity._04 : Rarity._03);
				break;
			}
			List<AnimalDefinition> list = new List<AnimalDefinition>(3);
			// Slots 03 to 05 pass the current animals of slots 00 to 02 to the gacha, resolving
			// each one recursively, which may roll and save those slots as well.
			if (product_type >= ProductType.Animal_03)
			{
				list.Add(get_animal_definition(ProductType.Animal_00));
				list.Add(get_animal_definition(ProductType.Animal_01));
				list.Add(get_animal_definition(ProductType.Animal_02));
			}
			animalDefinition = AnimalGachaManager.get_definition_for_shop(LineageManager.ActiveLineageType, rarity, list);
			if (animalDefinition == null)
			{
				// On a failed roll both keys stay cleared, so the next call rolls again.
				return null;
			}
			SaveSystem.set_string(text, EnumCache.ANIMAL_TYPE[animalDefinition.AnimalType]);
			SaveSystem.set_double(text2, Main.Midnight);
		}
		// The result is read back from the save rather than returned directly, so it matches what
		// was stored.
		return AnimalManager.get_definition(EnumHelper.get_animal_type(SaveSystem.get_string(text, string.Empty)));
	}
}
