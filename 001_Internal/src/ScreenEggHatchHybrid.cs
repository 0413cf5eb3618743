/// <summary>
/// Hybrid-egg variant of ScreenEggHatch, with the same dismiss source.
/// </summary>
public class ScreenEggHatchHybrid : ScreenEggHatch
{
  #region Protected Members
  protected override UISource UISourceDismiss { get { return UISource.ScreenEggHatchButtonDismiss; } }
  #endregion
}
