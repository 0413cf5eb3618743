/// <summary>
/// CopyOld is 0, the default value. Addative, Max and Min are 1 to 3, And is 4 and Or is 5.
/// </summary>
public enum SavePatchType
{
	CopyOld = 0,

	// Arithmetic
	Addative,
	Max,
	Min,

	// BitArray
	And,
	Or,
}
