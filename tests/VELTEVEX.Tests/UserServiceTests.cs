using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using Melsatra;
using Melsatra.AdsService;
using Melsatra.Data;
using UnityEngine;
using VELTEVEX.Managers;
using VELTEVEX.Models;
using VELTEVEX.Services;
using Xunit;

namespace VELTEVEX.Tests
{
  /// <summary>
  /// UserService on a save database made from the game's script in a temporary folder, started
  /// as ProjectRoot starts it.
  /// </summary>
  public class UserServiceTests : IDisposable
  {
    private readonly string _folder = Path.Combine(Path.GetTempPath(), "veltevex-user-" + Guid.NewGuid().ToString("N"));
    private MTDSQLiteDatabaseService _database;
    private bool _firstLaunch;

    public UserServiceTests()
    {
      Directory.CreateDirectory(_folder);
      Application.persistentDataPath = _folder;
    }

    public void Dispose()
    {
      _database.Close();
      Directory.Delete(_folder, true);
    }

    /// <summary>Opens the save and runs ProjectRoot's service and user-data steps.</summary>
    private UserService Start(bool init = true)
    {
      SC.Clear();
      _database = new MTDSQLiteDatabaseService();
      _database.Open();
      SC.Register(_database);
      SC.Register<IUnitOfWork>(IDataAccessObjectExtensionMethods.UnitOfWork);
      SC.Register<IAdsService>(new NoAdsService());
      SC.Register(new TapjoyService());
      SC.Register(new SocialService());
      SC.Register(new GameObject("SoundManager").AddComponent<SoundManager>());
      var userService = new UserService();
      SC.Register<IUserService>(userService);
      IEnumerator preload = userService.PreloadAsync();
      while (preload.MoveNext()) { }
      if (init)
      {
        _firstLaunch = ProjectRoot.InitUser(userService);
      }
      return userService;
    }

    [Fact]
    public void ScriptContentReadsAndPreloads()
    {
      var userService = Start(false);

      var daos = typeof(UserDataDao).Assembly.GetTypes().Where(t => t.Namespace == "VELTEVEX.Models" && t.GetMethod("GetAll") != null).ToList();
      Assert.Equal(typeof(UserDataDao).Assembly.GetTypes().Count(t => t.GetCustomAttribute<SQLite4Unity3d.TableAttribute>() != null), daos.Count);
      foreach (var dao in daos)
      {
        ((IEnumerable)dao.GetMethod("GetAll").Invoke(null, null)).Cast<object>().ToList();
      }
      Assert.NotNull(userService.GetMap(1));
      foreach (string group in userService.GetWaveConfig(1, 1).EnemySequence.Split(',').Where(x => !x.EndsWith("-t")))
      {
        var enemy = userService.GetEnemy(int.Parse(group.Split('-')[1]));
        Assert.NotNull(userService.GetEnemyWave(enemy.EnemyType, 1, 1, enemy.EnemyId));
      }
      Assert.NotEmpty(userService.TowerGachaSequenceList);
      Assert.All(userService.TowerGachaSequenceList, x => Assert.NotNull(userService.GetTower(x.TowerId)));
    }

    [Fact]
    public void FirstLaunchBuildsThePlayerFromInitialConfig()
    {
      var userService = Start();

      var initial = userService.InitialConfig;
      var userData = UserDataDao.GetAll().Single();
      Assert.True(_firstLaunch);
      Assert.Equal(new long[] { initial.InitialCoin, initial.InitialGem, initial.InitialOrb, 1, 1 },
        new long[] { userData.UserCoin, userData.UserGem, userData.UserOrb, userData.CurrentMapId, userData.CurrentWave });
      Assert.Equal(TowerDao.GetAll().Count(), UserTowerDao.GetAll().Count());
      Assert.Equal(WaveConfigDao.GetAll().Count(), UserWaveDao.GetAll().Count());
      Assert.Equal(MapDao.GetAll().Count(), UserMapDao.GetAll().Count());
      Assert.Equal(AchievementDao.GetAll().Count(), UserAchievementDao.GetAll().Count());
      Assert.Equal(typeof(Tutorial).GetFields().Length, UserTutorialDao.GetAll().Count());
    }

    [Fact]
    public void CompleteWaveMovesToTheNextWaveAndCountsTheAchievement()
    {
      var userService = Start();
      userService.UpdateGameAction("WaveActive");

      userService.CompleteWave();

      Assert.Equal(2, userService.UserData.CurrentWave);
      Assert.Equal(1, userService.GetUserWave(1, 1).CompleteCount);
      Assert.Equal(1, userService.UserAchievementList.Single(x => x.Achievement.AchievementType == "CompleteWave").Amount);
    }

    [Fact]
    public void CompletingTheLastWaveFinishesTheMap()
    {
      var userService = Start();
      int lastWave = userService.WaveConfigList.Where(x => x.MapId == 1).Max(x => x.Wave);
      userService.UserData.CurrentWave = lastWave;
      userService.UpdateGameAction("WaveActive");

      userService.CompleteWave();

      Assert.Equal(lastWave, userService.UserData.CurrentWave);
      Assert.Equal("FinishMap", userService.UserData.ActionType);
      Assert.Equal(1, userService.GetUserMap(1).CompleteCount);
    }

    [Fact]
    public void UpgradeTowerSpendsItsCostAndIsRefusedWithoutTheCoins()
    {
      var userService = Start();
      // The tower of the first draw, the one the Wave2 tutorial upgrades.
      var userTower = userService.GetUserTower(userService.GetTowerGachaSequence(1).TowerId);
      long cost = userTower.NextTowerUpgrade.UpgradeCurrencyAmount;
      userService.UserData.UserCoin = cost;

      userService.UpgradeTower(userTower);
      userService.UpgradeTower(userTower);

      Assert.Equal(2, userTower.Level);
      Assert.Equal(0, userService.UserData.UserCoin);
    }

    [Fact]
    public void OrbDrawsGiveTheSequenceTowersFirst()
    {
      var userService = Start();
      long gachaOrb = (long)userService.GetGeneralConfig("GachaOrb");

      foreach (var sequence in userService.TowerGachaSequenceList.OrderBy(x => x.Sequence))
      {
        userService.UserData.UserOrb = gachaOrb;
        var gachaInfo = userService.GachaTowerPiece("Orb", gachaOrb, "Common").Single();

        Assert.Equal(sequence.TowerId, gachaInfo.UserTower.TowerId);
        Assert.True(gachaInfo.IsNewTower);
        Assert.Equal(0, userService.UserData.UserOrb);
      }
    }

    [Fact]
    public void CommittedChangeSurvivesARestart()
    {
      var userService = Start();
      // Until this step is finished, every start resets the player's currencies.
      userService.CheckFinishTutorial(Tutorial.Wave3LikeBubble);
      userService.EarnCoin(1000);
      long coin = userService.UserData.UserCoin;
      userService.CommitUnitOfWork();
      userService.CommitDatabase();
      _database.Close();

      userService = Start();

      Assert.False(_firstLaunch);
      Assert.Equal(coin, userService.UserData.UserCoin);
    }

    [Fact]
    public void SubscriptionFiresOnChangeUntilDisposed()
    {
      var userData = Start().UserData;
      int calls = 0;
      var subscription = PropertyWeakSubscription.Subscribe<Business.UserData, long>(userData, () => userData.UserCoin, () => calls++);

      userData.UserGem++;
      userData.UserCoin++;
      subscription.Dispose();
      userData.UserCoin++;

      Assert.Equal(1, calls);
    }
  }
}
