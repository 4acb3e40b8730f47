/// <summary>
/// Three quality levels in rising order; Low is the zero default.
/// </summary>
public enum AppQuality
{
	Low,
	Mid,
	High
}
