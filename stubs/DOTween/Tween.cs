// Stand-in for DOTween (DG.Tweening): tweens, their settings and eases, run on UnityEngine.PlayerLoop.Tick.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
  public delegate void TweenCallback();

  public enum Ease { Linear, InQuad, OutQuad, OutBack }

  /// <summary>
  /// Moves a value from where it is when the tween starts (after its delay) to an end value.
  /// Scaled time unless SetUpdate(true); stops unfinished when its target is destroyed.
  /// </summary>
  public class Tween
  {
    private static readonly List<Tween> Running = new List<Tween>();

    static Tween()
    {
      PlayerLoop.Resetting += () => { foreach (var t in Running.ToArray()) t.Stop(); };
    }

    private readonly UnityEngine.Object _target;
    private readonly float _duration;
    private readonly Func<Action<float>> _start;
    private Action<float> _apply;
    private float _elapsed;
    private bool _running = true;
    internal float Delay;
    internal bool IsIndependentUpdate;
    internal Ease Ease = Ease.OutQuad;
    internal TweenCallback Completed;

    /// <summary>start reads the start value and returns the setter that takes the eased progress.</summary>
    internal Tween(UnityEngine.Object target, float duration, Func<Action<float>> start)
    {
      _target = target;
      _duration = duration;
      _start = start;
      Running.Add(this);
      PlayerLoop.Tick += Update;
    }

    private void Update()
    {
      if (!_running) return;
      if (_target == null)
      {
        Stop();
        return;
      }
      float dt = IsIndependentUpdate ? Time.unscaledDeltaTime : Time.deltaTime;
      if (Delay > 0)
      {
        Delay -= dt;
        if (Delay > 0) return;
        dt = -Delay;
      }
      if (_apply == null) _apply = _start();
      _elapsed += dt;
      float progress = _elapsed >= _duration ? 1f : _elapsed / _duration;
      _apply(Evaluate(progress));
      if (progress < 1f) return;
      Stop();
      if (Completed != null) Completed();
    }

    private void Stop()
    {
      _running = false;
      Running.Remove(this);
      PlayerLoop.Tick -= Update;
    }

    private float Evaluate(float t)
    {
      if (t >= 1f) return 1f;
      switch (Ease)
      {
        case Ease.Linear: return t;
        case Ease.InQuad: return t * t;
        case Ease.OutQuad: return -t * (t - 2f);
        default:
          t -= 1f;
          return t * t * (2.70158f * t + 1.70158f) + 1f;
      }
    }

    /// <summary>Interpolation that lands exactly on the end value when t is 1.</summary>
    internal static float Lerp(float from, float to, float t)
    {
      return t == 1f ? to : from + (to - from) * t;
    }
  }

  public class Tweener : Tween
  {
    internal Tweener(UnityEngine.Object target, float duration, Func<Action<float>> start) : base(target, duration, start) { }
  }

  public static class TweenSettingsExtensions
  {
    /// <summary>true: runs on unscaled time, so it also moves while Time.timeScale is 0.</summary>
    public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween
    {
      t.IsIndependentUpdate = isIndependentUpdate;
      return t;
    }

    public static T SetEase<T>(this T t, Ease ease) where T : Tween
    {
      t.Ease = ease;
      return t;
    }

    public static T SetDelay<T>(this T t, float delay) where T : Tween
    {
      t.Delay = delay;
      return t;
    }

    public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
    {
      t.Completed = action;
      return t;
    }
  }
}
