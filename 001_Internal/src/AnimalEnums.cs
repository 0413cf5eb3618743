/*
 * Provides shared empty arrays for the animal enums, and extension methods that join category or
 * type lists into one pipe-separated string of their cached enum names.
 */
using System.Collections.Generic;
using System.Text;

public static class AnimalEnums
{
	public static readonly AnimalCategory[] EMPTY_ANIMAL_CATEGTORY = new AnimalCategory[0];

	public static readonly AnimalType[] EMPTY_ANIMAL_TYPE = new AnimalType[0];

	public static string to_string(this AnimalCategory[] array)
	{
		// Null input and empty input both give an empty string.
		if (array.is_null_or_empty())
		{
			return string.Empty;
		}
		// The capacity assumes about ten characters per entry; the builder grows if the names are
		// longer.
		StringBuilder stringBuilder = new StringBuilder(array.Length * 10);
		for (int i = 0; i < array.Length; i++)
		{
			stringBuilder.Append(EnumCache.ANIMAL_CATEGORY[array[i]]);
			// The separator goes only between entries, so two entries give "first|second" with no
			// trailing pipe.
			if (i < array.Length - 1)
			{
				stringBuilder.Append('|');
			}
		}
		return stringBuilder.ToString();
	}

	public static string to_string(this IList<AnimalType> list)
	{
		if (list.is_null_or_empty())
		{
			return string.Empty;
		}
		StringBuilder stringBuilder = new StringBuilder(list.Count * 10);
		for (int i = 0; i < list.Count; i++)
		{
			stringBuilder.Append(EnumCache.ANIMAL_TYPE[list[i]]);
			if (i < list.Count - 1)
			{
				stringBuilder.Append('|');
			}
		}
		return stringBuilder.ToString();
	}
}
