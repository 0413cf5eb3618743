/*
 * Treats a null reference and a zero-count collection alike as empty.
 */
using System;
using System.Collections.Generic;

public static class CollectionExtensions
{
	public static bool is_null_or_empty<T>(this ICollection<T> source)
	{
		return (source == null || source.Count <= 0);
	}
}
