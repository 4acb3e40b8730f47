/*
 * Provides a Graphic that renders an empty mesh and ignores dirty calls.
 */
using UnityEngine.UI;

public class NonDrawingGraphic : Graphic
{
    public override void SetMaterialDirty(){}

    public override void SetVerticesDirty(){}

    protected override void OnPopulateMesh(VertexHelper vh)
    {
        vh.Clear();
    }
}
