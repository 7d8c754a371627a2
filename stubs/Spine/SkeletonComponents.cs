// Stand-in for spine-unity (Spine.Unity): the skeleton data asset and the SkeletonAnimation / SkeletonGraphic components.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Spine.Unity
{
  /// <summary>
  /// The clips of one skeleton. Setup: asset.AddClip("Attack", 0.8f, ("attack", 0.4f)) (name,
  /// seconds, events at seconds); a clip not added lasts 1 s with no events. Serializable, so
  /// Instantiate copies the reference.
  /// </summary>
  [Serializable]
  public class SkeletonDataAsset
  {
    internal readonly Dictionary<string, Animation> Clips = new Dictionary<string, Animation>();

    public SkeletonDataAsset AddClip(string name, float duration, params (string name, float time)[] events)
    {
      var list = new Event[events.Length];
      for (int i = 0; i < events.Length; i++) list[i] = new Event(events[i].name, events[i].time);
      Clips[name] = new Animation(name, duration, list);
      return this;
    }
  }

  public class SkeletonRenderer : MonoBehaviour
  {
    public SkeletonDataAsset skeletonDataAsset;
    private Skeleton _skeleton;

    public Skeleton skeleton
    {
      get { return _skeleton ?? (_skeleton = new Skeleton()); }
    }
  }

  /// <summary>World skeleton; its clips run on Time.deltaTime * timeScale while it is active and enabled.</summary>
  public class SkeletonAnimation : SkeletonRenderer
  {
    public float timeScale = 1;
    private AnimationState _state;

    public AnimationState AnimationState
    {
      get { return _state ?? (_state = new AnimationState(this, () => skeletonDataAsset, () => Time.deltaTime * timeScale)); }
    }
  }

  /// <summary>UI skeleton; its clips run on Time.deltaTime, or Time.unscaledDeltaTime when unscaledTime is set.</summary>
  public class SkeletonGraphic : MaskableGraphic
  {
    public SkeletonDataAsset skeletonDataAsset;
    public bool unscaledTime;
    private AnimationState _state;

    public AnimationState AnimationState
    {
      get
      {
        return _state ?? (_state = new AnimationState(this, () => skeletonDataAsset,
          () => unscaledTime ? Time.unscaledDeltaTime : Time.deltaTime));
      }
    }
  }
}
