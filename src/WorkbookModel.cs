// The colouring screen's state that outlives one picture.
public class WorkbookModel
{
    private static WorkbookModel s_instance;

    public SpecBoostersModel SpecBoostersModel { get; } = new SpecBoostersModel();

    public static WorkbookModel Instance
    {
        get { return s_instance ?? (s_instance = new WorkbookModel()); }
    }
}
