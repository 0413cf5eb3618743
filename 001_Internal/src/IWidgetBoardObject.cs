using UnityEngine;

/// <summary>
/// Contract for a board object widget: bounds, center, state, layer, UI camera, pooling and
/// per-socket update.
/// </summary>
public interface IWidgetBoardObject
{
	Bounds Bounds { get; }
	Vector3 Center { get; }
	WidgetBoardObjectState State { get;}
	Transform transform { get; }
	WidgetBoardObject WidgetBoardObject { get; }

	int get_layer();
	Camera get_ui_camera();
	
	/// <summary>
	/// Called with no argument, send_to_recycling is true.
	/// </summary>
	void return_to_pool(bool send_to_recycling=true);
	void set_state(WidgetBoardObjectState state);
	void update(WidgetBoardSocket socket);
}
