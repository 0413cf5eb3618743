// Stand-in for the UI toolkit (NGUI): UILabel, a widget showing text. The text and the settings
// are kept as set; no glyphs are laid out.
using System.Collections;
using UnityEngine;

public class UILabel : UIWidget
{
	[SerializeField] string mText = "";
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

	/// <summary>Colour of the shadow or outline.</summary>
	public Color effectColor
	{
		get { return mEffectColor; }
		set
		{
			if (mEffectColor != value)
			{
				mEffectColor = value;
				MarkAsChanged();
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
}
