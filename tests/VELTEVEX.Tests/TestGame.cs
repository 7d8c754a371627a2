using System;
using System.IO;
using Melsatra;
using UnityEngine;
using VELTEVEX.Business;
using VELTEVEX.Models;
using VELTEVEX.Services;

namespace VELTEVEX.Tests
{
  /// <summary>
  /// The game booted by the player program on a new save folder, for tests that play a job from
  /// the start as a player would.
  /// </summary>
  public sealed class TestGame : IDisposable
  {
    public readonly Player.Game Game = new Player.Game();
    public readonly string Folder = Path.Combine(Path.GetTempPath(), "veltevex-game-" + Guid.NewGuid().ToString("N"));

    public IUserService UserService { get { return SC.Resolve<IUserService>(); } }

    /// <summary>Boots the game and runs it past the loading screen (LoadOthers runs 1 s in).</summary>
    public TestGame Boot()
    {
      Game.Boot(Folder);
      Game.Wait(3f);
      return this;
    }

    /// <summary>Sends the app to the background (which saves) and boots it again on the same save.</summary>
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
      UserService.CommitUnitOfWork();
      UserService.CommitDatabase();
      return Restart();
    }

    public void Dispose()
    {
      Game.Exit();
      PlayerLoop.Reset();
      Directory.Delete(Folder, true);
    }
  }
}
