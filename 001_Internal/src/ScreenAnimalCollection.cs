using System;
using System.Collections.Generic;
using UnityEngine;

public class ScreenAnimalCollection : ScreenScrollable
{
    private const string SAVE_KEY_SORT_TYPE = "ScreenAnimalCollection::SortType";
    private const string SAVE_KEY_SORT_ASCENDING = "ScreenAnimalCollection::SortAscending";

    #region Events
    public static event Action on_screen_animal_collection_cancel_selection_event;
    public static event Action<string> on_screen_animal_collection_search_event;
    public static event Action<AnimalSortType> on_screen_animal_collection_sort_event;
    public static event Action<bool> on_screen_animal_collection_toggle_donate_event;
    #endregion
    #region Editor fields
    [SerializeField] private UIButton m_button_donate_confirm;
    [SerializeField] private GameObject m_display_donate_mode;
    [SerializeField] private GameObject m_display_search;
    [SerializeField] private GameObject m_display_button_header;
    [SerializeField] private GameObject m_display_sort_type;
    [SerializeField] private UILabel m_label_animal_count;
    [SerializeField] private UILabel m_label_donate_count;
    [SerializeField] private UILabel m_label_sort_type;
    [SerializeField] private UIInput m_input_search;
    [SerializeField] private int m_num_columns;
    #endregion
    #region Properties
    private List<Animal> m_animals;
    private List<AnimalDefinition> m_definitions;
    /// <summary>
    /// This is the list of animals to donate, which is populated when the user enters the mode by selecting animal(s).
    /// </summary>
    private List<Animal> m_animals_to_donate = new List<Animal>(10);
    /// <summary>
    /// This is true when we are inside the donation mode, which is a toggle (since we use this for allowing the user
    /// to select multiple animals to donate.
    /// </summary>
    public static bool IsDonateMode { get; private set; }
    /// <summary>
    /// This is the the current animal sort type. This value is remembered through use of a save key.
    /// </summary>
    public AnimalSortType AnimalSortType
    {
        get
        {
            // Invalid acts as a marker that the saved value has not been loaded yet. The first
            // read then loads the saved sort type, falling back to Rarity.
            if (m_animal_sort_type == AnimalSortType.Invalid)
            {
                m_animal_sort_type = SaveSystem.get_enum(SAVE_KEY_SORT_TYPE, AnimalSortType.Rarity);
            }
            return m_animal_sort_type;
        }
        set
        {
            m_animal_sort_type = value;
            SaveSystem.set_enum(SAVE_KEY_SORT_TYPE, m_animal_sort_type);
        }
    }
    private AnimalSortType m_animal_sort_type = AnimalSortType.Invalid;
    /// <summary>
    /// This is true when the animal sorts should be ascending if True, otherwise they will be sorted descending;
    /// </summary>
    public bool AnimalSortAscending
    {
        get { return SaveSystem.get_bool(SAVE_KEY_SORT_ASCENDING, true); }
        set { SaveSystem.set_bool(SAVE_KEY_SORT_ASCENDING, value); }
    }
    /// <summary>
    /// This is set to false at the beginning of the search, and set to true if any search terms match with the
    /// tournament display name. This is more succinct than trying to include 'tournament' in the area where we check FestivalType.
    /// </summary>
    private bool m_search_is_tournament = false;
    /// <summary>
    /// This saves the festival type that matched the search terms, or FestivalType.Invalid if not applicable.
    /// </summary>
    private FestivalType m_search_festival_type = FestivalType.Invalid;
    /// <summary>
    /// This is the list of search terms in lowercase.
    /// </summary>
    private string[] m_search_terms;
    /// <summary>
    /// This is true if the users selection resulted in a successful donation request.
    /// </summary>
    private bool m_is_animal_donated = false;
    /// <summary>
    /// This is the co-routine for sending a search display.
    /// </summary>
    private Coroutine m_wait_to_send_search_event;
    #endregion
    #region Methods
    /// <summary>
    /// This is called when cancel selection clicked from the ScreenDonate.
    /// </summary> 
    public void on_cancel_selection_click()
    {
        cancel_selection();
        if (on_screen_animal_collection_cancel_selection_event != null)
        {
            on_screen_animal_collection_cancel_selection_event();
        }
    }
    /// <summary>
    /// This is called when capacity clicked from the ScreenDonate.
    /// </summary> 
    public void on_collection_capacity_click()
    {
        PopupManager.show<PopupProductAnimalCollection>(UISource.ScreenAnimalCollectionButtonCapacity);
    }
    /// <summary>
    /// This is called when the donate confirm button is clicked.
    /// </summary>
    public void on_donate_confirm_click()
    {
        // The popup gets a copy, so later changes to the selection list do not change the list the
        // popup is showing.
        List<Animal> animals_copy = new List<Animal>(m_animals_to_donate);
        PopupManager.show<PopupAnimalDonate>(animals_copy, UISource.ScreenAnimalCollectionButtonDonateConfirm);
    }
    /// <summary>
    /// This is triggered when the donate mode button is clicked.
    /// </summary> 
    public void on_donate_mode_click()
    {
        toggle_donate_mode(!IsDonateMode);
    }
    /// <summary>
    /// This is triggered when the search button is clicked.
    /// </summary> 
    public void on_search_click()
    {
        toggle_search(true);
    }
    /// <summary>
    /// This is triggered when the search clear button is clicked.
    /// </summary> 
    public void on_search_clear_click()
    {
        // The first clear empties the text. A second clear on an empty box closes the search
        // display.
        if (string.IsNullOrEmpty(m_input_search.value))
        {
            toggle_search(false);
        }
        else
        {
            m_input_search.value = string.Empty;
        }
    }
    /// <summary>
    /// This is called anytime a change occurs in the search box.
    /// </summary> 
    public void on_search_value_change()
    {
        m_scrollable_base.rebuild(build_data());
    }
    /// <summary>
    /// This is called when the user clicks the sort button.
    /// </summary> 
    public void on_sort_click(WidgetAnimalSortType widget)
    {
        if (widget == null)
        {
            return;
        }
        set_sort_type(widget.AnimalSortType);
    }
    /// <summary>
    /// This is called when the user clicks to dismiss the sort type display.
    /// </summary> 
    public void on_sort_type_dismiss_click()
    {
        NGUITools.SetActive(m_display_sort_type, false);
    }
    /// <summary>
    /// This is called when the user clicks to show the sort type display.
    /// </summary> 
    public void on_sort_type_show_click()
    {
        NGUITools.SetActive(m_display_sort_type, true);
    }
    /// <summary>
    /// This is true when the given animal is selected.
    /// </summary>
    public bool is_selected(Animal animal)
    {
        // Outside donate mode nothing counts as selected, even if the list still holds animals.
        if (!IsDonateMode || m_animals_to_donate.is_null_empty())
        {
            return false;
        }
        return m_animals_to_donate.Contains(animal);
    }
    /// <summary>
    /// This is true when the given animal is selectable.
    /// </summary>
    public bool is_selectable(Animal animal)
    {
        string error_message = string.Empty;
        return is_selectable(animal, out error_message);
    }
    /// <summary>
    /// This is true when the given animal is selectable.
    /// </summary>
    public bool is_selectable(Animal animal, out string error_message)
    {
        error_message = string.Empty;

        // An animal that is already selected always counts as selectable, so the click handler can
        // still deselect it even if the donate and socket checks would now fail.
        if (is_selected(animal))
        {
            return true;
        }
        // Only the error message is checked, not the return value, so an empty message is taken as
        // permission to donate.
        AnimalManager.is_able_to_donate(animal, out error_message);
        if (!string.IsNullOrEmpty(error_message))
        {
            return false;
        }
        // Selection must leave at least as many animals outside habitats as there are empty
        // habitat sockets. For example, with 5 animals out of habitat, 2 already selected and 3
        // empty sockets, 5 - 2 = 3 is not above 3, so a third pick is refused.
        if (AnimalManager.NumAnimalsOutOfHabitat - m_animals_to_donate.Count <= HabitatManager.NumSocketsAnimalEmpty)
        {
            error_message = Localization.Get("ERROR_CANT_DONATE_BELOW_SOCKET_COUNT");
            return false;
        }

        // Every failing path has already returned false, so this always returns true here.
        return string.IsNullOrEmpty(error_message);
    }
    public override void refresh()
    {
        // The base refresh runs first, then the donate button and label are updated to match the
        // selection count.
        base.refresh();
        refresh_buttons();
    }
    /// <summary>
    /// This is called during 'on_awake' and should be overriden to add local related listeners in child class.
    /// </summary>
    protected override void add_listeners()
    {
        base.add_listeners();
        Animal.on_animal_acquired_event += on_animal_acquired_listener;
        AnimalManager.on_animal_donation_event += on_animal_donation_listener;
        AnimalManager.on_animal_collection_capacity_event += on_animal_collection_capacity_listener;
        WidgetAnimalSelect.on_widget_animal_select_click_event += on_widget_animal_select_click_listener;
    }
    /// <summary>
    /// This is called during 'on_awake' and should be overriden to remove local related listeners in child class.
    /// </summary>
    protected override void remove_listeners()
    {
        base.remove_listeners();
        Animal.on_animal_acquired_event -= on_animal_acquired_listener;
        AnimalManager.on_animal_donation_event -= on_animal_donation_listener;
        AnimalManager.on_animal_collection_capacity_event -= on_animal_collection_capacity_listener;
        WidgetAnimalSelect.on_widget_animal_select_click_event -= on_widget_animal_select_click_listener;
    }
    /// <summary>
    /// This is called to handle screen show initialization.
    /// </summary>
    protected override void on_show_start()
    {
        base.on_show_start();

        // The getter never returns Invalid unless that value was saved, so this branch only covers
        // a stored Invalid.
        if (AnimalSortType == AnimalSortType.Invalid)
        {
            AnimalSortType = AnimalSortType.Rarity; // First time load, default it.
        }

        AnimalManager.IsCollectionUnlocked = true;

        UIHelper.set_progress(m_label_animal_count, AnimalManager.NumAnimals, AnimalManager.CollectionCapacity);
        UIHelper.set_value(m_label_sort_type, StringCache.DISPLAY_NAMES_ANIMAL_SORT_TYPE[AnimalSortType]);

        NGUITools.SetActive(m_display_button_header, true);
        NGUITools.SetActive(m_display_donate_mode, false);
        NGUITools.SetActive(m_display_search, false);
        NGUITools.SetActive(m_display_sort_type, false);

        // This call comes after the donate display is hidden. If the collection is over capacity,
        // it forces donate mode on and shows the display again.
        toggle_donate_mode(false);

        refresh();
    }
    /// <summary>
    /// This is called to handle screen dismissal starting.
    /// </summary>
    protected override void on_dismiss_start()
    {
        base.on_dismiss_start();

        // IsDonateMode is static, so it is reset here to keep other code from seeing the mode
        // after this screen closes.
        IsDonateMode = false;
        m_animals.Clear();
        m_animals_to_donate.Clear();
        m_is_animal_donated = false;
        m_input_search.value = string.Empty;
    }
    /// <summary>
    /// This builds and returns the set of sortable objects to populate a scrollable.
    /// </summary>
    protected override ISortable[] build_data()
    {
        // A column count of zero or less would make the row count divide by zero, so nothing is
        // built.
        if (m_num_columns <= 0)
        {
            return SortingHelper.EMPTY_ARRAY;
        }

        m_animals = new List<Animal>(AnimalManager.get_animal_collection());
        m_definitions = new List<AnimalDefinition>(AnimalManager.get_definitions());
        m_search_festival_type = FestivalType.Invalid;
        m_search_is_tournament = false;
        m_search_terms = null;

        // Searches of one or two characters are ignored, and the full unfiltered list is shown
        // instead.
        if (m_input_search.value.Length > 2)
        {
            // The input is split on single spaces only, so two spaces in a row produce an empty
            // term.
            m_search_terms = m_input_search.value.ToLower().Split(' ');
            m_search_is_tournament = StringHelper.contains_all(StringCache.DISPLAY_NAME_TOURNAMENT_LOWER, m_search_terms);
            m_search_festival_type = FestivalType.Invalid;
            // Only the first festival whose display name contains every term is used.
            foreach (KeyValuePair<FestivalType, string> elem in StringCache.DISPLAY_NAMES_FESTIVAL_TYPE_LOWER)
            {
                if (StringHelper.contains_all(elem.Value, m_search_terms))
                {
                    m_search_festival_type = elem.Key;
                    break;
                }
            }
            m_animals = m_animals.FindAll(x => is_search_match(x));
            m_definitions = m_definitions.FindAll(x => is_search_match(x));
            // Each rebuild with a long enough query restarts the 2 second wait, so listeners hear
            // about a search only after typing pauses.
            wait_to_send_search_event();
        }

        // The sort type is applied here, then the order is reversed when AnimalSortAscending is
        // false. Birthday, InHabitat, IsFavorite, Level, Profit and Rarity compare y to x, so they
        // list high values first.
        switch (AnimalSortType)
        {
            case AnimalSortType.AnimalCategory:
                m_animals.Sort((x,y) => StringCache.DISPLAY_NAMES_ANIMAL_CATEGORY[x.AnimalCategory].CompareTo(StringCache.DISPLAY_NAMES_ANIMAL_CATEGORY[y.AnimalCategory]));
                break;
            case AnimalSortType.AnimalType:
                m_animals.Sort((x,y) => x.AnimalType.CompareTo(y.AnimalType));
                break;
            case AnimalSortType.Birthday:
                m_animals.Sort((x,y) => y.Birthday.CompareTo(x.Birthday));
                break;
            case AnimalSortType.DisplayName:
                m_animals.Sort((x,y) => x.DisplayName.CompareTo(y.DisplayName));
                break;
            case AnimalSortType.InHabitat:
                m_animals.Sort((x,y) => y.IsInHabitat.CompareTo(x.IsInHabitat));
                break;
            case AnimalSortType.IsFavorite:
                m_animals.Sort((x,y) => y.IsFavorite.CompareTo(x.IsFavorite));
                break;
            case AnimalSortType.Level:
                m_animals.Sort((x,y) => y.Level.CompareTo(x.Level));
                break;
            case AnimalSortType.Profit:
                m_animals.Sort((x,y) => y.get_profit_per_second(y.Level).CompareTo(x.get_profit_per_second(x.Level)));
                break;
            case AnimalSortType.Rarity:
                m_animals.Sort((x,y) => y.Rarity.CompareTo(x.Rarity));
                break;
        }

        // Definitions support only a subset of the sort types. For any other type they keep the
        // order given by AnimalManager.
        switch (AnimalSortType)
        {
            case AnimalSortType.AnimalCategory:
                m_definitions.Sort((x,y) => StringCache.DISPLAY_NAMES_ANIMAL_CATEGORY[x.AnimalCategory].CompareTo(StringCache.DISPLAY_NAMES_ANIMAL_CATEGORY[y.AnimalCategory]));
                break;
            case AnimalSortType.AnimalType:
                m_definitions.Sort((x,y) => x.AnimalType.CompareTo(y.AnimalType));
                break;
            case AnimalSortType.DisplayName:
                m_definitions.Sort((x,y) => x.DisplayName.CompareTo(y.DisplayName));
                break;
            case AnimalSortType.Rarity:
                m_definitions.Sort((x,y) => y.Rarity.CompareTo(x.Rarity));
                break;
        }

        if (!AnimalSortAscending)
        {
            m_animals.Reverse();
            m_definitions.Reverse();
        }

        int index = 0;
        int num_elem = m_animals.Count;
        // Rows are rounded up. For example, 7 animals in 3 columns gives 3 rows, and the last row
        // fills only its first slot.
        int num_rows = Mathf.CeilToInt((float)num_elem / m_num_columns);
        // This capacity is just a size hint. The list grows past it when needed.
        List<WidgetScrollableAnimalRow.WidgetData> result = new List<WidgetScrollableAnimalRow.WidgetData>(AnimalManager.NumDefinitions);

        for (int i = 0; i < num_rows; ++i)
        {
            WidgetScrollableAnimalRow.WidgetData widget_data = new WidgetScrollableAnimalRow.WidgetData(index++, m_num_columns, false);
            result.Add(widget_data);
            for (int j = 0; j < m_num_columns && i * m_num_columns + j < num_elem; ++j)
            {
                widget_data.Animals[j] = m_animals[i * m_num_columns + j];
            }
        }

        // This zero-column row separates the owned animals from the definitions still to be
        // collected.
        result.Add(new WidgetScrollableAnimalRow.WidgetData(index++, 0, false));

        num_elem = m_definitions.Count;
        num_rows = Mathf.CeilToInt((float)num_elem / m_num_columns);
        for (int i = 0; i < num_rows; ++i)
        {
            WidgetScrollableAnimalRow.WidgetData widget_data = new WidgetScrollableAnimalRow.WidgetData(index++, m_num_columns, true);
            result.Add(widget_data);
            for (int j = 0; j < m_num_columns && i * m_num_columns + j < num_elem; ++j)
            {
                widget_data.Definitions[j] = m_definitions[i * m_num_columns + j];
            }
        }

        return result.ToArray();
    }
    /// <summary>
    /// This is called when cancel selection is called from the inspection screen or from anywhere.
    /// If no animals are selected, this will cancel the donate mode.
    /// Otherwise only the current selection is cleared and the donate mode stays on.
    /// </summary>
    private void cancel_selection()
    {
        // With nothing selected, cancel leaves donate mode instead. With a selection, only the
        // selection is cleared and the mode stays on.
        if (m_animals_to_donate.Count == 0)
        {
            toggle_donate_mode(false);
            return;
        }

        m_animals_to_donate.Clear();

        refresh_buttons();
    }
    /// <summary>
    /// This is used to search for an animal that matches the search criteria.
    /// </summary>
    private bool is_search_match(Animal animal)
    {
        if (StringHelper.contains_all(animal.DisplayNameLower, m_search_terms))
        {
            return true;
        }
        if (StringHelper.contains_all(StringCache.DISPLAY_NAMES_ANIMAL_CATEGORY_LOWER[animal.AnimalCategory], m_search_terms))
        {
            return true;
        }
        if (StringHelper.contains_all(StringCache.DISPLAY_NAMES_ANIMAL_TYPE_LOWER[animal.AnimalType], m_search_terms))
        {
            return true;
        }
        if (m_search_festival_type != FestivalType.Invalid && animal.FestivalType == m_search_festival_type)
        {
            return true;
        }
        if (m_search_is_tournament && animal.IsTournament)
        {
            return true;
        }
        return false;
    }
    /// <summary>
    /// This is used to search for an animal definition that matches the search criteria.
    /// </summary>
    private bool is_search_match(AnimalDefinition definition)
    {
        if (StringHelper.contains_all(definition.DisplayNameLower, m_search_terms))
        {
            return true;
        }
        if (StringHelper.contains_all(StringCache.DISPLAY_NAMES_ANIMAL_CATEGORY_LOWER[definition.AnimalCategory], m_search_terms))
        {
            return true;
        }
        if (StringHelper.contains_all(StringCache.DISPLAY_NAMES_ANIMAL_TYPE_LOWER[definition.AnimalType], m_search_terms))
        {
            return true;
        }
        if (m_search_festival_type != FestivalType.Invalid && definition.FestivalType == m_search_festival_type)
        {
            return true;
        }
        if (m_search_is_tournament && definition.IsTournament)
        {
            return true;
        }
        return false;
    }
    /// <summary>
    /// This is called after a period of time to send the search text changed event.
    /// </summary>
    private void on_wait_to_send_search_event()
    {
        // The stored coroutine is cleared first, so the next search starts a new wait.
        m_wait_to_send_search_event = null;
        if (on_screen_animal_collection_search_event != null)
        {
            // Listeners receive the current trimmed text at the moment the wait ends, not the text
            // that started the wait.
            on_screen_animal_collection_search_event(m_input_search.value.Trim());
        }
    }
    /// <summary>
    /// This refreshes the buttons.
    /// </summary>
    private void refresh_buttons()
    {
        if (m_animals_to_donate.Count > 0)
        {
            m_button_donate_confirm.IsAvailable = true;
            UIHelper.set_loc(m_label_donate_count, "PHRASE_DONATE", m_animals_to_donate.Count);
        }
        else
        {
            m_button_donate_confirm.IsAvailable = false;
            UIHelper.set_loc(m_label_donate_count, "LABEL_DONATE");
        }
    }
    /// <summary>
    /// This is called when the user wishes to change the sort type, save the settings, and re-sort the scrollable.
    /// </summary>
    /// <param name="animal_sort_type"></param>
    private void set_sort_type(AnimalSortType animal_sort_type)
    {
        // Invalid only closes the sort menu, without rebuilding or notifying listeners.
        if (animal_sort_type == AnimalSortType.Invalid)
        {
            NGUITools.SetActive(m_display_sort_type, false);
            return;
        }

        // Choosing the current sort type again flips the saved ascending flag instead of changing
        // the type.
        if (animal_sort_type == AnimalSortType)
        {
            AnimalSortAscending = !AnimalSortAscending;
        }
        else
        {
            AnimalSortType = animal_sort_type;
        }

        NGUITools.SetActive(m_display_sort_type, false);
        UIHelper.set_value(m_label_sort_type, StringCache.DISPLAY_NAMES_ANIMAL_SORT_TYPE[AnimalSortType]);
        m_scrollable_base.rebuild(build_data());

        if (on_screen_animal_collection_sort_event != null)
        {
            // Listeners receive the chosen type even when the click only flipped the direction.
            on_screen_animal_collection_sort_event(animal_sort_type);
        }
    }
    /// <summary>
    /// This toggles the donate mode.
    /// </summary>
    private void toggle_donate_mode(bool is_enabled)
    {
        // While the collection is over capacity, donate mode is forced on, so a request to turn it
        // off does nothing and the player cannot leave the mode.
        if (AnimalManager.IsCapacityOverflowing)
        {
            is_enabled = true;
        }

        // This returns early when the mode is unchanged, so the selection is not cleared and the
        // listeners are not notified a second time.
        if (IsDonateMode == is_enabled)
        {
            return;
        }

        IsDonateMode = is_enabled;

        // The rebuild happens only when something was selected, so the selected widgets can
        // redraw. It runs before the clear, while the old selection still exists.
        if (m_animals_to_donate.Count > 0)
        {
            m_scrollable_base.rebuild(build_data());
        }

        // Any mode change drops the current selection and the donated flag, whichever way it goes.
        m_animals_to_donate.Clear();
        m_is_animal_donated = false;

        UIHelper.set_progress(m_label_animal_count, AnimalManager.NumAnimals, AnimalManager.CollectionCapacity);
        NGUITools.SetActive(m_display_button_header, !IsDonateMode);
        NGUITools.SetActive(m_display_donate_mode, IsDonateMode);

        refresh_buttons();

        if (on_screen_animal_collection_toggle_donate_event != null)
        {
            // Listeners receive the resulting mode, which can be true even when false was
            // requested.
            on_screen_animal_collection_toggle_donate_event(IsDonateMode);
        }
    }
    /// <summary>
    /// This toggles the search display.
    /// </summary>
    private void toggle_search(bool is_enabled)
    {
        NGUITools.SetActive(m_display_search, is_enabled);
        NGUITools.SetActive(m_display_button_header, !is_enabled);
    }
    /// <summary>
    /// This is used to wait for a defined amount of time, then call the event for when the search text changes.
    /// </summary>
    private void wait_to_send_search_event()
    {
        TimeHelper.wait_to_call<ScreenAnimalCollection>(this, on_wait_to_send_search_event, ref m_wait_to_send_search_event, 2f, false);
    }
    #endregion
    #region Callbacks
    /// <summary>
    /// This is called when an animal is acquired.
    /// </summary>
    private void on_animal_acquired_listener(Animal animal)
    {
        // The data is marked dirty so the refresh rebuilds it. The short delay lets several
        // acquisitions in a row share one refresh.
        IsDataDirty = true;
        wait_to_refresh(0.1f);
    }
    /// <summary>
    /// This is called when the animal collection capacity changes.
    /// </summary>
    private void on_animal_collection_capacity_listener()
    {
        UIHelper.set_progress(m_label_animal_count, AnimalManager.NumAnimals, AnimalManager.CollectionCapacity);
    }
    /// <summary>
    /// This is called when an animal is donated.
    /// </summary>
    private void on_animal_donation_listener(Animal animal, CurrencyDelta currency_delta)
    {
        // Only this flag is set here. The mode is left when a popup is dismissed.
        m_is_animal_donated = true;
    }
    /// <summary>
    /// This is called when the user begins to drag the scrollable.
    /// </summary>
    protected override void on_drag_started_listener()
    {
        if (m_widget_unavailable_info == null)
        {
            return;
        }
        // Starting a drag closes any open unavailable-info widget and drops the reference to it.
        m_widget_unavailable_info.dismiss(false);
        m_widget_unavailable_info = null;
    }
    /// <summary>
    /// This is called when a popup is dismissed.
    /// </summary>
    protected override void on_popup_dismiss_listener(PopupBase popup)
    {
        base.on_popup_dismiss_listener(popup);
        // Donate mode ends only after a donation actually went through. Dismissing the donate
        // popup without donating keeps the current selection.
        if (m_is_animal_donated)
        {
            toggle_donate_mode(false);
            if (IsDonateMode)
            {
                m_animals_to_donate.Clear();
                m_is_animal_donated = false;
                m_scrollable_base.rebuild(build_data());
                refresh_buttons();
            }
        }
    }
    /// <summary>
    /// This is called when a widget animal select is clicked.
    /// </summary>
    private void on_widget_animal_select_click_listener(WidgetAnimalInfo widget)
    {
        if (widget == null || !IsDonateMode)
        {
            return;
        }

        Animal animal = widget.Animal;
        if (animal == null)
        {
            return;
        }

        // A second click on a selected animal deselects it. An unselectable animal is quietly
        // ignored.
        if (m_animals_to_donate.Contains(animal))
        {
            m_animals_to_donate.Remove(animal);
        }
        else if (is_selectable(animal))
        {
            m_animals_to_donate.add_unique(animal);
        }

        widget.refresh();

        refresh_buttons();
    }
    #endregion
}
