/// <summary>
/// Identifies each animal sound by a fixed integer, grouped under family markers whose names are
/// underscores around a family word. Every named sound lies at or above its family marker and below
/// the next marker. All sounds of one animal share every digit but the last three. Those last three
/// give the action: Affection 116, Celebrate 133, IdleVariationA 150, IdleVariationB 166, Sleep
/// 183. So Feline_Tiger_Sleep is 1014081 followed by 183. Not every animal has every action, and
/// some families have no sounds.
/// </summary>
public enum SoundTypeAnimal 
{
	/// <summary>
	/// Sentinel outside every band. No member is 0, so default(SoundTypeAnimal) is an unnamed
	/// value.
	/// </summary>
	Invalid = -1,

	/// <summary>
	/// The markers are ordinary members, so Enum.GetValues and Enum.IsDefined treat them like
	/// sounds. BearGrizzly, BearPanda and UrsaMajor take the animal digits 025, 050 and 087.
	/// </summary>
	_____________BEAR_______________ = 1011000000,
	Bear_BearGrizzly_Affection = 1011025116,
	Bear_BearGrizzly_Celebrate = 1011025133,
	Bear_BearGrizzly_IdleVariationA = 1011025150,
	Bear_BearGrizzly_IdleVariationB = 1011025166,
	Bear_BearGrizzly_Sleep = 1011025183,
	Bear_BearPanda_Affection = 1011050116,
	Bear_BearPanda_Celebrate = 1011050133,
	Bear_BearPanda_IdleVariationA = 1011050150,
	Bear_BearPanda_IdleVariationB = 1011050166,
	Bear_BearPanda_Sleep = 1011050183,
	/// <summary>
	/// UrsaMajor lists no IdleVariationA. Casting 1011087150 to this enum still compiles, but
	/// Enum.IsDefined returns false for it and ToString gives the bare number.
	/// </summary>
	Bear_UrsaMajor_Affection = 1011087116,
	Bear_UrsaMajor_Celebrate = 1011087133,
	Bear_UrsaMajor_IdleVariationB = 1011087166,
	Bear_UrsaMajor_Sleep = 1011087183,

	/// <summary>
	/// The BOVINE band, 1011500000 up to 1012000000, has no sounds, although RigType lists Bison,
	/// BuffaloAfrican and Bull.
	/// </summary>
	_____________BOVINE_____________ = 1011500000,

	/// <summary>
	/// Animal names here and in RigType do not match one to one: Lupus and WolfArctic appear only
	/// here.
	/// </summary>
	_____________CANINE_____________ = 1012000000,
	Canine_DogAfricanWild_IdleVariationA = 1012025150,
	Canine_DogAfricanWild_IdleVariationB = 1012025166,
	Canine_Inugami_Affection = 1012037116,
	Canine_Inugami_IdleVariationA = 1012037150,
	Canine_Lupus_Affection = 1012050116,
	Canine_Lupus_Celebrate = 1012050133,
	Canine_Lupus_Sleep = 1012050183,
	Canine_WolfArctic_Affection = 1012062116,
	Canine_WolfGrey_Affection = 1012087116,
	Canine_WolfGrey_Celebrate = 1012087133,
	Canine_WolfGrey_IdleVariationA = 1012087150,
	Canine_WolfGrey_IdleVariationB = 1012087166,
	Canine_WolfGrey_Sleep = 1012087183,

	/// <summary>
	/// DragonGreen lacks Affection and Celebrate. RigType names DragonRainbow, which has no sound
	/// here.
	/// </summary>
	_____________DRAGON_____________ = 1013000000,
	Dragon_DragonGreen_IdleVariationA = 1013020150,
	Dragon_DragonGreen_IdleVariationB = 1013020166,
	Dragon_DragonGreen_Sleep = 1013020183,
	Dragon_DragonPink_Affection = 1013080116,
	Dragon_DragonPink_Celebrate = 1013080133,
	Dragon_DragonPink_IdleVariationA = 1013080150,
	Dragon_DragonPink_IdleVariationB = 1013080166,
	Dragon_DragonPink_Sleep = 1013080183,
	Dragon_DragonPurple_Affection = 1013090116,
	Dragon_DragonPurple_Celebrate = 1013090133,
	Dragon_DragonPurple_IdleVariationA = 1013090150,
	Dragon_DragonPurple_IdleVariationB = 1013090166,
	Dragon_DragonPurple_Sleep = 1013090183,

