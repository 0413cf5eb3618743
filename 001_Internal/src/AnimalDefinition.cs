/*
 * Holds the serialized per-species data for one animal: its category, the base types of a hybrid,
 * normal and fancy profit figures, rarity, size ranges, egg and gacha weights and world-object
 * resources. setup runs after loading, builds the base-type array and may replace profit and
 * rarity with positive or in-range values. BaseTypes and get_base_type_compatible depend on setup
 * having run. Flags such as gacha eligibility, festival, tournament and hybrid are worked out from
 * the serialized fields on each read. Random height, mass and aux profit are drawn with
 * UnityEngine.Random from the stored min/max pairs.
 */
using System;
using UnityEngine;

[Serializable]
public class AnimalDefinition : DefinitionBase, IWeightedObject
{
	/// <summary>
	/// Shared zero-length array, so callers can return an empty result without allocating a new
	/// one.
	/// </summary>
	public static readonly AnimalDefinition[] EMPTY_ARRAY = new AnimalDefinition[0];

	[SerializeField]
	private AnimalCategory m_animal_category = AnimalCategory.Invalid;

	[SerializeField]
	private AnimalType m_animal_type = AnimalType.Invalid;

	[SerializeField]
	private AnimalType m_animal_type_base_a = AnimalType.Invalid;

	[SerializeField]
	private AnimalType m_animal_type_base_b = AnimalType.Invalid;

	[SerializeField]
	private AnimalUnlockType m_animal_unlock_type = AnimalUnlockType.Invalid;

	[SerializeField]
	private string m_portrait_name;

	[SerializeField]
	private string m_portrait_name_fancy;

	[SerializeField]
	private double m_baby_profit_coefficient;

	[SerializeField]
	private double m_baby_profit_duration;

	[SerializeField]
	private float m_height_min;

	[SerializeField]
	private float m_height_max;

	[SerializeField]
	private float m_mass_min;

	[SerializeField]
	private float m_mass_max;

	[SerializeField]
	private double m_profit_base;

	[SerializeField]
	private double m_profit_base_fancy;

	[SerializeField]
	private double m_profit_coefficient;

	[SerializeField]
	private double m_profit_coefficient_fancy;

	[SerializeField]
	private double m_profit_aux_min;

	[SerializeField]
	private double m_profit_aux_max;

	[SerializeField]
	private double m_profit_aux_min_fancy;

	[SerializeField]
	private double m_profit_aux_max_fancy;

	[SerializeField]
	private Rarity m_rarity = Rarity.Invalid;

	[SerializeField]
	private Rarity m_rarity_fancy = Rarity.Invalid;

	[SerializeField]
	private int m_egg_weight;

	[SerializeField]
	private int m_egg_weight_fancy;

	[SerializeField]
	private int m_gacha_showcase_sort_weight_bronze;

	[SerializeField]
	private int m_gacha_showcase_sort_weight_silver;

	[SerializeField]
	private int m_gacha_showcase_sort_weight_gold;

	[SerializeField]
	private int m_gacha_weight;

	[SerializeField]
	private ResourceID m_world_object;

	[SerializeField]
	private ResourceID m_world_object_fancy;

	/// <summary>
	/// Not serialized, so it stays null until setup assigns it: two entries for hybrids, the shared
	/// empty array for every other category.
	/// </summary>
	private AnimalType[] m_base_types;

	/// <summary>
	/// Lazily filled lowercase copy of DisplayName, used by DisplayNameLower.
	/// </summary>
	private string m_display_name_lower;

	public LineageType LineageType { get; private set; }

	public int Weight { get; private set; }

	public AnimalCategory AnimalCategory => m_animal_category;

	public AnimalType AnimalType => m_animal_type;

	public AnimalUnlockType AnimalUnlockType => m_animal_unlock_type;

	public double BabyProfitCoefficient => m_baby_profit_coefficient;

	public double BabyProfitDuration => m_baby_profit_duration;

	public AnimalType[] BaseTypes => m_base_types;

	/// <summary>
	/// The name comes from StringCache, keyed by animal type, rather than from any serialized
	/// field.
	/// </summary>
	public override string DisplayName => StringCache.DISPLAY_NAMES_ANIMAL_TYPE[AnimalType];

	public string DisplayNameLower
	{
		get
		{
			// A null or empty cached value triggers recomputation, so an empty DisplayName would
			// be lowercased again on every read.
			if (string.IsNullOrEmpty(m_display_name_lower))
			{
				m_display_name_lower = DisplayName.ToLower();
			}
			return m_display_name_lower;
		}
	}

	public int EggWeight => m_egg_weight;

	public int EggWeightFancy => m_egg_weight_fancy;

	public FestivalType FestivalType => FestivalType.Invalid;

	public int GachaShowcaseSortWeightBronze => m_gacha_showcase_sort_weight_bronze;

	public int GachaShowcaseSortWeightSilver => m_gacha_showcase_sort_weight_silver;

	public int GachaShowcaseSortWeightGold => m_gacha_showcase_sort_weight_gold;

	public int GachaWeight => m_gacha_weight;

	public bool IsAvailable => true;

	public bool IsBaseType => EnumHelper.is_base_type(m_animal_type);

	public bool IsFancyDefined => m_rarity_fancy != Rarity.Invalid;

	public bool IsFestival => EnumHelper.is_festival(m_animal_type);

	/// <summary>
	/// Any positive gacha weight marks the animal as gacha; zero or a negative value excludes it,
	/// and both IsInGachaPool properties then return false.
	/// </summary>
	public bool IsGacha => m_gacha_weight > 0;

