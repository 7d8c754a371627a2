using System;

namespace VELTEVEX
{
  /// <summary>
  /// The persistent game clock in seconds: the saved game time plus the time away, advancing with
  /// the engine's time from the last reference point, scaled by TimeScale.
  /// </summary>
  public static class GameTime
  {
    private static float _baseGameTime;

    /// <summary>Engine time (UnityEngine.Time.time) at the reference point.</summary>
    public static float Time { get; set; }

    public static float TimeScale { get; set; } = 1f;

    /// <summary>
    /// Sets the clock to the saved game time plus the time since sign-out (a backwards clock
    /// counts as 0) and makes now the reference point.
    /// </summary>
    public static void Calculate(float savedGameTime, DateTime signOut, DateTime now)
    {
      float timeAway = (float)(now - signOut).TotalSeconds;
      if (timeAway < 0)
      {
        timeAway = 0;
      }
      _baseGameTime = savedGameTime + timeAway;
      Time = UnityEngine.Time.time;
    }

    public static float CurrentGameTime
    {
      get { return _baseGameTime + (UnityEngine.Time.time - Time) * TimeScale; }
    }
  }
}
