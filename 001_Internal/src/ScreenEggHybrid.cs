/*
 * Lets the player pick two base animals for a hybrid egg, either for an existing egg or for a
 * hybrid product on offer. build_data lays out all base animal definitions in rows of
 * m_num_columns for the scroll list. Clicking an animal fills or clears the left and right slots
 * and writes the pair into the egg. toggle_preview then switches between the list and a merge
 * preview of the resulting hybrid or fancy animals. Confirming assigns the types, starts
 * incubation when no egg is incubating, and returns to the map with hatch as the callback. The two
 * purchase listeners feed into this same path.
 */
using UnityEngine;
using System;
using System.Collections.Generic;



public class ScreenEggHybrid : ScreenScrollable
{
  #region Inspector
  [SerializeField] UIButton m_button_dismiss_left;
  [SerializeField] UIButton m_button_dismiss_right;
  [SerializeField] GameObject m_display_merge;
  [SerializeField] GameObject m_display_preview_fancy;
  [SerializeField] GameObject m_display_preview_hybrid;
  [SerializeField] UILabel m_label_title;
  /// <summary>
  /// Cells per scroll row. Zero or less makes build_data return an empty list.
  /// </summary>
  [SerializeField] int m_num_columns;
  /// <summary>
  /// The left and right slots hold the chosen pair. A slot whose AnimalType is Invalid counts as
  /// empty.
  /// </summary>
  [SerializeField] WidgetAnimalInfo m_widget_animal_info_left;
  [SerializeField] WidgetAnimalInfo m_widget_animal_info_right;
  [SerializeField] WidgetAnimalInfo m_widget_animal_hybrid;

  /// <summary>
  /// toggle_preview shows these only when both slots are filled, the egg is idle and no product
  /// widget is active. The unavailable buttons cover the same case with a slot empty.
  /// </summary>
  [SerializeField] UIButton[] m_button_confirm;
  [SerializeField] UIButton[] m_button_confirm_unavailable;
  [SerializeField] WidgetAnimalInfo[] m_widgets_animal_fancy_left;
  [SerializeField] WidgetAnimalInfo[] m_widgets_animal_fancy_right;
  [SerializeField] WidgetProductStandard[] m_widgets_product;
  #endregion

  #region Public Members
  /// <summary>
  /// Returns the transform of an active confirm button, else of an active unavailable button, else
  /// of an active product widget, in that order. Returns null when none of them is active.
  /// </summary>
  public Transform TransformButtonConfirm
  {
    get
    {
      if (ZooHelper.is_any_active(m_button_confirm))
      {
        return ZooHelper.get_active(m_button_confirm).transform;
      }
      if (ZooHelper.is_any_active(m_button_confirm_unavailable))
      {
        return ZooHelper.get_active(m_button_confirm_unavailable).transform;
      }
      if (ZooHelper.is_any_active(m_widgets_product))
      {
        return ZooHelper.get_active(m_widgets_product).transform;
      }
      return null;
    }
  }
  #endregion

  #region Protected Members
  protected override UISource UISourceDismiss { get { return UISource.ScreenEggHybridButtonDecline; } }
  #endregion

	#region Private Members
	/// <summary>
	/// Can be null when the screen is opened for a hybrid product. The egg then arrives through
	/// on_product_egg_hybrid_purchased_listener.
	/// </summary>
	private Egg m_egg;
  private List<AnimalDefinition> m_definitions;
  /// <summary>
  /// Both product fields come from the single ProductStandard argument, each set by a type test.
  /// </summary>
  private ProductEggAccelerate m_product_accelerate;
  private ProductEggHybrid m_product_hybrid;
  #endregion

  #region Private Properties
  /// <summary>
  /// With no egg, the screen counts as idle only while a hybrid product is on offer. With an egg,
  /// it is idle only when the egg is neither incubating nor ready to hatch. Idle gates the
  /// slot-dismiss buttons, the title and the confirm buttons.
  /// </summary>
  private bool IsEggIdle
  {
    get
    {
      if (m_egg == null)
      {
        return m_product_hybrid != null;
      }
      return !m_egg.IsIncubating && !m_egg.IsReadyToHatch;
    }
  }
  #endregion

