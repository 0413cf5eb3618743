// Stand-in for the UI toolkit (NGUI): UIRoot, the top of a UI. It scales itself so that its
// manualHeight UI units fill the camera's height (2 world units), as the toolkit does.
using System.Collections.Generic;
using UnityEngine;

public class UIRoot : MonoBehaviour
{
	public static List<UIRoot> list = new List<UIRoot>();

	/// <summary>Height of the screen in UI units.</summary>
	public int manualHeight = 720;

	public int activeHeight { get { return Mathf.Max(2, manualHeight); } }

	void OnEnable() { list.Add(this); }

	void OnDisable() { list.Remove(this); }

	void Start() { UpdateScale(); }

	void Update() { UpdateScale(); }

	public void UpdateScale()
	{
		float size = 2f / activeHeight;
		Vector3 ls = transform.localScale;
		if (!(Mathf.Abs(ls.x - size) <= float.Epsilon) || !(Mathf.Abs(ls.y - size) <= float.Epsilon) || !(Mathf.Abs(ls.z - size) <= float.Epsilon))
			transform.localScale = new Vector3(size, size, size);
	}
}
