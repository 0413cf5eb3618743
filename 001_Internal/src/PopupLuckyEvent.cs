/*
 * Presents the pending lucky event from LuckyEventManager and lets the player claim it, optionally
 * doubling it by watching a video. refresh rebuilds the whole view from the current event each
 * time it runs. Claiming calls LuckyEventManager.claim, disables input, launches flyoffs and
 * dismisses after their total delay. A completed video refreshes the popup at once if it is idle;
 * otherwise it sets IsPending so that show_if_pending can show the popup again later.
 */
using UnityEngine;

public class PopupLuckyEvent : PopupBase
{
	[HideInInspector][SerializeField] private WidgetCandyInfo[] m_widgets_candy_info;
	[HideInInspector][SerializeField] private WidgetCurrencyDelta[] m_widgets_currency_delta;
	[SerializeField] private GameObject m_display_default;
	[SerializeField] private GameObject m_display_incent_offer;
	[SerializeField] private GameObject m_display_incent_success;
	[SerializeField] private GameObject m_display_merge_combo_xp;
	[SerializeField] private GameObject m_display_profit_per_animal;
	[SerializeField] private UILabel m_label_claim;
	[SerializeField] private UILabel m_label_description;
	[SerializeField] private WidgetCurrencyDelta m_widget_currency_perk;
	[SerializeField] private WidgetCurrencyDelta m_widget_currency_premium;
	[SerializeField] private WidgetCurrencyDelta m_widget_currency_soft;
	[SerializeField] private UILabel[] m_label_duration;
	[SerializeField] private UITweener[] m_tween_incent_offer;

	public static bool IsPending { get; set; }

	protected override UISource UISourceDismiss { get { return UISource.PopupLuckyEventButtonDismiss; } }
	protected override UISource UISourceVideo { get { return UISource.PopupLuckyEventButtonWatchVideo; } }

	public static bool show_if_pending(UISource source)
	{
		if (!IsPending)
		{
			return false;
		}

		// The flag is consumed before the event check, so a call made when no event is pending
		// still clears it.
		IsPending = false;

		if (LuckyEventManager.PendingLuckyEventType == LuckyEventType.Invalid)
		{
			return false;
		}

		PopupManager.show<PopupLuckyEvent>(source);

		return true;
	}

	public void on_claim_click()
	{
		LuckyEvent lucky_event = LuckyEventManager.PendingLuckyEvent;
		if (lucky_event == null)
		{
			dismiss(UISource.NullReference);
			return;
		}

		LuckyEventManager.claim(lucky_event);

		float flyoff_timer = show_flyoffs(lucky_event);

		// Dismissal waits for the flyoff duration returned by show_flyoffs.
		wait_to_dismiss(flyoff_timer, UISource.PopupLuckyEventButtonClaim);
	}

	public override bool on_incent_complete(int points = 0)
	{
		if (points <= 0)
		{
			return false;
		}

		LuckyEventManager.incent_video_successful();

		if (IsIdle)
		{
			refresh();
		}
		else
		{
			IsPending = true;
		}

		return true;
	}

	public override bool navigate_backwards()
	{
		// Once a claim has disabled input, back is refused. Otherwise back claims the reward
		// instead of just closing.
		validate_disable_input_requests();
		if (NumDisableInputRequests > 0)
		{
			// Can't navigate
			return false;
		}

		on_claim_click();
		return true;
	}

