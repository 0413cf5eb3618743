using UnityEngine;

/// <summary>
/// A behaviour whose coroutines are started through TimeHelper. Disabling it stops them all, and
/// on_stop_all_coroutines lets a subclass clear the Coroutine handles it keeps, since a stopped
/// routine never clears its own.
/// </summary>
public class CoroutineBehaviour : MonoBehaviour
{
	/// <summary>
	/// Runs after every routine of this behaviour has been stopped.
	/// </summary>
	public virtual void on_stop_all_coroutines()
	{
	}

	protected virtual void OnDisable()
	{
		TimeHelper.stop_all_coroutines(this);
	}
}
