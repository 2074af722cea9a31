// Stands in for Unity's engine: 2D physics. Circles and axis-aligned boxes (a box's rotation is ignored)
// in a grid of 4-unit cells, huge ones apart; bodies move by their velocity; trigger messages.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine;

public struct LayerMask
{
    int value;

    public static implicit operator int(LayerMask mask) => mask.value;

    public static implicit operator LayerMask(int value) => new LayerMask { value = value };
}

/// <summary>
/// Unity's RaycastHit2D converts to true when something is hit, but this stub has no such
/// conversion, so a miss shows only as a null collider.
/// </summary>
public struct RaycastHit2D
{
    public Collider2D collider;
    public Vector2 point;
}

public class Collider2D : Behaviour
{
    public bool isTrigger;
    internal int id, stamp, x0, y0, x1, y1;
    internal bool queued, placed, big, circle;
    internal Vector2 center, ext;

    public Bounds bounds
    {
        get
        {
            Physics2D.Sync();
            return new Bounds(center, ext * 2);
        }
    }

    internal override void Added()
    {
        id = ++Physics2D.ids;
        Physics2D.Queue(this);
    }

    internal override void Removed() => Physics2D.Unplace(this);

    internal virtual Vector2 Extent(Vector3 scale) => Vector2.zero;

    // Recomputes the world shape from the transform and moves the collider to its cells.
    internal void Refresh()
    {
        queued = false;
        Vector3 s = transform.lossyScale;
        center = transform.position;
        ext = Extent(new Vector3(Math.Abs(s.x), Math.Abs(s.y), 0));
        int nx0 = Physics2D.Cell(center.x - ext.x), ny0 = Physics2D.Cell(center.y - ext.y);
        int nx1 = Physics2D.Cell(center.x + ext.x), ny1 = Physics2D.Cell(center.y + ext.y);
        bool nbig = (nx1 - nx0 + 1L) * (ny1 - ny0 + 1L) > 64;
        if (placed && nbig == big && (big || nx0 == x0 && ny0 == y0 && nx1 == x1 && ny1 == y1))
        {
            return;
        }
        Physics2D.Unplace(this);
        (x0, y0, x1, y1, big) = (nx0, ny0, nx1, ny1, nbig);
        Physics2D.Place(this);
    }
}

public class CircleCollider2D : Collider2D
{
    [SerializeField]
    float r = 0.5f;

    public CircleCollider2D()
    {
        circle = true;
    }

    public float radius
    {
        get { return r; }
        set
        {
            r = value;
            Physics2D.Queue(this);
        }
    }

    internal override Vector2 Extent(Vector3 scale)
    {
        float e = r * Math.Max(scale.x, scale.y);
        return new Vector2(e, e);
    }
}

public class BoxCollider2D : Collider2D
{
    [SerializeField]
    Vector2 s = Vector2.one;

    public Vector2 size
    {
        get { return s; }
        set
        {
            s = value;
            Physics2D.Queue(this);
        }
    }

    internal override Vector2 Extent(Vector3 scale) => new Vector2(s.x * scale.x / 2, s.y * scale.y / 2);
}

/// <summary>
/// There is no gravity and no collision response, so Simulate moves bodies only by velocity, forces
/// and drag, and they pass through solid colliders; Unity's Rigidbody2D falls under gravity by
/// default and is pushed apart from other colliders.
/// </summary>
public class Rigidbody2D : Component
{
    public Vector2 velocity;
    public bool isKinematic;
    public float mass = 1f;
    public float drag;
    internal Vector2 force;

    public float rotation
    {
        get { return transform.angle; }
        set { transform.angle = value; }
    }

    // As ForceMode2D.Force: applied over the next fixed step.
    public void AddForce(Vector2 force) => this.force += force;

    internal override void Added()
    {
        gameObject.body = this;
        Physics2D.bodies.Add(this);
    }

    internal override void Removed()
    {
        gameObject.body = null;
        Physics2D.bodies.Remove(this);
    }
}

public static class Physics2D
{
    public static bool queriesHitTriggers = true;
    internal static int ids;
    internal static List<Rigidbody2D> bodies = new List<Rigidbody2D>();
    static Dictionary<long, List<Collider2D>> grid = new Dictionary<long, List<Collider2D>>();
    static List<Collider2D> huge = new List<Collider2D>(), queue = new List<Collider2D>(), found = new List<Collider2D>();
    static Dictionary<long, (Collider2D, Collider2D)> pairs = new Dictionary<long, (Collider2D, Collider2D)>();
    static Dictionary<long, (Collider2D, Collider2D)> next = new Dictionary<long, (Collider2D, Collider2D)>();
    static int stamp;
    const int NoIgnoreRaycast = ~4;

