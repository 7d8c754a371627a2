// Stand-in for the Unity player on a phone: runs the scene frame by frame and takes its touches.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Text;
using Melsatra;
using Melsatra.Data;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using VELTEVEX;
using VELTEVEX.Views;
using Object = UnityEngine.Object;

namespace Player
{
  /// <summary>
  /// One run of the game: Boot builds the scene over a save folder; Wait, Click and Tap play it in
  /// frames of 1/30 s of game time; Screen tells what is shown; Quit leaves as the phone would.
  /// </summary>
  public class Game
  {
    const float FrameTime = 1f / 30f;

    static readonly Assembly GameAssembly = typeof(ProjectRoot).Assembly;

    /// <summary>What Screen lists with its texts: UI views and the popovers over the map.</summary>
    static readonly Type[] ShownTypes = { typeof(BaseUIView), typeof(TowerPopover), typeof(PlayerPopover), typeof(EnemyPopover) };

    bool _loadScene;

    /// <summary>Builds the scene with its save data under dataDir; ProjectRoot starts the game in the first frame.</summary>
    public void Boot(string dataDir)
    {
      Directory.CreateDirectory(dataDir);
      PlayerLoop.Reset();
      Application.persistentDataPath = Path.GetFullPath(dataDir);
      SceneManager.SceneLoader = index => _loadScene = true;
      SceneBuilder.Build();
    }

    /// <summary>Runs one frame; a scene load asked for since the last one rebuilds the scene first.</summary>
    public void Frame()
    {
      if (_loadScene)
      {
        _loadScene = false;
        PlayerLoop.Reset();
        SceneBuilder.Build();
      }
      PlayerLoop.RunFrame(FrameTime);
    }

    public void Wait(float seconds)
    {
      for (int i = (int)Math.Round(seconds / FrameTime); i > 0; i--)
      {
        Frame();
      }
    }

    /// <summary>
    /// "View[#n].Handler": calls the public handler of the n-th active view of that type (from 1),
    /// as a tap on its button, then runs the frame of the tap.
    /// </summary>
    public void Click(string viewAndHandler)
    {
      int dot = viewAndHandler.LastIndexOf('.');
      if (dot < 0)
      {
        throw new ArgumentException("expected <View>[#n].<Handler>");
      }
      string viewName = viewAndHandler.Substring(0, dot), handler = viewAndHandler.Substring(dot + 1);
      int n = 1, hash = viewName.IndexOf('#');
      if (hash >= 0)
      {
        n = int.Parse(viewName.Substring(hash + 1));
        viewName = viewName.Substring(0, hash);
      }
      Type type = GameAssembly.GetTypes().FirstOrDefault(t => t.Name == viewName && typeof(MonoBehaviour).IsAssignableFrom(t));
      if (type == null)
      {
        throw new ArgumentException("no view type " + viewName);
      }
      var views = Object.FindObjectsOfType(type);
      if (views.Length < n)
      {
        throw new InvalidOperationException("no active " + viewName + (hash >= 0 ? " #" + n : "") + " (" + views.Length + " shown)");
      }
      MethodInfo method = type.GetMethod(handler, BindingFlags.Public | BindingFlags.Instance, null, Type.EmptyTypes, null);
      if (method == null)
      {
        throw new ArgumentException("no handler " + viewName + "." + handler);
      }
      try
      {
        method.Invoke(views[n - 1], null);
      }
      catch (TargetInvocationException e)
      {
        ExceptionDispatchInfo.Capture(e.InnerException).Throw();
      }
      Frame();
    }

    /// <summary>Taps the active world object of that name at its screen point (main camera) for one frame.</summary>
    public void Tap(string gameObjectName)
    {
      var go = GameObject.Find(gameObjectName);
      if (go == null)
      {
        throw new InvalidOperationException("no active object " + gameObjectName);
      }
      Vector3 viewport = Camera.main.WorldToViewportPoint(go.transform.position);
      Input.Tap(new Vector3(viewport.x * UnityEngine.Screen.width, viewport.y * UnityEngine.Screen.height, 0f));
      Frame();
    }

    /// <summary>Presses a key of the phone (e.g. "Escape", the Back key) for one frame.</summary>
    public void Key(string keyName)
    {
      Input.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), keyName));
      Frame();
    }

    /// <summary>
    /// One line per active UI view and popover with its non-empty texts (Name="text"), then the
    /// world's active views by type.
    /// </summary>
    public string Screen()
    {
      var text = new StringBuilder();
      var world = new List<string>();
      foreach (MonoBehaviour view in Object.FindObjectsOfType(typeof(MonoBehaviour)))
      {
        if (!ShownTypes.Any(t => t.IsInstanceOfType(view)))
        {
          if (view is BaseView)
          {
            world.Add(view.GetType().Name);
          }
          continue;
        }
        text.Append(view.GetType().Name);
        if (view.name != view.GetType().Name)
        {
          text.Append(" [").Append(view.name).Append(']');
        }
        foreach (var label in view.GetComponentsInChildren<Text>())
        {
          if (!string.IsNullOrEmpty(label.text) && Owner(label.transform) == view)
          {
            text.Append(' ').Append(label.name).Append("=\"").Append(label.text.Replace("\n", "\\n")).Append('"');
          }
        }
        text.AppendLine();
      }
      text.Append("World:");
      foreach (var group in world.GroupBy(name => name))
      {
        text.Append(' ').Append(group.Key).Append(group.Count() > 1 ? " x" + group.Count() : "");
      }
      return text.AppendLine().ToString();
    }

    /// <summary>The nearest shown view holding the object.</summary>
    static Component Owner(Transform transform)
    {
      for (var t = transform; t != null; t = t.parent)
      {
        foreach (var type in ShownTypes)
        {
          var view = t.GetComponent(type);
          if (view != null)
          {
            return view;
          }
        }
      }
      return null;
    }

    /// <summary>The app goes to the background (OnApplicationPause(true) saves), then the player closes.</summary>
    public void Quit()
    {
      PlayerLoop.SendApplicationPause(true);
      Exit();
    }

    /// <summary>The player closes: OnApplicationQuit, PlayerPrefs written (as the engine does at quit), the open save file let go.</summary>
    public void Exit()
    {
      foreach (MonoBehaviour behaviour in Object.FindObjectsOfType(typeof(MonoBehaviour)))
      {
        MethodInfo method = behaviour.GetType().GetMethod("OnApplicationQuit", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
        if (method != null)
        {
          method.Invoke(behaviour, null);
        }
      }
      PlayerPrefs.Save();
      MTDSQLiteDatabaseService database;
      if (SC.TryResolve(out database) && database.Connection != null)
      {
        database.Close();
      }
    }
  }
}
