// Stand-in for the engine's Transform: a real hierarchy (parent, ordered children) with local
// position, rotation and scale, and world values composed through the parents.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal Transform m_parent;
		internal readonly List<Transform> m_children = new List<Transform>();
		private Vector3 m_local_position = Vector3.zero;
		private Quaternion m_local_rotation = Quaternion.identity;
		private Vector3 m_local_scale = Vector3.one;

		internal Transform() {}

		public bool hasChanged { get; set; }

		// ---- hierarchy ----
		public Transform parent
		{
			get { return m_parent; }
			set { SetParent(value, true); }
		}

		public Transform root
		{
			get
			{
				Transform t = this;
				while (t.m_parent != null) t = t.m_parent;
				return t;
			}
		}

		public int childCount { get { return m_children.Count; } }

		public Transform GetChild(int index)
		{
			if (index < 0 || index >= m_children.Count) throw new UnityException("Transform child out of bounds");
			return m_children[index];
		}

		public void SetParent(Transform parent) { SetParent(parent, true); }

		public void SetParent(Transform parent, bool worldPositionStays)
		{
			if (parent == m_parent) return;
			if (parent != null && parent.IsChildOf(this))
			{
				Debug.LogError("Cannot make a transform a child of itself or of its own child.");
				return;
			}
			Vector3 world_position = position;
			Quaternion world_rotation = rotation;
			Vector3 world_scale = lossyScale;
			bool was_active = m_game_object.activeInHierarchy;

			if (m_parent != null) m_parent.m_children.Remove(this);
			m_parent = parent;
			if (parent != null)
			{
				parent.m_children.Add(this);
				m_game_object.m_scene_handle = parent.m_game_object.m_scene_handle;
			}

			if (worldPositionStays)
			{
				position = world_position;
				rotation = world_rotation;
				Vector3 p = parent != null ? parent.lossyScale : Vector3.one;
				m_local_scale = new Vector3(div(world_scale.x, p.x), div(world_scale.y, p.y), div(world_scale.z, p.z));
			}
			hasChanged = true;
			m_game_object.activation_changed(was_active);
			// Only OnTransformParentChanged is sent, and only to the moved subtree. Unity also
			// sends OnTransformChildrenChanged to the old parent and the new parent, which never
			// happens here.
			if (!EngineLoop.is_building)
			{
				foreach (MonoBehaviour b in GetComponentsInChildren<MonoBehaviour>(true))
				{
					if (b.m_awoken && !b.m_destroyed) Messages.call(b, "OnTransformParentChanged");
				}
			}
		}

		public bool IsChildOf(Transform parent)
		{
			for (Transform t = this; t != null; t = t.m_parent)
			{
				if (t == parent) return true;
			}
			return false;
		}

		/// <summary>A descendant by name, or by path "a/b/c" below this transform.</summary>
		public Transform Find(string n)
		{
			if (n == null) return null;
			Transform t = this;
			foreach (string part in n.Split('/'))
			{
				if (part.Length == 0) continue;
				Transform next = null;
				foreach (Transform child in t.m_children)
				{
					if (child.name == part) { next = child; break; }
				}
				if (next == null) return null;
				t = next;
			}
			return t;
		}

		/// <summary>
		/// Unity's enumerator walks the live child list by index, so detaching children inside a
		/// foreach skips every other child there. Loops that work here because of the copy can
		/// behave differently in the engine.
		/// </summary>
		public IEnumerator GetEnumerator()
		{
			// A copy, so callers may reparent or destroy children while they walk them.
			return m_children.ToArray().GetEnumerator();
		}

		// ---- local values ----
		public Vector3 localPosition
		{
			get { return m_local_position; }
			set { m_local_position = value; hasChanged = true; }
		}

		public Quaternion localRotation
		{
			get { return m_local_rotation; }
			set { m_local_rotation = value; hasChanged = true; }
		}

		public Vector3 localScale
		{
			get { return m_local_scale; }
			set { m_local_scale = value; hasChanged = true; }
		}

		public Vector3 localEulerAngles
		{
			get { return m_local_rotation.eulerAngles; }
			set { localRotation = Quaternion.Euler(value); }
		}

		// ---- world values ----
		public Vector3 position
		{
			get { return m_parent != null ? m_parent.TransformPoint(m_local_position) : m_local_position; }
			set { localPosition = m_parent != null ? m_parent.InverseTransformPoint(value) : value; }
		}

		public Quaternion rotation
		{
			get { return m_parent != null ? m_parent.rotation * m_local_rotation : m_local_rotation; }
			set { localRotation = m_parent != null ? Quaternion.Inverse(m_parent.rotation) * value : value; }
		}

		public Vector3 eulerAngles
		{
			get { return rotation.eulerAngles; }
			set { rotation = Quaternion.Euler(value); }
		}

		public Vector3 lossyScale
		{
			get { return m_parent != null ? Vector3.Scale(m_parent.lossyScale, m_local_scale) : m_local_scale; }
		}

		public Vector3 forward
		{
			get { return rotation * Vector3.forward; }
			set { rotation = Quaternion.LookRotation(value); }
		}

		public Vector3 up
		{
			get { return rotation * Vector3.up; }
			set { rotation = Quaternion.FromToRotation(Vector3.up, value); }
		}

		public Vector3 right
		{
			get { return rotation * Vector3.right; }
			set { rotation = Quaternion.FromToRotation(Vector3.right, value); }
		}

		// ---- conversions ----
		public Vector3 TransformPoint(Vector3 point)
		{
			// This scales by the combined lossyScale and then applies the world rotation. Under a
			// parent with non-uniform scale and a rotated child, the result differs from Unity,
			// which builds the world matrix from each level's scale and rotation in turn.
			// InverseTransformPoint below shares this simplification.
			return position + rotation * Vector3.Scale(lossyScale, point);
		}

		public Vector3 TransformPoint(float x, float y, float z) { return TransformPoint(new Vector3(x, y, z)); }

		public Vector3 InverseTransformPoint(Vector3 point)
		{
			Vector3 local = Quaternion.Inverse(rotation) * (point - position);
			Vector3 s = lossyScale;
			return new Vector3(div(local.x, s.x), div(local.y, s.y), div(local.z, s.z));
		}

		public Vector3 InverseTransformPoint(float x, float y, float z) { return InverseTransformPoint(new Vector3(x, y, z)); }

		public Vector3 TransformDirection(Vector3 direction) { return rotation * direction; }

		// ---- moves ----
		public void Translate(Vector3 translation) { Translate(translation, Space.Self); }

		public void Translate(Vector3 translation, Space relativeTo)
		{
			if (relativeTo == Space.World) position += translation;
			else position += TransformDirection(translation);
		}

		public void Translate(float x, float y, float z) { Translate(new Vector3(x, y, z), Space.Self); }
		public void Translate(float x, float y, float z, Space relativeTo) { Translate(new Vector3(x, y, z), relativeTo); }

		public void Rotate(Vector3 eulers) { Rotate(eulers, Space.Self); }

		public void Rotate(Vector3 eulers, Space relativeTo)
		{
			Quaternion q = Quaternion.Euler(eulers);
			if (relativeTo == Space.Self) localRotation = m_local_rotation * q;
			else rotation = q * rotation;
		}

		public void Rotate(float xAngle, float yAngle, float zAngle) { Rotate(new Vector3(xAngle, yAngle, zAngle), Space.Self); }
		public void Rotate(float xAngle, float yAngle, float zAngle, Space relativeTo) { Rotate(new Vector3(xAngle, yAngle, zAngle), relativeTo); }

		public void Rotate(Vector3 axis, float angle) { Rotate(axis, angle, Space.Self); }

		public void Rotate(Vector3 axis, float angle, Space relativeTo)
		{
			if (relativeTo == Space.Self) localRotation = m_local_rotation * Quaternion.AngleAxis(angle, axis);
			else rotation = Quaternion.AngleAxis(angle, axis) * rotation;
		}

		public void RotateAround(Vector3 point, Vector3 axis, float angle)
		{
			Quaternion q = Quaternion.AngleAxis(angle, axis);
			position = point + q * (position - point);
			rotation = q * rotation;
		}

		public void LookAt(Transform target) { LookAt(target.position, Vector3.up); }
		public void LookAt(Transform target, Vector3 worldUp) { LookAt(target.position, worldUp); }
		public void LookAt(Vector3 worldPosition) { LookAt(worldPosition, Vector3.up); }

		public void LookAt(Vector3 worldPosition, Vector3 worldUp)
		{
			Vector3 dir = worldPosition - position;
			if (dir.sqrMagnitude > 0f) rotation = Quaternion.LookRotation(dir, worldUp);
		}

		private static float div(float a, float b) { return b == 0f ? 0f : a / b; }
	}

	public enum Space
	{
		World = 0,
		Self = 1
	}
}
