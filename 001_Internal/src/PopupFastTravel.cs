/*
 * Lets the player jump the map to a habitat of the active lineage or switch lineages. Awake caches
 * the sorted habitat and lineage widgets from their grids. Each show refills the habitat widgets
 * from the active lineage, refreshes the lineage widgets and defers a grid reposition. Every click
 * dismisses the popup before acting, and does nothing further when no ScreenMap exists or the
 * choice is already current.
 */
using System;
using UnityEngine;

[Serializable]
public class PopupFastTravel : PopupBase
{
	#region Editor
#pragma warning disable 0649

	[SerializeField] private UIGrid m_grid_habitat_widgets;
	[SerializeField] private UIGrid m_grid_lineage_widgets;
	[SerializeField] private UILabel m_label_active_lineage;

#pragma warning restore 0649
	#endregion

	public static bool IsAvailable
	{
		// Fast travel is available once the highest unlocked Earth habitat is past the first.
		get { return HabitatManager.get_max_habitat_unlocked_index(LineageType.Earth) > 0; }
	}

	/// <summary>
	/// Returns the last habitat widget that is showing, or null when none are showing or the
	/// widgets are not cached yet.
	/// </summary>
	public Transform TransformWidgetHabitatLast
	{
		get
		{
			WidgetFastTravelHabitat widget = m_widgets_habitat != null ? Array.FindLast(m_widgets_habitat, x => x.IsShowing) : null;
			return widget != null ? widget.transform : null;
		}
	}

	public Transform get_transform_widget_lineage(LineageType lineage_type)
	{
		WidgetFastTravelLineage widget = m_widgets_lineage != null ? Array.FindLast(m_widgets_lineage, x => x.LineageType == lineage_type) : null;
		return widget != null ? widget.transform : null;
	}

	public void on_habitat_click(HabitatType habitat_type)
	{
		// Dismisses before the guard, so the popup closes even when nothing changes.
		dismiss(UISource.PopupFastTravelButtonHabitat);

		ScreenMap screen_map = ScreenManager.get<ScreenMap>();
		if (screen_map == null || habitat_type == screen_map.HabitatTypeVisible)
			return;

		screen_map.snap_to_habitat(habitat_type);
	}

	public void on_lineage_click(LineageType lineage_type)
	{
		dismiss(UISource.PopupFastTravelButtonLineage);

		ScreenMap screen_map = ScreenManager.get<ScreenMap>();
		if (screen_map == null || lineage_type == LineageManager.ActiveLineageType)
			return;

		// The map switches first, then the lineage becomes active.
		screen_map.switch_lineage(lineage_type);
		LineageManager.set_active_lineage(lineage_type);
	}

	public void on_lineage_unavailable_click(WidgetFastTravelLineage widget)
	{
		// Guard
		if (widget == null)
			return;

		// Info appears only for lineages with a transition habitat. The rest ignore the click.
		HabitatType transition_type = LineageManager.get_transition_to(widget.LineageType);
		if (transition_type == HabitatType.Invalid)
			return;

		string level_description = Localization.Format("DESCRIPTION_LOCKED_CURRENCY_SOFT", "??");
		show_widget_unavailable_info(widget.transform, level_description);
	}

	public override void on_stop_all_coroutines()
	{
		base.on_stop_all_coroutines();
		m_wait_to_reposition = null;
	}

	protected override void on_show_start()
	{
		base.on_show_start();
		refresh_widgets();
	}

	private void on_wait_to_reposition()
	{
		m_wait_to_reposition = null;
		// The grid is repositioned after populate calls have toggled the widgets, not during
		// refresh.
		m_grid_habitat_widgets.Reposition();
	}

	private void refresh_widgets()
	{
		LineageType active_lineage = LineageManager.ActiveLineageType;
		HabitatType[] active_habitats = LineageManager.get_habitat_types(active_lineage);

		// Label > Active Lineage
		UIHelper.set_value(m_label_active_lineage, StringCache.PHRASE_ACTIVE_LINEAGE[active_lineage]);

		// The limit is one past the highest unlocked index, so the next locked habitat also gets a
		// widget.
		int habitats_max_index_unlocked = HabitatManager.get_max_habitat_unlocked_index(active_lineage) + 1;

		// Widgets > Habitats
		int i = 0;
		// Habitats are walked from last to first, and widgets fill in that order. For example,
		// with five habitats and a highest unlocked index of 2, the limit is 3. Index 4 is
		// skipped, and indexes 3 down to 0 fill widgets unless they are transitions.
		for (int k = active_habitats.Length - 1; k >= 0; k--)
		{
			if (i >= m_widgets_habitat.Length)
				break;

			if (k > habitats_max_index_unlocked)
				continue;

			HabitatDefinition habitat_definition = HabitatManager.get_definition(active_habitats[k]);
			if (HabitatManager.is_transition(habitat_definition.HabitatType))
				continue;

			m_widgets_habitat[i++].populate(habitat_definition);
		}
		// Any widgets left over are populated with null.
		for (; i < m_widgets_habitat.Length; i++)
			m_widgets_habitat[i].populate(null);

		// Widgets > Lineages
		for (i = 0; i < m_widgets_lineage.Length; i++)
			m_widgets_lineage[i].refresh();

		// Reposition
		TimeHelper.wait_to_call(this, on_wait_to_reposition, ref m_wait_to_reposition);
	}

	protected override void Awake()
	{
		base.Awake();

		// Widgets
		m_widgets_habitat = GameHelper.get_sorted_components_in_direct_children<WidgetFastTravelHabitat>(m_grid_habitat_widgets);
		m_widgets_lineage = GameHelper.get_sorted_components_in_direct_children<WidgetFastTravelLineage>(m_grid_lineage_widgets);
	}

	#region Private Variables

	private WidgetFastTravelHabitat[] m_widgets_habitat;
	private WidgetFastTravelLineage[] m_widgets_lineage;

	private Coroutine m_wait_to_reposition;

	#endregion
}
