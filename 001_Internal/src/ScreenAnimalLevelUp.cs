/*
 * Shows the result of an animal level-up. A static slot holds one pending AnimalLevelDelta until
 * show_if_pending opens the screen with it and clears the slot. On show, the result widgets are
 * hidden and populate_coroutine fills them and waits for the animal model to load. It then reveals
 * the level change, the max marker and any newly unlocked candy, waits for the tweens, and plays
 * XP flyoffs. A click while the coroutine runs skips the tweens; a click after it ends dismisses
 * the screen.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Screen Animal Level Up shows after a level up action result.
/// </summary>
public class ScreenAnimalLevelUp : ScreenBase
{
	/// <summary>
	/// Saved key for the highest candy level already shown on this screen. It defaults to 1 when
	/// nothing is saved.
	/// </summary>
	private const string SAVE_KEY_CANDY_LEVEL_UNLOCKED = "ScreenAnimalLevelUp::CandyLevelUnlocked";

	[SerializeField] private UIButton m_button_dismiss = null;
	[SerializeField] private GameObject m_display_max = null;
	[SerializeField] private Transform m_flyoff_origin = null;
	[SerializeField] private UILabel m_label_xp = null;
	[SerializeField] private WidgetAnimalInfo m_widget_animal_info = null;
	[SerializeField] private WidgetAnimalLevel m_widget_animal_level = null;
	[SerializeField] private WidgetCandyInfo m_widget_candy_info = null;
	[SerializeField] private UITweener[] m_tweens_text = null;

	/// <summary>
	/// Single static slot, so a later set_pending replaces an earlier delta that has not been
	/// shown.
	/// </summary>
	private static AnimalLevelDelta s_animal_level_delta = null;
	private AnimalLevelDelta m_animal_level_data = null;
	private Coroutine m_coroutine_populate = null;
	private bool m_is_skipped = false;

	public static int CandyLevelUnlocked
	{
		get { return SaveSystem.get_int(SAVE_KEY_CANDY_LEVEL_UNLOCKED, 1); }
		private set { SaveSystem.set_int(SAVE_KEY_CANDY_LEVEL_UNLOCKED, value); }
	}

	public static bool IsPending { get { return s_animal_level_delta != null; } }

	public Animal Animal { get { return m_animal_level_data != null ? m_animal_level_data.Animal : null; } }

	public static void set_pending(AnimalLevelDelta animal_level_delta)
	{
		s_animal_level_delta = animal_level_delta;
	}

	public static bool show_if_pending(UISource source)
	{
		if (!IsPending)
		{
			return false;
		}

		// The slot is cleared right after the show request, so the same delta is shown only once.
		// The method returns true only when a screen was requested.
		ScreenManager.show<ScreenAnimalLevelUp>(s_animal_level_delta, source);
		s_animal_level_delta = null;
		return true;
	}

	public void on_screen_click()
	{
		// A non-null handle means the reveal is still running, so the first click skips the tweens
		// instead of closing.
		if (m_coroutine_populate != null)
		{
			skip();
		}
		else
		{
			dismiss(UISource.ScreenAnimalLevelUpButtonScreen);
		}
	}

	public override void on_stop_all_coroutines()
	{
		base.on_stop_all_coroutines();
		// Clears the handle so the next click dismisses instead of trying to skip a coroutine that
		// no longer runs.
		m_coroutine_populate = null;
	}

	public override void show(params object[] args)
	{
		if (args.Length > 1)
		{
			// Needs at least two arguments. The delta is picked out by type, and an int is read at
			// index 0 with -1 as its default.
			invoke_show(ZooHelper.get<AnimalLevelDelta>(args), ZooHelper.get_int(args, 0, -1), args);
		}
		else
		{
			// Invalid display call.
		}
	}

	protected override void add_listeners()
	{
		base.add_listeners();
		WorldObjectAnimal.on_world_object_animal_click_event += on_world_object_animal_click_listener;
	}

	protected override void remove_listeners()
	{
		base.remove_listeners();
		WorldObjectAnimal.on_world_object_animal_click_event -= on_world_object_animal_click_listener;
	}

	protected override void on_show_start()
	{
		base.on_show_start();

		if (Animal == null)
		{
			dismiss(UISource.NullReference);
			return;
		}

		FlyoffManager.prep_currency_flyoffs(this, CurrencyType.XP);
		// Resets skip state for each show, because the same screen instance can be shown again.
		m_is_skipped = false;
		NGUITools.SetActive(m_button_dismiss, false);
		NGUITools.SetActive(m_display_max, false);
		NGUITools.SetActive(m_widget_animal_info, false);
		NGUITools.SetActive(m_widget_animal_level, false);
		SoundManager.play_sound(SoundType.EventReward_03);
		TimeHelper.start_coroutine(this, populate_coroutine(), ref m_coroutine_populate);
	}

	private void invoke_show(AnimalLevelDelta animal_level_data, params object[] args)
	{
		m_animal_level_data = animal_level_data;
		base.show(args);
	}

	private void skip()
	{
		if (m_is_skipped)
		{
			return;
		}

		m_is_skipped = true;
		// The flag stops repeated skips, and it also suppresses the XP flyoffs later in the
		// coroutine.
		UIHelper.skip(m_tweens);
	}

	private IEnumerator populate_coroutine()
	{
		// Input stays off during loading. It comes back early only for players above level 2;
		// otherwise it stays off until the coroutine ends.
		disable_input(this);
		double xp = PlayerManager.get_xp_animal_level_up(m_animal_level_data);
		UIHelper.set_value(m_label_xp, xp);
		m_widget_candy_info.populate((Candy)null);
		m_widget_animal_info.populate(Animal);
		m_widget_animal_level.populate(Animal);

		// The loop waits only while the widget is loading and has no model yet; if loading ends
		// without a model, the Celebrate call below is skipped.
		while (m_widget_animal_info.IsLoading && m_widget_animal_info.WorldObjectAnimal == null)
		{
			yield return null;
		}

		if (PlayerManager.Level > 2)
		{
			enable_input(this);
		}

		NGUITools.SetActive(m_button_dismiss, true);
		NGUITools.SetActive(m_display_max, m_animal_level_data.IsNewMax);
		NGUITools.SetActive(m_widget_animal_info, true);
		m_widget_animal_level.show_level_delta(m_animal_level_data.LevelPrevious, m_animal_level_data.LevelNew, false);
		if (m_widget_animal_info.WorldObjectAnimal != null)
		{
			m_widget_animal_info.WorldObjectAnimal.play_animation(AnimationType.Celebrate);
		}

		// Display new candy if unlocked with animal level up rewards.
		CandyDefinition candy_definition = CandyManager.DefinitionMaxUnlocked;

		// Shows a candy only when its level is above the saved one. For example, with saved 3 and
		// max unlocked level 4, candy 4 is shown and 4 is saved, so it is not shown again on the
		// next level-up.
		if (candy_definition != null && candy_definition.Level > CandyLevelUnlocked)
		{
			m_widget_candy_info.populate(candy_definition);
			CandyLevelUnlocked = candy_definition.Level;
		}

		// Waits for the base tweens started by the reveal. Skipping ends this wait early.
		while (UIHelper.is_any_playing_once(m_tweens))
		{
			yield return null;
		}

		if (!m_is_skipped)
		{
			// The flyoffs start from m_flyoff_origin. The coroutine waits out the delay of the
			// last flyoff before input returns.
			float last_flyoff_delay = FlyoffManager.show_currency_flyoffs(this, CurrencyType.XP, xp, delay: 0f, start: m_flyoff_origin);
			yield return TimeHelper.get_yield(last_flyoff_delay);
		}

		enable_input(this);
		// Clearing the handle switches on_screen_click from skipping to dismissing.
		m_coroutine_populate = null;
	}

	private void on_world_object_animal_click_listener(WorldObjectAnimal world_object)
	{
		// A click on the model acts as a screen click only while input is enabled.
		if (!IsInputDisabled)
		{
			on_screen_click();
		}
	}
}
