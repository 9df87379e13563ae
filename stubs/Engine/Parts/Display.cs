// Stand-in for Unity's Camera, Canvas and Screen: fields are held; the projection helpers do real perspective maths.
using System;

namespace UnityEngine
{
    public enum CameraClearFlags
    {
        SolidColor = 2,
    }

    public enum RenderMode
    {
        ScreenSpaceOverlay = 0,
        ScreenSpaceCamera = 1,
    }

    public enum ScreenOrientation
    {
        LandscapeLeft = 3,
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed at 1280x720, so every pixel size and screen-point conversion here assumes that
        /// resolution; Unity reports the real window or display size.
        /// </summary>
        public static int width { get { return 1280; } }
        public static int height { get { return 720; } }
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
    }

    public class Canvas : Behaviour
    {
        public int sortingOrder { get; set; }
        public RenderMode renderMode { get; set; }
        public float planeDistance { get; set; } = 100f;
    }

    // The camera looks along its transform's forward; a screen point's z is the distance in front of it.
    public class Camera : Behaviour
    {
        bool m_HasCustomProjection;
        Matrix4x4 m_Projection;

        public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);
        public float depth { get; set; }
        public Color backgroundColor { get; set; }
        public CameraClearFlags clearFlags { get; set; }
        public int cullingMask { get; set; } = -1;
        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public float orthographicSize { get; set; } = 5f;

        public int pixelWidth { get { return (int)(rect.width * Screen.width); } }
        public int pixelHeight { get { return (int)(rect.height * Screen.height); } }

        float Aspect { get { return pixelHeight > 0 ? (float)pixelWidth / pixelHeight : 1f; } }

        // The first enabled camera on an active object; when there is none, a "Main Camera" is made.
        public static Camera main
        {
            get
            {
                // Tags are not checked: Unity's Camera.main looks only at enabled cameras tagged
                // MainCamera and gives null when there is none, rather than making one.
                foreach (var c in FindObjectsOfType<Camera>())
                    if (c.enabled) return c;
                return new GameObject("Main Camera").AddComponent<Camera>();
            }
        }

        // Unset, it is built from fieldOfView, aspect and clip planes (column-major, OpenGL style).
        public Matrix4x4 projectionMatrix
        {
            get
            {
                if (m_HasCustomProjection) return m_Projection;
                var m = new Matrix4x4();
                float n = nearClipPlane, f = farClipPlane;
                float t = (float)Math.Tan(fieldOfView * Math.PI / 360.0);
                m[0] = 1f / (t * Aspect);
                m[5] = 1f / t;
                m[10] = -(f + n) / (f - n);
                m[14] = -2f * f * n / (f - n);
                m[11] = -1f;
                return m;
            }
            set { m_Projection = value; m_HasCustomProjection = true; }
        }

        // Half extents of the view at distance z in front of the camera.
        void HalfExtents(float z, out float hw, out float hh)
        {
            hh = z * (float)Math.Tan(fieldOfView * Math.PI / 360.0);
            hw = hh * Aspect;
        }

        public Vector3 ScreenToViewportPoint(Vector3 position)
        {
            return new Vector3((position.x - rect.x * Screen.width) / pixelWidth,
                (position.y - rect.y * Screen.height) / pixelHeight, position.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            float hw, hh;
            HalfExtents(position.z, out hw, out hh);
            Transform t = transform;
            return t.position + t.right * ((position.x * 2f - 1f) * hw) + t.up * ((position.y * 2f - 1f) * hh) + t.forward * position.z;
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            return ViewportToWorldPoint(ScreenToViewportPoint(position));
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Transform t = transform;
            Vector3 d = position - t.position;
            float z = Vector3.Dot(d, t.forward);
            float hw, hh;
            HalfExtents(z, out hw, out hh);
            float vx = hw != 0f ? Vector3.Dot(d, t.right) / hw * 0.5f + 0.5f : 0.5f;
            float vy = hh != 0f ? Vector3.Dot(d, t.up) / hh * 0.5f + 0.5f : 0.5f;
            return new Vector3(rect.x * Screen.width + vx * pixelWidth, rect.y * Screen.height + vy * pixelHeight, z);
        }
    }
}
