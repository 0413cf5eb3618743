/*
 * Drives a Facebook login while showing a waiting popup. On show it starts the login and a
 * timeout. Completion dismisses this popup and shows the connected popup. A login or cloud-save
 * failure, or the timeout, dismisses it and shows the disconnected popup with an error text. A
 * cloud save that becomes available marks the restore popup as pending and queues pending popups.
 */
using System;
using UnityEngine;

[Serializable]
public class PopupFacebookConnecting : PopupBase
{
	#region Editor
#pragma warning disable 0649

	/// <summary>
	/// Seconds to wait for login before it counts as failed.
	/// </summary>
	[SerializeField] private float m_time_out;

#pragma warning restore 0649
	#endregion

	public override void on_stop_all_coroutines()
	{
		base.on_stop_all_coroutines();
		// Clears the timeout handle so it is not treated as running.
		m_wait_for_timeout = null;
	}

	protected override void on_show_start()
	{
		base.on_show_start();
		// Removing before adding keeps one subscription across repeated shows. This handler
		// unsubscribes itself on first call and is not part of add_listeners.
		CloudSaveHandler.on_cloud_save_available_event -= on_cloud_save_available_listener;
		CloudSaveHandler.on_cloud_save_available_event += on_cloud_save_available_listener;
		// Try to login
		GCFacebookManager.Instance.login();
		// Wait for it to complete
		TimeHelper.wait_to_call(this, on_wait_for_timeout_complete, ref m_wait_for_timeout, m_time_out);
	}

	protected override void add_listeners()
	{
		base.add_listeners();
		GCCloudSaveManager.OnHeaderInfoLoadFailedEvent += on_cloud_save_header_failed_listener;
		GCCloudSaveManager.OnSaveStateLoadFailedEvent += on_cloud_save_save_state_failed_listener;

		GCFacebookManager.on_login_failed_event += on_login_failed_listener;
		GCFacebookManager.on_login_complete_event += on_login_complete_listener;
	}

	protected override void remove_listeners()
	{
		base.remove_listeners();
		GCCloudSaveManager.OnHeaderInfoLoadFailedEvent -= on_cloud_save_header_failed_listener;
		GCCloudSaveManager.OnSaveStateLoadFailedEvent -= on_cloud_save_save_state_failed_listener;

		GCFacebookManager.on_login_failed_event -= on_login_failed_listener;
		GCFacebookManager.on_login_complete_event -= on_login_complete_listener;
	}

	private void dismiss_on_failure(string message_00, string message_01)
	{
		dismiss(UISource.PopupFacebookConnectingFailure);
		// Joins the two parts with a blank line only when the second one is present. For example,
		// "Cannot log in" and "Denied" become "Cannot log in\n\nDenied", while an empty second
		// part leaves just "Cannot log in".
		string error = string.Format("{0}{1}{2}", message_00, string.IsNullOrEmpty(message_01) ? string.Empty : "\n\n", message_01);
		// Passes the error plus a source, which meets the two-argument minimum of
		// PopupFacebookDisconnected.
		PopupManager.show<PopupFacebookDisconnected>(error, UISource.PopupFacebookConnectingFailure);
	}

	private void on_wait_for_timeout_complete()
	{
		m_wait_for_timeout = null;
		// A timeout follows the same path as a failed login, with an empty detail message.
		on_login_failed_listener(string.Empty);
	}

	private void on_cloud_save_available_listener()
	{
		CloudSaveHandler.on_cloud_save_available_event -= on_cloud_save_available_listener;

		PopupCloudSaveRestore.IsPending = true;
		// The restore popup appears through the pending-popup queue after a 0.1 second delay, not
		// right away.
		PopupManager.queue_pending_popups(UISource.PopupFacebookConnectingCloudSaveAvailable, 0.1f);
	}

	private void on_login_complete_listener()
	{
		dismiss(UISource.PopupFacebookConnectingLoginComplete);
		PopupManager.show<PopupFacebookConnected>(UISource.PopupFacebookConnectingLoginComplete);
	}

	private void on_cloud_save_header_failed_listener(string message)
	{
		dismiss_on_failure(Localization.Get("ERROR_CLOUD_SAVE_HEADER"), message);
	}

	private void on_cloud_save_save_state_failed_listener(string message)
	{
		dismiss_on_failure(Localization.Get("ERROR_CLOUD_SAVE_STATE"), message);
	}

	private void on_login_failed_listener(string message)
	{
		dismiss_on_failure(Localization.Get("ERROR_FACEBOOK_CANNOT_LOGIN"), message);
	}

	#region Private Variables

	private Coroutine m_wait_for_timeout;

	#endregion
}
