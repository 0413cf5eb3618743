/*
 * Runs a cloud-patch row in one of three modes set by m_widget_type: pick an animal and a level,
 * pick a currency and an amount, or enter a raw save key with a typed value. All three modes share
 * m_popup_list_type and m_input_value, and the public properties read them back, returning
 * Invalid, zero, false or empty when the mode doesn't match. Callers run populate to fill the
 * lists, and the change handlers then keep the labels in step. validate clears input that can't be
 * used, and reset returns every control to its default. Currency amounts are clamped per type
 * through CURRENCY_LIMITS before they are shown and written back into the input.
 */
using System.Collections.Generic;
using UnityEngine;

public class WidgetCloudPatch : WidgetBase {
    private const string DEFAULT_INPUT_VALUE = "<value>";
    private const string DEFAULT_LIST_VALUE = "Invalid";
    private const string DEFAULT_SAVE_KEY = "<save_key>";

    /// <summary>
    /// Upper bound for each currency amount entered in Currency mode. set_display_name_currency
    /// looks up the selected type with the indexer, so that type must have an entry or the lookup
    /// throws.
    /// </summary>
    private static Dictionary<CurrencyType, double> CURRENCY_LIMITS = new Dictionary<CurrencyType, double>(default(EnumEqualityComparer<CurrencyType>)) {
        { CurrencyType.FestivalChristmas, 500000 },
        { CurrencyType.FestivalEaster, 500000 },
        { CurrencyType.FestivalFathersDay, 500000 },
        { CurrencyType.FestivalHalloween, 500000 },
        { CurrencyType.FestivalIndependenceDay, 500000 },
        { CurrencyType.FestivalLaborDay, 500000 },
        { CurrencyType.FestivalSpring, 500000 },
        { CurrencyType.FestivalStPatricks, 500000 },
        { CurrencyType.FestivalSummer, 500000 },
        { CurrencyType.FestivalSuperBowl, 500000 },
        { CurrencyType.FestivalThanksgiving, 500000 },
        { CurrencyType.FestivalValentines, 500000 },
        { CurrencyType.Perk, 1000 },
        { CurrencyType.Premium, 20000 },
        { CurrencyType.ProfitMultiplier, 1000 },
        { CurrencyType.QuestPoint, 1000 },
        { CurrencyType.Soft, 1e200 },
        { CurrencyType.TokenGachaBronze, 10 },
        { CurrencyType.TokenGachaSilver, 10 },
        { CurrencyType.TokenGachaGold, 10 },
        { CurrencyType.TokenFortuneWheel, 10 },
        { CurrencyType.TokenProductCurrencySoft, 10 },
        { CurrencyType.TokenProfitBoost, 10 },
        { CurrencyType.TokenQuest, 10 },
        { CurrencyType.TokenQuestRefresh, 10 },
        { CurrencyType.CrateKey, 1000 },
        { CurrencyType.VIP, 20000 },
        { CurrencyType.VIPTime, 504 }
    };
    /// <summary>
    /// Static, so it is shared by every instance: pad_missing_enums runs on CURRENCY_LIMITS at most
    /// once per run, on the first Currency-mode populate.
    /// </summary>
    private static bool s_is_padded = false;

    [SerializeField]
    WidgetCurrencyDelta m_widget_currency;
    [SerializeField]
    UIPopupList m_popup_list_category;
    [SerializeField]
    UIPopupList m_popup_list_type;
    [SerializeField]
    UIInput m_input_value;
    [SerializeField]
    UIInput m_input_save_key;
    [SerializeField]
    UILabel m_label_display_name;
    [SerializeField]
    UILabel m_label_popup_list_category;
    [SerializeField]
    UILabel m_label_popup_list_type;
    /// <summary>
    /// Chooses which of the three modes the row runs in. Left at Invalid, every mode check below
    /// fails and every populate step does nothing.
    /// </summary>
    [SerializeField]
    WidgetType m_widget_type = WidgetType.Invalid;

    private enum WidgetType {
        Invalid = -1,

        Animal,
        Currency,
        SaveData
    }

