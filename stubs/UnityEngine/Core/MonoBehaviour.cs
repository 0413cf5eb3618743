// Stand-in for the engine's MonoBehaviour: the base of the game's scripts. The engine's callbacks
// (Awake, OnEnable, Start, Update, LateUpdate, OnDisable, OnDestroy, OnApplication*) are found by
// reflection and called by GameObject activation and by EngineLoop; coroutines run through
// EngineLoop's frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		internal bool m_awoken;
		internal bool m_on_enable_called;
		internal bool m_started;

		// ---- lifecycle ----
		internal override void engine_activate()
		{
			if (m_destroyed) return;
			if (!m_awoken)
			{
				m_awoken = true;
				EngineLoop.behaviour_awoken(this);
				Messages.call(this, "Awake");
				if (m_destroyed || !m_game_object.activeInHierarchy) return;
			}
			if (m_enabled && !m_on_enable_called)
			{
				m_on_enable_called = true;
				Messages.call(this, "OnEnable");
			}
		}

		internal override void engine_deactivate()
		{
			if (m_on_enable_called)
			{
				m_on_enable_called = false;
				Messages.call(this, "OnDisable");
			}
			// The engine stops a behaviour's coroutines when its object is deactivated.
			EngineLoop.stop_coroutines(this, null);
		}

		internal override void enabled_changed(bool value)
		{
			if (!m_awoken) { engine_activate(); return; }
			if (value && !m_on_enable_called)
			{
				m_on_enable_called = true;
				Messages.call(this, "OnEnable");
			}
			else if (!value && m_on_enable_called)
			{
				m_on_enable_called = false;
				Messages.call(this, "OnDisable");
			}
		}

		internal override void engine_destroy()
		{
			EngineLoop.stop_coroutines(this, null);
			if (m_awoken)
			{
				Messages.call(this, "OnDestroy");
			}
			m_destroyed = true;
		}

		// ---- coroutines ----
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (routine == null) throw new NullReferenceException("routine is null");
			if (!can_start_coroutine()) return null;
			return EngineLoop.start_coroutine(this, routine, null);
		}

		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }

		public Coroutine StartCoroutine(string methodName, object value)
		{
			if (!can_start_coroutine()) return null;
			MethodInfo m = Messages.find(GetType(), methodName);
			if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType))
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			IEnumerator routine = Messages.invoke(this, m, value, value != null) as IEnumerator;
			if (routine == null) return null;
			return EngineLoop.start_coroutine(this, routine, methodName);
		}

		[Obsolete] public Coroutine StartCoroutine_Auto(IEnumerator routine) { return StartCoroutine(routine); }

		private bool can_start_coroutine()
		{
			if (m_destroyed || m_game_object == null || !m_game_object.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
				return false;
			}
			return true;
		}

		public void StopCoroutine(Coroutine routine)
		{
			if (routine != null) EngineLoop.stop_coroutine(routine);
		}

		public void StopCoroutine(IEnumerator routine)
		{
			if (routine != null) EngineLoop.stop_coroutines(this, c => c.m_routine == routine);
		}

		public void StopCoroutine(string methodName)
		{
			EngineLoop.stop_coroutines(this, c => c.m_method_name == methodName);
		}

		public void StopAllCoroutines()
		{
			EngineLoop.stop_coroutines(this, null);
		}
	}
}
