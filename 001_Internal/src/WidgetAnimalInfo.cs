/*
 * Displays one animal in the UI, from either an owned Animal or an AnimalDefinition (optionally
 * its fancy form), with name, profit per second, level, banner, star rarity and portrait. Each
 * populate overload stops coroutines, resets the resource loader, sets one source and clears the
 * other. populate_widgets then records the missing state, fills the child widgets and calls
 * refresh, which updates the labels and starts loading resources. The derived properties check
 * Animal first, then Definition, then fall back to an invalid or empty value. A pooled
 * WorldObjectAnimal can be attached with set_world_object_animal and is returned to the pool by
 * remove_world_object_animal or reset.
 */
using UnityEngine;
using System;

public class WidgetAnimalInfo : WidgetBase, IWidgetAnimal
{
    /// <summary>
    /// Portrait resource path shown in place of the real portrait when IsQuestionWhenMissing and
    /// the missing flag are both set; see PortraitName.
    /// </summary>
    public const string PORTRAIT_NAME_QUESTION_MARK = "Textures/AnimalPortraits/T_AnimalPortrait_QuestionMark";

    /// <summary>
    /// Raised by on_click with the clicked widget. It starts as an empty delegate, so it can be
    /// invoked without a null check even when nothing subscribes.
    /// </summary>
    public static event Action<WidgetAnimalInfo> on_widget_animal_info_click_event = delegate { };

    [SerializeField] protected Transform m_attach_point_world_object = null;
    [SerializeField] protected UILabel m_label_name = null;
    [SerializeField] protected UILabel m_label_profit = null;
    [SerializeField] protected RenderQueueTarget m_render_target;
    [SerializeField] protected WidgetAnimalBanner m_widget_animal_banner = null;
    [SerializeField] protected WidgetAnimalLevel m_widget_animal_level = null;
    [SerializeField] protected WidgetIcon2D m_widget_icon_portrait = null;
    [SerializeField] protected WidgetStarRarity m_widget_star_rarity = null;

    /// <summary>
    /// Created lazily by load_resources the first time the widget is active in the hierarchy. It is
    /// reset on every populate and in OnDisable.
    /// </summary>
    private AnimalResourceLoader m_resource_loader = null;
    /// <summary>
    /// Only read when Definition is set, where it selects the fancy portrait, rarity and world
    /// object. Animal-backed widgets take their fancy state from the Animal.
    /// </summary>
    private bool m_is_fancy_definition = false;
    /// <summary>
    /// Written only by populate_widgets. PortraitName reads it to choose the question-mark
    /// portrait.
    /// </summary>
    private bool m_is_missing = false;

    public Animal Animal
    {
        get;
        private set;
    }

    public AnimalDefinition Definition
    {
        get;
        private set;
    }

    /// <summary>
    /// Set by the definition overload of populate and cleared by the Animal overload.
    /// </summary>
    public bool IsQuestionWhenMissing
    {
        get;
        protected set;
    }

    public WorldObjectAnimal WorldObjectAnimal
    {
        get;
        private set;
    }

    /// <summary>
    /// Resolves from Animal, then Definition, then AnimalType.Invalid. Most derived properties
    /// below follow the same order.
    /// </summary>
    public AnimalType AnimalType
    {
        get { return Animal != null ? Animal.AnimalType : Definition != null ? Definition.AnimalType : AnimalType.Invalid; }
    }

    public Transform AttachPointWorldObject
    {
        get { return m_attach_point_world_object; }
    }

    public bool IsFancy
    {
        // For a definition, the fancy flag comes from the populate call, not from the definition
        // itself.
        get { return Animal != null ? Animal.IsFancy : Definition != null ? m_is_fancy_definition : false; }
    }

    public bool IsFavorite
    {
        get { return Animal != null ? Animal.IsFavorite : false; }
    }

    public bool IsLoading
    {
        get { return m_resource_loader != null && m_resource_loader.IsLoading; }
    }

    public bool IsHybrid
    {
        get { return Animal != null ? Animal.IsHybrid : Definition != null ? Definition.IsHybrid : false; }
    }

    public WidgetIcon2D Portrait
    {
        get { return m_widget_icon_portrait; }
    }

