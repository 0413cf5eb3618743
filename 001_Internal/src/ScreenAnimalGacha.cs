using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ScreenAnimalGacha : ScreenBase
{
	private const float FADE_DURATION = 0.1f;
	
	/// <summary>
	/// Per-spin plan built once by prepare_spin and passed down the state chain. spin_coroutine
	/// uses it to aim the showcase rotation and to re-aim it on a skip. tap_to_reveal_coroutine
	/// uses it to fill the neighbours of the winning polaroid.
	/// </summary>
	private struct SpinData
	{
		/// <summary>
		/// Entries shown beside the winner when it lands. get_random_showcase_index sets them
		/// through its out parameters.
		/// </summary>
		public AnimalGachaEntry   EntryLeft;
		public AnimalGachaEntry   EntryCenter;
		public AnimalGachaEntry   EntryRight;
		public AnimalGachaEntry[] Entries;
		/// <summary>
		/// Signed extra rotation in degrees, taken from a random position across a polaroid's half
		/// arc. It makes the roulette stop off-centre, sometimes close to a neighbour's edge.
		/// </summary>
		public float              NearMissOffset;
		/// <summary>
		/// Index into Entries of the showcase slot for the winning entry. If
		/// get_random_showcase_index returns -1, prepare_spin uses 0 instead.
		/// </summary>
		public int                SelectedIndex;
		/// <summary>
		/// Total rotation the showcase turns during the spin. It is the angle to the next centre
		/// polaroid, plus m_spin_cycles polaroid steps, plus NearMissOffset.
		/// </summary>
		public float              SpinDegrees;
	}
	
	/// <summary>
	/// Screen phases, in the order the tick coroutines chain through them. Only Showcase and
	/// Revealed react to a gacha purchase, and every phase other than Showcase makes IsBusy true.
	/// </summary>
	private enum State
	{
		Showcase = 0,
		ZoomIn,
		Spin,
		TapToReveal,
		Reveal,
		Revealed,
		Collect,
		Collected,
		ZoomOut
	}
	
	/// <summary>
	/// Polaroids on the showcase ring. reset_polaroids fans them across 180 degrees, one step of
	/// 180 / Length apart, and cycle recycles them by turning each one 180 degrees around the
	/// showcase.
	/// </summary>
	[HideInInspector]
	[SerializeField]
	private WidgetAnimalGachaPolaroid[] m_polaroids;
	
	/// <summary>
	/// Half of one polaroid's arc in degrees. prepare_spin scales it by a random position in -1..+1
	/// and by m_near_miss_adjustment to get NearMissOffset.
	/// </summary>
	[HideInInspector]
	[SerializeField]
	private float m_polaroid_half_arc_length;
	
	[HideInInspector]
	[SerializeField]
	private float m_showcase_radius;
	
	[HideInInspector]
	[SerializeField]
	private WidgetAnimalInfo[] m_widgets_animal_info_unlocked;
	
	[HideInInspector]
	[SerializeField]
	private WidgetStarRarity[] m_widgets_star_rarity;
	
	[SerializeField]
	private AnimationCurve m_globe_curve;
	
	[SerializeField]
	private float m_globe_spin_degrees_per_s_showcase;
	
	[SerializeField]
	private float m_globe_spin_degrees_per_s_spin;
	
	[SerializeField]
	private float m_near_miss_adjustment;
	
	[SerializeField]
	private float m_showcase_spin_degrees_per_s;
	
	[SerializeField]
	private float m_showcase_y_adjustment;
	
	[SerializeField]
	private float m_zoom_in_duration;
	
	[SerializeField]
	private AnimationCurve m_spin_curve;
	
	[SerializeField]
	private float m_spin_duration;
	
	[SerializeField]
	private float m_spin_fade_duration;
	
	/// <summary>
	/// Number of extra polaroid steps, each 180 / m_polaroids.Length degrees, added to every full
	/// spin. prepare_spin also backs the starting showcase entry off by this count.
	/// </summary>
	[SerializeField]
	private int m_spin_cycles;
	
	[SerializeField]
	private float m_tap_to_reveal_prompt_threshold;
	
	[SerializeField]
	private float m_tap_to_reveal_timeout;
	
	[SerializeField]
	private float m_reveal_duration;
	
	[SerializeField]
	private float m_collected_timeout;
	
	[SerializeField]
	private float m_zoom_out_duration;
	
	[HideInInspector]
	[SerializeField]
	private Vector3 m_roulette_position_resting = Vector3.zero;
	
	[HideInInspector]
	[SerializeField]
	private Vector3 m_roulette_position_zoom = Vector3.zero;
	
	[HideInInspector]
	[SerializeField]
	private Quaternion m_roulette_rotation_resting = Quaternion.identity;
	
	[HideInInspector]
	[SerializeField]
	private Quaternion m_roulette_rotation_zoom = Quaternion.identity;
	
	[HideInInspector]
	[SerializeField]
	private Vector3 m_roulette_scale_resting = Vector3.zero;
	
	[HideInInspector]
	[SerializeField]
	private Vector3 m_roulette_scale_zoom = Vector3.zero;
	
	[SerializeField]
	private Transform m_attach_point_revealed;
	
	[SerializeField]
	private UIButton m_button_info;
	
	[SerializeField]
	private UIButton m_button_spin_again_cancel;
	
	[SerializeField]
	private GameObject m_display_animal_reveal;
	
	[SerializeField]
	private GameObject m_display_animal_type_unlocked;
	
	[SerializeField]
	private GameObject m_display_tap_prompt;
	
	[SerializeField]
	private ParticleSystem m_fx_collected_burst;
	
	[SerializeField]
	private ParticleSystem m_fx_reveal_glow;
	
	[SerializeField]
	private ParticleSystem m_fx_revealed_burst;
	
	[SerializeField]
	private ParticleSystem m_fx_tap_to_reveal_glow;
	
	[SerializeField]
	private UILabel m_label_animal_type;
	
	[SerializeField]
	private UIGrid m_grid_animal_types_unlocked;
	
	[SerializeField]
	private Transform m_globe;
	
	[SerializeField]
	private Transform m_roulette;
	
	[SerializeField]
	private Transform m_showcase;
	
	[SerializeField]
	private UITexture m_texture_background;
	
	[SerializeField]
	private Texture2D m_texture_background_showcase;
	
	[SerializeField]
	private Texture2D m_texture_background_spin_bronze;
	
	[SerializeField]
	private Texture2D m_texture_background_spin_silver;
	
	[SerializeField]
	private WidgetAlert m_widget_alert_spin_again;
	
	[SerializeField]
	private WidgetIcon2D m_widget_icon_habitat_type;

	[SerializeField]
	private WidgetProductGacha m_widget_product_gacha_bronze;
	
	[SerializeField]
	private WidgetProductGacha m_widget_product_gacha_silver;
	
	[SerializeField]
	private WidgetProductGacha m_widget_product_gacha_again;
	
	[SerializeField]
	private TweenAlpha m_tween_populate_polaroids_mask;
	
	[SerializeField]
	private UITweener  m_tween_spin_again;
	
	[SerializeField]
	private TweenScale m_tween_source_tap_to_reveal_pulse;
	
	[SerializeField]
	private UITweener[] m_tweens_arrow;
	
	[SerializeField]
	private UITweener[] m_tweens_collect;

	[SerializeField]
	private UITweener[] m_tweens_reveal;

	[SerializeField]
	private UITweener[] m_tweens_revealed;
	
	[SerializeField]
	private UITweener[] m_tweens_tap_to_reveal;
	
	[SerializeField]
	private GameObject[] m_display_showcase_active;
	
	[SerializeField]
	private ParticleSystem[] m_fx_showcase_active;
	
	/// <summary>
	/// Handles that TimeHelper.start_coroutine fills by ref. All state coroutines share
	/// m_coroutine_tick, while the globe runs on its own handle for the whole time the screen is
	/// shown.
	/// </summary>
	private Coroutine m_coroutine_globe;
	private Coroutine m_coroutine_tick;
	
	/// <summary>
	/// Set by on_screen_click and cleared by state_begin, so a tap only counts for the state that
	/// was current when it happened.
	/// </summary>
	private bool                 m_is_screen_tapped  = false;
	/// <summary>
	/// The polaroid chosen as the winner in tap_to_reveal_coroutine. The reveal, collected and
	/// zoom-out coroutines move it off the showcase and back again.
	/// </summary>
	private WidgetAnimalGachaPolaroid m_polaroid_center  = null;
	/// <summary>
	/// Local pose of the winning polaroid under m_showcase, saved before it is reparented to the
	/// reveal attach point. collected_coroutine and zoom_out_coroutine use it to put the polaroid
	/// back in its slot.
	/// </summary>
	private Vector3              m_polaroid_position_resting;
	private Quaternion           m_polaroid_rotation_resting;
	/// <summary>
	/// Index of the next polaroid that cycle tests and recycles. It wraps at m_polaroids.Length,
	/// and reset_polaroids sets it back to 0.
	/// </summary>
	private int                  m_polaroid_cycle_index  = 0;

	private State                m_state             = State.Showcase;
	/// <summary>
	/// Timer of the current state, restarted by state_begin. globe_coroutine reads its t during
	/// Spin to shape the globe speed.
	/// </summary>
	private StateTimer           m_state_timer;
	
	/// <summary>
	/// Showcase entries for the current tier, read round-robin from m_showcase_entry_index by
	/// get_next_showcase_definition.
	/// </summary>
	private AnimalGachaEntry[]      m_showcase_entries;
	private int                     m_showcase_entry_index = 0;
	private TierType                m_showcase_tier        = TierType.Invalid;

	/// <summary>
	/// XP delta stored by on_currency_xp_changed_listener. When positive at reveal, it is shown as
	/// a flyoff and then cleared; on_show_start also clears it.
	/// </summary>
	private double m_player_xp_awarded = 0.0;
	
	/// <summary>
	/// Raised at the end of the reveal, once the awarded animal is on screen and the spin-again
	/// options are being tweened in.
	/// </summary>
	public static event System.Action<ScreenAnimalGacha> on_animal_gacha_sequence_complete_event;
	
	#region Interface
	/// <summary>
	/// Showcase is the idle state. on_dismiss_start forces the state back to it, so a dismissed
	/// screen reports not busy.
	/// </summary>
	public bool IsBusy
	{
		get { return m_state != State.Showcase; }
	}

	public Transform TransformWidgetProductGachaBronze
	{
		get { return m_widget_product_gacha_bronze.transform; }
	}

	public Transform TransformWidgetProductGachaSpinAgain
	{
		get { return m_widget_product_gacha_again.transform; }
	}
	
	public void on_currency_premium_click()
	{
		ScreenManager.show<ScreenShop>(ProductTypeIAP.CurrencyPremium50_USD01, UISource.ScreenAnimalGachaButtonCurrencyPremium);
	}
	
	public void on_screen_click()
	{
		m_is_screen_tapped = true;
	}
	
	public void on_info_click()
	{
		ScreenManager.show<ScreenAnimalInfo>(AnimalGachaManager.AwardedAnimal, UISource.ScreenAnimalGachaButtonInfo);
	}
	
	/// <summary>
	/// When the animal collection is over capacity, this only opens the collection-full popup and
	/// the screen stays in its current state. Otherwise collect runs with TierType.Invalid, so
	/// collected_coroutine ends in zoom out rather than another spin.
	/// </summary>
	public void on_spin_again_cancel_click()
	{
		if (AnimalManager.IsCapacityOverflowing)
		{
			PopupManager.show<PopupAnimalCollectionFull>(UISource.ScreenAnimalGachaButtonSpinAgainCancel);
			return;
		}
		
		collect();
	}
	
	/// <summary>
	/// Clears both handles after the base stops every coroutine, so later calls to
	/// start_tick_coroutine or on_show_start begin from empty handles.
	/// </summary>
	public override void on_stop_all_coroutines()
	{
		base.on_stop_all_coroutines();
		
		m_coroutine_globe = null;
		m_coroutine_tick  = null;
	}
	#endregion
	
	#region Screen Overloads
	protected override void add_listeners()
	{
		base.add_listeners();

		Currency.on_currency_xp_changed_event += on_currency_xp_changed_listener;
		ProductGacha.on_product_gacha_purchased_event += on_product_gacha_purchased_listener;
	}
	
	protected override void remove_listeners()
	{
		base.remove_listeners();

		Currency.on_currency_xp_changed_event -= on_currency_xp_changed_listener;
		ProductGacha.on_product_gacha_purchased_event -= on_product_gacha_purchased_listener;
	}
	
	/// <summary>
	/// Returns the HUD and music to the map layout and turns off every purchase and info input. The
	/// state goes back to Showcase, so a purchase event arriving later would start a fresh spin.
	/// </summary>
	protected override void on_dismiss_start()
	{
		base.on_dismiss_start();
		HUD.Bottom.show(UISource.ScreenAnimalGachaDismiss);
		HUD.Top.restore_parent(CurrencyType.Premium);
		m_pull_currency_premium = false;
		
		SoundManager.play_music(SoundType.MusicMap, false, 0.0f, true);
		SoundManager.stop_sound(SoundType.EventAnimalGachaTapToReveal);
		
		// disable buttons
		m_state = State.Showcase;
		// These are the same controls that prepare_spin and zoom_out_coroutine switch on, so the
		// screen is left with none of them usable.
		m_button_info.IsAvailable = false;
		m_widget_product_gacha_bronze.set_input_enabled(false);
		m_widget_product_gacha_silver.set_input_enabled(false);
		m_widget_product_gacha_again.set_input_enabled(false);
		m_button_spin_again_cancel.IsAvailable = false;
	}
	
	/// <summary>
	/// While Revealed, closing a popup when the awarded animal is not in the collection sends the
	/// screen back to the showcase through zoom out. If the animal is in the collection, the reveal
	/// stays on screen.
	/// </summary>
	protected override void on_popup_dismiss_listener(PopupBase popup)
	{
		base.on_popup_dismiss_listener(popup);
		
		if (m_state == State.Revealed && !AnimalManager.is_in_collection(AnimalGachaManager.AwardedAnimal))
		{
			start_tick_coroutine(zoom_out_coroutine());
		}
	}
	
	/// <summary>
	/// The globe coroutine is started on every show. A screen reshown while Revealed with the
	/// animal already collected keeps its reveal and only replays the glow. Every other show
	/// rebuilds the idle showcase and starts showcase_coroutine.
	/// </summary>
	protected override void on_show_start()
	{
		base.on_show_start();
		
		TimeHelper.start_coroutine<ScreenAnimalGacha>(this, globe_coroutine(), ref m_coroutine_globe);
		
		// This early return skips the reset below, so the reveal layout, the reparented winning
		// polaroid and the Revealed state all survive the reshow.
		if (m_state == State.Revealed && AnimalManager.is_in_collection(AnimalGachaManager.AwardedAnimal))
		{
			m_fx_reveal_glow.Play();
			return;
		}
		
		// reset UI
		set_background_texture(TierType.Invalid);
		m_player_xp_awarded = 0.0;
		
		// eagerly reset everything when not restoring from a resume
		m_roulette.localPosition = m_roulette_position_resting;
		m_roulette.localRotation = m_roulette_rotation_resting;
		m_roulette.localScale    = m_roulette_scale_resting;
		TweenAlpha.Begin(m_display_tap_prompt, 0.0f, 0.0f, 0.0f);
		m_tween_populate_polaroids_mask.Sample(1.0f, true);
		
		m_fx_tap_to_reveal_glow.Stop();
		m_fx_reveal_glow.Stop();
		m_fx_revealed_burst.Stop();
		
		m_fx_collected_burst.Stop();
		
		set_showcase_active(true, 0.0f);
		NGUITools.SetActive(m_tweens_collect, false);
		
		UIHelper.reset(m_tween_spin_again, false);
		UIHelper.reset(m_tweens_arrow, false);
		UIHelper.reset(m_tweens_collect, false);
		UIHelper.reset(m_tweens_reveal, false);
		UIHelper.reset(m_tweens_revealed, false);
		UIHelper.reset(m_tweens_tap_to_reveal, false);
		UIHelper.reset(m_tween_source_tap_to_reveal_pulse, false);
		
		// The idle showcase always uses the silver entries. set_showcase_tier would also fall back
		// to silver for any tier other than bronze.
		populate_showcase(TierType.Silver);
		
		// Runs after populate_showcase, which fills slots from the m_polaroid_cycle_index left by
		// the previous session. The ring is then re-laid and the index reset to 0 without
		// refilling.
		reset_polaroids();
		
		m_widget_product_gacha_bronze.populate(ProductManager.ProductGachaBronze);
		m_widget_product_gacha_silver.populate(ProductManager.ProductGachaSilver);
		m_widget_product_gacha_again.populate(null);
		
		m_button_info.IsAvailable = false;
		m_button_spin_again_cancel.IsAvailable = false;
		
		// start animations
		start_tick_coroutine(showcase_coroutine());
	}
	#endregion
	
	#region Tick Coroutine Management
	private void begin_spin(TierType tier_type)
	{
		start_tick_coroutine(zoom_in_coroutine(tier_type));
	}
	
	private void collect(TierType tier_type = TierType.Invalid)
	{
		start_tick_coroutine(collect_coroutine(tier_type));
	}
	
	/// <summary>
	/// Builds the rotation needed to bring the polaroid half a ring ahead of the cycle index to the
	/// front, then adds whole polaroid steps and the near miss. For example, with 12 polaroids, a
	/// centre angle of 40, 20 cycles and an offset of -9.5, the result is 40 + 15 * 20 - 9.5 =
	/// 330.5 degrees.
	/// </summary>
	private float calculate_spin_degrees(int spin_cycles, float near_miss_offset, out int next_center_index_offset)
	{
		float center_angle;
		get_next_center_polaroid(out next_center_index_offset, out center_angle);
		
		// The polaroids span half a circle, so one step is 180 / Length. With 12 polaroids that is
		// 15 degrees.
		float polaroid_angle = 180.0f / m_polaroids.Length;
		float degrees = center_angle + polaroid_angle * spin_cycles + near_miss_offset;
		
		return degrees;
	}
	
	/// <summary>
	/// Tests only the polaroid at m_polaroid_cycle_index, so it recycles at most one polaroid per
	/// call. It returns true when that polaroid was turned around, optionally refilled with the
	/// next showcase entry first.
	/// </summary>
	private bool cycle(bool populate = true, bool is_hidden = false)
	{
		WidgetAnimalGachaPolaroid polaroid = m_polaroids[m_polaroid_cycle_index];
		
		// A positive dot with world forward means the polaroid has not yet rotated past the edge
		// of the visible half, so it is left alone.
		if (Vector3.Dot(polaroid.transform.forward, Vector3.forward) > 0.0f)
		{
			return false;
		}
		
		if (populate)
		{
			polaroid.populate(get_next_showcase_definition(), m_showcase_tier, false, is_hidden);
		}
		
		// The index advances only on a recycle. The order of recycling therefore follows array
		// order, which populate_showcase mirrors when it fills slots.
		++m_polaroid_cycle_index;
		
		if (m_polaroid_cycle_index == m_polaroids.Length)
		{
			m_polaroid_cycle_index = 0;
		}

		// Turning the polaroid 180 degrees about the showcase axis moves it from the edge it just
		// passed to the opposite edge, where it comes back into view.
		polaroid.transform.RotateAround(m_showcase.position, m_showcase.up, 180.0f);
		
		return true;
	}
	
	/// <summary>
	/// The centre is the polaroid facing most nearly along world forward, found by the largest dot
	/// product. Its left and right neighbours are the adjacent array slots, wrapped at both ends of
	/// the array.
	/// </summary>
	private void get_center_polaroid(out WidgetAnimalGachaPolaroid left, out WidgetAnimalGachaPolaroid center, out WidgetAnimalGachaPolaroid right)
	{
		int   index     = -1;
		float max_angle = float.NegativeInfinity;

		for (int i = 0; i < m_polaroids.Length; ++i)
		{
			WidgetAnimalGachaPolaroid polaroid = m_polaroids[i];
			float angle = Vector3.Dot(polaroid.transform.forward, Vector3.forward);
			
			if (angle > max_angle)
			{
				max_angle = angle;
				index     = i;
			}
		}

		center = m_polaroids[index];
		left   = m_polaroids[ZooHelper.mod(index - 1, m_polaroids.Length)];
		right  = m_polaroids[ZooHelper.mod(index + 1, m_polaroids.Length)];
	}
	
	/// <summary>
	/// Picks the polaroid half a ring ahead of the cycle index and measures its unsigned angle to
	/// the roulette's forward. calculate_spin_degrees uses that angle as the base rotation.
	/// </summary>
	private WidgetAnimalGachaPolaroid get_next_center_polaroid(out int index_offset, out float center_angle_offset)
	{
		// Integer division rounds up for odd counts: 12 polaroids give 6, and 7 give 4.
		index_offset = (m_polaroids.Length + 1) / 2;
		
		int index = ZooHelper.mod(m_polaroid_cycle_index + index_offset, m_polaroids.Length);
		WidgetAnimalGachaPolaroid center = m_polaroids[index];
		center_angle_offset = Vector3.Angle(center.transform.forward, m_roulette.forward);
		
		return center;
	}
	
	/// <summary>
	/// Returns the current entry and advances the shared index, wrapping to 0 at the end. Each call
	/// therefore consumes one entry, in order.
	/// </summary>
	private AnimalDefinition get_next_showcase_definition()
	{
		AnimalDefinition definition = m_showcase_entries[m_showcase_entry_index++].Definition;
		
		if (m_showcase_entry_index == m_showcase_entries.Length)
		{
			m_showcase_entry_index = 0;
		}
		
		return definition;
	}
	#endregion
	
	#region Helpers
	private AlertType get_alert_type(TierType tier_type)
	{
		switch (tier_type)
		{
			case TierType.Bronze: return AlertType.AnimalGachaBronze;
			case TierType.Silver: return AlertType.AnimalGachaSilver;
			case TierType.Gold:   return AlertType.AnimalGachaGold;
		}
		
		return AlertType.Invalid;
	}
	
	private ProductGacha get_product_spin_again(TierType tier_type)
	{
		ProductType pt = ProductGacha.get_product_type(tier_type);
		return ProductManager.get_product(pt) as ProductGacha;
	}
	
	/// <summary>
	/// Switches the showcase tier first and then refills the ring from that tier's entries.
	/// </summary>
	private void populate_showcase(TierType tier, bool is_hidden = false, int starting_showcase_entry_index = 0)
	{
		set_showcase_tier(tier);
		populate_showcase(is_hidden, starting_showcase_entry_index);
	}

	/// <summary>
	/// Fills all polaroids, starting at the next one to be recycled and wrapping around. The slot
	/// at m_polaroid_cycle_index gets entry starting_showcase_entry_index and each later slot gets
	/// the entry after it. It also refreshes the recently unlocked animal types and their habitat
	/// icon.
	/// </summary>
	private void populate_showcase(bool is_hidden = false, int starting_showcase_entry_index = 0)
	{
		m_showcase_entry_index = starting_showcase_entry_index;
		
		for (int i = m_polaroid_cycle_index; i < m_polaroids.Length; ++i)
		{
			m_polaroids[i].populate(get_next_showcase_definition(), m_showcase_tier, false, is_hidden);
		}
		
		for (int i = 0; i < m_polaroid_cycle_index; ++i)
		{
			m_polaroids[i].populate(get_next_showcase_definition(), m_showcase_tier, false, is_hidden);
		}
		
		HabitatType habitat_type;
		// When this returns no animal types, the whole unlocked display is hidden. The info
		// widgets are still populated, with default values.
		AnimalType[] animal_types = ProductGacha.get_animal_types_unlocked_recently(out habitat_type);
		
		NGUITools.SetActive(m_display_animal_type_unlocked, (animal_types.Length > 0));
		
		for (int i = 0; i < m_widgets_animal_info_unlocked.Length; ++i)
		{
			// Widgets beyond the returned array's length receive value_or_default's result for
			// that index.
			AnimalType animal_type = animal_types.value_or_default(i);
			m_widgets_animal_info_unlocked[i].populate(animal_type, false);
		}
		
		m_grid_animal_types_unlocked.Reposition();
		m_widget_icon_habitat_type.set_sprite(HabitatManager.get_sprite_name(habitat_type));
	}
	
	/// <summary>
	/// Sets up the whole spin for the tier just bought. It picks the showcase slots, draws a near
	/// miss, computes the rotation, refills the ring so the winning entry lands in the centre slot,
	/// and switches the screen's controls and HUD to spin mode. It needs
	/// AnimalGachaManager.SelectedEntry and AwardedAnimal to be set already.
	/// </summary>
	private SpinData prepare_spin(TierType tier_type)
	{
		SpinData data = new SpinData();
		
		AnimalGachaEntry entry = AnimalGachaManager.SelectedEntry;
		Rarity rarity = entry.Definition.Rarity;

		data.Entries = set_showcase_tier(tier_type);
		data.EntryCenter = entry;
		data.SelectedIndex = AnimalGachaManager.get_random_showcase_index(tier_type, data.EntryCenter, out data.EntryLeft, out data.EntryRight);

		// A -1 from get_random_showcase_index falls back to slot 0, so the index stays inside the
		// showcase array.
		if (data.SelectedIndex == -1)
		{
			data.SelectedIndex = 0;
		}
		
		int spin_cycles_offset;
		// Half of the near miss chance goes to each edge band. With a chance of 0.2: a draw below
		// 0.1 lands in -1..-0.9, a draw below 0.9 lands in -0.9..+0.9, and the rest land in
		// +0.9..+1.
		float near_miss_chance   = AnimalGachaManager.NearMissChance;
		float edge_chance_min    = 0.5f * near_miss_chance;
		float edge_chance_max    = edge_chance_min;
		float middle_chance_max  = 1.0f - edge_chance_min;
		float probability        = UnityEngine.Random.value;
		float near_miss_position = 0.0f;

		if (probability < edge_chance_max)
		{
			near_miss_position = UnityEngine.Random.Range(-1.0f, -0.9f);
		}
		else if (probability < middle_chance_max)
		{
			near_miss_position = UnityEngine.Random.Range(-0.9f, +0.9f);
		}
		else
		{
			near_miss_position = UnityEngine.Random.Range(+0.9f, +1.0f);
		}

		// Converts the band position into degrees. For example, a half arc of 10, a position of
		// -0.95 and an adjustment of 1 give an offset of -9.5.
		data.NearMissOffset = m_polaroid_half_arc_length * near_miss_position * m_near_miss_adjustment;
		data.SpinDegrees = calculate_spin_degrees(m_spin_cycles, data.NearMissOffset, out spin_cycles_offset);
		
		// Starts the refill far enough back that every recycle during the spin consumes one entry
		// and the centre polaroid ends on SelectedIndex. For example, selected 5, offset 6, 20
		// cycles and 10 entries give -21, which ZooHelper.mod wraps into the 0..9 range.
		int showcase_entry_index = ZooHelper.mod(data.SelectedIndex - spin_cycles_offset - m_spin_cycles, data.Entries.Length);

		// Plays the mask tween just before the hidden refill below.
		UIHelper.play(m_tween_populate_polaroids_mask, true, true);
		populate_showcase(true, showcase_entry_index);
		set_background_texture(tier_type);

		Animal animal = AnimalGachaManager.AwardedAnimal;
		UIHelper.set_value(m_label_animal_type, animal.DefinitionDisplayName);
		
		m_widget_product_gacha_bronze.set_input_enabled(false);
		m_widget_product_gacha_silver.set_input_enabled(false);
		m_button_info.IsAvailable = true;
		m_button_spin_again_cancel.IsAvailable = true;
		NGUITools.SetActive(m_button_info, Statistics.get_num_gacha_spins() > 2); // help flow - delay button info availability until after second spin
		
		ProductGacha product_gacha = get_product_spin_again(tier_type);
		AlertType alert_type = get_alert_type(tier_type);
		m_widget_product_gacha_again.populate(product_gacha);
		m_widget_alert_spin_again.set_alert_types(alert_type);
		
		HUD.Bottom.dismiss(UISource.ScreenAnimalGachaPrepareSpin);
		HUD.Top.restore_parent(CurrencyType.Premium);
		m_pull_currency_premium = false;
		
		return data;
	}
	#endregion
	
	#region State Utility
	/// <summary>
	/// Lays the polaroids out under the showcase in reverse array order. They are spread from -90
	/// degrees in steps of 180 / Length, each placed m_showcase_radius behind its own facing and
	/// dropped by half its widget height plus the y adjustment. With 12 polaroids, the last one
	/// sits at -90 and the first at 75.
	/// </summary>
	private void reset_polaroids()
	{
		float angle = 180.0f / m_polaroids.Length;
		
		for (int i = 0; i < m_polaroids.Length; ++i)
		{
			WidgetAnimalGachaPolaroid polaroid = m_polaroids[m_polaroids.Length - 1 - i];
			Transform polaroid_transform       = polaroid.transform;
			
			// The showcase rotation is reset before each polaroid is placed, so the world position
			// computed from the polaroid's facing matches its unrotated local layout.
			m_showcase.localRotation = Quaternion.identity;
			UIHelper.set_parent(polaroid, m_showcase, false);
			polaroid_transform.localEulerAngles = new Vector3(0.0f, i * angle - 90.0f, 0.0f);
			polaroid_transform.position         = m_showcase.position + m_showcase_radius * -polaroid_transform.forward;
			polaroid_transform.localPosition    += new Vector3(0.0f, m_showcase_y_adjustment - NGUIMath.CalculateRelativeWidgetBounds(polaroid_transform).extents.y, 0.0f);
			polaroid_transform.localScale       = Vector3.one;
		}
		
		m_polaroid_cycle_index = 0;
	}

	private void set_background_texture(TierType spin_type)
	{
		switch (spin_type)
		{
			case TierType.Bronze: m_texture_background.mainTexture = m_texture_background_spin_bronze; break;
			case TierType.Silver: m_texture_background.mainTexture = m_texture_background_spin_silver; break;
			default:              m_texture_background.mainTexture = m_texture_background_showcase;    break;
		}
	}
	
	/// <summary>
	/// The start alpha is 1 when showing and 0 when hiding, tweened to the given duration. The
	/// reveal display is hidden either way, and the showcase particles play or stop to match.
	/// </summary>
	private void set_showcase_active(bool active, float duration)
	{
		NGUITools.SetActive(m_display_animal_reveal, false);
		float start_alpha = active ? 1.0f : 0.0f;
		
		for (int i = 0; i < m_display_showcase_active.Length; ++i)
		{
			TweenAlpha.Begin(m_display_showcase_active[i], duration, start_alpha, 0.0f);
		}
		
		if (active)
		{
			UIHelper.play(m_fx_showcase_active);
		}
		else
		{
			UIHelper.stop(m_fx_showcase_active, false);
		}
	}
	
	/// <summary>
	/// Gold and Invalid use the silver showcase. Only m_showcase_tier keeps the requested tier, and
	/// polaroids are populated with that tier.
	/// </summary>
	private AnimalGachaEntry[] set_showcase_tier(TierType tier)
	{
		m_showcase_tier = tier;

		switch (m_showcase_tier)
		{
			case TierType.Bronze: m_showcase_entries = AnimalGachaManager.ShowcaseBronze; break;
			case TierType.Silver: m_showcase_entries = AnimalGachaManager.ShowcaseSilver; break;
			default:              m_showcase_entries = AnimalGachaManager.ShowcaseSilver; break;
		};
		
		return m_showcase_entries;
	}
	#endregion

	#region Tick Coroutines
	/// <summary>
	/// Every state coroutine ends by starting its successor here. The states form one chain that
	/// shares a single coroutine handle.
	/// </summary>
	private void start_tick_coroutine(IEnumerator tick_coroutine)
	{
		TimeHelper.start_coroutine<ScreenAnimalGacha>(this, tick_coroutine, ref m_coroutine_tick);
	}
	
	/// <summary>
	/// Resets the tap flag with each state change, so a tap in one state cannot skip the next.
	/// </summary>
	private StateTimer state_begin(State state, float duration = float.PositiveInfinity, float time_begin_offset = 0.0f)
	{
		m_state = state;
		m_is_screen_tapped = false;
		StateTimer.begin(ref m_state_timer, duration, time_begin_offset);
		
		return m_state_timer;
	}
	
	/// <summary>
	/// Turns the globe every frame at a speed in degrees per second multiplied by deltaTime. During
	/// Spin, the spin speed is shaped by m_globe_curve at the spin timer's progress; in every other
	/// state, the globe uses the constant showcase speed.
	/// </summary>
	private IEnumerator globe_coroutine()
	{
		bool  is_infinite   = true;
		float spin_degrees = 0.0f;
		
		while (is_infinite)
		{
			yield return null;
			
			if (m_state == State.Spin)
			{
				spin_degrees  = m_globe_spin_degrees_per_s_spin * m_globe_curve.Evaluate(m_state_timer.t);
			}
			else
			{
				spin_degrees = m_globe_spin_degrees_per_s_showcase;
			}
			
			m_globe.Rotate(new Vector3(0.0f, Time.deltaTime * spin_degrees, 0.0f));
		}
		
		m_coroutine_globe = null;
	}
	
	/// <summary>
	/// Idle loop: the showcase turns slowly and cycle refills each polaroid that passes the edge,
	/// so the ring keeps showing new entries. This loop runs with no end condition.
	/// </summary>
	private IEnumerator showcase_coroutine()
	{
		state_begin(State.Showcase, float.PositiveInfinity, 0.0f);
		
		while (true)
		{
			yield return null;

			m_showcase.Rotate(new Vector3(0.0f, Time.deltaTime * m_showcase_spin_degrees_per_s, 0.0f));
			
			cycle();
		}
	}
	
	/// <summary>
	/// Switches the music for bronze and silver, fades out the showcase UI and prepares the spin,
	/// then blends the roulette from its resting pose to its zoom pose over m_zoom_in_duration.
	/// </summary>
	private IEnumerator zoom_in_coroutine(TierType tier_type)
	{
		// initialize state
		StateTimer timer = state_begin(State.ZoomIn, m_zoom_in_duration, 0.0f);
		
		// start music unduck
		SoundManager.stop_music(true, 0.0f);
		
		switch (tier_type)
		{
			case TierType.Bronze: SoundManager.play_music(SoundType.MusicGachaBronze, true, 1.0f, true); break;
			case TierType.Silver: SoundManager.play_music(SoundType.MusicGachaSilver, true, 1.0f, true); break;
		}
		
		// start fade out ui
		set_showcase_active(false, m_spin_fade_duration);

		// Prepared before the zoom begins, so the hidden refill and the HUD changes happen while
		// the roulette is moving.
		SpinData data = prepare_spin(tier_type);
		
		// start zoom
		while (true)
		{
			// The timer's t drives the blends of position, rotation and scale. The value left on
			// the timer when the zoom ends is passed on as the spin's begin offset.
			float t = timer.tick(m_zoom_in_duration);
			
			m_roulette.localPosition = Vector3.Lerp(m_roulette_position_resting, m_roulette_position_zoom, t);
			m_roulette.localRotation = Quaternion.Lerp(m_roulette_rotation_resting, m_roulette_rotation_zoom, t);
			m_roulette.localScale    = Vector3.Lerp(m_roulette_scale_resting, m_roulette_scale_zoom, t);
			
			if (timer.IsDone)
			{
				break;
			}
			
			yield return null;
		}
		
		// continue progressing in zoom time remaining
		start_tick_coroutine(spin_coroutine(timer.TimeRemaining, data));
	}
	
	/// <summary>
	/// Turns the showcase along m_spin_curve from its current angle to that angle plus SpinDegrees.
	/// LerpUnclamped lets curve values above 1 overshoot the target. Polaroids recycled along the
	/// way are refilled with hidden entries.
	/// </summary>
	private IEnumerator spin_coroutine(float time_begin_offset, SpinData data)
	{
		// initialize state
		StateTimer timer = state_begin(State.Spin, m_spin_duration, time_begin_offset);
		SoundManager.play_sound(SoundType.EventAnimalGachaSpin);
		
		// start ui
		UIHelper.play(m_tweens_arrow, true, true);
		
		// spin
		float angle_from = m_showcase.localEulerAngles.y;
		// Starts from the current local yaw, so the spin also works when it follows a collect with
		// the roulette still zoomed and the showcase left at its last stop.
		float angle_to   = angle_from + data.SpinDegrees;
		
		while (true)
		{
			// On a skip, the showcase jumps in one step to the centre angle plus the same near
			// miss, without extra cycles. The ring is then refilled so the selected entry still
			// lands in the centre slot.
			if (timer.process_skip(m_is_screen_tapped))
			{
				int spin_cycles_offset;
				float spin_degrees = calculate_spin_degrees(0, data.NearMissOffset, out spin_cycles_offset);
				m_showcase.Rotate(new Vector3(0.0f, spin_degrees, 0.0f));
				// A polaroid recycled by this jump shifts the mapping from slots to entries by
				// one, so the offset used for the refill drops by one.
				spin_cycles_offset -= cycle(false) ? 1 : 0;

				int showcase_entry_index = ZooHelper.mod(data.SelectedIndex - spin_cycles_offset, m_showcase_entries.Length);
				populate_showcase(true, showcase_entry_index);
				
				break;
			}
			
			float t = timer.tick(m_spin_duration);
			float curve_t = m_spin_curve.Evaluate(t);
			// The curve maps timer progress to spin progress, so the curve's shape sets how the
			// spin speeds up and slows down.
			float angle = Mathf.LerpUnclamped(angle_from, angle_to, curve_t);
			m_showcase.localRotation = Quaternion.AngleAxis(angle, Vector3.up);
			
			cycle(true, true);
			
			if (timer.IsDone)
			{
				break;
			}
			
			yield return null;
		}
		
		// continue progressing in spin time remaining
		start_tick_coroutine(tap_to_reveal_coroutine(timer.TimeRemaining, data));
	}
	
	/// <summary>
	/// Shows the landed neighbours, puts a glow and a pulsing prompt on the centre polaroid, and
	/// waits until the screen is tapped or the timeout ends. Either way it hands the centre
	/// polaroid to reveal_coroutine.
	/// </summary>
	private IEnumerator tap_to_reveal_coroutine(float time_begin_offset, SpinData data)
	{
		// initialize state
		StateTimer timer = state_begin(State.TapToReveal, m_tap_to_reveal_timeout, time_begin_offset);
		
		// duck and start music
		SoundManager.duck_music();
		SoundManager.stop_sound(SoundType.EventAnimalGachaSpin);
		SoundManager.play_sound(SoundType.EventAnimalGachaTapToReveal);
		
		// populate left and right polaroids
		WidgetAnimalGachaPolaroid polaroid_left  = null;
		WidgetAnimalGachaPolaroid polaroid_right = null;
		// Chooses the winner by what actually faces forward after the spin, not by a stored index,
		// and saves it in m_polaroid_center for the later states.
		get_center_polaroid(out polaroid_left, out m_polaroid_center, out polaroid_right);
		
		polaroid_left.develop(data.EntryLeft.Definition, m_showcase_tier, false);
		polaroid_right.develop(data.EntryRight.Definition, m_showcase_tier, false);
		
		// show prompt
		m_fx_tap_to_reveal_glow.transform.position = m_polaroid_center.transform.position;
		m_fx_tap_to_reveal_glow.Play();
		
		UIHelper.play(m_tweens_tap_to_reveal, true, false);
		UIHelper.play(m_tween_source_tap_to_reveal_pulse, true, true);
		
		// The prompt is placed at the centre polaroid plus its bounds' extents, which sets it
		// diagonally off the polaroid's corner.
		TweenAlpha.Begin(m_display_tap_prompt, FADE_DURATION, 1.0f, m_tap_to_reveal_prompt_threshold);

		// position prompt across from center polaroid
		m_display_tap_prompt.transform.position = m_polaroid_center.transform.position + NGUIMath.CalculateAbsoluteWidgetBounds(m_polaroid_center.transform).extents;
		
		// wait for tap or timeout
		while (true)
		{
			// A tap ends the wait at once, and the time left is handed to the reveal.
			if (timer.process_skip(m_is_screen_tapped))
			{
				break;
			}
			
			// progress in time remaining and animate
			timer.tick(m_tap_to_reveal_timeout);
			// Copies the pulse tween's scale onto the polaroid each frame. The last copied scale
			// stays on the polaroid and becomes the reveal's starting scale.
			m_polaroid_center.transform.localScale = m_tween_source_tap_to_reveal_pulse.transform.localScale;
			
			if (timer.IsDone)
			{
				break;
			}
			
			yield return null;
		}
		
		// revert center polaroid
		m_fx_tap_to_reveal_glow.Stop();
		
		// cancel prompt
		UIHelper.play(m_tweens_tap_to_reveal, false, false);
		UIHelper.reset(m_tween_source_tap_to_reveal_pulse, false);
		TweenAlpha.Begin(m_display_tap_prompt, FADE_DURATION, 0.0f, 0.0f);
		
		// continue progressing in tap to reveal time remaining
		start_tick_coroutine(reveal_coroutine(m_polaroid_center, timer.TimeRemaining));
	}
	
	/// <summary>
	/// Moves the winning polaroid onto the reveal attach point and blends it to the attach point's
	/// origin, identity rotation and unit scale over m_reveal_duration. It then develops the
	/// awarded animal, shows the reveal UI and the XP flyoff, and fires the completion event.
	/// </summary>
	private IEnumerator reveal_coroutine(WidgetAnimalGachaPolaroid polaroid, float time_begin_offset)
	{
		// initialize state
		StateTimer timer = state_begin(State.Reveal, m_reveal_duration, time_begin_offset);
		
		// set selected as child of roulette and calculate relative end transform
		m_polaroid_position_resting = polaroid.transform.localPosition;
		m_polaroid_rotation_resting = polaroid.transform.localRotation;
		// The start pose is read after reparenting, so the blend starts from the polaroid's pose
		// expressed in the attach point's space.
		UIHelper.set_parent(polaroid, m_attach_point_revealed, false);
		Vector3 position_from       = polaroid.transform.localPosition;
		Quaternion rotation_from    = polaroid.transform.localRotation;
		Vector3 scale_from          = polaroid.transform.localScale;
		
		// start animations
		UIHelper.play(m_tweens_arrow, false, false);
		// NOTE: hide rarity ahead of develop to avoid off-spin/lag popping
		polaroid.hide_rarity(FADE_DURATION);
		polaroid.hide_clothespins(FADE_DURATION);

		while (true)
		{
			// progress in time remaining and animate
			float t = timer.tick(m_reveal_duration);
			// Each blend ends at the attach point's own origin, with no rotation and unit scale.
			polaroid.transform.localPosition = Vector3.Lerp(position_from, Vector3.zero, t);
			polaroid.transform.localRotation = Quaternion.Lerp(rotation_from, Quaternion.identity, t);
			polaroid.transform.localScale    = Vector3.Lerp(scale_from, Vector3.one, t);
			
			if (timer.IsDone)
			{
				break;
			}
			
			yield return null;
		}
		
		// begin revealed timer
		state_begin(State.Revealed, float.PositiveInfinity, 0.0f);
		// start animations for success (sparkle, show ui)
		NGUITools.SetActive(m_display_animal_reveal, true);
		// The Revealed state has no timeout and stays until a purchase, the cancel button or a
		// popup dismiss moves it on.
		AnimalDefinition animal_definition = AnimalGachaManager.SelectedEntry.Definition;
		polaroid.develop(animal_definition, m_showcase_tier, false);

		for (int i = 0; i < m_widgets_star_rarity.Length; ++i)
		{
			WidgetStarRarity star_rarity = m_widgets_star_rarity[i];
			// Only star widgets whose rarity equals the animal's rarity stay active.
			NGUITools.SetActive(star_rarity, star_rarity.Rarity == animal_definition.Rarity);
		}
		
		m_fx_reveal_glow.transform.position = polaroid.transform.position;
		m_fx_reveal_glow.Play();
		
		UIHelper.play(m_tweens_reveal, true, true);
		// The value UIHelper.play returns for the revealed tweens becomes the spin-again tween's
		// delay, so the spin-again tween waits that long before starting.
		m_tween_spin_again.delay = UIHelper.play(m_tweens_revealed, true, true);
		UIHelper.play(m_tween_spin_again, true, true);
		
		SoundManager.stop_sound(SoundType.EventAnimalGachaTapToReveal);
		SoundManager.play_sound(SoundType.EventAnimalGachaReveal);
		SoundManager.play_sound(SoundType.EventParticleBurst);
		m_fx_revealed_burst.Play();

		HUD.Top.pull_to_foreground(CurrencyType.Premium);
		m_pull_currency_premium = true;
		
		// The XP flyoff is shown once per reveal and then cleared.
		if (m_player_xp_awarded > 0.0)
		{
			FlyoffManager.show_currency_flyoffs(this, CurrencyType.XP, m_player_xp_awarded, 0.0f, transform, false);
			m_player_xp_awarded = 0.0;
		}
		
		// fire sequence event
		if (on_animal_gacha_sequence_complete_event != null)
		{
			on_animal_gacha_sequence_complete_event(this);
		}
	}
	
	/// <summary>
	/// Plays the collect feedback and disables the spin-again controls. Collect lasts for the value
	/// UIHelper.play returns for the collect tweens, then hands the chosen tier on to
	/// collected_coroutine.
	/// </summary>
	private IEnumerator collect_coroutine(TierType tier_type = TierType.Invalid)
	{
		// initialize state
		SoundManager.stop_sound(SoundType.EventAnimalGachaReveal);
		SoundManager.play_sound_acquired(AnimalGachaManager.AwardedAnimal);
		SoundManager.play_sound(SoundType.EventAnimalGachaCollect);
		NGUITools.SetActive(m_tweens_collect, true);
		// Activating the collect tweens' objects before playing them is what lets them run, and
		// UIHelper.play's return value sets how long the Collect state lasts.
		StateTimer timer = state_begin(State.Collect, UIHelper.play(m_tweens_collect, true, true), 0.0f);

		// disable input
		m_button_info.IsAvailable = false;
		m_widget_product_gacha_again.set_input_enabled(false);
		m_button_spin_again_cancel.IsAvailable = false;

		while (true)
		{
			// progress in time remaining and animate
			timer.tick();
			
			if (timer.IsDone)
			{
				break;
			}
			
			yield return null;
		}

		start_tick_coroutine(collected_coroutine(timer.TimeRemaining, tier_type));
	}
	
	/// <summary>
	/// After the collected burst and timeout, the tier picks the next step. Invalid zooms out to
	/// the showcase. A real tier puts the winning polaroid back and starts a new spin at once, with
	/// the roulette still zoomed.
	/// </summary>
	private IEnumerator collected_coroutine(float time_begin_offset, TierType tier_type = TierType.Invalid)
	{
		// initialize state
		StateTimer timer = state_begin(State.Collected, m_collected_timeout, time_begin_offset);
		
		m_fx_collected_burst.Play();

		while (true)
		{
			// progress in time remaining and animate
			timer.tick(m_collected_timeout);
			
			if (timer.IsDone)
			{
				break;
			}
			
			yield return null;
		}

		// Invalid is the default from the cancel button. A purchase made while Revealed passes its
		// product's tier instead.
		if (tier_type == TierType.Invalid)
		{
			start_tick_coroutine(zoom_out_coroutine(timer.TimeRemaining));
			yield break;
		}

		m_fx_reveal_glow.Stop();
		
		// manually revert some values and return to original parent
		UIHelper.set_parent(m_polaroid_center, m_showcase, false);
		// The polaroid returns to the local pose saved when it was revealed, with unit scale
		// restored.
		m_polaroid_center.transform.localPosition  = m_polaroid_position_resting;
		m_polaroid_center.transform.localRotation  = m_polaroid_rotation_resting;
		m_polaroid_center.transform.localScale     = Vector3.one;
		
		// start spin
		NGUITools.SetActive(m_tweens_collect, false);
		UIHelper.reset(m_tweens_collect, false);
		UIHelper.reset(m_tweens_reveal, false);
		UIHelper.reset(m_tweens_revealed, false);
		UIHelper.reset(m_tween_spin_again, false);
		// prepare_spin runs below before the new spin starts, so the hidden refill and the HUD
		// switch happen ahead of the spin state.
		SoundManager.lift_music();
		
		// continue spinning right away to free up the gacha again
		start_tick_coroutine(spin_coroutine(timer.TimeRemaining, prepare_spin(tier_type)));
	}
	
	/// <summary>
	/// Blends the roulette back to its resting pose and the winning polaroid back to its saved slot
	/// over m_zoom_out_duration. It then restores the idle silver showcase, HUD, background and
	/// purchase buttons before restarting the idle loop.
	/// </summary>
	private IEnumerator zoom_out_coroutine(float time_begin_offset = 0.0f)
	{
		// initialize state
		StateTimer timer = state_begin(State.ZoomOut, m_zoom_out_duration, time_begin_offset);
		
		// start music
		SoundManager.stop_music(true, 0.0f);
		SoundManager.play_music(SoundType.MusicMap, true, 1.0f, true);

		m_fx_reveal_glow.Stop();
		
		// parent polaroid back to top part of globe
		UIHelper.set_parent(m_polaroid_center, m_showcase, false);
		// The blend starts from the polaroid's pose after reparenting, whether it came from the
		// reveal attach point or was already on the showcase.
		Vector3 pos_from    = m_polaroid_center.transform.localPosition;
		Quaternion rot_from = m_polaroid_center.transform.localRotation;
		Vector3 scale_from  = m_polaroid_center.transform.localScale;

		// start zoom out
		NGUITools.SetActive(m_tweens_collect, false);
		UIHelper.reset(m_tweens_collect, false);
		UIHelper.play(m_tweens_reveal, false, false);
		UIHelper.play(m_tweens_revealed, false, false);
		// Clearing the delay makes the spin-again tween reverse straight away, instead of waiting
		// out the delay set by the reveal.
		m_tween_spin_again.delay = 0.0f;
		UIHelper.play(m_tween_spin_again, false, false);
		
		while (true)
		{
			float t = timer.tick(m_zoom_out_duration);
			
			m_roulette.localPosition = Vector3.Lerp(m_roulette_position_zoom, m_roulette_position_resting, t);
			m_roulette.localRotation = Quaternion.Lerp(m_roulette_rotation_zoom, m_roulette_rotation_resting, t);
			m_roulette.localScale    = Vector3.Lerp(m_roulette_scale_zoom, m_roulette_scale_resting, t);
			
			// The polaroid follows the same t as the roulette, so both come to rest in the same
			// frame.
			m_polaroid_center.transform.localPosition = Vector3.Lerp(pos_from, m_polaroid_position_resting, t);
			m_polaroid_center.transform.localRotation = Quaternion.Lerp(rot_from, m_polaroid_rotation_resting, t);
			m_polaroid_center.transform.localScale    = Vector3.Lerp(scale_from, Vector3.one, t);
			
			if (timer.IsDone)
			{
				break;
			}
			
			yield return null;
		}
		
		// restore showcase with masking
		UIHelper.play(m_tween_populate_polaroids_mask, true, true);
		// The mask tween plays before this refill. The ring is filled from the current cycle
		// index, not from a fresh layout.
		populate_showcase(TierType.Silver);
		set_background_texture(TierType.Invalid);
		HUD.Bottom.show(UISource.ScreenAnimalGachaZoomOut);
		HUD.Top.restore_parent(CurrencyType.Premium);
		m_pull_currency_premium = false;
		set_showcase_active(true, m_spin_fade_duration);
		
		// Only the bronze and silver purchase widgets are turned back on. The spin-again widget
		// and the buttons stay off until the next prepare_spin.
		m_widget_product_gacha_bronze.set_input_enabled(true);
		m_widget_product_gacha_silver.set_input_enabled(true);
		
		// continue progress in idle mode
		start_tick_coroutine(showcase_coroutine());
	}
	#endregion
	
	#region Foreign Event Listeners
	/// <summary>
	/// Pauses the HUD XP display and keeps the latest delta, so the XP arrives as a flyoff during
	/// the reveal rather than ticking in the HUD.
	/// </summary>
	private void on_currency_xp_changed_listener(Currency currency, double delta, CurrencySource source)
	{
		HUD.Top.pause(this, CurrencyType.XP);
		
		// Each event overwrites the stored value rather than adding to it, so only the last delta
		// before the reveal is shown.
		m_player_xp_awarded = delta;
	}
	
	/// <summary>
	/// A purchase starts a spin from Showcase, or a collect followed by a spin from Revealed. A
	/// null product or a purchase during any other state changes nothing on this screen.
	/// </summary>
	private void on_product_gacha_purchased_listener(ProductGacha product, ValidationBehavior source)
	{
		if (product == null)
		{
			return;
		}

		TierType tier = product.TierType;

		switch (m_state)
		{
			case State.Showcase:
				begin_spin(tier);
				break;

			case State.Revealed:
				collect(tier);
				break;
		}
	}
	#endregion
}
