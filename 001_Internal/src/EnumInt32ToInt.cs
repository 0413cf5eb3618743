using System.Runtime.CompilerServices;

/// <summary>
/// Reads the number of an option value without boxing it, for enums stored as Int32. Other
/// sizes go through the boxing conversion.
/// </summary>
public static class EnumInt32ToInt
{
	public static int Convert<T>(T enum_value) where T : struct
	{
		if (Unsafe.SizeOf<T>() == sizeof(int))
		{
			return Unsafe.As<T, int>(ref enum_value);
		}

		return System.Convert.ToInt32(enum_value);
	}
}
