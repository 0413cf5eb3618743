/// <summary>
/// Sprite swap slots grouped in bands of a hundred by body part. Invalid is 0, so an unset value is
/// Invalid.
/// </summary>
public enum SpriteSwapType
{
	Invalid = 0,

	// Standard swaps
	MouthOpen = 1,
	MouthClose = 2,

	EyesOpen = 100,
	EyesPartial = 101,
	EyesClosed = 102,

	Arms = 200,

	Legs = 300,

	Tail = 400,

	// Animal Panel swaps
	EyeWinkOpen = 500,
	EyeWinkPartial = 501,
	EyeWinkClosed = 502,

	MouthTalkAH = 600,
	MouthTalkEEE = 601,
	MouthTalkFFF = 602,
	MouthTalkOH = 603,
	MouthTalkUH = 604
}
