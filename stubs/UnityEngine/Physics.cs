// Stand-in for Unity: an orthographic camera that looks straight down, rays, planes, layers and
// raycasts against BoxColliders.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
        public float orthographicSize = 5;
        public int pixelWidth = 800;
        public int pixelHeight = 800;

        public static Camera main => GameObject.FindGameObjectWithTag("MainCamera")?.GetComponent<Camera>();

        // Screen x runs along world x and screen y along world z.
        public Ray ScreenPointToRay(Vector3 pos)
        {
            float unitsPerPixel = 2 * orthographicSize / pixelHeight;
            Vector3 origin = transform.position + new Vector3((pos.x - pixelWidth / 2f) * unitsPerPixel, 0, (pos.y - pixelHeight / 2f) * unitsPerPixel);
            return new Ray(origin, new Vector3(0, -1, 0));
        }
    }

    public struct Ray
    {
        public Vector3 origin;
        public Vector3 direction;

        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            this.direction = direction;
        }

        public Vector3 GetPoint(float distance) => origin + direction * distance;
    }

    public struct RaycastHit
    {
        public Transform transform;
    }

    public struct Plane
    {
        private readonly Vector3 normal;
        private readonly float distance;

        public Plane(Vector3 inNormal, Vector3 inPoint)
        {
            normal = inNormal;
            distance = -Vector3.Dot(inNormal, inPoint);
        }

        public bool Raycast(Ray ray, out float enter)
        {
            float along = Vector3.Dot(ray.direction, normal);
            enter = along == 0 ? 0 : (-Vector3.Dot(ray.origin, normal) - distance) / along;
            return enter > 0;
        }
    }

    public sealed class BoxCollider : Component
    {
    }

    public static class Physics
    {
        // The nearest BoxCollider on a layer in layerMask; its box is the bounds of the object's mesh.
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default;
            float nearest = maxDistance;
            foreach (GameObject gameObject in GameObject.scene)
            {
                if (!gameObject.activeInHierarchy || (layerMask & (1 << gameObject.layer)) == 0 || gameObject.GetComponent<BoxCollider>() == null)
                    continue;
                // Neither the collider's own size and centre nor the object's scale count here; in
                // Unity the box is the collider's size, scaled with the transform.
                Vector3[] vertices = gameObject.GetComponent<MeshFilter>().mesh.vertices;
                Vector3 at = gameObject.transform.position;
                float enter = 0, exit = nearest;
                bool hit = Slab(ray.origin.x - at.x, ray.direction.x, vertices.Select(v => v.x), ref enter, ref exit)
                    && Slab(ray.origin.y - at.y, ray.direction.y, vertices.Select(v => v.y), ref enter, ref exit)
                    && Slab(ray.origin.z - at.z, ray.direction.z, vertices.Select(v => v.z), ref enter, ref exit);
                // A ray that starts inside a box counts as hitting it at distance 0 here; Unity's
                // Raycast ignores colliders the ray starts inside.
                if (hit)
                {
                    nearest = enter;
                    hitInfo.transform = gameObject.transform;
                }
            }
            return hitInfo.transform != null;
        }

        // Narrows [enter, exit] to where the ray lies between the box's faces on one axis.
        private static bool Slab(float origin, float direction, IEnumerable<float> extent, ref float enter, ref float exit)
        {
            float min = extent.Min(), max = extent.Max();
            if (direction == 0)
                return origin >= min && origin <= max;
            float t1 = (min - origin) / direction, t2 = (max - origin) / direction;
            enter = Math.Max(enter, Math.Min(t1, t2));
            exit = Math.Min(exit, Math.Max(t1, t2));
            return enter <= exit;
        }
    }

    public static class LayerMask
    {
        private static readonly List<string> names = new List<string> { "Default" };

        // Each layer name gets its own number the first time it is asked for.
        public static int NameToLayer(string layerName)
        {
            // Unity returns -1 for a name not set up in the project's layers, rather than adding
            // it.
            if (!names.Contains(layerName))
                names.Add(layerName);
            return names.IndexOf(layerName);
        }

        public static int GetMask(params string[] layerNames) => layerNames.Aggregate(0, (mask, n) => mask | 1 << NameToLayer(n));
    }
}
