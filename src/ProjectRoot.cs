using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Melsatra;
using Melsatra.AdsService;
using Melsatra.Data;
using UnityEngine;
using UnityEngine.SceneManagement;
using VELTEVEX.Managers;
using VELTEVEX.Services;

namespace VELTEVEX
{
  /// <summary>
  /// The start of the game, on the GameObject "ProjectRoot": registers the scene's managers and the
  /// services, opens the save, loads the user's data and starts the views and the game clock.
  /// </summary>
  public class ProjectRoot : MonoBehaviour
  {
    private const string VersionKey = "application_version";

    public ViewManager ViewManager;
    public SoundManager SoundManager;
    public UpdateManager UpdateManager;
    public EffectManager EffectManager;
    public PopoverManager PopoverManager;
    public CharacterManager CharacterManager;

    private MTDSQLiteDatabaseService _database;
    private bool _started;

    void Start()
    {
      StartCoroutine(StartGame());
    }

    /// <summary>
    /// Order after views.md: managers, loading screen, database and services, the user's data,
    /// then the views (LoadOthers follows one second later) and the clock.
    /// </summary>
    private IEnumerator StartGame()
    {
      SC.Register(ViewManager);
      SC.Register(SoundManager);
      SC.Register(UpdateManager);
      SC.Register(EffectManager);
      SC.Register(PopoverManager);
      SC.Register(CharacterManager);

      ViewManager.InitLoadingScreen();

      _database = new MTDSQLiteDatabaseService();
      _database.Open();
      SC.Register(_database);
      SC.Register<IUnitOfWork>(IDataAccessObjectExtensionMethods.UnitOfWork);
      SC.Register(new IAPService());
      SC.Register<IAdsService>(new NoAdsService());
      SC.Register(new TapjoyService());
      SC.Register(new AppsFlyerService());
      SC.Register(new SocialService());
      SC.Register(new CloudService(_database.DatabasePath, Path.Combine(Application.persistentDataPath, "cloud")));
      SC.Register(new ServerMailService());

      var userService = new UserService();
      SC.Register<IUserService>(userService);

      // One preload step a frame, as the loading screen runs.
      IEnumerator preload = userService.PreloadAsync();
      while (preload.MoveNext())
      {
        yield return null;
      }

      // InitUserTutorial runs last: on an unfinished tutorial it resets what the others made.
      userService.InitLanguage();
      userService.InitUserTower();
      userService.InitUserTowerSlot();
      userService.InitUserObstacle();
      userService.InitUserEnemy();
      userService.InitUserMap();
      userService.InitUserWave();
      userService.InitUserPlayerSkill();
      userService.InitUserStoreProductBundle();
      userService.InitUserBonus();
      userService.InitUserAchievement();
      userService.InitUserData();
      userService.InitUserTutorial();
      bool firstLaunch = userService.CheckFirstLaunch();

      SoundManager.Init();

      ViewManager.ShowSpawnPoolParentViews();
      ViewManager.Init(PreviousVersion());

      UpdateManager.Init(firstLaunch);
      userService.CommitUnitOfWork();
      userService.CommitDatabase();
      _started = true;
    }

    /// <summary>
    /// The integer parts of the version the save last ran with; a new save counts as the current
    /// version. The current version is stored for the next start.
    /// </summary>
    private IList<int> PreviousVersion()
    {
      string current = ApplicationDetails.CurrentDetails.ApplicationVersion;
      string previous = PlayerPrefs.HasKey(VersionKey) ? PlayerPrefs.GetString(VersionKey) : current;
      PlayerPrefs.SetString(VersionKey, current);
      PlayerPrefs.Save();
      return previous.Split('.').Select(int.Parse).ToList();
    }

    void Update()
    {
      if (_started)
      {
        UpdateManager.RunAllUpdateJob();
      }
    }

    void OnApplicationQuit()
    {
      if (_started)
      {
        UpdateManager.QuitGame();
      }
    }

    /// <summary>
    /// Deletes the save database and loads the scene again, which starts a new game.
    /// </summary>
    public void ResetGame()
    {
      _started = false;
      _database.Close();
      File.Delete(_database.DatabasePath);
      SceneManager.LoadScene(0);
    }
  }
}
