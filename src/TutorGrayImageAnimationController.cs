/*
 * Copies m_alpha into the material's "_Alpha" property every frame, so animating the field drives
 * the shader.
 */
using UnityEngine;
using UnityEngine.UI;

public class TutorGrayImageAnimationController : MonoBehaviour
{
    [SerializeField]
    Material m_material;

    [SerializeField]
    float m_alpha = 1;

    private void Update()
    {
        m_material.SetFloat("_Alpha", m_alpha);
    }
}
