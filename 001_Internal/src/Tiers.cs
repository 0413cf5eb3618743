/// <summary>
/// SubTier _00 to _09 equal their digits, and TierType steps by ten from Wooden 0 to Platinum 40.
/// </summary>
public enum SubTier
{
	Invalid = -1,

	_00 = 0,
	_01 = 1,
	_02 = 2,
	_03 = 3,
	_04 = 4,
	_05 = 5,
	_06 = 6,
	_07 = 7,
	_08 = 8,
	_09 = 9
}

public enum TierType
{
	Invalid = -1,

	Wooden = 0,
	Bronze = 10,
	Silver = 20,
	Gold = 30,
	Platinum = 40,

	Global = 100,
	None = 200
}
