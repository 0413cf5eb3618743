/*
 * Keeps the game's catalogue of purchasable products, grouped by product class, and runs the
 * pricing and availability rules for premium-currency offers priced in USD tiers. setup() copies
 * the serialized per-class arrays from the singleton's Data instance into a type-keyed dictionary,
 * subscribes to each product class's purchase event, and loads a capped purchase history. Nearly
 * every other static member reads that dictionary or the same arrays, so setup() must run first.
 * Purchase events feed update_purchase_history, and premium-currency purchases also move a saved
 * price tier that set_product_as_available uses to pick which extra pack to offer. Flags, spend
 * totals, timers, tiers and history are kept in SaveSystem under the ProductManager:: keys rather
 * than in fields.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class ProductManager :
    ManagerSingleton<ProductManager>
{
    public const double CONFIRM_THRESHOLD = 30d;

    /// <summary>
    /// USD price for each PriceTier, filled once by the static constructor. get_price_tier(float)
    /// and calculate_price_per_product_iap read it with the indexer, which throws for a tier that
    /// has no entry here, while get_price_tier_usd uses TryGetValue and falls back to 0.
    /// </summary>
    public static readonly Dictionary<PriceTier, float> USD_PRICE;

    /// <summary>
    /// Runs once before the first use of the class. It only builds the price table and sets the
    /// static caches to their empty state; products are not touched until setup().
    /// </summary>
    static ProductManager()
    {
        Dictionary<PriceTier, float> price_tiers = new Dictionary<PriceTier, float>(default(EnumEqualityComparer<PriceTier>));
        price_tiers.Add(PriceTier.One, 0.99f);
        price_tiers.Add(PriceTier.Two, 1.99f);
        price_tiers.Add(PriceTier.Three, 2.99f);
        price_tiers.Add(PriceTier.Five, 4.99f);
        price_tiers.Add(PriceTier.Ten, 9.99f);
        price_tiers.Add(PriceTier.Fifteen, 14.99f);
        price_tiers.Add(PriceTier.Twenty, 19.99f);
        price_tiers.Add(PriceTier.TwentyFive, 24.99f);
        price_tiers.Add(PriceTier.Fifty, 49.99f);
        price_tiers.Add(PriceTier.Hundred, 99.99f);
        // The dictionary is published only after every tier is added, so readers never see a
        // partly filled table.
        USD_PRICE = price_tiers;

        // The caches start null on purpose: get_products_iap_vanilla treats a null or empty cache
        // as "not built yet" and builds it on demand, and the history arrays are allocated by
        // load_purchase_history.
        s_products = null;
        s_products_iap_vanilla = null;
        s_products_iap_vanilla_discount = null;
        s_purchase_history = null;
        s_purchase_history_receipts = null;
        s_purchase_history_index = 0;
        s_purchase_history_receipts_index = 0;
    }

    /// <summary>
    /// Both cooldowns are compared against differences of Main.CurrentTime, so they share its
    /// units. The disable cooldown is six times the cycle cooldown.
    /// </summary>
    private const double IAP_PACK_CYCLE_COOLDOWN = 14400.0;
    private const double IAP_PACK_DISABLE_COOLDOWN = 86400.0;
    /// <summary>
    /// Minimum PlayerManager.Level before the extra premium pack is offered at all.
    /// </summary>
    private const int IAP_PACK_LEVEL_REQUIREMENT = 5;
    /// <summary>
    /// How many tiers below the highest tier ever reached the stored tier may fall; set_price_tier
    /// enforces it.
    /// </summary>
    private const int IAP_PACK_TIER_FALLBACK_LIMIT = 2;
    /// <summary>
    /// Capacity of both history arrays; update_purchase_history drops the oldest entry once the
    /// last slot is reached.
    /// </summary>
    private const int NUM_PURCHASE_HISTORY = 100;
    /// <summary>
    /// Tier used for new saves, as the lower bound when clamping, and as the fallback price in the
    /// editor.
    /// </summary>
    private const PriceTier PRICE_TIER_START = PriceTier.One;
    private const string RECEIPT_TYPE_GACHA = "Gacha";
    private const string RECEIPT_TYPE_FESTIVAL = "Festival";
    private const string RECEIPT_TYPE_CURRENCY = "Currency";
    private const string RECEIPT_TYPE_REWARD_CRATE = "Crate";
    private const string RECEIPT_TYPE_STANDARD = "Standard";
    /// <summary>
    /// SaveSystem keys for the persistent state; all share the ProductManager:: prefix.
    /// </summary>
    private const string SAVE_KEY_HAS_PURCHASED_IAP = "ProductManager::HasPurchasedIAP";
    private const string SAVE_KEY_HIGHEST_IAP_USD = "ProductManager::HighestIAPUSD";
    private const string SAVE_KEY_NUM_SALES_IGNORED = "ProductManager::NumSalesIgnored";
    private const string SAVE_KEY_IAP_LAST_PURCHASE_SESSION = "ProductManager::IAPLastPurchaseSession";
    private const string SAVE_KEY_IAP_LAST_PURCHASE_TIME = "ProductManager::IAPLastPurchaseTime";
    private const string SAVE_KEY_IAP_TIMER = "ProductManager::IAPTimer";
    private const string SAVE_KEY_IAP_PRICE_TIER = "ProductManager::IAPPriceTier";
    private const string SAVE_KEY_IAP_PRICE_TIER_MAX = "ProductManager::IAPPriceTierMax";
    private const string SAVE_KEY_IS_SHOP_UNLOCKED = "ProductManager::IsShopUnlocked";
    private const string SAVE_KEY_PURCHASE_HISTORY = "ProductManager::PurchaseHistory";
    private const string SAVE_KEY_PURCHASE_HISTORY_RECEIPTS = "ProductManager::PurchaseHistoryReceipts";
    private const string SAVE_KEY_TOTAL_IAP_USD = "ProductManager::TotalIAPUSD";
    private const string SAVE_KEY_UTILIZED_LAST_SALE = "ProductManager::UtilizedLastSale";
    private const double SPENDING_THRESHOLD = 0.60;

    /// <summary>
    /// Assigned in setup() by searching m_products_currency_perk for the matching ProductType;
    /// remains whatever the search returns if no product matches.
    /// </summary>
    public static ProductCurrencyPerk ProductCurrencyPerkPremium
    {
        get;
        private set;
    }

    public static ProductCurrencyPerk ProductCurrencyPerkSoft
    {
        get;
        private set;
    }

    /// <summary>
    /// Assigned lazily by refresh_product_fortune_wheel. Once non-null it is never looked up again.
    /// </summary>
    public static ProductCurrencyPremium ProductFortuneWheel
    {
        get;
        private set;
    }

    /// <summary>
    /// The three gacha products are picked in setup() by TierType from m_products_gacha.
    /// </summary>
    public static ProductGacha ProductGachaBronze
    {
        get;
        private set;
    }

    public static ProductGacha ProductGachaSilver
    {
        get;
        private set;
    }

    public static ProductGacha ProductGachaGold
    {
        get;
        private set;
    }

    /// <summary>
    /// When true, refresh_products_iap makes every non-starter-pack offer available (packs only if
    /// they have two gifts) and skips the normal vanilla and price-tier selection.
    /// </summary>
    public static bool IsDebugEnableAll
    {
        get;
        private set;
    }

    /// <summary>
    /// Saved flag. It is set by setup() when any premium-currency or subscription purchase is
    /// counted, and by each premium-currency purchase. Nothing shown clears it.
    /// </summary>
    public static bool HasPurchasedProductIAP
    {
        get
        {
            return SaveSystem.get_bool(SAVE_KEY_HAS_PURCHASED_IAP, false);
        }
        private set
        {
            SaveSystem.set_bool(SAVE_KEY_HAS_PURCHASED_IAP, value);
        }
    }

    /// <summary>
    /// Largest single USD price parsed from a premium purchase's offer, or 0 before any. The price
    /// tier is rebuilt from it after each purchase and when validating saved tiers.
    /// </summary>
    public static float HighestIAPUSD
    {
        get
        {
            return SaveSystem.get_float(SAVE_KEY_HIGHEST_IAP_USD, 0f);
        }
        private set
        {
            SaveSystem.set_float(SAVE_KEY_HIGHEST_IAP_USD, value);
        }
    }

    /// <summary>
    /// True only when the player meets the level requirement and more than
    /// IAP_PACK_DISABLE_COOLDOWN has passed since the last premium purchase. On a save with no
    /// purchase, LastPurchaseTime is 0, so the time test reduces to Main.CurrentTime exceeding the
    /// cooldown.
    /// </summary>
    public static bool IsPremiumPackAvailable
    {
        get
        {
            return
                (PlayerManager.Level >= IAP_PACK_LEVEL_REQUIREMENT) &&
                ((Main.CurrentTime - LastPurchaseTime) > IAP_PACK_DISABLE_COOLDOWN);
        }
    }

    /// <summary>
    /// Public setter; on_player_level_changed_listener also sets it once the level reaches
    /// PlayerLevelRequirementShop, and never clears it.
    /// </summary>
    public static bool IsShopUnlocked
    {
        get
        {
            return SaveSystem.get_bool(SAVE_KEY_IS_SHOP_UNLOCKED, false);
        }
        set
        {
            SaveSystem.set_bool(SAVE_KEY_IS_SHOP_UNLOCKED, value);
        }
    }

    /// <summary>
    /// Written only by the premium-currency purchase listener, together with LastPurchaseTime.
    /// </summary>
    public static int LastPurchaseSession
    {
        get
        {
            return SaveSystem.get_int(SAVE_KEY_IAP_LAST_PURCHASE_SESSION, 0);
        }
        private set
        {
            SaveSystem.set_int(SAVE_KEY_IAP_LAST_PURCHASE_SESSION, value);
        }
    }

    public static double LastPurchaseTime
    {
        get
        {
            return SaveSystem.get_double(SAVE_KEY_IAP_LAST_PURCHASE_TIME, 0.0);
        }
        private set
        {
            SaveSystem.set_double(SAVE_KEY_IAP_LAST_PURCHASE_TIME, value);
        }
    }

    /// <summary>
    /// Read live from the AB variable on each access, so a changed value takes effect on the next
    /// level change.
    /// </summary>
    public static int PlayerLevelRequirementShop
    {
        get
        {
            return ABVariables.SHOP_PLAYER_LEVEL_REQUIREMENT.Value;
        }
    }

    /// <summary>
    /// The single-product accessors return the first element of the serialized array. first() is an
    /// extension not shown here, so its result on an empty array depends on it.
    /// </summary>
    public static ProductCandy ProductCandy
    {
        get
        {
            return ManagerSingleton<ProductManager>.Data.m_products_candy.first();
        }
    }

    public static ProductCandyQuickBuy ProductCandyQuickBuy
    {
        get
        {
            return ManagerSingleton<ProductManager>.Data.m_products_candy_quick_buy.first();
        }
    }

    public static ProductCandyUpgrade ProductCandyUpgrade
    {
        get
        {
            return ManagerSingleton<ProductManager>.Data.m_products_candy_upgrade.first();
        }
    }

    public static ProductCurrencyPerkExchange ProductCurrencyPerkExchange
    {
        get
        {
            return ManagerSingleton<ProductManager>.Data.m_products_currency_perk_exchange.first();
        }
    }

    public static ProductCurrencySoftExchange ProductCurrencySoftExchange
    {
        get
        {
            return ManagerSingleton<ProductManager>.Data.m_products_currency_soft_exchange.first();
        }
    }

    public static ProductEggAccelerate ProductEggAccelerate
    {
        get
        {
            return ManagerSingleton<ProductManager>.Data.m_products_egg_accelerate.first();
        }
    }

    public static ProductPerk ProductPerk
    {
        get
        {
            return ManagerSingleton<ProductManager>.Data.m_products_perk.first();
        }
    }

    /// <summary>
    /// Returns the live history array, not a copy. It is null before setup(), and its slots can be
    /// null where no receipt was stored.
    /// </summary>
    public static string[] PurchaseHistoryReceipts
    {
        get
        {
            return s_purchase_history_receipts;
        }
    }

    /// <summary>
    /// Time until the extra pack rotates. When packs are unavailable it returns a fixed seven times
    /// IAP_PACK_DISABLE_COOLDOWN instead of a real countdown.
    /// </summary>
    public static double SecondsRemainingPacks
    {
        get
        {
            if (!IsPremiumPackAvailable)
            {
                return IAP_PACK_DISABLE_COOLDOWN * 7;
            }

            // An expired timer is renewed through refresh_products_iap, which also picks a new
            // pack. Reading this property therefore changes product availability.
            if ((SaveSystem.get_double(SAVE_KEY_IAP_TIMER, 0.0) - Main.CurrentTime) < 0.0)
            {
                refresh_products_iap();
            }

            // Read again after the possible refresh, so the caller sees the renewed timer rather
            // than a negative value.
            return SaveSystem.get_double(SAVE_KEY_IAP_TIMER, 0.0) - Main.CurrentTime;
        }
    }

    /// <summary>
    /// Running sum of every parsed USD offer price from premium purchases.
    /// </summary>
    public static float TotalIAPUSD
    {
        get
        {
            return SaveSystem.get_float(SAVE_KEY_TOTAL_IAP_USD, 0f);
        }
        private set
        {
            SaveSystem.set_float(SAVE_KEY_TOTAL_IAP_USD, value);
        }
    }

    /// <summary>
    /// Must run before the other static members, since they read s_products or the serialized
    /// arrays. The order of the steps below matters: listeners and saved price tiers are handled
    /// first, then each product's own setup, then the purchase counts and history that depend on
    /// it, then sorting.
    /// </summary>
    public static void setup()
    {
        // Maps each product class to its serialized array. get<T>, num_purchases<T> and
        // get_last_product_purchased<T> only work for the classes registered here; a class that
        // only has a listener below, such as ProductAnimal, has no key.
        Dictionary<System.Type, ProductBase[]> products = new Dictionary<System.Type, ProductBase[]>();
        products.Add(typeof(ProductAnimalCollection), ManagerSingleton<ProductManager>.Data.m_products_animal_collection);
        products.Add(typeof(ProductCandy), ManagerSingleton<ProductManager>.Data.m_products_candy);
        products.Add(typeof(ProductCandyQuickBuy), ManagerSingleton<ProductManager>.Data.m_products_candy_quick_buy);
        products.Add(typeof(ProductCandyUpgrade), ManagerSingleton<ProductManager>.Data.m_products_candy_upgrade);
        products.Add(typeof(ProductCurrencyPerk), ManagerSingleton<ProductManager>.Data.m_products_currency_perk);
        products.Add(typeof(ProductCurrencyPerkExchange), ManagerSingleton<ProductManager>.Data.m_products_currency_perk_exchange);
        products.Add(typeof(ProductCurrencyPremium), ManagerSingleton<ProductManager>.Data.m_products_currency_premium);
        products.Add(typeof(ProductCurrencySoftExchange), ManagerSingleton<ProductManager>.Data.m_products_currency_soft_exchange);
        products.Add(typeof(ProductEggAccelerate), ManagerSingleton<ProductManager>.Data.m_products_egg_accelerate);
        products.Add(typeof(ProductFestivalCrate), ManagerSingleton<ProductManager>.Data.m_products_festival_crate);
        products.Add(typeof(ProductFestivalVideo), ManagerSingleton<ProductManager>.Data.m_products_festival_video);
        products.Add(typeof(ProductGacha), ManagerSingleton<ProductManager>.Data.m_products_gacha);
        products.Add(typeof(ProductHabitat), ManagerSingleton<ProductManager>.Data.m_products_habitat);
        products.Add(typeof(ProductHabitatSocket), ManagerSingleton<ProductManager>.Data.m_products_habitat_socket);
        products.Add(typeof(ProductPerk), ManagerSingleton<ProductManager>.Data.m_products_perk);
        products.Add(typeof(ProductRewardCrate), ManagerSingleton<ProductManager>.Data.m_products_reward_crate);
        products.Add(typeof(ProductStandard), ManagerSingleton<ProductManager>.Data.m_products_standard);
        products.Add(typeof(ProductStandardCurrency), ManagerSingleton<ProductManager>.Data.m_products_standard_currency);
        products.Add(typeof(ProductSubscription), ManagerSingleton<ProductManager>.Data.m_products_subscription);
        s_products = products;

        // These lookups cache particular products by type or tier so callers need not search the
        // arrays again.
        ProductCurrencyPerkPremium = CollectionHelper.find<ProductCurrencyPerk>(
            ManagerSingleton<ProductManager>.Data.m_products_currency_perk,
            (ProductCurrencyPerk x) =>
            {
                return (x.ProductType == ProductType.CurrencyPerkPremium);
            });

        ProductCurrencyPerkSoft = CollectionHelper.find<ProductCurrencyPerk>(
            ManagerSingleton<ProductManager>.Data.m_products_currency_perk,
            (ProductCurrencyPerk x) =>
            {
                return (x.ProductType == ProductType.CurrencyPerkSoft);
            });

        ProductGachaBronze = CollectionHelper.find<ProductGacha>(
            ManagerSingleton<ProductManager>.Data.m_products_gacha,
            (ProductGacha x) =>
            {
                return (x.TierType == TierType.Bronze);
            });

        ProductGachaSilver = CollectionHelper.find<ProductGacha>(
            ManagerSingleton<ProductManager>.Data.m_products_gacha,
            (ProductGacha x) =>
            {
                return (x.TierType == TierType.Silver);
            });

        ProductGachaGold = CollectionHelper.find<ProductGacha>(
            ManagerSingleton<ProductManager>.Data.m_products_gacha,
            (ProductGacha x) =>
            {
                return (x.TierType == TierType.Gold);
            });

        // add_listeners first removes any existing subscriptions, so calling setup() again does
        // not deliver each purchase twice.
        add_listeners();
        // This reads HasPurchasedProductIAP as saved. The recount from num_purchases a few steps
        // later does not affect this call.
        validate_price_tiers();
        AnimalGachaSale.setup();
        CurrencyPremiumSale.setup();
        setup_products_habitat();

        // Each product's own setup runs before purchase counts are read below.
        foreach (KeyValuePair<System.Type, ProductBase[]> pair in s_products)
        {
            ProductBase[] products_value = pair.Value;

            for (int i = 0; i < products_value.Length; ++i)
            {
                products_value[i].setup();
            }
        }

        // Recovers the purchase flag from per-product counts, for example a save that already
        // holds purchases but never stored the flag.
        if ((num_purchases<ProductCurrencyPremium>() > 0) ||
            (num_purchases<ProductSubscription>() > 0))
        {
            HasPurchasedProductIAP = true;
        }

        // Needs s_products filled, because saved history entries are resolved to products by
        // searching it with get_product(string).
        load_purchase_history();

        // Sorting by weight reorders the arrays in place. That changes which product first()
        // returns and which candidate set_product_as_available picks, since it takes the first
        // match in array order.
        foreach (KeyValuePair<System.Type, ProductBase[]> pair in s_products)
        {
            ProductBase[] products_value = pair.Value;

            SortingHelper.sort(products_value, SortType.Weight, true);
        }

        ProductCoupon.setup();
        StarterPack.setup();
    }

    /// <summary>
    /// Price per premium unit based on the one product type CurrencyPremium50_USD01; returns 0 when
    /// that product, its display price or its amount is missing.
    /// </summary>
    public static double calculate_price_per_currency_premium()
    {
        ProductCurrencyPremium product = get_product(ProductTypeIAP.CurrencyPremium50_USD01);
        return calculate_price_per_product_iap(product);
    }

    /// <summary>
    /// The stored array is the serialized array of exactly that class, so the as-cast to T[]
    /// succeeds for registered keys. For an unregistered class, a fresh empty array is returned
    /// instead of null.
    /// </summary>
    public static T[] get<T>() where T : ProductBase
    {
        Type type = typeof(T);

        if (s_products.ContainsKey(type))
        {
            return s_products[type] as T[];
        }

        return new T[0];
    }

    /// <summary>
    /// Returns null when the class has no products; otherwise returns whatever
    /// CollectionHelper.find gives for the predicate.
    /// </summary>
    public static T get<T>(Predicate<T> match) where T : ProductBase
    {
        T[] products = get<T>();

        if (products.is_null_or_empty())
        {
            return null;
        }

        return CollectionHelper.find(products, match);
    }

    /// <summary>
    /// Two passes. The first finds the premium amount of the product with the given IAP type. The
    /// second returns the first vanilla-discount product granting the same amount. If the type is
    /// not found, the amount stays 0.0 and only a discount product granting 0 could match.
    /// Otherwise the result is null.
    /// </summary>
    public static ProductCurrencyPremium get_discounted_product(ProductTypeIAP product_type)
    {
        ProductCurrencyPremium[] products_iap = ManagerSingleton<ProductManager>.Data.m_products_currency_premium;
        double amount_premium = 0.0;

        for (int j = 0; j < products_iap.Length; ++j)
        {
            ProductCurrencyPremium product = products_iap[j];

            if (product.ProductTypeIAP == product_type)
            {
                // The break keeps the first product of that type if several share it.
                amount_premium = product.get_amount(CurrencyType.Premium, true, true);
                break;
            }
        }

        for (int i = 0; i < products_iap.Length; ++i)
        {
            ProductCurrencyPremium product_festival_1 = products_iap[i];

            if (product_festival_1.IsVanillaDiscount &&
                (product_festival_1.get_amount(CurrencyType.Premium, true, true) == amount_premium))
            {
                return product_festival_1;
            }
        }

        return null;
    }

    /// <summary>
    /// refresh_products_iap runs first so that IsAvailable flags are current before each product
    /// refreshes and reports IsVisibleInShop. Festival products are always left out of this list.
    /// </summary>
    public static ProductCurrencyPremium[] get_shop_products_currency_premium()
    {
        ProductCurrencyPremium[] products = ManagerSingleton<ProductManager>.Data.m_products_currency_premium;
        List<ProductCurrencyPremium> results = new List<ProductCurrencyPremium>(products.Length);

        refresh_products_iap();

        for (int i = 0; i < products.Length; ++i)
        {
            ProductCurrencyPremium product = products[i];
            product.refresh();

            if (!product.IsVisibleInShop ||
                 product.IsFestival)
            {
                continue;
            }

            results.Add(product);
        }

        return results.ToArray();
    }

    /// <summary>
    /// Refreshes each standard product before reading IsVisibleInShop; the result keeps array
    /// order.
    /// </summary>
    public static ProductStandard[] get_shop_products_standard()
    {
        ProductStandard[] products = ManagerSingleton<ProductManager>.Data.m_products_standard;
        List<ProductStandard> results = new List<ProductStandard>(products.Length);

        for (int i = 0; i < products.Length; ++i)
        {
            ProductStandard product = products[i];
            product.refresh();

            if (!product.IsVisibleInShop)
            {
                continue;
            }

            results.Add(product);
        }

        return results.ToArray();
    }

    public static T get_first<T>() where T : ProductBase
    {
        T[] products = get<T>();

        return products.first();
    }

    /// <summary>
    /// T must be a class registered in setup(); the dictionary indexer throws for any other. It
    /// scans for the largest TimePurchased, and returns null if the array is empty or no product
    /// has a positive purchase time.
    /// </summary>
    public static T get_last_product_purchased<T>() where T : ProductBase
    {
        T[] products = s_products[typeof(T)] as T[];
        T most_recent_product = null;

        for (int i = 0; i < products.Length; ++i)
        {
            if ((most_recent_product == null) ||
                 (products[i].TimePurchased > most_recent_product.TimePurchased))
            {
                most_recent_product = products[i];
            }
        }

        // A best candidate with TimePurchased of 0 or less means nothing was ever bought.
        if ((most_recent_product == null) ||
            (most_recent_product.TimePurchased <= 0.0))
        {
            return null;
        }

        return most_recent_product;
    }

    /// <summary>
    /// Total premium currency bought: the subscription's collected amount plus, for each premium
    /// product, its purchase count times its current premium amount. A change to a product's amount
    /// therefore changes the historic total.
    /// </summary>
    public static double get_lifetime_currency_premium_purchased()
    {
        ProductCurrencyPremium[] currency_premium_products = ManagerSingleton<ProductManager>.Data.m_products_currency_premium;
        double count = CurrencyPremiumSubscription.AmountCollected;

        for (int i = 0; i < currency_premium_products.Length; ++i)
        {
            ProductCurrencyPremium currency_premium_product = currency_premium_products[i];
            count += currency_premium_product.NumPurchases * currency_premium_product.get_amount(CurrencyType.Premium, true, true);
        }

        return count;
    }

    /// <summary>
    /// Uses the first product of the class as representative; 0 (no requirement) when there is
    /// none.
    /// </summary>
    public static int get_player_level_requirement<T>() where T : ProductBase
    {
        T product = get_first<T>();

        if (product == null)
        {
            return 0;
        }

        return product.PlayerLevelRequirement;
    }

    /// <summary>
    /// Same as above but for the queue requirement of candy products. is_queueing_available
    /// compares the player level against it.
    /// </summary>
    public static int get_player_level_requirement_queue<T>() where T : ProductCandy
    {
        T product = get_first<T>();

        if (product == null)
        {
            return 0;
        }

        return product.PlayerLevelRequirementQueue;
    }

    /// <summary>
    /// Uses the first gacha product with the requested tier. Its price is recomputed for the
    /// purchase type, which updates that product's Price, before being returned.
    /// CurrencyDelta.INVALID means no product of that tier exists.
    /// </summary>
    public static CurrencyDelta get_price<T>(TierType tier_type, PurchaseType purchase_type) where T : ProductGacha
    {
        foreach (ProductGacha product in ManagerSingleton<ProductManager>.Data.m_products_gacha)
        {
            if (product.TierType != tier_type)
            {
                continue;
            }

            product.update_price(purchase_type);
            return product.Price;
        }

        return CurrencyDelta.INVALID;
    }

    /// <summary>
    /// The saved tier used for pack selection; PRICE_TIER_START when nothing is saved.
    /// </summary>
    public static PriceTier get_price_tier()
    {
        return SaveSystem.get_enum<PriceTier>(SAVE_KEY_IAP_PRICE_TIER, PRICE_TIER_START);
    }

    /// <summary>
    /// Maps a USD amount to the highest tier whose price does not exceed it. The early break
    /// assumes EnumList.PRICE_TIER lists tiers in rising price order. Example: 10.00 passes One
    /// through Ten (9.99) and stops at Fifteen (14.99), giving Ten. Anything below 0.99 gives One.
    /// </summary>
    public static PriceTier get_price_tier(float usd_price)
    {
        PriceTier price_tier = PRICE_TIER_START;

        for (int i = 0; i < EnumList.PRICE_TIER.Length; ++i)
        {
            PriceTier price_tier_i = EnumList.PRICE_TIER[i];

            if (USD_PRICE[price_tier_i] > usd_price)
            {
                break;
            }

            price_tier = price_tier_i;
        }

        return price_tier;
    }

    /// <summary>
    /// USD price of the saved tier, or 0 if the tier has no entry in USD_PRICE.
    /// </summary>
    public static float get_price_tier_usd()
    {
        float price_tier_usd = 0f;
        PriceTier price_tier = get_price_tier();
        USD_PRICE.TryGetValue(price_tier, out price_tier_usd);

        return price_tier_usd;
    }

    /// <summary>
    /// Both the currency of the product's delta and its ProductType must match.
    /// </summary>
    public static ProductStandardCurrency get_product(CurrencyType currency_type, ProductType product_type)
    {
        return CollectionHelper.find<ProductStandardCurrency>(
            ManagerSingleton<ProductManager>.Data.m_products_standard_currency,
            (ProductStandardCurrency x) =>
            {
                return (x.Delta.CurrencyType == currency_type) &&
                        (x.ProductType == product_type);
            });
    }

    /// <summary>
    /// Matches on OfferID. Products without an Offer are skipped, and a null offer returns null
    /// without searching.
    /// </summary>
    public static ProductCurrencyPremium get_product(IAPOffer offer)
    {
        if (offer == null)
        {
            return null;
        }

        return CollectionHelper.find<ProductCurrencyPremium>(
            ManagerSingleton<ProductManager>.Data.m_products_currency_premium,
            (ProductCurrencyPremium x) =>
            {
                return (x.Offer != null) &&
                        (x.Offer.OfferID == offer.OfferID);
            });
    }

    public static ProductStandard get_product(ProductType product_type)
    {
        return CollectionHelper.find<ProductStandard>(
            ManagerSingleton<ProductManager>.Data.m_products_standard,
            (ProductStandard x) =>
            {
                return x.ProductType == product_type;
            });
    }

    public static ProductCurrencyPremium get_product(ProductTypeIAP product_type)
    {
        return CollectionHelper.find<ProductCurrencyPremium>(
            ManagerSingleton<ProductManager>.Data.m_products_currency_premium,
            (ProductCurrencyPremium x) =>
            {
                return x.ProductTypeIAP == product_type;
            });
    }

    public static ProductStandardCurrency[] get_products(CurrencyType currency_type)
    {
        return CollectionHelper.find_all<ProductStandardCurrency>(
            ManagerSingleton<ProductManager>.Data.m_products_standard_currency,
            (ProductStandardCurrency x) =>
            {
                return x.Delta.CurrencyType == currency_type;
            });
    }

    /// <summary>
    /// The festival type is looked up per tier in EnumHelper.PRODUCT_TYPES_FESTIVAL, then resolved
    /// like any IAP type.
    /// </summary>
    public static ProductCurrencyPremium get_product_festival(PriceTier price_tier)
    {
        return get_product(EnumHelper.PRODUCT_TYPES_FESTIVAL[price_tier]);
    }

    public static ProductSubscription get_product_subscription(ProductTypeIAP product_type)
    {
        return CollectionHelper.find<ProductSubscription>(
            ManagerSingleton<ProductManager>.Data.m_products_subscription,
            (ProductSubscription x) =>
            {
                return x.ProductTypeIAP == product_type;
            });
    }

    /// <summary>
    /// Both caches are built lazily and kept until cleared. While a discount coupon is active, the
    /// list with the coupon's target swapped for its discount product is returned; otherwise the
    /// plain vanilla list.
    /// </summary>
    public static ProductCurrencyPremium[] get_products_iap_vanilla()
    {
        if (s_products_iap_vanilla.is_null_or_empty())
        {
            build_vanilla();
        }

        if (ZooHelper.is_null_empty(s_products_iap_vanilla_discount))
        {
            build_vanilla_discount();
        }

        if (ProductCoupon.IsAvailable &&
            (ProductCoupon.CouponType == CouponType.Discount))
        {
            return s_products_iap_vanilla_discount;
        }

        return s_products_iap_vanilla;
    }

    /// <summary>
    /// T must be a registered class. Each product is refreshed before its Price is checked, and the
    /// method returns on the first affordable one.
    /// </summary>
    public static bool is_any_affordable<T>() where T : ProductStandard
    {
        T[] products = s_products[typeof(T)] as T[];

        for (int i = 0; i < products.Length; ++i)
        {
            T product = products[i];
            product.refresh();

            if (CurrencyManager.has_amount(product.Price))
            {
                return true;
            }
        }

        return false;
    }

    public static bool is_product_available(AnimalDefinition definition)
    {
        if (definition == null)
        {
            return false;
        }

        return is_product_available(definition.AnimalType);
    }

    /// <summary>
    /// Only standard products whose ProductType is an animal type and which are ProductAnimal
    /// instances count. Any matching animal type returns true.
    /// </summary>
    public static bool is_product_available(AnimalType animal_type)
    {
        ProductStandard[] products = ManagerSingleton<ProductManager>.Data.m_products_standard;

        foreach (ProductStandard product in products)
        {
            if (!EnumHelper.is_product_animal(product.ProductType))
            {
                continue;
            }

            ProductAnimal product_animal = product as ProductAnimal;

            if ((product_animal != null) &&
                (product_animal.AnimalType == animal_type))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// With no candy product of the class, the requirement is 0, so queueing is available at any
    /// level.
    /// </summary>
    public static bool is_queueing_available<T>() where T : ProductCandy
    {
        return (PlayerManager.Level >= get_player_level_requirement_queue<T>());
    }

    /// <summary>
    /// Each product is refreshed before its strings are localized, so text built from current
    /// values is up to date.
    /// </summary>
    public static void localize_strings()
    {
        foreach (KeyValuePair<System.Type, ProductBase[]> pair in s_products)
        {
            foreach (ProductBase product in pair.Value)
            {
                product.refresh();
                product.localize_strings();
            }
        }
    }

    /// <summary>
    /// T must be a registered class; sums NumPurchases over all its products.
    /// </summary>
    public static int num_purchases<T>() where T : ProductBase
    {
        int num_purchases = 0;

        foreach (ProductBase product in s_products[typeof(T)])
        {
            num_purchases += product.NumPurchases;
        }

        return num_purchases;
    }

    /// <summary>
    /// Parses a '|'-separated list of IAP product type names. Empty segments, unknown names and
    /// types with no product are skipped, so a list like "a||b" gives at most two products, in the
    /// order written.
    /// </summary>
    public static ProductCurrencyPremium[] parse_products_currency_premium(string abv_string)
    {
        if (string.IsNullOrEmpty(abv_string))
        {
            return ProductCurrencyPremium.EMPTY_ARRAY;
        }

        List<ProductCurrencyPremium> results = new List<ProductCurrencyPremium>(6);
        string[] tokens = abv_string.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);

        for (int i = 0; i < tokens.Length; ++i)
        {
            ProductTypeIAP product_type = EnumHelper.get_product_type_iap(tokens[i]);

            if (product_type == ProductTypeIAP.Invalid)
            {
                continue;
            }

            ProductCurrencyPremium product = get_product(product_type);

            if (product == null)
            {
                continue;
            }

            results.Add(product);
        }

        return results.ToArray();
    }

    /// <summary>
    /// Refreshes every registered product, then tries to fill ProductFortuneWheel if it is still
    /// null.
    /// </summary>
    public static void refresh()
    {
        foreach (KeyValuePair<System.Type, ProductBase[]> pair in s_products)
        {
            ProductBase[] products_value = pair.Value;

            for (int i = 0; i < products_value.Length; ++i)
            {
                products_value[i].refresh();
            }
        }

        refresh_product_fortune_wheel();
    }

    /// <summary>
    /// Removing first keeps each handler subscribed once even if setup() runs more than once;
    /// removing a handler that is not subscribed has no effect in C#.
    /// </summary>
    private static void add_listeners()
    {
        remove_listeners();
        PlayerManager.on_player_level_changed_event += on_player_level_changed_listener;
        ProductCoupon.on_product_coupon_start_event += on_product_coupon_start_listener;
        ProductAnimal.on_product_animal_purchased_event += on_product_animal_purchased_listener;
        ProductAnimalCollection.on_product_animal_collection_purchased_event += on_product_animal_collection_purchased_listener;
        ProductCurrencyPerk.on_product_currency_perk_purchased_event += on_product_currency_perk_purchased_listener;
        // global:: picks the type rather than the same-named static properties of this class.
        global::ProductCurrencyPerkExchange.on_product_currency_perk_exchange_purchased_event += on_product_currency_perk_exchange_purchased_listener;
        ProductCurrencyPremium.on_product_currency_premium_purchased_event += on_product_currency_premium_purchased_listener;
        ProductCurrencySoft.on_product_currency_soft_purchased_event += on_product_currency_soft_purchased_listener;
        global::ProductCurrencySoftExchange.on_product_currency_soft_exchange_purchased_event += on_product_currency_soft_exchange_purchased_listener;
        global::ProductEggAccelerate.on_product_egg_accelerate_purchased_event += on_product_egg_accelerate_purchased_listener;
        ProductFestivalCrate.on_product_festival_crate_purchased_event += on_product_festival_crate_purchased_listener;
        ProductFestivalVideo.on_product_festival_video_purchased_event += on_product_festival_video_purchased_listener;
        ProductGacha.on_product_gacha_purchased_event += on_product_gacha_purchased_listener;
        ProductHabitat.on_product_habitat_purchased_event += on_product_habitat_purchased_listener;
        ProductHabitatSocket.on_product_habitat_socket_purchased_event += on_product_habitat_socket_purchased_listener;
        global::ProductPerk.on_product_perk_purchased_event += on_product_perk_purchased_listener;
        ProductProfitMultiplier.on_product_profit_multiplier_purchased_event += on_product_profit_multiplier_purchased_listener;
        ProductRewardCrate.on_product_reward_crate_purchased_event += on_product_reward_crate_purchased_listener;
        ProductSubscription.on_product_subscription_purchased_event += on_product_subscription_purchased_listener;
        ProductTokenGacha.on_product_token_gacha_purchased_event += on_product_token_gacha_purchased_listener;
    }

    /// <summary>
    /// Must mirror add_listeners exactly; a handler missing here would be added again on each
    /// setup().
    /// </summary>
    private static void remove_listeners()
    {
        PlayerManager.on_player_level_changed_event -= on_player_level_changed_listener;
        ProductCoupon.on_product_coupon_start_event -= on_product_coupon_start_listener;
        ProductAnimal.on_product_animal_purchased_event -= on_product_animal_purchased_listener;
        ProductAnimalCollection.on_product_animal_collection_purchased_event -= on_product_animal_collection_purchased_listener;
        ProductCurrencyPerk.on_product_currency_perk_purchased_event -= on_product_currency_perk_purchased_listener;
        global::ProductCurrencyPerkExchange.on_product_currency_perk_exchange_purchased_event -= on_product_currency_perk_exchange_purchased_listener;
        ProductCurrencyPremium.on_product_currency_premium_purchased_event -= on_product_currency_premium_purchased_listener;
        ProductCurrencySoft.on_product_currency_soft_purchased_event -= on_product_currency_soft_purchased_listener;
        global::ProductCurrencySoftExchange.on_product_currency_soft_exchange_purchased_event -= on_product_currency_soft_exchange_purchased_listener;
        global::ProductEggAccelerate.on_product_egg_accelerate_purchased_event -= on_product_egg_accelerate_purchased_listener;
        ProductFestivalCrate.on_product_festival_crate_purchased_event -= on_product_festival_crate_purchased_listener;
        ProductFestivalVideo.on_product_festival_video_purchased_event -= on_product_festival_video_purchased_listener;
        ProductGacha.on_product_gacha_purchased_event -= on_product_gacha_purchased_listener;
        ProductHabitat.on_product_habitat_purchased_event -= on_product_habitat_purchased_listener;
        ProductHabitatSocket.on_product_habitat_socket_purchased_event -= on_product_habitat_socket_purchased_listener;
        global::ProductPerk.on_product_perk_purchased_event -= on_product_perk_purchased_listener;
        ProductProfitMultiplier.on_product_profit_multiplier_purchased_event -= on_product_profit_multiplier_purchased_listener;
        ProductRewardCrate.on_product_reward_crate_purchased_event -= on_product_reward_crate_purchased_listener;
        ProductSubscription.on_product_subscription_purchased_event -= on_product_subscription_purchased_listener;
        ProductTokenGacha.on_product_token_gacha_purchased_event -= on_product_token_gacha_purchased_listener;
    }

    /// <summary>
    /// Builds the one-line text stored in the receipt history. The is-tests run top to bottom, so a
    /// product matching more than one gets the format of the first branch that matches. Returns
    /// null for a null product.
    /// </summary>
    private static string build_receipt(ProductBase product)
    {
        if (product == null)
        {
            return null;
        }

        string receipt_type = null;
        string display_name = null;
        string price = null;
        string currency_type = null;
        string product_type = null;

        // Premium-currency receipts use their own format and return straight away. "??" stands in
        // the USD field when the product has no Offer.
        if (product is ProductCurrencyPremium)
        {
            ProductCurrencyPremium product_currency_premium = product as ProductCurrencyPremium;
            string usd_price = product_currency_premium.Offer != null ? product_currency_premium.Offer.USDPrice : "??";
            product_type = EnumCache.PRODUCT_TYPE_IAP[product_currency_premium.ProductTypeIAP];
            return string.Format(
                "IAP: {0} [{1}] Amount: {2} Price: {3} USD: {4}",
                product_currency_premium.DisplayName,
                product_type,
                product_currency_premium.get_amount(CurrencyType.Premium, true, true),
                product_currency_premium.DisplayPrice,
                usd_price);
        }
        else if (product is ProductFestivalCrate)
        {
            ProductFestivalCrate product_festival_crate = product as ProductFestivalCrate;
            receipt_type = RECEIPT_TYPE_FESTIVAL;
            display_name = product_festival_crate.DisplayName;
            price = StringHelper.to_metric(product_festival_crate.Price.Amount);
            currency_type = EnumCache.CURRENCY_TYPE[product_festival_crate.Price.CurrencyType];
            product_type = EnumCache.TIER_TYPE[product_festival_crate.TierType];
        }
        else if (product is ProductGacha)
        {
            ProductGacha product_gacha = product as ProductGacha;
            // The price is read for the product's current PurchaseType, so it reflects how this
            // purchase was made.
            CurrencyDelta currency_delta = product_gacha.get_price(product_gacha.PurchaseType);
            receipt_type = RECEIPT_TYPE_GACHA;
            display_name = product_gacha.DisplayName;
            price = StringHelper.to_metric(currency_delta.Amount);
            currency_type = EnumCache.CURRENCY_TYPE[currency_delta.CurrencyType];
            product_type = EnumCache.TIER_TYPE[product_gacha.TierType];
        }
        else if (product is ProductStandardCurrency)
        {
            ProductStandardCurrency product_standard_currency = product as ProductStandardCurrency;
            receipt_type = RECEIPT_TYPE_CURRENCY;
            display_name = product_standard_currency.DisplayName;
            price = StringHelper.to_metric(product_standard_currency.Price.Amount);
            currency_type = EnumCache.CURRENCY_TYPE[product_standard_currency.Price.CurrencyType];
            product_type = EnumCache.PRODUCT_TYPE[product_standard_currency.ProductType];
        }
        else if (product is ProductRewardCrate)
        {
            ProductRewardCrate product_reward_crate = product as ProductRewardCrate;
            receipt_type = RECEIPT_TYPE_REWARD_CRATE;
            display_name = product_reward_crate.DisplayName;
            price = StringHelper.to_metric(product_reward_crate.Price.Amount);
            currency_type = EnumCache.CURRENCY_TYPE[product_reward_crate.Price.CurrencyType];
            product_type = EnumCache.TIER_TYPE[product_reward_crate.TierType];
        }
        else if (product is ProductStandard)
        {
            ProductStandard product_standard = product as ProductStandard;
            receipt_type = RECEIPT_TYPE_STANDARD;
            display_name = product_standard.DisplayName;
            price = StringHelper.to_metric(product_standard.Price.Amount);
            currency_type = EnumCache.CURRENCY_TYPE[product_standard.Price.CurrencyType];
            product_type = EnumCache.PRODUCT_TYPE[product_standard.ProductType];
        }

        // A product that matched no branch gets only its runtime type and display name.
        if (string.IsNullOrEmpty(receipt_type))
        {
            return string.Format("{0}: {1}", product.GetType(), product.DisplayName);
        }
        else if (product_type == display_name)
        {
            return string.Format("{0}: {1} Price: {2} {3}", receipt_type, display_name, price, currency_type);
        }
        else
        {
            return string.Format("{0}: {1} [{2}] Price: {3} {4}", receipt_type, display_name, product_type, price, currency_type);
        }
    }

    /// <summary>
    /// Keeps the premium products whose IAP type EnumHelper classes as vanilla, in array order.
    /// </summary>
    private static void build_vanilla()
    {
        s_products_iap_vanilla = CollectionHelper.find_all(
            ManagerSingleton<ProductManager>.Data.m_products_currency_premium,
            (ProductCurrencyPremium x) =>
            {
                return EnumHelper.is_product_iap_vanilla(x.ProductTypeIAP);
            }
        );
    }

    /// <summary>
    /// Copies the vanilla list, putting ProductCoupon.DiscountProduct in place of each entry whose
    /// type is the coupon's target. Order and length are kept.
    /// </summary>
    private static void build_vanilla_discount()
    {
        if (ZooHelper.is_null_empty(s_products_iap_vanilla))
        {
            build_vanilla();
        }

        ProductCurrencyPremium[] products_vanilla = s_products_iap_vanilla;
        List<ProductCurrencyPremium> products_discount = new List<ProductCurrencyPremium>(6);

        // With no discount product, the cache becomes an empty array, which
        // get_products_iap_vanilla will try to rebuild on its next call.
        if (ProductCoupon.DiscountProduct == null)
        {
            s_products_iap_vanilla_discount = products_discount.ToArray();
            return;
        }

        for (int i = 0; i < products_vanilla.Length; ++i)
        {
            if (products_vanilla[i].ProductTypeIAP == ProductCoupon.Target)
            {
                products_discount.Add(ProductCoupon.DiscountProduct);
            }
            else
            {
                products_discount.Add(products_vanilla[i]);
            }
        }

        s_products_iap_vanilla_discount = products_discount.ToArray();
    }

    /// <summary>
    /// Price per premium unit. It returns 0 when the product is null, has no display price, or has
    /// no premium amount, so the division never runs with a zero divisor.
    /// </summary>
    private static double calculate_price_per_product_iap(ProductIAP product)
    {
        if ((product == null) ||
             string.IsNullOrEmpty(product.DisplayPrice))
        {
            return 0.0;
        }

        double premium_amount = product.get_amount(CurrencyType.Premium, true, true);

        if (premium_amount == 0.0)
        {
            return 0.0;
        }
        else if (Application.isEditor)
        {
            // The editor has no store price, so the cheapest tier's USD price stands in. For
            // example, an amount of 50 gives 0.99 / 50 = 0.0198.
            return USD_PRICE[PRICE_TIER_START] / premium_amount;
        }

        double price_double = 0.0;

        // DisplayPriceAmount is parsed with the current culture; a value that does not parse gives
        // 0.
        if (!double.TryParse(product.DisplayPriceAmount, out price_double))
        {
            return 0.0;
        }

        return price_double / premium_amount;
    }

    /// <summary>
    /// Linear search across every registered array for a product whose SaveKeyBase matches; the
    /// first match wins. Used to turn saved history keys back into products.
    /// </summary>
    private static ProductBase get_product(string save_key)
    {
        foreach (KeyValuePair<System.Type, ProductBase[]> pair in s_products)
        {
            foreach (ProductBase product in pair.Value)
            {
                if (product.SaveKeyBase == save_key)
                {
                    return product;
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Rebuilds both history arrays from save data; it must run after s_products is filled. Both
    /// arrays have NUM_PURCHASE_HISTORY slots, and the indices end just past the last loaded entry,
    /// so update_purchase_history appends after them.
    /// </summary>
    private static void load_purchase_history()
    {
        s_purchase_history_receipts_index = s_purchase_history_index = 0;
        s_purchase_history = new ProductBase[NUM_PURCHASE_HISTORY];
        s_purchase_history_receipts = new string[s_purchase_history.Length];

        string history = SaveSystem.get_string(SAVE_KEY_PURCHASE_HISTORY_RECEIPTS, string.Empty);
        // RemoveEmptyEntries drops the empty strings that null slots leave in the saved join, so
        // gaps close up on load.
        string[] receipts = history.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);

        foreach (string receipt in receipts)
        {
            if (!string.IsNullOrEmpty(receipt))
            {
                s_purchase_history_receipts[s_purchase_history_receipts_index++] = receipt;
            }
        }

        history = SaveSystem.get_string(SAVE_KEY_PURCHASE_HISTORY, string.Empty);
        string[] save_keys = history.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);

        // Keys whose product no longer exists are skipped, so the product history can end up
        // shorter than the receipt history.
        for (int i = 0; i < save_keys.Length; ++i)
        {
            ProductBase product_base = get_product(save_keys[i]);

            if (product_base != null)
            {
                s_purchase_history[s_purchase_history_index++] = product_base;
            }
        }
    }

    /// <summary>
    /// Takes the first fortune-wheel type that resolves to a product and marks it available. The
    /// loop condition stops the search as soon as one is found, and later calls do nothing once the
    /// property is set.
    /// </summary>
    private static void refresh_product_fortune_wheel()
    {
        for (int i = 0;
             (i < EnumHelper.PRODUCT_TYPES_FORTUNE_WHEEL.Length) &&
             (ProductFortuneWheel == null);
             ++i)
        {
            ProductFortuneWheel = get_product(EnumHelper.PRODUCT_TYPES_FORTUNE_WHEEL[i]);

            if (ProductFortuneWheel != null)
            {
                ProductFortuneWheel.IsAvailable = true;
            }
        }
    }

    /// <summary>
    /// Recomputes which premium offers are available. Every offer is cleared first, so only the
    /// steps below can make one available again: the vanilla list (coupon-aware), the fortune
    /// wheel, the starter pack, and, when packs are unlocked, one tier-based pack.
    /// </summary>
    private static void refresh_products_iap()
    {
        CurrencyPremiumSale.check_requirements();
        ProductCurrencyPremium[] products = ManagerSingleton<ProductManager>.Data.m_products_currency_premium;

        foreach (ProductCurrencyPremium product in products)
        {
            product.IsAvailable = false;

            // Debug mode enables every offer except starter packs, and among packs only those with
            // exactly two gifts.
            if (IsDebugEnableAll && !product.IsStarterPack)
            {
                product.IsAvailable = (!product.IsPack || (product.NumGifts == 2));
            }
        }

        if (IsDebugEnableAll)
        {
            return;
        }

        // This may build the vanilla caches on first use.
        ProductCurrencyPremium[] products_vanilla = get_products_iap_vanilla();

        for (int i = 0; i < products_vanilla.Length; ++i)
        {
            products_vanilla[i].IsAvailable = true;
        }

        refresh_product_fortune_wheel();
        StarterPack.refresh_product();

        // Below the level requirement, or within the cooldown after a purchase, no extra pack is
        // added and the timer is left untouched.
        if (!IsPremiumPackAvailable)
        {
            return;
        }

        // An expired timer is restarted for one cycle cooldown. The pack below is picked on every
        // call, whether or not the timer was restarted.
        if ((SaveSystem.get_double(SAVE_KEY_IAP_TIMER, 0.0) - Main.CurrentTime) < 0.0)
        {
            SaveSystem.set_double(SAVE_KEY_IAP_TIMER, Main.CurrentTime + IAP_PACK_CYCLE_COOLDOWN);
        }

        set_product_as_available();
    }

    /// <summary>
    /// Stores a tier clamped to at least the saved maximum minus IAP_PACK_TIER_FALLBACK_LIMIT, at
    /// least PRICE_TIER_START, and at most Hundred, then raises the saved maximum if the new tier
    /// exceeds it. Tiers are compared and shifted by their underlying enum numbers. Example: with a
    /// saved maximum of 7 and a request of 3, the stored tier becomes 5.
    /// </summary>
    private static void set_price_tier(PriceTier price_tier)
    {
        PriceTier price_tier_max = SaveSystem.get_enum<PriceTier>(SAVE_KEY_IAP_PRICE_TIER_MAX, PRICE_TIER_START);
        PriceTier price_tier_new = ZooHelper.max(price_tier, price_tier_max - IAP_PACK_TIER_FALLBACK_LIMIT);
        price_tier = ZooHelper.max(PRICE_TIER_START, price_tier_new);
        price_tier = ZooHelper.min(price_tier, PriceTier.Hundred);
        SaveSystem.set_enum<PriceTier>(SAVE_KEY_IAP_PRICE_TIER, price_tier);

        // The maximum is re-read from save data, so it only rises; nothing here lowers it.
        if (price_tier > SaveSystem.get_enum<PriceTier>(SAVE_KEY_IAP_PRICE_TIER_MAX, PRICE_TIER_START))
        {
            SaveSystem.set_enum<PriceTier>(SAVE_KEY_IAP_PRICE_TIER_MAX, price_tier);
        }
    }

    /// <summary>
    /// Picks one premium pack to make available, starting at the saved tier. If no candidate exists
    /// there, it steps one tier up, wraps from Hundred to One, and stops when it either finds
    /// candidates or arrives back at the starting tier. The first candidate in array order is
    /// chosen. Returns null when no tier yields any.
    /// </summary>
    private static ProductCurrencyPremium set_product_as_available()
    {
        LineageType active_lineage_type = LineageManager.ActiveLineageType;
        ProductCurrencyPremium[] products = ManagerSingleton<ProductManager>.Data.m_products_currency_premium;
        List<ProductCurrencyPremium> products_available = new List<ProductCurrencyPremium>(10);
        PriceTier price_tier = get_price_tier();
        PriceTier price_tier_start = price_tier;

        while (true)
        {
            for (int i = 0; i < products.Length; ++i)
            {
                ProductCurrencyPremium product = products[i];

                // Offers already available, such as vanilla ones set just before, are not picked
                // again.
                if ((product.PriceTier != price_tier) ||
                     product.IsAvailable)
                {
                    continue;
                }
                else if ((product.AnimalDefinition != null) &&
                         (Statistics.get_num_animals_unlocked(LineageType.Earth) == 0))
                {
                    continue;
                }

                LineageType lineage_type = product.LineageType;

                // Products tied to a lineage are only offered while that lineage is active;
                // LineageType.Invalid means no tie.
                if ((lineage_type != LineageType.Invalid) &&
                    (lineage_type != active_lineage_type))
                {
                    continue;
                }
                else if (product.IsPack && (product.NumGifts != 2))
                {
                    continue;
                }

                products_available.Add(product);
            }

            if (products_available.Count > 0)
            {
                break;
            }
            else if (price_tier == PriceTier.Hundred)
            {
                price_tier = PriceTier.One;
            }
            else
            {
                ++price_tier;
            }

            // Returning to the starting tier means every tier was tried with no candidate, which
            // ends the loop.
            if (price_tier == price_tier_start)
            {
                break;
            }
        }

        // The index is always 0 here, so the first candidate in the weight-sorted array is taken;
        // the range check below covers the empty list.
        int product_index = 0;

        if (product_index >= products_available.Count)
        {
            product_index = 0;
        }

        if (!products_available.is_index_valid(product_index))
        {
            return null;
        }

        products_available[product_index].IsAvailable = true;
        // A sort weight of 0 marks the chosen pack; its effect depends on how callers sort by
        // weight.
        products_available[product_index].SortWeight = 0;

        return products_available[product_index];
    }

    /// <summary>
    /// Assigns the i-th parsed price to the products of the given type for the i-th Earth habitat.
    /// Lines beyond the number of habitats are ignored, and lines that do not parse as doubles are
    /// skipped without shifting the ones after them.
    /// </summary>
    private static void setup_products_habitat(string[] lines, ProductType type)
    {
        ProductHabitat[] products_habitat = ManagerSingleton<ProductManager>.Data.m_products_habitat;
        HabitatType[] habitat_types = LineageManager.get_habitat_types(LineageType.Earth);
        int max = Mathf.Min(lines.Length, habitat_types.Length);

        for (int i = 0; i < max; ++i)
        {
            double price;

            if (!double.TryParse(lines[i], out price))
            {
                continue;
            }

            HabitatType habitat_type = habitat_types[i];

            for (int j = 0; j < products_habitat.Length; ++j)
            {
                ProductHabitat product = products_habitat[j];

                if ((product.HabitatType == habitat_type) &&
                    (product.ProductType == type))
                {
                    product.setup_price(price);
                }
            }
        }
    }

    /// <summary>
    /// Habitat prices come from two AB-variable lists, one for soft-currency and one for premium
    /// products, and are applied before each product's own setup in setup().
    /// </summary>
    private static void setup_products_habitat()
    {
        string[] prices_soft = StringHelper.split_list(ABVariables.PRODUCT_HABITAT_PRICE_SOFT);
        string[] prices_premium = StringHelper.split_list(ABVariables.PRODUCT_HABITAT_PRICE_PREMIUM);

        setup_products_habitat(prices_soft, ProductType.HabitatSoft);
        setup_products_habitat(prices_premium, ProductType.HabitatPremium);
    }

    /// <summary>
    /// Appends a product and its receipt to the history and saves both. Once an index reaches the
    /// last slot, the oldest entry is dropped by copying the array one place left and the new entry
    /// goes in the last slot, so the index stays at NUM_PURCHASE_HISTORY - 1 from then on.
    /// </summary>
    private static void update_purchase_history(ProductBase new_product)
    {
        if (new_product == null)
        {
            return;
        }

        // Clamping keeps the indices inside the arrays whatever load_purchase_history left them
        // at.
        s_purchase_history_receipts_index = Mathf.Clamp(s_purchase_history_receipts_index, 0, NUM_PURCHASE_HISTORY - 1);
        s_purchase_history_index = Mathf.Clamp(s_purchase_history_index, 0, NUM_PURCHASE_HISTORY - 1);
        string receipt = build_receipt(new_product);

        if (s_purchase_history_receipts_index == NUM_PURCHASE_HISTORY - 1)
        {
            string[] receipts = new string[NUM_PURCHASE_HISTORY];
            Array.Copy(s_purchase_history_receipts, 1, receipts, 0, NUM_PURCHASE_HISTORY - 1);
            s_purchase_history_receipts = receipts;
            s_purchase_history_receipts[s_purchase_history_receipts_index] = receipt;
        }
        else
        {
            s_purchase_history_receipts[s_purchase_history_receipts_index++] = receipt;
        }

        // Null slots become empty strings in the join, and load_purchase_history discards them.
        SaveSystem.set_string(SAVE_KEY_PURCHASE_HISTORY_RECEIPTS, string.Join("|", s_purchase_history_receipts));

        if (s_purchase_history_index == NUM_PURCHASE_HISTORY - 1)
        {
            ProductBase[] history = new ProductBase[NUM_PURCHASE_HISTORY];
            Array.Copy(s_purchase_history, 1, history, 0, NUM_PURCHASE_HISTORY - 1);
            s_purchase_history = history;
            s_purchase_history[s_purchase_history_index] = new_product;
        }
        else
        {
            s_purchase_history[s_purchase_history_index++] = new_product;
        }

        // Capacity is only an estimate from the new product's key length; the builder grows if
        // other keys are longer.
        StringBuilder stringbuilder = new StringBuilder(NUM_PURCHASE_HISTORY * new_product.SaveKeyBase.Length);

        // Only slots before the current index are saved, with null slots skipped, so the string
        // holds the save keys in purchase order, each followed by '|'.
        for (int i = 0; i < s_purchase_history_index; ++i)
        {
            ProductBase product = s_purchase_history[i];

            if (product == null)
            {
                continue;
            }

            stringbuilder.Append(product.SaveKeyBase);
            stringbuilder.Append('|');
        }

        SaveSystem.set_string(SAVE_KEY_PURCHASE_HISTORY, stringbuilder.ToString());
    }

    /// <summary>
    /// On a save without a stored tier, both tier and maximum start at PRICE_TIER_START. For a
    /// player who has bought before, a stored tier more than one step above the tier of their
    /// highest single USD purchase is reset to that one-step cap.
    /// </summary>
    private static void validate_price_tiers()
    {
        if (!SaveSystem.has_key(SAVE_KEY_IAP_PRICE_TIER, SaveKeyType.Other))
        {
            SaveSystem.set_enum<PriceTier>(SAVE_KEY_IAP_PRICE_TIER, PRICE_TIER_START);
            SaveSystem.set_enum<PriceTier>(SAVE_KEY_IAP_PRICE_TIER_MAX, PRICE_TIER_START);
        }
        else if (HasPurchasedProductIAP)
        {
            PriceTier price_tier_highest = get_price_tier(HighestIAPUSD);
            PriceTier price_tier_new = get_price_tier();
            // Example: a highest purchase of 4.99 maps to Five, so the cap is the tier one number
            // above Five.
            PriceTier price_tier_max = price_tier_highest + 1;

            if (price_tier_new > price_tier_max)
            {
                // Deleting both keys lets set_price_tier read the default maximum, so the old
                // maximum no longer holds the tier above the cap; the cap then becomes the new
                // maximum.
                SaveSystem.delete_key(SAVE_KEY_IAP_PRICE_TIER, SaveKeyType.Other);
                SaveSystem.delete_key(SAVE_KEY_IAP_PRICE_TIER_MAX, SaveKeyType.Other);
                set_price_tier(price_tier_max);
            }
        }
    }

    /// <summary>
    /// The unlock is sticky: once true it stays true even if the level or the requirement changes
    /// later.
    /// </summary>
    private static void on_player_level_changed_listener(int level_previous, int level_new)
    {
        IsShopUnlocked = IsShopUnlocked || (level_new >= PlayerLevelRequirementShop);
    }

    /// <summary>
    /// Each purchase listener for a non-premium class only records the product in the history.
    /// </summary>
    private static void on_product_animal_purchased_listener(ProductAnimal product, ValidationBehavior source)
    {
        update_purchase_history(product);
    }

    private static void on_product_animal_collection_purchased_listener(ProductAnimalCollection product, ValidationBehavior source)
    {
        update_purchase_history(product);
    }

    /// <summary>
    /// Clears the cached discount list so that the next get_products_iap_vanilla call can rebuild
    /// it against the coupon that just started.
    /// </summary>
    private static void on_product_coupon_start_listener()
    {
        s_products_iap_vanilla_discount = ProductCurrencyPremium.EMPTY_ARRAY;
    }

    private static void on_product_currency_perk_purchased_listener(ProductCurrencyPerk product, ValidationBehavior source)
    {
        update_purchase_history(product);
    }

    private static void on_product_currency_perk_exchange_purchased_listener(ProductCurrencyPerkExchange product, ValidationBehavior source)
    {
        update_purchase_history(product);
    }

    /// <summary>
    /// Records the purchase, marks the player as a buyer, stamps session and time, and sets the
    /// pack timer to a full disable cooldown, which also makes IsPremiumPackAvailable false for
    /// that span. It then raises the saved tier using the highest USD price ever paid.
    /// </summary>
    private static void on_product_currency_premium_purchased_listener(ProductCurrencyPremium product, ValidationBehavior source)
    {
        if (product == null)
        {
            return;
        }

        update_purchase_history(product);

        // Saving is switched on before the save-backed properties below are written.
        Main.IsSavingEnabled = true;
        HasPurchasedProductIAP = true;
        LastPurchaseSession = Main.Session;
        LastPurchaseTime = Main.CurrentTime;
        SaveSystem.set_double(SAVE_KEY_IAP_TIMER, Main.CurrentTime + IAP_PACK_DISABLE_COOLDOWN);
        float price_usd = 0f;

        // The USD price is parsed with the invariant culture, so a decimal point reads the same in
        // every locale. If there is no offer or the parse fails, the USD totals stay unchanged,
        // but the tier steps below still run.
        if ((product.Offer != null) &&
            float.TryParse(product.Offer.USDPrice, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out price_usd))
        {
            HighestIAPUSD = Mathf.Max(HighestIAPUSD, price_usd);
            TotalIAPUSD += price_usd;
        }

        // The target tier is one above the tier of the highest single purchase, capped at Hundred.
        PriceTier price_tier_highest = get_price_tier(HighestIAPUSD);
        PriceTier price_tier_new = ZooHelper.min(price_tier_highest + 1, PriceTier.Hundred);
        // The difference of two enums is their difference in underlying numbers: positive when the
        // stored tier was below the target.
        int num_price_tier_blocked = price_tier_new - get_price_tier();
        set_price_tier(price_tier_new);

        // If the stored tier was already at or above the target, set_price_tier(price_tier_new)
        // may lower it, but never below the maximum minus the fallback limit.
        if (num_price_tier_blocked <= 0)
        {
            return;
        }

        // The gap is then added again on top of the tier just stored. Example with underlying
        // numbers: stored 2 and target 5 give a gap of 3, so the tier is set to 5 and then to 8,
        // subject to the clamps in set_price_tier.
        PriceTier price_tier_new_new = get_price_tier();
        set_price_tier(price_tier_new_new + num_price_tier_blocked);
    }

    private static void on_product_currency_soft_purchased_listener(ProductCurrencySoft product, ValidationBehavior source)
    {
        update_purchase_history(product);
    }

    private static void on_product_currency_soft_exchange_purchased_listener(ProductCurrencySoftExchange product, ValidationBehavior source)
    {
        update_purchase_history(product);
    }

    private static void on_product_egg_accelerate_purchased_listener(ProductEggAccelerate product, ValidationBehavior source)
    {
        update_purchase_history(product);
    }

    private static void on_product_festival_crate_purchased_listener(ProductFestivalCrate product, ValidationBehavior source)
    {
        update_purchase_history(product);
    }

    private static void on_product_festival_video_purchased_listener(ProductFestivalVideo product, ValidationBehavior source)
    {
        update_purchase_history(product);
    }

    private static void on_product_gacha_purchased_listener(ProductGacha product, ValidationBehavior source)
    {
        update_purchase_history(product);
    }

    private static void on_product_habitat_purchased_listener(ProductHabitat product, ValidationBehavior source)
    {
        update_purchase_history(product);
    }

    private static void on_product_habitat_socket_purchased_listener(ProductHabitatSocket product, ValidationBehavior source)
    {
        update_purchase_history(product);
    }

    private static void on_product_perk_purchased_listener(ProductPerk product, ValidationBehavior source)
    {
        update_purchase_history(product);
    }

    private static void on_product_profit_multiplier_purchased_listener(ProductProfitMultiplier product, ValidationBehavior source)
    {
        update_purchase_history(product);
    }

    private static void on_product_reward_crate_purchased_listener(ProductRewardCrate product, ValidationBehavior source)
    {
        update_purchase_history(product);
    }

    private static void on_product_subscription_purchased_listener(ProductSubscription product, ValidationBehavior source)
    {
        update_purchase_history(product);
    }

    private static void on_product_token_gacha_purchased_listener(ProductTokenGacha product, ValidationBehavior source)
    {
        update_purchase_history(product);
    }

    /// <summary>
    /// Per-class product arrays serialized on the singleton asset and hidden from the inspector.
    /// setup() registers each one in s_products by reference, so in-place sorting there reorders
    /// these arrays.
    /// </summary>
    [HideInInspector][SerializeField] private ProductAnimalCollection[] m_products_animal_collection;
    [HideInInspector][SerializeField] private ProductCandy[] m_products_candy;
    [HideInInspector][SerializeField] private ProductCandyQuickBuy[] m_products_candy_quick_buy;
    [HideInInspector][SerializeField] private ProductCandyUpgrade[] m_products_candy_upgrade;
    [HideInInspector][SerializeField] private ProductCurrencyPerk[] m_products_currency_perk;
    [HideInInspector][SerializeField] private ProductCurrencyPerkExchange[] m_products_currency_perk_exchange;
    [HideInInspector][SerializeField] private ProductCurrencyPremium[] m_products_currency_premium;
    [HideInInspector][SerializeField] private ProductCurrencySoftExchange[] m_products_currency_soft_exchange;
    [HideInInspector][SerializeField] private ProductEggAccelerate[] m_products_egg_accelerate;
    [HideInInspector][SerializeField] private ProductFestivalCrate[] m_products_festival_crate;
    [HideInInspector][SerializeField] private ProductFestivalVideo[] m_products_festival_video;
    [HideInInspector][SerializeField] private ProductGacha[] m_products_gacha;
    [HideInInspector][SerializeField] private ProductHabitat[] m_products_habitat;
    [HideInInspector][SerializeField] private ProductHabitatSocket[] m_products_habitat_socket;
    [HideInInspector][SerializeField] private ProductPerk[] m_products_perk;
    [HideInInspector][SerializeField] private ProductRewardCrate[] m_products_reward_crate;
    [HideInInspector][SerializeField] private ProductStandard[] m_products_standard;
    [HideInInspector][SerializeField] private ProductStandardCurrency[] m_products_standard_currency;
    [HideInInspector][SerializeField] private ProductSubscription[] m_products_subscription;

    /// <summary>
    /// Built by setup(); null until then, so most statics above fail if called earlier.
    /// </summary>
    private static Dictionary<Type, ProductBase[]> s_products;
    /// <summary>
    /// Lazily built views of m_products_currency_premium used by get_products_iap_vanilla.
    /// </summary>
    private static ProductCurrencyPremium[] s_products_iap_vanilla;
    private static ProductCurrencyPremium[] s_products_iap_vanilla_discount;
    /// <summary>
    /// History arrays of NUM_PURCHASE_HISTORY slots. Each index is the next slot to write, or stays
    /// at the last slot once the array is full.
    /// </summary>
    private static ProductBase[] s_purchase_history;
    private static string[] s_purchase_history_receipts;
    private static int s_purchase_history_index;
    private static int s_purchase_history_receipts_index;
}
