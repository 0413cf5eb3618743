/// <summary>
/// Rarity levels _00 to _05 equal their digits, and Global, 999999999, sits apart from them.
/// </summary>
public enum Rarity
{
	Invalid = -1,

	_00 = 0,
	_01 = 1,
	_02 = 2,
	_03 = 3,
	_04 = 4,
	_05 = 5,

	Global = 999999999
}
