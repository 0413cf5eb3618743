// Part of the engine stand-in: Object.Instantiate. Clones a game object tree (or a component's
// tree, or an asset), copies what the engine's serializer keeps, remaps references into the
// cloned tree, then wakes the clone (Awake/OnEnable) if it is active.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	internal static class ObjectCloner
	{
		internal static Object Clone(Object original, Transform parent, bool world_space, Vector3? position, Quaternion? rotation)
		{
			if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");

			GameObject source_go = original as GameObject;
			if (source_go == null && original is Component) source_go = ((Component)original).gameObject;

			if (source_go == null)
			{
				Object copy = original.clone_memberwise();
				copy.name = original.name + "(Clone)";
				ScriptableObject so = copy as ScriptableObject;
				if (so != null)
				{
					Serializer.copy(original, copy, new Dictionary<Object, Object>());
					so.wake();
				}
				return copy;
			}

			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			List<(Component source, Component clone)> pairs = new List<(Component, Component)>();
			GameObject root = clone_tree(source_go, null, map, pairs);
			root.name = source_go.name + "(Clone)";

			foreach (var pair in pairs) Serializer.copy(pair.source, pair.clone, map);

			if (parent != null) root.transform.SetParent(parent, world_space);
			if (position.HasValue) root.transform.position = position.Value;
			if (rotation.HasValue) root.transform.rotation = rotation.Value;

			// The root was made inactive while it was assembled; this wakes it as the engine does.
			root.SetActive(source_go.activeSelf);

			return map[original];
		}

		private static GameObject clone_tree(GameObject source, Transform parent, Dictionary<Object, Object> map, List<(Component, Component)> pairs)
		{
			GameObject clone = new GameObject(source.name);
			if (parent == null) clone.m_active_self = false;
			else clone.m_active_self = source.activeSelf;
			clone.layer = source.layer;
			clone.tag = source.tag;
			map[source] = clone;

			Transform st = source.transform;
			Transform ct = clone.transform;
			if (parent != null)
			{
				ct.m_parent = parent;
				parent.m_children.Add(ct);
			}
			ct.localPosition = st.localPosition;
			ct.localRotation = st.localRotation;
			ct.localScale = st.localScale;
			map[st] = ct;

			foreach (Component c in source.m_components)
			{
				if (c is Transform || c.m_destroyed) continue;
				Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
				copy.attach(clone);
				Behaviour b = c as Behaviour;
				if (b != null) ((Behaviour)copy).m_enabled = b.m_enabled;
				clone.m_components.Add(copy);
				EngineLoop.component_added(copy);
				map[c] = copy;
				pairs.Add((c, copy));
			}

			foreach (Transform child in st.m_children)
			{
				if (!child.m_game_object.m_destroyed) clone_tree(child.m_game_object, ct, map, pairs);
			}
			return clone;
		}
	}
}
