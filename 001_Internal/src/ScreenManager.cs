/*
 * Keeps one instance per screen type and a stack of shown screens, and drives navigation between
 * them. show<T> shows a cached screen directly. Otherwise it starts instantiate_coroutine, which
 * covers the load with a transition overlay or a loading background, loads the prefab
 * synchronously or through request_coroutine, caches it in s_screens and then shows it. Each
 * screen that starts showing reports to on_screen_show_start, which dismisses or tombstones the
 * previous top and pushes the new screen; on_screen_dismiss_listener pops it, then resurrects the
 * next screen or schedules the map. Game events mark cached screens dirty or queue level-up
 * screens, which show_pending_screens displays once nothing blocks them. The stack only fills
 * after setup has registered the show hook.
 */
#define LOG_IGNORE_LOG_FRAME_LIMIT
#define LOG_ENABLED

using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ScreenManager : ManagerSingleton< ScreenManager >
{
    // Core App which are never purged from memory after a play session
    private static List< Type > CORE_SCREENS = new List< Type >() { typeof( ScreenAnimalCollection ), typeof(ScreenAnimalGacha), typeof( ScreenMap ), typeof( ScreenSettings ), typeof( ScreenShop ) };
    /// <summary>
    /// Maps a screen type to the key of the title shown on the transition overlay while that screen
    /// loads; types with no key here load behind the faded loading background instead.
    /// </summary>
    private static Dictionary< Type, string > TITLE_LOCALIZATION_KEY = new Dictionary< Type, string > { { typeof( ScreenAnimalCollection ), "TITLE_ANIMAL_COLLECTION" }, { typeof( ScreenAnimalGacha ), "TITLE_ANIMAL_GACHA" }, { typeof( ScreenFestivalObjectives ), "TITLE_FESTIVAL_CONCLUDING" }, { typeof( ScreenQuests ), "TITLE_QUEST" }, { typeof( ScreenPerks ), "TITLE_PERKS" }, { typeof( ScreenShop ), "TITLE_SHOP" } };

    // Data
    [SerializeField]
    private Transform m_screens_root = null;

    [SerializeField]
    private ScreenMap m_screen_map = null;

    [SerializeField]
    private ScreenTransition m_screen_transition = null;

    /// <summary>
    /// Source given to the latest queue_pending_screens call; each retry reuses it, and a later
    /// call overwrites it.
    /// </summary>
    private static UISource s_pending_source = UISource.Invalid;

    // Static coroutines
    private static Coroutine s_coroutine_go_back = null;
    /// <summary>
    /// Handles read by IsInstantiating; each coroutine sets its own handle back to null when it
    /// finishes.
    /// </summary>
    private static Coroutine s_coroutine_instantiate = null;
    private static Coroutine s_coroutine_request = null;

    // Static dictionary and stack of screens
    private static Dictionary< Type, ScreenBase > s_screens = new Dictionary< Type, ScreenBase >();
    /// <summary>
    /// Screens in the order they started showing; the last entry is the top. s_screens holds one
    /// cached instance per type, and this file never removes entries from it.
    /// </summary>
    private static List< ScreenBase > s_screen_stack = new List< ScreenBase >();

    // Static members
    private static Coroutine s_wait_to_show = null;

    /// <summary>
    /// Handle for the delayed show_pending_screens call, passed by ref to wait_to_call.
    /// </summary>
    private static Coroutine s_wait_to_show_pending_screens = null;

    // Properties
    public static bool IsAsyncForced
    {
        get;
        set;
    }

    public static bool IsTransitionEnabled
    {
        get;
        set;
    }

    /// <summary>
    /// True while a screen is being instantiated or its prefab is loading; show and
    /// show_if_instantiated drop their calls while this holds, rather than queueing them.
    /// </summary>
    public static bool IsInstantiating
    {
        get
        {
            return s_coroutine_instantiate != null || s_coroutine_request != null;
        }
    }

    /// <summary>
    /// Reports whether the transition overlay itself is active, not whether any screen is
    /// mid-animation.
    /// </summary>
    public static bool IsTransitionActive
    {
        get
        {
            return ZooHelper.is_active( ManagerSingleton<ScreenManager>.Data.m_screen_transition );
        }
    }

	// Procedures
	public static void setup()
	{
		// add_listeners unsubscribes first, so calling setup again does not double-subscribe the
		// handlers.
		add_listeners();

		IsAsyncForced = false;
		IsTransitionEnabled = true;
       
        // Every screen that starts showing calls on_screen_show_start, and that is the only place
        // screens are pushed onto the stack.
        ScreenBase.register_on_show( on_screen_show_start );

		// Setup built-in screens
		ScreenMap screen_map = ManagerSingleton< ScreenManager >.Data.m_screen_map;

		if ( screen_map != null )
		{
			UIHelper.set_parent( screen_map, ManagerSingleton< ScreenManager >.Data.m_screens_root );
			// Caching the built-in map means show<ScreenMap> never has to instantiate it.
			s_screens[ typeof( ScreenMap ) ] = screen_map;
		}

		ScreenTransition screen_transition = ManagerSingleton< ScreenManager >.Data.m_screen_transition;

		if ( screen_transition != null )
		{
			// The transition overlay is parented under the same root, but it is not cached as a
			// screen or pushed onto the stack.
			UIHelper.set_parent( screen_transition, ManagerSingleton< ScreenManager >.Data.m_screens_root );
		}
    }

    /// <summary>
    /// Searches from the bottom of the stack and returns the first screen that is of type T
    /// (subclasses included) and is idle or showing; screens in any other state are skipped.
    /// Returns null when nothing matches.
    /// </summary>
    public static T get< T >() where T : ScreenBase
    {
        int screen_count = s_screen_stack.Count;
        for ( int i = 0; i < screen_count; ++i )
        {
            T sceen = s_screen_stack[ i ] as T;

            if ( sceen == null )
            {
                continue;
            }

            if ( sceen.IsIdle ||
                 sceen.IsShowInProgress )
            {
                return sceen;
            }
        }

        return null;
    }

    /// <summary>
    /// Only a ScreenAnimalLevelUp carries an animal; any other screen, or null, gives null.
    /// </summary>
    public static Animal get_animal( ScreenBase screen )
    {
        ScreenAnimalLevelUp screen_animal_levelup = screen as ScreenAnimalLevelUp;
        if ( screen_animal_levelup != null )
        {
            return screen_animal_levelup.Animal;
        }

        return null;
    }

    public static void go_back_to< T >( params object[] args ) where T : ScreenBase
    {
        go_back_to< T >( null, args );
    }

    public static void go_back_to< T >( Action on_complete, params object[] args ) where T : ScreenBase
    {
        // Passing the handle by ref lets on_screen_dismiss_listener see that a go-back is running
        // and hold back its own resurrect and map logic.
        start_coroutine( go_back_coroutine< T >( on_complete, args ), ref s_coroutine_go_back );
    }

    /// <summary>
    /// Compares exact runtime types, so unlike is_active&lt;T&gt; a subclass of the given type does
    /// not count.
    /// </summary>
    public static bool is_active( Type type )
    {
        int screen_count = s_screen_stack.Count;
        for ( int i = 0; i < screen_count; ++i )
        {
            ScreenBase screen = s_screen_stack[ i ];

            if ( screen == null || screen.GetType() != type )
            {
                continue;
            }

            if ( screen.IsIdle ||
                 screen.IsShowInProgress )
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Uses an 'as' cast, so subclasses of T count; only screens that are idle or showing are
    /// treated as active.
    /// </summary>
    public static bool is_active< T >() where T : ScreenBase
    {
        int screen_count = s_screen_stack.Count;
        for ( int i = 0; i < screen_count; ++i )
        {
            T sceen = s_screen_stack[ i ] as T;

            if ( sceen == null )
            {
                continue;
            }

            if ( sceen.IsIdle ||
                 sceen.IsShowInProgress )
            {
                return sceen;
            }
        }

        return false;
    }

    /// <summary>
    /// Counts a screen of any type as active if it is idle or still showing.
    /// </summary>
    public static bool is_any_active()
    {
        int screen_count = s_screen_stack.Count;
        for ( int i = 0; i < screen_count; ++i )
        {
            ScreenBase sceen = s_screen_stack[ i ];
            
            if ( sceen == null ) 
            {
                continue;
            }

            if ( sceen.IsIdle ||
                 sceen.IsShowInProgress )
            {
                return true;
            }
        }

        return is_active< ScreenBase >();
    }

    public static bool is_any_active< T, U >()
        where T :
            ScreenBase
        where U :
            ScreenBase
    {
        return is_active< T >() ||
               is_active< U >();
    }

    public static bool is_any_active< T, U, V >()
        where T :
            ScreenBase
        where U :
            ScreenBase
        where V :
            ScreenBase
    {
        return is_active< T >() ||
               is_active< U >() ||
               is_active< V >();
    }

    public static bool is_any_active< T, U, V, W >()
        where T :
            ScreenBase
        where U :
            ScreenBase
        where V :
            ScreenBase
        where W :
            ScreenBase
    {
        return is_active< T >() ||
               is_active< U >() ||
               is_active< V >() ||
               is_active< W >();
    }

    /// <summary>
    /// Any screen mid-transition counts, and so does an instantiation or prefab request that is
    /// still running.
    /// </summary>
    public static bool is_any_transitioning()
    {
        if ( IsInstantiating )
        {
            return true;
        }

        int screen_count = s_screen_stack.Count;
        for ( int i = 0; i < screen_count; ++i )
        {
            ScreenBase screen = s_screen_stack[ i ];
            
            if ( screen == null ) 
            {
                continue;
            }

            if ( screen.IsTransitioning )
            {
                return true;
            }
        }

        return false;
    }

    public static bool is_core_screen( ScreenBase screen )
    {
        if ( screen == null )
        {
            return false;
        }

        return is_core_screen( screen.GetType() );
    }

    /// <summary>
    /// Core screens replace the previous top screen when shown, instead of stacking on top of it;
    /// see on_screen_show_start.
    /// </summary>
    public static bool is_core_screen( Type type )
    {
        if ( type == null )
        {
            return false;
        }

        return CORE_SCREENS.Contains( type );
    }

    public static bool is_core_screen< T >() where T : ScreenBase
    {
        return is_core_screen( typeof( T ) );
    }

    /// <summary>
    /// Reports whether the top screen asks for the perk currency display; an empty stack or a null
    /// top gives false. The three methods below do the same for the other currency flags.
    /// </summary>
    public static bool is_currency_perk_requested()
    {
        ScreenBase screen = s_screen_stack.last();
        if( screen == null || screen.PullPerk == false )
        {
            return false;
        }

        return screen.PullPerk;
    }

    public static bool is_currency_premium_requested()
    {
        ScreenBase screen = s_screen_stack.last();
        if( screen == null || screen.PullPremium == false )
        {
            return false;
        }

        return screen.PullPremium;
    }

    public static bool is_currency_soft_requested()
    {
        ScreenBase screen = s_screen_stack.last();
        if( screen == null || screen.PullSoft == false )
        {
            return false;
        }

        return screen.PullSoft;
    }

    public static bool is_currency_xp_requested()
    {
        ScreenBase screen = s_screen_stack.last();
        if( screen == null || screen.PullXP == false )
        {
            return false;
        }

        return screen.PullXP;
    }

    /// <summary>
    /// True once a screen of exactly type T has been cached, whether or not it is showing.
    /// </summary>
    public static bool is_instantiated< T >()
        where T :
            ScreenBase
    {
        return s_screens.ContainsKey( typeof( T ) );
    }

    /// <summary>
    /// True if any stacked screen is a T, whatever state it is in, tombstoned ones included.
    /// </summary>
    public static bool is_on_stack< T >()
        where T :
            ScreenBase
    {
        for ( int i = 0; i < s_screen_stack.Count; ++i )
        {
            T screen = s_screen_stack[ i ] as T;
            if ( screen != null )
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Delegates to the top screen, whose return value says whether it handled the back action; an
    /// empty stack returns false.
    /// </summary>
    public static bool navigate_backwards()
    {
        ScreenBase screen = s_screen_stack.last();
        if ( screen == null )
        {
            return false;
        }

        return screen.navigate_backwards();
    }

    public override void on_stop_all_coroutines()
    {
        base.on_stop_all_coroutines();

        // Clears the handles because stopping every coroutine leaves them pointing at dead
        // coroutines, which would keep IsInstantiating true and block show<T>.
        s_coroutine_go_back = null;
        s_coroutine_instantiate = null;
        s_coroutine_request = null;
        s_wait_to_show = null;
    }

    public static void queue_pending_screens( UISource source, float delay = 0.1f )
    {
        s_pending_source = source;
        // Handing the handle over by ref lets the delayed call be tracked; the callback clears it
        // before it runs.
        wait_to_call( on_wait_to_show_pending_screens, ref s_wait_to_show_pending_screens, delay );
    }

    public static void show< T >( params object[] args ) where T : ScreenBase
    {
        // The source is read from the arguments here, but the screen receives the original args
        // unchanged.
        UISource source = ZooHelper.get_enum( args, UISource.Invalid );

        if ( IsInstantiating )
        {
            return;
        }

        ScreenBase screen = null;
        if ( !s_screens.TryGetValue( typeof( T ), out screen ) )
        {
            // invoke_show runs once loading finishes and shows the screen, or does nothing if it
            // could not be created.
            start_coroutine( instantiate_coroutine< T >( invoke_show, args ), ref s_coroutine_instantiate );
        }
        else
        {
            // Sets the HUD overlay and dismisses popups before show for a cached screen;
            // on_screen_show_start repeats the same steps for every screen that begins to show.
            HUD.Bottom.toggle_board_overlay( screen.IsWidgetBoardOverlaid );

            // Launched externally from a widget in the hud
            if ( screen.DismissAllPopups == true )
            {
                PopupManager.dismiss_all();
            }

            screen.show( args );
        }
    }

    private static void invoke_show( ScreenBase screen, object[] args )
    {
        if ( screen != null )
        {
            screen.show( args );
        }
    }

    /// <summary>
    /// Unlike show&lt;T&gt;, this never loads a screen: an uncached type or a running instantiation
    /// simply drops the call.
    /// </summary>
    public static void show_if_instantiated< T >( params object[] args )
        where T :
            ScreenBase
    {
        if ( IsInstantiating )
        {
            return;
        }

        ScreenBase screen = null;
        if ( !s_screens.TryGetValue( typeof( T ), out screen ) )
        {
            return;
        }

        screen.show( args );
    }

    /// <summary>
    /// Passes the requester to the top screen's enable_input or disable_input; returns false only
    /// when the stack is empty.
    /// </summary>
    public static bool toggle_input_top_screen( MonoBehaviour requester, bool enable )
    {
        if ( s_screen_stack.Count > 0 )
        {
            ScreenBase screen = s_screen_stack.last();
            if ( enable )
            {
                screen.enable_input( requester );
            }
            else
            {
                screen.disable_input( requester );
            }
            return true;
        }

        return false;
    }

    /// <summary>
    /// A tombstoned top screen is covered by another one on the way, so it is reported as no active
    /// screen.
    /// </summary>
    public static ScreenBase get_active()
    {
        ScreenBase screen = s_screen_stack.last();
        if ( screen == null || screen.IsTombstoned )
        {
            return null;
        }

        return screen;
    }

    // Private and Protected
    private static void add_listeners()
    {
        remove_listeners();

        Animal.on_animal_acquired_event += on_animal_acquired_listener;
        Animal.on_animal_habitat_changed_event += on_animal_habitat_changed_listener;
        Animal.on_animal_level_changed_event += on_animal_level_changed_listener;
        AnimalManager.on_animal_donation_event += on_animal_donation_listener;
        PlayerManager.on_player_level_changed_event += on_player_level_changed_listener;
        PopupBase.on_popup_dismiss_event += on_popup_dismiss_listener;
        ScreenBase.on_screen_dismiss_event += on_screen_dismiss_listener;
    }

    private static void remove_listeners()
    {
        Animal.on_animal_acquired_event -= on_animal_acquired_listener;
        Animal.on_animal_habitat_changed_event -= on_animal_habitat_changed_listener;
        Animal.on_animal_level_changed_event -= on_animal_level_changed_listener;
        AnimalManager.on_animal_donation_event -= on_animal_donation_listener;
        PlayerManager.on_player_level_changed_event -= on_player_level_changed_listener;
        PopupBase.on_popup_dismiss_event -= on_popup_dismiss_listener;
        ScreenBase.on_screen_dismiss_event -= on_screen_dismiss_listener;
    }

    /// <summary>
    /// During an active festival the festival objectives screen gets a formatted title naming the
    /// festival type. Other types look up their key, for example ScreenQuests gives
    /// Localization.Get("TITLE_QUEST"); types with no entry pass a null key.
    /// </summary>
    private static string get_transition_title( Type type )
    {
        if ( type == typeof( ScreenFestivalObjectives ) &&
             FestivalManager.FeatureState == FeatureState.Active )
        {
            return Localization.Format( "TITLE_FESTIVAL_PRIZES", StringCache.DISPLAY_NAMES_FESTIVAL_TYPE[ FestivalManager.ActiveFestivalType ] );
        }

        string localization_key = null;
        TITLE_LOCALIZATION_KEY.TryGetValue( type, out localization_key );

        return Localization.Get( localization_key );
    }

    /// <summary>
    /// Returns the cached instance if there is one. Otherwise it creates the prefab, parents it
    /// under the screens root and caches it. A failed creation returns null and caches nothing, so
    /// a later show tries again.
    /// </summary>
    private static ScreenBase instantiate< T >()
        where T :
            ScreenBase
    {
        ScreenBase screen = null;
        if ( s_screens.TryGetValue( typeof( T ), out screen ) )
        {
            return screen;
        }

        screen = UIPrefabReferences.instantiate< T >();
        if ( screen == null )
        {
            return null;
        }

        UIHelper.set_parent( screen, ManagerSingleton< ScreenManager >.Data.m_screens_root );
        s_screens[ typeof( T ) ] = screen;

        return screen;
    }

    private static void on_wait_to_show< T >() where T : ScreenBase
    {
        // Clears the handle before showing, so on_screen_show_start has nothing left to stop.
        s_wait_to_show = null;
        show< T >( UISource.ScreenManager );
    }

    private static void on_wait_to_show_pending_screens()
    {
        s_wait_to_show_pending_screens = null;
        // A blocked attempt retries after one second with the same source, and keeps retrying
        // until show_pending_screens returns true.
        if ( !show_pending_screens( s_pending_source ) )
        {
            queue_pending_screens( s_pending_source, 1f );
        }
    }

    /// <summary>
    /// Marks a cached screen dirty only while it is not active; uncached screens and active screens
    /// are left untouched.
    /// </summary>
    private static void set_dirty< T >()
        where T :
            ScreenScrollable
    {
        ScreenBase screen = null;
        if ( !s_screens.TryGetValue( typeof( T ), out screen ) )
        {
            return;
        }

        ScreenScrollable screen_scrollable = screen as T;
        if ( screen_scrollable != null &&
             !ZooHelper.is_active( screen_scrollable ) )
        {
            screen_scrollable.set_dirty();
        }
    }

    /// <summary>
    /// Returns false while anything blocks a pending screen: game not ready, paused or loading the
    /// map, a purchase or incentive in progress, popups or tutorials up, screens transitioning, or
    /// the map not idle. Any other case returns true. Example: a popup still shown returns false,
    /// so the caller requeues with a 1 second delay.
    /// </summary>
    private static bool show_pending_screens( UISource source )
    {
        if ( !Main.IsGameInitialized ||
             Main.IsPaused ||
             ScreenMap.IsLoading )
        {
            return false;
        }

        if ( UIManager.IsPurchasePending ||
             UIManager.IncentRequester != null )
        {
            return false;
        }

        if ( PopupManager.is_any_active() ||
             PopupManager.is_any_transitioning() ||
             TutorialManager.is_any_active() )
        {
            return false;
        }
        if ( is_any_transitioning() )
        {
            return false;
        }

        if ( ScreenMap.IsMapIdle == false )
        {
            return false;
        }

        // Show level up screens first
        if ( ScreenAnimalLevelUp.show_if_pending( source ) )
        {
            return true;
        }
        if ( ScreenPlayerLevelUp.show_if_pending( source ) )
        {
            return true;
        }
        return true;
    }

    private static void wait_to_show< T >() where T : ScreenBase
    {
        // Uses wait_to_call's default delay. Showing any screen before then stops s_wait_to_show,
        // which cancels this deferred show.
        wait_to_call( on_wait_to_show< T >, ref s_wait_to_show );
    }

    // Coroutines
    private static IEnumerator go_back_coroutine< T >( Action on_complete, params object[] args ) where T : ScreenBase
    {
        // Popups are dismissed first so none remain above the screens being unwound.
        PopupManager.dismiss_all();

        // Wait one frame to allow popups to dismiss
        yield return null;

        // Each pass asks the top screen to go back and then waits a frame. The loop re-reads the
        // top every time, so progress depends on dismissed screens leaving the stack through
        // on_screen_dismiss_listener.
        while ( s_screen_stack.Count > 0 )
        {
            ScreenBase screen = s_screen_stack.last();

            if ( screen.GetType() == typeof( T ) )
            {
                break;
            }

            // Return if back is disabled
            if ( !screen.navigate_backwards() )
            {
                // The handle is cleared on this early exit as well, so later dismissals resume
                // normal resurrect handling; on_complete is not called.
                s_coroutine_go_back = null;
                yield break;
            }

            yield return null;
        }

        // If T was never on the stack, or is not idle or showing, it is shown fresh, with one
        // frame of wait before on_complete.
        if ( !is_active< T >() )
        {
            show< T >( args );
            yield return null;
        }

        if ( on_complete != null )
        {
            on_complete();
        }

        s_coroutine_go_back = null;
    }

    private static IEnumerator instantiate_coroutine< T >( Action< ScreenBase, object[] > on_instantiated, object[] args ) where T : ScreenBase
    {
        Type type = typeof( T );
        string transition_title = get_transition_title( type );
        // The title decides the cover: a non-empty title uses the transition overlay and forces an
        // async load, while an empty one shows the faded loading background and the activity
        // indicator.
        bool is_transition = !string.IsNullOrEmpty( transition_title );

        if ( is_transition )
        {
            ManagerSingleton< ScreenManager >.Data.m_screen_transition.show( transition_title, UISource.ScreenManager );
        }
        else
        {
            UIManager.enable_faded_background< ScreenManager >( FadedBackgroundType.Loading );

            yield return start_activity_indicator_coroutine();
        }

        ScreenBase screen = null;
        // The screen may already have been cached, for example by a request that finished while
        // the cover was appearing.
        s_screens.TryGetValue( typeof( T ), out screen );

        if ( screen == null )
        {
            // Only one prefab request runs at a time, so this waits for any earlier one to finish
            // before starting its own.
            while ( s_coroutine_request != null )
            {
                yield return null;
            }

            ResourceID resource_id = UIPrefabReferences.get_resource_id< T >();
            if ( resource_id != null )
            {
                if ( IsAsyncForced || is_transition )
                {
                    resource_id.IsLoadedAsync = true;
                }

                if ( resource_id.IsLoadedAsync )
                {
                    // request_coroutine creates and caches the screen itself, which is why the
                    // screen is read again from s_screens after the wait.
                    start_coroutine( request_coroutine<T>( false ), ref s_coroutine_request );

                    while ( s_coroutine_request != null )
                    {
                        yield return null;
                    }
                }
                else
                {
                    screen = instantiate< T >();

                    if ( screen != null )
                    {
                        // The prefab request is cleared only after a successful instantiation.
                        ResourceManager.clear_request( resource_id );
                    }

                }
            }
        }

        s_screens.TryGetValue( typeof( T ), out screen );

        if ( on_instantiated != null )
        {
            // The callback is called even when the screen is still null; invoke_show ignores null.
            on_instantiated( screen, args );
        }

        // Both the loading background and the activity indicator are turned off whichever cover
        // was used; the transition overlay is not hidden here.
        UIManager.disable_faded_background< ScreenManager >( FadedBackgroundType.Loading );

        Handheld.StopActivityIndicator();

        s_coroutine_instantiate = null;
    }

    /// <summary>
    /// With is_preload the prefab is only loaded, under an activity indicator, and nothing is
    /// instantiated; otherwise the screen is created as soon as the request completes.
    /// </summary>
    private static IEnumerator request_coroutine< T >( bool is_preload ) where T : ScreenBase
    {
        if ( is_preload )
        {
            yield return start_activity_indicator_coroutine();
        }

        ResourceID resource_id = UIPrefabReferences.get_resource_id< T >();

        ResourceRequest request = ResourceManager.get_request( resource_id );
        // Reuses a request that is already in flight, so a screen that is being preloaded is not
        // requested twice.
        if ( request == null )
        {
            request = ResourceManager.request_prefab( resource_id );
        }

        if ( request != null )
        {
            while ( !request.isDone )
            {
                yield return null;
            }

            // Preload, we don't want to instantiate right away, but instead wait until the transition overlay is up
            if ( !is_preload )
            {
                ScreenBase screen = instantiate< T >();

                if ( screen != null )
                {
                    ResourceManager.clear_request( resource_id );
                }
            }
        }

        if ( is_preload )
        {
            Handheld.StopActivityIndicator();
        }

        // Cleared on every path, including when no request could be made, so
        // instantiate_coroutine's wait loop always ends.
        s_coroutine_request = null;
    }

    // Listeners
    private static void on_animal_acquired_listener( Animal animal )
    {
        set_dirty< ScreenAnimalCollection >();
    }

    private static void on_animal_donation_listener( Animal animal, CurrencyDelta currency_delta )
    {
        set_dirty< ScreenAnimalCollection >();
    }

    private static void on_animal_habitat_changed_listener( Animal animal, HabitatType habitat_type_previous, HabitatType habitat_type_new )
    {
        set_dirty< ScreenAnimalCollection >();
        // A habitat change affects both the collection and the map, so both are flagged.
        set_dirty< ScreenMap >();
    }

    private static void on_animal_level_changed_listener( AnimalLevelDelta animal_level_data )
    {
        // Records the level change for show_pending_screens to display once nothing blocks it.
        ScreenAnimalLevelUp.set_pending( animal_level_data );

        queue_pending_screens( UISource.ScreenManagerPlayerLevelChanged );
    }

    private static void on_player_level_changed_listener( int level_previous, int level_new )
    {
        ScreenPlayerLevelUp.set_pending( level_previous, level_new );
        // Refreshes the map only when this change crosses the habitat level requirement. Example:
        // with a requirement of 5, going from level 4 to 5 marks it dirty, while going from 5 to 6
        // does not.
        if ( level_previous < HabitatManager.PlayerLevelRequirement &&
             level_new >= HabitatManager.PlayerLevelRequirement )
        {
            set_dirty< ScreenMap >();
        }

        queue_pending_screens( UISource.ScreenManagerPlayerLevelChanged );
    }

    private static void on_popup_dismiss_listener( PopupBase popup )
    {
        // A dismissed popup may be what was blocking pending level-up screens, so they are tried
        // again.
        queue_pending_screens( UISource.ScreenManagerPopupDismiss );
    }

    private static void on_screen_dismiss_listener( ScreenBase screen )
    {
        // Screens that were never pushed, or that were already removed, are ignored, which makes
        // repeated dismiss events harmless.
        if ( screen == null || !s_screen_stack.Contains( screen ) )
        {
            return;
        }

        s_screen_stack.Remove( screen );

        // Automatically run a garbage collection after the screen is outside the transition range
        System.GC.Collect();

        // If we're going backwards via the stack based system and we've left pending screens
        // wait to navigate backwards until they're resolved
        if ( s_coroutine_go_back != null )
        {
            return;
        }

        // If there's more screens, resurrect the last one
        if ( s_screen_stack.Count > 0 )
        {
            // The new top was tombstoned when the dismissed screen covered it, and resurrect
            // brings it back.
            screen = s_screen_stack.last();
            screen.resurrect( UISource.ScreenManagerResurrect );
        }

        // If there's no screens left, show the map
        if ( s_screen_stack.Count == 0 )
        {
            // Wait before showing map
            wait_to_show< ScreenMap >();
        }
        else
        {
            // This could be a special case - such as ScreenProduct dismissing - where we had
            // messages waiting to redisplay
            queue_pending_screens( UISource.ScreenManagerPending );
        }
    }

    /// <summary>
    /// Runs when any screen starts showing and keeps the stack's rule that each screen appears
    /// once, with the showing screen last.
    /// </summary>
    private static void on_screen_show_start( ScreenBase screen )
    {
        if ( screen == null )
        {
            return;
        }

        FlyoffManager.skip_all();

        HUD.Bottom.toggle_board_overlay( screen.IsWidgetBoardOverlaid );

        // Launched externally from a widget in the hud
        if ( screen.DismissAllPopups == true )
        {
            PopupManager.dismiss_all();
        }

        // Cancels a deferred map show, since another screen has taken over.
        stop_coroutine( ref s_wait_to_show );

        ScreenBase previous_screen = s_screen_stack.last();
        if ( previous_screen != null && previous_screen != screen )
        {
            if ( is_core_screen( screen ) )
            {
                // A core screen replaces the previous top, which is dismissed with the new
                // screen's source; any other screen covers it, and the tombstoned screen stays on
                // the stack for later resurrection. Example: with [Map] stacked, showing
                // ScreenQuests tombstones the map and gives [Map, ScreenQuests].
                previous_screen.dismiss( screen.ShowSource );
            }
            else
            {
                previous_screen.tombstone();
            }
        }

        // Removing before adding moves a screen that is shown again to the top instead of
        // duplicating it.
        if ( s_screen_stack.Contains( screen ) )
        {
            s_screen_stack.Remove( screen );
        }

        s_screen_stack.Add( screen );
    }

    // Callbacks
	private void OnLocalize()
	{
        // Refreshes every stacked screen in stack order, tombstoned ones included, so covered
        // screens also pick up the new language.
        int count = s_screen_stack.Count;
        for ( int i = 0; i < count; ++i )
        {
            s_screen_stack[ i ].refresh();
        }
	}
}
