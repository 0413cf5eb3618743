/*
 * Shows a tournament league's display name, sub-tier, tier type and tier icon, writing each value
 * to every label or sprite in the matching array. SPRITE_NAMES maps each of the four listed tiers
 * to its icon sprite name.
 */
using System.Collections.Generic;
using UnityEngine;

public class WidgetTournamentLeague : WidgetBase
{
    /// <summary>
    /// Only Bronze, Silver, Gold and Platinum have entries here, so show looks up only those tiers.
    /// </summary>
    private static readonly Dictionary<TierType, string> SPRITE_NAMES = new Dictionary<TierType, string>(default(EnumEqualityComparer<TierType>))
    {
        {
            TierType.Bronze,
            "IconTournamentLeagueBronze"
        },
        {
            TierType.Silver,
            "IconTournamentLeagueSilver"
        },
        {
            TierType.Gold,
            "IconTournamentLeagueGold"
        },
        {
            TierType.Platinum,
            "IconTournamentLeaguePlatinum"
        }
    };
    [SerializeField]
    private UILabel[] m_labels_display_name;
    [SerializeField]
    private UILabel[] m_labels_sub_tier;
    [SerializeField]
    private UILabel[] m_labels_tier_type;
    [SerializeField]
    private UISprite[] m_sprites;

    public void show(TournamentLeauge tournament_league)
    {
        // Shown first, with its show tweens (the argument skips none); an invalid or null league
        // then leaves the labels and sprites as they were.
        show(false);
        if (tournament_league == null || !tournament_league.IsValid)
            return;
        // Labels take the league itself, and sub-tier and tier-type text comes from the cached
        // display-name tables.
        UIHelper.set_value(m_labels_display_name, tournament_league);
        UIHelper.set_value(m_labels_sub_tier, StringCache.DISPLAY_NAMES_SUB_TIER[tournament_league.SubTier]);
        UIHelper.set_value(m_labels_tier_type, StringCache.DISPLAY_NAMES_TIER_TYPE[tournament_league.TierType]);
        UIHelper.set_sprite(m_sprites, SPRITE_NAMES[tournament_league.TierType]);
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        // Each enable replays the base show with the same argument that show(league) uses.
        show(false);
    }
}
