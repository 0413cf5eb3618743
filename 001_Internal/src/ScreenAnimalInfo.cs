/// <summary>
/// Displays info about the animal.
/// </summary>

using System;
using UnityEngine;

/// <summary>
/// Screen for one animal. show stores the Animal and then runs the base show. on_show_start fills
/// the values that stay fixed while the screen is open, such as birthday, size, type and the fancy
/// and hybrid rows. refresh re-reads the values that the buttons here can change: name, favorite
/// and habitat markers, and whether donate and move are available.
/// </summary>
public class ScreenAnimalInfo : ScreenBase
{
	/// <summary>
	/// Raised on every toggle_name_edit call, with true when editing starts and false when it ends.
	/// This includes the false raised on each show start.
	/// </summary>
	public static event Action<bool> on_toggle_name_edit_event = null;

	[SerializeField] private UIButton m_button_appraisal = null;
	[SerializeField] private UIButton m_button_donate = null;
	[SerializeField] private UIButton m_button_move = null;
	[SerializeField] private UIButton m_button_name = null;
	[SerializeField] private UIButton m_button_name_confirm = null;
	[SerializeField] private GameObject m_display_in_habitat = null;
	[SerializeField] private GameObject m_display_is_favorite = null;
	[SerializeField] private UIInput m_input_name = null;
	[SerializeField] private UILabel m_label_birthday_value = null;
	[SerializeField] private UILabel m_label_animal_category_value = null;
	[SerializeField] private UILabel m_label_animal_type_value = null;
	[SerializeField] private UILabel m_label_base_profits = null;
	[SerializeField] private UILabel m_label_height_value = null;
	[SerializeField] private UILabel m_label_hybrid = null;
	[SerializeField] private UILabel m_label_mass_value = null;
	[SerializeField] private UILabel m_label_name_value = null;
	[SerializeField] private UIScrollView m_scroll_view = null;
	[SerializeField] private UITable m_table = null;
	[SerializeField] private WidgetAnimalAppraisal m_widget_animal_appraisal = null;
	[SerializeField] private WidgetAnimalInfo m_widget_animal_info = null;
	[SerializeField] private WidgetAnimalRow m_widget_animal_row_fancy = null;
	[SerializeField] private WidgetAnimalRow m_widget_animal_row_hybrid = null;

	public Animal Animal { get; private set; }
	public Transform TransformButtonName { get { return m_button_name.transform; } }
	public Transform TransformButtonNameConfirm { get { return m_button_name_confirm.transform; } }
	/// <summary>
	/// Null when the info widget is not assigned, so callers must check before using it.
	/// </summary>
	public Transform TransformWorldObjectAnimal { get { return m_widget_animal_info != null ? m_widget_animal_info.AttachPointWorldObject : null; } }

	public void on_appraisal_click()
	{
		// The widget is populated before show so it opens with this animal. Showing it raises the
		// appraisal show event, and the listener below then hides the info widget.
		m_widget_animal_appraisal.populate(Animal);
		m_widget_animal_appraisal.show(false);
	}

	public void on_back_click()
	{
		navigate_backwards();
	}

	public void on_donate_click()
	{
		// Fallback guard behind the availability flag set in refresh: a null, favorite or
		// in-habitat animal never opens the donate popup.
		if (Animal == null || Animal.IsFavorite || Animal.IsInHabitat)
		{
			return;
		}

		// When this popup closes, on_popup_dismiss_listener checks whether the animal is still in
		// the collection and closes the screen if not.
		PopupManager.show<PopupAnimalDonate>(Animal, UISource.ScreenAnimalInfoButtonDonate);
	}

	public void on_donate_unavailable_click()
	{
		string error_string = string.Empty;
		// Called only for its out error text; the bool result is ignored, because this handler
		// runs when donating is already known to be unavailable.
		AnimalManager.is_able_to_donate(Animal, out error_string);
		show_flyoff_text(error_string, m_button_donate);
	}

	public void on_favorite_click()
	{
		Animal.set_favorite(!Animal.IsFavorite);
		// refresh updates the favorite marker and re-evaluates donate availability, which depends
		// on the favorite state.
		refresh();
	}

	public void on_move_click()
	{
		// Queues the animal with HabitatType.Invalid as its target, then returns to the map
		// screen, where the placement continues.
		HUD.Bottom.add_to_basket(Animal, HabitatType.Invalid);
		ScreenManager.go_back_to<ScreenMap>(UISource.ScreenAnimalInfoButtonMove);
	}

