/*
 * Orders ISortable items by weight, by display name or by unique ID, and breaks ties by falling
 * through Weight, then DisplayName, then UniqueID. The sort extensions on lists and arrays wrap
 * compare in a Comparison and swap its arguments for descending order. SortType.None leaves the
 * input as it is.
 */
using System;
using System.Collections.Generic;

public static class SortingHelper
{
	/// <summary>
	/// Returns 0 at once for equal items. When names are missing, or either item is not a
	/// DefinitionBase with a UniqueID, the result is 0 and the two count as equal. Example: weights
	/// 2 and 2 with names "Lion" and "Bear" put "Bear" first.
	/// </summary>
	public static int compare(ISortable a, ISortable b, SortType sort_type)
	{
		if (a.Equals(b))
		{
			return 0;
		}
		int num = 0;
		if (sort_type == SortType.Weight)
		{
			num = a.SortWeight.CompareTo(b.SortWeight);
			if (num == 0)
			{
				return SortingHelper.compare(a, b, SortType.DisplayName);
			}
		}
		else if (sort_type == SortType.DisplayName && a.DisplayName != null && b.DisplayName != null)
		{
			num = a.DisplayName.CompareTo(b.DisplayName);
			if (num == 0)
			{
				return SortingHelper.compare(a, b, SortType.UniqueID);
			}
		}
		else if (sort_type == SortType.UniqueID)
		{
			DefinitionBase definitionBase = a as DefinitionBase;
			DefinitionBase definitionBase2 = b as DefinitionBase;
			if (definitionBase != null && definitionBase2 != null && definitionBase.UniqueID != null && definitionBase2.UniqueID != null)
			{
				num = definitionBase.UniqueID.CompareTo(definitionBase2.UniqueID);
			}
		}
		return num;
	}

	public static void sort<T>(this List<T> source, SortType sort_type, bool ascending = true) where T : ISortable
	{
		if (sort_type == SortType.None)
		{
			return;
		}
		if (ascending)
		{
			source.Sort(new Comparison<T>(delegate(T x, T y)
			{
				return SortingHelper.compare(x, y, sort_type);
			}));
		}
		else
		{
			// Swapping the arguments reverses the tie-breakers as well, so equal weights are then
			// ordered by descending name.
			source.Sort(new Comparison<T>(delegate(T x, T y)
			{
				return SortingHelper.compare(y, x, sort_type);
			}));
		}
	}

	public static void sort<T>(this T[] source, SortType sort_type, bool ascending = true) where T : ISortable
	{
		if (sort_type == SortType.None)
		{
			return;
		}
		if (ascending)
		{
			Array.Sort<T>(source, new Comparison<T>(delegate(T x, T y)
			{
				return SortingHelper.compare(x, y, sort_type);
			}));
		}
		else
		{
			Array.Sort<T>(source, new Comparison<T>(delegate(T x, T y)
			{
				return SortingHelper.compare(y, x, sort_type);
			}));
		}
	}

	/// <summary>
	/// A shared empty array that callers can return instead of allocating a new one.
	/// </summary>
	public static readonly ISortable[] EMPTY_ARRAY = new ISortable[0];
}
