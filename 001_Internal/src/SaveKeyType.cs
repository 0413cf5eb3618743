/// <summary>
/// Kinds of save key, Other 0 through Scale 6. Other is the default.
/// </summary>
public enum SaveKeyType
{
	Other = 0,
    BitArray,
    Vector3,
    Transform,
    Position,
    Rotation,
    Scale
}
