/*
 * Shows an Animal's level and profit per second in one of three displays: default, a delta view
 * for level changes, or max level. populate stores the animal and shows or hides the widget.
 * refresh then picks the display from IsMaxLevel, and refresh_text writes plain white labels.
 * show_level_delta and show_level_preview pass through set_level_text, which turns the labels
 * green and either writes the final values at once or counts up from old to new. A level-change
 * listener rewrites the labels whenever it fires.
 */
using System;
using UnityEngine;

public class WidgetAnimalLevel : WidgetBase
{
    private static readonly Color COLOR_GREEN = new Color(0f, 1f, 0f);
    private static readonly Color COLOR_RED = new Color(1f, 0f, 0f);
    private static readonly Color COLOR_WHITE = new Color(1f, 1f, 1f);

    [SerializeField] private GameObject m_display_default = null;
    [SerializeField] private GameObject m_display_delta = null;
    [SerializeField] private GameObject m_display_max_level = null;
    [SerializeField] private UILabel m_label_level = null;
    [SerializeField] private UILabel m_label_level_delta = null;
    [SerializeField] private UILabel m_label_profit = null;
    [SerializeField] private UILabel m_label_profit_delta = null;
    /// <summary>
    /// Optional localisation key for the level label; when it is empty, the level is shown as a
    /// plain number.
    /// </summary>
    [SerializeField] private string m_loc_key = null;
    [SerializeField] private bool m_is_linear = true;
    /// <summary>
    /// Multiplier for the count-up pace in set_level_text; zero or less leaves the pace unscaled.
    /// </summary>
    [SerializeField] private float m_frame_delta = 0f;

    public Animal Animal
    {
        get;
        private set;
    }

    public void populate(Animal animal)
    {
        Animal = animal;

        // A null animal hides the widget without clearing its labels.
        if(Animal == null)
        {
            NGUITools.SetActive(this, false);
            return;
        }

        NGUITools.SetActive(this, true);
        refresh();
    }

    public override void refresh()
    {
        base.refresh();

        if(Animal == null)
        {
            return;
        }

        // Exactly one of the default and max-level displays is shown. The delta display stays
        // hidden until show_level_delta.
        NGUITools.SetActive(m_display_default, Animal.IsMaxLevel == false);
        NGUITools.SetActive(m_display_delta, false);
        NGUITools.SetActive(m_display_max_level, Animal.IsMaxLevel);

        refresh_text();
    }

    public virtual void set_color(Color color)
    {
        set_color(m_label_level, color);
    }

    public void show_level_delta(int level_previous, int level_new, bool is_immediate = true)
    {
        if(Animal == null) { return; }

        NGUITools.SetActive(m_display_delta, true);

        // Example: profit 2.0 at level 4 and 3.5 at level 5 gives a profit delta of 1.5 and a
        // level delta of 1.
        double profit_new = Animal.get_profit_per_second(level_new);
        double profit_previous = Animal.get_profit_per_second(level_previous);
        double profit_delta = profit_new - profit_previous;
        int level_delta = level_new - level_previous;

        // The main labels jump straight to the new values; only the delta labels go through
        // set_level_text.
        UIHelper.set_value(m_label_level, level_new);
        UIHelper.set_profit_per_second(m_label_profit, LineageManager.ActiveCurrencySoft, profit_new, 0, 2);

        // Only keys containing LABEL_X_LEVEL are switched: the singular form for a delta of
        // exactly one, the plural form otherwise. The field keeps the new key, and later
        // refresh_text calls use it too.
        if(!string.IsNullOrEmpty(m_loc_key) && m_loc_key.Contains("LABEL_X_LEVEL"))
        {
            m_loc_key = level_delta == 1 ? "LABEL_X_LEVEL" : "LABEL_X_LEVEL_PLURAL";
        }

        // The deltas count up from zero, so in the example above the delta labels go from 0 to 1
        // and from 0 to 1.5.
        set_level_text(m_label_level_delta, m_label_profit_delta, 0, level_delta, 0, profit_delta, is_immediate);
    }

