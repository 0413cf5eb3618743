/*
 * Wraps one Facebook friend, with or without an incoming request, as a sortable entry in an
 * exchange list. Construction first scores the friend from request history and recency. It then
 * works out the exchange state, the currency amount and a localized message, either from the
 * request type or from a given currency. Entries built without a request are preselected when
 * their score exceeds 4.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class FacebookExchangeData : ISortable
{
	public const string KEY_ACCEPT = "PHRASE_ACCEPT";
	public const string KEY_REQUEST = "PHRASE_REQUEST";
	public const string KEY_SEND = "PHRASE_SEND";
	private const int SOCIAL_SCORE_PRESELECTION = 4;
	private string m_message = string.Empty;

	public FacebookExchangeData(GCFacebookRequest request)
	{
		Friend = ((request != null) ? request.Friend : null);
		// Friend must be set before scoring, because the weight is computed only from it.
		compute_sort_weight();
		// Request is assigned before build_currencys, which reads it to choose the state, phrase
		// key and currency.
		Request = request;
		build_currencys();
		IsSelected = false;
	}

	public FacebookExchangeData(GCFacebookFriend friend, CurrencyType currency_type)
	{
		Friend = friend;
		compute_sort_weight();
		build_currencys(currency_type);
		IsSelected = SortWeight > SOCIAL_SCORE_PRESELECTION;
	}

	public List<CurrencyDelta> CurrencyDelta { get; private set; }

	public GCFacebookFriend Friend { get; private set; }

	public GCFacebookRequest Request { get; private set; }

	public FacebookExchangeState State { get; set; }

	public int SortWeight { get; private set; }

	public bool HasVIP { get; private set; }

	public bool IsSelected { get; set; }

	public string DisplayName
	{
		get
		{
			return (!(Friend != null)) ? string.Empty : Friend.FullName;
		}
	}

	public string UniqueID
	{
		get
		{
			return (!(Friend != null)) ? string.Empty : Friend.FullName;
		}
	}

	public override string ToString()
	{
		return m_message;
	}

	private void build_currencys(CurrencyType currency_type = CurrencyType.Invalid)
	{
		State = FacebookExchangeState.Request;
		HasVIP = false;
		double num = 0.0;
		string key = "PHRASE_REQUEST";
		if (Request != null && !string.IsNullOrEmpty(Request.RequestType))
		{
			// A request type containing "Agreement" is an acceptance, and the currency is parsed
			// from the type with that word removed. Any other non-empty type is a send.
			if (Request.RequestType.Contains("Agreement"))
			{
				State = FacebookExchangeState.Accept;
				key = "PHRASE_ACCEPT";
				currency_type = EnumHelper.get_currency_type(Request.RequestType.Replace("Agreement", string.Empty));
			}
			else
			{
				State = FacebookExchangeState.Send;
				key = "PHRASE_SEND";
				currency_type = EnumHelper.get_currency_type(Request.RequestType);
			}
		}
		// With no valid currency, CurrencyDelta stays null and the message stays empty, so
		// ToString returns an empty string.
		if (currency_type == CurrencyType.Invalid)
		{
			return;
		}
		// Only crate keys get a nonzero amount: 5, plus the VIP crate key count on outgoing
		// requests. For example, NumCrateKey 2 gives 7. Every other currency gets a delta of 0.
		if (currency_type == CurrencyType.CrateKey)
		{
			num = 5.0;
			if (State == FacebookExchangeState.Request && VIPManager.NumCrateKey > 0)
			{
				HasVIP = true;
				num += (double)VIPManager.NumCrateKey;
			}
		}
		List<CurrencyDelta> list = new List<CurrencyDelta>();
		list.Add(new CurrencyDelta(currency_type, Math.Ceiling(num), CurrencySource.Facebook));
		CurrencyDelta = list;
		m_message = Localization.Format(key, new object[2]
		{
			DisplayName,
			StringCache.DISPLAY_NAMES_CURRENCY_TYPE_PLURAL[currency_type]
		});
	}

	private void compute_sort_weight()
	{
		if (Friend == null)
		{
			return;
		}
		// If anything here throws, SortWeight keeps its previous value, which is 0 on a new
		// object.
		try
		{
			int num = (Friend.TotalAppRequestsAccepted != null) ? Friend.TotalAppRequestsAccepted.Count : 0;
			int num2 = (Friend.RecentAppRequestsAccepted != null) ? Friend.RecentAppRequestsAccepted.Count : 0;
			int num3 = (Friend.RecentAppRequestsSent != null) ? Friend.RecentAppRequestsSent.Count : 0;
			float num4 = (float)(Main.Date - Friend.LastPlayedTime).TotalDays;
			// Example: 2 recent accepts, 5 total, 3 sent, last played 14 days ago gives 2 + 3^0.32
			// (1.42) + 3^0.4 (1.55) + (0.5-0.6)^2*20 (0.2) = 5.17, which rounds to 5. The recency
			// term is 7.2 for a friend who just played, falls to 0 at about 16.8 days, and is 3.2
			// from 28 days on.
			SortWeight = Mathf.RoundToInt((float)num2 + Mathf.Pow(num - num2, 0.32f) + Mathf.Pow(num3, 0.4f) + Mathf.Pow(Mathf.Min(1f, num4 / 28f) - 0.6f, 2f) * 20f);
		}
		catch (Exception)
		{
		}
	}
}
