/*
 * Runs a tutorial overlay and the static events that tutorial chains use to hand off from one step
 * to the next. When shown, it can block HUD, popup and screen input and duck the music, turns on a
 * faded background, plays its tweens and shows the first text step. Dismissing undoes each of
 * those steps under the same flags, fires the dismiss event and destroys the object one second
 * after the dismiss completes. Each click on a text step raises the click event, then moves to the
 * next localization key, or dismisses once no key is left.
 */
using System;
using UnityEngine;

public abstract class TutorialBase : UIBase
{
	/// <summary>
	/// Both on_show_start and on_dismiss_start read this flag, so input blocking and unblocking
	/// stay paired only if it does not change while the tutorial is shown.
	/// </summary>
	[SerializeField] protected bool m_disable_ui;
	[SerializeField] protected bool m_dismisses_on_hardware;
	[SerializeField] protected bool m_duck_music;
	[SerializeField] protected FadedBackgroundType m_faded_background_type = FadedBackgroundType.Tutorial;
	/// <summary>
	/// m_display_text_step, m_label_text_step and m_localization_keys are indexed by IndexTextStep,
	/// and the length of m_localization_keys sets how many clicks it takes to finish.
	/// </summary>
	[SerializeField] protected GameObject[] m_display_text_step;
	[SerializeField] protected UILabel[] m_label_text_step;
	[SerializeField] protected string[] m_localization_keys;

	/// <summary>
	/// These events are static, so every subscriber hears every tutorial and must filter by type,
	/// as the register listeners in the chain classes do.
	/// </summary>
	public static event Action<TutorialBase> on_tutorial_dismiss_event;

	public static event Action<TutorialBase> on_tutorial_click_event;

	public static event Action<TutorialBase> on_tutorial_show_event;

	public int IndexTextStep { get; private set; }

	public string ChainName { get { return TutorialManager.get_chain_name(this); } }

	public FadedBackgroundType FadedBackgroundType { get { return m_faded_background_type; } }

	public double Duration { get { return Main.SecondsInGame - get_time_show(this); } }

	/// <summary>
	/// If this class's recorded dismiss time is later than the chain's show time, this returns the
	/// finished span: shown at 100 and dismissed at 130 gives 30. Otherwise the chain counts as
	/// still running, so with a show time of 100, a dismiss time of 90 and SecondsInGame at 150, it
	/// returns 50.
	/// </summary>
	public double SecondsChain
	{
		get
		{
			double time_dismiss = get_time_dismiss(ClassName);
			double time_show = get_time_show(ChainName);

			if (time_dismiss > time_show)
			{
				return time_dismiss - time_show;
			}

			return Main.SecondsInGame - time_show;
		}
	}

	protected override UISource UISourceDismiss { get { return UISource.TutorialButton; } }

	/// <summary>
	/// The click event fires before the step changes, even when this click dismisses. With three
	/// keys and IndexTextStep at 2, index 3 is not valid, so the tutorial dismisses.
	/// </summary>
	public void on_text_step_click()
	{
		if (TutorialBase.on_tutorial_click_event != null)
		{
			TutorialBase.on_tutorial_click_event(this);
		}

		if (m_localization_keys.is_index_valid(IndexTextStep + 1))
		{
			IndexTextStep++;
			set_text_step();
		}
		else
		{
			dismiss(UISource.TutorialTextStep);
		}

		return;
	}

	public override void on_watch_video_click()
	{
		dismiss(UISource.TutorialButton);
		base.on_watch_video_click();
		return;
	}

	public override bool navigate_backwards()
	{
		// The hardware back button closes the tutorial only when m_dismisses_on_hardware is set
		// and the base class also allows it.
		return m_dismisses_on_hardware && base.navigate_backwards();
	}

	/// <summary>
	/// The method is sealed, so the dismiss event and the delayed Destroy run for every subclass.
	/// </summary>
	protected sealed override void on_dismiss_complete()
	{
		base.on_dismiss_complete();

		if (TutorialBase.on_tutorial_dismiss_event != null)
		{
			TutorialBase.on_tutorial_dismiss_event(this);
		}

		Destroy(gameObject, 1.0f);
		return;
	}

	protected override void on_dismiss_start()
	{
		base.on_dismiss_start();

		// Subclass listeners are detached first, so their events cannot call dismiss again while
		// the dismiss is under way.
		remove_listeners();

		if (m_disable_ui)
		{
			HUD.enable_input(this);
			PopupManager.toggle_input_top_popup(this, true);
			ScreenManager.toggle_input_top_screen(this, true);
		}

		if (m_duck_music)
		{
			SoundManager.lift_music();
		}

		UIManager.disable_faded_background(this, FadedBackgroundType);
		return;
	}

	protected sealed override void on_show_complete()
	{
		base.on_show_complete();

		if (TutorialBase.on_tutorial_show_event != null)
		{
			TutorialBase.on_tutorial_show_event(this);
		}

		return;
	}

	protected override void on_show_start()
	{
		base.on_show_start();

		if (m_disable_ui)
		{
			HUD.disable_input(this);
			PopupManager.toggle_input_top_popup(this, false);
			ScreenManager.toggle_input_top_screen(this, false);
		}

		if (m_duck_music)
		{
			SoundManager.duck_music();
		}

		UIManager.enable_faded_background(this, FadedBackgroundType);

		m_tweens.play(true, true);
		// IndexTextStep starts at 0 unless earlier clicks changed it, so this shows the current
		// step.
		set_text_step();
		return;
	}

	protected override void on_save_system_load_finished_listener()
	{
		base.on_save_system_load_finished_listener();

		// If the loaded save already marks this tutorial complete, it closes at once.
		if (TutorialManager.is_complete(this))
		{
			dismiss(UISource.Tutorial);
		}

		return;
	}

	protected override void on_tombstone()
	{
		base.on_tombstone();
		UIManager.disable_faded_background(this, FadedBackgroundType);
		return;
	}

	/// <summary>
	/// Only the display object whose index matches IndexTextStep is active. The label receives
	/// whatever value_or_default returns for that index.
	/// </summary>
	private void set_text_step()
	{
		for (int i = 0; i < m_display_text_step.Length; i++)
		{
			NGUITools.SetActive(m_display_text_step[i], i == IndexTextStep);
		}

		m_label_text_step.set_loc(m_localization_keys.value_or_default(IndexTextStep));
		return;
	}
}
