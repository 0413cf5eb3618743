// Stand-in for the UI toolkit (NGUI): EventDelegate, a callback that a button, toggle or tween
// runs. It holds either a plain callback or a target behaviour with a method name (and optional
// parameters), as the toolkit's serialized delegates do.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

[Serializable]
public class EventDelegate
{
	public delegate void Callback();

	/// <summary>Raised with the exception that a delegate threw while a list was executed.</summary>
	public static event Action<Exception> on_event_delegate_exception_event;

	[Serializable]
	public class Parameter
	{
		public UnityEngine.Object obj;
		public string field;
		object mValue;

		public Parameter() { }
		public Parameter(UnityEngine.Object obj, string field) { this.obj = obj; this.field = field; }
		public Parameter(object val) { mValue = val; }

		public object value
		{
			get
			{
				if (mValue != null) return mValue;
				if (obj == null) return null;
				if (string.IsNullOrEmpty(@field)) return obj;
				Type t = obj.GetType();
				const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
				PropertyInfo p = t.GetProperty(@field, flags);
				if (p != null) return p.GetValue(obj, null);
				FieldInfo f = t.GetField(@field, flags);
				return f != null ? f.GetValue(obj) : null;
			}
			set { mValue = value; }
		}

		public Type type
		{
			get
			{
				if (mValue != null) return mValue.GetType();
				if (obj == null) return typeof(void);
				return obj.GetType();
			}
		}
	}

	[SerializeField] MonoBehaviour mTarget;
	[SerializeField] string mMethodName;
	[SerializeField] Parameter[] mParameters;

	public bool oneShot = false;

	Callback mCachedCallback;
	bool mRawDelegate = false;

	public EventDelegate() { }
	public EventDelegate(Callback call) { Set(call); }
	public EventDelegate(MonoBehaviour target, string methodName) { Set(target, methodName); }

	public MonoBehaviour target
	{
		get { return mTarget; }
		set { mTarget = value; mCachedCallback = null; mRawDelegate = false; }
	}

	public string methodName
	{
		get { return mMethodName; }
		set { mMethodName = value; mCachedCallback = null; mRawDelegate = false; }
	}

	public Parameter[] parameters
	{
		get { return mParameters; }
		set { mParameters = value; }
	}

	public bool isValid
	{
		get
		{
			if (mRawDelegate && mCachedCallback != null) return true;
			return mTarget != null && !string.IsNullOrEmpty(mMethodName);
		}
	}

	public bool isEnabled
	{
		get
		{
			if (mRawDelegate && mCachedCallback != null) return true;
			if (mTarget == null) return false;
			return mTarget.enabled;
		}
	}

	void Set(Callback call)
	{
		Clear();
		if (call == null) return;
		mRawDelegate = true;
		mCachedCallback = call;
		mMethodName = call.Method.Name;
		mTarget = call.Target as MonoBehaviour;
	}

	public void Set(MonoBehaviour target, string methodName)
	{
		Clear();
		mTarget = target;
		mMethodName = methodName;
	}

	public void Clear()
	{
		mTarget = null;
		mMethodName = null;
		mRawDelegate = false;
		mCachedCallback = null;
		mParameters = null;
	}

	/// <summary>Runs the callback. Returns false when there was nothing to run.</summary>
	public bool Execute()
	{
		if (mRawDelegate)
		{
			if (mCachedCallback == null) return false;
			mCachedCallback();
			return true;
		}
		if (mTarget == null || string.IsNullOrEmpty(mMethodName)) return false;

		MethodInfo method = FindMethod(mTarget.GetType(), mMethodName, mParameters == null ? 0 : mParameters.Length);
		if (method == null) return false;

		ParameterInfo[] infos = method.GetParameters();
		object[] args = null;
		if (infos.Length > 0)
		{
			args = new object[infos.Length];
			for (int i = 0; i < infos.Length; ++i)
				args[i] = (mParameters != null && i < mParameters.Length) ? mParameters[i].value : null;
		}
		method.Invoke(mTarget, args);
		return true;
	}

	static MethodInfo FindMethod(Type type, string name, int paramCount)
	{
		const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		for (Type t = type; t != null; t = t.BaseType)
		{
			MethodInfo fallback = null;
			foreach (MethodInfo m in t.GetMethods(flags))
			{
				if (m.Name != name) continue;
				if (m.GetParameters().Length == paramCount) return m;
				if (fallback == null) fallback = m;
			}
			if (fallback != null) return fallback;
		}
		return null;
	}

	public override string ToString()
	{
		if (mTarget != null) return mTarget.GetType().Name + "/" + mMethodName;
		return mRawDelegate ? "[delegate]" : null;
	}

	public override bool Equals(object obj)
	{
		if (obj == null) return !isValid;
		if (obj is Callback)
		{
			Callback callback = (Callback)obj;
			if (callback.Equals(mCachedCallback)) return true;
			MonoBehaviour mb = callback.Target as MonoBehaviour;
			return mTarget == mb && string.Equals(mMethodName, callback.Method.Name);
		}
		if (obj is EventDelegate)
		{
			EventDelegate del = (EventDelegate)obj;
			return mTarget == del.mTarget && string.Equals(mMethodName, del.mMethodName);
		}
		return false;
	}

	public override int GetHashCode() { return 0; }

	/// <summary>Runs every delegate of the list; one-shot delegates are removed after running.</summary>
	public static void Execute(List<EventDelegate> list)
	{
		if (list == null) return;
		for (int i = 0; i < list.Count; )
		{
			EventDelegate del = list[i];
			if (del != null)
			{
				try
				{
					del.Execute();
				}
				catch (Exception ex)
				{
					Exception inner = (ex is TargetInvocationException && ex.InnerException != null) ? ex.InnerException : ex;
					if (on_event_delegate_exception_event != null)
						on_event_delegate_exception_event(inner);
					else
						Debug.LogException(inner);
				}

				if (i >= list.Count) break;
				if (list[i] != del) continue;

				if (del.oneShot)
				{
					list.RemoveAt(i);
					continue;
				}
			}
			++i;
		}
	}

	public static bool IsValid(List<EventDelegate> list)
	{
		if (list == null) return false;
		for (int i = 0, imax = list.Count; i < imax; ++i)
		{
			EventDelegate del = list[i];
			if (del != null && del.isValid) return true;
		}
		return false;
	}

	public static void Add(List<EventDelegate> list, EventDelegate ev, bool oneShot)
	{
		if (list == null) return;
		for (int i = 0, imax = list.Count; i < imax; ++i)
		{
			EventDelegate del = list[i];
			if (del != null && del.Equals(ev)) return;
		}
		EventDelegate copy = new EventDelegate();
		copy.mTarget = ev.mTarget;
		copy.mMethodName = ev.mMethodName;
		copy.mRawDelegate = ev.mRawDelegate;
		copy.mCachedCallback = ev.mCachedCallback;
		copy.mParameters = ev.mParameters;
		copy.oneShot = oneShot;
		list.Add(copy);
	}
}
