using UnityEngine;


/// <summary>
/// MetricsAdapterBase - base class for all metrics adapters.
/// </summary>
public abstract class MetricsAdapterBase : ScriptableObject, IMetricsAdapter {

	/// <summary>
	/// Gets the name of the adapter as this will be displayed in the Metrics diagnostics strings.
	/// </summary>
	/// <value>The name of the adapter.</value>
	public virtual string AdapterName
	{
		get
		{
			return string.Empty;
		}
	}


	/// <summary>
	/// Sets the user identifier (distinct_id).
	/// </summary>
	/// <param name="user_id">User identifier.</param>
	public virtual void set_user_id(string user_id)
	{
	}


	/// <summary>
	/// Sets the random sampling threshold.
	/// </summary>
	/// <param name="threshold">Threshold.</param>
	public virtual void set_random_sampling_threshold(int threshold)
	{
	}
	
	
	/// <summary>
	/// Adapters receive the advertising id, whether the player is new and whether test mode is on.
	/// </summary>
	public abstract void init(
		string advertising_id,
		bool new_player,
		bool test_mode);
	
	
	public abstract void track_event(
		MetricEventData event_data);

	
	/// <summary>
	/// Lets an adapter report whether it can send an event right now.
	/// </summary>
	public abstract bool can_send_event();
}
