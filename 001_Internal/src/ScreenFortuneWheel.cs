/*
 * Runs the fortune wheel screen. A spin click claims the reward picked by FortuneWheelManager,
 * then spin_coroutine turns the inner and outer rings, eases them down, swings both back by the
 * overshoot and leaves the inner ring on the won slot. It then waits for reward_coroutine, which
 * plays the win effects and currency flyoffs before clearing the won reward. m_coroutine_spin and
 * m_coroutine_reward hold the running sequences and block a second spin. refresh sets which of the
 * spin, video and token buttons is shown from token balance and video availability.
 */
using System;
using System.Collections;
using UnityEngine;

public class ScreenFortuneWheel : ScreenBase {
    /// <summary>
    /// Angle of one reward slot; each index turns the inner ring by this many degrees.
    /// </summary>
    private const float DEGREES_PER_REWARD = 30;

    [SerializeField] private WidgetCurrency m_widget_currency;
    [SerializeField] private WidgetCurrency m_widget_currency_festival;
    [SerializeField] private WidgetCurrency m_widget_currency_token;
    [SerializeField] private WidgetFeatureInfo m_widget_probability;
    [SerializeField] private WidgetProductIAP m_widget_product_iap;
    [SerializeField] private UIButton m_button_spin;
    [SerializeField] private UIButton m_button_token;
    [SerializeField] private UIButton m_button_video;
    [SerializeField] private GameObject m_display_product;
    [SerializeField] private GameObject m_display_radial_layout;
    [SerializeField] private GameObject m_display_video;
    [SerializeField] private GameObject m_display_video_event;
    [SerializeField] private GameObject m_display_video_event_max;
    [SerializeField] private GameObject m_display_won;
    [SerializeField] private GameObject m_display_won_jackpot;
    [SerializeField] private UILabel m_label_product;
    [SerializeField] private UILabel m_label_timer;
    [SerializeField] private UILabel m_label_video_event;
    [SerializeField] private Transform m_flyoff_origin;
    [SerializeField] private Transform m_transform_inner;
    [SerializeField] private Transform m_transform_outer;
    [SerializeField] private UITweener[] m_tweens_jackpot_intro;
    [SerializeField] private UITweener[] m_tweens_currency;
    [SerializeField] [Range(100, 900)] private float m_default_speed;
    [SerializeField] [Range(0.01f, 2)] private float m_min_delta_inner;
    /// <summary>
    /// Overshoot and rotation counts use the int overload of Random.Range, so the max is excluded
    /// unless it equals the min.
    /// </summary>
    [SerializeField] [Range(1, 5)] private int m_min_overshoot = 1;
    [SerializeField] [Range(1, 5)] private int m_max_overshoot = 1;
    [SerializeField] [Range(1, 5)] private int m_min_rotations = 1;
    [SerializeField] [Range(1, 5)] private int m_max_rotations = 1;
    /// <summary>
    /// Sign sets which way the inner ring turns first; the outer ring always turns the opposite
    /// way.
    /// </summary>
    [SerializeField] [Range(-1, 1)] private int m_direction = 1;
    private RewardCurrency[] m_rewards;
    private ParticleSystem[] m_particles_won;
    private ParticleSystem[] m_particles_won_jackpot;
    private UITweener[] m_tweens_won;
    private UITweener[] m_tweens_won_jackpot;
    private WidgetReward[] m_widgets_reward;
    /// <summary>
    /// Handles of the running sequences; a non-null m_coroutine_spin blocks a new spin.
    /// </summary>
    private Coroutine m_coroutine_reward;
    private Coroutine m_coroutine_spin;
    /// <summary>
    /// Reward claimed for the current spin, read by reward_coroutine and cleared once its effects
    /// end.
    /// </summary>
    private RewardCurrency m_reward_won;

    public static event Action on_screen_fortune_wheel_spin_start_event;

    public static event Action on_screen_fortune_wheel_spin_complete_event;

    public static event Action on_screen_fortune_wheel_spin_click_event;

    public Transform TransformButtonSpin {
        get { return m_button_spin.transform; }
    }

    public Transform DisplayVideoTransform {
        get { return m_display_video.transform; }
    }

    public WidgetCurrency WidgetCurrency {
        get { return m_widget_currency; }
    }

    public WidgetCurrency WidgetFestival {
        get { return m_widget_currency_festival; }
    }

    public WidgetCurrency WidgetCurrencyToken {
        get { return m_widget_currency_token; }
    }

    public void on_probability_click() {
        m_widget_probability.set_info(FortuneWheelManager.get_probability_info());
    }

