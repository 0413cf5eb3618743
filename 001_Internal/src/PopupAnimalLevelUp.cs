using System.Collections;
using UnityEngine;

/// <summary>
/// Shows an animal's level-up, flying the animal from its world position into the popup, then pays
/// out player XP on dismiss.
/// </summary>
public class PopupAnimalLevelUp : PopupBase
{
	[SerializeField] private UIButton m_button_dismiss;

	[SerializeField] private WidgetAnimalInfo m_widget_animal_info;

	[SerializeField] private WidgetAnimalLevel m_widget_animal_level;

	[SerializeField] private TweenPosition m_tween_position;

	private Transform m_animal_origin = null;

	private Coroutine m_coroutine_world_object = null;

	private int m_level_previous = 0;

	private double m_player_xp = 0;

	public Animal Animal { get; private set; }

	public override void on_dismiss_click()
	{
		disable_input(this);
		// Input stays disabled until the XP flyoffs finish, so a second click cannot dismiss
		// twice.
		float duration = FlyoffManager.show_currency_flyoffs(this, CurrencyType.XP, m_player_xp);

		wait_to_dismiss(duration, UISource.PopupAnimalLevelUpButtonDismiss);
	}

	public override void on_stop_all_coroutines()
	{
		base.on_stop_all_coroutines();

		m_coroutine_world_object = null;
	}

	public override void show(params object[] args)
	{
		// Needs at least the animal and origin arguments; with fewer the popup is not shown.
		if (args.Length > 1)
		{
			invoke_show(ZooHelper.get<Animal>(args), ZooHelper.get<Transform>(args), ZooHelper.get_int(args, 0, -1), args);
			return;
		}
		else
		{
			return;
		}
	}

	protected override void add_listeners()
	{
		base.add_listeners();

		// WORLD_OBJECT_ANIMAL_EVENT
		WorldObjectAnimal.on_world_object_animal_click_event += on_world_object_animal_click_listener;
	}

	protected override void remove_listeners()
	{
		base.remove_listeners();

		// WORLD_OBJECT_ANIMAL_EVENT
		WorldObjectAnimal.on_world_object_animal_click_event -= on_world_object_animal_click_listener;
	}

	protected override void on_show_start()
	{
		base.on_show_start();

		if (Animal == null)
		{
			Log.error("Animal not valid.");
			dismiss(UISource.NullReference);
			return;
		}

		FlyoffManager.prep_currency_flyoffs(this, CurrencyType.XP);

		NGUITools.SetActive(m_button_dismiss, false);
		NGUITools.SetActive(m_widget_animal_info, false);
		NGUITools.SetActive(m_widget_animal_level, false);

		// XP is computed from the level before the popup through the current level, so a
		// multi-level jump pays all levels.
		m_player_xp = PlayerManager.get_xp_animal_level_up(m_level_previous, Animal.Level, Statistics.get_max_level_animal(Animal.LineageType));

		m_widget_animal_info.populate(Animal);
		m_widget_animal_level.populate(Animal);

		// Without an origin the tween starts from the screen's bottom-left corner.
		Vector2 origin_screen = m_animal_origin != null ? UIHelper.world_to_screen(m_animal_origin) : Vector2.zero;
		m_tween_position.from_world = UIManager.Camera2D.ScreenToWorldPoint(origin_screen);

		TimeHelper.start_coroutine(this, world_object_coroutine(), ref m_coroutine_world_object);

		SoundManager.play_sound(SoundType.EventReward_03);
	}

	private void invoke_show(Animal animal, Transform origin, int level_previous, params object[] args)
	{
		Animal = animal;
		m_animal_origin = origin;
		m_level_previous = level_previous;
		base.show(args);
	}

	private IEnumerator world_object_coroutine()
	{
		m_widget_animal_info.populate(Animal);

		// Waits until the 3D animal has loaded before starting the tween and the celebrate
		// animation.
		while (m_widget_animal_info.IsLoading && m_widget_animal_info.WorldObjectAnimal == null)
		{
			yield return null;
		}

		// A frame of delay lets the loaded object settle before the tween starts.
		yield return null;

		UIHelper.play(m_tween_position, true);

		yield return null;

		NGUITools.SetActive(m_button_dismiss, true);
		NGUITools.SetActive(m_widget_animal_info, true);
		m_widget_animal_level.show_level_delta(m_level_previous, Animal.Level, false);

		m_widget_animal_info.WorldObjectAnimal.play_animation(AnimationType.Celebrate);

		m_coroutine_world_object = null;
	}

	/// <summary>
	/// Clicking the animal model acts as the dismiss button unless input is already disabled.
	/// </summary>
	private void on_world_object_animal_click_listener(WorldObjectAnimal world_object)
	{
		if (!IsInputDisabled)
		{
			on_dismiss_click();
		}
	}
}
