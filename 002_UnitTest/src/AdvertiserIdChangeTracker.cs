using System;
using System.Linq;
using UnityEngine;

/// <summary>
/// This object tracks the history of changes to the advertiser ID that the player has.
/// </summary>
public class AdvertiserIdChangeTracker : Singleton<AdvertiserIdChangeTracker>
{
  /// <summary>
  /// These PlayerPrefs keys hold saved state; renaming them loses the stored ID and history.
  /// </summary>
  private const string LAST_ADVERTISER_ID_SAVE_KEY = "CyleBex.UserIDs.LastAdvertiserID";
  private const string ADVERTISER_ID_CHANGE_HISTORY_SAVE_KEY = "CyleBex.UserIDs.AdvertiserIDChangeDateHistory";
  private const int MAX_NUM_HISTORY = 10;
  private CircularBuffer<string> m_change_history;
  private string m_last_advertiser_id = string.Empty;

  public AdvertiserIdChangeTracker() {}

  /// <summary>
  /// Gets the advertiser ID change history in chronological order. 
  /// </summary>
  public System.Collections.Generic.IEnumerable<string> ChangeHistory
  {
    get { return m_change_history ?? Enumerable.Empty<string>(); } 
  }

  /// <summary>
  /// Loads the last advertiser ID and change history from disk and registers event
  /// handlers so we know when a change occurs.
  /// </summary>
  public void initialize()
  {
    string changes = PlayerPrefs.GetString(ADVERTISER_ID_CHANGE_HISTORY_SAVE_KEY);
    // Entries are stored joined by '|', so no entry may contain '|'. A missing key gives zero
    // entries.
    var save_history = changes.Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
    string[] values;
    // Keeps the newest entries. E.g. 13 saved gives a copy from index 3, which keeps entries 3 to
    // 12.
    if (save_history.Length > MAX_NUM_HISTORY)
    {
      values = new string[MAX_NUM_HISTORY];
      Array.Copy(save_history, save_history.Length - MAX_NUM_HISTORY, values, 0, MAX_NUM_HISTORY);
    }
    else
    {
      values = save_history;
    }
    m_change_history = new CircularBuffer<string>(MAX_NUM_HISTORY, values);

    m_last_advertiser_id = PlayerPrefs.GetString(LAST_ADVERTISER_ID_SAVE_KEY, string.Empty);

    // Handlers are registered only after m_change_history exists, because
    // handle_advertiser_id_change adds to it.
    DeviceUtilities.OnAdvertiserIDObtained += on_advertiser_id_obtained_listener;
    SessionManager.OnApplicationResumeEvent += on_application_resume_listener;
  }

  private void on_advertiser_id_obtained_listener(string id)
  {
    handle_advertiser_id_change(id);
  }

  private void on_application_resume_listener(bool should_start_new_session)
  {
    // Resume re-checks the current ID, but only once an ID has been obtained.
    if (!DeviceUtilities.IsAdvertiserIDObtained)
      return;

    handle_advertiser_id_change(DeviceUtilities.AdvertiserID);
  }

  private void handle_advertiser_id_change(string id)
  {
    // Nothing to do if there was no change.
    if (id == m_last_advertiser_id)
      return;

    // The stored ID starts empty, so the first ID ever obtained is recorded as a change.
    m_last_advertiser_id = id;
    PlayerPrefs.SetString(LAST_ADVERTISER_ID_SAVE_KEY, m_last_advertiser_id);

    // We log this locally since we can then match up sessions with advertiser ID changes in our 
    // own internal stuff as well.
    string event_string = DateTime.Now.ToString("o") + " : " + m_last_advertiser_id;
    // Each entry is the local time in round-trip "o" format with offset, then " : " and the ID.
    m_change_history.Add(event_string);

    // The whole buffer is rewritten on each change, so the saved string never holds more entries
    // than the buffer.
    string[] history = m_change_history.ToArray();
    string history_save = string.Join("|", history);
    PlayerPrefs.SetString(ADVERTISER_ID_CHANGE_HISTORY_SAVE_KEY, history_save);
  }
}