    /// <summary>
    /// The spin only starts, and the click event only fires, when the reward's claim succeeds. The
    /// currency widget is paused and switched to the reward's currency first, so the count can be
    /// shown during the win effects.
    /// </summary>
    public void on_spin_click() {
        if (m_coroutine_spin != null) {
            return;
        }
        m_reward_won = FortuneWheelManager.get_reward_won();
        if (m_reward_won == null) {
            return;
        }
        m_widget_currency.change_currency_type(m_reward_won.CurrencyType);
        m_widget_currency.pause(this);
        UIHelper.reset(m_tweens_currency, true);
        if (m_reward_won.claim()) {
            TimeHelper.start_coroutine(this, spin_coroutine(), ref m_coroutine_spin);
            if (on_screen_fortune_wheel_spin_click_event != null) {
                on_screen_fortune_wheel_spin_click_event();
            }
        }
    }

    /// <summary>
    /// Inside an active video event only the event's own availability counts; otherwise
    /// FortuneWheelManager decides.
    /// </summary>
    public override void on_watch_video_click() {
        if (VideoEventManager.is_active(VideoEventType.FortuneWheel)) {
            if (!VideoEventManager.is_video_available(VideoEventType.FortuneWheel)) {
                return;
            }
        } else if (!FortuneWheelManager.IsIncentAvailable) {
            return;
        }
        base.on_watch_video_click();
    }

    /// <summary>
    /// Zero or negative points grant nothing. The reward comes from the video event while it is
    /// active, else from the wheel manager, and a null reward also returns false.
    /// </summary>
    public override bool on_incent_complete(int points = 0) {
        if (points <= 0) {
            return false;
        }
        RewardCurrency reward = null;
        if (VideoEventManager.is_active(VideoEventType.FortuneWheel)) {
            reward = VideoEventManager.incent_video_successful();
        } else {
            reward = FortuneWheelManager.incent_video_successful();
        }
        if (reward == null) {
            return false;
        }
        PopupManager.handle_reward(reward, false, UISource.ScreenFortuneWheelButtonWatchVideo);
        refresh();
        return true;
    }

    /// <summary>
    /// Clears both handles, because a stale non-null m_coroutine_spin would make on_spin_click
    /// return early from then on.
    /// </summary>
    public override void on_stop_all_coroutines() {
        base.on_stop_all_coroutines();
        m_coroutine_reward = null;
        m_coroutine_spin = null;
    }

    /// <summary>
    /// Button order: spin shows with at least one token; else video shows if the video display is
    /// on; else the token button shows. The product display takes the video display's place when
    /// that is hidden.
    /// </summary>
    public override void refresh() {
        base.refresh();
        NGUITools.SetActive(m_widget_probability, ABVariables.FEATURE_INFO_PROBABILITY.Value);
        NGUITools.SetActive(m_display_video_event, VideoEventManager.is_active(VideoEventType.FortuneWheel));
        NGUITools.SetActive(m_display_video_event_max, VideoEventManager.NumVideosRemaining == 0);
        NGUITools.SetActive(m_display_video, VideoEventManager.is_video_available(VideoEventType.FortuneWheel) || (!VideoEventManager.is_active(VideoEventType.FortuneWheel) && FortuneWheelManager.IsIncentAvailable));
        NGUITools.SetActive(m_display_product, !ZooHelper.is_active(m_display_video, false));
        NGUITools.SetActive(m_button_spin, CurrencyManager.has_amount(CurrencyType.TokenFortuneWheel, 1));
        NGUITools.SetActive(m_button_video, !ZooHelper.is_active(m_button_spin, false) && ZooHelper.is_active(m_display_video, false));
        NGUITools.SetActive(m_button_token, !ZooHelper.is_active(m_button_spin, false) && !ZooHelper.is_active(m_button_video, false));
        UIHelper.set_loc(m_label_product, "PHRASE_GET_SOMETHING", ProductManager.ProductFortuneWheel.get_amount(CurrencyType.TokenFortuneWheel), StringCache.DISPLAY_NAMES_CURRENCY_TYPE_PLURAL[CurrencyType.TokenFortuneWheel]);
        // Shows remaining videos against the total, worked out as remaining plus watched.
        UIHelper.set_loc(m_label_video_event, "PHRASE_VIDEOS_REMAINING", VideoEventManager.NumVideosRemaining, (VideoEventManager.NumVideosRemaining + VideoEventManager.NumVideosWatched));
        start_timer(m_label_timer);
    }

    /// <summary>
    /// m_widgets_reward is read from the radial layout's children only once and reused; widgets
    /// beyond the reward count get value_or_default. spin_coroutine reads m_widgets_reward.Length,
    /// so a show must come before any spin.
    /// </summary>
    protected override void on_show_start() {
        base.on_show_start();
        UIHelper.reset(m_tweens_currency, true);
        m_rewards = FortuneWheelManager.get_rewards();
        if (m_widgets_reward.is_null_empty()) {
            m_widgets_reward = m_display_radial_layout.get_sorted_components_in_direct_children<WidgetReward>();
        }
        for (int i = 0; i < m_widgets_reward.Length; i++) {
            RewardCurrency reward = m_rewards.value_or_default(i);
            m_widgets_reward[i].populate(reward);
        }
        ProductManager.refresh();
        m_widget_product_iap.populate(ProductManager.ProductFortuneWheel);
        reset_won_ux();
        refresh();
    }

