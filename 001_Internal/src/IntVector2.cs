/*
 * A serializable, mutable pair of integer coordinates.
 */
using UnityEngine;

[System.Serializable]
public class IntVector2
{
	[SerializeField] private int m_x;
	[SerializeField] private int m_y;
	public int X
	{
		get { return m_x; }
		set { m_x = value; }
	}
	public int Y
	{
		get { return m_y; }
		set { m_y = value; }
	}
	
	public IntVector2(int x, int y)
	{
		m_x = x;
		m_y = y;
	}
	public IntVector2(IntVector2 other)
	{
		m_x = other.X;
		m_y = other.Y;
	}
	
	/// <summary>
    /// Equality by x and y co-ordinates.
    /// </summary>
    public bool Equals(IntVector2 other)
    {
        // This overload does not override object.Equals, and GetHashCode is not overridden, so ==
        // and hash collections still compare by reference.
        return other != null && X == other.X && Y == other.Y;
    }
}
