/*
 * Boots a TestGame for each test, with using to dispose it. The first test takes every
 * VELTEVEX.Models type that has a GetAll method and checks that their count matches the SQLite
 * table types, then calls each GetAll and materialises the result so every table is read. It then
 * checks map 1, wave 1's enemy entries, and that every gacha-sequence tower exists. The second
 * test counts callbacks of a UserCoin subscription.
 */
using System.Collections;
using System.Linq;
using System.Reflection;
using Melsatra;
using VELTEVEX.Models;
using VELTEVEX.Services;
using Xunit;

namespace VELTEVEX.Tests
{
  /// <summary>
  /// UserService on a save the game made from its script: every table reads and the content the
  /// first waves need is there; a property subscription fires until disposed.
  /// </summary>
  public class UserServiceTests
  {
    [Fact]
    public void ScriptContentReadsAndPreloads()
    {
      using (var game = new TestGame().Boot())
      {
        var userService = (UserService)game.UserService;

        var daos = typeof(UserDataDao).Assembly.GetTypes().Where(t => t.Namespace == "VELTEVEX.Models" && t.GetMethod("GetAll") != null).ToList();
        Assert.Equal(typeof(UserDataDao).Assembly.GetTypes().Count(t => t.GetCustomAttribute<SQLite4Unity3d.TableAttribute>() != null), daos.Count);
        foreach (var dao in daos)
        {
          ((IEnumerable)dao.GetMethod("GetAll").Invoke(null, null)).Cast<object>().ToList();
        }
        Assert.NotNull(userService.GetMap(1));
        // Groups ending in "-t" are skipped; in each other group, the part after the dash is
        // parsed as the enemy id, so "4-1" gives enemy 1.
        foreach (string group in userService.GetWaveConfig(1, 1).EnemySequence.Split(',').Where(x => !x.EndsWith("-t")))
        {
          var enemy = userService.GetEnemy(int.Parse(group.Split('-')[1]));
          Assert.NotNull(userService.GetEnemyWave(enemy.EnemyType, 1, 1, enemy.EnemyId));
        }
        Assert.NotEmpty(userService.TowerGachaSequenceList);
        Assert.All(userService.TowerGachaSequenceList, x => Assert.NotNull(userService.GetTower(x.TowerId)));
      }
    }

    [Fact]
    public void SubscriptionFiresOnChangeUntilDisposed()
    {
      using (var game = new TestGame().Boot())
      {
        var userData = game.UserService.UserData;
        int calls = 0;
        // The UserGem change does not fire, the first UserCoin change fires once, and the change
        // after Dispose does not fire, so calls ends at 1.
        var subscription = PropertyWeakSubscription.Subscribe<Business.UserData, long>(userData, () => userData.UserCoin, () => calls++);

        userData.UserGem++;
        userData.UserCoin++;
        subscription.Dispose();
        userData.UserCoin++;

        Assert.Equal(1, calls);
      }
    }
  }
}
