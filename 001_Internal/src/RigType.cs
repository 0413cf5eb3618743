/// <summary>
/// Fixed integer codes for animal rigs. Members named by a family word between underscores mark
/// family bands, and each animal lies above its marker and below the next one, as Lion 6030 sits
/// between FELINE 6000 and GOAT 7000. The markers are ordinary members, so Enum.GetValues returns
/// them along with the animals.
/// </summary>
public enum RigType
{
	Invalid = -1,

	_______BEAR_______ = 2000,
	BearGrizzly = 2002,
	BearPanda = 2004,

	______BOVINE______ = 2500,
	Bison = 2502,
	BuffaloAfrican = 2504,
	Bull = 2508,

	______CANINE______ = 3000,
	DogAfricanWild = 3010,
	Inugami = 3020,
	WolfGrey = 3072,

	______DRAGON______ = 4000,
	DragonGreen = 4030,
	DragonPink = 4080,
	DragonRainbow = 4090,

	______FELINE______ = 6000,
	Jaguar = 6010,
	Lion = 6030,
	Tiger = 6070,
	TigerSabreTooth = 6071,

	______GOAT______ = 7000,
	Ibex = 7020,

	______HORSE_______ = 8000,
	Alicorn = 8001,
	Donkey = 8020,
	Giraffe = 8040,
	Zebra = 8090,

	_____LANDBIRD_____ = 12000,
	Ostrich = 12005,
	Peacock = 12010,

	______MONKEY______ = 13000,
	Chimpanzee = 13001,
	Gorilla = 13020,
	MonkeySpider = 13051,
	Yeti = 13090,

	_____PACHYDERM____ = 16000,
	Arsinoitherium = 16005,
	Elephant = 16020,
	Hippopotamus = 16030,
	MammothWoolly = 16040,
	RhinocerosWoolly = 16085,
	RhinocerosSiberian = 16088,
	/// <summary>
	/// Within a band the order is not by value: Tapir 16060 follows RhinocerosSiberian 16088, and
	/// PARROT begins at 16100 right after.
	/// </summary>
	Tapir = 16060,

	______PARROT_______ = 16100,
	ParrotAfricanGrey = 16150,

	______RAPTOR______ = 18000,
	EagleBald = 18052,

	______REPTILE_____ = 18100,
	Crocodile = 18110,
	LizardGila = 18140,
	Tortoise = 18170,

	_____RODENTIA_____ = 18500,
	Numbat = 18540,
	Rabbit = 18550,
	Springhare = 18560,
	Squirrel = 18561,

	_____WATERBIRD____ = 23000,
	PenguinAdelie = 23010,
	PenguinRockhopper = 23011,

	/// <summary>
	/// Every hybrid lies at or above 1000000, while the highest plain animal is PenguinRockhopper
	/// 23011. Hybrids are not sorted by value either.
	/// </summary>
	______HYBRID______ = 1000000,
	Bearbex = 1020200,
	Bearino = 1020900,
	Chimpaw = 1030800,
	Giranda = 1070200,
	Girapir = 1070900,
	Giriger = 1070910,
	Girilla = 1070920,
	Ibilla = 1090900,
	Lirtle = 1121800,
	Loribear = 1120200,
	Loribex = 1120220,
	Lorikey = 1121100,
	Lippo = 1120900,
	Maclion = 1131200,
	Peakey = 1161100,
	Peanda = 1161400,
	Pelephant = 1161600,
	Pengey = 1161620,
	Penguiphant = 1161630,
	Pippo = 1160900,
	Rhion = 1180900,
	Tager = 1200110,
	Tapaw = 1200200,
	Tiganzee = 1200910,
	Tigaw = 1200915,
	Wolbex = 1231530,
	Wolpanzee = 1231540,
	Wolpir = 1231550,
	Wolraffe = 1231560,
	Zebrilla = 1260510,
	Zeno = 1260540,
	Zurtle = 1262110
}
