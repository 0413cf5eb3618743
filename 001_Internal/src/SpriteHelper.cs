/*
 * Maps game data (currencies, perk categories, shop and in-app products, rarities, quest
 * categories, tiers and animal variants) to sprite name strings, which callers presumably use to
 * look up images. Every method is a stateless switch or if-chain, so the class holds no state and
 * its methods can be called in any order. Unmatched input gets one of two fallbacks: some methods
 * return string.Empty, which callers must handle, and others return one of the default constants
 * below.
 */
using UnityEngine;

public static class SpriteHelper
{
	/// <summary>
	/// Several of these constants are returned both by an explicit case and by a method's fallback,
	/// so changing one changes both paths at once.
	/// </summary>
	public const string SPRITE_NAME_ANIMAL_BASE = "IconAnimal_Base";
	public const string SPRITE_NAME_ANIMAL_FANCY = "IconAnimal_Fancy";
	public const string SPRITE_NAME_ANIMAL_HYBRID = "IconAnimal_Hybrid";
	public const string SPRITE_NAME_ANIMAL_FAVORITE = "IconBannerFavorite";
	public const string SPRITE_NAME_DEFAULT_PERK_CATEGORY = "IconPerkNode_Circle_Animal";
	public const string SPRITE_NAME_DEFAULT_PERK_CATEGORY_HIGHLIGHT = "SpritePerkHighlightCircleAnimal";
	public const string SPRITE_NAME_DEFAULT_PERK_CATEGORY_UNAVAILABLE = "IconPerkNode_Circle_Animal_Unavailable";
	public const string SPRITE_NAME_DEFAULT_PRODUCT = "IconCurrencyPremium00";
	public const string SPRITE_NAME_DEFAULT_RARITY_GACHA_REVEAL = "IconRarityGacha_01";

	/// <summary>
	/// Returns string.Empty for any CurrencyType without a case here, so a newly added currency
	/// shows no icon until a case is added.
	/// </summary>
	public static string get_sprite_name(CurrencyType currency_type)
	{
		switch (currency_type)
		{
			case CurrencyType.CrateKey:
				return "IconCrateKey";
			case CurrencyType.FestivalChristmas:
				return "IconCurrencyFestivalChristmas";
			case CurrencyType.FestivalEaster:
				return "IconCurrencyFestivalEaster";
			case CurrencyType.FestivalFathersDay:
				return "IconCurrencyFestivalFathersDay";
			case CurrencyType.FestivalHalloween:
				return "IconCurrencyFestivalHalloween";
			case CurrencyType.FestivalIndependenceDay:
				return "IconCurrencyFestivalIndependenceDay";
			case CurrencyType.FestivalLaborDay:
				return "IconCurrencyFestivalLaborDay";
			case CurrencyType.FestivalStPatricks:
				return "IconCurrencyFestivalStPatricks";
			case CurrencyType.FestivalSummer:
				return "IconCurrencyFestivalSummer";
			case CurrencyType.FestivalSuperBowl:
				return "IconCurrencyFestivalSuperBowl";
			case CurrencyType.FestivalThanksgiving:
				return "IconCurrencyFestivalThanksgiving";
			case CurrencyType.FestivalValentines:
				return "IconCurrencyFestivalValentines";
			case CurrencyType.Perk:
				return "IconCurrencyPerk";
			case CurrencyType.Premium:
				return "IconCurrencyPremium";
			case CurrencyType.ProfitMultiplier:
				return "IconProfitMultiplier";
			case CurrencyType.QuestPoint:
				return "IconQuestPoint";
			case CurrencyType.Soft:
				return "IconCurrencySoft";
			case CurrencyType.TokenGachaBronze:
				return "IconTokenGachaBronze";
			case CurrencyType.TokenGachaSilver:
				return "IconTokenGachaSilver";
			case CurrencyType.TokenGachaGold:
				return "IconTokenGachaGold";
			case CurrencyType.TokenFortuneWheel:
				return "IconTokenFortuneWheel";
			case CurrencyType.TokenProductCurrencySoft:
				return "IconTokenProductSoft";
			case CurrencyType.TokenProfitBoost:
				return "IconTokenProfitBoost";
			case CurrencyType.TokenQuest:
				return "IconTokenQuest";
			case CurrencyType.TokenQuestRefresh:
				return "IconTokenQuestRefresh";
			case CurrencyType.VIP:
				return "IconVIP";
			case CurrencyType.VIPTime:
				return "IconVIPTime";
			default:
				break;
		}

		return string.Empty;
	}

