/// <summary>
/// Flyoff set loaded into the pool at startup to allow for immediate usage
/// </summary>
public class FlyoffTokenGachaSilver : FlyoffCurrency { }
