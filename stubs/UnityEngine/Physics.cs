// Stand-in for the Unity engine's physics queries: Raycast and OverlapSphereNonAlloc over the enabled
// BoxColliders and SphereColliders of active objects (bounds from their transforms), and LayerMask, which
// reads the layer names the project ships in ProjectSettings/TagManager.asset.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled = true;
        internal virtual float Raycast(Vector3 origin, Vector3 direction) => -1;
        internal virtual float Distance(Vector3 point) => float.MaxValue;
    }

    public class BoxCollider : Collider
    {
        public Vector3 center, size = Vector3.one;

        /// <summary>
        /// The box becomes the axis-aligned bounds of its eight transformed corners, so a rotated
        /// box is hit and measured as that larger world box. Unity tests the oriented box itself.
        /// </summary>
        void Bounds(out Vector3 min, out Vector3 max)
        {
            var corners = new[] { -.5f, .5f }.SelectMany(x => new[] { -.5f, .5f }.SelectMany(y => new[] { -.5f, .5f }.Select(z =>
                transform.TransformPoint(center + Vector3.Scale(size, new Vector3(x, y, z)))))).ToList();
            min = new Vector3(corners.Min(c => c.x), corners.Min(c => c.y), corners.Min(c => c.z));
            max = new Vector3(corners.Max(c => c.x), corners.Max(c => c.y), corners.Max(c => c.z));
        }

        internal override float Raycast(Vector3 origin, Vector3 direction)
        {
            Bounds(out var min, out var max);
            float near = float.MinValue, far = float.MaxValue;
            float[] o = { origin.x, origin.y, origin.z }, d = { direction.x, direction.y, direction.z }, lo = { min.x, min.y, min.z }, hi = { max.x, max.y, max.z };
            for (int i = 0; i < 3; i++)
            {
                if (d[i] == 0)
                {
                    if (o[i] < lo[i] || o[i] > hi[i]) return -1;
                    continue;
                }
                float t1 = (lo[i] - o[i]) / d[i], t2 = (hi[i] - o[i]) / d[i];
                near = Math.Max(near, Math.Min(t1, t2));
                far = Math.Min(far, Math.Max(t1, t2));
            }
            return near <= far && near >= 0 ? near : -1;
        }

        internal override float Distance(Vector3 point)
        {
            Bounds(out var min, out var max);
            var closest = new Vector3(Mathf.Clamp(point.x, min.x, max.x), Mathf.Clamp(point.y, min.y, max.y), Mathf.Clamp(point.z, min.z, max.z));
            return Vector3.Distance(point, closest);
        }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = .5f;
        float WorldRadius
        {
            get
            {
                var s = transform.lossyScale;
                return radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
            }
        }

        internal override float Raycast(Vector3 origin, Vector3 direction)
        {
            var oc = origin - transform.TransformPoint(center);
            float b = oc.x * direction.x + oc.y * direction.y + oc.z * direction.z, c = oc.magnitude * oc.magnitude - WorldRadius * WorldRadius;
            float disc = b * b - c, t = -b - (float)Math.Sqrt(Math.Max(disc, 0));
            return disc < 0 || c < 0 || t < 0 ? -1 : t;
        }

        internal override float Distance(Vector3 point) => Math.Max(0, Vector3.Distance(point, transform.TransformPoint(center)) - WorldRadius);
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public float distance;
        public Collider collider;
        public Transform transform => collider.transform;
    }

    public static class LayerMask
    {
        static List<string> names;

        public static int NameToLayer(string layerName)
        {
            // Layer names are read once from the project's TagManager file beside the program and
            // kept for later calls.
            names = names ?? File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "ProjectSettings", "TagManager.asset"))
                .SkipWhile(l => l.Trim() != "layers:").Skip(1).Select(l => l.Trim().TrimStart('-').Trim()).ToList();
            return names.IndexOf(layerName);
        }
    }

    public static class Physics
    {
        const int DefaultRaycastLayers = ~(1 << 2);

        static IEnumerable<Collider> Colliders(int layerMask) => Object.FindObjectsOfType<Collider>().Where(c => c.enabled && (layerMask & 1 << c.gameObject.layer) != 0);

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask = DefaultRaycastLayers)
        {
            direction = direction / direction.magnitude;
            hitInfo = default;
            foreach (var c in Colliders(layerMask))
            {
                float t = c.Raycast(origin, direction);
                if (t >= 0 && t <= maxDistance && (hitInfo.collider == null || t < hitInfo.distance))
                    hitInfo = new RaycastHit { collider = c, distance = t, point = origin + direction * t };
            }
            return hitInfo.collider != null;
        }

        public static int OverlapSphereNonAlloc(Vector3 position, float radius, Collider[] results, int layerMask)
        {
            int count = 0;
            foreach (var c in Colliders(layerMask).Where(c => c.Distance(position) <= radius).Take(results.Length))
                results[count++] = c;
            return count;
        }
    }
}
