/// <summary>
/// Push notification kinds numbered 0 to 9 by position, with Invalid -1 as the sentinel.
/// </summary>
public enum PushNotificationType
{
	Invalid = -1,

	ChurnIncentivized = 0,
	ChurnSale,
	ChurnSocial,
	ChurnStandard,
	PremiumSale,
	PremiumRefund,
	EventCTA,
	EventStart,
	EventWarning,
	VersionUpdate
}
