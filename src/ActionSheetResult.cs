/// <summary>
/// Choices an action sheet can return, numbered 0 to 8 explicitly.
/// </summary>
public enum ActionSheetResult
{
	New = 0,
	Restart = 1,
	Continue = 2,
	Share = 3,
	Delete = 4,
	Clean = 5,
	Cancel = 6,
	Photo = 7,
	Video = 8
}
