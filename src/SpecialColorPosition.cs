/// <summary>
/// Special color placement; None, the zero default, means no position.
/// </summary>
public enum SpecialColorPosition
{
	None,
	BottomLeft,
	BottomRight
}
