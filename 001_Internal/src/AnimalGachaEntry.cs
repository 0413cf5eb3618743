/// <summary>
/// Decides how likely one animal is to come out of the gacha and tracks its per-tier cooldowns.
/// calculate_weight gathers live state from Statistics, AnimalManager, FestivalManager and
/// AnimalGachaManager into a WeightFactors snapshot. That snapshot's calculate_weight sets one
/// reason flag for each failed condition and returns GachaWeight only when no flag is set,
/// otherwise 0. cache_weight stores the result in Weight, so Weight reflects the state at its last
/// call. set_cooldowns writes spin thresholds into SaveSystem under keys built from the
/// definition's UniqueID, and the snapshot reads them back to block the animal until enough
/// lifetime spins have passed.
/// </summary>
public class AnimalGachaEntry : IWeightedObject
{
	/// <summary>
	/// Plain value snapshot that holds no manager references, so its weight rule can be evaluated
	/// for any set of inputs.
	/// </summary>
	public struct WeightFactors
	{
		public FestivalType ActiveFestivalType;

		public FeatureState FestivalFeatureState;

		public FestivalType FestivalType;

		public int GachaWeight;

		public bool IsAcquired;

		public bool IsAvailable;

		public bool IsGacha;

		public bool IsUnlocked;

		public int LifetimeSpins;

		public int LifetimeSpinsSilver;

		public int NextValidLifetimeSpinsBronze;

		public int NextValidLifetimeSpinsSilver;

		public int NextValidLifetimeSpinsGold;

		public float PercentAcquired;

		public TierType SpinType;

		public float ThresholdPercentAcquiredNonDuplicate;

		public int calculate_weight()
		{
			AnimalGachaWeightReason reason;
			return calculate_weight(out reason);
		}

		public int calculate_weight(out AnimalGachaWeightReason reason)
		{
			// Every check runs and ORs in its flag, so the reason lists all failures instead of
			// stopping at the first.
			reason = AnimalGachaWeightReason.None;
			if (!IsGacha)
			{
				reason |= AnimalGachaWeightReason.AnimalIsNotGacha;
			}
			bool festivalInactive = FestivalFeatureState != FeatureState.Active;
			bool festivalMismatch = FestivalType != ActiveFestivalType;
			// Only festival animals are checked, because FestivalType Invalid skips this test;
			// otherwise the festival feature must be Active and the active festival must equal the
			// animal's.
			if (FestivalType != FestivalType.Invalid && (festivalInactive || festivalMismatch))
			{
				reason |= AnimalGachaWeightReason.FestivalDoesNotMatch;
			}
			if (!IsUnlocked)
			{
				reason |= AnimalGachaWeightReason.AnimalIsLocked;
			}
			if (!IsAvailable)
			{
				reason |= AnimalGachaWeightReason.AnimalIsNotAvailable;
			}
			if (is_on_cooldown())
			{
				reason |= AnimalGachaWeightReason.AnimalIsOnCooldown;
			}
			// Duplicates are blocked only for animals already acquired, and only while
			// are_duplicates_banned holds.
			if (IsAcquired && are_duplicates_banned())
			{
				reason |= AnimalGachaWeightReason.DuplicateBanned;
			}
			return (reason == AnimalGachaWeightReason.None) ? GachaWeight : 0;
		}

		private bool are_duplicates_banned()
		{
			// Example: a Silver spin with 2 lifetime silver spins and PercentAcquired 0.4 under a
			// 0.5 threshold bans duplicates. Once 3 silver spins are recorded, 3 < 3 fails and the
			// ban lifts.
			bool isSilver = SpinType == TierType.Silver;
			bool isEarlySilver = LifetimeSpinsSilver < LIFETIME_SPIN_COUNT_NON_DUPLICATE_SILVER;
			bool isBelowThreshold = PercentAcquired < ThresholdPercentAcquiredNonDuplicate;
			return isSilver && isEarlySilver && isBelowThreshold;
		}

		private bool is_on_cooldown()
		{
			// The total LifetimeSpins count, not the silver-only count, is compared with the
			// threshold saved for the current tier.
			switch (SpinType)
			{
			case TierType.Bronze:
				return LifetimeSpins < NextValidLifetimeSpinsBronze;
			case TierType.Silver:
				return LifetimeSpins < NextValidLifetimeSpinsSilver;
			case TierType.Gold:
				return LifetimeSpins < NextValidLifetimeSpinsGold;
			// Any tier other than Bronze, Silver or Gold counts as on cooldown, which forces the
			// weight to 0.
			default:
				return true;
			}
		}
	}

	/// <summary>
	/// Format strings whose {0} receives the definition's UniqueID, so each animal keeps its own
	/// three saved values.
	/// </summary>
	private const string SAVE_KEY_NEXT_VALID_LIFETIME_SPINS_BRONZE = "AnimalGachaEntry::NextValidLifetimeSpinsBronze{0}";

	private const string SAVE_KEY_NEXT_VALID_LIFETIME_SPINS_SILVER = "AnimalGachaEntry::NextValidLifetimeSpinsSilver{0}";

	private const string SAVE_KEY_NEXT_VALID_LIFETIME_SPINS_GOLD = "AnimalGachaEntry::NextValidLifetimeSpinsGold{0}";

