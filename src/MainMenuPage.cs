/// <summary>
/// Main menu pages stored in one byte; None is the zero default.
/// </summary>
public enum MainMenuPage : byte
{
	None,
	Daily,
	Photos,
	Settings,
	Library,
	Popular,
	Bonus,
	Join,
	MyWorks,
	InProgress,
	Category,
	Editor,
	FavColor
}
