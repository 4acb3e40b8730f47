// Stand-in for UnityEngine.Camera: viewport rect over the screen, and orthographic or perspective projection through the camera's transform.
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        [SerializeField] private bool m_orthographic;
        [SerializeField] private float m_orthographicSize = 5f;
        [SerializeField] private float m_fieldOfView = 60f;
        [SerializeField] private Rect m_rect = new Rect(0f, 0f, 1f, 1f);

        // The first enabled camera on an active object tagged "MainCamera".
        public static Camera main => GameObject.All().Where(g => g.activeInHierarchy && g.CompareTag("MainCamera"))
            .Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled);

        public bool orthographic { get => m_orthographic; set => m_orthographic = value; }
        public float orthographicSize { get => m_orthographicSize; set => m_orthographicSize = value; }

        // Normalised viewport rect (0..1 of the screen).
        public Rect rect { get => m_rect; set => m_rect = value; }

        // The viewport rect cut to the screen, in pixels.
        public Rect pixelRect
        {
            get
            {
                float xMin = Mathf.Clamp01(m_rect.xMin), xMax = Mathf.Clamp01(m_rect.xMax);
                float yMin = Mathf.Clamp01(m_rect.yMin), yMax = Mathf.Clamp01(m_rect.yMax);
                return new Rect(xMin * Screen.width, yMin * Screen.height, (xMax - xMin) * Screen.width, (yMax - yMin) * Screen.height);
            }
            set => m_rect = new Rect(value.x / Screen.width, value.y / Screen.height, value.width / Screen.width, value.height / Screen.height);
        }

        public int pixelWidth => Mathf.RoundToInt(pixelRect.width);
        public int pixelHeight => Mathf.RoundToInt(pixelRect.height);
        public float aspect => pixelHeight == 0 ? 1f : pixelRect.width / pixelRect.height;

        // Camera space is the transform's position and rotation (scale plays no part), looking along +z; z is the
        // distance in front of the camera.
        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 p = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float halfHeight = HalfHeight(p.z);
            return new Vector3(0.5f + p.x / (2f * halfHeight * aspect), 0.5f + p.y / (2f * halfHeight), p.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            float halfHeight = HalfHeight(position.z);
            var p = new Vector3((position.x - 0.5f) * 2f * halfHeight * aspect, (position.y - 0.5f) * 2f * halfHeight, position.z);
            return transform.position + transform.rotation * p;
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 v = WorldToViewportPoint(position);
            Rect r = pixelRect;
            return new Vector3(r.x + v.x * r.width, r.y + v.y * r.height, v.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Rect r = pixelRect;
            return ViewportToWorldPoint(new Vector3((position.x - r.x) / r.width, (position.y - r.y) / r.height, position.z));
        }

        // Half the view's height at the given distance.
        private float HalfHeight(float distance)
        {
            return m_orthographic ? m_orthographicSize : distance * Mathf.Tan(m_fieldOfView * 0.5f * Mathf.Deg2Rad);
        }
    }
}
