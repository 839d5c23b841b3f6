// Stand-in for the Unity engine's meshes, colliders, raycasts, character controller, rigidbody and
// camera. No physics solver: rays against mesh triangles (front faces only) and boxes, a controller that
// stops on the first collider below it, and bodies that drift with their velocity.
using System;

namespace UnityEngine
{
    public class Mesh : Object
    {
        /// <summary>
        /// Plain public arrays: elements written here change the mesh at once, while Unity's
        /// vertices, uv and triangles properties return copies and take effect only on assignment.
        /// </summary>
        public Vector3[] vertices = new Vector3[0];
        public Vector2[] uv = new Vector2[0];
        public int[] triangles = new int[0];
        /// <summary>
        /// Changes only in RecalculateBounds here; Unity also recomputes bounds when triangles are
        /// assigned. MeshCollider tests rays against these bounds first.
        /// </summary>
        public Bounds bounds;

        /// <summary>There is no renderer, so nothing reads normals.</summary>
        public void RecalculateNormals() { }

        public void RecalculateBounds()
        {
            if (vertices.Length == 0) { bounds = new Bounds(); return; }
            Vector3 min = vertices[0], max = vertices[0];
            foreach (Vector3 v in vertices)
            {
                min = new Vector3(Math.Min(min.x, v.x), Math.Min(min.y, v.y), Math.Min(min.z, v.z));
                max = new Vector3(Math.Max(max.x, v.x), Math.Max(max.y, v.y), Math.Max(max.z, v.z));
            }
            bounds = new Bounds((min + max) / 2, max - min);
        }
    }

    public class MeshFilter : Component
    {
        public Mesh mesh;
        /// <summary>
        /// mesh and sharedMesh are one field in this stub; in Unity, reading mesh gives the filter
        /// its own copy of the shared mesh.
        /// </summary>
        public Mesh sharedMesh { get => mesh; set => mesh = value; }
    }

    public struct RaycastHit
    {
        public Vector3 point, normal;
        public float distance;
        public Collider collider;
        /// <summary>
        /// Throws for a hit without a collider, where Unity gives null; Unity also prefers the
        /// transform of an attached Rigidbody.
        /// </summary>
        public Transform transform => collider.transform;
    }

    public abstract class Collider : Behaviour
    {
        /// <summary>The distance along the ray to this collider's surface and the face normal there.</summary>
        internal abstract bool Raycast(Ray ray, out float distance, out Vector3 normal);

        /// <summary>Slab test of a ray (in the box's frame) against a box; tmin is where it enters.</summary>
        internal static bool Slab(Vector3 o, Vector3 d, Vector3 center, Vector3 extents, out float tmin, out Vector3 normal)
        {
            tmin = float.NegativeInfinity;
            float tmax = float.PositiveInfinity;
            normal = Vector3.zero;
            for (int i = 0; i < 3; i++)
            {
                float oi = o[i] - center[i], di = d[i], e = extents[i];
                if (Math.Abs(di) < 1e-9f)
                {
                    if (oi < -e || oi > e) return false;
                    continue;
                }
                float t1 = (-e - oi) / di, t2 = (e - oi) / di;
                if (t1 > t2) (t1, t2) = (t2, t1);
                if (t1 > tmin)
                {
                    tmin = t1;
                    normal = new Vector3(i == 0 ? -Math.Sign(di) : 0, i == 1 ? -Math.Sign(di) : 0, i == 2 ? -Math.Sign(di) : 0);
                }
                tmax = Math.Min(tmax, t2);
            }
            return tmin <= tmax && tmax >= 0;
        }

        /// <summary>A box hit from outside; a ray that starts inside does not hit it.</summary>
        internal static bool Box(Ray ray, Vector3 center, Quaternion rotation, Vector3 extents, out float distance, out Vector3 normal)
        {
            Quaternion inverse = Quaternion.Inverse(rotation);
            bool hit = Slab(inverse * (ray.origin - center), inverse * ray.direction, Vector3.zero, extents, out distance, out normal);
            normal = rotation * normal;
            return hit && distance >= 0;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = new Vector3(1, 1, 1);

        internal override bool Raycast(Ray ray, out float distance, out Vector3 normal) =>
            Box(ray, transform.position + transform.rotation * center, transform.rotation, size / 2, out distance, out normal);
    }

    public class MeshCollider : Collider
    {
        public Mesh sharedMesh;

