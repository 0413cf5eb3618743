/// <summary>
/// The kinds of user id UserIDs keeps; INVALID means none.
/// </summary>
public enum UserIDType
{
	INVALID,
	GCID,
	UserGUID
}
