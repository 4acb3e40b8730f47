/// <summary>
/// Category kinds; All is the only member and so the default.
/// </summary>
public enum CategoryType
{
	All
}
