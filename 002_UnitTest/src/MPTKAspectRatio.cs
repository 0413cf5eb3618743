/// <summary>
/// Screen shapes AspectRatios.GetAspectRatio tells apart: a few exact resolutions, the width by
/// height ratios, and AspectOthers for anything else.
/// </summary>
public enum MPTKAspectRatio
{
	a_240_x_320,
	a_600_x_1024,
	a_800_x_1232,
	a_3_x_4,
	a_4_x_5,
	a_9_x_16,
	a_10_x_16,
	a_2_x_3,
	a_3_x_5,
	a_1_x_2,
	AspectOthers
}
