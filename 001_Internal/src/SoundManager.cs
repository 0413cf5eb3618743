/*
 * Central audio service for the game: it plays music on one dedicated source and sound effects on
 * three pools of AudioSources (general one-shots, looping sounds, animal sounds), and turns game
 * events into sound cues. Sound items are found among the manager's child components in Awake and
 * indexed by type, while the pools start with the AudioSources on three configured nodes. Music
 * volume changes (fade in, fade out, duck, lift) all run through one transition coroutine whose
 * state lives in s_music_state, and newer transitions cancel older ones by id. setup must run
 * after Awake so the pools, listeners and saved mute flags are in place.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Handles data related to all sounds on the map.
/// </summary>
public class SoundManager : ManagerSingleton<SoundManager>
{
    #region Properties (public)

    /// <summary>
    /// Gets or sets the pause state of animal sound effect.
    /// </summary>
    public static PauseState PauseStateAnimalSound
    {
        // A PauseState instance is only created in setup, so reading IsPaused on it before setup
        // has run has nothing to read.
        get;
        set;
    }

    /// <summary>
    /// Gets the music state.
    /// </summary>
    public static MusicState MusicState
    {
        // Only transition_music_coroutine writes the backing field; every other method reads it to
        // decide whether a music request may act.
        get { return s_music_state; }
    }

    /// <summary>
    /// Gets or sets a value indicating whether [music should be muted].
    /// </summary>
    public static bool MuteMusic
    {
        // Reads the persisted flag through SaveSystem, defaulting to false so audio plays on a
        // fresh install.
        get
        {
            return SaveSystem.get_bool(SoundManager.MUTE_SFX_SAVE_KEY, false);
        }
        // Persists the flag first and then applies it to the music source at once, so the saved
        // value and the live mute state agree.
        set
        {
            SaveSystem.set_bool(SoundManager.MUTE_SFX_SAVE_KEY, value);

            ManagerSingleton<SoundManager>.Data.m_music_source.mute = value;
        }
    }

    /// <summary>
    /// Gets or sets a value indicating whether [audio effects should be muted].
    /// </summary>
    public static bool MuteSFX
    {
        // Reads the persisted effects flag through SaveSystem with false as the default.
        get
        {
            return SaveSystem.get_bool(SoundManager.MUTE_MUSIC_SAVE_KEY, false);
        }
        // Saves the flag, then mutes or unmutes every source in all three effect pools and sets
        // the NGUI interface volume to 0 or 1, so a single setter controls all non-music audio.
        set
        {
            SaveSystem.set_bool(SoundManager.MUTE_MUSIC_SAVE_KEY, value);

            foreach (KeyValuePair<AudioSource, SoundItem> data in s_audio_sources)
            {
                data.Key.mute = value;
            }

            foreach (KeyValuePair<AudioSource, SoundItemAnimal> data in s_audio_sources_animal)
            {
                data.Key.mute = value;
            }

            foreach (KeyValuePair<AudioSource, SoundItem> data in s_audio_sources_looping)
            {
                data.Key.mute = value;
            }

            NGUITools.soundVolume = value ? 0.0f : 1.0f;
        }
    }

    /// <summary>
    /// Startup sequence: subscribe to game events, reapply the saved mute flags to the live
    /// sources, place the manager at the camera position, then create a fresh animal pause state
    /// that starts unpaused.
    /// </summary>
    public static void setup()
    {
        SoundManager.add_listeners();

        SoundManager.restore_audio();

        SoundManager.s_transform.position = Main.Camera.transform.position;

        SoundManager.PauseStateAnimalSound = new PauseState();
    }

    #endregion

    #region Methods (public)

    /// <summary>
    /// Returns the first pooled source whose most recently assigned item has the requested type,
    /// choosing the looping or the one-shot pool. The match is against the last item assigned to
    /// the source, so the returned source is not necessarily still playing. It returns null for
    /// unknown types or when no source has held that sound.
    /// </summary>
    public AudioSource get_audio_source(SoundType sound_type, bool looping)
    {
        // The lookup here only rejects types that are Invalid or not registered; the variable is
        // then reused for each pool entry.
        SoundItem sound = SoundManager.get_sound(sound_type);
        if (sound == null)
        {
            return null;
        }

        Dictionary<AudioSource, SoundItem> sources = looping ? SoundManager.s_audio_sources_looping : SoundManager.s_audio_sources;
        foreach (KeyValuePair<AudioSource, SoundItem> data in sources)
        {
            sound = data.Value;

            if (sound == null)
            {
                continue;
            }

            if (sound.SoundType == sound_type)
            {
                return data.Key;
            }
        }

        return null;
    }

    /// <summary>
    /// Animal counterpart of the lookup above, searching only the animal pool by SoundTypeAnimal.
    /// </summary>
    public AudioSource get_audio_source(SoundTypeAnimal sound_type_animal)
    {
        SoundItemAnimal sound = SoundManager.get_sound(sound_type_animal);
        if (sound == null)
        {
            return null;
        }

        foreach (KeyValuePair<AudioSource, SoundItemAnimal> data in SoundManager.s_audio_sources_animal)
        {
            sound = data.Value;

            if (sound == null)
            {
                continue;
            }

            if (sound.SoundTypeAnimal == sound_type_animal)
            {
                return data.Key;
            }
        }

        return null;
    }

    /// <summary>
    /// Clip length in seconds for a registered sound, or 0 when the type is Invalid or
    /// unregistered.
    /// </summary>
    public static float get_duration(SoundType sound)
    {
        SoundItemBase sound_item = SoundManager.get_sound(sound);

        return null == sound_item ? 0.0f : sound_item.AudioClip.length;
    }

    /// <summary>
    /// The configured volume of a registered sound, or 0 when the type is Invalid or unregistered.
    /// </summary>
    public static float get_default_volume(SoundType sound)
    {
        SoundItemBase sound_item = SoundManager.get_sound(sound);

        return null == sound_item ? 0.0f : sound_item.Volume;
    }

    /// <summary>
    /// Lowers the music to a fraction of its normal volume. A positive delay schedules a later call
    /// with no delay through s_wait_to_adjust_music; since every duck, lift, pause and stop call
    /// cancels that handle first, only the most recent request stays pending.
    /// </summary>
    public static void duck_music(float delay = 0.0f)
    {
        SoundManager.stop_coroutine(ref SoundManager.s_wait_to_adjust_music);

        // The base volume is the current track's configured Volume, or 1 when no track is recorded
        // (for example after pause_music or stop_music cleared it).
        float start = SoundManager.s_current_music != null ? SoundManager.s_current_music.Volume : 1.0f;

        if (delay > 0.0f)
        {
            SoundManager.wait_to_call(SoundManager.on_wait_to_duck_music, ref SoundManager.s_wait_to_adjust_music, delay, false);
        }
        else
        {
            // Ducking is skipped when music is silent or leaving, or when it is already ducking or
            // ducked; it proceeds from any other state.
            switch (SoundManager.s_music_state)
            {
                case MusicState.Stopped:
                case MusicState.Paused:
                case MusicState.FadingOut:
                case MusicState.Ducking:
                case MusicState.Ducked:
                    return;
                default:
                    // The target is base times the ducked modifier, e.g. Volume 0.8 with a
                    // modifier of 0.5 gives 0.4, reached over the ducking duration along the
                    // ducking curve.
                    SoundManager.start_coroutine(SoundManager.transition_music_coroutine
                    (
                        MusicState.Ducking,
                        MusicState.Ducked,
                        start * SoundManager.Data.m_music_ducked_modifier,
                        SoundManager.Data.m_music_ducking_duration,
                        SoundManager.Data.m_music_ducking_curve
                    ),
                    ref SoundManager.s_coroutine_transition_music);
                    break;
            }
        }
    }

    /// <summary>
    /// Restores the music to its full configured volume after a duck, with the same delayed-call
    /// scheme as duck_music.
    /// </summary>
    public static void lift_music(float delay = 0.0f)
    {
        SoundManager.stop_coroutine(ref SoundManager.s_wait_to_adjust_music);

        float end = SoundManager.s_current_music != null ? SoundManager.s_current_music.Volume : 1.0f;

        if (delay > 0.0f)
        {
            SoundManager.wait_to_call(SoundManager.on_wait_to_lift_music, ref SoundManager.s_wait_to_adjust_music, delay, false);
        }
        else
        {
            // Lifting is skipped when music is stopped, paused or already at or heading to full
            // volume; it runs from any other state, such as Ducking or Ducked.
            switch (SoundManager.s_music_state)
            {
                case MusicState.Stopped:
                case MusicState.Playing:
                case MusicState.Paused:
                case MusicState.FadingIn:
                case MusicState.Lifting:
                    return;
                default:
                    SoundManager.start_coroutine(SoundManager.transition_music_coroutine
                    (
                        MusicState.Lifting,
                        MusicState.Playing,
                        end,
                        SoundManager.Data.m_music_lifting_duration,
                        SoundManager.Data.m_music_lifting_curve
                    ),
                    ref SoundManager.s_coroutine_transition_music);
                    break;
            }
        }
    }

    /// <summary>
    /// Clears all stored coroutine handles after the base class stops the coroutines, so later
    /// stop_coroutine calls and null checks do not act on coroutines that have already ended.
    /// </summary>
    public override void on_stop_all_coroutines()
    {
        base.on_stop_all_coroutines();

        SoundManager.s_coroutine_play_music = null;
        SoundManager.s_coroutine_play_sound = null;
        SoundManager.s_coroutine_transition_music = null;
        SoundManager.s_wait_to_adjust_music = null;
    }

    /// <summary>
    /// Fades or cuts the music to silence and leaves the source paused. With a delay, the fade
    /// choice is kept in s_music_fade_out because the scheduled callback takes no arguments.
    /// </summary>
    public static void pause_music(bool fade_out = false, float delay = 0.0f)
    {
        SoundManager.stop_coroutine(ref SoundManager.s_wait_to_adjust_music);

        if (delay > 0.0f)
        {
            SoundManager.s_music_fade_out = fade_out;

            SoundManager.wait_to_call(SoundManager.on_wait_to_pause_music, ref SoundManager.s_wait_to_adjust_music, delay, false);
        }
        else
        {
            // Nothing to do when the music is already silent and still.
            if (SoundManager.s_music_state == MusicState.Stopped || SoundManager.s_music_state == MusicState.Paused)
            {
                return;
            }

            // Clearing the current track makes a later duck use 1 as its base and lets play_music
            // restart the same track.
            SoundManager.s_current_music = null;
            SoundManager.start_coroutine(SoundManager.transition_music_coroutine
            (
                MusicState.FadingOut,
                MusicState.Paused,
                0.0f,
                fade_out ? SoundManager.Data.m_music_fade_out_duration : 0.0f,
                SoundManager.Data.m_music_fade_out_curve
            ),
            ref SoundManager.s_coroutine_transition_music);
        }
    }

    /// <summary>
    /// Starts a music track, replacing any other. It returns without action when the music source
    /// is missing, the type is unknown, or the same clip is already playing, so requesting the
    /// current track again does not restart it.
    /// </summary>
    public static void play_music(SoundType sound_type, bool fade_in = false, float delay = 0.0f, bool loop = true)
    {
        AudioSource source = SoundManager.Data.m_music_source;
        if (source == null)
        {
            return;
        }

        SoundItemBase sound_item = SoundManager.get_sound(sound_type);
        if (sound_item == null)
        {
            return;
        }

        if (source.isPlaying && source.clip == sound_item.AudioClip)
        {
            return;
        }

        SoundManager.s_current_music = sound_item;

        // Looping is set here, before the delayed coroutine, so it applies even if the clip is
        // assigned later.
        source.loop = loop;

        SoundManager.start_coroutine(SoundManager.play_music_coroutine(source, sound_item, fade_in, delay), ref SoundManager.s_coroutine_play_music);
    }

    /// <summary>
    /// Queues a general one-shot sound; requests made while the game is paused are dropped rather
    /// than held.
    /// </summary>
    public static void play_sound(SoundType sound_type, float delay = 0.0f)
    {
        if (Main.IsPaused)
        {
            return;
        }

        SoundManager.start_coroutine(SoundManager.play_sound_coroutine(sound_type, false, delay), ref SoundManager.s_coroutine_play_sound);
    }

    /// <summary>
    /// Animal sounds are also dropped while the separate animal pause state is set.
    /// </summary>
    public static void play_sound(SoundTypeAnimal sound_type_animal, float delay = 0.0f)
    {
        if (Main.IsPaused || PauseStateAnimalSound.IsPaused)
        {
            return;
        }
        SoundManager.start_coroutine(SoundManager.play_sound_coroutine(sound_type_animal, false, delay), ref SoundManager.s_coroutine_play_sound);
    }

    /// <summary>
    /// Maps the animal's rarity onto one of five reward sounds. A null animal or a rarity outside
    /// _01 to _05 leaves SoundType.Invalid, which get_sound rejects, so nothing plays.
    /// </summary>
    public static void play_sound_acquired(Animal animal)
    {
        if (Main.IsPaused)
        {
            return;
        }

        Rarity rarity = animal != null ? animal.Rarity : Rarity.Invalid;

        SoundType sound_type = SoundType.Invalid;
        switch (rarity)
        {
            case Rarity._01:
                sound_type = SoundType.EventReward_00;
                break;
            case Rarity._02:
                sound_type = SoundType.EventReward_01;
                break;
            case Rarity._03:
                sound_type = SoundType.EventReward_02;
                break;
            case Rarity._04:
                sound_type = SoundType.EventReward_03;
                break;
            case Rarity._05:
                sound_type = SoundType.EventReward_04;
                break;
        }

        SoundManager.play_sound(sound_type);
    }

    /// <summary>
    /// Starts a sound on the looping pool. With unique set, the call is ignored when any looping
    /// source assigned to this type is still playing, so a loop is not stacked on top of itself.
    /// </summary>
    public static void play_sound_looping(SoundType sound_type, bool unique = true, float delay = 0.0f)
    {
        if (Main.IsPaused)
        {
            return;
        }

        if (unique)
        {
            SoundItem sound = null;
            foreach (KeyValuePair<AudioSource, SoundItem> data in SoundManager.s_audio_sources_looping)
            {
                sound = data.Value;

                if (sound == null)
                {
                    continue;
                }

                if (sound.SoundType == sound_type && data.Key.isPlaying)
                {
                    return;
                }
            }
        }

        SoundManager.start_coroutine(SoundManager.play_sound_coroutine(sound_type, true, delay), ref SoundManager.s_coroutine_play_sound);
    }

    /// <summary>
    /// Assigning each saved flag to itself runs both setters, pushing the persisted mute state onto
    /// the music source, all effect pools and NGUI; this also undoes suspend_audio.
    /// </summary>
    public static void restore_audio()
    {
        SoundManager.MuteMusic = SoundManager.MuteMusic;
        SoundManager.MuteSFX = SoundManager.MuteSFX;
    }

    /// <summary>
    /// Stops the music and returns how long that will take, so callers can wait for silence. For
    /// example a delay of 1 with fade_out and a fade-out duration of 2 returns 3; an immediate stop
    /// with no fade returns 0.
    /// </summary>
    public static float stop_music(bool fade_out = false, float delay = 0.0f)
    {
        SoundManager.stop_coroutine(ref SoundManager.s_wait_to_adjust_music);

        if (delay > 0.0f)
        {
            SoundManager.s_music_fade_out = fade_out;

            SoundManager.wait_to_call(SoundManager.on_wait_to_stop_music, ref SoundManager.s_wait_to_adjust_music, delay, false);
            return delay + (fade_out ? SoundManager.Data.m_music_fade_out_duration : 0.0f);
        }
        else
        {
            // Already stopped: returns 0 and leaves the source untouched.
            if (SoundManager.s_music_state == MusicState.Stopped)
            {
                return 0.0f;
            }

            SoundManager.s_current_music = null;
            SoundManager.start_coroutine(SoundManager.transition_music_coroutine
            (
                MusicState.FadingOut,
                MusicState.Stopped,
                0.0f,
                fade_out ? SoundManager.Data.m_music_fade_out_duration : 0.0f,
                SoundManager.Data.m_music_fade_out_curve),
                ref SoundManager.s_coroutine_transition_music
            );

            return fade_out ? SoundManager.Data.m_music_fade_out_duration : 0.0f;
        }
    }

    /// <summary>
    /// Stops every looping and one-shot source assigned to this type and clears its clip so the
    /// source counts as free again.
    /// </summary>
    public static void stop_sound(SoundType sound_type)
    {
        SoundManager.stop_sound(SoundManager.s_audio_sources_looping, sound_type);
        SoundManager.stop_sound(SoundManager.s_audio_sources, sound_type);
    }

    /// <summary>
    /// Silences the looping and general pools, NGUI sounds and music without touching the saved
    /// flags; restore_audio reapplies the saved state afterwards.
    /// </summary>
    public static void suspend_audio()
    {
        foreach (KeyValuePair<AudioSource, SoundItem> data in SoundManager.s_audio_sources_looping)
        {
            data.Key.mute = true;
        }

        foreach (KeyValuePair<AudioSource, SoundItem> data in SoundManager.s_audio_sources)
        {
            data.Key.mute = true;
        }

        NGUITools.soundVolume = 0.0f;

        SoundManager.Data.m_music_source.mute = true;
    }

    #endregion

    #region Methods (private)


    /// <summary>
    /// Removing first makes this idempotent, so calling setup more than once does not subscribe
    /// each handler twice.
    /// </summary>
    private static void add_listeners()
    {
        SoundManager.remove_listeners();

        Animal.on_animal_habitat_changed_event          += SoundManager.on_animal_habitat_changed_listener;
        Animal.on_animal_level_changed_event            += SoundManager.on_animal_level_changed_listener;
        BoardManager.on_board_objects_swapped_event     += SoundManager.on_board_objects_swapped_listener;

        Egg.on_egg_habitat_changed_event                += SoundManager.on_egg_habitat_changed_listener;
        Egg.on_egg_hatched_event                        += SoundManager.on_egg_hatched_listener;
        Egg.on_egg_incubation_event                     += SoundManager.on_egg_incubation_listener;

        LuckyEventManager.on_lucky_event_accepted_event += SoundManager.on_lucky_event_accepted_listener;

        Main.on_main_pause_event                        += SoundManager.on_main_pause_listener;
        Main.on_main_unpause_event                      += SoundManager.on_main_unpause_listener;

        ProductAnimal.on_product_animal_purchased_event                         += SoundManager.on_product_animal_purchased_listener;
        ProductAnimalCollection.on_product_animal_collection_purchased_event    += SoundManager.on_product_animal_collection_purchased_listener;
        ProductCandy.on_product_candy_purchased_event                           += SoundManager.on_product_candy_purchased_listener;
        ProductCurrencyPerk.on_product_currency_perk_purchased_event            += SoundManager.on_product_currency_perk_purchased_listener;
        ProductCurrencyPerkExchange.on_product_currency_perk_exchange_purchased_event += SoundManager.on_product_currency_perk_exchange_purchased_listener;
        ProductCurrencyPremium.on_product_currency_premium_purchased_event      += SoundManager.on_product_currency_premium_purchased_listener;
        ProductCurrencySoft.on_product_currency_soft_purchased_event            += SoundManager.on_product_currency_soft_purchased_listener;
        ProductCurrencySoftExchange.on_product_currency_soft_exchange_purchased_event += SoundManager.on_product_currency_soft_exchange_purchased_listener;
        ProductEggAccelerate.on_product_egg_accelerate_purchased_event          += SoundManager.on_product_egg_accelerate_purchased_listener;
        ProductFestivalCrate.on_product_festival_crate_purchased_event          += SoundManager.on_product_festival_crate_purchased_listener;
        ProductFestivalVideo.on_product_festival_video_purchased_event          += SoundManager.on_product_festival_video_purchased_listener;
        ProductGacha.on_product_gacha_purchased_event                           += SoundManager.on_product_gacha_purchased_listener;
        ProductHabitat.on_product_habitat_purchased_event                       += SoundManager.on_product_habitat_purchased_listener;
        ProductHabitatSocket.on_product_habitat_socket_purchased_event          += SoundManager.on_product_habitat_socket_purchased_listener;
        ProductPerk.on_product_perk_purchased_event                             += SoundManager.on_product_perk_purchased_listener;
        ProductProfitMultiplier.on_product_profit_multiplier_purchased_event    += SoundManager.on_product_profit_multiplier_purchased_listener;
        ProductRewardCrate.on_product_reward_crate_purchased_event              += SoundManager.on_product_reward_crate_purchased_listener;
        ProductSubscription.on_product_subscription_purchased_event             += SoundManager.on_product_subscription_purchased_listener;
        ProductTokenGacha.on_product_token_gacha_purchased_event                += SoundManager.on_product_token_gacha_purchased_listener;

        SessionManager.OnApplicationPauseEvent                                  += SoundManager.on_application_pause_listener;
        SessionManager.OnApplicationResumeEvent                                 += SoundManager.on_application_resume_listener;

        WidgetAnimalBasket.on_widget_animal_basket_populate_event               += SoundManager.on_widget_animal_basket_populate_listener;
        WidgetCandy.on_widget_candy_drag_drop_start_event                       += SoundManager.on_widget_candy_drag_drop_start_listener;
        WorldObjectAnimal.on_world_object_animal_drag_drop_start_event          += SoundManager.on_world_object_animal_drag_drop_start_listener;
    }

    /// <summary>
    /// Mirror of add_listeners; unsubscribing a handler that was never added has no effect on a C#
    /// event.
    /// </summary>
    private static void remove_listeners()
    {
        Animal.on_animal_habitat_changed_event                                  -= SoundManager.on_animal_habitat_changed_listener;
        Animal.on_animal_level_changed_event                                    -= SoundManager.on_animal_level_changed_listener;

        BoardManager.on_board_objects_swapped_event                             -= SoundManager.on_board_objects_swapped_listener;

        LuckyEventManager.on_lucky_event_accepted_event                         -= SoundManager.on_lucky_event_accepted_listener;

        Egg.on_egg_habitat_changed_event                                        -= SoundManager.on_egg_habitat_changed_listener;
        Egg.on_egg_hatched_event                                                -= SoundManager.on_egg_hatched_listener;
        Egg.on_egg_incubation_event                                             -= SoundManager.on_egg_incubation_listener;

        Main.on_main_pause_event                                                -= SoundManager.on_main_pause_listener;
        Main.on_main_unpause_event                                              -= SoundManager.on_main_unpause_listener;

        ProductAnimal.on_product_animal_purchased_event                         -= SoundManager.on_product_animal_purchased_listener;
        ProductAnimalCollection.on_product_animal_collection_purchased_event    -= SoundManager.on_product_animal_collection_purchased_listener;
        ProductCandy.on_product_candy_purchased_event                           -= SoundManager.on_product_candy_purchased_listener;
        ProductCurrencyPerk.on_product_currency_perk_purchased_event            -= SoundManager.on_product_currency_perk_purchased_listener;
        ProductCurrencyPerkExchange.on_product_currency_perk_exchange_purchased_event -= SoundManager.on_product_currency_perk_exchange_purchased_listener;
        ProductCurrencyPremium.on_product_currency_premium_purchased_event      -= SoundManager.on_product_currency_premium_purchased_listener;
        ProductCurrencySoft.on_product_currency_soft_purchased_event            -= SoundManager.on_product_currency_soft_purchased_listener;
        ProductCurrencySoftExchange.on_product_currency_soft_exchange_purchased_event -= SoundManager.on_product_currency_soft_exchange_purchased_listener;
        ProductEggAccelerate.on_product_egg_accelerate_purchased_event          -= SoundManager.on_product_egg_accelerate_purchased_listener;
        ProductFestivalCrate.on_product_festival_crate_purchased_event          -= SoundManager.on_product_festival_crate_purchased_listener;
        ProductFestivalVideo.on_product_festival_video_purchased_event          -= SoundManager.on_product_festival_video_purchased_listener;
        ProductGacha.on_product_gacha_purchased_event                           -= SoundManager.on_product_gacha_purchased_listener;
        ProductHabitat.on_product_habitat_purchased_event                       -= SoundManager.on_product_habitat_purchased_listener;
        ProductHabitatSocket.on_product_habitat_socket_purchased_event          -= SoundManager.on_product_habitat_socket_purchased_listener;
        ProductPerk.on_product_perk_purchased_event                             -= SoundManager.on_product_perk_purchased_listener;
        ProductProfitMultiplier.on_product_profit_multiplier_purchased_event    -= SoundManager.on_product_profit_multiplier_purchased_listener;
        ProductRewardCrate.on_product_reward_crate_purchased_event              -= SoundManager.on_product_reward_crate_purchased_listener;
        ProductSubscription.on_product_subscription_purchased_event             -= SoundManager.on_product_subscription_purchased_listener;
        ProductTokenGacha.on_product_token_gacha_purchased_event                -= SoundManager.on_product_token_gacha_purchased_listener;

        SessionManager.OnApplicationPauseEvent                                  -= SoundManager.on_application_pause_listener;
        SessionManager.OnApplicationResumeEvent                                 -= SoundManager.on_application_resume_listener;

        WidgetAnimalBasket.on_widget_animal_basket_populate_event               -= SoundManager.on_widget_animal_basket_populate_listener;
        WidgetCandy.on_widget_candy_drag_drop_start_event                       -= SoundManager.on_widget_candy_drag_drop_start_listener;
        WorldObjectAnimal.on_world_object_animal_drag_drop_start_event          -= SoundManager.on_world_object_animal_drag_drop_start_listener;
    }

    /// <summary>
    /// Chooses a source to reuse from a pool. A source with no assigned item, no clip, or not
    /// playing is taken at once. If none is free and the pool already holds MAX_NUM_AUDIO_SOURCE
    /// entries, the playing source with the shortest clip is taken, e.g. among clips of 4, 1.5 and
    /// 3 seconds the 1.5 second one. Below that size, a new AudioSource is added to the first
    /// source's GameObject, so the pool grows until stealing starts.
    /// </summary>
    private static AudioSource get_next_available_audio_source<T>(Dictionary<AudioSource, T> sources) where T : SoundItemBase
    {
        if (sources == null)
        {
            return null;
        }

        AudioSource source = null;

        float compare_remaining_time = float.MaxValue;

        foreach (KeyValuePair<AudioSource, T> data in sources)
        {
            // Free source found; the loop stops early since no better choice is needed.
            if (data.Value == null || data.Key.clip == null || data.Key.isPlaying == false)
            {
                source = data.Key;

                break;
            }
            else if (sources.Count == SoundManager.MAX_NUM_AUDIO_SOURCE)
            {
                // A candidate with no clip is always replaced; otherwise the shorter clip wins.
                if (source == null || source.clip == null || source.clip.length < compare_remaining_time)
                {
                    source = data.Key;
                    if (source != null && source.clip != null)
                    {
                        compare_remaining_time = source.clip.length;
                    }
                }
            }
        }

        if (source == null)
        {
            AudioSource original = sources.Keys.First();
            if (original != null)
            {
                source = original.gameObject.AddComponent<AudioSource>();

                // The new source enters the pool with no item; the caller assigns one.
                sources[source] = null;
            }
        }

        if (source == null)
        {
            return null;
        }

        // Stopping a stolen source cuts its sound, and the current mute flag is applied because
        // newly added components would otherwise start unmuted.
        source.Stop();
        source.mute = SoundManager.MuteSFX;
        source.playOnAwake = false;

        return source;
    }

    /// <summary>
    /// Resolves a type to its registered item; Invalid and unregistered types both give null, which
    /// callers treat as nothing to play.
    /// </summary>
    private static SoundItem get_sound(SoundType sound_type)
    {
        if (sound_type == SoundType.Invalid)
        {
            return null;
        }

        SoundItem sound = null;
        if (!SoundManager.s_sounds.TryGetValue(sound_type, out sound))
        {
            return null;
        }

        return sound;
    }

    /// <summary>
    /// Same lookup for the animal table.
    /// </summary>
    private static SoundItemAnimal get_sound(SoundTypeAnimal sound_type_animal)
    {
        if (sound_type_animal == SoundTypeAnimal.Invalid)
        {
            return null;
        }

        SoundItemAnimal sound = null;
        if (!SoundManager.s_sounds_animal.TryGetValue(sound_type_animal, out sound))
        {
            return null;
        }

        return sound;
    }

    /// <summary>
    /// The four callbacks below clear the pending handle before acting, since the adjustment
    /// methods stop that handle first and it belongs to the wait that just finished.
    /// </summary>
    private static void on_wait_to_duck_music()
    {
        SoundManager.s_wait_to_adjust_music = null;

        SoundManager.duck_music();
    }

    private static void on_wait_to_lift_music()
    {
        SoundManager.s_wait_to_adjust_music = null;

        SoundManager.lift_music();
    }

    /// <summary>
    /// Uses the fade choice stored when the delayed pause was requested.
    /// </summary>
    private static void on_wait_to_pause_music()
    {
        SoundManager.s_wait_to_adjust_music = null;

        SoundManager.pause_music(SoundManager.s_music_fade_out);
    }

    /// <summary>
    /// Uses the fade choice stored when the delayed stop was requested.
    /// </summary>
    private static void on_wait_to_stop_music()
    {
        SoundManager.s_wait_to_adjust_music = null;

        SoundManager.stop_music(SoundManager.s_music_fade_out);
    }

    /// <summary>
    /// Should the music be ducked for a given sound type?
    /// </summary>
    private static bool should_duck_music(SoundType sound_type)
    {
        // Only the five reward sounds duck the music.
        switch (sound_type)
        {
            case SoundType.EventReward_00:
            case SoundType.EventReward_01:
            case SoundType.EventReward_02:
            case SoundType.EventReward_03:
            case SoundType.EventReward_04:
                return true;
            default:
                return false;
        }
    }

    /// <summary>
    /// Matching uses the last item assigned to each source; the clip is cleared so
    /// get_next_available_audio_source sees the source as free.
    /// </summary>
    private static void stop_sound(Dictionary<AudioSource, SoundItem> sources, SoundType sound_type)
    {
        SoundItem sound = null;
        AudioSource source = null;

        foreach (KeyValuePair<AudioSource, SoundItem> data in sources)
        {
            source = data.Key;
            sound = data.Value;

            if (source == null || sound == null || sound.SoundType != sound_type)
            {
                continue;
            }

            source.Stop();
            source.clip = null;
        }
    }

    /// <summary>
    /// Pauses or resumes one source while keeping its playback position in
    /// s_audio_source_pause_times. Sources with no clip are ignored, pausing a source that is not
    /// playing records nothing, and resuming only happens when a time was recorded, so a resume
    /// without a matching pause does nothing.
    /// </summary>
    private static void toggle_audio_source(AudioSource source, bool pause)
    {
        if (source == null || source.clip == null)
        {
            return;
        }

        if (pause)
        {
            if (source.isPlaying == false)
            {
                return;
            }

            // Saving the time here lets resume seek back to it before calling Play.
            SoundManager.s_audio_source_pause_times[source] = source.time;

            source.Pause();
        }
        else
        {
            float time = 0.0f;
            if (!SoundManager.s_audio_source_pause_times.TryGetValue(source, out time))
            {
                return;
            }

            SoundManager.s_audio_source_pause_times.Remove(source);

            // The stored time is clamped just below the clip end so setting it stays in range,
            // e.g. a 3 second clip allows at most 2.99.
            source.time = Mathf.Clamp(time, 0.0f, source.clip.length - 0.01f);
            source.Play();
        }
    }

    /// <summary>
    /// Applies the pause or resume only to items flagged PauseWithWorld; other sounds continue
    /// through a world pause.
    /// </summary>
    private static void toggle_sounds_that_pause(Dictionary<AudioSource, SoundItem> sources, bool pause)
    {
        foreach (KeyValuePair<AudioSource, SoundItem> data in sources)
        {
            SoundItem sound = data.Value;
            if (sound == null || sound.PauseWithWorld == false)
            {
                continue;
            }

            AudioSource source = data.Key;
            SoundManager.toggle_audio_source(source, pause);
        }
    }

    #endregion

    #region Coroutines

    /// <summary>
    /// Applies a music track: waits the delay, assigns the clip, starts playback from the beginning
    /// if the source is idle, then runs a fade-in transition to the item's Volume. Any pending
    /// delayed adjustment is cancelled first so it cannot act on the new track.
    /// </summary>
    private static IEnumerator play_music_coroutine(AudioSource source, SoundItemBase sound_item, bool fade_in, float delay)
    {
        SoundManager.stop_coroutine(ref SoundManager.s_wait_to_adjust_music);

        if (source == null)
        {
            SoundManager.s_coroutine_play_music = null;

            yield break;
        }

        if (delay > 0.0f)
        {
            // TimeHelper.get_yield supplies the wait object used for every delay in this class.
            yield return TimeHelper.get_yield(delay);
        }

        AudioClip clip = sound_item.AudioClip;
        if (clip == null)
        {
            SoundManager.s_coroutine_play_music = null;

            yield break;
        }

        source.clip = clip;
        if (fade_in && SoundManager.s_music_state == MusicState.Stopped || SoundManager.s_music_state == MusicState.Paused)
        {
            source.volume = 0.0f;
        }

        // A source that is already playing keeps playing with the new clip assigned rather than
        // being restarted here.
        if (source.isPlaying == false)
        {
            source.time = 0.0f;
            source.Play();
        }

        // Yielding on the transition keeps s_coroutine_play_music set until the fade-in finishes;
        // a fade_in of false gives a zero duration, which jumps straight to the target volume.
        yield return SoundManager.start_coroutine(SoundManager.transition_music_coroutine
        (
            MusicState.FadingIn,
            MusicState.Playing,
            sound_item.Volume,
            fade_in ? SoundManager.Data.m_music_fade_in_duration : 0.0f,
            SoundManager.Data.m_music_fade_in_curve
        ),
        ref SoundManager.s_coroutine_transition_music);

        SoundManager.s_coroutine_play_music = null;
    }

    /// <summary>
    /// Resolves the type and hands the item to the overload that plays it; unknown types or items
    /// without a clip end here. The shared handle is cleared before the inner coroutine is started
    /// into the same slot.
    /// </summary>
    private static IEnumerator play_sound_coroutine(SoundType sound_type, bool is_looping, float delay)
    {
        SoundItem sound_item = SoundManager.get_sound(sound_type);
        if (sound_item == null || sound_item.AudioClip == null)
        {
            SoundManager.s_coroutine_play_sound = null;

            yield break;
        }

        SoundManager.s_coroutine_play_sound = null;
        yield return SoundManager.start_coroutine(SoundManager.play_sound_coroutine(sound_item, is_looping, delay), ref SoundManager.s_coroutine_play_sound);
    }

    /// <summary>
    /// Animal equivalent of the wrapper above.
    /// </summary>
    private static IEnumerator play_sound_coroutine(SoundTypeAnimal sound_type_animal, bool is_looping, float delay)
    {
        SoundItemAnimal sound_item = SoundManager.get_sound(sound_type_animal);
        if (sound_item == null || sound_item.AudioClip == null)
        {
            SoundManager.s_coroutine_play_sound = null;

            yield break;
        }

        SoundManager.s_coroutine_play_sound = null;
        yield return SoundManager.start_coroutine(SoundManager.play_sound_coroutine(sound_item, is_looping, delay), ref SoundManager.s_coroutine_play_sound);
    }

    /// <summary>
    /// Plays an animal sound on the animal pool after the delay. The animal pause state is checked
    /// again after the wait, so a pause that starts during the delay still drops the sound.
    /// </summary>
    private static IEnumerator play_sound_coroutine(SoundItemAnimal sound_item, bool is_looping, float delay)
    {
        if (delay > 0.0f)
        {
            yield return TimeHelper.get_yield(delay);
        }

        if (SoundManager.PauseStateAnimalSound.IsPaused)
        {
            SoundManager.s_coroutine_play_sound = null;
            yield break;
        }

        AudioSource available_source = SoundManager.get_next_available_audio_source(SoundManager.s_audio_sources_animal);
        if (available_source == null)
        {
            SoundManager.s_coroutine_play_sound = null;

            yield break;
        }

        // Recording the play time lets DelayBetweenPlays rules elsewhere measure from this start.
        sound_item.LastPlayTime = Time.time;

        SoundManager.s_audio_sources_animal[available_source] = sound_item;

        available_source.loop = is_looping;
        available_source.clip = sound_item.AudioClip;
        available_source.volume = sound_item.Volume;
        available_source.time = 0.0f;
        available_source.Play();

        SoundManager.s_coroutine_play_sound = null;
    }

    /// <summary>
    /// Plays a general or looping sound after the delay, subject to a per-item throttle and the
    /// world pause. Reward sounds also duck the music for the clip's length.
    /// </summary>
    private static IEnumerator play_sound_coroutine(SoundItem sound_item, bool is_looping, float delay)
    {
        if (delay > 0.0f)
        {
            yield return TimeHelper.get_yield(delay);
        }

        // Throttle: with DelayBetweenPlays 0.5 and a last play at 10.2s, a request at 10.5s is
        // dropped because only 0.3s has passed. A DelayBetweenPlays of 0 disables the check.
        if (sound_item.DelayBetweenPlays > 0.0f && Time.time - sound_item.LastPlayTime < sound_item.DelayBetweenPlays)
        {
            SoundManager.s_coroutine_play_sound = null;

            yield break;
        }

        Dictionary<AudioSource, SoundItem> sources = is_looping ? SoundManager.s_audio_sources_looping : SoundManager.s_audio_sources;
        AudioSource available_source = SoundManager.get_next_available_audio_source(sources);
        if (available_source == null)
        {
            SoundManager.s_coroutine_play_sound = null;

            yield break;
        }

        // The item is assigned to the source before the pause check, so stop_sound and
        // get_audio_source can find it by type.
        sources[available_source] = sound_item;

        available_source.loop = is_looping;
        available_source.clip = sound_item.AudioClip;
        available_source.volume = sound_item.Volume;

        // Sounds that follow the world pause are not started while the game is paused.
        if (sound_item.PauseWithWorld && Main.IsPaused)
        {
            SoundManager.s_coroutine_play_sound = null;

            yield break;
        }

        sound_item.LastPlayTime = Time.time;

        available_source.time = 0.0f;
        available_source.Play();

        // Ducks now and schedules a lift after the clip's length, so the music comes back when the
        // reward sound ends; the lift's wait replaces any older pending adjustment.
        if (SoundManager.should_duck_music(sound_item.SoundType))
        {
            SoundManager.duck_music();
            SoundManager.lift_music(sound_item.AudioClip.length);
        }

        SoundManager.s_coroutine_play_sound = null;
    }

    /// <summary>
    /// Moves the music volume from its current value to volume_end over duration along the curve,
    /// holding state_start while it runs and state_end when done. A duration of 0 or less, or
    /// already being in state_end, sets the volume and state at once. Reaching Stopped or Paused
    /// also stops or pauses the source.
    /// </summary>
    private static IEnumerator transition_music_coroutine(MusicState state_start, MusicState state_end, float volume_end, float duration, AnimationCurve transition_curve)
    {
        AudioSource source = SoundManager.Data.m_music_source;
        if (source == null)
        {
            SoundManager.s_coroutine_transition_music = null;

            yield break;
        }

        // Each transition takes a new id; an older running transition sees the id change on its
        // next frame and exits, leaving volume control to the newest one.
        int coroutine_id = SoundManager.s_music_transition_coroutine_id = (SoundManager.s_music_transition_coroutine_id + 1);

        float time_start = Time.time;
        float time_normalized = 0.0f;
        float volume_start = source.volume;

        if (SoundManager.s_music_state == state_end || duration <= 0.0f)
        {
            source.volume = volume_end;
            SoundManager.s_music_state = state_end;

            SoundManager.s_coroutine_transition_music = null;

            yield break;
        }

        // The loop below runs only while this state holds, so any other code setting a different
        // state also ends it.
        SoundManager.s_music_state = state_start;

        while (SoundManager.s_music_state == state_start)
        {
            yield return null;

            if (coroutine_id != SoundManager.s_music_transition_coroutine_id)
            {
                SoundManager.s_coroutine_transition_music = null;

                yield break;
            }

            // Progress is kept from going backwards; with a duration of 2 and 1s elapsed it is
            // 0.5, and for a linear curve from volume 1 to 0.3 this gives 0.65.
            time_normalized = Mathf.Max(time_normalized, (Time.time - time_start) / duration);
            source.volume = Mathf.Lerp(volume_start, volume_end, transition_curve.Evaluate(time_normalized));

            if (time_normalized >= 1.0f)
            {
                SoundManager.s_music_state = state_end;
            }
        }

        // Snaps to the exact target in case the last frame's curve value fell short of it.
        source.volume = volume_end;

        switch (SoundManager.s_music_state)
        {
            case MusicState.Stopped:
                source.Stop();
                break;
            case MusicState.Paused:
                source.Pause();
                break;
        }

        SoundManager.s_coroutine_transition_music = null;
    }

    #endregion

    #region Event Listeners

    /// <summary>
    /// Plays only when the new habitat is not Invalid.
    /// </summary>
    private static void on_animal_habitat_changed_listener(Animal animal, HabitatType habitat_type_previous, HabitatType habitat_type_new)
    {
        if (habitat_type_new != HabitatType.Invalid)
        {
            SoundManager.play_sound(SoundType.EventAnimalSocket);
        }
    }

    /// <summary>
    /// Plays only when the level change carries a Candy; a null delta or one without Candy is
    /// silent.
    /// </summary>
    private static void on_animal_level_changed_listener(AnimalLevelDelta animal_level_data)
    {
        if (animal_level_data == null)
        {
            return;
        }

        if (animal_level_data.Candy == null)
        {
            return;
        }

        SoundManager.play_sound(SoundType.EventAnimalLevel);
    }

    /// <summary>
    /// Egg handlers below each ignore a null egg and otherwise play their own event sound.
    /// </summary>
    private static void on_egg_habitat_changed_listener(Egg egg)
    {
        if (egg == null)
        {
            return;
        }

        SoundManager.play_sound(SoundType.EventEggSocket);
    }

    private static void on_egg_hatched_listener(Egg egg, Animal animal)
    {
        if (egg == null)
        {
            return;
        }

        SoundManager.play_sound(SoundType.EventEggHatch);
    }

    private static void on_egg_incubation_listener(Egg egg)
    {
        if (egg == null)
        {
            return;
        }

        SoundManager.play_sound(SoundType.EventEggIncubation);
    }

    /// <summary>
    /// A world pause pauses the looping and one-shot sounds flagged PauseWithWorld; the animal pool
    /// and music are not touched here.
    /// </summary>
    private static void on_main_pause_listener()
    {
        SoundManager.toggle_sounds_that_pause(SoundManager.s_audio_sources_looping, true);
        SoundManager.toggle_sounds_that_pause(SoundManager.s_audio_sources, true);
    }

    /// <summary>
    /// Resumes the same flagged sounds, seeking each to the time saved when it was paused.
    /// </summary>
    private static void on_main_unpause_listener()
    {
        SoundManager.toggle_sounds_that_pause(SoundManager.s_audio_sources_looping, false);
        SoundManager.toggle_sounds_that_pause(SoundManager.s_audio_sources, false);
    }

    /// <summary>
    /// When the application pauses, the music source is paused with its position saved.
    /// </summary>
    private static void on_application_pause_listener(bool should_start_new_session)
    {
        SoundManager.toggle_audio_source(SoundManager.Data.m_music_source, true);
    }

    /// <summary>
    /// Music resumes from its saved position unless it was stopped meanwhile.
    /// </summary>
    private static void on_application_resume_listener(bool should_start_new_session)
    {
        if (SoundManager.s_music_state != MusicState.Stopped)
        {
            SoundManager.toggle_audio_source(SoundManager.Data.m_music_source, false);
        }
    }

    private static void on_lucky_event_accepted_listener(LuckyEvent lucky_event)
    {
        SoundManager.play_sound(SoundType.EventLuckyCollect);
    }

    private static void on_board_objects_swapped_listener(BoardSocket socket_source, BoardSocket socket_target)
    {
        SoundManager.play_sound(SoundType.EventBoardObjectSwap);
    }

    /// <summary>
    /// Most purchase handlers below play the shared purchase sound; premium currency, habitat and
    /// habitat socket purchases use reward sounds instead, and those also duck the music.
    /// </summary>
    private static void on_product_animal_purchased_listener(ProductAnimal product, ValidationBehavior source)
    {
        SoundManager.play_sound(SoundType.EventProductPurchase);
    }

    private static void on_product_animal_collection_purchased_listener(ProductAnimalCollection product, ValidationBehavior source)
    {
        SoundManager.play_sound(SoundType.EventProductPurchase);
    }

    private static void on_product_candy_purchased_listener(ProductCandy product, CandyBox candy_box, ValidationBehavior source)
    {
        SoundManager.play_sound(SoundType.EventProductPurchase);
    }

    private static void on_product_currency_perk_purchased_listener(ProductCurrencyPerk product, ValidationBehavior source)
    {
        SoundManager.play_sound(SoundType.EventProductPurchase);
    }

    private static void on_product_currency_perk_exchange_purchased_listener(ProductCurrencyPerkExchange product, ValidationBehavior source)
    {
        SoundManager.play_sound(SoundType.EventProductPurchase);
    }

    private static void on_product_currency_premium_purchased_listener(ProductCurrencyPremium product, ValidationBehavior source)
    {
        SoundManager.play_sound(SoundType.EventReward_03);
    }

    private static void on_product_currency_soft_purchased_listener(ProductCurrencySoft product, ValidationBehavior source)
    {
        SoundManager.play_sound(SoundType.EventProductPurchase);
    }

    private static void on_product_currency_soft_exchange_purchased_listener(ProductCurrencySoftExchange product, ValidationBehavior source)
    {
        SoundManager.play_sound(SoundType.EventProductPurchase);
    }

    private static void on_product_egg_accelerate_purchased_listener(ProductEggAccelerate product, ValidationBehavior source)
    {
        SoundManager.play_sound(SoundType.EventProductPurchase);
    }

    private static void on_product_festival_crate_purchased_listener(ProductFestivalCrate product, ValidationBehavior source)
    {
        SoundManager.play_sound(SoundType.EventProductPurchase);
    }

    private static void on_product_festival_video_purchased_listener(ProductFestivalVideo product, ValidationBehavior source)
    {
        SoundManager.play_sound(SoundType.EventProductPurchase);
    }

    private static void on_product_gacha_purchased_listener(ProductGacha product, ValidationBehavior source)
    {
        SoundManager.play_sound(SoundType.EventProductPurchase);
    }

    /// <summary>
    /// A habitat purchase plays both its own sound and a reward sound, each queued through
    /// play_sound.
    /// </summary>
    private static void on_product_habitat_purchased_listener(ProductHabitat product, ValidationBehavior source)
    {
        SoundManager.play_sound(SoundType.EventHabitatPurchase);

        SoundManager.play_sound(SoundType.EventReward_01);
    }

    private static void on_product_habitat_socket_purchased_listener(ProductHabitatSocket product, ValidationBehavior source)
    {
        SoundManager.play_sound(SoundType.EventReward_01);
    }

    private static void on_product_perk_purchased_listener(ProductPerk product, ValidationBehavior source)
    {
        SoundManager.play_sound(SoundType.EventProductPurchase);
    }

    private static void on_product_profit_multiplier_purchased_listener(ProductProfitMultiplier product, ValidationBehavior source)
    {
        SoundManager.play_sound(SoundType.EventProductPurchase);
    }

    private static void on_product_reward_crate_purchased_listener(ProductRewardCrate product, ValidationBehavior source)
    {
        SoundManager.play_sound(SoundType.EventProductPurchase);
    }

    private static void on_product_subscription_purchased_listener(ProductSubscription product, ValidationBehavior source)
    {
        SoundManager.play_sound(SoundType.EventProductPurchase);
    }

    private static void on_product_token_gacha_purchased_listener(ProductTokenGacha product, ValidationBehavior source)
    {
        SoundManager.play_sound(SoundType.EventProductPurchase);
    }

    private static void on_widget_animal_basket_populate_listener(Animal animal)
    {
        SoundManager.play_sound(SoundType.UIAnimalBasket);
    }

    private static void on_widget_candy_drag_drop_start_listener(WidgetCandy widget_candy)
    {
        SoundManager.play_sound(SoundType.UICandyDrag);
    }

    /// <summary>
    /// Dragging the animal that is shown in the HUD basket plays the basket sound; any other drag,
    /// or a null object or basket animal, plays the normal drag sound.
    /// </summary>
    private static void on_world_object_animal_drag_drop_start_listener(WorldObjectAnimal world_object)
    {
        Animal animal = HUD.Bottom.BasketAnimal;
        if (world_object != null && animal != null && world_object.Animal == animal)
        {
            SoundManager.play_sound(SoundType.UIAnimalBasket);
        }
        else
        {
            SoundManager.play_sound(SoundType.UIAnimalDrag);
        }
    }

    #endregion

    #region Engine Messages

    /// <summary>
    /// Builds the lookup tables from SoundItem and SoundItemAnimal children and fills the three
    /// pools from the AudioSources on their nodes, each starting with no item assigned. Items whose
    /// type is Invalid are skipped, and when two items share a type the later one in the child
    /// order wins because the indexer overwrites.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();

        SoundItem[] list_sounds = base.gameObject.GetComponentsInChildren<SoundItem>();
        SoundItemAnimal[] list_sounds_animal = base.gameObject.GetComponentsInChildren<SoundItemAnimal>();

        // Enum-specific comparers are passed to the dictionaries so enum keys are compared through
        // EnumEqualityComparer instead of the default comparer.
        SoundManager.s_sounds = new Dictionary<SoundType, SoundItem>(default(EnumEqualityComparer<SoundType>));
        SoundManager.s_sounds_animal = new Dictionary<SoundTypeAnimal, SoundItemAnimal>(default(EnumEqualityComparer<SoundTypeAnimal>));
        SoundManager.s_transform = base.transform;

        SoundItem sound = null;
        for (int i = 0; i < list_sounds.Length; i++)
        {
            sound = list_sounds[i];

            if (sound.SoundType != SoundType.Invalid)
            {
                SoundManager.s_sounds[sound.SoundType] = sound;
            }
        }

        SoundItemAnimal sounda = null;
        for (int i = 0; i < list_sounds_animal.Length; i++)
        {
            sounda = list_sounds_animal[i];

            if (sounda.SoundTypeAnimal != SoundTypeAnimal.Invalid)
            {
                SoundManager.s_sounds_animal[sounda.SoundTypeAnimal] = sounda;
            }
        }

        // Only AudioSources on the node GameObject itself are collected, not those on its
        // children.
        AudioSource[] list_sources = this.m_node_audio_sources_looping.GetComponents<AudioSource>();
        for (int i = 0; i < list_sources.Length; i++ )
        {
            SoundManager.s_audio_sources_looping.Add(list_sources[i], null);
        }

        list_sources = this.m_node_audio_sources.GetComponents<AudioSource>();
        for (int i = 0; i < list_sources.Length; i++)
        {
            SoundManager.s_audio_sources.Add(list_sources[i], null);
        }

        list_sources = this.m_node_audio_sources_animal.GetComponents<AudioSource>();
        for (int i = 0; i < list_sources.Length; i++)
        {
            SoundManager.s_audio_sources_animal.Add(list_sources[i], null);
        }
    }

    #endregion

    #region Variables (private)

    /// <summary>
    /// The single source for music; play_music, the transitions and the music mute all act on it.
    /// </summary>
    [SerializeField]
    private AudioSource m_music_source;

    /// <summary>
    /// Fade-in and fade-out curves map normalized progress from 0 to 1 to a blend factor between
    /// start and target volume.
    /// </summary>
    [SerializeField]
    private AnimationCurve m_music_fade_in_curve;

    [SerializeField]
    private float m_music_fade_in_duration;

    [SerializeField]
    private AnimationCurve m_music_fade_out_curve;

    [SerializeField]
    private float m_music_fade_out_duration;

    /// <summary>
    /// Multiplier applied to the track's Volume while ducked, e.g. 0.5 halves it.
    /// </summary>
    [SerializeField]
    private float m_music_ducked_modifier;

    [SerializeField]
    private AnimationCurve m_music_ducking_curve;

    [SerializeField]
    private float m_music_ducking_duration;

    [SerializeField]
    private AnimationCurve m_music_lifting_curve;

    [SerializeField]
    private float m_music_lifting_duration;

    /// <summary>
    /// These three nodes hold the starting AudioSources for the general, animal and looping pools.
    /// </summary>
    [SerializeField]
    private GameObject m_node_audio_sources;

    [SerializeField]
    private GameObject m_node_audio_sources_animal;

    [SerializeField]
    private GameObject m_node_audio_sources_looping;

    private const string MUTE_MUSIC_SAVE_KEY = "SoundManager::MuteMusic";

    private const string MUTE_SFX_SAVE_KEY = "SoundManager::MuteSFX";

    /// <summary>
    /// Pool size at which get_next_available_audio_source takes over a playing source instead of
    /// adding a new one.
    /// </summary>
    private const int MAX_NUM_AUDIO_SOURCE = 16;

    /// <summary>
    /// Each pool maps a source to the item it last played, or null when unused; the numbers are
    /// only initial dictionary capacities, not limits.
    /// </summary>
    private static Dictionary<AudioSource, SoundItem> s_audio_sources = new Dictionary<AudioSource, SoundItem>(30);

    private static Dictionary<AudioSource, SoundItemAnimal> s_audio_sources_animal = new Dictionary<AudioSource, SoundItemAnimal>(30);

    private static Dictionary<AudioSource, SoundItem> s_audio_sources_looping = new Dictionary<AudioSource, SoundItem>(10);

    /// <summary>
    /// Playback positions of sources paused by toggle_audio_source, removed again when they resume.
    /// </summary>
    private static Dictionary<AudioSource, float> s_audio_source_pause_times = new Dictionary<AudioSource, float>(10);

    private static Coroutine s_coroutine_transition_music = null;

    private static Coroutine s_coroutine_play_music = null;

    private static Coroutine s_coroutine_play_sound = null;

    /// <summary>
    /// The track whose Volume defines full and ducked music levels; null after pause or stop.
    /// </summary>
    private static SoundItemBase s_current_music = null;

    /// <summary>
    /// Fade choice carried from a delayed pause or stop to its callback.
    /// </summary>
    private static bool s_music_fade_out = false;

    private static MusicState s_music_state = MusicState.Stopped;

    /// <summary>
    /// Incremented by each music transition so only the newest keeps running.
    /// </summary>
    private static int s_music_transition_coroutine_id = 0;

    private static Dictionary<SoundType, SoundItem> s_sounds = null;

    private static Dictionary<SoundTypeAnimal, SoundItemAnimal> s_sounds_animal = null;

    private static Transform s_transform = null;

    /// <summary>
    /// Handle of the single pending delayed duck, lift, pause or stop; every music adjustment
    /// cancels it first.
    /// </summary>
    private static Coroutine s_wait_to_adjust_music = null;

    #endregion
}
