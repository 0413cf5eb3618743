/// <summary>
/// Percentile bands with explicit values from 1 to 100; Invalid is -1.
/// </summary>
public enum Percentile
{
	Invalid = -1,

	TopOne = 1,
	TopTwo = 2,
	TopThree = 3,
	TopTen = 10,
	TopTwentyFive = 25,
	TopFifty = 50,
	TopEighty = 80,
	TopNinety = 90,
	TopHundred = 100,
}
