/*
 * On Awake, builds a name-to-group map from the AnimClipGroups on this object. It then adds a new
 * group for every animation state name under its child Animations that has no group yet, so
 * get_group can find any clip by name and returns null for unknown names.
 */
using System.Collections.Generic;
using UnityEngine;

public class AnimClipGroupManager : MonoBehaviour
{
	public Dictionary<string, AnimClipGroup> AnimClipGroups { get; private set; }
	public Animation[] Animations { get { return m_animations; } private set { m_animations = value; } }
	
	private Animation[] m_animations;

	public AnimClipGroup get_group(string name)
	{
		AnimClipGroup grp = null;

		if (AnimClipGroups.TryGetValue(name, out grp))
			return grp;

		return null;
	}

	public void reset_groups()
	{
		AnimClipGroups = new Dictionary<string, AnimClipGroup>();

		AnimClipGroup[] groups = GetComponents<AnimClipGroup>();

		// If two groups share a name, the later one overwrites the earlier.
		for (int i = 0, length = groups.Length; i < length; ++i)
			AnimClipGroups[groups[i].Name] = groups[i];

		Animations = GetComponentsInChildren<Animation>(true);

		for (int i = 0, length = Animations.Length; i < length; ++i)
		{
			Animation animation = Animations[i];

			foreach (AnimationState animationState in animation)
			{
				if (AnimClipGroups.ContainsKey(animationState.name) == false)
				{
					AnimClipGroups[animationState.name] = gameObject.AddComponent<AnimClipGroup>();
					AnimClipGroups[animationState.name].Name = animationState.name;
					AnimClipGroups[animationState.name].AnimationClip = animationState.clip;

					// Outside play mode, the new groups are created without scanning for
					// Animations, so their animation list is not filled.
					if (Application.isPlaying)
						AnimClipGroups[animationState.name].scan_for_new_animations();
				}
			}
		}
	}

	// EVENTS
	// ________________________________________________________________
	#region EVENTS

	void Awake()
	{
		this.reset_groups();
	}

	#endregion
}
