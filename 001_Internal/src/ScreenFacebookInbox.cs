/*
 * Lists incoming Facebook requests whose type names a valid currency and lets the player accept
 * the selected ones. accept_requests handles each selected entry in one of two ways. For requests
 * whose type contains "Agreement", append_currency merges their currency deltas into
 * m_currency_delta. For all other requests, the friend id is queued in per-currency batches of at
 * most 49. accept_coroutine then grants the merged currency with flyoffs and sends an agreement
 * request back for each currency's batches through the base send_chunk_coroutine. Finally it
 * passes the accepted requests for deletion and dismisses the screen.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ScreenFacebookInbox : ScreenFacebookScrollable
{
	[SerializeField]
	private WidgetCurrency m_widget_crate_key;

	/// <summary>
	/// Merged currency grants from accepted Agreement requests, keyed by currency type; a new
	/// dictionary is created on every accept.
	/// </summary>
	private Dictionary<CurrencyType, CurrencyDelta> m_currency_delta;

	private Coroutine m_coroutine_accept;

	/// <summary>
	/// Raised from accept_requests with the number of accepted requests, right after the accept
	/// coroutine is started rather than when it finishes.
	/// </summary>
	public static Action<int> on_facebook_requests_accepted_event = null;

	public WidgetCurrency WidgetCrateKey
	{
		get
		{
			return this.m_widget_crate_key;
		}
	}

	public void on_accept_click()
	{
		this.accept_requests();
	}

	public override void on_stop_all_coroutines()
	{
		base.on_stop_all_coroutines();
		this.m_coroutine_accept = null;
	}

	protected override ISortable[] build_data()
	{
		List<GCFacebookRequest> requests = GCFacebookManager.Instance.Requests;
		if (requests == null || requests.Count == 0)
		{
			return SortingHelper.EMPTY_ARRAY;
		}
		List<FacebookExchangeData> list = new List<FacebookExchangeData>(requests.Count);
		for (int num = 0; num < requests.Count; num++)
		{
			GCFacebookRequest gCFacebookRequest = requests[num];
			if (gCFacebookRequest == null || string.IsNullOrEmpty(gCFacebookRequest.RequestType))
			{
				continue;
			}
			// Stripping "Agreement" lets both plain and Agreement-prefixed request types map to
			// the same currency; entries that map to Invalid are dropped.
			CurrencyType currency_type = EnumHelper.get_currency_type(gCFacebookRequest.RequestType.Replace("Agreement", string.Empty));
			if (currency_type != CurrencyType.Invalid)
			{
				list.Add(new FacebookExchangeData(gCFacebookRequest));
			}
		}
		return list.ToArray();
	}

	private void accept_requests()
	{
		if (this.m_scrollable_base.Data == null)
		{
			return;
		}
		this.disable_input(this);
		NGUITools.SetActive(this.m_display_pending, true);
		List<ISortable> list = new List<ISortable>(this.m_scrollable_base.Data.Length);
		Dictionary<CurrencyType, List<List<string>>> dictionary = new Dictionary<CurrencyType, List<List<string>>>(default(EnumEqualityComparer<CurrencyType>));
		Dictionary<CurrencyType, int> dictionary2 = new Dictionary<CurrencyType, int>(default(EnumEqualityComparer<CurrencyType>));
		List<GCFacebookRequest> list2 = new List<GCFacebookRequest>(this.m_scrollable_base.Data.Length);
		this.m_currency_delta = new Dictionary<CurrencyType, CurrencyDelta>(this.m_scrollable_base.Data.Length);
		for (int num = 0; num < this.m_scrollable_base.Data.Length; num++)
		{
			FacebookExchangeData facebookExchangeData = this.m_scrollable_base.Data[num] as FacebookExchangeData;
			if (facebookExchangeData == null || facebookExchangeData.Friend == null || facebookExchangeData.Request == null || string.IsNullOrEmpty(facebookExchangeData.Request.RequestType))
			{
				continue;
			}
			// Only selected entries with at least one currency delta are accepted, and the first
			// delta's type decides which currency group they join.
			if (!facebookExchangeData.IsSelected || facebookExchangeData.CurrencyDelta.is_null_or_empty<CurrencyDelta>())
			{
				continue;
			}
			CurrencyDelta currencyDelta = facebookExchangeData.CurrencyDelta.first<CurrencyDelta>();
			CurrencyType currencyType = currencyDelta.CurrencyType;
			if (currencyType == CurrencyType.Invalid)
			{
				continue;
			}
			list.Add(facebookExchangeData);
			list2.Add(facebookExchangeData.Request);
			// Agreement requests grant currency directly and send nothing back, so they skip the
			// batching below.
			if (facebookExchangeData.Request.RequestType.Contains("Agreement"))
			{
				this.append_currency(facebookExchangeData.CurrencyDelta);
				continue;
			}
			List<List<string>> list3 = null;
			if (!dictionary.TryGetValue(currencyType, out list3))
			{
				// Capacity estimate only: with 120 entries this is 2, and below 49 entries it is
				// 0; the list grows as needed.
				list3 = new List<List<string>>(this.m_scrollable_base.Data.Length / 49);
				list3.Add(new List<string>(49));
				dictionary[currencyType] = list3;
				dictionary2[currencyType] = 0;
			}
			// dictionary2 holds the index of the batch currently being filled for each currency;
			// once that batch has 49 ids a new one starts, so the 50th id for a currency lands in
			// batch 1.
			int num2 = 0;
			dictionary2.TryGetValue(currencyType, out num2);
			if (list3[num2].Count == 49)
			{
				list3.Add(new List<string>(49));
				num2++;
				dictionary2[currencyType] = num2;
			}
			list3[num2].Add(facebookExchangeData.Friend.Id);
		}
		// Narrows the visible list to the accepted entries while they are processed.
		this.m_scrollable_base.rebuild(list.ToArray());
		TimeHelper.start_coroutine<ScreenFacebookInbox>(this, this.accept_coroutine(this.m_currency_delta, dictionary, list2), ref this.m_coroutine_accept);
		if (ScreenFacebookInbox.on_facebook_requests_accepted_event != null)
		{
			ScreenFacebookInbox.on_facebook_requests_accepted_event(list2.Count);
		}
	}

	private void append_currency(List<CurrencyDelta> currencys)
	{
		if (currencys.is_null_or_empty<CurrencyDelta>())
		{
			return;
		}
		int num = 0;
		while (num < currencys.Count)
		{
			CurrencyDelta currencyDelta = currencys[num];
			if (currencyDelta != null)
			{
				CurrencyType currencyType = currencyDelta.CurrencyType;
				if (this.m_currency_delta.ContainsKey(currencyType))
				{
					// The first delta for a currency is stored as given; later ones are combined
					// with it through the + operator.
					this.m_currency_delta[currencyType] += currencyDelta;
				}
				else
				{
					this.m_currency_delta[currencyType] = currencyDelta;
				}
			}
			num++;
		}
	}

	private IEnumerator accept_coroutine(Dictionary<CurrencyType, CurrencyDelta> currencys, Dictionary<CurrencyType, List<List<string>>> agreements, List<GCFacebookRequest> requests)
	{
		yield return TimeHelper.WAIT_FOR_SECOND;
		this.m_chunks_pending = 0;
		float delay = 0f;
		// Each merged delta is added to the player's currency and shown as a flyoff from the
		// accept button, one per UI refresh.
		foreach (KeyValuePair<CurrencyType, CurrencyDelta> pair in currencys)
		{
			CurrencyDelta currencyDelta = pair.Value;
			CurrencyManager.add_amount(currencyDelta);
			delay = FlyoffManager.show_currency_flyoffs(this, currencyDelta, 0f, this.m_button_accept.transform);
			yield return UIManager.WAIT_FOR_UI_REFRESH;
		}
		// delay is overwritten in every pass, so only the last flyoff's delay is waited for; it
		// stays 0 when nothing was granted.
		yield return TimeHelper.get_yield(delay);
		foreach (KeyValuePair<CurrencyType, List<List<string>>> pair in agreements)
		{
			CurrencyType currency_type = pair.Key;
			string message = Localization.Format(StringCache.KEYS_AGREEMENT_CURRENCY[currency_type], new object[]
			{
				GCFacebookManager.Instance.CurrentUser.FullName
			});
			// The outgoing type is "Agreement" plus the currency name, the same form build_data
			// strips back to a currency.
			string app_request_type = "Agreement" + EnumCache.CURRENCY_TYPE[currency_type];
			// Yields on the started send coroutine, so each currency's batches are sent before the
			// next currency's begin.
			yield return TimeHelper.start_coroutine<ScreenFacebookInbox>(this, this.send_chunk_coroutine(pair.Value, message, app_request_type), ref this.m_coroutine_send_chunk);
		}
		yield return null;
		// Runs after all grants and sends, passing every accepted request, Agreement ones
		// included, to delete_app_request.
		GCFacebookManager.Instance.delete_app_request(requests, false);
		GC.Collect();
		this.dismiss(UISource.ScreenFacebookInboxButtonAccept);
		this.m_coroutine_accept = null;
	}
}
