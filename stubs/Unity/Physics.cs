// Stand-in for part of the Unity engine API (UnityEngine): 2D physics reduced to bodies moving by velocity and
// gravity, and axis-aligned trigger boxes that send OnTriggerEnter2D; no collisions, no joints simulated.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float angularVelocity;
        public float gravityScale = 1f;
        public float mass = 1f;
        public float drag;

        public void AddTorque(float torque)
        {
            // Adds torque divided by mass to angularVelocity at once, with a mass of zero or less
            // counted as 1; Unity instead applies the torque through the body's rotational inertia
            // during its physics step.
            angularVelocity += torque / (mass > 0f ? mass : 1f);
        }
    }

    public class PhysicsMaterial2D : Object
    {
    }

    public class Collider2D : Behaviour
    {
        public Vector2 offset;
        public bool isTrigger;
        public PhysicsMaterial2D sharedMaterial;

        // The box before the transform: local size and whether the transform's scale applies.
        internal virtual Vector2 LocalSize { get { return Vector2.one; } }
        internal virtual bool Scaled { get { return false; } }

        internal void WorldBox(out Vector2 center, out Vector2 half)
        {
            Vector3 scale = Scaled ? transform.lossyScale : Vector3.one;
            Quaternion rot = transform.rotation;
            center = transform.position + rot * new Vector3(offset.x * scale.x, offset.y * scale.y, 0f);
            Vector2 size = LocalSize;
            Vector3 hx = rot * new Vector3(size.x * Math.Abs(scale.x) / 2f, 0f, 0f);
            Vector3 hy = rot * new Vector3(0f, size.y * Math.Abs(scale.y) / 2f, 0f);
            // A rotated box grows to the axis-aligned box around it, so this stub reports some
            // overlaps that Unity's exact shapes would not.
            half = new Vector2(Math.Abs(hx.x) + Math.Abs(hy.x), Math.Abs(hx.y) + Math.Abs(hy.y));
        }

        // The Rigidbody2D on this collider's object or its nearest ancestor that has one.
        internal Rigidbody2D AttachedBody()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                Rigidbody2D rb = t.GetComponent<Rigidbody2D>();
                if (rb != null) return rb;
            }
            return null;
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;
        internal override Vector2 LocalSize { get { return size; } }
        internal override bool Scaled { get { return true; } }
    }

    // The polygon's shape is not kept: it counts as a 1x1 box around its object.
    public class PolygonCollider2D : Collider2D
    {
    }

    public struct JointMotor2D
    {
        public float motorSpeed;
        public float maxMotorTorque;
    }

    public class HingeJoint2D : Behaviour
    {
        public JointMotor2D motor;
    }

    public static class Physics2D
    {
        struct Pair
        {
            public Collider2D a, b;
            public Rigidbody2D ra, rb;
        }

        sealed class PairComparer : IEqualityComparer<Pair>
        {
            public bool Equals(Pair x, Pair y)
            {
                return (ReferenceEquals(x.a, y.a) && ReferenceEquals(x.b, y.b)) || (ReferenceEquals(x.a, y.b) && ReferenceEquals(x.b, y.a));
            }

            public int GetHashCode(Pair p)
            {
                return RuntimeHelpers.GetHashCode(p.a) ^ RuntimeHelpers.GetHashCode(p.b);
            }
        }

        static HashSet<Pair> overlapping = new HashSet<Pair>(new PairComparer());

        // host: the engine's frame loop calls this once per frame with Time.deltaTime.
        public static void Simulate(float dt)
        {
            foreach (Rigidbody2D body in Engine.Live<Rigidbody2D>())
            {
                if (body == null) continue;
                body.velocity.y -= 9.81f * body.gravityScale * dt;
                body.velocity = body.velocity * (1f / (1f + body.drag * dt));
                body.transform.position += (Vector3)(body.velocity * dt);
                if (body.angularVelocity != 0f)
                    body.transform.rotation = Quaternion.Euler(0f, 0f, body.angularVelocity * dt) * body.transform.rotation;
            }

            var colliders = new List<Collider2D>();
            var centers = new List<Vector2>();
            var halves = new List<Vector2>();
            var bodies = new List<Rigidbody2D>();
            foreach (Collider2D c in Engine.Live<Collider2D>())
            {
                if (c == null || !c.enabled) continue;
                Vector2 center, half;
                c.WorldBox(out center, out half);
                colliders.Add(c);
                centers.Add(center);
                halves.Add(half);
                bodies.Add(c.AttachedBody());
            }

            var now = new HashSet<Pair>(new PairComparer());
            var entering = new List<Pair>();
            for (int i = 0; i < colliders.Count; i++)
            {
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Rigidbody2D ri = bodies[i], rj = bodies[j];
                    if (ri == null && rj == null) continue;
                    if (ri != null && ReferenceEquals(ri, rj)) continue;
                    // Overlaps are reported whether or not either collider has isTrigger set;
                    // Unity sends OnTriggerEnter2D only when at least one of the two colliders is
                    // a trigger.
                    if (Math.Abs(centers[i].x - centers[j].x) >= halves[i].x + halves[j].x) continue;
                    if (Math.Abs(centers[i].y - centers[j].y) >= halves[i].y + halves[j].y) continue;
                    var p = new Pair { a = colliders[i], b = colliders[j], ra = ri, rb = rj };
                    now.Add(p);
                    if (!overlapping.Contains(p)) entering.Add(p);
                }
            }
            overlapping = now;

            // Only entry is reported: this stub sends no OnTriggerStay2D or OnTriggerExit2D, which
            // Unity does.
            foreach (Pair p in entering)
            {
                Deliver(p, p.a, p.b);
                if (p.ra != null && !ReferenceEquals(p.ra.gameObject, p.a.gameObject)) Deliver(p, p.ra, p.b);
                Deliver(p, p.b, p.a);
                if (p.rb != null && !ReferenceEquals(p.rb.gameObject, p.b.gameObject)) Deliver(p, p.rb, p.a);
            }
        }

        // Sends OnTriggerEnter2D(other) to target's object while both colliders of the pair are still in play.
        static void Deliver(Pair p, Component target, Collider2D other)
        {
            if (!InPlay(p.a) || !InPlay(p.b) || target == null) return;
            Engine.Message(target, "OnTriggerEnter2D", other);
        }

        static bool InPlay(Collider2D c)
        {
            return c != null && c.enabled && c.gameObject.activeInHierarchy;
        }
    }
}
