// Stand-in for the UI toolkit (NGUI): TweenColor, tweens the colour of the widget on the object
// (or a sprite renderer's colour, or the first widget below it).
using UnityEngine;

public class TweenColor : UITweener
{
	public Color from = Color.white;
	public Color to = Color.white;

	bool mCached = false;
	UIWidget mWidget;
	SpriteRenderer mSr;

	void Cache()
	{
		mCached = true;
		mWidget = GetComponent<UIWidget>();
		if (mWidget != null) return;
		mSr = GetComponent<SpriteRenderer>();
		if (mSr == null) mWidget = GetComponentInChildren<UIWidget>();
	}

	/// <summary>The colour being tweened.</summary>
	public Color value
	{
		get
		{
			if (!mCached) Cache();
			if (mWidget != null) return mWidget.color;
			if (mSr != null) return mSr.color;
			return Color.black;
		}
		set
		{
			if (!mCached) Cache();
			if (mWidget != null) mWidget.color = value;
			else if (mSr != null) mSr.color = value;
		}
	}

	protected override void OnUpdate(float factor, bool isFinished) { value = Color.Lerp(from, to, factor); }

	public override void SetStartToCurrentValue() { from = value; }
	public override void SetEndToCurrentValue() { to = value; }
}
