using UnityEngine;

/// <summary>
/// Tournament screen for a player not yet enrolled: the reward widget, the enroll button, and
/// links to the tournament animals and rewards. A change of tournament state closes it.
/// </summary>
public class ScreenTournamentLauncher : ScreenBase
{
    [SerializeField] private Transform m_transform_button_enroll;
    [SerializeField] private Transform m_transform_widget_tournament_reward;

    public Transform TransformButtonEnroll { get { return m_transform_button_enroll; } }
    public Transform TransformWidgetTournamentReward { get { return m_transform_widget_tournament_reward; } }

    public void on_animals_click() { PopupManager.show<PopupAnimalTournament>(UISource.ScreenTournamentLauncherButtonAnimals); }
    /// <summary>
    /// The state popup tells how to enroll in the current phase.
    /// </summary>
    public void on_enroll_click() { PopupManager.show<PopupTournamentState>(UISource.ScreenTournamentLauncherButtonEnroll); }
    public void on_rewards_click() { ScreenManager.show<ScreenTournamentRewards>(UISource.ScreenTournamentLauncherButtonRewards); }

    protected override void add_listeners()
    {
        base.add_listeners();
        TournamentManager.on_tournament_state_changed_event += on_tournament_state_changed_listener;
    }

    protected override void remove_listeners()
    {
        base.remove_listeners();
        TournamentManager.on_tournament_state_changed_event -= on_tournament_state_changed_listener;
    }

    private void on_tournament_state_changed_listener()
    {
        // While input is disabled, a state change leaves the screen open.
        if (IsInputDisabled)
            return;
        dismiss(UISource.ScreenTournamentLauncherTournamentStateChanged);
    }
}
