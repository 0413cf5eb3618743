/*
 * Conversion and classification tables for the game's enums. The string parsers ignore case and
 * fall back to an Invalid member, or another fixed default, instead of throwing. Switch tables
 * carry one enum over to a related one, such as festival to currency, reward source to currency
 * source, or habitat to category, and membership predicates group values. Generic helpers build
 * value arrays and name dictionaries from Enum.GetValues and pad dictionaries so that every member
 * has an entry. s_dictionaries is the shared mutable state: register_dictionary fills it and
 * get_string reads it, so a type must be registered before its names can be looked up.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// The class is static so that every method with a this-parameter can act as an extension method,
/// which C# allows only in a non-generic static class.
/// </summary>
public static class EnumHelper
{
	/// <summary>
	/// Maps each of ten price tiers to its festival pack product, using the comparer from
	/// default(EnumEqualityComparer&lt;PriceTier&gt;). is_product_iap_festival scans the values of
	/// this map, so a festival pack counts there only once it is listed here. Indexing with a tier
	/// that has no entry throws KeyNotFoundException; TryGetValue avoids that.
	/// </summary>
	public static readonly Dictionary<PriceTier, ProductTypeIAP> PRODUCT_TYPES_FESTIVAL = new Dictionary<PriceTier, ProductTypeIAP>( default( EnumEqualityComparer<PriceTier> ) )
    {
        { PriceTier.One, ProductTypeIAP.PackFestivalPriceOne },
        { PriceTier.Two, ProductTypeIAP.PackFestivalPriceTwo },
        { PriceTier.Three, ProductTypeIAP.PackFestivalPriceThree },
        { PriceTier.Five, ProductTypeIAP.PackFestivalPriceFive },
        { PriceTier.Ten, ProductTypeIAP.PackFestivalPriceTen },

        { PriceTier.Fifteen, ProductTypeIAP.PackFestivalPriceFifteen },
        { PriceTier.Twenty, ProductTypeIAP.PackFestivalPriceTwenty },
        { PriceTier.TwentyFive, ProductTypeIAP.PackFestivalPriceTwentyFive },
        { PriceTier.Fifty, ProductTypeIAP.PackFestivalPriceFifty },
        { PriceTier.Hundred, ProductTypeIAP.PackFestivalPriceHundred }
    };

	/// <summary>
	/// Read only by is_product_iap_fortune_wheel, so adding a product here is enough for that check
	/// to accept it. is_product_iap_pack keeps its own switch list and does not read this array.
	/// </summary>
	public static readonly ProductTypeIAP[] PRODUCT_TYPES_FORTUNE_WHEEL = new ProductTypeIAP[]
	{
		ProductTypeIAP.PackFortuneWheel
	};

	/// <summary>
	/// Holds one name dictionary per enum Type. Values are stored as object because each dictionary
	/// has a different generic type; get_string casts them back to Dictionary&lt;TEnum,string&gt;.
	/// Only register_dictionary writes here, and 100 is just the initial capacity, not a limit.
	/// </summary>
	static readonly Dictionary<Type,object> s_dictionaries = new Dictionary<Type, object>(100);

	/// <summary>
	/// Builds a copy of source that is one element longer, with item appended, and leaves source
	/// itself unchanged. result is assigned only on success. For source {A, B} and item C, result
	/// becomes {A, B, C} and the method returns true. For item B, or for a null source, it returns
	/// false and result keeps whatever it held before.
	/// </summary>
	public static bool add_unique_enum<TEnum>( this TEnum[] source, TEnum item, ref TEnum[] result ) where TEnum : struct
	{
		if ( source == null ) { return false; }
		
		// Array.IndexOf uses the default equality for the enum type, so items are compared by
		// value and a duplicate anywhere in source blocks the add.
		if( Array.IndexOf<TEnum>( source, item ) != -1 ) { return false; }
		
		int source_length = source.Length;
		// Arrays cannot grow, so a new array is allocated. Array.Copy fills indices 0 to length -
		// 1, and the final slot receives the item.
		result = new TEnum[source_length + 1];
		Array.Copy( source, result, source_length );
		result[source_length] = item;
		
		return true;
	}

	/// <summary>
	/// The List form changes source in place instead of returning a new collection. It returns
	/// false for a null list or an item that is already present, so repeated calls with the same
	/// value add that value only once.
	/// </summary>
	public static bool add_unique_enum<TEnum>( this List<TEnum> source, TEnum item ) where TEnum : struct
	{
		if ( source == null ) { return false; }

		if( source.Contains( item ) ) { return false; }
		
		source.Add( item );
		
		return true;
	}

	public static void find_missing_enums<TEnum>( this IList<TEnum> list ) where TEnum : struct
	{
		if ( list == null ) { return; }

		var values = Enum.GetValues( typeof( TEnum ) );

		foreach (TEnum val in values)
		{
			if ( list.Contains( val ) ) { continue; }
		}

		if ( is_list_unique( list ) == false )
		{
		}
	}

	/// <summary>
	/// Returns default_value when is_null_or_empty returns true, otherwise the element at index 0.
	/// For {C, A} the result is C, because list position decides, not the enum's numeric order.
	/// </summary>
	public static TEnum first_enum<TEnum>( this IList<TEnum> source, TEnum default_value ) where TEnum : struct
	{
		return ( ( source.is_null_or_empty() == true ) ? default_value : source[0] );
	}

	/// <summary>
	/// Parses a name without ever throwing. Null or empty text short-circuits to Invalid, and any
	/// exception from Enum.Parse is swallowed, which leaves Invalid. Because ignoreCase is true,
	/// "bear" and "BEAR" both give Bear. Enum.Parse also ignores surrounding whitespace and accepts
	/// numeric text, so a digit string yields that raw value whether or not it names a member.
	/// </summary>
	public static AnimalCategory get_animal_category( string animal_category_string )
	{
		if( String.IsNullOrEmpty( animal_category_string ) ) { return AnimalCategory.Invalid; }

		AnimalCategory result = AnimalCategory.Invalid;
		
		try { result = (AnimalCategory)Enum.Parse( typeof( AnimalCategory ), animal_category_string, true ); } catch {}
		
		return result;
	}

	/// <summary>
	/// Maps a list of animal types to their categories. The argument animal_types[i] is an
	/// AnimalType, so overload resolution picks the switch-based get_animal_category, not the
	/// string parser. Invalid categories are skipped, and the collected list is returned as a new
	/// array.
	/// </summary>
	public static AnimalCategory[] get_animal_categories( IList<AnimalType> animal_types )
	{
		// A null or empty input returns AnimalEnums.EMPTY_ANIMAL_CATEGTORY instead of allocating a
		// new list and array.
		if( animal_types.is_null_empty() == true ) { return AnimalEnums.EMPTY_ANIMAL_CATEGTORY; }

		int animal_type_count = animal_types.Count;
		var animal_categories = new List<AnimalCategory>();

		for( int i = 0; i < animal_type_count; ++i )
		{
			AnimalCategory animal_category = get_animal_category( animal_types[i] );

			// A type outside every case group, including Invalid, maps to Invalid and is dropped
			// here. An input made only of unmapped types therefore yields an empty array rather
			// than a failure.
			if( animal_category != AnimalCategory.Invalid )
			{
				animal_categories.add_unique( animal_category );
			}
		}

		return animal_categories.ToArray();
	}

	/// <summary>
	/// Assigns each AnimalType to exactly one category through grouped case labels. C# rejects a
	/// repeated case label, so a type cannot sit in two groups. A type absent from every group,
	/// including a newly added enum member, falls through to Invalid. That makes is_hybrid false
	/// for it and drops it from get_animal_categories.
	/// </summary>
	public static AnimalCategory get_animal_category( this AnimalType animal_type )
	{
		switch( animal_type )
        {
            case AnimalType.BearBlack:
            case AnimalType.BearGrizzly:
            case AnimalType.BearNandi:
            case AnimalType.BearPanda:
            case AnimalType.BearPolar:
            case AnimalType.BearSpectacled:
            case AnimalType.UrsaMajor:

                return AnimalCategory.Bear;

            case AnimalType.Bison:
            case AnimalType.BuffaloAfrican:
            case AnimalType.Bull:
            case AnimalType.Taurus:

                return AnimalCategory.Bovine;

            case AnimalType.WolfArctic:
            case AnimalType.WolfDire:
            case AnimalType.WolfGrey:
            case AnimalType.Dingo:
            case AnimalType.DogAfricanWild:
            case AnimalType.Inugami:
            case AnimalType.Lupus:

                return AnimalCategory.Canine;

            case AnimalType.DragonGreen:
            case AnimalType.DragonPink:
            case AnimalType.DragonPurple:
            case AnimalType.DragonRainbow:

                return AnimalCategory.Dragon;

            case AnimalType.Lion:
            case AnimalType.LionBlack:
            case AnimalType.LionMountain:
            case AnimalType.LionWhite:
            case AnimalType.LeopardClouded:
            case AnimalType.LeopardRainbow:
            case AnimalType.LeopardSnow:
            case AnimalType.Tiger:
            case AnimalType.TigerSabreTooth:
            case AnimalType.TigerWhite:
            case AnimalType.Bastet:
            case AnimalType.Jaguar:
            case AnimalType.LeoZodiac:
            case AnimalType.Panther:
            case AnimalType.Sphinx:

                return AnimalCategory.Feline;

            case AnimalType.Ibex:
            case AnimalType.Markhor:

                return AnimalCategory.Goat;

            case AnimalType.Alicorn:
            case AnimalType.Appaloosa:
            case AnimalType.Camelopardalis:
            case AnimalType.Donkey:
			case AnimalType.Equuleus:
            case AnimalType.Giraffe:
            case AnimalType.HorseArabian:
            case AnimalType.IrishDraught:
            case AnimalType.Pegasus:
            case AnimalType.Unicorn:
            case AnimalType.Zebra:

                return AnimalCategory.Horse;

            case AnimalType.Peacock:
            case AnimalType.PeacockAlbino:
            case AnimalType.PeacockNoir:
            case AnimalType.Ostrich:

                return AnimalCategory.Landbird;

            case AnimalType.Gorilla:
            case AnimalType.GorillaWhite:
            case AnimalType.MonkeyHowler:
            case AnimalType.MonkeySpider:
            case AnimalType.Chimpanzee:
            case AnimalType.Lemur:
            case AnimalType.Macaque:
            case AnimalType.SlowLoris:
            case AnimalType.Yeti:

                return AnimalCategory.Monkey;

			case AnimalType.MammothWoolly:
			case AnimalType.RhinocerosWoolly:
			case AnimalType.RhinocerosSiberian:
			case AnimalType.Arsinoitherium:
            case AnimalType.Elephant:
            case AnimalType.Hippopotamus:
            case AnimalType.Rhinoceros:
            case AnimalType.Tapir:

                return AnimalCategory.Pachyderm;

            case AnimalType.MacawBlueYellow:
            case AnimalType.MacawScarlet:
            case AnimalType.MacawMilitary:
            case AnimalType.Cockatiel:
            case AnimalType.Lorikeet:
            case AnimalType.ParrotAfricanGrey:
            case AnimalType.Toucan:

                return AnimalCategory.Parrot;

            case AnimalType.EagleBald:
            case AnimalType.HawkCooper:

                return AnimalCategory.Raptor;

            case AnimalType.Alligator:
            case AnimalType.Crocodile:
            case AnimalType.LizardGila:
            case AnimalType.MonitorKomodo:
            case AnimalType.Tortoise:

                return AnimalCategory.Reptile;

            case AnimalType.Springhare:
            case AnimalType.Squirrel:
            case AnimalType.Numbat:
            case AnimalType.Rabbit:

                return AnimalCategory.Rodentia;

            case AnimalType.PenguinAdelie:
            case AnimalType.PenguinRockhopper:

                return AnimalCategory.Waterbird;

            // Hybrids get their own category instead of a parent's. is_hybrid tests for exactly
            // this return value, so a new hybrid must be listed in this group to be recognised.
            case AnimalType.Bearbex:
            case AnimalType.Bearino:
            case AnimalType.Chimpaw:
            case AnimalType.Giranda:
            case AnimalType.Girapir:
            case AnimalType.Giriger:
            case AnimalType.Girilla:
            case AnimalType.Ibilla:
            case AnimalType.Loribear:
            case AnimalType.Loribex:
            case AnimalType.Lorikey:
            case AnimalType.Lippo:
            case AnimalType.Lirtle:
            case AnimalType.Maclion:
            case AnimalType.Peakey:
            case AnimalType.Peanda:
            case AnimalType.Pelephant:
            case AnimalType.Pengey:
            case AnimalType.Penguiphant:
            case AnimalType.Pippo:
            case AnimalType.Rhion:
            case AnimalType.Tager:
            case AnimalType.Tapaw:
            case AnimalType.Tiganzee:
            case AnimalType.Tigaw:
            case AnimalType.Toranda:
            case AnimalType.Tortenguin:
            case AnimalType.Tortephant:
            case AnimalType.Wolbex:
            case AnimalType.Wolpanzee:
            case AnimalType.Wolpir:
            case AnimalType.Wolraffe:
            case AnimalType.Zebrilla:
            case AnimalType.Zeno:
            case AnimalType.Zurtle:

                return AnimalCategory.Hybrid;
        }

        // Reached by Invalid and by any AnimalType not listed in a case group above.
        return AnimalCategory.Invalid;
	}

	/// <summary>
	/// Turns each of the twelve festivals into the animal source with the same name. Going from
	/// festival through get_reward_source and then the RewardSource overload gives the same result
	/// as this direct call; for example, Easter leads to FestivalEaster either way.
	/// </summary>
	public static AnimalSource get_animal_source( FestivalType festival_type )
	{
		switch( festival_type )
		{
			case FestivalType.Christmas: return AnimalSource.FestivalChristmas;
			case FestivalType.Easter: return AnimalSource.FestivalEaster;
			case FestivalType.FathersDay: return AnimalSource.FestivalFathersDay;
			case FestivalType.Halloween: return AnimalSource.FestivalHalloween;
			case FestivalType.IndependenceDay: return AnimalSource.FestivalIndependenceDay;
			case FestivalType.LaborDay: return AnimalSource.FestivalLaborDay;
			case FestivalType.Spring: return AnimalSource.FestivalSpring;
			case FestivalType.StPatricks: return AnimalSource.FestivalStPatricks;
			case FestivalType.Summer: return AnimalSource.FestivalSummer;
			case FestivalType.SuperBowl: return AnimalSource.FestivalSuperBowl;
			case FestivalType.Thanksgiving: return AnimalSource.FestivalThanksgiving;
			case FestivalType.Valentines: return AnimalSource.FestivalValentines;
		}

		return AnimalSource.Invalid;
	}

	/// <summary>
	/// Besides the twelve festival sources, only Tournament and Tutorial carry over. Every other
	/// reward source, such as DailyGift or any video source, gives AnimalSource.Invalid, although
	/// get_currency_source maps those.
	/// </summary>
	public static AnimalSource get_animal_source( RewardSource reward_source )
	{
		switch( reward_source )
		{
			case RewardSource.FestivalChristmas: return AnimalSource.FestivalChristmas;
			case RewardSource.FestivalEaster: return AnimalSource.FestivalEaster;
			case RewardSource.FestivalFathersDay: return AnimalSource.FestivalFathersDay;
			case RewardSource.FestivalHalloween: return AnimalSource.FestivalHalloween;
			case RewardSource.FestivalIndependenceDay: return AnimalSource.FestivalIndependenceDay;
			case RewardSource.FestivalLaborDay: return AnimalSource.FestivalLaborDay;
			case RewardSource.FestivalSpring: return AnimalSource.FestivalSpring;
			case RewardSource.FestivalStPatricks: return AnimalSource.FestivalStPatricks;
			case RewardSource.FestivalSummer: return AnimalSource.FestivalSummer;
			case RewardSource.FestivalSuperBowl: return AnimalSource.FestivalSuperBowl;
			case RewardSource.FestivalThanksgiving: return AnimalSource.FestivalThanksgiving;
			case RewardSource.FestivalValentines: return AnimalSource.FestivalValentines;
			case RewardSource.Tournament: return AnimalSource.Tournament;
			case RewardSource.Tutorial: return AnimalSource.Tutorial;
		}

		return AnimalSource.Invalid;
	}

    /// <summary>
    /// Follows the same parse-with-fallback pattern for AnimalType. Comma-separated names are
    /// combined bitwise by Enum.Parse rather than rejected, so text naming two members need not
    /// give Invalid.
    /// </summary>
    public static AnimalType get_animal_type( string animal_type_string )
    {
        if( String.IsNullOrEmpty( animal_type_string ) ) { return AnimalType.Invalid; }

        AnimalType result = AnimalType.Invalid;

        try { result = (AnimalType)Enum.Parse( typeof( AnimalType ), animal_type_string, true ); } catch {}

        return result;
    }

    /// <summary>
    /// Matches text against AnimationType names regardless of case. "idle" and "IDLE" both give
    /// Idle, and text that names no member leaves Invalid.
    /// </summary>
    public static AnimationType get_animation_type( string animation_type_string )
    {
        if( String.IsNullOrEmpty( animation_type_string ) ) { return AnimationType.Invalid; }

		AnimationType result = AnimationType.Invalid;

		try { result = (AnimationType)Enum.Parse( typeof( AnimationType ), animation_type_string, true ); } catch {}

		return result;
	}

	/// <summary>
	/// Selects the asset bundle with the same name as a festival. Non-festival values, including
	/// Invalid, give AssetBundleType.Invalid, so a caller can test the result before loading.
	/// </summary>
	public static AssetBundleType get_asset_bundle_type( FestivalType festival_type )
	{
		switch( festival_type )
		{
			case FestivalType.Christmas: return AssetBundleType.FestivalChristmas;
			case FestivalType.Easter: return AssetBundleType.FestivalEaster;
			case FestivalType.FathersDay: return AssetBundleType.FestivalFathersDay;
			case FestivalType.Halloween: return AssetBundleType.FestivalHalloween;
			case FestivalType.IndependenceDay: return AssetBundleType.FestivalIndependenceDay;
			case FestivalType.LaborDay: return AssetBundleType.FestivalLaborDay;
			case FestivalType.Spring: return AssetBundleType.FestivalSpring;
			case FestivalType.StPatricks: return AssetBundleType.FestivalStPatricks;
			case FestivalType.Summer: return AssetBundleType.FestivalSummer;
			case FestivalType.SuperBowl: return AssetBundleType.FestivalSuperBowl;
			case FestivalType.Thanksgiving: return AssetBundleType.FestivalThanksgiving;
			case FestivalType.Valentines: return AssetBundleType.FestivalValentines;
		}

		return AssetBundleType.Invalid;
	}

	/// <summary>
	/// Averages the numeric levels that get_float gives for the two rarities. _01 and _04 give (1 +
	/// 4) * 0.5 = 2.5. A rarity outside _00 to _05 counts as -1, so _05 paired with such a value
	/// gives (5 - 1) * 0.5 = 2 instead of an error.
	/// </summary>
	public static float get_average( Rarity rarity_00, Rarity rarity_01 )
	{
		return ( get_float( rarity_00 ) + get_float( rarity_01 ) ) * 0.5f;
	}

	/// <summary>
	/// Coupon names are parsed case-insensitively. Null, empty or unknown text yields
	/// CouponType.Invalid.
	/// </summary>
	public static CouponType get_coupon_type( string coupon_type_string )
	{
		if( String.IsNullOrEmpty( coupon_type_string ) ) { return CouponType.Invalid; }

		CouponType result = CouponType.Invalid;
		
		try { result = (CouponType)Enum.Parse( typeof( CouponType ), coupon_type_string, true ); } catch {}
		
		return result;
	}

	/// <summary>
	/// Gives the currency source with the same name for each of the twelve festivals; any other
	/// festival value gives Invalid.
	/// </summary>
	public static CurrencySource get_currency_source( FestivalType reward_source )
	{
		switch( reward_source )
		{
			case FestivalType.Christmas: return CurrencySource.FestivalChristmas;
			case FestivalType.Easter: return CurrencySource.FestivalEaster;
			case FestivalType.FathersDay: return CurrencySource.FestivalFathersDay;
			case FestivalType.Halloween: return CurrencySource.FestivalHalloween;
			case FestivalType.IndependenceDay: return CurrencySource.FestivalIndependenceDay;
			case FestivalType.LaborDay: return CurrencySource.FestivalLaborDay;
			case FestivalType.Spring: return CurrencySource.FestivalSpring;
			case FestivalType.StPatricks: return CurrencySource.FestivalStPatricks;
			case FestivalType.Summer: return CurrencySource.FestivalSummer;
			case FestivalType.SuperBowl: return CurrencySource.FestivalSuperBowl;
			case FestivalType.Thanksgiving: return CurrencySource.FestivalThanksgiving;
			case FestivalType.Valentines: return CurrencySource.FestivalValentines;
		}

		return CurrencySource.Invalid;
	}

	/// <summary>
	/// Carries reward sources over to the currency source of the same name: gifts, wheel, crate
	/// key, the twelve festivals, level-up, quests, tournament, tutorial and the seven video
	/// sources. Anything else, including Invalid, becomes CurrencySource.Invalid. Each video reward
	/// source accepted by is_video maps to a currency source that is_incentivized accepts.
	/// </summary>
	public static CurrencySource get_currency_source( RewardSource reward_source )
	{
		switch( reward_source )
		{
			case RewardSource.DailyGift: return CurrencySource.DailyGift;
			case RewardSource.Facebook: return CurrencySource.Facebook;
			case RewardSource.FortuneWheel: return CurrencySource.FortuneWheel;
			case RewardSource.CrateKey: return CurrencySource.CrateKey;

			case RewardSource.FestivalChristmas: return CurrencySource.FestivalChristmas;
			case RewardSource.FestivalEaster: return CurrencySource.FestivalEaster;
			case RewardSource.FestivalFathersDay: return CurrencySource.FestivalFathersDay;
			case RewardSource.FestivalHalloween: return CurrencySource.FestivalHalloween;
			case RewardSource.FestivalIndependenceDay: return CurrencySource.FestivalIndependenceDay;
			case RewardSource.FestivalLaborDay: return CurrencySource.FestivalLaborDay;
			case RewardSource.FestivalSpring: return CurrencySource.FestivalSpring;
			case RewardSource.FestivalStPatricks: return CurrencySource.FestivalStPatricks;
			case RewardSource.FestivalSummer: return CurrencySource.FestivalSummer;
			case RewardSource.FestivalSuperBowl: return CurrencySource.FestivalSuperBowl;
			case RewardSource.FestivalThanksgiving: return CurrencySource.FestivalThanksgiving;
			case RewardSource.FestivalValentines: return CurrencySource.FestivalValentines;

			case RewardSource.LevelUpPlayer: return CurrencySource.LevelUpPlayer;
			case RewardSource.Quest: return CurrencySource.Quest;
			case RewardSource.QuestCrate: return CurrencySource.QuestCrate;
			case RewardSource.QuestDaily: return CurrencySource.QuestDaily;
			case RewardSource.Tournament: return CurrencySource.Tournament;
			case RewardSource.Tutorial: return CurrencySource.Tutorial;

			case RewardSource.VideoEvent: return CurrencySource.VideoEvent;
			case RewardSource.VideoExchange: return CurrencySource.VideoExchange;
			case RewardSource.VideoFestival: return CurrencySource.VideoFestival;
			case RewardSource.VideoFortuneWheel: return CurrencySource.VideoFortuneWheel;
			case RewardSource.VideoNEC: return CurrencySource.VideoNEC;
            case RewardSource.VideoRewardVault: return CurrencySource.VideoRewardVault;
            case RewardSource.VideoVIP: return CurrencySource.VideoVIP;
		}

		return CurrencySource.Invalid;
	}

	/// <summary>
	/// Each festival has a currency with the same name. The twelve values this can return besides
	/// Invalid are exactly the ones is_currency_festival accepts.
	/// </summary>
	public static CurrencyType get_currency_type( FestivalType festival_type )
	{
		switch( festival_type )
		{
			case FestivalType.Christmas: return CurrencyType.FestivalChristmas;
			case FestivalType.Easter: return CurrencyType.FestivalEaster;
			case FestivalType.FathersDay: return CurrencyType.FestivalFathersDay;
			case FestivalType.Halloween: return CurrencyType.FestivalHalloween;
			case FestivalType.IndependenceDay: return CurrencyType.FestivalIndependenceDay;
			case FestivalType.LaborDay: return CurrencyType.FestivalLaborDay;
			case FestivalType.Spring: return CurrencyType.FestivalSpring;
			case FestivalType.StPatricks: return CurrencyType.FestivalStPatricks;
			case FestivalType.Summer: return CurrencyType.FestivalSummer;
			case FestivalType.SuperBowl: return CurrencyType.FestivalSuperBowl;
			case FestivalType.Thanksgiving: return CurrencyType.FestivalThanksgiving;
			case FestivalType.Valentines: return CurrencyType.FestivalValentines;
		}

		return CurrencyType.Invalid;
	}

	/// <summary>
	/// Parses currency names case-insensitively. Numeric text passes through as a raw value, so "9"
	/// gives (CurrencyType)9 even if no member has that value.
	/// </summary>
	public static CurrencyType get_currency_type( string currency_type_string )
	{
		if( String.IsNullOrEmpty( currency_type_string ) ) { return CurrencyType.Invalid; }

		CurrencyType result = CurrencyType.Invalid;

		try { result = (CurrencyType)Enum.Parse( typeof( CurrencyType ), currency_type_string, true ); } catch {}

		return result;
	}

	/// <summary>
	/// Only the Earth lineage has a profit-multiplier currency; every other lineage, Invalid
	/// included, gives CurrencyType.Invalid. get_lineage_type(CurrencyType) maps ProfitMultiplier
	/// back to Earth, so the round trip holds for Earth.
	/// </summary>
	public static CurrencyType get_currency_type_profit_multiplier( LineageType lineage_type )
	{
		switch( lineage_type )
		{
			case LineageType.Earth: return CurrencyType.ProfitMultiplier;
		}

		return CurrencyType.Invalid;
	}

	/// <summary>
	/// Extension form for the soft currency. Earth gives Soft, and get_lineage_type(CurrencyType)
	/// maps Soft back to Earth; other lineages give Invalid.
	/// </summary>
	public static CurrencyType get_currency_type_soft( this LineageType lineage_type )
	{
		switch( lineage_type )
		{
			case LineageType.Earth: return CurrencyType.Soft;
		}

		return CurrencyType.Invalid;
	}

	/// <summary>
	/// Returns the numeric level of a rarity as a double, case for case the same as get_float and
	/// get_int. Any rarity outside _00 to _05 returns -1.0, so a sum of levels includes -1 for such
	/// a value.
	/// </summary>
	public static double get_double( Rarity rarity )
	{
		switch( rarity )
		{
			case Rarity._00: return 0.0;
			case Rarity._01: return 1.0;
			case Rarity._02: return 2.0;
			case Rarity._03: return 3.0;
			case Rarity._04: return 4.0;
			case Rarity._05: return 5.0;
		}
		
		return -1.0;
	}

	/// <summary>
	/// Egg names are parsed the same way. Null, empty or unknown text gives EggType.Invalid.
	/// </summary>
	public static EggType get_egg_type( string egg_type_string )
	{
		if( String.IsNullOrEmpty( egg_type_string ) ) { return EggType.Invalid; }
		
		EggType result = EggType.Invalid;
		
		try { result = (EggType)Enum.Parse( typeof( EggType ), egg_type_string, true ); } catch {}
		
		return result;
	}

	/// <summary>
	/// Exact-pair lookup that inverts get_rarity_min and get_rarity_max. (_01, _03) gives
	/// Basic_01_03, whose bounds are _01 and _03 again. Any pair not among the five listed, such as
	/// (_02, _03) or the reversed (_05, _01), returns Invalid; there is no nearest match.
	/// </summary>
	public static EggType get_egg_type( Rarity rarity_min, Rarity rarity_max )
	{
		if( rarity_min == Rarity._01 && rarity_max == Rarity._02 ) { return EggType.Basic_01_02; }
		if( rarity_min == Rarity._01 && rarity_max == Rarity._03 ) { return EggType.Basic_01_03; }
		if( rarity_min == Rarity._01 && rarity_max == Rarity._05 ) { return EggType.Basic_01_05; }
		if( rarity_min == Rarity._02 && rarity_max == Rarity._05 ) { return EggType.Basic_02_05; }
		if( rarity_min == Rarity._03 && rarity_max == Rarity._05 ) { return EggType.Basic_03_05; }

		return EggType.Invalid;
	}

	/// <summary>
	/// Generic parser with the raw value -1 as its fallback, whether or not the enum names -1. The
	/// int -1 is boxed and then unboxed as TEnum, which the runtime allows when TEnum's underlying
	/// type is int. For that reason this is meant for int-based enums.
	/// </summary>
	public static TEnum get_enum<TEnum>( string value ) where TEnum : struct
	{
        if ( string.IsNullOrEmpty( value ) ) { return (TEnum)(object)( -1 ); }
		
        TEnum result = (TEnum)(object)( -1 );

		try { result = (TEnum)Enum.Parse( typeof( TEnum ), value, true ); } catch {}
		
		return result;
	}

	/// <summary>
	/// Feature states are parsed case-insensitively, with Invalid for null, empty or unparsable
	/// text.
	/// </summary>
	public static FeatureState get_feature_state( string feature_state_string )
	{
		if( String.IsNullOrEmpty( feature_state_string ) ) { return FeatureState.Invalid; }
		
		FeatureState result = FeatureState.Invalid;

		try { result = (FeatureState)Enum.Parse( typeof( FeatureState ), feature_state_string, true ); } catch {}
		
		return result;
	}

	/// <summary>
	/// Parses festival names. The result can feed the festival switch tables in this class, all of
	/// which return their own Invalid for FestivalType.Invalid.
	/// </summary>
	public static FestivalType get_festival_type( string festival_string )
	{
		if( String.IsNullOrEmpty( festival_string ) ) { return FestivalType.Invalid; }
		
		FestivalType result = FestivalType.Invalid;

		try { result = (FestivalType)Enum.Parse( typeof( FestivalType ), festival_string, true ); } catch {}
		
		return result;
	}

	/// <summary>
	/// Maps each of the twelve festival quest categories to its festival.
	/// is_festival(QuestCategory) is true for exactly these twelve, so it can test in advance
	/// whether this returns a real festival.
	/// </summary>
	public static FestivalType get_festival_type( QuestCategory quest_category )
	{
		switch( quest_category )
		{
			case QuestCategory.FestivalChristmas: return FestivalType.Christmas;
			case QuestCategory.FestivalEaster: return FestivalType.Easter;
			case QuestCategory.FestivalFathersDay: return FestivalType.FathersDay;
			case QuestCategory.FestivalHalloween: return FestivalType.Halloween;
			case QuestCategory.FestivalIndependenceDay: return FestivalType.IndependenceDay;
			case QuestCategory.FestivalLaborDay: return FestivalType.LaborDay;
			case QuestCategory.FestivalSpring: return FestivalType.Spring;
			case QuestCategory.FestivalStPatricks: return FestivalType.StPatricks;
			case QuestCategory.FestivalSummer: return FestivalType.Summer;
			case QuestCategory.FestivalSuperBowl: return FestivalType.SuperBowl;
			case QuestCategory.FestivalThanksgiving: return FestivalType.Thanksgiving;
			case QuestCategory.FestivalValentines: return FestivalType.Valentines;
		}

		return FestivalType.Invalid;
	}

	/// <summary>
	/// The float version of get_double, used by get_average. It returns -1f for any rarity not
	/// listed.
	/// </summary>
	public static float get_float( Rarity rarity )
	{
		switch( rarity )
		{
			case Rarity._00: return 0f;
			case Rarity._01: return 1f;
			case Rarity._02: return 2f;
			case Rarity._03: return 3f;
			case Rarity._04: return 4f;
			case Rarity._05: return 5f;
		}
		
		return -1f;
	}

	/// <summary>
	/// Each of eight habitat types has its own category. VisitorCenter and ComingSoon share
	/// Periphery, and PortalToXYZ is Transition. is_habitable builds on this, so only the eight
	/// types with their own category count as habitable.
	/// </summary>
	public static HabitatCategory get_habitat_category( HabitatType habitat_type )
    {
		switch( habitat_type )
		{
			case HabitatType.DesertCactus: return HabitatCategory.Desert;
			case HabitatType.ForestAutumn: return HabitatCategory.Forest;
			case HabitatType.GrasslandMeadow: return HabitatCategory.Grassland;
			case HabitatType.IceBlue: return HabitatCategory.Ice;
			case HabitatType.JungleAmazon: return HabitatCategory.Jungle;
			case HabitatType.MountainPurple: return HabitatCategory.Mountain;
			case HabitatType.SavannahTree: return HabitatCategory.Savannah;
			case HabitatType.TundraDusk: return HabitatCategory.Tundra;

			case HabitatType.VisitorCenter: case HabitatType.ComingSoon: return HabitatCategory.Periphery;
			case HabitatType.PortalToXYZ: return HabitatCategory.Transition;
		}
		
		return HabitatCategory.Invalid;
    }

    /// <summary>
    /// Parses habitat category names case-insensitively, with Invalid as the fallback.
    /// </summary>
    public static HabitatCategory get_habitat_category( string habitat_category_string )
    {
        if( String.IsNullOrEmpty( habitat_category_string ) ) { return HabitatCategory.Invalid; }

        HabitatCategory result = HabitatCategory.Invalid;

        try { result = (HabitatCategory)Enum.Parse( typeof( HabitatCategory ), habitat_category_string, true ); } catch {}

        return result;
    }

    /// <summary>
    /// Parses habitat type names. The result can go straight into get_habitat_category or
    /// is_habitable, where Invalid maps to a non-habitable category.
    /// </summary>
    public static HabitatType get_habitat_type( string habitat_type_string )
    {
        if( String.IsNullOrEmpty( habitat_type_string ) ) { return HabitatType.Invalid; }

        HabitatType result = HabitatType.Invalid;

        try { result = (HabitatType)Enum.Parse( typeof( HabitatType ), habitat_type_string, true ); } catch {}

        return result;
    }

    /// <summary>
    /// Returns -1 for an unlisted rarity, whereas to_int returns 0. It returns 0 for _00, but
    /// get_rarity(0) gives Invalid rather than _00.
    /// </summary>
    public static int get_int( Rarity rarity )
	{
		switch( rarity )
		{
			case Rarity._00: return 0;
			case Rarity._01: return 1;
			case Rarity._02: return 2;
			case Rarity._03: return 3;
			case Rarity._04: return 4;
			case Rarity._05: return 5;
		}
		
		return -1;
	}

	/// <summary>
	/// Scans EnumList.LINEAGE_TYPE for a member whose int value equals value. The loop starts at
	/// index 1, so the element at index 0 is never returned, and a value matching only that element
	/// yields Invalid. Values not in the list also give Invalid.
	/// </summary>
	public static LineageType get_lineage_type( int value )
	{
		for( int i = 1; i < EnumList.LINEAGE_TYPE.Length; ++i )
		{
			LineageType lineage_type = EnumList.LINEAGE_TYPE[i];
			
			if( value == (int) lineage_type ) { return lineage_type; }
		}
		
		return LineageType.Invalid;
	}

	/// <summary>
	/// Parses lineage names case-insensitively; null, empty or unknown text gives Invalid.
	/// </summary>
	public static LineageType get_lineage_type( string lineage_type_string )
	{
		if( String.IsNullOrEmpty( lineage_type_string ) ) { return LineageType.Invalid; }
		
		LineageType result = LineageType.Invalid;

		try { result = (LineageType)Enum.Parse( typeof( LineageType ), lineage_type_string, true ); } catch {}
		
		return result;
	}

	/// <summary>
	/// Perk, ProfitMultiplier and Soft all belong to the Earth lineage. Every other currency,
	/// including festival and premium currencies, gives Invalid.
	/// </summary>
	public static LineageType get_lineage_type( CurrencyType currency_type )
	{
		switch( currency_type )
		{
			case CurrencyType.Perk: return LineageType.Earth;
			case CurrencyType.ProfitMultiplier: return LineageType.Earth;
			case CurrencyType.Soft: return LineageType.Earth;
		}

		return LineageType.Invalid;
	}

    /// <summary>
    /// The eight habitat types with their own category, plus VisitorCenter, belong to Earth;
    /// ComingSoon and PortalToXYZ do not. VisitorCenter therefore has a lineage even though
    /// is_habitable returns false for it.
    /// </summary>
    public static LineageType get_lineage_type( this HabitatType habitat_type )
    {
		switch( habitat_type )
		{
			case HabitatType.DesertCactus:
			case HabitatType.ForestAutumn:
			case HabitatType.GrasslandMeadow:
			case HabitatType.IceBlue:
			case HabitatType.JungleAmazon:
			case HabitatType.MountainPurple:
			case HabitatType.SavannahTree:
			case HabitatType.TundraDusk:
			case HabitatType.VisitorCenter:
				return LineageType.Earth;
		}
		
		return LineageType.Invalid;
    }

    /// <summary>
    /// Converts to UnityEngine's LogType, which is the reason for the UnityEngine import. Only
    /// Error and Warning have entries of their own; every other level is reported as LogType.Log.
    /// </summary>
    public static LogType get_log_type( LogLevel log_level )
	{
		switch( log_level )
		{
			case LogLevel.Error: return LogType.Error;
			case LogLevel.Warning: return LogType.Warning;
		}

		return LogType.Log;
	}

	/// <summary>
	/// Parses lucky event names. The result can be passed to is_instant, is_currency, is_candy and
	/// is_egg, all of which return false for Invalid.
	/// </summary>
	public static LuckyEventType get_lucky_event_type( string lucky_event_type_string )
	{
		if( String.IsNullOrEmpty( lucky_event_type_string ) ) { return LuckyEventType.Invalid; }
		
		LuckyEventType result = LuckyEventType.Invalid;

		try { result = (LuckyEventType)Enum.Parse( typeof( LuckyEventType ), lucky_event_type_string, true ); } catch {}
		
		return result;
	}

	/// <summary>
	/// Parses notification names case-insensitively. Invalid fails every notification predicate
	/// below.
	/// </summary>
	public static NotificationType get_notification_type( string notification_string )
    {
        if( String.IsNullOrEmpty( notification_string ) ) { return NotificationType.Invalid; }

        NotificationType result = NotificationType.Invalid;
        
        try { result = (NotificationType)Enum.Parse( typeof( NotificationType ), notification_string, true ); } catch {}
        
        return result;
    }

    /// <summary>
    /// Parses percentile names. Invalid fails both step helpers, since each of them returns Invalid
    /// for it.
    /// </summary>
    public static Percentile get_percentile( string percentile_string )
	{
		if( String.IsNullOrEmpty( percentile_string ) ) { return Percentile.Invalid; }
		
		Percentile result = Percentile.Invalid;

		try { result = (Percentile)Enum.Parse( typeof( Percentile ), percentile_string, true ); } catch {}
		
		return result;
	}

	/// <summary>
	/// Moves one rank toward the top: TopFifty gives TopTwentyFive, and TopTwo gives TopOne. TopOne
	/// has no rank above it and, like Invalid, returns Invalid, so a loop that climbs until it sees
	/// Invalid stops after the top rank.
	/// </summary>
	public static Percentile get_percentile_above( this Percentile percentile )
	{
		switch( percentile )
		{
			case Percentile.TopHundred: return Percentile.TopNinety;
			case Percentile.TopNinety: return Percentile.TopEighty;
			case Percentile.TopEighty: return Percentile.TopFifty;
			case Percentile.TopFifty: return Percentile.TopTwentyFive;
			case Percentile.TopTwentyFive: return Percentile.TopTen;
			case Percentile.TopTen: return Percentile.TopThree;
			case Percentile.TopThree: return Percentile.TopTwo;
			case Percentile.TopTwo: return Percentile.TopOne;
		}
		
		return Percentile.Invalid;
	}

	/// <summary>
	/// Moves one rank toward the bottom: TopTen gives TopTwentyFive, and TopHundred, the lowest
	/// rank, returns Invalid. For every rank r except TopHundred,
	/// get_percentile_above(get_percentile_below(r)) equals r.
	/// </summary>
	public static Percentile get_percentile_below( this Percentile percentile )
	{
		switch( percentile )
		{
			case Percentile.TopNinety: return Percentile.TopHundred;
			case Percentile.TopEighty: return Percentile.TopNinety;
			case Percentile.TopFifty: return Percentile.TopEighty;
			case Percentile.TopTwentyFive: return Percentile.TopFifty;
			case Percentile.TopTen: return Percentile.TopTwentyFive;
			case Percentile.TopThree: return Percentile.TopTen;
			case Percentile.TopTwo: return Percentile.TopThree;
			case Percentile.TopOne: return Percentile.TopTwo;
		}
		
		return Percentile.Invalid;
	}

	/// <summary>
	/// Parses perk category names case-insensitively, with Invalid as the fallback.
	/// </summary>
	public static PerkCategory get_perk_category( string perk_category_string )
	{
		if( String.IsNullOrEmpty( perk_category_string ) ) { return PerkCategory.Invalid; }
		
		PerkCategory result = PerkCategory.Invalid;

		try { result = (PerkCategory)Enum.Parse( typeof( PerkCategory ), perk_category_string, true ); } catch {}
		
		return result;
	}

	/// <summary>
	/// Parses perk type names. Invalid is false for is_additive and is_reduction.
	/// </summary>
	public static PerkType get_perk_type( string perk_type_string )
	{
		if( String.IsNullOrEmpty( perk_type_string ) ) { return PerkType.Invalid; }
		
		PerkType result = PerkType.Invalid;

		try { result = (PerkType)Enum.Parse( typeof( PerkType ), perk_type_string, true ); } catch {}
		
		return result;
	}

	/// <summary>
	/// Chooses a perk from the reward source and currency, testing the rules in order. A fortune
	/// wheel reward in festival currency gives RewardCrateCurrencyFestival, and one in soft
	/// currency gives SocialCrateCurrencySoft. A wheel reward in any other currency falls through
	/// to Invalid, because the wheel is neither a quest nor a tournament. Soft currency from Quest,
	/// QuestCrate or QuestDaily gives QuestCrateCurrencySoft, and a crate key from a tournament
	/// gives TournamentCrateKey.
	/// </summary>
	public static PerkType get_perk_type( RewardSource source, CurrencyType currency_type )
	{
		if( source == RewardSource.FortuneWheel )
		{
			if( is_currency_festival( currency_type ) == true ) { return PerkType.RewardCrateCurrencyFestival; }
			if( is_currency_soft( currency_type ) == true ) { return PerkType.SocialCrateCurrencySoft; }
		}

		if(  is_quest( source ) == true && is_currency_soft( currency_type ) == true ) { return PerkType.QuestCrateCurrencySoft; }
		
		if( source == RewardSource.Tournament && currency_type == CurrencyType.CrateKey ) { return PerkType.TournamentCrateKey; }

		return PerkType.Invalid;
	}

	/// <summary>
	/// Unlike the other parsers, this one falls back to PriceTier.One rather than an Invalid
	/// member, so empty or unreadable text is treated as that tier. The fallback is a key of
	/// PRODUCT_TYPES_FESTIVAL, but a successfully parsed tier need not be one.
	/// </summary>
	public static PriceTier get_price_tier( string price_tier_string )
	{
		if( String.IsNullOrEmpty( price_tier_string ) ) { return PriceTier.One; }
		
		PriceTier result = PriceTier.One;

		try { result = (PriceTier)Enum.Parse( typeof( PriceTier ), price_tier_string, true ); } catch {}
		
		return result;
	}

    /// <summary>
    /// Parses store product names against ProductTypeIAP, with Invalid as the fallback. Invalid
    /// fails every is_product_iap check.
    /// </summary>
    public static ProductTypeIAP get_product_type_iap( string product_type_string )
	{
		if( String.IsNullOrEmpty( product_type_string ) ) { return ProductTypeIAP.Invalid; }
		
		ProductTypeIAP result = ProductTypeIAP.Invalid;

		try { result = (ProductTypeIAP)Enum.Parse( typeof( ProductTypeIAP ), product_type_string, true ); } catch {}
		
		return result;
	}

    /// <summary>
    /// Parses product names against ProductType, with Invalid for null, empty or unknown text.
    /// </summary>
    public static ProductType get_product_type( string product_type_string )
	{
		if( String.IsNullOrEmpty( product_type_string ) ) { return ProductType.Invalid; }
		
		ProductType result = ProductType.Invalid;

		try { result = (ProductType)Enum.Parse( typeof( ProductType ), product_type_string, true ); } catch {}
		
		return result;
	}

	/// <summary>
	/// Parses push notification names case-insensitively, with Invalid as the fallback.
	/// </summary>
	public static PushNotificationType get_push_notification_type( string push_notification_type_string )
	{
		if( String.IsNullOrEmpty( push_notification_type_string ) ) { return PushNotificationType.Invalid; }
		
		PushNotificationType result = PushNotificationType.Invalid;

		try { result = (PushNotificationType)Enum.Parse( typeof( PushNotificationType ), push_notification_type_string, true ); } catch {}
		
		return result;
	}

	/// <summary>
	/// Accepts only levels 1 to 5. 0 returns Invalid even though Rarity._00 exists, and values such
	/// as 6 or -1 also give Invalid. get_rarity(get_int(r)) therefore returns r for _01 to _05 but
	/// not for _00.
	/// </summary>
	public static Rarity get_rarity( int value )
	{
		switch( value )
		{
			case 1: return Rarity._01;
			case 2: return Rarity._02;
			case 3: return Rarity._03;
			case 4: return Rarity._04;
			case 5: return Rarity._05;
		}

		return Rarity.Invalid;
	}

	/// <summary>
	/// Enum.Parse reads numeric text as the enum's underlying value, not as a level, so "1" need
	/// not give _01. get_rarity(int) is the path that goes by level.
	/// </summary>
	public static Rarity get_rarity( string rarity_string )
	{
		if( String.IsNullOrEmpty( rarity_string ) ) { return Rarity.Invalid; }
		
        Rarity result = Rarity.Invalid;

		try { result = (Rarity)Enum.Parse( typeof( Rarity ), rarity_string, true ); } catch {}
		
		return result;
	}

    /// <summary>
    /// Upper rarity bound of each basic egg. Three eggs share _05, so get_egg_type needs the
    /// minimum as well to recover the egg.
    /// </summary>
    public static Rarity get_rarity_max( this EggType egg_type )
	{
		switch( egg_type )
		{
			case EggType.Basic_01_02: return Rarity._02;
			case EggType.Basic_01_03: return Rarity._03;
			case EggType.Basic_01_05: return Rarity._05;
			case EggType.Basic_02_05: return Rarity._05;
			case EggType.Basic_03_05: return Rarity._05;
		}

		return Rarity.Invalid;
	}

    /// <summary>
    /// Lower rarity bound of each basic egg. Any egg that is_basic rejects gives Invalid here and
    /// in get_rarity_max.
    /// </summary>
    public static Rarity get_rarity_min( this EggType egg_type )
	{
		switch( egg_type )
		{
			case EggType.Basic_01_02: return Rarity._01;
			case EggType.Basic_01_03: return Rarity._01;
			case EggType.Basic_01_05: return Rarity._01;
			case EggType.Basic_02_05: return Rarity._02;
			case EggType.Basic_03_05: return Rarity._03;
		}

		return Rarity.Invalid;
	}

	/// <summary>
	/// Each festival becomes the reward source with the same name. is_festival(RewardSource)
	/// accepts exactly these twelve results.
	/// </summary>
	public static RewardSource get_reward_source( FestivalType festival_type )
	{
		switch( festival_type )
		{
			case FestivalType.Christmas: return RewardSource.FestivalChristmas;
			case FestivalType.Easter: return RewardSource.FestivalEaster;
			case FestivalType.FathersDay: return RewardSource.FestivalFathersDay;
			case FestivalType.Halloween: return RewardSource.FestivalHalloween;
			case FestivalType.IndependenceDay: return RewardSource.FestivalIndependenceDay;
			case FestivalType.LaborDay: return RewardSource.FestivalLaborDay;
			case FestivalType.Spring: return RewardSource.FestivalSpring;
			case FestivalType.StPatricks: return RewardSource.FestivalStPatricks;
			case FestivalType.Summer: return RewardSource.FestivalSummer;
			case FestivalType.SuperBowl: return RewardSource.FestivalSuperBowl;
			case FestivalType.Thanksgiving: return RewardSource.FestivalThanksgiving;
			case FestivalType.Valentines: return RewardSource.FestivalValentines;
		}

		return RewardSource.Invalid;
	}

	/// <summary>
	/// Parses sound names case-insensitively, with Invalid for null, empty or unknown text.
	/// </summary>
	public static SoundType get_sound_type( string sound_type_string )
	{
		if( String.IsNullOrEmpty( sound_type_string ) ) { return SoundType.Invalid; }
		
		SoundType result = SoundType.Invalid;

		try { result = (SoundType)Enum.Parse( typeof( SoundType ), sound_type_string, true ); } catch {}
		
		return result;
	}

	/// <summary>
	/// Parses statistic names the same way, with StatisticType.Invalid as the fallback.
	/// </summary>
	public static StatisticType get_statistic_type( string statistic_type_string )
	{
		if( String.IsNullOrEmpty( statistic_type_string ) ) { return StatisticType.Invalid; }
		
		StatisticType result = StatisticType.Invalid;

		try { result = (StatisticType)Enum.Parse( typeof( StatisticType ), statistic_type_string, true ); } catch {}
		
		return result;
	}

	/// <summary>
	/// Looks up the name stored for value in the dictionary that register_dictionary saved for
	/// TEnum. If TEnum was never registered, it returns an empty string. A registered dictionary is
	/// read through its indexer, so a value missing from it throws KeyNotFoundException instead of
	/// returning empty.
	/// </summary>
	public static string get_string<TEnum>( TEnum value ) where TEnum : struct
	{
		var type = typeof( TEnum );
		object value_object;

		if( s_dictionaries.TryGetValue( type, out value_object ) == false ) { return String.Empty; }
		
		// register_dictionary stores exactly a Dictionary<TEnum,string> under typeof(TEnum), so
		// this cast succeeds for every registered type.
		var dictionary = value_object as Dictionary<TEnum, string>;

		if( dictionary == null ) { return String.Empty; }
		
		return dictionary[value];
	}

	/// <summary>
	/// Parses tier names case-insensitively, with Invalid as the fallback.
	/// </summary>
	public static TierType get_tier_type( string tier_type_string )
	{
		if( String.IsNullOrEmpty( tier_type_string ) ) { return TierType.Invalid; }
		
		TierType result = TierType.Invalid;

		try { result = (TierType)Enum.Parse( typeof( TierType ), tier_type_string, true ); } catch {}
		
		return result;
	}

	/// <summary>
	/// Only the eight habitat types with their own category have a visual effect. VisitorCenter,
	/// ComingSoon and PortalToXYZ give Invalid.
	/// </summary>
	public static VisualEffectType get_visual_effect_type( HabitatType habitat_type )
	{
		switch( habitat_type )
		{
			case HabitatType.DesertCactus: return VisualEffectType.HabitatDesertCactus;
			case HabitatType.ForestAutumn: return VisualEffectType.HabitatForestAutumn;
			case HabitatType.GrasslandMeadow: return VisualEffectType.HabitatGrasslandMeadow;
			case HabitatType.IceBlue: return VisualEffectType.HabitatIceBlue;
			case HabitatType.JungleAmazon: return VisualEffectType.HabitatJungleAmazon;
			case HabitatType.MountainPurple: return VisualEffectType.HabitatMountainPurple;
			case HabitatType.SavannahTree: return VisualEffectType.HabitatSavannahTree;
			case HabitatType.TundraDusk: return VisualEffectType.HabitatTundraDusk;
		}
		
		return VisualEffectType.Invalid;
	}

	/// <summary>
	/// Parses video event names the same way, with VideoEventType.Invalid as the fallback.
	/// </summary>
	public static VideoEventType get_video_event_type( string video_event_string )
	{
		if( String.IsNullOrEmpty( video_event_string ) ) { return VideoEventType.Invalid; }
		
		VideoEventType result = VideoEventType.Invalid;

		try { result = (VideoEventType)Enum.Parse( typeof( VideoEventType ), video_event_string, true ); } catch {}
		
		return result;
	}

	/// <summary>
	/// Returns true for six perk types only. Every other perk returns false, including
	/// PriceProduct, which is_reduction handles separately.
	/// </summary>
	public static bool is_additive( PerkType perk_type )
	{
		switch( perk_type )
		{
			case PerkType.BoardSocket:
			case PerkType.CandyAnimalLevels:
			case PerkType.CandyBoxLevel:
			case PerkType.CandySpawnTime:
			case PerkType.EggIncubationDuration:
			case PerkType.FacebookCrateKey:
				return true;
		}

		return false;
	}

	/// <summary>
	/// Six base types, each from a different get_animal_category group: Canine, Feline, Horse,
	/// Monkey, Pachyderm and Parrot. Bears, bovines and the other categories have no base type
	/// here.
	/// </summary>
	public static bool is_base_type( AnimalType animal_type )
	{
		switch( animal_type )
		{
			case AnimalType.WolfGrey:
			case AnimalType.Tiger:
			case AnimalType.Giraffe:
			case AnimalType.Chimpanzee:
			case AnimalType.Tapir:
			case AnimalType.MacawScarlet:
				return true;
		}
		
		return false;
	}

	/// <summary>
	/// True for exactly the five eggs that get_rarity_min and get_rarity_max resolve, so a true
	/// result guarantees both bounds are valid rarities.
	/// </summary>
	public static bool is_basic( EggType egg_type )
	{
		switch( egg_type )
		{
			case EggType.Basic_01_02:
			case EggType.Basic_01_03:
			case EggType.Basic_01_05:
			case EggType.Basic_02_05:
			case EggType.Basic_03_05:
				return true;
		}
		
		return false;
	}

	/// <summary>
	/// Both numbered board-full notifications count; any other notification returns false.
	/// </summary>
	public static bool is_board_full( NotificationType notification_type )
    {
        switch( notification_type )
        {
            case NotificationType.BoardFull_00: case NotificationType.BoardFull_01: return true;
        }

        return false;
    }

    /// <summary>
    /// Single and plural candy events count; is_instant also includes both.
    /// </summary>
    public static bool is_candy( LuckyEventType lucky_event_type )
	{
		switch( lucky_event_type )
		{
			case LuckyEventType.CandyPlural: case LuckyEventType.CandySingle: return true;
		}

		return false;
	}

	/// <summary>
	/// The three currency lucky events count; they are also part of is_instant.
	/// </summary>
	public static bool is_currency( LuckyEventType lucky_event_type )
    {
        switch( lucky_event_type )
        {
            case LuckyEventType.CurrencyPerk: case LuckyEventType.CurrencyPremium: case LuckyEventType.CurrencySoft: return true;
        }

        return false;
    }

    /// <summary>
    /// Accepts the twelve festival currencies, the same ones is_festival(CurrencyType) accepts and
    /// get_currency_type(FestivalType) produces. get_perk_type and is_same_category call this form.
    /// </summary>
    public static bool is_currency_festival( this CurrencyType currency_type )
	{
		switch( currency_type )
		{
			case CurrencyType.FestivalChristmas:
			case CurrencyType.FestivalEaster:
			case CurrencyType.FestivalFathersDay:
			case CurrencyType.FestivalHalloween:
			case CurrencyType.FestivalIndependenceDay:
			case CurrencyType.FestivalLaborDay:
			case CurrencyType.FestivalSpring:
			case CurrencyType.FestivalStPatricks:
			case CurrencyType.FestivalSummer:
			case CurrencyType.FestivalSuperBowl:
			case CurrencyType.FestivalThanksgiving:
			case CurrencyType.FestivalValentines:

				return true;
		}

		return false;
	}

	/// <summary>
	/// Four premium variants count as one group, which lets is_same_category treat any two of them
	/// as matching.
	/// </summary>
	public static bool is_currency_premium( this CurrencyType currency_type )
    {
        switch( currency_type )
        {
            case CurrencyType.Premium:
            case CurrencyType.PremiumIAP:
            case CurrencyType.PremiumTapjoy:
            case CurrencyType.PremiumVideo:

                return true;
        }

        return false;
    }

    /// <summary>
    /// Only Soft counts. get_perk_type and is_same_category rely on this.
    /// </summary>
    public static bool is_currency_soft( this CurrencyType currency_type )
    {
		if( currency_type == CurrencyType.Soft ) { return true; }
        
		return false;
    }

	/// <summary>
	/// Round-trips the value through its name. ToString gives the member name, or the number as
	/// text when no member has that value; Enum.Parse turns it back, and the result is unboxed as
	/// int for Enum.IsDefined, so TEnum is expected to be int-based. For a [Flags] enum, a
	/// combination that is not itself a member prints as two names joined by a comma, parses back
	/// to the combined value and is reported as not defined.
	/// </summary>
	public static bool is_defined<TEnum>( TEnum default_value, bool log_warning = true ) where TEnum : struct
	{
		var type = typeof( TEnum );
		int value_int = (int)Enum.Parse( type, default_value.ToString() );

		if( Enum.IsDefined( type, value_int ) == true ) { return true; }

		if( log_warning == true ) { }

		return false;
	}

	/// <summary>
	/// Checks a raw int against TEnum's members with Enum.IsDefined, which accepts an int value
	/// only when the enum's underlying type is int.
	/// </summary>
	public static bool is_defined<TEnum>( int enum_int, bool log_warning = true ) where TEnum : struct
	{
		var type = typeof( TEnum );

		if( Enum.IsDefined( type, enum_int ) == true ) { return true; }
		
		if( log_warning == true ) { }
		
		return false;
	}

	/// <summary>
	/// EggSingle is the only egg lucky event.
	/// </summary>
	public static bool is_egg( LuckyEventType lucky_event_type )
	{
		if( lucky_event_type == LuckyEventType.EggSingle ) { return true; }

		return false;
	}

	/// <summary>
	/// The three numbered egg-ready-to-hatch notifications return true; all others return false.
	/// </summary>
	public static bool is_egg_ready_to_hatch( NotificationType notification_type )
	{
		switch( notification_type )
		{
			case NotificationType.EggReadyToHatch_00:
			case NotificationType.EggReadyToHatch_01:
			case NotificationType.EggReadyToHatch_02:

				return true;
		}

		return false;
	}

	/// <summary>
	/// The three numbered egg-ready-to-incubate notifications return true; all others return false.
	/// </summary>
	public static bool is_egg_ready_to_incubate( NotificationType notification_type )
	{
		switch( notification_type )
		{
			case NotificationType.EggReadyToIncubate_00:
			case NotificationType.EggReadyToIncubate_01:
			case NotificationType.EggReadyToIncubate_02:

				return true;
		}
		
		return false;
	}

	/// <summary>
	/// The three numbered egg-spawned notifications return true; all others return false.
	/// </summary>
	public static bool is_egg_spawned( NotificationType notification_type )
	{
		switch( notification_type )
		{
			case NotificationType.EggSpawned_00:
			case NotificationType.EggSpawned_01:
			case NotificationType.EggSpawned_02:

				return true;
		}
		
		return false;
	}

	/// <summary>
	/// The struct constraint still lets non-enum value types through, so this runtime check tells
	/// them apart: is_enum&lt;int&gt;() returns false, and any enum type returns true.
	/// </summary>
	public static bool is_enum<TEnum>( bool log_warning = true ) where TEnum : struct
	{
		var type = typeof( TEnum );

		if( type.IsEnum == true ) { return true; }

		if( log_warning == true ) { }

		return false;
	}

	public static bool is_festival( AnimalType anima_type )
	{
		return false;
	}

	/// <summary>
	/// Accepts the same twelve festival currencies as is_currency_festival, but it is not an
	/// extension method.
	/// </summary>
	public static bool is_festival( CurrencyType currency_type )
	{
		switch( currency_type )
		{
			case CurrencyType.FestivalChristmas:
			case CurrencyType.FestivalEaster:
			case CurrencyType.FestivalFathersDay:
			case CurrencyType.FestivalHalloween:
			case CurrencyType.FestivalIndependenceDay:
			case CurrencyType.FestivalLaborDay:
			case CurrencyType.FestivalSpring:
			case CurrencyType.FestivalStPatricks:
			case CurrencyType.FestivalSummer:
			case CurrencyType.FestivalSuperBowl:
			case CurrencyType.FestivalThanksgiving:
			case CurrencyType.FestivalValentines:
				
				return true;
		}

		return false;
	}

	/// <summary>
	/// The twelve festival quest categories, exactly those that get_festival_type(QuestCategory)
	/// can map to a festival.
	/// </summary>
	public static bool is_festival( QuestCategory quest_category )
    {
        switch( quest_category )
        {
            case QuestCategory.FestivalEaster:
            case QuestCategory.FestivalSummer:
            case QuestCategory.FestivalHalloween:
            case QuestCategory.FestivalThanksgiving:
            case QuestCategory.FestivalChristmas:
            case QuestCategory.FestivalSuperBowl:
            case QuestCategory.FestivalValentines:
            case QuestCategory.FestivalStPatricks:
            case QuestCategory.FestivalSpring:
            case QuestCategory.FestivalFathersDay:
            case QuestCategory.FestivalIndependenceDay:
            case QuestCategory.FestivalLaborDay:

                return true;
        }

        return false;
    }

	/// <summary>
	/// True for the twelve festival reward sources, exactly the values
	/// get_reward_source(FestivalType) can return besides Invalid. VideoFestival is not among them.
	/// </summary>
	public static bool is_festival( RewardSource reward_source )
	{
		switch( reward_source )
		{
			case RewardSource.FestivalChristmas:
			case RewardSource.FestivalEaster:
			case RewardSource.FestivalFathersDay:
			case RewardSource.FestivalHalloween:
			case RewardSource.FestivalIndependenceDay:
			case RewardSource.FestivalLaborDay:
			case RewardSource.FestivalSpring:
			case RewardSource.FestivalStPatricks:
			case RewardSource.FestivalSummer:
			case RewardSource.FestivalSuperBowl:
			case RewardSource.FestivalThanksgiving:
			case RewardSource.FestivalValentines:
				
				return true;
		}

		return false;
	}

	/// <summary>
	/// The three numbered free-spin notifications return true; all others return false.
	/// </summary>
	public static bool is_gacha_free_spin_available( NotificationType notification_type )
    {
        switch( notification_type )
        {
            case NotificationType.GachaFreeSpinAvailable_00:
            case NotificationType.GachaFreeSpinAvailable_01:
            case NotificationType.GachaFreeSpinAvailable_02:

                return true;
        }

        return false;
    }

	public static bool is_habitat( AssetBundleType asset_bundle_type )
	{
		return false;
	}

	public static bool is_habitat( FestivalType festival_type )
	{
		return false;
	}

	/// <summary>
	/// Only the first numbered habitat-affordable notification is listed.
	/// </summary>
	public static bool is_habitat_affordable( NotificationType notification_type )
    {
        switch( notification_type )
        {
            case NotificationType.HabitatAffordable_00: return true;
        }

        return false;
    }

	/// <summary>
	/// True exactly when the category switch puts the type in the Hybrid group.
	/// </summary>
	public static bool is_hybrid( AnimalType animal_type )
	{
		AnimalCategory animal_category = get_animal_category( animal_type );
		
		return ( animal_category == AnimalCategory.Hybrid );
	}

	/// <summary>
	/// Only Idle counts. The four idle variations are tested separately by is_idle_variation.
	/// </summary>
	public static bool is_idle( this AnimationType animation_type )
	{
		if( animation_type == AnimationType.Idle ) { return true; }
		
		return false;
	}

	/// <summary>
	/// True for the four numbered idle variations; plain Idle and Walk are false.
	/// </summary>
	public static bool is_idle_variation( this AnimationType animation_type )
	{
		switch( animation_type )
		{
			case AnimationType.IdleVariation_00:
			case AnimationType.IdleVariation_01:
			case AnimationType.IdleVariation_02:
			case AnimationType.IdleVariation_03:

				return true;
		}
		
		return false;
	}

	/// <summary>
	/// True for Idle or any of the four variations. Walk and every other animation return false.
	/// </summary>
	public static bool is_idle_or_variation( this AnimationType animation_type )
	{
		return ( is_idle( animation_type ) == true || is_idle_variation( animation_type ) == true );
	}

	/// <summary>
	/// Counts the eight video currency sources plus two non-video sources. Products, quests,
	/// festivals and other grants are not incentivized.
	/// </summary>
	public static bool is_incentivized( CurrencySource currency_type )
	{
		switch( currency_type )
		{
			case CurrencySource.VideoEvent:
			case CurrencySource.VideoExchange:
			case CurrencySource.VideoFestival:
			case CurrencySource.VideoFortuneWheel:
			case CurrencySource.VideoNEC:
			case CurrencySource.VideoOfflineProfit:
            case CurrencySource.VideoRewardVault:
            case CurrencySource.VideoVIP:

			case CurrencySource.Tapjoy:
            case CurrencySource.IronSource:
                
            return true;
		}
		
		return false;
	}

    /// <summary>
    /// The eight natural categories count. Periphery, Transition and Invalid do not.
    /// </summary>
    public static bool is_habitable( HabitatCategory habitat_category )
    {
		switch( habitat_category )
		{
			case HabitatCategory.Desert:
			case HabitatCategory.Forest:
			case HabitatCategory.Grassland:
			case HabitatCategory.Ice:
			case HabitatCategory.Jungle:
			case HabitatCategory.Mountain:
			case HabitatCategory.Savannah:
			case HabitatCategory.Tundra:

				return true;
		}
		
		return false;
    }

    /// <summary>
    /// Goes through get_habitat_category: DesertCactus gives Desert and so true, ComingSoon gives
    /// Periphery and so false, and an unlisted type gives Invalid and so false.
    /// </summary>
    public static bool is_habitable( this HabitatType habitat_type )
    {
        HabitatCategory habitat_category = get_habitat_category( habitat_type );

        return is_habitable( habitat_category );
    }

	/// <summary>
	/// The union of is_currency, is_candy and is_egg: three currency events, two candy events and
	/// EggSingle. Any other lucky event is not instant.
	/// </summary>
	public static bool is_instant( LuckyEventType lucky_event_type )
	{
		switch( lucky_event_type )
		{
			case LuckyEventType.CurrencyPerk:
            case LuckyEventType.CurrencyPremium:
            case LuckyEventType.CurrencySoft:
			case LuckyEventType.CandyPlural:
			case LuckyEventType.CandySingle:
			case LuckyEventType.EggSingle:
				
			return true;
		}

		return false;
	}

	/// <summary>
	/// Compares every ordered pair of distinct indices, so n elements take about n * n Equals calls
	/// and each pair is checked twice. Null and empty lists count as unique. For {A, B, A}, false
	/// is returned when index 0 meets index 2.
	/// </summary>
	public static bool is_list_unique<TEnum>( IList<TEnum> source ) where TEnum : struct
	{
		if( source == null ) { return true; }
		
		int source_count = source.Count;
		
		for( int i = 0; i < source_count; ++i )
		{
			TEnum element_00 = source[i];
			
			for( int j = 0; j < source_count; ++j )
			{
				// Skipping i == j stops an element from matching itself; equal values at different
				// indices still count as duplicates.
				if( i == j ) { continue; }
				
				TEnum element_01 = source[j];
				
				if( element_00.Equals( element_01 ) == true ) { return false; }
			}
		}
		
		return true;
	}

	/// <summary>
	/// The six numbered lapsed-player notifications return true; all others return false.
	/// </summary>
	public static bool is_player_lapsed( NotificationType notification_type )
    {
        switch( notification_type )
        {
            case NotificationType.PlayerLapsed_00:
            case NotificationType.PlayerLapsed_01:
            case NotificationType.PlayerLapsed_02:
            case NotificationType.PlayerLapsed_03:
            case NotificationType.PlayerLapsed_04:
            case NotificationType.PlayerLapsed_05:

                return true;
        }

        return false;
    }

	/// <summary>
	/// Groups every currency source that comes from a product purchase or exchange. Video, quest,
	/// festival and gift sources return false.
	/// </summary>
	public static bool is_product( this CurrencySource source )
	{
		switch( source )
		{
			case CurrencySource.ProductAnimalCollection:
			case CurrencySource.ProductCandy:
			case CurrencySource.ProductCandyUpgrade:
			
			case CurrencySource.ProductCurrencyPerk:
			case CurrencySource.ProductCurrencyPerkExchange:
			case CurrencySource.ProductCurrencySoft:
            case CurrencySource.ProductCurrencySoftExchange:
			
			case CurrencySource.ProductEggHybrid:
			case CurrencySource.ProductEggAccelerate:

			case CurrencySource.ProductFestivalCrate:
			case CurrencySource.ProductFestivalVideo:

			case CurrencySource.ProductGacha:

			case CurrencySource.ProductHabitat:
			case CurrencySource.ProductHabitatSocket:

			case CurrencySource.ProductInterstitial:

			case CurrencySource.ProductPerk:
			case CurrencySource.ProductPack:
			
			case CurrencySource.ProductRewardCrate:

			case CurrencySource.ProductTokenGacha:

			return true;
		}

		return false;
	}

	/// <summary>
	/// The six numbered animal products plus AnimalCustom count as animal products; animal
	/// collections are tested separately.
	/// </summary>
	public static bool is_product_animal( ProductType product_type )
	{
		switch( product_type )
		{
			case ProductType.Animal_00:
			case ProductType.Animal_01:
			case ProductType.Animal_02:
			case ProductType.Animal_03:
			case ProductType.Animal_04:
            case ProductType.Animal_05:
			case ProductType.AnimalCustom:
				
			return true;
		}

		return false;
	}

	/// <summary>
	/// The three collection sizes count; single animal products do not.
	/// </summary>
	public static bool is_product_animal_collection( ProductType product_type )
	{
		switch( product_type )
		{
			case ProductType.AnimalCollection_10:
			case ProductType.AnimalCollection_25:
			case ProductType.AnimalCollection_50:
				
			return true;
		}

		return false;
	}

	/// <summary>
	/// The premium and soft perk currency products count.
	/// </summary>
	public static bool is_product_currency_perk( ProductType product_type )
	{
		switch( product_type )
		{
			case ProductType.CurrencyPerkPremium:
			case ProductType.CurrencyPerkSoft:
				
			return true;
		}

		return false;
	}

	/// <summary>
	/// The two numbered soft currency products count.
	/// </summary>
	public static bool is_product_currency_soft( ProductType product_type )
	{
		switch( product_type )
		{
			case ProductType.CurrencySoft_00: case ProductType.CurrencySoft_01: return true;
		}

		return false;
	}

	/// <summary>
	/// The bronze, silver and gold festival crates count.
	/// </summary>
	public static bool is_product_festival_crate( ProductType product_type )
	{
		switch( product_type )
		{
			case ProductType.FestivalCrateBronze:
			case ProductType.FestivalCrateSilver:
			case ProductType.FestivalCrateGold:
				
			return true;
		}

		return false;
	}
	
	/// <summary>
	/// The currency and profit festival video products count.
	/// </summary>
	public static bool is_product_festival_video( ProductType product_type )
	{
		switch( product_type )
		{
			case ProductType.FestivalVideoCurrency:
			case ProductType.FestivalVideoProfit:
				
			return true;
		}

		return false;
	}

	/// <summary>
	/// The bronze, silver and gold gacha products count; token gacha products are covered by
	/// is_product_token_gacha.
	/// </summary>
	public static bool is_product_gacha( ProductType product_type )
	{
		switch( product_type )
		{
			case ProductType.GachaBronze:
			case ProductType.GachaSilver:
			case ProductType.GachaGold:
				
			return true;
		}

		return false;
	}

	/// <summary>
	/// Soft and premium habitat products count.
	/// </summary>
	public static bool is_product_habitat( ProductType product_type )
	{
		switch( product_type )
		{
			case ProductType.HabitatSoft: case ProductType.HabitatPremium: return true;
		}
		
		return false;
	}

	/// <summary>
	/// Covers the ten festival packs, eight starter packs, six priced packs and the fortune wheel
	/// pack. Discounts, the subscription and the premium currency bundles are not packs. The
	/// festival cases are a separate list from PRODUCT_TYPES_FESTIVAL, so adding a tier there does
	/// not make its product a pack here.
	/// </summary>
	public static bool is_product_iap_pack( ProductTypeIAP product_type )
	{
		switch( product_type )
		{
			case ProductTypeIAP.PackFestivalPriceOne:
			case ProductTypeIAP.PackFestivalPriceTwo:
			case ProductTypeIAP.PackFestivalPriceThree:
			case ProductTypeIAP.PackFestivalPriceFive:
			case ProductTypeIAP.PackFestivalPriceTen:

			case ProductTypeIAP.StarterPack_00_Price_00:
			case ProductTypeIAP.StarterPack_00_Price_01:
			case ProductTypeIAP.StarterPack_00_Price_02:
			case ProductTypeIAP.StarterPack_00_Price_03:
			case ProductTypeIAP.StarterPack_01_Price_00:
			case ProductTypeIAP.StarterPack_01_Price_01:
			case ProductTypeIAP.StarterPack_01_Price_02:
			case ProductTypeIAP.StarterPack_01_Price_03:
			case ProductTypeIAP.PackPriceOne_00:
			case ProductTypeIAP.PackPriceOne_01:
			case ProductTypeIAP.PackPriceOne_02:
			case ProductTypeIAP.PackPriceTwo_00:
			case ProductTypeIAP.PackPriceTwo_01:
			case ProductTypeIAP.PackPriceTwo_02:

			case ProductTypeIAP.PackFestivalPriceFifteen:
			case ProductTypeIAP.PackFestivalPriceTwenty:
			case ProductTypeIAP.PackFestivalPriceTwentyFive:
			case ProductTypeIAP.PackFestivalPriceFifty:
			case ProductTypeIAP.PackFestivalPriceHundred:
            
            case ProductTypeIAP.PackFortuneWheel:
				
			return true;
		}

		return false;
	}

	/// <summary>
	/// Scans the values of PRODUCT_TYPES_FESTIVAL, at most ten comparisons; the tier keys play no
	/// part.
	/// </summary>
	public static bool is_product_iap_festival( ProductTypeIAP product_type )
	{
		foreach( var kvp in PRODUCT_TYPES_FESTIVAL )
		{
			if( kvp.Value != product_type ) { continue; }
			
			return true;
		}
		
		return false;
	}

    /// <summary>
    /// Scans PRODUCT_TYPES_FESTIVAL's counterpart, PRODUCT_TYPES_FORTUNE_WHEEL, and returns true on
    /// the first matching element.
    /// </summary>
    public static bool is_product_iap_fortune_wheel( ProductTypeIAP product_type )
    {
		int fortune_wheel_product_type_count = PRODUCT_TYPES_FORTUNE_WHEEL.Length;
		
		for( int i = 0; i < fortune_wheel_product_type_count; ++i )
		{
			if( product_type != PRODUCT_TYPES_FORTUNE_WHEEL[i] ) { continue; }

			return true;
		}
		
		return false;
    }

	/// <summary>
	/// The eight numbered discount products count; none of them is a pack under
	/// is_product_iap_pack.
	/// </summary>
	public static bool is_product_iap_discount( ProductTypeIAP product_type )
	{
		switch( product_type )
		{
			case ProductTypeIAP.Discount_00:
			case ProductTypeIAP.Discount_01:
			case ProductTypeIAP.Discount_02:
			case ProductTypeIAP.Discount_03:
			case ProductTypeIAP.Discount_04:
			case ProductTypeIAP.Discount_05:
			case ProductTypeIAP.Discount_06:
			case ProductTypeIAP.Discount_07:
				
			return true;
		}

		return false;
	}

	/// <summary>
	/// The eight starter packs, all of which is_product_iap_pack also accepts.
	/// </summary>
	public static bool is_product_iap_starter_pack( ProductTypeIAP product_type )
    {
        switch( product_type )
        {
            case ProductTypeIAP.StarterPack_00_Price_00:
            case ProductTypeIAP.StarterPack_00_Price_01:
            case ProductTypeIAP.StarterPack_00_Price_02:
            case ProductTypeIAP.StarterPack_00_Price_03:
            case ProductTypeIAP.StarterPack_01_Price_00:
            case ProductTypeIAP.StarterPack_01_Price_01:
            case ProductTypeIAP.StarterPack_01_Price_02:
            case ProductTypeIAP.StarterPack_01_Price_03:
                
            return true;
		}

		return false;
    }

	/// <summary>
	/// Subscription_00 is the only subscription product.
	/// </summary>
	public static bool is_product_iap_subscription( ProductTypeIAP product_type )
	{
		if( product_type == ProductTypeIAP.Subscription_00 ) { return true; }

		return false;
	}

	/// <summary>
	/// The six premium currency bundles. None of them is also a pack, discount or subscription
	/// under the other checks.
	/// </summary>
	public static bool is_product_iap_vanilla( ProductTypeIAP product_type )
	{
		switch( product_type )
		{
			case ProductTypeIAP.CurrencyPremium50_USD01:
			case ProductTypeIAP.CurrencyPremium300_USD05:
			case ProductTypeIAP.CurrencyPremium720_USD10:
			case ProductTypeIAP.CurrencyPremium1500_USD20:
			case ProductTypeIAP.CurrencyPremium4000_USD50:
			case ProductTypeIAP.CurrencyPremium10000_USD100:
				
			return true;
		}

		return false;
	}

	/// <summary>
	/// The two numbered profit multiplier products count.
	/// </summary>
	public static bool is_product_profit_multiplier( ProductType product_type )
	{
		switch( product_type )
		{
			case ProductType.ProfitMultiplier_00:
			case ProductType.ProfitMultiplier_01:
				
			return true;
		}

		return false;
	}

	/// <summary>
	/// The bronze, silver and gold reward crates count.
	/// </summary>
	public static bool is_product_reward_crate( ProductType product_type )
	{
		switch( product_type )
		{
			case ProductType.RewardCrateBronze:
			case ProductType.RewardCrateSilver:
			case ProductType.RewardCrateGold:
				
			return true;
		}

		return false;
	}

	/// <summary>
	/// The four bronze token gacha amounts. The silver and gold checks follow the same pattern, and
	/// is_product_token_gacha combines all three with OR.
	/// </summary>
	public static bool is_product_token_gacha_bronze( ProductType product_type )
	{
		switch( product_type )
		{
			case ProductType.TokenGachaBronze_01:
			case ProductType.TokenGachaBronze_03:
			case ProductType.TokenGachaBronze_05:
			case ProductType.TokenGachaBronze_10:

				return true;
		}

		return false;
	}

	/// <summary>
	/// The four silver token gacha amounts.
	/// </summary>
	public static bool is_product_token_gacha_silver( ProductType product_type )
	{
		switch( product_type )
		{
			case ProductType.TokenGachaSilver_01:
			case ProductType.TokenGachaSilver_03:
			case ProductType.TokenGachaSilver_05:
			case ProductType.TokenGachaSilver_10:

				return true;
		}

		return false;
	}

	/// <summary>
	/// The four gold token gacha amounts.
	/// </summary>
	public static bool is_product_token_gacha_gold( ProductType product_type )
	{
		switch( product_type )
		{
			case ProductType.TokenGachaGold_01:
			case ProductType.TokenGachaGold_03:
			case ProductType.TokenGachaGold_05:
			case ProductType.TokenGachaGold_10:

				return true;
		}

		return false;
	}

	/// <summary>
	/// True when any tier check is true; evaluation stops at the first match.
	/// </summary>
	public static bool is_product_token_gacha( ProductType product_type )
	{
		return ( is_product_token_gacha_bronze( product_type ) || is_product_token_gacha_silver( product_type ) || is_product_token_gacha_gold( product_type ) );
	}

	/// <summary>
	/// QuestPoint and the two quest tokens count. Both tokens are also in is_token.
	/// </summary>
	public static bool is_quest( this CurrencyType currency_type )
    {
        switch( currency_type )
        {
            case CurrencyType.QuestPoint:
            case CurrencyType.TokenQuest:
            case CurrencyType.TokenQuestRefresh:

				return true;
		}

		return false;
    }

	/// <summary>
	/// Only ProfitMultiplier counts; TokenProfitBoost is a token, not this currency.
	/// </summary>
	public static bool is_profit_multiplier( this CurrencyType currency_type )
	{
		if( currency_type == CurrencyType.ProfitMultiplier ) { return true; }

		return false;
	}

	/// <summary>
	/// Quest, QuestCrate and QuestDaily are the quest reward sources; get_perk_type uses this to
	/// pick the quest-crate perk.
	/// </summary>
	public static bool is_quest( RewardSource source )
    {
        switch( source )
        {
            case RewardSource.Quest: case RewardSource.QuestCrate: case RewardSource.QuestDaily: return true;
        }

        return false;
    }

    /// <summary>
    /// The four rare quest tiers count; festival quest categories do not.
    /// </summary>
    public static bool is_rare( QuestCategory quest_category )
    {
        switch( quest_category )
        {
            case QuestCategory.RareBronze:
            case QuestCategory.RareSilver:
            case QuestCategory.RareGold:
            case QuestCategory.RarePlatinum:

                return true;
        }

        return false;
    }

    /// <summary>
    /// PriceProduct is the only reduction perk, and is_additive does not include it.
    /// </summary>
    public static bool is_reduction( PerkType perk_type )
	{
		if( perk_type == PerkType.PriceProduct ) { return true; }
		
		return false;
	}

	/// <summary>
	/// Two currencies match when both belong to the same group; groups are tested in the order
	/// festival, premium, soft, token gacha, token. TokenGachaGold and TokenQuest fail the gacha
	/// test but pass the token test, because is_token includes the gacha tokens. A currency outside
	/// every group matches nothing, not even itself: is_same_category(ProfitMultiplier,
	/// ProfitMultiplier) is false.
	/// </summary>
	public static bool is_same_category( CurrencyType a, CurrencyType b )
	{
		if( is_currency_festival( a ) && is_currency_festival( b ) ) { return true; }
		if( is_currency_premium( a ) && is_currency_premium( b ) ) { return true; }
		if( is_currency_soft( a ) && is_currency_soft( b ) ) { return true; }
		if( is_token_gacha( a ) && is_token_gacha( b ) ) { return true; }
		if( is_token( a ) && is_token( b ) ) { return true; }

		return false;
	}

	/// <summary>
	/// Every one of the twelve festivals is seasonal; only Invalid or other unlisted values return
	/// false.
	/// </summary>
	public static bool is_seasonal( FestivalType festival_type )
    {
        switch( festival_type )
        {
            case FestivalType.Christmas:
            case FestivalType.Easter:
            case FestivalType.FathersDay:
            case FestivalType.Halloween:
            case FestivalType.IndependenceDay:
            case FestivalType.LaborDay:
            case FestivalType.Spring:
            case FestivalType.StPatricks:
            case FestivalType.Summer:
            case FestivalType.SuperBowl:
            case FestivalType.Thanksgiving:
            case FestivalType.Valentines:

                return true;
        }

		return false;
    }

	/// <summary>
	/// Eight token currencies, including the three gacha tokens that is_token_gacha covers and the
	/// two quest tokens that is_quest(CurrencyType) covers.
	/// </summary>
	public static bool is_token( this CurrencyType currency_type )
    {
        switch( currency_type )
        {
            case CurrencyType.TokenProfitBoost:
            case CurrencyType.TokenQuest:
            case CurrencyType.TokenQuestRefresh:
            case CurrencyType.TokenProductCurrencySoft:
			case CurrencyType.TokenFortuneWheel:
            case CurrencyType.TokenGachaBronze:
            case CurrencyType.TokenGachaSilver:
			case CurrencyType.TokenGachaGold:
                
                return true;
        }

        return false;
    }

	/// <summary>
	/// The bronze, silver and gold gacha tokens; each is also a token under is_token.
	/// </summary>
	public static bool is_token_gacha( this CurrencyType currency_type )
    {
        switch( currency_type )
        {
            case CurrencyType.TokenGachaBronze:
            case CurrencyType.TokenGachaSilver:
            case CurrencyType.TokenGachaGold:

                return true;
        }

        return false;
    }
	
	public static bool is_tournament( AnimalType animal_type )
	{
		return false;
	}
	
	/// <summary>
	/// Both tutorial candy sources count.
	/// </summary>
	public static bool is_tutorial( CandySource candy_source )
	{
		switch( candy_source )
		{
			case CandySource.Tutorial:
			case CandySource.TutorialBox:
				
			return true;
		}

		return false;
	}
	
	/// <summary>
	/// Both tutorial egg sources count.
	/// </summary>
	public static bool is_tutorial( EggSource egg_source )
	{
		switch( egg_source )
		{
			case EggSource.Tutorial:
			case EggSource.TutorialBox:
				
			return true;
		}

		return false;
	}
	
	/// <summary>
	/// Seven video reward sources. get_currency_source maps each of them to a currency source that
	/// is_incentivized accepts.
	/// </summary>
	public static bool is_video( this RewardSource reward_source )
	{
		switch( reward_source )
		{
			case RewardSource.VideoEvent:
			case RewardSource.VideoExchange:
			case RewardSource.VideoFestival:
			case RewardSource.VideoFortuneWheel:
			case RewardSource.VideoNEC:
            case RewardSource.VideoRewardVault:
            case RewardSource.VideoVIP:

				return true;
		}

		return false;
	}

	/// <summary>
	/// Only Walk counts; idle animations are tested by the idle checks.
	/// </summary>
	public static bool is_walk( this AnimationType animation_type )
	{
		if( animation_type == AnimationType.Walk ) { return true; }
		
		return false;
	}

	/// <summary>
	/// For {A, B, C} it returns C, the element at Count - 1 = 2. When is_null_or_empty returns true
	/// it returns default_value instead, so the index is never computed as -1.
	/// </summary>
	public static TEnum last_enum<TEnum>( this IList<TEnum> source, TEnum default_value ) where TEnum : struct
	{
		return ( ( source.is_null_or_empty() == true ) ? default_value : source[source.Count - 1] );
	}

	/// <summary>
	/// If a has flags 1 and 4 set and b has 4, a &amp; b is 4 and the result is true. Disjoint
	/// flags give 0 and false, and a zero value on either side always gives false.
	/// </summary>
	public static bool matches( CurrencyStatisticType a, CurrencyStatisticType b )
	{
		return ( ( a & b ) != 0 );	// NOTE: CurrencyStatisticType is a bitmask so we need to check if any of the values match
	}

	/// <summary>
	/// For each TEnum member missing from the outer dictionary, adds a new inner dictionary and
	/// fills it with every U member mapped to pad_value. Outer keys that already exist are skipped,
	/// so their inner dictionaries keep any gaps they have. The inner call resolves to the string
	/// overload because the new value is a Dictionary&lt;U,string&gt;.
	/// </summary>
	public static void pad_missing_enums<TEnum,U>( this Dictionary<TEnum,Dictionary<U,string>> dictionary, string pad_value = "NULL", bool warn = false ) where TEnum : struct where U : struct, IConvertible
	{
		if( dictionary == null ) { return; }
		
		var values = Enum.GetValues( typeof( TEnum ) );
		
		foreach (TEnum val in values)
		{	
			if( dictionary.ContainsKey( val ) == true ) { continue; }
			if( warn == true ) { }
			
			dictionary[val] = new Dictionary<U,string>();
			dictionary[val].pad_missing_enums( pad_value, false );
		}
	}

	/// <summary>
	/// Adds pad_value under every TEnum member that has no key yet; existing entries keep their
	/// values. For an enum {A, B, C} and a dictionary holding only B, keys A and C get "NULL" under
	/// the default pad_value.
	/// </summary>
	public static void pad_missing_enums<TEnum>( this Dictionary<TEnum,string> dictionary, string pad_value = "NULL", bool warn = false ) where TEnum : struct
	{
		if( dictionary == null ) { return; }
		
		var values = Enum.GetValues( typeof( TEnum ) );
		
		foreach (TEnum val in values)
		{	
			if( dictionary.ContainsKey( val ) == true ) { continue; }
            if( warn == true ) { }

            dictionary[val] = pad_value;
		}
	}

	/// <summary>
	/// Same padding for bool tables; missing members get false unless another pad_value is passed.
	/// </summary>
	public static void pad_missing_enums<TEnum>( this Dictionary<TEnum,bool> dictionary, bool pad_value = false, bool warn = false ) where TEnum : struct
	{
		if( dictionary == null ) { return; }
		
		var values = Enum.GetValues( typeof( TEnum ) );
		
		foreach (TEnum val in values)
		{	
			if( dictionary.ContainsKey( val ) == true ) { continue; }
            if( warn == true ) { }

            dictionary[val] = pad_value;
		}
	}

	/// <summary>
	/// Same padding for double tables, using 0.0 by default, so code reading the table can index
	/// any member afterwards.
	/// </summary>
	public static void pad_missing_enums<TEnum>( this Dictionary<TEnum,double> dictionary, double pad_value = 0.0, bool warn = false ) where TEnum : struct
	{
		if( dictionary == null ) { return; }
		
		var values = Enum.GetValues( typeof( TEnum ) );
		
		foreach (TEnum val in values)
		{	
			if( dictionary.ContainsKey( val ) == true ) { continue; }
            if( warn == true ) { }

            dictionary[val] = pad_value;
		}
	}

	/// <summary>
	/// Same padding for int tables, using 0 by default.
	/// </summary>
	public static void pad_missing_enums<TEnum>( this Dictionary<TEnum,int> dictionary, int pad_value = 0, bool warn = false ) where TEnum : struct
	{
		if( dictionary == null ) { return; }
		
		var values = Enum.GetValues( typeof( TEnum ) );
		
		foreach (TEnum val in values)
		{	
			if( dictionary.ContainsKey( val ) == true ) { continue; }
            if( warn == true ) { }

            dictionary[val] = pad_value;
		}
	}

	/// <summary>
	/// Replaces result with a new array that holds every value Enum.GetValues returns, then sorts
	/// it. Any previous array is discarded, not merged.
	/// </summary>
	public static void populate_enums<TEnum>( ref TEnum[] result ) where TEnum : struct
    {
        var values = Enum.GetValues( typeof( TEnum ) );
        
        result = new TEnum[values.Length];
        
        int i = 0;
        
        foreach (TEnum val in values)
        {
			result[i++] = val;
        }
		
		// Enum.GetValues orders values by unsigned magnitude, which puts any negative member after
		// all the positive ones. Array.Sort reorders them by signed value, so a negative member
		// comes first.
		Array.Sort( result );
    }

    /// <summary>
    /// Writes each member's name under its value, overwriting existing entries and keeping
    /// unrelated keys. Unlike the ref overload, it keeps the caller's dictionary and its comparer.
    /// </summary>
    public static void populate_enums<TEnum>( this Dictionary<TEnum,string> dictionary ) where TEnum : struct
    {
		if( dictionary == null ) { return; }

        var values = Enum.GetValues( typeof( TEnum ) );
        
        foreach (TEnum val in values)
        {
			dictionary[val] = val.ToString();
        }
    }

    /// <summary>
    /// Always replaces the caller's reference with a new dictionary that uses the
    /// EnumEqualityComparer, discarding the old contents, then maps every value to its ToString
    /// name. Members that share one value end up as a single entry.
    /// </summary>
    public static void populate_enums<TEnum>( ref Dictionary<TEnum,string> dictionary ) where TEnum : struct
    {
		if( dictionary != null ) {}
		
		dictionary = new Dictionary<TEnum,string>( default( EnumEqualityComparer<TEnum> ) );

        var values = Enum.GetValues( typeof( TEnum ) );

        foreach (TEnum val in values)
        {
            dictionary[val] = val.ToString();
        }
    }

	/// <summary>
	/// Builds the name dictionary through the ref populate_enums, returns it to the caller through
	/// ref, and stores the same object in s_dictionaries, replacing any earlier entry for TEnum.
	/// Because both hold one reference, later edits the caller makes to the dictionary also appear
	/// in get_string.
	/// </summary>
	public static void register_dictionary<TEnum>( ref Dictionary<TEnum,string> dictionary ) where TEnum : struct
    {
		var type = typeof( TEnum );

		populate_enums( ref dictionary );

		s_dictionaries[type] = dictionary;
    }

	/// <summary>
	/// Like get_int, but the fallback is 0: _00 and any unlisted rarity both give 0, so a result of
	/// 0 cannot tell them apart.
	/// </summary>
	public static int to_int( Rarity rarity )
	{
		switch( rarity )
		{
		    case Rarity._01: return 1;
		    case Rarity._02: return 2;
		    case Rarity._03: return 3;
		    case Rarity._04: return 4;
		    case Rarity._05: return 5;
		}
		
		return 0;
	}

	/// <summary>
	/// Builds a new dictionary with the same keys and each value lowercased using the current
	/// culture; the source is left unchanged. A null dictionary returns null, and every value must
	/// be non-null because ToLower is called on it.
	/// </summary>
	public static Dictionary<TEnum,string> to_lower<TEnum>( this Dictionary<TEnum,string> dictionary ) where TEnum : struct
	{
		if( dictionary == null ) { return null; }
		
		var lower_dictionary = new Dictionary<TEnum,string>( default( EnumEqualityComparer<TEnum> ) );

		foreach( var kvp in dictionary )
		{
			lower_dictionary[kvp.Key] = kvp.Value.ToLower();
		}

		return lower_dictionary;
	}

	/// <summary>
	/// Returns source[index] when is_index_valid accepts the index, otherwise default_value. For
	/// {A, B}, index 1 gives B and index 2 gives default_value.
	/// </summary>
	public static TEnum value_or_default<TEnum>( this IList<TEnum> source, int index, TEnum default_value ) where TEnum : struct
	{
		if( source.is_index_valid( index ) == true ) { return source[index]; }
        
        return default_value;
	}
}
