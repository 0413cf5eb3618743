/*
 * Acts as the static hub for the game's 2D and 3D UI. setup puts the screen into one of three
 * aspect-ratio buckets, positions the 3D cameras, hands the HUD parts to HUD, sets up the screen,
 * popup, incentive, tutorial and alert managers, and subscribes to events from ads, purchases,
 * input, screens, popups, tutorials and game state. Static state is shared across calls:
 * dim-background requests per layer (stored as instances or as manager types), the UI waiting on
 * an incentive or purchase, and the handles of delayed calls, whose non-null value means the work
 * is still pending. An incentive runs incent_redirect → prep_for_incent_redirect → a delayed
 * offer-wall or video show → an ad-system listener → inform_incent_redirect_requester, while a
 * timeout coroutine shows a spinner. Listeners also drive the loading text, the widget board pause
 * state and the cached localized names.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UIManager : ManagerSingleton<UIManager>
{
	public const int STARTING_RENDER_QUEUE = 3000;
	/// <summary>
	/// Target alpha of the show tweens in play_faded_background_tweens; the dismiss tweens always
	/// go to 0.
	/// </summary>
	public const float FADE_ALPHA = 0.8f;
	public const float TIMER_POLL_RATE = 0.5f;
	/// <summary>
	/// Also serves as the short default delay for queued popups and disables, and as the tolerance
	/// for skipping a fade that is already near its target.
	/// </summary>
	public const float UI_REFRESH_RATE = 0.1f;

	/// <summary>
	/// Cached yield instructions, so coroutines can reuse one object on every wait instead of
	/// allocating a new WaitForSeconds each time.
	/// </summary>
	public static readonly YieldInstruction WAIT_FOR_TIMER = new WaitForSeconds(TIMER_POLL_RATE);
	public static readonly YieldInstruction WAIT_FOR_UI_REFRESH = new WaitForSeconds(UI_REFRESH_RATE);

	/// <summary>
	/// Raised at the end of refresh_camera_position, after both 3D cameras have been moved and
	/// activated.
	/// </summary>
	public static event Action on_ui_camera_reposition_event = null;
	/// <summary>
	/// Raised by prep_for_incent_redirect only when the device is online, with the incent type that
	/// is about to be shown.
	/// </summary>
	public static event Action<IncentType> on_ui_incent_redirect_event = null;

	/// <summary>
	/// Scene references set in the inspector; the static members reach them through
	/// ManagerSingleton&lt;UIManager&gt;.Data, so they need the singleton instance to exist.
	/// </summary>
	[SerializeField] Camera m_camera_2D = null;
	[SerializeField] Camera m_camera_3D = null;
	[SerializeField] Camera m_camera_3D_focus = null;
	[SerializeField] Transform m_hud_root = null;
	[SerializeField] HUDBottom m_hud_bottom = null;
	[SerializeField] HUDTop m_hud_top = null;
	[SerializeField] Toaster m_toaster = null;
	[SerializeField] GameObject m_error_display = null;
	[SerializeField] UIButton m_error_button = null;
	[SerializeField] UILabel m_error_label = null;
	[SerializeField] UILabel m_loading_label = null;
	[SerializeField] UISprite m_loading_spinner = null;
	[SerializeField] UIPanel m_panel_loading = null;
	[SerializeField] UIPanel m_panel_fade_background_2D = null;
	[SerializeField] TweenAlpha m_tween_fade_background_2D_show = null;
	[SerializeField] TweenAlpha m_tween_fade_background_2D_dismiss = null;
	[SerializeField] TweenAlpha m_tween_fade_background_3D_show = null;
	[SerializeField] TweenAlpha m_tween_fade_background_3D_dismiss = null;
	[SerializeField] TweenAlpha m_tween_loading_dismiss = null;
	/// <summary>
	/// Depth of the shared 2D dim panel per layer. get_faded_target_depth picks Loading (100) over
	/// Tutorial (50) over Popup (40). World has no entry because it uses the separate 3D tweens.
	/// </summary>
	static readonly Dictionary<FadedBackgroundType, int> FADED_PANEL_DEPTH = new Dictionary<FadedBackgroundType, int>(new EnumEqualityComparer<FadedBackgroundType>())
	{
		{ FadedBackgroundType.Popup, 40 },
		{ FadedBackgroundType.Tutorial, 50 },
		{ FadedBackgroundType.Loading, 100 }
	};

	/// <summary>
	/// Each prefix is joined with the requester's ClassName to build the ad placement name sent to
	/// AdSystem.
	/// </summary>
	const string PREFIX_IRON_SOURCE = "IronSource_";
	const string PREFIX_TAPJOY = "Tapjoy_";
	const string PREFIX_VIDEO = "Video_";
	const string SAVE_KEY_LANGUAGE = "UIManager::Language03";
	const string SAVE_KEY_NUMBER_FORMAT = "UIManager::NumberFormat";
	/// <summary>
	/// Seconds the spinner coroutine waits for an ad result; also the delay before a stuck purchase
	/// re-enables its UI.
	/// </summary>
	const float WEB_REDIRECT_TIMEOUT = 15f;

	/// <summary>
	/// Instance requesters of each dim layer. Every valid layer is pre-filled, so indexing never
	/// misses for them; None and Invalid have no key, which is why every public entry point rejects
	/// those two before indexing.
	/// </summary>
	static readonly Dictionary<FadedBackgroundType, List<MonoBehaviour>> s_faded_requests = new Dictionary<FadedBackgroundType, List<MonoBehaviour>>(new EnumEqualityComparer<FadedBackgroundType>())
	{
		{ FadedBackgroundType.Popup, new List<MonoBehaviour>() },
		{ FadedBackgroundType.World, new List<MonoBehaviour>() },
		{ FadedBackgroundType.Tutorial, new List<MonoBehaviour>() },
		{ FadedBackgroundType.Loading, new List<MonoBehaviour>() }
	};
	/// <summary>
	/// The same bookkeeping for manager types registered through the generic overloads. UIManager
	/// itself registers here on the Popup layer while the web-redirect spinner is up.
	/// </summary>
	static readonly Dictionary<FadedBackgroundType, List<Type>> s_faded_requests_t = new Dictionary<FadedBackgroundType, List<Type>>(new EnumEqualityComparer<FadedBackgroundType>())
	{
		{ FadedBackgroundType.Popup, new List<Type>() },
		{ FadedBackgroundType.World, new List<Type>() },
		{ FadedBackgroundType.Tutorial, new List<Type>() },
		{ FadedBackgroundType.Loading, new List<Type>() }
	};
	/// <summary>
	/// Delayed-call handles. A non-null value means the work is still pending: IsWebRedirectActive
	/// and IsPurchasePending read two of them, and each completion callback nulls its own handle
	/// first.
	/// </summary>
	static Coroutine s_coroutine_incent_redirect = null;
	static Coroutine s_coroutine_scroll_to_beginning = null;
	static DebugMenu s_debug_menu = null;
	/// <summary>
	/// Set when a video reward is made up after the app resumes from a long video. While it is set,
	/// a zero reward amount in the granted listener is not turned into a failure.
	/// </summary>
	static bool s_has_fallback_video_reward = false;
	static bool s_is_language_loaded = false;
	static NumberFormat s_number_format = NumberFormat.Default;
	static string s_offer_wall_placement = null;
	/// <summary>
	/// Layer that on_wait_to_disable_faded_background will release; it is reset to Invalid after
	/// use.
	/// </summary>
	static FadedBackgroundType s_pending_faded_background_type = FadedBackgroundType.Invalid;
	static IncentType s_pending_incent_type = IncentType.Invalid;
	/// <summary>
	/// Purchases being watched, keyed by OfferID; listen_for_purchase removes any earlier entry
	/// with the same id before adding, so there is at most one per offer.
	/// </summary>
	static List<ProductMetaData> s_pending_product_iap = new List<ProductMetaData>();
	static UIBase s_pending_product_iap_ui = null;
	static int s_resource_load_counter = 0;
	/// <summary>
	/// Quest kept across the asynchronous map callbacks of navigate_to_quest; it is cleared once
	/// the quest has been handled or when the map is missing.
	/// </summary>
	static Quest s_target_quest = null;
	static string s_video_placement = null;
	/// <summary>
	/// Huge sentinel start time: with no video running, realtimeSinceStartup minus it is hugely
	/// negative, so the 14.9 s check in on_main_unpause_listener never passes.
	/// </summary>
	static double s_video_time_start = 1e308;
	static Coroutine s_wait_for_loading_dismiss = null;
	static Coroutine s_wait_to_create_video_reward = null;
	static Coroutine s_wait_to_disable_faded_background = null;
	static Coroutine s_wait_to_dismiss_loading_text = null;
	static Coroutine s_wait_to_invoke_success = null;
	static Coroutine s_wait_to_resolve_automation = null;
	static Coroutine s_wait_to_resolve_iap_timeout = null;
	static Coroutine s_wait_to_unpause_widget_board = null;

	/// <summary>
	/// Local positions given to both 3D cameras for each AspectRatio bucket by
	/// refresh_camera_position.
	/// </summary>
	[SerializeField] Vector3 m_camera_3D_position_3_4 = Vector3.zero;
	[SerializeField] Vector3 m_camera_3D_position_9_16 = Vector3.zero;
	[SerializeField] Vector3 m_camera_3D_position_9_18 = Vector3.zero;

	/// <summary>
	/// Set once in setup from the screen size; refresh_camera_position reads it.
	/// </summary>
	public static AspectRatio AspectRatio { get; private set; }
	/// <summary>
	/// UI waiting for an incentive result. inform_incent_redirect_requester clears it, and the
	/// timeout coroutine keeps counting only while it is non-null.
	/// </summary>
	public static UIBase IncentRequester { get; private set; }
	/// <summary>
	/// Set by scroll_to_beginning_coroutine and cleared by the map's scroll callback; the coroutine
	/// polls it.
	/// </summary>
	public static bool IsWaitingForMap { get; set; }

	public static Camera Camera2D				{ get { return ManagerSingleton<UIManager>.Data.m_camera_2D; } }
	public static Camera Camera3D				{ get { return ManagerSingleton<UIManager>.Data.m_camera_3D; } }
	/// <summary>
	/// Returns null in release builds. Otherwise the menu is instantiated on first access and
	/// parented under the HUD root, then reused.
	/// </summary>
	public static DebugMenu DebugMenu
	{
		get
		{
			if (DebugManager.IsReleaseBuild)
			{
				return null;
			}

			if (s_debug_menu == null)
			{
				s_debug_menu = UIPrefabReferences.instantiate<DebugMenu>(true);
				UIHelper.set_parent(s_debug_menu, ManagerSingleton<UIManager>.Data.m_hud_root, true);
			}

			return s_debug_menu;
		}
	}
	public static bool IsDebugMenuOpen			{ get { return false; } }
	/// <summary>
	/// Loading state is whatever the loading panel's active flag says. It gates back and menu
	/// input, navigate_backwards and show_loading_text.
	/// </summary>
	public static bool IsLoading				{ get { return ZooHelper.is_active(ManagerSingleton<UIManager>.Data.m_panel_loading, false); } }
	public static bool IsPurchasePending		{ get { return s_wait_to_resolve_iap_timeout != null; } }
	public static bool IsWebRedirectActive		{ get { return s_coroutine_incent_redirect != null; } }
	/// <summary>
	/// The getter returns the saved name, or empty when nothing is saved. The setter ignores any
	/// name missing from Localization.knownLanguages, leaving both the live language and the saved
	/// value unchanged.
	/// </summary>
	public static string Language
	{
		get
		{
			return SaveSystem.get_string(SAVE_KEY_LANGUAGE, string.Empty);
		}
		set
		{
			bool is_valid = false;
			for (int i = 0; i < Localization.knownLanguages.Length; ++i)
			{
				if (Localization.knownLanguages[i] == value)
				{
					is_valid = true;
					break;
				}
			}

			if (!is_valid)
			{
				return;
			}

			Localization.language = value;
			SaveSystem.set_string(SAVE_KEY_LANGUAGE, Localization.language);
		}
	}
	/// <summary>
	/// The setter saves the format, applies it to StringHelper, then broadcasts
	/// on_number_format_change down the manager's GameObject hierarchy; objects without a receiver
	/// are skipped instead of logging an error.
	/// </summary>
	public static NumberFormat NumberFormat
	{
		get
		{
			return s_number_format;
		}
		set
		{
			s_number_format = value;
			SaveSystem.set_enum<NumberFormat>(SAVE_KEY_NUMBER_FORMAT, s_number_format);
			StringHelper.set_number_format(s_number_format);
			ManagerSingleton<UIManager>.Data.BroadcastMessage("on_number_format_change", SendMessageOptions.DontRequireReceiver);
		}
	}

	public static int ResourceLoadCounter
	{
		get { return s_resource_load_counter; }
		// Clamped to 0..60, so assigning 75 stores 60 and assigning -3 stores 0.
		set { s_resource_load_counter = Mathf.Clamp(value, 0, 60); }
	}
	public static Transform Transform2D			{ get { return ManagerSingleton<UIManager>.Data.m_hud_root; } }

	/// <summary>
	/// Drops the error on display, then shows the next queued one, or hides the error panel once
	/// the queue is empty.
	/// </summary>
	public void on_error_click()
	{
		ErrorManager.dismiss();

		if (ErrorManager.HasErrors)
		{
			show_error(ErrorManager.peek());
		}
		else
		{
			NGUITools.SetActive(ManagerSingleton<UIManager>.Data.m_error_display, false);
		}
	}

	/// <summary>
	/// Entry point for the UI. AspectRatio must be set before refresh_camera_position, and the HUD
	/// and sub-managers before anything uses them; add_listeners unsubscribes first, so calling
	/// setup again does not double the handlers.
	/// </summary>
	public static void setup()
	{
		add_listeners();

		// Width/height puts the screen into a bucket with a 0.01 tolerance: 768x1024 gives 0.75 →
		// 3:4; 1080x1920 gives 0.5625 → 9:16; 1080x2160 gives 0.5 → 9:18. Anything wider than 0.75
		// also counts as 3:4, and anything narrower than 0.5 as 9:18.
		float ratio = Convert.ToSingle(Screen.width) / Convert.ToSingle(Screen.height);
		if (ratio > 0.75f || MathHelperZoo.approximately(ratio, 0.75f, 0.01f))
		{
			AspectRatio = AspectRatio.Ratio_3_4;
		}
		else if (ratio < 0.5f || MathHelperZoo.approximately(ratio, 0.5f, 0.01f))
		{
			AspectRatio = AspectRatio.Ratio_9_18;
		}
		else
		{
			AspectRatio = AspectRatio.Ratio_9_16;
		}

		// The spinner starts hidden; only web_redirect_ux_show turns it on.
		NGUITools.SetActive(ManagerSingleton<UIManager>.Data.m_loading_spinner, false);
		HUD.setup(ManagerSingleton<UIManager>.Data.m_hud_bottom, ManagerSingleton<UIManager>.Data.m_hud_top,
			ManagerSingleton<UIManager>.Data.m_toaster, ManagerSingleton<UIManager>.Data.m_hud_root);
		ScreenManager.setup();
		PopupManager.setup();
		IncentivizeManager.setup();
		TutorialManager.setup();
		AlertManager.setup();
		cache_localization();
		refresh_camera_position();

		// Both branches assign through the property rather than the field, so StringHelper and the
		// broadcast are updated even when the default is used.
		if (SaveSystem.has_key(SAVE_KEY_NUMBER_FORMAT, SaveKeyType.Other))
		{
			NumberFormat = SaveSystem.get_enum<NumberFormat>(SAVE_KEY_NUMBER_FORMAT, NumberFormat.Default);
		}
		else
		{
			NumberFormat = NumberFormat.Default;
		}
	}

	/// <summary>
	/// Releases a manager type's dim request; a type that never registered is ignored. Types
	/// deriving from TutorialBase get the 1 s tutorial delay in wait_to_disable_faded_background;
	/// others get 0.1 s.
	/// </summary>
	public static void disable_faded_background<T>(FadedBackgroundType faded_background_type) where T : ManagerSingleton<T>
	{
		if (faded_background_type == FadedBackgroundType.None || faded_background_type == FadedBackgroundType.Invalid)
		{
			return;
		}

		Type type = typeof(T);
		if (!s_faded_requests_t[faded_background_type].Contains(type))
		{
			return;
		}

		s_faded_requests_t[faded_background_type].Remove(type);
		bool is_tutorial = type.IsSubclassOf(typeof(TutorialBase));
		wait_to_disable_faded_background(is_tutorial, faded_background_type);
	}
	/// <summary>
	/// Instance version: a null requester, or one that is not registered on that layer, is ignored.
	/// The fade-out is delayed instead of immediate, so a quick re-request within the delay does
	/// not flicker.
	/// </summary>
	public static void disable_faded_background(MonoBehaviour requester, FadedBackgroundType faded_background_type)
	{
		if (faded_background_type == FadedBackgroundType.None || faded_background_type == FadedBackgroundType.Invalid)
		{
			return;
		}

		if (requester == null || !s_faded_requests[faded_background_type].Contains(requester))
		{
			return;
		}

		s_faded_requests[faded_background_type].Remove(requester);
		wait_to_disable_faded_background(requester is TutorialBase, faded_background_type);
	}
	/// <summary>
	/// Forwards to the three HUD parts and to whichever popup and screen are active now.
	/// enable_input looks them up again, so if the active popup or screen changed in between, the
	/// new one receives the enable.
	/// </summary>
	public static void disable_input(MonoBehaviour requester)
	{
		HUD.Bottom.disable_input(requester);
		HUD.Toaster.disable_input(requester);
		HUD.Top.disable_input(requester);

		PopupBase popup = PopupManager.get_active();
		if (popup != null)
		{
			popup.disable_input(requester);
		}

		ScreenBase screen = ScreenManager.get_active();
		if (screen != null)
		{
			screen.disable_input(requester);
		}
	}
	/// <summary>
	/// A repeated request from the same type is ignored. toggle_faded_background only starts a fade
	/// when this request brings the layer group's count to exactly 1.
	/// </summary>
	public static void enable_faded_background<T>(FadedBackgroundType faded_background_type, bool is_instant = false) where T : ManagerSingleton<T>
	{
		if (faded_background_type == FadedBackgroundType.None || faded_background_type == FadedBackgroundType.Invalid)
		{
			return;
		}

		Type type = typeof(T);
		if (s_faded_requests_t[faded_background_type].Contains(type))
		{
			return;
		}

		s_faded_requests_t[faded_background_type].Add(type);
		toggle_faded_background(true, faded_background_type, is_instant);
	}
	/// <summary>
	/// An inactive requester, or one already registered on that layer, is ignored.
	/// </summary>
	public static void enable_faded_background(MonoBehaviour requester, FadedBackgroundType faded_background_type, bool is_instant = false)
	{
		if (faded_background_type == FadedBackgroundType.None || faded_background_type == FadedBackgroundType.Invalid)
		{
			return;
		}

		if (!ZooHelper.is_active(requester, false) || s_faded_requests[faded_background_type].Contains(requester))
		{
			return;
		}

		s_faded_requests[faded_background_type].Add(requester);
		toggle_faded_background(true, faded_background_type, is_instant);
	}
	public static void enable_input(MonoBehaviour requester)
	{
		HUD.Bottom.enable_input(requester);
		HUD.Toaster.enable_input(requester);
		HUD.Top.enable_input(requester);

		PopupBase popup = PopupManager.get_active();
		if (popup != null)
		{
			popup.enable_input(requester);
		}

		ScreenBase screen = ScreenManager.get_active();
		if (screen != null)
		{
			screen.enable_input(requester);
		}
	}
	/// <summary>
	/// Ignored while AdSystem is busy or when the input is null or Invalid. Any earlier redirect is
	/// torn down first (spinner, pending type, popup flags) before the new requester and type are
	/// recorded. Only the two offer-wall types and Video lead to a show.
	/// </summary>
	public static void incent_redirect(UIBase requester, IncentType incent_type)
	{
		if (AdSystem.IsBusy || requester == null || incent_type == IncentType.Invalid)
		{
			return;
		}

		stop_incent_timeout();
		IncentRequester = requester;
		s_pending_incent_type = incent_type;

		if (incent_type == IncentType.IronSource || incent_type == IncentType.Tapjoy)
		{
			prep_for_incent_redirect(on_wait_to_show_offer_wall);
		}
		else if (incent_type == IncentType.Video)
		{
			prep_for_incent_redirect(on_wait_to_show_video_provider);
		}
	}
	/// <summary>
	/// Dispatches by base class to the owning manager. A type matching none of them returns false,
	/// and so do the base types themselves, since IsSubclassOf is false for a type compared with
	/// itself.
	/// </summary>
	public static bool is_active(Type type)
	{
		if (type.IsSubclassOf(typeof(PopupBase)))
		{
			return PopupManager.is_active(type);
		}
		else if (type.IsSubclassOf(typeof(ScreenBase)))
		{
			return ScreenManager.is_active(type);
		}
		else if (type.IsSubclassOf(typeof(TutorialBase)))
		{
			return TutorialManager.is_active(type);
		}

		return false;
	}
	/// <summary>
	/// Opens the place where the given currency can be obtained; currency types not listed open
	/// nothing.
	/// </summary>
	public static void force_navigation(CurrencyType currency_type, UISource source)
	{
		switch (currency_type)
		{
			case CurrencyType.CrateKey:
			{
				ScreenManager.show<ScreenRewardCrates>(source);
				break;
			}
			case CurrencyType.Premium:
			{
				ScreenManager.show<ScreenShop>(ProductTypeIAP.CurrencyPremium50_USD01, source);
				break;
			}
			case CurrencyType.TokenProductCurrencySoft:
			{
				ScreenManager.show<ScreenShop>(ProductType.CurrencySoft_00, source);
				break;
			}
			case CurrencyType.TokenGachaBronze:
			case CurrencyType.TokenGachaSilver:
			case CurrencyType.TokenGachaGold:
			{
				ScreenManager.show<ScreenAnimalGacha>(source);
				break;
			}
			case CurrencyType.TokenProfitBoost:
			{
				PopupManager.show<PopupProfitBoost>(source);
				break;
			}
			case CurrencyType.TokenQuest:
			case CurrencyType.TokenQuestRefresh:
			{
				ScreenManager.show<ScreenQuests>(source);
				break;
			}
			case CurrencyType.VIP:
			case CurrencyType.VIPTime:
			{
				ScreenManager.show<ScreenVIP>(source);
				break;
			}
		}
	}
	/// <summary>
	/// Replaces any earlier entry for the same offer. The UI slot holds a single value, so the last
	/// caller's UI is the one that gets disabled and re-enabled.
	/// </summary>
	public static void listen_for_purchase(ProductMetaData product, UIBase ui)
	{
		s_pending_product_iap.RemoveAll(x => x.OfferID == product.OfferID);
		s_pending_product_iap.Add(product);
		s_pending_product_iap_ui = ui;
	}
	/// <summary>
	/// Runs once per session. With no saved language, the system language is mapped to a name and
	/// assigned through the Language setter, which also saves it; unmapped system languages fall
	/// back to English. A saved name is applied directly without the known-language check.
	/// </summary>
	public static void load_language()
	{
		if (s_is_language_loaded)
		{
			return;
		}

		if (string.IsNullOrEmpty(Language))
		{
			switch (Application.systemLanguage)
			{
				case SystemLanguage.ChineseSimplified: Language = "Chinese (Simplified)"; break;
				case SystemLanguage.ChineseTraditional: Language = "Chinese (Traditional)"; break;
				case SystemLanguage.Dutch: Language = "Dutch"; break;
				case SystemLanguage.English: Language = "English"; break;
				case SystemLanguage.French: Language = "French"; break;
				case SystemLanguage.German: Language = "German"; break;
				case SystemLanguage.Italian: Language = "Italian"; break;
				case SystemLanguage.Japanese: Language = "Japanese"; break;
				case SystemLanguage.Korean: Language = "Korean"; break;
				case SystemLanguage.Norwegian: Language = "Norwegian"; break;
				case SystemLanguage.Portuguese: Language = "Portuguese"; break;
				case SystemLanguage.Russian: Language = "Russian"; break;
				case SystemLanguage.Spanish: Language = "Spanish"; break;
				default: Language = "English"; break;
			}
		}
		else
		{
			Localization.language = Language;
		}

		// StringCache is built only after the language is chosen, so the cached strings use that
		// language.
		StringCache.setup();
		s_is_language_loaded = true;
	}
	/// <summary>
	/// Only one layer handles each back press, checked from the top: tutorial, then popup, then
	/// screen, then the bottom HUD. Nothing happens while loading or while a screen is being
	/// created.
	/// </summary>
	public static void navigate_backwards()
	{
		if (IsLoading || ScreenManager.IsInstantiating)
		{
			return;
		}

		if (TutorialManager.is_any_active())
		{
			TutorialManager.navigate_backwards();
		}
		else if (PopupManager.is_any_active(false))
		{
			PopupManager.navigate_backwards();
		}
		else if (ScreenManager.is_any_active())
		{
			ScreenManager.navigate_backwards();
		}
		else if (HUD.is_active<HUDBottom>())
		{
			HUD.Bottom.navigate_backwards();
		}
	}
	/// <summary>
	/// Stores the quest, clears popups and returns to the map; the parameterless overload continues
	/// once the map is shown.
	/// </summary>
	public static void navigate_to_quest(Quest quest)
	{
		if (quest == null)
		{
			return;
		}

		s_target_quest = quest;
		PopupManager.dismiss_all();
		ScreenManager.go_back_to<ScreenMap>(navigate_to_quest, UISource.UIManagerNavigateToQuest);
	}
	/// <summary>
	/// Re-enters itself as the callback of a lineage switch and of a habitat snap, so it can run up
	/// to three times, fixing one mismatch per pass. The target is cleared before the final switch,
	/// so a stray extra call does nothing.
	/// </summary>
	static void navigate_to_quest()
	{
		ScreenMap screen = ScreenManager.get<ScreenMap>();
		// Without a map screen the target is dropped, and the next check returns.
		if (screen == null)
		{
			s_target_quest = null;
		}

		if (s_target_quest == null)
		{
			return;
		}

		if (s_target_quest.LineageType != LineageType.Invalid && s_target_quest.LineageType != LineageManager.ActiveLineageType)
		{
			screen.switch_lineage(s_target_quest.LineageType, navigate_to_quest);
			return;
		}

		if (s_target_quest.HabitatType != HabitatType.Invalid && s_target_quest.HabitatType != screen.HabitatTypeVisible)
		{
			screen.snap_to_habitat(s_target_quest.HabitatType, navigate_to_quest);
			return;
		}

		// Quest types not listed here leave the map as it is.
		UISource source = UISource.QuestNavigation;
		QuestType quest_type = s_target_quest.QuestType;
		s_target_quest = null;

		switch (quest_type)
		{
			case QuestType.AcquireCrateKeys:
			{
				ScreenManager.show<ScreenRewardCrates>(source);
				break;
			}
			case QuestType.AcquireCurrencyFestival:
			{
				ScreenManager.show<ScreenFestivalLauncher>(source);
				break;
			}
			case QuestType.AcquireCurrencyPremium:
			{
				ScreenManager.show<ScreenShop>(source);
				break;
			}
			case QuestType.ProfitBoostActivated:
			case QuestType.ProfitBoostUpgraded:
			{
				PopupManager.show<PopupProfitBoost>(source);
				break;
			}
			case QuestType.RewardViaCrateKey:
			{
				ScreenManager.show<ScreenRewardCrates>(source);
				break;
			}
			case QuestType.RewardViaFestival:
			{
				PopupManager.show<PopupFestivalCrates>(source);
				break;
			}
			case QuestType.RewardViaForturneWheel:
			{
				ScreenManager.show<ScreenFortuneWheel>(source);
				break;
			}
			case QuestType.RewardViaVideoEvent:
			{
				// Only the FortuneWheel video event opens a screen; other video event types open
				// nothing.
				switch (VideoEventManager.ActiveVideoEventType)
				{
					case VideoEventType.FortuneWheel:
					{
						ScreenManager.show<ScreenFortuneWheel>(source);
						break;
					}
				}
				break;
			}
			case QuestType.SpendCrateKeys:
			{
				ScreenManager.show<ScreenRewardCrates>(source);
				break;
			}
			case QuestType.SpendCurrencyPremium:
			{
				ScreenManager.show<ScreenShop>(source);
				break;
			}
		}
	}
	/// <summary>
	/// The base call stops the coroutines; the handles are nulled so the "!= null means pending"
	/// checks do not report work that no longer runs.
	/// </summary>
	public override void on_stop_all_coroutines()
	{
		base.on_stop_all_coroutines();
		s_coroutine_incent_redirect = null;
		s_coroutine_scroll_to_beginning = null;
		s_wait_to_create_video_reward = null;
		s_wait_to_dismiss_loading_text = null;
		s_wait_to_disable_faded_background = null;
		s_wait_to_invoke_success = null;
		s_wait_to_resolve_automation = null;
		s_wait_to_resolve_iap_timeout = null;
		s_wait_to_unpause_widget_board = null;
	}
	/// <summary>
	/// Empty URLs are ignored. When offline, the no-internet popup is shown instead of leaving the
	/// app.
	/// </summary>
	public static void open_url(string url)
	{
		if (string.IsNullOrEmpty(url))
		{
			return;
		}

		if (NetworkStateManager.isConnected)
		{
			Application.OpenURL(url);
		}
		else
		{
			PopupManager.show<PopupNoInternet>(UISource.UIManagerOpenURL);
		}
	}
	/// <summary>
	/// Starts from the current local position, so an AspectRatio outside the three cases keeps it.
	/// Both 3D cameras get the same position and are switched on.
	/// </summary>
	public static void refresh_camera_position()
	{
		Vector3 position = ManagerSingleton<UIManager>.Data.m_camera_3D.transform.localPosition;

		switch (AspectRatio)
		{
			case AspectRatio.Ratio_3_4:		position = ManagerSingleton<UIManager>.Data.m_camera_3D_position_3_4; break;
			case AspectRatio.Ratio_9_16:	position = ManagerSingleton<UIManager>.Data.m_camera_3D_position_9_16; break;
			case AspectRatio.Ratio_9_18:	position = ManagerSingleton<UIManager>.Data.m_camera_3D_position_9_18; break;
		}

		ManagerSingleton<UIManager>.Data.m_camera_3D.transform.localPosition = position;
		ManagerSingleton<UIManager>.Data.m_camera_3D_focus.transform.localPosition = position;
		NGUITools.SetActive(ManagerSingleton<UIManager>.Data.m_camera_3D, true);
		NGUITools.SetActive(ManagerSingleton<UIManager>.Data.m_camera_3D_focus, true);

		if (on_ui_camera_reposition_event != null)
		{
			on_ui_camera_reposition_event();
		}
	}
	/// <summary>
	/// Only one scroll runs at a time; a call while one is in flight is ignored.
	/// </summary>
	public static void scroll_to_beginning()
	{
		if (s_coroutine_scroll_to_beginning != null)
		{
			return;
		}

		ManagerSingleton<UIManager>.start_coroutine(scroll_to_beginning_coroutine(), ref s_coroutine_scroll_to_beginning);
	}
	/// <summary>
	/// The customer-support-tool path hides the loading text and HUD and opens the patch screen;
	/// every other run opens the map with the intro tutorial.
	/// </summary>
	public static void show()
	{
		if (CloudPatchHandler.IsCustomerSupportTool)
		{
			dismiss_loading_text();
			ScreenManager.show<ScreenCloudPatch>(UISource.UIManager);
			HUD.dismiss(UISource.UIManager);
		}
		else
		{
			ScreenManager.show<ScreenMap>(UISource.UIManager);
			TutorialManager.show<TutorialIntro_00>();
		}
	}
	/// <summary>
	/// Only on developer devices. The header comes from the log type, e.g. "WARNING:\n\n", with
	/// tags prepended. The color is orange for whitelisted entries, red for errors and exceptions
	/// and orange-red for the rest, all at 0.75 alpha.
	/// </summary>
	public static void show_error(ErrorManager.Error error)
	{
		if (error == null || !DebugManager.IsDeveloperDevice)
		{
			return;
		}

		// Clears the pressed-button reference before the error panel appears over it.
		UIButton.current = null;
		NGUITools.SetActive(ManagerSingleton<UIManager>.Data.m_error_display, true);
		string pretty_log = error.LogType.ToString().ToUpper() + ":\n\n";
		if (error.IsDevLog)
		{
			pretty_log = "DEVELOPER || " + pretty_log;
		}

		Color color = Color.red;
		if (error.IsWhitelisted)
		{
			pretty_log = "WHITELISTED || " + pretty_log;
			color = new Color(1.0f, 0.5f, 0.3125f, 0.75f);
		}
		else if (error.LogType == LogType.Error || error.LogType == LogType.Exception)
		{
			color = new Color(1.0f, 0.0f, 0.0f, 0.75f);
		}
		else
		{
			color = new Color(1.0f, 0.3125f, 0.0f, 0.75f);
		}
		
		ManagerSingleton<UIManager>.Data.m_error_button.defaultColor = color;
		UIHelper.set_value(ManagerSingleton<UIManager>.Data.m_error_label, pretty_log + error.Message);
	}
	/// <summary>
	/// Removes only the error listener; the other subscriptions stay, and the manager's GameObject
	/// is then deactivated.
	/// </summary>
	public static void shut_down()
	{
		ErrorManager.on_error_enqueue_event -= on_error_enqueue_listener;
		NGUITools.SetActive(ManagerSingleton<UIManager>.Data, false);
	}
	/// <summary>
	/// Lets other UI code schedule a delayed call on this manager's coroutine host, tracked by the
	/// caller's handle.
	/// </summary>
	public static void ui_wait_to_call(Action action, ref Coroutine corotuine, float delay = 0f, bool end_of_frame = false)
	{
		ManagerSingleton<UIManager>.wait_to_call(action, ref corotuine, delay, end_of_frame);
	}

	/// <summary>
	/// Unsubscribes first so each handler is attached exactly once, however many times this runs.
	/// The error listener is attached only on developer devices, matching remove_listeners.
	/// </summary>
	static void add_listeners()
	{
		remove_listeners();
		AdSystem.OnIncentivizedFailedEvent					+= on_incentivized_display_failed_listener;
		AdSystem.OnIncentivizedDismissedEvent				+= on_incentivized_dismissed_listener;
		AdSystem.OnRewardGrantedEvent						+= on_incentivized_reward_granted_listener;
		AdSystem.OnRewardFailedToGrantEvent					+= on_incentivized_reward_failed_listener;
		FestivalManager.on_festival_state_changed_event		+= on_festival_state_changed_listener;
		IAPHelper.on_iap_purchase_failed_event				+= on_iap_purchase_failed_listener;
		IAPHelper.on_iap_purchase_initiated_event			+= on_iap_purchase_initiated_listener;
		IAPHelper.on_iap_purchase_successful_event			+= on_iap_purchase_successful_listener;
		InputHandler.on_input_back_button_event				+= on_input_back_button_listener;
		InputHandler.on_input_menu_button_event				+= on_input_menu_button_listener;
		LineageManager.on_lineage_changed_event				+= on_lineage_changed_listener;
		Main.on_main_unpause_event 							+= on_main_unpause_listener;
		PopupBase.on_popup_dismiss_event 					+= on_popup_dismiss_listener;
		PopupBase.on_popup_show_event 						+= on_popup_show_listener;
		PlayerManager.on_player_level_changed_event 		+= on_player_level_changed_listener;
		PopupConfirmation.editor_on_popup_confirmation_confirm_event += developer_on_popup_confirmation_confirm_listener;
		PopupConfirmation.editor_on_popup_confirmation_decline_event += developer_on_popup_confirmation_decline_listener;
		ScreenBase.on_screen_dismiss_event 					+= on_screen_dismiss_listener;
		ScreenBase.on_screen_show_event 					+= on_screen_show_listener;
		ScreenMap.on_screen_map_load_start_event			+= on_screen_map_load_start_listener;
		ScreenMap.on_screen_map_load_complete_event			+= on_screen_map_load_complete_listener;
		TournamentManager.on_tournament_assign_league_event += on_tournament_assign_league_listener;
		TournamentManager.on_tournament_enroll_event		+= on_tournament_enroll_listener;
		TournamentManager.on_tournament_state_changed_event	+= on_tournament_state_changed_listener;
		TutorialBase.on_tutorial_dismiss_event				+= on_tutorial_dismiss_listener;
		TutorialBase.on_tutorial_show_event 				+= on_tutorial_show_listener;
		UIButton.on_unavailable_button_click				+= on_unavailable_button_listener;
		UICamera.onPress									+= on_touch_listener;
		VideoEventManager.on_video_event_state_changed_event += on_video_event_state_changed_listener;

		if (DebugManager.IsDeveloperDevice)
		{
			ErrorManager.on_error_enqueue_event				+= on_error_enqueue_listener;
		}
	}
	static void remove_listeners()
	{
		AdSystem.OnIncentivizedFailedEvent					-= on_incentivized_display_failed_listener;
		AdSystem.OnIncentivizedDismissedEvent				-= on_incentivized_dismissed_listener;
		AdSystem.OnRewardGrantedEvent						-= on_incentivized_reward_granted_listener;
		AdSystem.OnRewardFailedToGrantEvent					-= on_incentivized_reward_failed_listener;
		FestivalManager.on_festival_state_changed_event		-= on_festival_state_changed_listener;
		IAPHelper.on_iap_purchase_failed_event				-= on_iap_purchase_failed_listener;
		IAPHelper.on_iap_purchase_initiated_event			-= on_iap_purchase_initiated_listener;
		IAPHelper.on_iap_purchase_successful_event			-= on_iap_purchase_successful_listener;
		InputHandler.on_input_back_button_event				-= on_input_back_button_listener;
		InputHandler.on_input_menu_button_event				-= on_input_menu_button_listener;
		LineageManager.on_lineage_changed_event				-= on_lineage_changed_listener;
		Main.on_main_unpause_event 							-= on_main_unpause_listener;
		PopupBase.on_popup_dismiss_event 					-= on_popup_dismiss_listener;
		PopupBase.on_popup_show_event 						-= on_popup_show_listener;
		PlayerManager.on_player_level_changed_event 		-= on_player_level_changed_listener;
		PopupConfirmation.editor_on_popup_confirmation_confirm_event -= developer_on_popup_confirmation_confirm_listener;
		PopupConfirmation.editor_on_popup_confirmation_decline_event -= developer_on_popup_confirmation_decline_listener;
		ScreenBase.on_screen_dismiss_event 					-= on_screen_dismiss_listener;
		ScreenBase.on_screen_show_event 					-= on_screen_show_listener;
		ScreenMap.on_screen_map_load_start_event			-= on_screen_map_load_start_listener;
		ScreenMap.on_screen_map_load_complete_event			-= on_screen_map_load_complete_listener;
		TournamentManager.on_tournament_assign_league_event -= on_tournament_assign_league_listener;
		TournamentManager.on_tournament_enroll_event		-= on_tournament_enroll_listener;
		TournamentManager.on_tournament_state_changed_event	-= on_tournament_state_changed_listener;
		TutorialBase.on_tutorial_dismiss_event				-= on_tutorial_dismiss_listener;
		TutorialBase.on_tutorial_show_event 				-= on_tutorial_show_listener;
		UIButton.on_unavailable_button_click				-= on_unavailable_button_listener;
		UICamera.onPress									-= on_touch_listener;
		VideoEventManager.on_video_event_state_changed_event -= on_video_event_state_changed_listener;

		if (DebugManager.IsDeveloperDevice)
		{
			ErrorManager.on_error_enqueue_event				-= on_error_enqueue_listener;
		}
	}
	/// <summary>
	/// Stores display names chosen by the currently active festival, lineage, tournament and video
	/// event under fixed cache keys. The change event then lets localized labels pick up the new
	/// names, so this is rerun whenever one of those states changes.
	/// </summary>
	static void cache_localization()
	{
		UILocalize.s_cache[LocalizationCacheType.CurrencyFestivalDisplayName] = StringCache.DISPLAY_NAMES_CURRENCY_TYPE[FestivalManager.ActiveCurrencyType];
		UILocalize.s_cache[LocalizationCacheType.CurrencyFestivalDisplayNameMultiple] = StringCache.DISPLAY_NAMES_CURRENCY_TYPE_PLURAL[FestivalManager.ActiveCurrencyType];
		UILocalize.s_cache[LocalizationCacheType.CurrencySoftDisplayName] = StringCache.DISPLAY_NAMES_CURRENCY_TYPE[LineageManager.ActiveCurrencySoft];
		UILocalize.s_cache[LocalizationCacheType.CurrencySoftDisplayNameMultiple] = StringCache.DISPLAY_NAMES_CURRENCY_TYPE_PLURAL[LineageManager.ActiveCurrencySoft];
		UILocalize.s_cache[LocalizationCacheType.EventDisplayName] = StringCache.DISPLAY_NAMES_FESTIVAL_TYPE[FestivalManager.ActiveFestivalType];
		UILocalize.s_cache[LocalizationCacheType.EventProfitDisplayName] = StringCache.DISPLAY_NAMES_CURRENCY_TYPE[LineageManager.ActiveCurrencyProfitMultipler];
		UILocalize.s_cache[LocalizationCacheType.LineageDisplayName] = StringCache.DISPLAY_NAMES_LINEAGE_TYPE[LineageManager.ActiveLineageType];
		UILocalize.s_cache[LocalizationCacheType.LineageLeaderboardDisplayName] = StringCache.DISPLAY_NAMES_LINEAGE_TYPE[TournamentManager.ActiveLineage];
		UILocalize.s_cache[LocalizationCacheType.LeagueDisplayName] = StringHelper.build_string(TournamentManager.CurrentLeague);
		UILocalize.s_cache[LocalizationCacheType.VideoEventDisplayName] = StringCache.DISPLAY_NAMES_VIDEO_EVENT[VideoEventManager.ActiveVideoEventType];
		UILocalize.s_cache[LocalizationCacheType.VideoEventCurrencyDisplayName] = StringCache.DISPLAY_NAMES_CURRENCY_TYPE[VideoEventManager.ActiveCurrencyType];
		UILocalize.s_cache[LocalizationCacheType.VideoEventCurrencyDisplayNameMultiple] = StringCache.DISPLAY_NAMES_CURRENCY_TYPE_PLURAL[VideoEventManager.ActiveCurrencyType];
		UILocalize.invoke_localization_cache_changed_event();
	}
	/// <summary>
	/// Makes up a reward of amount 1 for the current video placement and feeds it through the
	/// normal granted path.
	/// </summary>
	static void create_video_reward()
	{
		RewardInfo info = new RewardInfo("RandomVideoProvider", s_video_placement, null, false, 1, null, null);
		on_incentivized_reward_granted_listener(ref info);
	}
	/// <summary>
	/// Shows the HUD, plays the fade-out tween, and deactivates the loading panel after the tween's
	/// returned duration; only then does IsLoading turn false.
	/// </summary>
	static void dismiss_loading_text()
	{
		HUD.Bottom.show(UISource.UIManagerLoadingDismiss);
		HUD.Top.show(UISource.UIManagerLoadingDismiss);
		HUD.Toaster.show(UISource.UIManagerLoadingDismiss);

		float delay = UIHelper.play(ManagerSingleton<UIManager>.Data.m_tween_loading_dismiss, forward: true);
		ManagerSingleton<UIManager>.wait_to_call(on_wait_for_loading_dismiss_complete, ref s_wait_for_loading_dismiss, delay);
	}
	/// <summary>
	/// Shared by the purchase-success and timeout paths: stops the timeout, hides the spinner,
	/// re-enables the waiting UI (refreshing it if it is a screen) and empties the slot.
	/// </summary>
	static void enable_input_pending_iap_ui()
	{
		ManagerSingleton<UIManager>.stop_coroutine(ref s_wait_to_resolve_iap_timeout);
		web_redirect_ux_dismiss();

		if (s_pending_product_iap_ui == null)
		{
			return;
		}

		s_pending_product_iap_ui.enable_input(s_pending_product_iap_ui);
		ScreenBase screen = s_pending_product_iap_ui as ScreenBase;
		if (screen != null)
		{
			screen.refresh();
		}

		s_pending_product_iap_ui = null;
	}
	/// <summary>
	/// The world dim counts only World requests; the 2D dim counts Popup, Tutorial and Loading
	/// together, so they share one panel and fade.
	/// </summary>
	static int get_faded_request_count(bool is_3D)
	{
		if (is_3D)
		{
			return get_faded_request_count(FadedBackgroundType.World);
		}
		else
		{
			return get_faded_request_count(FadedBackgroundType.Popup) + get_faded_request_count(FadedBackgroundType.Tutorial) + get_faded_request_count(FadedBackgroundType.Loading);
		}
	}
	static int get_faded_request_count(FadedBackgroundType faded_background_type)
	{
		// Adds instance and type requests, e.g. one popup instance plus the UIManager spinner type
		// on Popup gives 2.
		return s_faded_requests[faded_background_type].Count + s_faded_requests_t[faded_background_type].Count;
	}
	/// <summary>
	/// The highest-priority layer with any request sets the 2D panel depth, so a loading request
	/// raises the dim above tutorials and popups.
	/// </summary>
	static int get_faded_target_depth()
	{
		if (get_faded_request_count(FadedBackgroundType.Loading) > 0)
		{
			return FADED_PANEL_DEPTH[FadedBackgroundType.Loading];
		}
		else if (get_faded_request_count(FadedBackgroundType.Tutorial) > 0)
		{
			return FADED_PANEL_DEPTH[FadedBackgroundType.Tutorial];
		}

		return FADED_PANEL_DEPTH[FadedBackgroundType.Popup];
	}
	/// <summary>
	/// stop_incent_timeout resets the pending type, so it is saved and restored around that call.
	/// When the requester accepts the result, the type and fallback flag are cleared; otherwise the
	/// type remains, so callers can still see that a video failed. The requester is dropped either
	/// way.
	/// </summary>
	static bool inform_incent_redirect_requester(int points = 0)
	{
		IncentType pending_incent_type = s_pending_incent_type;
		stop_incent_timeout();
		s_pending_incent_type = pending_incent_type;
		bool found_request = IncentRequester != null && IncentRequester.on_incent_complete(points);
		IncentRequester = null;

		if (found_request)
		{
			s_pending_incent_type = IncentType.Invalid;
			s_has_fallback_video_reward = false;
		}

		return found_request;
	}
	static void localize_managers()
	{
		AchievementManager.localize_strings();
		PerkManager.localize_strings();
		ProductManager.localize_strings();
		QuestManager.localize_strings();
		cache_localization();
	}
	/// <summary>
	/// Runs after the dismiss tween; it turns the flyoff depths back on, which show_loading_text
	/// turned off.
	/// </summary>
	static void on_wait_for_loading_dismiss_complete()
	{
		s_wait_for_loading_dismiss = null;
		NGUITools.SetActive(ManagerSingleton<UIManager>.Data.m_panel_loading, false);
		FlyoffManager.toggle_all_depths(true);
	}
	static void on_wait_to_create_video_reward()
	{
		s_wait_to_create_video_reward = null;
		create_video_reward();
	}
	/// <summary>
	/// Uses and then resets the layer recorded by wait_to_disable_faded_background;
	/// toggle_faded_background still re-checks the counts, so a request added meanwhile keeps the
	/// dim up.
	/// </summary>
	static void on_wait_to_disable_faded_background()
	{
		s_wait_to_disable_faded_background = null;
		toggle_faded_background(false, s_pending_faded_background_type, false);
		s_pending_faded_background_type = FadedBackgroundType.Invalid;
	}
	static void on_wait_to_dismiss_loading_text()
	{
		s_wait_to_dismiss_loading_text = null;
		dismiss_loading_text();
	}
	static void on_wait_to_resolve_pending_iap_timeout()
	{
		s_wait_to_resolve_iap_timeout = null;
		enable_input_pending_iap_ui();
	}
	static void on_wait_to_unpause_merge_manager()
	{
		s_wait_to_unpause_widget_board = null;
		unpause_widget_board();
	}
	/// <summary>
	/// Runs 0.5 s after prep; the requester may have gone in that time. Under automation the offer
	/// counts as completed after 2 s. In the editor a confirmation popup is shown, whose title and
	/// message must match the developer listeners exactly. On devices the real offer wall is shown.
	/// </summary>
	static void on_wait_to_show_offer_wall()
	{
		if (IncentRequester == null)
		{
			return;
		}

		PopupOfferWallRewards.Pending = s_pending_incent_type;
		string provider_type = (s_pending_incent_type == IncentType.IronSource) ? PREFIX_IRON_SOURCE : PREFIX_TAPJOY;
		s_offer_wall_placement = provider_type + IncentRequester.ClassName;
		if (GameplayAutomation.IsActive)
		{
			ManagerSingleton<UIManager>.wait_to_call(() =>
			{
				developer_resolve_incent_type_completed(s_pending_incent_type);
			}, ref s_wait_to_resolve_automation, 2f);
		}
		else if (Application.isEditor)
		{
			string title = (s_pending_incent_type == IncentType.IronSource) ? "Crate Key Offer Wall" : "Currency Premium Offer Wall";
			PopupManager.show<PopupConfirmation>(title, "Did you complete\nan offer?", UISource.PopupManagerDebug);
		}
		else
		{
			AdSystem.show_incentivized(s_offer_wall_placement);
		}
	}
	/// <summary>
	/// Records the start time used by on_main_unpause_listener, then builds the placement: prefix
	/// plus ClassName, plus a suffix for some reward sources, for the premium-currency variant, or
	/// "_Refresh"/"_Reward" for quest speed-ups. Editor and automation behave as for offer walls.
	/// </summary>
	static void on_wait_to_show_video_provider()
	{
		if (IncentRequester == null)
		{
			return;
		}

		s_video_time_start = Time.realtimeSinceStartup;
		s_video_placement = PREFIX_VIDEO + IncentRequester.ClassName;
		if (IncentRequester is PopupReward)
		{
			PopupReward popup_reward = IncentRequester as PopupReward;
			if (popup_reward.RewardSource == RewardSource.FortuneWheel ||
				popup_reward.RewardSource == RewardSource.DailyGift ||
				popup_reward.RewardSource == RewardSource.Quest)
			{
				s_video_placement = string.Format("{0}_{1}", s_video_placement, EnumCache.REWARD_SOURCE[popup_reward.RewardSource]);
			}
		}

		if (IncentRequester is PopupNotEnoughCurrencyPremium)
		{
			s_video_placement = string.Format("{0}_{1}", s_video_placement, EnumCache.POPUP_NOT_ENOUGH_CURRENCY_PREMIUM_VARIANT[PopupNotEnoughCurrencyPremium.CurrentVariant]);
		}

		if (IncentRequester is ScreenQuests)
		{
			if (ScreenQuests.IsPendingAccelerateRefresh)
			{
				s_video_placement = string.Format("{0}_Refresh", s_video_placement);
			}
			else if (ScreenQuests.IsPendingAccelerateReward)
			{
				s_video_placement = string.Format("{0}_Reward", s_video_placement);
			}
		}

		if (GameplayAutomation.IsActive)
		{
			ManagerSingleton<UIManager>.wait_to_call(() =>
			{
				developer_resolve_incent_type_completed(s_pending_incent_type);
			}, ref s_wait_to_resolve_automation, 2f);
		}
		else if (Application.isEditor)
		{
			PopupManager.show<PopupConfirmation>("Video Ad", "Did you watch\nthe video ad?", UISource.PopupManagerDebug);
		}
		else
		{
			AdSystem.show_incentivized(s_video_placement);
		}
	}
	/// <summary>
	/// Cancels any pending unpause first, so an unpause scheduled earlier cannot undo this pause.
	/// </summary>
	static void pause_widget_board()
	{
		ManagerSingleton<UIManager>.stop_coroutine(ref s_wait_to_unpause_widget_board);
		HUD.Bottom.pause<WidgetBoard>(ManagerSingleton<UIManager>.GameObject);
	}
	/// <summary>
	/// All four tweens are stopped first so an opposite fade cannot keep running. The fade is
	/// snapped when instant or when the current alpha is within 0.1 of the target (e.g. 0.75 toward
	/// 0.8). Otherwise it plays from the current alpha, so an interrupted fade continues without a
	/// jump.
	/// </summary>
	static void play_faded_background_tweens(bool visible, bool is_3D, bool is_instant)
	{
		// Stop all
		UIHelper.stop(ManagerSingleton<UIManager>.Data.m_tween_fade_background_2D_dismiss);
		UIHelper.stop(ManagerSingleton<UIManager>.Data.m_tween_fade_background_2D_show);
		UIHelper.stop(ManagerSingleton<UIManager>.Data.m_tween_fade_background_3D_dismiss);
		UIHelper.stop(ManagerSingleton<UIManager>.Data.m_tween_fade_background_3D_show);

		// Setup
		TweenAlpha tween_alpha = null;
		TweenAlpha tween_alpha_dismiss = null;
		TweenAlpha tween_alpha_show = null;

		if (is_3D)
		{
			tween_alpha_dismiss = ManagerSingleton<UIManager>.Data.m_tween_fade_background_3D_dismiss;
			tween_alpha_show = ManagerSingleton<UIManager>.Data.m_tween_fade_background_3D_show;
		}
		else
		{
			tween_alpha_dismiss = ManagerSingleton<UIManager>.Data.m_tween_fade_background_2D_dismiss;
			tween_alpha_show = ManagerSingleton<UIManager>.Data.m_tween_fade_background_2D_show;
		}

		tween_alpha = visible ? tween_alpha_show : tween_alpha_dismiss;
		tween_alpha.to = visible ? FADE_ALPHA : 0f;

		// Play
		if (is_instant || MathHelperZoo.approximately(tween_alpha.to, tween_alpha.Value, UI_REFRESH_RATE))
		{
			UIHelper.skip(tween_alpha);
		}
		else
		{
			tween_alpha.from = tween_alpha.Value;
			UIHelper.play(tween_alpha, forward: true);
		}
	}
	/// <summary>
	/// Clears popups and any earlier fallback flag. When offline, the no-internet popup is shown
	/// and the requester is told at once with 0 points. When online, the spinner timeout starts and
	/// the provider show runs after 0.5 s.
	/// </summary>
	static void prep_for_incent_redirect(Action on_success)
	{
		PopupManager.dismiss_all();
		s_has_fallback_video_reward = false;
		if (!NetworkStateManager.isConnected)
		{
			PopupManager.show<PopupNoInternet>(UISource.PopupManagerPrepForIncent);
			inform_incent_redirect_requester();
		}
		else
		{
			ManagerSingleton<UIManager>.start_coroutine(web_redirect_timeout_coroutine(), ref s_coroutine_incent_redirect);
			ManagerSingleton<UIManager>.wait_to_call(on_success, ref s_wait_to_invoke_success, .5f);

			if (on_ui_incent_redirect_event != null)
			{
				on_ui_incent_redirect_event(s_pending_incent_type);
			}
		}
	}
	/// <summary>
	/// Skipped if already loading. Popups are cleared and the flyoffs and HUD hidden, and the panel
	/// is forced fully opaque with its dismiss tween disabled, so a fade-out still in progress is
	/// cancelled.
	/// </summary>
	static void show_loading_text()
	{
		if (IsLoading)
		{
			return;
		}

		PopupManager.dismiss_all();
		FlyoffManager.toggle_all_depths(false);
		NGUITools.SetActive(ManagerSingleton<UIManager>.Data.m_panel_loading, true);
		ManagerSingleton<UIManager>.Data.m_panel_loading.alpha = 1f;
		ManagerSingleton<UIManager>.Data.m_tween_loading_dismiss.enabled = false;
		UIHelper.set_value(ManagerSingleton<UIManager>.Data.m_loading_label, StringCache.get_loading_screen_string());
		HUD.dismiss(UISource.UIManagerLoadingShow);
	}
	/// <summary>
	/// Passing false keeps the spinner and suspended audio, which on_main_unpause_listener needs
	/// while its made-up reward is pending. The pending type, popup flags and start-time sentinel
	/// are always reset.
	/// </summary>
	static void stop_incent_timeout(bool dismiss_ux = true)
	{
		if (dismiss_ux)
		{
			web_redirect_ux_dismiss();
		}

		ManagerSingleton<UIManager>.stop_coroutine(ref s_coroutine_incent_redirect);
		s_pending_incent_type = IncentType.Invalid;
		s_video_time_start = 1e308;

		PopupOfferWallRewards.Pending = IncentType.Invalid;
		PopupVideoNotReady.IsPending = false;
	}
	/// <summary>
	/// Any pending disable is cancelled and the 2D depth is refreshed on every call. A fade only
	/// starts when a show brings the group's count to exactly 1, or a hide brings it to 0; calls in
	/// between only change the depth.
	/// </summary>
	static void toggle_faded_background(bool visible, FadedBackgroundType faded_background_type, bool is_instant)
	{
		// Stop whatever it's doing
		ManagerSingleton<UIManager>.stop_coroutine(ref s_wait_to_disable_faded_background);

		// Set Depth
		ManagerSingleton<UIManager>.Data.m_panel_fade_background_2D.depth = get_faded_target_depth();

		// Check Requests
		bool is_3D = (faded_background_type == FadedBackgroundType.World);
		if (visible && get_faded_request_count(is_3D) != 1)
		{
			return;
		}
		else if (!visible && get_faded_request_count(is_3D) != 0)
		{
			return;
		}

		// If activating a new alpha type
		if (!is_3D && get_faded_request_count(is_3D) > 0)
		{
			play_faded_background_tweens(!visible, true, is_instant);
		}

		play_faded_background_tweens(visible, is_3D, is_instant);
	}
	/// <summary>
	/// While a popup or tutorial is up, or the map is not idle, it retries through the 1 s wait
	/// instead of unpausing.
	/// </summary>
	static void unpause_widget_board()
	{
		if (PopupManager.is_any_active(false) || TutorialManager.is_any_active() || !ScreenMap.IsMapIdle)
		{
			wait_to_unpause_widget_board();
		}
		else
		{
			HUD.Bottom.unpause<WidgetBoard>(ManagerSingleton<UIManager>.GameObject);
		}
	}
	/// <summary>
	/// A non-tutorial release that arrives while a disable is already pending relies on that
	/// pending call and its recorded layer. A tutorial release always reschedules with a 1 s delay
	/// and its own layer.
	/// </summary>
	static void wait_to_disable_faded_background(bool is_tutorial, FadedBackgroundType faded_background_type)
	{
		if (!is_tutorial && s_wait_to_disable_faded_background != null)
		{
			return;
		}

		s_pending_faded_background_type = faded_background_type;
		float time = is_tutorial ? 1f : UI_REFRESH_RATE;
		ManagerSingleton<UIManager>.wait_to_call(on_wait_to_disable_faded_background, ref s_wait_to_disable_faded_background, time);
	}
	static void wait_to_unpause_widget_board()
	{
		ManagerSingleton<UIManager>.wait_to_call(on_wait_to_unpause_merge_manager, ref s_wait_to_unpause_widget_board, 1.0f);
	}
	/// <summary>
	/// Reverses web_redirect_ux_show: releases UIManager's Popup dim request, hides the spinner and
	/// restores audio.
	/// </summary>
	static void web_redirect_ux_dismiss()
	{
		disable_faded_background<UIManager>(FadedBackgroundType.Popup);
		NGUITools.SetActive(ManagerSingleton<UIManager>.Data.m_loading_spinner, false);
		SoundManager.restore_audio();
	}
	/// <summary>
	/// Dims the Popup layer as UIManager's own type request, shows the spinner and suspends audio
	/// while the app waits on an external ad or store.
	/// </summary>
	static void web_redirect_ux_show()
	{
		enable_faded_background<UIManager>(FadedBackgroundType.Popup, false);
		NGUITools.SetActive(ManagerSingleton<UIManager>.Data.m_loading_spinner, true);
		SoundManager.suspend_audio();
	}

	/// <summary>
	/// Completes a redirect without a provider: a reward of amount 1 goes through the granted
	/// listener, and the offer-wall types also credit one unit of their currency as offer-wall
	/// points. Pending popups are queued afterwards.
	/// </summary>
	static void developer_resolve_incent_type_completed(IncentType incent_type)
	{
		if (IncentRequester == null)
		{
			return;
		}

		if (incent_type == IncentType.Tapjoy)
		{
			RewardInfo info = new RewardInfo("Tapjoy", "offer_wall", null, true, 1, null, null);
			on_incentivized_reward_granted_listener(ref info);
			CurrencyDelta currency_delta = new CurrencyDelta(CurrencyType.Premium, 1, CurrencySource.Debug);
			IncentivizeManager.add_offer_wall_points(currency_delta);
		}

		if (incent_type == IncentType.IronSource)
		{
			RewardInfo info = new RewardInfo("IronSource", "iron_source_offer_wall", null, true, 1, null, null);
			on_incentivized_reward_granted_listener(ref info);
			CurrencyDelta currency_delta = new CurrencyDelta(CurrencyType.CrateKey, 1, CurrencySource.Debug);
			IncentivizeManager.add_offer_wall_points(currency_delta);
		}

		if (incent_type == IncentType.Video)
		{
			RewardInfo info = new RewardInfo("RandomVideoProvider", s_video_placement, null, false, 1, null, null);
			on_incentivized_reward_granted_listener(ref info);
		}

		PopupManager.queue_pending_popups(UISource.UIManagerDebug, UI_REFRESH_RATE);
	}
	/// <summary>
	/// Counterpart for a declined offer: a zero-amount result with a decline reason goes through
	/// the failed listener.
	/// </summary>
	static void developer_resolve_incent_type_failed(IncentType incent_type)
	{
		if (IncentRequester == null)
		{
			return;
		}

		if (incent_type == IncentType.Tapjoy)
		{
			RewardInfo info = new RewardInfo("Tapjoy", "offer_wall", null, true, 0, "debug user decline", null);
			on_incentivized_reward_failed_listener(ref info);
		}

		if (incent_type == IncentType.IronSource)
		{
			RewardInfo info = new RewardInfo("IronSource", "iron_source_offer_wall", null, true, 0, "debug user decline", null);
			on_incentivized_reward_failed_listener(ref info);
		}

		if (incent_type == IncentType.Video)
		{
			RewardInfo info = new RewardInfo("RandomVideoProvider", s_video_placement, null, false, 0, "debug user decline", null);
			on_incentivized_reward_failed_listener(ref info);
		}

		PopupManager.queue_pending_popups(UISource.UIManagerDebug, UI_REFRESH_RATE);
	}

	/// Coroutines
	static IEnumerator scroll_to_beginning_coroutine()
	{
		HabitatType habitat_type = LineageManager.get_habitat_type_first();
		ScreenMap screen = ScreenManager.get<ScreenMap>();

		IsWaitingForMap = true;
		HUD.Toaster.dismiss(UISource.UIManagerScrollToBegining);
		disable_input(screen);
		screen.disable_input(screen);

		screen.scroll_to_habitat(habitat_type, () =>
		{
			IsWaitingForMap = false;
		});

		do
		{
			yield return WAIT_FOR_UI_REFRESH;
		}
		while (IsWaitingForMap);

		HUD.Toaster.show(UISource.UIManagerScrollToBegining);
		enable_input(screen);
		screen.enable_input(screen);
		s_coroutine_scroll_to_beginning = null;
	}
	/// <summary>
	/// Counts down 15 s of frame time, stopping early once the requester is answered and cleared.
	/// If a video is still pending at the end, the video-not-ready popup is flagged. The spinner is
	/// then hidden, and pending popups are queued only when none is already showing.
	/// </summary>
	static IEnumerator web_redirect_timeout_coroutine()
	{
		web_redirect_ux_show();
		float timeout = WEB_REDIRECT_TIMEOUT;
		while (timeout > 0 && IncentRequester != null)
		{
			yield return null;
			timeout -= Time.deltaTime;
		}
		
		// Timeout without feedback - Assume no video-ad provided - Show message
		if (IncentRequester != null && s_pending_incent_type == IncentType.Video)
		{
			s_pending_incent_type = IncentType.Invalid;
			PopupVideoNotReady.IsPending = true;
		}

		web_redirect_ux_dismiss();
		if (PopupManager.is_any_active(false))
		{
			yield break; /* EXIT */
		}

		PopupManager.queue_pending_popups(UISource.UIManagerWebTimeout, UI_REFRESH_RATE);
	}

	/// <summary>
	/// Editor-only path: maps the exact title and message of the confirmation popups from the
	/// offer-wall and video shows to a completed result of the matching incent type.
	/// </summary>
	static void developer_on_popup_confirmation_confirm_listener(string title, string message)
	{
		if (title == "Currency Premium Offer Wall" && message =="Did you complete\nan offer?")
		{
			developer_resolve_incent_type_completed(IncentType.Tapjoy);
		}
		else if (title == "Crate Key Offer Wall" && message =="Did you complete\nan offer?")
		{
			developer_resolve_incent_type_completed(IncentType.IronSource);
		}
		else if (title == "Video Ad" && message =="Did you watch\nthe video ad?")
		{
			developer_resolve_incent_type_completed(IncentType.Video);
		}
	}
	/// <summary>
	/// Maps the same confirmation popups, when declined, to a failed result.
	/// </summary>
	static void developer_on_popup_confirmation_decline_listener(string title, string message)
	{
		if (title == "Currency Premium Offer Wall" && message =="Did you complete\nan offer?")
		{
			developer_resolve_incent_type_failed(IncentType.Tapjoy);
		}
		else if (title == "Crate Key Offer Wall" && message =="Did you complete\nan offer?")
		{
			developer_resolve_incent_type_failed(IncentType.Tapjoy);
		}
		else if (title == "Video Ad" && message =="Did you watch\nthe video ad?")
		{
			developer_resolve_incent_type_failed(IncentType.Video);
		}
	}
	/// <summary>
	/// Ignored outside play mode. While a unit test suite runs, errors are dismissed at once
	/// instead of covering the screen.
	/// </summary>
	static void on_error_enqueue_listener(ErrorManager.Error error)
	{
		if (!Application.isPlaying)
		{
			return;
		}

		if (UnitTestManager.IsSuiteRunning)
		{
			ErrorManager.dismiss();
		}
		else
		{
			show_error(ErrorManager.peek());
		}
	}
	static void on_festival_state_changed_listener()
	{
		localize_managers();
	}
	static void on_iap_purchase_failed_listener(string offer_id)
	{
		// Stops watching the failed offer; the waiting UI stays disabled until a success or the
		// timeout re-enables it.
		s_pending_product_iap.RemoveAll(x => x.OfferID == offer_id);
	}
	/// <summary>
	/// Acts only when a UI is registered: it disables that UI, shows the spinner, and schedules a
	/// re-enable after 15 s in case no result arrives.
	/// </summary>
	static void on_iap_purchase_initiated_listener(string offer_id)
	{
		if (s_pending_product_iap_ui != null)
		{
			s_pending_product_iap_ui.disable_input(s_pending_product_iap_ui);
			web_redirect_ux_show();
			ManagerSingleton<UIManager>.wait_to_call(on_wait_to_resolve_pending_iap_timeout, ref s_wait_to_resolve_iap_timeout, WEB_REDIRECT_TIMEOUT);
		}
	}
	/// <summary>
	/// The requester is captured before enable_input_pending_iap_ui clears the slot. Metadata is
	/// taken from the watch list, or built from ProductManager with a UIManagerIAP source. A
	/// subscription bought from the collect popup shows nothing more; other popup requesters are
	/// dismissed before the success popup.
	/// </summary>
	static void on_iap_purchase_successful_listener(IAPOffer offer)
	{
		UIBase ui_requester = s_pending_product_iap_ui;
		enable_input_pending_iap_ui();
		
		if (offer == null)
		{
			return;
		}

		ProductMetaData product_meta_data = s_pending_product_iap.Find(x => x.OfferID == offer.OfferID);
		if (product_meta_data == null)
		{
			ProductIAP product_iap = (ProductIAP)ProductManager.get_product(offer);
			product_meta_data = new ProductMetaData(product_iap, UISource.UIManagerIAP);
		}

		s_pending_product_iap.RemoveAll(x => x.OfferID == offer.OfferID);
		if (String.IsNullOrEmpty(product_meta_data.OfferID))
		{
			return;
		}

		if (ui_requester != null)
		{
			if (product_meta_data.Product is ProductSubscription && ui_requester is PopupCurrencyPremiumSubscriptionCollect)
			{
				return;
			}
			else if (ui_requester is PopupBase)
			{
				ui_requester.dismiss(UISource.UIManagerIAP);
			}
		}
		
		if (product_meta_data.Product is ProductSubscription)
		{
			PopupManager.show<PopupCurrencyPremiumSubscriptionCollect>(product_meta_data.UISource);
		}
		else if (product_meta_data.Product is ProductCurrencyPremium)
		{
			PopupManager.show<PopupPurchaseSuccessful>(product_meta_data.Product as ProductCurrencyPremium, product_meta_data.Amount, product_meta_data.UISource);
		}
	}
	/// <summary>
	/// Any ad close ends the redirect and its spinner, whatever the result.
	/// </summary>
	static void on_incentivized_dismissed_listener(string placement_alias, string placement_id)
	{
		stop_incent_timeout();
	}
	/// <summary>
	/// When the requester accepts the result, nothing else happens. Otherwise a pending video flags
	/// the video-not-ready popup, and queued popups are shown shortly after.
	/// </summary>
	static void on_incentivized_display_failed_listener(string placement_alias, string placement_id)
	{
		if (inform_incent_redirect_requester())
		{
			return;
		}

		if (s_pending_incent_type == IncentType.Video)
		{
			s_pending_incent_type = IncentType.Invalid;
			PopupVideoNotReady.IsPending = true;
		}

		PopupManager.queue_pending_popups(UISource.UIManagerIncentivizedDisplayFailed, UI_REFRESH_RATE);
	}
	static void on_incentivized_reward_failed_listener(ref RewardInfo info)
	{
		if (inform_incent_redirect_requester())
		{
			return;
		}

		if (s_pending_incent_type == IncentType.Video)
		{
			s_pending_incent_type = IncentType.Invalid;
			PopupVideoNotReady.IsPending = true;
		}

		PopupManager.queue_pending_popups(UISource.UIManagerIncentivizedRewardFailed, UI_REFRESH_RATE);
	}
	/// <summary>
	/// An amount of zero or less counts as a failure unless a made-up fallback reward is pending. A
	/// positive amount is passed to the requester as points.
	/// </summary>
	static void on_incentivized_reward_granted_listener(ref RewardInfo info)
	{
		if (info.m_reward_amount <= 0 && !s_has_fallback_video_reward)
		{
			RewardInfo new_info = new RewardInfo(info.m_provider_name, info.m_placement_alias, info.m_placement_id, info.m_is_offerwall, 0, "Reward was 0", null);
			on_incentivized_reward_failed_listener(ref new_info);
			return;
		}

		int points = info.m_reward_amount;
		inform_incent_redirect_requester(points);
		PopupManager.queue_pending_popups(UISource.UIManagerIncentivizedRewardGranted, UI_REFRESH_RATE);
	}
	/// <summary>
	/// The Android back key plays the dismiss sound, then follows navigate_backwards' priority
	/// order.
	/// </summary>
	static void on_input_back_button_listener()
	{
		if (IsLoading || ScreenManager.IsInstantiating)
		{
			return;
		}

		SoundManager.play_sound(SoundType.UIButtonDismiss, 0f);
		navigate_backwards();
	}
	/// <summary>
	/// Opens settings only when nothing is in front of the idle map and the top HUD accepts input.
	/// </summary>
	static void on_input_menu_button_listener()
	{
		if (IsLoading || ScreenManager.IsInstantiating)
		{
			return;
		}

		if (HUD.Top.IsInputDisabled ||
			PopupManager.is_any_active(false) ||
			TutorialManager.is_any_active() ||
			!ScreenMap.IsMapIdle)
		{
			return;
		}

		SoundManager.play_sound(SoundType.UIButtonDismiss, 0f);
		ScreenManager.show<ScreenSettings>(UISource.AndroidButtonMenu);
	}
	static void on_lineage_changed_listener(LineageType previous_lineage_type, LineageType new_lineage_type)
	{
		localize_managers();
	}
	/// <summary>
	/// On resume during a video that started at least 14.9 s ago with no result, it assumes the
	/// video was watched. It ends the timeout but keeps the spinner, flags the fallback, and grants
	/// a reward of 1 after 2 s. For example, a start at 100.0 s and a resume at 116.2 s gives 16.2
	/// and grants; a resume at 110 s does nothing.
	/// </summary>
	static void on_main_unpause_listener()
	{
		if (IncentRequester == null)
		{
			return;
		}

		if (s_pending_incent_type != IncentType.Video)
		{
			return;
		}

		if (Time.realtimeSinceStartup - s_video_time_start < 14.9f)
		{
			return;
		}
		
		if (IncentRequester == null)
		{
			s_has_fallback_video_reward = false;
			return;
		}

		if (s_has_fallback_video_reward)
		{
			return;
		}

		stop_incent_timeout(false);
		s_has_fallback_video_reward = true;
		ManagerSingleton<UIManager>.wait_to_call(on_wait_to_create_video_reward, ref s_wait_to_create_video_reward, 2.0f);
	}
	/// <summary>
	/// A dismissed popup schedules an unpause, which still waits until no popup, tutorial or map
	/// motion remains.
	/// </summary>
	static void on_popup_dismiss_listener(PopupBase popup)
	{
		wait_to_unpause_widget_board();
	}
	static void on_player_level_changed_listener(int level_previous, int level_new)
	{
		pause_widget_board();
	}
	static void on_popup_show_listener(PopupBase popup)
	{
		pause_widget_board();
	}
	/// <summary>
	/// World flyoffs come back only after the last screen closes.
	/// </summary>
	static void on_screen_dismiss_listener(ScreenBase screen)
	{
		if (!ScreenManager.is_any_active())
		{
			FlyoffManager.toggle_depth(FlyoffDepth.World, true);
		}
	}
	/// <summary>
	/// Returning to the map schedules an unpause of the widget board; any other screen pauses it.
	/// </summary>
	static void on_screen_show_listener(ScreenBase screen)
	{
		if (screen is ScreenMap)
		{
			wait_to_unpause_widget_board();
		}
		else
		{
			pause_widget_board();
		}
	}
	static void on_screen_map_load_start_listener()
	{
		show_loading_text();
	}
	static void on_screen_map_load_complete_listener()
	{
		dismiss_loading_text();
	}
	/// <summary>
	/// On release, a tap effect is spawned at the world point of the last touch, as seen by the 2D
	/// camera.
	/// </summary>
	static void on_touch_listener(GameObject game_object, bool is_pressed)
	{
		if (!is_pressed)
		{
			Vector3 world_point = Camera2D.ScreenToWorldPoint(UICamera.lastEventPosition);
			VisualEffectsManager.spawn(VisualEffectType.TapInterface, world_point);
		}
	}
	static void on_tournament_assign_league_listener()
	{
		cache_localization();
	}
	static void on_tournament_enroll_listener()
	{
		cache_localization();
	}
	static void on_tournament_state_changed_listener()
	{
		cache_localization();
	}
	static void on_tutorial_dismiss_listener(TutorialBase tutorial)
	{
		wait_to_unpause_widget_board();
	}
	static void on_tutorial_show_listener(TutorialBase tutorial)
	{
		pause_widget_board();
	}
	/// <summary>
	/// Has the UIBase owning the pressed button re-check its disable-input requests, then plays the
	/// unavailable sound.
	/// </summary>
	static void on_unavailable_button_listener()
	{
		if (UIButton.current == null)
		{
			return; /* EXIT */
		}

		UIBase ui_base = NGUITools.FindInParents<UIBase>(UIButton.current.transform);
		if (ui_base != null)
		{
			ui_base.validate_disable_input_requests();
		}

		SoundManager.play_sound(SoundType.UIButtonUnavailable, 0f);
	}
	static void on_video_event_state_changed_listener()
	{
		cache_localization();
	}

	/// <summary>
	/// NGUI sends this when the language changes. It is ignored before load_language has run; after
	/// that, strings are rebuilt behind the loading panel, which hides again after 1 s.
	/// </summary>
	void OnLocalize()
	{
		if (!s_is_language_loaded)
		{
			return;
		}

		StringCache.setup();
		show_loading_text();
		localize_managers();
		ManagerSingleton<UIManager>.wait_to_call(on_wait_to_dismiss_loading_text, ref s_wait_to_dismiss_loading_text, 1f);
	}

	/// <summary>
	/// The loading panel is visible and opaque from the first frame, and its dismiss tween is
	/// disabled so it only plays from dismiss_loading_text.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();
		NGUITools.SetActive(m_panel_loading, true);
		m_panel_loading.alpha = 1f;
		m_tween_loading_dismiss.enabled = false;
		UIHelper.set_value(m_loading_label, StringCache.get_loading_screen_string());
	}
}
