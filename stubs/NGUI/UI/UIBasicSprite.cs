// Stand-in for the UI toolkit (NGUI): UIBasicSprite, the common base of sprites and textures
// (type, fill amount). No geometry is generated.
using UnityEngine;

public abstract class UIBasicSprite : UIWidget
{
	public enum Type
	{
		Simple,
		Sliced,
		Tiled,
		Filled,
		Advanced,
	}

	[SerializeField] protected Type mType = Type.Simple;
	[SerializeField, Range(0f, 1f)] protected float mFillAmount = 1.0f;

	public virtual Type type
	{
		get { return mType; }
		set { if (mType != value) { mType = value; MarkAsChanged(); } }
	}

	/// <summary>Amount of the sprite shown when filled, from 0 to 1.</summary>
	public float fillAmount
	{
		get { return mFillAmount; }
		set
		{
			float val = Mathf.Clamp01(value);
			if (mFillAmount != val)
			{
				mFillAmount = val;
				MarkAsChanged();
			}
		}
	}

	/// <summary>MakePixelPerfect's size: the picture's pixel size, each side rounded up to even.</summary>
	protected void set_pixel_size(int w, int h)
	{
		if ((w & 1) == 1) ++w;
		if ((h & 1) == 1) ++h;
		width = w;
		height = h;
	}
}
