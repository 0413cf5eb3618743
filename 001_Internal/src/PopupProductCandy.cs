using UnityEngine;

/// <summary>
/// Candy shop shown as rows of three candies, with a free rewarded video whose result is shown on
/// the next opening.
/// </summary>
public class PopupProductCandy : PopupScrollable
{
	private const int NUM_COLUMNS = 3;

	[SerializeField] private UIButton m_button_dismiss;

	[SerializeField] private WidgetVideoSuccessful m_widget_video_successful;

	private static VideoType s_pending_video_type = VideoType.Invalid;

	/// <summary>
	/// Set when a free video completes, so the popup can reopen to show its reward.
	/// </summary>
	public static bool IsPending { get { return s_pending_video_type != VideoType.Invalid; } }

	protected override UISource UISourceDismiss { get { return UISource.PopupProductCandyButtonDismiss; } }
	protected override UISource UISourceVideo { get { return UISource.PopupProductCandyButtonWatchVideoFree; } }

	public Transform TransformDismiss { get { return m_button_dismiss.transform; } }

	public static bool show_if_pending(UISource source)
	{
		if (!IsPending)
		{
			return false;
		}

		PopupManager.show<PopupProductCandy>(source);
		return true;
	}

	public override void on_watch_video_click()
	{
		// A full candy queue blocks the video so its reward is not lost.
		if (QueueManager.IsMaxed)
		{
			show_flyoff_text(Localization.Get("ERROR_CANDY_QUEUE_MAX"), UIButton.current);
			return;
		}

		if (!CandyManager.is_incent_available(VideoType.Free))
		{
			// Without an available video the list is refreshed so the button state updates.
			refresh_scrollable_base(false);
			return;
		}

		base.on_watch_video_click();
	}

	// CANDY_TYPE
	public WidgetProductCandy get_widget_product_candy(CandyDefinition definition)
	{
		// Snaps to the row of the highest unlocked candy, not of the given definition, so a candy
		// outside the visible rows is not found.
		WidgetScrollableCandy.WidgetData data = get_widget_data(CandyManager.DefinitionMaxUnlocked);

		if (data == null)
		{
			return null;
		}

		m_scrollable_base.snap_to_data(data);

		foreach (WidgetScrollable widget in m_scrollable_base.Widgets)
		{
			WidgetScrollableCandy widget_candy = widget as WidgetScrollableCandy;

			if (widget_candy == null)
			{
				continue;
			}

			WidgetProductCandy widget_product = widget_candy.get_widget_product(definition);

			if (widget_product != null)
			{
				return widget_product;
			}
		}

		return null;
	}

	public override bool on_incent_complete(int points = 0)
	{
		if (CandyManager.complete(VideoType.Free, points))
		{
			s_pending_video_type = VideoType.Free;
			return true;
		}

		return false;
	}

	protected override void on_show_start()
	{
		base.on_show_start();

		if (s_pending_video_type != VideoType.Invalid)
		{
			m_widget_video_successful.populate(CandyManager.get_definition(s_pending_video_type), s_pending_video_type);
			m_widget_video_successful.show(false);
		}
		else
		{
			m_widget_video_successful.dismiss();
		}

		// Cleared after display so the reward panel shows only once.
		s_pending_video_type = VideoType.Invalid;

		refresh_scrollable_base(true);
		WidgetScrollableCandy.WidgetData data = get_widget_data(CandyManager.DefinitionMaxUnlocked);
		m_scrollable_base.snap_to_data(data);
	}

	/// <summary>
	/// Groups definitions into rows of NUM_COLUMNS; 7 candies give rows of 3, 3 and 1.
	/// </summary>
	protected override ISortable[] get_data()
	{
		// CANDY_TYPE
		CandyDefinition[] definitions = CandyManager.get_definitions_product_candy();
		var data = new System.Collections.Generic.List<WidgetScrollableCandy.WidgetData>(definitions.Length);
		WidgetScrollableCandy.WidgetData widget_data = null;

		for (int i = 0; i < definitions.Length; i++)
		{
			CandyDefinition definition = definitions[i];

			if (widget_data == null)
			{
				widget_data = new WidgetScrollableCandy.WidgetData(definition, NUM_COLUMNS);
			}
			else
			{
				widget_data.Definitions.Add(definition);
			}

			if (widget_data.Definitions.Count == NUM_COLUMNS)
			{
				data.Add(widget_data);
				widget_data = null;
			}
		}

		if (widget_data != null)
		{
			data.Add(widget_data);
		}

		return data.ToArray();
	}

	// CANDY_TYPE
	private WidgetScrollableCandy.WidgetData get_widget_data(CandyDefinition definition)
	{
		ISortable[] data = m_scrollable_base.Data;

		for (int i = 0; i < data.Length; i++)
		{
			WidgetScrollableCandy.WidgetData widget_data = data[i] as WidgetScrollableCandy.WidgetData;

			if (widget_data != null && widget_data.contains(definition))
			{
				return widget_data;
			}
		}

		return null;
	}
}
