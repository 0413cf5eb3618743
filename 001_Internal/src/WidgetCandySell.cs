/*
 * Acts as a drop zone for selling candies. Each time it is shown, a coroutine follows
 * WidgetCandy.Current every frame; it enlarges the zone when the dragged candy enters the collider
 * and shrinks it when the candy leaves. The coroutine ends once no candy is dragged, and at once
 * if none is dragged when the zone is shown. A drop inside the collider sells the candy. The
 * unlocked flag is stored through SaveSystem and defaults to false.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WidgetCandySell : WidgetBase
{
	#region CONSTANTS

	const string SAVE_KEY_IS_UNLOCKED = "WidgetCandySell::IsUnlocked";

	#endregion

	#region ACCESSORS

	public static bool IsUnlocked
	{
		get { return SaveSystem.get_bool(SAVE_KEY_IS_UNLOCKED, false); }
		set { SaveSystem.set_bool(SAVE_KEY_IS_UNLOCKED, value); }
	}

	// Unity

	#region SERIALIZED FIELDS

	[SerializeField] BoxCollider2D m_collider;
	[SerializeField] UITweener[] m_tweens_enlarge;
	[SerializeField] UITweener[] m_tweens_shrink;

	#endregion

	#endregion

	#region MEMBERS

	Coroutine m_coroutine_candy;

	#endregion

	#region METHODS

	// Public

	public override void on_stop_all_coroutines()
	{
		base.on_stop_all_coroutines();

		m_coroutine_candy = null;
	}

	// Private

	void enlarge()
	{
		UIHelper.stop(m_tweens_shrink);
		UIHelper.play(m_tweens_enlarge, true);
	}

	void sell_candy(Candy candy)
	{
		// Currency flyoffs start from the collider only when the sale returns a valid delta.
		CurrencyDelta currency_delta = CandyManager.sell_candy(candy);

		// Invalid.
		if (!currency_delta.IsValid)
		{
			return;
		}

		FlyoffManager.show_currency_flyoffs(this, currency_delta, 0.0f, m_collider.transform);
	}

	void shrink()
	{
		UIHelper.stop(m_tweens_enlarge);
		UIHelper.play(m_tweens_shrink, true);
	}

	bool is_intersecting(WidgetCandy widget_candy)
	{
		// Invalid.
		if (widget_candy == null)
		{
			return false;
		}

		return m_collider.contains_2D(widget_candy);
	}

	// Events

	IEnumerator candy_coroutine()
	{
		// Tracks the last result so the tweens play only on entering or leaving, not every frame.
		bool is_over = false;

		while (WidgetCandy.Current != null)
		{
			// Wait for any widget movement.
			yield return null;

			bool is_intersect = is_intersecting(WidgetCandy.Current);

			// Valid.
			if (is_intersect && !is_over)
			{
				enlarge();
				is_over = true;
			}
			// Invalid.
			else if (!is_intersect && is_over)
			{
				shrink();
				is_over = false;
			}
		}

		m_coroutine_candy = null;
	}

	// Listeners

	void on_candy_drag_drop_end_listener(WidgetCandy widget_candy)
	{
		// Invalid.
		if (widget_candy == null || widget_candy.State != WidgetBoardObjectState.Dragging)
		{
			return;
		}

		Candy candy = widget_candy.Candy;

		// Invalid.
		if (candy == null)
		{
			return;
		}

		// Invalid.
		if (!is_intersecting(widget_candy))
		{
			return;
		}
		
		sell_candy(candy);
	}
		
	#endregion

	#region INTERFACE

	// Base

	protected override void add_listeners()
	{
		base.add_listeners();

		WidgetCandy.on_widget_candy_drag_drop_end_event += on_candy_drag_drop_end_listener;
	}

	protected override void on_show_start()
	{
		base.on_show_start();

		// Reuses the stored handle so a repeated show does not leave a second tracking loop
		// running.
		TimeHelper.start_coroutine(this, candy_coroutine(), ref m_coroutine_candy);
	}

	protected override void remove_listeners()
	{
		base.remove_listeners();

		WidgetCandy.on_widget_candy_drag_drop_end_event -= on_candy_drag_drop_end_listener;
	}

	protected override void stop_tweens()
	{
		base.stop_tweens();
		
		UIHelper.stop(m_tweens_enlarge);
		UIHelper.stop(m_tweens_shrink);
	}

	#endregion
}
