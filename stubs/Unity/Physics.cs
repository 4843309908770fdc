// Stand-in for the Unity engine's 2D physics (UnityEngine), not the engine: box colliders that are
// turned and scaled with their objects, trigger messages and ray casts; nothing moves by itself.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Collider2D : Component { }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1, 1);
    }

    public class Rigidbody2D : Component
    {
        // the object's turn about z, in degrees
        public float rotation
        {
            get => transform.WorldAngle;
            set => transform.rotation = Quaternion.Euler(new Vector3(0, 0, value));
        }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
    }

    public static class Physics2D
    {
        const float Slack = 1e-3f; // boxes that only touch, give or take rounding, do not overlap
        internal static HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();

        struct Box
        {
            public Vector2 centre, u, v;
            public float halfU, halfV;
        }

        static Box BoxOf(BoxCollider2D c)
        {
            var t = c.transform;
            var scale = t.lossyScale;
            return new Box
            {
                centre = t.position,
                u = new Vector3(1, 0, 0).Turned(t.WorldAngle),
                v = new Vector3(0, 1, 0).Turned(t.WorldAngle),
                halfU = Math.Abs(c.size.x * scale.x) / 2,
                halfV = Math.Abs(c.size.y * scale.y) / 2,
            };
        }

        static float Dot(Vector2 a, Vector2 b) => a.x * b.x + a.y * b.y;

        static bool Overlap(Box a, Box b)
        {
            foreach (var axis in new[] { a.u, a.v, b.u, b.v })
            {
                float reach = a.halfU * Math.Abs(Dot(a.u, axis)) + a.halfV * Math.Abs(Dot(a.v, axis))
                    + b.halfU * Math.Abs(Dot(b.u, axis)) + b.halfV * Math.Abs(Dot(b.v, axis));
                if (Math.Abs(Dot(b.centre - a.centre, axis)) >= reach - Slack) return false;
            }
            return true;
        }

        static List<BoxCollider2D> Colliders() => Engine.components.OfType<BoxCollider2D>().Where(Engine.Live).ToList();

        // Sends OnTriggerEnter2D to the behaviours of both objects when two colliders begin to overlap,
        // and OnTriggerExit2D when they part (or one of them goes).
        internal static void TriggerPass()
        {
            var colliders = Colliders();
            var boxes = colliders.Select(BoxOf).ToList();
            var now = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < colliders.Count; i++)
            {
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    // Any two boxes on different objects raise trigger messages, unlike Unity,
                    // which needs at least one of the two colliders to be a trigger and a
                    // Rigidbody2D on one of the objects.
                    if (colliders[i].gameObject != colliders[j].gameObject && Overlap(boxes[i], boxes[j])) now.Add((colliders[i], colliders[j]));
                }
            }
            foreach (var pair in now.Where(p => !touching.Contains(p)).ToList()) Send(pair, "OnTriggerEnter2D");
            foreach (var pair in touching.Where(p => !now.Contains(p)).ToList()) Send(pair, "OnTriggerExit2D");
            touching = now;
        }

        static void Send((Collider2D a, Collider2D b) pair, string message)
        {
            Tell(pair.a, message, pair.b);
            Tell(pair.b, message, pair.a);
        }

        static void Tell(Collider2D to, string message, Collider2D other)
        {
            if (to.destroyed) return;
            foreach (var behaviour in to.gameObject.components.OfType<MonoBehaviour>().ToList())
            {
                if (!behaviour.destroyed && to.gameObject.activeInHierarchy) Engine.Call(behaviour, message, other);
            }
        }

        // the nearest collider on the segment whose layer is in the mask
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            var hit = new RaycastHit2D();
            float nearest = float.MaxValue;
            direction = direction.normalized;
            foreach (var c in Colliders().Where(c => (layerMask & (1 << c.gameObject.layer)) != 0))
            {
                var box = BoxOf(c);
                var from = origin - box.centre;
                float enter = 0, leave = distance;
                if (Slab(Dot(from, box.u), Dot(direction, box.u), box.halfU, ref enter, ref leave)
                    && Slab(Dot(from, box.v), Dot(direction, box.v), box.halfV, ref enter, ref leave) && enter < nearest)
                {
                    nearest = enter;
                    hit.collider = c;
                }
            }
            return hit;
        }

        static bool Slab(float start, float step, float half, ref float enter, ref float leave)
        {
            if (Math.Abs(step) < 1e-9f) return Math.Abs(start) <= half;
            float a = (-half - start) / step, b = (half - start) / step;
            enter = Math.Max(enter, Math.Min(a, b));
            leave = Math.Min(leave, Math.Max(a, b));
            return enter <= leave;
        }
    }
}
