/// <summary>
/// Lists the reward tiers for the current league through the scroll list, and build_data clears
/// IsDataDirty each time it reads them. Enrolling in a tournament or a change in tournament state
/// sets the flag again, so the rewards are read afresh, for example when a contest ends while this
/// screen is open.
/// </summary>
public class ScreenTournamentRewards : ScreenScrollable
{
    public void on_animals_click() { PopupManager.show<PopupAnimalTournament>(UISource.ScreenTournamentRewardsButtonAnimals); }

    protected override void on_show_start()
    {
        base.on_show_start();
        refresh();
    }

    protected override ISortable[] build_data()
    {
        IsDataDirty = false;
        return TournamentManager.get_rewards(TournamentManager.CurrentLeague);
    }

    protected override void add_listeners()
    {
        base.add_listeners();
        TournamentManager.on_tournament_enroll_event += on_tournament_enroll_listener;
        TournamentManager.on_tournament_state_changed_event += on_tournament_state_changed_listener;
    }

    protected override void remove_listeners()
    {
        base.remove_listeners();
        TournamentManager.on_tournament_enroll_event -= on_tournament_enroll_listener;
        TournamentManager.on_tournament_state_changed_event -= on_tournament_state_changed_listener;
    }

    private void on_tournament_enroll_listener()
    {
        IsDataDirty = true;
    }
    private void on_tournament_state_changed_listener()
    {
        // handle when tournament end during currrently active contest
        IsDataDirty = true;
    }
}
