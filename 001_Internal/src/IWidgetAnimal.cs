/*
 * Contract for a widget showing an animal: portrait, rarity, render target and world object, with
 * methods to set, refresh or remove that world object.
 */
using UnityEngine;

public interface IWidgetAnimal
{
	Transform AttachPointWorldObject { get; }
	bool IsLoading { get; }
	WidgetIcon2D Portrait { get; }
	string PortraitName { get; }
	Rarity Rarity { get; }
	RenderQueueTarget RenderTarget { get; }
	WorldObjectAnimal WorldObjectAnimal { get; }
	ResourceID WorldObjectID { get; }
	
	void refresh_world_object_animal();
	void remove_world_object_animal();
	/// <summary>
	/// May be called with no argument, which passes null.
	/// </summary>
	void set_world_object_animal(WorldObjectAnimal world_object=null);
}
