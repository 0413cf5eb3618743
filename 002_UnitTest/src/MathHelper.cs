using UnityEngine;

/// <summary>
/// Shared maths constants and small range and jitter helpers.
/// </summary>
public static class MathHelper
{
	public static readonly Vector3 VECTOR3_ZERO = Vector3.zero;
	public static readonly Vector3 VECTOR3_ONE = Vector3.one;
	public static readonly Quaternion QUATERNION_IDENTITY = Quaternion.identity;

	/// <summary>
	/// True for min &lt;= value &lt; max, the way an index is checked against a length.
	/// </summary>
	public static bool within(int value, int min, int max)
	{
		return value >= min && value < max;
	}

	/// <summary>
	/// True for min &lt;= value &lt;= max.
	/// </summary>
	public static bool within_inclusive(float value, float min, float max)
	{
		return value >= min && value <= max;
	}

	/// <summary>
	/// Moves the point by a random amount on each axis, up to the jitter's size either way.
	/// </summary>
	public static Vector3 jitter(Vector3 point, Vector3 jitter)
	{
		return new Vector3(
			point.x + Random.Range(-jitter.x, jitter.x),
			point.y + Random.Range(-jitter.y, jitter.y),
			point.z + Random.Range(-jitter.z, jitter.z));
	}
}
