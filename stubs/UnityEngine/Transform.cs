// Stand-in for UnityEngine's Transform and RectTransform (parent/child tree, local and world space).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
  public enum Space { World = 0, Self = 1 }

  /// <summary>Position, rotation and scale of a GameObject, relative to its parent.</summary>
  public class Transform : Component, IEnumerable
  {
    internal readonly List<Transform> Children = new List<Transform>();
    Transform _parent;
    internal Quaternion LocalRotation = Quaternion.identity;

    public Vector3 localPosition { get; set; }
    public Vector3 localScale { get; set; } = Vector3.one;
    public Transform parent { get { return _parent; } }
    public int childCount { get { return Children.Count; } }

    public Vector3 position
    {
      get { return _parent == null ? localPosition : _parent.TransformPoint(localPosition); }
      set { localPosition = _parent == null ? value : _parent.InverseTransformPoint(value); }
    }

    public Quaternion rotation
    {
      get { return _parent == null ? LocalRotation : _parent.rotation * LocalRotation; }
      set { LocalRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value; }
    }

    public Vector3 localEulerAngles
    {
      get { return LocalRotation.eulerAngles; }
      set { LocalRotation = Quaternion.Euler(value.x, value.y, value.z); }
    }

    internal Vector3 lossyScale
    {
      get { return _parent == null ? localScale : Vector3.Scale(_parent.lossyScale, localScale); }
    }

    internal Vector3 TransformPoint(Vector3 p) { return position + rotation * Vector3.Scale(lossyScale, p); }

    public Vector3 InverseTransformPoint(Vector3 p)
    {
      return Vector3.Unscale(Quaternion.Inverse(rotation) * (p - position), lossyScale);
    }

    /// <summary>Moves by translation, in local axes (Space.Self) or world axes.</summary>
    public void Translate(Vector3 translation, Space relativeTo)
    {
      position = position + (relativeTo == Space.World ? translation : rotation * translation);
    }

    public void Translate(Vector3 translation) { Translate(translation, Space.Self); }

    /// <summary>Reparents keeping the world position, rotation and scale.</summary>
    public void SetParent(Transform parent) { SetParent(parent, true); }

    public void SetParent(Transform parent, bool worldPositionStays)
    {
      Vector3 pos = position, scale = lossyScale;
      Quaternion rot = rotation;
      bool wasActive = gameObject.activeInHierarchy;
      SetParentQuiet(parent);
      if (worldPositionStays)
      {
        position = pos;
        rotation = rot;
        localScale = parent == null ? scale : Vector3.Unscale(scale, parent.lossyScale);
      }
      PlayerLoop.ActiveChanged(gameObject, wasActive);
    }

    internal void SetParentQuiet(Transform parent)
    {
      if (parent == (object)_parent) return;
      if (_parent != null) _parent.Children.Remove(this);
      _parent = parent;
      if (parent != null) parent.Children.Add(this);
    }

    public Transform GetChild(int index) { return Children[index]; }

    public void SetAsLastSibling() { SetSiblingIndex(int.MaxValue); }

    /// <summary>
    /// A transform with no parent keeps its place in this stub, while Unity reorders it among the
    /// scene's root objects.
    /// </summary>
    public void SetSiblingIndex(int index)
    {
      if (_parent == null) return;
      var list = _parent.Children;
      list.Remove(this);
      list.Insert(index < 0 ? 0 : index > list.Count ? list.Count : index, this);
    }

    /// <summary>Children by index, like Unity (destroying while iterating is deferred anyway).</summary>
    public IEnumerator GetEnumerator()
    {
      for (int i = 0; i < Children.Count; i++) yield return Children[i];
    }
  }

  /// <summary>UI transform; every GameObject here carries one (anchors centred, so anchoredPosition is localPosition).</summary>
  public sealed class RectTransform : Transform
  {
    public Vector2 anchoredPosition
    {
      get { return new Vector2(localPosition.x, localPosition.y); }
      set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
    }

    public Vector3 anchoredPosition3D { get { return localPosition; } set { localPosition = value; } }

    /// <summary>Unity's default 100 x 100 size; nothing here lays out UI.</summary>
    public Rect rect { get { return new Rect { height = 100f }; } }

    /// <summary>
    /// offsetMin and offsetMax are only stored here and move nothing, while in Unity setting them
    /// changes the anchored position and size.
    /// </summary>
    public Vector2 offsetMin { get; set; }
    public Vector2 offsetMax { get; set; }
  }

  /// <summary>A 2D rectangle.</summary>
  public struct Rect
  {
    public float height { get; internal set; }
  }
}
