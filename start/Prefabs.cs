// The prefabs that the game loads through ResourceManager by a ResourceID's file path (screens,
// popups, toasts, flyoffs, widgets, tutorials, world objects). There is no art: each prefab is a
// blank placeholder, a game object with the component its path names, that component's scene data
// (001_Internal/data/<Type>.json), plain child objects for its empty scene references and the buttons
// that call its click handlers, as the prefab asset would hold them. Every ResourceID in the scene data names its prefab by the last
// segment of its path: the class name ("UI/Screens/ScreenSettings"), or the class name and an
// underscore and a variant ("World/Animals/WorldObjectAnimal_Lion"), whose own data file
// (001_Internal/data/<Class>_<variant>.json), where there is one, is read after its class's. A path that
// names no component class stays unregistered (Resources.Load answers null, as for a missing asset).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json.Linq;
using UnityEngine;

public static class Prefabs
{
	static readonly Dictionary<string, Type> s_components = typeof(Main).Assembly.GetTypes()
		.Where(t => typeof(Component).IsAssignableFrom(t) && !t.IsAbstract && !t.IsGenericTypeDefinition)
		.ToDictionary(t => t.Name);

	/// <summary>The row of each prefab's buttons on the screen, in the order the prefabs are made.</summary>
	static readonly Dictionary<string, int> s_rows = new Dictionary<string, int>();

	/// <summary>Registers a prefab for each ResourceID path held in the scene data.</summary>
	public static void register()
	{
		if (!Directory.Exists(SceneData.Folder)) return;
		var paths = new HashSet<string>();
		foreach (var file in Directory.GetFiles(SceneData.Folder, "*.json")) {
			foreach (var token in ((JContainer)JToken.Parse(File.ReadAllText(file))).DescendantsAndSelf()) {
				var property = token as JProperty;
				if (property != null && property.Name == "m_file_path" && property.Value.Type == JTokenType.String) {
					paths.Add((string)property.Value);
				}
			}
		}
		foreach (var path in paths) {
			var type = component_type(path);
			if (type != null) {
				EngineLoop.RegisterResource(path, () => create(path, type));
			}
		}
	}

	/// <summary>The class the path's last segment names, or the longest part of it before an underscore that does.</summary>
	static Type component_type(string path)
	{
		string name = path.Substring(path.LastIndexOf('/') + 1);
		for (;;) {
			Type type;
			if (s_components.TryGetValue(name, out type)) return type;
			int underscore = name.LastIndexOf('_');
			if (underscore <= 0) return null;
			name = name.Substring(0, underscore);
		}
	}

	/// <summary>
	/// A UI object (screen, popup, tutorial) is saved inactive, as its show() activates it; anything
	/// else is active and wakes when instantiated.
	/// </summary>
	static GameObject create(string path, Type type)
	{
		string name = path.Substring(path.LastIndexOf('/') + 1);
		var prefab = EngineLoop.CreatePrefab(name);
		var component = prefab.AddComponent(type);
		SceneData.read(component);
		// A variant's own file holds what that prefab holds beyond its class's (an egg's type, say).
		if (name != type.Name) SceneData.read(component, name);
		Scenes.wire(component, Scenes.DEPTH);
		// A UI prefab lies on the UI layer, a world object's on the map layer, as the assets are saved.
		NGUITools.SetLayer(prefab, LayerMask.NameToLayer(path.StartsWith("UI/") ? "UI" : "Map"));
		// A world object's handlers are called by the UI event fields of its model, not by buttons.
		// The widgets that the data makes under the component (a shop row's products) hold theirs after its own.
		if (!(component is WorldObjectBase)) {
			int slot = 0;
			foreach (var ui in prefab.GetComponentsInChildren<MonoBehaviour>(true)) if (ui == component || ui is UIBase || ui is WidgetBase) slot = add_buttons(name, ui, slot);
		}
		// The move mode's overlay stands in front of its socket's collider: its own collider holds its on_click button, where a touch on the socket lands, and a UIDragScrollView (the map's scroll view above it, found once it shows) that takes a drag begun there to the map.
		if (component is WidgetMapOverlay) add_collider_button((MonoBehaviour)component).AddComponent<UIDragScrollView>();
		if (component is UIBase) {
			prefab.SetActive(false);
		}
		return prefab;
	}

