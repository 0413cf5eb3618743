/// <summary>
/// Values are spaced apart, and Perk 1600 and Shop 1900 match the AlertType numbers of the same
/// name.
/// </summary>
public enum AnimalUnlockType
{
	Invalid = -1,
	
	// Animal Unlock Types
	Debug    = 400,
	Habitat  = 800,
	Perk     = 1600,
	Shop     = 1900,
	
	UnitTest = 2120,
}