    internal static int Cell(float v) => (int)Math.Floor(v / 4);

    static long Key(int x, int y) => ((long)x << 32) ^ (uint)y;

    internal static void Queue(Collider2D c)
    {
        if (!c.queued)
        {
            c.queued = true;
            queue.Add(c);
        }
    }

    internal static void Sync()
    {
        foreach (Collider2D c in queue)
        {
            if (c.destroyed)
            {
                c.queued = false;
            }
            else
            {
                c.Refresh();
            }
        }
        queue.Clear();
    }

    internal static void Place(Collider2D c)
    {
        c.placed = true;
        if (c.big)
        {
            huge.Add(c);
            return;
        }
        for (int x = c.x0; x <= c.x1; x++)
        {
            for (int y = c.y0; y <= c.y1; y++)
            {
                if (!grid.TryGetValue(Key(x, y), out List<Collider2D> cell))
                {
                    grid[Key(x, y)] = cell = new List<Collider2D>();
                }
                cell.Add(c);
            }
        }
    }

    internal static void Unplace(Collider2D c)
    {
        if (!c.placed)
        {
            return;
        }
        c.placed = false;
        if (c.big)
        {
            huge.Remove(c);
            return;
        }
        for (int x = c.x0; x <= c.x1; x++)
        {
            for (int y = c.y0; y <= c.y1; y++)
            {
                grid[Key(x, y)].Remove(c);
            }
        }
    }

    internal static void Clear()
    {
        bodies.Clear();
        grid.Clear();
        huge.Clear();
        queue.Clear();
        pairs.Clear();
    }

    // The colliders whose cells meet the area, each once (enabled or not).
    static List<Collider2D> Near(Vector2 min, Vector2 max)
    {
        Sync();
        stamp++;
        found.Clear();
        found.AddRange(huge);
        for (int x = Cell(min.x), x1 = Cell(max.x); x <= x1; x++)
        {
            for (int y = Cell(min.y), y1 = Cell(max.y); y <= y1; y++)
            {
                if (grid.TryGetValue(Key(x, y), out List<Collider2D> cell))
                {
                    foreach (Collider2D c in cell)
                    {
                        if (c.stamp != stamp)
                        {
                            c.stamp = stamp;
                            found.Add(c);
                        }
                    }
                }
            }
        }
        return found;
    }

    static bool Usable(Collider2D c) => c.enabled && !c.destroyed && c.gameObject.activeInHierarchy;

    static bool Hits(Collider2D c, int layerMask) => (layerMask & 1 << c.gameObject.layer) != 0 && (queriesHitTriggers || !c.isTrigger) && Usable(c);

    // Two shapes, each a circle (extent x is the radius) or a box (half extents), touching or overlapping.
    static bool Overlap(bool circleA, Vector2 a, Vector2 extA, bool circleB, Vector2 b, Vector2 extB)
    {
        if (circleA && circleB)
        {
            float r = extA.x + extB.x;
            return (a - b).sqrMagnitude <= r * r;
        }
        if (circleA)
        {
            return Overlap(circleB, b, extB, circleA, a, extA);
        }
        float dx = Math.Max(Math.Abs(b.x - a.x) - extA.x, 0), dy = Math.Max(Math.Abs(b.y - a.y) - extA.y, 0);
        return circleB ? dx * dx + dy * dy <= extB.x * extB.x : dx <= extB.x && dy <= extB.y;
    }

    /// <summary>
    /// The angle is ignored, so the query box is always axis-aligned, whereas Unity rotates it by
    /// angle degrees.
    /// </summary>
    public static Collider2D OverlapBox(Vector2 point, Vector2 size, float angle, int layerMask = NoIgnoreRaycast)
    {
        Vector2 e = size / 2;
        foreach (Collider2D c in Near(point - e, point + e))
        {
            if (Hits(c, layerMask) && Overlap(false, point, e, c.circle, c.center, c.ext))
            {
                return c;
            }
        }
        return null;
    }

