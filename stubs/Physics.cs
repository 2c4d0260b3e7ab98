// Stand-in for the Unity engine's 2D physics, kept plain: bodies move by their velocity (no gravity,
// no collision response, no joint simulation); colliders are tested by their world-aligned bounds
// and the trigger/collision enter and stay messages are sent as Unity sends them.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine;

public class PhysicsMaterial2D : Object { }

public class Rigidbody2D : Component
{
    public Vector2 velocity;
    public float angularVelocity;
    public bool fixedAngle;
    /// <summary>
    /// Velocity grows by force times the fixed step and is never divided by mass, so every body
    /// acts as if its mass were 1, unlike Unity, which divides by the body's mass.
    /// </summary>
    public void AddForce(Vector2 force) => velocity += force * Time.fixedDeltaTime;
}

public abstract class Collider2D : Behaviour
{
    public bool isTrigger;
    public Vector2 offset;
    public PhysicsMaterial2D sharedMaterial;

    // The body this collider belongs to: on its own object or the nearest parent.
    public Rigidbody2D attachedRigidbody
    {
        get
        {
            for (var t = transform; t != null; t = t.parent) { var rb = t.gameObject.GetComponent<Rigidbody2D>(); if (rb != null) return rb; }
            return null;
        }
    }
    public abstract Bounds bounds { get; }
    public bool OverlapPoint(Vector2 point)
    {
        var b = bounds;
        return point.x >= b.min.x && point.x <= b.max.x && point.y >= b.min.y && point.y <= b.max.y;
    }
    internal virtual bool TouchesCircle(Vector2 c, float r)
    {
        var b = bounds;
        float dx = Math.Max(b.min.x - c.x, Math.Max(0, c.x - b.max.x)), dy = Math.Max(b.min.y - c.y, Math.Max(0, c.y - b.max.y));
        return dx * dx + dy * dy <= r * r;
    }
}

public class BoxCollider2D : Collider2D
{
    public Vector2 size = Vector2.one;
    // World-aligned box around the four transformed corners (rotation, lossy scale and offset included).
    public override Bounds bounds
    {
        get
        {
            var t = transform;
            float minX = float.MaxValue, minY = float.MaxValue, maxX = float.MinValue, maxY = float.MinValue;
            for (int i = 0; i < 4; i++)
            {
                var corner = offset + new Vector2((i & 1) == 0 ? -size.x / 2 : size.x / 2, (i & 2) == 0 ? -size.y / 2 : size.y / 2);
                var w = t.TransformPoint(corner);
                minX = Math.Min(minX, w.x); maxX = Math.Max(maxX, w.x); minY = Math.Min(minY, w.y); maxY = Math.Max(maxY, w.y);
            }
            return new Bounds(new Vector3((minX + maxX) / 2, (minY + maxY) / 2, t.position.z), new Vector3(maxX - minX, maxY - minY, 0));
        }
    }
}

public class CircleCollider2D : Collider2D
{
    public float radius = 0.5f;
    internal Vector2 WorldCenter => transform.TransformPoint(offset);
    internal float WorldRadius { get { var s = transform.lossyScale; return radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y)); } }
    public override Bounds bounds
    {
        get { float r = WorldRadius; var c = WorldCenter; return new Bounds(new Vector3(c.x, c.y, transform.position.z), new Vector3(2 * r, 2 * r, 0)); }
    }
    internal override bool TouchesCircle(Vector2 c, float r) => (WorldCenter - c).magnitude <= WorldRadius + r;
}

public struct JointMotor2D
{
    public float motorSpeed;
    public float maxMotorTorque;
}

public class HingeJoint2D : Behaviour
{
    public Vector2 connectedAnchor;
    public bool useMotor;
    public JointMotor2D motor;
}

public struct ContactPoint2D
{
    public Vector2 point;
}

public class Collision2D
{
    public GameObject gameObject;
    public ContactPoint2D[] contacts;
    public Vector2 relativeVelocity;
}

public struct RaycastHit2D { }

public static class Physics2D
{
    static HashSet<(int, int)> touching = new();
    internal static void ResetContacts() => touching.Clear();

    static bool Live(Collider2D c) => !c.destroyed && c.enabled && c.gameObject.activeInHierarchy;

