/// <summary>
/// Immutable record of a reward outcome: the provider, placement alias and placement id, whether it
/// came from an offer wall, the reward amount, an error message and extra data. The constructor
/// stores each argument unchanged in its readonly field.
/// </summary>
public struct RewardInfo
{
    public readonly string  m_provider_name;
    public readonly string  m_placement_alias;
    public readonly string  m_placement_id;
    public readonly bool    m_is_offerwall;
    public readonly int     m_reward_amount;
    public readonly string  m_error_message;
    public readonly string  m_additional_data;

    public RewardInfo(string provider_name, string placement_alias, string placement_id, bool is_offerwall, int reward_amount, string error_message, string additional_data)
    {
        m_provider_name     = provider_name;
        m_placement_alias   = placement_alias;
        m_placement_id      = placement_id;
        m_is_offerwall      = is_offerwall;
        m_reward_amount     = reward_amount;
        m_error_message     = error_message;
        m_additional_data   = additional_data;
    }
}
