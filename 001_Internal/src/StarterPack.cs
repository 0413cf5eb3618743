using System;
using System.Collections.Generic;
using UnityEngine;

public static class StarterPack
{
  public const int LEVEL_REQUIREMENT = 5;

  private const string SAVE_KEY_NUM_PRODUCTS_CYCLED = "StarterPack::NumProductsCycled";
  private const string SAVE_KEY_TIME_FIRST_AVAILABLE = "StarterPack::TimeFirstAvailable";
  private const string SAVE_KEY_TIME_NEXT_CYCLE = "StarterPack::TimeNextCycle";

  /// <summary>
  /// The price steps down one tier at each full week after the pack was first offered: one, two and
  /// three weeks.
  /// </summary>
  private const double SECONDS_CONVERSION_TIME_00 = SECONDS_CYCLE_COOLDOWN;
  private const double SECONDS_CONVERSION_TIME_01 = SECONDS_CONVERSION_TIME_00 * 2.0;
  private const double SECONDS_CONVERSION_TIME_02 = SECONDS_CONVERSION_TIME_00 * 3.0;
  /// <summary>
  /// 604800 seconds is seven days, so the offered pack rotates weekly.
  /// </summary>
  private const double SECONDS_CYCLE_COOLDOWN = 604800.0;

  private const int MAX_PRICE_REDUCTIONS = 3;

  /// <summary>
  /// Every tier the search below can reach needs a key here, or the indexer throws.
  /// </summary>
  private static readonly Dictionary<PriceTier, string> SAVE_KEY_IAP_INDEX = new Dictionary<PriceTier, string>(new EnumEqualityComparer<PriceTier>())
  {
    { PriceTier.One, "StarterPack::IndexOne" },
    { PriceTier.Two, "StarterPack::IndexTwo" },
    { PriceTier.Three, "StarterPack::IndexThree" },
    { PriceTier.Five, "StarterPack::IndexFive" },
    { PriceTier.Ten, "StarterPack::IndexTen" },
    { PriceTier.Fifteen, "StarterPack::IndexFifteen" },
    { PriceTier.Twenty, "StarterPack::IndexTwenty" },
    { PriceTier.TwentyFive, "StarterPack::IndexTwentyFive" },
    { PriceTier.Fifty, "StarterPack::IndexFifty" },
    { PriceTier.Hundred, "StarterPack::IndexHundred" }
  };

  private static List<ProductCurrencyPremium> s_products = null;

  private static List<PriceTier> s_price_tiers = null;

  public static ProductCurrencyPremium Product { get; private set; }
  public static bool IsAvailable
  {
    get
    {
      if (PlayerManager.Level < LEVEL_REQUIREMENT)
      {
        return false; // Not a high enough level yet.
      }
      if (ProductType == ProductTypeIAP.Invalid)
      {
        return false; // No pack is currently active.
      }
      if (ProductManager.HasPurchasedProductIAP)
      {
        return false; // The player already bought a Starter Pack.
      }
      return true;
    }
  }
  public static ProductTypeIAP ProductType { get { return Product != null ? Product.ProductTypeIAP : ProductTypeIAP.Invalid; } }
  public static double NumProductsCycled
  {
    get { return SaveSystem.get_double(SAVE_KEY_NUM_PRODUCTS_CYCLED, 0.0); }
    private set { SaveSystem.set_double(SAVE_KEY_NUM_PRODUCTS_CYCLED, value); }
  }
  public static double SecondsRemaining
  {
    get { return TimeNextCycle - Main.CurrentTime; }
  }
  public static double TimeFirstAvailable
  {
    // Until a time is saved, this returns the current time, so the age counts as zero and the
    // price tier stays at its highest.
    get { return SaveSystem.get_double(SAVE_KEY_TIME_FIRST_AVAILABLE, Main.CurrentTime); }
    private set { SaveSystem.set_double(SAVE_KEY_TIME_FIRST_AVAILABLE, value); }
  }
  public static double TimeNextCycle
  {
    get { return SaveSystem.get_double(SAVE_KEY_TIME_NEXT_CYCLE, 0.0); }
    private set { SaveSystem.set_double(SAVE_KEY_TIME_NEXT_CYCLE, value); }
  }

  public static void setup()
  {
    // Listeners are added before the purchase check, so the level event stays subscribed even
    // after a purchase.
    add_listeners();

    s_products = new List<ProductCurrencyPremium>(SAVE_KEY_IAP_INDEX.Count);
    s_price_tiers = new List<PriceTier>(SAVE_KEY_IAP_INDEX.Count);

    if (ProductManager.HasPurchasedProductIAP)
    {
      return; // We already bought Starter Pack. Do nothing.
    }

    // We use the first starter pack as a reference.
    ProductTypeIAP product_type_first = ProductTypeIAP.StarterPack_00_Price_00;
    ProductCurrencyPremium starter_pack_first = ProductManager.get_product(product_type_first);
    // Only this pack joins s_products. One finished cycle makes NumProductsCycled reach Count,
    // which ends the offer.
    if (starter_pack_first != null && starter_pack_first.IsStarterPack)
    {
      s_products.Add(starter_pack_first);
      s_price_tiers.add_unique(starter_pack_first.PriceTier);
    }

    // Sorted ascending, so the last index is the highest tier and get_price_tier counts down from
    // it.
    s_price_tiers.Sort();
  }

