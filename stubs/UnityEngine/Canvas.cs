// Stand-in for UnityEngine's UI core types: Canvas, CanvasGroup, RectOffset, TextGenerator, UIVertex, DrivenRectTransformTracker.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    // A root canvas is a screen-space overlay: its rect is the screen, and world positions under it are screen pixels.
    [RequireComponent(typeof(RectTransform))]
    public sealed class Canvas : MonoBehaviour
    {
        [SerializeField]
        private float m_ScaleFactor = 1f;
        [SerializeField]
        private int m_SortingOrder;

        public float scaleFactor
        {
            get { return m_ScaleFactor; }
            set { m_ScaleFactor = value; }
        }

        public int sortingOrder
        {
            get { return m_SortingOrder; }
            set { m_SortingOrder = value; }
        }

        public bool isRootCanvas => transform.parent == null || transform.parent.GetComponentInParent<Canvas>() == null;

        private void OnEnable()
        {
            FitScreen();
        }

        private void FitScreen()
        {
            if (!isRootCanvas)
            {
                return;
            }
            var rt = (RectTransform)transform;
            rt.anchorMin = rt.anchorMax = rt.pivot = new Vector2(0.5f, 0.5f);
            rt.sizeDelta = new Vector2(Screen.width / m_ScaleFactor, Screen.height / m_ScaleFactor);
            rt.localScale = new Vector3(m_ScaleFactor, m_ScaleFactor, 1f);
            rt.position = new Vector3(Screen.width / 2f, Screen.height / 2f, 0f);
        }

        // Runs once a frame after LateUpdate (the engine's willRenderCanvases), and when asked.
        public static void ForceUpdateCanvases()
        {
            foreach (Canvas canvas in FindObjectsOfType<Canvas>())
            {
                canvas.FitScreen();
            }
            UI.LayoutRebuilder.RebuildAll();
        }
    }

    public sealed class CanvasGroup : Behaviour
    {
        [SerializeField]
        private float m_Alpha = 1f;
        [SerializeField]
        private bool m_Interactable = true;
        [SerializeField]
        private bool m_BlocksRaycasts = true;
        [SerializeField]
        private bool m_IgnoreParentGroups;

        public float alpha
        {
            get { return m_Alpha; }
            set { m_Alpha = Mathf.Clamp01(value); }
        }

        public bool interactable
        {
            get { return m_Interactable; }
            set { m_Interactable = value; }
        }

        public bool blocksRaycasts
        {
            get { return m_BlocksRaycasts; }
            set { m_BlocksRaycasts = value; }
        }

        public bool ignoreParentGroups
        {
            get { return m_IgnoreParentGroups; }
            set { m_IgnoreParentGroups = value; }
        }

        // Whether the enabled groups from the object up to the first that ignores its parents all allow it.
        internal static bool Allows(GameObject go, Func<CanvasGroup, bool> allows)
        {
            for (Transform t = go.transform; t != null; t = t.parent)
            {
                foreach (CanvasGroup group in t.GetComponents<CanvasGroup>())
                {
                    if (group.enabled && !allows(group))
                    {
                        return false;
                    }
                    if (group.enabled && group.ignoreParentGroups)
                    {
                        return true;
                    }
                }
            }
            return true;
        }
    }

    [Serializable]
    public class RectOffset
    {
        [SerializeField]
        private int m_Left;
        [SerializeField]
        private int m_Right;
        [SerializeField]
        private int m_Top;
        [SerializeField]
        private int m_Bottom;

        public RectOffset()
        {
        }

        public RectOffset(int left, int right, int top, int bottom)
        {
            m_Left = left;
            m_Right = right;
            m_Top = top;
            m_Bottom = bottom;
        }

        public int left { get { return m_Left; } set { m_Left = value; } }
        public int right { get { return m_Right; } set { m_Right = value; } }
        public int top { get { return m_Top; } set { m_Top = value; } }
        public int bottom { get { return m_Bottom; } set { m_Bottom = value; } }
        public int horizontal => m_Left + m_Right;
        public int vertical => m_Top + m_Bottom;
    }

    public enum HorizontalWrapMode
    {
        Wrap = 0,
        Overflow = 1
    }

    /// <summary>
    /// Only these fields exist here; Unity's TextGenerationSettings also carries color, scale
    /// factor, pivot, rich text and further options.
    /// </summary>
    public struct TextGenerationSettings
    {
        public Font font;
        public int fontSize;
        public FontStyle fontStyle;
        public float lineSpacing;
        public TextAnchor textAnchor;
        public HorizontalWrapMode horizontalOverflow;
        public Vector2 generationExtents;
    }

    // Plain measurement with no font: each character is half the font size wide and a line is fontSize x lineSpacing
    // high; with Wrap and a width, words wrap onto new lines.
    public sealed class TextGenerator
    {
        internal const float CharWidth = 0.5f;

        internal static List<string> Lines(string text, TextGenerationSettings settings)
        {
            var lines = new List<string>();
            float maxWidth = settings.horizontalOverflow == HorizontalWrapMode.Wrap ? settings.generationExtents.x : 0f;
            foreach (string paragraph in (text ?? string.Empty).Split('\n'))
            {
                string line = null;
                foreach (string word in paragraph.Split(' '))
                {
                    string longer = line == null ? word : line + " " + word;
                    if (line != null && maxWidth > 0f && Width(longer, settings.fontSize) > maxWidth)
                    {
                        lines.Add(line);
                        longer = word;
                    }
                    line = longer;
                }
                lines.Add(line);
            }
            return lines;
        }

        internal static float Width(string line, int fontSize) => line.Length * fontSize * CharWidth;

        public float GetPreferredWidth(string str, TextGenerationSettings settings)
        {
            settings.horizontalOverflow = HorizontalWrapMode.Overflow;
            return Lines(str, settings).Max(l => Width(l, settings.fontSize));
        }

        public float GetPreferredHeight(string str, TextGenerationSettings settings)
        {
            return Lines(str, settings).Count * settings.fontSize * settings.lineSpacing;
        }
    }

    /// <summary>
    /// Only position, normal and color exist here; Unity's UIVertex also carries a tangent and uv
    /// channels, which simpleVert sets there too.
    /// </summary>
    public struct UIVertex
    {
        public Vector3 position;
        public Vector3 normal;
        public Color32 color;

        public static UIVertex simpleVert = new UIVertex { normal = new Vector3(0f, 0f, -1f), color = new Color32(255, 255, 255, 255) };
    }

    [Flags]
    public enum DrivenTransformProperties
    {
        None = 0,
        AnchoredPositionX = 2,
        AnchoredPositionY = 4,
        AnchorMinX = 128,
        AnchorMinY = 256,
        AnchorMaxX = 512,
        AnchorMaxY = 1024,
        SizeDeltaX = 4096,
        SizeDeltaY = 8192
    }

    // Only the editor uses the record of driven properties (to lock them in the inspector); at run time it keeps nothing.
    public struct DrivenRectTransformTracker
    {
        public void Add(Object driver, RectTransform rectTransform, DrivenTransformProperties drivenProperties)
        {
        }

        public void Clear()
        {
        }
    }
}
