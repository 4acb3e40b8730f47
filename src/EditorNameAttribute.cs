using UnityEngine;

// The label the inspector shows for a field.
public class EditorNameAttribute : PropertyAttribute
{
    public readonly string Name;

    public EditorNameAttribute(string name)
    {
        Name = name;
    }
}