    public virtual string PortraitName
    {
        get
        {
            // Checked first, so a missing _05-rarity, hybrid or fancy definition shows the
            // question mark instead of its own portrait.
            if(IsQuestionWhenMissing && m_is_missing) { return PORTRAIT_NAME_QUESTION_MARK; }
            if(Animal != null) { return Animal.PortraitName; }
            if(Definition != null) { return m_is_fancy_definition ? Definition.PortraitNameFancy : Definition.PortraitName; }
            return string.Empty;
        }
    }

    public Rarity Rarity
    {
        // Example: a definition populated with is_fancy true returns RarityFancy; with false it
        // returns Rarity.
        get { return Animal != null ? Animal.Rarity : Definition != null ? m_is_fancy_definition ? Definition.RarityFancy : Definition.Rarity : Rarity.Invalid; }
    }

    public RenderQueueTarget RenderTarget
    {
        get { return m_render_target; }
    }

    public virtual string SpriteNameVariant
    {
        get
        {
            if(Animal != null) { return SpriteHelper.get_sprite_name_variant(Animal); }
            if(Definition != null) { return SpriteHelper.get_sprite_name_variant(Definition, m_is_fancy_definition); }
            return string.Empty;
        }
    }

    public WidgetStarRarity WidgetStarRarity
    {
        get { return m_widget_star_rarity; }
    }

    public ResourceID WorldObjectID
    {
        // Null when neither source is set.
        get { return Animal != null ? Animal.WorldObjectID : Definition != null ? m_is_fancy_definition ? Definition.WorldObjectFancy : Definition.WorldObjectID : null; }
    }

    public virtual void on_click()
    {
        if(Animal != null)
        {
            Animal.set_viewed();
        }

        // is_missing is recomputed here rather than read from m_is_missing, so the hint follows
        // the current unlock and acquisition state even after toggle_missing changed the displayed
        // flag.
        if(is_missing()) { show_flyoff_text(get_flyoff_text_missing()); }
        on_widget_animal_info_click_event(this);
    }

    public void on_info_click()
    {
        // Animal is passed as it is, so it is null for definition-backed widgets.
        ScreenManager.show<ScreenAnimalInfo>(Animal, UISource.WidgetAnimalInfoButtonInfo);
    }

    public override void on_stop_all_coroutines()
    {
        base.on_stop_all_coroutines();
        if(m_resource_loader != null) { m_resource_loader.on_stop_all_coroutines(); }
    }

    public virtual void populate(Animal animal)
    {
        // Cancels coroutines and pending loads tied to the previous content before the source is
        // switched.
        TimeHelper.stop_all_coroutines(this);
        if(m_resource_loader != null) { m_resource_loader.reset(); }

        Animal = animal;

        // An Animal and a Definition are never held together. This overload clears the definition
        // and the question-mark behaviour.
        Definition = null;
        IsQuestionWhenMissing = false;

        // A null animal hides the widget and skips populate_widgets, so the child widgets keep
        // their previous content while hidden.
        if(animal == null)
        {
            NGUITools.SetActive(this, false);
        }
        else
        {
            NGUITools.SetActive(this, true);
            populate_widgets(is_missing());
        }
    }

    public virtual void populate(AnimalDefinition definition, bool is_fancy = false)
    {
        TimeHelper.stop_all_coroutines(this);
        if(m_resource_loader != null) { m_resource_loader.reset(); }

        // Asking for the fancy form of a definition that has none empties the widget rather than
        // falling back to the plain form.
        if(is_fancy && definition != null && definition.IsFancyDefined == false)
        {
            definition = null;
            is_fancy = false;
        }

        Animal = null;

        Definition = definition;
        m_is_fancy_definition = is_fancy;

        // Computed after Definition and the fancy flag are set, because Rarity, IsHybrid and
        // IsFancy read them. Example: a plain, non-hybrid definition gets true only if its Rarity
        // is _05.
        IsQuestionWhenMissing = Rarity == Rarity._05 || IsHybrid || IsFancy;

        if(definition == null)
        {
            NGUITools.SetActive(this, false);
        }
        else
        {
            NGUITools.SetActive(this, true);
            populate_widgets(is_missing());
        }
    }

