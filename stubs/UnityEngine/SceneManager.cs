// Stand-in for UnityEngine.SceneManagement.SceneManager: the player program builds the scene, so
// loading one asks the player (through SceneLoader) to build it again.
using System;

namespace UnityEngine.SceneManagement
{
  public static class SceneManager
  {
    /// <summary>Set by the player program; receives the build index of the scene to load.</summary>
    public static Action<int> SceneLoader;

    public static void LoadScene(int sceneBuildIndex)
    {
      SceneLoader(sceneBuildIndex);
    }
  }
}