	/// <summary>A map widget's own collider (its m_collider) holds the button that calls its on_click; answers the collider's object.</summary>
	internal static GameObject add_collider_button(MonoBehaviour component)
	{
		var collider = ((Component)Scenes.get(component, "m_collider")).gameObject;
		collider.AddComponent<UIButton>().onClick.Add(new EventDelegate(component, "on_click"));
		return collider;
	}

	/// <summary>
	/// The prefab's buttons: one for each public on_..._click handler that the component's class
	/// declares, or where it declares none, that the nearest class above it declares of its own
	/// (TutorialBase's text tap; not UIBase's social, offer-wall and video handlers, which only the
	/// classes that override them have buttons for); a screen or popup also closes with
	/// on_dismiss_click. Each is a UIButton (the class's m_button_X field for on_X_click, or the
	/// button of the widget that field holds, where it has one) whose onClick calls the handler
	/// (and onUnavailableClick on_X_unavailable_click), with a BoxCollider that a touch through
	/// UICamera hits. Nothing is drawn: each prefab's buttons stand in a row of their own, 0.007
	/// apart from the top of the UI's screen (y -1..1, where the game keeps a tutorial's
	/// highlighted target), apart from every other prefab's (a scene object's, under its path).
	/// The buttons of the widgets under the prefab's component take the slots after its own (from
	/// slot), twenty to a row; answers the next free slot.
	/// </summary>
	internal static int add_buttons(string name, MonoBehaviour component, int slot = 0)
	{
		var handlers = new List<string>();
		for (var t = component.GetType(); handlers.Count == 0 && t != typeof(UIBase) && t.Assembly == typeof(Main).Assembly; t = t.BaseType) {
			handlers.AddRange(t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly)
				.Where(m => m.Name.StartsWith("on_") && m.Name.EndsWith("_click") && m.GetParameters().Length == 0
					&& (t == component.GetType() || m.GetBaseDefinition().DeclaringType != typeof(UIBase)))
				.Select(m => m.Name));
		}
		if ((component is ScreenBase || component is PopupBase) && !handlers.Contains("on_dismiss_click")) handlers.Add("on_dismiss_click");
		var clicks = handlers.Where(h => !h.EndsWith("_unavailable_click")).ToList();
		// The map's widgets (which move and scale with what they stand on) are behind the UI: the
		// raycast takes the nearest of the colliders under a touch.
		float z = component is WidgetMap ? 10f : 0f;
		for (int i = 0; i < clicks.Count; i++, slot++) {
			string row = slot < 20 ? name : name + "/" + slot / 20;
			if (!s_rows.ContainsKey(row)) s_rows[row] = s_rows.Count;
			FieldInfo field = null;
			for (var t = component.GetType(); field == null && t != null; t = t.BaseType) field = t.GetField("m_button_" + clicks[i].Substring(3, Math.Max(0, clicks[i].Length - 9)), BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly);
			var button = (field?.GetValue(component) as Component)?.GetComponentInChildren<UIButton>(true) ?? new GameObject(clicks[i]).AddComponent<UIButton>();
			if (button.transform.parent == null) button.transform.SetParent(component.transform, false);
			button.transform.position = component.transform.TransformPoint(new Vector3(-0.54f + 0.054f * (slot % 20), 0.98f - 0.007f * s_rows[row], z));
			button.gameObject.AddComponent<BoxCollider>().size = new Vector3(0.05f, 0.006f, 1f);
			button.onClick.Add(new EventDelegate(component, clicks[i]));
			if (handlers.Contains(clicks[i].Replace("_click", "_unavailable_click"))) button.onUnavailableClick.Add(new EventDelegate(component, clicks[i].Replace("_click", "_unavailable_click")));
		}
		return slot;
	}
}
