using UnityEngine;

public partial class ButtonEffect
{
    public Color activeColor;
    public Color defaultColor;
    // The element's own colour, kept by a press of the highlight effect for its release.
    internal Color tempColor;
}
