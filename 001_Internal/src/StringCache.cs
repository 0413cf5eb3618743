/*
 * Builds and holds the lookup tables that turn enum values into player-facing text, along with a
 * few fixed constants and two small helpers. setup fills each table by calling Localization.Get
 * once per enum member and assigns the finished map to a public static field. It then derives
 * lower-case copies of three of those maps and finally passes every enum-keyed table except
 * DISPLAY_NAMES_SUB_TIER, together with ERROR_NULL, to EnumHelper.pad_missing_enums. Fields
 * declared as null stay null until setup runs, whereas the readonly KEYS_ maps and
 * DISPLAY_NAMES_SUB_TIER exist from type initialization. get_loading_screen_string draws from the
 * loading-text array that setup fills, and get_string caches Type.ToString results in a private
 * map.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Static holder with no instance state. Every table lives in a static field, so whatever setup
/// stores is seen by all callers until setup runs again and replaces it with newly built maps.
/// </summary>
public static class StringCache
{
    /// <summary>
    /// Must run once Localization can answer Get calls, because each text is fetched here once and
    /// stored; later language changes are not reflected until setup is called again. Each table is
    /// built in a local map and only then assigned, so a field keeps its previous value (null on
    /// the first run) until its map is complete. Dictionary.Add throws on a key that is already
    /// present, so listing a member twice in any block stops setup at that point and leaves every
    /// later field unassigned.
    /// </summary>
    public static void setup()
    {
        // ANIMAL GACHA
        var descriptions_animal_gacha = new Dictionary<LineageType, string>(new EnumEqualityComparer<LineageType>());
        // Earth is the only LineageType given a gacha description. Any other member has no entry
        // here; the pad_missing_enums call with ERROR_NULL near the end of setup is the only other
        // place this map is passed.
        descriptions_animal_gacha.Add(LineageType.Earth, Localization.Get("DESCRIPTION_ANIMALS_GACHA_SPIN_EARTH"));
        // The field is set only after its map holds its entry. Until this assignment the field
        // still holds whatever an earlier setup stored, or null on the first run.
        DESCRIPTIONS_ANIMAL_GACHA = descriptions_animal_gacha;
        
        // UNLOCK
        var descriptions_animal_unlock = new Dictionary<AnimalUnlockType, string>(new EnumEqualityComparer<AnimalUnlockType>());
        // Three AnimalUnlockType members get descriptions, each from its own key. Any other member
        // of that enum is left out here and reaches this map only through the padding step at the
        // end of setup.
        descriptions_animal_unlock.Add(AnimalUnlockType.Habitat, Localization.Get("DESCRIPTION_ANIMAL_UNLOCK_TYPE_HABITAT"));
        descriptions_animal_unlock.Add(AnimalUnlockType.Perk, Localization.Get("DESCRIPTION_ANIMAL_UNLOCK_TYPE_PERK"));
        descriptions_animal_unlock.Add(AnimalUnlockType.Shop, Localization.Get("DESCRIPTION_ANIMAL_UNLOCK_TYPE_SHOP"));
        // From this point DESCRIPTIONS_ANIMAL_UNLOCK_TYPE refers to the new map. A second setup
        // call builds a fresh one rather than adding to this instance.
        DESCRIPTIONS_ANIMAL_UNLOCK_TYPE = descriptions_animal_unlock;
        
        // CURRENCY
        var descriptions_currency_type = new Dictionary<CurrencyType, string>(new EnumEqualityComparer<CurrencyType>());
        // Currency descriptions, one CurrencyType per Add. The keys do not share a single prefix:
        // crate key, profit multiplier, quest points, tokens, VIP, VIP time and XP drop the
        // CURRENCY part. A key for a new currency therefore has to be written out to match the
        // localization data rather than assumed from a pattern.
        descriptions_currency_type.Add(CurrencyType.CrateKey                 , Localization.Get("DESCRIPTION_CRATE_KEY"                     )       );
        // Festival currency descriptions use DESCRIPTION_CURRENCY_FESTIVAL_ followed by the
        // festival name, e.g. CHRISTMAS here and EASTER on the next entry.
        descriptions_currency_type.Add(CurrencyType.FestivalChristmas        , Localization.Get("DESCRIPTION_CURRENCY_FESTIVAL_CHRISTMAS"   )       );
        descriptions_currency_type.Add(CurrencyType.FestivalEaster           , Localization.Get("DESCRIPTION_CURRENCY_FESTIVAL_EASTER"      )       );
        descriptions_currency_type.Add(CurrencyType.FestivalFathersDay       , Localization.Get("DESCRIPTION_CURRENCY_FESTIVAL_FATHERS_DAY" )       );
        descriptions_currency_type.Add(CurrencyType.FestivalHalloween        , Localization.Get("DESCRIPTION_CURRENCY_FESTIVAL_HALLOWEEN"   )       );
        // This single line holds five Add calls, for the independence day, labor day, spring, St
        // Patricks and summer festival currencies. A search for any of those members lands here
        // rather than on a line of its own.
        descriptions_currency_type.Add(CurrencyType.FestivalIndependenceDay  , Localization.Get("DESCRIPTION_CURRENCY_FESTIVAL_INDEPENDENCE_DAY"     ));        descriptions_currency_type.Add(CurrencyType.FestivalLaborDay         , Localization.Get("DESCRIPTION_CURRENCY_FESTIVAL_LABOR_DAY"               ));        descriptions_currency_type.Add(CurrencyType.FestivalSpring           , Localization.Get("DESCRIPTION_CURRENCY_FESTIVAL_SPRING"                  ));        descriptions_currency_type.Add(CurrencyType.FestivalStPatricks       , Localization.Get("DESCRIPTION_CURRENCY_FESTIVAL_ST_PATRICKS"             ));        descriptions_currency_type.Add(CurrencyType.FestivalSummer           , Localization.Get("DESCRIPTION_CURRENCY_FESTIVAL_SUMMER"                  ));
        descriptions_currency_type.Add(CurrencyType.FestivalSuperBowl        , Localization.Get("DESCRIPTION_CURRENCY_FESTIVAL_SUPER_BOWL"  )       );
        descriptions_currency_type.Add(CurrencyType.FestivalThanksgiving     , Localization.Get("DESCRIPTION_CURRENCY_FESTIVAL_THANKSGIVING")       );
        descriptions_currency_type.Add(CurrencyType.FestivalValentines       , Localization.Get("DESCRIPTION_CURRENCY_FESTIVAL_VALENTINES"  )       );
        // Perk, like the festival entries, keeps the DESCRIPTION_CURRENCY_ prefix.
        // ProfitMultiplier on the next entry does not.
        descriptions_currency_type.Add(CurrencyType.Perk                     , Localization.Get("DESCRIPTION_CURRENCY_PERK"                 )       );
        descriptions_currency_type.Add(CurrencyType.ProfitMultiplier         , Localization.Get("DESCRIPTION_PROFIT_MULTIPLIER"             )       );
        // Premium and the three Premium members after it all read DESCRIPTION_CURRENCY_PREMIUM, so
        // these four currencies show the same description. Giving one of them different text means
        // giving it its own key, because changing the shared key changes all four.
        descriptions_currency_type.Add(CurrencyType.Premium                  , Localization.Get("DESCRIPTION_CURRENCY_PREMIUM"              )       );
        descriptions_currency_type.Add(CurrencyType.PremiumIAP               , Localization.Get("DESCRIPTION_CURRENCY_PREMIUM"              )       );
        descriptions_currency_type.Add(CurrencyType.PremiumTapjoy            , Localization.Get("DESCRIPTION_CURRENCY_PREMIUM"              )       );
        descriptions_currency_type.Add(CurrencyType.PremiumVideo             , Localization.Get("DESCRIPTION_CURRENCY_PREMIUM"              )       );
        // QuestPoint is the only description that reads a key containing PLURAL,
        // DESCRIPTION_PLURAL_QUEST_POINTS.
        descriptions_currency_type.Add(CurrencyType.QuestPoint               , Localization.Get("DESCRIPTION_PLURAL_QUEST_POINTS"           )       );
        descriptions_currency_type.Add(CurrencyType.Soft                     , Localization.Get("DESCRIPTION_CURRENCY_SOFT"                 )       );
        // The three gacha token tiers, bronze, silver and gold, each get their own key rather than
        // sharing one as the Premium members do.
        descriptions_currency_type.Add(CurrencyType.TokenGachaBronze         , Localization.Get("DESCRIPTION_TOKEN_GACHA_BRONZE"            )       );
        descriptions_currency_type.Add(CurrencyType.TokenGachaSilver         , Localization.Get("DESCRIPTION_TOKEN_GACHA_SILVER"            )       );
        descriptions_currency_type.Add(CurrencyType.TokenGachaGold           , Localization.Get("DESCRIPTION_TOKEN_GACHA_GOLD"              )       );
        descriptions_currency_type.Add(CurrencyType.TokenFortuneWheel        , Localization.Get("DESCRIPTION_TOKEN_FORTUNE_WHEEL"           )       );
        descriptions_currency_type.Add(CurrencyType.TokenProductCurrencySoft , Localization.Get("DESCRIPTION_TOKEN_PRODUCT_CURRENCY_SOFT")       );
        descriptions_currency_type.Add(CurrencyType.TokenProfitBoost         , Localization.Get("DESCRIPTION_TOKEN_PROFIT_BOOST"            )       );
        descriptions_currency_type.Add(CurrencyType.TokenQuest               , Localization.Get("DESCRIPTION_TOKEN_QUEST"                   )       );
      
        descriptions_currency_type.Add(CurrencyType.TokenQuestRefresh        , Localization.Get("DESCRIPTION_TOKEN_QUEST_REFRESH"           )       );
        // VIP and VIPTime are separate members with separate keys, DESCRIPTION_VIP and
        // DESCRIPTION_VIP_TIME.
        descriptions_currency_type.Add(CurrencyType.VIP                      , Localization.Get("DESCRIPTION_VIP"                          )       );
        descriptions_currency_type.Add(CurrencyType.VIPTime                  , Localization.Get("DESCRIPTION_VIP_TIME"                      )       );
        descriptions_currency_type.Add(CurrencyType.XP                       , Localization.Get("DESCRIPTION_XP"                           )       );
        // DESCRIPTIONS_CURRENCY now has one entry per member added above. Because four entries
        // share one key, it holds fewer distinct texts than entries.
        DESCRIPTIONS_CURRENCY = descriptions_currency_type;
        
        // ANIMAL CATEGORY
        var display_names_animal_category = new Dictionary<AnimalCategory, string>(new EnumEqualityComparer<AnimalCategory>());
        // Ten AnimalCategory members get display names. This map is also the input to
        // EnumHelper.to_lower for DISPLAY_NAMES_ANIMAL_CATEGORY_LOWER, so it has to be complete
        // before that call further down in setup.
        display_names_animal_category.Add(AnimalCategory.Bear    , Localization.Get("DISPLAY_NAME_ANIMAL_CATEGORY_BEAR"        )       );
        display_names_animal_category.Add(AnimalCategory.Canine  , Localization.Get("DISPLAY_NAME_ANIMAL_CATEGORY_CANINE"      )       );
        display_names_animal_category.Add(AnimalCategory.Dragon  , Localization.Get("DISPLAY_NAME_ANIMAL_CATEGORY_DRAGON"      )       );
        display_names_animal_category.Add(AnimalCategory.Feline  , Localization.Get("DISPLAY_NAME_ANIMAL_CATEGORY_FELINE"      )       );
        display_names_animal_category.Add(AnimalCategory.Goat    , Localization.Get("DISPLAY_NAME_ANIMAL_CATEGORY_GOAT"        )       );
        display_names_animal_category.Add(AnimalCategory.Horse   , Localization.Get("DISPLAY_NAME_ANIMAL_CATEGORY_HORSE"       )       );
        display_names_animal_category.Add(AnimalCategory.Hybrid  , Localization.Get("DISPLAY_NAME_ANIMAL_CATEGORY_HYBRID"      )       );
        display_names_animal_category.Add(AnimalCategory.Monkey  , Localization.Get("DISPLAY_NAME_ANIMAL_CATEGORY_MONKEY"      )       );
        display_names_animal_category.Add(AnimalCategory.Pachyderm, Localization.Get("DISPLAY_NAME_ANIMAL_CATEGORY_PACHYDERM" )       );
        display_names_animal_category.Add(AnimalCategory.Parrot  , Localization.Get("DISPLAY_NAME_ANIMAL_CATEGORY_PARROT"    )       );
        // Assigned before the lower-case copy is made. The to_lower call reads this field, so it
        // would receive null on a first run if this assignment came later.
        DISPLAY_NAMES_ANIMAL_CATEGORY = display_names_animal_category;
        
        // ANIMAL SORT TYPE
        var display_names_animal_sort_type = new Dictionary<AnimalSortType, string>(new EnumEqualityComparer<AnimalSortType>());
        // Nine AnimalSortType members each get a label, every key starting with
        // DISPLAY_NAME_ANIMAL_SORT_TYPE_ followed by the member name in upper snake case.
        display_names_animal_sort_type.Add(AnimalSortType.AnimalCategory, Localization.Get("DISPLAY_NAME_ANIMAL_SORT_TYPE_ANIMAL_CATEGORY")       );
        display_names_animal_sort_type.Add(AnimalSortType.AnimalType    , Localization.Get("DISPLAY_NAME_ANIMAL_SORT_TYPE_ANIMAL_TYPE"    )       );
        display_names_animal_sort_type.Add(AnimalSortType.Birthday      , Localization.Get("DISPLAY_NAME_ANIMAL_SORT_TYPE_BIRTHDAY"       )       );
        display_names_animal_sort_type.Add(AnimalSortType.DisplayName   , Localization.Get("DISPLAY_NAME_ANIMAL_SORT_TYPE_DISPLAY_NAME"  )       );
        display_names_animal_sort_type.Add(AnimalSortType.InHabitat     , Localization.Get("DISPLAY_NAME_ANIMAL_SORT_TYPE_IN_HABITAT"     )       );
        display_names_animal_sort_type.Add(AnimalSortType.IsFavorite    , Localization.Get("DISPLAY_NAME_ANIMAL_SORT_TYPE_IS_FAVORITE"    )       );
        display_names_animal_sort_type.Add(AnimalSortType.Level         , Localization.Get("DISPLAY_NAME_ANIMAL_SORT_TYPE_LEVEL"          )       );
        display_names_animal_sort_type.Add(AnimalSortType.Profit        , Localization.Get("DISPLAY_NAME_ANIMAL_SORT_TYPE_PROFIT"         )       );
        display_names_animal_sort_type.Add(AnimalSortType.Rarity        , Localization.Get("DISPLAY_NAME_ANIMAL_SORT_TYPE_RARITY"         )       );
        // No lower-case copy is made of the sort-type names. Only the category, animal type and
        // festival maps get one.
        DISPLAY_NAMES_ANIMAL_SORT_TYPE = display_names_animal_sort_type;

        // ANIMAL TYPE
        var display_names_animal_type = new Dictionary<AnimalType, string>(new EnumEqualityComparer<AnimalType>());
        // Members whose names are a word wrapped in underscores are given string.Empty instead of
        // a Localization.Get result. The animal entries are listed in groups, each under one of
        // these members.
        display_names_animal_type.Add(AnimalType._______BEAR_______, string.Empty);
        // Each key is a literal string written next to its member, not built from the member name.
        // Renaming a member therefore leaves its key unchanged, and adding a member needs its key
        // typed in by hand.
        display_names_animal_type.Add(AnimalType.BearBlack          , Localization.Get("DISPLAY_NAME_ANIMAL_TYPE_BEAR_BLACK"       )       );
        display_names_animal_type.Add(AnimalType.BearGrizzly        , Localization.Get("DISPLAY_NAME_ANIMAL_TYPE_BEAR_GRIZZLY"     )       );
        display_names_animal_type.Add(AnimalType.BearNandi          , Localization.Get("DISPLAY_NAME_ANIMAL_TYPE_BEAR_NANDI"       )       );
        display_names_animal_type.Add(AnimalType.BearPanda          , Localization.Get("DISPLAY_NAME_ANIMAL_TYPE_BEAR_PANDA"       )       );
        display_names_animal_type.Add(AnimalType.BearPolar          , Localization.Get("DISPLAY_NAME_ANIMAL_TYPE_BEAR_POLAR"       )       );
        display_names_animal_type.Add(AnimalType.BearSpectacled     , Localization.Get("DISPLAY_NAME_ANIMAL_TYPE_BEAR_SPECTACLED"  )       );
        display_names_animal_type.Add(AnimalType.UrsaMajor          , Localization.Get("DISPLAY_NAME_ANIMAL_TYPE_URSA_MAJOR"       )       );
        // Another underscore-wrapped member, also mapped to string.Empty. Four bovine entries
        // follow it.
        display_names_animal_type.Add(AnimalType.______BOVINE______, string.Empty);
        display_names_animal_type.Add(AnimalType.Bison              , Localization.Get("DISPLAY_NAME_ANIMAL_TYPE_BISON"            )       );
        display_names_animal_type.Add(AnimalType.BuffaloAfrican     , Localization.Get("DISPLAY_NAME_ANIMAL_TYPE_BUFFALO_AFRICAN"  )       );
        display_names_animal_type.Add(AnimalType.Bull               , Localization.Get("DISPLAY_NAME_ANIMAL_TYPE_BULL"             )       );
        display_names_animal_type.Add(AnimalType.Taurus             , Localization.Get("DISPLAY_NAME_ANIMAL_TYPE_TAURUS"           )       );
        // The canine group, under its own string.Empty member, holds seven entries.
        display_names_animal_type.Add(AnimalType.______CANINE______, string.Empty);
        display_names_animal_type.Add(AnimalType.Dingo              , Localization.Get("DISPLAY_NAME_ANIMAL_TYPE_DINGO"            )       );
        display_names_animal_type.Add(AnimalType.DogAfricanWild     , Localization.Get("DISPLAY_NAME_ANIMAL_TYPE_DOG_AFRICAN_WILD"           ));
        display_names_animal_type.Add(AnimalType.Inugami            , Localization.Get("DISPLAY_NAME_ANIMAL_TYPE_INUGAMI"          )       );
        display_names_animal_type.Add(AnimalType.Lupus              , Localization.Get("DISPLAY_NAME_ANIMAL_TYPE_LUPUS"            )       );
        display_names_animal_type.Add(AnimalType.WolfArctic         , Localization.Get("DISPLAY_NAME_ANIMAL_TYPE_WOLF_ARCTIC"      )       );
        display_names_animal_type.Add(AnimalType.WolfDire           , Localization.Get("DISPLAY_NAME_ANIMAL_TYPE_WOLF_DIRE"        )       );
        display_names_animal_type.Add(AnimalType.WolfGrey           , Localization.Get("DISPLAY_NAME_ANIMAL_TYPE_WOLF_GREY"        )       );
        // The dragon group holds four colored dragons, each with its own key.
        display_names_animal_type.Add(AnimalType.______DRAGON______, string.Empty);
        display_names_animal_type.Add(AnimalType.DragonGreen        , Localization.Get("DISPLAY_NAME_ANIMAL_TYPE_DRAGON_GREEN"     )       );
        display_names_animal_type.Add(AnimalType.DragonPink         , Localization.Get("DISPLAY_NAME_ANIMAL_TYPE_DRAGON_PINK"      )       );
        display_names_animal_type.Add(AnimalType.DragonPurple       , Localization.Get("DISPLAY_NAME_ANIMAL_TYPE_DRAGON_PURPLE"    )       );
        display_names_animal_type.Add(AnimalType.DragonRainbow      , Localization.Get("DISPLAY_NAME_ANIMAL_TYPE_DRAGON_RAINBOW"   )       );
        // The feline group is the largest of the single-kind groups, with fifteen entries.
        display_names_animal_type.Add(AnimalType.______FELINE______, string.Empty);
        display_names_animal_type.Add(AnimalType.Bastet             , Localization.Get("DISPLAY_NAME_ANIMAL_TYPE_BASTET"           )       );
        display_names_animal_type.Add(AnimalType.Jaguar             , Localization.Get("DISPLAY_NAME_ANIMAL_TYPE_JAGUAR"           )       );
        display_names_animal_type.Add(AnimalType.LeopardClouded     , Localization.Get("DISPLAY_NAME_ANIMAL_TYPE_LEAOPARD_CLOUDED" )       );
        display_names_animal_type.Add(AnimalType.LeopardRainbow     , Localization.Get("DISPLAY_NAME_ANIMAL_TYPE_LEAOPARD_RAINBOW" )       );
        display_names_animal_type.Add(AnimalType.LeopardSnow        , Localization.Get("DISPLAY_NAME_ANIMAL_TYPE_LEAOPARD_SNOW"    )       );
        display_names_animal_type.Add(AnimalType.Lion               , Localization.Get("DISPLAY_NAME_ANIMAL_TYPE_LION"             )       );
        display_names_animal_type.Add(AnimalType.LionBlack          , Localization.Get("DISPLAY_NAME_ANIMAL_TYPE_LION_BLACK"       )       );
        display_names_animal_type.Add(AnimalType.LionMountain       , Localization.Get("DISPLAY_NAME_ANIMAL_TYPE_LION_MOUNTAIN"    )       );
        display_names_animal_type.Add(AnimalType.LionWhite          , Localization.Get("DISPLAY_NAME_ANIMAL_TYPE_LION_WHITE"       )       );
        display_names_animal_type.Add(AnimalType.LeoZodiac          , Localization.Get("DISPLAY_NAME_ANIMAL_TYPE_LEO_ZODIAC"       )       );
        display_names_animal_type.Add(AnimalType.Panther            , Localization.Get("DISPLAY_NAME_ANIMAL_TYPE_PANTHER"          )       );
        display_names_animal_type.Add(AnimalType.Sphinx             , Localization.Get("DISPLAY_NAME_ANIMAL_TYPE_SPHINX"           )       );
        display_names_animal_type.Add(AnimalType.Tiger              , Localization.Get("DISPLAY_NAME_ANIMAL_TYPE_TIGER"            )       );
        display_names_animal_type.Add(AnimalType.TigerSabreTooth    , Localization.Get("DISPLAY_NAME_ANIMAL_TYPE_TIGER_SABER_TOOTH")       );
        display_names_animal_type.Add(AnimalType.TigerWhite         , Localization.Get("DISPLAY_NAME_ANIMAL_TYPE_WHITE"            )       );
        // The goat group holds two entries, Ibex and Markhor.
        display_names_animal_type.Add(AnimalType.______GOAT________, string.Empty);
        display_names_animal_type.Add(AnimalType.Ibex               , Localization.Get("DISPLAY_NAME_ANIMAL_TYPE_IBEX"             )       );
        display_names_animal_type.Add(AnimalType.Markhor            , Localization.Get("DISPLAY_NAME_ANIMAL_TYPE_MARKHOR"          )       );
        // The horse group holds eleven entries in alphabetical order by member name.
        display_names_animal_type.Add(AnimalType.______HORSE_______, string.Empty);
        display_names_animal_type.Add(AnimalType.Alicorn            , Localization.Get("DISPLAY_NAME_ANIMAL_TYPE_ALICORN"          )       );
        display_names_animal_type.Add(AnimalType.Appaloosa          , Localization.Get("DISPLAY_NAME_ANIMAL_TYPE_APPALOOSA"        )       );
        display_names_animal_type.Add(AnimalType.Camelopardalis     , Localization.Get("DISPLAY_NAME_ANIMAL_TYPE_CAMELOPARDALIS"   )       );
        display_names_animal_type.Add(AnimalType.Donkey             , Localization.Get("DISPLAY_NAME_ANIMAL_TYPE_DONKEY"           )       );
        display_names_animal_type.Add(AnimalType.Equuleus           , Localization.Get("DISPLAY_NAME_ANIMAL_TYPE_EQUULEUS"         )       );
        display_names_animal_type.Add(AnimalType.Giraffe            , Localization.Get("DISPLAY_NAME_ANIMAL_TYPE_GIRAFFE"          )       );
        display_names_animal_type.Add(AnimalType.HorseArabian       , Localization.Get("DISPLAY_NAME_ANIMAL_TYPE_HORSE_ARABIAN"    )       );
        display_names_animal_type.Add(AnimalType.IrishDraught       , Localization.Get("DISPLAY_NAME_ANIMAL_TYPE_IRISH_DRAUGHT"    )       );
        display_names_animal_type.Add(AnimalType.Pegasus            , Localization.Get("DISPLAY_NAME_ANIMAL_TYPE_PEGASUS"          )       );
        display_names_animal_type.Add(AnimalType.Unicorn            , Localization.Get("DISPLAY_NAME_ANIMAL_TYPE_UNICORN"          )       );
        display_names_animal_type.Add(AnimalType.Zebra              , Localization.Get("DISPLAY_NAME_ANIMAL_TYPE_ZEBRA"            )       );
        // String.Empty here is the same field as the string.Empty used for the other group
        // members. The two spellings are aliases of System.String.
        display_names_animal_type.Add(AnimalType.______HYBRID______, String.Empty);
        // The hybrid block holds thirty-five entries. The order of these Add calls does not matter
        // for lookups, because a dictionary finds an entry by key however it was inserted.
        display_names_animal_type.Add(AnimalType.Bearbex            , Localization.Get("DISPLAY_NAME_ANIMAL_TYPE_BEARBEX"          )       );
        display_names_animal_type.Add(AnimalType.Bearino            , Localization.Get("DISPLAY_NAME_ANIMAL_TYPE_BEARINO"          )       );
        display_names_animal_type.Add(AnimalType.Chimpaw            , Localization.Get("DISPLAY_NAME_ANIMAL_TYPE_CHIMPAW"          )       );
        display_names_animal_type.Add(AnimalType.Girapir            , Localization.Get("DISPLAY_NAME_ANIMAL_TYPE_GIRAPIR"          )       );
        display_names_animal_type.Add(AnimalType.Giranda            , Localization.Get("DISPLAY_NAME_ANIMAL_TYPE_GIRANDA"          )       );
        display_names_animal_type.Add(AnimalType.Giriger            , Localization.Get("DISPLAY_NAME_ANIMAL_TYPE_GIRIGER"          )       );
        display_names_animal_type.Add(AnimalType.Girilla            , Localization.Get("DISPLAY_NAME_ANIMAL_TYPE_GIRILLA"          )       );
        display_names_animal_type.Add(AnimalType.Ibilla             , Localization.Get("DISPLAY_NAME_ANIMAL_TYPE_IBILLA"           )       );
        display_names_animal_type.Add(AnimalType.Lirtle             , Localization.Get("DISPLAY_NAME_ANIMAL_TYPE_LIRTLE"           )       );
        display_names_animal_type.Add(AnimalType.Loribex            , Localization.Get("DISPLAY_NAME_ANIMAL_TYPE_LORIBEX"          )       );
        display_names_animal_type.Add(AnimalType.Lorikey            , Localization.Get("DISPLAY_NAME_ANIMAL_TYPE_LORIKEY"          )       );
        display_names_animal_type.Add(AnimalType.Loribear           , Localization.Get("DISPLAY_NAME_ANIMAL_TYPE_LORIBEAR"         )       );
        display_names_animal_type.Add(AnimalType.Lippo              , Localization.Get("DISPLAY_NAME_ANIMAL_TYPE_LIPPO"            )       );
        display_names_animal_type.Add(AnimalType.Maclion            , Localization.Get("DISPLAY_NAME_ANIMAL_TYPE_MACLION"          )       );
        display_names_animal_type.Add(AnimalType.Peakey             , Localization.Get("DISPLAY_NAME_ANIMAL_TYPE_PEAKEY"           )       );
        display_names_animal_type.Add(AnimalType.Peanda             , Localization.Get("DISPLAY_NAME_ANIMAL_TYPE_PEANDA"           )       );
        display_names_animal_type.Add(AnimalType.Pelephant          , Localization.Get("DISPLAY_NAME_ANIMAL_TYPE_PELEPHANT"        )       );
        display_names_animal_type.Add(AnimalType.Pengey             , Localization.Get("DISPLAY_NAME_ANIMAL_TYPE_PENGEY"           )       );
        display_names_animal_type.Add(AnimalType.Penguiphant        , Localization.Get("DISPLAY_NAME_ANIMAL_TYPE_PENGUIPHANT"      )       );
        display_names_animal_type.Add(AnimalType.Pippo              , Localization.Get("DISPLAY_NAME_ANIMAL_TYPE_PIPPO"            )       );
        display_names_animal_type.Add(AnimalType.Rhion              , Localization.Get("DISPLAY_NAME_ANIMAL_TYPE_RHINO"            )       );
        display_names_animal_type.Add(AnimalType.Tager              , Localization.Get("DISPLAY_NAME_ANIMAL_TYPE_TAGER"            )       );
        display_names_animal_type.Add(AnimalType.Tapaw              , Localization.Get("DISPLAY_NAME_ANIMAL_TYPE_TAPAW"            )       );
        display_names_animal_type.Add(AnimalType.Tiganzee           , Localization.Get("DISPLAY_NAME_ANIMAL_TYPE_TIGANZEE"         )       );
        display_names_animal_type.Add(AnimalType.Tigaw              , Localization.Get("DISPLAY_NAME_ANIMAL_TYPE_TIGAW"            )       );
        display_names_animal_type.Add(AnimalType.Toranda            , Localization.Get("DISPLAY_NAME_ANIMAL_TYPE_TORANDA"          )       );
        display_names_animal_type.Add(AnimalType.Tortenguin         , Localization.Get("DISPLAY_NAME_ANIMAL_TYPE_TORENGUIN"        )       );
        display_names_animal_type.Add(AnimalType.Tortephant         , Localization.Get("DISPLAY_NAME_ANIMAL_TYPE_TORTEPHANT"       )       );
        display_names_animal_type.Add(AnimalType.Wolbex             , Localization.Get("DISPLAY_NAME_ANIMAL_TYPE_WOLBEX"           )       );
        display_names_animal_type.Add(AnimalType.Wolpanzee          , Localization.Get("DISPLAY_NAME_ANIMAL_TYPE_WOLPANZEE"        )       );
        display_names_animal_type.Add(AnimalType.Wolpir             , Localization.Get("DISPLAY_NAME_ANIMAL_TYPE_WOLPIR"           )       );
        display_names_animal_type.Add(AnimalType.Wolraffe           , Localization.Get("DISPLAY_NAME_ANIMAL_TYPE_WOLRAFFE"         )       );
        display_names_animal_type.Add(AnimalType.Zebrilla           , Localization.Get("DISPLAY_NAME_ANIMAL_TYPE_ZEBRILLA"         )       );
        display_names_animal_type.Add(AnimalType.Zeno               , Localization.Get("DISPLAY_NAME_ANIMAL_TYPE_ZENO"             )       );
        display_names_animal_type.Add(AnimalType.Zurtle             , Localization.Get("DISPLAY_NAME_ANIMAL_TYPE_ZURTLE"           )       );
        // The landbird group holds Ostrich and three peacock variants.
        display_names_animal_type.Add(AnimalType._____LANDBIRD_____, string.Empty);
        display_names_animal_type.Add(AnimalType.Ostrich            , Localization.Get("DISPLAY_NAME_ANIMAL_TYPE_OSTRICH"          )       );
        display_names_animal_type.Add(AnimalType.Peacock            , Localization.Get("DISPLAY_NAME_ANIMAL_TYPE_PEACOCK"          )       );
        display_names_animal_type.Add(AnimalType.PeacockAlbino      , Localization.Get("DISPLAY_NAME_ANIMAL_TYPE_PEACOCK_ALBINO"   )       );
        display_names_animal_type.Add(AnimalType.PeacockNoir        , Localization.Get("DISPLAY_NAME_ANIMAL_TYPE_PEACOCK_NOIR"     )       );
        // The monkey group holds nine entries, including Yeti.
        display_names_animal_type.Add(AnimalType.______MONKEY______, string.Empty);
        display_names_animal_type.Add(AnimalType.Chimpanzee         , Localization.Get("DISPLAY_NAME_ANIMAL_TYPE_CHIMPANZEE"       )       );
        display_names_animal_type.Add(AnimalType.Gorilla            , Localization.Get("DISPLAY_NAME_ANIMAL_TYPE_GORILLA"          )       );
        display_names_animal_type.Add(AnimalType.GorillaWhite       , Localization.Get("DISPLAY_NAME_ANIMAL_TYPE_GORILLA_WHITE"    )       );
        display_names_animal_type.Add(AnimalType.Lemur              , Localization.Get("DISPLAY_NAME_ANIMAL_TYPE_LEMUR"            )       );
        display_names_animal_type.Add(AnimalType.Macaque            , Localization.Get("DISPLAY_NAME_ANIMAL_TYPE_MACAQUE"          )       );
        display_names_animal_type.Add(AnimalType.MonkeyHowler       , Localization.Get("DISPLAY_NAME_ANIMAL_TYPE_MONKEY_HOWLER"    )       );
        display_names_animal_type.Add(AnimalType.MonkeySpider       , Localization.Get("DISPLAY_NAME_ANIMAL_TYPE_MONKEY_SPIDER"    )       );
        display_names_animal_type.Add(AnimalType.SlowLoris          , Localization.Get("DISPLAY_NAME_ANIMAL_TYPE_SLOW_LORIS"       )       );
        display_names_animal_type.Add(AnimalType.Yeti               , Localization.Get("DISPLAY_NAME_ANIMAL_TYPE_YETI"             )       );
        // The pachyderm group holds seven entries, three of them rhinoceros variants.
        display_names_animal_type.Add(AnimalType._____PACHYDERM____, string.Empty);
        display_names_animal_type.Add(AnimalType.Arsinoitherium     , Localization.Get("DISPLAY_NAME_ANIMAL_TYPE_ARSINOITHERIUM"   )       );
        display_names_animal_type.Add(AnimalType.Elephant           , Localization.Get("DISPLAY_NAME_ANIMAL_TYPE_ELEPHANT"         )       );
        display_names_animal_type.Add(AnimalType.Hippopotamus       , Localization.Get("DISPLAY_NAME_ANIMAL_TYPE_HIPPOPOTAMUS"     )       );
        display_names_animal_type.Add(AnimalType.MammothWoolly      , Localization.Get("DISPLAY_NAME_ANIMAL_TYPE_MAMMOTH_WOOLLY"   )       );
        display_names_animal_type.Add(AnimalType.Rhinoceros         , Localization.Get("DISPLAY_NAME_ANIMAL_TYPE_RHINOCEROS"       )       );
        display_names_animal_type.Add(AnimalType.RhinocerosSiberian , Localization.Get("DISPLAY_NAME_ANIMAL_TYPE_RHINOCEROS_SIBERIAN"   ));
        display_names_animal_type.Add(AnimalType.RhinocerosWoolly   , Localization.Get("DISPLAY_NAME_ANIMAL_TYPE_RHINOCEROS_WOOLLY"  )       );
        // Four Add calls share this line: the parrot group member with string.Empty, then Tapir,
        // Cockatiel and Lorikeet, each with its own key.
        display_names_animal_type.Add(AnimalType.______PARROT______, string.Empty);        display_names_animal_type.Add(AnimalType.Tapir                  , Localization.Get("DISPLAY_NAME_ANIMAL_TYPE_TAPIR"                 )       );        display_names_animal_type.Add(AnimalType.Cockatiel              , Localization.Get("DISPLAY_NAME_ANIMAL_TYPE_COCKATIEL"             )       );        display_names_animal_type.Add(AnimalType.Lorikeet               , Localization.Get("DISPLAY_NAME_ANIMAL_TYPE_LORIKEET"              )       );
        display_names_animal_type.Add(AnimalType.MacawBlueYellow    , Localization.Get("DISPLAY_NAME_ANIMAL_TYPE_MACAW_BLUE_YELLOW" )       );
        display_names_animal_type.Add(AnimalType.MacawScarlet       , Localization.Get("DISPLAY_NAME_ANIMAL_TYPE_MACAW_SCARLET"     )       );
        display_names_animal_type.Add(AnimalType.MacawMilitary      , Localization.Get("DISPLAY_NAME_ANIMAL_TYPE_MACAW_MILITARY"    )       );
        // Two Add calls share this line, ParrotAfricanGrey and Toucan.
        display_names_animal_type.Add(AnimalType.ParrotAfricanGrey  , Localization.Get("DISPLAY_NAME_ANIMAL_TYPE_PARROT_AFRICAN_GREY"));        display_names_animal_type.Add(AnimalType.Toucan                 , Localization.Get("DISPLAY_NAME_ANIMAL_TYPE_TOUCAN"                )       );
        // Three Add calls share this line: the raptor group member with string.Empty, then
        // EagleBald and HawkCooper.
        display_names_animal_type.Add(AnimalType.______RAPTOR______, string.Empty);        display_names_animal_type.Add(AnimalType.EagleBald             , Localization.Get("DISPLAY_NAME_ANIMAL_TYPE_EAGLE_BALD"            )       );        display_names_animal_type.Add(AnimalType.HawkCooper            , Localization.Get("DISPLAY_NAME_ANIMAL_TYPE_HAWK_COOPER"           )       );
        // The reptile group holds five entries, from Alligator to Tortoise.
        display_names_animal_type.Add(AnimalType.______REPTILE_____, string.Empty);
        display_names_animal_type.Add(AnimalType.Alligator          , Localization.Get("DISPLAY_NAME_ANIMAL_TYPE_ALLIGATOR"        )       );
        display_names_animal_type.Add(AnimalType.Crocodile          , Localization.Get("DISPLAY_NAME_ANIMAL_TYPE_CROCODILE"        )       );
        display_names_animal_type.Add(AnimalType.LizardGila         , Localization.Get("DISPLAY_NAME_ANIMAL_TYPE_LIZARD_GILA"      )       );
        display_names_animal_type.Add(AnimalType.MonitorKomodo      , Localization.Get("DISPLAY_NAME_ANIMAL_TYPE_MONITOR_KOMODO"   )       );
        display_names_animal_type.Add(AnimalType.Tortoise           , Localization.Get("DISPLAY_NAME_ANIMAL_TYPE_TORTOISE"         )       );
        // Five Add calls share this line: the rodentia group member with string.Empty, then
        // Numbat, Rabbit, Springhare and Squirrel.
        display_names_animal_type.Add(AnimalType._____RODENTIA_____, string.Empty);        display_names_animal_type.Add(AnimalType.Numbat                , Localization.Get("DISPLAY_NAME_ANIMAL_TYPE_NUMBAT"                )       );        display_names_animal_type.Add(AnimalType.Rabbit                , Localization.Get("DISPLAY_NAME_ANIMAL_TYPE_RABBIT"                )       );        display_names_animal_type.Add(AnimalType.Springhare            , Localization.Get("DISPLAY_NAME_ANIMAL_TYPE_SPRINGHARE"            )       );        display_names_animal_type.Add(AnimalType.Squirrel              , Localization.Get("DISPLAY_NAME_ANIMAL_TYPE_SQUIRREL"              )       );
        // The waterbird group holds the last two animals, both penguins.
        display_names_animal_type.Add(AnimalType._____WATERBIRD____, string.Empty);
        display_names_animal_type.Add(AnimalType.PenguinAdelie      , Localization.Get("DISPLAY_NAME_ANIMAL_TYPE_PENGUIN_ADELIE"   )       );
        display_names_animal_type.Add(AnimalType.PenguinRockhopper  , Localization.Get("DISPLAY_NAME_ANIMAL_TYPE_PENGUIN_ROCKHOPPER"));
        // Assigned only after every animal and group member has been added. If any Add above
        // throws for a repeated member, this field and all later ones keep their previous values.
        // This map is then lower-cased into DISPLAY_NAMES_ANIMAL_TYPE_LOWER.
        DISPLAY_NAMES_ANIMAL_TYPE = display_names_animal_type;
        
                // CURRENCY
        var display_names_currency_type = new Dictionary<CurrencyType, string>(new EnumEqualityComparer<CurrencyType>());
        // Same CurrencyType members as the description map, but with DISPLAY_NAME_ keys. The order
        // differs slightly, with Fathers Day before Easter, which has no effect on lookups.
        display_names_currency_type.Add(CurrencyType.CrateKey                 , Localization.Get("DISPLAY_NAME_CRATE_KEY"                     )       );
        display_names_currency_type.Add(CurrencyType.FestivalChristmas        , Localization.Get("DISPLAY_NAME_CURRENCY_FESTIVAL_CHRISTMAS"   )       );
        display_names_currency_type.Add(CurrencyType.FestivalFathersDay       , Localization.Get("DISPLAY_NAME_CURRENCY_FESTIVAL_FATHERS_DAY" )       );
        // Seven Add calls share this line: Easter, Halloween, IndependenceDay, LaborDay, Spring,
        // StPatricks and Summer.
        display_names_currency_type.Add(CurrencyType.FestivalEaster           , Localization.Get("DISPLAY_NAME_CURRENCY_FESTIVAL_EASTER"      )       );        display_names_currency_type.Add(CurrencyType.FestivalHalloween        , Localization.Get("DISPLAY_NAME_CURRENCY_FESTIVAL_HALLOWEEN"   )       );        display_names_currency_type.Add(CurrencyType.FestivalIndependenceDay  , Localization.Get("DISPLAY_NAME_CURRENCY_FESTIVAL_INDEPENDENCE_DAY"   ));        display_names_currency_type.Add(CurrencyType.FestivalLaborDay         , Localization.Get("DISPLAY_NAME_CURRENCY_FESTIVAL_LABOR_DAY"     )       );        display_names_currency_type.Add(CurrencyType.FestivalSpring           , Localization.Get("DISPLAY_NAME_CURRENCY_FESTIVAL_SPRING"        )       );        display_names_currency_type.Add(CurrencyType.FestivalStPatricks       , Localization.Get("DISPLAY_NAME_CURRENCY_FESTIVAL_ST_PATRICKS"   )       );        display_names_currency_type.Add(CurrencyType.FestivalSummer           , Localization.Get("DISPLAY_NAME_CURRENCY_FESTIVAL_SUMMER"        )       );
        display_names_currency_type.Add(CurrencyType.FestivalSuperBowl        , Localization.Get("DISPLAY_NAME_CURRENCY_FESTIVAL_SUPER_BOWL"  )       );
        display_names_currency_type.Add(CurrencyType.FestivalThanksgiving     , Localization.Get("DISPLAY_NAME_CURRENCY_FESTIVAL_THANKSGIVING")       );
        // Two Add calls share this line, FestivalValentines and Perk.
        display_names_currency_type.Add(CurrencyType.FestivalValentines       , Localization.Get("DISPLAY_NAME_CURRENCY_FESTIVAL_VALENTINES"  )       );        display_names_currency_type.Add(CurrencyType.Perk                     , Localization.Get("DISPLAY_NAME_CURRENCY_PERK"                 )       );
        // Six Add calls share this line. ProfitMultiplier comes first, then the four Premium
        // members, which all read DISPLAY_NAME_CURRENCY_PREMIUM and so show one name. QuestPoint
        // ends the line with DISPLAY_NAME_QUEST_POINTS, a key without the CURRENCY part.
        display_names_currency_type.Add(CurrencyType.ProfitMultiplier         , Localization.Get("DISPLAY_NAME_PROFIT_MULTIPLIER"             )       );        display_names_currency_type.Add(CurrencyType.Premium                  , Localization.Get("DISPLAY_NAME_CURRENCY_PREMIUM"              )       );        display_names_currency_type.Add(CurrencyType.PremiumIAP               , Localization.Get("DISPLAY_NAME_CURRENCY_PREMIUM"              )       );        display_names_currency_type.Add(CurrencyType.PremiumTapjoy            , Localization.Get("DISPLAY_NAME_CURRENCY_PREMIUM"              )       );        display_names_currency_type.Add(CurrencyType.PremiumVideo             , Localization.Get("DISPLAY_NAME_CURRENCY_PREMIUM"              )       );        display_names_currency_type.Add(CurrencyType.QuestPoint               , Localization.Get("DISPLAY_NAME_QUEST_POINTS"           )       );
        display_names_currency_type.Add(CurrencyType.Soft                     , Localization.Get("DISPLAY_NAME_CURRENCY_SOFT"                 )       );
        display_names_currency_type.Add(CurrencyType.TokenGachaBronze         , Localization.Get("DISPLAY_NAME_TOKEN_GACHA_BRONZE"            )       );
        display_names_currency_type.Add(CurrencyType.TokenGachaSilver         , Localization.Get("DISPLAY_NAME_TOKEN_GACHA_SILVER"            )       );
        display_names_currency_type.Add(CurrencyType.TokenGachaGold           , Localization.Get("DISPLAY_NAME_TOKEN_GACHA_GOLD"              )       );
        display_names_currency_type.Add(CurrencyType.TokenFortuneWheel        , Localization.Get("DISPLAY_NAME_TOKEN_FORTUNE_WHEEL"           )       );
        display_names_currency_type.Add(CurrencyType.TokenProductCurrencySoft , Localization.Get("DISPLAY_NAME_TOKEN_PRODUCT_CURRENCY_SOFT")       );
        display_names_currency_type.Add(CurrencyType.TokenProfitBoost         , Localization.Get("DISPLAY_NAME_TOKEN_PROFIT_BOOST"            )       );
        display_names_currency_type.Add(CurrencyType.TokenQuest               , Localization.Get("DISPLAY_NAME_TOKEN_QUEST"                   )       );
        display_names_currency_type.Add(CurrencyType.TokenQuestRefresh        , Localization.Get("DISPLAY_NAME_TOKEN_QUEST_REFRESH"           )       );
        display_names_currency_type.Add(CurrencyType.VIP                      , Localization.Get("DISPLAY_NAME_VIP"                          )       );
        display_names_currency_type.Add(CurrencyType.VIPTime                  , Localization.Get("DISPLAY_NAME_VIP_TIME"                      )       );
        display_names_currency_type.Add(CurrencyType.XP                       , Localization.Get("DISPLAY_NAME_XP"                           )       );
        // DISPLAY_NAMES_CURRENCY_TYPE holds singular names. The map built next holds the plural
        // forms for the same members.
        DISPLAY_NAMES_CURRENCY_TYPE = display_names_currency_type;

        // CURRENCY PLURAL
        var display_names_currency_type_plural = new Dictionary<CurrencyType, string>(new EnumEqualityComparer<CurrencyType>());
        // Separate map of plural names keyed by the same CurrencyType members. Each key inserts
        // PLURAL_ after DISPLAY_NAME_, e.g. DISPLAY_NAME_XP becomes DISPLAY_NAME_PLURAL_XP.
        display_names_currency_type_plural.Add(CurrencyType.CrateKey                 , Localization.Get("DISPLAY_NAME_PLURAL_CRATE_KEY"                     )       );
        display_names_currency_type_plural.Add(CurrencyType.FestivalChristmas        , Localization.Get("DISPLAY_NAME_PLURAL_CURRENCY_FESTIVAL_CHRISTMAS"   )       );
        display_names_currency_type_plural.Add(CurrencyType.FestivalEaster           , Localization.Get("DISPLAY_NAME_PLURAL_CURRENCY_FESTIVAL_EASTER"      )       );
        display_names_currency_type_plural.Add(CurrencyType.FestivalFathersDay       , Localization.Get("DISPLAY_NAME_PLURAL_CURRENCY_FESTIVAL_FATHERS_DAY" )       );
        display_names_currency_type_plural.Add(CurrencyType.FestivalHalloween        , Localization.Get("DISPLAY_NAME_PLURAL_CURRENCY_FESTIVAL_HALLOWEEN"   )       );
        // Five Add calls share this line: the independence day, labor day, spring, St Patricks and
        // summer festival currencies, in plural form.
        display_names_currency_type_plural.Add(CurrencyType.FestivalIndependenceDay  , Localization.Get("DISPLAY_NAME_PLURAL_CURRENCY_FESTIVAL_INDEPENDENCE_DAY"     ));        display_names_currency_type_plural.Add(CurrencyType.FestivalLaborDay         , Localization.Get("DISPLAY_NAME_PLURAL_CURRENCY_FESTIVAL_LABOR_DAY"               ));        display_names_currency_type_plural.Add(CurrencyType.FestivalSpring           , Localization.Get("DISPLAY_NAME_PLURAL_CURRENCY_FESTIVAL_SPRING"                  ));        display_names_currency_type_plural.Add(CurrencyType.FestivalStPatricks       , Localization.Get("DISPLAY_NAME_PLURAL_CURRENCY_FESTIVAL_ST_PATRICKS"             ));        display_names_currency_type_plural.Add(CurrencyType.FestivalSummer           , Localization.Get("DISPLAY_NAME_PLURAL_CURRENCY_FESTIVAL_SUMMER"                  ));
        display_names_currency_type_plural.Add(CurrencyType.FestivalSuperBowl        , Localization.Get("DISPLAY_NAME_PLURAL_CURRENCY_FESTIVAL_SUPER_BOWL"  )       );
        display_names_currency_type_plural.Add(CurrencyType.FestivalThanksgiving     , Localization.Get("DISPLAY_NAME_PLURAL_CURRENCY_FESTIVAL_THANKSGIVING")       );
        display_names_currency_type_plural.Add(CurrencyType.FestivalValentines       , Localization.Get("DISPLAY_NAME_PLURAL_CURRENCY_FESTIVAL_VALENTINES"  )       );
        display_names_currency_type_plural.Add(CurrencyType.Perk                     , Localization.Get("DISPLAY_NAME_PLURAL_CURRENCY_PERK"                 )       );
        display_names_currency_type_plural.Add(CurrencyType.ProfitMultiplier         , Localization.Get("DISPLAY_NAME_PLURAL_PROFIT_MULTIPLIER"             )       );
        // As in the singular map, Premium and its three variants share one key,
        // DISPLAY_NAME_PLURAL_CURRENCY_PREMIUM.
        display_names_currency_type_plural.Add(CurrencyType.Premium                  , Localization.Get("DISPLAY_NAME_PLURAL_CURRENCY_PREMIUM"              )       );
        display_names_currency_type_plural.Add(CurrencyType.PremiumIAP               , Localization.Get("DISPLAY_NAME_PLURAL_CURRENCY_PREMIUM"              )       );
        display_names_currency_type_plural.Add(CurrencyType.PremiumTapjoy            , Localization.Get("DISPLAY_NAME_PLURAL_CURRENCY_PREMIUM"              )       );
        display_names_currency_type_plural.Add(CurrencyType.PremiumVideo             , Localization.Get("DISPLAY_NAME_PLURAL_CURRENCY_PREMIUM"              )       );
        display_names_currency_type_plural.Add(CurrencyType.QuestPoint               , Localization.Get("DISPLAY_NAME_PLURAL_QUEST_POINTS"           )       );
        display_names_currency_type_plural.Add(CurrencyType.Soft                     , Localization.Get("DISPLAY_NAME_PLURAL_CURRENCY_SOFT"                 )       );
        display_names_currency_type_plural.Add(CurrencyType.TokenGachaBronze         , Localization.Get("DISPLAY_NAME_PLURAL_TOKEN_GACHA_BRONZE"            )       );
        display_names_currency_type_plural.Add(CurrencyType.TokenGachaSilver         , Localization.Get("DISPLAY_NAME_PLURAL_TOKEN_GACHA_SILVER"            )       );
        display_names_currency_type_plural.Add(CurrencyType.TokenGachaGold           , Localization.Get("DISPLAY_NAME_PLURAL_TOKEN_GACHA_GOLD"              )       );
        display_names_currency_type_plural.Add(CurrencyType.TokenFortuneWheel        , Localization.Get("DISPLAY_NAME_PLURAL_TOKEN_FORTUNE_WHEEL"           )       );
        display_names_currency_type_plural.Add(CurrencyType.TokenProductCurrencySoft , Localization.Get("DISPLAY_NAME_PLURAL_TOKEN_PRODUCT_CURRENCY_SOFT")       );
        display_names_currency_type_plural.Add(CurrencyType.TokenProfitBoost         , Localization.Get("DISPLAY_NAME_PLURAL_TOKEN_PROFIT_BOOST"            )       );
        display_names_currency_type_plural.Add(CurrencyType.TokenQuest               , Localization.Get("DISPLAY_NAME_PLURAL_TOKEN_QUEST"                   )       );
        display_names_currency_type_plural.Add(CurrencyType.TokenQuestRefresh        , Localization.Get("DISPLAY_NAME_PLURAL_TOKEN_QUEST_REFRESH"           )       );
        display_names_currency_type_plural.Add(CurrencyType.VIP                      , Localization.Get("DISPLAY_NAME_PLURAL_VIP"                          )       );
        display_names_currency_type_plural.Add(CurrencyType.VIPTime                  , Localization.Get("DISPLAY_NAME_PLURAL_VIP_TIME"                      )       );
        display_names_currency_type_plural.Add(CurrencyType.XP                       , Localization.Get("DISPLAY_NAME_PLURAL_XP"                           )       );
        // After this assignment the singular and plural currency maps are both filled. They are
        // padded separately at the end of setup.
        DISPLAY_NAMES_CURRENCY_TYPE_PLURAL = display_names_currency_type_plural;

        // EGG TYPE
        var display_names_egg_type = new Dictionary<EggType, string>(new EnumEqualityComparer<EggType>());
        // Six EggType members get names. The digits in each Basic member name appear unchanged in
        // its key, e.g. Basic_02_05 reads DISPLAY_NAME_EGG_TYPE_BASIC_02_05.
        display_names_egg_type.Add(EggType.Basic_01_02 , Localization.Get("DISPLAY_NAME_EGG_TYPE_BASIC_01_02"));
        display_names_egg_type.Add(EggType.Basic_01_03 , Localization.Get("DISPLAY_NAME_EGG_TYPE_BASIC_01_03"));
        display_names_egg_type.Add(EggType.Basic_01_05 , Localization.Get("DISPLAY_NAME_EGG_TYPE_BASIC_01_05"));
        display_names_egg_type.Add(EggType.Basic_02_05 , Localization.Get("DISPLAY_NAME_EGG_TYPE_BASIC_02_05"));
        display_names_egg_type.Add(EggType.Basic_03_05 , Localization.Get("DISPLAY_NAME_EGG_TYPE_BASIC_03_05"));
        display_names_egg_type.Add(EggType.Hybrid      , Localization.Get("DISPLAY_NAME_EGG_TYPE_HYBRID"));
        DISPLAY_NAMES_EGG_TYPE = display_names_egg_type;

        // FESTIVAL TYPE
        var display_names_festival_type = new Dictionary<FestivalType, string>(new EnumEqualityComparer<FestivalType>());
        // Twelve FestivalType members get names. This map is the input for
        // DISPLAY_NAMES_FESTIVAL_TYPE_LOWER, so it must be assigned before that to_lower call.
        display_names_festival_type.Add(FestivalType.Christmas       , Localization.Get("DISPLAY_NAME_FESTIVAL_TYPE_CHRISTMAS"       ));
        display_names_festival_type.Add(FestivalType.Easter          , Localization.Get("DISPLAY_NAME_FESTIVAL_TYPE_EASTER"          ));
        display_names_festival_type.Add(FestivalType.FathersDay      , Localization.Get("DISPLAY_NAME_FESTIVAL_TYPE_FATHERS_DAY"     ));
        display_names_festival_type.Add(FestivalType.Halloween       , Localization.Get("DISPLAY_NAME_FESTIVAL_TYPE_HALLOWEEN"       ));
        display_names_festival_type.Add(FestivalType.IndependenceDay , Localization.Get("DISPLAY_NAME_FESTIVAL_TYPE_INDEPENDENCE_DAY"   ));
        display_names_festival_type.Add(FestivalType.LaborDay        , Localization.Get("DISPLAY_NAME_FESTIVAL_TYPE_LABOR_DAY"        ));
        display_names_festival_type.Add(FestivalType.Spring          , Localization.Get("DISPLAY_NAME_FESTIVAL_TYPE_SPRING"           ));
        display_names_festival_type.Add(FestivalType.StPatricks      , Localization.Get("DISPLAY_NAME_FESTIVAL_TYPE_ST_PATRICKS"      ));
        display_names_festival_type.Add(FestivalType.Summer          , Localization.Get("DISPLAY_NAME_FESTIVAL_TYPE_SUMMER"           ));
        // Three Add calls share this line: SuperBowl, Thanksgiving and Valentines, completing the
        // twelve festival names.
        display_names_festival_type.Add(FestivalType.SuperBowl       , Localization.Get("DISPLAY_NAME_FESTIVAL_TYPE_SUPER_BOWL"       ));        display_names_festival_type.Add(FestivalType.Thanksgiving    , Localization.Get("DISPLAY_NAME_FESTIVAL_TYPE_THANKSGIVING"     ));        display_names_festival_type.Add(FestivalType.Valentines      , Localization.Get("DISPLAY_NAME_FESTIVAL_TYPE_VALENTINES"       ));
        DISPLAY_NAMES_FESTIVAL_TYPE = display_names_festival_type;

        // HABITAT CATEGORY
        var display_names_habitat_category = new Dictionary<HabitatCategory, string>(new EnumEqualityComparer<HabitatCategory>());
        // Eight habitat categories, one key each, following the member names.
        display_names_habitat_category.Add(HabitatCategory.Desert    , Localization.Get("DISPLAY_NAME_HABITAT_CATEGORY_DESERT"    ));
        display_names_habitat_category.Add(HabitatCategory.Forest    , Localization.Get("DISPLAY_NAME_HABITAT_CATEGORY_FOREST"    ));
        display_names_habitat_category.Add(HabitatCategory.Grassland , Localization.Get("DISPLAY_NAME_HABITAT_CATEGORY_GRASSLAND" ));
        display_names_habitat_category.Add(HabitatCategory.Ice       , Localization.Get("DISPLAY_NAME_HABITAT_CATEGORY_ICE"       ));
        display_names_habitat_category.Add(HabitatCategory.Jungle    , Localization.Get("DISPLAY_NAME_HABITAT_CATEGORY_JUNGLE"    ));
        display_names_habitat_category.Add(HabitatCategory.Mountain  , Localization.Get("DISPLAY_NAME_HABITAT_CATEGORY_MOUNTAIN"  ));
        display_names_habitat_category.Add(HabitatCategory.Savannah  , Localization.Get("DISPLAY_NAME_HABITAT_CATEGORY_SAVANNAH"  ));
        display_names_habitat_category.Add(HabitatCategory.Tundra    , Localization.Get("DISPLAY_NAME_HABITAT_CATEGORY_TUNDRA"    ));
        DISPLAY_NAMES_HABITAT_CATEGORY = display_names_habitat_category;
        
        // HABITAT TYPE
        var display_names_habitat_type = new Dictionary<HabitatType, string>(new EnumEqualityComparer<HabitatType>());
        // Ten HabitatType members, including ComingSoon and VisitorCenter, which get keys the same
        // way as the other habitat types.
        display_names_habitat_type.Add(HabitatType.ComingSoon     , Localization.Get("DISPLAY_NAME_HABITAT_TYPE_COMING_SOON"     ));
        display_names_habitat_type.Add(HabitatType.DesertCactus   , Localization.Get("DISPLAY_NAME_HABITAT_TYPE_DESERT_CACTUS"   ));
        display_names_habitat_type.Add(HabitatType.ForestAutumn   , Localization.Get("DISPLAY_NAME_HABITAT_TYPE_FOREST_AUTUMN"   ));
        display_names_habitat_type.Add(HabitatType.GrasslandMeadow, Localization.Get("DISPLAY_NAME_HABITAT_TYPE_GRASSLAND_MEADOW"));
        display_names_habitat_type.Add(HabitatType.IceBlue        , Localization.Get("DISPLAY_NAME_HABITAT_TYPE_ICE_BLUE"        ));
        display_names_habitat_type.Add(HabitatType.JungleAmazon   , Localization.Get("DISPLAY_NAME_HABITAT_TYPE_JUNGLE_AMAZON"   ));
        display_names_habitat_type.Add(HabitatType.MountainPurple , Localization.Get("DISPLAY_NAME_HABITAT_TYPE_MOUNTAIN_PURPLE" ));
        display_names_habitat_type.Add(HabitatType.SavannahTree   , Localization.Get("DISPLAY_NAME_HABITAT_TYPE_SAVANNAH_TREE"   ));
        display_names_habitat_type.Add(HabitatType.TundraDusk     , Localization.Get("DISPLAY_NAME_HABITAT_TYPE_TUNDRA_DUSK"     ));
        display_names_habitat_type.Add(HabitatType.VisitorCenter  , Localization.Get("DISPLAY_NAME_HABITAT_TYPE_VISITOR_CENTER"  ));
        DISPLAY_NAMES_HABITAT_TYPE = display_names_habitat_type;
        
        // LINEAGE
        var display_names_lineage_type = new Dictionary<LineageType, string>(new EnumEqualityComparer<LineageType>());
        // Earth is the only LineageType named here. Other members reach this map only through the
        // padding step.
        display_names_lineage_type.Add(LineageType.Earth, Localization.Get("DISPLAY_NAME_LINEAGE_TYPE_EARTH"));
        DISPLAY_NAMES_LINEAGE_TYPE = display_names_lineage_type;
        
        // PROFIT BOOST
        var display_names_profit_boost_bonus = new Dictionary<TierType, string>(new EnumEqualityComparer<TierType>());
        // TierType.None reads the key with no tier suffix, DISPLAY_NAME_PROFIT_BOOST, and the four
        // metal tiers add their tier name. TierType.Global gets no entry in this map or in the
        // matching title map.
        display_names_profit_boost_bonus.Add(TierType.None    , Localization.Get("DISPLAY_NAME_PROFIT_BOOST"         ));
        display_names_profit_boost_bonus.Add(TierType.Bronze  , Localization.Get("DISPLAY_NAME_PROFIT_BOOST_BRONZE" ));
        display_names_profit_boost_bonus.Add(TierType.Silver  , Localization.Get("DISPLAY_NAME_PROFIT_BOOST_SILVER" ));
        display_names_profit_boost_bonus.Add(TierType.Gold    , Localization.Get("DISPLAY_NAME_PROFIT_BOOST_GOLD"   ));
        display_names_profit_boost_bonus.Add(TierType.Platinum, Localization.Get("DISPLAY_NAME_PROFIT_BOOST_PLATINUM"));
        DISPLAY_NAMES_PROFIT_BOOST_BONUS = display_names_profit_boost_bonus;
        
        // QUEST CATEGORY
        var display_names_quest_category = new Dictionary<QuestCategory, string>(new EnumEqualityComparer<QuestCategory>());
        // Four quest categories, all with the Rare prefix, one per metal tier.
        display_names_quest_category.Add(QuestCategory.RareBronze  , Localization.Get("DISPLAY_NAME_QUEST_RARE_BRONZE" ));
        display_names_quest_category.Add(QuestCategory.RareSilver  , Localization.Get("DISPLAY_NAME_QUEST_RARE_SILVER" ));
        display_names_quest_category.Add(QuestCategory.RareGold    , Localization.Get("DISPLAY_NAME_QUEST_RARE_GOLD"   ));
        display_names_quest_category.Add(QuestCategory.RarePlatinum, Localization.Get("DISPLAY_NAME_QUEST_RARE_PLATINUM"));
        DISPLAY_NAMES_QUEST_CATEGORY = display_names_quest_category;
        
        // RARITY
        var display_names_rarity = new Dictionary<Rarity, string>(new EnumEqualityComparer<Rarity>());
        // Five rarities, _01 to _05. These are the same keys that KEYS_DISPLAY_NAME_RARITY stores
        // as plain strings. This map stores the localized text, while that one stores the keys.
        display_names_rarity.Add(Rarity._01, Localization.Get("DISPLAY_NAME_RARITY_01"));
        display_names_rarity.Add(Rarity._02, Localization.Get("DISPLAY_NAME_RARITY_02"));
        display_names_rarity.Add(Rarity._03, Localization.Get("DISPLAY_NAME_RARITY_03"));
        display_names_rarity.Add(Rarity._04, Localization.Get("DISPLAY_NAME_RARITY_04"));
        display_names_rarity.Add(Rarity._05, Localization.Get("DISPLAY_NAME_RARITY_05"));
        DISPLAY_NAMES_RARITY = display_names_rarity;
        
        // RARITY FLAVOR
        var display_names_rarity_flavor = new Dictionary<Rarity, string>(new EnumEqualityComparer<Rarity>());
        // Flavor text for the same five rarities, with FLAVOR_ inserted into each key.
        display_names_rarity_flavor.Add(Rarity._01, Localization.Get("DISPLAY_NAME_RARITY_FLAVOR_01"));
        display_names_rarity_flavor.Add(Rarity._02, Localization.Get("DISPLAY_NAME_RARITY_FLAVOR_02"));
        display_names_rarity_flavor.Add(Rarity._03, Localization.Get("DISPLAY_NAME_RARITY_FLAVOR_03"));
        display_names_rarity_flavor.Add(Rarity._04, Localization.Get("DISPLAY_NAME_RARITY_FLAVOR_04"));
        display_names_rarity_flavor.Add(Rarity._05, Localization.Get("DISPLAY_NAME_RARITY_FLAVOR_05"));
        DISPLAY_NAMES_RARITY_FLAVOR = display_names_rarity_flavor;
        
        // TIER TYPE
        var display_names_tier_type = new Dictionary<TierType, string>(new EnumEqualityComparer<TierType>());
        // Unlike the profit boost maps, this map labels all six listed tiers, including None and
        // Global, with short LABEL_ keys. Insertion order is irrelevant to lookups.
        display_names_tier_type.Add(TierType.Bronze   , Localization.Get("LABEL_BRONZE"  )       );
        display_names_tier_type.Add(TierType.Silver   , Localization.Get("LABEL_SILVER"  )       );
        display_names_tier_type.Add(TierType.Gold     , Localization.Get("LABEL_GOLD"    )       );
        display_names_tier_type.Add(TierType.Platinum , Localization.Get("LABEL_PLATINUM")       );
        display_names_tier_type.Add(TierType.None     , Localization.Get("LABEL_NONE"    )       );
        display_names_tier_type.Add(TierType.Global   , Localization.Get("LABEL_GLOBAL"  )       );
        DISPLAY_NAMES_TIER_TYPE = display_names_tier_type;
        
        // VIDEO EVENT TYPE
        var display_names_video_event = new Dictionary<VideoEventType, string>(new EnumEqualityComparer<VideoEventType>());
        // A single VideoEventType, FortuneWheel, gets a name.
        display_names_video_event.Add(VideoEventType.FortuneWheel, Localization.Get("DISPLAY_NAME_VIDEO_EVENT_FORTUNE_WHEEL"));
        DISPLAY_NAMES_VIDEO_EVENT = display_names_video_event;
        
        // LABELS
        LABEL_LINEAGE_AVAILABLE = new Dictionary<LineageType, string>(new EnumEqualityComparer<LineageType>());
        
        // LABEL_LINEAGE_AVAILABLE, set just above, is created directly on the field with no Add
        // calls, so its only entries come from the pad_missing_enums call at the end of setup.
        // label_view_animals, by contrast, is filled before it is assigned.
        var label_view_animals = new Dictionary<LineageType, string>(new EnumEqualityComparer<LineageType>());
        label_view_animals.Add(LineageType.Earth, Localization.Get("LABEL_VIEW_ANIMALS_EARTH"));
        LABEL_VIEW_ANIMALS = label_view_animals;
        
        // PHRASES
        var phrase_active_lineage = new Dictionary<LineageType, string>(new EnumEqualityComparer<LineageType>());
        // The three phrase maps that follow each hold a single Earth entry.
        phrase_active_lineage.Add(LineageType.Earth, Localization.Get("PHRASE_ACTIVE_LINEAGE_EARTH"));
        PHRASE_ACTIVE_LINEAGE = phrase_active_lineage;
        
        var phrase_animals_type = new Dictionary<LineageType, string>(new EnumEqualityComparer<LineageType>());
        phrase_animals_type.Add(LineageType.Earth, Localization.Get("PHRASE_ANIMALS_TYPE_EARTH"));
        PHRASE_ANIMALS_TYPE = phrase_animals_type;

        // The key reads PROFITS with an S while the field is named PROFIT_MULTIPLIER. The key
        // string, not the field name, is what Localization.Get receives.
        var phrase_profit_multiplier = new Dictionary<LineageType, string>(new EnumEqualityComparer<LineageType>());
        phrase_profit_multiplier.Add(LineageType.Earth, Localization.Get("PHRASE_PROFITS_MULTIPLIER_EARTH"));
        PHRASE_PROFIT_MULTIPLIER = phrase_profit_multiplier;
        
        // TITLES
        var title_animal_gacha = new Dictionary<LineageType, string>(new EnumEqualityComparer<LineageType>());
        // The gacha title map reads a key that starts with LABEL_, not TITLE_.
        title_animal_gacha.Add(LineageType.Earth, Localization.Get("LABEL_GET_NEW_ANIMALS_EARTH"));
        TITLE_ANIMAL_GACHA = title_animal_gacha;
        
        // The local title_animal_type is what ends up in TITLE_EQUIPPED_ON_LINEAGE. The local's
        // name differs from the field it fills.
        var title_animal_type = new Dictionary<LineageType, string>(new EnumEqualityComparer<LineageType>());
        title_animal_type.Add(LineageType.Earth, Localization.Get("TITLE_EQUIPPED_ON_LINEAGE_EARTH"));
        TITLE_EQUIPPED_ON_LINEAGE = title_animal_type;
        
        // TITLES
        var title_profit_boost_bonus = new Dictionary<TierType, string>(new EnumEqualityComparer<TierType>());
        // Same five tiers as DISPLAY_NAMES_PROFIT_BOOST_BONUS, None through Platinum, with TITLE_
        // keys in place of DISPLAY_NAME_ keys.
        title_profit_boost_bonus.Add(TierType.None    , Localization.Get("TITLE_PROFIT_BOOST"         ));
        title_profit_boost_bonus.Add(TierType.Bronze  , Localization.Get("TITLE_PROFIT_BOOST_BRONZE" ));
        title_profit_boost_bonus.Add(TierType.Silver  , Localization.Get("TITLE_PROFIT_BOOST_SILVER" ));
        title_profit_boost_bonus.Add(TierType.Gold    , Localization.Get("TITLE_PROFIT_BOOST_GOLD"   ));
        title_profit_boost_bonus.Add(TierType.Platinum, Localization.Get("TITLE_PROFIT_BOOST_PLATINUM"));
        // This is the last localized map built in setup. The loading texts and lower-case values
        // come next, then the padding step.
        TITLE_PROFIT_BOOST_BONUS = title_profit_boost_bonus;

        // Replaces the one-element placeholder in s_loading_text with thirty localized lines,
        // LOADING_TEXT_00 to LOADING_TEXT_29. get_loading_screen_string draws from whatever array
        // is stored here, so a new line only appears once its key is added to this list, and the
        // index it picks then runs from 0 to 29.
        s_loading_text = new string[]
        {
            Localization.Get("LOADING_TEXT_00"),
            Localization.Get("LOADING_TEXT_01"),
            Localization.Get("LOADING_TEXT_02"),
            Localization.Get("LOADING_TEXT_03"),
            Localization.Get("LOADING_TEXT_04"),
            Localization.Get("LOADING_TEXT_05"),
            Localization.Get("LOADING_TEXT_06"),
            Localization.Get("LOADING_TEXT_07"),
            Localization.Get("LOADING_TEXT_08"),
            Localization.Get("LOADING_TEXT_09"),
            Localization.Get("LOADING_TEXT_10"),
            Localization.Get("LOADING_TEXT_11"),
            Localization.Get("LOADING_TEXT_12"),
            Localization.Get("LOADING_TEXT_13"),
            Localization.Get("LOADING_TEXT_14"),
            Localization.Get("LOADING_TEXT_15"),
            Localization.Get("LOADING_TEXT_16"),
            Localization.Get("LOADING_TEXT_17"),
            Localization.Get("LOADING_TEXT_18"),
            Localization.Get("LOADING_TEXT_19"),
            Localization.Get("LOADING_TEXT_20"),
            Localization.Get("LOADING_TEXT_21"),
            Localization.Get("LOADING_TEXT_22"),
            Localization.Get("LOADING_TEXT_23"),
            Localization.Get("LOADING_TEXT_24"),
            Localization.Get("LOADING_TEXT_25"),
            Localization.Get("LOADING_TEXT_26"),
            Localization.Get("LOADING_TEXT_27"),
            Localization.Get("LOADING_TEXT_28"),
            Localization.Get("LOADING_TEXT_29")
        };
        
        // The parameterless ToLower uses the current culture's casing rules, so the result can
        // differ between device cultures, as with the Turkish dotted and dotless I. Like every
        // value in setup, it is fixed when setup runs.
        DISPLAY_NAME_TOURNAMENT_LOWER = Localization.Get("LABEL_TOURNAMENT").ToLower();

        // The three lower-case maps are made only after their source maps are complete. Moving
        // these lines above the blocks that assign DISPLAY_NAMES_ANIMAL_CATEGORY,
        // DISPLAY_NAMES_ANIMAL_TYPE or DISPLAY_NAMES_FESTIVAL_TYPE would pass null on a first run,
        // or the previous run's map on a later one.
        DISPLAY_NAMES_ANIMAL_CATEGORY_LOWER = EnumHelper.to_lower(DISPLAY_NAMES_ANIMAL_CATEGORY);
        DISPLAY_NAMES_ANIMAL_TYPE_LOWER = EnumHelper.to_lower(DISPLAY_NAMES_ANIMAL_TYPE);
        DISPLAY_NAMES_FESTIVAL_TYPE_LOWER = EnumHelper.to_lower(DISPLAY_NAMES_FESTIVAL_TYPE);
        
        // From here to the end of setup, each table is handed to EnumHelper.pad_missing_enums with
        // ERROR_NULL, with the enum type given explicitly. These calls come after every map is
        // built, and the lower-case maps made above are passed in on their own lines as well.
        EnumHelper.pad_missing_enums<LineageType>(DESCRIPTIONS_ANIMAL_GACHA, ERROR_NULL);
        EnumHelper.pad_missing_enums<AnimalUnlockType>(DESCRIPTIONS_ANIMAL_UNLOCK_TYPE, ERROR_NULL);
        EnumHelper.pad_missing_enums<CurrencyType>(DESCRIPTIONS_CURRENCY, ERROR_NULL);

        EnumHelper.pad_missing_enums<AnimalCategory>(DISPLAY_NAMES_ANIMAL_CATEGORY, ERROR_NULL);
        // The lower-case category map gets its own call, separate from its source map.
        EnumHelper.pad_missing_enums<AnimalCategory>(DISPLAY_NAMES_ANIMAL_CATEGORY_LOWER, ERROR_NULL);
        EnumHelper.pad_missing_enums<AnimalSortType>(DISPLAY_NAMES_ANIMAL_SORT_TYPE, ERROR_NULL);

        EnumHelper.pad_missing_enums<AnimalType>(DISPLAY_NAMES_ANIMAL_TYPE, ERROR_NULL);
        // The lower-case animal type map is padded on its own, just as the category map is.
        EnumHelper.pad_missing_enums<AnimalType>(DISPLAY_NAMES_ANIMAL_TYPE_LOWER, ERROR_NULL);

        EnumHelper.pad_missing_enums<CurrencyType>(DISPLAY_NAMES_CURRENCY_TYPE, ERROR_NULL);            
        // The plural currency map is padded separately from the singular one, though both use
        // CurrencyType.
        EnumHelper.pad_missing_enums<CurrencyType>(DISPLAY_NAMES_CURRENCY_TYPE_PLURAL, ERROR_NULL);
      
        EnumHelper.pad_missing_enums<EggType>(DISPLAY_NAMES_EGG_TYPE, ERROR_NULL);
        
        EnumHelper.pad_missing_enums<FestivalType>(DISPLAY_NAMES_FESTIVAL_TYPE, ERROR_NULL);
        // The festival source map and its lower-case copy are both passed, one after the other.
        EnumHelper.pad_missing_enums<FestivalType>(DISPLAY_NAMES_FESTIVAL_TYPE_LOWER, ERROR_NULL);
        
        EnumHelper.pad_missing_enums<HabitatCategory>(DISPLAY_NAMES_HABITAT_CATEGORY, ERROR_NULL);
        EnumHelper.pad_missing_enums<HabitatType>(DISPLAY_NAMES_HABITAT_TYPE, ERROR_NULL);

        EnumHelper.pad_missing_enums<LineageType>(DISPLAY_NAMES_LINEAGE_TYPE, ERROR_NULL);
        
        // The profit boost names, which have no Global entry, go through the same TierType padding
        // as the other tier maps.
        EnumHelper.pad_missing_enums<TierType>(DISPLAY_NAMES_PROFIT_BOOST_BONUS, ERROR_NULL);
        
        EnumHelper.pad_missing_enums<QuestCategory>(DISPLAY_NAMES_QUEST_CATEGORY, ERROR_NULL);
        
        EnumHelper.pad_missing_enums<Rarity>(DISPLAY_NAMES_RARITY, ERROR_NULL);
        EnumHelper.pad_missing_enums<Rarity>(DISPLAY_NAMES_RARITY_FLAVOR, ERROR_NULL);
        
        // The tier label map already lists Global and None explicitly.
        EnumHelper.pad_missing_enums<TierType>(DISPLAY_NAMES_TIER_TYPE, ERROR_NULL);

        EnumHelper.pad_missing_enums<VideoEventType>(DISPLAY_NAMES_VIDEO_EVENT, ERROR_NULL);

        // The readonly KEYS_ maps are padded as well. readonly stops the fields from being
        // reassigned but not their contents from changing, so whatever pad_missing_enums does to
        // these maps is what later readers see. A second setup call passes these same map objects
        // again rather than fresh ones.
        EnumHelper.pad_missing_enums<CurrencyType>(KEYS_AGREEMENT_CURRENCY, ERROR_NULL);
        EnumHelper.pad_missing_enums<Percentile>(KEYS_DISPLAY_NAME_PERCENTILE, ERROR_NULL);
        EnumHelper.pad_missing_enums<ProductTypeIAP>(KEYS_DISPLAY_NAME_PRODUCT_CURRENCY_PREMIUM, ERROR_NULL);
        EnumHelper.pad_missing_enums<Rarity>(KEYS_DISPLAY_NAME_RARITY, ERROR_NULL);
        EnumHelper.pad_missing_enums<LineageType>(KEYS_DESCRIPTION_LOCKED_ANIMAL, ERROR_NULL);
        // CrateKey is the only currency with an entry before padding, in both the request and
        // agreement key maps.
        EnumHelper.pad_missing_enums<CurrencyType>(KEYS_REQUEST_CURRENCY, ERROR_NULL);

        // This call is the only code in setup that puts anything into LABEL_LINEAGE_AVAILABLE.
        EnumHelper.pad_missing_enums<LineageType>(LABEL_LINEAGE_AVAILABLE, ERROR_NULL);
        EnumHelper.pad_missing_enums<LineageType>(LABEL_VIEW_ANIMALS, ERROR_NULL);
        
        // The three phrase maps hold only Earth before this step.
        EnumHelper.pad_missing_enums<LineageType>(PHRASE_ACTIVE_LINEAGE, ERROR_NULL);
        EnumHelper.pad_missing_enums<LineageType>(PHRASE_ANIMALS_TYPE, ERROR_NULL);
        EnumHelper.pad_missing_enums<LineageType>(PHRASE_PROFIT_MULTIPLIER, ERROR_NULL);

        EnumHelper.pad_missing_enums<LineageType>(TITLE_ANIMAL_GACHA, ERROR_NULL);
        EnumHelper.pad_missing_enums<LineageType>(TITLE_EQUIPPED_ON_LINEAGE, ERROR_NULL);
        // DISPLAY_NAMES_SUB_TIER is the only enum-keyed map in this class that setup does not pass
        // to pad_missing_enums.
        EnumHelper.pad_missing_enums<TierType>(TITLE_PROFIT_BOOST_BONUS, ERROR_NULL);
    }
    
    /// <summary>
    /// Returns one loading-screen line chosen at random and does not repeat the previous index
    /// while more than one line exists. Before setup it draws from the one-element placeholder and
    /// returns string.Empty.
    /// </summary>
    public static string get_loading_screen_string()
    {
        // Guards against a null array. Nothing in this class sets s_loading_text to null, so in
        // practice either the placeholder or the thirty lines from setup are used.
        if (s_loading_text == null)
            return string.Empty;

        int i;
        
        // Rerolls while the draw equals the last index returned. With thirty lines, a repeat comes
        // up once in thirty draws, so the loop almost always ends on the first or second pass. The
        // Length > 1 test stops it spinning forever on the one-element placeholder, where 0 is the
        // only possible draw.
        do
        {
            // The int overload of UnityEngine.Random.Range excludes its upper bound, so i runs
            // from 0 to Length - 1, which is 0 to 29 after setup. For example, if the last index
            // was 7, a draw of 7 is rejected, then a draw of 12 is accepted and stored.
            i = UnityEngine.Random.Range(0, s_loading_text.Length);
            
        } while (i == s_loading_string_index && s_loading_text.Length > 1);
        
        // The stored index is what the next call compares against. It starts at -1, so the first
        // call accepts any draw. setup does not reset it, so the first line after a second setup
        // differs only from the old position.
        s_loading_string_index = i;
        
        // Returns the stored string from the array. Before setup this is the placeholder's
        // string.Empty.
        return s_loading_text[i];
    }

    /// <summary>
    /// Generic shortcut that looks up typeof(T) in the same cache as get_string(Type), so
    /// get_string&lt;int&gt;() and get_string(typeof(int)) return the same stored string.
    /// </summary>
    public static string get_string<T>()
    {
        var type = typeof(T);
        var result = get_string(type);
        
        return result;
    }

    /// <summary>
    /// Returns type.ToString(), computing it only on the first request for each Type and reusing
    /// the stored string afterwards. Entries are never removed, so the cache grows by one per
    /// distinct type requested. Passing a null type makes TryGetValue throw ArgumentNullException.
    /// </summary>
    public static string get_string(Type type)
    {
        string result;

        // On a miss, the name is computed and stored with the indexer, which adds or overwrites.
        // Unlike Add, the indexer does not throw if the same type was stored between the lookup
        // and the write.
        if (!s_type_cache.TryGetValue(type, out result))
        {
            // Type.ToString gives the namespace-qualified name, e.g. "System.Int32" for int. For a
            // generic type it gives the backtick form, e.g.
            // "System.Collections.Generic.List`1[System.Int32]" for List<int>.
            result = type.ToString();
            s_type_cache[type] = result;
        }
        
        return result;
    }
    
    /// <summary>
    /// ERROR_NULL is the value setup passes to every pad_missing_enums call.
    /// </summary>
    public const string ERROR_NULL        = "NULL";
    public const string ERROR_TODO        = "TODO";
    public const string ERROR_TODO_FORMAT = "TODO: {0}";
    public const string ERROR_TODO_PREFIX = "TODO: ";
    
    // DEBUG
    public const string DEBUG_TITLE_TAPJOY_OFFER_WALL  = "Currency Premium Offer Wall";
    /// <summary>
    /// The DEBUG_ strings are plain literals, not localization keys, so they stay in English
    /// whatever language setup loaded.
    /// </summary>
    public const string DEBUG_TITLE_IRON_SOURCE_OFFER_WALL = "Crate Key Offer Wall";
    public const string DEBUG_TITLE_VIDEO_AD  = "Video Ad";
    public const string DEBUG_TITLE_OFFER_LOOP_SUPPRESSED = "Offer Loop Suppressed";
    public const string DEBUG_DESCRIPTION_NETWORK_CONNECTED = "Connected to Internet";
    public const string DEBUG_DESCRIPTION_NETWORK_LOST = "Lost Internet Connection";
    /// <summary>
    /// The \n in this text and in the video ad text below splits each question over two lines
    /// wherever the string is displayed.
    /// </summary>
    public const string DEBUG_DESCRIPTION_OFFER_WALL  = "Did you complete\nan offer?";
    public const string DEBUG_DESCRIPTION_VIDEO_AD  = "Did you watch\nthe video ad?";

    // DESCRIPTIONS
    public static Dictionary<LineageType, string> DESCRIPTIONS_ANIMAL_GACHA                = null;
    /// <summary>
    /// This field and every other field initialized to null in this class stays null until setup
    /// assigns it, so reading an entry before setup throws NullReferenceException.
    /// </summary>
    public static Dictionary<AnimalUnlockType, string> DESCRIPTIONS_ANIMAL_UNLOCK_TYPE     = null;
    /// <summary>
    /// Fixed one-based labels for SubTier: _00 maps to "1" and _09 to "10", each the member number
    /// plus one. Built at type initialization, it is not localized and is not padded by setup, so
    /// it can be read before setup but has entries only for these ten members.
    /// </summary>
    public static readonly Dictionary<SubTier, string> DISPLAY_NAMES_SUB_TIER              = new Dictionary<SubTier, string>(new EnumEqualityComparer<SubTier>()) {{SubTier._00, "1"}, {SubTier._01, "2"}, {SubTier._02, "3"}, {SubTier._03, "4"}, {SubTier._04, "5"}, {SubTier._05, "6"}, {SubTier._06, "7"}, {SubTier._07, "8"}, {SubTier._08, "9"}, {SubTier._09, "10"}};
    /// <summary>
    /// Filled by setup with one description per listed currency, four of them sharing the Premium
    /// text.
    /// </summary>
    public static Dictionary<CurrencyType, string> DESCRIPTIONS_CURRENCY                   = null;

    // DISPLAY NAMES
    public static string DISPLAY_NAME_TOURNAMENT_LOWER                                     = null;
    /// <summary>
    /// Paired with the _LOWER field on the next line, which setup fills by passing this map to
    /// EnumHelper.to_lower after filling it.
    /// </summary>
    public static Dictionary<AnimalCategory, string> DISPLAY_NAMES_ANIMAL_CATEGORY         = null;
    public static Dictionary<AnimalCategory, string> DISPLAY_NAMES_ANIMAL_CATEGORY_LOWER   = null;
    public static Dictionary<AnimalSortType, string> DISPLAY_NAMES_ANIMAL_SORT_TYPE        = null;
    /// <summary>
    /// Holds every animal plus the underscore-wrapped group members, which map to string.Empty.
    /// </summary>
    public static Dictionary<AnimalType, string> DISPLAY_NAMES_ANIMAL_TYPE                 = null;
    public static Dictionary<AnimalType, string> DISPLAY_NAMES_ANIMAL_TYPE_LOWER           = null;
    /// <summary>
    /// The singular and plural currency maps have the same keys but hold different texts.
    /// </summary>
    public static Dictionary<CurrencyType, string> DISPLAY_NAMES_CURRENCY_TYPE             = null;
    public static Dictionary<CurrencyType, string> DISPLAY_NAMES_CURRENCY_TYPE_PLURAL      = null;
    public static Dictionary<EggType, string> DISPLAY_NAMES_EGG_TYPE                       = null;
    public static Dictionary<FestivalType, string> DISPLAY_NAMES_FESTIVAL_TYPE             = null;
    public static Dictionary<FestivalType, string> DISPLAY_NAMES_FESTIVAL_TYPE_LOWER       = null;
    public static Dictionary<HabitatCategory, string> DISPLAY_NAMES_HABITAT_CATEGORY       = null;
    public static Dictionary<HabitatType, string> DISPLAY_NAMES_HABITAT_TYPE               = null;
    public static Dictionary<LineageType, string> DISPLAY_NAMES_LINEAGE_TYPE               = null;
    /// <summary>
    /// Keyed by TierType, like DISPLAY_NAMES_TIER_TYPE and TITLE_PROFIT_BOOST_BONUS, but holds
    /// profit boost names rather than tier labels.
    /// </summary>
    public static Dictionary<TierType, string> DISPLAY_NAMES_PROFIT_BOOST_BONUS            = null;
    public static Dictionary<QuestCategory, string> DISPLAY_NAMES_QUEST_CATEGORY           = null;
    public static Dictionary<Rarity, string> DISPLAY_NAMES_RARITY                          = null;
    public static Dictionary<Rarity, string> DISPLAY_NAMES_RARITY_FLAVOR                   = null;
    /// <summary>
    /// Holds all six listed tiers, including Global, which the two profit boost maps leave out.
    /// </summary>
    public static Dictionary<TierType, string> DISPLAY_NAMES_TIER_TYPE                     = null;
    public static Dictionary<VideoEventType, string> DISPLAY_NAMES_VIDEO_EVENT             = null;

    /// <summary>
    /// Unlike the DISPLAY_NAMES_ maps, the KEYS_ maps store key strings of the kind setup passes to
    /// Localization.Get, not localized text. They exist from type initialization, so they can be
    /// read before setup.
    /// </summary>
    public static readonly Dictionary<CurrencyType, string> KEYS_AGREEMENT_CURRENCY             = new Dictionary<CurrencyType, string>(new EnumEqualityComparer<CurrencyType>()) {{CurrencyType.CrateKey                 , "SOCIAL_AGREEMENT_CRATE_KEY"                }};
    public static readonly Dictionary<CurrencyType, string> KEYS_REQUEST_CURRENCY             = new Dictionary<CurrencyType, string>(new EnumEqualityComparer<CurrencyType>()) {{CurrencyType.CrateKey                 , "SOCIAL_REQUEST_CRATE_KEY"                  }};
    public static readonly Dictionary<LineageType, string> KEYS_DESCRIPTION_LOCKED_ANIMAL     = new Dictionary<LineageType, string>(new EnumEqualityComparer<LineageType>()) {{LineageType.Earth                         , "DESCRIPTION_LOCKED_ANIMAL_EARTH"           }};
    /// <summary>
    /// Holds the same five key strings that setup passes to Localization.Get for
    /// DISPLAY_NAMES_RARITY. A key renamed in one place has to be renamed in the other for the two
    /// maps to stay matched.
    /// </summary>
    public static readonly Dictionary<Rarity, string> KEYS_DISPLAY_NAME_RARITY              = new Dictionary<Rarity, string>(new EnumEqualityComparer<Rarity>()) {{Rarity._01                                , "DISPLAY_NAME_RARITY_01"                    }, {Rarity._02, "DISPLAY_NAME_RARITY_02"}, {Rarity._03, "DISPLAY_NAME_RARITY_03"}, {Rarity._04, "DISPLAY_NAME_RARITY_04"}, {Rarity._05, "DISPLAY_NAME_RARITY_05"}};
    /// <summary>
    /// Nine Percentile members, from TopOne to TopHundred, each with its own key.
    /// </summary>
    public static readonly Dictionary<Percentile, string> KEYS_DISPLAY_NAME_PERCENTILE       = new Dictionary<Percentile, string>(new EnumEqualityComparer<Percentile>()) {{Percentile.TopOne                        , "DISPLAY_NAME_PERCENTILE_TOP_ONE"           }, {Percentile.TopTwo, "DISPLAY_NAME_PERCENTILE_TOP_TWO"}, {Percentile.TopThree, "DISPLAY_NAME_PERCENTILE_TOP_THREE"}, {Percentile.TopTen, "DISPLAY_NAME_PERCENTILE_TOP_TEN"}, {Percentile.TopTwentyFive, "DISPLAY_NAME_PERCENTILE_TOP_TWENTY_FIVE"}, {Percentile.TopFifty, "DISPLAY_NAME_PERCENTILE_TOP_FIFTY"}, {Percentile.TopEighty, "DISPLAY_NAME_PERCENTILE_TOP_EIGHTY"}, {Percentile.TopNinety, "DISPLAY_NAME_PERCENTILE_TOP_NINETY"}, {Percentile.TopHundred, "DISPLAY_NAME_PERCENTILE_TOP_HUNDRED"}};
    /// <summary>
    /// All eight StarterPack members, _00 and _01 each with Price_00 to Price_03, share the
    /// TITLE_STARTER_PACK key, so every one of them maps to the same title.
    /// </summary>
    public static readonly Dictionary<ProductTypeIAP, string> KEYS_DISPLAY_NAME_PRODUCT_CURRENCY_PREMIUM = new Dictionary<ProductTypeIAP, string>(new EnumEqualityComparer<ProductTypeIAP>()) {{ProductTypeIAP.StarterPack_00_Price_00 , "TITLE_STARTER_PACK"                         }, {ProductTypeIAP.StarterPack_00_Price_01, "TITLE_STARTER_PACK"}, {ProductTypeIAP.StarterPack_00_Price_02, "TITLE_STARTER_PACK"}, {ProductTypeIAP.StarterPack_00_Price_03, "TITLE_STARTER_PACK"}, {ProductTypeIAP.StarterPack_01_Price_00, "TITLE_STARTER_PACK"}, {ProductTypeIAP.StarterPack_01_Price_01, "TITLE_STARTER_PACK"}, {ProductTypeIAP.StarterPack_01_Price_02, "TITLE_STARTER_PACK"}, {ProductTypeIAP.StarterPack_01_Price_03, "TITLE_STARTER_PACK"}};
    
    // LABELS
    public static Dictionary<LineageType, string> LABEL_LINEAGE_AVAILABLE   = null;
    /// <summary>
    /// Filled with Earth by setup. LABEL_LINEAGE_AVAILABLE on the previous line, by contrast, gets
    /// no Add calls and receives entries only through padding.
    /// </summary>
    public static Dictionary<LineageType, string> LABEL_VIEW_ANIMALS        = null;
    
    // PHRASES
    public static Dictionary<LineageType, string> PHRASE_ACTIVE_LINEAGE     = null;
    /// <summary>
    /// Like the other phrase and title maps keyed by LineageType, it holds only Earth before
    /// padding.
    /// </summary>
    public static Dictionary<LineageType, string> PHRASE_ANIMALS_TYPE       = null;
    public static Dictionary<LineageType, string> PHRASE_PROFIT_MULTIPLIER  = null;

    // TITLES
    public static Dictionary<LineageType, string> TITLE_ANIMAL_GACHA        = null;
    public static Dictionary<LineageType, string> TITLE_EQUIPPED_ON_LINEAGE = null;
    /// <summary>
    /// Keyed by TierType with None through Platinum, the same set as
    /// DISPLAY_NAMES_PROFIT_BOOST_BONUS.
    /// </summary>
    public static Dictionary<TierType, string> TITLE_PROFIT_BOOST_BONUS     = null;
    
    /// <summary>
    /// Starts as a one-element array holding string.Empty, so get_loading_screen_string returns an
    /// empty line if it is called before setup. setup replaces it with the thirty localized lines.
    /// </summary>
    private static string[] s_loading_text         = new string[] {string.Empty};
    /// <summary>
    /// -1 matches no array index, so the first draw is never rejected as a repeat.
    /// </summary>
    private static int s_loading_string_index      = -1;
    /// <summary>
    /// The initial capacity of 100 only presizes the map, which grows past that as needed. It is
    /// shared by both get_string overloads and is not touched by setup, so type names can be cached
    /// before or after setup runs.
    /// </summary>
    private static Dictionary<Type, string> s_type_cache = new Dictionary<Type, string>(100);
}
