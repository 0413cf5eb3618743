/// <summary>
/// Two video-offer records, each holding candy definitions and a settable status that starts as
/// Incomplete. DefinitionReward is the candy granted: the free candy itself, or the upgraded one
/// for an upgrade offer. CandySource tags each grant as video-sourced.
/// </summary>
public class VideoOfferFreeCandy
{
	public VideoOfferFreeCandy(CandyDefinition definition)
	{
		Status = VideoOfferStatus.Incomplete;
		Definition = definition;
	}

	public CandyDefinition Definition { get; private set; }
	public VideoOfferStatus Status { get; set; }
	public CandySource CandySource { get { return CandySource.VideoFree; } }
	public CandyDefinition DefinitionReward { get { return Definition; } }
}

public class VideoOfferProductCandyUpgrade
{
	public VideoOfferProductCandyUpgrade(CandyDefinition definition_base, CandyDefinition definition_upgraded, CandySource candy_source)
	{
		Status = VideoOfferStatus.Incomplete;
		DefinitionBase = definition_base;
		DefinitionUpgraded = definition_upgraded;
		// Product maps to VideoUpgradeProduct and QuickBuy to VideoUpgradeQuickBuy; any other
		// source leaves CandySource at the enum's default value.
		switch(candy_source)
		{
		case CandySource.Product:
			this.CandySource = CandySource.VideoUpgradeProduct;
			break;
		case CandySource.QuickBuy:
			this.CandySource = CandySource.VideoUpgradeQuickBuy;
			break;
		}
	}

	public CandyDefinition DefinitionBase { get; private set; }
	public CandyDefinition DefinitionUpgraded { get; private set; }
	public VideoOfferStatus Status { get; set; }
	public CandySource CandySource { get; private set; }
	public CandyDefinition DefinitionReward { get { return DefinitionUpgraded; } }
}
