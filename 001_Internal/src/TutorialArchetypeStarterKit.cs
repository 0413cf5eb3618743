using UnityEngine;

/// <summary>
/// First step of the starter-kit chain; back dismisses it. The step that followed its dismissal,
/// the TutorialRewardCrates_01 copy below, is left out of the build.
/// </summary>
public class TutorialArchetypeStarterKit : TutorialBase
{
	//==================================================
	//tutorial specifics
	//==================================================

	public override bool navigate_backwards()
	{
		// Back dismisses rather than being ignored, so the dismiss event still fires and the next
		// step in the chain is shown.
		dismiss(UISource.NavigateBackwards);

		return true;
	}
}

// TutorialRewardCrates_01 is built from its own file, TutorialRewardCrates_01.cs: the step shown after
// TutorialRewardCrates_00 that leads to the reward crates screen, where 02 follows. This copy stays out of the build.
#if false
/// <summary>
/// Grants the starter reward. Chained after TutorialArchetypeStarterKit through the shared
/// tutorial-dismiss event.
/// </summary>
public class TutorialRewardCrates_01 : TutorialBase
{
	//==================================================
	//fields
	//==================================================

	[SerializeField] private UnityEngine.Transform m_flyoff_origin;

	//==================================================
	//at execution
	//==================================================

	public static void register()
	{
		// Unlike the later steps, this registers without checking is_complete, so it subscribes
		// every time register runs.
		TutorialBase.on_tutorial_dismiss_event += on_tutorial_dismiss_listener;
	}

	//==================================================
	//tutorial specifics
	//==================================================

	public void on_button_click()
	{
		// Input is disabled first so a second click during the flyoff cannot grant or dismiss
		// twice.
		disable_input((MonoBehaviour)this);
		// Marked skipped before the flyoff so the step counts as done even if the dismiss wait is
		// interrupted.
		TutorialManager.skip<TutorialRewardCrates_01>();

		//show flyoffs
		ProductRewardCrate product = ProductManager.get_first<ProductRewardCrate>();
		// With no reward-crate product, an empty array is passed and the flyoff shows nothing; its
		// returned length is what sets the dismiss delay.
		CurrencyDelta[] rewards = product != null ? product.ProductDetails.RewardsArray : new CurrencyDelta[]{};
		float length = FlyoffManager.show_reward_currencies((MonoBehaviour)this, rewards, 0.0f, this.m_flyoff_origin);


		//mark persisitent
		UINavigation.STARTER_PACK_USED = true;

		// Dismissal waits for the flyoff length so the next step does not appear over the running
		// animation.
		wait_to_dismiss(length, UISource.TutorialButton);
	}

	/// <summary>
	/// Static listener: it lives across tutorial instances and unsubscribes itself once the
	/// triggering step is seen.
	/// </summary>
	private static void on_tutorial_dismiss_listener(TutorialBase tutorial)
	{
		if (tutorial is TutorialArchetypeStarterKit)
		{
			unsubscribe_and_show();
		}
	}

	private static void unsubscribe_and_show()
	{
		// Unsubscribing before show keeps a later dismiss of the same predecessor from showing
		// this step again.
		TutorialBase.on_tutorial_dismiss_event -= on_tutorial_dismiss_listener;

		TutorialManager.show<TutorialRewardCrates_01>();
	}
}
#endif

/// <summary>
/// Highlights the crate display on the reward-crates screen; shown after TutorialRewardCrates_01 is
/// dismissed.
/// </summary>
public class TutorialRewardCrates_02 : TutorialInteractionHighlight
{
	public static void register()
	{
		// Completed steps never subscribe, so the chain cannot restart from here on a later
		// launch.
		if (TutorialManager.is_complete<TutorialRewardCrates_02>())
		{
			return;
		}

		TutorialBase.on_tutorial_dismiss_event += on_tutorial_dismiss_listener;
	}

	protected override Transform get_widget_transform()
	{
		ScreenRewardCrates screen_reward_crates = ScreenManager.get<ScreenRewardCrates>();
		// Null when the reward-crates screen is not open; the highlight then has no widget to
		// point at.
		if (screen_reward_crates == null)
		{
			return null;
		}

		return screen_reward_crates.DisplayProductTransform;
	}

	private static void on_tutorial_dismiss_listener(TutorialBase tutorial)
	{
		if (tutorial is TutorialRewardCrates_01)
		{
			unsubscribe_and_show();
		}
	}

