/*
 * Map badge that shows a habitat's baby profit multiplier, with a countdown until the bonus runs
 * out. populate binds the widget to the habitat in the map's HabitatDefinition and plays a bonus
 * sound when a bonus is active. refresh reads the coefficient and the remaining seconds from
 * HabitatManager, then either updates the label and timer or dismisses the widget. Animal habitat
 * moves, profit changes and timer completion all route back through refresh, so the badge goes
 * away as soon as the bonus ends.
 */
using UnityEngine;

public class WidgetMapHabitatBabyInfo : WidgetMap
{
    [SerializeField] private UILabel        m_label_coefficient     = null;
    [SerializeField] private UILabel        m_label_timer           = null;
    [SerializeField] private UITweener[]    m_tweens_dismiss        = null;
    [SerializeField] private UITweener[]    m_tweens_show           = null;

    public override void populate(WidgetScrollableMap map, Transform anchor)
    {
        base.populate(map, anchor);
        
        if (map == null)
        {
            return;
        }
        
        HabitatDefinition definition    = map.Data as HabitatDefinition;
        
        // A missing definition, the invalid habitat or a habitat in transition leaves HabitatType
        // unchanged, so the widget is not rebound and no sound plays.
        if (definition == null || definition.HabitatType == HabitatType.Invalid || HabitatManager.is_transition(definition.HabitatType))
        {
            return;
        }
        
        this.HabitatType                            = definition.HabitatType;

        double              seconds_remaining       = 0.0;
        double              coefficient             = HabitatManager.get_baby_coefficient(this.HabitatType, out seconds_remaining);
        
        // The sound plays only while a bonus is live, meaning time is left and the multiplier is
        // above 1, e.g. 2.0 with 30 seconds left.
        if (seconds_remaining > 0.0 && coefficient > 1.0)
        {
            SoundManager.play_sound(SoundType.UIAnimalBabyBonus);  
        }
    }

    public override void refresh()
    {
        base.refresh();
        
        double              seconds_remaining       = 0.0;
        double              coefficient             = HabitatManager.get_baby_coefficient(this.HabitatType, out seconds_remaining);

        // A coefficient of exactly 1.0 counts as no bonus, as does zero or negative time left.
        if (seconds_remaining <= 0.0 || coefficient <= 1.0)
        {
            this.dismiss();
            
            return;
        }
        
        UIHelper.set_loc(m_label_coefficient,           "LABEL_PROFIT_BONUS_MULTIPLIER",    coefficient);

        this.start_timer(m_label_timer,     seconds_remaining);
    }

    protected override void add_listeners()
    {
        base.add_listeners();

        Animal.on_animal_habitat_changed_event      += this.on_animal_habitat_changed_listener;
        HabitatManager.on_habitat_profit_changed_event  += this.on_habitat_profit_changed_listener;
    }

    protected override void remove_listeners()
    {
        base.remove_listeners();

        Animal.on_animal_habitat_changed_event      -= this.on_animal_habitat_changed_listener;
        HabitatManager.on_habitat_profit_changed_event  -= this.on_habitat_profit_changed_listener;
    }

    /// <summary>
    /// The timer takes its seconds from HabitatManager for the bound habitat rather than from a
    /// stored value.
    /// </summary>
    protected override double get_timer_seconds(UILabel label)
    {
        return HabitatManager.get_baby_seconds_remaining(this.HabitatType);
    }

    /// <summary>
    /// Refreshing when the countdown ends lets refresh see the expired bonus and dismiss the badge.
    /// </summary>
    protected override void on_timer_complete(UILabel label)
    {
        this.refresh();
        
    }

    protected override float play_tweens_dismiss(bool is_skipped)
    {
        return UIHelper.play(m_tweens_dismiss, true, true);
    }

    protected override float play_tweens_show(bool is_skipped)
    {
        if (is_skipped)
        {
            UIHelper.skip(m_tweens_show);
            return 0.0f;
        }
        
        return UIHelper.play(m_tweens_show, true, true);
    }

    protected override void stop_tweens()
    {
        base.stop_tweens();

        UIHelper.stop(m_tweens_dismiss);
        UIHelper.stop(m_tweens_show);
    }

    private void on_animal_habitat_changed_listener(Animal animal, HabitatType habitat_type_previous, HabitatType habitat_type_new)
    {
        this.refresh();
    }
    
    private void on_habitat_profit_changed_listener(LineageType lineage_type, double profit_previous, double profit_new)
    {
        this.refresh();
    }
}
