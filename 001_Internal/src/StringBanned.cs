/// <summary>
/// Words a player-chosen name may not contain; PlayerManager matches them as substrings without
/// regard to case.
/// </summary>
public static class StringBanned
{
    public static readonly string[] LIST = new string[]
    {
        "admin",
        "moderator",
        "asshole",
        "bastard",
        "bitch",
        "bollocks",
        "cock",
        "crap",
        "cunt",
        "dick",
        "fuck",
        "nazi",
        "penis",
        "piss",
        "porn",
        "pussy",
        "shit",
        "slut",
        "twat",
        "vagina",
        "whore",
    };
}
