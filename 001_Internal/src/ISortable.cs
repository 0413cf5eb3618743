/// <summary>
/// Exposes a display name and an integer weight for sorting.
/// </summary>
public interface ISortable
{
	string DisplayName{get;}
	int SortWeight{get;}
}
