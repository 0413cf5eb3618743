// Stand-in for the UI toolkit (NGUI): UIDragDropItem, the marker of an object that can be dragged.
// The game moves the object itself; the item keeps whether it is interactable and its collider.
using UnityEngine;

public class UIDragDropItem : MonoBehaviour
{
	/// <summary>Whether the item can be picked up.</summary>
	public bool interactable = true;

	[System.NonSerialized] protected Collider mCollider;
	[System.NonSerialized] protected Collider2D mCollider2D;

	protected virtual void Start() { on_collider_changed(); }

	/// <summary>Reads the object's collider again after the object changed it.</summary>
	public void on_collider_changed()
	{
		mCollider = GetComponent<Collider>();
		mCollider2D = GetComponent<Collider2D>();
	}
}
