/// <summary>
/// Every animal type as an explicit value, grouped into ranges: an underscore-named marker opens
/// each group, and each member's value lies at or above its marker and below the next marker.
/// Hybrids follow from 1000000, a closing marker sits at 999999998 and Global at 999999999, so
/// every real type lies between Invalid and those two.
/// </summary>
public enum AnimalType
{
	Invalid = -1,
	
	// Animal Tiers
	_______BEAR_______ = 2000,
	BearBlack = 2001,
	BearGrizzly = 2002,
	BearNandi = 2003,
	BearPanda = 2004,
	BearPolar = 2005,
	BearSpectacled = 2006,
	UrsaMajor = 2080,

	/// <summary>
	/// Apart from the hybrid marker, each group marker is ten times the AnimalCategory value of the
	/// same name, as Bovine 250 there against 2500 here.
	/// </summary>
	______BOVINE______ = 2500,
	Bison = 2502,
	BuffaloAfrican = 2504,
	Bull = 2508,
	Taurus = 2560,

	______CANINE______ = 3000,
	Dingo = 3001,
	DogAfricanWild = 3010,
	Inugami = 3020,
	Lupus = 3040,
	WolfArctic = 3070,
	WolfDire = 3071,
	WolfGrey = 3072,

	______DRAGON______ = 4000,
	DragonGreen = 4020,
	DragonPink = 4060,
	DragonPurple = 4065,
	DragonRainbow = 4070,

	______FELINE______ = 6000,
	Bastet = 6001,
	Jaguar = 6010,
	LeopardClouded = 6020,
	LeopardRainbow = 6021,
	LeopardSnow = 6022,
	Lion = 6030,
	LionBlack = 6031,
	LionMountain = 6032,
	LionWhite = 6033,
	LeoZodiac = 6040,
	Panther = 6050,
	Sphinx = 6060,
	Tiger = 6070,
	TigerSabreTooth = 6071,
	TigerWhite = 6072,

	______GOAT________ = 7000,
	Ibex = 7020,
	Markhor = 7040,

	______HORSE_______ = 8000,
	Alicorn = 8001,
	Appaloosa = 8002,
	Camelopardalis = 8010,
	Donkey = 8020,
	Equuleus = 8030,
	Giraffe = 8040,
	HorseArabian = 8050,
	IrishDraught = 8060,
	Pegasus = 8070,
	Unicorn = 8080,
	Zebra = 8090,

	_____LANDBIRD_____ = 12000,
	Ostrich = 12005,
	Peacock = 12010,
	PeacockAlbino = 12011,
	PeacockNoir = 12012,

	______MONKEY______ = 13000,
	Chimpanzee = 13001,
	Gorilla = 13020,
	GorillaWhite = 13021,
	Lemur = 13030,
	Macaque = 13040,
	MonkeyHowler = 13050,
	MonkeySpider = 13051,
	SlowLoris = 13070,
	Yeti = 13090,

	_____PACHYDERM____ = 16000,
	Arsinoitherium = 16001,
	Elephant = 16020,
	Hippopotamus = 16030,
	MammothWoolly = 16080,
	/// <summary>
	/// Values in this group are not declared in numeric order, so check the whole group for a free
	/// value before adding one.
	/// </summary>
	Rhinoceros = 16050,
	RhinocerosSiberian = 16082,
	RhinocerosWoolly = 16081,
	Tapir = 16060,

	______PARROT______ = 16100,
	Cockatiel = 16110,
	Lorikeet = 16130,
	MacawBlueYellow = 16140,
	MacawScarlet = 16141,
	MacawMilitary = 16142,
	ParrotAfricanGrey = 16150,
	Toucan = 16170,

	______RAPTOR______ = 18000,
	EagleBald = 18052,
	HawkCooper = 18083,
	
	______REPTILE_____ = 18100,
	Alligator = 18101,
	Crocodile = 18110,
	LizardGila = 18140,
	MonitorKomodo = 18150,
	Tortoise = 18170,

	_____RODENTIA_____ = 18500,
	Numbat = 18540,
	Rabbit = 18550,
	Springhare = 18560,
	Squirrel = 18561,

	_____WATERBIRD____ = 23000,
	PenguinAdelie = 23010,
	PenguinRockhopper = 23011,

	// Animal Hybrids

	______HYBRID______ = 1000000,

	/// <summary>
	/// Hybrid values have seven digits and lie above every non-hybrid type; they are not declared
	/// in strict numeric order, so a new one must be checked against all of them.
	/// </summary>
	Bearbex = 1020200,
	Bearino = 1020900,
	Chimpaw = 1030800,
	Giranda = 1070200,
	Girapir = 1070210,
	Giriger = 1070910,
	Girilla = 1070920,
	Ibilla = 1090900,
	Lippo = 1121600,
	
	Lirtle = 1121800,
	Loribear = 1120200,

	Loribex = 1120220,
	
	Lorikey = 1121100,
	Maclion = 1131200,
	Peakey = 1161100,
	Peanda = 1161400,
	Pelephant = 1161600,

	Pengey = 1161620,

	Penguiphant = 1161630,
	
	Pippo = 1161640,
	Rhion = 1180900,

	Tager = 1200110,
	Tapaw = 1200200,

	Tiganzee = 1200910,

	Tigaw = 1200915,

	Toranda = 1201800,

	Tortenguin = 1201810,
	
	Tortephant = 1201820,

	Wolbex = 1231530,
	Wolpanzee = 1231540,
	Wolpir = 1231550,
	
	Wolraffe = 1231560,
	
	Zebrilla = 1260510,
	Zeno = 1260540,
	Zurtle = 1262110,
	/// <summary>
	/// The closing marker sits just below Global, so it stays above every real type.
	/// </summary>
	__________________ = 999999998,

	Global = 999999999,
}
