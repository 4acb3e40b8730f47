/// <summary>
/// Contract with one method, OnPrefabUpdatedHandler, for handling prefab updates.
/// </summary>
public interface IPrefabUpdatedHandler
{
	void OnPrefabUpdatedHandler();
}