	/// <summary>
	/// Animal and any unlisted category both give the circle sprite. get_sprite_name_highlight and
	/// get_sprite_name_unavailable follow the same three-way shape, so a new category needs a case
	/// in all three.
	/// </summary>
	public static string get_sprite_name(PerkCategory perk_category)
	{
		switch (perk_category)
		{
			case PerkCategory.Animal:
				return SPRITE_NAME_DEFAULT_PERK_CATEGORY;
			case PerkCategory.Candy:
				return "IconPerkNode_Diamond_Candy";
			case PerkCategory.Habitat:
				return "IconPerkNode_Triangle_Habitat";
		}

		return SPRITE_NAME_DEFAULT_PERK_CATEGORY;
	}

	/// <summary>
	/// Several product types share one sprite. The three perk-currency products reuse the same name
	/// as CurrencyType.Perk, and the soft-currency products reuse the name of CurrencyType.Soft.
	/// </summary>
	public static string get_sprite_name(ProductType product_type)
	{
		switch (product_type)
		{
			case ProductType.AnimalCollection_10:
			case ProductType.AnimalCollection_25:
			case ProductType.AnimalCollection_50:
				return "IconAnimalCollection";
			case ProductType.CurrencyPerkPremium:
			case ProductType.CurrencyPerkSoft:
			case ProductType.CurrencyPerkExchange:
				return "IconCurrencyPerk";
			case ProductType.CurrencySoft_00:
			case ProductType.CurrencySoft_01:
			case ProductType.CurrencySoftExchange:
				return "IconCurrencySoft";
			case ProductType.EggHybrid:
				return "IconEggHybrid";
			case ProductType.GachaBronze:
				return "IconTokenGachaBronze";
			case ProductType.GachaSilver:
				return "IconTokenGachaSilver";
			case ProductType.GachaGold:
				return "IconTokenGachaGold";
			case ProductType.TokenGachaBronze_01:
			case ProductType.TokenGachaBronze_03:
			case ProductType.TokenGachaBronze_05:
			case ProductType.TokenGachaBronze_10:
				return "IconTokenGachaBronze_Pack00";
			case ProductType.TokenGachaSilver_01:
			case ProductType.TokenGachaSilver_03:
			case ProductType.TokenGachaSilver_05:
				return "IconTokenGachaSilver_Pack00";
			// Silver is the only gacha token line whose 10-pack gets its own sprite. All four
			// bronze packs share Pack00.
			case ProductType.TokenGachaSilver_10:
				return "IconTokenGachaSilver_Pack01";
		}

		// Any product type without a case here, such as a product added later, gets the first
		// premium-currency icon.
		return SPRITE_NAME_DEFAULT_PRODUCT;
	}

