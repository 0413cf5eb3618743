// Stand-in for the UI toolkit (NGUI): TweenAlpha, tweens the alpha of the widget or panel on its
// object (or a sprite renderer's colour, or the first widget below it).
using UnityEngine;

public class TweenAlpha : UITweener
{
	[Range(0f, 1f)] public float from = 1f;
	[Range(0f, 1f)] public float to = 1f;

	bool mCached = false;
	UIRect mRect;
	SpriteRenderer mSr;

	void Cache()
	{
		mCached = true;
		mRect = GetComponent<UIRect>();
		if (mRect == null) mSr = GetComponent<SpriteRenderer>();
		if (mRect == null && mSr == null) mRect = GetComponentInChildren<UIRect>();
	}

	/// <summary>The alpha being tweened.</summary>
	public float Value
	{
		get
		{
			if (!mCached) Cache();
			if (mRect != null) return mRect.alpha;
			if (mSr != null) return mSr.color.a;
			return 1f;
		}
		set
		{
			if (!mCached) Cache();
			if (mRect != null)
			{
				mRect.alpha = value;
			}
			else if (mSr != null)
			{
				Color c = mSr.color;
				c.a = value;
				mSr.color = c;
			}
		}
	}

	protected override void OnUpdate(float factor, bool isFinished) { Value = Mathf.Lerp(from, to, factor); }

	/// <summary>Tweens the object's alpha from its current value to the alpha.</summary>
	public static TweenAlpha Begin(GameObject go, float duration, float alpha, float delay = 0f)
	{
		TweenAlpha comp = UITweener.Begin<TweenAlpha>(go, duration, delay);
		comp.from = comp.Value;
		comp.to = alpha;

		if (duration <= 0f)
		{
			comp.Sample(1f, true);
			comp.enabled = false;
		}
		return comp;
	}

	public override void SetStartToCurrentValue() { from = Value; }
	public override void SetEndToCurrentValue() { to = Value; }
}
