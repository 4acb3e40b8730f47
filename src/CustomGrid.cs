/*
 * Lays out children carrying CustomGridChild as square cells in a fixed number of columns, placing
 * each by its Index rather than by sibling order, and sets its own height for RowCount rows.
 * Layout runs in CalculateLayoutInputVertical; ShowIndex, GetCurrentRow and GetPositionForIndex
 * convert between indexes and vertical offsets using the last computed cell size.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public partial class CustomGrid : LayoutGroup
{
    [SerializeField]
    private int m_columnCount;
    [SerializeField]
    private int m_rowCount;

    private float m_childSize;

    public int ColumnCount
    {
        get { return m_columnCount; }
        set { m_columnCount = value; }
    }

    public int RowCount
    {
        get { return m_rowCount; }
        set { m_rowCount = value; }
    }

    public float SizeY
    {
        // Example: padding 10 top and bottom, cell 100, spacing 20 and 3 rows give 20 + 360 - 20 =
        // 360.
        get { return padding.top + padding.bottom + (m_childSize + m_spacing.y) * m_rowCount - m_spacing.y; }
    }

    public CustomGrid()
    {
        m_columnCount = 2;
        m_rowCount = 2;
        m_spacing = Vector2.zero;
    }

    public override void CalculateLayoutInputVertical()
    {
        RepositionChildren();
    }

    public void RepositionChildren()
    {
        // Cell side comes from the width left after padding and gaps. Example: width 620, padding
        // 10 each side, 2 columns and spacing 20 give (620 - 20 - 20) / 2 = 290.
        m_childSize = (rectTransform.rect.width - padding.left - padding.right - (m_columnCount - 1) * m_spacing.x) / m_columnCount;
        var gridChildren = rectChildren.Select(rect => rect.GetComponent<CustomGridChild>()).Where(gridChild => gridChild != null);
        foreach (var child in gridChildren)
        {
            // Children with a negative index are parked far off the grid instead of taking a cell.
            if (child.Index < 0)
            {
                child.transform.rectTransform().anchoredPosition = new Vector2(float.MaxValue, float.MaxValue);
                continue;
            }
            child.transform.rectTransform().sizeDelta = new Vector2(m_childSize, m_childSize);
            child.transform.rectTransform().pivot = Vector2.up;
            child.transform.rectTransform().anchorMin = Vector2.up;
            child.transform.rectTransform().anchorMax = Vector2.up;
            float x = child.Index % m_columnCount * (m_childSize + m_spacing.x) + padding.left;
            // Index 3 with 2 columns, cell 290 and spacing 20 gives x = 1 * 310 + left padding and
            // y = -1 * 310 - top padding; the minus before Index still yields row -1, since C#
            // division truncates toward zero.
            float y = -child.Index / m_columnCount *(m_childSize + m_spacing.y) - padding.top;
            child.transform.rectTransform().anchoredPosition3D = new Vector3(x, y, 0);
        }

        {
            float sizeY = padding.top + padding.bottom + (m_childSize + m_spacing.y) * m_rowCount - m_spacing.y;
            rectTransform.sizeDelta = new Vector2(rectTransform.sizeDelta.x, sizeY);
        }
    }

    public void ShowIndex(int index)
    {
        // Cell size stays zero until the first layout, so it is computed here before use.
        if (m_childSize < 0.1f)
        {
            RepositionChildren();
        }
        // Integer division gives the row of the index.
        float y = padding.top + index / m_columnCount * (m_childSize + m_spacing.y) - m_spacing.y;
        rectTransform.anchoredPosition = new Vector2(0, y);
    }

    public int GetCurrentRow()
    {
        if (m_childSize < 0.1f)
        {
            RepositionChildren();
        }
        float curPos = rectTransform.anchoredPosition.y;
        return (int)((curPos + padding.top)/ (m_childSize + m_spacing.y));
    }

    public float GetPositionForIndex(int index)
    {
        return padding.top + index / m_columnCount * (m_childSize + m_spacing.y) - m_spacing.y;
    }

    public override void SetLayoutHorizontal()
    {
    }

    public override void SetLayoutVertical()
    {
    }
}
