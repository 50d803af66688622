// Stand-in for the Unity engine: 2D trigger physics, layers and the orthographic camera.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public abstract class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 offset;
        internal Vector2 center;

        // Caches the world centre and extent for one physics step; rotation is not taken into account.
        internal abstract void Place();
        internal abstract bool Overlaps(Vector2 point, float radius);
        internal abstract bool Overlaps(Collider2D other);
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1f, 1f);
        private Vector2 half;

        internal override void Place()
        {
            center = transform.TransformPoint(offset);
            Vector3 s = transform.lossyScale;
            half = new Vector2(Mathf.Abs(size.x * s.x), Mathf.Abs(size.y * s.y)) * 0.5f;
        }

        internal override bool Overlaps(Vector2 point, float radius)
        {
            float dx = Mathf.Max(Mathf.Abs(point.x - center.x) - half.x, 0f), dy = Mathf.Max(Mathf.Abs(point.y - center.y) - half.y, 0f);
            return dx * dx + dy * dy <= radius * radius;
        }

        internal override bool Overlaps(Collider2D other)
        {
            if (!(other is BoxCollider2D b)) return other.Overlaps(this);
            return Mathf.Abs(center.x - b.center.x) <= half.x + b.half.x && Mathf.Abs(center.y - b.center.y) <= half.y + b.half.y;
        }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;
        private float worldRadius;

        internal override void Place()
        {
            center = transform.TransformPoint(offset);
            Vector3 s = transform.lossyScale;
            worldRadius = radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.y));
        }

        internal override bool Overlaps(Vector2 point, float r) => (point - center).sqrMagnitude <= (r + worldRadius) * (r + worldRadius);
        internal override bool Overlaps(Collider2D other) => other.Overlaps(center, worldRadius);
    }

    public static class Physics2D
    {
        internal static HashSet<(Collider2D, Collider2D)> contacts = new HashSet<(Collider2D, Collider2D)>();

        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask)
        {
            List<Collider2D> hits = new List<Collider2D>();
            foreach (Collider2D c in Colliders())
            {
                if ((layerMask & (1 << c.gameObject.layer)) != 0 && c.Overlaps(point, radius)) hits.Add(c);
            }
            return hits.ToArray();
        }

        private static List<Collider2D> Colliders()
        {
            List<Collider2D> list = new List<Collider2D>();
            foreach (GameObject go in Engine.objects)
            {
                if (!go.activeInHierarchy) continue;
                foreach (Component c in go.components)
                {
                    if (c is Collider2D col && col.enabled && !c.destroyed)
                    {
                        col.Place();
                        list.Add(col);
                    }
                }
            }
            return list;
        }

        // One physics step: overlapping pairs with a trigger send Enter, then Stay, then Exit when they part.
        internal static void Simulate()
        {
            // Pairs need no Rigidbody2D here, while Unity sends trigger messages only when at
            // least one collider of the pair has a Rigidbody2D.
            List<Collider2D> all = Colliders();
            HashSet<(Collider2D, Collider2D)> now = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < all.Count; i++)
            {
                for (int j = i + 1; j < all.Count; j++)
                {
                    Collider2D a = all[i], b = all[j];
                    if ((a.isTrigger || b.isTrigger) && !ReferenceEquals(a.gameObject, b.gameObject) && a.Overlaps(b)) now.Add((a, b));
                }
            }
            HashSet<(Collider2D, Collider2D)> before = contacts;
            contacts = now;
            foreach ((Collider2D a, Collider2D b) in now) Send(a, b, before.Contains((a, b)) ? "OnTriggerStay2D" : "OnTriggerEnter2D");
            foreach ((Collider2D a, Collider2D b) in before) if (!now.Contains((a, b))) Send(a, b, "OnTriggerExit2D");
        }

        // A collider disabled, deactivated or destroyed leaves its contacts at once, while its object is still valid.
        internal static void Leave()
        {
            foreach ((Collider2D a, Collider2D b) in new List<(Collider2D, Collider2D)>(contacts))
            {
                if ((!Live(a) || !Live(b)) && contacts.Remove((a, b))) Send(a, b, "OnTriggerExit2D");
            }
        }

        private static bool Live(Collider2D c) => c.enabled && !c.destroyed && c.gameObject.activeInHierarchy;

        private static void Send(Collider2D a, Collider2D b, string message)
        {
            Engine.SendToObject(a.gameObject, message, b);
            Engine.SendToObject(b.gameObject, message, a);
        }
    }

    public struct LayerMask
    {
        /// <summary>
        /// Layer names are a fixed table here, while Unity reads them from the project's tag and
        /// layer settings.
        /// </summary>
        private static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "EnemyMask", "TowerSlotMask" };

        public static int NameToLayer(string layerName) => string.IsNullOrEmpty(layerName) ? -1 : Array.IndexOf(names, layerName);

        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (string n in layerNames) if (NameToLayer(n) >= 0) mask |= 1 << NameToLayer(n);
            return mask;
        }
    }

    public struct Ray
    {
        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            this.direction = direction.normalized;
        }

        public Vector3 origin;
        public Vector3 direction;
    }

    // Orthographic, looking along +z, unrotated; it sees Screen.width x Screen.height pixels.
    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;

        public static Camera main
        {
            get
            {
                foreach (Camera c in FindObjectsOfType<Camera>()) if (c.enabled && c.CompareTag("MainCamera")) return c;
                return null;
            }
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Vector3 p = transform.position;
            float h = orthographicSize, w = h * Screen.width / Screen.height;
            return new Vector3(p.x + (position.x / Screen.width * 2f - 1f) * w, p.y + (position.y / Screen.height * 2f - 1f) * h, p.z + position.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position) => ScreenToWorldPoint(new Vector3(position.x * Screen.width, position.y * Screen.height, position.z));
        public Ray ScreenPointToRay(Vector3 position) => new Ray(ScreenToWorldPoint(new Vector3(position.x, position.y, 0.3f)), Vector3.forward);
    }
}
