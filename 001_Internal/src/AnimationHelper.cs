/*
 * Extension helpers. The list lookups return the first non-null definition with the given
 * AnimationType, or null for a null or empty list. The Animator bool and trigger wrappers do
 * nothing, or return false, when the animator is null, inactive in the hierarchy, or given an
 * empty name.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public static class AnimationHelper
{
	public static AnimationDefinition get(this IList<AnimationDefinition> list, AnimationType animation_type)
	{
		if (list.is_null_empty())
			return null;

		for (int i = 0; i < list.Count; i++)
		{
			AnimationDefinition definition = list[i];

			if (definition == null)
				continue;

			if (definition.AnimationType == animation_type)
				return definition;
		}

		return null;
	}

	public static AnimationSoundDefinition get(this IList<AnimationSoundDefinition> list, AnimationType animation_type)
	{
		if (list.is_null_empty())
			return null;

		for (int i = 0; i < list.Count; i++)
		{
			AnimationSoundDefinition definition = list[i];

			if (definition == null)
				continue;

			if (definition.AnimationType == animation_type)
				return definition;
		}

		return null;
	}

	public static bool get_bool(this Animator animator, string name)
	{
		if (animator == null || animator.gameObject.activeInHierarchy == false || string.IsNullOrEmpty(name))
			return false;

		return animator.GetBool(name);
	}

	public static bool has_parameter(this Animator animator, string name)
	{
		if (animator == null || string.IsNullOrEmpty(name))
			return false;

		// Unlike the other Animator helpers, this one does not require the object to be active. It
		// scans the parameters linearly on every call.
		AnimatorControllerParameter[] parameters = animator.parameters;

		for (int i = 0; i < parameters.Length; i++)
		{
			if (parameters[i].name == name)
				return true;
		}

		return false;
	}

	public static void set_bool(this Animator animator, string name, bool value)
	{
		if (animator == null || animator.gameObject.activeInHierarchy == false || string.IsNullOrEmpty(name))
			return;

		animator.SetBool(name, value);
	}

	public static void set_trigger(this Animator animator, string name)
	{
		if (animator == null || animator.gameObject.activeInHierarchy == false || string.IsNullOrEmpty(name))
			return;

		animator.SetTrigger(name);
	}
}
