/*
 * Sound entry that adds a replay delay, a world-pause flag and a sound type to the shared sound
 * base.
 */
using UnityEngine;

public class SoundItem : SoundItemBase
{
  [SerializeField] private float m_delay_between_plays = 0f;
  [SerializeField] private bool m_pause_with_world = false;
  [SerializeField] private SoundType m_sound_type = SoundType.Invalid;

  public float DelayBetweenPlays
  {
    get { return m_delay_between_plays; }
  }
  public bool PauseWithWorld
  {
    get { return m_pause_with_world; }
  }
  public SoundType SoundType
  {
    get { return m_sound_type; }
  }

  protected override void Awake()
  {
    base.Awake();

    // Puts the last play one full delay before zero, e.g. a 0.5 delay gives -0.5.
    LastPlayTime = -DelayBetweenPlays;
  }
}
