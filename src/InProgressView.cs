/*
 * Main-menu tab that shows only saved works not marked Completed. It slides in from the left when
 * arriving from Settings or Photos, and from the right from any other page.
 */
using System.Collections.Generic;

public class InProgressView : MyWorksSubPageView
{
    protected override string WindowName { get { return "mainMenu_progressTab"; } }

    public override MainMenuPage GetMenuPage()
    {
        return MainMenuPage.InProgress;
    }

    public override WindowOpenStyle GetOpenStyle(MainMenuPage prevMenuPage)
    {
        if (prevMenuPage == MainMenuPage.Settings || prevMenuPage == MainMenuPage.Photos)
        {
            return WindowOpenStyle.FromLeft;
        }

        return WindowOpenStyle.FromRight;
    }

    public override void Init(List<SavedWorkInfo> images)
    {
        // FindAll builds a new list, so the caller's list keeps its completed entries.
        base.Init(images.FindAll(info => !info.Completed));
    }
}
