/// <summary>
/// State of a purchase transaction: Ongoing from make_purchase until the platform reports it
/// Successful or Failed. IAPOffer polls it to learn the outcome.
/// </summary>
public enum TransactionResult
{
    Ongoing,
    Successful,
    Failed
}