  #region Callbacks
  public void on_confirm_click()
  {
    if (m_egg == null)
    {
      return;
    }
    AnimalType animal_type_00 = m_widget_animal_info_left.AnimalType;
    AnimalType animal_type_01 = m_widget_animal_info_right.AnimalType;
    // If the egg rejects the pair, the screen stays open unchanged.
    if (!m_egg.assign_animal_types(animal_type_00, animal_type_01))
    {
      return;
    }
    // If another egg is already incubating, the types are still assigned but incubation is not
    // started here.
    if (!EggManager.is_any_egg_incubating())
    {
      m_egg.start_incubation();
    }
    // Back on the map, hatch runs as the callback. It checks IsReadyToHatch itself, so an egg that
    // is not ready just stays on the map.
    Action action = new Action(hatch);
    ScreenManager.go_back_to<ScreenMap>(m_egg.HabitatType, action, UISource.ScreenEggHybridButtonConfirm);
  }

  public void on_confirm_unavailable_click()
  {
    // A busy incubator takes priority over a missing animal when choosing the message.
    if (EggManager.is_any_egg_incubating())
    {
      show_flyoff_text(Localization.Get("ERROR_EGG_INCUBATION_UNAVAILABLE"), ZooHelper.get_active(m_button_confirm_unavailable));
    }
    else
    {
      show_flyoff_text(Localization.Get("ERROR_ANIMAL_NULL"), ZooHelper.get_active(m_button_confirm_unavailable));
    }
  }

  /// <summary>
  /// Clicks write types into the egg as they happen, so declining reverts them before the screen
  /// closes.
  /// </summary>
  public void on_decline_click()
  {
    if (m_egg != null)
    {
      m_egg.revert_animal_types();
    }
    dismiss(UISource.ScreenEggHybridButtonDecline);
  }

  /// <summary>
  /// Emptying a slot always returns to the selection list.
  /// </summary>
  public void on_dismiss_left_click()
  {
    m_widget_animal_info_left.populate(null);
    toggle_preview(false);
  }

  public void on_dismiss_right_click()
  {
    m_widget_animal_info_right.populate(null);
    toggle_preview(false);
  }

  /// <summary>
  /// For WidgetAnimalSelect it searches the scroll rows. Otherwise it checks the active left, right
  /// and hybrid widgets, then the fancy arrays, and returns the first whose AnimalType matches. A
  /// match that is not a T gives null at once, without searching further.
  /// </summary>
  public T get_widget<T>(AnimalType animal_type) where T : WidgetAnimalInfo
  {
    bool is_widget_animal_toggle = typeof(T) == typeof(WidgetAnimalSelect);
    if (is_widget_animal_toggle)
    {
      return get_widget_animal_toggle(animal_type) as T;
    }
    if (ZooHelper.is_active(m_widget_animal_info_left) && m_widget_animal_info_left.AnimalType == animal_type)
    {
      return m_widget_animal_info_left as T;
    }
    if (ZooHelper.is_active(m_widget_animal_info_right) && m_widget_animal_info_right.AnimalType == animal_type)
    {
      return m_widget_animal_info_right as T;
    }
    if (ZooHelper.is_active(m_widget_animal_hybrid) && m_widget_animal_hybrid.AnimalType == animal_type)
    {
      return m_widget_animal_hybrid as T;
    }
    T widget = ZooHelper.get_active(m_widgets_animal_fancy_left, animal_type) as T;
    if (widget != null)
    {
      return widget;
    }
    widget = ZooHelper.get_active(m_widgets_animal_fancy_right, animal_type) as T;
    if (widget != null)
    {
      return widget;
    }
    return null;
  }

  public bool is_selectable(AnimalDefinition definition)
  {
    string error_message = string.Empty;
    return is_selectable(definition, out error_message);
  }

  /// <summary>
  /// A null definition gives false with an empty message. An already selected definition is always
  /// selectable, so clicking it can deselect it. An animal that has not been acquired gives false
  /// with a localized error. Anything else reaches the last line with the message still empty, and
  /// so gives true.
  /// </summary>
  public bool is_selectable(AnimalDefinition definition, out string error_message)
  {
    error_message = string.Empty;
    if (definition == null)
    {
      return false;
    }
    if (is_selected(definition))
    {
      return true;
    }
    if (!AnimalManager.is_acquired(definition.AnimalType))
    {
      error_message = Localization.Get("ERROR_ANIMAL_DEFINITION_NOT_ACQUIRED");
      return false;
    }
    return string.IsNullOrEmpty(error_message);
  }