	/// <summary>
	/// Feline animal digits are 006, 012, 037, 062, 081 and 087. TigerSabreTooth has only the two
	/// idle variations.
	/// </summary>
	_____________FELINE_____________ = 1014000000,
	Feline_Bastet_Affection = 1014006116,
	Feline_Jaguar_Affection = 1014012116,
	Feline_Jaguar_IdleVariationA = 1014012150,
	Feline_Jaguar_IdleVariationB = 1014012166,
	Feline_Lion_Affection = 1014037116,
	Feline_Lion_IdleVariationB = 1014037166,
	Feline_LeoZodiac_Affection = 1014062116,
	Feline_LeoZodiac_Celebrate = 1014062133,
	Feline_LeoZodiac_IdleVariationA = 1014062150,
	Feline_LeoZodiac_IdleVariationB = 1014062166,
	Feline_LeoZodiac_Sleep = 1014062183,
	Feline_Tiger_Affection = 1014081116,
	Feline_Tiger_Celebrate = 1014081133,
	Feline_Tiger_IdleVariationA = 1014081150,
	Feline_Tiger_IdleVariationB = 1014081166,
	Feline_Tiger_Sleep = 1014081183,
	Feline_TigerSabreTooth_IdleVariationA = 1014087150,
	Feline_TigerSabreTooth_IdleVariationB = 1014087166,

	/// <summary>
	/// The GOAT marker, 1014500000, splits the space between FELINE and HORSE, so
	/// Goat_Ibex_Affection is 1014533116.
	/// </summary>
	_____________GOAT_______________ = 1014500000,
	Goat_Ibex_Affection = 1014533116,
	Goat_Ibex_IdleVariationB = 1014533166,
	Goat_Ibex_Sleep = 1014533183,

	/// <summary>
	/// Seven horse animals run from Alicorn 008 through Zebra 091. Only Camelopardalis and Equuleus
	/// carry all five actions.
	/// </summary>
	_____________HORSE______________ = 1015000000,
	Horse_Alicorn_Affection = 1015008116,
	Horse_Alicorn_Celebrate = 1015008133,
	Horse_Alicorn_IdleVariationA = 1015008150,
	Horse_Camelopardalis_Affection = 1015025116,
	Horse_Camelopardalis_Celebrate = 1015025133,
	Horse_Camelopardalis_IdleVariationA = 1015025150,
	Horse_Camelopardalis_IdleVariationB = 1015025166,
	Horse_Camelopardalis_Sleep = 1015025183,
	Horse_Donkey_Affection = 1015033116,
	Horse_Donkey_Celebrate = 1015033133,
	Horse_Donkey_IdleVariationA = 1015033150,
	Horse_Donkey_IdleVariationB = 1015033166,
	Horse_Equuleus_Affection = 1015041116,
	Horse_Equuleus_Celebrate = 1015041133,
	Horse_Equuleus_IdleVariationA = 1015041150,
	Horse_Equuleus_IdleVariationB = 1015041166,
	Horse_Equuleus_Sleep = 1015041183,
	Horse_Giraffe_Affection = 1015050116,
	Horse_Giraffe_Celebrate = 1015050133,
	Horse_Giraffe_IdleVariationB = 1015050166,
	Horse_Pegasus_IdleVariationA = 1015075150,
	Horse_Zebra_Affection = 1015091116,
	Horse_Zebra_Celebrate = 1015091133,
	Horse_Zebra_IdleVariationA = 1015091150,
	Horse_Zebra_IdleVariationB = 1015091166,

	/// <summary>
	/// LANDBIRD, like BOVINE, RAPTOR, REPTILE, RODENTIA and WATERBIRD, has no sounds, so the
	/// Ostrich and Peacock rigs have no entry here.
	/// </summary>
	_____________LANDBIRD___________ = 1015500000,

	/// <summary>
	/// Monkey animal digits are Chimpanzee 010, Gorilla 020, Macaque 050, MonkeySpider 070 and Yeti
	/// 090.
	/// </summary>
	_____________MONKEY_____________ = 1016000000,
	Monkey_Chimpanzee_Affection = 1016010116,
	Monkey_Chimpanzee_IdleVariationA = 1016010150,
	Monkey_Chimpanzee_IdleVariationB = 1016010166,
	Monkey_Gorilla_Affection = 1016020116,
	Monkey_Gorilla_IdleVariationA = 1016020150,
	Monkey_Macaque_Affection = 1016050116,
	Monkey_MonkeySpider_IdleVariationA = 1016070150,
	Monkey_MonkeySpider_IdleVariationB = 1016070166,
	Monkey_Yeti_Affection = 1016090116,
	Monkey_Yeti_IdleVariationA = 1016090150,

