/// <summary>
/// Provides localization information for perks.
/// </summary>
public static class PerkLocalization
{
    #region Constants

    private const string PERK_ANIMAL_PROFIT_GLOBAL = "DESCRIPTION_PERK_ANIMAL_PROFIT_GLOBAL";
    private const string PERK_ANIMAL_PROFIT_OFFLINE = "DESCRIPTION_PERK_ANIMAL_PROFIT_OFFLINE";
    private const string PERK_CANDY_BOX_LEVEL = "DESCRIPTION_PERK_CANDY_BOX_LEVEL";
    private const string PERK_CANDY_SPAWN_TIME = "DESCRIPTION_PERK_CANDY_SPAWN_TIME";
    private const string PERK_EGG_CHANCE = "DESCRIPTION_PERK_EGG_CHANCE";
    private const string PERK_EGG_CROSS_BREED = "DESCRIPTION_PERK_EGG_CROSS_BREED";
    private const string PERK_MERGE_BOARD_SOCKET = "DESCRIPTION_PERK_MERGE_BOARD_SOCKET";
    private const string PERK_EGG_HATCH_DURATION = "DESCRIPTION_PERK_EGG_HATCH_DURATION";
    private const string PERK_MERGE_COMBO_XP = "DESCRIPTION_PERK_MERGE_COMBO_XP";
    private const string PERK_PRICE_PRODUCT_CANDY = "DESCRIPTION_PERK_PRICE_PRODUCT_CANDY";
    private const string PERK_PRICE_PRODUCT_PERK = "DESCRIPTION_PERK_PRICE_PRODUCT_PERK";
    private const string PERK_ANIMAL_MATURATION_ANIMAL_TYPE_1 = "DESCRIPTION_PERK_ANIMAL_MATURATION_ANIMAL_TYPE_1";
    private const string PERK_ANIMAL_MATURATION_ANIMAL_TYPE_2 = "DESCRIPTION_PERK_ANIMAL_MATURATION_ANIMAL_TYPE_2";
    private const string PERK_ANIMAL_MATURATION_ANIMAL_TYPE_3 = "DESCRIPTION_PERK_ANIMAL_MATURATION_ANIMAL_TYPE_3";
    private const string PERK_ANIMAL_PROFIT_ANIMAL_CATEGORY_1 = "DESCRIPTION_PERK_ANIMAL_PROFIT_ANIMAL_CATEGORY_1";
    private const string PERK_ANIMAL_PROFIT_ANIMAL_CATEGORY_2 = "DESCRIPTION_PERK_ANIMAL_PROFIT_ANIMAL_CATEGORY_2";
    private const string PERK_ANIMAL_PROFIT_ANIMAL_CATEGORY_3 = "DESCRIPTION_PERK_ANIMAL_PROFIT_ANIMAL_CATEGORY_3";
    private const string PERK_ANIMAL_PROFIT_ANIMAL_TYPE_1 = "DESCRIPTION_PERK_ANIMAL_PROFIT_ANIMAL_TYPE_1";
    private const string PERK_ANIMAL_PROFIT_ANIMAL_TYPE_2 = "DESCRIPTION_PERK_ANIMAL_PROFIT_ANIMAL_TYPE_2";
    private const string PERK_ANIMAL_PROFIT_ANIMAL_TYPE_3 = "DESCRIPTION_PERK_ANIMAL_PROFIT_ANIMAL_TYPE_3";
    private const string PERK_ANIMAL_PROFIT_HABITAT_TYPE_1 = "DESCRIPTION_PERK_ANIMAL_PROFIT_HABITAT_TYPE_1";
    private const string PERK_ANIMAL_PROFIT_HABITAT_TYPE_2 = "DESCRIPTION_PERK_ANIMAL_PROFIT_HABITAT_TYPE_2";
    private const string PERK_ANIMAL_PROFIT_HABITAT_TYPE_3 = "DESCRIPTION_PERK_ANIMAL_PROFIT_HABITAT_TYPE_3";
    private const string PERK_ANIMAL_TYPE_1 = "DESCRIPTION_PERK_ANIMAL_TYPE_1";
    private const string PERK_ANIMAL_TYPE_2 = "DESCRIPTION_PERK_ANIMAL_TYPE_2";
    private const string PERK_ANIMAL_TYPE_3 = "DESCRIPTION_PERK_ANIMAL_TYPE_3";

    #endregion

    #region Public

