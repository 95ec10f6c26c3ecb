// Stand-in for the Unity engine's 2D physics: colliders are circles (a circle's radius; a box's or
// polygon's half diagonal of its sprite, else of 1x1), scaled with the object; queries by layer mask. There is
// no physics response: Rigidbody2D keeps its constraints as state only.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Queries gather the enabled colliders of active scene objects whose layer bit is in the mask,
    /// and treat each as a circle. Its radius grows with the larger absolute axis of the lossy
    /// scale, so a 0.5 circle on a (2, -3) scale reaches 1.5.
    /// </summary>
    public class Collider2D : Behaviour
    {
        public bool isTrigger { get; set; }

        internal virtual float BaseRadius
        {
            get
            {
                var sprite = GetComponent<SpriteRenderer>()?.sprite;
                var (w, h) = sprite == null ? (1f, 1f) : (sprite.rect.width / sprite.pixelsPerUnit, sprite.rect.height / sprite.pixelsPerUnit);
                return (float)Math.Sqrt(w * w + h * h) / 2f;
            }
        }

        internal Vector2 Center => transform.position;

        internal float WorldRadius
        {
            get
            {
                var scale = transform.lossyScale;
                return BaseRadius * Math.Max(Math.Abs(scale.x), Math.Abs(scale.y));
            }
        }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius { get; set; } = 0.5f;
        internal override float BaseRadius => radius;
    }

    public class BoxCollider2D : Collider2D { }
    public class PolygonCollider2D : Collider2D { }

    public enum RigidbodyConstraints2D { None = 0, FreezePositionX = 1, FreezePositionY = 2, FreezePosition = 3, FreezeRotation = 4, FreezeAll = 7 }

    public class Rigidbody2D : Component
    {
        public RigidbodyConstraints2D constraints { get; set; }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
        public float distance { get; internal set; }
        public Vector2 point { get; internal set; }
        public Transform transform => collider?.transform;
    }

    public static class Physics2D
    {
        /// <summary>
        /// The default mask of -1 includes layer 2, which Unity's default for these queries,
        /// DefaultRaycastLayers, leaves out.
        /// </summary>
        internal static IEnumerable<Collider2D> Colliders(int layerMask = -1) =>
            Engine.Objects.Where(o => o.activeInHierarchy && (layerMask & 1 << o.layer) != 0)
                .SelectMany(o => o.GetComponents<Collider2D>()).Where(c => c.enabled).ToList();

        internal static bool Overlaps(Collider2D collider, Vector2 point, float radius)
        {
            var r = collider.WorldRadius + radius;
            return (collider.Center - point).sqrMagnitude <= r * r;
        }

        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask = -1) =>
            Colliders(layerMask).Where(c => Overlaps(c, point, radius)).ToArray();

        public static Collider2D OverlapCircle(Vector2 point, float radius, int layerMask = -1) =>
            OverlapCircleAll(point, radius, layerMask).FirstOrDefault();

        /// <summary>A circle swept along the direction; a zero direction tests the start point only.</summary>
        public static RaycastHit2D[] CircleCastAll(Vector2 origin, float radius, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = -1)
        {
            var hits = new List<RaycastHit2D>();
            var dir = ((Vector3)direction).normalized;
            foreach (var collider in Colliders(layerMask))
            {
                var r = collider.WorldRadius + radius;
                var to = (Vector3)(collider.Center - origin);
                // Distance along the ray to the first point within r of the collider's centre.
                var along = Vector3.Dot(to, dir);
                var closest = to.sqrMagnitude - along * along;
                if (to.sqrMagnitude <= r * r)
                    hits.Add(new RaycastHit2D { collider = collider, distance = 0f, point = origin });
                else if (dir.sqrMagnitude > 0 && along > 0 && closest <= r * r)
                {
                    var d = along - (float)Math.Sqrt(r * r - closest);
                    if (d <= distance) hits.Add(new RaycastHit2D { collider = collider, distance = d, point = (Vector3)origin + dir * d });
                }
            }
            return hits.OrderBy(h => h.distance).ToArray();
        }

        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = -1) =>
            CircleCastAll(origin, 0f, direction, distance, layerMask);
    }
}
