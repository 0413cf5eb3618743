/*
 * Shows a rarity as lit star slots, frame and icon sprites, a number label and a coloured flavour
 * label, or instead as a trophy icon for a quest category or tier. Each populate overload chooses
 * one mode: it writes its input into the stored fields, resets the others to Invalid, hides the
 * widget when its input is Invalid, then calls refresh. refresh rebuilds every part from those
 * stored fields alone. Its quest category and tier steps run last, so their sprites replace the
 * ones set from the rarity.
 */
using UnityEngine;

public class WidgetStarRarity : WidgetBase 
{
	#region SerializeFields
	[HideInInspector]
	[SerializeField]
	Transform[]		m_rarity_stars;					// 星星列表
	[SerializeField]
	WidgetIcon2D 	m_frame;						// 可选 -- 边框
	[SerializeField]
	UIGrid 			m_grid_rarity_stars;			// 可选 -- 星星位置
	[SerializeField]
	WidgetIcon2D 	m_icon;							// 星级图标
	[SerializeField]
	UILabel			m_label;						// 可选，星级数字
	[SerializeField]
	UILabel 		m_label_flavor;					// 可选 -- label
	[SerializeField]
	bool			m_is_frame_small;				// 正方形边框，小图标
	[SerializeField]
	WidgetIcon2D[]	m_icons;						// 可选，viz sprite
	[SerializeField]
	Rarity			m_rarity = Rarity.Invalid;		// 稀有度
	[SerializeField]
	QuestCategory	m_quest_category = QuestCategory.Invalid;	// 任务分类
	[SerializeField]
	TierType 		m_tier_type = TierType.Invalid;				// tier
	#endregion
	/// <summary>
	/// Upper end of a rarity range. It equals m_rarity when a single rarity is shown, and refresh
	/// shows "min-max" text only when the two differ.
	/// </summary>
	Rarity m_rarity_max = Rarity.Invalid;
	public bool IsFrame { get { return m_frame != null; } }
	public Rarity Rarity { get { return m_rarity; } }
	/// <summary>
	/// 点亮n颗星星
	/// </summary>
	public void populate(Rarity rarity)
	{
		// Setting both ends equal makes refresh show a single number, e.g. rarity 3 gives the
		// label "3".
		m_rarity = m_rarity_max = rarity;
		m_quest_category = QuestCategory.Invalid;
		m_tier_type = TierType.Invalid;
		NGUITools.SetActive(this, m_rarity != Rarity.Invalid);
		refresh();
	}
	/// <summary>
	/// 从rarity_min到rarity_max
	/// </summary>
	public void populate(Rarity rarity_min, Rarity rarity_max)
	{
		m_rarity = rarity_min;
		m_rarity_max = rarity_max;
		m_quest_category = QuestCategory.Invalid;
		m_tier_type = TierType.Invalid;
		// Stays hidden unless both ends of the range are valid.
		NGUITools.SetActive(this, m_rarity != Rarity.Invalid && m_rarity_max != Rarity.Invalid);
		refresh();
	}
	/// <summary>
	/// 任务传入稀有度，用于当奖杯显示
	/// </summary>
	/// <param name="quest_category"></param>
	public void populate(QuestCategory quest_category)
	{
		// Clearing the rarity makes refresh blank both labels and light no stars, so the category
		// sprite is the only content left.
		m_rarity = m_rarity_max = Rarity.Invalid;
		m_quest_category = quest_category;
		m_tier_type = TierType.Invalid;
		NGUITools.SetActive(this, m_quest_category != QuestCategory.Invalid);
		refresh();
	}
	/// <summary>
	/// Tier传入稀有度，用于当奖杯显示
	/// </summary>
	/// <param name="tier_type"></param>
	public void populate(TierType tier_type)
	{
		m_rarity = m_rarity_max = Rarity.Invalid;
		m_quest_category = QuestCategory.Invalid;
		m_tier_type = tier_type;
		NGUITools.SetActive(this, m_tier_type != TierType.Invalid);
		refresh();
	}
	/// <summary>
	/// Reads only the stored fields, so it can be called again at any time after a populate call to
	/// redraw the same state.
	/// </summary>
	public override void refresh()
	{
		base.refresh();
		// 边框
		if (m_frame != null)
		{
			m_frame.set_sprite(SpriteHelper.get_sprite_name_frame(m_rarity, m_is_frame_small), null);
		}
		// 星级图标
		if (m_icon != null)
		{
			m_icon.set_sprite(SpriteHelper.get_sprite_name(m_rarity), null);
		}
		// widget用sprite
		if (!ZooHelper.is_null_empty(m_icons))
		{
			UIHelper.set_sprite(m_icons, SpriteHelper.get_sprite_name(m_rarity), null);
		}
		// 小星星数量
		if (m_grid_rarity_stars != null && m_rarity_stars != null)
		{
			// The rarity enum's integer value is the star count, clamped to the number of star
			// slots; e.g. rarity 4 with 6 slots lights 4 and hides 2. Invalid (-1) lights none.
			int num_stars = Mathf.Clamp((int)m_rarity, 0, m_rarity_stars.Length);
			for (int i = 0; i < num_stars; i++)
			{
				NGUITools.SetActive(m_rarity_stars[i], true);
			}
			for (int i = num_stars; i < m_rarity_stars.Length; i++)
			{
				NGUITools.SetActive(m_rarity_stars[i], false);
			}
			m_grid_rarity_stars.Reposition();
		}
		// 数字
		if (m_rarity == Rarity.Invalid)
		{
			UIHelper.set_value(m_label, string.Empty);
		}
		else if (m_rarity != m_rarity_max)
		{
			// A range such as min 3 and max 5 shows "3-5".
			UIHelper.set_value(m_label, string.Format("{0}-{1}", (int)m_rarity, (int)m_rarity_max));
		}
		else
		{
			UIHelper.set_value(m_label, string.Format("{0}", (int)m_rarity));
		}
		// 字符
		if (m_rarity == Rarity.Invalid)
		{
			UIHelper.set_value(m_label_flavor, string.Empty);
		}
		else if (m_rarity != m_rarity_max)
		{
			// For a range, the flavour text and its colour follow the upper end, not the lower.
			UIHelper.set_value(m_label_flavor, StringCache.DISPLAY_NAMES_RARITY_FLAVOR[m_rarity_max]);
			UIHelper.set_color(m_label_flavor, m_rarity_max);
		}
		else
		{
			UIHelper.set_value(m_label_flavor, StringCache.DISPLAY_NAMES_RARITY_FLAVOR[m_rarity]);
			UIHelper.set_color(m_label_flavor, m_rarity);
		}
		// 任务分类
		if (m_quest_category != QuestCategory.Invalid)
		{
			// Runs after the rarity-based icon steps, so the category sprite replaces whatever
			// they set on m_icon and m_icons.
			m_icon.set_sprite(SpriteHelper.get_sprite_name_rarity(m_quest_category), null);
			UIHelper.set_sprite(m_icons, SpriteHelper.get_sprite_name_rarity(m_quest_category), null);
		}
		// tier
		if (m_tier_type != TierType.Invalid)
		{
			// Every populate overload clears the other modes, so after any populate call at most
			// one of the category and tier blocks runs.
			m_icon.set_sprite(SpriteHelper.get_sprite_name_rarity(m_tier_type), null);
			UIHelper.set_sprite(m_icons, SpriteHelper.get_sprite_name_rarity(m_tier_type), null);
		}
	}
}