    public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask = NoIgnoreRaycast)
    {
        var e = new Vector2(radius, radius);
        var list = new List<Collider2D>();
        foreach (Collider2D c in Near(point - e, point + e))
        {
            if (Hits(c, layerMask) && Overlap(true, point, e, c.circle, c.center, c.ext))
            {
                list.Add(c);
            }
        }
        return list.ToArray();
    }

    public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask = NoIgnoreRaycast)
    {
        Vector2 d = direction.normalized, end = origin + d * distance;
        var hit = new RaycastHit2D();
        float best = float.PositiveInfinity;
        var min = new Vector2(Math.Min(origin.x, end.x), Math.Min(origin.y, end.y));
        foreach (Collider2D c in Near(min, min + new Vector2(Math.Abs(end.x - origin.x), Math.Abs(end.y - origin.y))))
        {
            float t = Hits(c, layerMask) ? Enter(c, origin, d) : -1;
            if (t >= 0 && t <= distance && t < best)
            {
                best = t;
                hit.collider = c;
                hit.point = origin + d * t;
            }
        }
        return hit;
    }

    // How far along the ray it enters the shape: 0 from inside, -1 when it misses.
    static float Enter(Collider2D c, Vector2 o, Vector2 d)
    {
        if (c.circle)
        {
            Vector2 m = o - c.center;
            float b = m.x * d.x + m.y * d.y, q = m.sqrMagnitude - c.ext.x * c.ext.x, disc = b * b - q;
            return q <= 0 ? 0 : b > 0 || disc < 0 ? -1 : -b - (float)Math.Sqrt(disc);
        }
        float near = 0, far = float.PositiveInfinity;
        bool inX = Slab(o.x, d.x, c.center.x - c.ext.x, c.center.x + c.ext.x, ref near, ref far);
        bool inY = Slab(o.y, d.y, c.center.y - c.ext.y, c.center.y + c.ext.y, ref near, ref far);
        return inX && inY && near <= far ? near : -1;
    }

    static bool Slab(float o, float d, float lo, float hi, ref float near, ref float far)
    {
        if (Math.Abs(d) < 1e-9f)
        {
            return o >= lo && o <= hi;
        }
        float t1 = (lo - o) / d, t2 = (hi - o) / d;
        near = Math.Max(near, Math.Min(t1, t2));
        far = Math.Min(far, Math.Max(t1, t2));
        return true;
    }

    /// <summary>
    /// One fixed step: bodies move (forces, drag, velocity), then OnTriggerEnter2D, Stay2D and Exit2D go to
    /// both objects of every pair of enabled colliders on active objects, one with a body, one a trigger.
    /// </summary>
    internal static void Simulate()
    {
        const float dt = 0.02f;
        foreach (Rigidbody2D b in bodies)
        {
            if (!b.gameObject.activeInHierarchy)
            {
                continue;
            }
            if (!b.isKinematic)
            {
                b.velocity = (b.velocity + b.force * (dt / b.mass)) * (1 / (1 + dt * b.drag));
            }
            b.force = Vector2.zero;
            if (b.velocity.x != 0 || b.velocity.y != 0)
            {
                b.transform.position += (Vector3)(b.velocity * dt);
            }
        }
        next.Clear();
        foreach (Rigidbody2D b in bodies)
        {
            if (!b.gameObject.activeInHierarchy)
            {
                continue;
            }
            foreach (Component comp in b.gameObject.components)
            {
                if (!(comp is Collider2D a) || !a.enabled)
                {
                    continue;
                }
                foreach (Collider2D c in Near(a.center - a.ext, a.center + a.ext))
                {
                    if (c.gameObject != b.gameObject && (a.isTrigger || c.isTrigger) && Usable(c) &&
                        Overlap(a.circle, a.center, a.ext, c.circle, c.center, c.ext))
                    {
                        next.TryAdd(a.id < c.id ? ((long)a.id << 32) | (uint)c.id : ((long)c.id << 32) | (uint)a.id, (a, c));
                    }
                }
            }
        }
        // Only trigger messages are sent here, whereas Unity also sends OnCollisionEnter2D, Stay2D
        // and Exit2D for touching solid colliders.
        foreach (var p in pairs)
        {
            if (!next.ContainsKey(p.Key))
            {
                Message(p.Value, i => i.exit);
            }
        }
        foreach (var p in next)
        {
            Message(p.Value, pairs.ContainsKey(p.Key) ? i => i.stay : i => i.enter);
        }
        (pairs, next) = (next, pairs);
    }

    static void Message((Collider2D a, Collider2D b) pair, Func<Engine.Info, MethodInfo> pick)
    {
        Tell(pair.a.gameObject, pair.b, pick);
        Tell(pair.b.gameObject, pair.a, pick);
    }

    static void Tell(GameObject go, Collider2D other, Func<Engine.Info, MethodInfo> pick)
    {
        if (go.destroyed || !go.activeInHierarchy)
        {
            return;
        }
        for (var i = 0; i < go.components.Count; i++)
        {
            if (go.components[i] is MonoBehaviour m && pick(m.info) != null)
            {
                Engine.Send(m, pick(m.info), other);
            }
        }
    }
}
