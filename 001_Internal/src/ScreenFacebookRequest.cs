/*
 * Lists the friends who can be asked for one currency and sends that request to the selected
 * friends in batches of at most 49 ids. The currency comes from the show arguments and is stored
 * before the base show runs. send_requests batches the ids, then starts request_coroutine together
 * with a FACEBOOK_TIMEOUT timer. The coroutine waits until m_chunks_pending reaches zero and then
 * dismisses the screen. The count falls to zero either through completion and failure callbacks or
 * because the timer forces it there.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ScreenFacebookRequest : ScreenFacebookScrollable
{
	/// <summary>
	/// Seconds after sending starts before m_chunks_pending is forced to zero.
	/// </summary>
	private static float FACEBOOK_TIMEOUT = 15f;

	private Coroutine m_coroutine_request;

	private Coroutine m_wait_for_timeout;

	private CurrencyType m_currency_type = CurrencyType.Invalid;

	public void on_request_click()
	{
		this.send_requests();
	}

	public override void show(params object[] args)
	{
		// With one argument or none the screen is not shown at all.
		if (args.Length > 1)
		{
			this.invoke_show(args.get_enum(CurrencyType.Invalid), args);
		}
	}

	public override void on_stop_all_coroutines()
	{
		base.on_stop_all_coroutines();
		this.m_coroutine_request = null;
		this.m_wait_for_timeout = null;
	}

	protected override ISortable[] build_data()
	{
		if (this.m_currency_type == CurrencyType.Invalid)
		{
			return SortingHelper.EMPTY_ARRAY;
		}
		List<GCFacebookFriend> available_friends = FacebookRewardManager.get_available_friends(EnumCache.CURRENCY_TYPE[this.m_currency_type]);
		List<FacebookExchangeData> list = new List<FacebookExchangeData>(available_friends.Count);
		int num = 0;
		while (num < available_friends.Count)
		{
			GCFacebookFriend gCFacebookFriend = available_friends[num];
			if (gCFacebookFriend != null)
			{
				list.Add(new FacebookExchangeData(gCFacebookFriend, this.m_currency_type));
			}
			num++;
		}
		return list.ToArray();
	}

	private void invoke_show(CurrencyType currency_type, params object[] args)
	{
		// Stored before base.show so build_data reads the new currency; with Invalid, build_data
		// returns an empty array.
		this.m_currency_type = currency_type;
		base.show(args);
	}

	private void send_requests()
	{
		if (this.m_scrollable_base.Data == null || this.m_currency_type == CurrencyType.Invalid)
		{
			return;
		}
		this.disable_input(this);
		NGUITools.SetActive(this.m_display_pending, true);
		List<ISortable> list = new List<ISortable>(this.m_scrollable_base.Data.Length);
		List<List<string>> list2 = new List<List<string>>(this.m_scrollable_base.Data.Length / 49);
		list2.Add(new List<string>(49));
		int num = 0;
		for (int i = 0; i < this.m_scrollable_base.Data.Length; i++)
		{
			FacebookExchangeData facebookExchangeData = this.m_scrollable_base.Data[i] as FacebookExchangeData;
			if (facebookExchangeData != null && facebookExchangeData.Friend != null)
			{
				if (facebookExchangeData.IsSelected)
				{
					list.Add(facebookExchangeData);
					// Starts a new batch once the current one holds 49 ids: 100 selected friends
					// give batches of 49, 49 and 2.
					if (list2[num].Count == 49)
					{
						list2.Add(new List<string>(49));
						num++;
					}
					list2[num].Add(facebookExchangeData.Friend.Id);
				}
			}
		}
		this.m_scrollable_base.rebuild(list.ToArray());
		TimeHelper.start_coroutine<ScreenFacebookRequest>(this, this.request_coroutine(list2), ref this.m_coroutine_request);
		TimeHelper.wait_to_call<ScreenFacebookRequest>(this, new Action(this.on_wait_for_timeout_complete), ref this.m_wait_for_timeout, ScreenFacebookRequest.FACEBOOK_TIMEOUT, false);
	}

	private void on_wait_for_timeout_complete()
	{
		this.m_wait_for_timeout = null;
		this.m_chunks_pending = 0;
	}

	private IEnumerator request_coroutine(List<List<string>> friends)
	{
		yield return TimeHelper.WAIT_FOR_SECOND;
		// Reset before sending; send_chunk_coroutine raises it once per batch.
		this.m_chunks_pending = 0;
		string message = Localization.Format(StringCache.KEYS_REQUEST_CURRENCY[this.m_currency_type], new object[]
		{
			GCFacebookManager.Instance.CurrentUser.FullName
		});
		string app_request_type = EnumCache.CURRENCY_TYPE[this.m_currency_type];
		yield return TimeHelper.start_coroutine<ScreenFacebookRequest>(this, this.send_chunk_coroutine(friends, message, app_request_type), ref this.m_coroutine_send_chunk);
		GC.Collect();
		// Ends when callbacks bring the count to zero or the timeout resets it.
		while (this.m_chunks_pending > 0)
		{
			yield return null;
		}
		this.dismiss(UISource.ScreenFacebookRequestCoroutine);
	}

	protected override void on_app_request_completed_listener(List<string> friend_ids, string app_request_type)
	{
		// Checked before the base call decrements the count, so a callback arriving after the
		// timeout or a dismissal records nothing.
		if (this.m_chunks_pending > 0)
		{
			FacebookRewardManager.update_sent_app_requests(friend_ids, app_request_type);
		}
		base.on_app_request_completed_listener(friend_ids, app_request_type);
	}
}
