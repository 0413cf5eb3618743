/*
 * Gives points on an ellipse in the XY plane around Center: one full counter-clockwise turn as t
 * goes from 0 to 1, starting at RadiusX along X.
 */
using UnityEngine;

public class EllipsePath
{
    public Transform Center
    {
        get;
        set;
    }
    public float RadiusX
    {
        get;
        set;
    }
    public float RadiusY
    {
        get;
        set;
    }
    public float Perimeter
    {
        get
        {
            //approximation: wikipedia
            return (2 * Mathf.PI) * Mathf.Sqrt( ( RadiusX*RadiusX + RadiusY*RadiusY ) / 2f);
        }
    }
    public Vector3 evaluate(float t)
    {
        float radians = 2f * Mathf.PI * t;
        return (Center.position + new Vector3(RadiusX * Mathf.Cos(radians), RadiusY * Mathf.Sin(radians)));
    }
}
