/// <summary>
/// Access level with explicit values, so the zero default means Free, not Premium.
/// </summary>
public enum AccessStatus
{
	Free = 0,
	Premium = 1
}
