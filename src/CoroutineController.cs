using Assets.Scripts.Helper;

// Hosts coroutines that must outlive the object that starts them.
public class CoroutineController : UnitySingleton<CoroutineController>
{
}
