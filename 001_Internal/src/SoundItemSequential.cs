/*
 * Sound entry that hands out its clips in array order, one per read, wrapping to the first.
 */
using UnityEngine;

public class SoundItemSequential : SoundItemBase
{
  [SerializeField] private AudioClip[] m_audio_clips;

  private AudioClip m_current_sound;
  private int m_index;

  public override AudioClip AudioClip
  {
    get
    {
      if (m_audio_clips.Length == 0)
      {
        return null;
      }
      m_current_sound = m_audio_clips[m_index];
      // Moves on for the next read, e.g. three clips give 0, 1, 2, 0.
      m_index = m_index + 1 >= m_audio_clips.Length ? 0 : m_index + 1;
      return m_current_sound;
    }
  }
}
