using UnityEngine;

/// <summary>
/// Object to link widget changes together.<br/>
/// The widget passed in the editor will be set by another widgets color change.
/// </summary>
public class UIWidgetColor : UIWidget
{
	/// <summary>
	/// The all widgets changed by this widget.
	/// </summary>
	[HideInInspector]
	[SerializeField]
	private UIWidget[] m_widgets = null;
	/// <summary>
	/// The original widget colors.
	/// </summary>
	[HideInInspector]
	[SerializeField]
	private Color[] m_colors_original = null;
	/// <summary>
	/// If true, then the widgets color is multiplied with the original color.<br/>
	/// Otherwise, the widgets color is equal to this color.
	/// </summary>
	[SerializeField]
	private bool is_multiplicative = false;

	/// <summary>
	/// Changes all of the widgets to the current color.
	/// </summary>
	public void refresh()
	{
		// m_widgets and m_colors_original are paired by index, so both arrays must have the same
		// length; a null array here throws.
		for (int i = 0; i < m_widgets.Length; i++)
		{
			// Either apply a multiplicative change...
			if (is_multiplicative)
			{
				// Multiplying per channel keeps each widget's own tint, e.g. original (1, 0.5,
				// 0.5, 1) times (0.5, 0.5, 0.5, 1) gives (0.5, 0.25, 0.25, 1).
				m_widgets[i].color = m_colors_original[i] * color;
			}
			// ...or change the widget directly.
			else
			{
				m_widgets[i].color = color;
			}
		}
	}

	/// <summary>
	/// <see cref="refresh"/>
	/// </summary>
	public override void Invalidate(bool includeChildren)
	{
		// Base invalidate sets base.color
		base.Invalidate(includeChildren);
		// Runs after the base call so the linked widgets receive the color it just set.
		refresh();
	}
}
