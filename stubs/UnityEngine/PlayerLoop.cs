// Stand-in for the Unity player's frame loop (UnityEngine has no public equivalent): the player
// program and the tests call RunFrame once per frame; the DOTween and Spine stand-ins hook Tick.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
  public static class PlayerLoop
  {
    /// <summary>Raised once per frame after Update, coroutines and Invoke timers, with Time.deltaTime
    /// and Time.unscaledDeltaTime already set for this frame (tweens, Spine clips).</summary>
    public static event Action Tick;

    /// <summary>Raised by Reset before the scene is torn down (tweens and clips drop their state).</summary>
    public static event Action Resetting;

    /// <summary>Exceptions thrown by game code inside messages, coroutines, Invoke and Tick (logged, as Unity does); Reset clears it.</summary>
    public static readonly List<Exception> Exceptions = new List<Exception>();

    const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
    const float FixedStep = 0.02f;
    static readonly Dictionary<(Type, string), MethodInfo> _methods = new Dictionary<(Type, string), MethodInfo>();
    static readonly List<MonoBehaviour> _behaviours = new List<MonoBehaviour>();
    internal static readonly List<Collider> Colliders = new List<Collider>();
    static readonly List<Coroutine> _coroutines = new List<Coroutine>();
    static readonly List<(MonoBehaviour owner, string method, double due)> _invokes = new List<(MonoBehaviour, string, double)>();
    static readonly List<Object> _toDestroy = new List<Object>();
    static double _scaledTime, _realTime, _fixedAccum;
    static int _frame;

    /// <summary>Runs one frame of the given unscaled length; scaled time is deltaTime * Time.timeScale.</summary>
    public static void RunFrame(float deltaTime)
    {
      _frame++;
      Time.unscaledDeltaTime = deltaTime;
      // Unity caps Time.deltaTime at Time.maximumDeltaTime, but here any frame length passes
      // through unchanged, scaled only by timeScale.
      Time.deltaTime = deltaTime * Time.timeScale;
      _realTime += deltaTime;
      _scaledTime += Time.deltaTime;
      Time.time = (float)_scaledTime;
      Input.BeginFrame();

      foreach (var b in _behaviours.ToArray())
        if (!b.Started && !b.Destroyed && b.isActiveAndEnabled) { b.Started = true; Send(b, "Start"); }
      // The fixed step is FixedStep's 0.02 s and cannot be changed, and nothing caps a long frame:
      // RunFrame(0.1f) at timeScale 1 runs five FixedUpdate passes. Between passes, unlike Unity,
      // no physics is simulated and no trigger or collision messages are sent.
      for (_fixedAccum += Time.deltaTime; _fixedAccum >= FixedStep; _fixedAccum -= FixedStep)
        foreach (var b in _behaviours.ToArray())
          if (b.Started && !b.Destroyed && b.isActiveAndEnabled) Send(b, "FixedUpdate");
      // Only Update is sent here; Unity's LateUpdate and rendering messages are never sent by this
      // loop.
      foreach (var b in _behaviours.ToArray())
        if (b.Started && !b.Destroyed && b.isActiveAndEnabled) Send(b, "Update");

      RunInvokes();
      foreach (var c in _coroutines.ToArray())
        if (!c.Stopped && !c.Done && c.LastFrame != _frame && c.ScaledUntil <= _scaledTime && c.RealUntil <= _realTime
            && (c.WaitFor == null || c.WaitFor.Done || c.WaitFor.Stopped))
          Step(c);
      _coroutines.RemoveAll(c => c.Stopped || c.Done);

      if (Tick != null)
        foreach (Action handler in Tick.GetInvocationList())
          Guard(handler.Invoke);

      while (_toDestroy.Count > 0)
      {
        var obj = _toDestroy[0];
        _toDestroy.RemoveAt(0);
        DestroyNow(obj);
      }
      Input.EndFrame();
    }

    /// <summary>Destroys every GameObject and clears timers, input and time, for a new scene.</summary>
    public static void Reset()
    {
      Resetting?.Invoke();
      foreach (var go in GameObject.Roots()) DestroyNow(go);
      while (GameObject.All.Count > 0) DestroyNow(GameObject.All[0]);
      _behaviours.Clear();
      Colliders.Clear();
      _coroutines.Clear();
      _invokes.Clear();
      _toDestroy.Clear();
      _scaledTime = _realTime = _fixedAccum = 0;
      _frame = 0;
      Time.timeScale = 1;
      Time.deltaTime = Time.unscaledDeltaTime = Time.time = 0;
      Input.Clear();
      Resources.Clear();
      PlayerPrefs.Forget();
      Application.IsQuitting = false;
      Exceptions.Clear();
    }

    /// <summary>Calls OnApplicationPause(paused) on every behaviour of an active GameObject.</summary>
    public static void SendApplicationPause(bool paused)
    {
      foreach (var b in _behaviours.ToArray())
        if (!b.Destroyed && b.gameObject.activeInHierarchy) Send(b, "OnApplicationPause", paused);
    }

    static void Guard(Action action)
    {
      try { action(); }
      catch (Exception e) { Log(e); }
    }

    static void Log(Exception e)
    {
      if (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
      Exceptions.Add(e);
      Console.Error.WriteLine("Exception: " + e);
    }

    /// <summary>Finds a method by name up the class chain, private ones too; the most-derived wins.</summary>
    internal static MethodInfo FindMethod(Type type, string name)
    {
      if (_methods.TryGetValue((type, name), out var found)) return found;
      for (var t = type; found == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
        foreach (var m in t.GetMethods(Declared))
          if (m.Name == name) { found = m; break; }
      _methods[(type, name)] = found;
      return found;
    }

    internal static void Send(MonoBehaviour b, string message, params object[] args)
    {
      var m = FindMethod(b.GetType(), message);
      if (m != null && m.GetParameters().Length == args.Length)
        Guard(() =>
        {
          // Any message that returns an IEnumerator, Awake and Update included, starts a coroutine
          // here, while Unity does this for Start but not for Awake or Update.
          if (m.Invoke(b, args) is IEnumerator routine) StartCoroutine(b, routine);
        });
    }

    internal static void Register(Component c)
    {
      if (c is MonoBehaviour mb) _behaviours.Add(mb);
      if (c is Collider col) Colliders.Add(col);
    }

    /// <summary>Awake (first time) and OnEnable for a behaviour whose object is active.</summary>
    internal static void Activate(MonoBehaviour b)
    {
      if (!b.Awoken) { b.Awoken = true; Send(b, "Awake"); }
      if (b.enabled && !b.Destroyed && b.gameObject.activeInHierarchy) Send(b, "OnEnable");
    }

    /// <summary>Sends the activation messages after go's active state (or parent) changed.</summary>
    internal static void ActiveChanged(GameObject go, bool wasActive)
    {
      bool now = go.activeInHierarchy;
      if (now != wasActive) Propagate(go, now);
    }

    static void Propagate(GameObject go, bool active)
    {
      foreach (var c in go.Components.ToArray())
      {
        if (!(c is MonoBehaviour b) || b.Destroyed) continue;
        if (active) Activate(b);
        else
        {
          if (b.enabled) Send(b, "OnDisable");
          StopCoroutines(b);
        }
      }
      foreach (var child in go.transform.Children.ToArray())
        if (child.gameObject.activeSelf) Propagate(child.gameObject, active);
    }

    internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
    {
      var c = new Coroutine { Owner = owner };
      c.Stack.Push(routine);
      _coroutines.Add(c);
      Step(c);
      return c;
    }

    internal static void StopCoroutines(MonoBehaviour owner)
    {
      foreach (var c in _coroutines)
        if (c.Owner == (object)owner) c.Stopped = true;
    }

    /// <summary>Runs a coroutine to its next yield and records what it waits for; an exception ends it.</summary>
    static void Step(Coroutine c)
    {
      c.LastFrame = _frame;
      c.WaitFor = null;
      try
      {
        while (!c.Stopped)
        {
          var top = c.Stack.Peek();
          if (!top.MoveNext())
          {
            c.Stack.Pop();
            if (c.Stack.Count == 0) { c.Done = true; return; }
            continue;
          }
          switch (top.Current)
          {
            case IEnumerator nested: c.Stack.Push(nested); continue;
            case WaitForSeconds w: c.ScaledUntil = _scaledTime + w.Seconds; return;
            case WaitForSecondsRealtime w: c.RealUntil = _realTime + w.Seconds; return;
            case Coroutine other: c.WaitFor = other; return;
            default: return;
          }
        }
      }
      catch (Exception e) { c.Done = true; Log(e); }
    }

    internal static void AddInvoke(MonoBehaviour owner, string method, float delay)
    {
      _invokes.Add((owner, method, _scaledTime + Math.Max(0f, delay)));
    }

    static void RunInvokes()
    {
      var due = _invokes.Where(i => i.due <= _scaledTime).OrderBy(i => i.due).ToList();
      if (due.Count == 0) return;
      _invokes.RemoveAll(i => i.due <= _scaledTime);
      foreach (var (owner, method, _) in due)
      {
        if (owner.Destroyed) continue;
        var m = FindMethod(owner.GetType(), method);
        if (m == null || m.GetParameters().Length != 0)
          Debug.LogWarning("Trying to Invoke method: " + owner.GetType().Name + "." + method + " couldn't be called.");
        else
          Guard(() => m.Invoke(owner, null));
      }
    }

    internal static void QueueDestroy(Object obj)
    {
      if (!_toDestroy.Contains(obj)) _toDestroy.Add(obj);
    }

    static void DestroyNow(Object obj)
    {
      if (obj.Destroyed) return;
      if (obj is GameObject go)
      {
        if (go.activeInHierarchy) Propagate(go, false);
        SendDestroy(go);
        go.transform.SetParentQuiet(null);
        Forget(go);
      }
      else if (obj is Component c)
      {
        if (c is MonoBehaviour b)
        {
          if (b.isActiveAndEnabled) Send(b, "OnDisable");
          StopCoroutines(b);
          if (b.Awoken) Send(b, "OnDestroy");
        }
        c.gameObject.Components.Remove(c);
        ForgetComponent(c);
      }
      else obj.Destroyed = true;
    }

    static void SendDestroy(GameObject go)
    {
      foreach (var c in go.Components.ToArray())
        if (c is MonoBehaviour b && b.Awoken) Send(b, "OnDestroy");
      foreach (var child in go.transform.Children.ToArray()) SendDestroy(child.gameObject);
    }

    static void Forget(GameObject go)
    {
      foreach (var child in go.transform.Children.ToArray()) Forget(child.gameObject);
      foreach (var c in go.Components) ForgetComponent(c);
      go.Destroyed = true;
      go.Forget();
    }

    static void ForgetComponent(Component c)
    {
      c.Destroyed = true;
      if (c is MonoBehaviour b)
      {
        _behaviours.Remove(b);
        StopCoroutines(b);
        _invokes.RemoveAll(i => i.owner == (object)b);
      }
      if (c is Collider col) Colliders.Remove(col);
    }
  }
}
