// Stands in for Unity's engine: vectors, the z rotation, colours, Mathf, Random, Rect and Bounds.
using System;

namespace UnityEngine;

public struct Vector2
{
    public float x, y;

    public Vector2(float x, float y)
    {
        this.x = x;
        this.y = y;
    }

    public static Vector2 zero => new Vector2(0, 0);

    public static Vector2 one => new Vector2(1, 1);

    public float sqrMagnitude => x * x + y * y;

    public float magnitude => (float)Math.Sqrt(x * x + y * y);

    public Vector2 normalized
    {
        get
        {
            float m = magnitude;
            return m > 1e-5f ? this / m : zero;
        }
    }

    public static Vector2 Lerp(Vector2 a, Vector2 b, float t)
    {
        t = Mathf.Clamp(t, 0, 1);
        return a + (b - a) * t;
    }

    public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);

    public static Vector2 operator -(Vector2 a, Vector2 b) => new Vector2(a.x - b.x, a.y - b.y);

    public static Vector2 operator -(Vector2 a) => new Vector2(-a.x, -a.y);

    public static Vector2 operator *(Vector2 a, float d) => new Vector2(a.x * d, a.y * d);

    public static Vector2 operator /(Vector2 a, float d) => new Vector2(a.x / d, a.y / d);

    public static bool operator ==(Vector2 a, Vector2 b) => (a - b).sqrMagnitude < 1e-10f;

    public static bool operator !=(Vector2 a, Vector2 b) => !(a == b);

    public override bool Equals(object other) => other is Vector2 v && this == v;

    public override int GetHashCode() => (x, y).GetHashCode();

    public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0);

    public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
}

public struct Vector3
{
    public float x, y, z;

    public Vector3(float x, float y, float z)
    {
        this.x = x;
        this.y = y;
        this.z = z;
    }

    public Vector3(float x, float y)
    {
        this.x = x;
        this.y = y;
        z = 0;
    }

    public static Vector3 zero => new Vector3(0, 0, 0);

    public static Vector3 one => new Vector3(1, 1, 1);

    public float sqrMagnitude => x * x + y * y + z * z;

    public float magnitude => (float)Math.Sqrt(sqrMagnitude);

    public Vector3 normalized
    {
        get
        {
            float m = magnitude;
            return m > 1e-5f ? this / m : zero;
        }
    }

    public void Normalize() => this = normalized;

    public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;

    public static Vector3 MoveTowards(Vector3 current, Vector3 target, float maxDistanceDelta)
    {
        Vector3 d = target - current;
        float m = d.magnitude;
        return m <= maxDistanceDelta || m == 0 ? target : current + d / m * maxDistanceDelta;
    }

    public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);

    public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);

    public static Vector3 operator -(Vector3 a) => new Vector3(-a.x, -a.y, -a.z);

    public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);

    public static Vector3 operator /(Vector3 a, float d) => new Vector3(a.x / d, a.y / d, a.z / d);

    // Equal within Unity's tolerance (a difference of squared length under 1e-10).
    public static bool operator ==(Vector3 a, Vector3 b) => (a - b).sqrMagnitude < 1e-10f;

    public static bool operator !=(Vector3 a, Vector3 b) => !(a == b);

    public override bool Equals(object other) => other is Vector3 v && this == v;

    public override int GetHashCode() => (x, y, z).GetHashCode();
}

/// <summary>
/// A rotation about z, the only axis a 2D game turns on.
/// </summary>
public struct Quaternion
{
    internal float angle;

    internal Quaternion(float angle)
    {
        this.angle = angle;
    }

    public static Quaternion identity => new Quaternion(0);

    // z in 0..360.
    public Vector3 eulerAngles
    {
        get
        {
            float z = angle % 360f;
            return new Vector3(0, 0, z < 0 ? z + 360f : z);
        }
    }
}

public struct Color
{
    public float r, g, b, a;

    public Color(float r, float g, float b, float a = 1f)
    {
        this.r = r;
        this.g = g;
        this.b = b;
        this.a = a;
    }

    public static Color white => new Color(1, 1, 1);

    public static Color gray => new Color(0.5f, 0.5f, 0.5f);

