/// <summary>
/// Plain popup that only changes the UI source it reports when dismissed.
/// </summary>
public class PopupNoInternet : PopupBase {
    #region Properties

    protected override UISource UISourceDismiss { get { return UISource.PopupNoInternetButtonDismiss;} }

    #endregion Properties
}