	private static void unsubscribe_and_show()
	{
		TutorialBase.on_tutorial_dismiss_event -= on_tutorial_dismiss_listener;

		TutorialManager.show<TutorialRewardCrates_02>();
	}
}

/// <summary>
/// Gives the price of one crate in its own currency so the player can open a crate for free.
/// </summary>
public class TutorialRewardCrates_03 : TutorialBase
{
	//==================================================
	//fields
	//==================================================

	[SerializeField] private UILabel m_label_crate_keys;
	/// <summary>
	/// Start point of the currency flyoff played when the free keys are granted.
	/// </summary>
	[SerializeField] private UnityEngine.Transform m_flyoff_origin;

	//==================================================
	//at execution
	//==================================================

	public static void register()
	{
		if (TutorialManager.is_complete<TutorialRewardCrates_03>())
		{
			return;
		}

		TutorialBase.on_tutorial_dismiss_event += on_tutorial_dismiss_listener;
	}

	//==================================================
	//tutorial specifics
	//==================================================

	public void on_button_click()
	{
		// Input off and the step skipped before granting, so a double tap cannot add the price
		// twice.
		disable_input(this);
		TutorialManager.skip<TutorialRewardCrates_03>();

		ProductRewardCrate product = ProductManager.get_first<ProductRewardCrate>();
		// Without a crate product, an Invalid currency of amount 0 is added, so the grant becomes
		// a zero-amount no-op.
		CurrencyDelta price = product != null ? product.Price : new CurrencyDelta(CurrencyType.Invalid, 0.0, CurrencySource.Tutorial);
		// The granted amount equals the crate price, so the player can afford exactly one crate.
		CurrencyManager.add_amount(price);
		float length = FlyoffManager.show_currency_flyoffs(this, price, 0.0f, this.m_flyoff_origin);

		wait_to_dismiss(length, UISource.TutorialButton);
	}

	/// <summary>
	/// Labels use the same price lookup as the grant, so the number shown matches what is added.
	/// </summary>
	protected override void on_show_start()
	{
		base.on_show_start();

		ProductRewardCrate product = ProductManager.get_first<ProductRewardCrate>();
		CurrencyDelta price = product != null ? product.Price : new CurrencyDelta(CurrencyType.Invalid, 0.0, CurrencySource.Tutorial);

		//set the crate keys label
		double keys_num = price.Amount;
		// With no product, both labels read 0.
		UIHelper.set_loc(this.m_label_crate_keys, "LABEL_FREE_CRATE_KEYS_NUM", keys_num);

		//set the instructions label
		UIHelper.set_loc(m_label_text_step, "TUTORIAL_REWARD_CRATES_03", keys_num);
	}

	private static void on_tutorial_dismiss_listener(TutorialBase tutorial)
	{
		if (tutorial is TutorialRewardCrates_02)
		{
			unsubscribe_and_show();
		}
	}

	private static void unsubscribe_and_show()
	{
		TutorialBase.on_tutorial_dismiss_event -= on_tutorial_dismiss_listener;

		TutorialManager.show<TutorialRewardCrates_03>();
	}
}

/// <summary>
/// Highlights the crate display again and hands off to the gacha screen after the crate reward
/// popup closes.
/// </summary>
public class TutorialRewardCrates_04 : TutorialInteractionHighlight
{
	public static void register()
	{
		if (TutorialManager.is_complete<TutorialRewardCrates_04>())
		{
			return;
		}

		TutorialBase.on_tutorial_dismiss_event += on_tutorial_dismiss_listener;
	}

	protected override Transform get_widget_transform()
	{
		ScreenRewardCrates screen_reward_crates = ScreenManager.get<ScreenRewardCrates>();
		if (screen_reward_crates == null)
		{
			return null;
		}

		return screen_reward_crates.DisplayProductTransform;
	}

	protected override void add_listeners()
	{
		base.add_listeners();

		// Instance listeners exist only while this step is shown; remove_listeners must mirror
		// these exactly or events leak into later steps.
		PopupBase.on_popup_dismiss_event += this.on_popup_dismiss_listener;
		PopupBase.on_popup_show_event += this.on_popup_show_listener;
	}

	protected override void remove_listeners()
	{
		base.remove_listeners();

		PopupBase.on_popup_dismiss_event -= this.on_popup_dismiss_listener;
		PopupBase.on_popup_show_event -= this.on_popup_show_listener;
	}

