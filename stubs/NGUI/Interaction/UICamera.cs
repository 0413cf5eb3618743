// Stand-in for the UI toolkit (NGUI): UICamera, which turns touches (the engine's touches and
// mouse, or UICamera.DebugTouch) into the toolkit's events: it finds the collider under the touch
// (highest widget depth first, inside the panels' clip regions), and sends OnPress, OnDrag*,
// OnDrop and OnClick to it, calling the static onPress/onClick/... delegates too.
using System.Collections.Generic;
using UnityEngine;

public class UICamera : MonoBehaviour
{
	public enum EventType
	{
		World_3D,
		UI_3D,
		World_2D,
		UI_2D,
	}

	public enum ClickNotification
	{
		None,
		Always,
		BasedOnDelta,
	}

	public delegate void VoidDelegate(GameObject go);
	public delegate void BoolDelegate(GameObject go, bool state);
	public delegate void VectorDelegate(GameObject go, Vector2 delta);
	public delegate void ObjectDelegate(GameObject go, GameObject obj);

	/// <summary>The state of one touch (or the mouse).</summary>
	public class MouseOrTouch
	{
		public Vector2 pos;
		public Vector2 lastPos;
		public Vector2 delta;
		public Vector2 totalDelta;

		public Camera pressedCam;

		public GameObject last;
		public GameObject current;
		public GameObject pressed;
		public GameObject dragged;

		public float pressTime = 0f;
		public ClickNotification clickNotification = ClickNotification.Always;
		public bool touchBegan = true;
		public bool pressStarted = false;
		public bool dragStarted = false;
	}

	/// <summary>The UI cameras, the one with the highest camera depth first; the first handles input.</summary>
	public static List<UICamera> list = new List<UICamera>();

	public EventType eventType = EventType.UI_3D;
	public LayerMask eventReceiverMask = -1;
	public float rangeDistance = -1f;
	public bool useMouse = true;
	public bool useTouch = true;
	public float mouseDragThreshold = 4f;
	public float mouseClickThreshold = 10f;
	public float touchDragThreshold = 40f;
	public float touchClickThreshold = 40f;

	/// <summary>Screen position of the last touch event.</summary>
	public static Vector2 lastEventPosition = Vector2.zero;

	public static UICamera current = null;
	public static Camera currentCamera = null;
	public static int currentTouchID = -100;
	public static MouseOrTouch currentTouch = null;
	public static GameObject hoveredObject;

	/// <summary>What the last Raycast hit.</summary>
	public static GameObject mRayHitObject;

	/// <summary>A simulated touch taken as the input while set (cleared after its release).</summary>
	public static DebugTouch DebugTouch;

	public static BoolDelegate onPress;
	public static BoolDelegate onSelect;
	public static VoidDelegate onClick;
	public static VoidDelegate onDragStart;
	public static VoidDelegate onDragEnd;
	public static ObjectDelegate onDrop;
	public static VectorDelegate onDrag;

	static GameObject mSelected;
	static readonly Dictionary<int, MouseOrTouch> mTouches = new Dictionary<int, MouseOrTouch>();
	static readonly MouseOrTouch mMouse = new MouseOrTouch();
	static DebugTouch mDebugPressed;
	static int mNotifying = 0;

	Camera mCam;

	public Camera cachedCamera { get { if (mCam == null) mCam = GetComponent<Camera>(); return mCam; } }

	/// <summary>The camera of the first UICamera.</summary>
	public static Camera mainCamera
	{
		get
		{
			UICamera mouse = list.Count > 0 ? list[0] : null;
			return mouse != null ? mouse.cachedCamera : null;
		}
	}

	/// <summary>The object that has the selection (focus); changing it sends OnSelect.</summary>
	public static GameObject selectedObject
	{
		get { return mSelected; }
		set
		{
			if (mSelected == value) return;
			GameObject old = mSelected;
			mSelected = value;
			if (old != null)
			{
				if (onSelect != null) onSelect(old, false);
				Notify(old, "OnSelect", false);
			}
			if (value != null)
			{
				if (onSelect != null) onSelect(value, true);
				Notify(value, "OnSelect", true);
			}
		}
	}

	public static bool IsHighlighted(GameObject go) { return go != null && hoveredObject == go; }

	/// <summary>Touches and mouse buttons now held down on something.</summary>
	public static int CountInputSources()
	{
		int count = 0;
		foreach (MouseOrTouch touch in mTouches.Values)
			if (touch.pressed != null) ++count;
		if (mMouse.pressed != null) ++count;
		return count;
	}

