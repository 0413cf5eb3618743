/*
 * Component with a serialized reference to a BezierPath that is hidden in the inspector and can be
 * set from code.
 */
using UnityEngine;

public class BezierControlPoint : MonoBehaviour
{
	public BezierPath BezierPath { get { return m_bezier_path; } set { m_bezier_path = value; } }

	[HideInInspector]
	[SerializeField] private BezierPath m_bezier_path;
}
