// The scene's data: what the scene file holds for each object's serialized fields (definitions,
// tuning values). It ships with the game as one JSON file a component type, 001_Internal/data/<Type>.json,
// and is read into the component's serialized fields here, as the engine's deserializer would.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using UnityEngine;

public static class SceneData
{
	public static string Folder = Path.Combine(AppContext.BaseDirectory, "data");

	static readonly JsonSerializerSettings SETTINGS = new JsonSerializerSettings {
		ContractResolver = new SerializedFields(),
		Converters = { new ChildComponents() },
	};

	static Transform s_owner, s_root;

	/// <summary>
	/// Reads the component's (or asset's) data file into its serialized fields, where there is one.
	/// "$children" lists components that stand on child objects of the component's own, which no
	/// field names (the scene holds them for GetComponentsInChildren).
	/// </summary>
	/// A base class's file holds what its subclasses share and is read first.
	public static void read(UnityEngine.Object target)
	{
		var types = new List<Type>();
		for (var t = target.GetType(); t != null && t.Assembly != typeof(MonoBehaviour).Assembly; t = t.BaseType) types.Insert(0, t);
		foreach (var type in types) {
			string path = Path.Combine(Folder, type.Name + ".json");
			if (File.Exists(path)) {
				s_owner = s_root = (target as Component)?.transform;
				populate(Newtonsoft.Json.Linq.JObject.Parse(File.ReadAllText(path)), target, JsonSerializer.Create(SETTINGS));
			}
		}
	}

	/// <summary>Reads the named data file (a prefab variant's or an asset's, say) into the component's (or asset's) serialized fields, where there is one.</summary>
	public static void read(UnityEngine.Object target, string name)
	{
		string path = Path.Combine(Folder, name + ".json");
		if (!File.Exists(path)) return;
		s_owner = s_root = (target as Component)?.transform;
		populate(Newtonsoft.Json.Linq.JObject.Parse(File.ReadAllText(path)), target, JsonSerializer.Create(SETTINGS));
	}

	static void populate(Newtonsoft.Json.Linq.JObject data, object target, JsonSerializer serializer)
	{
		var children = data["$children"];
		data.Remove("$children");
		if (children != null) {
			foreach (var child in children) Scenes.wire((Component)serializer.Deserialize(child.CreateReader(), typeof(Component)), Scenes.DEPTH - 1);
		}
		// "$components" stand on the component's own object beside it (what GetComponents reads there, a product's gifts).
		var components = data["$components"];
		data.Remove("$components");
		if (components != null) {
			foreach (Newtonsoft.Json.Linq.JObject other in components) {
				var component = ((Component)target).gameObject.AddComponent(ChildComponents.type((string)other["$component"]));
				other.Remove("$component");
				populate(other, component, serializer);
				Scenes.wire(component, Scenes.DEPTH - 1);
			}
		}
		// An Animation's clips (the engine's serialized m_Animations) are its states, each under its clip's name.
		var clips = data["m_Animations"];
		data.Remove("m_Animations");
		if (clips != null) {
			foreach (var clip in clips.ToObject<AnimationClip[]>(serializer)) ((Animation)target).AddClip(clip, clip.name);
		}
		if (data.HasValues) serializer.Populate(data.CreateReader(), target);
	}

	/// <summary>
	/// A component that the data holds (a product, say) stands on a child object of its own, as in the
	/// scene; "$component" names its class where the field's type is a base class, "$active": false
	/// marks an object saved inactive (a game object field may hold just that). A game object that an
	/// asset holds is a prefab with that component. A list of components (or game objects) stands on
	/// children of their own, wired as "$children" are; the list "$children" is the components of its
	/// type that the data already put under the owner (a list the editor fills from the prefab's
	/// children). "$component" may name a UI toolkit class too. A string in place of a component names
	/// an object that the data file's owner already holds (its path under the owner): a reference to an
	/// object that is not the referrer's own child.
	/// </summary>
	class ChildComponents : JsonConverter
	{
		/// <summary>The class a "$component" names, in the game, its library or the UI toolkit (a tween, say).</summary>
		internal static Type type(string name) { return typeof(Main).Assembly.GetType(name) ?? typeof(AppInfo).Assembly.GetType(name) ?? typeof(UIWidget).Assembly.GetType(name) ?? typeof(Component).Assembly.GetType("UnityEngine." + name); }

