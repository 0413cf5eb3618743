using System.Collections.Generic;
using UnityEngine;


public class TournamentLeaderboard
{
	public TournamentLeaderboard() { }
	
	public List<TournamentContestant> Friends;	// all contestants who are friends with this player
	public List<TournamentContestant> Global;	// all contestants in the entire leaderboard

	public TournamentContestant ContestantAbove;
	public TournamentContestant ContestantBelow;
	
	/// <summary>
	/// Only true when neither neighbour is set and the global list is null or holds no contestants;
	/// friends are not considered.
	/// </summary>
	public bool IsGlobalEmpty { get { return ContestantAbove == null && ContestantBelow == null && (Global == null || Global.Count == 0); } }
}
