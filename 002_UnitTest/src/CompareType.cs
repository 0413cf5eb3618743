/// <summary>
/// The comparison GameHelper.compare applies between a value and its target.
/// </summary>
public enum CompareType
{
	Equal,
	GreaterThan,
	GreaterThanOrEqual,
	LessThan,
	LessThanOrEqual
}
