/// <summary>
/// Stores a boxed egg on the board. Its source and egg type live in SaveSystem under keys built
/// from a hex id, while the definition is held in memory. The three-argument constructor records
/// type and source for a new box. The hex-only constructor reloads the type, derives it from stored
/// rarity keys when it is absent, and looks up the definition through EggManager. The auto-open
/// flag is one static setting shared by all boxes.
/// </summary>
public class EggBox : BoardObject
{
	// CONST
	private const string SAVE_KEY_BASE = "EggBox::";
	/// <summary>
	/// Built from the prefix alone with no hex id, so it is a single key shared by every box.
	/// </summary>
	private const string SAVE_KEY_IS_AUTO_OPEN = SAVE_KEY_BASE + "IsAutoOpen";

	// FIELDS
	private EggDefinition m_definition;

	private string m_save_key_egg_source;
	private string m_save_key_egg_type;

	// PUBLIC FIELDS
	public EggDefinition Definition
	{
		get { return m_definition; }
	}

	public EggSource EggSource
	{
		get { return SaveSystem.get_enum(m_save_key_egg_source, EggSource.Invalid); }
		protected set { SaveSystem.set_enum(m_save_key_egg_source, value); }
	}

	public EggType EggType
	{
		get { return m_definition != null ? m_definition.EggType : EggType.Invalid; }
	}

	public static bool IsAutoOpen
	{
		get { return SaveSystem.get_bool(SAVE_KEY_IS_AUTO_OPEN, false); }
		set { SaveSystem.set_bool(SAVE_KEY_IS_AUTO_OPEN, value); }
	}

	public bool IsBasic
	{
		get { return m_definition != null ? m_definition.IsBasic : false; }
	}

	public bool IsHybrid
	{
		get { return m_definition != null ? m_definition.IsHybrid : false; }
	}

	public override int Level
	{
		get { return (int)RarityMin + (int)RarityMax; }
	}

	public Rarity RarityMax
	{
		get { return m_definition != null ? m_definition.RarityMax : Rarity.Invalid; }
	}

	public Rarity RarityMin
	{
		get { return m_definition != null ? m_definition.RarityMin : Rarity.Invalid; }
	}

	protected override string SaveKeyBase
	{
		get { return SAVE_KEY_BASE; }
	}

	// CONSTRUCTORS
	public EggBox(string hex)
	{
		// The keys are cached before any SaveSystem read below needs them.
		cache_save_keys(hex);

		var egg_type = SaveSystem.get_enum(m_save_key_egg_type, EggType.Invalid);

		if (egg_type == EggType.Invalid)
			egg_type = patch();

		m_definition = EggManager.get_definition(egg_type);
	}

	public EggBox(EggDefinition definition, string hex, EggSource source)
	{
		cache_save_keys(hex);

		m_definition = definition;

		// Saves only when the box has a definition and a valid source and no source is saved yet,
		// so reusing a hex keeps its earlier data.
		assign_attributes(source);
	}

	// PUBLIC METHODS
	public override void destroy()
	{
		base.destroy();
		m_definition = null;
	}

	// PRIVATE METHODS
	protected override void cache_save_keys(string hex)
	{
		base.cache_save_keys(hex);

		// Keys use the EggBox:: prefix, so they stay apart from an Egg's keys for the same hex.
		var key_base = SaveKeyBase + hex;

		m_save_key_egg_source = key_base + "EggSource";
		m_save_key_egg_type = key_base + "EggType";
	}

	private void assign_attributes(EggSource source)
	{
		if (m_definition == null)
			return;
		if (source == EggSource.Invalid || EggSource != EggSource.Invalid)
			return;

		SaveSystem.set_enum(m_save_key_egg_type, m_definition.EggType);

		EggSource = source;
	}

	private EggType patch()
	{
		// Same derivation as in Egg, under the EggBox:: prefix: the type comes from the stored
		// rarity bounds and is saved.
		var save_key_rarity_min = SaveKeyBase + Hex + "RarityMin";
		var save_key_rarity_max = SaveKeyBase + Hex + "RarityMax";

		var rarity_min = SaveSystem.get_enum(save_key_rarity_min, Rarity.Invalid);
		var rarity_max = SaveSystem.get_enum(save_key_rarity_max, Rarity.Invalid);

		var egg_type = EnumHelper.get_egg_type(rarity_min, rarity_max);

		SaveSystem.set_enum(m_save_key_egg_type, egg_type);

		return egg_type;
	}
}
