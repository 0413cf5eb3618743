using UnityEngine;

/// <summary>
/// Displays the active lineage type 3d prefab.
/// </summary>
public class WidgetLineageDisplay : WidgetBase
{
	[System.Serializable]
	private class LineageDisplay
	{
		[SerializeField]
		private LineageType m_lineage_type = global::LineageType.Invalid;
		[SerializeField]
		private GameObject[] m_displays;

		public LineageType LineageType { get { return m_lineage_type; } }
		public GameObject[] Displays { get { return m_displays; } }
	}
	
	[SerializeField]
	private WidgetFestivalDisplay m_widget_festival;
	[SerializeField]
	private LineageDisplay[] m_displays;
	[SerializeField]
	private bool m_is_hidden_until_unlocked;

	///
	/// WidgetLineageDisplay methods
	///
	public void show(LineageType lineage_type)
	{
		// We refresh Lineage whenever any festival changes state or bundle finishes loading, so skip repopulate.
		base.show(false);

		// This tests the requested lineage_type.
		if (m_is_hidden_until_unlocked && !LineageManager.is_lineage_unlocked(lineage_type))
		{
			dismiss(false);
			return;
		}

		if (!gameObject.activeInHierarchy)
		{
			return;
		}

		if (m_widget_festival != null && m_widget_festival.IsRelevant)
		{
			m_widget_festival.show(false);
			// While any festival display is showing, the lineage models keep their previous active
			// state.
			if (m_widget_festival.IsAnyShowing)
			{
				return;
			}
		}

		for (int i = 0; i < m_displays.Length; ++i)
		{
			LineageDisplay display = m_displays[i];
			if (display != null)
			{
				NGUITools.SetActive(display.Displays, display.LineageType == lineage_type);
			}
		}
	}

	///
	/// WidgetBase overrides
	///
	protected override void add_listeners()
	{
		base.add_listeners();

		// Without a festival display there is nothing to wait for, so no events are subscribed.
		if (m_widget_festival == null)
		{
			return;
		}

		// We depend on the FestivalDisplay after it resizes us, so we re-call after it has finished.
		DownloadManager.on_bundle_load_succeeded_event += on_bundle_load_succeeded_event;
		FestivalManager.on_festival_state_changed_event += on_festival_state_changed_listener;
	}

	protected override void remove_listeners()
	{
		base.remove_listeners();

		// Unsubscribing is done without a null check; removing a handler that was never added is
		// harmless.
		DownloadManager.on_bundle_load_succeeded_event -= on_bundle_load_succeeded_event;
		FestivalManager.on_festival_state_changed_event -= on_festival_state_changed_listener;
	}

	protected override void on_dismiss_start()
	{
		// The base dismiss start is not called here; only the models are hidden.
		for (int i = 0; i < m_displays.Length; ++i)
		{
			LineageDisplay display = m_displays[i];
			if (display != null)
			{
				NGUITools.SetActive(display.Displays, false);
			}
		}
	}

	protected override void on_show_start()
	{
		base.on_show_start();

		show(LineageManager.ActiveLineageType);
	}

	///
	/// Event handlers
	///
	private void on_bundle_load_succeeded_event(string bundle_id, AssetBundle bundle)
	{
		// These events only call base show; on_show_start, if the base calls it, reapplies the
		// active lineage.
		if (gameObject.activeInHierarchy)
		{
			base.show(false);
		}
	}

	private void on_festival_state_changed_listener()
	{
		if (gameObject.activeInHierarchy)
		{
			base.show(false);
		}
	}

	protected override void OnEnable()
	{
		base.OnEnable();

		// FestivalDisplay overrides this on initalization.
		base.show(false);
	}
}