	/// <summary>The camera that draws the layer: a UI camera's first, else the main camera or any camera.</summary>
	public static Camera FindCameraForLayer(int layer)
	{
		int layerMask = 1 << layer;
		for (int i = 0; i < list.Count; ++i)
		{
			Camera cam = list[i].cachedCamera;
			if (cam != null && (cam.cullingMask & layerMask) != 0) return cam;
		}
		Camera main = Camera.main;
		if (main != null && (main.cullingMask & layerMask) != 0) return main;
		Camera[] cameras = Camera.allCameras;
		for (int i = 0; i < cameras.Length; ++i)
			if (cameras[i] != null && cameras[i].enabled && (cameras[i].cullingMask & layerMask) != 0) return cameras[i];
		return null;
	}

	/// <summary>Sends the message to the object (if active), as the toolkit's events are sent.</summary>
	public static void Notify(GameObject go, string funcName, object obj)
	{
		if (mNotifying > 10) return;
		if (go != null && go.activeInHierarchy)
		{
			++mNotifying;
			go.SendMessage(funcName, obj, SendMessageOptions.DontRequireReceiver);
			--mNotifying;
		}
	}

	/// <summary>Finds the object under the screen position; sets hoveredObject and mRayHitObject.</summary>
	public static bool Raycast(Vector3 inPos)
	{
		for (int i = 0; i < list.Count; ++i)
		{
			UICamera cam = list[i];
			if (cam == null || !cam.enabled || !cam.gameObject.activeInHierarchy) continue;

			Camera camera = cam.cachedCamera;
			if (camera == null) continue;

			Vector3 pos = camera.ScreenToViewportPoint(inPos);
			if (float.IsNaN(pos.x) || float.IsNaN(pos.y)) continue;
			if (pos.x < 0f || pos.x > 1f || pos.y < 0f || pos.y > 1f) continue;

			int mask = camera.cullingMask & (int)cam.eventReceiverMask;
			float dist = (cam.rangeDistance > 0f) ? cam.rangeDistance : float.MaxValue;
			bool ui = cam.eventType == EventType.UI_3D || cam.eventType == EventType.UI_2D;

			GameObject best = null;
			int bestDepth = int.MinValue;
			float bestDist = float.MaxValue;

			if (cam.eventType == EventType.World_3D || cam.eventType == EventType.UI_3D)
			{
				Ray ray = camera.ScreenPointToRay(inPos);
				// Every collider in the scene is found by a full search and tested against its
				// axis-aligned bounds box. NGUI's UICamera uses a physics raycast against the
				// collider's shape instead, so here a touch inside the box but outside a sphere or
				// a rotated collider still counts as a hit.
				foreach (Collider c in Object.FindObjectsOfType<Collider>())
				{
					if (c == null || !c.enabled) continue;
					GameObject go = c.gameObject;
					if (!go.activeInHierarchy || (mask & (1 << go.layer)) == 0) continue;
					float d;
					if (!IntersectRay(c.bounds, ray, out d) || d > dist) continue;
					Pick(go, ray.GetPoint(d), d, ui, ref best, ref bestDepth, ref bestDist);
				}
			}
			else
			{
				Vector3 world = camera.ScreenToWorldPoint(inPos);
				foreach (Collider2D c in Object.FindObjectsOfType<Collider2D>())
				{
					if (c == null || !c.enabled) continue;
					GameObject go = c.gameObject;
					if (!go.activeInHierarchy || (mask & (1 << go.layer)) == 0) continue;
					if (!c.OverlapPoint(world)) continue;
					Pick(go, new Vector3(world.x, world.y, go.transform.position.z), Mathf.Abs(go.transform.position.z - camera.transform.position.z), ui, ref best, ref bestDepth, ref bestDist);
				}
			}

			if (best != null)
			{
				currentCamera = camera;
				mRayHitObject = best;
				hoveredObject = best;
				return true;
			}
		}
		mRayHitObject = null;
		hoveredObject = null;
		return false;
	}

