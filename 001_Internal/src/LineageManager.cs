using System.Collections.Generic;

/// <summary>
/// Tracks the active lineage in the save and maps each lineage to its ordered habitat list.
/// </summary>
public class LineageManager : ManagerSingleton<LineageManager>
{
    public const LineageType FINAL_LINEAGE = LineageType.Earth;

    /// <summary>string, value is ActiveLineageType</summary>
    public const string SAVE_KEY_ACTIVE_LINEAGE = "HabitatManager::ActiveLineage";

    /// <summary> Associates LineageType with HabitatType's. </summary>
    private static readonly Dictionary<LineageType, HabitatType[]> HABITATS;

    [UnityEngine.SerializeField] private LineageDefinition[] m_definitions;

    /// <summary>When the active lineage type changes.</summary>
    public static event System.Action<LineageType, LineageType> on_lineage_changed_event;

    /// <summary>The CurrencyType of the active lineage's profit multipler candy.</summary>
    public static CurrencyType ActiveCurrencyProfitMultipler
    {
        get { return EnumHelper.get_currency_type_profit_multiplier(ActiveLineageType); }
    }

    /// <summary>The CurrencyType of the active lineage's soft currency.</summary>
    public static CurrencyType ActiveCurrencySoft
    {
        get { return EnumHelper.get_currency_type_soft(ActiveLineageType); }
    }

    /// <summary>The active lineage type.</summary>
    public static LineageType ActiveLineageType
    {
        // Defaults to Earth when nothing is saved; the setter ignores Invalid, so Invalid is never
        // stored.
        get { return SaveSystem.get_enum<LineageType>(SAVE_KEY_ACTIVE_LINEAGE, LineageType.Earth); }

        private set
        {
            if (value != LineageType.Invalid)
                SaveSystem.set_enum(SAVE_KEY_ACTIVE_LINEAGE, value);
        }
    }

    /// <summary>A convenient flag for checking if we're in the final lineage.</summary>
    public static bool IsActiveLineageFinal
    {
        get { return is_final_lineage_type(ActiveLineageType); }
    }

    #region global
    public static void setup()
    {
        add_listeners();

        // A saved lineage that is no longer available falls back to Earth.
        if (!is_lineage_available(ActiveLineageType))
            ActiveLineageType = LineageType.Earth;
    }

    /// <summary>Get the first habitat type in the active lineage. No habitat, no effect.</summary>
    public static HabitatType get_habitat_type_first()
    {
        return get_habitat_type_first(ActiveLineageType);
    }

    /// <summary>Get the first habitat type in the specified lineage. No habitat, no effect.</summary>
    public static HabitatType get_habitat_type_first(LineageType lineage_type)
    {
        HabitatType[] habitat_types = get_habitat_types(lineage_type);

        return habitat_types.first_enum(HabitatType.Invalid);
    }

    /// <summary>Get the last habitat type in the active lineage. No habitat, no effect.</summary>
    public static HabitatType get_habitat_type_last()
    {
        return get_habitat_type_last(ActiveLineageType);
    }

    /// <summary>Get the last habitat type in the specified lineage. No habitat, no effect.</summary>
    public static HabitatType get_habitat_type_last(LineageType lineage_type)
    {
        HabitatType[] habitat_types = get_habitat_types(lineage_type);

        return habitat_types.last_enum(HabitatType.Invalid);
    }

    /// <summary>Get all the habitat types in the active lineage.</summary>
    public static HabitatType[] get_habitat_types()
    {
        return get_habitat_types(ActiveLineageType);
    }

    /// <summary>Get all the habitat types in the specified lineage.</summary>
    public static HabitatType[] get_habitat_types(LineageType lineage_type)
    {
        HabitatType[] types = null;

        HABITATS.TryGetValue(lineage_type, out types);

        // Unknown lineages return the shared empty array instead of null, so callers can
        // index-check without a null test.
        return types.is_null_or_empty() ? HabitatEnums.EMPTY_HABITAT_TYPE : types;
    }

    /// <summary>Get the 1-based ID of this habitat.</summary>
    public static int get_id_number(HabitatType habitat_type)
    {
        int index = get_index_in_lineage(habitat_type);

        if (index < 0)
            return -1;

        return 1 + index;
    }

    /// <summary>Get the zero-based index of this habitat type.</summary>
    public static int get_index_in_lineage(HabitatType habitat_type)
    {
        if (habitat_type == HabitatType.Invalid)
            return -1;

        LineageType lineage = habitat_type.get_lineage_type();

        HabitatType[] habitat_types = get_habitat_types(lineage);

        if (habitat_types.is_null_or_empty())
            return -1;

        // The portal habitat sits just past the ordered list, so with 8 Earth habitats it gets
        // index 8 and id 9.
        if (habitat_type == get_transition_away(lineage))
            return habitat_types.Length;

        return habitat_types.index_of(habitat_type);
    }

    /// <summary>Get the sound type for the specified lineage's music.</summary>
    public static SoundType get_lineage_music(LineageType lineage_type)
    {
        LineageDefinition definition = ManagerSingleton<LineageManager>.Data.m_definitions.find(x => x.LineageType == lineage_type);

        return definition == null ? SoundType.Invalid : definition.Music;
    }

    // <summary>Get the sprite name for the specified lineage.</summary>
    public static string get_lineage_sprite_name(LineageType lineage_type)
    {
        LineageDefinition definition = ManagerSingleton<LineageManager>.Data.m_definitions.find(x => x.LineageType == lineage_type);

        return definition == null ? string.Empty : definition.SpriteName;
    }

