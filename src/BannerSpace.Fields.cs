/*
 * Adds a stored size delta field to BannerSpace.
 */
using UnityEngine;

public partial class BannerSpace
{
    private Vector2 m_sizeDelta;
}
