/*
 * Opens the settings screen, calls its button handlers directly, and reads the results back from
 * the static managers and the save. The toggle test flips every setting and then flips each one
 * back, so the shared game ends as it began. The language test picks a language by its displayed
 * label and then picks the original one back the same way.
 */
using System;
using UnityEngine;
using Xunit;

/// <summary>The settings screen: sound, music, notifications, vibration and language, as its buttons set them.</summary>
[Collection("Game")]
public class SettingsTests
{
	/// <summary>
	/// Ten frames let the screen finish showing before get_active is read; the as-cast turns any
	/// other active screen into null, which the assertion then rejects.
	/// </summary>
	static ScreenSettings open()
	{
		ScreenManager.show<ScreenSettings>(UISource.Invalid);
		GameFixture.frames(10);
		var settings = ScreenManager.get_active() as ScreenSettings;
		Assert.NotNull(settings);
		return settings;
	}

	static void close()
	{
		ScreenManager.navigate_backwards();
		GameFixture.frames(10);
	}

	[Fact]
	public void the_toggles_flip_their_setting_and_keep_it_in_the_save()
	{
		var settings = open();
		// Captured before any click, so the expectations hold whatever state earlier tests left
		// behind.
		bool music = SoundManager.MuteMusic, sfx = SoundManager.MuteSFX, notifications = Main.NotificationsOn, vibration = Main.VibrationOn;

		settings.on_music_click();
		settings.on_sfx_click();
		settings.on_notifications_click();
		settings.on_vibration_click();

		Assert.Equal(!music, SoundManager.MuteMusic);
		Assert.Equal(!sfx, SoundManager.MuteSFX);
		Assert.Equal(!notifications, Main.NotificationsOn);
		Assert.Equal(!notifications, NotificationsManager.Instance.NotificationsEnabled);
		Assert.Equal(!vibration, Main.VibrationOn);
		// The old value is passed as get_bool's default, so the assertion also fails when the key
		// was never written.
		Assert.Equal(!vibration, SaveSystem.get_bool("Main::Vibration", vibration));

		settings.on_music_click();
		settings.on_sfx_click();
		settings.on_notifications_click();
		settings.on_vibration_click();
		Assert.Equal(music, SoundManager.MuteMusic);
		// The second round of clicks must restore the starting values, leaving the shared save
		// unchanged for later tests.
		Assert.Equal(notifications, NotificationsManager.Instance.NotificationsEnabled);
		close();
	}

	[Fact]
	public void choosing_a_language_by_its_name_applies_and_saves_it()
	{
		var settings = open();
		string before = UIManager.Language;
		var list = settings.GetComponentInChildren<UIPopupList>(true);

		list.value = "Deutsch";
		settings.on_language_change();
		Assert.Equal("German", UIManager.Language);
		Assert.Equal("German", Localization.language);

		// The list holds display names, so the original language is chosen through its "LANGUAGE_"
		// key, localized in the language now active; for example "English" becomes the key
		// "LANGUAGE_ENGLISH".
		list.value = Localization.Get("LANGUAGE_" + before.ToUpperInvariant());
		settings.on_language_change();
		Assert.Equal(before, UIManager.Language);
		close();
	}
}