    public virtual void populate(AnimalType animal_type, bool is_fancy = false)
    {
        // Whatever get_definition returns, null included, goes to the definition overload, where
        // null hides the widget.
        AnimalDefinition definition = AnimalManager.get_definition(animal_type);
        populate(definition, is_fancy);
    }

    public override void refresh()
    {
        base.refresh();

        if(m_widget_animal_level != null)
        {
            m_widget_animal_level.refresh();
        }

        // With neither source set, the name stays empty and the profit stays 0.
        double profit = 0;
        string display_name = string.Empty;

        if(Animal != null)
        {
            display_name = Animal.DisplayName;
            // Animals in a habitat show their live ProfitPerSecond; others show the profit
            // computed for their current level.
            profit = Animal.IsInHabitat ? Animal.ProfitPerSecond : Animal.get_profit_per_second(Animal.Level);
        }
        else if(Definition != null)
        {
            display_name = Definition.DisplayName;
            profit = Definition.ProfitBase;
        }

        if(m_widget_animal_banner != null)
        {
            // The banner is repopulated on every refresh, not only in populate_widgets.
            m_widget_animal_banner.populate(AnimalType, IsFancy, IsFavorite);
        }

        UIHelper.set_value(m_label_name, display_name);
        UIHelper.set_profit_per_second(m_label_profit, LineageManager.ActiveCurrencySoft, profit, 0, 2);
        // Runs last, after the labels are written. While the GameObject is inactive it returns
        // early, and OnEnable retries.
        load_resources();
    }

    /// <summary>
    /// Requires a WorldObjectAnimal attached through set_world_object_animal first; it is used
    /// without a null check.
    /// </summary>
    public void refresh_world_object_animal()
    {
        NGUITools.SetActive(WorldObjectAnimal, true);
        WorldObjectAnimal.play_animation(AnimationType.Idle);
        WorldObjectAnimal.set_layer(AttachPointWorldObject, RenderTarget);
        WorldObjectAnimal.set_draggable(false);
    }

    public void remove_world_object_animal()
    {
        if(WorldObjectAnimal != null)
        {
            // The model is returned to the pool, and the reference is cleared either way, so later
            // calls do not touch a pooled object.
            WorldObjectAnimal.return_to_pool();
        }

        WorldObjectAnimal = null;
    }

    public void reset()
    {
        // Unlike populate, this does not reset the resource loader, IsQuestionWhenMissing or the
        // missing flag.
        remove_world_object_animal();

        Animal = null;
        Definition = null;

        NGUITools.SetActive(this, false);
    }

    public void set_color(Color color)
    {
        if(m_widget_icon_portrait != null)
        {
            m_widget_icon_portrait.set_color(color);
        }
    }

    public void set_world_object_animal(WorldObjectAnimal world_object)
    {
        // Passing null detaches any current model and returns it to the pool.
        if(world_object == null)
        {
            remove_world_object_animal();
            return;
        }

        // After any populate at most one of Animal and Definition is set, so at most one assign
        // runs.
        if(Animal != null)
        {
            world_object.assign(Animal);
        }

        if(Definition != null)
        {
            world_object.assign(Definition);
        }

        WorldObjectAnimal = world_object;
    }

    public void show_level_preview(int level)
    {
        // Ignores levels of zero or less, definition-backed widgets and widgets without a level
        // child.
        if(level <= 0 || Animal == null || m_widget_animal_level == null)
        {
            return;
        }

        // The level widget is repopulated first, so the preview starts from the Animal's current
        // level and profit.
        m_widget_animal_level.populate(Animal);
        m_widget_animal_level.show_level_preview(level, false);
    }

    /// <summary>
    /// Changes only the displayed missing state; on_click still recomputes it.
    /// </summary>
    public virtual void toggle_missing(bool is_missing) { populate_widgets(is_missing); }

    protected override void add_listeners()
    {
        base.add_listeners();
        // A profit change in any lineage refreshes the widget, keeping its profit label current.
        HabitatManager.on_habitat_profit_changed_event += on_habitat_profit_changed_listener;
    }

