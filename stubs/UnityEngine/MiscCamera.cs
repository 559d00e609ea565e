// Stand-in for Unity's Camera (UnityEngine): nothing is drawn, but the projection between world,
// screen and viewport is real (perspective and orthographic), from the camera's transform. The
// camera looks along its transform's forward (+z); screen pixels run from (0, 0) at the lower left
// to (pixelWidth, pixelHeight); a screen or viewport point's z is the distance along forward.
namespace UnityEngine
{
    public enum CameraClearFlags
    {
        Skybox = 1,
        SolidColor = 2,
        Depth = 3,
        Nothing = 4
    }

    public sealed class Camera : Behaviour
    {
        private const float NearClip = 0.3f;

        [SerializeField] private bool m_Orthographic;
        [SerializeField] private float m_OrthographicSize = 5f;
        [SerializeField] private float m_FieldOfView = 60f;
        [SerializeField] private float m_Depth;
        [SerializeField] private CameraClearFlags m_ClearFlags = CameraClearFlags.Skybox;
        [SerializeField] private Color m_BackgroundColor = new Color(0.192f, 0.302f, 0.475f, 0f);
        [SerializeField] private RenderTexture m_TargetTexture;

        // The enabled camera on an active object named "Main Camera" or "MainCamera" (the
        // engine's main camera tag), else the first enabled camera; null when there is none.
        public static Camera main
        {
            get
            {
                Camera first = null;
                Camera[] cameras = FindObjectsOfType<Camera>();
                for (int i = 0; i < cameras.Length; i++)
                {
                    Camera c = cameras[i];
                    if (c == null || !c.enabled || !c.gameObject.activeInHierarchy)
                        continue;
                    string n = c.gameObject.name;
                    if (n == "Main Camera" || n == "MainCamera")
                        return c;
                    if (first == null)
                        first = c;
                }
                return first;
            }
        }

        public bool orthographic
        {
            get { return m_Orthographic; }
            set { m_Orthographic = value; }
        }

        // Half the view height in world units (orthographic).
        public float orthographicSize
        {
            get { return m_OrthographicSize; }
            set { m_OrthographicSize = value; }
        }

        // Vertical view angle in degrees (perspective).
        public float fieldOfView
        {
            get { return m_FieldOfView; }
            set { m_FieldOfView = Mathf.Clamp(value, 1e-5f, 179f); }
        }

        public float depth
        {
            get { return m_Depth; }
            set { m_Depth = value; }
        }

        public CameraClearFlags clearFlags
        {
            get { return m_ClearFlags; }
            set { m_ClearFlags = value; }
        }

        public Color backgroundColor
        {
            get { return m_BackgroundColor; }
            set { m_BackgroundColor = value; }
        }

        public RenderTexture targetTexture
        {
            get { return m_TargetTexture; }
            set { m_TargetTexture = value; }
        }

        // The target texture's size, else the screen's.
        public int pixelWidth
        {
            get { return m_TargetTexture != null ? m_TargetTexture.width : Screen.width; }
        }

        public int pixelHeight
        {
            get { return m_TargetTexture != null ? m_TargetTexture.height : Screen.height; }
        }

        private float Aspect
        {
            get
            {
                int h = pixelHeight;
                return h > 0 ? (float)pixelWidth / h : 1f;
            }
        }

        // Half the view's width and height at distance 1 (perspective) or in world units
        // (orthographic).
        private Vector2 HalfExtent
        {
            get
            {
                float halfHeight = m_Orthographic ? m_OrthographicSize : Mathf.Tan(m_FieldOfView * 0.5f * Mathf.Deg2Rad);
                return new Vector2(halfHeight * Aspect, halfHeight);
            }
        }

        // Nothing is drawn.
        public void Render()
        {
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Transform t = transform;
            Vector3 local = Quaternion.Inverse(t.rotation) * (position - t.position);
            Vector2 half = HalfExtent;
            float sx = local.x / half.x;
            float sy = local.y / half.y;
            if (!m_Orthographic)
            {
                // A point in the camera's plane has no projection; keep it finite.
                float z = Mathf.Abs(local.z) < 1e-6f ? 1e-6f : local.z;
                sx /= z;
                sy /= z;
            }
            return new Vector3(sx * 0.5f + 0.5f, sy * 0.5f + 0.5f, local.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            Transform t = transform;
            Vector2 half = HalfExtent;
            float lx = (position.x - 0.5f) * 2f * half.x;
            float ly = (position.y - 0.5f) * 2f * half.y;
            if (!m_Orthographic)
            {
                lx *= position.z;
                ly *= position.z;
            }
            return t.position + t.rotation * new Vector3(lx, ly, position.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 v = WorldToViewportPoint(position);
            return new Vector3(v.x * pixelWidth, v.y * pixelHeight, v.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            return ViewportToWorldPoint(ScreenToViewport(position));
        }

        // From the near clip plane through the screen point.
        public Ray ScreenPointToRay(Vector3 pos)
        {
            Vector3 v = ScreenToViewport(pos);
            Vector3 near = ViewportToWorldPoint(new Vector3(v.x, v.y, NearClip));
            if (m_Orthographic)
                return new Ray(near, transform.rotation * Vector3.forward);
            Vector3 far = ViewportToWorldPoint(new Vector3(v.x, v.y, 1f));
            return new Ray(near, far - transform.position);
        }

        private Vector3 ScreenToViewport(Vector3 position)
        {
            float w = pixelWidth;
            float h = pixelHeight;
            return new Vector3(w > 0f ? position.x / w : 0f, h > 0f ? position.y / h : 0f, position.z);
        }
    }
}
