/*
 * Icon widget that shows either an atlas sprite or a texture, resizes it to fit optional max width
 * and height, and passes new images and size limits on to an optional silhouette icon. The image
 * setters hide the object on empty input, show it on success and then call clamp. clamp resizes at
 * once, or, when the widget is anchored and active, defers clamp_size and keeps the pending handle
 * in m_wait_to_clamp_size.
 */
using UnityEngine;

/// <summary>
/// A flexible 2D widget icon that can optionally turn into a silhouette.
/// </summary>
public class WidgetIcon2D : WidgetBase
{
	[HideInInspector][SerializeField]
	private UISprite m_sprite;
	[HideInInspector][SerializeField]
	private UITexture m_texture;
	[SerializeField]
	private WidgetIcon2D m_silhouette;

	[SerializeField]
	private int m_max_width;
	[SerializeField]
	private int m_max_height;
	[SerializeField]
	private bool m_clamp_scale;

	private Transform m_center;
	private Coroutine m_wait_to_clamp_size;

	public Transform Center
	{
		get
		{
			// Created lazily as a child named Center, and moved to the sprite's local center on
			// every read so it follows size changes.
			if (m_center == null)
			{
				m_center = GameHelper.add_child<Transform>(this, "Center");
			}

			m_center.transform.localPosition = UIHelper.local_center(Sprite);
			return m_center;
		}
	}

	public bool IsAnchored
	{
		get
		{
			// The sprite takes precedence when both are assigned; with neither, the icon counts as
			// not anchored.
			if (m_sprite != null)
			{
				return m_sprite.isAnchored;
			}

			if (m_texture != null)
			{
				return m_texture.isAnchored;
			}

			return false;
		}
	}

	public int MaxWidth
	{
		get { return m_max_width; }

		set
		{
			// Each limit change re-runs clamp; a value of 0 or below means no limit on that axis.
			m_max_width = value;
			clamp();
		}
	}

	public int MaxHeight
	{
		get { return m_max_height; }

		set
		{
			m_max_height = value;
			clamp();
		}
	}

	public UISprite Sprite { get { return m_sprite; } }
	public string SpriteName { get { return m_sprite != null ? m_sprite.spriteName : string.Empty; } }

	public UITexture Texture { get { return m_texture; } }

	public string TextureName
	{
		get { return m_texture == null || m_texture.mainTexture == null ? string.Empty : m_texture.mainTexture.name; }
	}

	///
	/// WidgetBase implementation
	///
	public override void on_stop_all_coroutines()
	{
		base.on_stop_all_coroutines();

		// Drops the pending-clamp handle along with the base coroutine stop.
		m_wait_to_clamp_size = null;
	}

	///
	/// WidgetIcon2D methods
	///
	public void set_alpha(float alpha)
	{
		if (m_sprite != null)
		{
			m_sprite.alpha = alpha;
		}

		if (m_texture != null)
		{
			m_texture.alpha = alpha;
		}
	}

	public void set_color(Color color)
	{
		if (m_sprite != null)
		{
			m_sprite.color = color;
		}

		if (m_texture != null)
		{
			m_texture.color = color;
		}
	}

	// Note: All SetTexture & SetSprite calls MUST go through this!
	public bool set_sprite(string sprite_name, UIAtlas atlas = null)
	{
		// An empty name hides the icon; a missing sprite or atlas returns false without changing
		// visibility.
		if (string.IsNullOrEmpty(sprite_name))
		{
			NGUITools.SetActive(this, false);
			return false;
		}

		if (m_sprite == null || m_sprite.atlas == null)
		{
			return false;
		}

		// A given atlas replaces the current one before the lookup and stays even if the sprite is
		// not found.
		if (atlas != null)
		{
			m_sprite.atlas = atlas;
		}

		if (m_sprite.atlas.GetSprite(sprite_name) == null)
		{
			return false;
		}

		NGUITools.SetActive(this, true);
		m_sprite.spriteName = sprite_name;
		clamp();

		if (m_silhouette != null)
		{
			// Passes the same atlas argument, so with null the silhouette keeps its own atlas.
			m_silhouette.set_sprite(sprite_name, atlas);
		}

		return true;
	}

