/// <summary>
/// Animal categories with spaced explicit values; Invalid is -1 and Global holds 999999999, the
/// same value as AnimalType.Global.
/// </summary>
public enum AnimalCategory
{
	Invalid = -1,
	
	// Animal Categories
	Bear       = 200,
	Bovine     = 250,
	Canine     = 300,
	Dragon     = 400,
	Feline     = 600,
	Goat       = 700,
	Horse      = 800,
	Hybrid     = 890,
	Landbird   = 1200,
	Monkey     = 1300,
	Pachyderm  = 1600,
	Parrot     = 1610,
	Raptor     = 1800,
	Reptile    = 1810,
	Rodentia   = 1850,
	Waterbird  = 2300,
	Global     = 999999999,
}
