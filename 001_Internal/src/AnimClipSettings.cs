/*
 * Holds per-clip activation entries for its GameObject. get_setting returns the first entry whose
 * clip equals the given one, or null, which AnimClipGroup uses to filter these objects.
 */
using UnityEngine;

public class AnimClipSettings : MonoBehaviour
{
	[SerializeField] private AnimClipGroupSetting[] m_settings;

	// PUBLIC METHODS
	// ________________________________________________________________
	#region PUBLIC METHODS

	public AnimClipGroupSetting get_setting(UnityEngine.AnimationClip clip)
	{
		for (int i = 0, length = m_settings.Length; i < length; ++i)
		{
			AnimClipGroupSetting setting = m_settings[i];

			if (setting.AnimationClip == clip)
				return setting;
		}

		return null;
	}
	#endregion
}
