/// <summary>
/// One entry of a level's leaderboard: a user and their score on that level.
/// </summary>
public class LevelUserScorePair
{
    public LevelUserScorePair(string user_id, int score)
    {
        UserId = user_id;
        Score = score;
    }

    public string UserId { get; private set; }

    public int Score { get; private set; }
}
