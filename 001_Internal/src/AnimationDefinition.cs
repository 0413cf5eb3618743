/*
 * Serializable data for one animation entry: its clip, type, selection weight and random duration
 * range. The type predicates delegate to AnimationType helpers, and sorting follows the enum's
 * numeric value.
 */
using System;
using UnityEngine;


[Serializable]
public class AnimationDefinition : DefinitionBase, IWeightedObject
{
	/// <summary>
	/// Weight stays 0 until cache_weight copies the serialized default.
	/// </summary>
	public int Weight { get; private set; }
	public AnimationClip AnimationClip { get { return m_animation_clip; } }
	public AnimationType AnimationType { get { return m_animation_type; } }
	public bool IsIdle { get { return m_animation_type.is_idle(); } }
	public bool IsIdleVariation { get { return m_animation_type.is_idle_variation(); } }
	public bool IsIdleOrVariation { get { return m_animation_type.is_idle_or_variation(); } }
	public bool IsWalk { get { return m_animation_type.is_walk(); } }
	public string Name { get { return m_state_name; } }
	public string Param { get { return m_param; } }
	public override int SortWeight { get { return (int)m_animation_type; } }

	[SerializeField] AnimationClip m_animation_clip;
	[SerializeField] AnimationType m_animation_type = AnimationType.Invalid;
	[SerializeField] string m_state_name; // only used for animator component
	[SerializeField] string m_param; // only used for animator component
	[SerializeField] float m_duration_min; // only used for animation component
	[SerializeField] float m_duration_max; // only used for animation component
	[SerializeField] int m_weight_default;

	/// <summary>
	/// Parses a type name case-insensitively. Empty names and names containing "invalid" give
	/// false. Names that don't parse give true. Feed, FeedWait, Idle, Walk and Celebrate give
	/// false, and every other parsed type gives true.
	/// </summary>
	public static bool is_idle_variation(string animation_type_string)
	{
		if(string.IsNullOrEmpty(animation_type_string))
		{
			return false;
		}

		if(animation_type_string.ToLower().Contains("invalid"))
		{
			return false;
		}

		AnimationType animation_type = AnimationType.Invalid;
		try
		{
			animation_type = (AnimationType)Enum.Parse(typeof(AnimationType), animation_type_string, true);
		}
		catch
		{
			// an unsupported animation type has been added
			// just treat it as an idle variation
			return true;
		}
		switch(animation_type)
		{
			case AnimationType.Feed:
			case AnimationType.FeedWait:
			case AnimationType.Idle:
			case AnimationType.Walk:
			case AnimationType.Celebrate:
				return false;
		}

		return true;
	}

	public void cache_weight()
	{
		Weight = m_weight_default;
	}

	public float get_random_duration()
	{
		if(m_animation_clip == null)
		{
			return 0f;
		}

		// A non-positive bound is replaced by the clip length and stored. For example, min 0 and
		// max 3 with a 2 s clip draw from 2 to 3, and if both are 0 the result is always the clip
		// length.
		if(m_duration_min <= 0d)
		{
			m_duration_min = m_animation_clip.length;
		}
		if(m_duration_max <= 0d)
		{
			m_duration_max = m_animation_clip.length;
		}

		return UnityEngine.Random.Range(m_duration_min, m_duration_max);
	}
}
