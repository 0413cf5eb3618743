/*
 * Numeric and vector helpers for Unity code, mostly extension methods on float, double, Vector2,
 * Vector3 and Transform. They cover tolerance comparisons, rounding to integer multiples, angle
 * wrapping, 2D rotation and reflection, and int conversion that clamps out-of-range values to the
 * int limits. round_to_multiple builds on ceil_to_multiple and floor_to_multiple. The other
 * methods stand alone and share no state.
 */
using System;
using UnityEngine;

public static class MathHelperZoo
{
	private const double SECONDS_PER_MINUTE = 60d;
	private const double SECONDS_PER_HOUR = 3600d;

	#region Extension
	public static bool approximately( this float a, float b, float tolerance )
	{
		var diff = ( a > b ) ? ( a - b ) : ( b - a );
		// Taking Abs of the tolerance means a negative tolerance acts like its positive value.
		return Math.Abs( diff ) <= Math.Abs( tolerance );
	}


	public static bool approximately( this float a, double b, double tolerance )
	{
		var diff = ( a > b ) ? ( a - b ) : ( b - a );
		return Math.Abs( diff ) <= Math.Abs( tolerance );
	}


	public static bool approximately( this double a, double b, double tolerance )
	{
		var diff = ( a > b ) ? ( a - b ) : ( b - a );
		return Math.Abs( diff ) <= Math.Abs( tolerance );
	}


	public static bool approximately( this double? a, double? b, double tolerance )
	{
		// A null on either side gives false, even when both are null.
		if( !a.HasValue || !b.HasValue )
			return false;

		return a.Value.approximately( b.Value, tolerance );
	}


	public static bool approximately( this Vector3 a, Vector3 b )
	{
		// Each axis uses Unity's built-in small tolerance, so no tolerance can be passed in.
		return Mathf.Approximately( a.x, b.x ) && Mathf.Approximately( a.y, b.y ) && Mathf.Approximately( a.z, b.z );
	}


	public static bool is_zero( this double num )
	{
		// double.Epsilon is the smallest positive double, so this is in effect an exact zero test.
		return num.approximately( 0d, double.Epsilon );
	}


	public static double clamp( double value, double min, double max )
	{
		if( value < min )
			return min;
		else if( value > max )
			return max;
		return value;
	}


	public static float convert_360_degrees_to_180_degrees( float in_angle )
	{
		// C# % keeps the dividend's sign, so 270 becomes -90, 180 becomes -180, and -90 stays -90.
		var angle = in_angle % 360f;
		return ( angle < 180f ) ? angle : ( angle - 360f );
	}


	public static int get_exponent( this double num )
	{
		if( num == 0d )
			return 0;

		// For example, 1234.5 gives log10 ≈ 3.09, which floors to 3, and 0.05 gives ≈ -1.30, which
		// floors to -2.
		var exponent = Math.Floor( Math.Log10( Math.Abs( num ) ) );
		return (int)exponent;
	}


	public static double ceil_to_multiple( double value, int multiple )
	{
		var ceiling = Math.Ceiling( value );
		if( multiple == 0 )
			return ceiling;

		multiple = Mathf.Abs( multiple );
		if( ceiling == multiple )
			return ceiling;

		if( ( ceiling % multiple ) == 0 )
			return ceiling;

		// For example, value 7.2 with multiple 5 gives ceiling 8, then (floor(1.6) + 1) * 5 = 10.
		// Value -7.2 gives ceiling -7, then (floor(-1.4) + 1) * 5 = -5.
		return ( ( Math.Floor( ceiling / multiple ) + 1 ) * multiple );
	}


	public static void face_direction( this Transform transform, Vector2 direction )
	{
		var q = Quaternion.identity;
		// Turns +x onto the direction, and the result is set relative to the parent.
		q.SetFromToRotation( Vector3.right, direction );
		transform.localRotation = q;
	}


	public static double floor( this double value )
	{
		return Math.Floor( value );
	}


	public static double floor_abs( this double value )
	{
		return Math.Floor( Math.Abs( value ) );
	}


	public static double floor_to_multiple( double value, int multiple )
	{
		var ceiling = Math.Floor( value );
		if( multiple == 0 )
			return ceiling;

		multiple = Mathf.Abs( multiple );
		if( ceiling == multiple )
			return ceiling;

		if( ( ceiling % multiple ) == 0 )
			return ceiling;

		// For example, value 7.8 with multiple 5 gives floor 7, then floor(1.4) * 5 = 5.
		return ( Math.Floor( ceiling / multiple ) * multiple );
	}


	public static double max( double a, double b )
	{
		return ( a > b ) ? a : b;
	}


	public static double min( double a, double b )
	{
		return ( a < b ) ? a : b;
	}


	public static Vector2 nearest_axis( this Vector2 vector )
	{
		// When |x| equals |y|, y is kept and x is dropped. A zero vector comes back as zero.
		if( Mathf.Abs( vector.x ) > Math.Abs( vector.y ) )
			vector.y = 0f;
		else
			vector.x = 0f;

		return vector.normalized;
	}


	public static float random_biased_lerp( float from, float to, float power )
	{
		// Random.value lies in [0,1]. A power above 1 makes u^power smaller, which pushes the
		// result toward `to`.
		return Mathf.Lerp( from, to, ( 1 - Mathf.Pow( UnityEngine.Random.value, power ) ) );
	}


	public static double round_to_multiple( double value, int multiple )
	{
		if( multiple == 0 )
			return value;

		multiple = Math.Abs( multiple );

		var ceiling = ceil_to_multiple( value, multiple );
		var floor = floor_to_multiple( value, multiple );

		var diff_high = ceiling - value;
		var diff_low = value - floor;

		// A tie goes to the ceiling. For example, 12.5 with multiple 5 gives 15 and 10, both 2.5
		// away, so the result is 15.
		if( diff_high <= diff_low )
			return ceiling;
		else
			return floor;
	}


	public static Vector2 rotate( this Vector2 vector, float radians )
	{
		var c1 = Mathf.Cos( radians );
		var s1 = Mathf.Sin( radians );

		// New x is held in tx1 so that the new y is computed from the original x. This is a
		// counter-clockwise rotation.
		var tx1 = vector.x * c1 - vector.y * s1;
		vector.y = vector.x * s1 + vector.y * c1;
		vector.x = tx1;
		
		return vector;
	}


	public static Vector2 reflect( this Vector2 vector, Vector2 surface_normal )
	{
		// Only the normal is normalized, so the normal may have any length while the vector keeps
		// its magnitude.
		surface_normal.Normalize();
		return ( vector - 2 * Vector2.Dot( vector, surface_normal ) * surface_normal );
	}


	public static int to_int( this double num )
	{
		if( num == 0d )
			return 0;
		else if( num >= int.MaxValue )
			return int.MaxValue;
		else if( num <= int.MinValue )
			return int.MinValue;

		// Values in range are floored, not truncated, so -1.5 gives -2.
		return unchecked( (int)Math.Floor( num ) );
	}


	public static int to_int( this float num )
	{
		if( num == 0f )
			return 0;
		else if( num >= int.MaxValue )
			return int.MaxValue;
		else if( num <= int.MinValue )
			return int.MinValue;

		return unchecked( Mathf.FloorToInt( num ) );
	}
	#endregion


	#region API
	public static int wrap( int value, int min, int max )
	{
		// Both min and max are inclusive.
		var range_size = max - min + 1;

		if( value < min )
			value += range_size * ( ( min - value ) / range_size + 1 );

		return min + ( value - min ) % range_size;
	}
	#endregion
}
