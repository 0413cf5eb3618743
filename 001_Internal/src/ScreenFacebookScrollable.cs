/*
 * Base for the Facebook request screens. On show it builds data through the subclass's build_data,
 * sorts it by weight and fills the scroll list. It keeps the accept button and the select-all
 * toggle in step with the selection. send_chunk_coroutine sends one app request per batch of
 * friend ids and counts each one in m_chunks_pending. The completion and failure listeners
 * decrement that count, never below zero.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public abstract class ScreenFacebookScrollable : ScreenScrollable
{
	/// <summary>
	/// Largest number of friend ids per app request batch.
	/// </summary>
	protected const int CHUNK_SIZE = 49;

	[SerializeField]
	protected UIButton m_button_accept;

	[SerializeField]
	protected GameObject m_display_pending;

	[SerializeField]
	private UILabel m_label_empty;

	[SerializeField]
	private UIToggle m_toggle_select_all;

	protected Coroutine m_coroutine_send_chunk;

	/// <summary>
	/// Batches sent but not yet answered; subclasses reset it and wait on it.
	/// </summary>
	protected int m_chunks_pending;

	public void on_select_all_click()
	{
		for (int i = 0; i < this.m_scrollable_base.Data.Length; i++)
		{
			FacebookExchangeData facebookExchangeData = this.m_scrollable_base.Data[i] as FacebookExchangeData;
			facebookExchangeData.IsSelected = this.m_toggle_select_all.value;
		}
		this.m_button_accept.IsAvailable = this.m_toggle_select_all.value;
		this.m_scrollable_base.refresh();
	}

	public void on_widget_toggle()
	{
		this.refresh_buttons();
	}

	public override void on_stop_all_coroutines()
	{
		base.on_stop_all_coroutines();
		this.m_coroutine_send_chunk = null;
	}

	protected override void on_show_start()
	{
		base.on_show_start();
		ISortable[] array = this.build_data();
		SortingHelper.sort<ISortable>(array, SortType.Weight, false);
		this.m_scrollable_base.rebuild(array);
		this.refresh_buttons();
		// An empty list shows the empty label and hides the select-all toggle.
		bool active = this.m_scrollable_base.Data.Length == 0;
		NGUITools.SetActive(this.m_display_pending, false);
		NGUITools.SetActive(this.m_label_empty, active);
		NGUITools.SetActive(this.m_toggle_select_all, !active);
	}

	protected override void on_dismiss_start()
	{
		base.on_dismiss_start();
		// Zeroing the count makes callbacks that arrive later leave it unchanged.
		this.m_chunks_pending = 0;
	}

	protected override void add_listeners()
	{
		base.add_listeners();
		GCFacebookManager.on_app_request_completed_event += new Action<List<string>, string>(this.on_app_request_completed_listener);
		GCFacebookManager.on_app_request_failed_event += new Action<string>(this.on_app_request_failed_listener);
	}

	protected override void remove_listeners()
	{
		base.remove_listeners();
		GCFacebookManager.on_app_request_completed_event -= new Action<List<string>, string>(this.on_app_request_completed_listener);
		GCFacebookManager.on_app_request_failed_event -= new Action<string>(this.on_app_request_failed_listener);
	}

	protected IEnumerator send_chunk_coroutine(List<List<string>> friends, string message, string app_request_type)
	{
		// Before each batch, the visible window steps forward one entry per frame for up to 49
		// frames, and index carries over between batches. With 60 entries, the window at index 20
		// holds min(49, 40) = 40 entries.
		ISortable[] data = this.m_scrollable_base.Data;
		int index = 0;
		for (int i = 0; i < friends.Count; i++)
		{
			for (int j = 0; j < CHUNK_SIZE && index < data.Length; j++)
			{
				int length = Mathf.Min(CHUNK_SIZE, data.Length - index);
				ISortable[] array = new ISortable[length];
				Array.Copy(data, index, array, 0, length);
				this.m_scrollable_base.rebuild(array);
				yield return null;
				index++;
			}
			List<string> list = friends[i];
			GCFacebookManager.Instance.send_app_request(message, "Merge Zoo", app_request_type, null, list);
			// One increment per request sent; the listeners below undo it when Facebook reports
			// completion or failure.
			this.m_chunks_pending++;
			yield return null;
		}
		this.m_coroutine_send_chunk = null;
	}

	protected virtual void on_app_request_completed_listener(List<string> friend_ids, string app_request_type)
	{
		if (this.m_chunks_pending > 0)
		{
			this.m_chunks_pending--;
		}
	}

	protected virtual void on_app_request_failed_listener(string app_request_type)
	{
		if (this.m_chunks_pending > 0)
		{
			this.m_chunks_pending--;
		}
	}

	private void refresh_buttons()
	{
		int num = 0;
		for (int i = 0; i < this.m_scrollable_base.Data.Length; i++)
		{
			FacebookExchangeData facebookExchangeData = this.m_scrollable_base.Data[i] as FacebookExchangeData;
			if (facebookExchangeData.IsSelected)
			{
				num++;
			}
		}
		this.m_button_accept.IsAvailable = (num > 0);
		// Also true for an empty list, since 0 selected equals 0 entries.
		this.m_toggle_select_all.value = (num == this.m_scrollable_base.Data.Length);
	}
}