	/// <summary>
	/// Number of spins an entry must wait after set_cooldowns before it can be drawn again on that
	/// tier.
	/// </summary>
	private const int COOLDOWN_SPINS_BRONZE = 3;

	private const int COOLDOWN_SPINS_SILVER = 3;

	private const int COOLDOWN_SPINS_GOLD = 1;

	private const int LIFETIME_SPIN_COUNT_NON_DUPLICATE_SILVER = 3;

	private string m_save_key_next_valid_lifetime_spins_bronze;

	private string m_save_key_next_valid_lifetime_spins_silver;

	private string m_save_key_next_valid_lifetime_spins_gold;

	public AnimalDefinition Definition { get; private set; }

	public int Weight { get; private set; }

	/// <summary>
	/// Handles a null Definition, while the constructor and calculate_weight dereference Definition
	/// directly.
	/// </summary>
	public AnimalType AnimalType => (Definition != null) ? Definition.AnimalType : AnimalType.Invalid;

	public int NextValidLifetimeSpinsBronze
	{
		get
		{
			// The default of 0 leaves an entry with no saved value off cooldown for any
			// non-negative spin count.
			return SaveSystem.get_int(m_save_key_next_valid_lifetime_spins_bronze, 0);
		}
		set
		{
			SaveSystem.set_int(m_save_key_next_valid_lifetime_spins_bronze, value);
		}
	}

	public int NextValidLifetimeSpinsSilver
	{
		get
		{
			return SaveSystem.get_int(m_save_key_next_valid_lifetime_spins_silver, 0);
		}
		set
		{
			SaveSystem.set_int(m_save_key_next_valid_lifetime_spins_silver, value);
		}
	}

	public int NextValidLifetimeSpinsGold
	{
		get
		{
			return SaveSystem.get_int(m_save_key_next_valid_lifetime_spins_gold, 0);
		}
		set
		{
			SaveSystem.set_int(m_save_key_next_valid_lifetime_spins_gold, value);
		}
	}

	public AnimalGachaEntry(AnimalDefinition definition)
	{
		Definition = definition;
		// Definition must be non-null here, because its UniqueID is read straight away.
		m_save_key_next_valid_lifetime_spins_bronze = string.Format(SAVE_KEY_NEXT_VALID_LIFETIME_SPINS_BRONZE, Definition.UniqueID);
		m_save_key_next_valid_lifetime_spins_silver = string.Format(SAVE_KEY_NEXT_VALID_LIFETIME_SPINS_SILVER, Definition.UniqueID);
		m_save_key_next_valid_lifetime_spins_gold = string.Format(SAVE_KEY_NEXT_VALID_LIFETIME_SPINS_GOLD, Definition.UniqueID);
	}

	public void cache_weight()
	{
		AnimalGachaWeightReason reason;
		Weight = calculate_weight(out reason);
	}

	public int calculate_weight(out AnimalGachaWeightReason reason)
	{
		// SpinType and PercentAcquired come from AnimalGachaManager's current spin type, and both
		// spin counts from its current lineage, so the result depends on that manager's state at
		// the moment of the call.
		int result = new WeightFactors
		{
			FestivalType = Definition.FestivalType,
			GachaWeight = Definition.GachaWeight,
			IsAcquired = Statistics.is_acquired(Definition.AnimalType),
			IsAvailable = Definition.IsAvailable,
			IsGacha = Definition.IsGacha,
			IsUnlocked = AnimalManager.is_unlocked(AnimalType),
			ActiveFestivalType = FestivalManager.ActiveFestivalType,
			NextValidLifetimeSpinsBronze = NextValidLifetimeSpinsBronze,
			NextValidLifetimeSpinsSilver = NextValidLifetimeSpinsSilver,
			NextValidLifetimeSpinsGold = NextValidLifetimeSpinsGold,
			FestivalFeatureState = FestivalManager.FeatureState,
			LifetimeSpins = Statistics.get_num_gacha_spins(AnimalGachaManager.CurrentLineageType),
			LifetimeSpinsSilver = Statistics.get_num_gacha_spins(AnimalGachaManager.CurrentLineageType, TierType.Silver),
			PercentAcquired = AnimalGachaManager.calculate_percent_acquired(AnimalGachaManager.CurrentSpinType),
			SpinType = AnimalGachaManager.CurrentSpinType,
			ThresholdPercentAcquiredNonDuplicate = AnimalGachaManager.ThresholdPercentAcquiredNonDuplicate
		}.calculate_weight(out reason);
		return result;
	}

	/// <summary>
	/// Example: num_spins 10 sets Bronze and Silver to 13 and Gold to 11. With LifetimeSpins at 12,
	/// is_on_cooldown is true for Bronze and false for Gold.
	/// </summary>
	public void set_cooldowns(int num_spins)
	{
		NextValidLifetimeSpinsBronze = num_spins + COOLDOWN_SPINS_BRONZE;
		NextValidLifetimeSpinsSilver = num_spins + COOLDOWN_SPINS_SILVER;
		NextValidLifetimeSpinsGold = num_spins + COOLDOWN_SPINS_GOLD;
	}
}
