/*
 * Defines two components that destroy themselves when enabled in play mode, so they only remain
 * while editing. ValidationSettings exposes three inspector-set flags through read-only
 * properties. WorldObjectValidator is a singleton manager implementing IValidationManager.
 */
using UnityEngine;

public class ValidationSettings : MonoBehaviour
{
	[SerializeField]
	private bool m_zero_out_z = false;
	public bool ZeroOutZ
	{
		get { return m_zero_out_z; }
	}

	[SerializeField]
	private bool m_scale_to_one = false;
	public bool ScaleToOne
	{
		get { return m_scale_to_one; }
	}

	[SerializeField]
	private bool m_scale_rounding = false;
	public bool ScaleRounding
	{
		get { return m_scale_rounding; }
	}

	private void OnEnable()
	{
		// In edit mode the component stays, so its flags remain readable.
		if (Application.isPlaying)
		{
			Destroy(this);
		}
	}
}

/// <summary>
/// Editor-time validator for WorldObjects; removes itself when playing.<br/>
/// See also ValidationSettings.<br/>
/// </summary>
public class WorldObjectValidator : ManagerSingleton<WorldObjectValidator>, IValidationManager
{
	private void OnEnable()
	{
		if (Application.isPlaying)
		{
			Destroy(this);
		}
	}
}
