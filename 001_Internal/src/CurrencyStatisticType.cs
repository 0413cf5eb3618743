/*
 * Bit flags for currency statistics; All at -1 has every bit set, None is 0.
 */
using System;

[Flags]
public enum CurrencyStatisticType
{
	All = -1,
	
	None              = 0,
	Acquired          = 1 << 0,
	AcquiredLevel     = 1 << 1,
	Current           = 1 << 2,
	Spent             = 1 << 3,
	SpentLevel        = 1 << 4,
	Max               = 1 << 5,
}
