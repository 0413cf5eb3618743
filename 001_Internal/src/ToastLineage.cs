/*
 * Previews the next lineage. It is relevant only while the map screen exists and its visible
 * habitat differs from the transition-away habitat of the active lineage. On show it fills the
 * lineage widget with the active lineage type plus one.
 */
using UnityEngine;

public class ToastLineage : ToastBase
{
	private const string SAVE_KEY_TIME_DISMISSED = "ToastLineage::TimeDismissed";

	protected override string SaveKeyTimeDismissed
	{
		get { return SAVE_KEY_TIME_DISMISSED; }
	}

	[SerializeField] private WidgetLineageDisplay m_widget_lineage;

	public override bool is_relevant()
	{
		// Check for map
		var screen_map = ScreenManager.get<ScreenMap>();

		if (screen_map == null)
		{
			return false;
		}

		// Check for transition
		var type_hab = LineageManager.get_transition_away(LineageManager.ActiveLineageType);

		return screen_map.HabitatTypeVisible != type_hab;
	}

	protected override void on_show_start()
	{
		base.on_show_start();

		// Show the next lineage
		var type = LineageManager.ActiveLineageType + 1;
		m_widget_lineage.show(type);
	}
}
