/// <summary>
/// All-works tab of the works page: it reports the MyWorks menu page and slides in from the left
/// when coming from Settings, Photos or InProgress, otherwise from the right.
/// </summary>
public class MyWorksView : MyWorksSubPageView
{
    protected override string WindowName
    {
        get { return "mainMenu_worksTab"; }
    }

    public override MainMenuPage GetMenuPage()
    {
        return MainMenuPage.MyWorks;
    }

    public override WindowOpenStyle GetOpenStyle(MainMenuPage prevMenuPage)
    {
        if (prevMenuPage == MainMenuPage.Settings || prevMenuPage == MainMenuPage.Photos || prevMenuPage == MainMenuPage.InProgress)
            return WindowOpenStyle.FromLeft;
        return WindowOpenStyle.FromRight;
    }
}
