/*
 * Holds two serialized Vector2 values, m_standartOffset and m_overflowOffset, which are set in the
 * inspector.
 */
using UnityEngine;

public partial class TopBannerTextContainer
{
    [SerializeField]
    private Vector2 m_standartOffset;
    [SerializeField]
    private Vector2 m_overflowOffset;
}
