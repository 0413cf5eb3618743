/// <summary>
/// A read-only integer weight plus a method to cache it.
/// </summary>
public interface IWeightedObject 
{
	int Weight { get; }
	void cache_weight();
}
