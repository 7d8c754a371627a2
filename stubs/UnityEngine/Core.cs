// Stand-in for UnityEngine's object model: Object, GameObject, Component, Behaviour, MonoBehaviour.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
  /// <summary>Base of every engine object; a destroyed object compares equal to null.</summary>
  public class Object
  {
    static int _nextId;
    readonly int _id = ++_nextId;
    string _name;
    internal bool Destroyed;

    public string name
    {
      get { return this is Component c ? c.gameObject.name : _name; }
      set { if (this is Component c) c.gameObject.name = value; else _name = value; }
    }

    public int GetInstanceID() { return _id; }

    static bool Alive(Object o) { return !ReferenceEquals(o, null) && !o.Destroyed; }

    public static bool operator ==(Object a, Object b)
    {
      if (ReferenceEquals(a, null) || ReferenceEquals(b, null) || a.Destroyed || b.Destroyed)
        return !Alive(a) && !Alive(b);
      return ReferenceEquals(a, b);
    }

    public static bool operator !=(Object a, Object b) { return !(a == b); }

    public static implicit operator bool(Object exists) { return Alive(exists); }

    public override bool Equals(object other) { return (other == null || other is Object) && this == (Object)other; }

    public override int GetHashCode() { return _id; }

    /// <summary>Clones the object's whole GameObject tree (see Cloner) and returns the matching copy.</summary>
    public static T Instantiate<T>(T original) where T : Object { return Cloner.Clone(original); }

    /// <summary>Destroys at the end of the frame: OnDisable, OnDestroy, then the object reads as null.</summary>
    public static void Destroy(Object obj)
    {
      if (obj != null) PlayerLoop.QueueDestroy(obj);
    }

    /// <summary>Active components of the type in hierarchy order (the player finds views with it).</summary>
    public static Object[] FindObjectsOfType(Type type)
    {
      var found = new List<Object>();
      foreach (var go in GameObject.Roots())
        foreach (var c in go.GetComponentsInChildren(type, false)) found.Add(c);
      return found.ToArray();
    }
  }

  /// <summary>A scene node: name, tag, active state, components and a Transform.</summary>
  public sealed class GameObject : Object
  {
    static readonly List<GameObject> _all = new List<GameObject>();
    internal readonly List<Component> Components = new List<Component>();
    bool _activeSelf = true;

    public GameObject(string name)
    {
      this.name = name;
      tag = "Untagged";
      Attach(new RectTransform());
      _all.Add(this);
    }

    public Transform transform { get { return (Transform)Components[0]; } }
    public GameObject gameObject { get { return this; } }
    public string tag { get; set; }
    public bool activeSelf { get { return _activeSelf; } }

    public bool activeInHierarchy
    {
      get { return _activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
    }

    internal static List<GameObject> All { get { return _all; } }

    internal static IEnumerable<GameObject> Roots()
    {
      foreach (var go in _all.ToArray())
        if (go.transform.parent == null) yield return go;
    }

    /// <summary>Sets activeSelf; objects that become active get Awake/OnEnable, inactive ones OnDisable and lose their coroutines.</summary>
    public void SetActive(bool value)
    {
      if (value == _activeSelf) return;
      bool before = activeInHierarchy;
      _activeSelf = value;
      PlayerLoop.ActiveChanged(this, before);
    }

    /// <summary>Adds a component; on an active object it gets Awake and OnEnable at once.</summary>
    public Component AddComponent(Type type)
    {
      var c = (Component)Activator.CreateInstance(type, true);
      Attach(c);
      if (c is MonoBehaviour mb && activeInHierarchy) PlayerLoop.Activate(mb);
      return c;
    }

    public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

    internal void Attach(Component c)
    {
      c.Owner = this;
      Components.Add(c);
      PlayerLoop.Register(c);
    }

    public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

    public Component GetComponent(Type type)
    {
      foreach (var c in Components)
        if (type.IsInstanceOfType(c) && !c.Destroyed) return c;
      return null;
    }

    public Component GetComponentInParent(Type type)
    {
      for (var t = transform; t != null; t = t.parent)
      {
        if (!t.gameObject.activeInHierarchy) continue;
        var c = t.gameObject.GetComponent(type);
        if (c != null) return c;
      }
      return null;
    }

    internal void CollectInChildren(Type type, bool includeInactive, List<Component> into, bool firstOnly)
    {
      if (!includeInactive && !activeInHierarchy) return;
      foreach (var c in Components)
        if (type.IsInstanceOfType(c) && !c.Destroyed) { into.Add(c); if (firstOnly) return; }
      foreach (var child in transform.Children.ToArray())
      {
        child.gameObject.CollectInChildren(type, includeInactive, into, firstOnly);
        if (firstOnly && into.Count > 0) return;
      }
    }

    internal Component[] GetComponentsInChildren(Type type, bool includeInactive)
    {
      var list = new List<Component>();
      CollectInChildren(type, includeInactive, list, false);
      return list.ToArray();
    }

    /// <summary>First active GameObject with that name.</summary>
    public static GameObject Find(string name)
    {
      foreach (var go in _all)
        if (go.name == name && go.activeInHierarchy) return go;
      return null;
    }

    public static GameObject FindGameObjectWithTag(string tag)
    {
      foreach (var go in _all)
        if (go.tag == tag && go.activeInHierarchy) return go;
      return null;
    }

    internal void SetActiveQuiet(bool value) { _activeSelf = value; }

    internal void Forget() { _all.Remove(this); }
  }

  /// <summary>Something attached to a GameObject.</summary>
  public class Component : Object
  {
    internal GameObject Owner;

    public GameObject gameObject { get { return Owner; } }
    public Transform transform { get { return Owner.transform; } }
    public string tag { get { return Owner.tag; } set { Owner.tag = value; } }

    public T GetComponent<T>() { return Owner.GetComponent<T>(); }
    public Component GetComponent(Type type) { return Owner.GetComponent(type); }

    /// <summary>Self first, then active children depth first.</summary>
    public T GetComponentInChildren<T>()
    {
      var list = new List<Component>();
      Owner.CollectInChildren(typeof(T), false, list, true);
      return list.Count > 0 ? (T)(object)list[0] : default(T);
    }

    public T[] GetComponentsInChildren<T>()
    {
      return Array.ConvertAll(Owner.GetComponentsInChildren(typeof(T), false), c => (T)(object)c);
    }

    public T GetComponentInParent<T>() { return (T)(object)Owner.GetComponentInParent(typeof(T)); }
  }

  /// <summary>A component that can be enabled and disabled.</summary>
  public class Behaviour : Component
  {
    bool _enabled = true;

    public bool enabled
    {
      get { return _enabled; }
      set
      {
        if (_enabled == value) return;
        _enabled = value;
        if (this is MonoBehaviour mb && Owner != null && Owner.activeInHierarchy)
          PlayerLoop.Send(mb, value ? "OnEnable" : "OnDisable");
      }
    }

    public bool isActiveAndEnabled { get { return _enabled && Owner != null && Owner.activeInHierarchy; } }
  }

  /// <summary>Script base: lifecycle messages by name (see PlayerLoop), coroutines and Invoke.</summary>
  public class MonoBehaviour : Behaviour
  {
    internal bool Awoken, Started;

    /// <summary>Runs the routine up to its first yield now, then once per frame after Update; refused on an inactive object.</summary>
    public Coroutine StartCoroutine(IEnumerator routine)
    {
      if (Owner == null || !Owner.activeInHierarchy)
      {
        Debug.LogWarning("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
        return null;
      }
      return PlayerLoop.StartCoroutine(this, routine);
    }

    public void StopCoroutine(Coroutine routine)
    {
      if (routine != null) routine.Stopped = true;
    }

    public void StopAllCoroutines() { PlayerLoop.StopCoroutines(this); }

    /// <summary>Calls the named parameterless method (private base ones too) after time seconds of scaled time.</summary>
    public void Invoke(string methodName, float time) { PlayerLoop.AddInvoke(this, methodName, time); }
  }

  /// <summary>Handle of a running coroutine.</summary>
  public sealed class Coroutine
  {
    internal MonoBehaviour Owner;
    internal readonly Stack<IEnumerator> Stack = new Stack<IEnumerator>();
    internal bool Stopped, Done;
    internal double ScaledUntil, RealUntil;
    internal Coroutine WaitFor;
    internal int LastFrame;
  }

  /// <summary>Suspends a coroutine for the given seconds of scaled time.</summary>
  public sealed class WaitForSeconds
  {
    internal readonly float Seconds;
    public WaitForSeconds(float seconds) { Seconds = seconds; }
  }

  /// <summary>Suspends a coroutine for the given seconds of unscaled time.</summary>
  public sealed class WaitForSecondsRealtime
  {
    internal readonly float Seconds;
    public WaitForSecondsRealtime(float time) { Seconds = time; }
  }

  /// <summary>Inspector header; no effect here.</summary>
  [AttributeUsage(AttributeTargets.Field)]
  public class HeaderAttribute : Attribute
  {
    public HeaderAttribute(string header) { }
  }
}