	public override void refresh()
	{
		base.refresh();

		LuckyEvent lucky_event = LuckyEventManager.PendingLuckyEvent;
		if (lucky_event == null)
		{
			// We don't tell the source, because this is a failsafe
			dismiss(UISource.NullReference);
			return;
		}

		LuckyEventType lucky_event_type = lucky_event.LuckyEventType;
		bool has_perk = PerkManager.is_active(PerkType.LuckyEventPotency);

		// All three panels are turned off first, so exactly one is on after the branch below.
		NGUITools.SetActive(m_display_default, false);
		NGUITools.SetActive(m_display_incent_offer, false);
		NGUITools.SetActive(m_display_incent_success, false);

		if (lucky_event_type == LuckyEventType.ProfitPerAnimal)
		{
			has_perk |= PerkManager.is_active(PerkType.LuckyEventDuration);
		}

		if (lucky_event_type == LuckyEventType.CurrencySoft)
		{
			has_perk |= PerkManager.is_active(PerkType.LuckyEventCurrencySoft);
		}

		if (lucky_event_type == LuckyEventType.ProfitPerAnimal)
		{
			has_perk |= PerkManager.is_active(PerkType.LuckyEventProfit);
		}

		if (lucky_event.IsDoubled)
		{
			SoundManager.play_sound(SoundType.EventReward_00);
			NGUITools.SetActive(m_display_incent_success, true);
		}
		else if (LuckyEventManager.IsIncentAvailable)
		{
			NGUITools.SetActive(m_display_incent_offer, true);
		}
		else
		{
			NGUITools.SetActive(m_display_default, true);
		}

		for (int i = 0; i < m_widgets_candy_info.Length; i++)
		{
			// Widget i receives the candy when i <= Amount - 1. For example, Amount 3 fills
			// widgets 0 to 2 and passes null to the rest.
			CandyDefinition candy_definition = (i <= lucky_event.Amount - 1.0) ? lucky_event.CandyDefinition : null;
			m_widgets_candy_info[i].populate(candy_definition);
		}

		for (int i = 0; i < m_widgets_currency_delta.Length; i++)
		{
			m_widgets_currency_delta[i].populate(lucky_event.CurrencyDelta, false);
		}

		if (lucky_event.IsInstant)
		{
			UIHelper.set_value(m_label_claim, Localization.Get("LABEL_COLLECT_REWARD"));
			UIHelper.set_value(m_label_duration, string.Empty);
		}
		else
		{
			UIHelper.set_value(m_label_claim, Localization.Get("LABEL_LUCKY_EVENT_START"));
			UIHelper.set_timer(m_label_duration, lucky_event.Duration);
		}

		// Flyoffs are prepared on every refresh so they match the currency the event currently
		// holds.
		FlyoffManager.prep_currency_flyoffs(this, lucky_event.CurrencyDelta);

		NGUITools.SetActive(m_display_merge_combo_xp, lucky_event_type == LuckyEventType.MergeComboXP);
		NGUITools.SetActive(m_display_profit_per_animal, lucky_event_type == LuckyEventType.ProfitPerAnimal);

		NGUITools.SetActive(m_widget_currency_perk, lucky_event_type == LuckyEventType.CurrencyPerk);
		NGUITools.SetActive(m_widget_currency_premium, lucky_event_type == LuckyEventType.CurrencyPremium);
		NGUITools.SetActive(m_widget_currency_soft, lucky_event_type == LuckyEventType.CurrencySoft);

		UIHelper.set_value(m_label_description, lucky_event.get_description());
		UIHelper.play(m_tween_incent_offer, true, true);
	}

	protected override void on_dismiss_start()
	{
		base.on_dismiss_start();

		// Dismisses the HUD top widget for perk currency when the popup starts closing.
		HUD.Top.dismiss_widget(CurrencyType.Perk);
	}

	protected override void on_show_start()
	{
		base.on_show_start();

		if (LuckyEventManager.PendingLuckyEvent == null)
		{
			dismiss(UISource.NullReference);
			return;
		}

		refresh();
	}

	private float show_flyoffs(LuckyEvent lucky_event)
	{
		disable_input(this);

		if (lucky_event == null)
		{
			return 0f;
		}

		CurrencyDelta currency_delta = lucky_event.CurrencyDelta;
		// A currency delta takes priority, and candy or egg flyoffs are used only when it is null.
		if (currency_delta != null)
		{
			return FlyoffManager.show_currency_flyoffs(this, currency_delta);
		}

		CandyDefinition candy_definition = lucky_event.CandyDefinition;
		EggDefinition egg_definition = lucky_event.EggDefinition;
		int count = lucky_event.Amount.to_int();

		// Note: Delay is used so all flyoffs are not all spawned at same frame/position, "looks better" to spawn them slowly. Super arbitrary.
		float delay = 0f;
		for (int i = 0; i < count && candy_definition != null; i++)
		{
			FlyoffManager.show_candy_flyoff<FlyoffCandy>(this, candy_definition, delay);
			delay += 0.075f;
		}

		// Egg delays continue from where the candy delays stopped.
		for (int i = 0; i < count && egg_definition != null; i++)
		{
			FlyoffManager.show_egg_flyoff<FlyoffEgg>(this, egg_definition, delay);
			delay += 0.075f;
		}

		// The accumulated delay is the wait that on_claim_click passes to wait_to_dismiss.
		return delay;
	}
}
