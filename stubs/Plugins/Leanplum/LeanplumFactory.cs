// Stand-in for the Leanplum SDK's LeanplumFactory: holds the platform binding the static API uses.
namespace LeanplumSDK
{
	public static class LeanplumFactory
	{
		public static LeanplumSDKObject SDK { get; set; }
	}
}