    // property
    public AnimalCategory AnimalCategory {
        get { return m_widget_type == WidgetType.Animal ? EnumHelper.get_animal_category(m_popup_list_category.value) : AnimalCategory.Invalid; }
    }

    // property
    public AnimalType AnimalType {
        get {
            return m_widget_type == WidgetType.Animal ? EnumHelper.get_animal_type(m_popup_list_type.value) : AnimalType.Invalid;
        }
    }

    // property
    public CurrencyType CurrencyType {
        // Reads the same list that holds animal types in Animal mode and value types in SaveData
        // mode; only in Currency mode is its text read as a currency name.
        get { return m_widget_type == WidgetType.Currency ? EnumHelper.get_currency_type(m_popup_list_type.value) : CurrencyType.Invalid; }
    }

    // property
    public bool IsAnimal {
        // Needs a valid animal, which only Animal mode can give, and a level above zero. Text that
        // fails to parse as an int reads as 0 and so fails.
        get { return AnimalType != AnimalType.Invalid && SaveValueInt > 0; }
    }

    // property
    public bool IsCurrency {
        // An amount such as "abc" or "0" parses to 0 and fails the check.
        get { return CurrencyType != CurrencyType.Invalid && SaveValueDouble > 0d; }
    }

    // property
    public bool IsSaveData {
        get {
            // A save entry counts only with a non-empty key, a non-empty value and a type entry of
            // "int", "float", "double" or "string".
            return m_widget_type == WidgetType.SaveData && !string.IsNullOrEmpty(m_input_save_key.value) && !string.IsNullOrEmpty(m_input_value.value)
                && (IsSaveKeyInt || IsSaveKeyFloat || IsSaveKeyDouble || IsSaveKeyString);
        }
    }

    // property
    public bool IsSaveKeyDouble {
        get {
            // Because && binds tighter than ||, this is true in Currency mode whatever the list
            // shows, or in SaveData mode when the list reads "double".
            return m_widget_type == WidgetType.Currency || m_widget_type == WidgetType.SaveData && m_popup_list_type.value == "double";
        }
    }

    public bool IsSaveKeyFloat {
        get { return m_widget_type == WidgetType.SaveData && m_popup_list_type.value == "float"; }
    }

    public bool IsSaveKeyInt {
        // Same precedence as above: Animal mode always counts as int, SaveData mode only when
        // "int" is picked.
        get { return m_widget_type == WidgetType.Animal || m_widget_type == WidgetType.SaveData && m_popup_list_type.value == "int"; }
    }

    // property
    public bool IsSaveKeyString {
        get { return m_widget_type == WidgetType.SaveData && m_popup_list_type.value == "string"; }
    }

    // property
    public string SaveKey {
        // Empty outside SaveData mode, even if the key input holds text.
        get { return m_widget_type == WidgetType.SaveData ? m_input_save_key.value : string.Empty; }
    }

    // property
    public double SaveValueDouble {
        get {
            if (m_input_value == null) {
                return 0d;
            }

            var value = 0d;
            // Unlike the float and int readers, this does not check the save-key type, so it
            // parses the input in any mode. A failed parse leaves value at 0.
            double.TryParse(m_input_value.value, out value);
            return value;
        }
    }

    // property
    public float SaveValueFloat {
        get {
            if (m_input_value == null || !IsSaveKeyFloat) {
                return 0f;
            }

            var value = 0f;
            float.TryParse(m_input_value.value, out value);
            return value;
        }
    }

    // property
    public int SaveValueInt {
        get {
            if (m_input_value == null || !IsSaveKeyInt) {
                return 0;
            }

            var value = 0;
            int.TryParse(m_input_value.value, out value);
            return value;
        }
    }

    // property
    public string SaveValueString {
        // Returns the raw text without parsing, and only in SaveData mode with "string" chosen.
        get { return m_input_value != null && IsSaveKeyString ? m_input_value.value : string.Empty; }
    }

    // method
    public void on_click() {
    }

    // method
    public void on_input_value_changed() {
        // At most one branch can run, since IsAnimal needs Animal mode and IsCurrency needs
        // Currency mode.
        if (IsAnimal) {
            set_display_name_animal();
        }

        if (IsCurrency) {
            set_display_name_currency();
        }
    }

