// The special boosters (bomb, lasso) the user holds, kept in the prefs.
public class SpecBoostersModel
{
    private const string BombsKey = "specBoosterBombs";
    private const string LassosKey = "specBoosterLassos";

    public int Bombs
    {
        get { return PlayerPrefsWrapper.GetInt(BombsKey); }
    }

    public int Lassos
    {
        get { return PlayerPrefsWrapper.GetInt(LassosKey); }
    }

    public void AddBomb()
    {
        PlayerPrefsWrapper.SetInt(BombsKey, Bombs + 1);
    }

    public void AddLasso()
    {
        PlayerPrefsWrapper.SetInt(LassosKey, Lassos + 1);
    }
}
