/*
 * Lists the animal definitions flagged IsTournament in the inherited scrollable view, ordered by
 * rarity. It also runs a countdown label fed by the tournament's remaining seconds.
 */
using System;
using UnityEngine;

public class PopupAnimalTournament : PopupScrollable
{
    [SerializeField] private UILabel m_label_timer;

    public PopupAnimalTournament() { }

    protected override void on_show_start()
    {
        base.on_show_start();
        refresh_scrollable_base();
        start_timer(m_label_timer);
    }

    protected override ISortable[] get_data()
    {
        AnimalDefinition[] data = AnimalManager.get_definitions(x => x.IsTournament);
        // Sorts in place in ascending Rarity order; Array.Sort is not stable, so animals of equal
        // rarity may appear in any order.
        Array.Sort(data, (x, y) => (x.Rarity.CompareTo(y.Rarity)));
        return data;
    }

    protected override double get_timer_seconds(UILabel label)
    {
        return TournamentManager.SecondsRemaining;
    }
}
