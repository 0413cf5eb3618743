/// <summary>
/// What Metrics asks of every metrics adapter; MetricsAdapterBase implements it for the adapters
/// that forward events to an analytics service.
/// </summary>
public interface IMetricsAdapter
{
    /// <summary>
    /// Gets the name of the adapter as shown in the Metrics diagnostics strings.
    /// </summary>
    string AdapterName { get; }

    void set_user_id(string user_id);

    void set_random_sampling_threshold(int threshold);

    void init(string advertising_id, bool new_player, bool test_mode);

    void track_event(MetricEventData event_data);

    bool can_send_event();
}
