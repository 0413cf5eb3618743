/// <summary>
/// Eight music playback states numbered 0 to 7, with no Invalid.
/// </summary>
public enum MusicState
{
	Stopped      = 0,
	Playing      = 1,
	Paused       = 2,
	FadingIn     = 3,
	FadingOut    = 4,
	Ducking      = 5,
	Ducked       = 6,
	Lifting      = 7,
}
