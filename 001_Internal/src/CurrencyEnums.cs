/// <summary>
/// Shared zero-length CurrencyType array for places that need an empty set of types.
/// </summary>
public static class CurrencyEnums
{
  public static readonly CurrencyType[] EMPTY_CURRENCY_TYPE = new CurrencyType[ 0 ];
}
