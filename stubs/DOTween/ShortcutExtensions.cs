// Stand-in for DOTween's shortcut methods (DG.Tweening ShortcutExtensions and DOTweenModuleUI).
using System;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
  public static class ShortcutExtensions
  {
    private static Tweener To(UnityEngine.Object target, float duration, Func<float> get, Action<float> set, float endValue)
    {
      return new Tweener(target, duration, () =>
      {
        float from = get();
        return t => set(Tween.Lerp(from, endValue, t));
      });
    }

    public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
    {
      return To(target, duration, () => target.alpha, v => target.alpha = v, endValue);
    }

    public static Tweener DOFade(this Graphic target, float endValue, float duration)
    {
      return To(target, duration, () => target.color.a, v =>
      {
        Color c = target.color;
        c.a = v;
        target.color = c;
      }, endValue);
    }

    public static Tweener DOColor(this Graphic target, Color endValue, float duration)
    {
      return new Tweener(target, duration, () =>
      {
        Color from = target.color;
        return t => target.color = new Color(Tween.Lerp(from.r, endValue.r, t), Tween.Lerp(from.g, endValue.g, t),
          Tween.Lerp(from.b, endValue.b, t), Tween.Lerp(from.a, endValue.a, t));
      });
    }

    public static Tweener DOFillAmount(this Image target, float endValue, float duration)
    {
      return To(target, duration, () => target.fillAmount, v => target.fillAmount = v, endValue);
    }

    public static Tweener DOScale(this Transform target, float endValue, float duration)
    {
      return target.DOScale(new Vector3(endValue, endValue, endValue), duration);
    }

    public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
    {
      return new Tweener(target, duration, () =>
      {
        Vector3 from = target.localScale;
        return t => target.localScale = t == 1f ? endValue : from + (endValue - from) * t;
      });
    }

    public static Tweener DOScaleX(this Transform target, float endValue, float duration)
    {
      return ToAxis(target, duration, () => target.localScale, v => target.localScale = v, true, endValue);
    }

    public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration)
    {
      return ToAxis(target, duration, () => target.localPosition, v => target.localPosition = v, true, endValue);
    }

    public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration)
    {
      return ToAxis(target, duration, () => target.localPosition, v => target.localPosition = v, false, endValue);
    }

    public static Tweener DOMoveX(this Transform target, float endValue, float duration)
    {
      return ToAxis(target, duration, () => target.position, v => target.position = v, true, endValue);
    }

    public static Tweener DOMoveY(this Transform target, float endValue, float duration)
    {
      return ToAxis(target, duration, () => target.position, v => target.position = v, false, endValue);
    }

    /// <summary>Tweens the x (or else y) of the vector that get reads and set writes.</summary>
    private static Tweener ToAxis(Transform target, float duration, Func<Vector3> get, Action<Vector3> set, bool x, float endValue)
    {
      return To(target, duration, () => x ? get().x : get().y, v =>
      {
        Vector3 p = get();
        if (x) p.x = v;
        else p.y = v;
        set(p);
      }, endValue);
    }

    /// <summary>
    /// Shakes localPosition around where it starts: vibrato random offsets per second within
    /// strength, fading out, and back on the start point at the end.
    /// </summary>
    public static Tweener DOShakePosition(this Transform target, float duration, Vector3 strength, int vibrato = 10)
    {
      // Unlike DOTween's DOShakePosition, this stub has no float-strength overload and takes no
      // randomness, snapping or fade-out argument, so the offset always fades to zero.
      return new Tweener(target, duration, () =>
      {
        Vector3 origin = target.localPosition;
        int shakes = Math.Max(1, (int)(vibrato * duration));
        int shake = -1;
        Vector3 offset = Vector3.zero;
        return t =>
        {
          if (t == 1f)
          {
            target.localPosition = origin;
            return;
          }
          if ((int)(t * shakes) != shake)
          {
            shake = (int)(t * shakes);
            offset = new Vector3(strength.x * (UnityEngine.Random.value * 2f - 1f),
              strength.y * (UnityEngine.Random.value * 2f - 1f), strength.z * (UnityEngine.Random.value * 2f - 1f));
          }
          target.localPosition = origin + offset * (1f - t);
        };
      });
    }
  }
}
