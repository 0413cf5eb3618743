/// <summary>
/// Marks a behaviour whose game object is named after its data rather than by hand.
/// </summary>
public interface IGameObjectRename
{
}
