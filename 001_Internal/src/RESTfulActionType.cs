/// <summary>
/// Tournament REST actions valued 0 to 8. The default is TournamentDebugCalculate.
/// </summary>
public enum RESTfulActionType
{
	TournamentDebugCalculate,
	TournamentDebugCreate,
	TournamentDebugEnd,
	TournamentDebugReset,
	TournamentGetLeaderboard,
	TournamentGetPercentile,
	TournamentGetState,
	TournamentEnroll,
	TournamentPostProfit
}
