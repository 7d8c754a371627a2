// Stand-in for the ClockStone Audio Toolkit's static AudioController: keeps category volumes and what plays, and logs it.
using System.Collections.Generic;
using UnityEngine;

public static class AudioController
{
  private static readonly Dictionary<string, float> CategoryVolumes = new Dictionary<string, float>();
  private static readonly HashSet<string> Sounds = new HashSet<string>();
  private static string _music;

  static AudioController()
  {
    PlayerLoop.Resetting += () =>
    {
      CategoryVolumes.Clear();
      Sounds.Clear();
      _music = null;
    };
  }

  public static void PlayMusic(string audioID)
  {
    _music = audioID;
    Debug.Log("AudioController: music " + audioID);
  }

  /// <summary>No playlist is configured here, so the music stops.</summary>
  public static void PlayMusicPlaylist()
  {
    _music = null;
    Debug.Log("AudioController: music playlist (empty)");
  }

  public static void StopMusic()
  {
    _music = null;
    Debug.Log("AudioController: music stopped");
  }

  /// <summary>A sound counts as playing until Stop, as no clip lengths are known here.</summary>
  public static void Play(string audioID)
  {
    Sounds.Add(audioID);
    Debug.Log("AudioController: play " + audioID);
  }

  public static void Stop(string audioID)
  {
    Sounds.Remove(audioID);
  }

  public static bool IsPlaying(string audioID)
  {
    return audioID == _music || Sounds.Contains(audioID);
  }

  /// <summary>1 for a category never set.</summary>
  public static float GetCategoryVolume(string categoryName)
  {
    float volume;
    return CategoryVolumes.TryGetValue(categoryName, out volume) ? volume : 1f;
  }

  public static void SetCategoryVolume(string categoryName, float volume)
  {
    CategoryVolumes[categoryName] = volume;
  }
}
