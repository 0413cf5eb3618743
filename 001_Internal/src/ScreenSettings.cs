/*
 * Runs the settings screen: toggles for music, sound effects, notifications, number format and
 * vibration, a language picker, cloud save and load, feedback, purchase restore and links to
 * external pages. Each toggle flips a global setting and then calls refresh_buttons, which shows
 * the on or off button for each setting and re-lays out the toggle grids. Language choice maps the
 * localized display names in m_languages back to language keys; the map is rebuilt on Awake and on
 * OnLocalize so the names follow the active language.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ScreenSettings : ScreenBase
{
	[SerializeField]
	private string m_feedback_email;

	[SerializeField]
	private string m_privacy_url;

	[SerializeField]
	private string m_terms_of_service_url;

	[SerializeField]
	private string m_tips_hints_url;

	[SerializeField]
	private UIButton m_button_cloud_load;

	[SerializeField]
	private UIButton m_button_cloud_save;

	[SerializeField]
	private UIButton m_button_music_on;

	[SerializeField]
	private UIButton m_button_music_off;

	[SerializeField]
	private UIButton m_button_notifications_on;

	[SerializeField]
	private UIButton m_button_notifications_off;

	[SerializeField]
	private UIButton m_button_restore;

	[SerializeField]
	private UIButton m_button_scientific_on;

	[SerializeField]
	private UIButton m_button_scientific_off;

	[SerializeField]
	private UIButton m_button_sfx_on;

	[SerializeField]
	private UIButton m_button_sfx_off;

	[SerializeField]
	private UIGrid[] m_grids_toggle;

	[SerializeField]
	private UILabel m_label_language;

	[SerializeField]
	private UILabel m_label_version_number;

	[SerializeField]
	private UIPopupList m_popup_list_language;

	[SerializeField]
	private Transform m_widget_anchor_cloud_load;

	[SerializeField]
	private Transform m_widget_anchor_cloud_save;

	/// <summary>
	/// Language key, as stored in UIManager.Language, mapped to its localized display name;
	/// refresh_language indexes it by the current language, so that language must be one of the
	/// thirteen keys or the indexer throws.
	/// </summary>
	private Dictionary<string, string> m_languages;

	/// <summary>
	/// Checks in order: connection, then GCFacebookManager login, then
	/// CloudSaveHandler.IsAvailable; if the first two pass and the last fails, the click does
	/// nothing.
	/// </summary>
	public void on_cloud_load_click()
	{
		if (!NetworkStateManager.isConnected)
		{
			PopupManager.show<PopupNoInternet>(UISource.ScreenSettingsButtonCloudLoad);
		}
		else if (!GCFacebookManager.Instance.IsLoggedIn)
		{
			PopupManager.show<PopupFacebookInfoCloudSave>(UISource.ScreenSettingsButtonCloudLoad);
		}
		else if (CloudSaveHandler.IsAvailable)
		{
			dismiss(UISource.ScreenSettingsButtonCloudLoad);
			PopupManager.show<PopupCloudSaveRestore>(UISource.ScreenSettingsButtonCloudLoad);
		}
	}

	public void on_cloud_load_unavailable_click()
	{
		string text = string.Empty;
		// The tournament message appears only when the player is enrolled and the cloud data
		// belongs to a different tournament ID; in every other case, including an unenrolled
		// player, the update-required message is shown.
		text = ((!TournamentManager.IsEnrolled || CloudSaveHandler.CloudDataTournamentID == TournamentManager.TournamentID) ? Localization.Get("DESCRIPTION_APP_UPDATE_REQUIRED") : Localization.Get("DESCRIPTION_TOURNAMENT_CLOUD_LOAD_RESTRICTED"));
		show_widget_unavailable_info(m_widget_anchor_cloud_load, text);
	}

	/// <summary>
	/// Unlike cloud load, there is no CloudSaveHandler.IsAvailable check; once connected and logged
	/// in, the screen closes and the confirmation popup opens.
	/// </summary>
	public void on_cloud_save_click()
	{
		if (!NetworkStateManager.isConnected)
		{
			PopupManager.show<PopupNoInternet>(UISource.ScreenSettingsButtonCloudSave);
		}
		else if (!GCFacebookManager.Instance.IsLoggedIn)
		{
			PopupManager.show<PopupFacebookInfoCloudSave>(UISource.ScreenSettingsButtonCloudSave);
		}
		else
		{
			dismiss(UISource.ScreenSettingsButtonCloudSave);
			PopupManager.show<PopupCloudSaveConfirmation>(UISource.ScreenSettingsButtonCloudSave);
		}
	}

	public void on_cloud_save_unavailable_click()
	{
		show_widget_unavailable_info(m_widget_anchor_cloud_save, Localization.Get("DESCRIPTION_APP_UPDATE_REQUIRED"));
	}

	public void on_facebook_click()
	{
		if (GCFacebookManager.Instance.IsLoggedIn)
		{
			PopupManager.show<PopupFacebookInfo>(UISource.ScreenSettingsButtonFacebook);
		}
		else
		{
			dismiss(UISource.ScreenSettingsButtonFacebook);
			on_facebook_connect_click();
		}
	}

	public void on_language_click()
	{
	}

	/// <summary>
	/// Finds the key whose display name equals the selected popup value by a linear scan; if
	/// nothing matches, the language stays the same and only the version label is set again.
	/// </summary>
	public void on_language_change()
	{
		if (!(m_popup_list_language == null))
		{
			foreach (KeyValuePair<string, string> language in m_languages)
			{
				if (m_popup_list_language.value == language.Value)
				{
					UIManager.Language = language.Key;
					refresh_language();
					break;
				}
			}
			UIHelper.set_value(m_label_version_number, StringHelper.build_version_number());
		}
	}

	public void on_music_click()
	{
		SoundManager.MuteMusic = !SoundManager.MuteMusic;
		refresh_buttons();
	}

	public void on_notifications_click()
	{
		Main.NotificationsOn = !Main.NotificationsOn;
		refresh_buttons();
	}

	public void on_number_format_click()
	{
		UIManager.NumberFormat = ((UIManager.NumberFormat == NumberFormat.Scientific) ? NumberFormat.Default : NumberFormat.Scientific);
		refresh_buttons();
	}

	/// <summary>
	/// The in-game feedback screen is used only when ScreenSendFeedback.IsAvailable holds;
	/// otherwise the configured feedback target is opened as a URL.
	/// </summary>
	public void on_feedback_click()
	{
		if (!NetworkStateManager.isConnected)
		{
			PopupManager.show<PopupNoInternet>(UISource.ScreenSettingsButtonFeedback);
		}
		else if (ScreenSendFeedback.IsAvailable)
		{
			ScreenManager.show<ScreenSendFeedback>(UISource.ScreenSettingsButtonFeedback);
		}
		else
		{
			UIManager.open_url(m_feedback_email);
		}
	}

	public void on_privacy_click()
	{
		UIManager.open_url(m_privacy_url);
	}

	public void on_quit_click()
	{
		dismiss(UISource.ScreenSettingsButtonQuit);
		PopupManager.show<PopupQuitGame>(UISource.ScreenSettingsButtonQuit);
	}

	/// <summary>
	/// Both listeners are subscribed before the restore starts, and each removes both when it
	/// fires, so one restore shows exactly one popup and leaves no handlers behind.
	/// </summary>
	public void on_restore_click()
	{
		IAPHelper.OnIAPRestoreTransactionsFailedEvent += on_iap_restore_transactions_failed_listener;
		IAPHelper.OnIAPRestoreTransactionsFinishedEvent += on_iap_restore_transactions_finished_listener;
		IAPHelper.restore_transactions();
	}

	public void on_sfx_click()
	{
		SoundManager.MuteSFX = !SoundManager.MuteSFX;
		refresh_buttons();
	}

	public void on_terms_of_service_click()
	{
		UIManager.open_url(m_terms_of_service_url);
	}

	public void on_tips_hints_click()
	{
		UIManager.open_url(m_tips_hints_url);
	}

	public void on_vibration_click()
	{
		Main.VibrationOn = !Main.VibrationOn;
		refresh_buttons();
	}

	/// <summary>
	/// A successful cloud load can change tournament and app version state, so the handler
	/// refreshes the cloud button availability while the screen is shown.
	/// </summary>
	protected override void add_listeners()
	{
		base.add_listeners();
		GCCloudSaveManager.OnSaveStateLoadSuccessEvent += on_save_state_load_success_listener;
	}

	protected override void remove_listeners()
	{
		base.remove_listeners();
		GCCloudSaveManager.OnSaveStateLoadSuccessEvent -= on_save_state_load_success_listener;
	}

	/// <summary>
	/// Once any feedback email has been counted (the count is persisted), every later closing of
	/// this screen asks for new cloud patch data.
	/// </summary>
	protected override void on_dismiss_start()
	{
		base.on_dismiss_start();
		if (ScreenSendFeedback.NumEmailSent > 0)
		{
			CloudPatchHandler.get_new_cloud_data();
		}
	}

	protected override void on_show_start()
	{
		base.on_show_start();
		refresh_buttons();
		refresh_language();
		UIHelper.set_value(m_label_version_number, StringHelper.build_version_number());
	}

	private void build_languages()
	{
		// Keys are the values stored in UIManager.Language; values are looked up again on every
		// rebuild, so the popup shows names in the current language.
		m_languages = new Dictionary<string, string>
		{
			{
				"German",
				Localization.Get("LANGUAGE_GERMAN")
			},
			{
				"English",
				Localization.Get("LANGUAGE_ENGLISH")
			},
			{
				"Spanish",
				Localization.Get("LANGUAGE_SPANISH")
			},
			{
				"French",
				Localization.Get("LANGUAGE_FRENCH")
			},
			{
				"Italian",
				Localization.Get("LANGUAGE_ITALIAN")
			},
			{
				"Dutch",
				Localization.Get("LANGUAGE_DUTCH")
			},
			{
				"Norwegian",
				Localization.Get("LANGUAGE_NORWEGIAN")
			},
			{
				"Portuguese",
				Localization.Get("LANGUAGE_PORTUGUESE")
			},
			{
				"Russian",
				Localization.Get("LANGUAGE_RUSSIAN")
			},
			{
				"Chinese (Simplified)",
				Localization.Get("LANGUAGE_CHINESE_SIMPLIFIED")
			},
			{
				"Chinese (Traditional)",
				Localization.Get("LANGUAGE_CHINESE_TRADITIONAL")
			},
			{
				"Japanese",
				Localization.Get("LANGUAGE_JAPANESE")
			},
			{
				"Korean",
				Localization.Get("LANGUAGE_KOREAN")
			}
		};
		List<string> list = new List<string>(m_languages.Count);
		foreach (KeyValuePair<string, string> language in m_languages)
		{
			list.Add(language.Value);
		}
		// The popup is filled in the dictionary's enumeration order, and its current value is then
		// set from the active language.
		if (!(m_popup_list_language == null))
		{
			m_popup_list_language.Clear();
			for (int i = 0; i < list.Count; i++)
			{
				m_popup_list_language.AddItem(list[i]);
			}
			refresh_language();
		}
	}

	/// <summary>
	/// Shows exactly one of each on/off pair for each setting from current global state; both
	/// notification buttons stay hidden while the notifications AB variable is off.
	/// </summary>
	private void refresh_buttons()
	{
		bool value = ABVariables.NOTIFICATIONS_LOCAL_ACTIVE.Value;
		NGUITools.SetActive(m_button_music_on, !SoundManager.MuteMusic);
		NGUITools.SetActive(m_button_music_off, SoundManager.MuteMusic);
		NGUITools.SetActive(m_button_sfx_on, !SoundManager.MuteSFX);
		NGUITools.SetActive(m_button_sfx_off, SoundManager.MuteSFX);
		NGUITools.SetActive(m_button_notifications_on, value && Main.NotificationsOn);
		NGUITools.SetActive(m_button_notifications_off, value && !Main.NotificationsOn);
		NGUITools.SetActive(m_button_scientific_on, UIManager.NumberFormat == NumberFormat.Scientific);
		NGUITools.SetActive(m_button_scientific_off, UIManager.NumberFormat != NumberFormat.Scientific);
		// The restore purchases button appears only on iOS.
		NGUITools.SetActive(m_button_restore, Platforms.IsiOS);
		// Repositioning after the visibility changes lets each grid close the gaps left by hidden
		// buttons.
		for (int i = 0; i < m_grids_toggle.Length; i++)
		{
			m_grids_toggle[i].Reposition();
		}
		// Both cloud buttons first follow the app version check; loading is then also blocked
		// while enrolled in an active tournament or while a tournament reward is unclaimed.
		if (!(m_button_cloud_save == null) && !(m_button_cloud_load == null))
		{
			m_button_cloud_save.IsAvailable = CloudSaveHandler.IsAppVersionCurrent;
			m_button_cloud_load.IsAvailable = CloudSaveHandler.IsAppVersionCurrent;
			if (TournamentManager.FeatureState == FeatureState.Active && TournamentManager.IsEnrolled)
			{
				m_button_cloud_load.IsAvailable = false;
			}
			else if (TournamentManager.get_unclaimed_reward() != null)
			{
				m_button_cloud_load.IsAvailable = false;
			}
		}
	}

	/// <summary>
	/// Sets both the label and the popup selection to the display name of the current language, so
	/// opening the popup starts on the active entry.
	/// </summary>
	private void refresh_language()
	{
		if (!(m_popup_list_language == null))
		{
			UIHelper.set_value(m_label_language, m_languages[UIManager.Language]);
			m_popup_list_language.value = m_languages[UIManager.Language];
		}
	}

	private void on_iap_restore_transactions_failed_listener(string error)
	{
		IAPHelper.OnIAPRestoreTransactionsFailedEvent -= on_iap_restore_transactions_failed_listener;
		IAPHelper.OnIAPRestoreTransactionsFinishedEvent -= on_iap_restore_transactions_finished_listener;
		PopupManager.show<PopupGenericMessage>(Localization.Get("TITLE_ERROR"), Localization.Get("DESCRIPTION_PURCHASES_RESTORE_FAILED"));
	}

	private void on_iap_restore_transactions_finished_listener()
	{
		IAPHelper.OnIAPRestoreTransactionsFailedEvent -= on_iap_restore_transactions_failed_listener;
		IAPHelper.OnIAPRestoreTransactionsFinishedEvent -= on_iap_restore_transactions_finished_listener;
		PopupManager.show<PopupGenericMessage>(Localization.Get("TITLE_PURCHASES_RESTORED"), Localization.Get("DESCRIPTION_PURCHASES_RESTORED"));
	}

	private void on_save_state_load_success_listener(string type, int epoch_date, string data)
	{
		refresh_buttons();
	}

	/// <summary>
	/// Called when the localization language changes; rebuilding refreshes the display names and
	/// the popup items in the new language.
	/// </summary>
	private void OnLocalize()
	{
		build_languages();
	}

	protected override void Awake()
	{
		base.Awake();
		build_languages();
	}
}
