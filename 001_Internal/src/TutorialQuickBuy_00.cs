/*
 * Repeatable quick-buy step. register creates a static cooldown and hooks the repeatable
 * heartbeat. On each repeatable heartbeat the step shows when it is off cooldown, the board has an
 * empty socket, the player has enough soft currency for one candy and the board is idle. It shows
 * as a helper hint widget or as the full tutorial, depending on IsUnlockedHelper. Each dismiss
 * starts the cooldown for m_cooldown_duration.
 */
using System;
using UnityEngine;

public class TutorialQuickBuy_00 : TutorialQuickBuy
{
    private static CooldownVolatile s_cooldown = null;

    [SerializeField]
    private float m_cooldown_duration;

    public TutorialQuickBuy_00()
    {
    }

    public static void register()
    {
        if (TutorialManager.is_complete<TutorialQuickBuy_00>())
        {
            return;
        }
        // s_cooldown is created only here, and start_cooldown and show_tutorial both use it. They
        // therefore rely on register having run past the completion check.
        TutorialQuickBuy_00.s_cooldown = new CooldownVolatile();
        TutorialManager.register_repeatable<TutorialQuickBuy_00>();
        TutorialManager.on_tutorial_repeatable_heartbeat_event += new Action(TutorialQuickBuy_00.on_tutorial_repeatable_heartbeat_listener);
    }

    public static void start_cooldown(float duration)
    {
        TutorialQuickBuy_00.s_cooldown.start(duration);
    }

    protected override void on_dismiss_start()
    {
        base.on_dismiss_start();
        TutorialQuickBuy_00.start_cooldown(this.m_cooldown_duration);
    }

    private static void on_tutorial_repeatable_heartbeat_listener()
    {
        TutorialQuickBuy_00.show_tutorial();
    }

    private static void show_tutorial()
    {
        // The affordability check uses the price of a single candy, whatever NumCandies returns.
        if (TutorialQuickBuy_00.s_cooldown.IsActive || !BoardManager.has_empty_socket() || !CurrencyManager.has_amount(CurrencyType.Soft, TutorialQuickBuy.get_price_amount(1)) || !HUD.Bottom.is_idle<WidgetBoard>())
        {
            return;
        }
        if (TutorialManager.IsUnlockedHelper)
        {
            TutorialManager.show_helper<TutorialQuickBuy_00, WidgetHintQuickBuy>();
            return;
        }
        TutorialManager.show<TutorialQuickBuy_00>();
    }
}
