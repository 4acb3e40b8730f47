using UnityEngine;

public partial class ButtonEffectComponent
{
    private Color m_tempColor;
}

public partial class ButtonEffect
{
    public Color activeColor;
    public Color defaultColor;
}
