using System.Collections.Generic;

/// <summary>
/// Weighted random picks over lists of IWeightedObject. An entry is picked with a chance of its
/// Weight over the total weight; entries of weight zero or less are never picked.
/// </summary>
public static class WeightedObjectHelper
{
	/// <summary>
	/// Recomputes the cached weight of every entry.
	/// </summary>
	public static void cache_weights<T>(IList<T> list) where T : IWeightedObject
	{
		if (list == null)
		{
			return;
		}

		for (int i = 0; i < list.Count; i++)
		{
			if (list[i] != null)
			{
				list[i].cache_weight();
			}
		}
	}

	/// <summary>
	/// The sum of the positive weights, cached afresh first, since an entry's weight follows the
	/// game's state.
	/// </summary>
	public static int get_total_weight<T>(this IList<T> list) where T : IWeightedObject
	{
		if (list == null)
		{
			return 0;
		}

		cache_weights(list);
		int total = 0;
		for (int i = 0; i < list.Count; i++)
		{
			if (list[i] != null && list[i].Weight > 0)
			{
				total += list[i].Weight;
			}
		}
		return total;
	}

	/// <summary>
	/// Returns the default (null) when the list is empty or its total weight is zero.
	/// </summary>
	public static T get_random_weighted_entry<T>(this IList<T> list) where T : IWeightedObject
	{
		int total = get_total_weight(list);
		if (total <= 0)
		{
			return default(T);
		}

		// A roll in [0, total) lands in the span of exactly one entry.
		int roll = RandomHelper.random(0, total);
		for (int i = 0; i < list.Count; i++)
		{
			if (list[i] == null || list[i].Weight <= 0)
			{
				continue;
			}

			roll -= list[i].Weight;
			if (roll < 0)
			{
				return list[i];
			}
		}

		return default(T);
	}
}
