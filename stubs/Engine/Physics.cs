// Stands in for the Unity engine's physics: every collider is a sphere of `radius` around its transform,
// and the queries test the enabled colliders of active objects on the mask's layers.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum QueryTriggerInteraction
    {
        UseGlobal = 0,
        Ignore = 1,
        Collide = 2
    }

    public partial class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
        public float radius { get; set; } = 0.5f;
    }

    public partial struct RaycastHit
    {
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Collider collider { get; internal set; }
        public Transform transform => collider != null ? collider.transform : null;
    }

    public partial struct LayerMask
    {
        private int _mask;

        public static implicit operator int(LayerMask mask)
        {
            return mask._mask;
        }

        public static implicit operator LayerMask(int intVal)
        {
            return new LayerMask { _mask = intVal };
        }

        public static int NameToLayer(string layerName)
        {
            return string.IsNullOrEmpty(layerName) ? -1 : Array.IndexOf(EngineHost.LayerNames, layerName);
        }

        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (var n in layerNames)
            {
                int layer = NameToLayer(n);
                if (layer >= 0)
                {
                    mask |= 1 << layer;
                }
            }
            return mask;
        }
    }

    public static partial class Physics
    {
        public const int DefaultRaycastLayers = -5;
        public const int AllLayers = -1;

        public static bool queriesHitTriggers { get; set; } = true;

        private static IEnumerable<Collider> Colliders(int layerMask, QueryTriggerInteraction query)
        {
            bool triggers = query == QueryTriggerInteraction.Collide || query == QueryTriggerInteraction.UseGlobal && queriesHitTriggers;
            foreach (var go in EngineHost.s_objects.ToArray())
            {
                if (!go.activeInHierarchy || (layerMask & (1 << go.layer)) == 0)
                {
                    continue;
                }
                foreach (var c in go._components.OfType<Collider>())
                {
                    if (c && c.enabled && (triggers || !c.isTrigger))
                    {
                        yield return c;
                    }
                }
            }
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            hitInfo = new RaycastHit();
            bool hit = false;
            var dir = ray.direction;
            foreach (var c in Colliders(layerMask, queryTriggerInteraction))
            {
                // A ray that starts inside a collider does not hit it, as in Unity.
                var oc = ray.origin - c.transform.position;
                float b = Vector3.Dot(oc, dir);
                float cc = oc.sqrMagnitude - c.radius * c.radius;
                float disc = b * b - cc;
                if (cc <= 0f || disc < 0f)
                {
                    continue;
                }
                float t = -b - (float)Math.Sqrt(disc);
                if (t < 0f || t > maxDistance || hit && t >= hitInfo.distance)
                {
                    continue;
                }
                var point = ray.GetPoint(t);
                hitInfo = new RaycastHit { point = point, distance = t, collider = c, normal = (point - c.transform.position).normalized };
                hit = true;
            }
            return hit;
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Raycast(new Ray(origin, direction), out hitInfo, maxDistance, layerMask, queryTriggerInteraction);
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Colliders(layerMask, queryTriggerInteraction)
                .Where(c => Vector3.Distance(c.transform.position, position) <= radius + c.radius)
                .ToArray();
        }

        public static int OverlapSphereNonAlloc(Vector3 position, float radius, Collider[] results, int layerMask = AllLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            int count = 0;
            foreach (var c in OverlapSphere(position, radius, layerMask, queryTriggerInteraction))
            {
                if (count == results.Length)
                {
                    break;
                }
                results[count++] = c;
            }
            return count;
        }
    }
}