    public void show_level_preview(int level_new, bool is_immediate = false)
    {
        if(Animal == null) { return; }

        double profit_new = Animal.get_profit_per_second(level_new);
        // Counts from the Animal's current level and live profit to the preview values; this is
        // not immediate by default.
        set_level_text(m_label_level, m_label_profit, Animal.Level, level_new, Animal.ProfitPerSecond, profit_new, is_immediate);
    }

    protected override void add_listeners()
    {
        base.add_listeners();
        Animal.on_animal_level_changed_event += on_animal_level_changed_listener;
    }

    protected override void remove_listeners()
    {
        base.remove_listeners();
        Animal.on_animal_level_changed_event -= on_animal_level_changed_listener;
    }

    /// <summary>
    /// Refresh_texts the text.
    /// The level and profit which observes a global game event to update.
    /// </summary>
    private void refresh_text()
    {
        // Stops any running count-up on the labels before they are reset.
        UIHelper.stop(m_label_level);
        UIHelper.stop(m_label_level_delta);
        UIHelper.stop(m_label_profit);
        UIHelper.stop(m_label_profit_delta);

        set_color(m_label_level, Color.white);
        set_color(m_label_level_delta, Color.white);
        set_color(m_label_profit, Color.white);
        set_color(m_label_profit_delta, Color.white);

        int level = Animal != null ? Animal.Level : 0;

        if(string.IsNullOrEmpty(m_loc_key))
        {
            UIHelper.set_value(m_label_level, level);
        }
        else
        {
            UIHelper.set_loc(m_label_level, m_loc_key, level);
        }

        // The delta labels are cleared rather than hidden.
        UIHelper.set_value(m_label_level_delta, string.Empty);
        UIHelper.set_profit_per_second(m_label_profit, LineageManager.ActiveCurrencySoft, Animal.ProfitPerSecond, 0, 2);
        UIHelper.set_value(m_label_profit_delta, string.Empty);
    }

    public virtual void set_color(UILabel label, Color color)
    {
        if(label == null) { return; }

        // Compares against Unity's built-in colours and assigns the fixed constants; any other
        // colour leaves the label unchanged.
        if(color == Color.green) { label.color = COLOR_GREEN; } else
        if(color == Color.red) { label.color = COLOR_RED; } else
        if(color == Color.white) { label.color = COLOR_WHITE; }
    }

    private void set_level_text(UILabel label_level, UILabel label_profit, int level_previous, int level_new, double profit_previous, double profit_new, bool is_immediate)
    {
        set_color(label_level, Color.green);
        set_color(label_profit, Color.green);

        if(is_immediate)
        {
            if(string.IsNullOrEmpty(m_loc_key))
            {
                UIHelper.set_value(label_level, level_new);
            }
            else
            {
                UIHelper.set_loc(label_level, m_loc_key, level_new);
            }

            UIHelper.set_profit_per_second(label_profit, LineageManager.ActiveCurrencySoft, profit_new, 0, 2);
            return;
        }

        // The pace is the share of the new value that changed. Example: level 4 to 5 gives (5-4)/5
        // = 0.2, and profit 2.0 to 3.5 gives 1.5/3.5, about 0.43. A new value of zero or less uses
        // a pace of 1.
        float pace_level = level_new > 0 ? (float)(level_new - level_previous) / level_new : 1f;
        float pace_profit = profit_new > 0d ? (float)((profit_new - profit_previous) / profit_new) : 1f;

        // With m_frame_delta 0.5, the paces in the example above become 0.1 and about 0.21.
        if(m_frame_delta > 0)
        {
            pace_level *= m_frame_delta;
            pace_profit *= m_frame_delta;
        }

        if(string.IsNullOrEmpty(m_loc_key))
        {
            UIHelper.increment_text(label_level, level_previous, level_new, frame_delta: pace_level, linear: m_is_linear);
        }
        else
        {
            // The localised format string is passed so the count-up keeps the label's wording.
            UIHelper.increment_text(label_level, level_previous, level_new, formatted_string: Localization.Get(m_loc_key), frame_delta: pace_level, linear: m_is_linear);
        }

        UIHelper.increment_profit_per_second(label_profit, LineageManager.ActiveCurrencySoft, profit_previous, profit_new, frame_delta: pace_profit, linear: m_is_linear);
    }


    // === Listeners ==============================================================

    private void on_animal_level_changed_listener(AnimalLevelDelta animal_level_data) { refresh_text(); }
}
