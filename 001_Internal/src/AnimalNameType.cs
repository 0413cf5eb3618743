/// <summary>
/// Four name forms numbered 0 to 3, with Invalid at -1.
/// </summary>
public enum AnimalNameType
{
	Invalid = -1,
	
	Noun = 0,
	Proper = 1,

	TitleNoun = 2,
	TitleProper = 3,
}
