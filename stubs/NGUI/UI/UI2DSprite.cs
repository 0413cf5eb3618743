// Stand-in for the UI toolkit (NGUI): UI2DSprite, a widget showing an engine Sprite.
using UnityEngine;

public class UI2DSprite : UIBasicSprite
{
	[SerializeField] Sprite mSprite;
	[SerializeField] Material mMat;

	public Sprite sprite2D
	{
		get { return mSprite; }
		set
		{
			if (mSprite != value)
			{
				mSprite = value;
				MarkAsChanged();
			}
		}
	}

	public override Material material
	{
		get { return mMat; }
		set { mMat = value; }
	}

	public override Texture mainTexture
	{
		get { return mSprite != null ? mSprite.texture : (mMat != null ? mMat.mainTexture : null); }
		set { }
	}

	/// <summary>Sizes the widget to its sprite's rectangle.</summary>
	public override void MakePixelPerfect()
	{
		base.MakePixelPerfect();
		if (mSprite != null) set_pixel_size(Mathf.RoundToInt(mSprite.rect.width), Mathf.RoundToInt(mSprite.rect.height));
	}
}
