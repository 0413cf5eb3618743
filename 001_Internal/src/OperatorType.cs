/// <summary>
/// Implicit values after Invalid's -1 run from And 0 to Or 7.
/// </summary>
public enum OperatorType
{
	Invalid = -1,
	
	And,
	Equals,
	GreaterThan,
	GreaterThanEqual,
	LessThan,
	LessThanEqual,
	NotEquals,
	Or,
}
