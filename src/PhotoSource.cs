/// <summary>
/// Photo sources; Unknown is the zero default when unset.
/// </summary>
public enum PhotoSource
{
	Unknown,
	Album,
	Camera,
	Selfie
}
