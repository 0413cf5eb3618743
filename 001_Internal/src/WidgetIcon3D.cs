using UnityEngine;

/// <summary>
/// Manages a 3D model to display as an icon.
/// </summary>
public class WidgetIcon3D : WidgetBase
{
	[SerializeField]
	private float m_rotation_speed;

	public float RotationSpeed { get { return m_rotation_speed; } set { m_rotation_speed = value; } }

	///
	/// WidgetIcon3D methods
	///
	public void init(GameObject obj)
	{
		clear();

		if (obj == null)
		{
			return;
		}

		GameHelper.add_child_to_parent(obj.transform, transform, false);
		// SetLayer applies the widget's layer to the object and its children.
		NGUITools.SetLayer(obj, gameObject.layer);

		// Match renderer sorting orders to prefab hierarchy.
		SpriteRenderer[] renderers = obj.GetComponentsInChildren<SpriteRenderer>();
		foreach (SpriteRenderer renderer in renderers)
		{
			// Subtracting count+1 shifts every renderer below 0 while keeping their relative
			// order. For example, three renderers at 0, 1 and 2 become -4, -3 and -2.
			renderer.sortingOrder -= (renderers.Length + 1);
		}
	}

	public void clear()
	{
		foreach (Transform child in transform)
		{
			// Destroy is deferred to the end of the frame, so the old children still exist while
			// init attaches the new object.
			Destroy(child.gameObject);
		}
	}

	///
	/// Event handlers
	///
	void Update()
	{
		if (m_rotation_speed != 0)
		{
			// The speed is in degrees per frame, not per second, so the rate varies with frame
			// rate.
			transform.Rotate(0.0f, m_rotation_speed, 0.0f);
		}
	}
}
