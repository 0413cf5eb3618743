/*
 * Serializable definition that pairs an AnimationType with an animal sound type. Its SortWeight is
 * the animation type's integer value.
 */
using System;

[Serializable]
public class AnimationSoundDefinition : DefinitionBase
{
	public AnimationType AnimationType { get { return m_animation_type; } }
	public override int SortWeight { get { return (int)m_animation_type; } }
	public SoundTypeAnimal SoundTypeAnimal { get { return m_sound_type; } }
	
	[UnityEngine.SerializeField] private AnimationType m_animation_type = AnimationType.Invalid;
	[UnityEngine.SerializeField] private SoundTypeAnimal m_sound_type = SoundTypeAnimal.Invalid;
}
