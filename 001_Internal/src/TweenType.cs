/// <summary>
/// Tween groups, All 0 through Show 3, with Invalid -1 as the sentinel.
/// </summary>
public enum TweenType
{
	Invalid = -1,

	All = 0,
	Dismiss = 1,
	Misc = 2,
	Show = 3
}
