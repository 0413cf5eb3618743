/// <summary>
/// Notification kinds with explicit values; each family numbers its variants consecutively from a
/// base ending in 001, so a variant's suffix is the last digit minus one, as EggSpawned_00 to _02
/// at 55066001 to 55066003, and a new variant takes the number after its family's last.
/// </summary>
public enum NotificationType
{
	Invalid = -1,

	BoardFull_00            = 25050001,
	BoardFull_01            = 25050002,

	EggReadyToHatch_00      = 55033001,
	EggReadyToHatch_01      = 55033002,
	EggReadyToHatch_02      = 55033003,

	EggReadyToIncubate_00   = 55050001,
	EggReadyToIncubate_01   = 55050002,
	EggReadyToIncubate_02   = 55050003,

	EggSpawned_00           = 55066001,
	EggSpawned_01           = 55066002,
	EggSpawned_02           = 55066003,

	GachaFreeSpinAvailable_00 = 75050001,
	GachaFreeSpinAvailable_01 = 75050002,
	GachaFreeSpinAvailable_02 = 75050003,

	HabitatAffordable_00    = 85050001,

	PlayerLapsed_00         = 165050001,
	PlayerLapsed_01         = 165050002,
	PlayerLapsed_02         = 165050003,
	PlayerLapsed_03         = 165050004,
	PlayerLapsed_04         = 165050005,
	PlayerLapsed_05         = 165050006,
}
