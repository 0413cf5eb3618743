/// <summary>
/// What Metrics asks of every metrics adapter; MetricsAdapterBase implements it for the adapters
/// that forward events to an analytics service.
/// </summary>
public interface IMetricsAdapter
{
    void set_random_sampling_threshold(int threshold);

    void init(string advertising_id, bool new_player, bool test_mode);

    void track_event(MetricEventData event_data);
}