    public static Color red => new Color(1, 0, 0);

    public static Color cyan => new Color(0, 1, 1);
}

public struct Rect
{
    public float x, y, width, height;

    public Rect(float x, float y, float width, float height)
    {
        this.x = x;
        this.y = y;
        this.width = width;
        this.height = height;
    }
}

public struct Bounds
{
    public Vector3 center, extents;

    public Bounds(Vector3 center, Vector3 size)
    {
        this.center = center;
        extents = size / 2;
    }

    public Vector3 ClosestPoint(Vector3 point)
    {
        return new Vector3(Mathf.Clamp(point.x, center.x - extents.x, center.x + extents.x),
            Mathf.Clamp(point.y, center.y - extents.y, center.y + extents.y),
            Mathf.Clamp(point.z, center.z - extents.z, center.z + extents.z));
    }
}

public static class Mathf
{
    public const float Rad2Deg = (float)(180 / Math.PI);

    public static float Abs(float f) => Math.Abs(f);

    public static float Sin(float f) => (float)Math.Sin(f);

    public static float Atan2(float y, float x) => (float)Math.Atan2(y, x);

    public static float Clamp(float value, float min, float max) => value < min ? min : value > max ? max : value;

    public static int Clamp(int value, int min, int max) => value < min ? min : value > max ? max : value;

    public static int RoundToInt(float f) => (int)Math.Round(f);

    static readonly int[] perm = Permutation();

    // A fixed shuffle of 0..255, repeated once so that perm[i + 1] needs no wrap.
    static int[] Permutation()
    {
        var p = new int[512];
        uint s = 1;
        for (var i = 0; i < 256; i++)
        {
            p[i] = i;
        }
        for (var i = 255; i > 0; i--)
        {
            s = s * 1664525 + 1013904223;
            var j = (int)((s >> 8) % (uint)(i + 1));
            (p[i], p[j]) = (p[j], p[i]);
        }
        Array.Copy(p, 0, p, 256, 256);
        return p;
    }

    /// <summary>
    /// 2D gradient (Perlin) noise mapped to 0..1; it is 0.5 at every integer point.
    /// </summary>
    public static float PerlinNoise(float x, float y)
    {
        int xi = (int)Math.Floor(x), yi = (int)Math.Floor(y);
        float xf = x - xi, yf = y - yi, u = Fade(xf), v = Fade(yf);
        int a = perm[xi & 255] + (yi & 255), b = perm[(xi & 255) + 1] + (yi & 255);
        float bottom = Lerp(Grad(perm[a], xf, yf), Grad(perm[b], xf - 1, yf), u);
        float top = Lerp(Grad(perm[a + 1], xf, yf - 1), Grad(perm[b + 1], xf - 1, yf - 1), u);
        return (Lerp(bottom, top, v) + 1) / 2;
    }

    static float Fade(float t) => t * t * t * (t * (t * 6 - 15) + 10);

    static float Lerp(float a, float b, float t) => a + (b - a) * t;

    // One of the four diagonal gradients, dotted with the offset.
    static float Grad(int hash, float x, float y) => ((hash & 1) == 0 ? x : -x) + ((hash & 2) == 0 ? y : -y);
}

public static class Random
{
    static System.Random random = new System.Random();

    public static int seed
    {
        set { random = new System.Random(value); }
    }

    public static float value => (float)random.NextDouble();

    // The maximum is excluded.
    public static int Range(int min, int max) => max > min ? random.Next(min, max) : min;

    /// <summary>
    /// This never returns max, unlike Unity, whose float Range includes both ends.
    /// </summary>
    public static float Range(float min, float max) => min + (float)random.NextDouble() * (max - min);

    public static Vector2 insideUnitCircle
    {
        get
        {
            double a = random.NextDouble() * 2 * Math.PI, r = Math.Sqrt(random.NextDouble());
            return new Vector2((float)(r * Math.Cos(a)), (float)(r * Math.Sin(a)));
        }
    }

    public static Vector3 insideUnitSphere
    {
        get
        {
            while (true)
            {
                var v = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f));
                if (v.sqrMagnitude <= 1)
                {
                    return v;
                }
            }
        }
    }
}