	private void on_popup_dismiss_listener(PopupBase popup)
	{
		if (popup is PopupReward)
		{
			// Closing the reward popup moves the player to the animal gacha screen.
			ScreenManager.show<ScreenAnimalGacha>(UISource.Tutorial);
		}
	}

	private void on_popup_show_listener(PopupBase popup)
	{
		if (popup is PopupReward)
		{
			// The reward popup means the crate was opened; tombstone ends the step there.
			tombstone();
		}
		else
		{
			// Any other popup interrupts the step, so it is dismissed.
			dismiss(UISource.NullReference);
		}
	}

	private static void on_tutorial_dismiss_listener(TutorialBase tutorial)
	{
		if (tutorial is TutorialRewardCrates_03)
		{
			unsubscribe_and_show();
		}
	}

	private static void unsubscribe_and_show()
	{
		TutorialBase.on_tutorial_dismiss_event -= on_tutorial_dismiss_listener;

		TutorialManager.show<TutorialRewardCrates_04>();
	}
}

/// <summary>
/// Has no widget to highlight and ends on the first popup dismiss of any kind.
/// </summary>
public class TutorialRewardCrates_05 : TutorialInteractionHighlight
{
	public static void register()
	{
		if (TutorialManager.is_complete<TutorialRewardCrates_05>())
		{
			return;
		}

		TutorialBase.on_tutorial_dismiss_event += on_tutorial_dismiss_listener;
	}

	protected override void add_listeners()
	{
		base.add_listeners();

		PopupBase.on_popup_dismiss_event += this.on_popup_dismiss_listener;
	}

	protected override void remove_listeners()
	{
		base.remove_listeners();

		PopupBase.on_popup_dismiss_event -= this.on_popup_dismiss_listener;
	}

	protected override Transform get_widget_transform()
	{
		return null;
	}

	private void on_popup_dismiss_listener(PopupBase popup)
	{
		// Any popup closing ends this step, whatever its type.
		tombstone();
	}

	private static void on_tutorial_dismiss_listener(TutorialBase tutorial)
	{
		if (tutorial is TutorialRewardCrates_04)
		{
			unsubscribe_and_show();
		}
	}

	private static void unsubscribe_and_show()
	{
		TutorialBase.on_tutorial_dismiss_event -= on_tutorial_dismiss_listener;

		TutorialManager.show<TutorialRewardCrates_05>();
	}
}

/// <summary>
/// Stays up until any screen is dismissed.
/// </summary>
public class TutorialRewardCrates_06 : TutorialBase
{
	public static void register()
	{
		if (TutorialManager.is_complete<TutorialRewardCrates_06>())
		{
			return;
		}

		TutorialBase.on_tutorial_dismiss_event += on_tutorial_dismiss_listener;
	}

	protected override void add_listeners()
	{
		base.add_listeners();

		ScreenBase.on_screen_dismiss_event += this.on_screen_dismiss_listener;
	}

	protected override void remove_listeners()
	{
		base.remove_listeners();

		ScreenBase.on_screen_dismiss_event -= this.on_screen_dismiss_listener;
	}

	private void on_screen_dismiss_listener(ScreenBase screen)
	{
		dismiss(UISource.TutorialListener);
	}

	private static void on_tutorial_dismiss_listener(TutorialBase tutorial)
	{
		if (tutorial is TutorialRewardCrates_05)
		{
			unsubscribe_and_show();
		}
	}

	private static void unsubscribe_and_show()
	{
		TutorialBase.on_tutorial_dismiss_event -= on_tutorial_dismiss_listener;

		TutorialManager.show<TutorialRewardCrates_06>();
	}
}

/// <summary>
/// Offers crate keys for logging in to Facebook; the reward amount is set when the step is shown.
/// </summary>
public class TutorialRewardCrates_07 : TutorialBase
{
	//==================================================
	//fields
	//==================================================

	private const double NUM_CRATE_KEY = 10.0;

	//==================================================
	//at execution
	//==================================================

	public static void register()
	{
		if (TutorialManager.is_complete<TutorialRewardCrates_07>())
		{
			return;
		}

		TutorialBase.on_tutorial_dismiss_event += on_tutorial_dismiss_listener;
	}

	//==================================================
	//tutorial specifics
	//==================================================