	/// <summary>
	/// Pachyderm animal digits rise by eleven, 011 to 088. Rhinoceros 055, RhinocerosSiberian 066
	/// and RhinocerosWoolly 077 are three separate animals.
	/// </summary>
	_____________PACHYDERM__________ = 1017000000,
	Pachyderm_Arsinoitherium_Celebrate = 1017011133,
	Pachyderm_Arsinoitherium_IdleVariationA = 1017011150,
	Pachyderm_Arsinoitherium_IdleVariationB = 1017011166,
	Pachyderm_Elephant_Affection = 1017022116,
	Pachyderm_Elephant_Celebrate = 1017022133,
	Pachyderm_Elephant_IdleVariationA = 1017022150,
	Pachyderm_Elephant_IdleVariationB = 1017022166,
	Pachyderm_Elephant_Sleep = 1017022183,
	Pachyderm_Hippopotamus_IdleVariationA = 1017033150,
	Pachyderm_MammothWoolly_IdleVariationA = 1017044150,
	Pachyderm_MammothWoolly_IdleVariationB = 1017044166,
	Pachyderm_Rhinoceros_Affection = 1017055116,
	Pachyderm_RhinocerosSiberian_Affection = 1017066116,
	Pachyderm_RhinocerosSiberian_IdleVariationA = 1017066150,
	Pachyderm_RhinocerosSiberian_IdleVariationB = 1017066166,
	Pachyderm_RhinocerosWoolly_IdleVariationA = 1017077150,
	Pachyderm_Tapir_Affection = 1017088116,
	Pachyderm_Tapir_Celebrate = 1017088133,
	Pachyderm_Tapir_IdleVariationA = 1017088150,
	Pachyderm_Tapir_IdleVariationB = 1017088166,

	/// <summary>
	/// All parrot sounds belong to ParrotAfricanGrey, digits 075, and cover all five actions.
	/// </summary>
	_____________PARROT_____________ = 1018000000,
	Parrot_ParrotAfricanGrey_Affection = 1018075116,
	Parrot_ParrotAfricanGrey_Celebrate = 1018075133,
	Parrot_ParrotAfricanGrey_IdleVariationA = 1018075150,
	Parrot_ParrotAfricanGrey_IdleVariationB = 1018075166,
	Parrot_ParrotAfricanGrey_Sleep = 1018075183,

	_____________RAPTOR_____________ = 1018300000,

	_____________REPTILE____________ = 1018600000,

	_____________RODENTIA___________ = 1019000000,

	_____________WATERBIRD__________ = 1019500000,

	/// <summary>
	/// Hybrid values run from 1019907116 to 1019992183. The latter is the largest member and is
	/// still below the int maximum of 2147483647, the default underlying type.
	/// </summary>
	_____________HYBRID_____________ = 1019900000,
	Hybrid_Chimpaw_Affection = 1019907116,
	Hybrid_Chimpaw_Celebrate = 1019907133,
	Hybrid_Chimpaw_IdleVariationA = 1019907150,
	Hybrid_Girapir_IdleVariationB = 1019915166,
	Hybrid_Giriger_Celebrate = 1019923133,
	Hybrid_Giriger_Sleep = 1019923183,
	Hybrid_Tager_IdleVariationA = 1019961150,
	Hybrid_Tager_IdleVariationB = 1019961166,
	Hybrid_Tiganzee_Affection = 1019969116,
	Hybrid_Tiganzee_IdleVariationB = 1019969166,
	Hybrid_Tigaw_Celebrate = 1019976133,
	Hybrid_Tigaw_IdleVariationA = 1019976150,
	Hybrid_Tigaw_IdleVariationB = 1019976166,
	Hybrid_Wolpir_IdleVariationB = 1019984166,
	Hybrid_Wolraffe_Affection = 1019992116,
	Hybrid_Wolraffe_IdleVariationA = 1019992150,
	Hybrid_Wolraffe_Sleep = 1019992183
}
