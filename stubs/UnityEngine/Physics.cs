// Stand-in for Unity's physics (Physics, Collider, BoxCollider, SphereCollider, CapsuleCollider,
// MeshCollider, Rigidbody, PhysicMaterial, RaycastHit) (UnityEngine), written for this game's
// build; not Unity's code. Nothing is simulated: a rigidbody keeps its settings. Rays hit a
// collider's world bounds (`bounds`: the axis-aligned box around the collider's shape placed by
// its transform; a sphere collider its own round shape), on active objects with enabled
// colliders, within the layer mask; a ray that starts inside a box or sphere does not hit it, as
// in Unity.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum RigidbodyInterpolation
    {
        None = 0,
        Interpolate = 1,
        Extrapolate = 2
    }

    public enum CollisionDetectionMode
    {
        Discrete = 0,
        Continuous = 1,
        ContinuousDynamic = 2
    }

    public class PhysicMaterial : Object
    {
    }

    public struct RaycastHit
    {
        internal Collider hit_collider;

        public Vector3 point { get; set; }
        public float distance { get; set; }

        /// <summary>Where the ray met the collider's box, from 0 to 1 across the face it met.</summary>
        public Vector2 textureCoord { get; internal set; }

        public Collider collider
        {
            get { return hit_collider; }
        }

        public Transform transform
        {
            get { return hit_collider == null ? null : hit_collider.transform; }
        }

        public Rigidbody rigidbody
        {
            get { return hit_collider == null ? null : hit_collider.attachedRigidbody; }
        }
    }

    public class Collider : Component
    {
        private PhysicMaterial physic_material;

        public bool isTrigger;

        public PhysicMaterial material
        {
            get { return physic_material; }
            set { physic_material = value; }
        }

        /// <summary>The rigidbody on this object or the nearest parent that has one.</summary>
        public Rigidbody attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    Rigidbody body = t.gameObject.GetComponent(typeof(Rigidbody)) as Rigidbody;
                    if (body != null)
                    {
                        return body;
                    }
                }
                return null;
            }
        }

        /// <summary>The axis-aligned world box around the collider.</summary>
        public Bounds bounds
        {
            get { return WorldBounds(); }
        }

        /// <summary>The shape's box in the object's own space, when it has one.</summary>
        internal virtual bool LocalBox(out Bounds box)
        {
            box = new Bounds(Vector3.zero, Vector3.zero);
            return false;
        }

        internal virtual Bounds WorldBounds()
        {
            Bounds local;
            if (LocalBox(out local))
            {
                return Renderer.WorldBounds(local, transform.localToWorldMatrix);
            }
            return new Bounds(transform.position, Vector3.zero);
        }

        /// <summary>Whether rays can meet this collider now.</summary>
        internal bool Live
        {
            get { return !is_destroyed && go != null && go.active && !go.is_asset; }
        }

        /// <summary>This collider alone against the ray, whatever its layer.</summary>
        public bool Raycast(Ray ray, out RaycastHit hitInfo, float distance)
        {
            hitInfo = new RaycastHit();
            if (!Live)
            {
                return false;
            }
            return Physics.Hit(this, ray, distance, out hitInfo);
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        internal override bool LocalBox(out Bounds box)
        {
            box = new Bounds(center, size);
            return true;
        }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;

        internal override bool LocalBox(out Bounds box)
        {
            box = new Bounds(center, Vector3.one * (radius * 2f));
            return true;
        }

        /// <summary>The sphere keeps its roundness: the radius grows with the largest scale.</summary>
        internal override Bounds WorldBounds()
        {
            Vector3 s = transform.lossyScale;
            float r = Mathf.Abs(radius) * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z)));
            return new Bounds(transform.TransformPoint(center), Vector3.one * (r * 2f));
        }
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;
        public float height = 2f;

        /// <summary>The axis of the capsule: 0 = X, 1 = Y, 2 = Z.</summary>
        public int direction = 1;

        private Vector3 Axis
        {
            get { return direction == 0 ? Vector3.right : (direction == 2 ? Vector3.forward : Vector3.up); }
        }

        internal override bool LocalBox(out Bounds box)
        {
            Vector3 size = Vector3.one * (radius * 2f);
            float length = Mathf.Max(height, radius * 2f);
            if (direction == 0)
            {
                size.x = length;
            }
            else if (direction == 2)
            {
                size.z = length;
            }
            else
            {
                size.y = length;
            }
            box = new Bounds(center, size);
            return true;
        }

        /// <summary>The box around the two end spheres; the radius grows with the larger of the other two scales.</summary>
        internal override Bounds WorldBounds()
        {
            Vector3 s = transform.lossyScale;
            float other = direction == 0 ? Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z))
                : (direction == 2 ? Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.y)) : Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.z)));
            float axis_scale = Mathf.Abs(direction == 0 ? s.x : (direction == 2 ? s.z : s.y));
            float r = Mathf.Abs(radius) * other;
            float half = Mathf.Max(0f, Mathf.Abs(height) * axis_scale * 0.5f - r);
            Vector3 mid = transform.TransformPoint(center);
            Vector3 axis = transform.TransformDirection(Axis).normalized * half;
            Bounds b = new Bounds(mid + axis, Vector3.one * (r * 2f));
            b.Encapsulate(new Bounds(mid - axis, Vector3.one * (r * 2f)));
            return b;
        }
    }

    public class MeshCollider : Collider
    {
        /// <summary>The object's MeshFilter mesh (Unity takes that one when the collider is added).</summary>
        public Mesh sharedMesh
        {
            get
            {
                if (go != null)
                {
                    MeshFilter filter = go.GetComponent(typeof(MeshFilter)) as MeshFilter;
                    if (filter != null)
                    {
                        return filter.sharedMesh;
                    }
                }
                return null;
            }
        }

        internal override bool LocalBox(out Bounds box)
        {
            Mesh mesh = sharedMesh;
            if (mesh != null)
            {
                box = mesh.bounds;
                return true;
            }
            box = new Bounds(Vector3.zero, Vector3.one);
            return go == null || go.GetComponent(typeof(Renderer)) == null;
        }

        /// <summary>The object's renderer bounds if it has a renderer, else the mesh's box, else a unit box.</summary>
        internal override Bounds WorldBounds()
        {
            Renderer r = go == null ? null : go.GetComponent(typeof(Renderer)) as Renderer;
            if (r != null)
            {
                return r.bounds;
            }
            return base.WorldBounds();
        }
    }

    public sealed class Rigidbody : Component
    {
        public float mass = 1f;
        public float drag;
        public float angularDrag = 0.05f;
        public bool useGravity = true;
        public bool isKinematic;
        public bool freezeRotation;
        public RigidbodyInterpolation interpolation = RigidbodyInterpolation.None;
        public CollisionDetectionMode collisionDetectionMode = CollisionDetectionMode.Discrete;
    }

    public class Physics
    {
        public const int DefaultRaycastLayers = -5;

        private static readonly List<KeyValuePair<Collider, Collider>> ignored = new List<KeyValuePair<Collider, Collider>>();

        public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);

        // ---- Raycast ----

        public static bool Raycast(Ray ray, out RaycastHit hitInfo)
        {
            return Raycast(ray, out hitInfo, Mathf.Infinity, DefaultRaycastLayers);
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance)
        {
            return Raycast(ray, out hitInfo, distance, DefaultRaycastLayers);
        }

        /// <summary>The nearest hit along the ray within the distance and layer mask.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance, int layerMask)
        {
            List<RaycastHit> hits = Cast(ray, distance, layerMask);
            hitInfo = hits.Count > 0 ? hits[0] : new RaycastHit();
            return hits.Count > 0;
        }

        // ---- RaycastAll ----

        public static RaycastHit[] RaycastAll(Ray ray)
        {
            return RaycastAll(ray, Mathf.Infinity, DefaultRaycastLayers);
        }

        public static RaycastHit[] RaycastAll(Ray ray, float distance)
        {
            return RaycastAll(ray, distance, DefaultRaycastLayers);
        }

        /// <summary>Every hit along the ray, nearest first.</summary>
        public static RaycastHit[] RaycastAll(Ray ray, float distance, int layerMask)
        {
            return Cast(ray, distance, layerMask).ToArray();
        }

        // ---- collisions are not simulated: the pairs are only kept ----

        public static void IgnoreCollision(Collider collider1, Collider collider2)
        {
            IgnoreCollision(collider1, collider2, true);
        }

        public static void IgnoreCollision(Collider collider1, Collider collider2, bool ignore)
        {
            ignored.RemoveAll(p => (p.Key == collider1 && p.Value == collider2) || (p.Key == collider2 && p.Value == collider1));
            if (ignore)
            {
                ignored.Add(new KeyValuePair<Collider, Collider>(collider1, collider2));
            }
        }

        // ---- the engine's side ----

        /// <summary>The object the mouse is over at the screen position (pixels from the bottom left), for
        /// OnMouse*: cameras from the highest depth down whose pixel rect holds the point; the nearest
        /// hit within the camera's clip range and culling mask, leaving out Ignore Raycast. As Unity
        /// does, a hit collider of a rigidbody stands for the rigidbody's object.</summary>
        internal static GameObject ObjectUnderMouse(Vector3 screen_position)
        {
            Camera[] cameras = Camera.allCameras;
            for (int i = cameras.Length - 1; i >= 0; i--)
            {
                Camera cam = cameras[i];
                if (cam == null || !cam.enabled || !cam.gameObject.active || !cam.pixelRect.Contains(screen_position))
                {
                    continue;
                }
                Ray ray = cam.ScreenPointToRay(screen_position);
                int mask = cam.cullingMask & ~(1 << 2);
                List<RaycastHit> hits = Cast(ray, Mathf.Max(0f, cam.farClipPlane - cam.nearClipPlane), mask);
                if (hits.Count > 0)
                {
                    Rigidbody body = hits[0].rigidbody;
                    return body != null ? body.gameObject : hits[0].collider.gameObject;
                }
            }
            return null;
        }

        private static List<RaycastHit> Cast(Ray ray, float distance, int layerMask)
        {
            List<RaycastHit> hits = new List<RaycastHit>();
            foreach (GameObject go in Scene.Objects())
            {
                if (!go.active || (layerMask & (1 << go.layer)) == 0)
                {
                    continue;
                }
                foreach (Component c in go.components)
                {
                    Collider collider = c as Collider;
                    if (collider == null || !collider.Live)
                    {
                        continue;
                    }
                    RaycastHit hit;
                    if (Hit(collider, ray, distance, out hit))
                    {
                        hits.Add(hit);
                    }
                }
            }
            hits.Sort((a, b) => a.distance.CompareTo(b.distance));
            return hits;
        }

        /// <summary>The ray against the collider's world box (a sphere collider's sphere).</summary>
        internal static bool Hit(Collider collider, Ray ray, float distance, out RaycastHit hit)
        {
            hit = new RaycastHit();
            if (collider is SphereCollider)
            {
                return HitSphere(collider, ray, distance, ref hit);
            }
            Bounds box = collider.bounds;
            float t;
            Vector3 normal;
            if (!IntersectBox(box, ray.origin, ray.direction, out t, out normal) || t > distance)
            {
                return false;
            }
            hit.hit_collider = collider;
            hit.point = ray.origin + ray.direction * t;
            hit.distance = t;
            Bounds local;
            if (collider.LocalBox(out local))
            {
                Transform t_form = collider.transform;
                hit.textureCoord = BoxCoord(local, t_form.InverseTransformPoint(hit.point), t_form.InverseTransformDirection(normal));
            }
            else
            {
                hit.textureCoord = BoxCoord(box, hit.point, normal);
            }
            return true;
        }

        /// <summary>The ray against the sphere inside the collider's world bounds; from inside it misses.</summary>
        private static bool HitSphere(Collider collider, Ray ray, float distance, ref RaycastHit hit)
        {
            Bounds box = collider.bounds;
            float radius = box.extents.x;
            Vector3 to_origin = ray.origin - box.center;
            float b = Vector3.Dot(to_origin, ray.direction);
            float c = Vector3.Dot(to_origin, to_origin) - radius * radius;
            float d = b * b - c;
            if (c <= 0f || b > 0f || d < 0f)
            {
                return false;
            }
            float t = -b - Mathf.Sqrt(d);
            if (t > distance)
            {
                return false;
            }
            hit.hit_collider = collider;
            hit.point = ray.origin + ray.direction * t;
            hit.distance = t;
            return true;
        }

        /// <summary>Slab test; a ray that starts inside the box, or points away from it, misses.</summary>
        private static bool IntersectBox(Bounds box, Vector3 origin, Vector3 direction, out float t, out Vector3 normal)
        {
            t = 0f;
            normal = Vector3.zero;
            Vector3 min = box.min;
            Vector3 max = box.max;
            float t_near = float.NegativeInfinity;
            float t_far = float.PositiveInfinity;
            for (int axis = 0; axis < 3; axis++)
            {
                float o = origin[axis];
                float d = direction[axis];
                float lo = min[axis];
                float hi = max[axis];
                if (Math.Abs(d) < 1e-12f)
                {
                    if (o < lo || o > hi)
                    {
                        return false;
                    }
                    continue;
                }
                float t1 = (lo - o) / d;
                float t2 = (hi - o) / d;
                if (t1 > t2)
                {
                    float swap = t1;
                    t1 = t2;
                    t2 = swap;
                }
                if (t1 > t_near)
                {
                    t_near = t1;
                    normal = Vector3.zero;
                    normal[axis] = d > 0f ? -1f : 1f;
                }
                t_far = Math.Min(t_far, t2);
                if (t_near > t_far)
                {
                    return false;
                }
            }
            if (float.IsNegativeInfinity(t_near) || t_near < 0f)
            {
                return false;
            }
            t = t_near;
            return true;
        }

        /// <summary>The point's place across the box face it lies on (the face across the normal, or
        /// for a flat box its flat side), each coordinate from 0 to 1.</summary>
        private static Vector2 BoxCoord(Bounds box, Vector3 point, Vector3 normal)
        {
            Vector3 min = box.min;
            Vector3 size = box.size;
            int thin = 0;
            for (int axis = 1; axis < 3; axis++)
            {
                if (Math.Abs(size[axis]) < Math.Abs(size[thin]))
                {
                    thin = axis;
                }
            }
            if (Math.Abs(size[thin]) > 1e-6f)
            {
                thin = Math.Abs(normal.x) >= Math.Abs(normal.y) && Math.Abs(normal.x) >= Math.Abs(normal.z) ? 0
                    : (Math.Abs(normal.y) >= Math.Abs(normal.z) ? 1 : 2);
            }
            int u_axis = thin == 0 ? 1 : 0;
            int v_axis = thin == 2 ? 1 : 2;
            float u = size[u_axis] != 0f ? (point[u_axis] - min[u_axis]) / size[u_axis] : 0f;
            float v = size[v_axis] != 0f ? (point[v_axis] - min[v_axis]) / size[v_axis] : 0f;
            return new Vector2(Mathf.Clamp01(u), Mathf.Clamp01(v));
        }
    }
}
