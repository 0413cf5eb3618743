using UnityEngine;

/// <summary>
/// A sound the sound manager can play: its clip, its volume and when it last played. Subclasses
/// pick the clip in their own way.
/// </summary>
public class SoundItemBase : ValidationBehavior
{
  [SerializeField] private AudioClip m_audio_clip;
  [SerializeField] private float m_volume = 1f;

  public virtual AudioClip AudioClip
  {
    get { return m_audio_clip; }
  }
  /// <summary>
  /// The Time.time of the last play, set by the sound manager.
  /// </summary>
  public float LastPlayTime { get; set; }
  public float Volume
  {
    get { return m_volume; }
  }
}
