/// <summary>
/// Contract for objects whose Free or Premium access level can be read and written.
/// </summary>
public interface IAccessStatusInfo
{
	AccessStatus AccessStatus { get; set; }
}
