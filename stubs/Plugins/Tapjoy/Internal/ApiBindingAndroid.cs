// Stand-in for the Tapjoy SDK for Unity's Android binding installer (TapjoyUnity.Internal.ApiBindingAndroid).
// There is no device to bind to; the Tapjoy stand-in answers in process.
namespace TapjoyUnity.Internal
{
	public static class ApiBindingAndroid
	{
		public static void Install()
		{
		}
	}
}
