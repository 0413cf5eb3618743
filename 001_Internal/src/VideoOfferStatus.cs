/// <summary>
/// Lists video offer outcomes; Invalid is -1, so default(VideoOfferStatus) is Incomplete.
/// </summary>
public enum VideoOfferStatus {
    Invalid = -1,
    Incomplete,
    Success,
    Failure,
    Declined
}
