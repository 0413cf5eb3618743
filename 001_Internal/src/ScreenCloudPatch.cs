/*
 * Support form that gathers save-data changes for one target user. Each WidgetCloudPatch child
 * holds one edit, and on_validate_click collects their values into static dictionaries keyed by
 * animal type, currency type or save key, plus the message to the user. Validation also resolves
 * the user id against the admin and the friend list and decides whether the form may be sent. The
 * send and validate buttons swap as the form becomes valid or is edited again. send_coroutine
 * shows a sending panel, waits, runs the email coroutine and then shows completion, and
 * get_body_text formats the same dictionaries as a receipt.
 */
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using UnityEngine;

public class ScreenCloudPatch : ScreenBase
{
	private const string EDITOR_EMAIL = "dev1@studio.example";
	private const string DEVELOPER_EMAIL = "dev1@studio.example, dev2@studio.example, dev3@studio.example, dev4@studio.example";
	private const string DEFAULT_MESSAGE_TO_USER = "<message_to_user>";
	private const string DEFAULT_USER_ID = "<user_id>";
	private const string EMAIL_SUFFIX = "@studio.example";
	private const string LABEL_USER_ID = "User ID";
	private const string PASSWORD_64 = "<PASSWORD_BASE64>";
	private const string SAVE_FILE_NAME_PATCH = "CloudPatchZoo";
	private const string SEPARATOR = "\n\n--------------------\n\n";

	/// <summary>
	/// Static, so the values survive between instances. They are cleared at the start of each
	/// validation, so they hold only the last validated form.
	/// </summary>
	private static Dictionary<string, int> s_dictionary_int = new Dictionary<string, int>();
	private static Dictionary<string, float> s_dictionary_float = new Dictionary<string, float>();
	private static Dictionary<string, double> s_dictionary_double = new Dictionary<string, double>();
	private static Dictionary<string, string> s_dictionary_string = new Dictionary<string, string>();
	/// <summary>
	/// Written by callback: the last error text, a count of consecutive failures or cancellations
	/// that is reset on success, and a flag cleared when a send finishes.
	/// </summary>
	private static string s_error_string = null;
	private static int s_fail_count = 0;
	private static bool s_is_sending = false;

	[SerializeField] private GameObject m_display_advanced = null;
	[SerializeField] private GameObject m_display_animal = null;
	[SerializeField] private GameObject m_display_complete = null;
	[SerializeField] private GameObject m_display_form = null;
	[SerializeField] private GameObject m_display_login = null;
	[SerializeField] private GameObject m_display_sending = null;
	[SerializeField] private UIButton m_button_send = null;
	[SerializeField] private UIButton m_button_validate = null;
	[SerializeField] private UIInput m_input_admin = null;
	[SerializeField] private UIInput m_input_message = null;
	[SerializeField] private UIInput m_input_password = null;
	[SerializeField] private UIInput m_input_user_id = null;
	[SerializeField] private UILabel m_label_sending = null;
	[SerializeField] private UILabel m_label_user_id = null;
	[SerializeField] private UIPopupList m_list_user_id = null;
	[SerializeField] private UISprite m_error_admin = null;
	[SerializeField] private UISprite m_error_password = null;

	/// <summary>
	/// Filled in Awake from child widgets in GameHelper's sorted order. The reset, populate and
	/// validate loops all walk it.
	/// </summary>
	private WidgetCloudPatch[] m_widgets_cloud_patch = null;
	private Coroutine m_coroutine_send = null;
	private Coroutine m_coroutine_send_email = null;
	private GCFacebookFriend m_admin_user = null;
	private string m_admin_email = null;
	private string m_user_id = null;
	private bool m_is_advanced = false;
	private bool m_is_animal = false;
	private bool m_is_form_valid = false;
	private bool m_is_logged_in = false;

	public void on_animal_click()
	{
		m_is_advanced = false;
		// The animal and advanced panels are exclusive: opening one closes the other.
		m_is_animal = !m_is_animal;
		refresh_displays();
		refresh_form_buttons();
	}

	public void on_advanced_click()
	{
		m_is_advanced = !m_is_advanced;
		m_is_animal = false;
		refresh_displays();
		refresh_form_buttons();
	}

	public void on_login_click()
	{
	}

	public void on_input_changed()
	{
		// Any edit makes the last validation stale. The send button hides and validate shows until
		// the form is validated again.
		m_is_form_valid = false;
		refresh_form_buttons();
	}

	public void on_popup_list_changed()
	{
		// Ignored until the admin user is known, because find_friend_id checks the admin first.
		if (m_list_user_id == null || m_admin_user == null)
		{
			return;
		}

		find_friend_id(m_list_user_id.value);
	}

	public void on_reset_all_click()
	{
		m_input_message.value = string.Empty;
		m_input_user_id.value = string.Empty;
		// Clears the resolved id as well as the inputs, then resets the widgets and panels through
		// on_reset_form_click.
		m_user_id = string.Empty;
		on_reset_form_click();
	}

