/// <summary>
/// Marks a manager that validates objects in the editor (UIValidator, WorldObjectValidator).
/// </summary>
public interface IValidationManager
{
}
