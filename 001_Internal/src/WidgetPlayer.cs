using UnityEngine;

/// <summary>
/// The player widget has player info and a flyout effect.
/// It's supposed to reside on the top bar.
/// </summary>
public class WidgetPlayer : WidgetBase
{
	[SerializeField]
	private UILabel m_label_level;

	///
	/// Callbacks
	///
	public void on_click()
	{

	}

	///
	/// WidgetBase implementation
	///
	public override void refresh()
	{
		base.refresh();

		// refresh always shows the current level; set_level and set_level_from_xp let a flyout
		// show an intermediate value until the next refresh.
		UIHelper.set_value(m_label_level, PlayerManager.Level);
	}

	///
	/// WidgetPlayer methods
	///
	public void set_level(int level)
	{
		UIHelper.set_value(m_label_level, level);
	}

	public void set_level_from_xp(double xp)
	{
		int level = PlayerManager.get_level_from_xp(xp);
		UIHelper.set_value(m_label_level, level);
	}
}