    // method
    public void on_popup_list_animal_category_changed() {
        UIHelper.set_value(m_label_popup_list_category, m_popup_list_category.value);
        // The previous type may not belong to the new category, so the type choice and its label
        // go back to Invalid before the list is rebuilt for the new category.
        m_popup_list_type.value = EnumCache.ANIMAL_TYPE[AnimalType.Invalid];
        UIHelper.set_value(m_label_popup_list_type, EnumCache.ANIMAL_TYPE[AnimalType.Invalid]);
        populate_animal_type();
        set_display_name_animal();
    }

    // method
    public void on_popup_list_animal_type_changed() {
        UIHelper.set_value(m_label_popup_list_type, m_popup_list_type.value);
        set_display_name_animal();
    }

    // method
    public void on_popup_list_currency_type_changed() {
        // Soft currency gets the full keyboard; every other currency gets the number pad.
        m_input_value.keyboardType = EnumHelper.is_currency_soft(CurrencyType) ? UIInput.KeyboardType.Default : UIInput.KeyboardType.NumberPad;
        UIHelper.set_value(m_label_popup_list_type, m_popup_list_type.value);
        set_display_name_currency();
    }

    // method
    public void on_popup_list_save_type_changed() {
        UIHelper.set_value(m_label_popup_list_type, m_popup_list_type.value);
    }

    // method
    public void populate() {
        // Each step returns at once unless m_widget_type matches, so a row of any mode can call
        // this and only its own lists are rebuilt.
        populate_animal_category();
        populate_animal_type();
        populate_currency();
    }

    // method
    public void reset() {
        // Each control is null-checked separately, so a row lacking some controls still resets the
        // rest.
        if (m_popup_list_category != null) {
            m_popup_list_category.value = DEFAULT_LIST_VALUE;
            UIHelper.set_value(m_label_popup_list_category, m_popup_list_category.value);
        }

        if (m_popup_list_type != null) {
            m_popup_list_type.value = DEFAULT_LIST_VALUE;
            UIHelper.set_value(m_label_popup_list_type, m_popup_list_type.value);
        }

        if (m_input_value != null) {
            m_input_value.value = string.Empty;
        }

        if (m_input_save_key != null) {
            m_input_save_key.value = string.Empty;
        }
    }

    // method
    public void validate() {
        // Input starting with "<" is treated as not filled in and is cleared.
        if (m_input_value != null && m_input_value.value.StartsWith("<")) {
            m_input_value.value = string.Empty;
        }

        if (m_input_save_key != null && m_input_save_key.value.StartsWith("<")) {
            m_input_save_key.value = string.Empty;
        }

        // When no mode has a complete entry, both inputs are wiped, so the empty-value check below
        // also resets the lists.
        if (!IsAnimal && !IsCurrency && !IsSaveData) {
            if (m_input_value != null) {
                m_input_value.value = string.Empty;
            }

            if (m_input_save_key != null) {
                m_input_save_key.value = string.Empty;
            }
        }

        // An empty value sends both lists back to "Invalid". For example, a Currency row with
        // amount "0" fails IsCurrency, is cleared by the step above and then loses its currency
        // choice here.
        if (string.IsNullOrEmpty(m_input_value.value)) {
            if (m_popup_list_category != null) {
                m_popup_list_category.value = DEFAULT_LIST_VALUE;
                UIHelper.set_value(m_label_popup_list_category, m_popup_list_category.value);
            }

            if (m_popup_list_type != null) {
                m_popup_list_type.value = DEFAULT_LIST_VALUE;
                UIHelper.set_value(m_label_popup_list_type, m_popup_list_type.value);
            }
        }

        if (IsAnimal) {
            set_display_name_animal();
        }

        if (IsCurrency) {
            set_display_name_currency();
        }
    }

