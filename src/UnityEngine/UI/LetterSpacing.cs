/*
 * Mesh effect for UI Text that spreads characters apart by shifting each glyph's six vertices
 * right by a growing offset. ModifyMesh pulls the vertex stream from the VertexHelper,
 * ModifyVertices shifts it in place, and the result is written back as triangles. Spacing scales
 * with font size. Each line is pulled back by a share of its added width, chosen by horizontal
 * alignment, so centred and right-aligned text stays anchored.
 */
using System.Collections.Generic;
using UnityEngine;

namespace UnityEngine.UI
{
    [AddComponentMenu("UI/Effects/Letter Spacing", 14)]
    public class LetterSpacing : BaseMeshEffect
    {
        [SerializeField]
        private float m_spacing;

        protected LetterSpacing()
        {
        }

        public float spacing
        {
            get { return m_spacing; }
            set
            {
                // Equal values return early to avoid a needless rebuild; a new value marks
                // vertices dirty so ModifyMesh runs on the next rebuild.
                if (m_spacing == value) return;
                m_spacing = value;
                if (graphic != null) graphic.SetVerticesDirty();
            }
        }

        public override void ModifyMesh(VertexHelper vh)
        {
            if (!IsActive())
                return;

            List<UIVertex> newVerts = new List<UIVertex>();
            vh.GetUIVertexStream(newVerts);

            ModifyVertices(newVerts);

            vh.Clear();
            vh.AddUIVertexTriangleStream(newVerts);
        }

        public void ModifyVertices(List<UIVertex> verts)
        {
            if (!IsActive())
                return;

            var text = this.GetComponent<Text>();
            if (text == null)
            {
                Debug.LogWarning("LetterSpacing: Missing Text component");
                return;
            }

            string[] lines = text.text.Split('\n');

            Vector3 letterOffset;
            // Spacing is in hundredths of the font size: spacing 10 at size 40 gives 4 units per
            // character.
            float distance = spacing * text.fontSize / 100;
            float alignmentFactor = 0f;
            int charIndex = 0;

            switch (text.alignment)
            {
                case TextAnchor.LowerLeft:
                case TextAnchor.MiddleLeft:
                case TextAnchor.UpperLeft:
                    alignmentFactor = 0f;
                    break;
                case TextAnchor.LowerCenter:
                case TextAnchor.MiddleCenter:
                case TextAnchor.UpperCenter:
                    alignmentFactor = 0.5f;
                    break;
                case TextAnchor.LowerRight:
                case TextAnchor.MiddleRight:
                case TextAnchor.UpperRight:
                    alignmentFactor = 1f;
                    break;
            }

            for (int j = 0; j < lines.Length; j++)
            {
                // Example: a centred five-character line with distance 4 is pulled back by 4*4*0.5
                // = 8, so offsets run -8, -4, 0, 4, 8.
                float lineOffset = (lines[j].Length - 1) * distance * alignmentFactor;
                for (int i = 0; i < lines[j].Length; i++)
                {
                    // Each character is taken as six consecutive vertices in string order, and the
                    // loop stops as soon as the vertex list runs out.
                    int index0 = charIndex * 6;
                    int index1 = charIndex * 6 + 1;
                    int index2 = charIndex * 6 + 2;
                    int index3 = charIndex * 6 + 3;
                    int index4 = charIndex * 6 + 4;
                    int index5 = charIndex * 6 + 5;
                    if (index5 > verts.Count - 1)
                        return;
                    UIVertex v0 = verts[index0];
                    UIVertex v1 = verts[index1];
                    UIVertex v2 = verts[index2];
                    UIVertex v3 = verts[index3];
                    UIVertex v4 = verts[index4];
                    UIVertex v5 = verts[index5];

                    letterOffset = Vector3.right * (distance * i - lineOffset);

                    v0.position += letterOffset;
                    v1.position += letterOffset;
                    v2.position += letterOffset;
                    v3.position += letterOffset;
                    v4.position += letterOffset;
                    v5.position += letterOffset;

                    verts[index0] = v0;
                    verts[index1] = v1;
                    verts[index2] = v2;
                    verts[index3] = v3;
                    verts[index4] = v4;
                    verts[index5] = v5;

                    charIndex++;
                }
                // Advances past the slot of the newline removed by Split, keeping later lines
                // matched to their vertices.
                charIndex++;
            }

        }
    }
}
