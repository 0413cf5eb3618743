/// <summary>
/// A struct record of one candy merge: source, target and new candy, both sockets, levels before
/// and after, and combo length.
/// </summary>
public struct CandyMergeData
{
	public Candy CandyNew;
	public Candy CandySource;
	public Candy CandyTarget;
	public int ComboLength;
	public bool IsNewLevelReached;
	public int LevelAfter;
	public int LevelBefore;
	public double LuckyEventCoefficient;
	public BoardSocket SocketSource;
	public BoardSocket SocketTarget;
}
