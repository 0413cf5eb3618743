/*
 * Fills a small display with a candy's icon and level from a Candy, a CandyDefinition or a reward,
 * and hides the display when given null.
 */
using UnityEngine;

public class WidgetCandyInfo : WidgetBase
{
	#region SERIALIZED FIELDS

	[SerializeField] WidgetIcon2D m_icon_candy;
	[SerializeField] UILabel m_label_amount;
	[SerializeField] UILabel m_label_level;

	#endregion

	#region METHODS

	// Public

	public void populate(Candy candy)
	{
		// Invalid.
		if (candy == null)
		{
			NGUITools.SetActive(this, false);

			return;
		}

		// Mutate.
		NGUITools.SetActive(this, true);
		m_icon_candy.set_sprite(candy.SpriteName, candy.SpriteAtlas);
		UIHelper.set_value(m_label_level, candy.Level);
	}

	public void populate(CandyDefinition definition)
	{
		// Invalid.
		if (definition == null)
		{
			NGUITools.SetActive(this, false);

			return;
		}

		// Mutate.
		NGUITools.SetActive(this, true);
		m_icon_candy.set_sprite(definition.SpriteName, definition.SpriteAtlas);
		UIHelper.set_value(m_label_level, definition.Level);
	}

	public void populate(RewardCandy reward)
	{
		// Invalid.
		if (reward == null)
		{
			NGUITools.SetActive(this, false);
			
			return;
		}
		
		// Mutate.
		UIHelper.set_value(m_label_amount, string.Format("x{0}", reward.Amount));
		populate(reward.Definition);
	}

	#endregion
}
