/*
 * Runs the intro step where the player picks one of two starter animals. Unless the step is
 * already complete, register reads animal types from an AB variable string and keeps the
 * definitions of the first and last in static fields that every instance shares, then waits for
 * TutorialIntro_00 to be dismissed. The show is retried on the heartbeat while the map is busy or
 * another tutorial is up. A click starts one selection coroutine: it plays that animal's tween,
 * shows and creates the animal, plays currency flyoffs, puts it in a habitat, and dismisses the
 * step.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TutorialIntro_01 : TutorialBase
{
	/*PRAGMA FIELDS - do not modify beyond this point*/
	
	[SerializeField]
	WidgetAnimalInfo m_widget_animal_info_00;
	
	[SerializeField]
	WidgetAnimalInfo m_widget_animal_info_01;
	
	[SerializeField]
	WidgetAnimalInfo m_widget_animal_info_selection;
	
	[SerializeField]
	TweenController m_tween_controller_00;
	
	[SerializeField]
	TweenController m_tween_controller_01;



	/*PRAGMA END*/

	// *** CONSTANTS *** //

	public static void register()
	{
		// A complete step returns here, so the static definitions stay null and no listener is
		// added.
		if (TutorialManager.is_complete<TutorialIntro_01>())
		{
			return;
		}

		// With a single parsed entry, first and last give the same type, so both choices show the
		// same animal.
		List<AnimalType> animals = StringHelper.parse_enums<AnimalType>(ABVariables.TUTORIAL_INTRO_ANIMALS);
		s_animal_definition_00 = AnimalManager.get_definition(animals.first());
		s_animal_definition_01 = AnimalManager.get_definition(animals.last ());

		// This static subscription is removed only in unsubscribe_and_show, once the step is
		// actually shown.
		TutorialBase.on_tutorial_dismiss_event += on_tutorial_dismiss_listener;
	}

	// *** FIELDS *** //

	[SerializeField]
	private float m_delay_idle;
	
	[SerializeField]
	private float m_flyoff_delay;
	
	[SerializeField]
	private ParticleSystem m_fx_select; 
	
	/// <summary>
	/// A non-null handle means a selection is running and blocks further clicks; it is cleared at
	/// the end of the coroutine and in on_stop_all_coroutines.
	/// </summary>
	Coroutine m_coroutine_select_animal;
	
	
	static AnimalDefinition s_animal_definition_00 = null;
	static AnimalDefinition s_animal_definition_01 = null;

	// *** METHODS *** //

	public void on_animal_00_click()
	{
		if (m_coroutine_select_animal != null)
		{
			return;
		}

		// The field is passed by ref so the helper can store the handle that the guard above
		// checks.
		TimeHelper.start_coroutine<TutorialIntro_01>(this, select_animal_coroutine(s_animal_definition_00), ref m_coroutine_select_animal);
	}

	public void on_animal_01_click()
	{
		if (m_coroutine_select_animal != null)
		{
			return;
		}
		
		TimeHelper.start_coroutine<TutorialIntro_01>(this, select_animal_coroutine(s_animal_definition_01), ref m_coroutine_select_animal);
	}
	
	public override void on_stop_all_coroutines()
	{
		base.on_stop_all_coroutines();

		// A stopped coroutine never reaches its last line, so without this reset the click guards
		// would block every later click.
		m_coroutine_select_animal = null;
	}

	// *** VIRTUALS *** //

	protected override void on_show_start()
	{
		base.on_show_start();
		
		// Disable widget board.
		HUD.Bottom.toggle_board (false);
		
		// Display animal info.
		m_widget_animal_info_00.populate(s_animal_definition_00, false);
		m_widget_animal_info_01.populate(s_animal_definition_01, false);
	}
	
	// *** HELPERS *** //

	private IEnumerator select_animal_coroutine(AnimalDefinition definition)
	{
		// Show particles FX.
		NGUITools.SetActive(m_fx_select, true);
		
		// Compares by reference; if both statics hold the same definition, controller 00 plays for
		// either click.
		TweenController controller = (definition == s_animal_definition_00) ? m_tween_controller_00 : m_tween_controller_01;
		if (controller != null)
		{
			yield return TimeHelper.get_yield(controller.play());
		}

		// Display animal.
		m_widget_animal_info_selection.populate(definition, false);

		// Leaves the loop once loading ends or the animal's world object exists.
		while (m_widget_animal_info_selection.IsLoading && m_widget_animal_info_selection.WorldObjectAnimal == null)
		{
			yield return null;
		}
		
		// Active selection.
		yield return null;

		// Activated one frame after loading ends.
		NGUITools.SetActive(m_widget_animal_info_selection, true);

		// Update statistics.
		Animal animal = AnimalManager.create_animal(definition, AnimalSource.Tutorial);
		
		// Soft Currency.
		float delay = m_flyoff_delay;
		Choreography.Options flyoff_options = new Choreography.Options();
		flyoff_options.BezierOptions.Start = m_widget_animal_info_selection.WorldObjectAnimal.Top;
		flyoff_options.ShowDelay = delay;
		// The flyoff's length pushes back the per-second text: with a flyoff delay of 0.5 and a
		// returned 1.2, the text shows at 1.7.
		delay += FlyoffManager.show_flyoff<FlyoffCurrencySoftAnimal>(flyoff_options);
		
		// Soft Currency Per Second.
		FlyoffManager.show_flyoff<FlyoffTextUpCurrency>(
			new Choreography.Options()
			{
				ShowDelay = delay,
				BezierOptions = { Start = m_widget_animal_info_selection.WorldObjectAnimal.Top },
				Text = StringHelper.build_string(CurrencyType.Soft, animal.get_profit_per_second(animal.Level), 0, 2, true)
			}
		);

		yield return TimeHelper.get_yield(m_delay_idle);

		// Add to map.
		HabitatManager.assign_habitat(animal, HabitatType.GrasslandMeadow);

		ScreenMap screen = ScreenManager.get<ScreenMap>();
		if (screen != null)
		{
			WidgetMapSocketAnimal socket_animal = screen.get_socket(animal);

			if (socket_animal != null)
			{
				WorldObjectAnimal anim = socket_animal.WorldObjectAnimal;

				if (anim != null)
				{
					// Idle variations stay off on the new map animal; TutorialIntro_10 turns them
					// back on for the first animal when it is dismissed.
					anim.CanPlayIdleVariation = false;
				}
			}
		}

		// Show next step.
		dismiss(UISource.Tutorial);

		// Cleared only after dismiss, so clicks made during the sequence are still ignored.
		m_coroutine_select_animal = null;
	}
	
	// *** LISTENERS *** //
	
	private static void on_tutorial_dismiss_listener(TutorialBase tutorial)
	{
		// Only the dismissal of TutorialIntro_00 starts this step.
		if (tutorial is TutorialIntro_00)
		{
			// The dismiss comes once, so a busy map at that moment leaves the step to the
			// heartbeat, which tries again every second.
			TutorialManager.on_tutorial_heartbeat_event += on_tutorial_heartbeat_listener;
			unsubscribe_and_show();
		}
	}

	private static void on_tutorial_heartbeat_listener()
	{
		unsubscribe_and_show();
	}

	// *** STATICS *** //
	
	private static void unsubscribe_and_show()
	{
		// If the map is busy or another tutorial is up, the listeners stay subscribed, and the
		// heartbeat shows this step once the map is idle and no tutorial is up.
		if (!ScreenMap.IsMapIdle || TutorialManager.is_any_active())
		{
			return;
		}
		
		// Both listeners are removed together, so the heartbeat subscription added on dismiss
		// cannot outlive the show.
		TutorialBase.on_tutorial_dismiss_event -= on_tutorial_dismiss_listener;
		TutorialManager.on_tutorial_heartbeat_event -= on_tutorial_heartbeat_listener;
		
		TutorialManager.show<TutorialIntro_01>();
	}
}