    private void populate_animal_category() {
        if (m_widget_type != WidgetType.Animal) {
            return;
        }

        var values = new List<string>(EnumList.ANIMAL_CATEGORY.Length);
        // Starts at 1, so the first EnumList entry is left out of the sorted names. The Invalid
        // name is added separately at the top, ahead of the alphabetical ones.
        for (var i = 1; i < EnumList.ANIMAL_CATEGORY.Length; i++) {
            values.Add(EnumCache.ANIMAL_CATEGORY[EnumList.ANIMAL_CATEGORY[i]]);
        }

        values.Sort();

        m_popup_list_category.Clear();
        m_popup_list_category.AddItem(EnumCache.ANIMAL_CATEGORY[AnimalCategory.Invalid]);
        for (var i = 0; i < values.Count; i++) {
            m_popup_list_category.AddItem(values[i]);
        }
    }

    private void populate_animal_type() {
        if (m_widget_type != WidgetType.Animal) {
            return;
        }

        // Lists only the types AnimalManager returns for the category currently selected.
        var types = AnimalManager.get_animal_types(AnimalCategory);
        var values = new List<string>(types.Length);
        for (var i = 0; i < types.Length; i++) {
            values.Add(EnumCache.ANIMAL_TYPE[types[i]]);
        }

        values.Sort();

        m_popup_list_type.Clear();
        m_popup_list_type.AddItem(EnumCache.ANIMAL_TYPE[AnimalType.Invalid]);
        for (var i = 0; i < values.Count; i++) {
            m_popup_list_type.AddItem(values[i]);
        }
    }

    private void populate_currency() {
        if (m_widget_type != WidgetType.Currency) {
            return;
        }

        if (!s_is_padded) {
            EnumHelper.pad_missing_enums(CURRENCY_LIMITS);
            s_is_padded = true;
        }

        var values = new List<string>(EnumList.CURRENCY_TYPE.Length);
        // Same layout as the animal category list: entry 0 is skipped, Invalid comes first, then
        // the sorted names.
        for (var i = 1; i < EnumList.CURRENCY_TYPE.Length; i++) {
            values.Add(EnumCache.CURRENCY_TYPE[EnumList.CURRENCY_TYPE[i]]);
        }

        values.Sort();

        m_popup_list_type.Clear();
        m_popup_list_type.AddItem(EnumCache.CURRENCY_TYPE[CurrencyType.Invalid]);
        for (var i = 0; i < values.Count; i++) {
            m_popup_list_type.AddItem(values[i]);
        }
    }

    private void set_display_name_animal() {
        // The shown level is clamped to 0–100: input "250" shows Lvl 100 and "-3" shows Lvl 0. The
        // input text itself is left as typed.
        var animal_level = Mathf.Max(0, Mathf.Min(SaveValueInt, 100));
        if(AnimalType == AnimalType.Invalid) {
            UIHelper.set_value(m_label_display_name, DEFAULT_LIST_VALUE);
        }
        else {
            UIHelper.set_value(m_label_display_name, string.Format("{0} [Lvl {1}]", StringCache.DISPLAY_NAMES_ANIMAL_TYPE[AnimalType], animal_level));
        }
    }

    private void set_display_name_currency() {
        // Clamps to [0, limit] and then rounds up. For example, a Premium amount of 25000.4
        // becomes 20000, and 12.2 becomes 13.
        var value = System.Math.Max(0d, System.Math.Min(SaveValueDouble, CURRENCY_LIMITS[CurrencyType]));

        value = System.Math.Ceiling(value);

        // Replaces the typed amount with the adjusted one. Values above 999999999999.9 use the
        // short exponent format; smaller ones use a whole number with group separators.
        m_input_value.value = value > 999999999999.9d ? value.ToString("0.##e-0") : value.ToString("N0");
        // The delta widget gets the clamped amount, tagged with the CloudPatch source.
        m_widget_currency.populate(new CurrencyDelta(CurrencyType, value, CurrencySource.CloudPatch), false);
        if (CurrencyType == CurrencyType.Invalid) {
            UIHelper.set_value(m_label_display_name, DEFAULT_LIST_VALUE);
        }
        else {
            UIHelper.set_value(m_label_display_name, string.Format("{0} {1}", StringHelper.to_string(value, 2, true), StringCache.DISPLAY_NAMES_CURRENCY_TYPE_PLURAL[CurrencyType]));
        }
    }
}
