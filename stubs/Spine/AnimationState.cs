// Stand-in for the Spine runtime (namespace Spine): the skeleton's flip, clips, and the AnimationState that plays them on UnityEngine.PlayerLoop.Tick.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Spine
{
  public class Skeleton
  {
    public float ScaleX = 1;

    /// <summary>Nothing is drawn here, so the tint is not kept.</summary>
    public void SetColor(Color color) { }
  }

  /// <summary>A clip: its length in seconds and its events, sorted by time.</summary>
  public class Animation
  {
    public string Name { get; }
    public float Duration { get; }
    internal readonly Event[] Events;

    internal Animation(string name, float duration, Event[] events)
    {
      Name = name;
      Duration = duration;
      Events = events;
      Array.Sort(Events, (a, b) => a.Time.CompareTo(b.Time));
    }
  }

  public class EventData
  {
    public string Name { get; }

    internal EventData(string name)
    {
      Name = name;
    }
  }

  public class Event
  {
    public EventData Data { get; }
    public float Time { get; }

    internal Event(string name, float time)
    {
      Data = new EventData(name);
      Time = time;
    }
  }

  /// <summary>One clip played on a track; Next is the clip queued after it.</summary>
  public class TrackEntry
  {
    public Animation Animation { get; }
    public bool Loop { get; }
    public TrackEntry Next { get; internal set; }
    public event AnimationState.TrackEntryDelegate Complete;
    public event AnimationState.TrackEntryEventDelegate Event;
    internal float Time;
    internal bool Fresh = true;
    internal bool Done;

    internal TrackEntry(Animation animation, bool loop)
    {
      Animation = animation;
      Loop = loop;
    }

    internal void OnComplete()
    {
      if (Complete != null) Complete(this);
    }

    internal void OnEvent(Event e)
    {
      if (Event != null) Event(this, e);
    }
  }

  /// <summary>
  /// Plays clips on tracks. Each frame a clip moves by the owner's delta time: events fire as
  /// their time is passed (again on every loop), Complete fires at the clip's end (every loop if
  /// looping), and then a queued clip takes over. A finished clip that is not looping stays current.
  /// </summary>
  public class AnimationState
  {
    public delegate void TrackEntryDelegate(TrackEntry trackEntry);
    public delegate void TrackEntryEventDelegate(TrackEntry trackEntry, Event e);

    public event TrackEntryEventDelegate Event;

    private readonly Behaviour _owner;
    private readonly Func<Unity.SkeletonDataAsset> _data;
    private readonly Func<float> _deltaTime;
    private readonly List<TrackEntry> _tracks = new List<TrackEntry>();
    private bool _listed;

    internal AnimationState(Behaviour owner, Func<Unity.SkeletonDataAsset> data, Func<float> deltaTime)
    {
      _owner = owner;
      _data = data;
      _deltaTime = deltaTime;
    }

    /// <summary>Plays the clip now, dropping the current one and anything queued.</summary>
    public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
    {
      var entry = new TrackEntry(FindAnimation(animationName), loop);
      SetCurrent(trackIndex, entry);
      return entry;
    }

    /// <summary>Queues the clip after the last one on the track (after the current loop if that loops).</summary>
    public TrackEntry AddAnimation(int trackIndex, string animationName, bool loop)
    {
      var entry = new TrackEntry(FindAnimation(animationName), loop);
      var last = GetCurrent(trackIndex);
      if (last == null)
      {
        SetCurrent(trackIndex, entry);
        return entry;
      }
      while (last.Next != null) last = last.Next;
      last.Next = entry;
      return entry;
    }

    public TrackEntry GetCurrent(int trackIndex)
    {
      return trackIndex < _tracks.Count ? _tracks[trackIndex] : null;
    }

    public void ClearTrack(int trackIndex)
    {
      if (trackIndex < _tracks.Count) _tracks[trackIndex] = null;
    }

    public void ClearTracks()
    {
      _tracks.Clear();
    }

    private Animation FindAnimation(string name)
    {
      var data = _data();
      Animation animation = null;
      if (data != null) data.Clips.TryGetValue(name, out animation);
      return animation ?? new Animation(name, 1f, new Event[0]);
    }

    private void SetCurrent(int trackIndex, TrackEntry entry)
    {
      while (_tracks.Count <= trackIndex) _tracks.Add(null);
      _tracks[trackIndex] = entry;
      if (_listed) return;
      _listed = true;
      PlayerLoop.Tick += Update;
    }

    /// <summary>Once a clip was set, runs every frame while the owner is active and enabled, until it is destroyed.</summary>
    private void Update()
    {
      if (_owner == null)
      {
        _listed = false;
        PlayerLoop.Tick -= Update;
      }
      else if (_owner.isActiveAndEnabled)
      {
        float delta = _deltaTime();
        for (int i = 0; i < _tracks.Count; i++) Advance(i, delta);
      }
    }

    private void Advance(int trackIndex, float delta)
    {
      var entry = GetCurrent(trackIndex);
      while (entry != null)
      {
        if (entry.Done)
        {
          if (entry.Next == null) return;
          entry = _tracks[trackIndex] = entry.Next;
          continue;
        }
        float duration = entry.Animation.Duration;
        float from = entry.Fresh ? -1f : entry.Time;
        float to = entry.Time + delta;
        bool ends = to >= duration;
        entry.Fresh = false;
        entry.Time = ends ? duration : to;
        foreach (var e in entry.Animation.Events)
        {
          if (e.Time <= from || e.Time > entry.Time) continue;
          entry.OnEvent(e);
          if (Event != null) Event(entry, e);
          if (GetCurrent(trackIndex) != entry) return;
        }
        if (!ends) return;
        delta = to - duration;
        entry.Done = !entry.Loop;
        entry.OnComplete();
        if (GetCurrent(trackIndex) != entry) return;
        if (entry.Next != null)
        {
          entry = _tracks[trackIndex] = entry.Next;
        }
        else if (entry.Loop && duration > 0)
        {
          entry.Time = 0;
          entry.Fresh = true;
        }
        else
        {
          return;
        }
      }
    }
  }
}
