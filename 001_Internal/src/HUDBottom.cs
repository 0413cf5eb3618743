/*
 * Drives the bottom HUD strip: its navigation buttons, a rotating quest label and six pop-up
 * widgets (animal basket, board, candy sell, egg donate, egg menu, game menu), most of which are
 * shown or hidden in response to static game events subscribed in add_listeners. Show requests go
 * through toggle_* methods that check the map's current mode and may turn a show into a hide, and
 * most of those that show a widget first dismiss the others through dismiss_all_except. Many
 * reactions are deferred with TimeHelper.wait_to_call, each keeping its Coroutine handle in a
 * field so a later direct toggle can cancel it and on_stop_all_coroutines can clear it. Quest
 * display runs as a loop: show_quest_info(Quest) picks and labels a quest and arms a dismissal
 * timer, and the timer's callback calls show_quest_info() to take the next queued or completed
 * quest.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class HUDBottom : UIBase
{
	/// <summary>
	/// Delay passed to TimeHelper.wait_to_call before the deferred animal basket toggle; the other
	/// m_delay_* fields play the same role for their widgets, and m_delay_quest_dismiss sets how
	/// long a non-story quest stays on the label before the next one is taken.
	/// </summary>
	[SerializeField]
	private float m_delay_animal_basket;

	[SerializeField]
	private float m_delay_candy_sell;

	[SerializeField]
	private float m_delay_egg_donate;

	[SerializeField]
	private float m_delay_egg_menu;

	[SerializeField]
	private float m_delay_board;

	[SerializeField]
	private float m_delay_quest_dismiss;

	/// <summary>
	/// Navigation buttons; refresh_buttons sets IsAvailable and IsSelected on most of them from
	/// unlock state and the active screen, and the *_unavailable_click handlers anchor fly-off text
	/// to them.
	/// </summary>
	[SerializeField]
	private WidgetButtonSelection m_button_animal_collection;

	[SerializeField]
	private WidgetButtonSelection m_button_gacha;

	[SerializeField]
	private WidgetButtonSelection m_button_map;

	[SerializeField]
	private WidgetButtonSelection m_button_menu;

	[SerializeField]
	private WidgetButtonSelection m_button_perks;

	[SerializeField]
	private WidgetButtonSelection m_button_quests;

	[SerializeField]
	private WidgetButtonSelection m_button_shop;

	[SerializeField]
	private UIButton m_button_product_candy;

	[SerializeField]
	private GameObject m_display_habitat_egg_missing;

	[SerializeField]
	private GameObject m_display_board_overlay;

	[SerializeField]
	private UILabel m_label_quest;

	[SerializeField]
	private UIPanel m_panel_foreground;

	[SerializeField]
	private UIPanel m_panel_navigation_buttons;

	[SerializeField]
	private UISprite m_sprite_quest;

	[SerializeField]
	private UISprite m_sprite_quest_highlight;

	[SerializeField]
	private WidgetAnimalBasket m_widget_animal_basket;

	[SerializeField]
	private WidgetBoard m_widget_board;

	[SerializeField]
	private WidgetCandySell m_widget_candy_sell;

	[SerializeField]
	private WidgetEggDonate m_widget_egg_donate;

	[SerializeField]
	private WidgetEggMenu m_widget_egg_menu;

	[SerializeField]
	private WidgetGameMenu m_widget_game_menu;

	[SerializeField]
	private WidgetProductCandyQuickBuy m_widget_quick_buy;

	/// <summary>
	/// Tints for m_sprite_quest chosen inside get_quest_text; show_quest_info switches the
	/// highlight on whenever the tint is not m_color_quest_default.
	/// </summary>
	[SerializeField]
	private Color m_color_quest_complete;

	[SerializeField]
	private Color m_color_quest_default;

	[SerializeField]
	private Color m_color_quest_new;

	/// <summary>
	/// Quest currently on the label, or null; show_quest_info replaces it, while dismiss_quest_info
	/// and on_quest_rewards_claimed_listener clear it.
	/// </summary>
	private Quest m_quest;

	/// <summary>
	/// Handles of pending delayed calls, shared between each wait_to_* scheduler, its on_wait_*
	/// callbacks (which null the handle before acting) and the matching toggle, which cancels it;
	/// show_quest_info reads a non-null m_wait_to_show_quest_info as a quest still inside its
	/// display window.
	/// </summary>
	private Coroutine m_wait_to_refresh_buttons;

	private Coroutine m_wait_to_show_quest_info;

	private Coroutine m_wait_to_toggle_animal_basket;

	private Coroutine m_wait_to_toggle_candy_sell;

	private Coroutine m_wait_to_toggle_egg_donate;

	private Coroutine m_wait_to_toggle_egg_menu;

	private Coroutine m_wait_to_toggle_board;

	/// <summary>
	/// Set in on_show_start and passed to the next m_widget_board.show; toggle_board resets it on
	/// every call that gets past its early return, so only the first board show after the HUD
	/// starts showing receives true.
	/// </summary>
	private bool m_is_board_skipped;

	/// <summary>
	/// Quests that arrived while another quest's display timer was pending; 3 is only the initial
	/// capacity of the Queue, which grows past it.
	/// </summary>
	private Queue<Quest> m_queue_quests = new Queue<Quest>(3);

	/// <summary>
	/// Non-null while the basket widget holds an animal; toggle_board and toggle_egg_menu refuse to
	/// show while it is set, and toggle_animal_basket refuses to hide.
	/// </summary>
	public Animal BasketAnimal
	{
		get
		{
			return m_widget_animal_basket.Animal;
		}
	}

	public bool IsBoardBusy
	{
		get
		{
			return m_widget_board.IsBusy;
		}
	}

	public Transform TransformButtonAnimalCollection
	{
		get
		{
			return m_button_animal_collection.transform;
		}
	}

	public Transform TransformButtonGacha
	{
		get
		{
			return m_button_gacha.transform;
		}
	}

	public Transform TransformButtonMap
	{
		get
		{
			return m_button_map.transform;
		}
	}

	public Transform TransformButtonMenu
	{
		get
		{
			return m_button_menu.transform;
		}
	}

	public Transform TransformButtonProductCandy
	{
		get
		{
			return m_button_product_candy.transform;
		}
	}

	public Transform TransformButtonProductEggAccelerate
	{
		get
		{
			// The Unity null comparison returns null here both for an unassigned and a destroyed
			// egg menu instead of throwing.
			return (!(m_widget_egg_menu != null)) ? null : m_widget_egg_menu.TransformButtonProductEggAccelerate;
		}
	}

	public Transform TransformButtonIncubationStart
	{
		get
		{
			return (!(m_widget_egg_menu != null)) ? null : m_widget_egg_menu.TransformButtonIncubationStart;
		}
	}

	public Transform TransformMenuButtonPerks
	{
		get
		{
			return m_widget_game_menu.TransformButtonPerks;
		}
	}

	public Transform TransformWidgetQuickBuy
	{
		get
		{
			return m_widget_quick_buy.transform;
		}
	}

	public WidgetEggMenu WidgetEggMenu
	{
		get
		{
			return m_widget_egg_menu;
		}
	}

	public void on_animal_collection_click()
	{
		// The game menu is closed before switching screens; the other navigation handlers follow
		// the same order.
		m_widget_game_menu.dismiss(false);
		ScreenManager.show<ScreenAnimalCollection>(UISource.HUDBottomButtonAnimalCollection);
	}

	public void on_product_candy_click()
	{
		ScreenManager.show<ScreenProductCandy>(UISource.HUDBottomButtonProductCandy);
	}

	public void on_fast_travel_click()
	{
		PopupManager.show<PopupFastTravel>(UISource.HUDBottomButtonFastTravel);
	}

	public void on_gacha_click()
	{
		m_widget_game_menu.dismiss(false);
		ScreenManager.show<ScreenAnimalGacha>(UISource.HUDBottomButtonGacha);
	}

	public void on_gacha_unavailable_click()
	{
		// Builds the level-locked message from the gacha's level requirement and shows it as
		// fly-off text at the gacha button.
		string text = StringHelper.get_error_locked(AnimalGachaManager.PlayerLevelRequirement);
		show_flyoff_text(text, m_button_gacha.transform);
	}

	public void on_menu_click()
	{
		m_widget_game_menu.show(false);
	}

	public void on_map_click()
	{
		m_widget_game_menu.dismiss(false);
		ScreenManager.go_back_to<ScreenMap>(UISource.HUDBottomButtonMap);
	}

	public void on_perks_click()
	{
		m_widget_game_menu.dismiss(false);
		ScreenManager.show<ScreenPerks>(UISource.HUDBottomButtonPerks);
	}

	public void on_perks_unavailable_click()
	{
		string text = StringHelper.get_error_locked(PerkManager.PlayerLevelRequirement);
		show_flyoff_text(text, m_button_perks.transform);
	}

	public void on_quests_click()
	{
		// A story quest stays on the label when the quest screen opens; any other quest, or an
		// empty label, is dismissed with its highlight cleared.
		if (m_quest == null || m_quest.QuestCategory != QuestCategory.Story)
		{
			dismiss_quest_info(true);
		}
		m_widget_game_menu.dismiss(false);
		ScreenManager.show<ScreenQuests>(UISource.HUDBottomButtonQuests);
	}

	public void on_quests_unavailable_click()
	{
		string text = StringHelper.get_error_locked(QuestManager.PlayerLevelRequirement);
		show_flyoff_text(text, m_button_quests.transform);
	}

	public void on_shop_click()
	{
		m_widget_game_menu.dismiss(false);
		ScreenManager.show<ScreenShop>(UISource.HUDBottomButtonShop);
	}

	public void on_shop_unavailable_click()
	{
		// The shop's locked message is formatted straight from a localization key with the shop
		// level requirement rather than through StringHelper.get_error_locked.
		string text = Localization.Format("ERROR_LEVEL_LOCKED", ProductManager.PlayerLevelRequirementShop);
		show_flyoff_text(text, m_button_shop.transform);
	}

	public override void on_tapjoy_click()
	{
		// The reward vault opens when an incentive is available or Tapjoy points are held;
		// otherwise the base class handles the click.
		if (PopupRewardVault.IsIncentAvailable || IncentivizeManager.has_points(IncentType.Tapjoy))
		{
			PopupManager.show<PopupRewardVault>(IncentType.Tapjoy, UISource.HUDBottomButtonTapjoy);
		}
		else
		{
			base.on_tapjoy_click();
		}
	}

	public void add_to_basket(Animal animal, HabitatType habitat_type)
	{
		// The basket is toggled only when populate reports success, and even then
		// toggle_animal_basket turns the show into a hide unless the map is in move mode.
		if (m_widget_animal_basket.populate(animal, habitat_type))
		{
			toggle_animal_basket(true);
		}
	}

	public void assign_basket_animal(HabitatType habitat_type = HabitatType.Invalid)
	{
		m_widget_animal_basket.assign(habitat_type);
	}

	public WidgetBoardSocket get_widget_board_socket(BoardSocket board_socket)
	{
		// Every board lookup returns null while the board widget is not active, so callers must
		// handle null; the socket-based candy box and egg box lookups inherit this through
		// get_widget_board_socket.
		if (!ZooHelper.is_active(m_widget_board, false))
		{
			return null;
		}
		return m_widget_board.get_widget_board_socket(board_socket);
	}

	public WidgetBoardSocket get_widget_board_socket(Candy candy)
	{
		if (!ZooHelper.is_active(m_widget_board, false))
		{
			return null;
		}
		return m_widget_board.get_widget_board_socket(candy);
	}

	public WidgetBoardSocket get_widget_board_socket(Egg egg)
	{
		if (!ZooHelper.is_active(m_widget_board, false))
		{
			return null;
		}
		return m_widget_board.get_widget_board_socket(egg);
	}

	public WidgetCandy get_widget_candy(Candy candy)
	{
		if (!ZooHelper.is_active(m_widget_board, false))
		{
			return null;
		}
		return m_widget_board.get_widget_candy(candy);
	}

	public WidgetCandyBox get_widget_candy_box(BoardSocket board_socket)
	{
		WidgetBoardSocket widget_board_socket = get_widget_board_socket(board_socket);
		if (widget_board_socket == null)
		{
			return null;
		}
		return widget_board_socket.WidgetCandyBox;
	}

	public WidgetCandyBox get_widget_candy_box(CandyBox candy_box)
	{
		if (!ZooHelper.is_active(m_widget_board, false))
		{
			return null;
		}
		return m_widget_board.get_widget_candy_box(candy_box);
	}

	public WidgetEgg get_widget_egg(Egg egg)
	{
		if (!ZooHelper.is_active(m_widget_board, false))
		{
			return null;
		}
		return m_widget_board.get_widget_egg(egg);
	}

	public WidgetEggBox get_widget_egg_box(BoardSocket board_socket)
	{
		WidgetBoardSocket widget_board_socket = get_widget_board_socket(board_socket);
		if (widget_board_socket == null)
		{
			return null;
		}
		return widget_board_socket.WidgetEggBox;
	}

	public WidgetEggBox get_widget_egg_box(EggDefinition definition)
	{
		if (!ZooHelper.is_active(m_widget_board, false))
		{
			return null;
		}
		return m_widget_board.get_widget_egg_box(definition);
	}

	public WidgetEggBox get_widget_egg_box(EggBox egg_box)
	{
		if (!ZooHelper.is_active(m_widget_board, false))
		{
			return null;
		}
		return m_widget_board.get_widget_egg_box(egg_box);
	}

	public bool is_idle<T>() where T : WidgetBase
	{
		// Returns false for every type while the HUD itself is not idle, and for any type other
		// than the six widgets checked below.
		if (!IsIdle)
		{
			return false;
		}
		Type typeFromHandle = typeof(T);
		if (typeFromHandle == typeof(WidgetAnimalBasket))
		{
			return m_widget_animal_basket.IsIdle;
		}
		if (typeFromHandle == typeof(WidgetBoard))
		{
			return m_widget_board.IsIdle;
		}
		if (typeFromHandle == typeof(WidgetCandySell))
		{
			return m_widget_candy_sell.IsIdle;
		}
		if (typeFromHandle == typeof(WidgetEggDonate))
		{
			return m_widget_egg_donate.IsIdle;
		}
		if (typeFromHandle == typeof(WidgetEggMenu))
		{
			return m_widget_egg_menu.IsIdle;
		}
		if (typeFromHandle == typeof(WidgetGameMenu))
		{
			return m_widget_game_menu.IsIdle;
		}
		return false;
	}

	public bool is_paused<T>() where T : WidgetBase
	{
		// Only the board can be paused; any other type reads as not paused.
		Type typeFromHandle = typeof(T);
		if (typeFromHandle == typeof(WidgetBoard))
		{
			return m_widget_board.IsPaused;
		}
		return false;
	}

	public bool is_transitioning<T>() where T : WidgetBase
	{
		// Guarded by the HUD's own IsIdle, so while the HUD is not idle this returns false even if
		// the widget itself is transitioning.
		if (!IsIdle)
		{
			return false;
		}
		Type typeFromHandle = typeof(T);
		if (typeFromHandle == typeof(WidgetAnimalBasket))
		{
			return m_widget_animal_basket.IsTransitioning;
		}
		if (typeFromHandle == typeof(WidgetBoard))
		{
			return m_widget_board.IsTransitioning;
		}
		if (typeFromHandle == typeof(WidgetCandySell))
		{
			return m_widget_candy_sell.IsTransitioning;
		}
		if (typeFromHandle == typeof(WidgetEggDonate))
		{
			return m_widget_egg_donate.IsTransitioning;
		}
		if (typeFromHandle == typeof(WidgetEggMenu))
		{
			return m_widget_egg_menu.IsTransitioning;
		}
		if (typeFromHandle == typeof(WidgetGameMenu))
		{
			return m_widget_game_menu.IsTransitioning;
		}
		return false;
	}

	public override void on_stop_all_coroutines()
	{
		// The base stops the coroutines but the handles would stay non-null; show_quest_info
		// treats a non-null m_wait_to_show_quest_info as a running display timer and would then
		// queue every later quest instead of showing it.
		base.on_stop_all_coroutines();
		m_wait_to_refresh_buttons = null;
		m_wait_to_show_quest_info = null;
		m_wait_to_toggle_animal_basket = null;
		m_wait_to_toggle_candy_sell = null;
		m_wait_to_toggle_egg_donate = null;
		m_wait_to_toggle_egg_menu = null;
		m_wait_to_toggle_board = null;
	}

	public void pause<T>(MonoBehaviour requester) where T : WidgetBase
	{
		// A null requester is ignored; otherwise its GameObject is passed on to the GameObject
		// overload.
		if (!(requester == null))
		{
			pause<T>(requester.gameObject);
		}
	}

	public void pause<T>(GameObject requester) where T : WidgetBase
	{
		// Only WidgetBoard is handled; pause requests for any other type do nothing.
		Type typeFromHandle = typeof(T);
		if (typeFromHandle == typeof(WidgetBoard))
		{
			m_widget_board.pause(requester);
		}
	}

	public override void refresh()
	{
		base.refresh();
		refresh_buttons();
		refresh_egg_mode();
		// Passing m_quest takes the same-quest path in show_quest_info, which rebuilds the text
		// and restarts the dismissal timer; if m_quest is null the quest scan runs instead.
		show_quest_info(m_quest);
	}

	public void toggle_egg_menu(bool is_visible)
	{
		// Any pending delayed egg-menu toggle is cancelled first, so a direct call overrides a
		// scheduled one.
		TimeHelper.stop_coroutine(this, ref m_wait_to_toggle_egg_menu);
		// A show request is dropped while the basket holds an animal or when the menu already
		// reports IsIdle.
		if ((is_visible && BasketAnimal != null) || (is_visible && m_widget_egg_menu.IsIdle))
		{
			return;
		}
		// Loading, feed mode or move mode turns any request into a hide.
		if (ScreenMap.IsLoading || ScreenMap.IsFeedMode || ScreenMap.IsMoveMode)
		{
			is_visible = false;
		}
		if (is_visible)
		{
			dismiss_all_except<WidgetEggMenu>();
			m_widget_egg_menu.show(false);
		}
		else
		{
			m_widget_egg_menu.dismiss(false);
		}
	}

	public void toggle_egg_menu(Egg egg)
	{
		// A null egg means hide; otherwise the menu is populated before it is shown.
		if (egg == null)
		{
			toggle_egg_menu(false);
			return;
		}
		m_widget_egg_menu.populate(egg);
		toggle_egg_menu(true);
	}

	public void toggle_display_habitat_egg_missing(bool is_visible)
	{
		NGUITools.SetActive(m_display_habitat_egg_missing, is_visible);
	}

	public void toggle_board(bool is_visible)
	{
		// Same guards as toggle_egg_menu, except feed mode does not block the board.
		TimeHelper.stop_coroutine(this, ref m_wait_to_toggle_board);
		if ((is_visible && BasketAnimal != null) || (is_visible && m_widget_board.IsIdle))
		{
			return;
		}
		if (ScreenMap.IsLoading || ScreenMap.IsMoveMode)
		{
			is_visible = false;
		}
		if (is_visible)
		{
			dismiss_all_except<WidgetBoard>();
			// m_is_board_skipped is consumed here and reset below on both the show and hide paths;
			// an early return above leaves it set for the next call.
			m_widget_board.show(m_is_board_skipped);
		}
		else
		{
			m_widget_board.dismiss(false);
		}
		m_is_board_skipped = false;
	}

	public void unpause<T>(MonoBehaviour requester) where T : WidgetBase
	{
		if (!(requester == null))
		{
			unpause<T>(requester.gameObject);
		}
	}

	public void unpause<T>(GameObject requester) where T : WidgetBase
	{
		Type typeFromHandle = typeof(T);
		if (typeFromHandle == typeof(WidgetBoard))
		{
			m_widget_board.unpause(requester);
		}
	}

	protected override void add_listeners()
	{
		base.add_listeners();
		// Each subscription here has a matching removal in remove_listeners; the events are
		// static, so adding one without the other leaves the event holding this HUD.
		Animal.on_animal_habitat_changed_event += on_animal_habitat_changed_listener;
		Currency.on_currency_token_changed_event += on_currency_token_changed_listener;
		PlayerManager.on_player_level_changed_event += on_player_level_changed_listener;
		Quest.on_quest_activated_event += on_quest_activated_listener;
		Quest.on_quest_rewards_claimed_event += on_quest_rewards_claimed_listener;
		Quest.on_quest_complete_event += on_quest_complete_listener;
		Quest.on_quest_progress_event += on_quest_progress_listener;
		ScreenBase.on_screen_show_event += on_screen_show_listener;
		ScreenMap.on_screen_map_egg_mode_event += on_screen_map_egg_mode_listener;
		ScreenMap.on_screen_map_feed_mode_event += on_screen_map_feed_mode_listener;
		ScreenMap.on_screen_map_move_mode_event += on_screen_map_move_mode_listener;
		WidgetButtonSelection.on_widget_button_selection_event += on_widget_button_selection_listener;
		WidgetCandy.on_widget_candy_drag_drop_end_event += on_widget_candy_drag_drop_end_listener;
		WidgetCandy.on_widget_candy_drag_drop_start_event += on_widget_candy_drag_drop_start_listener;
		WidgetEgg.on_widget_egg_drag_drop_end_event += on_widget_egg_drag_drop_end_listener;
		WidgetEgg.on_widget_egg_drag_drop_start_event += on_widget_egg_drag_drop_start_listener;
		// global:: is needed because this class has a property named WidgetEggMenu that would
		// otherwise shadow the type name.
		global::WidgetEggMenu.on_widget_egg_menu_dismiss_event += on_widget_egg_menu_dismiss_listener;
		WidgetGameMenu.on_widget_game_menu_dismiss_event += on_widget_game_menu_dismiss_listener;
		WidgetMapEgg.on_widget_map_egg_dismiss_event += on_widget_map_egg_dismiss_listener;
		WidgetMapEgg.on_widget_map_egg_show_event += on_widget_map_egg_show_listener;
		WorldObjectAnimal.on_world_object_animal_drag_drop_start_event += on_world_object_animal_drag_drop_start_listener;
	}

	protected override void remove_listeners()
	{
		base.remove_listeners();
		Animal.on_animal_habitat_changed_event -= on_animal_habitat_changed_listener;
		Currency.on_currency_token_changed_event -= on_currency_token_changed_listener;
		PlayerManager.on_player_level_changed_event -= on_player_level_changed_listener;
		Quest.on_quest_activated_event -= on_quest_activated_listener;
		Quest.on_quest_rewards_claimed_event -= on_quest_rewards_claimed_listener;
		Quest.on_quest_complete_event -= on_quest_complete_listener;
		Quest.on_quest_progress_event -= on_quest_progress_listener;
		ScreenBase.on_screen_show_event -= on_screen_show_listener;
		ScreenMap.on_screen_map_egg_mode_event -= on_screen_map_egg_mode_listener;
		ScreenMap.on_screen_map_feed_mode_event -= on_screen_map_feed_mode_listener;
		ScreenMap.on_screen_map_move_mode_event -= on_screen_map_move_mode_listener;
		WidgetButtonSelection.on_widget_button_selection_event -= on_widget_button_selection_listener;
		WidgetCandy.on_widget_candy_drag_drop_end_event -= on_widget_candy_drag_drop_end_listener;
		WidgetCandy.on_widget_candy_drag_drop_start_event -= on_widget_candy_drag_drop_start_listener;
		WidgetEgg.on_widget_egg_drag_drop_end_event -= on_widget_egg_drag_drop_end_listener;
		WidgetEgg.on_widget_egg_drag_drop_start_event -= on_widget_egg_drag_drop_start_listener;
		global::WidgetEggMenu.on_widget_egg_menu_dismiss_event -= on_widget_egg_menu_dismiss_listener;
		WidgetGameMenu.on_widget_game_menu_dismiss_event -= on_widget_game_menu_dismiss_listener;
		WidgetMapEgg.on_widget_map_egg_dismiss_event -= on_widget_map_egg_dismiss_listener;
		WidgetMapEgg.on_widget_map_egg_show_event -= on_widget_map_egg_show_listener;
		WorldObjectAnimal.on_world_object_animal_drag_drop_start_event -= on_world_object_animal_drag_drop_start_listener;
	}

	protected override void on_show_start()
	{
		base.on_show_start();
		// Set before the board is scheduled below so that the first board show after the HUD
		// appears passes true; navigation buttons are reactivated because toggle_egg_donate hides
		// them while the donate widget is visible.
		m_is_board_skipped = true;
		NGUITools.SetActive(m_panel_navigation_buttons, true);
		refresh();
		// Schedules the board, or the basket when it holds an animal, after their configured
		// delays.
		if (BasketAnimal == null)
		{
			wait_to_toggle_board(true);
		}
		else
		{
			wait_to_toggle_animal_basket(true);
		}
	}

	private void dismiss_all_except<T>() where T : WidgetBase
	{
		// Dismisses each of the six widgets except T; a type not in this list dismisses all six.
		// The candy sell and egg donate shows do not call this, so they appear over whatever else
		// is open.
		Type typeFromHandle = typeof(T);
		if (typeFromHandle != typeof(WidgetAnimalBasket))
		{
			m_widget_animal_basket.dismiss(false);
		}
		if (typeFromHandle != typeof(WidgetBoard))
		{
			m_widget_board.dismiss(false);
		}
		if (typeFromHandle != typeof(WidgetCandySell))
		{
			m_widget_candy_sell.dismiss(false);
		}
		if (typeFromHandle != typeof(WidgetEggDonate))
		{
			m_widget_egg_donate.dismiss(false);
		}
		if (typeFromHandle != typeof(WidgetEggMenu))
		{
			m_widget_egg_menu.dismiss(false);
		}
		if (typeFromHandle != typeof(WidgetGameMenu))
		{
			m_widget_game_menu.dismiss(false);
		}
	}

	private void dismiss_quest_info(bool clear_hightlight = false)
	{
		// Cancels the display timer and hides the label; the highlight sprite stays on unless
		// clear_hightlight is true, and cache_progress_seen is called on the outgoing quest before
		// the reference is dropped.
		TimeHelper.stop_coroutine(this, ref m_wait_to_show_quest_info);
		NGUITools.SetActive(m_label_quest, false);
		if (clear_hightlight)
		{
			NGUITools.SetActive(m_sprite_quest_highlight, false);
		}
		if (m_quest != null)
		{
			m_quest.cache_progress_seen();
			m_quest = null;
		}
	}

	private string get_quest_text()
	{
		// Also sets m_sprite_quest's tint as a side effect, which show_quest_info reads right
		// after to decide the highlight. Priority is completed, then new, then plain progress;
		// within the first two, festival wins over rare, which wins over video event.
		if (m_quest == null)
		{
			return string.Empty;
		}
		if (m_quest.Progress >= m_quest.Goal)
		{
			m_sprite_quest.color = m_color_quest_complete;
			if (m_quest.IsFestival)
			{
				return Localization.Format("PHRASE_QUEST_COMPLETE_FESTIVAL", StringCache.DISPLAY_NAMES_FESTIVAL_TYPE[FestivalManager.ActiveFestivalType]);
			}
			if (m_quest.IsRare)
			{
				return Localization.Format("PHRASE_QUEST_COMPLETE_RARE", StringCache.DISPLAY_NAMES_QUEST_CATEGORY[m_quest.QuestCategory]);
			}
			if (m_quest.QuestCategory == QuestCategory.VideoEvent)
			{
				return Localization.Get("PHRASE_QUEST_COMPLETE_VIDEO_EVENT");
			}
			return Localization.Get("PHRASE_QUEST_COMPLETE");
		}
		// Uses <= 0 while the scan in show_quest_info uses < 0, so a quest with ProgressLastSeen
		// exactly 0 is labelled new when shown but is not picked by the scan for that reason;
		// story quests are never labelled new.
		if (m_quest.ProgressLastSeen <= 0.0 && m_quest.QuestCategory != QuestCategory.Story)
		{
			m_sprite_quest.color = m_color_quest_new;
			if (m_quest.IsFestival)
			{
				return Localization.Format("PHRASE_QUEST_NEW_FESTIVAL", StringCache.DISPLAY_NAMES_FESTIVAL_TYPE[FestivalManager.ActiveFestivalType]);
			}
			if (m_quest.IsRare)
			{
				return Localization.Format("PHRASE_QUEST_NEW_RARE", StringCache.DISPLAY_NAMES_QUEST_CATEGORY[m_quest.QuestCategory]);
			}
			if (m_quest.QuestCategory == QuestCategory.VideoEvent)
			{
				return Localization.Get("PHRASE_QUEST_NEW_VIDEO_EVENT");
			}
			return Localization.Get("PHRASE_QUEST_NEW");
		}
		m_sprite_quest.color = m_color_quest_default;
		// Example: Progress 3, Goal 5, ProgressLastSeen 2 is neither complete nor new, so it gets
		// the default tint and the display name above the two values formatted by
		// StringHelper.to_string and joined by a slash.
		return string.Format("{0}\n{1}/{2}", m_quest.DisplayName, StringHelper.to_string(m_quest.Progress, 2, true), StringHelper.to_string(m_quest.Goal, 2, true));
	}

	private void on_wait_to_refresh_buttons()
	{
		// Each on_wait_* callback nulls its handle before acting so the call it makes does not see
		// its own finished coroutine as still pending.
		m_wait_to_refresh_buttons = null;
		refresh_buttons();
	}

	private void on_wait_to_show_quest_info()
	{
		// Must be null before show_quest_info runs, or show_quest_info(Quest) would see a pending
		// timer and queue the quest instead of showing it.
		m_wait_to_show_quest_info = null;
		show_quest_info();
	}

	private void on_wait_to_toggle_animal_basket_false()
	{
		m_wait_to_toggle_animal_basket = null;
		toggle_animal_basket(false);
	}

	private void on_wait_to_toggle_animal_basket_true()
	{
		m_wait_to_toggle_animal_basket = null;
		toggle_animal_basket(true);
	}

	private void on_wait_to_toggle_candy_sell_false()
	{
		m_wait_to_toggle_candy_sell = null;
		toggle_candy_sell(false);
	}

	private void on_wait_to_toggle_candy_sell_true()
	{
		m_wait_to_toggle_candy_sell = null;
		toggle_candy_sell(true);
	}

	private void on_wait_to_toggle_egg_donate_false()
	{
		m_wait_to_toggle_egg_donate = null;
		toggle_egg_donate(false);
	}

	private void on_wait_to_toggle_egg_donate_true()
	{
		m_wait_to_toggle_egg_donate = null;
		toggle_egg_donate(true);
	}

	private void on_wait_to_toggle_egg_menu_false()
	{
		m_wait_to_toggle_egg_menu = null;
		toggle_egg_menu(false);
	}

	private void on_wait_to_toggle_egg_menu_true()
	{
		m_wait_to_toggle_egg_menu = null;
		toggle_egg_menu(true);
	}

	private void on_wait_to_toggle_board_false()
	{
		m_wait_to_toggle_board = null;
		toggle_board(false);
	}

	private void on_wait_to_toggle_board_true()
	{
		m_wait_to_toggle_board = null;
		toggle_board(true);
	}

	private void refresh_buttons()
	{
		// The candy product button is activated or deactivated as a whole rather than marked
		// unavailable like the others.
		NGUITools.SetActive(m_button_product_candy, ProductManager.ProductCandy.IsAvailable);
		m_button_animal_collection.IsAvailable = AnimalManager.IsCollectionUnlocked;
		m_button_animal_collection.IsSelected = ScreenManager.is_any_active<ScreenAnimalCollection, ScreenAnimalInfo>();
		m_button_gacha.IsAvailable = AnimalGachaManager.IsUnlocked;
		m_button_gacha.IsSelected = ScreenManager.is_active<ScreenAnimalGacha>();
		m_button_map.IsSelected = ScreenManager.is_active<ScreenMap>();
		// The menu button counts as selected while the game menu is showing or idle, or while one
		// of the listed screens is active; this is why the game menu dismissal and every screen
		// show rerun this method.
		m_button_menu.IsSelected = m_widget_game_menu.IsShowInProgress || m_widget_game_menu.IsIdle || ScreenManager.is_any_active<ScreenPerks, ScreenSendFeedback, ScreenSettings>();
		m_button_shop.IsAvailable = ProductManager.IsShopUnlocked;
		m_button_shop.IsSelected = ScreenManager.is_any_active<ScreenShop, ScreenVIP>();
		m_widget_quick_buy.populate(CandyManager.QuickBuySelectedDefinition);
		// Each button's refresh runs after both of its flags are set so it draws with the final
		// state.
		m_button_animal_collection.refresh();
		m_button_gacha.refresh();
		m_button_map.refresh();
		m_button_menu.refresh();
		m_button_shop.refresh();
	}

	private void refresh_egg_mode()
	{
		// Only ever hides the missing-egg display; showing it is left to
		// toggle_display_habitat_egg_missing callers.
		if (!ScreenMap.IsEggMode)
		{
			toggle_display_habitat_egg_missing(false);
		}
	}

	private void show_quest_info()
	{
		// Takes the next queued quest first and falls back to the first active quest that has
		// reached its goal.
		Quest quest = CollectionHelper.dequeue(m_queue_quests);
		if (quest == null)
		{
			quest = QuestManager.ActiveQuests.Find((Quest x) => x.Progress >= x.Goal);
		}
		// A pick equal to the quest already displayed becomes null, so the scan in
		// show_quest_info(Quest) chooses instead of repeating it.
		quest = ((quest != m_quest) ? quest : null);
		// Dismissing first clears m_quest and the timer, so the call below starts from an empty
		// label rather than taking the same-quest or queueing path.
		dismiss_quest_info();
		show_quest_info(quest);
	}

	private void show_quest_info(Quest quest)
	{
		// Switching to a different quest marks the outgoing one's progress as seen; re-sending the
		// displayed quest cancels its timer so it is shown again at once with fresh text.
		if (m_quest != null)
		{
			if (quest == m_quest)
			{
				TimeHelper.stop_coroutine(this, ref m_wait_to_show_quest_info);
			}
			else
			{
				m_quest.cache_progress_seen();
			}
		}
		// A pending timer means another quest's display window is open: the new quest is queued
		// and taken up by show_quest_info() when the timer fires.
		if (m_wait_to_show_quest_info != null)
		{
			CollectionHelper.enqueue_unique(m_queue_quests, quest);
			return;
		}
		// A null argument keeps whatever m_quest already holds; if that is also null the loop
		// below searches.
		if (quest != null)
		{
			m_quest = quest;
		}
		string text = null;
		// Takes the first active quest that is a story quest, has never been seen, or reached its
		// goal since last seen. Example: Progress 5, Goal 5, ProgressLastSeen 4 is picked; with
		// ProgressLastSeen 5 it is skipped.
		for (int num = 0; m_quest == null && num < QuestManager.ActiveQuests.Count; num++)
		{
			quest = QuestManager.ActiveQuests.value_or_default(num);
			if (quest.QuestCategory == QuestCategory.Story || quest.ProgressLastSeen < 0.0 || (quest.Progress >= quest.Goal && quest.ProgressLastSeen < quest.Goal))
			{
				m_quest = quest;
			}
		}
		if (m_quest != null)
		{
			// get_quest_text must run before cache_progress_seen because it reads ProgressLastSeen
			// to choose the new text and tint.
			text = get_quest_text();
			m_quest.cache_progress_seen();
			// The highlight turns on for a new or complete tint and, once on, stays on until
			// dismiss_quest_info(true) clears it.
			NGUITools.SetActive(m_sprite_quest_highlight, m_sprite_quest_highlight.gameObject.activeSelf || m_sprite_quest.color != m_color_quest_default);
		}
		else if (QuestManager.IsRewardAvailable || QuestManager.IsRewardDailyAvailable)
		{
			// With no quest to show, an available quest reward or daily reward takes the label
			// with the complete tint and the highlight.
			text = Localization.Get("PHRASE_REWARD_AVAILABLE");
			m_sprite_quest.color = m_color_quest_complete;
			NGUITools.SetActive(m_sprite_quest_highlight, true);
		}
		if (string.IsNullOrEmpty(text))
		{
			dismiss_quest_info();
			return;
		}
		UIHelper.set_value(m_label_quest, text);
		TimeHelper.stop_coroutine(this, ref m_wait_to_show_quest_info);
		// Only a non-story quest shown while the map is idle gets a dismissal timer; a story
		// quest, or any quest shown away from the idle map, stays until another call replaces it.
		if (m_quest != null && m_quest.QuestCategory != QuestCategory.Story && ScreenMap.IsMapIdle)
		{
			TimeHelper.wait_to_call<HUDBottom>(this, on_wait_to_show_quest_info, ref m_wait_to_show_quest_info, m_delay_quest_dismiss);
		}
	}

	private void toggle_animal_basket(bool is_visible)
	{
		// A hide request is ignored while the basket still holds an animal, so it only closes
		// through this method once emptied; dismiss_all_except does not go through this check.
		if ((!is_visible && BasketAnimal != null) || (is_visible && m_widget_animal_basket.IsIdle))
		{
			return;
		}
		// The basket may only show in move mode; outside move mode, or while loading, feeding or
		// in egg mode, a show becomes a hide.
		if (ScreenMap.IsLoading || ScreenMap.IsFeedMode || ScreenMap.IsEggMode || !ScreenMap.IsMoveMode)
		{
			is_visible = false;
		}
		if (is_visible)
		{
			dismiss_all_except<WidgetAnimalBasket>();
			m_widget_animal_basket.show(false);
		}
		else
		{
			m_widget_animal_basket.dismiss(false);
		}
	}

	public void toggle_board_overlay(bool is_visible)
	{
		// Uses GameObject.SetActive directly rather than NGUITools.SetActive like the other
		// displays.
		m_display_board_overlay.SetActive(is_visible);
	}

	private void toggle_candy_sell(bool is_visible)
	{
		// Cancelling the pending delayed show first means a candy drag that ends before
		// m_delay_candy_sell elapses never shows the sell widget; while locked, even hide requests
		// return early.
		TimeHelper.stop_coroutine(this, ref m_wait_to_toggle_candy_sell);
		if (!WidgetCandySell.IsUnlocked || (is_visible && m_widget_candy_sell.IsIdle))
		{
			return;
		}
		// Needs a currently dragged candy that can be sold; otherwise any request becomes a hide.
		if (ScreenMap.IsLoading || ScreenMap.IsEggMode || ScreenMap.IsMoveMode || WidgetCandy.CurrentCandy == null || !WidgetCandy.CurrentCandy.CanSell)
		{
			is_visible = false;
		}
		if (is_visible)
		{
			m_widget_candy_sell.show(false);
		}
		else
		{
			m_widget_candy_sell.dismiss(false);
		}
	}

	private void toggle_egg_donate(bool is_visible)
	{
		TimeHelper.stop_coroutine(this, ref m_wait_to_toggle_egg_donate);
		if (!WidgetEggDonate.IsUnlocked || (is_visible && m_widget_egg_donate.IsIdle))
		{
			return;
		}
		// Needs a currently dragged egg that can be donated; loading, feed mode or move mode also
		// force a hide.
		if (ScreenMap.IsLoading || ScreenMap.IsFeedMode || ScreenMap.IsMoveMode || WidgetEgg.CurrentEgg == null || !WidgetEgg.CurrentEgg.CanDonate)
		{
			is_visible = false;
		}
		if (is_visible)
		{
			m_widget_egg_donate.show(false);
		}
		else
		{
			m_widget_egg_donate.dismiss(false);
		}
		// Navigation buttons are hidden while the donate widget is visible and restored whenever
		// it hides, including when a show request was forced into a hide.
		NGUITools.SetActive(m_panel_navigation_buttons, !is_visible);
	}

	private void wait_to_refresh_buttons()
	{
		// Uses a fixed 0.1 delay rather than one of the configured m_delay_* fields.
		TimeHelper.wait_to_call<HUDBottom>(this, on_wait_to_refresh_buttons, ref m_wait_to_refresh_buttons, 0.1f);
	}

	private void wait_to_toggle_animal_basket(bool is_visible)
	{
		if (is_visible)
		{
			TimeHelper.wait_to_call<HUDBottom>(this, on_wait_to_toggle_animal_basket_true, ref m_wait_to_toggle_animal_basket, m_delay_animal_basket);
		}
		else
		{
			TimeHelper.wait_to_call<HUDBottom>(this, on_wait_to_toggle_animal_basket_false, ref m_wait_to_toggle_animal_basket, m_delay_animal_basket);
		}
	}

	private void wait_to_toggle_candy_sell(bool is_visible)
	{
		if (is_visible)
		{
			TimeHelper.wait_to_call<HUDBottom>(this, on_wait_to_toggle_candy_sell_true, ref m_wait_to_toggle_candy_sell, m_delay_candy_sell);
		}
		else
		{
			TimeHelper.wait_to_call<HUDBottom>(this, on_wait_to_toggle_candy_sell_false, ref m_wait_to_toggle_candy_sell, m_delay_candy_sell);
		}
	}

	private void wait_to_toggle_egg_donate(bool is_visible)
	{
		if (is_visible)
		{
			TimeHelper.wait_to_call<HUDBottom>(this, on_wait_to_toggle_egg_donate_true, ref m_wait_to_toggle_egg_donate, m_delay_egg_donate);
		}
		else
		{
			TimeHelper.wait_to_call<HUDBottom>(this, on_wait_to_toggle_egg_donate_false, ref m_wait_to_toggle_egg_donate, m_delay_egg_donate);
		}
	}

	private void wait_to_toggle_egg_menu(Egg egg)
	{
		// The egg is set on the menu at once but the visibility change waits m_delay_egg_menu; a
		// null egg schedules a hide.
		m_widget_egg_menu.populate(egg);
		wait_to_toggle_egg_menu(egg != null);
	}

	private void wait_to_toggle_egg_menu(bool is_visible)
	{
		if (is_visible)
		{
			TimeHelper.wait_to_call<HUDBottom>(this, on_wait_to_toggle_egg_menu_true, ref m_wait_to_toggle_egg_menu, m_delay_egg_menu);
		}
		else
		{
			TimeHelper.wait_to_call<HUDBottom>(this, on_wait_to_toggle_egg_menu_false, ref m_wait_to_toggle_egg_menu, m_delay_egg_menu);
		}
	}

	private void wait_to_toggle_board(bool is_visible)
	{
		if (is_visible)
		{
			TimeHelper.wait_to_call<HUDBottom>(this, on_wait_to_toggle_board_true, ref m_wait_to_toggle_board, m_delay_board);
		}
		else
		{
			TimeHelper.wait_to_call<HUDBottom>(this, on_wait_to_toggle_board_false, ref m_wait_to_toggle_board, m_delay_board);
		}
	}

	private void on_animal_habitat_changed_listener(Animal animal, HabitatType habitat_type_previous, HabitatType habitat_type_new)
	{
		// Any habitat change schedules a board show, which toggle_board still drops while the
		// basket holds an animal or the map is loading or in move mode.
		wait_to_toggle_board(true);
	}

	private void on_currency_token_changed_listener(Currency currency, double delta, CurrencySource source)
	{
		refresh_buttons();
	}

	private void on_player_level_changed_listener(int level_previous, int level_new)
	{
		refresh_buttons();
	}

	private void on_quest_activated_listener(Quest quest)
	{
		show_quest_info(quest);
	}

	private void on_quest_complete_listener(Quest quest)
	{
		show_quest_info(quest);
	}

	private void on_quest_progress_listener(Quest quest)
	{
		show_quest_info(quest);
	}

	private void on_quest_rewards_claimed_listener(Quest quest)
	{
		// Clearing it first means the dismiss_quest_info inside show_quest_info() does not call
		// cache_progress_seen on the quest whose rewards were claimed.
		if (quest == m_quest)
		{
			m_quest = null;
		}
		show_quest_info();
	}

	private void on_screen_show_listener(ScreenBase screen)
	{
		refresh_buttons();
		// Any screen other than the map closes every widget but the board; showing the map brings
		// the board back at once, or the basket after its delay if it holds an animal.
		if (!(screen is ScreenMap))
		{
			dismiss_all_except<WidgetBoard>();
		}
		else if (BasketAnimal == null)
		{
			toggle_board(true);
		}
		else
		{
			wait_to_toggle_animal_basket(true);
		}
	}

	private void on_screen_map_egg_mode_listener(bool is_egg_mode)
	{
		refresh_egg_mode();
		// Entering egg mode also hides the missing-egg display through refresh_egg_mode, and the
		// donate widget follows the mode flag.
		toggle_egg_donate(is_egg_mode);
	}

	private void on_screen_map_feed_mode_listener(bool is_feed_mode)
	{
		toggle_candy_sell(is_feed_mode);
	}

	private void on_screen_map_move_mode_listener(bool is_move_mode)
	{
		// Entering move mode schedules the basket and leaving it schedules the board; the basket
		// toggle hides it again if move mode has ended by the time it runs.
		if (is_move_mode)
		{
			wait_to_toggle_animal_basket(true);
		}
		else
		{
			wait_to_toggle_board(true);
		}
	}

	private void on_widget_button_selection_listener(WidgetButtonSelection widget)
	{
		// Deferred so the button refresh sees the state after the selection has been handled.
		wait_to_refresh_buttons();
	}

	private void on_widget_candy_drag_drop_end_listener(WidgetCandy widget)
	{
		// Hiding immediately also cancels a pending delayed show from the drag start.
		toggle_candy_sell(false);
	}

	private void on_widget_candy_drag_drop_start_listener(WidgetCandy widget)
	{
		// Only sellable candies schedule the sell widget, after m_delay_candy_sell.
		if (widget.CanSell)
		{
			wait_to_toggle_candy_sell(true);
		}
	}

	private void on_widget_egg_drag_drop_end_listener(WidgetEgg widget)
	{
		toggle_egg_donate(false);
	}

	private void on_widget_egg_drag_drop_start_listener(WidgetEgg widget)
	{
		// Only donatable eggs schedule the donate widget, after m_delay_egg_donate; the drag end
		// hides it immediately.
		if (widget.CanDonate)
		{
			wait_to_toggle_egg_donate(true);
		}
	}

	private void on_widget_egg_menu_dismiss_listener(WidgetEggMenu widget)
	{
		// Closing the egg menu brings the board back, subject to the guards in toggle_board.
		toggle_board(true);
	}

	private void on_widget_game_menu_dismiss_listener()
	{
		refresh_buttons();
	}

	private void on_widget_map_egg_dismiss_listener(WidgetMapEgg widget)
	{
		toggle_board(true);
	}

	private void on_widget_map_egg_show_listener(WidgetMapEgg widget)
	{
		// The egg menu is not opened while the map is in egg mode or when the widget has no egg.
		if (!(widget == null) && widget.Egg != null && !ScreenMap.IsEggMode)
		{
			toggle_egg_menu(widget.Egg);
		}
	}

	private void on_world_object_animal_drag_drop_start_listener(WorldObjectAnimal world_object)
	{
		if (world_object != null)
		{
			// The dragged animal is reparented under the foreground panel for the drag.
			world_object.set_parent(m_panel_foreground.transform);
		}
	}
}
