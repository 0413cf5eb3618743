/// <summary>
/// Three restore kinds numbered 0 to 2; Invalid is -1.
/// </summary>
public enum CloudRestoreType
{
	Invalid = -1,
	
	RestoreCloudAuto   = 0,
	RestoreCloudManual = 1,
	RestoreDevice      = 2,
}
