/// <summary>
/// Codes a player data request reports in ServerCode.
/// </summary>
public static class ServerResponseCodes
{
    public const UserDataRelay.VerificationCodes FINE = UserDataRelay.VerificationCodes.Success;
}
