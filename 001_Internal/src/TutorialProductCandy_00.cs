/*
 * First candy product step. It highlights the candy product button on the HUD and dismisses when
 * the candy product screen opens. Registration is skipped when is_complete reports the pair 00 and
 * 01 done. Otherwise a level-up screen dismiss or the heartbeat calls unsubscribe_and_show. That
 * method requires the product to be available, the player level to meet the ProductCandy
 * requirement, no pending level-up, and an idle UI, map and board. Before the base show logic
 * runs, on_show_start turns the board on through toggle_board(true).
 */
using System;

public class TutorialProductCandy_00 : TutorialInteractionHighlight
{
    public TutorialProductCandy_00()
    {
    }

    public static void register()
    {
        if (TutorialManager.is_complete<TutorialProductCandy_00, TutorialProductCandy_01>())
        {
            return;
        }
        ScreenBase.on_screen_dismiss_event += new Action<ScreenBase>(TutorialProductCandy_00.on_screen_dismiss_listener);
        TutorialManager.on_tutorial_heartbeat_event += new Action(TutorialProductCandy_00.on_tutorial_heartbeat_listener);
    }

    protected override void add_listeners()
    {
        base.add_listeners();
        ScreenBase.on_screen_show_event += new Action<ScreenBase>(this.on_screen_show_listener);
    }

    protected override void remove_listeners()
    {
        base.remove_listeners();
        ScreenBase.on_screen_show_event -= new Action<ScreenBase>(this.on_screen_show_listener);
    }

    protected override UnityEngine.Transform get_widget_transform()
    {
        return HUD.Bottom.TransformButtonProductCandy;
    }

    protected override void on_show_start()
    {
        // This runs ahead of base.on_show_start. Swapping the two lines would run the base show
        // logic with the board still in its previous state.
        HUD.Bottom.toggle_board(true);
        base.on_show_start();
    }

    private static void on_screen_dismiss_listener(ScreenBase screen)
    {
        if (screen is ScreenPlayerLevelUp)
        {
            TutorialProductCandy_00.unsubscribe_and_show();
        }
    }

    private void on_screen_show_listener(ScreenBase screen)
    {
        // Only the candy product screen counts; any other screen showing leaves the highlight up.
        if (screen is ScreenProductCandy)
        {
            this.dismiss(UISource.TutorialListener);
        }
    }

    private static void on_tutorial_heartbeat_listener()
    {
        TutorialProductCandy_00.unsubscribe_and_show();
    }

    private static void unsubscribe_and_show()
    {
        // Any failing condition returns with both listeners still attached, so each later
        // heartbeat checks the full list again.
        if (!ProductManager.ProductCandy.IsAvailable || PlayerManager.Level < ProductManager.get_player_level_requirement<ProductCandy>() || ScreenPlayerLevelUp.IsPending || TutorialManager.is_ui_busy() || !ScreenMap.IsMapIdle || !HUD.Bottom.is_idle<WidgetBoard>())
        {
            return;
        }
        ScreenBase.on_screen_dismiss_event -= new Action<ScreenBase>(TutorialProductCandy_00.on_screen_dismiss_listener);
        TutorialManager.on_tutorial_heartbeat_event -= new Action(TutorialProductCandy_00.on_tutorial_heartbeat_listener);
        TutorialManager.show<TutorialProductCandy_00>();
    }
}
