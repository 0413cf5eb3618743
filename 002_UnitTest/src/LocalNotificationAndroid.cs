/*
 * Holds one Android local notification and converts it to and from a JSON object whose keys are
 * the constants below, so to_json and the string constructor carry the same fields. The fire time
 * is kept as a count of milliseconds since the Unix epoch in UTC, and FireDate converts between
 * that count and a local DateTime.
 */
using UnityEngine;
using System;
using System.Collections;

public class LocalNotificationAndroid
{
	private const string FIRE_DATE_JSON_KEY		= "fireDate";
	private const string CHANNEL_ID_JSON_KEY	= "channelId";
	private const string CHANNEL_TITLE_JSON_KEY = "channelTitle";
	private const string ALERT_TYPE_ID_JSON_KEY	= "alertTypeId";
	private const string TICKER_TEXT_JSON_KEY	= "tickerText";
	private const string ALERT_TITLE_JSON_KEY	= "alertTitle";
	private const string ALERT_BODY_JSON_KEY	= "alertBody";
	private const string ICON_NAME_JSON_KEY		= "iconName";
	private const string USER_INFO_JSON_KEY		= "userInfo";

	/// <summary>
	/// Milliseconds since the Unix epoch in UTC. This raw count, not a DateTime, is what goes into
	/// and comes out of the JSON.
	/// </summary>
	private long m_fire_date;
	
	
	public LocalNotificationAndroid()
	{
	}


	public LocalNotificationAndroid(string jsonNotification)
	{
		Hashtable json = JSONUtility.decode_json(jsonNotification, false) as Hashtable;
		// A missing fireDate key reads as null, which Convert.ToInt64 turns into 0, the epoch
		// itself. The string and Hashtable casts below throw if a key holds a value of another
		// type.
		m_fire_date		= Convert.ToInt64(json[FIRE_DATE_JSON_KEY]);
		ChannelId		= (string)json[CHANNEL_ID_JSON_KEY];
		ChannelTitle	= (string)json[CHANNEL_TITLE_JSON_KEY];
		AlertTypeId		= (string)json[ALERT_TYPE_ID_JSON_KEY];
		TickerText		= (string)json[TICKER_TEXT_JSON_KEY];
		AlertTitle		= (string)json[ALERT_TITLE_JSON_KEY];
		AlertBody		= (string)json[ALERT_BODY_JSON_KEY];
		IconName		= (string)json[ICON_NAME_JSON_KEY];
		UserInfo		= (Hashtable)json[USER_INFO_JSON_KEY];
	}


	public string ChannelId
	{
		get;
		set;
	}


	public string ChannelTitle
	{
		get;
		set;
	}

	
	public string AlertTypeId
	{
		get;
		set;
	}


	public string TickerText
	{
		get;
		set;
	}

	
	public string AlertTitle
	{
		get;
		set;
	}
	
	
	public string AlertBody
	{
		get;
		set;
	}


	public string IconName
	{
		get;
		set;
	}


	public Hashtable UserInfo
	{
		get;
		set;
	}

	public DateTime FireDate
	{
		get
		{
			// Multiplying by 10000 turns milliseconds into 100-nanosecond ticks: 1500 ms becomes
			// 15,000,000 ticks, 1.5 s after the epoch. The epoch value has unspecified kind, which
			// ToLocalTime treats as UTC.
			return new DateTime(1970, 1, 1).Add(new TimeSpan(m_fire_date * 10000L)).ToLocalTime();
		}
		
		set
		{
			// The cast truncates fractional milliseconds.
			m_fire_date = (long)value.ToUniversalTime().Subtract(new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalMilliseconds;
		}
	}
	
	
	public string to_json()
	{
		Hashtable json = new Hashtable(){
			{ FIRE_DATE_JSON_KEY,		m_fire_date },
			{ CHANNEL_ID_JSON_KEY,		ChannelId },
			{ CHANNEL_TITLE_JSON_KEY,	ChannelTitle },
			{ ALERT_TYPE_ID_JSON_KEY,	AlertTypeId },
			{ TICKER_TEXT_JSON_KEY,		TickerText },
			{ ALERT_TITLE_JSON_KEY,		AlertTitle },
			{ ALERT_BODY_JSON_KEY,		AlertBody },
			{ ICON_NAME_JSON_KEY,		IconName },
			{ USER_INFO_JSON_KEY,		UserInfo }
		};
		
		return json.to_json();
	}
}