    /// <summary>
    /// Gets the description localization for the given perk.
    /// </summary>
    /// <param name="definition">   The perk definition </param>
    /// <returns>   The localized description </returns>
    public static string get_description(PerkDefinition definition)
    {
        if (definition == null) {
            return string.Empty;
        }

        // A perk with no description key falls back to its UniqueID, so the text is never blank
        // for a non-null definition.
        string loc_id = definition.LocalizationKeyDescription;
        if (string.IsNullOrEmpty(loc_id)) {
            return definition.UniqueID;
        }

        var value = definition.Value;
        // The case labels must match the key strings exactly. A key that matches no case falls
        // through to a plain lookup without the value.
        switch (loc_id) {
            /* FORMAT STRINGS W/ VALUE */
            case PERK_ANIMAL_PROFIT_GLOBAL:
            case PERK_ANIMAL_PROFIT_OFFLINE:
            case PERK_CANDY_BOX_LEVEL:
            case PERK_CANDY_SPAWN_TIME:
            case PERK_EGG_CHANCE:
            case PERK_EGG_CROSS_BREED:
            case PERK_MERGE_BOARD_SOCKET:
                return Localization.Format(loc_id, value);

            case PERK_EGG_HATCH_DURATION:
                // Hatch duration is stored in seconds and shown in whole hours, e.g. 7200 becomes
                // 2 and 5400 rounds to 2.
                return Localization.Format(loc_id, (int)System.Math.Round(value / 3600.0));

            case PERK_MERGE_COMBO_XP:
            case PERK_PRICE_PRODUCT_CANDY:
            case PERK_PRICE_PRODUCT_PERK:
                // These values are multipliers around 1.0 and are shown as a whole percent, e.g.
                // 0.85 gives 15 and 1.25 gives 25. The absolute value means a reduction and an
                // increase of the same size both print as a positive number.
                return Localization.Format(loc_id, (int)System.Math.Round(100.0 * System.Math.Abs(1.0 - value)));


            /* FORMAT STRINGS W/ VALUE AND LIST OF ANIMAL TYPES */
            case PERK_ANIMAL_MATURATION_ANIMAL_TYPE_1:
            case PERK_ANIMAL_MATURATION_ANIMAL_TYPE_2:
            case PERK_ANIMAL_MATURATION_ANIMAL_TYPE_3:
                // The key passed in only picks this branch. The helper chooses the _1, _2 or _3
                // variant from how many animal types the perk lists, so the stored key and the
                // list length can differ.
                return format_animal_maturation(value, definition.AnimalTypes);


            /* FORMAT STRINGS W/ VALUE AND LIST OF ANIMAL CATEGORIES */
            case PERK_ANIMAL_PROFIT_ANIMAL_CATEGORY_1:
            case PERK_ANIMAL_PROFIT_ANIMAL_CATEGORY_2:
            case PERK_ANIMAL_PROFIT_ANIMAL_CATEGORY_3:
                return format_animal_profit_animal_category(value, definition.AnimalCategories);


            /* FORMAT STRINGS W/ VALUE AND LIST OF ANIMAL TYPES */
            case PERK_ANIMAL_PROFIT_ANIMAL_TYPE_1:
            case PERK_ANIMAL_PROFIT_ANIMAL_TYPE_2:
            case PERK_ANIMAL_PROFIT_ANIMAL_TYPE_3:
                return format_animal_profit_animal_type(value, definition.AnimalTypes);

            /* FORMAT STRINGS W/ VALUE AND LIST OF HABITAT TYPES */
            case PERK_ANIMAL_PROFIT_HABITAT_TYPE_1:
            case PERK_ANIMAL_PROFIT_HABITAT_TYPE_2:
            case PERK_ANIMAL_PROFIT_HABITAT_TYPE_3:
                return format_animal_profit_habitat_type(value, definition.HabitatTypes);


            /* FORMAT STRINGS W/ LIST OF ANIMAL TYPES */
            case PERK_ANIMAL_TYPE_1:
            case PERK_ANIMAL_TYPE_2:
            case PERK_ANIMAL_TYPE_3:
                return format_animal_type(definition.AnimalTypes);
        }

        // Keys outside the switch are looked up with no format arguments.
        return Localization.Get(loc_id);
    }

    #endregion

    #region Private

    /// <summary>
    /// Formats the given values into a string representation.
    /// </summary>
    /// <param name="value">    The value </param>
    /// <param name="array">    The animal types </param>
    /// <returns>   The formatted string </returns>
    private static string format_animal_maturation(double value, AnimalType[] array)
    {
        var animal_name_map = StringCache.DISPLAY_NAMES_ANIMAL_TYPE;
        // The array must not be null, because Length is read with no check. An empty list gives an
        // empty description rather than the UniqueID fallback.
        switch (array.Length) {
            case 0:
                return string.Empty;

            case 1:
                // Every type in the array must have an entry in the display-name map, or the
                // indexer lookup will fail.
                return Localization.Format(PERK_ANIMAL_MATURATION_ANIMAL_TYPE_1, value, animal_name_map[array[0]]);

            case 2:
                return Localization.Format(PERK_ANIMAL_MATURATION_ANIMAL_TYPE_2, value, animal_name_map[array[0]],
                    animal_name_map[array[1]]);

            // Only the first three entries are shown. Any further entries are ignored, since the
            // _3 template takes three names.
            default:
                return Localization.Format(PERK_ANIMAL_MATURATION_ANIMAL_TYPE_3, value, animal_name_map[array[0]],
                    animal_name_map[array[1]], animal_name_map[array[2]]);
        }
    }

