/*
 * Walks an exception's InnerException chain, either to its deepest link or to the first link
 * matching a type.
 */
using System;

public static class ExceptionExtensions
{
	public static Exception get_innermost_exception(this Exception ex)
	{
		Exception result = ex;
		while (result != null && result.InnerException != null) {
			result = result.InnerException;
		}
		return result;
	}

	public static T get_exception_of_type<T>(this Exception ex, bool exact_match = false) where T : Exception
	{
		// An exact match is "the_type" and an inexact match is anything derived from "the_type" type.
		var type = typeof(T);
		var current_ex = ex;
		while (current_ex != null) {
			bool is_exact_match = (exact_match 
				&& type == current_ex.GetType());
			// Inexact matching accepts T or any subclass, so asking for ArgumentException finds an
			// ArgumentNullException. Exact matching needs the very type, and a null start returns
			// null.
			bool is_inexact_match = (!exact_match 
				&& current_ex is T);
			if (is_exact_match || is_inexact_match) {
				return current_ex as T;
			}
			
			current_ex = current_ex.InnerException;
		}
		return default(T);
	}
}
