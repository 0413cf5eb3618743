/*
 * Simulates a tournament locally. build_contestants fills a static table with 500 generated
 * contestants for a league, sorts them by sort weight and assigns percentiles by rank.
 * Leaderboards join the player with the generated contestants in the same percentile, trim that
 * list to a five-row window around the player, and add neighbors from the percentiles above and
 * below. Friends get random profits and are ranked only among themselves. Until the table is
 * built, lookups return empty lists or TopHundred. A percentile override bypasses the table
 * entirely.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static class TournamentEmulator
{
    static readonly string[] NAMES = new string[]{"Allene","Alta","Alysha","Andre","Anja",
                                    "Antoine","Arielle","Arnita","Augustina","Azzie",
                                    "Barney","Bertha","Bibi","Blair","Bryon","Carina",
                                    "Carlie","Cassaundra","Cathie","Cedrick",
                                    "Chantelle","Chu","Chuck","Clarence",
                                    "Clarice","Cory","Darryl","Delisa",
                                    "Dione","Dixie","Donn","Ebonie","Ehtel",
                                    "Elissa","Elizebeth","Ellena","Enid",
                                    "Esther","Eugena","Gemma","Gregorio",
                                    "Herb","Jacqulyn","Janella","Jc","Jolynn",
                                    "Josette","Kassandra","Kirsten","Latesha",
                                    "Layla","Leatha","Leroy","Linnie",
                                    "Lorenza","Lorette","Mai","Margarete",
                                    "Margie","Mariela","Maryetta","Maximina",
                                    "Merna","Meryl","Monroe","Natisha","Reggie",
                                    "Reta","Rivka","Saul","Selena","Seth",
                                    "Shakita","Sharron","Shayla","Sheri",
                                    "Silas","Sofia","Somer","Stefania",
                                    "Steffanie","Stephane","Tamika","Teddy",
                                    "Thora","Tiffiny","Timmy","Tracie","Tu",
                                    "Tyesha","Valentina","Vance","Vern","Vikki",
                                    "Waldo","Ward","Whitley","Wilber","Zenobia","Zola"};

    const string SAVE_KEY_DATE_ACTIVE = "TournamentEmulator::DateActive";
    public static Percentile PercentileOverride { get; set; }
    /// <summary>
    /// Falls back to Main.Date when no date has been saved.
    /// </summary>
    public static DateTime DateActive { get { return SaveSystem.get_date( SAVE_KEY_DATE_ACTIVE, Main.Date ); }  set { SaveSystem.set_date( SAVE_KEY_DATE_ACTIVE, value ); } }

    const int NUM_CONTESTANTS = 500;
    /// <summary>
    /// Shared by every lookup in this class and replaced whole by each build_contestants call.
    /// </summary>
    private static TournamentContestant[] s_contestants = null;

    public static TournamentContestant[] build_contestants( TournamentLeauge league )
    {
        if (league == null)
            return null;

        // Only the exponents of the league bounds are used, so profits are drawn by order of
        // magnitude.
        int profit_min  = MathHelperZoo.get_exponent(league.ProfitMin);
        int profit_max  = MathHelperZoo.get_exponent(league.ProfitMax);
        s_contestants   = new TournamentContestant[NUM_CONTESTANTS];
        
        for( int i = 0; i < NUM_CONTESTANTS; ++i )
        {
            // The initial comes from an integer Range with an exclusive upper bound, so codes 65
            // to 89 give A through Y.
            string name = string.Format("{0} {1}.", NAMES.get_random_entry(), (char)UnityEngine.Random.Range(65, 90));
            double profit_per_second = get_random_profit_per_second( profit_min, profit_max );
            // IDs are the zero-padded index, for example 00042.
            s_contestants[ i ] = new TournamentContestant( i.ToString( "00000" ), name, profit_per_second );
        }
        s_contestants.sort(SortType.Weight, false);       
        for( int i = 0; i < NUM_CONTESTANTS; ++i )
        {
            var cs = s_contestants[ i ];
            // Percentile follows sorted position: index 250 gives fraction 0.5 and index 0 gives
            // 0.
            cs.Percentile = TournamentManager.calculate_percentile( i / 500.0f );
        }
        return s_contestants;
    }

    public static TournamentContestant get_global_contestant( TournamentLeauge league, Percentile percentile, bool is_first )
    {
        List< TournamentContestant > percentile_catestants = null;
        percentile_catestants = get_global_contestants( league, percentile );
        SortingHelper.sort( percentile_catestants, SortType.Weight, false );

        // is_first picks one end of the sorted list. The leaderboard takes the last entry of the
        // percentile above and the first of the percentile below.
        return is_first ? percentile_catestants.first() : percentile_catestants.last();
    }
    
    public static List< TournamentContestant > get_global_contestants( TournamentLeauge leauge, Percentile percentile )
    {
        List< TournamentContestant > percentile_catestants = new List< TournamentContestant >( 10 );
        // An empty list comes back until build_contestants has run.
        if( s_contestants == null )
            return percentile_catestants;

        for( int i = 0; i < NUM_CONTESTANTS; ++i )
        {
            var cs = s_contestants[ i ];
            if( cs.Percentile == percentile )
                percentile_catestants.Add( cs );
        }
        return percentile_catestants;
    }

    public static TournamentLeaderboard get_leaderboard()
    {
        const int LEADERBOARD_CUTOFF = 5;

        List< TournamentContestant > global_contestants = new List< TournamentContestant >( LEADERBOARD_CUTOFF );
        TournamentLeaderboard    leaderboard         = new TournamentLeaderboard();
        // The global list shows only contestants in the player's current percentile bucket.
        Percentile               percentile          = TournamentManager.CurrentPercentile;
        TournamentLeauge         league              = TournamentManager.CurrentLeague;
        TournamentContestant     player_contestant   = null;

        if( TournamentManager.IsEnrolled )
        {
            // The player enters with their best profit per second, so they sort among the
            // generated entries.
            player_contestant = new TournamentContestant( PlayerManager.UserID, PlayerManager.UserName, TournamentManager.ProfitPerSecondMax, percentile );
            global_contestants.Add( player_contestant );
        }
        global_contestants.AddRange( get_global_contestants( league, percentile ) );
        SortingHelper.sort( global_contestants, SortType.Weight, false );

        int count       = global_contestants.Count;
        int range_start = 0;
        // With no player the window is the first five entries.
        int range_end   = Mathf.Min( count, LEADERBOARD_CUTOFF );

        if( player_contestant != null )
        {
            int player_index    = global_contestants.IndexOf( player_contestant );
            // A player in the last two positions gets the final five rows. For example, with 20
            // entries and the player at index 18, rows 15 to 19 are shown.
            if( player_index > count - 3 )
            {
                range_start   = Mathf.Clamp( count - LEADERBOARD_CUTOFF, 0, count );
                range_end     = count;
            }
            else 
            if( player_index > 2 )
            {
                // A player past index 2 is centered with two rows above and two below, so index 7
                // gives rows 5 to 9. Indices 0 to 2 keep the first five rows.
                range_start   = Mathf.Clamp( player_index - 2, 0, count );
                range_end     = Mathf.Clamp( player_index + 3, 0, count );
            }
        }

        // An empty list leaves start equal to end, so GetRange is skipped.
        if( range_start < range_end )
            global_contestants = global_contestants.GetRange( range_start, range_end - range_start );
        
        leaderboard.Friends         = get_friends();
        leaderboard.Global          = global_contestants;
        leaderboard.ContestantAbove = get_global_contestant( league, percentile.get_percentile_above(), false );
        leaderboard.ContestantBelow = get_global_contestant( league, percentile.get_percentile_below(),  true );
        
        return leaderboard;
    }
    
    public static List< TournamentContestant > get_friends()
    {
        List< GCFacebookFriend > friends = GCFacebookManager.Instance.Friends;
        List< TournamentContestant > fake_contenstants = new List< TournamentContestant >( friends.Count );
        // The enrolled user is re-ranked with the friends below, so this percentile is then
        // overwritten.
        if( TournamentManager.IsEnrolled )
            fake_contenstants.Add( new TournamentContestant( GCFacebookManager.Instance.CurrentUser, TournamentManager.ProfitPerSecondMax, TournamentManager.CurrentPercentile ) );

        for (int i = 0; i < friends.Count; ++i )
        {
            var friend = friends[i];
            if (friend == null)
                continue;
            
            // Friends get profits with exponents from 10 to 149.
            fake_contenstants.Add( new TournamentContestant( friend, get_random_profit_per_second(10,150), Percentile.Invalid ) );
        }
        
        SortingHelper.sort( fake_contenstants, SortType.Weight, false );
        for (int i = 0; i < fake_contenstants.Count; ++i )
        {
            var cs = fake_contenstants[ i ];    
            // Percentile comes from rank within the friends list. With 4 entries the fractions are
            // 0, 0.25, 0.5 and 0.75.
            cs.Percentile = TournamentManager.calculate_percentile( i / (float)fake_contenstants.Count );
        }
        return fake_contenstants;
    }

    public static Percentile get_percentile( double profit_per_second )        
    {
        // Any override other than Invalid wins before the table is consulted.
        if( PercentileOverride != Percentile.Invalid )
            return PercentileOverride;
        if( s_contestants == null )
            return Percentile.TopHundred;

        for (int i = 0; i < NUM_CONTESTANTS; ++i )
        {
            var cs = s_contestants[ i ];
            // Returns the percentile of the first contestant in table order whose profit this
            // value reaches. A value below all of them falls through to TopHundred.
            if( profit_per_second >= cs.ProfitPerSecond )
                return cs.Percentile;
        }
        return Percentile.TopHundred;
    }

    public static double get_random_profit_per_second(TournamentLeauge league)
    {
        return get_random_profit_per_second(MathHelperZoo.get_exponent(league.ProfitMin), MathHelperZoo.get_exponent(league.ProfitMax));
    }

    public static double get_random_profit_per_second(int exp_min, int exp_max)
    {
        double pps = 1;
        // The exponent is at least 10 and below exp_max, because the integer Range excludes its
        // upper bound.
        int exponent = UnityEngine.Random.Range(Mathf.Max(10, exp_min), exp_max);
        float leader = UnityEngine.Random.Range(0.00001f, 0.99999f);
        // Leader and exponent are joined as text. For example, 0.5 and 12 give 0.5000e12, which
        // parses to 5e11. A failed parse leaves pps at 0.
        double.TryParse(string.Format("{0}e{1}", leader.ToString("N4"), exponent), out pps);
        return pps;
    }

    public static void cycle_percentile_override()
    {
        // Steps the override up one Percentile value at a time to TopHundred, then back to
        // Invalid, which turns it off.
        if( PercentileOverride < Percentile.TopHundred )
            PercentileOverride = PercentileOverride + 1;
        else
            PercentileOverride = Percentile.Invalid;
    }
}
