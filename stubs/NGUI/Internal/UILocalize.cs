// Stand-in for the UI toolkit (NGUI): UILocalize, which sets its label's text (or its sprite's
// name) from Localization.Get(key) when it starts, is enabled, or the language changes.
using System;
using System.Collections.Generic;
using UnityEngine;

public class UILocalize : MonoBehaviour
{
	/// <summary>Display names that the game caches for localized texts, by the game's own cache kind.</summary>
	public static Dictionary<Enum, string> s_cache = new Dictionary<Enum, string>();

	/// <summary>Raised after the game has refreshed s_cache.</summary>
	public static event Action on_localization_cache_changed_event;

	static readonly List<UILocalize> s_enabled = new List<UILocalize>();

	/// <summary>Localization key.</summary>
	public string key;

	/// <summary>Cached display names filled into the text as {0}, {1}, ... in this order.</summary>
	public Enum[] cacheKeys;

	bool mStarted = false;

	public static void invoke_localization_cache_changed_event()
	{
		if (on_localization_cache_changed_event != null) on_localization_cache_changed_event();
		localize_all();
	}

	/// <summary>Localizes every enabled UILocalize again (after a language or cache change).</summary>
	internal static void localize_all()
	{
		UILocalize[] list = s_enabled.ToArray();
		for (int i = 0; i < list.Length; ++i)
			if (list[i] != null && list[i].mStarted) list[i].OnLocalize();
	}

	/// <summary>Sets the text of the label (or the name of the sprite) on this object.</summary>
	public string value
	{
		set
		{
			if (string.IsNullOrEmpty(value)) return;
			UILabel lbl = GetComponent<UILabel>();
			if (lbl != null)
			{
				lbl.text = value;
				return;
			}
			UISprite sp = GetComponent<UISprite>();
			if (sp != null) sp.spriteName = value;
		}
	}

	void OnEnable()
	{
		if (!s_enabled.Contains(this)) s_enabled.Add(this);
		if (mStarted) OnLocalize();
	}

	void OnDisable()
	{
		s_enabled.Remove(this);
	}

	void Start()
	{
		mStarted = true;
		OnLocalize();
	}

	void OnLocalize()
	{
		if (string.IsNullOrEmpty(key))
		{
			UILabel lbl = GetComponent<UILabel>();
			if (lbl != null) key = lbl.text;
		}
		if (string.IsNullOrEmpty(key)) return;

		if (cacheKeys == null || cacheKeys.Length == 0)
		{
			value = Localization.Get(key);
			return;
		}
		object[] args = new object[cacheKeys.Length];
		for (int i = 0; i < cacheKeys.Length; ++i)
		{
			string cached;
			args[i] = (cacheKeys[i] != null && s_cache.TryGetValue(cacheKeys[i], out cached)) ? cached : string.Empty;
		}
		value = Localization.Format(key, args);
	}
}
