/*
 * Runs the egg-hatching reveal. show stores the egg. on_show_start hatches it, places the animal
 * in its habitat or queues it for the full-habitat popup, sets up textures, rarity stars and
 * music, then starts egg_coroutine. egg_coroutine blocks input, plays the egg animation and waits
 * for the animal widget to load and for m_delay_animal_show, then runs animal_coroutine.
 * animal_coroutine celebrates and, after m_delay_dismiss, opens ScreenAnimalInfo. The two
 * coroutine handles are the shared state that on_click reads to tell whether a click should skip
 * the egg phase or leave the screen.
 */
using UnityEngine;
using System.Collections;



public class ScreenEggHatch : ScreenBase
{
  #region Inspector
  /// <summary>
  /// There is one star widget per rarity; on_show_start activates only those whose Rarity matches
  /// the hatched animal.
  /// </summary>
  [HideInInspector]
  [SerializeField] WidgetStarRarity[] m_widgets_star_rarity;
  [SerializeField] Animation m_animation_egg;
  /// <summary>
  /// Seconds waited after the animal widget has loaded before the reveal starts.
  /// </summary>
  [SerializeField] float m_delay_animal_show;
  /// <summary>
  /// Seconds the reveal stays up before ScreenAnimalInfo opens on its own.
  /// </summary>
  [SerializeField] float m_delay_dismiss;
  [SerializeField] UILabel m_label_animal_type;
  [SerializeField] UITweener m_tween_label;
  [SerializeField] WidgetAnimalInfo m_widget_animal_info; 
  [SerializeField] WidgetEggInfo m_widget_egg_info;
  [SerializeField] WidgetIcon2D m_widget_egg_bottom;
  [SerializeField] WidgetIcon2D m_widget_egg_top;
  [SerializeField] WidgetIcon2D m_widget_egg_whole; 
  #endregion

  #region Protected Members
  protected override UISource UISourceDismiss { get { return UISource.ScreenEggHatchButtonDismiss; } }
  #endregion

  #region Private members
  /// <summary>
  /// Filled by hatching in on_show_start. invoke_show clears it before base.show, so a non-null
  /// value at show start means the screen is starting again without passing through invoke_show.
  /// </summary>
  private Animal m_animal;
  private Coroutine m_coroutine_animal;
  /// <summary>
  /// A non-null value marks the egg phase; on_click checks it.
  /// </summary>
  private Coroutine m_coroutine_egg;
  private Egg m_egg;
  private HabitatType m_habitat_type = HabitatType.Invalid;
	#endregion

	#region Callbacks
  /// <summary>
  /// During the egg phase, a click starts animal_coroutine with skipping on, which stops the egg
  /// coroutine and jumps the animation to its end. Otherwise the click opens ScreenAnimalInfo at
  /// once with the button-dismiss source.
  /// </summary>
  public void on_click()
  {
    if (m_coroutine_egg != null)
    {
      TimeHelper.start_coroutine<ScreenEggHatch>(this, animal_coroutine(true), ref m_coroutine_animal);
    }
    else
    {
      ScreenManager.show<ScreenAnimalInfo>(m_animal, UISourceDismiss);
    }
  }
	#endregion

  #region Overriden Methods
  /// <summary>
  /// A stopped coroutine never reaches its own trailing "= null" line, so both handles are cleared
  /// here. This keeps on_click from reading a stale egg phase.
  /// </summary>
  public override void on_stop_all_coroutines()
  {
    base.on_stop_all_coroutines();
    m_coroutine_animal = null;
    m_coroutine_egg = null;
  }

  /// <summary>
  /// Nothing happens with fewer than two arguments. The egg is picked out of args, and the full
  /// args still go on to base.show.
  /// </summary>
  public override void show(params object[] args)
  {
    if (args.Length > 1)
    {
      invoke_show(ZooHelper.get<Egg>(args), args);
    }
  }

  protected override void add_listeners()
  {
    base.add_listeners();
    WorldObjectAnimal.on_world_object_animal_click_event += on_world_object_animal_click_listener;
  }

  protected override void remove_listeners()
  {
    base.remove_listeners();
    WorldObjectAnimal.on_world_object_animal_click_event -= on_world_object_animal_click_listener;
  }
  #endregion
  #region Show
  /// <summary>
  /// Replaces the looping hatch music with looping map music as the screen closes.
  /// </summary>
  protected override void on_dismiss_start()
  {
    base.on_dismiss_start();
    SoundManager.stop_music(true);
    SoundManager.play_music(SoundType.MusicMap, true, loop: true);
  }

