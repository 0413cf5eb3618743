namespace CyleBex.NativeUtilities
{
	/// <summary>
	/// Android permissions that must be granted at run time; AndroidPermissions gives the
	/// manifest name of each.
	/// </summary>
	public enum AndroidDangerousPermissions
	{
		ACCESS_COARSE_LOCATION,
		READ_EXTERNAL_STORAGE,
		WRITE_EXTERNAL_STORAGE
	}
}
