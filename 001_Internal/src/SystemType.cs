/*
 * One bit per system, from 1 to 256. Invalid is -1, which sets every bit, so Invalid.HasFlag(x) is
 * always true.
 */
using System;

[Flags]
public enum SystemType
{
	Invalid = -1,

	None = 0,

	ProductCandy = 1 << 0,
	AnimalGacha = 1 << 1,
	Perks = 1 << 2,
	Eggs = 1 << 3,
	LuckyEvents = 1 << 4,
	ProductCandyQueue = 1 << 5,
	RandomCandy =  1 << 6,
	MergeCombo = 1 << 7,
	HabitatUpgrade = 1 << 8,
}
