/*
 * Tap hint that tracks the HUD quick-buy widget and starts the quick-buy tutorial cooldown when
 * dismissed.
 */
using UnityEngine;

public class WidgetHintQuickBuy : WidgetHintTap
{
	[SerializeField]
	private float m_cooldown_duration;

	protected override Vector3 WorldPositionTarget
	{
		get { return HUD.Bottom.TransformWidgetQuickBuy.position; }
	}

	protected override void on_dismiss_start()
	{
		base.on_dismiss_start();

		TutorialQuickBuy_00.start_cooldown(m_cooldown_duration);
	}
}
