/*
 * Adapts a comparison delegate to IComparer so it can be passed to sorting APIs. The delegate is
 * required, and every Compare call simply forwards to it.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// http://stackoverflow.com/questions/3309188/how-to-sort-a-listt-by-a-property-in-the-object
/// </summary>
public class FunctionalComparer<T> : IComparer<T>
{
	private Func<T, T, int> m_comparer;
	
	public FunctionalComparer(Func<T, T, int> comparer)
	{
		if (comparer == null) {
			throw new ArgumentNullException();
		}
		m_comparer = comparer;
	}

	public int Compare(T x, T y)
	{
		return m_comparer(x, y);
	}
	
	public static IComparer<T> Create(Func<T, T, int> comparer)
	{
		return new FunctionalComparer<T>(comparer);
	}
}