	/// <summary>
	/// The listed IAP products map in order to suffixes 00 through 05; anything else gets suffix
	/// 00.
	/// </summary>
	public static string get_sprite_name(ProductTypeIAP product_type)
	{
		switch (product_type)
		{
			// This explicit case returns the same value as the fallback, so this product looks the
			// same as an unknown IAP product.
			case ProductTypeIAP.CurrencyPremium50_USD01:
				return SPRITE_NAME_DEFAULT_PRODUCT;
			case ProductTypeIAP.CurrencyPremium300_USD05:
				return "IconCurrencyPremium01";
			case ProductTypeIAP.CurrencyPremium720_USD10:
				return "IconCurrencyPremium02";
			case ProductTypeIAP.CurrencyPremium1500_USD20:
				return "IconCurrencyPremium03";
			case ProductTypeIAP.CurrencyPremium4000_USD50:
				return "IconCurrencyPremium04";
			case ProductTypeIAP.CurrencyPremium10000_USD100:
				return "IconCurrencyPremium05";
		}

		return SPRITE_NAME_DEFAULT_PRODUCT;
	}

	/// <summary>
	/// Rarity _01 to _05 map to the same numeric suffix; any other value returns string.Empty.
	/// </summary>
	public static string get_sprite_name(Rarity rarity)
	{
		switch (rarity)
		{
			case Rarity._01:
				return "IconRarity_01";
			case Rarity._02:
				return "IconRarity_02";
			case Rarity._03:
				return "IconRarity_03";
			case Rarity._04:
				return "IconRarity_04";
			case Rarity._05:
				return "IconRarity_05";
		}

		return string.Empty;
	}

	/// <summary>
	/// is_frame_small only inserts "_Small" into the name. For example, Rarity._03 with true gives
	/// "SpritePolaroidFrameRarity_Small_03".
	/// </summary>
	public static string get_sprite_name_frame(Rarity rarity, bool is_frame_small)
	{
		switch (rarity)
		{
			case Rarity._01:
				return is_frame_small ? "SpritePolaroidFrameRarity_Small_01" : "SpritePolaroidFrameRarity_01";
			case Rarity._02:
				return is_frame_small ? "SpritePolaroidFrameRarity_Small_02" : "SpritePolaroidFrameRarity_02";
			case Rarity._03:
				return is_frame_small ? "SpritePolaroidFrameRarity_Small_03" : "SpritePolaroidFrameRarity_03";
			case Rarity._04:
				return is_frame_small ? "SpritePolaroidFrameRarity_Small_04" : "SpritePolaroidFrameRarity_04";
			case Rarity._05:
				return is_frame_small ? "SpritePolaroidFrameRarity_Small_05" : "SpritePolaroidFrameRarity_05";
		}

		return string.Empty;
	}

	/// <summary>
	/// Unlike get_sprite_name(Rarity), an unknown rarity falls back to the _01 reveal sprite
	/// instead of an empty string.
	/// </summary>
	public static string get_sprite_name_gacha_reveal(Rarity rarity)
	{
		switch (rarity)
		{
			case Rarity._01:
				return SPRITE_NAME_DEFAULT_RARITY_GACHA_REVEAL;
			case Rarity._02:
				return "IconRarityGacha_02";
			case Rarity._03:
				return "IconRarityGacha_03";
			case Rarity._04:
				return "IconRarityGacha_04";
			case Rarity._05:
				return "IconRarityGacha_05";
		}

		return SPRITE_NAME_DEFAULT_RARITY_GACHA_REVEAL;
	}

	public static string get_sprite_name_highlight(PerkCategory perk_category)
	{
		switch (perk_category)
		{
			case PerkCategory.Animal:
				return SPRITE_NAME_DEFAULT_PERK_CATEGORY_HIGHLIGHT;
			case PerkCategory.Candy:
				return "SpritePerkHighlightDiamondCandy";
			case PerkCategory.Habitat:
				return "SpritePerkHighlightTriangleHabitat";
		}

		return SPRITE_NAME_DEFAULT_PERK_CATEGORY_HIGHLIGHT;
	}