    /// <summary>
    /// Formats the given values into a string representation.
    /// </summary>
    /// <param name="value">    The value </param>
    /// <param name="array">    The animal categories </param>
    /// <returns>   The formatted string </returns>
    private static string format_animal_profit_animal_category(double value, AnimalCategory[] array)
    {
        var animal_name_map = StringCache.DISPLAY_NAMES_ANIMAL_CATEGORY;
        switch (array.Length) {
            case 0:
                return string.Empty;

            case 1:
                return Localization.Format(PERK_ANIMAL_PROFIT_ANIMAL_CATEGORY_1, value, animal_name_map[array[0]]);

            case 2:
                return Localization.Format(PERK_ANIMAL_PROFIT_ANIMAL_CATEGORY_2, value, animal_name_map[array[0]],
                    animal_name_map[array[1]]);

            default:
                return Localization.Format(PERK_ANIMAL_PROFIT_ANIMAL_CATEGORY_3, value, animal_name_map[array[0]],
                    animal_name_map[array[1]], animal_name_map[array[2]]);
        }
    }

    /// <summary>
    /// Formats the given values into a string representation.
    /// </summary>
    /// <param name="value">    The value </param>
    /// <param name="array">    The animal types </param>
    /// <returns>   The formatted string </returns>
    private static string format_animal_profit_animal_type(double value, AnimalType[] array)
    {
        var animal_name_map = StringCache.DISPLAY_NAMES_ANIMAL_TYPE;
        switch (array.Length) {
            case 0:
                return string.Empty;

            case 1:
                return Localization.Format(PERK_ANIMAL_PROFIT_ANIMAL_TYPE_1, value, animal_name_map[array[0]]);

            case 2:
                return Localization.Format(PERK_ANIMAL_PROFIT_ANIMAL_TYPE_2, value, animal_name_map[array[0]],
                    animal_name_map[array[1]]);

            default:
                return Localization.Format(PERK_ANIMAL_PROFIT_ANIMAL_TYPE_3, value, animal_name_map[array[0]],
                    animal_name_map[array[1]], animal_name_map[array[2]]);
        }
    }

    /// <summary>
    /// Formats the given values into a string representation.
    /// </summary>
    /// <param name="value">    The value </param>
    /// <param name="array">    The habitat types </param>
    /// <returns>   The formatted string </returns>
    private static string format_animal_profit_habitat_type(double value, HabitatType[] array)
    {
        // Habitats are shown by their id number from LineageManager, not by a display name, so the
        // templates must expect numbers here.
        switch (array.Length) {
            case 0:
                return string.Empty;

            case 1:
                return Localization.Format(PERK_ANIMAL_PROFIT_HABITAT_TYPE_1, value, LineageManager.get_id_number(array[0]));
            case 2:
                return Localization.Format(PERK_ANIMAL_PROFIT_HABITAT_TYPE_2, value, LineageManager.get_id_number(array[0]), LineageManager.get_id_number(array[1]));
            default:
                return Localization.Format(PERK_ANIMAL_PROFIT_HABITAT_TYPE_3, value, LineageManager.get_id_number(array[0]), LineageManager.get_id_number(array[1]), LineageManager.get_id_number(array[2]));
        }
    }

    /// <summary>
    /// Formats the given values into a string representation.
    /// </summary>
    /// <param name="array">    The animal types </param>
    /// <returns>   The formatted string </returns>
    private static string format_animal_type(AnimalType[] array)
    {
        var animal_name_map = StringCache.DISPLAY_NAMES_ANIMAL_TYPE;
        // This formatter passes no value, so these templates hold only names. It also picks the
        // variant by list length and shows at most three names.
        switch (array.Length) {
            case 0:
                return string.Empty;

            case 1:
                return Localization.Format(PERK_ANIMAL_TYPE_1, animal_name_map[array[0]]);

            case 2:
                return Localization.Format(PERK_ANIMAL_TYPE_2, animal_name_map[array[0]],
                    animal_name_map[array[1]]);

            default:
                return Localization.Format(PERK_ANIMAL_TYPE_3, animal_name_map[array[0]],
                    animal_name_map[array[1]], animal_name_map[array[2]]);
        }
    }

    #endregion
}
