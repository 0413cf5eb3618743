using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One scroll row holding up to several candy product widgets.
/// </summary>
public class WidgetScrollableCandy : WidgetScrollable
{
	[SerializeField] [HideInInspector] private WidgetProductCandy[] m_widgets_product;

	protected WidgetData m_data;

	public override ISortable Data { get { return m_data; } }

	public WidgetProductCandy get_widget_product(CandyDefinition definition)
	{
		if (definition == null)
		{
			return null;
		}

		for (int i = 0; i < m_widgets_product.Length; i++)
		{
			WidgetProductCandy widget = m_widgets_product[i];

			if (widget.Definition == definition)
			{
				return widget;
			}
		}

		return null;
	}

	public override void populate(object data)
	{
		m_data = data as WidgetData;

		if (m_data == null)
		{
			Log.error("Data is null or invalid.");
			NGUITools.SetActive(this, false);
			return;
		}

		NGUITools.SetActive(this, true);

		for (int i = 0; i < m_widgets_product.Length; i++)
		{
			// Slots past the row's definitions get the default, so a short final row leaves extra
			// widgets empty.
			CandyDefinition definition = m_data.Definitions.value_or_default(i);
			m_widgets_product[i].populate(definition);
		}
	}

	public override void refresh()
	{
		for (int i = 0; i < m_widgets_product.Length; i++)
		{
			m_widgets_product[i].refresh();
		}
	}

	/// <summary>
	/// Row data sorted by its first candy's sort weight, which also serves as its display name.
	/// </summary>
	public class WidgetData : ISortable
	{
		public WidgetData(CandyDefinition definition, int num_definitions)
		{
			SortWeight = definition.SortWeight;
			DisplayName = SortWeight.ToString();
			Definitions = new List<CandyDefinition>(num_definitions);
			Definitions.Add(definition);
		}

		public List<CandyDefinition> Definitions { get; private set; }
		public string DisplayName { get; private set; }
		public int SortWeight { get; private set; }

		public bool contains(CandyDefinition definition)
		{
			if (definition == null || Definitions.is_null_or_empty())
			{
				return false;
			}

			return Definitions.Contains(definition);
		}
	}
}
