// Stand-in for the Leanplum SDK's Android binding (LeanplumSDK.LeanplumAndroid). There is no
// device or service behind it: it behaves as LeanplumSDKObject does, in process.
namespace LeanplumSDK
{
	public class LeanplumAndroid : LeanplumSDKObject
	{
	}
}
