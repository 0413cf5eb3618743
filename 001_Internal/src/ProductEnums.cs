/// <summary>
/// Holds one shared zero-length ProductType array that callers can reuse instead of allocating
/// another.
/// </summary>
public static class ProductEnums
{
    public static readonly ProductType[] EMPTY_PRODUCT_TYPE = new ProductType[0];
}
