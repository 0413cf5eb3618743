/*
 * The opening step of the intro sequence: it waits for an idle map, then hides the board and
 * places the grand opening widget on the visitor center. register leaves the heartbeat
 * unsubscribed only when the completion check over TutorialIntro_00 and TutorialIntro_08 passes.
 * Otherwise each heartbeat calls unsubscribe_and_show until the map is idle; that call drops the
 * heartbeat and shows the step. On show, a coroutine polls each frame for the visitor center's map
 * widget and attaches the grand opening widget to its attach point.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// !!! IMPORTANT NOTE !!!
/// 
/// Any code within a Tutorial will NOT be obfuscated. All names will show up in the build.
/// </summary>

public class TutorialIntro_00 : TutorialBase
{
    public const int CANDY_LEVEL = 1;
    private Coroutine m_coroutine_grand_opening;

    #region initialize

    public static void register()
    {
        // check for completion first!
        if (TutorialManager.is_complete<TutorialIntro_00, //number 0
                                        TutorialIntro_08>()) //highest possible completion
        {
            return;
        }

        TutorialManager.on_tutorial_heartbeat_event += on_tutorial_heartbeat_listener;
    }

    #endregion

    #region tutorial

    protected override void on_show_start()
    {
        base.on_show_start();
        
        HUD.Bottom.toggle_board(false);

        ScreenMap screen_map = ScreenManager.get<ScreenMap>();
        // The map screen is fetched once and passed in; if it is null, the coroutine ends without
        // showing the grand opening widget.
        TimeHelper.start_coroutine(this, grand_opening_coroutine(screen_map), ref m_coroutine_grand_opening);
    }

    public override void on_stop_all_coroutines()
    {
        base.on_stop_all_coroutines();
        // After the base stops coroutines, the handle is cleared so it does not point at a stopped
        // grand opening coroutine.
        m_coroutine_grand_opening = null;
    }
    
    #endregion

    #region coroutines

    private IEnumerator grand_opening_coroutine(ScreenMap screen_map)
    {
        if (screen_map == null)
        {
            yield break;
        }

        WidgetScrollableMap widget_scrollable_map = null;
        // This polls once per frame with no limit until the visitor center widget exists; the
        // first check happens only after one frame has passed.
        while (widget_scrollable_map == null)
        {
            yield return null;

            widget_scrollable_map = screen_map.get_widget_scrollable(HabitatType.VisitorCenter);
        }

        WidgetGrandOpening.show_widget(widget_scrollable_map.AttachPointGrandOpening);

        m_coroutine_grand_opening = null;
    }

    #endregion

    #region listeners

    private static void on_tutorial_heartbeat_listener()
    {
        unsubscribe_and_show();
    }

    #endregion

    #region methods

    private static void unsubscribe_and_show()
    {
        // A map that is not idle leaves the heartbeat subscribed, so the next beat tries again.
        if (!ScreenMap.IsMapIdle)
        {
            return;
        }

        TutorialManager.on_tutorial_heartbeat_event -= on_tutorial_heartbeat_listener;

        // show the actual tutorial
        TutorialManager.show<TutorialIntro_00>();
    }

    #endregion
}
