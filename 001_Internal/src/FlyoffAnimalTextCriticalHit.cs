/// <summary>
/// Critical-hit variant of the animal text flyoff, with no added members.
/// </summary>
public class FlyoffAnimalTextCriticalHit : FlyoffAnimalText
{
}
