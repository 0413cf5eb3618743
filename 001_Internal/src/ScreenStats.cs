/// <summary>
/// Statistics screen, opened from the achievements screen; its button goes back there.
/// </summary>
public class ScreenStats : ScreenBase
{
	public void on_achievements_click()
	{
		dismiss(UISource.ScreenStatsButtonAchievements);
		ScreenManager.show<ScreenAchievements>(UISource.ScreenStatsButtonAchievements);
	}
}
