using UnityEngine;

/// <summary>
/// A prompt tap hint with no arrow; bounce node & is dismissed on TutorialModal start.
/// </summary>
public abstract class WidgetHintTap : WidgetHint
{
	[SerializeField]
	private Transform m_transform_prompt;

	protected abstract Vector3 WorldPositionTarget { get; }

	///
	/// WidgetHintTap methods
	///
	void Update()
	{
		// An invalid target starts dismissal, but the prompt is still moved this frame, to the
		// invalid position.
		if (WorldPositionTarget == ZooHelper.VECTOR_INVALID)
		{
			dismiss(false);
		}

		m_transform_prompt.position = WorldPositionTarget;
	}
}
