namespace CyleBex.NativeUtilities
{
	/// <summary>
	/// Maps a run-time permission to the name Android knows it by, e.g.
	/// "android.permission.READ_EXTERNAL_STORAGE".
	/// </summary>
	public static class AndroidPermissions
	{
		private const string PERMISSION_PREFIX = "android.permission.";

		public static string get_permission(AndroidDangerousPermissions permission)
		{
			return PERMISSION_PREFIX + permission.ToString();
		}
	}
}
