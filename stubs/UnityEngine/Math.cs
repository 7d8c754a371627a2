// Stand-in for UnityEngine's math types: Vector2, Vector3, Quaternion, Color, Color32, Mathf, Random.
using System;

namespace UnityEngine
{
  public struct Vector2
  {
    public float x, y;

    public Vector2(float x, float y) { this.x = x; this.y = y; }

    public static Vector2 zero { get { return new Vector2(0f, 0f); } }
  }

  public struct Vector3
  {
    public float x, y, z;

    public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
    public Vector3(float x, float y) : this(x, y, 0f) { }

    public static Vector3 zero { get { return new Vector3(0f, 0f, 0f); } }
    public static Vector3 one { get { return new Vector3(1f, 1f, 1f); } }
    public static Vector3 forward { get { return new Vector3(0f, 0f, 1f); } }
    /// <summary>
    /// Internal here, while Unity's Vector3.up and Vector3.right are public, so game code cannot
    /// use them through this stub.
    /// </summary>
    internal static Vector3 up { get { return new Vector3(0f, 1f, 0f); } }
    internal static Vector3 right { get { return new Vector3(1f, 0f, 0f); } }

    public float magnitude { get { return (float)Math.Sqrt(x * x + y * y + z * z); } }

    /// <summary>Unit vector; a (near) zero vector gives zero.</summary>
    public Vector3 normalized
    {
      get
      {
        float m = magnitude;
        return m > 1E-05f ? this / m : zero;
      }
    }

    public static float Distance(Vector3 a, Vector3 b) { return (a - b).magnitude; }

    internal static Vector3 Scale(Vector3 a, Vector3 b) { return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z); }

    internal static Vector3 Unscale(Vector3 a, Vector3 b)
    {
      return new Vector3(b.x == 0f ? 0f : a.x / b.x, b.y == 0f ? 0f : a.y / b.y, b.z == 0f ? 0f : a.z / b.z);
    }

    internal static Vector3 Cross(Vector3 a, Vector3 b)
    {
      return new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
    }