	public void on_move_unavailable_click()
	{
		show_flyoff_text(Localization.Get("ERROR_ANIMAL_IN_HABITAT"), m_button_move);
	}

	public void on_name_click()
	{
		toggle_name_edit(true);
	}

	public void on_name_cancel_click()
	{
		// toggle_name_edit writes the current DisplayName back into the input, so typed text is
		// discarded.
		toggle_name_edit(false);
		refresh();
	}

	public void on_name_confirm_click()
	{
		// The typed value must be saved before toggle_name_edit(false), because that call
		// overwrites the input with the old DisplayName.
		Animal.set_display_name(m_input_name.value);
		toggle_name_edit(false);
		refresh();
	}

	public void on_name_input()
	{
		if (m_input_name == null)
		{
			return;
		}

		// Runs on each edit: the value goes through StringHelper.remove for a double space and
		// then for a newline, inner call first, and the result is written back.
		m_input_name.value = StringHelper.remove(StringHelper.remove(m_input_name.value, "  "), "\n");
	}

	public override void refresh()
	{
		m_button_donate.IsAvailable = AnimalManager.is_able_to_donate(Animal);
		m_button_move.IsAvailable = is_move_available();
		UIHelper.set_value(m_label_name_value, Animal.DisplayName);
		// Every refresh closes the appraisal widget and hides its button. Any action that
		// refreshes therefore also ends an open appraisal.
		m_widget_animal_appraisal.dismiss(false);
		NGUITools.SetActive(m_button_appraisal, false);
		NGUITools.SetActive(m_display_in_habitat, Animal.IsInHabitat);
		NGUITools.SetActive(m_display_is_favorite, Animal.IsFavorite);
	}

	public void set_render_target(RenderQueueTarget render_target, QueuePosition position = QueuePosition.Front)
	{
		WorldObjectAnimal world_object_animal = m_widget_animal_info.WorldObjectAnimal;
		// The model may still be loading or absent. In that case the render target is left
		// unchanged.
		if (world_object_animal == null)
		{
			return;
		}

		world_object_animal.set_render_target(render_target, position);
	}

	public override void show(params object[] args)
	{
		// Needs at least two arguments. The Animal is picked out of them by type, and with fewer
		// arguments nothing is shown.
		if (args.Length > 1)
		{
			invoke_show(ZooHelper.get<Animal>(args), args);
		}
		else
		{
			// Invalid display call.
		}
	}

	protected override void add_listeners()
	{
		base.add_listeners();
		// These are static events, so every subscription here must be matched in remove_listeners.
		// Otherwise a dismissed screen would keep receiving them.
		WidgetAnimalAppraisal.on_widget_animal_appraisal_dismiss_event += on_widget_animal_appraisal_dismiss_listener;
		WidgetAnimalAppraisal.on_widget_animal_appraisal_show_event += on_widget_animal_appraisal_show_listener;
		WorldObjectAnimal.on_world_object_animal_click_event += on_world_object_animal_click_listener;
	}

	protected override void remove_listeners()
	{
		base.remove_listeners();
		WidgetAnimalAppraisal.on_widget_animal_appraisal_dismiss_event -= on_widget_animal_appraisal_dismiss_listener;
		WidgetAnimalAppraisal.on_widget_animal_appraisal_show_event -= on_widget_animal_appraisal_show_listener;
		WorldObjectAnimal.on_world_object_animal_click_event -= on_world_object_animal_click_listener;
	}