  public static void refresh_product()
  {
    // Every early return below leaves no product offered.
    Product = null;

    if (s_products == null || s_products.Count == 0)
    {
      return; // Not setup yet.
    }

    // All packs are hidden first, so at most one is shown when this finishes.
    for (int i = 0; i < s_products.Count; ++i)
    {
      s_products[i].IsAvailable = false;
    }

    if (ProductManager.HasPurchasedProductIAP || NumProductsCycled >= s_products.Count)
    {
      return; // No more starter packs.
    }

    if (PlayerManager.Level < LEVEL_REQUIREMENT)
    {
      return; // Not a high enough level yet.
    }

    // If we can't find our tier, then go through the other tiers to see what we can find.
    List<ProductCurrencyPremium> current_products = new List<ProductCurrencyPremium>(10);

    // Get our price tier. This is to make the feature feel more accessible to the player.
    PriceTier current_price_tier = get_price_tier();

    PriceTier next_price_tier = current_price_tier;
    while (true)
    {
      // See if there are any bundles with our current price tier.
      for (int i = 0; i < s_products.Count; ++i)
      {
        if (s_products[i].PriceTier == next_price_tier)
        {
          current_products.Add(s_products[i]);
        }
      }

      // If we can't find any in our tier, move on to the next tier and use its bundles instead.
      if (current_products.Count > 0) break;
      // This steps through the enum values and wraps from Hundred to One. It stops after a full
      // lap back to the starting tier.
      next_price_tier = next_price_tier == PriceTier.Hundred ? PriceTier.One : next_price_tier + 1;
      if (next_price_tier == current_price_tier) break; // Don't infinite loop!
    }
    if (current_products.Count == 0)
    {
      return; // Products ain't right.
    }

    // Load our cyclical index for what product to show.
    int product_index = SaveSystem.get_int(SAVE_KEY_IAP_INDEX[next_price_tier], 0);

    // When the player first unlocks a starter pack, give them a time to start.
    if (TimeNextCycle == 0.0)
    {
      // The first week starts on first unlock. The index keeps its saved value, zero by default.
      TimeNextCycle = Main.CurrentTime + SECONDS_CYCLE_COOLDOWN;
    }

    // If our cooldown has finished, move our index to the next product.
    if (SecondsRemaining <= 0.0)
    {
      // The new deadline is set from now, so several missed weeks still count as one cycle.
      TimeNextCycle = Main.CurrentTime + SECONDS_CYCLE_COOLDOWN;
      product_index += 1;
      if (product_index >= current_products.Count)
      {
        product_index = 0;
      }
      // The cycle is counted before anything is chosen. Returning here leaves Product null and the
      // index unsaved.
      if (++NumProductsCycled >= s_products.Count)
      {
        return; // No more starter packs.
      }
    }

    // Use the index to get our current product.
    product_index = Mathf.Clamp(product_index, 0, current_products.Count - 1);

    // Save our index for the next time the player visits.
    SaveSystem.set_int(SAVE_KEY_IAP_INDEX[next_price_tier], product_index);

    // If this is the first time, store it.
    if (!SaveSystem.has_key(SAVE_KEY_TIME_FIRST_AVAILABLE, SaveKeyType.Other))
    {
      // Written once only. Later refreshes measure the price drop from this moment.
      TimeFirstAvailable = Main.CurrentTime;
    }

    // Get our final product.
    Product = current_products[product_index];
    Product.IsAvailable = true;
    Product.SortWeight = 0;
  }

  private static PriceTier get_price_tier()
  {
    // Start with price tier high.
    int price_tier_index = s_price_tiers.Count - 1;

    // Then lower it based on how much time has passed since we first saw an available Starter Pack.
    double time_delta = Main.CurrentTime - TimeFirstAvailable;
    // For example, 10 days gives 864000 seconds. That is between one and two weeks, so the tier
    // drops by one.
    if (time_delta < SECONDS_CYCLE_COOLDOWN) { }
    else if (time_delta < SECONDS_CONVERSION_TIME_01)
    {
      price_tier_index -= 1;
    }
    else if (time_delta < SECONDS_CONVERSION_TIME_02)
    {
      price_tier_index -= 2;
    }
    else
    {
      price_tier_index -= 3;
    }

    // Drops past the lowest tier fall back to it. For example, two tiers after three weeks gives
    // index -2, so the first tier is used.
    if (s_price_tiers.is_index_valid(price_tier_index))
    {
      return s_price_tiers[price_tier_index];
    }
    else
    {
      return s_price_tiers.first();
    }
  }

  private static void add_listeners()
  {
    // Removing first keeps repeated setup calls from subscribing twice.
    remove_listeners();

    PlayerManager.on_player_level_changed_event += on_player_level_changed_listener;
  }
  private static void remove_listeners()
  {
    PlayerManager.on_player_level_changed_event -= on_player_level_changed_listener;
  }

  private static void on_player_level_changed_listener(int level_previous, int level_new)
  {
    if (ProductManager.HasPurchasedProductIAP)
    {
      return; // The player already bought a Starter Pack.
    }
    if (level_new < LEVEL_REQUIREMENT)
    {
      return; // Not a high enough level yet.
    }

    // A level-up while a pack is already shown leaves it unchanged.
    if (Product == null)
    {
      // The Starter Pack may not have been available during the initial setup.
      refresh_product();
    }
  }
}
