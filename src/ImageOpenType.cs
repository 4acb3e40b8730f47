/// <summary>
/// How an image is opened; New is the zero default.
/// </summary>
public enum ImageOpenType
{
	New,
	Continued,
	Reopened
}