  protected override void on_show_start()
  {
    base.on_show_start();
    // A resurrected screen must not hatch the same egg a second time, so it dismisses instead.
    if (m_animal != null)
    {
      dismiss(UISource.ScreenManagerResurrect);
      return;
    }
    if (m_egg == null)
    {
      dismiss(UISource.NullReference);
      return;
    }
    m_habitat_type = m_egg.HabitatType;
    // hatch produces the animal. A null result dismisses the screen before any placement or UI
    // work.
    m_animal = m_egg.hatch();
    if (m_animal == null)
    {
      dismiss(UISource.NullReference);
      return;
    }
    // With a free animal socket the animal is assigned now. Otherwise it is handed to
    // PopupHabitatFull as pending, together with the habitat type read from the egg.
    if (HabitatManager.is_socket_animal_available(m_habitat_type))
    {
      HabitatManager.assign_habitat(m_animal, m_habitat_type);
    }
    else
    {
      PopupHabitatFull.set_pending(m_animal, m_habitat_type);
    }
    // Both info widgets start hidden; egg_coroutine populates them later.
    NGUITools.SetActive(m_widget_animal_info, false);
    NGUITools.SetActive(m_widget_egg_info, false);
    // Rewinds the egg animation so a reused screen plays it from the start.
    UIHelper.reset(m_animation_egg);
    UIHelper.set_value(m_label_animal_type, StringCache.DISPLAY_NAMES_ANIMAL_TYPE[m_animal.AnimalType]);
    m_widget_egg_bottom.set_texture(m_egg.TextureNameBottom);
    m_widget_egg_top.set_texture(m_egg.TextureNameTop);
    m_widget_egg_whole.set_texture(m_egg.TextureNameWhole);
    // Each widget is active only if its Rarity equals the animal's. With one widget per rarity,
    // exactly one shows; if none matches, all stay hidden.
    for (int i = 0; i < m_widgets_star_rarity.Length; i++)
    {
      WidgetStarRarity widget = m_widgets_star_rarity[i];
      NGUITools.SetActive(widget, widget.Rarity == m_animal.Rarity);
    }
    // Silences the ready-to-hatch cue and the current music before the hatch music starts looping.
    SoundManager.stop_sound(SoundType.UIEggReadyToHatch);
    SoundManager.stop_music(true);
    SoundManager.play_music(SoundType.MusicEggHatch, true, loop: true);
    TimeHelper.start_coroutine<ScreenEggHatch>(this, egg_coroutine(), ref m_coroutine_egg);
  }

  /// <summary>
  /// Clearing m_animal first lets on_show_start treat this call as a fresh hatch rather than a
  /// resurrection.
  /// </summary>
  private void invoke_show(Egg egg, params object[] args)
  {
    m_animal = null;
    m_egg = egg;
    base.show(args);
  }

  /// <summary>
  /// This is the reveal phase. It stops the egg coroutine first so a skip cannot leave both phases
  /// running, gives input back, and with is_animation_skipped jumps the egg animation to its end.
  /// After m_delay_dismiss it opens ScreenAnimalInfo with the auto-dismiss source.
  /// </summary>
  private IEnumerator animal_coroutine(bool is_animation_skipped = false)
  {
    TimeHelper.stop_coroutine<ScreenEggHatch>(this, ref m_coroutine_egg);
    enable_input(this);
    if (is_animation_skipped)
    {
      UIHelper.skip(m_animation_egg);
    }
    // The 3D animal may not exist yet, for example after an early skip, so the celebration is
    // played only when it does.
    if (m_widget_animal_info.WorldObjectAnimal != null)
    {
      m_widget_animal_info.WorldObjectAnimal.play_animation(AnimationType.Celebrate);
    }
    SoundManager.play_sound(SoundType.UIAnimalReveal);
    yield return TimeHelper.get_yield(m_delay_dismiss);
    ScreenManager.show<ScreenAnimalInfo>(m_animal, UISource.ScreenEggHatchAutoDismiss);
    m_coroutine_animal = null;
  }
  
  /// <summary>
  /// Input is disabled while the egg animation and label tween play. The egg info is populated
  /// first, and the animal info one frame later.
  /// </summary>
  private IEnumerator egg_coroutine()
  {
    disable_input(this);
    UIHelper.play(m_tween_label);
    UIHelper.play(m_animation_egg);
    m_widget_egg_info.populate(m_egg);
    yield return null;
    m_widget_animal_info.populate(m_animal);
    // Waits only while the widget is still loading and has no world object; the loop ends as soon
    // as either condition changes.
    while (m_widget_animal_info.IsLoading && m_widget_animal_info.WorldObjectAnimal == null)
    {
      yield return null;
    }
    // Input comes back early only when the hatched-egg statistic is above 1. Otherwise the egg
    // phase cannot be skipped, and input stays off until animal_coroutine enables it.
    if (Statistics.get_num_eggs_hatched() > 1)
    {
      enable_input(this);
    }
    yield return TimeHelper.get_yield(m_delay_animal_show);
    // Yields on the reveal coroutine, so the egg phase lasts until the reveal finishes or the egg
    // coroutine is stopped.
    yield return TimeHelper.start_coroutine<ScreenEggHatch>(this, animal_coroutine(), ref m_coroutine_animal);
    m_coroutine_egg = null;
  }
  #endregion

  #region Listeners
  /// <summary>
  /// A click on the 3D animal counts as on_click only while input is enabled.
  /// </summary>
  private void on_world_object_animal_click_listener(WorldObjectAnimal world_object)
  {
    if (!IsInputDisabled)
    {
      on_click();
    }
  }
  #endregion
}