  public bool is_selected(AnimalDefinition definition)
  {
    if (definition == null)
    {
      return false;
    }
    // A null definition returned false above, so empty slots never count as a match here.
    return definition == m_widget_animal_info_left.Definition || definition == m_widget_animal_info_right.Definition;
  }
  #endregion

  #region Overriden Methods
  /// <summary>
  /// Back navigation acts like decline, reverting the egg's types, but only when the base class
  /// accepts it.
  /// </summary>
  public override bool navigate_backwards()
  {
    if (base.navigate_backwards())
    {
      on_decline_click();
      return true;
    }
    return false;
  }

  /// <summary>
  /// Needs at least two arguments. The egg and the product are each looked up in args, and either
  /// may be null.
  /// </summary>
  public override void show(params object[] args)
  {
    if (args.Length > 1)
    {
      invoke_show(ZooHelper.get<Egg>(args), ZooHelper.get<ProductStandard>(args), args);
    }
  }

  protected override void add_listeners()
  {
    base.add_listeners();
    ProductEggAccelerate.on_product_egg_accelerate_purchased_event += on_product_egg_accelerate_purchased_listener;
    ProductEggHybrid.on_product_egg_hybrid_purchased_event += on_product_egg_hybrid_purchased_listener;
    WidgetAnimalInfo.on_widget_animal_info_click_event += on_widget_animal_info_click_listener;
  }

  protected override void remove_listeners()
  {
    base.remove_listeners();
    ProductEggAccelerate.on_product_egg_accelerate_purchased_event -= on_product_egg_accelerate_purchased_listener;
    ProductEggHybrid.on_product_egg_hybrid_purchased_event -= on_product_egg_hybrid_purchased_listener;
    WidgetAnimalInfo.on_widget_animal_info_click_event -= on_widget_animal_info_click_listener;
  }

  /// <summary>
  /// Rows = ceil(count / columns). For example, 10 definitions with 4 columns make 3 rows: rows 0
  /// and 1 are full, row 2 gets indices 8 and 9, and the inner bound leaves its last two cells as
  /// WidgetData created them.
  /// </summary>
  protected override ISortable[] build_data()
  {
    if (m_num_columns <= 0)
    {
      return SortingHelper.EMPTY_ARRAY;
    }
    m_definitions = new List<AnimalDefinition>(AnimalManager.get_definitions_base());
    int definition_count = m_definitions.Count;
    int widget_count = Mathf.CeilToInt((float)definition_count / (float)m_num_columns);
    var widget_data = new WidgetScrollableAnimalRow.WidgetData[widget_count];
    for (int i = 0; i < widget_count; ++i)
    {
      widget_data[i] = new WidgetScrollableAnimalRow.WidgetData(i, m_num_columns, is_definition: true);
      for (int j = 0; j < m_num_columns && (i * m_num_columns + j) < definition_count; ++j)
      {
        widget_data[i].Definitions[j] = m_definitions[i * m_num_columns + j];
      }
    }
    return widget_data;
  }

