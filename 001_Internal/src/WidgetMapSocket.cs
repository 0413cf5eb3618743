/*
 * Abstract base for map widgets: it exposes inspector-assigned attach points and a collider for 2D
 * hit tests, and lazily resolves a screen map, its render target and 2D transform, and a parent
 * scroll view into static caches that every socket shares.
 */
using UnityEngine;

public abstract class WidgetMapSocket : WidgetBase
{
	/////////////인스펙터에서 처리하는 것들/////////////////////
	[SerializeField] private Transform m_attach_point_widget = null;
	[SerializeField] private Transform m_attach_point_world_object = null;
	/////////////인스펙터에서 처리하는 것들/////////////////////


	///////////////static 변수/////////////////
	static private RenderQueueTarget s_render_target = null;
	static private ScreenMap s_screen_map = null;
	static private UIScrollView s_scroll_view = null;
	static private Transform s_transform_2D = null;
	///////////////static 변수/////////////////

	[HideInInspector][SerializeField] protected BoxCollider m_collider;

	////////////프로퍼티들 시작/////////////////
	public Transform AttachPointWidget
	{
		get
		{
			return m_attach_point_widget;
		}
	}

	public Transform AttachPointWorldObject
	{
		get
		{
			return m_attach_point_world_object;
		}
	}

	public Bounds Bounds
	{
		get
		{
			return m_collider.bounds;
		}
	}

	public Vector3 Center
	{
		get
		{
			return m_collider.bounds.center;
		}
	}

	public virtual RenderQueueTarget RenderTarget
	{
		get
		{
			// The lookup repeats on each access while it yields null; once non-null, the cached
			// value is returned unchanged.
			if (s_render_target == null)
			{
				s_render_target = this.ScreenMap != null ? this.ScreenMap.RenderTarget : null;
			}

			return s_render_target;
		}
	}

	protected Transform AttachPoint2D
	{
		get
		{
			if (s_transform_2D == null)
			{
				s_transform_2D = this.ScreenMap != null ? this.ScreenMap.Transform2D : null;
			}

			return s_transform_2D;
		}
	}

	protected UIScrollView ScrollView
	{
		get
		{
			if (s_scroll_view == null)
			{
				// Searched from this instance's parents, so whichever socket first finds one sets
				// it for all.
				s_scroll_view = NGUITools.FindInParents<UIScrollView>(transform);
			}

			return s_scroll_view;
		}
	}

	private ScreenMap ScreenMap
	{
		get
		{
			if (s_screen_map == null)
			{
				s_screen_map = get_ui_base<ScreenMap>();
			}

			return s_screen_map;
		}
	}
	////////////프로퍼티들 끝/////////////////
	
	public bool is_intersecting(Bounds bounds)
	{
		return UIHelper.contains_2D(m_collider, bounds);
	}

	public bool is_intersecting(Vector3 point)
	{
		// The cast to Vector2 drops z, so only x and y are tested.
		return UIHelper.contains_2D(m_collider, (Vector2)point);
	}

	protected override void Awake()
	{
		base.Awake();

		// Fills the shared screen map cache at creation, so later property reads reuse it.
		if (s_screen_map == null)
		{
			s_screen_map = get_ui_base<ScreenMap>();
		}
	}

	public abstract void on_click();
}
