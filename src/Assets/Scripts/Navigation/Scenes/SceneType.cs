/*
 * Scenes that navigation can target; Undefined is the zero default value.
 */
namespace Assets.Scripts.Navigation.Scenes
{
	public enum SceneType
	{
		Undefined,
		Menu,
		Workbook,
		Game
	}
}
