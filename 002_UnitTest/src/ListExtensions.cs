using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// List and array helpers that treat a null source as empty rather than throwing.
/// </summary>
public static class ListExtensions
{
	//--------------------------------------------------------------------------------------------
	/// <summary>
	/// Adds the unique entry into the list.
	/// Returns indicates if it was added or not
	/// </summary>
	//--------------------------------------------------------------------------------------------
	public static bool add_unique<T>(this List<T> source, T item)
	{
		if(source == null) { return false; }
		
		// Contains uses the default equality comparer, so the cost is linear in the list size for
		// every add.
		if(source.Contains(item) == false)
		{
			source.Add(item);
			return true;
		}
		
		return false;
	}
	
	//--------------------------------------------------------------------------------------------
	/// <summary>
	/// Same as add_unique, if is_null_allowed is true, it will add the item to the list
	/// </summary>
	//--------------------------------------------------------------------------------------------
	public static bool add_unique<T>(this List<T> source, T item, bool is_null_allowed) where T : class
	{
		if(source == null) { return false; }
		if(item == null && is_null_allowed == false) { return false; }
		
		if(source.Contains(item) == false)
		{
			source.Add(item);
			return true;
		}
		
		return false;
	}
	
	//--------------------------------------------------------------------------------------------
	/// <summary>
	/// Adds the unique entry into a new array, if the entry is null, it is not added.
	/// Returns indicates if it was added or not
	/// </summary>
	//--------------------------------------------------------------------------------------------
	public static bool add_unique<T>(this T[] source, T item, ref T[] result, bool is_null_allowed = false) where T : class
	{
		if(source == null) { return false; }
		if(item == null && is_null_allowed == false) { return false; }
		// When this returns false, result is left untouched, so callers must not read it as the
		// new array.
		if(Array.IndexOf(source, item) != -1) { return false; }

		// since the item isn't found yet, add it to a new array

		int prev_size = source.Length;
		result = new T[prev_size + 1];

		Array.Copy(source, result, prev_size);
		result[prev_size] = item;
		
		return true;
	}
	//--------------------------------------------------------------------------------------------
	/// <summary>
	/// Adds the unique entries in an array into a list.
	/// Returns indicates if all the entries were added or not
	/// </summary>
	//--------------------------------------------------------------------------------------------
	public static bool add_unique<T>(this List<T> source, IList<T> items)
	{
		if(source == null || items == null) { return false; }
		
		for(int i = 0; i < items.Count; ++i)
		{
			// Stops at the first duplicate. Items before it stay added and items after it are
			// never tried.
			if(add_unique(source, items[i]) == false)
			{
				return false;
			}
		}
		
		return true;
	}
	
	//--------------------------------------------------------------------------------------------
	/// <summary>
	/// Adds the unique entries into the list, if the entry is null, it is not added.
	/// Returns indicates if all entries were added or not
	/// </summary>
	//--------------------------------------------------------------------------------------------
	public static bool add_unique<T>(this List<T> source, IList<T> items, bool is_null_allowed) where T : class
	{
		if(source == null || items == null) { return false; }
		
		for(int i = 0; i < items.Count; ++i)
		{
			if(add_unique(source, items[i], is_null_allowed) == false)
			{
				return false;
			}
		}
		
		return true;
	}
	
	//--------------------------------------------------------------------------------------------
	/// <summary>
	/// Returns a random entry within the list, null if the entry is null or the array is empty
	/// </summary>
	//--------------------------------------------------------------------------------------------
	public static T get_random_entry<T>(this IList<T> source)
	{
		if(source == null) { return default(T); }
		
		// Uses the default random identifier, because no system_identifier parameter is passed
		// through here.
		int random_index = source.get_random_index();
		if(source.is_index_valid(random_index) == true)
		{
			return source[random_index];
		}
		
		return default(T);
	}
	
