// Stand-in for UnityEngine.UI's graphics: Graphic, MaskableGraphic, Image, RawImage, Text, VertexHelper, BaseMeshEffect, RectMask2D, GraphicRaycaster.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    // Nothing is drawn here, so the dirty calls have no mesh or material to rebuild; layout is laid out every frame.
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        private static Material s_DefaultMaterial;

        [SerializeField]
        protected Material m_Material;
        [SerializeField]
        private Color m_Color = Color.white;
        [SerializeField]
        private bool m_RaycastTarget = true;

        public static Material defaultGraphicMaterial => s_DefaultMaterial ?? (s_DefaultMaterial = new Material(Shader.Find("UI/Default")));

        public virtual Color color
        {
            get { return m_Color; }
            set { m_Color = value; }
        }

        public virtual Material material
        {
            get { return m_Material != null ? m_Material : defaultGraphicMaterial; }
            set { m_Material = value; }
        }

        public virtual bool raycastTarget
        {
            get { return m_RaycastTarget; }
            set { m_RaycastTarget = value; }
        }

        public RectTransform rectTransform => (RectTransform)transform;
        public Canvas canvas => GetComponentInParent<Canvas>();

        public virtual void SetAllDirty()
        {
            SetLayoutDirty();
            SetVerticesDirty();
            SetMaterialDirty();
        }

        public virtual void SetLayoutDirty()
        {
            LayoutRebuilder.MarkLayoutForRebuild(rectTransform);
        }

        public virtual void SetVerticesDirty()
        {
        }

        public virtual void SetMaterialDirty()
        {
        }

        // The rect as one quad.
        protected virtual void OnPopulateMesh(VertexHelper vh)
        {
            vh.Clear();
            Rect r = rectTransform.rect;
            var corners = new[] { new Vector2(r.xMin, r.yMin), new Vector2(r.xMin, r.yMax), new Vector2(r.xMax, r.yMax), new Vector2(r.xMax, r.yMin) };
            var quad = new List<UIVertex>();
            foreach (int i in new[] { 0, 1, 2, 2, 3, 0 })
            {
                // Unity builds this quad from GetPixelAdjustedRect as four shared vertices, with
                // UVs from (0,0) to (1,1), and two indexed triangles. Here each of the six stream
                // vertices is its own vertex and keeps UIVertex.simpleVert's UV.
                UIVertex v = UIVertex.simpleVert;
                v.position = corners[i];
                v.color = color;
                quad.Add(v);
            }
            vh.AddUIVertexTriangleStream(quad);
        }

        internal bool Contains(Vector2 screenPoint)
        {
            // The screen point is taken straight as a world position, which matches only a Screen
            // Space - Overlay canvas. Unity's raycaster tests screen points through the canvas's
            // event camera.
            return rectTransform.rect.Contains((Vector2)rectTransform.InverseTransformPoint(screenPoint));
        }
    }

    public abstract class MaskableGraphic : Graphic
    {
    }

    public class Image : MaskableGraphic, ILayoutElement
    {
        [SerializeField]
        private Sprite m_Sprite;

        public Sprite sprite
        {
            get { return m_Sprite; }
            set
            {
                m_Sprite = value;
                SetAllDirty();
            }
        }

        // A sprite's pixels at the canvas's 100 reference pixels per unit.
        private float SpriteSize(int axis) => m_Sprite == null ? 0f : m_Sprite.rect.size[axis] * 100f / m_Sprite.pixelsPerUnit;

        public virtual void CalculateLayoutInputHorizontal()
        {
        }

        public virtual void CalculateLayoutInputVertical()
        {
        }

        public virtual float minWidth => 0f;
        public virtual float preferredWidth => SpriteSize(0);
        public virtual float flexibleWidth => -1f;
        public virtual float minHeight => 0f;
        public virtual float preferredHeight => SpriteSize(1);
        public virtual float flexibleHeight => -1f;
        public virtual int layoutPriority => 0;
    }

    public class RawImage : MaskableGraphic
    {
        [SerializeField]
        private Texture m_Texture;
        [SerializeField]
        private Rect m_UVRect = new Rect(0f, 0f, 1f, 1f);

        public Texture texture
        {
            get { return m_Texture; }
            set { m_Texture = value; }
        }

        public Rect uvRect
        {
            get { return m_UVRect; }
            set { m_UVRect = value; }
        }
    }

    public class Text : MaskableGraphic, ILayoutElement
    {
        [SerializeField]
        private string m_Text = string.Empty;
        [SerializeField]
        private Font m_Font;
        [SerializeField]
        private int m_FontSize = 14;
        [SerializeField]
        private FontStyle m_FontStyle;
        [SerializeField]
        private TextAnchor m_Alignment;
        [SerializeField]
        private float m_LineSpacing = 1f;
        [SerializeField]
        private bool m_BestFit;
        [SerializeField]
        private HorizontalWrapMode m_HorizontalOverflow;

        private readonly TextGenerator m_Generator = new TextGenerator();

        public virtual string text
        {
            get { return m_Text; }
            set
            {
                m_Text = value ?? string.Empty;
                SetAllDirty();
            }
        }

        public Font font { get { return m_Font; } set { m_Font = value; SetAllDirty(); } }
        public int fontSize { get { return m_FontSize; } set { m_FontSize = value; SetAllDirty(); } }
        public FontStyle fontStyle { get { return m_FontStyle; } set { m_FontStyle = value; SetAllDirty(); } }
        public TextAnchor alignment { get { return m_Alignment; } set { m_Alignment = value; SetVerticesDirty(); } }
        public float lineSpacing { get { return m_LineSpacing; } set { m_LineSpacing = value; SetAllDirty(); } }
        public bool resizeTextForBestFit { get { return m_BestFit; } set { m_BestFit = value; SetAllDirty(); } }
        public HorizontalWrapMode horizontalOverflow { get { return m_HorizontalOverflow; } set { m_HorizontalOverflow = value; SetAllDirty(); } }

        public TextGenerationSettings GetGenerationSettings(Vector2 extents)
        {
            // Unlike Unity's, these settings leave out best fit, rich text, color, pivot and scale
            // factor, so resizeTextForBestFit never changes the measured sizes.
            return new TextGenerationSettings
            {
                font = m_Font,
                fontSize = m_FontSize,
                fontStyle = m_FontStyle,
                lineSpacing = m_LineSpacing,
                textAnchor = m_Alignment,
                horizontalOverflow = m_HorizontalOverflow,
                generationExtents = extents
            };
        }

        public virtual void CalculateLayoutInputHorizontal()
        {
        }

        public virtual void CalculateLayoutInputVertical()
        {
        }

        public virtual float minWidth => 0f;
        public virtual float preferredWidth => m_Generator.GetPreferredWidth(m_Text, GetGenerationSettings(Vector2.zero));
        public virtual float flexibleWidth => -1f;
        public virtual float minHeight => 0f;
        public virtual float preferredHeight => m_Generator.GetPreferredHeight(m_Text, GetGenerationSettings(new Vector2(rectTransform.rect.width, 0f)));
        public virtual float flexibleHeight => -1f;
        public virtual int layoutPriority => 0;
    }

    public class VertexHelper : IDisposable
    {
        private readonly List<UIVertex> m_Verts = new List<UIVertex>();
        private readonly List<int> m_Indices = new List<int>();

        public void Clear()
        {
            m_Verts.Clear();
            m_Indices.Clear();
        }

        public void AddUIVertexTriangleStream(List<UIVertex> verts)
        {
            foreach (UIVertex v in verts)
            {
                m_Indices.Add(m_Verts.Count);
                m_Verts.Add(v);
            }
        }

        public void GetUIVertexStream(List<UIVertex> stream)
        {
            stream.Clear();
            stream.AddRange(m_Indices.Select(i => m_Verts[i]));
        }

        public void Dispose()
        {
            Clear();
        }
    }

    public interface IMeshModifier
    {
    }

    public abstract class BaseMeshEffect : UIBehaviour, IMeshModifier
    {
        protected BaseMeshEffect()
        {
        }

        protected Graphic graphic => GetComponent<Graphic>();

        public abstract void ModifyMesh(VertexHelper vh);
    }

    // A scroll view's viewport clips its content: nothing is drawn here, so it only keeps the pointer off what it clips.
    [RequireComponent(typeof(RectTransform))]
    public class RectMask2D : UIBehaviour
    {
        internal bool Clips(Vector2 screenPoint)
        {
            var rect = (RectTransform)transform;
            return isActiveAndEnabled && !rect.rect.Contains((Vector2)rect.InverseTransformPoint(screenPoint));
        }
    }

    // Hits are the active raycast-target graphics of this canvas whose rect holds the point and whose masks above do not
    // clip it, front (last drawn) first.
    [RequireComponent(typeof(Canvas))]
    public class GraphicRaycaster : UIBehaviour
    {
        public virtual void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
        {
            var canvas = GetComponent<Canvas>();
            Graphic[] graphics = canvas.GetComponentsInChildren<Graphic>();
            for (int depth = graphics.Length - 1; depth >= 0; depth--)
            {
                Graphic g = graphics[depth];
                if (g.isActiveAndEnabled && g.raycastTarget && g.canvas == canvas && g.Contains(eventData.position)
                    && !g.gameObject.GetComponentsInParent<RectMask2D>(false).Any(mask => mask.Clips(eventData.position))
                    && CanvasGroup.Allows(g.gameObject, group => group.blocksRaycasts))
                {
                    // Unity also fills module, distance, index, sortingLayer and the world
                    // position and normal, and takes depth from the graphic's draw depth. Here
                    // depth is the order in the child walk, and the other fields keep their
                    // defaults.
                    resultAppendList.Add(new RaycastResult { gameObject = g.gameObject, depth = depth, sortingOrder = canvas.sortingOrder, screenPosition = eventData.position });
                }
            }
        }
    }
}
