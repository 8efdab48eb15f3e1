// Stand-in for Unity's Camera (UnityEngine), written for this game's build; not Unity's code.
// Nothing is drawn, but the projection is real: the camera looks along its transform's forward,
// perspective through fieldOfView and aspect or orthographic through orthographicSize, onto its
// pixel rectangle of the screen (kept as a fraction of the screen, as Unity keeps its rect).
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
        private static readonly List<Camera> cameras = new List<Camera>();

        private Rect viewport_rect = new Rect(0f, 0f, 1f, 1f);

        public float fieldOfView = 60f;
        public bool orthographic;
        public float orthographicSize = 5f;
        public float nearClipPlane = 0.3f;
        public float farClipPlane = 1000f;
        public float depth;
        public int cullingMask = -1;

        public Camera()
        {
            cameras.Add(this);
        }

        internal override void AfterClone(Object original)
        {
            cameras.Add(this);
        }

        /// <summary>The first enabled camera on an active object tagged "MainCamera".</summary>
        public static Camera main
        {
            get
            {
                foreach (Camera cam in Live())
                {
                    if (cam.is_enabled && cam.go.active_self && cam.go.CompareTag("MainCamera"))
                    {
                        return cam;
                    }
                }
                return null;
            }
        }

        /// <summary>Unity 3's older name for Camera.main.</summary>
        public static Camera mainCamera
        {
            get { return main; }
        }

        /// <summary>The enabled cameras on active objects, lowest depth first.</summary>
        public static Camera[] allCameras
        {
            get
            {
                List<Camera> list = new List<Camera>();
                foreach (Camera cam in Live())
                {
                    if (cam.is_enabled && cam.go.active_self)
                    {
                        list.Add(cam);
                    }
                }
                List<Camera> by_creation = new List<Camera>(list);
                list.Sort((a, b) => a.depth != b.depth ? a.depth.CompareTo(b.depth) : by_creation.IndexOf(a).CompareTo(by_creation.IndexOf(b)));
                return list.ToArray();
            }
        }

        /// <summary>The cameras of the scene, forgetting destroyed ones (prefab assets left out).</summary>
        private static List<Camera> Live()
        {
            cameras.RemoveAll(c => c.is_destroyed || c.go == null || c.go.is_destroyed);
            List<Camera> live = new List<Camera>();
            foreach (Camera cam in cameras)
            {
                if (!cam.go.is_asset)
                {
                    live.Add(cam);
                }
            }
            return live;
        }

        /// <summary>Unity 3's older name for farClipPlane.</summary>
        public float far
        {
            get { return farClipPlane; }
        }

        public Rect pixelRect
        {
            get
            {
                return new Rect(viewport_rect.x * Screen.width, viewport_rect.y * Screen.height,
                    viewport_rect.width * Screen.width, viewport_rect.height * Screen.height);
            }
            set
            {
                viewport_rect = new Rect(value.x / Screen.width, value.y / Screen.height,
                    value.width / Screen.width, value.height / Screen.height);
            }
        }

        public float pixelWidth
        {
            get { return pixelRect.width; }
        }

        public float pixelHeight
        {
            get { return pixelRect.height; }
        }

        /// <summary>Width over height of the pixel rectangle.</summary>
        public float aspect
        {
            get
            {
                Rect r = pixelRect;
                return r.height > 0f ? r.width / r.height : 1f;
            }
        }

        // ---- projection ----

        /// <summary>Half the width and height of the view at the given distance in front of the camera.</summary>
        private void HalfSize(float distance, out float half_width, out float half_height)
        {
            half_height = orthographic ? orthographicSize : distance * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            half_width = half_height * aspect;
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            Transform t = transform;
            float half_width, half_height;
            HalfSize(position.z, out half_width, out half_height);
            return t.position + t.forward * position.z
                + t.right * ((position.x * 2f - 1f) * half_width)
                + t.up * ((position.y * 2f - 1f) * half_height);
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Transform t = transform;
            Vector3 d = position - t.position;
            float z = Vector3.Dot(d, t.forward);
            float half_width, half_height;
            HalfSize(Mathf.Abs(z) < 1e-7f ? 1e-7f : z, out half_width, out half_height);
            float x = Vector3.Dot(d, t.right) / half_width;
            float y = Vector3.Dot(d, t.up) / half_height;
            return new Vector3((x + 1f) * 0.5f, (y + 1f) * 0.5f, z);
        }

        public Vector3 ScreenToViewportPoint(Vector3 position)
        {
            Rect r = pixelRect;
            return new Vector3((position.x - r.x) / r.width, (position.y - r.y) / r.height, position.z);
        }

        public Vector3 ViewportToScreenPoint(Vector3 position)
        {
            Rect r = pixelRect;
            return new Vector3(r.x + position.x * r.width, r.y + position.y * r.height, position.z);
        }

        /// <summary>The world point at the screen pixel (x, y), position.z world units in front of the camera.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            return ViewportToWorldPoint(ScreenToViewportPoint(position));
        }

        /// <summary>The screen pixel of the world point; z is its distance in front of the camera.</summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            return ViewportToScreenPoint(WorldToViewportPoint(position));
        }

        /// <summary>A ray from the near plane through the screen pixel.</summary>
        public Ray ScreenPointToRay(Vector3 position)
        {
            return ViewportPointToRay(ScreenToViewportPoint(position));
        }

        public Ray ViewportPointToRay(Vector3 position)
        {
            Vector3 origin = ViewportToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
            Vector3 direction = orthographic ? transform.forward : (origin - transform.position).normalized;
            return new Ray(origin, direction);
        }

        /// <summary>True when a corner or the centre of the box falls inside the view between the clip planes.</summary>
        internal bool Sees(Bounds b)
        {
            if (b.Contains(transform.position))
            {
                return true;
            }
            Vector3 min = b.min;
            Vector3 max = b.max;
            for (int i = 0; i < 9; i++)
            {
                Vector3 p = i == 8 ? b.center : new Vector3((i & 1) != 0 ? max.x : min.x, (i & 2) != 0 ? max.y : min.y, (i & 4) != 0 ? max.z : min.z);
                Vector3 v = WorldToViewportPoint(p);
                if (v.z >= nearClipPlane && v.z <= farClipPlane && v.x >= 0f && v.x <= 1f && v.y >= 0f && v.y <= 1f)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
