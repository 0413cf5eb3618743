/*
 * Timed popup that grants the Facebook login reward through PopupManager when it starts to close.
 */
using System;

[Serializable]
public class PopupFacebookConnected : PopupTimed
{
	protected override void on_dismiss_start()
	{
		base.on_dismiss_start();
		// Add the user's reward
		PopupManager.handle_reward(FacebookRewardManager.LoginReward, false, UISource.PopupFacebookConnected);
	}
}
