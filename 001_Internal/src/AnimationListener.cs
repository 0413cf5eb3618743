using UnityEngine;

/// <summary>
/// For Playing Particle Systems From Animation Events
/// </summary>
public class AnimationListener : MonoBehaviour {
  [SerializeField]
  private ParticleSystem m_particle_system;
  [SerializeField]
  private SoundType m_sound_type = SoundType.Invalid;

  // public ====================================================================
  public void play_particle_system() {
    m_particle_system.Play();

    if (m_sound_type != SoundType.Invalid) {
      SoundManager.play_sound(m_sound_type);
    }
  }
}
