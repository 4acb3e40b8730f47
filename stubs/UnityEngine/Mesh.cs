// Stand-in for UnityEngine.Mesh, MeshFilter, Renderer and MeshRenderer: mesh data kept per vertex, per-object copies of meshes and materials.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Mesh : Object
    {
        private Vector3[] m_vertices = new Vector3[0];
        private Vector2[] m_uv = new Vector2[0];
        private Color[] m_colors = new Color[0];

        public int vertexCount => m_vertices.Length;

        // As in Unity, the arrays are copied both ways, so an edit shows only once it is assigned back.
        public Vector3[] vertices { get => (Vector3[])m_vertices.Clone(); set => m_vertices = (Vector3[])value.Clone(); }
        public Vector2[] uv { get => (Vector2[])m_uv.Clone(); set => m_uv = PerVertex(value, m_uv, "uv"); }
        public Color[] colors { get => (Color[])m_colors.Clone(); set => m_colors = PerVertex(value, m_colors, "colors"); }

        // An array for a vertex channel must be empty or hold one entry per vertex; otherwise it is refused.
        private T[] PerVertex<T>(T[] value, T[] old, string channel)
        {
            if (value.Length != 0 && value.Length != m_vertices.Length)
            {
                Debug.LogError("Mesh." + channel + " is out of bounds. The supplied array needs to be the same size as the Mesh.vertices array.");
                return old;
            }
            return (T[])value.Clone();
        }
    }

    public sealed class MeshFilter : Component
    {
        [SerializeField] private Mesh m_sharedMesh;
        private Mesh m_instance;

        public Mesh sharedMesh { get => m_sharedMesh; set => m_sharedMesh = value; }

        // The first read gives this filter its own copy of the shared mesh (a new mesh if there is none).
        public Mesh mesh
        {
            get
            {
                if (m_sharedMesh == null || !ReferenceEquals(m_sharedMesh, m_instance))
                {
                    m_instance = m_sharedMesh == null ? new Mesh() : Instantiate(m_sharedMesh);
                    m_instance.name = m_sharedMesh == null ? string.Empty : m_sharedMesh.name + " Instance";
                    m_sharedMesh = m_instance;
                }
                return m_sharedMesh;
            }
            set => m_sharedMesh = m_instance = value;
        }
    }

    public class Renderer : Component
    {
        [SerializeField] private bool m_enabled = true;
        [SerializeField] private Material[] m_materials = new Material[0];

        public bool enabled { get => m_enabled; set => m_enabled = value; }

        public Material sharedMaterial
        {
            get => m_materials.Length > 0 ? m_materials[0] : null;
            set
            {
                if (m_materials.Length == 0)
                {
                    m_materials = new Material[1];
                }
                m_materials[0] = value;
            }
        }
    }

    public class MeshRenderer : Renderer
    {
    }
}