  protected override void on_show_start()
  {
    base.on_show_start();
    // The screen needs either an egg or a hybrid product, and any egg it gets must be hybrid.
    if (m_egg == null && m_product_hybrid == null)
    {
      dismiss(UISource.ScreenEggHybridBadData);
      return;
    }
    if (m_egg != null && !m_egg.IsHybrid)
    {
      dismiss(UISource.ScreenEggHybridBadData);
      return;
    }
    NGUITools.SetActive(m_button_dismiss_left, IsEggIdle);
    NGUITools.SetActive(m_button_dismiss_right, IsEggIdle);
    UIHelper.set_loc(m_label_title, IsEggIdle ? "TITLE_CHOOSE_ANIMALS" : "TITLE_EGG_INFO");
    ZooHelper.populate(m_widgets_animal_fancy_left, null);
    ZooHelper.populate(m_widgets_animal_fancy_right, null);
    m_widget_animal_hybrid.populate((AnimalDefinition)null);
    // Slots are seeded from the first and last of the egg's chosen types, or Invalid when there is
    // no egg.
    m_widget_animal_info_left.populate(m_egg != null ? EnumHelper.first_enum<AnimalType>(m_egg.AnimalTypes, AnimalType.Invalid) : AnimalType.Invalid);
    m_widget_animal_info_right.populate(m_egg != null ? EnumHelper.last_enum<AnimalType>(m_egg.AnimalTypes, AnimalType.Invalid) : AnimalType.Invalid);
    for (int i = 0; i < m_widgets_product.Length; i++)
    {
      // An accelerate product takes precedence over a hybrid product in every product widget.
      if (m_product_accelerate != null)
      {
        m_widgets_product[i].populate(m_product_accelerate);
      }
      else if (m_product_hybrid != null)
      {
        m_widgets_product[i].populate(m_product_hybrid);
      }
      else
      {
        m_widgets_product[i].populate(null);
      }
    }
    // A busy egg opens straight into the preview. An idle one opens on the list, and is_data_dirty
    // forces the list data to be rebuilt.
    toggle_preview(!IsEggIdle, is_data_dirty: true);
  }

  /// <summary>
  /// Invalid returns null at once. Otherwise it walks the visible scroll widgets, skips any that
  /// are not animal rows, and returns the first toggle for the type.
  /// </summary>
  private WidgetAnimalSelect get_widget_animal_toggle(AnimalType animal_type)
  {
    if (animal_type == AnimalType.Invalid)
    {
      return null;
    }
    WidgetScrollable[] widgets = m_scrollable_base.Widgets;
    for (int i = 0; i < widgets.Length; ++i)
    {
      WidgetScrollableAnimalRow widget = widgets[i] as WidgetScrollableAnimalRow;
      if (widget == null)
      {
        continue;
      }
      WidgetAnimalSelect animal_toggle = widget.get_widget<WidgetAnimalSelect>(animal_type);
      if (animal_toggle != null)
      {
        return animal_toggle;
      }
    }
    return null;
  }

  /// <summary>
  /// Runs as the map callback. It opens the hybrid hatch screen only for an existing egg that is
  /// ready to hatch.
  /// </summary>
  private void hatch()
  {
    if ((m_egg == null) || (!m_egg.IsReadyToHatch))
    {
      return;
    }
    ScreenManager.show<ScreenEggHatchHybrid>(m_egg, UISource.ScreenEggHybridHatch);
  }

  private void invoke_show(Egg egg, ProductStandard product, params object[] args)
  {
    m_egg = egg;
    m_product_accelerate = product as ProductEggAccelerate;
    m_product_hybrid = product as ProductEggHybrid;
    base.show(args);
  }


  /// <summary>
  /// AnimalManager gives a hybrid definition for the pair, or null. A hybrid result shows the
  /// hybrid display; null shows the fancy display instead.
  /// </summary>
  private void populate_preview()
  {
    AnimalType animal_type_00 = m_widget_animal_info_left.AnimalType;
    AnimalType animal_tpye_01 = m_widget_animal_info_right.AnimalType;
    AnimalDefinition definition_hybrid = AnimalManager.get_definition_hybrid(animal_type_00, animal_tpye_01);
    NGUITools.SetActive(m_display_preview_fancy, definition_hybrid == null);
    NGUITools.SetActive(m_display_preview_hybrid, definition_hybrid != null);
    // True only when no hybrid product is on offer and no hybrid egg has been hatched yet. It is
    // passed to both fancy populates and, when set, turns off the hybrid widget's missing state.
    bool has_hybridized_egg = (m_product_hybrid == null) && (Statistics.get_num_eggs_hatched(EggType.Hybrid) == 0);
    m_widget_animal_hybrid.populate(definition_hybrid);
    ZooHelper.populate(m_widgets_animal_fancy_left, animal_type_00, true, has_hybridized_egg);
    ZooHelper.populate(m_widgets_animal_fancy_right, animal_tpye_01, true, has_hybridized_egg);
    if (has_hybridized_egg)
    {
      m_widget_animal_hybrid.toggle_missing(false);
    }
  }