    public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
    public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
    public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
    public static Vector3 operator /(Vector3 a, float d) { return new Vector3(a.x / d, a.y / d, a.z / d); }
  }

  /// <summary>Rotation; Euler angles in Unity's order (z, then x, then y), degrees in [0, 360).</summary>
  public struct Quaternion
  {
    public float x, y, z, w;

    public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }

    /// <summary>
    /// identity is internal here, as are Euler and Inverse below, though all three are public in
    /// Unity.
    /// </summary>
    internal static Quaternion identity { get { return new Quaternion(0f, 0f, 0f, 1f); } }

    public static Quaternion AngleAxis(float angle, Vector3 axis)
    {
      Vector3 n = axis.normalized;
      double half = angle * Mathf.Deg2Rad * 0.5;
      float s = (float)Math.Sin(half);
      return new Quaternion(n.x * s, n.y * s, n.z * s, (float)Math.Cos(half));
    }

    internal static Quaternion Euler(float x, float y, float z)
    {
      return AngleAxis(y, Vector3.up) * AngleAxis(x, Vector3.right) * AngleAxis(z, Vector3.forward);
    }

    /// <summary>Rotation whose z axis points along forward, y axis towards world up.</summary>
    public static Quaternion LookRotation(Vector3 forward)
    {
      Vector3 f = forward.normalized;
      // A zero forward gives identity without the "Look rotation viewing vector is zero" message
      // that Unity logs.
      if (f.magnitude == 0f) return identity;
      Vector3 r = Vector3.Cross(Vector3.up, f).normalized;
      if (r.magnitude == 0f) r = Vector3.right;
      Vector3 u = Vector3.Cross(f, r);
      // Rotation matrix with columns r, u, f.
      float trace = r.x + u.y + f.z;
      if (trace > 0f)
      {
        float s = (float)Math.Sqrt(trace + 1f) * 2f;
        return new Quaternion((u.z - f.y) / s, (f.x - r.z) / s, (r.y - u.x) / s, 0.25f * s);
      }
      if (r.x > u.y && r.x > f.z)
      {
        float s = (float)Math.Sqrt(1f + r.x - u.y - f.z) * 2f;
        return new Quaternion(0.25f * s, (u.x + r.y) / s, (f.x + r.z) / s, (u.z - f.y) / s);
      }
      if (u.y > f.z)
      {
        float s = (float)Math.Sqrt(1f + u.y - r.x - f.z) * 2f;
        return new Quaternion((u.x + r.y) / s, 0.25f * s, (f.y + u.z) / s, (f.x - r.z) / s);
      }
      float t = (float)Math.Sqrt(1f + f.z - r.x - u.y) * 2f;
      return new Quaternion((f.x + r.z) / t, (f.y + u.z) / t, 0.25f * t, (r.y - u.x) / t);
    }

    public Vector3 eulerAngles
    {
      get
      {
        double sx = Math.Clamp(2.0 * (w * x - y * z), -1.0, 1.0);
        double ex = Math.Asin(sx);
        double ey = Math.Atan2(2.0 * (w * y + x * z), 1.0 - 2.0 * (x * x + y * y));
        double ez = Math.Atan2(2.0 * (w * z + x * y), 1.0 - 2.0 * (x * x + z * z));
        return new Vector3(Deg(ex), Deg(ey), Deg(ez));
      }
    }

    static float Deg(double radians)
    {
      double d = radians * 180.0 / Math.PI % 360.0;
      if (d < 0) d += 360.0;
      return d >= 359.9999 || d < 0.0001 ? 0f : (float)d;
    }

    internal static Quaternion Inverse(Quaternion q) { return new Quaternion(-q.x, -q.y, -q.z, q.w); }

    public static Quaternion operator *(Quaternion a, Quaternion b)
    {
      return new Quaternion(
        a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
        a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
        a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
        a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
    }

    public static Vector3 operator *(Quaternion q, Vector3 v)
    {
      var u = new Vector3(q.x, q.y, q.z);
      Vector3 t = Vector3.Cross(u, v) * 2f;
      return v + t * q.w + Vector3.Cross(u, t);
    }
  }

  public struct Color
  {
    public float r, g, b, a;

    public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
    public Color(float r, float g, float b) : this(r, g, b, 1f) { }

    public static Color white { get { return new Color(1f, 1f, 1f, 1f); } }
    public static Color black { get { return new Color(0f, 0f, 0f, 1f); } }
    public static Color red { get { return new Color(1f, 0f, 0f, 1f); } }
    public static Color grey { get { return new Color(0.5f, 0.5f, 0.5f, 1f); } }

    public static implicit operator Color(Color32 c) { return new Color(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f); }
  }

  public struct Color32
  {
    public byte r, g, b, a;

    public Color32(byte r, byte g, byte b, byte a) { this.r = r; this.g = g; this.b = b; this.a = a; }
  }

  public static class Mathf
  {
    public const float Rad2Deg = 57.29578f;
    internal const float Deg2Rad = 0.017453292f;
    public const float Infinity = float.PositiveInfinity;

    public static float Atan2(float y, float x) { return (float)Math.Atan2(y, x); }
    public static float Max(float a, float b) { return a > b ? a : b; }
    public static float Abs(float f) { return Math.Abs(f); }
    public static float Ceil(float f) { return (float)Math.Ceiling(f); }
  }

  /// <summary>Seedable random numbers (InitState), like Unity's global generator.</summary>
  public static class Random
  {
    /// <summary>
    /// NextDouble stays below 1, so value here never returns 1.0, which Unity's Random.value,
    /// inclusive at both ends, can.
    /// </summary>
    static System.Random _rng = new System.Random();

    public static void InitState(int seed) { _rng = new System.Random(seed); }

    /// <summary>A float in [0, 1).</summary>
    public static float value { get { return (float)_rng.NextDouble(); } }

    /// <summary>An int in [min, max); min when max &lt;= min.</summary>
    public static int Range(int min, int max) { return max > min ? _rng.Next(min, max) : min; }
  }
}
