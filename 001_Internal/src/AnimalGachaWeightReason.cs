/*
 * Combinable bit flags, one bit each; None is 0 and Invalid, at -1, has every bit set.
 */
using System;

[Flags]
public enum AnimalGachaWeightReason
{
	Invalid = -1,

	None = 0,

	AnimalIsLocked = 1 << 0,
	AnimalIsNotAvailable = 1 << 1,
	AnimalIsNotGacha = 1 << 2,
	AnimalIsOnCooldown = 1 << 3,
	
	DuplicateBanned = 1 << 4,
	FestivalDoesNotMatch = 1 << 5,
	Empty = 1 << 6,
	Decay = 1 << 7,
	IsOnCooldownRarity_05 = 1 << 8,
}
