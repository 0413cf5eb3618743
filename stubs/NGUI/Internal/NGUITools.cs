// Stand-in for the UI toolkit (NGUI): NGUITools, the helpers the game calls (activation, layers,
// children, parent search, widget colliders, sound volume, playing tweens).
using System.Collections.Generic;
using UnityEngine;

public static class NGUITools
{
	static bool mLoaded = false;
	static float mGlobalVolume = 1f;

	/// <summary>Volume of the toolkit's sounds, kept in the player preferences ("Sound").</summary>
	public static float soundVolume
	{
		get
		{
			if (!mLoaded)
			{
				mLoaded = true;
				mGlobalVolume = PlayerPrefs.GetFloat("Sound", 1f);
			}
			return mGlobalVolume;
		}
		set
		{
			if (mGlobalVolume != value)
			{
				mLoaded = true;
				mGlobalVolume = value;
				PlayerPrefs.SetFloat("Sound", value);
			}
		}
	}

	/// <summary>
	/// Activates or deactivates the object. Activating an object none of whose children is active
	/// activates its children too, down the hierarchy, as the toolkit does.
	/// </summary>
	public static void SetActive(GameObject go, bool value) { SetActive(go, value, true); }

	public static void SetActive(GameObject go, bool state, bool compatibilityMode)
	{
		if (go == null) return;
		if (state)
		{
			Activate(go.transform, compatibilityMode);
			CallCreatePanel(go.transform);
		}
		else go.SetActive(false);
	}

	/// <summary>SetActive on the component's object.</summary>
	public static void SetActive(Component component, bool state)
	{
		if (component == null) return;
		SetActive(component.gameObject, state, true);
	}

	/// <summary>SetActive on every object of the list.</summary>
	public static void SetActive(IList<GameObject> objects, bool state)
	{
		if (objects == null) return;
		for (int i = 0, imax = objects.Count; i < imax; ++i)
			SetActive(objects[i], state);
	}

	/// <summary>SetActive on the object of every component of the list.</summary>
	public static void SetActive<T>(IList<T> components, bool state) where T : Component
	{
		if (components == null) return;
		for (int i = 0, imax = components.Count; i < imax; ++i)
			SetActive(components[i], state);
	}

	static void Activate(Transform t, bool compatibilityMode)
	{
		t.gameObject.SetActive(true);
		if (!compatibilityMode) return;

		for (int i = 0, imax = t.childCount; i < imax; ++i)
		{
			Transform child = t.GetChild(i);
			if (child.gameObject.activeSelf) return;
		}
		for (int i = 0, imax = t.childCount; i < imax; ++i)
			Activate(t.GetChild(i), true);
	}

	static void CallCreatePanel(Transform t)
	{
		UIWidget w = t.GetComponent<UIWidget>();
		if (w != null) w.ParentHasChanged();
	}

	public static bool GetActive(Behaviour mb)
	{
		return mb != null && mb.enabled && mb.gameObject.activeInHierarchy;
	}

	/// <summary>Sets the layer of the object and all its children.</summary>
	public static void SetLayer(GameObject go, int layer)
	{
		if (go == null) return;
		go.layer = layer;
		Transform t = go.transform;
		for (int i = 0, imax = t.childCount; i < imax; ++i)
			SetLayer(t.GetChild(i).gameObject, layer);
	}

	public static void SetLayer(Component component, int layer)
	{
		if (component == null) return;
		SetLayer(component.gameObject, layer);
	}

	/// <summary>A new empty child of the parent, at its origin, on its layer.</summary>
	public static GameObject AddChild(GameObject parent)
	{
		GameObject go = new GameObject();
		if (parent != null)
		{
			Transform t = go.transform;
			t.parent = parent.transform;
			t.localPosition = Vector3.zero;
			t.localRotation = Quaternion.identity;
			t.localScale = Vector3.one;
			go.layer = parent.layer;
		}
		return go;
	}

	/// <summary>A new child of the parent holding a new component T; the child is named after T.</summary>
	public static T AddChild<T>(GameObject parent) where T : Component
	{
		GameObject go = AddChild(parent);
		go.name = typeof(T).Name;
		return go.AddComponent<T>();
	}

	/// <summary>The component T on the object or the nearest of its parents.</summary>
	public static T FindInParents<T>(GameObject go) where T : Component
	{
		if (go == null) return null;
		return FindInParents<T>(go.transform);
	}

	public static T FindInParents<T>(Transform trans) where T : Component
	{
		while (trans != null)
		{
			T comp = trans.GetComponent<T>();
			if (comp != null) return comp;
			trans = trans.parent;
		}
		return null;
	}

	/// <summary>Tells every widget under the object that its parent changed.</summary>
	public static void MarkParentAsChanged(GameObject go)
	{
		if (go == null) return;
		UIRect[] rects = go.GetComponentsInChildren<UIRect>();
		for (int i = 0, imax = rects.Length; i < imax; ++i)
			rects[i].ParentHasChanged();
	}

	/// <summary>Fits the widget's box collider to the widget's rectangle.</summary>
	public static void UpdateWidgetCollider(UIWidget w)
	{
		if (w == null) return;
		Vector2 offset = w.pivotOffset;
		Vector3 center = new Vector3((0.5f - offset.x) * w.width, (0.5f - offset.y) * w.height, 0f);

		BoxCollider box = w.GetComponent<BoxCollider>();
		if (box != null)
		{
			box.center = center;
			box.size = new Vector3(w.width, w.height, box.size.z);
			return;
		}
		BoxCollider2D box2d = w.GetComponent<BoxCollider2D>();
		if (box2d != null)
		{
			box2d.offset = center;
			box2d.size = new Vector2(w.width, w.height);
		}
	}

	/// <summary>
	/// Plays the tweens forward or back (from the beginning when reset and forward); returns the
	/// longest duration with delay.
	/// </summary>
	public static float play_tweens(IList<UITweener> tweens, bool forward, bool reset)
	{
		if (tweens == null) return 0f;
		float longest = 0f;
		for (int i = 0, imax = tweens.Count; i < imax; ++i)
		{
			UITweener tween = tweens[i];
			if (tween == null) continue;
			if (reset && forward) tween.ResetToBeginning();
			tween.Play(forward);
			float duration = tween.duration + tween.delay;
			if (duration > longest) longest = duration;
		}
		return longest;
	}
}