	/// <summary>Distance along the ray to the box (slab test); false when the ray misses it.</summary>
	static bool IntersectRay(Bounds b, Ray ray, out float distance)
	{
		float tmin = 0f;
		float tmax = float.MaxValue;
		Vector3 o = ray.origin;
		Vector3 d = ray.direction;
		Vector3 min = b.min;
		Vector3 max = b.max;
		distance = 0f;

		for (int axis = 0; axis < 3; ++axis)
		{
			float oa = axis == 0 ? o.x : (axis == 1 ? o.y : o.z);
			float da = axis == 0 ? d.x : (axis == 1 ? d.y : d.z);
			float mina = axis == 0 ? min.x : (axis == 1 ? min.y : min.z);
			float maxa = axis == 0 ? max.x : (axis == 1 ? max.y : max.z);

			if (Mathf.Abs(da) < 1e-8f)
			{
				if (oa < mina || oa > maxa) return false;
				continue;
			}
			float t1 = (mina - oa) / da;
			float t2 = (maxa - oa) / da;
			if (t1 > t2)
			{
				float tmp = t1;
				t1 = t2;
				t2 = tmp;
			}
			if (t1 > tmin) tmin = t1;
			if (t2 < tmax) tmax = t2;
			if (tmin > tmax) return false;
		}
		distance = tmin;
		return true;
	}

	static void Pick(GameObject go, Vector3 point, float distance, bool ui, ref GameObject best, ref int bestDepth, ref float bestDist)
	{
		int depth = 0;
		if (ui)
		{
			depth = CalculateRaycastDepth(go);
			if (depth == int.MaxValue || !IsVisible(point, go)) return;
		}
		if (best == null || depth > bestDepth || (depth == bestDepth && distance < bestDist))
		{
			best = go;
			bestDepth = depth;
			bestDist = distance;
		}
	}

	/// <summary>Widget depth used to order hits: the panel's depth × 1000 plus the widget's depth.</summary>
	static int CalculateRaycastDepth(GameObject go)
	{
		UIWidget w = go.GetComponent<UIWidget>();
		if (w != null) return RaycastDepth(w);

		UIWidget[] widgets = go.GetComponentsInChildren<UIWidget>();
		if (widgets.Length == 0) return 0;

		int depth = int.MaxValue;
		for (int i = 0; i < widgets.Length; ++i)
			if (widgets[i].enabled) depth = Mathf.Min(depth, RaycastDepth(widgets[i]));
		return depth;
	}

	static int RaycastDepth(UIWidget w)
	{
		UIPanel p = w.panel;
		return p != null ? p.depth * 1000 + w.depth : w.depth;
	}

	static bool IsVisible(Vector3 worldPoint, GameObject go)
	{
		Transform t = go.transform;
		while (t != null)
		{
			UIPanel panel = NGUITools.FindInParents<UIPanel>(t);
			if (panel == null) return true;
			if (!panel.IsVisible(worldPoint)) return false;
			t = panel.transform.parent;
		}
		return true;
	}

	void OnEnable()
	{
		if (!list.Contains(this)) list.Add(this);
		list.Sort(CompareFunc);
	}

	void OnDisable() { list.Remove(this); }

	static int CompareFunc(UICamera a, UICamera b)
	{
		float da = a.cachedCamera != null ? a.cachedCamera.depth : 0f;
		float db = b.cachedCamera != null ? b.cachedCamera.depth : 0f;
		return db.CompareTo(da);
	}

	void Update()
	{
		if (list.Count == 0 || list[0] != this) return;

		current = this;
		if (DebugTouch != null) ProcessDebugTouch();
		else
		{
			// Keyboard and controller input are not read at all, whereas NGUI's UICamera turns
			// them into key and navigation events.
			if (useTouch && Input.touchCount > 0) ProcessTouches();
			else if (useMouse) ProcessMouse();
		}
		current = null;
		currentTouch = null;
		currentTouchID = -100;
	}

	void ProcessDebugTouch()
	{
		DebugTouch dt = DebugTouch;
		MouseOrTouch touch = GetTouch(dt.fingerId);
		currentTouchID = dt.fingerId;

		bool pressed = mDebugPressed != dt;
		bool released = dt.phase == TouchPhase.Ended || dt.phase == TouchPhase.Canceled;
		if (pressed) mDebugPressed = dt;

		ProcessTouch(touch, dt.position, pressed, released, touchDragThreshold, touchClickThreshold);

		if (released)
		{
			mTouches.Remove(dt.fingerId);
			mDebugPressed = null;
			if (DebugTouch == dt) DebugTouch = null;
		}
	}

