/*
 * Stores dates and time spans in PlayerPrefs as strings: dates through ToBinary so their
 * DateTimeKind survives, spans through TimeSpan.ToString and TryParse.
 */
using System;
using UnityEngine;    
    
public static class TimeSaver
{
  public static DateTime load_date(string key, DateTime default_date)
  {
    long date_to_save = default_date.ToBinary();
    // A missing key returns the default's own binary text, which parses back to the default. Text
    // that is not a long, or a long that FromBinary rejects, also gives the default.
    string value = PlayerPrefs.GetString(key, date_to_save.ToString());
    if (long.TryParse(value, out date_to_save) == true)
    {
      try
      {
        return DateTime.FromBinary(date_to_save);
      }
      catch (Exception)
      {
      }
    }
    
    return default_date;
  }
  
  public static void save_date(string key, DateTime date)
  {
    PlayerPrefs.SetString(key, date.ToBinary().ToString());
  }
  
  public static TimeSpan load_time_span(string key, TimeSpan default_time)
  {
    // Missing or unparsable text returns default_time.
    string value = PlayerPrefs.GetString(key, default_time.ToString());
    TimeSpan time;
    if (TimeSpan.TryParse(value, out time) == true)
    {
      try
      {
        return time;
      }
      catch (Exception)
      {
      }
    }
    
    return default_time;
  }
  
  public static void save_time_span(string key, TimeSpan time)
  {
    PlayerPrefs.SetString(key, time.ToString());
  }
  
  public static bool has_data(string key)
  {
    return PlayerPrefs.HasKey(key);
  }
  
  public static void delete_data(string key)
  {
    PlayerPrefs.DeleteKey(key);
  }
}
