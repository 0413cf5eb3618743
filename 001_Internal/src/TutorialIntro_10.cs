/// <summary>
/// Last intro step, shown straight after TutorialIntro_09 is dismissed. On dismiss it takes the
/// first animal in the collection, finds that animal's map socket, and turns idle variations back
/// on for its world object. This undoes what TutorialIntro_01 switched off. A missing map, socket
/// or world object makes it return with no change.
/// </summary>
public class TutorialIntro_10 : TutorialBase
{
	public static void register()
	{
		if (TutorialManager.is_complete<TutorialIntro_10>())
		{
			return;
		}

		TutorialBase.on_tutorial_dismiss_event += on_tutorial_dismiss_listener;
	}
	
	protected override void on_dismiss_start()
	{
		base.on_dismiss_start();
		
		// Animals.
		Animal animal = AnimalManager.get_animal_collection().first();

		// Map.
		ScreenMap map = ScreenManager.get<ScreenMap>();
		if (map == null)
		{
			return;
		}

		// Socket.
		WidgetMapSocketAnimal socket = map.get_socket(animal);
		if (socket == null)
		{
			return;
		}
		
		// Animal.
		WorldObjectAnimal world_object_animal = socket.WorldObjectAnimal;
		if (world_object_animal != null)
		{
			world_object_animal.CanPlayIdleVariation = true;
		}
	}

	// *** LISTENERS *** //
	
	private static void on_tutorial_dismiss_listener(TutorialBase tutorial)
	{
		if (tutorial is TutorialIntro_09)
		{
			unsubscribe_and_show();
		}
	}
	
	// *** STATICS *** //
	
	private static void unsubscribe_and_show()
	{
		TutorialBase.on_tutorial_dismiss_event -= on_tutorial_dismiss_listener;
		
		TutorialManager.show<TutorialIntro_10>();
	}
}
