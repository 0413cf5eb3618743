/*
 * A polaroid version of the animal info widget whose rarity stars and clothespins fade in or out
 * through alpha tweens, which apply at once when duration is 0.
 */
using UnityEngine;

public class WidgetAnimalGachaPolaroid : WidgetAnimalInfo
{
	[SerializeField]	private GameObject[] m_clothespins;

	public void develop(AnimalDefinition definition, TierType tier_type, bool is_fancy = false)
	{
		base.populate(definition, is_fancy);
		IsQuestionWhenMissing = false;
	}

	public void populate(AnimalDefinition definition, TierType tier_type, bool is_fancy = false, bool is_hidden = false)
	{
		base.populate(definition, is_fancy);
		// The OR can only set IsQuestionWhenMissing, so a true left from earlier stays; develop is
		// the path that resets it to false.
		IsQuestionWhenMissing |= is_hidden;
		show_clothespins();
		show_rarity();
		toggle_missing(is_hidden);
	}

	public void show_rarity(float duration = 0)
	{
		TweenAlpha.Begin(WidgetStarRarity.gameObject, duration, 1f, 0f);
	}

	public void hide_rarity(float duration = 0)
	{
		TweenAlpha.Begin(WidgetStarRarity.gameObject, duration, 0f, 0f);
	}

	public void show_clothespins(float duration = 0)
	{
		for (int i = 0; i < m_clothespins.Length; i++)
		{
			TweenAlpha.Begin(m_clothespins[i], duration, 1f, 0f);
		}
	}

	public void hide_clothespins(float duration = 0)
	{
		for (int i = 0; i < m_clothespins.Length; i++)
		{
			TweenAlpha.Begin(m_clothespins[i], duration, 0f, 0f);
		}
	}
}
