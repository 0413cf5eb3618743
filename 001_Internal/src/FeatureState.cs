/// <summary>
/// Feature phases numbered 0 to 3, from Preview to Concluding; Invalid is -1.
/// </summary>
public enum FeatureState
{
	Invalid = -1,
	
	Preview    = 0,
	Active     = 1,
	Scoring    = 2,
	Concluding = 3
}
