/// <summary>
/// Window reporting its init state, its menu page, and an open style chosen from the previous page.
/// </summary>
public interface IMainMenuSubWindow : IBaseWindow
{
	bool Inited { get; }

	MainMenuPage GetMenuPage();

	WindowOpenStyle GetOpenStyle(MainMenuPage prevMenuPage);
}
