/*
 * Sound entry that tags its base sound with an animal-specific sound type.
 */
using UnityEngine;

public class SoundItemAnimal : SoundItemBase
{
  [SerializeField] private SoundTypeAnimal m_sound_type = SoundTypeAnimal.Invalid;

  public SoundTypeAnimal SoundTypeAnimal
  {
    get { return m_sound_type; }
  }
}