		public override bool CanConvert(Type type) { return typeof(Component).IsAssignableFrom(type) || type == typeof(GameObject) || (type.IsArray && (typeof(Component).IsAssignableFrom(type.GetElementType()) || type.GetElementType() == typeof(GameObject))); }

		public override object ReadJson(JsonReader reader, Type type, object existing, JsonSerializer serializer)
		{
			if (type.IsArray) {
				var list = Newtonsoft.Json.Linq.JToken.Load(reader);
				var element = type.GetElementType();
				var items = list.Type == Newtonsoft.Json.Linq.JTokenType.String && (string)list == "$children"
					? s_owner.GetComponentsInChildren(element, true).Cast<object>().ToList()
					: list.Select(item => ReadJson(item.CreateReader(), element, null, serializer)).Select(item => item is Component ? Scenes.wire((Component)item, Scenes.DEPTH - 1) : item).ToList();
				var array = Array.CreateInstance(element, items.Count);
				for (int i = 0; i < items.Count; i++) array.SetValue(items[i], i);
				return array;
			}
			if (reader.TokenType == JsonToken.String) return s_root.Find((string)reader.Value).GetComponent(type);
			var data = Newtonsoft.Json.Linq.JObject.Load(reader);
			bool is_game_object = type == typeof(GameObject);
			var name = (string)data["$component"];
			if (name != null) {
				type = ChildComponents.type(name);
				data.Remove("$component");
			}
			var active = data["$active"];
			data.Remove("$active");
			var position = data["$position"];
			data.Remove("$position");
			var child = s_owner == null && is_game_object ? EngineLoop.CreatePrefab(type.Name) : new GameObject(type.Name);
			child.transform.SetParent(s_owner, false);
			if (active != null) child.SetActive((bool)active);
			if (position != null) child.transform.localPosition = position.ToObject<Vector3>(serializer);
			// A transform is the child object's own (the engine adds none beside it); a plain game
			// object (one that names no component) is only the object.
			var component = type == typeof(Transform) ? child.transform : is_game_object && name == null ? null : child.AddComponent(type);
			var owner = s_owner;
			s_owner = child.transform;
			populate(data, component, serializer);
			s_owner = owner;
			return is_game_object ? (object)child : component;
		}

		public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) { throw new NotSupportedException(); }
	}

	/// <summary>The fields the engine serializes: public ones and those marked SerializeField (of an engine value or asset, its public members).</summary>
	class SerializedFields : DefaultContractResolver
	{
		protected override List<MemberInfo> GetSerializableMembers(Type type)
		{
			// An engine value (a curve and its keys, say), asset (a clip's name and length) or component (a collider's size) is held by its public members.
			if (type.Assembly == typeof(MonoBehaviour).Assembly && !typeof(MonoBehaviour).IsAssignableFrom(type)) return base.GetSerializableMembers(type);
			var members = new List<MemberInfo>();
			for (var t = type; t != null && t != typeof(object) && t.Assembly != typeof(MonoBehaviour).Assembly; t = t.BaseType) {
				members.AddRange(t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.Where(f => f.IsPublic || f.IsDefined(typeof(SerializeField))));
			}
			return members;
		}

		protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization serialization)
		{
			var property = base.CreateProperty(member, serialization);
			property.Readable = property.Writable = true;
			return property;
		}

		protected override JsonObjectContract CreateObjectContract(Type type)
		{
			var contract = base.CreateObjectContract(type);
			// A class without a parameterless constructor is made without running one, as the engine's deserializer does.
			contract.DefaultCreator = () => type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
				? Activator.CreateInstance(type, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
			return contract;
		}
	}
}
