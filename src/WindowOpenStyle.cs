/// <summary>
/// Window open directions; None is the zero default.
/// </summary>
public enum WindowOpenStyle
{
	None,
	FromRight,
	FromBottom,
	FromLeft
}
