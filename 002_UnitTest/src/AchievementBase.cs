/// <summary>
/// Abstract achievement class containing the most basic information
/// which defines an achievement.
/// </summary>
public abstract class AchievementBase
{
    /// <summary>
    /// Only subclasses can create instances, and the setters are protected, so outside code changes
    /// state only through subclass methods.
    /// </summary>
    protected AchievementBase() { }

    /// <summary>
    /// Gets the Id. of the achievement.
    /// Used for identifying achievements between game sessions with AchievementsManager.update
    /// and for retrieving achievements from achievement store through adapters.
    /// </summary>
    public virtual string Identifier { get; protected set; }

    /// <summary>
    /// Gets the display name of the achievement.
    /// Used for identifying achievements to the client through
    /// UI features in achievement stores.
    /// </summary>
    public virtual string DisplayName { get; protected set; }

    /// <summary>
    /// Gets the description of the achievement. Used for
    /// identifying achievements to the client through UI.
    /// </summary>
    public virtual string Description { get; protected set; }

    /// <summary>
    /// Gets a value indicating whether this achievement is hidden and shouldn't be displayed in UI.
    /// </summary>
    public virtual bool IsHidden { get; protected set; }

    /// <summary>
    /// Gets the progress amount to display.
    /// </summary>
    public virtual float CurrentAmount { get; protected set; }

    /// <summary>
    /// Gets the max progress amount.
    /// </summary>
    public virtual float TargetAmount { get; protected set; }

    /// <summary>
    /// Gets a value indicating whether achievement reward has been claimed.
    /// </summary>
    public virtual bool HasClaimed { get; protected set; }

    /// <summary>
    /// Gets the a string containing the additional data. Empty if none present.
    /// </summary>
    public virtual string AdditionalData { get; protected set; }

    public float PercentComplete
    {
        get
        {
            // A fraction, not a percent: 3 of 4 gives 0.75. Float division by a zero target gives
            // infinity for a positive amount and NaN for 0.
            return CurrentAmount / TargetAmount;
        }
    }
    public bool HasCompleted 
    {
        get
        {
            // With a target of 0, any positive amount counts as completed, while 0 of 0 (NaN) does
            // not.
            return PercentComplete >= 1.0f;
        }
    }

    public override string ToString()
    {
        // HasCompleted is evaluated each time this string is built.
        string to_string = string.Format( "Identifier: {0}, " +
                                           "DisplayName: {1}, " +
                                           "Description: {2}, " +
                                           "IsHidden: {3}, " +
                                           "CurrentAmount: {4}, " +
                                           "TargetAmount: {5}, " +
                                           "HasCompleted: {6}, " +
                                           "HasClaimed: {7}, " +
                                           "AdditionalData: {8}",
                                            Identifier,
                                            DisplayName,
                                            Description,
                                            IsHidden,
                                            CurrentAmount,
                                            TargetAmount,
                                            HasCompleted,
                                            HasClaimed,
                                            AdditionalData
                                           );
        return to_string;
    }
}
