/// <summary>
/// Egg kinds with explicit values; Hybrid stands apart at 80000.
/// </summary>
public enum EggType
{
	Invalid = -1,

	Basic_01_02 = 20102,
	Basic_01_03 = 20103,
	Basic_01_05 = 20105,
	Basic_02_05 = 20205,
	Basic_03_05 = 20305,

	// Animal Hybrids

	Hybrid = 80000,
	
}
