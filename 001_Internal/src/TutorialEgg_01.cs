
/// <summary>
/// Second step of the egg chain. It is shown when TutorialEgg_00 is dismissed, and it creates a new
/// tutorial egg box for the player instead of searching the board. The box's egg definition comes
/// from the rarity in ABVariables.TUTORIAL_EGG_RARITY, and if no definition matches that egg type,
/// a random definition is used.
/// </summary>
public class TutorialEgg_01 : TutorialEgg
{
	public static void register()
	{
		if (TutorialManager.is_complete<TutorialEgg_01>())
		{
			return;
		}

		TutorialBase.on_tutorial_dismiss_event += on_tutorial_dismiss_listener;
		return;
	}

	protected override void add_listeners()
	{
		base.add_listeners();
		BoardManager.on_egg_box_opened_event += on_egg_box_opened_listener;
		return;
	}

	protected override void remove_listeners()
	{
		base.remove_listeners();
		BoardManager.on_egg_box_opened_event -= on_egg_box_opened_listener;
		return;
	}

	/// <summary>
	/// Each call creates a box on the board, and TutorialEgg.on_show_start calls it once per show.
	/// </summary>
	protected override EggBox get_egg_box()
	{
		EggType egg_type = EnumHelper.get_egg_type(ABVariables.TUTORIAL_EGG_RARITY.Value);
		EggDefinition egg_definition = EggManager.get_definition(egg_type);

		if (egg_definition == null)
		{
			egg_definition = EggManager.get_definition_random();
		}

		return BoardManager.create_egg_box(egg_definition, EggSource.TutorialBox);
	}

	private static void on_tutorial_dismiss_listener(TutorialBase tutorial)
	{
		if (tutorial is TutorialEgg_00)
		{
			unsubscribe_and_show();
		}

		return;
	}

	private void on_egg_box_opened_listener(BoardSocket board_socket, EggBox egg_box, Egg egg, OpenType open_type)
	{
		// Opening a box changes what sits on the board, so the highlight is reverted and turned on
		// again for the new layout.
		revert_interaction();
		set_interaction_active();
		return;
	}

	private static void unsubscribe_and_show()
	{
		// Removing the subscription first keeps later dismissals from showing this tutorial again.
		TutorialBase.on_tutorial_dismiss_event -= on_tutorial_dismiss_listener;
		TutorialManager.show<TutorialEgg_01>();
		return;
	}
}
