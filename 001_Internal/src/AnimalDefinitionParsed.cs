/*
 * A plain struct record of one animal's definition settings: category, its own and two base animal
 * types, unlock type, profit figures, egg and gacha weights, size ranges and rarity. Most profit,
 * weight and rarity fields come in pairs, a plain field and one ending in Fancy.
 */
using UnityEngine;

/// <summary>
/// Being a struct, it is copied on assignment and when passed by value, so changing a copy leaves
/// the source unchanged.
/// </summary>
public struct AnimalDefinitionParsed
{
	public AnimalCategory AnimalCategory;
	public AnimalType AnimalType;
	public AnimalType AnimalTypeBaseA;
	public AnimalType AnimalTypeBaseB;
	public AnimalUnlockType AnimalUnlockType;
	public double BabyProfitCoefficient;
	public double BabyProfitDuration;
	public int EggWeight;
	public int EggWeightFancy;
	public int GachaShowcaseSortWeightBronze;
	public int GachaShowcaseSortWeightGold;
	public int GachaShowcaseSortWeightSilver;
	public int GachaWeight;
	public float HeightMax;
	public float HeightMin;
	public bool IsUnlockedAutomatically;
	public float MassMax;
	public float MassMin;
	public double ProfitAuxMax;
	public double ProfitAuxMin;
	public double ProfitAuxMaxFancy;
	public double ProfitAuxMinFancy;
	public double ProfitBase;
	public double ProfitBaseFancy;
	public double ProfitCoefficient;
	public double ProfitCoefficientFancy;
	public Rarity Rarity;
	public Rarity RarityFancy;
}
