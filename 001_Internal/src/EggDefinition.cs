/*
 * Holds the serialized configuration for one egg type and exposes it through properties. For the
 * basic types, cooldown, incubation duration and weight come from ABVariables instead of the
 * serialized values; hybrids take only their duration from there. Weight is not computed on read:
 * cache_weight must be called to refresh it from the current variables and the skip statistics.
 */
using System;
using UnityEngine;

[Serializable]
public class EggDefinition : DefinitionBase, IWeightedObject
{
	[SerializeField] private EggType m_egg_type = EggType.Invalid;

	[SerializeField] private int m_cooldown_num;
	[SerializeField] private string m_display_name_key;
	[SerializeField] private double m_incubate_duration;
	[SerializeField] private double m_price_base;
	[SerializeField] private double m_price_coefficient;
	[SerializeField] private string m_sprite_name;
	[SerializeField] private string m_texture_bottom;
	[SerializeField] private string m_texture_top;
	[SerializeField] private string m_texture_whole;
	[SerializeField] private int m_weight;
	[SerializeField] private ResourceID m_world_object_id;

	/// <summary>
	/// Stays 0 until cache_weight runs.
	/// </summary>
	public int Weight { get; private set; }

	public int CooldownNum
	{
		get
		{
			// Only the five basic types read a variable here; every other type falls back to the
			// serialized count.
			switch (m_egg_type)
			{
				case EggType.Basic_01_02: return ABVariables.EGG_COOLDOWN_01_02.Value;
				case EggType.Basic_01_03: return ABVariables.EGG_COOLDOWN_01_03.Value;
				case EggType.Basic_01_05: return ABVariables.EGG_COOLDOWN_01_05.Value;
				case EggType.Basic_02_05: return ABVariables.EGG_COOLDOWN_02_05.Value;
				case EggType.Basic_03_05: return ABVariables.EGG_COOLDOWN_03_05.Value;
			}
			return m_cooldown_num;
		}
	}

	public override string DisplayName
	{
		get { return Localization.Get(m_display_name_key); }
	}

	public EggType EggType
	{
		get { return m_egg_type; }
	}

	public double IncubateDuration
	{
		get
		{
			// Hybrid is also overridden here; types not listed use the serialized duration.
			switch (m_egg_type)
			{
				case EggType.Basic_01_02: return ABVariables.EGG_INCUBATION_DURATION_01_02.Value;
				case EggType.Basic_01_03: return ABVariables.EGG_INCUBATION_DURATION_01_03.Value;
				case EggType.Basic_01_05: return ABVariables.EGG_INCUBATION_DURATION_01_05.Value;
				case EggType.Basic_02_05: return ABVariables.EGG_INCUBATION_DURATION_02_05.Value;
				case EggType.Basic_03_05: return ABVariables.EGG_INCUBATION_DURATION_03_05.Value;
				case EggType.Hybrid: return ABVariables.EGG_INCUBATION_DURATION_HYBRID.Value;
			}
			return m_incubate_duration;
		}
	}

	public bool IsBasic
	{
		get { return EnumHelper.is_basic(m_egg_type); }
	}

	public bool IsHybrid
	{
		get { return m_egg_type == EggType.Hybrid; }
	}

	public double PriceBase
	{
		get { return m_price_base; }
	}

	public double PriceCoefficient
	{
		// The only public setter, so the price coefficient can change at runtime.
		get { return m_price_coefficient; }
		set { m_price_coefficient = value; }
	}

	public Rarity RarityMax
	{
		get { return EnumHelper.get_rarity_max(m_egg_type); }
	}

	public Rarity RarityMin
	{
		get { return EnumHelper.get_rarity_min(m_egg_type); }
	}

	public string SpriteName
	{
		get { return m_sprite_name; }
	}

	public string TextureNameBottom
	{
		get { return m_texture_bottom; }
	}

	public string TextureNameTop
	{
		get { return m_texture_top; }
	}

	public string TextureNameWhole
	{
		get { return m_texture_whole; }
	}

	public ResourceID WorldObjectID
	{
		get { return m_world_object_id; }
	}

	public void cache_weight()
	{
		// Basic types overwrite the serialized weight with the configured value; other types keep
		// what was serialized.
		switch (m_egg_type)
		{
			case EggType.Basic_01_02:
				m_weight = ABVariables.EGG_WEIGHT_01_02.Value;
				break;
			case EggType.Basic_01_03:
				m_weight = ABVariables.EGG_WEIGHT_01_03.Value;
				break;
			case EggType.Basic_01_05:
				m_weight = ABVariables.EGG_WEIGHT_01_05.Value;
				break;
			case EggType.Basic_02_05:
				m_weight = ABVariables.EGG_WEIGHT_02_05.Value;
				break;
			case EggType.Basic_03_05:
				m_weight = ABVariables.EGG_WEIGHT_03_05.Value;
				break;
		}

		// A hybrid never gets weight. Any other type stays at zero until the number of skipped egg
		// boxes reaches its cooldown, e.g. with a cooldown of 3, two skips give 0 and three give
		// the full weight.
		if (IsHybrid || Statistics.get_num_egg_boxes_skipped(this) < CooldownNum)
			Weight = 0;
		else
			Weight = m_weight;
	}
}
