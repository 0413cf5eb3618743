/*
 * Collects user feedback, packages it with device, game and purchase diagnostics plus several
 * exported files, and sends it as one email over SMTP without leaving the game. on_show_start
 * exports the attachment files into the save directory and clears the inputs when the last send
 * succeeded; on_send_click checks the fields and starts send_coroutine; that coroutine builds the
 * MailMessage, calls SendAsync, and polls the static s_is_sending flag until callback clears it.
 * The static fail and clear flags outlive each screen instance, so a failed send keeps the typed
 * text for the next opening, and repeated failures hide the feature through IsAvailable.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Net.Mail;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using UnityEngine;

public class ScreenSendFeedback : ScreenBase
{
	private const string EDITOR_EMAIL = "editor@studio.example";

	private const string DEVELOPER_EMAIL = "editor@studio.example, testers@studio.example";

	private const string GENERIC_BODY = "<empty>";

	private const string GENERIC_EMAIL = "user@mail.com";

	private const string FILE_NAME_GAME_SAVE = "ZooShare";

	private const string FILENAME_ABV = "ZooABV.json";

	private const string FILENAME_ABV_CACHED = "ZooABV.Cached.json";

	private const string FILENAME_BODY = "ZooUserData.txt";

	private const string FILENAME_ERROR_LOG = "ZooErrors.txt";

	private const string NUM_EMAIL_SENT = "ScreenSendFeedback::NumEmailSent";

	private const string SEPARATOR = "\n\n--------------------\n\n";

	[SerializeField]
	private GameObject m_display_message;

	[SerializeField]
	private GameObject m_display_sending;

	[SerializeField]
	private GameObject m_display_spinner;

	[SerializeField]
	private UIButton m_button_developer;

	[SerializeField]
	private UIInput m_input_body;

	[SerializeField]
	private UIInput m_input_email;

	[SerializeField]
	private UIInput m_input_subject;

	[SerializeField]
	private UILabel m_label_sending;

	/// <summary>
	/// Starts true so the first opening shows empty fields; on_send_click sets it false and only a
	/// successful send in callback sets it back, so text typed before a failed send is still there
	/// next time.
	/// </summary>
	private static bool s_clear_fields = true;

	/// <summary>
	/// Static, so it lasts as long as the process: callback resets it to zero on success, and every
	/// failure counted in send_coroutine or callback moves IsAvailable closer to the fail limit.
	/// </summary>
	private static int s_fail_count;

	/// <summary>
	/// Set by send_coroutine before sending and cleared by callback or by a failed SendAsync setup;
	/// the coroutine polls it once per frame to learn when delivery has finished.
	/// </summary>
	private static bool s_is_sending;

	private static string s_error_string;

	private Coroutine m_coroutine_send;

	private string m_file_path_abv;

	private string m_file_path_abv_cached;

	private string m_file_path_error_log;

	private string m_file_path_user_data;

	public static bool IsAvailable
	{
		get
		{
			// All six SMTP settings come from AB variables and must be non-empty, with a port
			// above zero; even then, the feature turns off once failures reach the limit, e.g.
			// with a limit of 3, three failed sends hide it until a later success resets the
			// count.
			if (!string.IsNullOrEmpty(ABVariables.FEEDBACK_RECIPIENT_EMAIL.Value) && !string.IsNullOrEmpty(ABVariables.FEEDBACK_SENDER_EMAIL.Value) && !string.IsNullOrEmpty(ABVariables.FEEDBACK_SENDER_HOST.Value) && !string.IsNullOrEmpty(ABVariables.FEEDBACK_SENDER_PASSWORD.Value) && !string.IsNullOrEmpty(ABVariables.FEEDBACK_SENDER_USER_NAME.Value) && ABVariables.FEEDBACK_SENDER_PORT.Value > 0)
			{
				return s_fail_count < ABVariables.FEEDBACK_FAIL_LIMIT.Value;
			}
			return false;
		}
	}

	/// <summary>
	/// Kept in the save system rather than a field, so the count survives restarts; ScreenSettings
	/// reads it to decide whether to refresh cloud patch data when it closes.
	/// </summary>
	public static int NumEmailSent
	{
		get
		{
			return SaveSystem.get_int(NUM_EMAIL_SENT, 0);
		}
		private set
		{
			SaveSystem.set_int(NUM_EMAIL_SENT, value);
		}
	}

	protected override UISource UISourceDismiss
	{
		get
		{
			return UISource.ScreenSendFeedbackButtonDismiss;
		}
	}

	/// <summary>
	/// Fills missing body and email with fixed defaults, then puts a fixed single address in the
	/// subject; the routing test in send_coroutine accepts it (no space or comma, expected domain
	/// suffix) and uses it as the recipient.
	/// </summary>
	public void on_developer_click()
	{
		m_input_body.value = m_input_body.value.Trim();
		if (string.IsNullOrEmpty(m_input_body.value) || m_input_body.value.ToLower() == "<empty>")
		{
			m_input_body.value = "Developer Mail";
		}
		// Spaces and newlines are removed before the same email rule that on_send_click uses, so a
		// value that fails that rule is replaced rather than rejected.
		m_input_email.value = m_input_email.value.Trim().Replace(" ", string.Empty).Replace("\n", string.Empty);
		if (string.IsNullOrEmpty(m_input_email.value) || m_input_email.value.ToLower() == "user@mail.com" || !m_input_email.value.Contains("@") || !m_input_email.value.Contains("."))
		{
			m_input_email.value = "developer@studio.example";
		}
		m_input_subject.value = "editor@studio.example";
		on_send_click();
	}

	public void on_send_click()
	{
		// Cleared before validation, so even a rejected attempt keeps the typed fields for the
		// next time the screen opens.
		s_clear_fields = false;
		// In the editor every check below is skipped and the send starts with whatever the fields
		// hold.
		if (Application.isEditor)
		{
			TimeHelper.start_coroutine(this, send_coroutine(), ref m_coroutine_send);
			return;
		}
		m_input_body.value = m_input_body.value.Trim();
		if (string.IsNullOrEmpty(m_input_body.value) || m_input_body.value.ToLower() == "<empty>")
		{
			PopupManager.show<PopupGenericMessage>(Localization.Get("TITLE_ERROR"), Localization.Get("ERROR_INVALID_FEEDBACK_BODY"));
			return;
		}
		m_input_subject.value = m_input_subject.value.Trim().Replace("\n", string.Empty);
		if (string.IsNullOrEmpty(m_input_subject.value))
		{
			PopupManager.show<PopupGenericMessage>(Localization.Get("TITLE_ERROR"), Localization.Get("ERROR_INVALID_FEEDBACK_SUBJECT"));
			return;
		}
		// The email must hold both '@' and '.' after whitespace is removed, and must not be the
		// placeholder; this is a shape check only, with no full address parsing.
		m_input_email.value = m_input_email.value.Trim().Replace(" ", string.Empty).Replace("\n", string.Empty);
		if (string.IsNullOrEmpty(m_input_email.value) || m_input_email.value.ToLower() == "user@mail.com" || !m_input_email.value.Contains("@") || !m_input_email.value.Contains("."))
		{
			PopupManager.show<PopupGenericMessage>(Localization.Get("TITLE_ERROR"), Localization.Get("ERROR_INVALID_FEEDBACK_EMAIL"));
			return;
		}
		TimeHelper.start_coroutine(this, send_coroutine(), ref m_coroutine_send);
	}

	public override void on_stop_all_coroutines()
	{
		base.on_stop_all_coroutines();
		m_coroutine_send = null;
	}

	/// <summary>
	/// Runs on each opening: it resets the three display groups to the message view, sets up the
	/// developer button, then exports every file that send_coroutine later attaches, so the
	/// attachments reflect the state at the moment the screen opened.
	/// </summary>
	protected override void on_show_start()
	{
		base.on_show_start();
		NGUITools.SetActive(m_button_developer, DebugManager.IsDeveloperDevice);
		NGUITools.SetActive(m_display_message, true);
		NGUITools.SetActive(m_display_sending, false);
		NGUITools.SetActive(m_display_spinner, false);
		if (s_clear_fields)
		{
			m_input_subject.value = string.Empty;
			m_input_email.value = string.Empty;
			m_input_body.value = string.Empty;
		}
		string saveDirectory = SaveStateExporter.get_save_directory();
		m_file_path_abv = saveDirectory + "/ZooABV.json";
		m_file_path_abv_cached = saveDirectory + "/ZooABV.Cached.json";
		m_file_path_user_data = saveDirectory + "/ZooUserData.txt";
		m_file_path_error_log = saveDirectory + "/ZooErrors.txt";
		// Writes the game state under the share name; send_coroutine later attaches the file at
		// SaveStateExporter.get_save_file_path for that same name.
		SaveSystem.save_game_state("ZooShare");
		// Local AB values and the values from the dashboard go to two separate files so both sets
		// can be compared in the report.
		save_ab_variables(m_file_path_abv, ABTestManager.VariableValueType.Local);
		save_ab_variables(m_file_path_abv_cached, ABTestManager.VariableValueType.Dashboard);
		save_user_data(m_file_path_user_data);
		ErrorManager.save_to_file(m_file_path_error_log);
	}

	/// <summary>
	/// Removes only the two AB variable exports; the user data, error log and shared save files
	/// stay in the save directory.
	/// </summary>
	protected override void on_dismiss_start()
	{
		base.on_dismiss_start();
		CloudPatchHandler.get_new_cloud_data();
		try
		{
			if (File.Exists(m_file_path_abv))
			{
				File.Delete(m_file_path_abv);
			}
		}
		catch (Exception)
		{
		}
		try
		{
			if (File.Exists(m_file_path_abv_cached))
			{
				File.Delete(m_file_path_abv_cached);
			}
		}
		catch (Exception)
		{
		}
	}

	/// <summary>
	/// Attaches the file as a binary stream and copies its creation, write and access times into
	/// the Content-Disposition header; a missing file makes the Attachment constructor throw, which
	/// send_coroutine catches and counts as a failure.
	/// </summary>
	private void add_file(string filename, MailMessage mail)
	{
		Attachment attachment = new Attachment(filename, "application/octet-stream");
		System.Net.Mime.ContentDisposition contentDisposition = attachment.ContentDisposition;
		contentDisposition.CreationDate = File.GetCreationTime(filename);
		contentDisposition.ModificationDate = File.GetLastWriteTime(filename);
		contentDisposition.ReadDate = File.GetLastAccessTime(filename);
		mail.Attachments.Add(attachment);
	}

	/// <summary>
	/// Produces the mail body: the user's text and email followed by the same four diagnostic
	/// sections that save_user_data writes, each split by the dashed separator; the final Trim
	/// drops the trailing newline left by the last section.
	/// </summary>
	private string get_body_text()
	{
		StringBuilder stringBuilder = new StringBuilder(8192);
		stringBuilder.Append(m_input_body.value.Trim());
		stringBuilder.Append("\n\n--------------------\n\n");
		stringBuilder.Append("Email: " + m_input_email.value.Trim());
		stringBuilder.Append("\n\n--------------------\n\n");
		stringBuilder.Append(get_system_info());
		stringBuilder.Append("\n\n--------------------\n\n");
		stringBuilder.Append(MetricsManager.get_game_info());
		stringBuilder.Append("\n\n--------------------\n\n");
		stringBuilder.Append(get_currency_premium_history());
		stringBuilder.Append("\n\n--------------------\n\n");
		stringBuilder.Append(get_product_history());
		return stringBuilder.ToString().Trim();
	}

	private string get_system_info()
	{
		StringBuilder stringBuilder = new StringBuilder(1024);
		stringBuilder.AppendLine("Version: " + StringHelper.build_version_number());
		stringBuilder.AppendLine("Advertiser ID: " + Main.AdvertiserID);
		stringBuilder.AppendLine("Vendor ID: " + DeviceUtilities.get_vendor_id());
		stringBuilder.AppendLine("Cloud ID (Last Posted): " + CloudSaveHandler.LastPostedCloudId);
		stringBuilder.AppendLine("Cloud ID (Primary): " + CloudSaveHandler.PrimaryId);
		stringBuilder.AppendLine("Cloud Patch ID: " + CloudPatchHandler.CloudPatchID);
		stringBuilder.AppendLine("Device Model: " + SystemInfo.deviceModel);
		stringBuilder.AppendLine("Device Name: " + SystemInfo.deviceName);
		stringBuilder.AppendLine("Device Type: " + SystemInfo.deviceType);
		stringBuilder.AppendLine("Device Unique Identifier: " + DeviceUtilities.get_system_info_device_unique_identifier());
		stringBuilder.AppendLine("Graphics Device ID: " + SystemInfo.graphicsDeviceID);
		stringBuilder.AppendLine("Graphics Device Name: " + SystemInfo.graphicsDeviceName);
		stringBuilder.AppendLine("Graphics Device Type: " + SystemInfo.graphicsDeviceType);
		stringBuilder.AppendLine("Graphics Device Vendor: " + SystemInfo.graphicsDeviceVendor);
		stringBuilder.AppendLine("Graphics Memory Size: " + SystemInfo.graphicsMemorySize);
		stringBuilder.AppendLine("Graphics Multi Threaded: " + SystemInfo.graphicsMultiThreaded);
		stringBuilder.AppendLine("Graphics Shader Level: " + SystemInfo.graphicsShaderLevel);
		stringBuilder.AppendLine("Max Texture Size: " + SystemInfo.maxTextureSize);
		stringBuilder.AppendLine("Operating System: " + SystemInfo.operatingSystem);
		stringBuilder.AppendLine("Processor Count: " + SystemInfo.processorCount);
		stringBuilder.AppendLine("Processor Frequency: " + SystemInfo.processorFrequency);
		stringBuilder.AppendLine("Processor Type: " + SystemInfo.processorType);
		stringBuilder.AppendLine("Supports Accelerometer: " + SystemInfo.supportsAccelerometer);
		stringBuilder.AppendLine("System Memory Size: " + SystemInfo.systemMemorySize);
		stringBuilder.AppendLine("Data Path: " + Application.dataPath);
		return stringBuilder.ToString().Trim();
	}

	private string get_currency_premium_history()
	{
		StringBuilder stringBuilder = new StringBuilder(1024);
		stringBuilder.AppendLine("Currency Premium History:");
		foreach (string currency_premium_history in CurrencyManager.get_currency_premium_history())
		{
			if (!string.IsNullOrEmpty(currency_premium_history))
			{
				stringBuilder.AppendLine(currency_premium_history);
			}
		}
		return stringBuilder.ToString().Trim();
	}

	private string get_product_history()
	{
		StringBuilder stringBuilder = new StringBuilder(1024);
		stringBuilder.AppendLine("Product Purchase History:");
		foreach (string purchaseHistoryReceipt in ProductManager.PurchaseHistoryReceipts)
		{
			if (!string.IsNullOrEmpty(purchaseHistoryReceipt))
			{
				stringBuilder.AppendLine(purchaseHistoryReceipt);
			}
		}
		return stringBuilder.ToString().Trim();
	}

	/// <summary>
	/// Asks for every variable (int.MaxValue as the limit) but writes only the first JSON string
	/// returned; an empty list or empty formatted text leaves any existing file unchanged, and
	/// write errors are swallowed.
	/// </summary>
	private void save_ab_variables(string file_path, ABTestManager.VariableValueType value_type)
	{
		List<string> all_variables_as_json = ABTestManager.get_all_variables_as_json(int.MaxValue, value_type);
		if (all_variables_as_json.Count == 0)
		{
			return;
		}
		string text = JSONFormatter.format(all_variables_as_json[0], "    ");
		if (string.IsNullOrEmpty(text))
		{
			return;
		}
		try
		{
			File.WriteAllText(file_path, text);
		}
		catch (Exception)
		{
		}
	}

	/// <summary>
	/// Writes the same diagnostics as get_body_text without the user's message and email, so they
	/// also arrive as a separate text attachment.
	/// </summary>
	private void save_user_data(string file_path)
	{
		StringBuilder stringBuilder = new StringBuilder(8192);
		stringBuilder.Append(get_system_info());
		stringBuilder.Append("\n\n--------------------\n\n");
		stringBuilder.Append(MetricsManager.get_game_info());
		stringBuilder.Append("\n\n--------------------\n\n");
		stringBuilder.Append(get_currency_premium_history());
		stringBuilder.Append("\n\n--------------------\n\n");
		stringBuilder.Append(get_product_history());
		string text = stringBuilder.ToString().Trim();
		try
		{
			File.WriteAllText(file_path, text);
		}
		catch (Exception)
		{
		}
	}

	/// <summary>
	/// Drives the whole send across several frames: it switches to the sending view, builds the
	/// message, starts SendAsync, waits for callback, shows success or error for a short delay,
	/// then disposes the mail, counts the send and closes the screen.
	/// </summary>
	private IEnumerator send_coroutine()
	{
		disable_input(this);
		NGUITools.SetActive(m_display_message, false);
		NGUITools.SetActive(m_display_sending, true);
		NGUITools.SetActive(m_display_spinner, true);
		UIHelper.set_loc(m_label_sending, "DESCRIPTION_SEND_FEEDBACK_INFO");
		// Gives one frame for the sending view and spinner to draw before the synchronous work of
		// building the message and reading the attachments.
		yield return null;
		MailMessage mail = new MailMessage();
		s_is_sending = true;
		// The subject tag is the part before '@', upper-cased: with '@' at index 3 the first three
		// characters are kept, e.g. "abc" becomes "ABC"; with no '@', or one at index 0, the whole
		// trimmed text is used.
		string id = m_input_email.value.Trim();
		int num = id.IndexOf(char.Parse("@"));
		if (num > 0)
		{
			id = id.Substring(0, num);
		}
		id = id.ToUpper();
		string subject = m_input_subject.value.Trim();
		// Recipient order: a subject that looks like a single address on the studio domain wins,
		// then the editor address, then the tester list for debug builds, otherwise the AB
		// variable.
		string email = ABVariables.FEEDBACK_RECIPIENT_EMAIL.Value;
		if (!subject.Contains(" ") && !subject.Contains(",") && subject.ToLower().EndsWith("@studio.example"))
		{
			email = subject;
		}
		else if (Application.isEditor)
		{
			email = "editor@studio.example";
		}
		else if (DebugManager.IsDebugBuild)
		{
			email = "editor@studio.example, testers@studio.example";
		}
		// Any exception while building the message, including one from a missing attachment, is
		// counted as a failure, yet the send below still runs with whatever was added before the
		// throw.
		try
		{
			mail.From = new MailAddress(ABVariables.FEEDBACK_SENDER_EMAIL.Value);
			mail.To.Add(email);
			mail.Subject = string.Format("Zoo::{0} || {1}", id, subject);
			mail.Body = get_body_text();
			add_file(SaveStateExporter.get_save_file_path("ZooShare"), mail);
			add_file(m_file_path_abv, mail);
			add_file(m_file_path_abv_cached, mail);
			add_file(m_file_path_user_data, mail);
			add_file(m_file_path_error_log, mail);
		}
		catch (Exception)
		{
			s_fail_count++;
		}
		yield return null;
		try
		{
			SmtpClient smtpClient = new SmtpClient();
			smtpClient.DeliveryMethod = SmtpDeliveryMethod.Network;
			smtpClient.Host = ABVariables.FEEDBACK_SENDER_HOST.Value;
			smtpClient.Port = ABVariables.FEEDBACK_SENDER_PORT.Value;
			smtpClient.Credentials = new NetworkCredential(ABVariables.FEEDBACK_SENDER_USER_NAME.Value, ABVariables.FEEDBACK_SENDER_PASSWORD.Value);
			smtpClient.EnableSsl = true;
			smtpClient.SendCompleted += callback;
			// Accepts the server certificate only when there are no SSL policy errors; the
			// callback is assigned on ServicePointManager, so it applies to the whole process.
			ServicePointManager.ServerCertificateValidationCallback = delegate(object s, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
			{
				return sslPolicyErrors == SslPolicyErrors.None;
			};
			string text = "send_message";
			// The user state string is handed back to callback and put inside its error text,
			// which tags the message.
			smtpClient.SendAsync(mail, text);
		}
		catch (Exception)
		{
			// If the client cannot be set up or SendAsync throws, callback will not run, so the
			// flag is cleared here to let the wait loop below end at once.
			s_fail_count++;
			s_is_sending = false;
		}
		while (s_is_sending)
		{
			yield return null;
		}
		NGUITools.SetActive(m_display_spinner, false);
		// A nonzero fail count shows the error text; since callback resets the count to zero on
		// success, a failure counted while building the message is not shown when delivery still
		// succeeds.
		UIHelper.set_loc(m_label_sending, (s_fail_count != 0) ? "DESCRIPTION_SEND_FEEDBACK_ERROR" : "DESCRIPTION_SEND_FEEDBACK_SUCCESS");
		yield return TimeHelper.WAIT_FOR_SECONDS_02;
		mail.Attachments.Dispose();
		mail.Dispose();
		mail = null;
		// Runs on success and on failure alike, so this counts attempts that reached this point
		// rather than delivered emails.
		NumEmailSent++;
		dismiss(UISource.ScreenSendFeedbackButtonSend);
		m_coroutine_send = null;
	}

	/// <summary>
	/// Completion handler for SendAsync: an error or a cancellation records a message and adds a
	/// failure, while success resets the fail count and asks the next opening to clear the fields.
	/// </summary>
	private void callback(object sender, AsyncCompletedEventArgs e)
	{
		string text = (string)e.UserState;
		if (e.Error != null)
		{
			s_error_string = string.Format("ScreenSendFeedback: [{0}] {1}", text, e.Error.ToString());
			s_fail_count++;
		}
		else if (e.Cancelled)
		{
			s_error_string = string.Format("ScreenSendFeedback: [{0}] Send canceled", text);
			s_fail_count++;
		}
		else
		{
			s_fail_count = 0;
			s_clear_fields = true;
		}
		// Cleared last, so the fail count and error text are already set when the polling
		// coroutine moves on.
		s_is_sending = false;
	}
}
