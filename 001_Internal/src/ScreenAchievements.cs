/*
 * Lists every achievement in a scrollable view sorted by weight. It shows the achievement area
 * that matches the platform. On show, it scrolls to the first achievement marked ready.
 */
using UnityEngine;

public class ScreenAchievements : ScreenScrollable
{
	[SerializeField]
	private GameObject m_display_google_play;

	[SerializeField]
	private GameObject m_display_ios;

	[SerializeField]
	private UIGrid m_grid_buttons;

	public void on_stats_click()
	{
		dismiss(UISource.ScreenAchievementsButtonStats);
		ScreenManager.show<ScreenStats>(new object[]
		{
			UISource.ScreenAchievementsButtonStats
		});
	}

	protected override ISortable[] build_data()
	{
		WidgetScrollableAchievement.WidgetData[] array = new WidgetScrollableAchievement.WidgetData[AchievementManager.Achievements.Length];
		for (int i = 0; i < AchievementManager.Achievements.Length; i++)
		{
			array[i] = new WidgetScrollableAchievement.WidgetData(AchievementManager.Achievements[i]);
		}
		SortingHelper.sort(array, SortType.Weight);
		return array;
	}

	protected override void on_show_start()
	{
		base.on_show_start();
		// Refreshed first, because get_achievement_ready reads m_scrollable_base.Data.
		refresh_scrollable_base(false);
		// The Google Play area is hidden on Amazon and iOS, so on Amazon neither area is shown.
		NGUITools.SetActive(m_display_google_play, !Platforms.IsAmazon && !Platforms.IsiOS);
		NGUITools.SetActive(m_display_ios, Platforms.IsiOS);
		// Repositioned after the visibility changes above.
		m_grid_buttons.Reposition();
		ISortable achievement_ready = get_achievement_ready();
		if (achievement_ready != null)
		{
			m_scrollable_base.snap_to_data(achievement_ready);
		}
	}

	private ISortable get_achievement_ready()
	{
		ISortable[] data = m_scrollable_base.Data;
		// With no data there is nothing to snap to.
		if (ZooHelper.is_null_empty(data))
		{
			return null;
		}
		for (int i = 0; i < data.Length; i++)
		{
			WidgetScrollableAchievement.WidgetData widgetData;
			// Returns the first ready achievement in the scrollable's data order; entries of other
			// types or without an achievement are skipped.
			if ((widgetData = (data[i] as WidgetScrollableAchievement.WidgetData)) != null && widgetData.Achievement != null && widgetData.Achievement.IsReady)
			{
				return widgetData;
			}
		}
		return null;
	}
}