    // <summary>Get the texture name for the specified lineage.</summary>
    public static string get_lineage_texture_name(LineageType lineage_type)
    {
        LineageDefinition definition = ManagerSingleton<LineageManager>.Data.m_definitions.find(x => x.LineageType == lineage_type);

        return definition == null ? string.Empty : definition.TextureName;
    }

    /// <summary>Get the habitat_type's next relative habitat type, else Invalid if End.</summary>
    public static HabitatType get_next(HabitatType habitat_type)
    {
        LineageType lineage = habitat_type.get_lineage_type();
        HabitatType[] habitat_types = get_habitat_types(lineage);

        if (habitat_types.is_null_or_empty())
            return HabitatType.Invalid;

        // A habitat not in the list gives index -1, so get_next returns the first habitat and
        // get_previous returns Invalid.
        int index = habitat_types.index_of(habitat_type);

        if (habitat_types.is_index_valid(index + 1))
            return habitat_types[index + 1];

        return HabitatType.Invalid;
    }

    /// <summary>Get the habitat_type's previous relative habitat type, else Invalid if End.</summary>
    public static HabitatType get_previous(HabitatType habitat_type)
    {
        LineageType lineage = habitat_type.get_lineage_type();
        HabitatType[] habitat_types = get_habitat_types(lineage);

        if (habitat_types.is_null_or_empty())
            return HabitatType.Invalid;

        int index = habitat_types.index_of(habitat_type);

        if (habitat_types.is_index_valid(index - 1))
            return habitat_types[index - 1];

        return HabitatType.Invalid;
    }

    /// <summary>Returns the habitat type where the portal is </summary>
    public static HabitatType get_transition_away(LineageType lineage_type)
    {
        switch (lineage_type)
        {
            case LineageType.Invalid:
                return HabitatType.Invalid;

            case LineageType.Earth:
                return HabitatType.PortalToXYZ;
        }

        return HabitatType.Invalid;
    }

    /// <summary>Returns the habitat type where the portal from is </summary>
    public static HabitatType get_transition_to(LineageType lineage_type)
    {
        switch (lineage_type)
        {
            case LineageType.Invalid:
                return HabitatType.Invalid;

            case LineageType.Earth:
                return HabitatType.Invalid;
        }

        return HabitatType.Invalid;
    }

    /// <summary>Check whether the last habitat in the active lineage is unlocked.</summary>
    public static bool is_final_habitat_unlocked()
    {
        return is_final_habitat_unlocked(ActiveLineageType);
    }

    /// <summary>Check whether the last habitat in the specified lineage is unlocked.</summary>
    public static bool is_final_habitat_unlocked(LineageType lineage_type)
    {
        if (lineage_type == LineageType.Invalid)
            return false;

        // Indexes the dictionary directly, so a lineage with no entry throws here, unlike
        // get_habitat_types.
        HabitatType habitat_type = HABITATS[lineage_type].last_enum(HabitatType.Invalid);

        if (habitat_type == HabitatType.Invalid)
            return false;

        return HabitatManager.is_unlocked(habitat_type);
    }

    /// <summary>Check whether the specified lineage is the final one.</summary>
    public static bool is_final_lineage_type(LineageType lineage_type)
    {
        return lineage_type == FINAL_LINEAGE;
    }

    /// <summary>Check if the player has someway to gain access to the specified lineage.</summary>
    public static bool is_lineage_available(LineageType lineage_type)
    {
        // Available means at or below Earth in enum order, apart from Invalid.
        if (lineage_type == LineageType.Invalid)
            return false;

        // everything before or including this lineage is unlocked
        if (lineage_type <= LineageType.Earth)
            return true;

        return false;
    }

    public static bool is_lineage_unlocked(LineageType lineage_type)
    {
        if (lineage_type == LineageType.Earth)
            return true;

        if (!is_lineage_available(lineage_type))
            return false;

        return false;
    }

    /// <summary>Set the active lineage to the specified lineage.</summary>
    public static void set_active_lineage(LineageType lineage_type)
    {
        // Setting the lineage that is already active does nothing and raises no event.
        if (lineage_type == LineageType.Invalid || lineage_type == ActiveLineageType)
            return;

        LineageType previous_lineage = ActiveLineageType;

        // Notice the order in which this is called. This is intentional.
        ActiveLineageType = lineage_type;

        // The previous lineage might normally change the active lineage, so make sure that we're changing to the correct one before notifying our listeners.
        if (on_lineage_changed_event != null)
            on_lineage_changed_event(previous_lineage, lineage_type);
    }
    #endregion

    #region mics
    private static void add_listeners()
    {
        remove_listeners();
    }

    private static void remove_listeners()
    {
    }
    #endregion

    static LineageManager()
    {
        // Keys are compared with EnumEqualityComparer; the array order here defines habitat order,
        // ids and next/previous.
        var lineage_habitats = new Dictionary<LineageType, HabitatType[]>(default(EnumEqualityComparer<LineageType>))
        {
            { LineageType.Invalid, new [] { HabitatType.Invalid } },
            { LineageType.Earth, new [] { HabitatType.GrasslandMeadow, HabitatType.JungleAmazon, HabitatType.SavannahTree, HabitatType.TundraDusk, HabitatType.MountainPurple, HabitatType.ForestAutumn, HabitatType.IceBlue, HabitatType.DesertCactus } },
        };

        HABITATS = lineage_habitats;

        on_lineage_changed_event = null;
    }
}
