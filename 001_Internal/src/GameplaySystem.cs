/// <summary>
/// Records the player level at which a system type unlocks.
/// </summary>
public class GameplaySystem
{
    public int PlayerLevelRequirement { get; private set; }

    public SystemType SystemType { get; private set; }

    /// <summary>
    /// True only when the level crosses the requirement. With a requirement of 5, going from 4 to 5
    /// or from 4 to 7 is true, and going from 5 to 6 is false.
    /// </summary>
    public bool is_newly_unlocked(int level_previous, int level_new)
    {
        return level_previous < this.PlayerLevelRequirement && this.PlayerLevelRequirement <= level_new;
    }

    public static GameplaySystem create(SystemType system_type, int player_level_requirement)
    {
        return new GameplaySystem
        {
            SystemType = system_type,
            PlayerLevelRequirement = player_level_requirement
        };
    }
}
