using UnityEngine;

public partial class ButtonPointer
{
    Vector2 mousePos;
}
