/*
 * Shows the perk tree for the active lineage as a scrolling list of rows. build_data walks the
 * definition tree from its first definition and places each one in the row given by its
 * SortWeight. It then trims or pads the rows to a fixed number past the highest active one. When
 * PerkManager reports an activation, a popup is shown and activate_perk_coroutine snaps to the
 * perk, dims its branch perks, waits for popups to close, plays a vertical or split effect and
 * refreshes the branches. The perk info and feature info widgets exclude each other, and dragging,
 * tapping the screen or a popup appearing also dismisses the perk info.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ScreenPerks : ScreenScrollable
{
	#region Internal
	/// <summary>
	/// Number of rows kept past the highest row with an active perk before build_data trims the
	/// list.
	/// </summary>
	public const int NUM_ROWS_AFTER_HIGHEST_ACTIVE = 5;
	#endregion

	#region Serialize
	[SerializeField] private WidgetCurrency                 m_widget_currency_perk = null;
	[SerializeField] private WidgetFeatureInfo              m_widget_feature_info = null;
	[SerializeField] private WidgetPerkInfo                 m_widget_perk_info    = null;
	[SerializeField] private WidgetProductCurrencyPerk      m_widget_product_currency_perk_premium = null;
	[SerializeField] private WidgetProductCurrencyPerk      m_widget_product_currency_perk_soft = null;

	/// <summary>
	/// Duration handed to TimeHelper.get_yield after the activation effect spawns and before the
	/// branch perks are refreshed.
	/// </summary>
	[SerializeField] private float m_activate_perk_delay;
	#endregion

	#region Member
	/// <summary>
	/// Handle for the running activation coroutine. It is passed by ref to
	/// TimeHelper.start_coroutine and cleared on every exit path of the coroutine and by
	/// on_stop_all_coroutines.
	/// </summary>
	private Coroutine m_coroutine_activate_perk = null;
	#endregion

	#region Constants
	/// <summary>
	/// Local Z rotations for spawned activation effects: none for a single branch, and equal angles
	/// of opposite sign for the left and right halves of a split.
	/// </summary>
	public static readonly Quaternion ROTATION_BRANCH_VERTICAL       = Quaternion.Euler(0, 0, 0);
	public static readonly Quaternion ROTATION_BRANCH_SPLIT_LEFT    = Quaternion.Euler(0, 0, 32.83703f);
	public static readonly Quaternion ROTATION_BRANCH_SPLIT_RIGHT   = Quaternion.Euler(0, 0, -32.83703f);
	#endregion

	#region Properties
	public WidgetCurrency WidgetCurrencyPerk
	{
		get { return m_widget_currency_perk; }
	}

	public WidgetPerkInfo WidgetPerkInfo
	{
		get { return m_widget_perk_info; }
	}
	#endregion
	
	#region Event Handlers
	public void on_currency_premium_click()
	{
		dismiss(UISource.ScreenPerksButtonCurrencyPremium);
		ScreenManager.show<ScreenShop>(ProductTypeIAP.CurrencyPremium50_USD01, UISource.ScreenPerksButtonCurrencyPremium);
	}

	public void on_screen_click()
	{
		m_widget_feature_info.dismiss_info();
		m_widget_perk_info.dismiss(false);
	}
	#endregion

	#region Public Methods
	/// <summary>
	/// Looks up the row widget by row index and the perk within it by column. Returns null when the
	/// row widget is missing or is not a perk row.
	/// </summary>
	public WidgetPerk get_widget_perk(int row, int column)
	{
		var widget_scrollable = m_scrollable_base.get_widget(row) as WidgetScrollablePerk;

		if (widget_scrollable == null)
		{
			return null;
		}

		return widget_scrollable.get_widget_perk(column);
	}

	public WidgetPerk get_widget_perk(PerkDefinition definition)
	{
		WidgetScrollablePerk widget_scrollable;
		return get_widget_perk(definition, out widget_scrollable);
	}

	/// <summary>
	/// Scans every widget in the scrollable base and returns the first perk widget showing this
	/// definition. The out value is overwritten with each widget's cast as the scan goes, so on a
	/// miss it holds the last widget's cast, which may be a non-null row. Callers therefore check
	/// both results.
	/// </summary>
	public WidgetPerk get_widget_perk(PerkDefinition definition, out WidgetScrollablePerk widget_scrollable)
	{
		widget_scrollable = null;

		var widgets = m_scrollable_base.Widgets;
		foreach (var i in widgets)
		{
			widget_scrollable = i as WidgetScrollablePerk;

			if (widget_scrollable == null)
			{
				continue;
			}

			var widget_perk = widget_scrollable.get_widget_perk(definition);

			if (widget_perk != null)
				return widget_perk;
		}

		return null;
	}
	#endregion

	#region Protected Methods
	protected override void add_listeners()
	{
		base.add_listeners();

		Currency.on_currency_perk_changed_event             += on_currency_perk_changed_listener;
		PerkManager.on_perk_activated_event                 += on_perk_activated_listener;
		PerkManager.on_perks_reset_event                    += on_perks_reset_listener;
		WidgetFeatureInfo.on_widget_feature_info_show_event += on_widget_feature_info_show_listener;
		WidgetPerk.on_widget_perk_show_info_click_event     += on_widget_perk_show_info_click_listener;
	}

	protected override void remove_listeners()
	{
		base.remove_listeners();

		Currency.on_currency_perk_changed_event             -= on_currency_perk_changed_listener;
		PerkManager.on_perk_activated_event                 -= on_perk_activated_listener;
		PerkManager.on_perks_reset_event                    -= on_perks_reset_listener;
		WidgetFeatureInfo.on_widget_feature_info_show_event -= on_widget_feature_info_show_listener;
		WidgetPerk.on_widget_perk_show_info_click_event     -= on_widget_perk_show_info_click_listener;
	}
	#endregion

	#region ZooScreen
	public override void on_stop_all_coroutines()
	{
		base.on_stop_all_coroutines();
		m_coroutine_activate_perk = null;
	}
	#endregion

	#region ScreenScrollable
	/// <summary>
	/// Recursively places node and its descendants into rows indexed by SortWeight, appending empty
	/// rows until that index exists. It returns the highest SortWeight of any active perk in the
	/// subtree, or -1 when none is active. For example, an active root at weight 0 with an active
	/// child at weight 2 returns 2.
	/// </summary>
	private int build_node(List<WidgetScrollablePerk.WidgetData> rows, PerkDefinition node)
	{
		while (rows.Count <= node.SortWeight)
		{
			rows.Add(new WidgetScrollablePerk.WidgetData(rows.Count));
		}

		rows[node.SortWeight].add_definition(node);

		var highest_active_row_index = PerkManager.is_active(node) ? node.SortWeight : -1;

		foreach (var branch_node in node.Branches)
		{
			highest_active_row_index = Mathf.Max(highest_active_row_index, build_node(rows, branch_node));
		}

		return highest_active_row_index;
	}

	protected override ISortable[] build_data()
	{
		var defs = PerkManager.get_definitions(LineageManager.ActiveLineageType);
		var def_first = defs.first();

		// A lineage with no definitions yields null data.
		if (def_first == null)
		{
			return null;
		}

		var data = new List<WidgetScrollablePerk.WidgetData>(defs.Length);
		// Despite its name, this holds the highest active row index, and it is -1 when nothing is
		// active.
		var num_active_rows = build_node(data, def_first);
		// With a highest active index of 2, the cutoff is 7. A 10-row tree loses indices 9 and 8
		// and keeps rows 0 to 7, while a 5-row tree gains one empty row at index 5. With nothing
		// active, the cutoff is 4.
		var num_rows_to_snap_to = num_active_rows + NUM_ROWS_AFTER_HIGHEST_ACTIVE;

		// Extend number of rows to show locked info.

		if (data.Count <= num_rows_to_snap_to)
		{
			data.Add(new WidgetScrollablePerk.WidgetData(data.Count));
		}
		else
		{
			for (var i = data.Count - 1; i > num_rows_to_snap_to; --i)
			{
				data.RemoveAt(i);
			}
		}

		// Omit the locked indicator row for the last row.

		var data_last = data.last();

		// This applies to the padding row when one was added, and otherwise to the last kept tree
		// row.
		if (data_last != null)
		{
			data_last.IsHidden = true;
		}

		return data.ToArray();
	}

	protected override void on_drag_started_listener()
	{
		base.on_drag_started_listener();
		m_widget_feature_info.dismiss_info();
		m_widget_perk_info.dismiss(false);
	}

	/// <summary>
	/// Both currency products are refreshed before being passed to their widgets. The list is then
	/// rebuilt and snapped to the first row holding an inactive but available perk, if such a row
	/// exists.
	/// </summary>
	protected override void on_show_start()
	{
		base.on_show_start();

		ProductManager.ProductCurrencyPerkPremium.refresh();
		ProductManager.ProductCurrencyPerkSoft.refresh();

		m_widget_product_currency_perk_premium.populate(ProductManager.ProductCurrencyPerkPremium);
		m_widget_product_currency_perk_soft.populate(ProductManager.ProductCurrencyPerkSoft);

		refresh_scrollable_base(false);

		var data_active = get_scrollable_data_first_available();

		if (data_active != null)
		{
			m_scrollable_base.snap_to_data(data_active);
		}

		// Hides the perk info widget so each showing starts without an open info panel.
		NGUITools.SetActive(m_widget_perk_info, false);
	}

	/// <summary>
	/// Returns the first row, top down, that contains a perk which is not active but is available.
	/// Returns null when the data is empty or no such row exists.
	/// </summary>
	private WidgetScrollablePerk.WidgetData get_scrollable_data_first_available()
	{
		var data = m_scrollable_base.Data;

		if (data.is_null_empty())
		{
			return null;
		}

		for (var i = 0; i < data.Length; i++)
		{
			var row = data[i] as WidgetScrollablePerk.WidgetData;
			var definitions = row.Definitions;
			foreach (var definition in definitions)
			{
				if (!PerkManager.is_active(definition) && definition.IsAvailable)
				{
					return row;
				}
			}
		}

		return null;
	}

	/// <summary>
	/// Finds the row whose definitions contain the given perk. Non-perk rows are skipped, and null
	/// comes back when nothing matches.
	/// </summary>
	private WidgetScrollablePerk.WidgetData get_scrollable_data(PerkDefinition definition)
	{
		var data = m_scrollable_base.Data;

		if (data.is_null_empty())
		{
			return null;
		}

		for (var i = 0; i < data.Length; i++)
		{
			var row = data[i] as WidgetScrollablePerk.WidgetData;

			if (row == null)
			{
				continue;
			}

			var definitions = row.Definitions;

			if (definitions.Contains(definition))
			{
				return row;
			}
		}

		return null;
	}
	#endregion

	#region Coroutines
	private IEnumerator activate_perk_coroutine(PerkDefinition definition)
	{
		// Input stays disabled for the whole animation, and every exit path below re-enables it
		// and clears m_coroutine_activate_perk.
		disable_input(this);

		// Rebuilds the list first so the row and widget lookups below work on current data.
		refresh_scrollable_base(true);
		m_scrollable_base.snap_to_data(get_scrollable_data(definition));

		WidgetScrollablePerk widget_scrollable_perk;
		var widget_perk_activated = get_widget_perk(definition, out widget_scrollable_perk);

		if (widget_perk_activated == null || widget_scrollable_perk == null)
		{
			enable_input(this);
			m_coroutine_activate_perk = null;
			yield break;
		}

		// Dim branch perks until VFX is seen through

		var branches = definition.Branches;

		// A perk with no branches has nothing to dim or animate, so the coroutine ends right after
		// snapping.
		if (branches.Length == 0)
		{
			enable_input(this);
			m_coroutine_activate_perk = null;
			yield break;
		}

		for (var i = 0; i < branches.Length; i++)
		{
			var branch = branches[i];
			WidgetScrollablePerk widget_scrollable_perk_branch;
			var widget_perk_branch = get_widget_perk(branch, out widget_scrollable_perk_branch);

			if (widget_perk_branch != null)
			{
				// Branch widgets are set unavailable so they look dimmed while the effect plays,
				// and they are refreshed to their real state at the end.
				widget_perk_branch.set_unavailable();
			}

			if (widget_scrollable_perk_branch != null)
			{
				widget_scrollable_perk_branch.set_inactive(branch);
			}
		}

		// Popups include the PopupPerkActivated shown by on_perk_activated_listener just before
		// this coroutine started, so the effect waits until that popup has closed.
		while (PopupManager.is_any_active(false))
		{
			yield return null;
		}

		// Activate VFX (spawn from empty GameObject within perk)

		{
			// One branch gets a single vertical effect and two branches get a left and right
			// split. Any other branch count spawns no effect but still waits the delay.
			switch (branches.Length)
			{
				case 1:
					var fx_vertical = VisualEffectsManager.spawn(VisualEffectType.PerkActivateVertical, widget_perk_activated.AttachPointVertical);
					if (fx_vertical != null) fx_vertical.transform.localRotation = ROTATION_BRANCH_VERTICAL;
					break;
				case 2:
					var fx_split_left = VisualEffectsManager.spawn(VisualEffectType.PerkActivateSplit, widget_perk_activated.AttachPointSplitLeft);
					if (fx_split_left != null) fx_split_left.transform.localRotation = ROTATION_BRANCH_SPLIT_LEFT;
					
					var fx_split_right = VisualEffectsManager.spawn(VisualEffectType.PerkActivateSplit, widget_perk_activated.AttachPointSplitRight);
					if (fx_split_right != null) fx_split_right.transform.localRotation = ROTATION_BRANCH_SPLIT_RIGHT;
					
					break;
			}

			yield return TimeHelper.get_yield(m_activate_perk_delay);
		}

		for (var i = 0; i < branches.Length; i++)
		{
			WidgetScrollablePerk widget_scrollable_perk_branch;
			var widget_perk_branch = get_widget_perk(branches[i], out widget_scrollable_perk_branch);

			if (widget_perk_branch != null)
			{
				widget_perk_branch.refresh();
			}

			if (widget_scrollable_perk_branch != null)
			{
				widget_scrollable_perk_branch.refresh();
			}
		}

		enable_input(this);

		m_coroutine_activate_perk = null;
	}

	private void on_currency_perk_changed_listener(Currency currency, double delta, CurrencySource source)
	{
		refresh_scrollable_base(false);
	}

	private void on_perk_activated_listener(PerkDefinition definition)
	{
		PopupManager.show<PopupPerkActivated>(definition, UISource.ScreenPerks);
		// The popup is requested before the coroutine starts, so the coroutine's popup wait holds
		// the effect back until that popup closes.
		TimeHelper.start_coroutine(this, activate_perk_coroutine(definition), ref m_coroutine_activate_perk);
	}

	private void on_perks_reset_listener()
	{
		refresh_scrollable_base(true);
	}
	#endregion

	#region Popups (via Popup Manager)
	protected override void on_popup_show_listener(PopupBase popup)
	{
		base.on_popup_show_listener(popup);

		// While a popup asks for the perk currency, the currency widget is pulled in front of it.
		// Otherwise the widget is returned to its usual parent.
		if (PopupManager.is_currency_perk_requested())
		{
			m_widget_currency_perk.pull_to_foreground(false);
		}
		else
		{
			m_widget_currency_perk.restore_parent();
		}

		m_widget_perk_info.dismiss(false);
	}

	protected override void on_popup_dismiss_listener(PopupBase popup)
	{
		base.on_popup_dismiss_listener(popup);
		m_widget_currency_perk.restore_parent();
	}
	#endregion

	#region Screen Widgets (Scrollable)
	private void on_widget_feature_info_show_listener(WidgetFeatureInfo widget)
	{
		m_widget_perk_info.dismiss(false);
	}

	private void on_widget_perk_show_info_click_listener(WidgetPerk widget_perk)
	{
		m_widget_feature_info.dismiss_info();

		var definition = widget_perk.Definition;

		// Tapping the perk whose info is already open leaves the panel as it is instead of showing
		// it again.
		if (m_widget_perk_info.is_active() && m_widget_perk_info.Definition == definition)
		{
			return;
		}

		var row_data = get_scrollable_data(definition);

        // Scrolls the tapped perk's row into view, then fills and shows the info widget.
        m_scrollable_base.scroll_to_data(row_data, null);
        m_widget_perk_info.populate(widget_perk);
		m_widget_perk_info.show(false);
	}
	#endregion
}
