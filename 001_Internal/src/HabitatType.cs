/// <summary>
/// Habitat types with explicit values; PortalToXYZ, ComingSoon and Global equal HabitatCategory's
/// Transition, Periphery and Global values.
/// </summary>
public enum HabitatType
{
	Invalid = -1,
	
	// Habitat Types
	DesertCactus   = 40305,
	ForestAutumn   = 60105,
	GrasslandMeadow= 71305,
	IceBlue        = 90205,
	JungleAmazon   = 100105,
	MountainPurple = 131605,
	SavannahTree   = 192005,
	TundraDusk     = 200405,

	// Sentinel Types

	VisitorCenter  = 220305,
	
	// Sentinel Transitions
	PortalToXYZ    = 1000000,
	ComingSoon     = 10000000,

	Global         = 999999999,
}
