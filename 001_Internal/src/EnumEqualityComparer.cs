using System.Collections.Generic;

/// <summary>
/// Compares option values by their integer number. This keeps dictionary keys from going through
/// the default enum comparer. Kept as a struct so it carries no state.
/// </summary>
public struct EnumEqualityComparer<T> : IEqualityComparer<T> where T : struct
{
	/// <summary>
	/// One shared comparer for the dictionaries that key by T.
	/// </summary>
	public static readonly IEqualityComparer<T> m_instance = new EnumEqualityComparer<T>();

	private int to_int( T enum_value )
	{
		return EnumInt32ToInt.Convert<T>( enum_value );
	}
	
	public bool Equals( T enum_1, T enum_2 )
	{
		return to_int( enum_1 ) == to_int( enum_2 );
	}

	/// <summary>
	/// The number itself is the hash, so equal numbers always share a bucket.
	/// </summary>
	public int GetHashCode( T enum_value )
	{
		return to_int( enum_value );
	}
}