    protected override void remove_listeners()
    {
        base.remove_listeners();
        HabitatManager.on_habitat_profit_changed_event -= on_habitat_profit_changed_listener;
    }

    /// <summary>
    /// Picks the acquisition hint in this priority order: no definition, locked, fancy or hybrid,
    /// festival, tournament, gacha, then egg or miscellaneous. An Animal-backed widget has no
    /// Definition, so it always gets the miscellaneous text.
    /// </summary>
    private string get_flyoff_text_missing()
    {
        if(Definition == null)
        {
            return Localization.Get("DESCRIPTION_ANIMAL_ACQUIRE_VIA_MISC");
        }

        if(!AnimalManager.is_unlocked(Definition))
        {
            // Locked definitions use a cached string indexed by their unlock type.
            return StringCache.DESCRIPTIONS_ANIMAL_UNLOCK_TYPE[Definition.AnimalUnlockType];
        }

        if(IsFancy || IsHybrid)
        {
            return Localization.Get("DESCRIPTION_ANIMAL_ACQUIRE_VIA_EGG_HYBRID");
        }

        if(Definition.IsFestival)
        {
            return Localization.Get("DESCRIPTION_ANIMAL_ACQUIRE_VIA_FESTIVAL");
        }

        if(Definition.IsTournament)
        {
            return Localization.Get("DESCRIPTION_ANIMAL_ACQUIRE_VIA_TOURNAMENT");
        }

        if(Definition.IsGacha)
        {
            // Example: a gacha definition with EggWeight 3 gets the gacha-or-egg text; with
            // EggWeight 0 it gets the gacha-only text.
            return Localization.Get(Definition.EggWeight > 0 ? "DESCRIPTION_ANIMAL_ACQUIRE_VIA_GACHA_OR_EGG" : "DESCRIPTION_ANIMAL_ACQUIRE_VIA_GACHA");
        }

        return Definition.EggWeight > 0 ? Localization.Get("DESCRIPTION_ANIMAL_ACQUIRE_VIA_EGG") : Localization.Get("DESCRIPTION_ANIMAL_ACQUIRE_VIA_MISC");
    }

    private bool is_missing()
    {
        // A locked animal type counts as missing before acquisition is checked.
        if(!AnimalManager.is_unlocked(AnimalType)) { return true; }
        if(Animal != null) { return !AnimalManager.is_acquired(Animal); }
        // The fancy flag set by populate is passed to the acquisition check.
        if(Definition != null) { return !AnimalManager.is_acquired(Definition.AnimalType, m_is_fancy_definition); }
        return false;
    }

    private void load_resources()
    {
        // Coroutines cannot start on an inactive GameObject, so loading is deferred; OnEnable
        // calls this method again.
        if(!gameObject.activeInHierarchy)
        {
            // NOTE: https://forum.unity3d.com/threads/coroutine-could-not-be-started-because-the-gameobject-is-inactive.69320/
            return;
        }

        if(m_resource_loader == null)
        {
            // Created once and then reused across populates; when content changes it is reset, not
            // replaced.
            m_resource_loader = new AnimalResourceLoader();
            m_resource_loader.set_owner(this);
        }

        m_resource_loader.load();
    }

    private void populate_widgets(bool is_missing)
    {
        // Stored before the children and refresh run, so anything that reads PortraitName
        // afterwards sees the new state.
        m_is_missing = is_missing;

        // A definition-backed widget passes a null Animal here, which hides the level widget.
        if(m_widget_animal_level != null) { m_widget_animal_level.populate(Animal); }
        if(m_widget_animal_banner != null) { m_widget_animal_banner.populate(AnimalType, IsFancy, IsFavorite); }
        if(m_widget_star_rarity != null) { m_widget_star_rarity.populate(Rarity); }

        refresh();
    }

    private void on_habitat_profit_changed_listener(LineageType lineage_type, double profit_previous, double profit_new)
    {
        refresh();
    }


    // === MONOBEHAVIOUR =========================================================

    protected override void OnDisable()
    {
        base.OnDisable();

        if(m_resource_loader != null)
        {
            // Cancels pending loads while the widget is hidden; OnEnable restarts them through
            // load_resources.
            m_resource_loader.reset();
        }
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        load_resources();
    }
}