  private void toggle_preview(bool is_visible, bool is_data_dirty = false)
  {
    AnimalType animal_type_00 = m_widget_animal_info_left.AnimalType;
    AnimalType animal_type_01 = m_widget_animal_info_right.AnimalType;
    // Any active product widget hides both confirm variants. For example, with an idle egg, the
    // left slot set and the right slot Invalid, only the unavailable button shows.
    bool allow_widgets = !ZooHelper.is_any_active(m_widgets_product);
    NGUITools.SetActive(m_button_confirm, allow_widgets && IsEggIdle && animal_type_00 != AnimalType.Invalid && animal_type_01 != AnimalType.Invalid);
    NGUITools.SetActive(m_button_confirm_unavailable, allow_widgets && IsEggIdle && (animal_type_00 == AnimalType.Invalid || animal_type_01 == AnimalType.Invalid));
    NGUITools.SetActive(m_display_merge, is_visible);
    // Both preview displays are reset here; populate_preview switches on the right one when the
    // preview is visible.
    NGUITools.SetActive(m_display_preview_fancy, false);
    NGUITools.SetActive(m_display_preview_hybrid, false);
    // The list panel and the merge preview are never shown together. Hiding the preview refreshes
    // the list, rebuilding it when the data is dirty.
    NGUITools.SetActive(m_scrollable_base.Panel, !is_visible);
    if (is_visible)
    {
      populate_preview();
    }
    else
    {
      refresh_scrollable_base(is_data_dirty);
    }
  }
  #endregion

  #region Listeners
  /// <summary>
  /// After an accelerate purchase, the screen returns to the map at the current egg's habitat, with
  /// hatch as the callback.
  /// </summary>
  private void on_product_egg_accelerate_purchased_listener(ProductEggAccelerate product, ValidationBehavior source)
  {
    Action action = new Action(hatch);
    ScreenManager.go_back_to<ScreenMap>(m_egg.HabitatType, action, UISource.ScreenEggHybridListener);
  }

  /// <summary>
  /// The purchase supplies the egg, then the normal confirm path runs with the current slot
  /// selection.
  /// </summary>
  private void on_product_egg_hybrid_purchased_listener(ProductEggHybrid product, Egg egg, ValidationBehavior source)
  {
    m_egg = egg;
    on_confirm_click();
  }

  private void on_widget_animal_info_click_listener(WidgetAnimalInfo widget)
  {
    if (widget == null)
    {
      return;
    }
    // Selection is locked while the egg is incubating.
    if (m_egg != null && m_egg.IsIncubating)
    {
      return;
    }
    AnimalDefinition definition = widget.Definition;
    // is_selectable passes already-selected animals, so the first two branches below can deselect
    // them.
    if (!is_selectable(definition))
    {
      return;
    }
    if (definition == m_widget_animal_info_left.Definition) // Animal is already selected; dismiss the left widget.
    {
      m_widget_animal_info_left.populate(null);
    }
    else if (definition == m_widget_animal_info_right.Definition) // Animal is already selected; dismiss the right widget.
    {
      m_widget_animal_info_right.populate(null);
    }
    else if (m_widget_animal_info_left.Definition == null && definition != m_widget_animal_info_right.Definition) // Left widget is empty; populate it.
    {
      m_widget_animal_info_left.populate(definition);
    }
    else if (m_widget_animal_info_right.Definition == null && definition != m_widget_animal_info_left.Definition) // Right widget is empty; populate it.
    {
      m_widget_animal_info_right.populate(definition);
    }
    // Reached even when no branch changed a slot, for example a third animal clicked while both
    // slots are full. The egg is updated live, which decline and back navigation later revert.
    if (m_egg != null)
    {
      AnimalType animal_type_00 = m_widget_animal_info_left.AnimalType;
      AnimalType animal_type_01 = m_widget_animal_info_right.AnimalType;
      m_egg.assign_animal_types(animal_type_00, animal_type_01);
    }
    // The preview appears only once both slots hold a definition.
    toggle_preview(m_widget_animal_info_left.Definition != null && m_widget_animal_info_right.Definition != null);
  }
  #endregion
}