	public bool IsHybrid => m_animal_category == AnimalCategory.Hybrid;

	/// <summary>
	/// Needs both gacha membership and a rarity at or above the Bronze-tier minimum from
	/// AnimalGachaManager; the Silver variant below applies the Silver minimum instead.
	/// </summary>
	public bool IsInGachaPoolBronze => IsGacha && Rarity >= AnimalGachaManager.get_rarity_min(TierType.Bronze);

	public bool IsInGachaPoolSilver => IsGacha && Rarity >= AnimalGachaManager.get_rarity_min(TierType.Silver);

	public bool IsTournament => EnumHelper.is_tournament(m_animal_type);

	/// <summary>
	/// An animal with no unlock type set counts as unlocked with no event, and is_unlocked_by never
	/// matches it.
	/// </summary>
	public bool IsUnlockedAutomatically => m_animal_unlock_type == AnimalUnlockType.Invalid;

	public string PortraitName => m_portrait_name;

	public string PortraitNameFancy => m_portrait_name_fancy;

	public double ProfitAuxMax => m_profit_aux_max;

	public double ProfitAuxMin => m_profit_aux_min;

	public double ProfitAuxMaxFancy => m_profit_aux_max_fancy;

	public double ProfitAuxMinFancy => m_profit_aux_min_fancy;

	public double ProfitBase => m_profit_base;

	public double ProfitBaseFancy => m_profit_base_fancy;

	public double ProfitCoefficient => m_profit_coefficient;

	public double ProfitCoefficientFancy => m_profit_coefficient_fancy;

	public Rarity Rarity => m_rarity;

	public Rarity RarityFancy => m_rarity_fancy;

	/// <summary>
	/// Sorting follows the numeric order of the animal type enum, and any value assigned to this
	/// property is discarded.
	/// </summary>
	public override int SortWeight
	{
		get
		{
			return (int)m_animal_type;
		}
		set
		{
		}
	}

	/// <summary>
	/// This string is also the suffix of the gacha cooldown save keys in AnimalGachaEntry, so
	/// changing it leaves the cooldowns saved under the old keys unread.
	/// </summary>
	public override string UniqueID => EnumCache.ANIMAL_TYPE[m_animal_type];

	public ResourceID WorldObjectFancy => m_world_object_fancy;

	public ResourceID WorldObjectID => m_world_object;

	/// <summary>
	/// Only positive profit values and rarities from _01 to _05 replace the serialized
	/// ones; zero, negative or out-of-range arguments keep what was loaded.
	/// </summary>
	public void setup(double profit_base, double profit_aux_min, double profit_aux_max, double profit_coefficient, Rarity rarity)
	{
		// The base types are rebuilt on every call; a hybrid pairs base_a and base_b in that
		// order.
		if (IsHybrid)
		{
			m_base_types = new AnimalType[2] { m_animal_type_base_a, m_animal_type_base_b };
		}
		else
		{
			m_base_types = AnimalEnums.EMPTY_ANIMAL_TYPE;
		}
		if (profit_base > 0.0)
		{
			m_profit_base = profit_base;
		}
		if (profit_aux_min > 0.0)
		{
			m_profit_aux_min = profit_aux_min;
		}
		if (profit_aux_max > 0.0)
		{
			m_profit_aux_max = profit_aux_max;
		}
		if (profit_coefficient > 0.0)
		{
			m_profit_coefficient = profit_coefficient;
		}
		if (rarity >= Rarity._01 && rarity <= Rarity._05)
		{
			m_rarity = rarity;
		}
	}

	public void cache_weight()
	{
	}

	/// <summary>
	/// Compares animal_type with the first_enum and last_enum results of m_base_types and returns
	/// the opposite one. An Invalid argument, a type that matches neither, or a non-hybrid with no
	/// base types gives Invalid.
	/// </summary>
	public AnimalType get_base_type_compatible(AnimalType animal_type)
	{
		if (animal_type == AnimalType.Invalid)
		{
			return AnimalType.Invalid;
		}
		if (EnumHelper.first_enum(m_base_types, AnimalType.Invalid) == animal_type)
		{
			return EnumHelper.last_enum(m_base_types, AnimalType.Invalid);
		}
		if (EnumHelper.last_enum(m_base_types, AnimalType.Invalid) == animal_type)
		{
			return EnumHelper.first_enum(m_base_types, AnimalType.Invalid);
		}
		return AnimalType.Invalid;
	}

	public double get_random_height()
	{
		// Random.Range with float bounds includes both ends, and the float result is widened to
		// double.
		return UnityEngine.Random.Range(m_height_min, m_height_max);
	}

	public double get_random_profit_aux(bool is_fancy = false)
	{
		if (is_fancy)
		{
			// The double bounds are narrowed to float for UnityEngine.Random.Range, so the result
			// has float precision even though the method returns double.
			return UnityEngine.Random.Range((float)m_profit_aux_min_fancy, (float)m_profit_aux_max_fancy);
		}
		return UnityEngine.Random.Range((float)m_profit_aux_min, (float)m_profit_aux_max);
	}

	public double get_random_mass()
	{
		return UnityEngine.Random.Range(m_mass_min, m_mass_max);
	}

	public bool is_unlocked_by(AnimalUnlockType animal_unlock_type)
	{
		// A query for Invalid never matches, even for an animal whose own unlock type is Invalid.
		if (animal_unlock_type == AnimalUnlockType.Invalid)
		{
			return false;
		}
		if (animal_unlock_type == m_animal_unlock_type)
		{
			return true;
		}
		return false;
	}
}
