/// <summary>
/// Three screen aspect ratios numbered 0 to 2; Invalid is -1.
/// </summary>
public enum AspectRatio
{
	Invalid = -1,
	
	Ratio_3_4 = 0,
	Ratio_9_16 = 1,
	Ratio_9_18 = 2,
}