	/// <summary>
	/// The mapping is shifted by one against Rarity: RareBronze gives "IconRarity_02" and
	/// RarePlatinum gives "IconRarity_05", so a quest category never yields "IconRarity_01". Other
	/// categories return string.Empty.
	/// </summary>
	public static string get_sprite_name_rarity(QuestCategory quest_category)
	{
		switch (quest_category)
		{
			case QuestCategory.RareBronze:
				return "IconRarity_02";
			case QuestCategory.RareSilver:
				return "IconRarity_03";
			case QuestCategory.RareGold:
				return "IconRarity_04";
			case QuestCategory.RarePlatinum:
				return "IconRarity_05";
		}

		return string.Empty;
	}

	/// <summary>
	/// Uses the same shifted mapping as the QuestCategory overload, from Bronze giving _02 to
	/// Platinum giving _05, with string.Empty for other tiers.
	/// </summary>
	public static string get_sprite_name_rarity(TierType tier_type)
	{
		switch (tier_type)
		{
			case TierType.Bronze:
				return "IconRarity_02";
			case TierType.Silver:
				return "IconRarity_03";
			case TierType.Gold:
				return "IconRarity_04";
			case TierType.Platinum:
				return "IconRarity_05";
		}

		return string.Empty;
	}

	/// <summary>
	/// Falls back to the Animal sprite like the other two perk-category methods.
	/// </summary>
	public static string get_sprite_name_unavailable(PerkCategory perk_category)
	{
		switch (perk_category)
		{
			case PerkCategory.Animal:
				return SPRITE_NAME_DEFAULT_PERK_CATEGORY_UNAVAILABLE;
			case PerkCategory.Candy:
				return "IconPerkNode_Diamond_Candy_Unavailable";
			case PerkCategory.Habitat:
				return "IconPerkNode_Triangle_Habitat_Unavailable";
		}

		return SPRITE_NAME_DEFAULT_PERK_CATEGORY_UNAVAILABLE;
	}

	/// <summary>
	/// Hybrid is checked before fancy here, so an animal that is both hybrid and fancy gets the
	/// hybrid sprite. The two overloads below check fancy first. An animal that is none of the
	/// three returns string.Empty.
	/// </summary>
	public static string get_sprite_name_variant(Animal animal)
	{
		if (animal == null)
		{
			return string.Empty;
		}
		if (animal.IsHybrid)
		{
			return SPRITE_NAME_ANIMAL_HYBRID;
		}
		if (animal.IsFancy)
		{
			return SPRITE_NAME_ANIMAL_FANCY;
		}
		if (animal.IsBaseType)
		{
			return SPRITE_NAME_ANIMAL_BASE;
		}

		return string.Empty;
	}

	/// <summary>
	/// The is_fancy argument wins over the definition's own flags, so a hybrid definition with
	/// is_fancy true gives the fancy sprite.
	/// </summary>
	public static string get_sprite_name_variant(AnimalDefinition definition, bool is_fancy)
	{
		if (definition == null)
		{
			return string.Empty;
		}
		if (is_fancy)
		{
			return SPRITE_NAME_ANIMAL_FANCY;
		}
		if (definition.IsHybrid)
		{
			return SPRITE_NAME_ANIMAL_HYBRID;
		}
		if (definition.IsBaseType)
		{
			return SPRITE_NAME_ANIMAL_BASE;
		}

		return string.Empty;
	}

	/// <summary>
	/// AnimalType.Invalid returns string.Empty before any flag is read. The hybrid and base checks
	/// use EnumHelper, and is_fancy takes precedence as in the definition overload.
	/// </summary>
	public static string get_sprite_name_variant(AnimalType animal_type, bool is_fancy)
	{
		if (animal_type == AnimalType.Invalid)
		{
			return string.Empty;
		}
		if (is_fancy)
		{
			return SPRITE_NAME_ANIMAL_FANCY;
		}
		if (EnumHelper.is_hybrid(animal_type))
		{
			return SPRITE_NAME_ANIMAL_HYBRID;
		}
		if (EnumHelper.is_base_type(animal_type))
		{
			return SPRITE_NAME_ANIMAL_BASE;
		}

		return string.Empty;
	}
}