    protected override void on_dismiss_start() {
        base.on_dismiss_start();
        m_coroutine_spin = null;
        m_rewards = null;
        m_reward_won = null;
    }

    protected override void add_listeners() {
        base.add_listeners();
        VideoEventManager.on_video_event_state_changed_event += on_video_event_state_changed_listener;
    }

    protected override void remove_listeners() {
        base.remove_listeners();
        VideoEventManager.on_video_event_state_changed_event -= on_video_event_state_changed_listener;
    }

    /// <summary>
    /// The screen timer label counts down the video event's remaining seconds.
    /// </summary>
    protected override double get_timer_seconds(UILabel label) {
        return VideoEventManager.SecondsRemaining;
    }

    /// <summary>
    /// Stops and hides both won displays, resets their tweens and the jackpot intro, so each spin
    /// starts from the same state.
    /// </summary>
    private void reset_won_ux() {
        UIHelper.stop(m_particles_won);
        UIHelper.stop(m_particles_won_jackpot);
        UIHelper.reset(m_tweens_jackpot_intro);
        UIHelper.reset(m_tweens_won);
        UIHelper.reset(m_tweens_won_jackpot);
        NGUITools.SetActive(m_display_won, false);
        NGUITools.SetActive(m_display_won_jackpot, false);
        NGUITools.SetActive(m_particles_won, false);
        NGUITools.SetActive(m_particles_won_jackpot, false);
    }

    /// <summary>
    /// Jackpot and normal wins use separate particles, tweens and displays; a jackpot also plays
    /// the intro tweens first and waits for them.
    /// </summary>
    private IEnumerator reward_coroutine() {
        bool is_jackpot = FortuneWheelManager.is_jackpot(m_reward_won);
        ParticleSystem[] particles = (is_jackpot) ? m_particles_won_jackpot : m_particles_won;
        UITweener[] tweens = (is_jackpot) ? m_tweens_won_jackpot : m_tweens_won;
        GameObject display = (is_jackpot) ? m_display_won_jackpot : m_display_won;
        float delay = 0;
        NGUITools.SetActive(display, true);
        if (is_jackpot) {
            delay = UIHelper.play(m_tweens_jackpot_intro, true, true);
            yield return TimeHelper.get_yield(delay);
        }
        NGUITools.SetActive(particles, true);
        UIHelper.play(particles);
        UIHelper.play(tweens, true, true);
        // Waits for the currency tweens before any flyoff starts.
        delay = UIHelper.play(m_tweens_currency, true, true);
        yield return TimeHelper.get_yield(delay);
        delay = FlyoffManager.show_currency_flyoffs(this, m_reward_won.CurrencyDelta, 0, m_flyoff_origin);
        // Festival currency flyoffs start 0.1 seconds later from the spin button, and the wait
        // covers whichever flyoff set takes longer.
        if (m_reward_won.CurrencyFestivalDelta != null) {
            delay = Mathf.Max(delay, FlyoffManager.show_currency_flyoffs(this, m_reward_won.CurrencyFestivalDelta, 0.1f, m_button_spin.transform));
        }
        yield return TimeHelper.get_yield(delay);
        if (is_jackpot) {
            // A jackpot plays the intro tweens again with both flags false and waits for them
            // before the screen resets.
            delay = UIHelper.play(m_tweens_jackpot_intro, false, false);
            yield return TimeHelper.get_yield(delay);
        }
        // The won reward is cleared before refresh so the next spin starts without it.
        m_reward_won = null;
        reset_won_ux();
        refresh();
        m_coroutine_reward = null;
    }

