/*
 * One tournament entry, either a social friend or a named contestant. Its integer sort weight
 * encodes profit per second, ordering first by order of magnitude and then by leading digits.
 */
using UnityEngine;

public class TournamentContestant : ISortable
{
    public GCFacebookFriend Friend              { get; private set; }
    public string           DisplayName         { get; private set; }
    public double           ProfitPerSecond     { get; private set; }
    public Percentile       Percentile          { get; set; }

    public int SortWeight                       { get; private set; }
    public string UniqueID                      { get; private set; }

    public TournamentContestant(GCFacebookFriend friend, double profit_per_second, Percentile percentile = Percentile.Invalid)
        : this(string.Empty, string.Empty, profit_per_second, percentile)
    {
        // A null friend keeps the empty name and ID from the chained constructor, but profit and
        // sort weight are still set.
        if (friend == null)
            return;

        Friend = friend;
        DisplayName = friend.FullName;
        UniqueID = TournamentManager.get_sub_id(friend);
    }

    public TournamentContestant(string unique_id, string name, double profit_per_second, Percentile percentile = Percentile.Invalid)
    {
        DisplayName         = name;
        ProfitPerSecond     = profit_per_second;
        Percentile = percentile;

        UniqueID            = unique_id;

        string exponent_string = profit_per_second.ToString("e4");
        float leader = float.Parse(exponent_string.Substring(0, exponent_string.IndexOf("e")));
        int exponent = int.Parse(exponent_string.Substring(exponent_string.IndexOf("e")+1));
        // Example: 12345.6 formats as 1.2346e+004, giving leader 1.2346 and exponent 4, so the
        // weight is 40000 + 1234 = 41234. The leader lies in [1, 10) for positive profits, so the
        // digit part stays within 1000 to 9999 and the exponent dominates.
        SortWeight = exponent * 10000 + Mathf.FloorToInt(leader * 1000);
    }

    public static readonly TournamentContestant[] EMPTY_ARRAY = new TournamentContestant[]{};
}
