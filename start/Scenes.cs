// The objects that the game's two scenes hold and the assets that the game loads from Resources,
// built in code as the engine would load them. Scene references that the scene data would set are
// wired to plain objects made for them: nothing here stands in for the game's logic.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public static class Scenes
{
	public const string LOADING = "Loading";
	public const string MAIN = "Main";

	/// <summary>How deep the scene references are wired: a screen's scroll view's grid is three objects down.</summary>
	internal const int DEPTH = 4;

	const BindingFlags FIELDS = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

	public static void register()
	{
		EngineLoop.ResourcesPath = System.IO.Path.Combine(AppContext.BaseDirectory, "Resources");
		register_assets();
		Prefabs.register();
		EngineLoop.RegisterScene(LOADING, build_loading);
		EngineLoop.RegisterScene(MAIN, build_main);
	}

	/// <summary>The assets under the game's Resources folders.</summary>
	static void register_assets()
	{
		asset<AppInfo>(AppInfo.APP_INFO_FILENAME, info => {
			set(info, "m_version", 1.0f);
			set(info, "m_version_string", "1.0");
			set(info, "m_revision", 1);
			set(info, "m_revision_string", "1");
		});
		asset<AdSystemConfig>(AdSystemConfig.ASSET_FILE_NAME, null);
		asset<URLData>(URLData.ASSET_FILE_NAME, null);
		asset<AppIDs>(AppIDs.ASSET_FILE_NAME, null);
		asset<AppIDs>(AppIDs_UnitTest.ASSET_FILE_NAME, ids => SceneData.read(ids, AppIDs_UnitTest.ASSET_FILE_NAME));
		asset<NotificationManagerSettings>(NotificationManagerSettings.NOTIFICATION_SETTINGS_FILENAME, null);
		asset<AchievementsAdapterConfig>(AchievementsAdapterConfig.ASSET_FILE_NAME, null);
		asset<GCGooglePlayGamesManager>(GCGooglePlayGamesManager.GAMES_MANAGER_NAME, null);
		text("Localization", "Resources/Localization.csv");
		prefab<IAPManager>(IAPManager.IAP_ASSET_NAME);
		prefab<GCFacebookManager>(GCFacebookManager.FACEBOOK_MANAGER_NAME);
		NetworkAssets.register();
	}

	static void build_loading()
	{
		add_camera();
		var logic = add<LoadingSceneLogic>();
		set(logic, "m_scene_name", MAIN);
		set(logic, "m_advertiser_id_timeout", 5);
		set(logic, "m_leanplum_start_timeout", 5);
		set(logic, "m_leanplum_download_timeout", 10);
	}

	static void build_main()
	{
		add_camera();
		foreach (var type in typeof(Main).Assembly.GetTypes()) {
			if (!type.IsAbstract && is_manager(type)) {
				var manager = new GameObject(type.Name).AddComponent(type);
				SceneData.read(manager);
				wire(manager, DEPTH);
				// The scene's objects stand under its UI root, on the UI layer (whose camera the game
				// measures screen positions with: a drag above the board, say).
				NGUITools.SetLayer(manager.gameObject, LayerMask.NameToLayer("UI"));
				// The HUD (its widgets, the game menu, the Toaster's toasts) and the welcome-back popup hold their buttons, as a blank prefab does.
				if (manager is UIManager || manager is PopupManager) {
					foreach (var ui in manager.GetComponentsInChildren<MonoBehaviour>(true)) {
						if (ui is UIBase || ui is WidgetBase) Prefabs.add_buttons(ui.get_hierarchy(), ui);
					}
				}
				// The map's sockets (an animal's, an empty one, the nest) hold their on_click button on their own collider, where a touch on what stands on them lands; the collider's UIDragScrollView still takes a drag begun there to the map.
				foreach (var socket in manager.GetComponentsInChildren<WidgetMapSocket>(true)) Prefabs.add_collider_button(socket);
			}
		}
	}

	static bool is_manager(Type type)
	{
		for (var t = type.BaseType; t != null; t = t.BaseType) {
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(ManagerSingleton<>)) return true;
		}
		return false;
	}

	static Camera add_camera()
	{
		var camera = add<Camera>();
		camera.gameObject.tag = "MainCamera";
		// The scene's camera turns touches into the UI's presses and clicks.
		camera.gameObject.AddComponent<UICamera>();
		return camera;
	}

	static T add<T>() where T : Component
	{
		return wire(new GameObject(typeof(T).Name).AddComponent<T>(), DEPTH);
	}

	static void asset<T>(string name, Action<T> fill) where T : ScriptableObject
	{
		EngineLoop.RegisterResource(name, () => {
			var asset = ScriptableObject.CreateInstance<T>();
			asset.name = name;
			SceneData.read(asset);
			fill?.Invoke(asset);
			return asset;
		});
	}

	/// <summary>A text asset: a file of the scene data folder.</summary>
	static void text(string name, string file)
	{
		EngineLoop.RegisterResource(name, () => new TextAsset(System.IO.File.ReadAllBytes(System.IO.Path.Combine(SceneData.Folder, file))) { name = name });
	}

	static void prefab<T>(string name) where T : Component
	{
		EngineLoop.RegisterResource(name, () => {
			var prefab = EngineLoop.CreatePrefab(name);
			wire(prefab.AddComponent<T>(), DEPTH);
			return prefab;
		});
	}

	/// <summary>
	/// Gives each serialized scene reference of the component that is still empty (a game object,
	/// transform or component) a plain child object of its own, named after the field, as the scene
	/// would hold it; the references of those go the given depth further. A serializable class that
	/// the component nests (the engine's serializer fills those too) has its references wired the
	/// same way, on the component's object. A UI component's object starts inactive. A component
	/// made so gets its scene data too. Each is marked validated, as the editor saves it.
	/// </summary>
	internal static T wire<T>(T component, int depth) where T : Component
	{
		// The editor's validation marks every object saved in a scene or prefab (UIBase shows only those).
		if (component is ValidationBehavior) set(component, "m_is_validated", true);
		if (depth <= 0) return component;
		wire(component, component, depth);
		return component;
	}

	static void wire(Component component, object target, int depth)
	{
		for (var t = target.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType) {
			foreach (var f in t.GetFields(FIELDS)) {
				if (!(f.IsPublic || f.IsDefined(typeof(SerializeField)))) continue;
				var nested = f.GetValue(target);
				if (nested != null && is_nested_class(f.FieldType)) {
					wire(component, nested, depth);
					continue;
				}
				var value = nested as UnityEngine.Object;
				if (value != null) {
					// A child that the scene data made has its own references wired as well.
					var made = value as Component;
					if (made != null && made.transform.parent == component.transform) wire(made, depth - 1);
					continue;
				}
				var child = new GameObject(f.Name.TrimStart('m', '_'));
				child.transform.SetParent(component.transform, false);
				if (f.FieldType == typeof(GameObject)) f.SetValue(target, child);
				else if (f.FieldType == typeof(Transform)) f.SetValue(target, child.transform);
				else if (typeof(Component).IsAssignableFrom(f.FieldType) && !f.FieldType.IsAbstract) {
					// A screen, popup or HUD part waits inactive in the scene until the game shows it (UIBase.show).
					if (typeof(UIBase).IsAssignableFrom(f.FieldType)) child.SetActive(false);
					var reference = child.AddComponent(f.FieldType);
					SceneData.read(reference);
					f.SetValue(target, wire(reference, depth - 1));
				}
				else UnityEngine.Object.DestroyImmediate(child);
			}
		}
	}

	/// <summary>A serializable class of the game's own (not an engine object or a list), which the engine's serializer fills in place.</summary>
	static bool is_nested_class(Type type)
	{
		return type.IsClass && type.IsSerializable && !type.IsArray && !typeof(UnityEngine.Object).IsAssignableFrom(type)
			&& (type.Assembly == typeof(Main).Assembly || type.Assembly == typeof(AppInfo).Assembly);
	}

	/// <summary>Sets a serialized field, as the scene's data would.</summary>
	internal static void set(object target, string field, object value)
	{
		find(target, field).SetValue(target, value);
	}

	/// <summary>Reads a serialized field.</summary>
	internal static object get(object target, string field)
	{
		return find(target, field).GetValue(target);
	}

	static FieldInfo find(object target, string field)
	{
		for (var t = target.GetType(); t != null; t = t.BaseType) {
			var f = t.GetField(field, FIELDS);
			if (f != null) return f;
		}
		throw new MissingFieldException(target.GetType().Name, field);
	}
}
