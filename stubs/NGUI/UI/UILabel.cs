// Stand-in for the UI toolkit (NGUI): UILabel, a widget showing text. The text and the settings
// are kept as set; no glyphs are laid out.
using System.Collections;
using UnityEngine;

public class UILabel : UIWidget
{
	public enum Effect
	{
		None,
		Shadow,
		Outline,
		Outline8,
	}

	public enum Overflow
	{
		ShrinkContent,
		ClampContent,
		ResizeFreely,
		ResizeHeight,
	}

	[SerializeField] string mText = "";
	[SerializeField] int mFontSize = 16;
	[SerializeField] Overflow mOverflow = Overflow.ShrinkContent;
	[SerializeField] Effect mEffectStyle = Effect.None;
	[SerializeField] Color mEffectColor = Color.black;

	Coroutine m_coroutine_incrementing;

	public string text
	{
		get { return mText; }
		set
		{
			if (mText == value) return;
			mText = value ?? "";
			MarkAsChanged();
		}
	}

	public int fontSize
	{
		get { return mFontSize; }
		set
		{
			value = Mathf.Clamp(value, 0, 256);
			if (mFontSize != value)
			{
				mFontSize = value;
				MarkAsChanged();
			}
		}
	}

	public Overflow overflowMethod
	{
		get { return mOverflow; }
		set
		{
			if (mOverflow != value)
			{
				mOverflow = value;
				MarkAsChanged();
			}
		}
	}

	public Effect effectStyle
	{
		get { return mEffectStyle; }
		set
		{
			if (mEffectStyle != value)
			{
				mEffectStyle = value;
				MarkAsChanged();
			}
		}
	}

	public Color effectColor
	{
		get { return mEffectColor; }
		set
		{
			if (mEffectColor != value)
			{
				mEffectColor = value;
				if (mEffectStyle != Effect.None) MarkAsChanged();
			}
		}
	}

	/// <summary>Runs the routine that counts the label's text up or down, replacing one still running.</summary>
	public void start_incrementing(IEnumerator routine)
	{
		stop_incrementing();
		if (routine != null) m_coroutine_incrementing = StartCoroutine(routine);
	}

	/// <summary>Stops the counting routine, leaving the text where it is.</summary>
	public void stop_incrementing()
	{
		if (m_coroutine_incrementing != null)
		{
			StopCoroutine(m_coroutine_incrementing);
			m_coroutine_incrementing = null;
		}
	}

	protected override void OnDisable()
	{
		m_coroutine_incrementing = null;
		base.OnDisable();
	}
}
