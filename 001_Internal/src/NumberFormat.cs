/// <summary>
/// Two number formats: Default at 0 and Scientific at 1.
/// </summary>
public enum NumberFormat
{
	Default    = 0,

	Scientific = 1,
}
