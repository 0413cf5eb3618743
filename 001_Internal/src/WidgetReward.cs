/*
 * Shows a single reward or an unlocked system. The private populate stores both values, then
 * passes the reward to one typed overload per reward kind. Each overload receives null when the
 * cast fails and hides its widget group, so only the group matching the reward's type stays
 * visible. The perk display is on only for a currency reward whose IsAffectedByPerk is set.
 * show_flyoffs staggers the currency widgets' flyoffs and reports the longest duration.
 */
using UnityEngine;

/// <summary>
/// Behavior for quest reward widget
/// </summary>
public class WidgetReward : WidgetBase
{
    [SerializeField] private GameObject[] m_display_perk = null;
    [SerializeField] private WidgetAnimalInfo[] m_widget_animal = null;
    [SerializeField] private WidgetBoardSocketInfo[] m_widget_board_socket = null;
    [SerializeField] private WidgetCandyInfo[] m_widget_candy = null;
    [SerializeField] private WidgetCurrencyDelta[] m_widget_currency = null;
    [SerializeField] private WidgetSystemUnlocked[] m_widget_system_unlocked = null;
    private AnimalDefinition m_animal_definition;
    /// <summary>
    /// Kept so that refresh can populate again without new data.
    /// </summary>
    private RewardBase m_reward;
    private SystemType m_system_type;
    
    public void populate(SystemType system)
    {
        populate(null, system);
    }

    public void populate(RewardBase reward)
    {
        populate(reward, SystemType.None);
    }

    public override void refresh()
    {
        base.refresh();
        // Only the currency group is filled again; for any other reward type the cast is null and
        // the currency widgets are hidden.
        populate(m_reward as RewardCurrency);
    }

    /// <summary>
    /// Show the flyoffs for this widget after the delay
    /// </summary>
    /// <param name="delay">Time to wait before starting flyoffs</param>
    /// <param name="delay_step">Time increment between consecutive flyoffs</param>
    /// <returns>duration of flyoffs</returns>
    public float show_flyoffs(float delay = 0, float delay_step = 0.25f)
    {
        float duration = 0f;
        for (int i = 0; i < m_widget_currency.Length; ++i)
        {
            // The delay moves forward only after a widget returns a positive duration, so widgets
            // with no flyoff do not add gaps.
            float fo_d = m_widget_currency[i].show_flyoffs(delay);
            if (fo_d > 0f)
            {
                delay += delay_step;
            }
            // The result is the largest single duration, e.g. 1.0 and 0.8 give 1.0.
            duration = Mathf.Max(fo_d, duration);
        }
        return duration;
    }

    private void populate(RewardBase reward, SystemType system)
    {
        m_reward = reward;
        m_system_type = system;

        // With neither a reward nor a system there is nothing to show, so the whole widget is
        // hidden.
        if (reward == null && system == SystemType.None)
        {
            NGUITools.SetActive(this, false);
            return;
        }
        NGUITools.SetActive(this, true);
        populate(m_reward as RewardAnimal);
        populate(m_reward as RewardBoardSocket);
        populate(m_reward as RewardCandy);
        populate(m_reward as RewardCurrency);
        // Runs last and turns the perk display off unless a currency reward set it just before.
        populate_system(m_system_type);
    }
    
    private void populate(RewardAnimal reward)
    {
        if (reward == null)
        {
            NGUITools.SetActive(m_widget_animal, false);
            return;
        }

        m_animal_definition = reward.Definition;
        // An animal reward with no definition also hides the animal widgets.
        if (m_animal_definition == null)
        {
            NGUITools.SetActive(m_widget_animal, false);
            return;
        }
        NGUITools.SetActive(m_widget_animal, true);

        for (int i = 0; i < m_widget_animal.Length; ++i)
        {
            m_widget_animal[i].populate(m_animal_definition, reward.IsFancy);
        }
        // Animal, board socket and candy rewards never show the perk display.
        NGUITools.SetActive(m_display_perk, false);
    }
    
    private void populate(RewardBoardSocket reward)
    {
        if (reward == null)
        {
            NGUITools.SetActive(m_widget_board_socket, false);
            return;
        }
        NGUITools.SetActive(m_widget_board_socket, true);

        for (int i = 0; i < m_widget_board_socket.Length; ++i)
        {
            m_widget_board_socket[i].populate(reward);
        }
        NGUITools.SetActive(m_display_perk, false);
    }

    
    private void populate(RewardCandy reward)
    {
        if (reward == null)
        {
            NGUITools.SetActive(m_widget_candy, false);
            return;
        }
        NGUITools.SetActive(m_widget_candy, true);

        for (int i = 0; i < m_widget_candy.Length; ++i)
        {
            m_widget_candy[i].populate(reward);
        }
        NGUITools.SetActive(m_display_perk, false);
    }
    
    private void populate(RewardCurrency reward)
    {
        if (reward == null)
        {
            NGUITools.SetActive(m_widget_currency, false);
            return;
        }
        NGUITools.SetActive(m_widget_currency, true);

        for (int i = 0; i < m_widget_currency.Length; ++i)
        {
            m_widget_currency[i].populate(reward);
        }
        NGUITools.SetActive(m_display_perk, reward.IsAffectedByPerk);
    }
    
    private void populate_system(SystemType system)
    {
        for (int i = 0; i < m_widget_system_unlocked.Length; ++i)
        {
            m_widget_system_unlocked[i].populate(system);
        }
        // For a currency reward, this keeps the perk state that populate(RewardCurrency) set; for
        // any other reward the perk display is turned off.
        if (!(m_reward is RewardCurrency))
        {
            NGUITools.SetActive(m_display_perk, false);
        }
    }
}
