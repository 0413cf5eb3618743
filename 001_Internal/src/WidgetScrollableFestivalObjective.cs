/*
 * Scrollable row for one festival objective. populate caches the objective, finds the
 * sub-objective widgets under the grid once, fills the name, locked requirement and reward, and
 * populates each sub-widget with the matching sub-objective. refresh first refreshes the
 * sub-widgets and then derives a completed count from the objective's progress fraction to drive
 * the progress label, bar and state markers. Festival currency changes and any reward claim
 * trigger refresh while the row is active. The claim button hands the objective's reward to
 * PopupManager, and the info button opens the animal screen when the reward is an animal.
 */
using UnityEngine;

public class WidgetScrollableFestivalObjective : WidgetScrollable
{
    [SerializeField] private GameObject m_display_claimed;
    [SerializeField] private GameObject m_display_complete;
    [SerializeField] private GameObject m_display_incomplete;
    [SerializeField] private GameObject m_display_locked;
    [SerializeField] private GameObject m_display_ready;
    [SerializeField] private GameObject m_display_unlocked;
    [SerializeField] private UILabel m_label_display_name;
    [SerializeField] private UILabel m_label_locked;
    [SerializeField] private UILabel m_label_progress;
    [SerializeField] private UISprite m_progress_bar;
    [SerializeField] private UIGrid m_grid;
    [SerializeField] private WidgetReward m_widget_reward;
    /// <summary>
    /// Widget i shows sub-objective i, in the sorted child order.
    /// </summary>
    private WidgetFestivalSubObjective[] m_widgets_sub_objective;
    private FestivalObjective m_festival_objective;
    /// <summary>
    /// Set by populate only when the reward is a RewardAnimal.
    /// </summary>
    private AnimalDefinition m_animal_definition;

    /// <summary>
    /// Data
    /// FestivalObjective
    /// </summary>
    public override ISortable Data { get { return m_festival_objective; } }

    /// <summary>
    /// On Animal Info Click
    /// </summary>
    public void on_animal_info_click()
    {
        // The info button does nothing when no animal definition has been set.
        if (m_animal_definition != null)
        {
            ScreenManager.show<ScreenAnimalInfo>(m_animal_definition, UISource.WidgetScrollableFestivalObjectiveButtonAnimal);
        }
    }

    /// <summary>
    /// On Claim Click
    /// </summary>
    public void on_claim_click()
    {
        // The claim is handed to PopupManager together with this row's reward and UI source.
        PopupManager.handle_reward(m_festival_objective.Reward, false, UISource.WidgetScrollableFestivalObjectiveButtonClaim);
    }

    /// <summary>
    /// Populate
    /// </summary>
    public override void populate(object data)
    {
        // Cache
        m_festival_objective = data as FestivalObjective;

        // Invalid
        if (m_festival_objective == null)
        {
            NGUITools.SetActive(this, false);
            return;
        }
        NGUITools.SetActive(this, true);

        // Populate → Awake, because of the reparenting
        if (ZooHelper.is_null_empty(m_widgets_sub_objective))
        {
            // Searched only while the cache is null or empty, so later populates reuse the same
            // children.
            m_widgets_sub_objective = GameHelper.get_sorted_components_in_direct_children<WidgetFestivalSubObjective>(m_grid, true);
        }
        UIHelper.set_value(m_label_display_name, m_festival_objective.DisplayName);
        // The locked label shows how much festival currency the objective requires.
        UIHelper.set_loc(m_label_locked, "PHRASE_COLLECT", StringHelper.build_string(FestivalManager.ActiveCurrencyType, m_festival_objective.Requirement));
        m_widget_reward.populate(m_festival_objective.Reward);
        for (int i = 0; i < m_widgets_sub_objective.Length; ++i)
        {
            // A widget beyond the sub-objective count gets value_or_default's fallback; a null
            // there makes the sub-widget hide itself.
            m_widgets_sub_objective[i].populate(m_festival_objective, m_festival_objective.SubObjectives.value_or_default(i));
        }

        // Animal
        if (m_festival_objective.Reward is RewardAnimal)
        {
            // Read only for animal rewards; other rewards leave the field untouched.
            m_animal_definition = ((RewardAnimal)m_festival_objective.Reward).Definition;
        }

        // Update
        refresh();
    }

    /// <summary>
    /// Refresh overidable callback
    /// </summary>
    public override void refresh()
    {
        // Invalid
        if (m_festival_objective == null) { return; }

        // Update
        for (int i = 0; i < m_widgets_sub_objective.Length; ++i)
        {
            // Sub-widgets refresh first; each one skips itself while its own claim is running.
            m_widgets_sub_objective[i].refresh();
        }

        // Cache
        int sub_objectives_count = m_festival_objective.SubObjectives.Length;
        // The fraction is floored to whole sub-objectives: 0.7 with 3 sub-objectives gives 2.1,
        // shown as 2.
        int sub_objective_completed_count = Mathf.FloorToInt(m_festival_objective.Progress * sub_objectives_count);
        bool display_locked = m_festival_objective.Requirement > CurrencyManager.get_amount(FestivalManager.ActiveCurrencyType);

        // Display
        UIHelper.set_progress(m_label_progress, sub_objective_completed_count, sub_objectives_count);
        // With no sub-objectives the bar is full; 2 of 3 fills about 0.667.
        m_progress_bar.fillAmount = (sub_objectives_count == 0) ? 1 : ((float)sub_objective_completed_count / (float)sub_objectives_count);

        // Display
        NGUITools.SetActive(m_display_claimed, m_festival_objective.IsClaimed);
        // A claimed objective counts as complete even if not every sub-objective is done.
        NGUITools.SetActive(m_display_complete, (sub_objective_completed_count >= sub_objectives_count) || m_festival_objective.IsClaimed);
        NGUITools.SetActive(m_display_incomplete, (sub_objective_completed_count < sub_objectives_count) && !m_festival_objective.IsClaimed);
        NGUITools.SetActive(m_display_locked, display_locked);
        // Ready shows whenever the objective is unclaimed, whatever its progress.
        NGUITools.SetActive(m_display_ready, !m_festival_objective.IsClaimed);
        NGUITools.SetActive(m_display_unlocked, !display_locked/*not locked*/);
    }

    /// <summary>
    /// Add Listeners overidable callback
    /// </summary>
    protected override void add_listeners()
    {
        base.add_listeners();

        // Event Listeners
        Currency.on_currency_festival_changed_event += on_currency_festival_changed_listener;
        // Any reward claim refreshes the row, whichever reward was claimed.
        RewardBase.on_reward_claim_event += on_reward_claim_listener;
    }

    /// <summary>
    /// Remove Listeners overidable callback
    /// </summary>
    protected override void remove_listeners()
    {
        base.remove_listeners();

        // Event Listeners
        Currency.on_currency_festival_changed_event -= on_currency_festival_changed_listener;
        RewardBase.on_reward_claim_event -= on_reward_claim_listener;
    }

    /// <summary>
    /// On Currency festival changed listener
    /// </summary>
    private void on_currency_festival_changed_listener(Currency currency, double delta, CurrencySource source)
    {
        // Inactive or empty rows ignore currency changes and refresh when populated again.
        if ((this.gameObject == null) || (!this.gameObject.activeInHierarchy) || (m_festival_objective == null)) { return; }
        refresh();
    }

    /// <summary>
    /// On Reward Claim Listener
    /// </summary>
    private void on_reward_claim_listener(RewardBase reward)
    {
        if (!this.gameObject.activeInHierarchy || (m_festival_objective == null)) { return; }
        refresh();
    }
}
