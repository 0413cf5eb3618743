/*
 * A scroll list row that shows owned Animals, AnimalDefinitions, or a header with the collection
 * count, depending on which array its WidgetData fills. populate switches on the matching displays
 * and fills each widget slot by index. It also sets the definition colour tweens by acquisition
 * and repositions both grids. refresh refreshes every slot and, for the header row, updates the
 * count. WidgetData is the sortable payload, and its sort weight is its index.
 */
using UnityEngine;

/// <summary>
/// Widget scrollable animal row.
/// A basic component to be used by ScrollView and IScrollableDelegate.
/// </summary>
public class WidgetScrollableAnimalRow : WidgetScrollable
{
    /// <summary>
    /// Matched to m_widgets_definition by index; a slot without a tween is skipped.
    /// </summary>
    [HideInInspector] [SerializeField] private TweenColor[] m_tweens_color = null;
    [HideInInspector] [SerializeField] private WidgetAnimalInfo[] m_widgets_animal = null;
    [HideInInspector] [SerializeField] private WidgetAnimalInfo[] m_widgets_definition = null;
    [SerializeField] private UIGrid m_grid_animals = null;
    [SerializeField] private UIGrid m_grid_definitions = null;
    [SerializeField] private UILabel m_label_animal_count = null;
    [SerializeField] private GameObject[] m_display_animals = null;
    [SerializeField] private GameObject[] m_display_definitions = null;
    [SerializeField] private GameObject[] m_display_header = null;

    /// <summary>
    /// Set by populate. It is null when the data was not a WidgetData, and the row is then hidden.
    /// </summary>
    private WidgetData m_data = null;

    public override ISortable Data
    {
        get { return m_data; }
    }

    public T get_widget<T>(AnimalType animal_type) where T : WidgetAnimalInfo
    {
        // Returns the first widget of type T showing the given type, searching the animal slots
        // before the definition slots. Widgets not of type T are skipped, and the result is null
        // when nothing matches.
        for(int i = 0; i < m_widgets_animal.Length; ++i)
        {
            T widget = m_widgets_animal[i] as T;

            if(widget != null && widget.AnimalType == animal_type)
            {
                return widget;
            }
        }

        for(int i = 0; i < m_widgets_definition.Length; ++i)
        {
            T widget = m_widgets_definition[i] as T;

            if(widget != null && widget.AnimalType == animal_type)
            {
                return widget;
            }
        }

        return null;
    }

    public override void populate(object data)
    {
        m_data = data as WidgetData;

        if(m_data == null)
        {
            NGUITools.SetActive(this, false);
            return;
        }

        NGUITools.SetActive(this, true);
        NGUITools.SetActive(m_display_animals, m_data.IsAnimals);
        NGUITools.SetActive(m_display_definitions, m_data.IsDefinitions);
        // A row whose two arrays are both empty is the header row.
        NGUITools.SetActive(m_display_header, !m_data.IsAnimals && !m_data.IsDefinitions);

        for(int i = 0; i < m_widgets_animal.Length; ++i)
        {
            WidgetAnimalInfo widget = m_widgets_animal[i];
            // Where value_or_default yields null, the widget hides itself.
            Animal animal = m_data.Animals.value_or_default(i);
            widget.populate(animal);
        }

        for(int i = 0; i < m_widgets_definition.Length; ++i)
        {
            WidgetAnimalInfo widget = m_widgets_definition[i];
            AnimalDefinition definition = m_data.Definitions.value_or_default(i);
            // Definitions are always shown in their plain form here.
            widget.populate(definition, false);

            TweenColor tween_color = m_tweens_color.value_or_default(i);

            if(tween_color == null) { continue; }
            // Tweens of acquired definitions are skipped and the others reset. Acquisition is
            // checked for the plain form, matching the widget above.
            if(AnimalManager.is_acquired(definition, false))
            {
                UIHelper.skip(tween_color);
            }
            else
            {
                UIHelper.reset(tween_color);
            }
        }

        if(m_grid_animals != null)
        {
            m_grid_animals.Reposition();
        }

        if(m_grid_definitions != null)
        {
            m_grid_definitions.Reposition();
        }
    }

    public override void refresh()
    {
        // Refreshes every slot, including slots that populate hid.
        for(int i = 0; i < m_widgets_animal.Length; ++i)
        {
            m_widgets_animal[i].refresh();
        }

        for(int i = 0; i < m_widgets_definition.Length; ++i)
        {
            m_widgets_definition[i].refresh();
        }

        // Only the header row, which holds neither animals nor definitions, shows the overall collection count.
        if(m_data != null && !m_data.IsAnimals && !m_data.IsDefinitions)
        {
            UIHelper.set_progress(m_label_animal_count, AnimalManager.NumAnimalTypesAcquired, AnimalManager.NumDefinitions);
        }
    }


    public class WidgetData : ISortable
    {
        /// <summary>
        /// is_definition decides which of Animals and Definitions gets num_animals new slots; the
        /// other gets its type's EMPTY_ARRAY. IsAnimals and IsDefinitions read these lengths to
        /// tell the kinds of row apart.
        /// </summary>
        public WidgetData(int index, int num_animals, bool is_definition = false)
        {
            Index = index;
            // The index doubles as UniqueID and DisplayName; for example, index 3 gives "3" for
            // both.
            UniqueID = DisplayName = Index.ToString();
            Animals = is_definition ? Animal.EMPTY_ARRAY : new Animal[num_animals];
            Definitions = is_definition ? new AnimalDefinition[num_animals] : AnimalDefinition.EMPTY_ARRAY;
        }

        public Animal[] Animals
        {
            get;
            private set;
        }

        public AnimalDefinition[] Definitions
        {
            get;
            private set;
        }

        public string DisplayName
        {
            get;
            private set;
        }

        public int Index
        {
            get;
            private set;
        }

        public string UniqueID
        {
            get;
            private set;
        }


        public bool IsAnimals { get { return Animals.Length > 0; } }
        public bool IsDefinitions { get { return Definitions.Length > 0; } }
        /// <summary>
        /// Rows sort by their construction index.
        /// </summary>
        public int SortWeight { get { return Index; } }
    }
}
