/*
 * Rotates the image around Z every frame. The angle falls at a steady 270 degrees per second down
 * to 90, then eases out proportionally, and wraps up by 360 at 10.
 */
using UnityEngine;

public class ImageWaiterNew : MonoBehaviour
{
    private float m_angle;
    [SerializeField]
    private Transform m_image;

    void Update()
    {
        if (m_angle <= 10)
        {
            m_angle += 360;
        }
        if (m_angle < 90)
        {
            // Frame time is capped at 0.05 s so a long frame cannot jump the angle.
            m_angle -= Mathf.Min(0.05f, Time.deltaTime) * m_angle * 3;
        }
        else
        {
            m_angle -= Mathf.Min(0.05f, Time.deltaTime) * 270;     
        }     
        Quaternion quaternion = m_image.rotation;
        quaternion.eulerAngles = new Vector3(0, 0, m_angle);
        m_image.rotation = quaternion;
    }
}
