/*
 * First reward crate step. It highlights the HUD menu button and dismisses on any screen showing.
 * Only the heartbeat triggers it, and it waits for an idle UI and map, no tutorial cooldown and
 * FacebookRewardManager being available. It then detaches and shows. Before showing, it marks
 * steps 03 to 06 skipped when the player already bought a reward crate, and step 07 skipped when
 * Facebook is logged in.
 */
using System;

public class TutorialRewardCrates_00 : TutorialInteractionHighlight
{
    public TutorialRewardCrates_00()
    {
    }

    public static void register()
    {
        if (TutorialManager.is_complete<TutorialRewardCrates_00, TutorialRewardCrates_08>())
        {
            return;
        }
        TutorialManager.on_tutorial_heartbeat_event += new Action(TutorialRewardCrates_00.on_tutorial_heartbeat_listener);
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
        UIHelper.restore_buttons(HUD.Bottom.TransformButtonMenu);
        return HUD.Bottom.TransformButtonMenu;
    }

    private void on_screen_show_listener(ScreenBase screen)
    {
        // Any screen showing ends the step, since the listener does not check the screen type.
        this.dismiss(UISource.TutorialListener);
    }

    private static void on_tutorial_heartbeat_listener()
    {
        TutorialRewardCrates_00.unsubscribe_and_show();
    }

    private static void unsubscribe_and_show()
    {
        // Each of the four early returns leaves the heartbeat attached, so the checks repeat on
        // every heartbeat until all pass.
        if (TutorialManager.is_ui_busy())
        {
            return;
        }
        if (!ScreenMap.IsMapIdle)
        {
            return;
        }
        if (TutorialManager.is_on_cooldown())
        {
            return;
        }
        if (!FacebookRewardManager.IsAvailable)
        {
            return;
        }
        TutorialManager.on_tutorial_heartbeat_event -= new Action(TutorialRewardCrates_00.on_tutorial_heartbeat_listener);
        // The skips are recorded before the show. For example, a player with one crate purchase
        // who is also logged in has steps 03 through 07 all marked skipped.
        if (ProductManager.num_purchases<ProductRewardCrate>() > 0)
        {
            TutorialManager.skip<TutorialRewardCrates_03>();
            TutorialManager.skip<TutorialRewardCrates_04>();
            TutorialManager.skip<TutorialRewardCrates_05>();
            TutorialManager.skip<TutorialRewardCrates_06>();
        }
        if (GCFacebookManager.Instance.IsLoggedIn)
        {
            TutorialManager.skip<TutorialRewardCrates_07>();
        }
        TutorialManager.show<TutorialRewardCrates_00>();
    }
}
