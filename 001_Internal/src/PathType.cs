/// <summary>
/// Three path kinds numbered 0 to 2, with no Invalid.
/// </summary>
public enum PathType
{
	Bezier         = 0,
	Linear         = 1,
	LinearUniform  = 2,
}
