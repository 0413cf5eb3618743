// Stand-in for the engine's coroutine yield instructions: YieldInstruction, Coroutine,
// WaitForSeconds, WaitForSecondsRealtime, WaitForEndOfFrame, WaitForFixedUpdate,
// CustomYieldInstruction, WaitUntil, WaitWhile. EngineLoop reads them when a coroutine yields.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction
	{
	}

	/// <summary>A running coroutine: a stack of enumerators (nested IEnumerator yields) owned by a behaviour.</summary>
	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour m_owner;
		internal IEnumerator m_routine;
		internal string m_method_name;
		internal readonly Stack<IEnumerator> m_stack = new Stack<IEnumerator>();
		internal bool m_done;
		internal object m_wait;
		internal float m_wait_until;
		internal long m_wait_tick;
		internal int m_wait_frame;

		internal Coroutine() {}
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float m_Seconds;

		public WaitForSeconds(float seconds) { m_Seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	public sealed class WaitForFixedUpdate : YieldInstruction
	{
	}

	/// <summary>A yield that waits while keepWaiting is true (it is run as a nested enumerator).</summary>
	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }

		public object Current { get { return null; } }

		public bool MoveNext() { return keepWaiting; }

		public virtual void Reset() {}
	}

	public class WaitForSecondsRealtime : CustomYieldInstruction
	{
		private float m_wait_until = -1f;

		public float waitTime { get; set; }

		public WaitForSecondsRealtime(float time) { waitTime = time; }

		public override bool keepWaiting
		{
			get
			{
				if (m_wait_until < 0f) m_wait_until = Time.realtimeSinceStartup + waitTime;
				bool wait = Time.realtimeSinceStartup < m_wait_until;
				if (!wait) m_wait_until = -1f;
				return wait;
			}
		}

		public override void Reset() { m_wait_until = -1f; }
	}

	public sealed class WaitUntil : CustomYieldInstruction
	{
		private readonly Func<bool> m_predicate;

		public WaitUntil(Func<bool> predicate) { m_predicate = predicate; }

		public override bool keepWaiting { get { return !m_predicate(); } }
	}

	public sealed class WaitWhile : CustomYieldInstruction
	{
		private readonly Func<bool> m_predicate;

		public WaitWhile(Func<bool> predicate) { m_predicate = predicate; }

		public override bool keepWaiting { get { return m_predicate(); } }
	}

	/// <summary>An operation that ends some time later (loading, a web request); a coroutine yielding it waits for isDone.</summary>
	public class AsyncOperation : YieldInstruction
	{
		private volatile bool m_is_done;
		private Action<AsyncOperation> m_completed;
		internal bool m_completed_raised;

		public bool isDone { get { return m_is_done; } }

		public virtual float progress { get { return m_is_done ? 1f : 0f; } }

		public int priority { get; set; }

		/// <summary>Raised on the frame loop's thread once the operation is done.</summary>
		public event Action<AsyncOperation> completed
		{
			add
			{
				m_completed += value;
				if (m_completed_raised && value != null) value(this);
			}
			remove { m_completed -= value; }
		}

		internal void set_done()
		{
			m_is_done = true;
			EngineLoop.async_done(this);
		}

		internal void raise_completed()
		{
			if (m_completed_raised) return;
			m_completed_raised = true;
			if (m_completed != null)
			{
				try { m_completed(this); }
				catch (Exception e) { Debug.LogException(e); }
			}
		}
	}
}
