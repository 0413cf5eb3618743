/*
 * Scrollable list row for a candy: populate hides the row for non-candy data and otherwise
 * forwards the definition to its product widget, and refresh updates both.
 */
using UnityEngine;

public class WidgetScrollableProductCandy : WidgetScrollable
{
	[HideInInspector] [SerializeField] private WidgetProductCandy m_widget_product;

	private CandyDefinition m_definition;

	public override ISortable	Data { get { return m_definition; } }
	public override void	populate(object data)
	{
		m_definition = data as CandyDefinition;
		if (m_definition == null)
		{
			NGUITools.SetActive(this, false);
			return;
		}
		NGUITools.SetActive(this, true);
		m_widget_product.populate(m_definition);
	}
	public override void	refresh()
	{
		base.refresh();
		m_widget_product.refresh();
	}
}
