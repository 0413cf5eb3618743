/// <summary>
/// Builds a quest's display description by choosing format arguments from its localization key.
/// Most keys get the formatted goal, and many add a display name for the lineage, habitat, animal,
/// tier, currency, active festival or active video event. Any key not listed is fetched with no
/// arguments.
/// </summary>
public static class QuestLocalization
{
    public static string get_description(Quest quest)
    {
        if(quest == null)
            return string.Empty;

        // The goal is formatted once here and reused as the amount argument by most cases.
        string amount = StringHelper.to_string(quest.Goal, 2, true);
        // Uses the plural name when Goal exceeds 1 (Goal 1 gives the singular, Goal 5 the plural).
        // The lookup is keyed by the quest's saved CurrencyType, which stays Invalid unless
        // activate() set it.
        string currency = quest.Goal > 1 ? StringCache.DISPLAY_NAMES_CURRENCY_TYPE_PLURAL[quest.CurrencyType] : StringCache.DISPLAY_NAMES_CURRENCY_TYPE[quest.CurrencyType];
        string key      = quest.LocalizationKey;

        // Singular and plural keys share one argument list; only the localized pattern differs
        // between them.
        switch(key)
        {
            case "DESCRIPTION_QUEST_ACTIVATE_PROFIT_BOOST":
            case "DESCRIPTION_QUEST_ACTIVATE_PROFIT_BOOST_PLURAL":
                // The lineage name fills the second placeholder after the amount.
                return Localization.Format(key, amount, StringCache.DISPLAY_NAMES_LINEAGE_TYPE[quest.LineageType]);

            case "DESCRIPTION_QUEST_BUY_ANIMAL":
                return Localization.Format(key, StringCache.DISPLAY_NAMES_ANIMAL_TYPE[quest.AnimalType]);

            case "DESCRIPTION_QUEST_BUY_ANIMAL_CATEGORY":
                return Localization.Format(key, amount);

            case "DESCRIPTION_QUEST_BUY_ANIMAL_LOCATION":
            case "DESCRIPTION_QUEST_BUY_ANIMAL_LOCATION_PLURAL":
                // Names the habitat when the quest sets one, and otherwise falls back to the
                // lineage name.
                return Localization.Format(key, amount, quest.HabitatType != HabitatType.Invalid ? StringCache.DISPLAY_NAMES_HABITAT_TYPE[quest.HabitatType] : StringCache.DISPLAY_NAMES_LINEAGE_TYPE[quest.LineageType]);

            case "DESCRIPTION_QUEST_BUY_ANIMAL_TYPE":
                return Localization.Format(key, amount, StringCache.DISPLAY_NAMES_ANIMAL_TYPE[quest.AnimalType]);

            case "DESCRIPTION_QUEST_BUY_FESTIVAL_CRATE":
            case "DESCRIPTION_QUEST_BUY_FESTIVAL_CRATE_PLURAL":
                // Festival names come from the festival currently running, not from the quest's
                // own category.
                return Localization.Format(key, amount, StringCache.DISPLAY_NAMES_FESTIVAL_TYPE[FestivalManager.ActiveFestivalType]);

            case "DESCRIPTION_QUEST_BUY_FESTIVAL_CRATE_TIER":
            case "DESCRIPTION_QUEST_BUY_FESTIVAL_CRATE_TIER_PLURAL":
                // Arguments here are festival and then tier; the localized strings must use
                // placeholders in the same order.
                return Localization.Format(key, amount, StringCache.DISPLAY_NAMES_FESTIVAL_TYPE[FestivalManager.ActiveFestivalType], StringCache.DISPLAY_NAMES_TIER_TYPE[quest.TierType]);

            case "DESCRIPTION_QUEST_BUY_REWARD_CRATE":
            case "DESCRIPTION_QUEST_BUY_REWARD_CRATE_PLURAL":
                return Localization.Format(key, amount); // currency is hardcoded in strings currently - revisit if different currencies in future

            case "DESCRIPTION_QUEST_BUY_REWARD_CRATE_TIER":
            case "DESCRIPTION_QUEST_BUY_REWARD_CRATE_TIER_PLURAL":
                return Localization.Format(key, amount, StringCache.DISPLAY_NAMES_TIER_TYPE[quest.TierType]); // currency is hardcoded in strings currently - revisit if different currencies in future

            case "DESCRIPTION_QUEST_COLLECT_FESTIVAL_ANIMAL":
            case "DESCRIPTION_QUEST_COLLECT_FESTIVAL_ANIMAL_PLURAL":
                return Localization.Format(key, amount, StringCache.DISPLAY_NAMES_FESTIVAL_TYPE[FestivalManager.ActiveFestivalType]);

            case "DESCRIPTION_QUEST_COLLECT_FESTIVAL_ANIMAL_TIER":
            case "DESCRIPTION_QUEST_COLLECT_FESTIVAL_ANIMAL_TIER_PLURAL":
                // This pair passes tier before festival, the reverse of the crate-tier pair above.
                return Localization.Format(key, amount, StringCache.DISPLAY_NAMES_TIER_TYPE[quest.TierType], StringCache.DISPLAY_NAMES_FESTIVAL_TYPE[FestivalManager.ActiveFestivalType]);

            case "DESCRIPTION_QUEST_DOUBLE_LUCKY_EVENT":
            case "DESCRIPTION_QUEST_DOUBLE_LUCKY_EVENT_PLURAL":
                return Localization.Format(key, amount);

            case "DESCRIPTION_QUEST_EARN_ANIMAL":
            case "DESCRIPTION_QUEST_EARN_ANIMAL_PLURAL":
                return Localization.Format(key, amount);

            case "DESCRIPTION_QUEST_EARN_ANIMAL_TIER":
            case "DESCRIPTION_QUEST_EARN_ANIMAL_TIER_PLURAL":
                return Localization.Format(key, amount, StringCache.DISPLAY_NAMES_TIER_TYPE[quest.TierType]);

            case "DESCRIPTION_QUEST_EARN_CURRENCY_TYPE":
                return Localization.Format(key, amount, currency);

            case "DESCRIPTION_QUEST_EARN_EVENT_REWARDS":
            case "DESCRIPTION_QUEST_EARN_EVENT_REWARDS_PLURAL":
                return Localization.Format(key, amount, StringCache.DISPLAY_NAMES_VIDEO_EVENT[VideoEventManager.ActiveVideoEventType]);

            case "DESCRIPTION_QUEST_EARN_FESTIVAL_ANIMAL_ID":
                // Takes the name from the animal object in AnimalManager rather than from the
                // StringCache tables.
                return Localization.Format(key, AnimalManager.get_animal(quest.AnimalType).DisplayName);

            case "DESCRIPTION_QUEST_EARN_LUCKY_EVENT":
            case "DESCRIPTION_QUEST_EARN_LUCKY_EVENT_PLURAL":
            case "DESCRIPTION_QUEST_EARN_LUCKY_EVENT_CRIT":
            case "DESCRIPTION_QUEST_EARN_LUCKY_EVENT_CRIT_PLURAL":
            case "DESCRIPTION_QUEST_EARN_LUCKY_EVENT_MATURATION":
            case "DESCRIPTION_QUEST_EARN_LUCKY_EVENT_MATURATION_PLURAL":
                return Localization.Format(key, amount);

            case "DESCRIPTION_QUEST_ENROLL_TOURNAMENT":
                // Names only the lineage, with no amount.
                return Localization.Format(key, StringCache.DISPLAY_NAMES_LINEAGE_TYPE[quest.LineageType]);

            case "DESCRIPTION_QUEST_LEVEL_UP_ANIMAL":
            case "DESCRIPTION_QUEST_LEVEL_UP_ANIMAL_PLURAL":
                return Localization.Format(key, amount);

            case "DESCRIPTION_QUEST_LEVEL_UP_ANIMAL_LINEAGE":
                return Localization.Format(key, amount, StringCache.DISPLAY_NAMES_LINEAGE_TYPE[quest.LineageType]);

            case "DESCRIPTION_QUEST_LEVEL_UP_ANIMAL_RARITY":
                return Localization.Format(key, amount, StringCache.DISPLAY_NAMES_TIER_TYPE[quest.TierType]);

            case "DESCRIPTION_QUEST_SPIN_FORTUNE_WHEEL":
            case "DESCRIPTION_QUEST_SPIN_FORTUNE_WHEEL_PLURAL":
                return Localization.Format(key, amount);

            case "DESCRIPTION_QUEST_UPGRADE_ANIMAL":
                return Localization.Format(key, amount);

            case "DESCRIPTION_QUEST_UPGRADE_ANIMAL_TYPE":
                return Localization.Format(key, amount, StringCache.DISPLAY_NAMES_ANIMAL_TYPE[quest.AnimalType]);

            case "DESCRIPTION_QUEST_UPGRADE_PROFIT_BOOST":
            case "DESCRIPTION_QUEST_UPGRADE_PROFIT_BOOST_PLURAL":
                return Localization.Format(key, amount,StringCache.DISPLAY_NAMES_LINEAGE_TYPE[quest.LineageType]);

            default:
                // Keys without a case get no arguments, so a new key with placeholders needs its
                // own case above.
                return Localization.Get(key);
        }
    }
}
