/// <summary>
/// Members after Invalid are implicit, so Default = 0, Error = 1 and Skip = 2; their order fixes
/// these values.
/// </summary>
public enum CompletionType
{
	Invalid = -1,
	
	Default,    // Did not Skip or Error
	Error,      // Terminated by an Error
	Skip,       // Player chose to Skip
}