	public void on_reset_form_click()
	{
		m_is_advanced = false;
		m_is_animal = false;
		m_is_form_valid = false;

		for (int i = 0; i < m_widgets_cloud_patch.Length; i++)
		{
			m_widgets_cloud_patch[i].reset();
		}

		refresh_displays();
		refresh_form_buttons();
	}

	public void on_send_click()
	{
		TimeHelper.start_coroutine(this, send_coroutine(), ref m_coroutine_send);
	}

	public void on_validate_click()
	{
		// Clears the previous values first, so widgets removed or changed since then do not leave
		// stale entries.
		s_dictionary_int.Clear();
		s_dictionary_float.Clear();
		s_dictionary_double.Clear();
		s_dictionary_string.Clear();

		UIHelper.set_value(m_label_user_id, LABEL_USER_ID);
		// The trimmed id is looked up before the widgets are read. A match rewrites the input to
		// the friend's id, and m_user_id is taken from that rewritten value further down.
		m_input_user_id.value = m_input_user_id.value.Trim();
		find_friend_id(m_input_user_id.value);

		for (int i = 0; i < m_widgets_cloud_patch.Length; i++)
		{
			WidgetCloudPatch widget = m_widgets_cloud_patch[i];
			widget.validate();

			// Each widget falls into exactly one branch. Animals store an int under their type
			// name, currencies a double, and save data a value of the type its key declares.
			if (widget.IsAnimal)
			{
				s_dictionary_int[EnumCache.ANIMAL_TYPE[widget.AnimalType]] = widget.SaveValueInt;
			}
			else if (widget.IsCurrency)
			{
				s_dictionary_double[EnumCache.CURRENCY_TYPE[widget.CurrencyType]] = widget.SaveValueDouble;
			}
			else if (widget.IsSaveData)
			{
				if (widget.IsSaveKeyInt)
				{
					s_dictionary_int[widget.SaveKey] = widget.SaveValueInt;
				}
				else if (widget.IsSaveKeyFloat)
				{
					s_dictionary_float[widget.SaveKey] = widget.SaveValueFloat;
				}
				else if (widget.IsSaveKeyDouble)
				{
					s_dictionary_double[widget.SaveKey] = widget.SaveValueDouble;
				}
				else if (widget.IsSaveKeyString)
				{
					s_dictionary_string[widget.SaveKey] = widget.SaveValueString;
				}
			}
		}

		string message_to_user = m_input_message.value.Trim();
		// The message is stored with the string values under a fixed key. get_body_text skips that
		// key because it prints the message separately.
		s_dictionary_string["CloudPatchHandler::MessageToUser"] = message_to_user;
		m_user_id = m_input_user_id.value.Trim();
		// Valid only if an id exists and neither the id nor the message starts with "<", as the
		// default placeholders do. For example, id "1001" with message "Hi" is valid, while an
		// untouched "<user_id>" is not.
		m_is_form_valid = !string.IsNullOrEmpty(m_user_id) && !m_user_id.StartsWith("<") && !message_to_user.StartsWith("<");
		refresh_form_buttons();
	}

	public void on_user_id_click()
	{
	}

	public override void on_stop_all_coroutines()
	{
		base.on_stop_all_coroutines();
		m_coroutine_send = null;
		m_coroutine_send_email = null;
	}

	public override bool navigate_backwards()
	{
		// Always reports the back press as handled. It opens the quit popup only when no popup is
		// already open.
		if (!PopupManager.is_any_active())
		{
			PopupManager.show<PopupQuitGame>(UISource.NavigateBackwards);
		}
		
		return true;
	}

	protected override void on_show_start()
	{
		base.on_show_start();
		refresh_displays();
		refresh_form_buttons();

		for (int i = 0; i < m_widgets_cloud_patch.Length; i++)
		{
			// Widgets are populated after the panels are refreshed, on every show.
			m_widgets_cloud_patch[i].populate();
		}
	}

	private void post()
	{
	}

	private void refresh_displays()
	{
		NGUITools.SetActive(m_display_advanced, m_is_advanced);
		NGUITools.SetActive(m_display_animal, m_is_animal);
		NGUITools.SetActive(m_display_form, m_is_logged_in);
		NGUITools.SetActive(m_display_login, !m_is_logged_in);
		NGUITools.SetActive(m_display_sending, false);
	}

	private void refresh_form_buttons()
	{
		NGUITools.SetActive(m_button_send, m_is_logged_in && m_is_form_valid);
		// The two buttons swap: validate is shown until the form is valid, and send requires both
		// a valid form and a login.
		NGUITools.SetActive(m_button_validate, !m_is_form_valid);
	}