	protected override void on_show_start()
	{
		base.on_show_start();

		// A screen shown without an animal closes itself at once.
		if (Animal == null)
		{
			dismiss(UISource.NullReference);
			return;
		}

		AnimalType animal_type = Animal.AnimalType;
		// A single definition exists only for plain animals. Fancy and hybrid animals pass null to
		// the fancy row.
		AnimalDefinition definition = Animal.IsFancy || Animal.IsHybrid ? null : AnimalManager.get_definition(animal_type);

		// For a hybrid this lists its base types; for any other animal it lists the hybrids its
		// type can form. The label set below switches to match.
		AnimalDefinition[] definitions = Animal.IsHybrid ?
			AnimalManager.get_definitions(Animal.BaseTypes) :
			AnimalManager.get_definitions_hybrid(animal_type);

		// Parallel to definitions and the same length, with each entry set to this animal's own
		// type. For example, 3 possible hybrids give 3 copies of the type.
		AnimalType[] animal_types = new AnimalType[definitions.Length];
		for (int i = 0; i < animal_types.Length; i++)
		{
			animal_types[i] = animal_type;
		}

		// Reset once before content changes and again after the table repositions, so the scroll
		// position fits the final layout.
		m_scroll_view.ResetPosition();
		m_widget_animal_info.populate(Animal);

		UIHelper.set_value(m_label_birthday_value, Animal.Birthday.ToShortDateString());
		UIHelper.set_value(m_label_animal_category_value, StringCache.DISPLAY_NAMES_ANIMAL_CATEGORY[Animal.AnimalCategory]);
		UIHelper.set_value(m_label_animal_type_value, StringCache.DISPLAY_NAMES_ANIMAL_TYPE[animal_type]);
		UIHelper.set_profit_per_second(m_label_base_profits, LineageManager.ActiveCurrencySoft, Animal.get_profit_base());
		// Height and mass are shown with 2 decimals plus a unit, for example "1.25 m".
		UIHelper.set_value(m_label_height_value, string.Format("{0} m", StringHelper.to_string(Animal.Height, 2, true)));
		UIHelper.set_value(m_label_mass_value, string.Format("{0} kg", StringHelper.to_string(Animal.Mass, 2, true)));

		UIHelper.set_loc(m_label_hybrid, Animal.IsHybrid ? "LABEL_ANIMAL_TYPES_BASE" : "LABEL_POSSIBLE_HYBRIDS");

		m_widget_animal_row_fancy.populate(definition, true);
		m_widget_animal_row_hybrid.populate(definitions, animal_types);
		m_table.Reposition();
		m_scroll_view.ResetPosition();
		// Every show starts outside name editing and raises the toggle event with false.
		toggle_name_edit(false);
		refresh();
	}

	private bool is_move_available()
	{
		if (Animal == null)
		{
			return false;
		}

		// Opened from the gacha info button, the animal cannot be moved from here.
		if (ShowSource == UISource.ScreenAnimalGachaButtonInfo)
		{
			return false;
		}

		return !Animal.IsInHabitat;
	}

	private void invoke_show(Animal animal, params object[] args)
	{
		// Animal must be set before base.show, because on_show_start reads it.
		Animal = animal;
		base.show(args);
	}

	private void toggle_name_edit(bool is_active)
	{
		NGUITools.SetActive(m_button_name, !is_active);
		NGUITools.SetActive(m_button_name_confirm, is_active);
		NGUITools.SetActive(m_input_name, is_active);
		NGUITools.SetActive(m_label_name_value, !is_active);
		m_input_name.isSelected = is_active;
		// Each toggle resets the input to the saved name, both on entering and on leaving edit
		// mode.
		m_input_name.value = Animal.DisplayName;

		if (on_toggle_name_edit_event != null)
		{
			on_toggle_name_edit_event(is_active);
		}
	}

	protected override void on_popup_dismiss_listener(PopupBase popup)
	{
		base.on_popup_dismiss_listener(popup);

		if (Animal == null)
		{
			dismiss(UISource.NullReference);
			return;
		}

		// Runs after any popup closes. If the animal has left the collection, for example by
		// donation, this screen closes with the donated source.
		if (!AnimalManager.is_in_collection(Animal))
		{
			dismiss(UISource.ScreenAnimalInfoAnimalDonated);
			return;
		}
	}

	private void on_widget_animal_appraisal_dismiss_listener(WidgetAnimalAppraisal widget)
	{
		// The info widget and the appraisal widget take turns: the info widget shows again when
		// the appraisal is dismissed and hides while the appraisal is shown.
		NGUITools.SetActive(m_widget_animal_info, true);
	}

	private void on_widget_animal_appraisal_show_listener(WidgetAnimalAppraisal widget)
	{
		NGUITools.SetActive(m_widget_animal_info, false);
	}

	private void on_world_object_animal_click_listener(WorldObjectAnimal world_object)
	{
		// The click event is static and fires for any world animal. Only the model inside this
		// screen's info widget reacts.
		if (world_object == null || world_object != m_widget_animal_info.WorldObjectAnimal)
		{
			return;
		}

		world_object.play_animation(AnimationType.Affection);
	}
}