    /// <summary>
    /// Input stays disabled until the spin and reward sequences both finish.
    /// </summary>
    private IEnumerator spin_coroutine() {
        disable_input(this);
        if (on_screen_fortune_wheel_spin_start_event != null) {
            on_screen_fortune_wheel_spin_start_event();
        }
        SoundManager.play_sound(SoundType.EventFortuneWheelSpin);
        reset_won_ux();
        // Both rings start from identity so the angles below are absolute.
        m_transform_inner.rotation = MathHelper.QUATERNION_IDENTITY;
        m_transform_outer.rotation = MathHelper.QUATERNION_IDENTITY;
        int index = FortuneWheelManager.IndexOfReward;
        bool overshoot_reached = false;
        float direction = m_direction;
        float overshoot = UnityEngine.Random.Range(m_min_overshoot, m_max_overshoot);
        float rotations = UnityEngine.Random.Range(m_min_rotations, m_max_rotations);
        // Example: rotations 2, overshoot 1, index 3, direction 1 gives outer 750 and inner 840
        // degrees. The outer speed is scaled by 750/840 so both rings take about the same time.
        float degrees_outer = (rotations * 360f) + (overshoot * DEGREES_PER_REWARD);
        // With a negative direction the inner ring turns the other way, so it uses Length minus
        // index. With 12 widgets and index 3: -(750+270)+30 = -990, which equals 90 degrees, the
        // same resting angle as index*30.
        float degrees_inner = degrees_outer + (((m_direction > 0) ? index : (m_widgets_reward.Length - index)) * DEGREES_PER_REWARD);
        float remaining_inner = degrees_inner;
        float remaining_outer = degrees_outer;
        float speed_inner = m_default_speed;
        float speed_outer = m_default_speed * degrees_outer / degrees_inner;
        // The outer stop threshold is scaled by the same ratio as its speed.
        float min_delta_outer = m_min_delta_inner * degrees_outer / degrees_inner;
        float current_speed_inner = speed_inner;
        float current_speed_outer = speed_outer;
        // Each ring keeps turning until its remaining angle reaches its own threshold; a ring that
        // has finished waits for the other.
        while (remaining_inner > m_min_delta_inner || remaining_outer > min_delta_outer) {
            if (remaining_inner > m_min_delta_inner) {
                // Each frame's step is at least the threshold, so the ring keeps moving as speed
                // drops, and at most 180 degrees. The first pass is doubled, so it covers its
                // angle in fewer frames.
                float delta = Mathf.Clamp(current_speed_inner * UnityEngine.Time.deltaTime, m_min_delta_inner, 180) * ((overshoot_reached) ? 1 : 2);
                m_transform_inner.Rotate(0, 0, delta * direction);
                remaining_inner -= delta;
                // Speed falls linearly with the share of the angle left, so the ring slows as it
                // nears its target.
                current_speed_inner = Mathf.Lerp(m_min_delta_inner, speed_inner, (remaining_inner / degrees_inner));
            }
            if (remaining_outer > min_delta_outer) {
                float delta = Mathf.Clamp(current_speed_outer * UnityEngine.Time.deltaTime, min_delta_outer, 180) * ((overshoot_reached) ? 1 : 2);
                m_transform_outer.Rotate(0, 0, delta * (-direction));
                remaining_outer -= delta;
                current_speed_outer = Mathf.Lerp(min_delta_outer, speed_outer, (remaining_outer / degrees_outer));
            }
            // Once both rings finish the first pass they reverse and swing back by the overshoot
            // at normal step size. In the example the inner ring ends at 840-30 = 810 degrees,
            // which equals 90 or index*30, and the outer ring at -720, which equals 0.
            if ((!overshoot_reached) && remaining_inner <= m_min_delta_inner && remaining_outer <= min_delta_outer) {
                overshoot_reached = true;
                remaining_inner = (overshoot * DEGREES_PER_REWARD);
                remaining_outer = (overshoot * DEGREES_PER_REWARD);
                direction *= -1;
            }
            yield return null;
        }
        // Snaps to the exact slot angle to remove drift from the frame-time steps.
        m_transform_outer.rotation = MathHelper.QUATERNION_IDENTITY;
        m_transform_inner.rotation = MathHelper.QUATERNION_IDENTITY;
        m_transform_inner.Rotate(0, 0, index * DEGREES_PER_REWARD);
        // The completion event, re-enabled input and the cleared spin handle come after this wait
        // on the reward sequence.
        yield return TimeHelper.start_coroutine(this, reward_coroutine(), ref m_coroutine_reward);

        if (on_screen_fortune_wheel_spin_complete_event != null) {
            on_screen_fortune_wheel_spin_complete_event();
        }
        enable_input(this);
        m_coroutine_spin = null;
    }

    protected override void on_popup_dismiss_listener(PopupBase popup) {
        base.on_popup_dismiss_listener(popup);
        refresh();
    }

    private void on_video_event_state_changed_listener() {
        refresh();
    }

    /// <summary>
    /// Won-effect particles and tweens are cached once, inactive children included, since the
    /// displays start hidden.
    /// </summary>
    protected override void Awake() {
        base.Awake();
        m_particles_won = m_display_won.GetComponentsInChildren<ParticleSystem>(true);
        m_particles_won_jackpot = m_display_won_jackpot.GetComponentsInChildren<ParticleSystem>(true);
        m_tweens_won = m_display_won.GetComponentsInChildren<UITweener>(true);
        m_tweens_won_jackpot = m_display_won_jackpot.GetComponentsInChildren<UITweener>(true);
    }
}
