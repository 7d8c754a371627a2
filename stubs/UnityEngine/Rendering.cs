// Stand-in for UnityEngine's rendering side: orthographic Camera, Renderer, SpriteRenderer, Gizmos, LayerMask.
using System.Collections.Generic;

namespace UnityEngine
{
  /// <summary>Orthographic camera looking along its transform's z axis over the fixed Screen.</summary>
  public class Camera : Behaviour
  {
    const float NearClipPlane = 0.3f;

    /// <summary>Half the view height in world units.</summary>
    public float orthographicSize { get; set; } = 5f;
    public int cullingMask { get; set; } = -1;
    public float aspect { get { return (float)Screen.width / Screen.height; } }

    /// <summary>The enabled camera on an active GameObject tagged "MainCamera".</summary>
    public static Camera main
    {
      get
      {
        foreach (var go in GameObject.All)
          if (go.tag == "MainCamera" && go.activeInHierarchy && go.GetComponent<Camera>() is Camera c && c.enabled) return c;
        return null;
      }
    }

    public Vector3 ViewportToWorldPoint(Vector3 position)
    {
      var local = new Vector3((position.x - 0.5f) * 2f * orthographicSize * aspect, (position.y - 0.5f) * 2f * orthographicSize, position.z);
      return transform.position + transform.rotation * local;
    }

    public Vector3 WorldToViewportPoint(Vector3 position)
    {
      Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
      return new Vector3(local.x / (2f * orthographicSize * aspect) + 0.5f, local.y / (2f * orthographicSize) + 0.5f, local.z);
    }

    public Vector3 ScreenToWorldPoint(Vector3 position)
    {
      return ViewportToWorldPoint(new Vector3(position.x / Screen.width, position.y / Screen.height, position.z));
    }

    /// <summary>A ray from the near plane at that screen point, along the view direction.</summary>
    public Ray ScreenPointToRay(Vector3 pos)
    {
      return new Ray(ScreenToWorldPoint(new Vector3(pos.x, pos.y, NearClipPlane)), transform.rotation * Vector3.forward);
    }
  }

  public class Renderer : Component
  {
    public int sortingOrder { get; set; }
  }

  public class SpriteRenderer : Renderer
  {
    public Sprite sprite { get; set; }
  }

  /// <summary>Editor drawing; nothing is drawn here.</summary>
  public static class Gizmos
  {
    public static Color color { get; set; }
    public static void DrawWireSphere(Vector3 center, float radius) { }
  }

  /// <summary>Layer numbers: Unity's built-in ones, then one per new name from 8 up.</summary>
  public struct LayerMask
  {
    static readonly Dictionary<string, int> _layers = new Dictionary<string, int>
    {
      { "Default", 0 }, { "TransparentFX", 1 }, { "Ignore Raycast", 2 }, { "Water", 4 }, { "UI", 5 }
    };

    public static int NameToLayer(string layerName)
    {
      if (!_layers.TryGetValue(layerName, out int layer)) _layers[layerName] = layer = 8 + _layers.Count - 5;
      return layer;
    }
  }
}
