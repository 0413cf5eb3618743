/*
 * Steps an enum value to the next declared one, wrapping to the first or staying put at the end.
 * Non-enums return unchanged.
 */
using System;

public static class EnumExtensions
{
	public static T get_next<T>(this T value, bool allow_cycling = true) where T : struct
	{
		if (!typeof(T).IsEnum) {
			return value;
		}
		
		T[] all_values = (T[])Enum.GetValues(value.GetType());
		int next_index = Array.IndexOf(all_values, value) + 1;
		return (all_values.is_index_valid(next_index) ? all_values[next_index] : (allow_cycling ? all_values[0] : value));
	}
}
