/// <summary>
/// Window modes, Lasso or Bomb, each also in an Auto form; Lasso is the default.
/// </summary>
public enum AbTestWindowMode
{
	Lasso,
	Bomb,
	LassoAuto,
	BombAuto
}
