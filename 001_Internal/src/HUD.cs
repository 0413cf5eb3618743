/*
 * Holds the three HUD components registered by setup and passes input-disable, input-enable and
 * dismiss calls to each one that is currently active. setup must run first; until then the
 * properties are null, is_active returns false and the pass-through calls do nothing. A component
 * counts as active while it is idle or while its show is in progress.
 */
using UnityEngine;

/// <summary>
/// Static class to access the single instances of each hud component.<br/>
/// Also provides useful methods that affect all hud components.<br/>
/// </summary>
public static class HUD
{
	public static HUDBottom Bottom
	{
		get;
		private set;
	}
	public static HUDTop Top
	{
		get;
		private set;
	}
	public static Toaster Toaster
	{
		get;
		private set;
	}

	/// <summary>
	/// The properties are assigned before reparenting. A null component therefore fails at its
	/// transform access after the properties are already set.
	/// </summary>
	public static void setup(HUDBottom hud_bottom, HUDTop hud_top, Toaster toaster, Transform parent)
	{
		Bottom = hud_bottom;
		Top = hud_top;
		Toaster = toaster;

		UIHelper.set_parent(Bottom.transform, parent);
		UIHelper.set_parent(Top.transform, parent);
		UIHelper.set_parent(Toaster.transform, parent);
	}

	// - METHODS - //

	public static void disable_input(MonoBehaviour requester)
	{
		if (is_active<HUDBottom>())
		{
			Bottom.disable_input(requester);
		}
		if (is_active<HUDTop>())
		{
			Top.disable_input(requester);
		}
		if (is_active<Toaster>())
		{
			Toaster.disable_input(requester);
		}
	}
	public static void dismiss(UISource source)
	{
		if (is_active<HUDBottom>())
		{
			Bottom.dismiss(source);
		}
		if (is_active<HUDTop>())
		{
			Top.dismiss(source);
		}
		if (is_active<Toaster>())
		{
			Toaster.dismiss(source);
		}
	}
	public static void enable_input(MonoBehaviour requester)
	{
		if (is_active<HUDBottom>())
		{
			Bottom.enable_input(requester);
		}
		if (is_active<HUDTop>())
		{
			Top.enable_input(requester);
		}
		if (is_active<Toaster>())
		{
			Toaster.enable_input(requester);
		}
	}
	
	/// <summary>
	/// Maps T to a property by exact type, so any other UIBase type, including subclasses of the
	/// three, returns false. Example: is_active&lt;HUDTop&gt;() is false while Top is null, or
	/// while it is neither idle nor showing.
	/// </summary>
	public static bool is_active<T>()
		where T : UIBase
	{
		System.Type type = typeof(T);
		if (type == typeof(HUDBottom))
		{
			return Bottom != null && (Bottom.IsIdle || Bottom.IsShowInProgress);
		}
		else if (type == typeof(HUDTop))
		{
			return Top != null && (Top.IsIdle || Top.IsShowInProgress);
		}
		else if (type == typeof(Toaster))
		{
			return Toaster != null && (Toaster.IsIdle || Toaster.IsShowInProgress);
		}
		return false;
	}
}
