// Stand-in for Unity's 2D physics (Unity engine): axis-aligned box and circle colliders, bodies moved by velocity
// that bounce off solid colliders, trigger enter/exit messages, circle cast, raycast and overlap queries, layers.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    // A collider's world shape: centre and half extents (a circle keeps its radius in both).
    internal struct Shape
    {
        public Vector2 c;
        public Vector2 e;
        public bool circle;
    }

    public abstract class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 offset;

        public Rigidbody2D attachedRigidbody => GetComponentInParent<Rigidbody2D>();

        public Bounds bounds => new Bounds(new Vector3(Shape.c.x, Shape.c.y, transform.position.z), Shape.e * 2f);

        internal bool Live => enabled && !destroyed && gameObject.activeInHierarchy;

        /// <summary>
        /// The transform's rotation is ignored, so boxes stay axis-aligned here, while a
        /// BoxCollider2D in Unity turns with its transform.
        /// </summary>
        internal Shape Shape
        {
            get
            {
                Vector3 s = transform.lossyScale;
                Vector2 c = (Vector2)transform.position + new Vector2(offset.x * s.x, offset.y * s.y);
                return new Shape { c = c, e = Extents(Math.Abs(s.x), Math.Abs(s.y)), circle = this is CircleCollider2D };
            }
        }

        internal abstract Vector2 Extents(float sx, float sy);
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;

        internal override Vector2 Extents(float sx, float sy) => new Vector2(size.x * sx, size.y * sy) / 2f;
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;

        internal override Vector2 Extents(float sx, float sy) => Vector2.one * radius * Math.Max(sx, sy);
    }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public bool isKinematic;
        /// <summary>
        /// A plain field here: setting it does not turn the transform, unlike Unity's
        /// Rigidbody2D.rotation.
        /// </summary>
        public float rotation;
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;
        public Vector2 normal;
        public float distance;
    }

    public static class LayerMask
    {
        /// <summary>
        /// Only these layer names are known: built-in names such as "UI" give -1 here, while Unity
        /// gives their layer numbers.
        /// </summary>
        static readonly string[] names = { "Default", "", "", "", "", "", "", "", "Destroyable", "Player", "Zombie", "Ball" };

        public static int NameToLayer(string name) => string.IsNullOrEmpty(name) ? -1 : Array.IndexOf(names, name);

        public static int GetMask(params string[] layerNames) =>
            layerNames.Select(NameToLayer).Where(l => l >= 0).Aggregate(0, (mask, l) => mask | 1 << l);
    }

    public static class Physics2D
    {
        const float Step = 0.01f;
        static HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();

        // One fixed step: move bodies (in short sub-steps so fast ones do not pass through walls), bounce them off
        // solid colliders, then send trigger enter/exit messages.
        internal static void Simulate(float dt)
        {
            var all = Colliders().Select(c => (c, body: c.attachedRigidbody)).ToList();
            // Kinematic bodies stay still here, while Unity still moves a kinematic Rigidbody2D by
            // its velocity.
            var bodies = Engine.Objects.Where(g => g.activeInHierarchy)
                .SelectMany(g => g.GetComponents<Rigidbody2D>()).Where(b => !b.isKinematic).ToList();
            // Velocity changes only when a body bounces here: there is no gravity or drag, while a
            // dynamic Rigidbody2D in Unity falls under gravity by default.
            foreach (Rigidbody2D body in bodies)
            {
                int n = Math.Max(1, (int)Math.Ceiling(body.velocity.magnitude * dt / 0.1f));
                for (int i = 0; i < n; i++)
                {
                    body.transform.position += (Vector3)(body.velocity * (dt / n));
                    foreach (var mine in all.Where(p => p.body == body && !p.c.isTrigger))
                    {
                        foreach (var other in all.Where(p => p.body != body && !p.c.isTrigger))
                        {
                            Shape a = mine.c.Shape;
                            if (Overlaps(a, other.c.Shape))
                            {
                                var (normal, depth) = Contact(a, other.c.Shape);
                                body.transform.position += (Vector3)(normal * depth);
                                if (Vector2.Dot(body.velocity, normal) < 0)
                                {
                                    // The body bounces with no loss of speed here, while in Unity,
                                    // without a bouncy physics material, it stops along the
                                    // normal.
                                    body.velocity = Vector2.Reflect(body.velocity, normal);
                                }
                            }
                        }
                    }
                }
            }
            var now = new HashSet<(Collider2D, Collider2D)>();
            var shapes = all.Select(p => p.c.Shape).ToArray();
            for (int i = 0; i < all.Count; i++)
            {
                for (int j = i + 1; j < all.Count; j++)
                {
                    var (a, b) = (all[i], all[j]);
                    // Two colliders with no rigidbody still trigger each other here, unlike Unity,
                    // which needs a Rigidbody2D on at least one side.
                    if ((a.c.isTrigger || b.c.isTrigger) && a.c.gameObject != b.c.gameObject
                        && (a.body == null || a.body != b.body) && Overlaps(shapes[i], shapes[j]))
                    {
                        now.Add((a.c, b.c));
                    }
                }
            }
            var entered = now.Where(p => !touching.Contains(p)).ToList();
            var exited = touching.Where(p => !now.Contains(p)).ToList();
            touching = now;
            // Only trigger messages are sent: solid contacts raise no OnCollisionEnter2D here,
            // unlike Unity.
            exited.ForEach(p => Notify(p, "OnTriggerExit2D"));
            entered.ForEach(p => Notify(p, "OnTriggerEnter2D"));
        }

        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius)
        {
            var probe = new Shape { c = point, e = Vector2.one * radius, circle = true };
            return Colliders().Where(c => Overlaps(probe, c.Shape)).ToArray();
        }

        public static RaycastHit2D CircleCast(Vector2 origin, float radius, Vector2 direction, float distance, int layerMask) =>
            Cast(origin, radius, direction, distance, layerMask).FirstOrDefault();

        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance) =>
            Cast(origin, 0f, direction, distance, -1);

        // Sweeps a circle (radius 0: a point) in small steps; each collider is hit where the sweep first touches it.
        static RaycastHit2D[] Cast(Vector2 origin, float radius, Vector2 direction, float distance, int mask)
        {
            var hits = new List<RaycastHit2D>();
            Vector2 dir = direction.normalized;
            int n = Math.Max(1, (int)Math.Ceiling(distance / Step));
            foreach (Collider2D c in Colliders().Where(c => (mask & 1 << c.gameObject.layer) != 0))
            {
                Shape shape = c.Shape;
                for (int i = 0; i <= n; i++)
                {
                    float t = distance * i / n;
                    var probe = new Shape { c = origin + dir * t, e = Vector2.one * radius, circle = true };
                    if (Overlaps(probe, shape))
                    {
                        Vector2 normal = Contact(probe, shape).normal;
                        hits.Add(new RaycastHit2D { collider = c, normal = normal, distance = t });
                        break;
                    }
                }
            }
            return hits.OrderBy(h => h.distance).ToArray();
        }

        static IEnumerable<Collider2D> Colliders() =>
            Engine.Objects.Where(g => g.activeInHierarchy).SelectMany(g => g.GetComponents<Collider2D>()).Where(c => c.Live);

        static bool Overlaps(Shape a, Shape b)
        {
            Vector2 d = a.c - b.c;
            if (a.circle && b.circle)
            {
                return d.magnitude <= a.e.x + b.e.x;
            }
            if (!a.circle && !b.circle)
            {
                return Math.Abs(d.x) <= a.e.x + b.e.x && Math.Abs(d.y) <= a.e.y + b.e.y;
            }
            Shape circle = a.circle ? a : b, box = a.circle ? b : a;
            Vector2 closest = new Vector2(Mathf.Clamp(circle.c.x, box.c.x - box.e.x, box.c.x + box.e.x),
                Mathf.Clamp(circle.c.y, box.c.y - box.e.y, box.c.y + box.e.y));
            return (circle.c - closest).magnitude <= circle.e.x;
        }

        // Normal pointing from b to a and the depth to push a out: two circles along their centre line, otherwise
        // the axis of least penetration (the side of the box that was hit).
        static (Vector2 normal, float depth) Contact(Shape a, Shape b)
        {
            Vector2 d = a.c - b.c;
            if (a.circle && b.circle)
            {
                float m = d.magnitude;
                return (m > 0 ? d / m : Vector2.up, a.e.x + b.e.x - m);
            }
            float px = a.e.x + b.e.x - Math.Abs(d.x), py = a.e.y + b.e.y - Math.Abs(d.y);
            return px < py ? (new Vector2(Mathf.Sign(d.x), 0), px) : (new Vector2(0, Mathf.Sign(d.y)), py);
        }

        // Each side hears of the other on its own object and, if different, on its rigidbody's object.
        static void Notify((Collider2D a, Collider2D b) pair, string message)
        {
            Tell(pair.a, pair.b, message);
            Tell(pair.b, pair.a, message);
        }

        static void Tell(Collider2D self, Collider2D other, string message)
        {
            if (self == null)
            {
                return;
            }
            Rigidbody2D body = self.attachedRigidbody;
            foreach (GameObject go in new[] { self.gameObject, body != null ? body.gameObject : null }.Distinct())
            {
                if (go != null && go.activeInHierarchy)
                {
                    Engine.Send(go, message, other);
                }
            }
        }
    }
}
