// The prefabs that the game loads through ResourceManager by a ResourceID's file path (screens,
// popups, toasts, flyoffs, widgets, tutorials, world objects). There is no art: each prefab is a
// blank placeholder, a game object with the component its path names, that component's scene data
// (001_Internal/data/<Type>.json) and plain child objects for its empty scene references, as the
// prefab asset would hold them. Every ResourceID in the scene data names its prefab by the last
// segment of its path: the class name ("UI/Screens/ScreenSettings"), or the class name and an
// underscore and a variant ("World/Animals/WorldObjectAnimal_Lion"), whose own data file
// (001_Internal/data/<Class>_<variant>.json), where there is one, is read after its class's. A path that
// names no component class stays unregistered (Resources.Load answers null, as for a missing asset).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;

public static class Prefabs
{
	static readonly Dictionary<string, Type> s_components = typeof(Main).Assembly.GetTypes()
		.Where(t => typeof(Component).IsAssignableFrom(t) && !t.IsAbstract && !t.IsGenericTypeDefinition)
		.ToDictionary(t => t.Name);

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
		if (component is UIBase) {
			prefab.SetActive(false);
		}
		return prefab;
	}
}
