using System;
using UnityEngine;
using Xunit;

/// <summary>Local notifications: the game schedules its reminders with the device when it goes to the background.</summary>
[Collection("Game")]
public class NotificationTests
{
	[Fact]
	public void going_to_the_background_schedules_the_lapsed_player_reminder_three_days_on()
	{
		Assert.True(Main.NotificationsOn);
		DateTime now = Main.Date.ToLocalTime();

		EngineLoop.Pause(true);
		EngineLoop.Pause(false);
		GameFixture.frames(5);

		// Three days on, moved past the night's blackout (22:00 for 9 hours) when it falls inside.
		DateTime fire = NotificationManager.get_date_fired(NotificationType.PlayerLapsed_00);
		Assert.InRange(fire, now.AddDays(3).AddMinutes(-1), now.AddDays(3).AddHours(10));
	}
}
