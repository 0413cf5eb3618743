/*
 * Lazy enumeration helpers: one re-yields a sequence so callers see only an iterator, and the
 * other streams all but the last item.
 */
using System.Collections.Generic;

/// <summary>
/// http://stackoverflow.com/questions/4461678/how-to-copy-ienumerable-to-a-list
/// </summary>
public static class EnumerableExtensions
{
	public static IEnumerable<T> create_pure_enumerable<T>(this IEnumerable<T> source)
	{
		foreach (var item in source) {
			yield return item;
		}
	}
	
	public static IEnumerable<T> create_pure_enumerable<T>(params T[] source)
	{
		return source.create_pure_enumerable();
	}

	/// <summary>
	/// Enumerates the source excluding the most last element.
	/// 
	/// http://stackoverflow.com/questions/13981210/linq-select-all-except-last-n-elements
	/// </summary>
	public static IEnumerable<T> without_last<T>(this IEnumerable<T> source)
	{
		if (source == null) {
			yield break;
		}
		
		using (var e = source.GetEnumerator()) {
			// Holds each item back one step and yields it only once another follows, so the last
			// is never yielded. Empty or one-item sources yield nothing.
			if (e.MoveNext()) {
				T value = e.Current;
				while (e.MoveNext()) {
					yield return value;
					value = e.Current;
				}
			}
		}
	}
}
