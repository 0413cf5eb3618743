/*
 * Quick-buy variant of the candy widget, bound to the quick-buy product and source. When the
 * quick-buy selection changes, it repopulates with the selected candy and, after a zero-second
 * wait, tries to play a selection-change effect. The effect also retries when a popup is dismissed
 * or the map screen is shown. It plays only when the selection differs from the last candy shown
 * and no popup, pending level-up or other screen is in the way.
 */
using UnityEngine;

public class WidgetProductCandyQuickBuy : WidgetProductCandy
{
	#region Inspector
	[SerializeField] UI2DSprite m_sprite_update_selection;
	[SerializeField] ParticleSystem[] m_fx_update_selection;
	[SerializeField] UITweener[] m_tweens_update_selection;
	#endregion

	/// <summary>
	/// Candy shown by the last played effect. It starts null and is seeded with the current
	/// selection on the first play_fx call.
	/// </summary>
	CandyDefinition m_candy_definition_previous_fx;
	Coroutine m_wait_to_play_fx;

	#region WidgetProductCandy
	public override CandySource CandySource { get { return CandySource.QuickBuy; } }
	public override ProductCandy Product { get { return ProductManager.ProductCandyQuickBuy; } }
	#endregion

	#region TimedCoroutineOwnerBase
	public override void on_stop_all_coroutines()
	{
		base.on_stop_all_coroutines();

		m_wait_to_play_fx = null;
	}
	#endregion

	#region WidgetProductStandard
	protected override void add_listeners()
	{
		base.add_listeners();

		// This subscribes this class's own handler. The base class's handler of the same name
		// stays subscribed too, so both run on each change.
		CandyManager.on_quick_buy_selected_level_changed_event += on_quick_buy_selected_level_changed_listener;
		PopupBase.on_popup_dismiss_event += on_popup_dismiss_listener;
		ScreenBase.on_screen_show_event += on_screen_show_listener;
	}

	protected override void remove_listeners()
	{
		base.remove_listeners();

		CandyManager.on_quick_buy_selected_level_changed_event -= on_quick_buy_selected_level_changed_listener;
		PopupBase.on_popup_dismiss_event -= on_popup_dismiss_listener;
		ScreenBase.on_screen_show_event -= on_screen_show_listener;
	}
	#endregion

	void play_fx()
	{
		// Seeding on the first call means the first selection seen produces no effect.
		m_candy_definition_previous_fx = m_candy_definition_previous_fx ?? CandyManager.QuickBuySelectedDefinition;

		var definition_from = m_candy_definition_previous_fx;
		var definition_to = CandyManager.QuickBuySelectedDefinition;

		if (definition_to == null ||
			definition_from == definition_to)
		{
			return;
		}

		// When blocked, the previous candy is kept, so a later popup dismiss or map show can still
		// play the pending change.
		if (PopupManager.is_any_active(false) ||
			!ScreenManager.is_any_active<ScreenMap, ScreenProductCandy>() ||
			ScreenPlayerLevelUp.IsPending)
		{
			return;
		}

		UIHelper.play(m_tweens_update_selection);
		UIHelper.play(m_fx_update_selection);

		m_sprite_update_selection.sprite2D = definition_to.Sprite;
		m_candy_definition_previous_fx = definition_to;
	}

	#region Callbacks
	void on_wait_to_play_fx()
	{
		m_wait_to_play_fx = null;
		play_fx();
	}

	void on_popup_dismiss_listener(PopupBase popup)
	{
		play_fx();
	}

	void on_quick_buy_selected_level_changed_listener()
	{
		populate(CandyManager.QuickBuySelectedDefinition);

		// A zero-second wait defers the effect until after the repopulate.
		TimeHelper.wait_to_call(this, on_wait_to_play_fx, ref m_wait_to_play_fx, 0f, false);
	}

	void on_screen_show_listener(ScreenBase screen)
	{
		if (screen is ScreenMap)
		{
			play_fx();
		}
	}
	#endregion
}
