/*
 * Shows a habitat's active baby profit multiplier with a countdown, and dismisses itself once the
 * bonus is over. populate plays a bonus sound when a bonus is live. refresh reads the coefficient
 * and the remaining seconds from HabitatManager and dismisses when either shows no active bonus.
 * Animal-habitat changes, profit changes and the timer finishing all re-run refresh.
 */
using UnityEngine;

public class WidgetMapHabitatBaby : WidgetMap
{
    [SerializeField]
    private UILabel m_label_coefficient;
    [SerializeField]
    private UILabel m_label_timer;

    public override void populate(WidgetScrollableMap scrollable_map, Transform anchor)
    {
        base.populate(scrollable_map, anchor);
        double seconds_remaining = 0.0;
        var coefficient = HabitatManager.get_baby_coefficient(HabitatType, out seconds_remaining);
        // The sound needs both time left and a multiplier above 1.
        if (seconds_remaining > 0.0 && coefficient > 1.0)
        {
            SoundManager.play_sound(SoundType.UIAnimalBabyBonus, 0.0f);
        }
    }

    public override void refresh()
    {
        base.refresh();

        double seconds_remaining = 0.0;
        var coefficient = HabitatManager.get_baby_coefficient(HabitatType, out seconds_remaining);
        // For example, a coefficient of 1.0 with 30 seconds left still dismisses, because there is
        // no bonus above 1.
        if (seconds_remaining <= 0.0 || coefficient <= 1.0)
        {
            dismiss(false);
            return;
        }

        UIHelper.set_loc(m_label_coefficient, "LABEL_PROFIT_BONUS_MULTIPLIER", coefficient);
        start_timer(m_label_timer, seconds_remaining);
    }

    protected override void add_listeners()
    {
        base.add_listeners();
        global::Animal.on_animal_habitat_changed_event += on_animal_habitat_changed_listener;
        HabitatManager.on_habitat_profit_changed_event += on_habitat_profit_changed_listener;
    }

    protected override void remove_listeners()
    {
        base.remove_listeners();
        global::Animal.on_animal_habitat_changed_event -= on_animal_habitat_changed_listener;
        HabitatManager.on_habitat_profit_changed_event -= on_habitat_profit_changed_listener;
    }

    /// <summary>
    /// The timer asks HabitatManager for the remaining seconds on each query instead of keeping the
    /// value passed to start_timer.
    /// </summary>
    protected override double get_timer_seconds(UILabel label)
    {
        return HabitatManager.get_baby_seconds_remaining(HabitatType);
    }

    /// <summary>
    /// When the bonus has run out, refresh sees no remaining seconds and dismisses the widget.
    /// </summary>
    protected override void on_timer_complete(UILabel label)
    {
        refresh();
    }

    protected override void stop_tweens()
    {
        base.stop_tweens();
        // The dismiss and show tweens are stopped too, on top of whatever the base stops.
        UIHelper.stop(m_tweens_dismiss);
        UIHelper.stop(m_tweens_show);
    }

    private void on_animal_habitat_changed_listener(Animal animal, HabitatType habitat_type_previous, HabitatType habitat_type_new)
    {
        refresh();
    }

    private void on_habitat_profit_changed_listener(LineageType lineage_type, double profit_previous, double profit_new)
    {
        refresh();
    }
}
