/// <summary>
/// Test outcome. Failed is 0, so an unset value reads as Failed.
/// </summary>
public enum TestState
{
	Invalid = -1,

	Failed = 0,
	Pending = 1,
	Passed = 2
}