    // The first live collider on a layer in the mask that the circle touches (triggers included).
    public static Collider2D OverlapCircle(Vector2 point, float radius, int layerMask)
    {
        foreach (var c in Engine.colliders.ToArray())
            if (Live(c) && (layerMask & (1 << c.gameObject.layer)) != 0 && c.TouchesCircle(point, radius)) return c;
        return null;
    }
    /// <summary>
    /// Always returns an empty hit in this stub, whatever the arguments, unlike Unity, which casts
    /// the ray against the colliders on the masked layers.
    /// </summary>
    public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask) => new RaycastHit2D();

    internal static void Step(float dt)
    {
        foreach (var rb in Engine.bodies.ToArray())
        {
            if (rb.destroyed || !rb.gameObject.activeInHierarchy) continue;
            var t = rb.transform;
            if (rb.velocity.x != 0 || rb.velocity.y != 0) t.position += (Vector3)(rb.velocity * dt);
            if (!rb.fixedAngle && rb.angularVelocity != 0) t.rotation = Quaternion.Euler(0, 0, rb.angularVelocity * dt) * t.rotation;
        }

        var live = Engine.colliders.Where(Live).Select(c => (c, rb: c.attachedRigidbody, b: c.bounds)).ToArray();
        var now = new HashSet<(int, int)>();
        var events = new List<(Collider2D a, Rigidbody2D ra, Collider2D b, Rigidbody2D rbB, Bounds ba, Bounds bb, bool enter)>();
        for (int i = 0; i < live.Length; i++)
            for (int k = i + 1; k < live.Length; k++)
            {
                var (a, ra, ba) = live[i];
                var (b, rbB, bb) = live[k];
                if (ra == null && rbB == null) continue;
                if (ra != null && ReferenceEquals(ra, rbB)) continue;
                if (ba.min.x >= bb.max.x || bb.min.x >= ba.max.x || ba.min.y >= bb.max.y || bb.min.y >= ba.max.y) continue;
                var key = (a.id, b.id);
                now.Add(key);
                events.Add((a, ra, b, rbB, ba, bb, !touching.Contains(key)));
            }
        touching = now;

        foreach (var e in events)
        {
            bool trigger = e.a.isTrigger || e.b.isTrigger;
            var point = new Vector2((Math.Max(e.ba.min.x, e.bb.min.x) + Math.Min(e.ba.max.x, e.bb.max.x)) / 2,
                                    (Math.Max(e.ba.min.y, e.bb.min.y) + Math.Min(e.ba.max.y, e.bb.max.y)) / 2);
            Vector2 va = e.ra != null ? e.ra.velocity : Vector2.zero, vb = e.rbB != null ? e.rbB.velocity : Vector2.zero;
            string msg = (trigger ? "OnTrigger" : "OnCollision") + (e.enter ? "Enter2D" : "Stay2D");
            Deliver(e.a, e.ra, msg, trigger ? e.b : Hit(e.b, e.rbB, point, vb - va));
            Deliver(e.b, e.rbB, msg, trigger ? e.a : Hit(e.a, e.ra, point, va - vb));
        }
    }

    static Collision2D Hit(Collider2D other, Rigidbody2D otherBody, Vector2 point, Vector2 relative) => new Collision2D
    {
        gameObject = otherBody != null ? otherBody.gameObject : other.gameObject,
        contacts = new[] { new ContactPoint2D { point = point } },
        relativeVelocity = relative,
    };

    // To the scripts on the collider's object and, when the body sits on a parent, on the body's object.
    static void Deliver(Collider2D self, Rigidbody2D body, string msg, object arg)
    {
        if (self.destroyed || !self.gameObject.activeInHierarchy) return;
        Send(self.gameObject, msg, arg);
        if (body != null && !ReferenceEquals(body.gameObject, self.gameObject) && body.gameObject.activeInHierarchy) Send(body.gameObject, msg, arg);
    }
    static void Send(GameObject go, string msg, object arg)
    {
        foreach (var c in go.components.ToArray())
            if (c is MonoBehaviour mb && !mb.destroyed) Engine.Call(mb, msg, arg, true);
    }
}