	void ProcessTouches()
	{
		for (int i = 0; i < Input.touchCount; ++i)
		{
			Touch input = Input.GetTouch(i);
			currentTouchID = input.fingerId;
			MouseOrTouch touch = GetTouch(input.fingerId);

			bool pressed = input.phase == TouchPhase.Began || touch.touchBegan;
			bool released = input.phase == TouchPhase.Canceled || input.phase == TouchPhase.Ended;
			touch.touchBegan = false;

			ProcessTouch(touch, input.position, pressed, released, touchDragThreshold, touchClickThreshold);

			if (released) mTouches.Remove(input.fingerId);
		}
	}

	/// <summary>
	/// Only the left button is read, and the method returns while no button is held. As a result,
	/// OnHover is never sent and hoveredObject changes only during presses. NGUI's UICamera also
	/// handles the right and middle buttons and sends hover events as the mouse moves.
	/// </summary>
	void ProcessMouse()
	{
		bool pressed = Input.GetMouseButtonDown(0);
		bool released = Input.GetMouseButtonUp(0);
		bool held = Input.GetMouseButton(0);
		if (!pressed && !released && !held) return;

		currentTouchID = -1;
		ProcessTouch(mMouse, Input.mousePosition, pressed, released, mouseDragThreshold, mouseClickThreshold);
	}

	static MouseOrTouch GetTouch(int id)
	{
		MouseOrTouch touch;
		if (!mTouches.TryGetValue(id, out touch))
		{
			touch = new MouseOrTouch();
			touch.pressTime = Time.unscaledTime;
			touch.touchBegan = true;
			mTouches.Add(id, touch);
		}
		return touch;
	}

	static void ProcessTouch(MouseOrTouch touch, Vector2 pos, bool pressed, bool released, float dragThreshold, float clickThreshold)
	{
		currentTouch = touch;
		touch.lastPos = touch.pos;
		touch.delta = pressed ? Vector2.zero : pos - touch.pos;
		touch.pos = pos;
		lastEventPosition = pos;

		Raycast(pos);
		touch.current = hoveredObject;

		if (pressed)
		{
			touch.pressStarted = true;
			touch.pressTime = Time.unscaledTime;
			touch.pressed = touch.current;
			touch.dragged = touch.current;
			touch.last = touch.current;
			touch.pressedCam = currentCamera;
			touch.clickNotification = ClickNotification.BasedOnDelta;
			touch.totalDelta = Vector2.zero;
			touch.dragStarted = false;

			if (onPress != null) onPress(touch.pressed, true);
			Notify(touch.pressed, "OnPress", true);

			if (touch.pressed != mSelected) selectedObject = touch.pressed;
		}
		else if (touch.pressed != null && touch.delta.sqrMagnitude > 0f)
		{
			touch.totalDelta += touch.delta;

			if (!touch.dragStarted && touch.totalDelta.magnitude > dragThreshold)
			{
				touch.dragStarted = true;
				if (onDragStart != null) onDragStart(touch.dragged);
				Notify(touch.dragged, "OnDragStart", null);
				Notify(touch.current, "OnDragOver", touch.dragged);
				touch.last = touch.current;
			}

			if (touch.dragStarted)
			{
				if (touch.last != touch.current)
				{
					Notify(touch.last, "OnDragOut", touch.dragged);
					Notify(touch.current, "OnDragOver", touch.dragged);
				}
				if (onDrag != null) onDrag(touch.dragged, touch.delta);
				Notify(touch.dragged, "OnDrag", touch.delta);
				touch.last = touch.current;

				if (touch.totalDelta.magnitude > clickThreshold) touch.clickNotification = ClickNotification.None;
			}
		}

		if (released)
		{
			touch.pressStarted = false;

			if (touch.pressed != null)
			{
				if (touch.dragStarted)
				{
					Notify(touch.last, "OnDragOut", touch.dragged);
					if (onDrop != null) onDrop(touch.current, touch.dragged);
					Notify(touch.current, "OnDrop", touch.dragged);
					if (onDragEnd != null) onDragEnd(touch.dragged);
					Notify(touch.dragged, "OnDragEnd", null);
				}

				if (onPress != null) onPress(touch.pressed, false);
				Notify(touch.pressed, "OnPress", false);

				// Only OnClick is sent on release. NGUI's UICamera also sends OnDoubleClick when a
				// second click follows soon after the first, which this stub never does.
				if (touch.pressed == touch.current && touch.clickNotification != ClickNotification.None)
				{
					if (onClick != null) onClick(touch.pressed);
					Notify(touch.pressed, "OnClick", null);
				}
			}
			touch.dragStarted = false;
			touch.pressed = null;
			touch.dragged = null;
		}
	}
}
