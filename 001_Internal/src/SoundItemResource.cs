/*
 * Sound entry that loads its clip by resource ID on first read, then caches it.
 */
using UnityEngine;

public class SoundItemResource : SoundItem
{
  [SerializeField] protected ResourceID m_resource_id;

  protected AudioClip m_audio_clip;
  public override AudioClip AudioClip
  {
    get
    {
      // A null load leaves the cache empty, so the next read loads again.
      if (m_audio_clip == null)
      {
        m_audio_clip = ResourceManager.load<AudioClip>(m_resource_id);
      }
      return m_audio_clip;
    }
  }
}