	//--------------------------------------------------------------------------------------------
	/// <summary>
	/// Returns a random index within the list, -1 if the entry is null or the array is empty
	/// </summary>
	//--------------------------------------------------------------------------------------------
	public static int get_random_index<T>(this IList<T> source, string system_identifier = "")
	{
		if(!source.is_null_or_empty())
		{
			// The Count is passed as an exclusive bound, so this assumes RandomHelper.random
			// excludes its upper limit.
			return RandomHelper.random(0, source.Count, system_identifier);
		}
		
		return -1;
	}
	
	//--------------------------------------------------------------------------------------------
	/// <summary>
	/// Shuffles the contents of the list
	/// </summary>
	//--------------------------------------------------------------------------------------------
	public static void shuffle<T>(this IList<T> source, string system_identifier = "")
	{
		if(source == null) { return; }
		
		int n = source.Count;
		while(n > 1)
		{
			--n;
			
			// A Fisher–Yates shuffle. k is drawn from 0 to n inclusive, assuming an exclusive
			// upper bound. For example, with 3 items, n=2 picks k in 0..2.
			int k = RandomHelper.random(0, n+1, system_identifier);
			T val = source[k];
			source[k] = source[n];
			source[n] = val;
		}
	}
	
	//--------------------------------------------------------------------------------------------
	/// <summary>
	/// Returns the first entry in the list
	/// </summary>
	//--------------------------------------------------------------------------------------------
	public static T first<T>(this IList<T> source)
	{
		if(!source.is_null_or_empty())
		{
			T item = source[0];
			return item;
		}
		
		return default(T);
	}
	
	//--------------------------------------------------------------------------------------------
	/// <summary>
	/// Returns the last entry in the list
	/// </summary>
	//--------------------------------------------------------------------------------------------
	public static T last<T>(this IList<T> source)
	{
		if(!source.is_null_or_empty())
		{
			int index = source.Count - 1;
			T item = source[index];
			return item;
		}
		
		return default(T);
	}
	
	//--------------------------------------------------------------------------------------------
	/// <summary>
	/// Removes either the item at index or at the end of the list
	/// </summary>
	//--------------------------------------------------------------------------------------------
	public static T pop<T>(this IList<T> source, int index = -1)
	{
		if(source.is_null_or_empty())
		{
			return default(T);
		}

		// Any out-of-range index, including the default -1, pops the last element rather than
		// failing.
		if(!source.is_index_valid(index))
		{
			// last point
			index = source.Count - 1;
		}

		T item = source[index];
		source.RemoveAt(index);
		return item;
	}

	//--------------------------------------------------------------------------------------------
	/// <summary>
	/// Returns if the index is valid
	/// </summary>
	//--------------------------------------------------------------------------------------------
	public static bool is_index_valid<T>(this IList<T> source, int index)
	{
		// A null list is never valid, so the callers that rely on this return default(T) for it.
		return source != null ? (index >= 0 && index < source.Count) : false;
	}
	
	//--------------------------------------------------------------------------------------------
	/// <summary>
	/// Returns the value at the index, if the index is out of bounds, it returns the first or
	/// last point. If there is none, it returns default(T)
	/// </summary>
	//--------------------------------------------------------------------------------------------
	public static T clamped_value_or_default<T>(this IList<T> source, int index)
	{
		if(source.is_null_or_empty())
		{
			return default(T);
		}

		if(index < 0)
		{
			index = 0;
		}
		else if (index >= source.Count)
		{
			index = source.Count - 1;
		}

		return source[index];
	}

	//--------------------------------------------------------------------------------------------
	/// <summary>
	/// Returns the value at the index, if the index is out of bounds, it returns default(T)
	/// </summary>
	//--------------------------------------------------------------------------------------------
	public static T value_or_default<T>(this IList<T> source, int index)
	{
		if(source.is_index_valid(index))
		{
			return source[index];
		}
		
		return default(T);
	}
}
