/*
 * Sound entry whose clip is drawn again from its array on every read.
 */
using UnityEngine;

public class SoundItemRandom : SoundItem
{
  [SerializeField] private AudioClip[] m_audio_clips;

  public override AudioClip AudioClip
  {
    get { return m_audio_clips.get_random_entry(); }
  }
}
