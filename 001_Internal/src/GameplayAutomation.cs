/*
 * Plays the game without a player by sending simulated touches through UICamera.DebugTouch,
 * picking what to tap from whichever tutorial, popup or screen is in front. start subscribes the
 * listeners and launches logic_coroutine. On each pass, that loop hands control to one handler in
 * priority order: tutorial, popup, a screen over the map, and finally the map itself with its
 * purchase and currency picks, toasts and HUD. The handlers share static state: a pending product
 * pick and a pending currency pick decide which buttons get tapped, and spend events or the
 * handlers themselves clear them. A pending DebugTouch acts as a lock, so most handlers exit early
 * while a tap is still in flight, and errors, quitting or stop end the run.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class GameplayAutomation : ManagerSingleton<GameplayAutomation> {
	/// <summary>
	/// True between start and stop. logic_coroutine loops only while it holds, and start returns at
	/// once when it is already set, so a second start cannot launch a second loop.
	/// </summary>
	public static bool IsActive { get; private set; }

	private const float DELAY_HEARTBEAT = 0.2f;
	private const float POLL_RATE = 0.2f;

	/// <summary>
	/// A weighted candidate for which currency the bot should try to spend next. CURRENCY_WEIGHTS
	/// holds one per listed type, and select_currency_coroutine draws one of them by Weight.
	/// </summary>
	public class CurrencySelection : IWeightedObject {
		public CurrencySelection(CurrencyType currency_type) {
			this.CurrencyType = currency_type;
		}

		public CurrencyType CurrencyType { get; private set; }
		public int Weight { get; private set; }

		/// <summary>
		/// Weight is 0 when the player holds none of the currency and 1 otherwise, but three types
		/// need an extra condition. For example, with 3 crate keys and no affordable reward crate,
		/// the CrateKey entry gets 0. With quests at 100% total progress, the TokenQuest entry gets
		/// 0.
		/// </summary>
		public void cache_weight() {
			this.Weight = 0;

			if(CurrencyManager.get_amount(this.CurrencyType) == 0) {
				return;
			}

			this.Weight = 1;

			switch(this.CurrencyType) {
			case CurrencyType.CrateKey:				this.Weight = ProductManager.is_any_affordable<ProductRewardCrate>() ? 1 : 0; break;
			case CurrencyType.TokenProfitBoost:		this.Weight = ProfitBoostManager.get_num_tokens_remaining(LineageManager.ActiveLineageType) > 0 ? 1 : 0; break;
			case CurrencyType.TokenQuest:			this.Weight = QuestManager.TotalProgressPercent < 1.0 ? 1 : 0; break;
			}
		}
	}
	/// <summary>
	/// These are static instances, reused with their Weight values on every draw. Only
	/// screen_menu_coroutine reacts to a currency pick, and only for CrateKey, TokenQuest and
	/// TokenQuestRefresh. Other picks stay selected until that currency goes down or a new draw
	/// replaces them.
	/// </summary>
	private static readonly CurrencySelection[] CURRENCY_WEIGHTS = {
		new CurrencySelection(CurrencyType.CrateKey),
		new CurrencySelection(CurrencyType.TokenGachaBronze),
		new CurrencySelection(CurrencyType.TokenGachaSilver),
		new CurrencySelection(CurrencyType.TokenGachaGold),
		new CurrencySelection(CurrencyType.TokenFortuneWheel),
		new CurrencySelection(CurrencyType.TokenProductCurrencySoft),
		new CurrencySelection(CurrencyType.TokenProfitBoost),
		new CurrencySelection(CurrencyType.TokenQuest),
		new CurrencySelection(CurrencyType.TokenQuestRefresh),
	};

	/// <summary>
	/// Minimum seconds from the last spend of the picked currency before select_currency_coroutine
	/// may draw again.
	/// </summary>
	private const float COOLDOWN_CURRENCY	= 60f;
	private const float DELAY_POPUP_DISMISS = 1f;
	/// <summary>
	/// Minimum seconds after s_purchase_time before select_purchase_coroutine draws another
	/// product.
	/// </summary>
	private const float COOLDOWN_PRODUCT 	= 60f;
	private const float DELAY_SCREEN_DISMISS = 1f;

	/// <summary>
	/// A weighted candidate for the next product to buy. Type is a product class. ProductType is
	/// set by select_variant or select_iap and is the value that handlers compare with a widget's
	/// TierType, ProductTypeIAP or ProductType; -1 means nothing has been rolled yet.
	/// </summary>
	public class ProductSelection : IWeightedObject {
		public ProductSelection(Type type) {
			this.Type = type;
			this.ProductType = -1;
		}

		public Type Type { get; private set; }
		public int ProductType { get; set; }
		public int Weight { get; private set; }
		
		/// <summary>
		/// Starts at 1, so ProductGacha and ProductCurrencySoft are always eligible. The other four
		/// types drop to 0 when their condition is off. For example, ProductCurrencyPremium gets 1
		/// at 9999 premium currency and 0 at 10000.
		/// </summary>
		public void cache_weight() {
			this.Weight = 1;

			if(this.Type == typeof(ProductFestivalCrate)) {
				this.Weight = FestivalManager.FeatureState == FeatureState.Active ? 1 : 0;
			} else if(this.Type == typeof(ProductCurrencyPremium)) {
				this.Weight = CurrencyManager.get_amount(CurrencyType.Premium) < 10000 ? 1 : 0;
			} else if(this.Type == typeof(ProductRewardCrate)) {
				this.Weight = FacebookRewardManager.IsAvailable ? 1 : 0;
			} else if(this.Type == typeof(ProductAnimal)) {
				this.Weight = AnimalManager.NumAnimals > 0 ? 1 : 0;
			}
		}
	}
	/// <summary>
	/// Each entry is a shared instance. select_variant writes ProductType onto the drawn entry
	/// itself, so a later draw of the same type overwrites the earlier variant.
	/// </summary>
	private static readonly ProductSelection[] PRODUCT_WEIGHTS = {
		new ProductSelection(typeof(ProductGacha)),
		new ProductSelection(typeof(ProductFestivalCrate)),
		new ProductSelection(typeof(ProductCurrencyPremium)),
		new ProductSelection(typeof(ProductRewardCrate)),
		new ProductSelection(typeof(ProductAnimal)),
		new ProductSelection(typeof(ProductCurrencySoft)),
	};

	/// <summary>
	/// Alerts that make hud_coroutine open the menu even when no gacha or reward crate product is
	/// picked.
	/// </summary>
	private static readonly AlertType[] MENU_ALERTS = {
		AlertType.Achievements,
		AlertType.AnimalGacha,
		AlertType.RewardCrate,
	};

	// CLICK

	private static readonly YieldInstruction[] CLICK_HOLD_YIELDS = {
		TimeHelper.WAIT_FOR_HALF_SECOND,
		TimeHelper.WAIT_FOR_SECOND,
		TimeHelper.WAIT_FOR_SECOND,
		TimeHelper.WAIT_FOR_SECOND,
		TimeHelper.WAIT_FOR_SECONDS_02,
	};

	/// <summary>
	/// Number of taps to send at the next button click. click_button_coroutine sets it back to 1
	/// after clicking, and logic_coroutine resets it on every pass, so a higher count lasts for one
	/// click only.
	/// </summary>
	private static int s_click_count = 0;

	/// <summary>
	/// How long a tap stays in the Began phase before it becomes Ended. logic_coroutine sets this
	/// to a tenth of a second on every pass.
	/// </summary>
	private static YieldInstruction s_yield_click = null;
	/// <summary>
	/// Set by the popup and screen show listeners so that ui_show_coroutine waits for UI that has
	/// just appeared. Null means no show event has arrived since the last wait.
	/// </summary>
	private static YieldInstruction s_yield_ui_show = null;

	/// <summary>
	/// Cache of each script's child buttons, inactive ones included, keyed by the script instance.
	/// </summary>
	private static Dictionary<MonoBehaviour, UIButton[]> s_buttons = new Dictionary<MonoBehaviour, UIButton[]>();

	/// <summary>
	/// Returns null for a null script. A cached non-empty array is reused, but an empty one is
	/// fetched again, so a script whose buttons were not built yet is re-scanned on the next call.
	/// Tutorial scripts are never stored, so every call re-scans their children.
	/// </summary>
	private static UIButton[] get_buttons(MonoBehaviour script) {
		if(script == null) {
			return null;
		}

		UIButton[] buttons = null;
		if(s_buttons.TryGetValue(script, out buttons) && buttons.Length > 0) {
			return buttons;
		}

		buttons = script.GetComponentsInChildren<UIButton>(true);
		if(!(script is TutorialBase)) {
			s_buttons[script] = buttons;
		}

		return buttons;
	}
	
	// COROUTINES

	private static Coroutine 	s_coroutine_click_button 							= null;
	private static Coroutine 	s_coroutine_go_to_habitat 							= null;
	private static Coroutine 	s_coroutine_hud 									= null;
	private static Coroutine 	s_coroutine_logic 									= null;
	private static Coroutine 	s_coroutine_popup 									= null;
	private static Coroutine 	s_coroutine_popup_fast_travel 						= null;
	private static Coroutine 	s_coroutine_popup_festival_crates 					= null;
	private static Coroutine 	s_coroutine_screen 									= null;
	private static Coroutine 	s_coroutine_screen_festival_launcher 				= null;
	private static Coroutine 	s_coroutine_screen_festival_objectives 				= null;
	private static Coroutine 	s_coroutine_screen_map 								= null;
	private static Coroutine 	s_coroutine_screen_menu 							= null;
	private static Coroutine 	s_coroutine_screen_quests 							= null;
	private static Coroutine 	s_coroutine_screen_reward_crates 					= null;
	private static Coroutine 	s_coroutine_screen_shop 							= null;
	private static Coroutine 	s_coroutine_select_purchase 						= null;
	private static Coroutine 	s_coroutine_select_currency 						= null;
	private static Coroutine 	s_coroutine_toast 									= null;
	private static Coroutine 	s_coroutine_tutorial 								= null;
	private static Coroutine 	s_coroutine_ui_show 								= null;

	/// <summary>
	/// After the base class stops the coroutines, every handle is set to null, so none of these
	/// fields keeps pointing at a stopped coroutine.
	/// </summary>
	public override void on_stop_all_coroutines() {
		base.on_stop_all_coroutines();

		s_coroutine_click_button						= null;
		s_coroutine_go_to_habitat 						= null;
		s_coroutine_hud 								= null;
		s_coroutine_logic 								= null;
		s_coroutine_popup								= null;
		s_coroutine_popup_fast_travel					= null;
		s_coroutine_popup_festival_crates				= null;
		s_coroutine_screen								= null;
		s_coroutine_screen_festival_launcher			= null;
		s_coroutine_screen_festival_objectives			= null;
		s_coroutine_screen_map							= null;
		s_coroutine_screen_menu							= null;
		s_coroutine_screen_quests						= null;
		s_coroutine_screen_reward_crates				= null;
		s_coroutine_screen_shop							= null;
		s_coroutine_select_purchase						= null;
		s_coroutine_select_currency						= null;
		s_coroutine_toast								= null;
		s_coroutine_tutorial							= null;
		s_coroutine_ui_show 							= null;
	}
		
	// AUTOMATION

	public static void start() {
		// A repeated call while automation is running returns here, which leaves exactly one logic
		// loop.
		if(IsActive) {
			return;
		}
		IsActive = true;
		// Purchases use IAPManager's debug bypass while automation runs; stop turns the bypass off
		// again.
		IAPManager.DebugBypassIAP = true;
		// Awake leaves the object inactive; Data's game object is switched on here and switched
		// off again in stop.
		Data.gameObject.SetActive(true);
		add_listeners();
		// The loop stores its handle in s_coroutine_logic and clears it itself once IsActive turns
		// false.
		start_coroutine(logic_coroutine(), ref s_coroutine_logic);
	}
	
	public static void stop() {
		// logic_coroutine sees the false flag at its next loop check and ends.
		IsActive = false;
		IAPManager.DebugBypassIAP = false;
		Data.gameObject.SetActive(false);
		remove_listeners();
	}

	/// <summary>
	/// Removing first means a repeated call never subscribes a handler twice; unsubscribing a
	/// handler that is not attached does nothing.
	/// </summary>
	private static void add_listeners() {
		remove_listeners();
		ErrorManager.on_error_enqueue_event 					+= on_error_enqueue_listener;
		Currency.on_currency_crate_key_changed_event 			+= on_currency_changed_listener;
		Currency.on_currency_token_changed_event 				+= on_currency_changed_listener;
		PopupBase.on_popup_show_event 							+= on_popup_show_listener;
		ScreenBase.on_screen_show_event 						+= on_screen_show_listener;
		SessionManager.OnApplicationQuitEvent 					+= on_application_quit_listener;
	}
	private static void remove_listeners() {
		ErrorManager.on_error_enqueue_event 					-= on_error_enqueue_listener;
		Currency.on_currency_crate_key_changed_event 			-= on_currency_changed_listener;
		Currency.on_currency_token_changed_event 				-= on_currency_changed_listener;
		PopupBase.on_popup_show_event 							-= on_popup_show_listener;
		ScreenBase.on_screen_show_event 						-= on_screen_show_listener;
		SessionManager.OnApplicationQuitEvent 					-= on_application_quit_listener;
	}

	/// <summary>
	/// Clicks buttons under script. With action set, only a visible button bound to that action is
	/// clicked, and if parent is given it must also lie under a component of that type; a
	/// successful click ends the coroutine. With no action, every visible button except the dismiss
	/// button is clicked in random order. Afterwards, for a UIBase with use_dismiss set, the
	/// dismiss button is clicked if the UI is still idle. This closes the UI after an unfiltered
	/// pass or when no button matched the action.
	/// </summary>
	private static IEnumerator click_button_coroutine(MonoBehaviour script, Action action = null, Type parent = null, bool use_dismiss = true) {
		// A pending DebugTouch means an earlier tap is still being processed, so no new click
		// starts.
		if(script == null || UICamera.DebugTouch != null) {
			s_coroutine_click_button = null;
			yield break;
		}

		UIButton button_dismiss = null;

		UIBase ui_base = script as UIBase;
		// First waits for a popup or screen that has just been shown to finish opening.
		yield return start_coroutine(ui_show_coroutine(ui_base), ref s_coroutine_ui_show);

		UIButton[] buttons = get_buttons(script);

		// Wait for UIButton script refresh.
		float button_timer = 5f;
		// Polls every 0.1 s for up to 5 s (about 50 tries) while the script still has no buttons.
		// If the script is destroyed during the wait, the coroutine ends.
		while(button_timer > 0f && (buttons == null || buttons.Length == 0)) {
			if(script == null) {
				s_coroutine_click_button = null;
				yield break;
			}

			yield return TimeHelper.WAIT_FOR_DECISECOND;
			button_timer -= 0.1f;
			buttons = get_buttons(script);
		}

		// An empty array left after the 5 s wait gets past this check. The loop below then does
		// nothing, and only the dismiss step can act.
		if(buttons == null) {
			s_coroutine_click_button = null;
			yield break;
		}

		// The random order varies which button an unfiltered pass hits first.
		buttons.shuffle();

		for(int i = 0; i < buttons.Length; i++) {
			if(script == null) {
				s_coroutine_click_button = null;
				yield break;
			}

			UIButton button = buttons[i];
			// Null buttons and buttons that are not on screen are skipped.
			if(button == null || !button.IsOnScreen) {
				continue;
			}

			// The UI's dismiss button is set aside for the final step instead of being clicked
			// during the scan.
			if(ui_base != null) {
				if(button.has_action(ui_base.on_dismiss_click)) {
					button_dismiss = button;
					continue;
				}
			}

			if(action != null) {
				if(!button.has_action(action)) {
					continue;
				}

				if(parent != null && button.GetComponentInParent(parent) == null) {
					continue;
				}

				// A matching button that is not available yet gets half a second. If it is
				// available then, it is clicked and the coroutine ends.
				if(!button.IsAvailable) {
					yield return TimeHelper.WAIT_FOR_HALF_SECOND; // Allow UI to update.
				}
				if(button.IsAvailable) {
					yield return start_coroutine(click_button_coroutine(button), ref s_coroutine_click_button);
					s_coroutine_click_button = null;
					yield break;
				}
			}

			// Reached when there is no action filter, or when a matching button is still
			// unavailable after the wait. The click goes ahead and the scan moves on to the next
			// button.
			yield return start_coroutine(click_button_coroutine(button), ref s_coroutine_click_button);
		}

		// Scripts that are not a UIBase, such as widgets and toasts, have no dismiss step.
		// use_dismiss false lets a caller follow up with a second click on the same UI.
		if(ui_base == null || !use_dismiss) {
			s_coroutine_click_button = null;
			yield break;
		}

		yield return TimeHelper.WAIT_FOR_HALF_SECOND; // Give leftover action(s) a chance to complete.

		// Only an idle UI is dismissed, so one that is already transitioning after a click is left
		// alone. button_dismiss may be null, and then the inner call exits at once.
		if(ui_base != null && ui_base.IsIdle) {
			yield return start_coroutine(click_button_coroutine(button_dismiss), ref s_coroutine_click_button);
		}

		s_coroutine_click_button = null;
	}
		
	/// <summary>
	/// Projects the button's collider centre to a screen point and feeds it to UICamera.DebugTouch
	/// as one or more Began/Ended taps.
	/// </summary>
	private static IEnumerator click_button_coroutine(UIButton button) {
		// A null or inactive button, or a tap still pending, ends the coroutine without tapping.
		if(button == null || UICamera.DebugTouch != null || !button.gameObject.activeInHierarchy) {
			s_coroutine_click_button = null;
			yield break;
		}
	
		// The 2D collider is preferred; the 3D collider is looked up only when there is no 2D one.
		BoxCollider2D colldier_2D = button.gameObject.GetComponent<BoxCollider2D>();
		BoxCollider colldier_3D = null;
		if(colldier_2D == null) {
			colldier_3D = button.gameObject.GetComponent<BoxCollider>();
		}
		
		if(colldier_2D == null && colldier_3D == null) {
			s_coroutine_click_button = null;
			yield break;
		}

		// The camera follows the button's layer: map layers use UIManager's 3D camera, the UI
		// layer uses the 2D camera, and any other layer uses the main camera.
		Camera camera = Main.Camera;
		int layer = button.get_layer();
		if(LayerDefinitions.is_map(layer)) {
			camera = UIManager.Camera3D;
		} else if(layer == LayerDefinitions.UI) {
			camera = UIManager.Camera2D;
		}

		// Prevent miss click in case UI is refreshing.
		Vector3 screen_position_a = Vector3.zero;
		Vector3 screen_position_b = Vector3.zero;
		// Samples the centre before and after a fixed update, up to 5 times, and stops as soon as
		// two samples agree. A button still moving during a refresh is therefore tapped where it
		// comes to rest. After 5 unsettled tries, the last sample is used.
		for(int i = 0; i < 5; i++) {
			if(colldier_2D == null && colldier_3D == null) {
				s_coroutine_click_button = null;
				yield break;
			}
			screen_position_a = camera.WorldToScreenPoint(colldier_2D != null ? colldier_2D.bounds.center : colldier_3D.bounds.center);
			yield return GameHelper.WAIT_FOR_FIXED_UPDATE;

			// Unity's null check becomes true once a collider is destroyed, so a button removed
			// during the wait ends the coroutine without tapping.
			if(colldier_2D == null && colldier_3D == null) {
				s_coroutine_click_button = null;
				yield break;
			}
			screen_position_b = camera.WorldToScreenPoint(colldier_2D != null ? colldier_2D.bounds.center : colldier_3D.bounds.center);
			if(screen_position_a.approximately(screen_position_b)) {
				break;
			}
		}

		// The point is clamped to the screen so a centre partly off screen still gives a valid
		// touch; for example, x = -12 becomes 0.
		Vector2 touch_position = new Vector2(Mathf.Clamp(screen_position_b.x, 0, Screen.width), Mathf.Clamp(screen_position_b.y, 0, Screen.height));
		// With s_click_count at 3, this sends up to three taps 0.1 s apart. It stops early once
		// PopupManager reports an active popup.
		for(int i = 0; i < s_click_count; i++) {
			UICamera.DebugTouch = new DebugTouch() {
				phase 		= TouchPhase.Began,
				position 	= touch_position
			};

			// The Began phase is held for s_yield_click, then switched to Ended on the same
			// DebugTouch object.
			yield return s_yield_click;
			UICamera.DebugTouch.phase = TouchPhase.Ended;
			if(i == s_click_count - 1 || PopupManager.is_any_active(false)) {
				break;
			}

			yield return TimeHelper.WAIT_FOR_DECISECOND;
		}
		// A multi-tap count applies to one click only.
		s_click_count = 1;

		s_coroutine_click_button = null;
	}
		
	/// <summary>
	/// Makes one decision per pass. The first UI layer found in priority order gets its handler,
	/// and continue ends the pass, so the map-level steps run only when no tutorial, popup or other
	/// screen is in front.
	/// </summary>
	private static IEnumerator logic_coroutine() {
		while(IsActive) {
			yield return null;

			// Per-pass defaults for tap hold time and tap count.
			s_yield_click = TimeHelper.WAIT_FOR_DECISECOND;
			s_click_count = 1;
			
			// DEBUG

			if(UIManager.IsDebugMenuOpen || UICamera.DebugTouch != null) {
				// Nothing is tapped while the debug menu is open or an earlier tap is still
				// pending.
				continue;
			}

			// TUTORIAL

			TutorialBase tutorial = TutorialManager.get_active();
			if(tutorial != null) {
				// The tutorial gets a generic click pass first, then tutorial_coroutine, which
				// either dismisses it or clicks again.
				yield return start_coroutine(click_button_coroutine(tutorial), ref s_coroutine_click_button);
				yield return start_coroutine(tutorial_coroutine(tutorial), ref s_coroutine_tutorial);
				continue;
			}

			// POPUP

			PopupBase popup = PopupManager.get_active();
			if(popup != null) {
				yield return start_coroutine(popup_coroutine(popup), ref s_coroutine_popup);
				continue;
			}

			// SCREEN

			ScreenBase screen = ScreenManager.get_active();
			// ScreenMap is the base screen and is handled below, so only screens shown on top of
			// it go to screen_coroutine.
			if(screen != null && !(screen is ScreenMap)) {
				yield return start_coroutine(screen_coroutine(screen), ref s_coroutine_screen);
				continue;
			}

			// SCREEN > MAP

			ScreenMap screen_map = ScreenManager.get<ScreenMap>();
			if(screen_map == null) {
				continue;
			}

			// Waits while go_to_habitat_coroutine is still running down s_wait_for_map_timer
			// during a scroll, or while the map needs a refresh.
			if(s_wait_for_map_timer > 0f || screen_map.IsScrollableDirty) {
				yield return TimeHelper.WAIT_FOR_SECOND;
				continue;
			}

			// The order matters. A product pick made here blocks the currency draw that follows
			// it, and hud_coroutine then acts on whichever picks are current.
			yield return start_coroutine(select_purchase_coroutine(), ref s_coroutine_select_purchase);
			yield return start_coroutine(select_currency_coroutine(), ref s_coroutine_select_currency);
			yield return start_coroutine(toast_coroutine(), ref s_coroutine_toast);

			// HUD

			yield return start_coroutine(hud_coroutine(), ref s_coroutine_hud);

			// SCREEN > MAP > UPDATE

			yield return start_coroutine(screen_map_coroutine(screen_map), ref s_coroutine_screen_map);
		}

		s_coroutine_logic = null;
	}

	/// <summary>
	/// Waits for a UI that was just shown. Each pass waits s_yield_ui_show, then stops if the UI is
	/// gone, no longer idle, or behind another tutorial or popup. Otherwise it repeats only while a
	/// show is pending and the UI's input is still disabled. s_yield_ui_show is cleared on exit, so
	/// the next call waits only if another show event arrives.
	/// </summary>
	private static IEnumerator ui_show_coroutine(UIBase ui_base) {
		// A null target also clears the pending show, so a later call does not wait on it.
		if(ui_base == null) {
			s_yield_ui_show = null;
			yield break;
		}

		do {
			if(s_yield_ui_show != null) {
				yield return s_yield_ui_show;
			}

			if(ui_base == null || !ui_base.IsIdle) {
				break;
			}

			TutorialBase tutorial = TutorialManager.get_active();
			if(tutorial != null && ui_base != tutorial) {
				break;
			}

			PopupBase popup = PopupManager.get_active();
			if(popup != null && ui_base != popup) {
				break;
			}
		} while(s_yield_ui_show != null && ui_base.IsInputDisabled);

		s_yield_ui_show = null;
	}

	/// <summary>
	/// Quitting the application calls stop, which turns the IAP bypass off and unsubscribes the
	/// listeners.
	/// </summary>
	private static void on_application_quit_listener() {
		stop();
	}

	private static void on_error_enqueue_listener(ErrorManager.Error error) {
		// Ignore logs & warnings.
		if(error.LogType == LogType.Log || error.LogType == LogType.Warning) {
			return;
		}
		// Any other log type, such as an error, assert or exception, stops automation.
		stop();
	}

	protected override void Awake() {
		base.Awake();
		// The object starts inactive.
		gameObject.SetActive(false);
	}
		
	// CURRENCY

	private static CurrencySelection 	s_currency_selection = null;
	private static double 				s_currency_time = 0;

	/// <summary>
	/// True only when a currency pick exists and its type equals currency_type.
	/// </summary>
	private static bool is_selected(CurrencyType currency_type) {
		if(s_currency_selection == null) {
			return false;
		}
		return s_currency_selection.CurrencyType == currency_type;
	}
	
	/// <summary>
	/// Draws a currency to spend, but not while a product pick is pending, and not within 60 s of
	/// the last spend of a picked currency. For example, a spend at CurrentTime 100 clears the
	/// pick, and a new one can be drawn from 160 on. A pick that is still pending when the cooldown
	/// has passed is replaced by the new draw.
	/// </summary>
	private static IEnumerator select_currency_coroutine() {
		if(s_product_selection != null) {
			s_coroutine_select_currency = null;
			yield break;
		}

		if(Main.CurrentTime - s_currency_time < COOLDOWN_CURRENCY) {
			s_coroutine_select_currency = null;
			yield break;
		}
	
		s_currency_selection = CURRENCY_WEIGHTS.get_random_weighted_entry();
		s_coroutine_select_currency = null;
	}

	/// <summary>
	/// Clears the currency pick once that currency goes down, and stamps s_currency_time to start
	/// the 60 s cooldown.
	/// </summary>
	private static void on_currency_changed_listener(Currency currency, double delta, CurrencySource source) {
		// Only concerned with subtraction.
		if(delta > 0) {
			return;
		}

		// Only concerned with selected type.
		if(s_currency_selection == null || currency.CurrencyType != s_currency_selection.CurrencyType) {
			return;
		}
		
		// A change with delta 0 also reaches this point, because only positive deltas are filtered
		// out.
		s_currency_time = Main.CurrentTime;
		s_currency_selection = null;
	}
	
	/// <summary>
	/// Opens the shop for a standard or premium product pick. Otherwise it opens the menu when a
	/// gacha or reward crate product is picked or any MENU_ALERTS alert is on. With none of these,
	/// it does nothing.
	/// </summary>
	private static IEnumerator hud_coroutine() {
		if(UICamera.DebugTouch != null) {
			s_coroutine_hud = null;
			yield break;
		}

		if(is_selected<ProductStandard>() || is_selected<ProductCurrencyPremium>()) {
			yield return start_coroutine(click_button_coroutine(HUD.Bottom, HUD.Bottom.on_shop_click), ref s_coroutine_click_button);
			s_coroutine_hud = null;
			yield break;
		}

		bool is_menu_relevant = is_selected<ProductGacha>() || is_selected<ProductRewardCrate>();
		// The scan stops as soon as one active alert is found, or at once when a product pick
		// already makes the menu relevant.
		for(int a = 0; a < MENU_ALERTS.Length && !is_menu_relevant; a++) {
			if(AlertManager.is_active(MENU_ALERTS[a])) {
				is_menu_relevant = true;
			}
		}
		if(is_menu_relevant) {
			yield return start_coroutine(click_button_coroutine(HUD.Bottom, HUD.Bottom.on_menu_click), ref s_coroutine_click_button);
		}

		s_coroutine_hud = null;
	}

	/// <summary>
	/// Clicks at most one toast per pass, checking the left, right and top slots in that order. The
	/// left toast must be idle and not a lucky event timer. The right toast only needs to be out of
	/// transition. The top toast must be idle and also needs a festival crate pick or an unclaimed
	/// tournament reward.
	/// </summary>
	private static IEnumerator toast_coroutine() {
		if(UICamera.DebugTouch != null) {
			s_coroutine_toast = null;
			yield break;
		}

		ToastBase toast = HUD.Toaster.get_toast_active(Toaster.Side.Left);
		if(toast != null && toast.IsIdle && !(toast is ToastLuckyEventTimer)) {
			yield return start_coroutine(click_button_coroutine(toast, toast.on_click), ref s_coroutine_click_button);
			s_coroutine_toast = null;
			yield break;
		}

		toast = HUD.Toaster.get_toast_active(Toaster.Side.Right);
		if(toast != null && !toast.IsTransitioning) {
			yield return start_coroutine(click_button_coroutine(toast, toast.on_click), ref s_coroutine_click_button);
			s_coroutine_toast = null;
			yield break;
		}

		toast = HUD.Toaster.get_toast_active(Toaster.Side.Top);
		if(toast != null && toast.IsIdle) {
			if(is_selected<ProductFestivalCrate>() || TournamentManager.get_unclaimed_reward() != null) {
				yield return start_coroutine(click_button_coroutine(toast, toast.on_click), ref s_coroutine_click_button);
				s_coroutine_toast = null;
				yield break;
			}
		}

		s_coroutine_toast = null;
	}
		
	// POPUP
	
	private static IEnumerator popup_coroutine(PopupBase popup) {
		if(popup == null || UICamera.DebugTouch != null) {
			s_coroutine_popup = null;
			yield break;
		}

		// Dispatches by popup type. Each known type gets the button that moves it forward
		// (confirm, collect, claim, purchase or decline) and returns. Any other type is dismissed
		// at the end.
		if(popup is PopupConfirmation) {
			PopupConfirmation popup_confirmation = popup as PopupConfirmation;
			yield return start_coroutine(click_button_coroutine(popup_confirmation, popup_confirmation.on_confirm_click), ref s_coroutine_click_button);
			s_coroutine_popup = null;
			yield break;
		}

		if(popup is PopupConfirmationPremium) {
			PopupConfirmationPremium popup_confirmation = popup as PopupConfirmationPremium;
			yield return start_coroutine(click_button_coroutine(popup_confirmation, popup_confirmation.on_confirm_click), ref s_coroutine_click_button);
			s_coroutine_popup = null;
			yield break;
		}

		if(popup is PopupCrateKey) {
			PopupCrateKey popup_crate_key = popup as PopupCrateKey;
			// Crate key popups are declined.
			yield return start_coroutine(click_button_coroutine(popup_crate_key, popup_crate_key.on_decline_click), ref s_coroutine_click_button);
			s_coroutine_popup = null;
			yield break;
		}

		if(popup is PopupDailyGift) {
			PopupDailyGift popup_daily_gift = popup as PopupDailyGift;
			yield return start_coroutine(click_button_coroutine(popup_daily_gift, popup_daily_gift.on_collect_click), ref s_coroutine_click_button);
			s_coroutine_popup = null;
			yield break;
		}

		if(popup is PopupFastTravel) {
			yield return start_coroutine(popup_fast_travel_coroutine(popup as PopupFastTravel), ref s_coroutine_popup_fast_travel);
			s_coroutine_popup = null;
			yield break;
		}

		if(popup is PopupFestivalCrates) {
			yield return start_coroutine(popup_festival_crates_coroutine(popup as PopupFestivalCrates), ref s_coroutine_popup_festival_crates);
			s_coroutine_popup = null;
			yield break;
		}

		if(popup is PopupLuckyEvent) {
			PopupLuckyEvent popup_lucky_event = popup as PopupLuckyEvent;
			yield return start_coroutine(click_button_coroutine(popup_lucky_event, popup_lucky_event.on_claim_click), ref s_coroutine_click_button);
			s_coroutine_popup = null;
			yield break;
		}

		if(popup is PopupNotEnoughCurrencyPremium) {
			PopupNotEnoughCurrencyPremium popup_not_enough = popup as PopupNotEnoughCurrencyPremium;
			yield return start_coroutine(click_button_coroutine(popup_not_enough, popup_not_enough.on_get_currency_premium_click), ref s_coroutine_click_button);
			s_coroutine_popup = null;
			yield break;
		}

		if(popup is PopupNotEnoughCurrencySoft) {
			PopupNotEnoughCurrencySoft popup_not_enough = popup as PopupNotEnoughCurrencySoft;
			// Lacking soft currency only closes the popup. Lacking premium currency goes on to buy
			// more, and on_popup_show_listener has already switched the product pick to a premium
			// IAP.
			yield return start_coroutine(click_button_coroutine(popup_not_enough, popup_not_enough.on_dismiss_click), ref s_coroutine_click_button);
			s_coroutine_popup = null;
			yield break;
		}

		if(popup is PopupNotificationsEnabled) {
			PopupNotificationsEnabled popup_notification = popup as PopupNotificationsEnabled;
			yield return start_coroutine(click_button_coroutine(popup_notification, popup_notification.on_collect_click), ref s_coroutine_click_button);
			s_coroutine_popup = null;
			yield break;
		}

		if(popup is PopupNotificationsReminder) {
			PopupNotificationsReminder popup_notification = popup as PopupNotificationsReminder;
			yield return start_coroutine(click_button_coroutine(popup_notification, popup_notification.on_confirm_click), ref s_coroutine_click_button);
			s_coroutine_popup = null;
			yield break;
		}
			
		if(popup is PopupWelcomeBack) {
			PopupWelcomeBack popup_offline = popup as PopupWelcomeBack;
			yield return start_coroutine(click_button_coroutine(popup_offline, popup_offline.on_collect_click), ref s_coroutine_click_button);
			s_coroutine_popup = null;
			yield break;
		}

		// Neither this branch nor the reward vault branch ends with yield break. These popups go
		// on to the later type checks and finish with the dismiss click at the bottom.
		if(popup is PopupProductPack) {
			WidgetProductPack widget = popup.GetComponentInChildren<WidgetProductPack>(true);
			// The parent filter limits the click to the purchase button inside the pack widget.
			yield return start_coroutine(click_button_coroutine(popup, widget.on_purchase_click, typeof(WidgetProductPack)), ref s_coroutine_click_button);
		}
		
		if(popup is PopupProfitBoost) {
			PopupProfitBoost popup_profit = popup as PopupProfitBoost;
			yield return start_coroutine(click_button_coroutine(popup_profit, popup_profit.on_purchase_click), ref s_coroutine_click_button);
			s_coroutine_popup = null;
			yield break;
		}

		if(popup is PopupReward) {
			PopupReward popup_reward = popup as PopupReward;
			yield return start_coroutine(click_button_coroutine(popup_reward, popup_reward.on_claim_click), ref s_coroutine_click_button);
			s_coroutine_popup = null;
			yield break;
		}

		if(popup is PopupRewardVault) {
			PopupRewardVault popup_reward_vault = popup as PopupRewardVault;
			yield return start_coroutine(click_button_coroutine(popup_reward_vault, popup_reward_vault.on_collect_click), ref s_coroutine_click_button);
		}

		if(popup is PopupVideoVIP) {
			PopupVideoVIP popup_vip = popup as PopupVideoVIP;
			// Watches the video first, then claims, each click in its own pass over the popup's
			// buttons.
			yield return start_coroutine(click_button_coroutine(popup_vip, popup_vip.on_watch_video_click), ref s_coroutine_click_button);
			yield return start_coroutine(click_button_coroutine(popup_vip, popup_vip.on_claim_click), ref s_coroutine_click_button);
			s_coroutine_popup = null;
			yield break;
		}

		// Fallback for any popup type not matched above.
		yield return start_coroutine(click_button_coroutine(popup, popup.on_dismiss_click), ref s_coroutine_click_button);
		s_coroutine_popup = null;
	}
	
	/// <summary>
	/// Uses the travel target left by go_to_lineage_coroutine or go_to_habitat_coroutine. A lineage
	/// target is tried first, then a habitat target, and each is reset to Invalid before its click
	/// so it is used once. If no widget matches, the popup is dismissed.
	/// </summary>
	private static IEnumerator popup_fast_travel_coroutine(PopupFastTravel popup) {
		if(popup == null || UICamera.DebugTouch != null) {
			s_coroutine_popup_fast_travel = null;
			yield break;
		}

		if(s_lineage_type_selection != LineageType.Invalid) {
			foreach(WidgetFastTravelLineage widget in popup.GetComponentsInChildren<WidgetFastTravelLineage>(true)) {
				if(widget.LineageType == s_lineage_type_selection) {
					s_lineage_type_selection = LineageType.Invalid;
					yield return start_coroutine(click_button_coroutine(widget, widget.on_click, typeof(WidgetFastTravelHabitat)), ref s_coroutine_click_button);
					s_coroutine_popup_fast_travel = null;
					yield break;
				}
			}
		}

		if(s_habitat_type_selection != HabitatType.Invalid) {
			foreach(WidgetFastTravelHabitat widget in popup.GetComponentsInChildren<WidgetFastTravelHabitat>(true)) {
				if(widget.HabitatType == s_habitat_type_selection) {
					s_habitat_type_selection = HabitatType.Invalid;
					yield return start_coroutine(click_button_coroutine(widget, widget.on_click, typeof(WidgetFastTravelHabitat)), ref s_coroutine_click_button);
					s_coroutine_popup_fast_travel = null;
					yield break;
				}
			}
		}

		yield return start_coroutine(click_button_coroutine(popup, popup.on_dismiss_click), ref s_coroutine_click_button);
		s_coroutine_popup_fast_travel = null;
	}

	/// <summary>
	/// With a premium pick, buys through the pack widget. With a festival crate pick, buys the
	/// crate whose tier equals the picked ProductType, which select_variant rolls in 10..29.
	/// Otherwise the popup is dismissed.
	/// </summary>
	private static IEnumerator popup_festival_crates_coroutine(PopupFestivalCrates popup) {
		if(popup == null || UICamera.DebugTouch != null) {
			s_coroutine_popup_festival_crates = null;
			yield break;
		}

		if(is_selected<ProductCurrencyPremium>()) {
			WidgetProductPack widget = popup.GetComponentInChildren<WidgetProductPack>(true);
			yield return start_coroutine(click_button_coroutine(popup, widget.on_purchase_click, typeof(WidgetProductIAP)), ref s_coroutine_click_button);
			s_coroutine_popup_festival_crates = null;
			yield break;
		}
		
		if(is_selected<ProductFestivalCrate>()) {
			foreach(WidgetProductFestivalCrate widget in popup.GetComponentsInChildren<WidgetProductFestivalCrate>(true)) {
				ProductFestivalCrate product = widget.Product;
				if(product != null && (int)product.TierType == s_product_selection.ProductType) {
					yield return start_coroutine(click_button_coroutine(widget, widget.on_purchase_click, typeof(WidgetProductFestivalCrate)), ref s_coroutine_click_button);
					s_coroutine_popup_festival_crates = null;
					yield break;
				}
			}
		}

		yield return start_coroutine(click_button_coroutine(popup, popup.on_dismiss_click), ref s_coroutine_click_button);
		s_coroutine_popup_festival_crates = null;
	}

	/// <summary>
	/// Every popup show makes the next ui_show_coroutine wait for it.
	/// </summary>
	private static void on_popup_show_listener(PopupBase popup) {
		s_yield_ui_show = TimeHelper.WAIT_FOR_DECISECOND;

		// Special: Crate Key Popup (Fail) ...
		if(popup is PopupNotEnoughCrateKey && is_selected<ProductRewardCrate>()) {
			// A reward crate pick that ran out of keys is dropped, so select_purchase_coroutine
			// can draw again once its checks pass.
			s_product_selection = null;
		}

		// Get $ for IAP ...
		if(popup is PopupNotEnoughCurrencyPremium) {
			// Replaces any product pick with a random premium IAP, which the premium popup and
			// shop handlers then buy.
			select_iap();
		}
	}
		
	// PURCHASE

	private static ProductSelection s_iap_selection 					= null;
	private static ProductSelection s_product_selection 				= null;
	/// <summary>
	/// Time of the last purchase seen by on_product_purchased_listener; it starts at 0.
	/// </summary>
	private static double s_purchase_time 								= 0;

	/// <summary>
	/// True when either pick's Type is T or derives from T, so asking about a base product class
	/// also matches its subclasses. For example, a pick of typeof(ProductGacha) answers true for
	/// is_selected&lt;ProductGacha&gt;() and for any base class of ProductGacha.
	/// </summary>
	private static bool is_selected<T>() where T : ProductBase {
		if(s_iap_selection == null && s_product_selection == null) {
			return false;
		}

		Type type = typeof(T);
		if(s_iap_selection != null) {
			if(s_iap_selection.Type == type || s_iap_selection.Type.IsSubclassOf(type)) {
				return true;
			}
		}

		if(s_product_selection != null) {
			if(s_product_selection.Type == type || s_product_selection.Type.IsSubclassOf(type)) {
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Makes the first PRODUCT_WEIGHTS entry whose type is T or a subclass of T the pick. With no
	/// match, the current pick stays, and select_variant then re-rolls the variant of whatever pick
	/// is current.
	/// </summary>
	private static void select<T>() where T : ProductBase {
		Type type = typeof(T);
		for(int i = 0; i < PRODUCT_WEIGHTS.Length; i++) {
			ProductSelection selection = PRODUCT_WEIGHTS[i];
			if(selection.Type == type || selection.Type.IsSubclassOf(type)) {
				s_product_selection = selection;
				break;
			}
		}

		select_variant();
	}
	
	/// <summary>
	/// Builds a new selection instead of reusing a PRODUCT_WEIGHTS entry, so the shared entries'
	/// ProductType values are left untouched.
	/// </summary>
	private static void select_iap() {
		s_product_selection = new ProductSelection(typeof(ProductCurrencyPremium));
		s_product_selection.ProductType = select_random_iap_currency_premium();
	}

	private static int select_random_iap_currency_premium() {
		ProductTypeIAP[] currency_premiums = new ProductTypeIAP[] {
			ProductTypeIAP.CurrencyPremium50_USD01,
			ProductTypeIAP.CurrencyPremium300_USD05,
			ProductTypeIAP.CurrencyPremium720_USD10,
			ProductTypeIAP.CurrencyPremium1500_USD20,
			ProductTypeIAP.CurrencyPremium4000_USD50,
			ProductTypeIAP.CurrencyPremium10000_USD100,
		};
		// Uniform over the six listed products; the int overload of Random.Range excludes the
		// upper bound, so the index is 0..5.
		return (int)currency_premiums[UnityEngine.Random.Range(0, currency_premiums.Length)];
	}

	/// <summary>
	/// Rolls ProductType for the current pick by its exact Type; subclasses are not matched here.
	/// The int overload of Random.Range excludes the maximum, so ProductGacha gets 20..29, festival
	/// and reward crates get 10..29, ProductAnimal gets one of two values, and ProductCurrencySoft
	/// always gets its single value.
	/// </summary>
	private static void select_variant() {
		if(s_product_selection == null) {
			return;
		}

		// GACHA

		if(s_product_selection.Type == typeof(ProductGacha)) {
			s_product_selection.ProductType = UnityEngine.Random.Range(20, 30);
		}

		// FESTIVAL

		if(s_product_selection.Type == typeof(ProductFestivalCrate)) {
			s_product_selection.ProductType = UnityEngine.Random.Range(10, 30);
		}

		// PREMIUM

		if(s_product_selection.Type == typeof(ProductCurrencyPremium)) {
			s_product_selection.ProductType = select_random_iap_currency_premium();
		}

		// REWARD

		if(s_product_selection.Type == typeof(ProductRewardCrate)) {
			s_product_selection.ProductType = UnityEngine.Random.Range(10, 30);
		}

		// RECYCLED ANIMAL GACHA

		if(s_product_selection.Type == typeof(ProductAnimal)) {
			s_product_selection.ProductType = UnityEngine.Random.Range(15030000, 15030002);
		}

		// SUPPLIES

		if(s_product_selection.Type == typeof(ProductCurrencySoft)) {
			s_product_selection.ProductType = UnityEngine.Random.Range(26000000, 26000001);
		}
	}
	
	/// <summary>
	/// Draws a product to buy only when three conditions hold: no pick is pending, ProductManager
	/// has recorded a purchase (LastPurchaseTime is non-zero), and 60 s have passed since
	/// s_purchase_time. For example, with s_purchase_time at 500, a draw is possible from
	/// CurrentTime 560.
	/// </summary>
	private static IEnumerator select_purchase_coroutine() {
		if(s_product_selection != null || ProductManager.LastPurchaseTime == 0) {
			s_coroutine_select_purchase = null;
			yield break;
		}

		if(Main.CurrentTime - s_purchase_time < COOLDOWN_PRODUCT) {
			s_coroutine_select_purchase = null;
			yield break;
		}
	
		s_product_selection = PRODUCT_WEIGHTS.get_random_weighted_entry();
		// The drawn entry's ProductType is rolled again on every draw.
		select_variant();
		s_coroutine_select_purchase = null;
	}
			
	/// <summary>
	/// Stamps the purchase time for the cooldown. It then clears the IAP pick, or else the product
	/// pick, when its type matches the bought product. The test here has the pick's type equal to,
	/// or derived from, the purchased product's type, which is the reverse direction of
	/// is_selected&lt;T&gt;.
	/// </summary>
	private static void on_product_purchased_listener(ProductBase product, ValidationBehavior source) {
		s_purchase_time = Main.CurrentTime;

		// Only concerned with selected types.
		if(s_iap_selection == null && s_product_selection == null) {
			return;
		}

		Type type = product.GetType();
		if(s_iap_selection != null) {
			if(s_iap_selection.Type == type || s_iap_selection.Type.IsSubclassOf(type)) {
				s_iap_selection = null;
				return;
			}
		}

		if(s_product_selection != null) {
			if(s_product_selection.Type == type || s_product_selection.Type.IsSubclassOf(type)) {
				s_product_selection = null;
			}
		}
	}

	// SCREEN
	
	// HABITAT
	private static HabitatType 	s_habitat_type_selection 	= HabitatType.Invalid;

	/// <summary>
	/// Brings a habitat into view. With use_fast_travel set and the fast travel popup available, it
	/// stores habitat_type for popup_fast_travel_coroutine and taps the HUD fast travel button.
	/// Otherwise it scrolls the map and waits until one of three things happens: the scroll
	/// callback zeroes s_wait_for_map_timer, the 10 s budget runs out in 0.1 s steps, or the screen
	/// stops being idle.
	/// </summary>
	private static IEnumerator go_to_habitat_coroutine(ScreenMap screen, HabitatType habitat_type, bool use_fast_travel) {
		if(habitat_type == HabitatType.Invalid || screen == null || screen.IsScrollableDirty || UICamera.DebugTouch != null) {
			s_coroutine_go_to_habitat = null;
			yield break;
		}

		if(use_fast_travel && PopupFastTravel.IsAvailable) {
			s_habitat_type_selection = habitat_type;
			yield return start_coroutine(click_button_coroutine(HUD.Bottom, HUD.Bottom.on_fast_travel_click), ref s_coroutine_click_button);
			s_coroutine_go_to_habitat = null;
			yield break;
		}

		s_wait_for_map_timer = 10f;
		screen.scroll_to_habitat(habitat_type, () => {
			s_wait_for_map_timer = 0f;
		});

		// One UI refresh passes before the timer loop starts checking the screen.
		yield return UIManager.WAIT_FOR_UI_REFRESH;
		while(s_wait_for_map_timer > 0f) {
			yield return TimeHelper.WAIT_FOR_DECISECOND;
			s_wait_for_map_timer -= 0.1f;

			// Abort if something bumps screen.
			if(!screen.IsIdle) {
				s_wait_for_map_timer = 0f;
			}
		}

		s_coroutine_go_to_habitat = null;
	}

	// LINEAGE
	
	private static LineageType 	s_lineage_type_selection 	= LineageType.Invalid;

	/// <summary>
	/// Does what the fast travel branch of go_to_habitat_coroutine does, but for a lineage. When
	/// fast travel is unavailable, it does nothing.
	/// </summary>
	private static IEnumerator go_to_lineage_coroutine(ScreenMap screen, LineageType lineage_type) {
		if(lineage_type == LineageType.Invalid || screen == null || UICamera.DebugTouch != null) {
			yield break;
		}

		if(PopupFastTravel.IsAvailable) {
			s_lineage_type_selection = lineage_type;
			yield return start_coroutine(click_button_coroutine(HUD.Bottom, HUD.Bottom.on_fast_travel_click), ref s_coroutine_click_button);
			yield break;
		}
	}

	/// <summary>
	/// Dispatches screens shown on top of the map. Achievements, tournament rewards and the fortune
	/// wheel are clicked here. Festival, menu, quest, reward crate and shop screens get their own
	/// coroutines. The animal gacha screen is left untouched, and any other screen is dismissed.
	/// </summary>
	private static IEnumerator screen_coroutine(ScreenBase screen) {
		if(screen == null || screen is ScreenMap || UICamera.DebugTouch != null) {
			yield break;
		}

		if(screen is ScreenAchievements) {
			WidgetScrollableAchievement widget = screen.GetComponentInChildren<WidgetScrollableAchievement>(true);
			yield return start_coroutine(click_button_coroutine(screen, widget.on_click, typeof(WidgetScrollableAchievement)), ref s_coroutine_click_button);
			yield break;
		}

		if(screen is ScreenAnimalGacha) {
			yield break;
		}

		if(screen is ScreenFestivalLauncher) {
			yield return start_coroutine(screen_festival_launcher_coroutine(screen as ScreenFestivalLauncher), ref s_coroutine_screen_festival_launcher);
			yield break;
		}

		if(screen is ScreenFestivalObjectives) {
			yield return start_coroutine(screen_festival_objectives_coroutine(screen as ScreenFestivalObjectives), ref s_coroutine_screen_festival_objectives);
			yield break;
		}

		if(screen is ScreenFortuneWheel) {
			ScreenFortuneWheel screen_fortune_wheel = screen as ScreenFortuneWheel;
			// The video button is clicked without the dismiss step, so the spin click can follow
			// on the same screen.
			yield return start_coroutine(click_button_coroutine(screen, screen_fortune_wheel.on_watch_video_click, null, false), ref s_coroutine_click_button);
			yield return start_coroutine(click_button_coroutine(screen, screen_fortune_wheel.on_spin_click), ref s_coroutine_click_button);
			yield break;
		}

		if(screen is ScreenMenu) {
			yield return start_coroutine(screen_menu_coroutine(screen as ScreenMenu), ref s_coroutine_screen_menu);
			yield break;
		}

		if(screen is ScreenQuests) {
			yield return start_coroutine(screen_quest_coroutine(screen as ScreenQuests), ref s_coroutine_screen_quests);
			yield break;
		}

		if(screen is ScreenRewardCrates) {
			yield return start_coroutine(screen_reward_crates_coroutine(screen as ScreenRewardCrates), ref s_coroutine_screen_reward_crates);
			yield break;
		}

		if(screen is ScreenTournamentRewards) {
			WidgetTournamentReward widget = screen.GetComponentInChildren<WidgetTournamentReward>(true);
			yield return start_coroutine(click_button_coroutine(screen, widget.on_claim_click, typeof(WidgetTournamentReward)), ref s_coroutine_click_button);
			yield break;
		}

		if(screen is ScreenShop) {
			yield return start_coroutine(screen_shop_coroutine(screen as ScreenShop), ref s_coroutine_screen_shop);
			yield break;
		}

		yield return start_coroutine(click_button_coroutine(screen, screen.on_dismiss_click), ref s_coroutine_click_button);
	}

	// SCREEN > FESTIVAL

	private static IEnumerator screen_festival_launcher_coroutine(ScreenFestivalLauncher screen) {
		// Goes to the festival currency when a festival crate is picked, otherwise to the
		// objectives.
		if(screen == null || UICamera.DebugTouch != null) {
			s_coroutine_screen_festival_launcher = null;
			yield break;
		}

		if(is_selected<ProductFestivalCrate>()) {
			yield return start_coroutine(click_button_coroutine(screen, screen.on_currency_festival_click), ref s_coroutine_click_button);
			s_coroutine_screen_festival_launcher = null;
			yield break;
		}
		
		yield return start_coroutine(click_button_coroutine(screen, screen.on_festival_objectives_click), ref s_coroutine_click_button);
		s_coroutine_screen_festival_launcher = null;
	}

	private static IEnumerator screen_festival_objectives_coroutine(ScreenFestivalObjectives screen) {
		if(screen == null || UICamera.DebugTouch != null) {
			s_coroutine_screen_festival_objectives = null;
			yield break;
		}

		// With no festival crate pick, the screen first takes the video reward, then a
		// sub-objective claim, then an objective claim. Only the last of these clicks may dismiss
		// the screen.
		if(is_selected<ProductFestivalCrate>()) {
			yield return start_coroutine(click_button_coroutine(screen, screen.on_currency_festival_click), ref s_coroutine_click_button);
			s_coroutine_screen_festival_objectives = null;
			yield break;
		}

		yield return start_coroutine(click_button_coroutine(screen, screen.on_watch_video_click, null, false), ref s_coroutine_click_button);

		WidgetFestivalSubObjective widget_sub = screen.GetComponentInChildren<WidgetFestivalSubObjective>(true);
		yield return start_coroutine(click_button_coroutine(screen, widget_sub.on_claim_click, typeof(WidgetFestivalSubObjective), false), ref s_coroutine_click_button);

		WidgetScrollableFestivalObjective widget = screen.GetComponentInChildren<WidgetScrollableFestivalObjective>(true);
		yield return start_coroutine(click_button_coroutine(screen, widget.on_claim_click, typeof(WidgetScrollableFestivalObjective)), ref s_coroutine_click_button);

		s_coroutine_screen_festival_objectives = null;
	}
		
	// SCREEN > MAP
	
	// WAIT
	private static float s_wait_for_map_timer = 0f;
	
	/// <summary>
	/// Keeps the habitat with the highest profit per second for the active lineage in view. When
	/// another habitat is visible, it travels there, using fast travel when available.
	/// </summary>
	private static IEnumerator screen_map_coroutine(ScreenMap screen) {
		if(screen == null || UICamera.DebugTouch != null) {
			s_coroutine_screen_map = null;
			yield break;
		}
	
		WidgetMapSocketAnimal widget_socket = null; // BLOCKING MAP SOCKET
		if(widget_socket != null && widget_socket.IsOnScreen) {
			s_coroutine_screen_map = null;
			yield break;
		}

		if(widget_socket != null && !widget_socket.IsOnScreen) {
			yield return start_coroutine(go_to_habitat_coroutine(screen, widget_socket.Animal.HabitatType, false), ref s_coroutine_go_to_habitat);
			s_coroutine_screen_map = null;
			yield break;
		}

		HabitatType habitat_type = Statistics.get_max_profit_per_second_habitat_type(LineageManager.ActiveLineageType);
		if(screen.HabitatTypeVisible != habitat_type)
		{
			yield return start_coroutine(go_to_habitat_coroutine(screen, habitat_type, true), ref s_coroutine_go_to_habitat);
			s_coroutine_screen_map = null;
			yield break;
		}

		s_coroutine_screen_map = null;
	}

	// SCREEN > MENU
	
	private static IEnumerator screen_menu_coroutine(ScreenMenu screen) {
		// Picks one menu entry per pass in a fixed priority: the achievements alert, then the
		// animal alert or a gacha pick, then the quest currency picks, then reward crate alerts or
		// picks, then the points alert, then a standard product pick. With none of these, the menu
		// is dismissed.
		if(screen == null || UICamera.DebugTouch != null) {
			s_coroutine_screen_menu = null;
			yield break;
		}
	
		if(AlertManager.is_active(AlertType.Achievements)) {
			yield return start_coroutine(click_button_coroutine(screen, screen.on_achievements_click), ref s_coroutine_click_button);
			s_coroutine_screen_menu = null;
			yield break;
		}

		if(AlertManager.is_active(AlertType.AnimalGacha) || is_selected<ProductGacha>()) {
			yield return start_coroutine(click_button_coroutine(screen, screen.on_animals_click), ref s_coroutine_click_button);
			s_coroutine_screen_menu = null;
			yield break;
		}

		if(is_selected(CurrencyType.TokenQuest) || is_selected(CurrencyType.TokenQuestRefresh)) {
			yield return start_coroutine(click_button_coroutine(screen, screen.on_quests_click), ref s_coroutine_click_button);
			s_coroutine_screen_menu = null;
			yield break;
		}

		if(AlertManager.is_any_active(AlertType.RewardCrate, AlertType.IronSourcePoints) || is_selected(CurrencyType.CrateKey) || is_selected<ProductRewardCrate>()) {
			yield return start_coroutine(click_button_coroutine(screen, screen.on_reward_crates_click), ref s_coroutine_click_button);
			s_coroutine_screen_menu = null;
			yield break;
		}

		if(AlertManager.is_active(AlertType.TapjoyPoints)) {
			yield return start_coroutine(click_button_coroutine(screen, screen.on_tapjoy_click), ref s_coroutine_click_button);
			s_coroutine_screen_menu = null;
			yield break;
		}

		if(is_selected<ProductStandard>()) {
			yield return start_coroutine(click_button_coroutine(screen, screen.on_shop_click), ref s_coroutine_click_button);
			s_coroutine_screen_menu = null;
			yield break;
		}

		yield return start_coroutine(click_button_coroutine(screen, screen.on_dismiss_click), ref s_coroutine_click_button);
		s_coroutine_screen_menu = null;
	}
	
	// SCREEN > QUESTS
	
	private static IEnumerator screen_quest_coroutine(ScreenQuests screen) {
		// Spends a quest token on skipping a quest when the player has tokens. It then drops a
		// quest currency pick, because the quest screen has been reached, and finally collects.
		if(screen == null || UICamera.DebugTouch != null) {
			s_coroutine_screen_quests = null;
			yield break;
		}

		if(CurrencyManager.has_amount(CurrencyType.TokenQuest, 1)) {
			WidgetScrollableQuest widget = screen.GetComponentInChildren<WidgetScrollableQuest>(true);
			// No dismiss step here, so the collect click below can still use the screen.
			yield return start_coroutine(click_button_coroutine(screen, widget.on_skip_click, typeof(WidgetScrollableQuest), false), ref s_coroutine_click_button);
		}

		if(is_selected(CurrencyType.TokenQuest) || is_selected(CurrencyType.TokenQuestRefresh)) {
			s_currency_selection = null;
		}

		yield return start_coroutine(click_button_coroutine(screen, screen.on_collect_click), ref s_coroutine_click_button);
		s_coroutine_screen_quests = null;
	}
	
	// SCREEN > REWARD CRATES
	
	private static IEnumerator screen_reward_crates_coroutine(ScreenRewardCrates screen) {
		// Buys the reward crate widget whose tier equals the picked ProductType, scanning widgets
		// in the order get_sorted_component_list returns them. With no reward crate pick or no
		// match, it clicks the screen's other handler below, whose dismiss step also closes the
		// screen if it is still idle.
		if(screen == null || UICamera.DebugTouch != null) {
			s_coroutine_screen_reward_crates = null;
			yield break;
		}

		if(is_selected<ProductRewardCrate>()) {
			WidgetProductRewardCrate[] widgets = GameHelper.get_sorted_component_list<WidgetProductRewardCrate>(screen, true);
			for(int i = 0; i < widgets.Length; i++) {
				WidgetProductRewardCrate widget = widgets[i];
				ProductRewardCrate product = widget.Product;
				if(product != null && (int)product.TierType == s_product_selection.ProductType) {
					yield return start_coroutine(click_button_coroutine(widget, widget.on_purchase_click, null, false), ref s_coroutine_click_button);
					s_coroutine_screen_reward_crates = null;
					yield break;
				}
			}
		}

		yield return start_coroutine(click_button_coroutine(screen, screen.on_iron_source_click), ref s_coroutine_click_button);
		s_coroutine_screen_reward_crates = null;
	}

	// SCREEN > SHOP
	 
	private static IEnumerator screen_shop_coroutine(ScreenShop screen) {
		// Switches tab by calling the screen's handlers directly instead of tapping, waits a
		// second, then buys the widget that matches the pick. The pick is cleared before the
		// purchase click, so the same pick is not tried twice. With no match, both picks are
		// cleared and the shop is closed.
		if(screen == null || UICamera.DebugTouch != null) {
			s_coroutine_screen_shop = null;
			yield break;
		}

		// LET OTHER FLAGS OVERRIDE.
		
		if(is_selected<ProductCurrencyPremium>()) {
			if(ProductManager.IsPremiumPackAvailable) {
				screen.on_currency_premium_pack_click();
			}
			else {
				screen.on_currency_premium_click();
			}
		}

		if(is_selected<ProductAnimal>()) {
			screen.on_adivsors_click();
		}

		if(is_selected<ProductCurrencySoft>()) {
			screen.on_currency_soft_click();
		}

		if(is_selected<ProductProfitMultiplier>()) {
			screen.on_multiplier_click();
		}
			
		yield return TimeHelper.WAIT_FOR_SECOND; // Allow tab reset animation.

		// A premium pick buys the pack whenever one is offered, whatever IAP product was picked.
		if(is_selected<ProductCurrencyPremium>() && ProductManager.IsPremiumPackAvailable) {
			WidgetProductPack widget = screen.GetComponentInChildren<WidgetProductPack>(true);
			yield return start_coroutine(click_button_coroutine(screen, widget.on_purchase_click, typeof(WidgetProductPack)), ref s_coroutine_click_button);
			s_coroutine_screen_shop = null;
			yield break;
		}

		if(is_selected<ProductCurrencyPremium>()) {
			foreach(WidgetProductIAP widget in screen.GetComponentsInChildren<WidgetProductIAP>(true)) {
				ProductCurrencyPremium product = widget.Product as ProductCurrencyPremium;
				// Compares the widget's ProductTypeIAP with the value from
				// select_random_iap_currency_premium.
				if(product == null || (int)product.ProductTypeIAP != s_product_selection.ProductType) {
					continue;
				}
				s_product_selection = null;
				yield return start_coroutine(click_button_coroutine(widget, widget.on_purchase_click, typeof(WidgetProductIAP)), ref s_coroutine_click_button);
				s_coroutine_screen_shop = null;
				yield break;
			}
		}

		if(is_selected<ProductStandard>()) {
			foreach(WidgetProductStandard widget in screen.GetComponentsInChildren<WidgetProductStandard>(true)) {
				ProductStandard product = widget.Product;
				// A standard pick compares its ProductType with the widget product's ProductType.
				if(product == null || (int)product.ProductType != s_product_selection.ProductType) {
					continue;
				}
				s_product_selection = null;
				yield return start_coroutine(click_button_coroutine(widget, widget.on_purchase_click, typeof(WidgetProductStandard)), ref s_coroutine_click_button);
				s_coroutine_screen_shop = null;
				yield break;
			}
		}

		s_iap_selection = null;
		s_product_selection = null;
		yield return start_coroutine(click_button_coroutine(screen, screen.on_dismiss_click), ref s_coroutine_click_button);

		s_coroutine_screen_shop = null;
	}
	
	/// <summary>
	/// Every screen show makes the next ui_show_coroutine wait for it.
	/// </summary>
	private static void on_screen_show_listener(ScreenBase screen) {
		s_yield_ui_show = TimeHelper.WAIT_FOR_DECISECOND;
	}

	// TUTORIAL

	private static IEnumerator tutorial_coroutine(TutorialBase tutorial) {
		if(tutorial == null || UICamera.DebugTouch != null) {
			s_coroutine_tutorial = null;
			yield break;
		}

		// Skip broken tutorial.
		if(tutorial is TutorialRewardCrates_08) {
			// Dismissed through the tutorial's own API with UISource.GameplayAutomation instead of
			// by tapping.
			tutorial.dismiss(UISource.GameplayAutomation);
			s_coroutine_tutorial = null;
			yield break;
		}

		// Any other tutorial gets one more generic click pass over its buttons.
		yield return start_coroutine(click_button_coroutine(tutorial), ref s_coroutine_click_button);
		s_coroutine_tutorial = null;
	}
}