	public bool set_texture(string texture_name)
	{
		if (m_texture == null || string.IsNullOrEmpty(texture_name))
		{
			NGUITools.SetActive(this, false);
			return false;
		}

		Texture texture = ResourceManager.load_texture(texture_name);
		if (texture == null)
		{
			NGUITools.SetActive(this, false);
			return false;
		}

		m_texture.mainTexture = texture;

		NGUITools.SetActive(this, true);
		clamp();
		
		if (m_silhouette != null)
		{
			// Hands over the UITexture itself, so the silhouette copies its mainTexture.
			m_silhouette.set_texture(m_texture);
		}

		return true;
	}

	// Note: This is used for loading from a web URL.
	public bool set_texture(Texture texture)
	{
		if (m_texture == null || texture == null)
		{
			NGUITools.SetActive(this, false);
			return false;
		}

		// Activates before assigning, so a null mainTexture after assignment returns false with
		// the icon left visible.
		NGUITools.SetActive(this, true);
		m_texture.mainTexture = texture;
		if (m_texture.mainTexture == null)
		{
			return false;
		}

		clamp();

		if (m_silhouette != null)
		{
			m_silhouette.set_texture(texture);
		}

		return true;
	}

	public bool set_texture(UITexture texture)
	{
		if (m_texture == null || texture == null)
		{
			NGUITools.SetActive(this, false);
			return false;
		}

		NGUITools.SetActive(this, true);
		m_texture.mainTexture = texture.mainTexture;
		if (m_texture.mainTexture == null)
		{
			return false;
		}

		clamp();

		if (m_silhouette != null)
		{
			m_silhouette.set_texture(texture);
		}

		return true;
	}

	public void unload_texture()
	{
		if (m_texture == null)
		{
			return;
		}

		Texture texture = m_texture.mainTexture;
		m_texture.mainTexture = null;
		Resources.UnloadAsset(texture);
	}

	public void clamp()
	{
		// If we're anchored and active, wait a frame before clamping.
		if (IsAnchored && gameObject.activeInHierarchy)
		{
			TimeHelper.wait_to_call<WidgetIcon2D>(this, on_wait_to_clamp_size, ref m_wait_to_clamp_size, 0, false);
			return;
		}

		clamp_size();
	}

	private void clamp_size()
	{
		UIBasicSprite widget = null;
		if (m_sprite != null)
		{
			widget = m_sprite;
		}
		else if (m_texture != null)
		{
			widget = m_texture;
		}

		if (widget == null)
		{
			return;
		}

		// Free aspect plus pixel-perfect resets the widget to its native size, so scale always
		// applies to the source dimensions and not to the previous clamp.
		widget.keepAspectRatio = UIWidget.AspectRatioSource.Free;
		widget.MakePixelPerfect();

		float scale = 1.0f;

		if (m_max_width > 0)
		{
			scale = (float)m_max_width / (float)widget.width;
		}

		if (m_max_height > 0)
		{
			// Example: native 200x50 with max 100x40 gives min(100/200, 40/50) = 0.5, so 100x25;
			// with only max height 40 and native height 80, MaxValue drops out of the min and
			// scale is 0.5.
			scale = Mathf.Min(m_max_width > 0 ? scale : float.MaxValue, (float)m_max_height / (float)widget.height);
		}

		if (m_clamp_scale)
		{
			// Keeps scale at 1 or below, so small icons are never enlarged: max width 300 on a
			// 100-wide image gives 3, clamped to 1.
			scale = Mathf.Clamp01(scale);
		}

		widget.width  = Mathf.FloorToInt(widget.width  * scale);
		widget.height = Mathf.FloorToInt(widget.height * scale);

		if (m_silhouette != null)
		{
			// Each setter re-clamps the silhouette, so it is sized to the same limits.
			m_silhouette.MaxWidth = m_max_width;
			m_silhouette.MaxHeight = m_max_height;
		}
	}

	///
	/// Callbacks
	///
	private void on_wait_to_clamp_size()
	{
		m_wait_to_clamp_size = null;
		clamp_size();
	}
}
