/*
 * Removes this validation component whenever it is enabled during play.
 */
using UnityEngine;

public class UIValidator : ManagerSingleton<UIValidator>, IValidationManager {

#region methods.
	void OnEnable() {
		if (Application.isPlaying) {
			Destroy(this);
		}
	}
#endregion methods.
}
