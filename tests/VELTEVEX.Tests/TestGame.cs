using System;
using System.IO;
using System.Linq;
using Melsatra;
using Melsatra.AdsService;
using UnityEngine;
using VELTEVEX.Business;
using VELTEVEX.Models;
using VELTEVEX.Services;

namespace VELTEVEX.Tests
{
  /// <summary>
  /// The game booted by the player program on a new save folder, for tests that play the game
  /// from the start as a player would.
  /// </summary>
  public sealed class TestGame : IDisposable
  {
    public readonly Player.Game Game = new Player.Game();
    public readonly string Folder = Path.Combine(Path.GetTempPath(), "veltevex-game-" + Guid.NewGuid().ToString("N"));

    public IUserService UserService { get { return SC.Resolve<IUserService>(); } }

    /// <summary>
    /// Boots the game and runs it past the loading screen (LoadOthers runs 1 s in); the random
    /// picks (enemy paths, chances) start from one seed, so a test plays the same every run.
    /// </summary>
    public TestGame Boot()
    {
      UnityEngine.Random.InitState(0);
      Game.Boot(Folder);
      Game.Wait(3f);
      return this;
    }

    /// <summary>
    /// Sends the app to the background, which saves the user data and commits what was changed
    /// (so a test prepares a save by changing it, then restarting), and boots again on the save.
    /// </summary>
    public TestGame Restart()
    {
      Game.Quit();
      return Boot();
    }

    /// <summary>A save whose tutorial is done, as a player who has played it leaves it; boots on it.</summary>
    public TestGame BootAfterTutorial()
    {
      Boot();
      foreach (UserTutorial userTutorial in UserService.UserTutorialDict.Values)
      {
        userTutorial.ActionType = "Finished";
        UserTutorialDao.Save(userTutorial);
      }
      return Restart();
    }

    /// <summary>Clicks the handler of the first shown view of type T that matches.</summary>
    public void Click<T>(Func<T, bool> match, string handler) where T : Component
    {
      var views = UnityEngine.Object.FindObjectsOfType(typeof(T)).Cast<T>().ToList();
      Game.Click(typeof(T).Name + "#" + (views.IndexOf(views.First(match)) + 1) + "." + handler);
    }

    /// <summary>Draws with orbs at the gacha button and confirms the tower shown.</summary>
    public void Summon()
    {
      Game.Click("HUDView.OnGachaButtonClick");
      Game.Click("TowerGachaPanelView.OnOrbGachaButtonClick");
      Game.Wait(5f);
      Game.Click("EarnTowerOverlayView.OnConfirmButtonClick");
    }

    /// <summary>The ads stand-in gets one ad, which plays to the end.</summary>
    public void AddAd()
    {
      ((NoAdsService)SC.Resolve<IAdsService>()).AddAdForTest();
    }

    public void Dispose()
    {
      Game.Exit();
      PlayerLoop.Reset();
      Directory.Delete(Folder, true);
    }
  }
}
