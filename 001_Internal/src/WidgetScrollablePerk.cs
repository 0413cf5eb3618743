/*
 * Perk tree row holding one or two perk widgets that share a sort weight. populate fills the perk
 * widgets from a WidgetData, collects the distinct requirements of non-root perks and picks a
 * centre, parallel or split branch graphic from the counts. refresh then colours the branches by
 * each perk's availability. Hidden rows show either a coming-soon label or a prompt to buy more
 * perks. set_inactive recolours the branch of a matching perk.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class WidgetScrollablePerk : WidgetScrollable
{
	public static readonly Color COLOR_BRANCH_ACTIVE = new Color(41 / 255f, 237 / 255f, 244 / 255f);
	public static readonly Color COLOR_BRANCH_INACTIVE = new Color(33 / 255f, 67 / 255f, 90 / 255f);

	#region Inspector
	[HideInInspector] [SerializeField] UISprite m_branch_center;
	[HideInInspector] [SerializeField] UISprite[] m_branches_left;
	[HideInInspector] [SerializeField] UISprite[] m_branches_right;
	[HideInInspector] [SerializeField] UIGrid m_grid;
	[HideInInspector] [SerializeField] WidgetPerk[] m_widgets_perk;

	[SerializeField] GameObject m_display_branch_center;
	[SerializeField] GameObject m_display_branch_parallel;
	[SerializeField] GameObject m_display_branch_split;
	[SerializeField] GameObject m_display_hidden;
	[SerializeField] UILabel m_label_hidden;
	#endregion

	WidgetData m_data;

	#region ISortable
	public override ISortable Data { get { return m_data; } }
	#endregion

	#region Events
	public void on_click()
	{
	}
	#endregion

	public WidgetPerk get_widget_perk(int index)
	{
		return m_widgets_perk.value_or_default(index);
	}

	public WidgetPerk get_widget_perk(PerkDefinition definition)
	{
		if (definition == null)
		{
			return null;
		}

		// Linear search through the perk widgets. A null definition or no match returns null.
		for (int i = 0; i < m_widgets_perk.Length; ++i)
		{
			var widget = m_widgets_perk[i];
			if (widget != null && widget.Definition == definition)
			{
				return widget;
			}
		}

		return null;
	}

	public override void populate(object data)
	{
		m_data = (data as WidgetData);
		if (m_data == null)
		{
			NGUITools.SetActive(this, false);
			return;
		}

		NGUITools.SetActive(this, true);

		var definitions = m_data.Definitions;
		var requirements = new List<PerkDefinition>(2);
		// Every perk widget slot is populated. Slots past the row's definitions receive whatever
		// value_or_default returns.
		for (int i = 0; i < m_widgets_perk.Length; ++i)
		{
			var definition = definitions.value_or_default(i);
			m_widgets_perk[i].populate(definition);

			if (definition != null && !definition.IsRoot)
			{
				// add_unique keeps the requirements distinct, so two perks sharing a parent count
				// once.
				requirements.add_unique(definition.Requirement);
			}
		}

		m_grid.Reposition();

		var count_definition = definitions.Count;
		var count_requirements = requirements.Count;

		// One perk with one parent gives the centre branch, two perks with two parents give
		// parallel, and two perks sharing a parent give split. For example, perks A and B that
		// both require C give counts 2 and 1, which is split. Any other combination, such as a
		// single root perk with no requirement, shows no branch.
		NGUITools.SetActive(m_display_branch_center,   count_definition == 1 && count_requirements == 1);
		NGUITools.SetActive(m_display_branch_parallel, count_definition == 2 && count_requirements == 2);
		NGUITools.SetActive(m_display_branch_split,    count_definition == 2 && count_requirements == 1);
		NGUITools.SetActive(m_display_hidden,          m_data.IsHidden);

		if (m_data.IsHidden)
		{
			// When the active lineage has no inactive perks left, hidden rows read coming soon.
			// Otherwise they ask the player to buy more perks.
			var is_coming_soon = (PerkManager.get_num_perks_inactive(LineageManager.ActiveLineageType) == 0);
			UIHelper.set_loc(m_label_hidden, is_coming_soon ? "LABEL_COMING_SOON" : "PHRASE_CONFIDENTIAL_BUY_MORE_PERKS_TO_REVEAL");
		}

		refresh();
	}

	public override void refresh()
	{
		// The child widgets refresh even when no data is bound.
		for (int i = 0; i < m_widgets_perk.Length; ++i)
		{
			m_widgets_perk[i].refresh();
		}

		if (m_data == null)
		{
			return;
		}

		var definitions = m_data.Definitions;

		// Definition counts other than one or two leave the branch colours unchanged.
		switch (definitions.Count)
		{
			case 1:
				UIHelper.set_color(m_branch_center, definitions[0].IsAvailable ? COLOR_BRANCH_ACTIVE : COLOR_BRANCH_INACTIVE);
				break;

			case 2:
				UIHelper.set_color(m_branches_left,  definitions[0].IsAvailable ? COLOR_BRANCH_ACTIVE : COLOR_BRANCH_INACTIVE);
				UIHelper.set_color(m_branches_right, definitions[1].IsAvailable ? COLOR_BRANCH_ACTIVE : COLOR_BRANCH_INACTIVE);
				break;
		}
	}

	/// <summary>
	/// Flips this Widget's representative branch to inactive if any of its represented Perks is the matching required Perk.
	/// </summary>
	public void set_inactive(PerkDefinition definition)
	{
		if (m_data == null)
		{
			return;
		}

		var definitions = m_data.Definitions;

		// Checks only the row's own definitions. A perk from another row changes nothing.
		switch (definitions.Count)
		{
			case 1:
				if (definition == definitions[0])
				{
					UIHelper.set_color(m_branch_center, COLOR_BRANCH_INACTIVE);
				}
				break;

			case 2:
				if (definition == definitions[0])
				{
					UIHelper.set_color(m_branches_left, COLOR_BRANCH_INACTIVE);
				}
				else if (definition == definitions[1])
				{
					UIHelper.set_color(m_branches_right, COLOR_BRANCH_INACTIVE);
				}
				break;
		}
	}

	#region Internal Classes
	public class WidgetData : ISortable
	{
		public WidgetData(int sort_weight)
		{
			SortWeight = sort_weight;
			// The display name is just the sort weight as text, for example "3".
			DisplayName = SortWeight.ToString();
			Definitions = new List<PerkDefinition>(2);
		}

		public List<PerkDefinition> Definitions { get; private set; }
		public string DisplayName { get; private set; }
		public bool IsHidden { get; set; }
		public int SortWeight { get; private set; }

		public void add_definition(PerkDefinition definition)
		{
			// Definitions with a different sort weight are ignored, so a row holds perks of one
			// weight only. Nothing caps how many matching definitions can be added.
			if (definition.SortWeight != SortWeight)
			{
				return;
			}

			Definitions.Add(definition);
		}
	}
	#endregion
}