	protected override void on_show_start()
	{
		base.on_show_start();
		UIHelper.set_loc(m_label_text_step, "TUTORIAL_REWARD_CRATES_07", NUM_CRATE_KEY);
		// The login reward is set only while this step is shown, so the label and the granted
		// reward share NUM_CRATE_KEY (10 keys).
		FacebookRewardManager.LoginReward = new RewardCurrency(CurrencyType.CrateKey, NUM_CRATE_KEY, RewardSource.Facebook, TierType.Bronze, false);
	}

	private static void on_tutorial_dismiss_listener(TutorialBase tutorial)
	{
		// Waits for 06 to be complete. The 02 trigger covers players whose 03-06 were already
		// completed on an earlier run.
		if (!TutorialManager.is_complete<TutorialRewardCrates_06>())
		{
			return;
		}

		if (tutorial is TutorialRewardCrates_02 ||
			tutorial is TutorialRewardCrates_06)
		{
			unsubscribe_and_show();
		}
	}

	private static void unsubscribe_and_show()
	{
		TutorialBase.on_tutorial_dismiss_event -= on_tutorial_dismiss_listener;

		// Players already logged in get the step marked skipped; show is still called and is left
		// to TutorialManager.
		if (GCFacebookManager.Instance.IsLoggedIn)
		{
			TutorialManager.skip<TutorialRewardCrates_07>();
		}

		TutorialManager.show<TutorialRewardCrates_07>();
	}	
}

/// <summary>
/// Highlights the Facebook connect button; any popup or screen change ends the step.
/// </summary>
public class TutorialRewardCrates_08 : TutorialInteractionHighlight
{
	public static void register()
	{
		if (TutorialManager.is_complete<TutorialRewardCrates_08>())
		{
			return;
		}

		TutorialBase.on_tutorial_dismiss_event += on_tutorial_dismiss_listener;
	}

	protected override void add_listeners()
	{
		base.add_listeners();

		PopupBase.on_popup_show_event += this.on_popup_show_listener;
		PopupBase.on_popup_dismiss_event += this.on_popup_dismiss_listener;
		
		ScreenBase.on_screen_show_event += this.on_screen_show_listener;
		ScreenBase.on_screen_dismiss_event += this.on_screen_dismiss_listener;
	}

	protected override void remove_listeners()
	{
		base.remove_listeners();

		PopupBase.on_popup_show_event -= this.on_popup_show_listener;
		PopupBase.on_popup_dismiss_event -= this.on_popup_dismiss_listener;

		ScreenBase.on_screen_show_event -= this.on_screen_show_listener;
		ScreenBase.on_screen_dismiss_event -= this.on_screen_dismiss_listener;
	}

	//these should be safe guards
	private void on_popup_show_listener(PopupBase popup)
	{
		dismiss(UISource.TutorialListener);
	}
	
	private void on_popup_dismiss_listener(PopupBase popup)
	{
		dismiss(UISource.TutorialListener);
	}
	
	private void on_screen_show_listener(ScreenBase screen)
	{
		dismiss(UISource.TutorialListener);
	}
	
	private void on_screen_dismiss_listener(ScreenBase screen)
	{
		dismiss(UISource.TutorialListener);
	}

	protected override Transform get_widget_transform()
	{
		ScreenRewardCrates screen_reward_crates = ScreenManager.get<ScreenRewardCrates>();
		if (screen_reward_crates == null)
		{
			return null;
		}

		return screen_reward_crates.DisplayFacebookConnectTransform;
	}
	
	private static void on_tutorial_dismiss_listener(TutorialBase tutorial)
	{
		// Needs both 06 and 07 done; the trigger can be 02, 06 or 07, depending on which steps ran
		// this session.
		if (!TutorialManager.is_complete<TutorialRewardCrates_06>()
		|| !TutorialManager.is_complete<TutorialRewardCrates_07>())
		{
			return;
		}

		if (tutorial is TutorialRewardCrates_02 ||
			tutorial is TutorialRewardCrates_06 ||
			tutorial is TutorialRewardCrates_07)
		{
			unsubscribe_and_show();
		}
	}

	private static void unsubscribe_and_show()
	{
		TutorialBase.on_tutorial_dismiss_event -= on_tutorial_dismiss_listener;

		// Same as 07: already logged in, so the step is skipped before show.
		if (GCFacebookManager.Instance.IsLoggedIn)
		{
			TutorialManager.skip<TutorialRewardCrates_08>();
		}

		TutorialManager.show<TutorialRewardCrates_08>();
	}
}