	private string get_body_text()
	{
		System.Text.StringBuilder s = new System.Text.StringBuilder(1024);
		s.AppendLine("Receipt of Customer Support Transaction\n");
		s.AppendLine(string.Format("Admin: {0}", m_admin_email));
		s.AppendLine(string.Format("Target User ID: {0}", m_user_id));
		// Receipt layout: header, admin and target id, the message between separators, then every
		// int, float, double and string entry in that order.
		s.AppendLine(SEPARATOR);
		s.AppendLine(m_input_message.value.Trim());
		s.AppendLine(SEPARATOR);

		foreach (var p in s_dictionary_int)
		{
			s.AppendLine(string.Format("{0}: {1}", p.Key, p.Value));
		}

		foreach (var p in s_dictionary_float)
		{
			s.AppendLine(string.Format("{0}: {1}", p.Key, p.Value));
		}

		foreach (var p in s_dictionary_double)
		{
			s.AppendLine(string.Format("{0}: {1}", p.Key, p.Value));
		}

		foreach (var p in s_dictionary_string)
		{
			if (p.Key != "CloudPatchHandler::MessageToUser")
			{
				s.AppendLine(string.Format("{0}: {1}", p.Key, p.Value));
			}
		}

		// The final Trim drops the trailing newline from the last AppendLine.
		return s.ToString().Trim();
	}

	private void find_friend_id(string value)
	{
		if (string.IsNullOrEmpty(value))
		{
			return;
		}

		long id_input = -1L;
		string label_input = "NULL";
		string id_temp = string.Empty;

		// A leading "@" forces a name search, for example "@keeper" searches "keeper". A number
		// fills only id_temp, and label_input stays the uppercase "NULL", which never occurs in a
		// lowercased name, so only the id can match.
		if (value.StartsWith("@"))
		{
			label_input = value.Substring(1).ToLower();
		}
		else if (long.TryParse(value, out id_input))
		{
			id_temp = id_input.ToString();
		}
		else
		{
			label_input = value.ToLower();
		}

		if (m_admin_user != null)
		{
			// The admin user is checked before the friend list, so a match on the admin wins over
			// any friend.
			if (m_admin_user.FullName.ToLower().Contains(label_input) ||
				m_admin_user.Id == id_temp)
			{
				m_input_user_id.value = m_admin_user.Id;
				UIHelper.set_value(m_label_user_id, m_admin_user.FullName);
				return;
			}
		}

		// The friends are copied into a new list, so sorting does not reorder the manager's list.
		// Sorting by FullName makes the alphabetically first match win.
		List<GCFacebookFriend> friends = new List<GCFacebookFriend>(GCFacebookManager.Instance.Friends);
		friends.Sort(delegate(GCFacebookFriend x, GCFacebookFriend y)
		{
			return x.FullName.CompareTo(y.FullName);
		});

		for (int i = 0; i < friends.Count; i++)
		{
			GCFacebookFriend f = friends[i];

			// A match rewrites the input with the friend's id and shows the friend's name in the
			// label. With no match, both are left as they were.
			if (f.FullName.ToLower().Contains(label_input) || f.Id == id_temp)
			{
				m_input_user_id.value = f.Id;
				UIHelper.set_value(m_label_user_id, f.FullName);
				return;
			}
		}
	}

	private IEnumerator send_coroutine()
	{
		disable_input(this);
		// Input stays disabled for the whole send, and the completion panel stays hidden until the
		// email coroutine returns.
		NGUITools.SetActive(m_display_sending, true);
		NGUITools.SetActive(m_display_complete, false);
		NGUITools.SetActive(m_label_sending, true);
		post();
		yield return TimeHelper.WAIT_FOR_SECOND;
		// Yielding the nested coroutine makes this one resume only after the email coroutine ends.
		yield return TimeHelper.start_coroutine(this, send_email_coroutine(), ref m_coroutine_send_email);
		NGUITools.SetActive(m_display_complete, true);
		NGUITools.SetActive(m_label_sending, false);
		enable_input(this);
		m_coroutine_send = null;
	}

	private IEnumerator send_email_coroutine()
	{
		yield return null;
		m_coroutine_send_email = null;
	}

	private void callback(object sender, AsyncCompletedEventArgs e)
	{
		// The user state is cast to the token string that identifies the send in the error text.
		string token = (string)e.UserState;

		if (e.Error != null)
		{
			s_error_string = string.Format("ScreenCloudPatch: [{0}] {1}", token, e.Error.ToString());
			s_fail_count++;
		}
		else if (e.Cancelled)
		{
			s_error_string = string.Format("ScreenCloudPatch: [{0}] Send canceled", token);
			s_fail_count++;
		}
		else
		{
			s_fail_count = 0;
		}

		s_is_sending = false;
	}

	protected override void Awake()
	{
		base.Awake();
		// Collected once in Awake, so widgets added later are not seen by the loops.
		m_widgets_cloud_patch = GameHelper.get_sorted_component_list<WidgetCloudPatch>(this);
	}
}