        internal override bool Raycast(Ray ray, out float distance, out Vector3 normal)
        {
            distance = float.MaxValue;
            normal = Vector3.zero;
            if (sharedMesh == null) return false;
            Quaternion inverse = Quaternion.Inverse(transform.rotation);
            Vector3 o = inverse * (ray.origin - transform.position), d = inverse * ray.direction;
            if (!Slab(o, d, sharedMesh.bounds.center, sharedMesh.bounds.extents + new Vector3(1e-3f, 1e-3f, 1e-3f), out _, out _)) return false;
            Vector3[] v = sharedMesh.vertices;
            int[] tris = sharedMesh.triangles;
            for (int i = 0; i + 2 < tris.Length; i += 3)
            {
                Vector3 a = v[tris[i]], e1 = v[tris[i + 1]] - a, e2 = v[tris[i + 2]] - a;
                Vector3 n = Vector3.Cross(e1, e2);
                if (Vector3.Dot(n, d) >= 0) continue;
                Vector3 p = Vector3.Cross(d, e2);
                float det = Vector3.Dot(e1, p);
                Vector3 s = o - a;
                float u = Vector3.Dot(s, p) / det;
                if (u < 0 || u > 1) continue;
                Vector3 q = Vector3.Cross(s, e1);
                float w = Vector3.Dot(d, q) / det;
                if (w < 0 || u + w > 1) continue;
                float t = Vector3.Dot(e2, q) / det;
                if (t >= 0 && t < distance) { distance = t; normal = n.normalized; }
            }
            normal = transform.rotation * normal;
            return distance < float.MaxValue;
        }
    }

    public class CharacterController : Collider
    {
        public Vector3 center;
        public float height = 2f, radius = 0.5f;
        public bool isGrounded;
        public Vector3 velocity;
        float fall;

        internal override bool Raycast(Ray ray, out float distance, out Vector3 normal) =>
            Box(ray, transform.position + center, Quaternion.identity, new Vector3(radius, height / 2, radius), out distance, out normal);

        /// <summary>
        /// Moves sideways unless a wall stands at the height of its top; downwards it stops on the first
        /// collider under its top, so it steps onto anything lower than its height.
        /// </summary>
        public void Move(Vector3 motion)
        {
            if (!enabled) return;
            Vector3 start = transform.position;
            Vector3 side = new Vector3(motion.x, 0, motion.z);
            if (side.magnitude > 0 && Physics.Raycast(new Ray(start + center + Vector3.up * (height / 2 - 0.01f), side), out _, side.magnitude + radius))
                side = Vector3.zero;
            Vector3 p = start + side + Vector3.up * Math.Max(motion.y, 0);
            float drop = Math.Max(-motion.y, 0);
            float bottom = p.y + center.y - height / 2;
            Ray ray = new Ray(p + center + Vector3.up * (height / 2 - 0.01f), -Vector3.up);
            RaycastHit hit = new RaycastHit();
            isGrounded = motion.y <= 0 && Physics.Raycast(ray, out hit, height + drop) && hit.point.y >= bottom - drop - 0.001f;
            p.y = isGrounded ? p.y + hit.point.y - bottom : p.y - drop;
            transform.position = p;
            velocity = (p - start) / Time.deltaTime;
        }

        /// <summary>Moves at speed (per second, y ignored) plus gravity.</summary>
        public bool SimpleMove(Vector3 speed)
        {
            fall = isGrounded ? 0 : fall + 9.81f * Time.deltaTime;
            Move(new Vector3(speed.x, -fall, speed.z) * Time.deltaTime);
            return isGrounded;
        }
    }

    public class Rigidbody : Component
    {
        /// <summary>Only stored: there is no collision world to fall in.</summary>
        public bool useGravity = true;
        public float mass = 1f, drag;
        public Vector3 velocity;

        /// <summary>
        /// Only velocity changes here; Unity also adds the torque that a force off the centre of
        /// mass produces.
        /// </summary>
        public void AddForceAtPosition(Vector3 force, Vector3 position) => velocity += force / mass * Time.deltaTime;

        internal void Step()
        {
            transform.position += velocity * Time.deltaTime;
            velocity *= Math.Max(0f, 1f - drag * Time.deltaTime);
        }
    }

    public static class Physics
    {
        /// <summary>The nearest hit among the enabled colliders of active objects.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = new RaycastHit();
            bool found = false;
            foreach (Collider c in Object.FindObjectsOfType<Collider>())
                if (c.enabled && c.Raycast(ray, out float d, out Vector3 n) && d <= maxDistance)
                {
                    maxDistance = d;
                    found = true;
                    hitInfo = new RaycastHit { point = ray.origin + ray.direction * d, normal = n, distance = d, collider = c };
                }
            return found;
        }
    }

    public static class Screen
    {
        public static int width = 1280, height = 720;
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;

        public static Camera main => Array.Find(Object.FindObjectsOfType<Camera>(), c => c.enabled && c.tag == "MainCamera");

        /// <summary>The ray from the camera through a screen pixel (0,0 at the bottom left).</summary>
        public Ray ScreenPointToRay(Vector3 pos)
        {
            float tan = (float)Math.Tan(fieldOfView * Math.PI / 360);
            Vector3 d = new Vector3((pos.x / Screen.width * 2 - 1) * tan * Screen.width / Screen.height, (pos.y / Screen.height * 2 - 1) * tan, 1);
            // The ray starts at the camera's position, where Unity's starts on the near clip
            // plane.
            return new Ray(transform.position, transform.rotation * d);
        }
    }
}
