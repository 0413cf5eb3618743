/// <summary>
/// Shared empty array of habitat types.
/// </summary>
public static class HabitatEnums
{
    public static readonly HabitatType[] EMPTY_HABITAT_TYPE = new HabitatType[0];
}
