using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs coroutines for objects that are not components (or that should not own the coroutine
/// themselves) on one hidden component. Each coroutine is known by its owner and a name, and an
/// owner runs at most one coroutine under a name at a time.
/// </summary>
public class CoroutineManager : MonoBehaviourSingleton<CoroutineManager>
{
	private class RunningCoroutine
	{
		public Coroutine Handle;
	}

	/// <summary>
	/// Owners are told apart by reference, so two equal but distinct owners never share names.
	/// </summary>
	private Dictionary<object, Dictionary<string, RunningCoroutine>> m_running = new Dictionary<object, Dictionary<string, RunningCoroutine>>(ReferenceEqualityComparer.Instance);

	private void Awake()
	{
		gameObject.hideFlags = HideFlags.HideInHierarchy;
	}

	/// <summary>
	/// Returns false, and starts nothing, when the owner already runs a coroutine under this name
	/// or when the owner or routine is missing.
	/// </summary>
	public bool start_coroutine(object owner, string name, IEnumerator routine)
	{
		if (owner == null || routine == null)
		{
			return false;
		}

		if (name == null)
		{
			name = string.Empty;
		}

		Dictionary<string, RunningCoroutine> owner_coroutines;
		if (!m_running.TryGetValue(owner, out owner_coroutines))
		{
			owner_coroutines = new Dictionary<string, RunningCoroutine>();
			m_running[owner] = owner_coroutines;
		}
		else if (owner_coroutines.ContainsKey(name))
		{
			return false;
		}

		// Registered before starting, since a routine that ends at once unregisters itself inside
		// StartCoroutine.
		RunningCoroutine running = new RunningCoroutine();
		owner_coroutines[name] = running;
		running.Handle = StartCoroutine(run_coroutine(owner, name, running, routine));

		// No handle means the component could not start it.
		if (running.Handle == null)
		{
			remove(owner, name, running);
			return false;
		}

		return true;
	}

	/// <summary>
	/// Does nothing when the owner runs no coroutine under this name.
	/// </summary>
	public void stop_coroutine(object owner, string name)
	{
		if (owner == null)
		{
			return;
		}

		if (name == null)
		{
			name = string.Empty;
		}

		Dictionary<string, RunningCoroutine> owner_coroutines;
		RunningCoroutine running;
		if (!m_running.TryGetValue(owner, out owner_coroutines) || !owner_coroutines.TryGetValue(name, out running))
		{
			return;
		}

		remove(owner, name, running);

		if (running.Handle != null)
		{
			StopCoroutine(running.Handle);
		}
	}

	private IEnumerator run_coroutine(object owner, string name, RunningCoroutine running, IEnumerator routine)
	{
		try
		{
			while (routine.MoveNext())
			{
				yield return routine.Current;
			}
		}
		finally
		{
			remove(owner, name, running);
		}
	}

	/// <summary>
	/// Removes the entry only if it is still this run, so a finished run never unregisters a newer
	/// one started under the same name.
	/// </summary>
	private void remove(object owner, string name, RunningCoroutine running)
	{
		Dictionary<string, RunningCoroutine> owner_coroutines;
		RunningCoroutine current;
		if (!m_running.TryGetValue(owner, out owner_coroutines) || !owner_coroutines.TryGetValue(name, out current) || current != running)
		{
			return;
		}

		owner_coroutines.Remove(name);
		if (owner_coroutines.Count == 0)
		{
			m_running.Remove(owner);
		}
	}
}
