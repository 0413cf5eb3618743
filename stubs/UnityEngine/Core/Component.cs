// Stand-in for the engine's Component (the base of everything attached to a GameObject) and
// Behaviour (a component that can be enabled and disabled).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject m_game_object;

		internal void attach(GameObject go) { m_game_object = go; }

		public GameObject gameObject { get { return m_game_object; } }
		public Transform transform { get { return m_game_object != null ? m_game_object.m_transform : null; } }

		public override string name
		{
			get { return m_game_object != null ? m_game_object.name : base.name; }
			set { if (m_game_object != null) m_game_object.name = value; else base.name = value; }
		}

		public string tag
		{
			get { return m_game_object.tag; }
			set { m_game_object.tag = value; }
		}

		public bool CompareTag(string tag) { return m_game_object.CompareTag(tag); }

		public Component GetComponent(Type type) { return m_game_object.GetComponent(type); }
		public T GetComponent<T>() { return m_game_object.GetComponent<T>(); }
		public Component GetComponent(string type) { return m_game_object.GetComponent(type); }
		public bool TryGetComponent<T>(out T component) { return m_game_object.TryGetComponent(out component); }
		public Component[] GetComponents(Type type) { return m_game_object.GetComponents(type); }
		public T[] GetComponents<T>() { return m_game_object.GetComponents<T>(); }
		public void GetComponents<T>(List<T> results) { m_game_object.GetComponents(results); }
		public T GetComponentInChildren<T>() { return m_game_object.GetComponentInChildren<T>(); }
		public T GetComponentInChildren<T>(bool includeInactive) { return m_game_object.GetComponentInChildren<T>(includeInactive); }
		public Component GetComponentInChildren(Type type) { return m_game_object.GetComponentInChildren(type); }
		public Component GetComponentInChildren(Type type, bool includeInactive) { return m_game_object.GetComponentInChildren(type, includeInactive); }
		public T[] GetComponentsInChildren<T>() { return m_game_object.GetComponentsInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return m_game_object.GetComponentsInChildren<T>(includeInactive); }
		public void GetComponentsInChildren<T>(List<T> results) { m_game_object.GetComponentsInChildren(results); }
		public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) { m_game_object.GetComponentsInChildren(includeInactive, results); }
		public Component[] GetComponentsInChildren(Type type) { return m_game_object.GetComponentsInChildren(type); }
		public Component[] GetComponentsInChildren(Type type, bool includeInactive) { return m_game_object.GetComponentsInChildren(type, includeInactive); }
		public T GetComponentInParent<T>() { return m_game_object.GetComponentInParent<T>(); }
		public T GetComponentInParent<T>(bool includeInactive) { return m_game_object.GetComponentInParent<T>(includeInactive); }
		public Component GetComponentInParent(Type type) { return m_game_object.GetComponentInParent(type); }
		public T[] GetComponentsInParent<T>() { return m_game_object.GetComponentsInParent<T>(); }
		public T[] GetComponentsInParent<T>(bool includeInactive) { return m_game_object.GetComponentsInParent<T>(includeInactive); }

		public void SendMessage(string methodName) { m_game_object.SendMessage(methodName); }
		public void SendMessage(string methodName, object value) { m_game_object.SendMessage(methodName, value); }
		public void SendMessage(string methodName, SendMessageOptions options) { m_game_object.SendMessage(methodName, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options) { m_game_object.SendMessage(methodName, value, options); }
		public void BroadcastMessage(string methodName) { m_game_object.BroadcastMessage(methodName); }
		public void BroadcastMessage(string methodName, object parameter) { m_game_object.BroadcastMessage(methodName, parameter); }
		public void BroadcastMessage(string methodName, SendMessageOptions options) { m_game_object.BroadcastMessage(methodName, options); }
		public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options) { m_game_object.BroadcastMessage(methodName, parameter, options); }
		public void SendMessageUpwards(string methodName) { m_game_object.SendMessageUpwards(methodName); }
		public void SendMessageUpwards(string methodName, object value) { m_game_object.SendMessageUpwards(methodName, value); }
		public void SendMessageUpwards(string methodName, object value, SendMessageOptions options) { m_game_object.SendMessageUpwards(methodName, value, options); }

		// ---- lifecycle hooks, driven by GameObject and EngineLoop ----
		/// <summary>The object became active in the hierarchy (or the component was added to an active one).</summary>
		internal virtual void engine_activate() {}

		/// <summary>The object stopped being active in the hierarchy.</summary>
		internal virtual void engine_deactivate() {}

		/// <summary>The component is being destroyed (its OnDisable, if due, has already run).</summary>
		internal virtual void engine_destroy() {}

		internal override void destroy_now()
		{
			if (m_destroyed) return;
			if (this is Transform)
			{
				Debug.LogError("Can't destroy Transform component of '" + name + "'.");
				return;
			}
			if (m_game_object != null && m_game_object.activeInHierarchy) engine_deactivate();
			engine_destroy();
			if (m_game_object != null) m_game_object.m_components.Remove(this);
			m_destroyed = true;
		}
	}

	public class Behaviour : Component
	{
		internal bool m_enabled = true;

		public bool enabled
		{
			get { return m_enabled; }
			set
			{
				if (m_enabled == value) return;
				m_enabled = value;
				if (m_destroyed || m_game_object == null || EngineLoop.is_building) return;
				if (m_game_object.activeInHierarchy) enabled_changed(value);
			}
		}

		public bool isActiveAndEnabled
		{
			get { return !m_destroyed && m_enabled && m_game_object != null && m_game_object.activeInHierarchy; }
		}

		internal virtual void enabled_changed(bool value) {}
	}
}
