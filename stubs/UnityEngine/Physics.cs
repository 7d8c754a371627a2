// Stand-in for UnityEngine's 3D physics queries over active, enabled BoxColliders (world-axis boxes).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
  public class Collider : Component
  {
    public bool enabled { get; set; } = true;
  }

  /// <summary>A box of size around its transform's position (scaled, rotation ignored).</summary>
  public class BoxCollider : Collider
  {
    /// <summary>
    /// Unity's BoxCollider also has a center offset; this stub has none, so its box is always
    /// centred on the transform position.
    /// </summary>
    public Vector3 size { get; set; } = Vector3.one;

    internal void Bounds(out Vector3 min, out Vector3 max)
    {
      Vector3 c = transform.position, s = Vector3.Scale(transform.lossyScale, size) * 0.5f;
      var h = new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z));
      min = c - h;
      max = c + h;
    }
  }

  public struct Ray
  {
    public Ray(Vector3 origin, Vector3 direction)
    {
      this.origin = origin;
      this.direction = direction.normalized;
    }

    public Vector3 origin { get; }
    public Vector3 direction { get; }
  }

  /// <summary>
  /// Unity's RaycastHit also reports point, normal and more; here only collider, distance and the
  /// transform taken from collider are filled in.
  /// </summary>
  public struct RaycastHit
  {
    public Collider collider { get; internal set; }
    public Transform transform { get { return collider == null ? null : collider.transform; } }
    public float distance { get; internal set; }
  }

  public static class Physics
  {
    static IEnumerable<BoxCollider> Active()
    {
      foreach (var c in PlayerLoop.Colliders.ToArray())
        if (c.enabled && !c.Destroyed && c is BoxCollider box && c.gameObject.activeInHierarchy) yield return box;
    }

    public static Collider[] OverlapSphere(Vector3 position, float radius)
    {
      var hits = new List<Collider>();
      foreach (var box in Active())
      {
        box.Bounds(out var min, out var max);
        var closest = new Vector3(Math.Clamp(position.x, min.x, max.x), Math.Clamp(position.y, min.y, max.y), Math.Clamp(position.z, min.z, max.z));
        if (Vector3.Distance(closest, position) <= radius) hits.Add(box);
      }
      return hits.ToArray();
    }

    public static Collider[] OverlapBox(Vector3 center, Vector3 halfExtents)
    {
      return OverlapBox(center, halfExtents, Quaternion.identity);
    }

    /// <summary>
    /// Every box that overlaps the query box turned by orientation: no axis of either box
    /// separates them (exact for the turns about z that the game makes).
    /// </summary>
    public static Collider[] OverlapBox(Vector3 center, Vector3 halfExtents, Quaternion orientation)
    {
      Vector3[] own = { orientation * Vector3.right, orientation * Vector3.up, orientation * Vector3.forward };
      Vector3[] axes = { own[0], own[1], own[2], Vector3.right, Vector3.up, Vector3.forward };
      float[] extents = { halfExtents.x, halfExtents.y, halfExtents.z };
      var hits = new List<Collider>();
      foreach (var box in Active())
      {
        box.Bounds(out var min, out var max);
        Vector3 half = (max - min) * 0.5f, offset = (min + max) * 0.5f - center;
        bool apart = false;
        foreach (var axis in axes)
        {
          float reach = Math.Abs(half.x * axis.x) + Math.Abs(half.y * axis.y) + Math.Abs(half.z * axis.z);
          for (int i = 0; i < 3; i++) reach += Math.Abs(extents[i] * Dot(own[i], axis));
          apart |= Math.Abs(Dot(offset, axis)) > reach;
        }
        if (!apart) hits.Add(box);
      }
      return hits.ToArray();
    }

    static float Dot(Vector3 a, Vector3 b)
    {
      return a.x * b.x + a.y * b.y + a.z * b.z;
    }

    /// <summary>Every box the ray enters within maxDistance (boxes around the origin are not hit).</summary>
    public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance)
    {
      var hits = new List<RaycastHit>();
      Vector3 d = direction.normalized;
      foreach (var box in Active())
      {
        box.Bounds(out var min, out var max);
        if (Enter(origin, d, min, max, out float t) && t <= maxDistance)
          hits.Add(new RaycastHit { collider = box, distance = t });
      }
      return hits.ToArray();
    }

    /// <summary>The nearest box the ray enters within maxDistance.</summary>
    public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
    {
      hitInfo = default(RaycastHit);
      bool found = false;
      foreach (var hit in RaycastAll(ray.origin, ray.direction, maxDistance))
        if (!found || hit.distance < hitInfo.distance) { hitInfo = hit; found = true; }
      return found;
    }

    /// <summary>Slab test: distance where the ray enters the box, if it does so ahead of the origin.</summary>
    static bool Enter(Vector3 o, Vector3 d, Vector3 min, Vector3 max, out float t)
    {
      float near = float.NegativeInfinity, far = float.PositiveInfinity;
      float[] os = { o.x, o.y, o.z }, ds = { d.x, d.y, d.z }, mins = { min.x, min.y, min.z }, maxs = { max.x, max.y, max.z };
      for (int i = 0; i < 3; i++)
      {
        if (ds[i] == 0f)
        {
          if (os[i] < mins[i] || os[i] > maxs[i]) { t = 0f; return false; }
          continue;
        }
        float a = (mins[i] - os[i]) / ds[i], b = (maxs[i] - os[i]) / ds[i];
        near = Math.Max(near, Math.Min(a, b));
        far = Math.Min(far, Math.Max(a, b));
      }
      t = near;
      return near <= far && near >= 0f;
    }
  }
}
