using System;
using System.Linq;
using Melsatra;
using UnityEngine;
using VELTEVEX.Managers;
using VELTEVEX.Services;
using VELTEVEX.Views;
using Xunit;
using Object = UnityEngine.Object;

namespace VELTEVEX.Tests
{
  /// <summary>
  /// Playing waves in the player's scene, on a save past the tutorial.
  /// </summary>
  public class WaveTests : IDisposable
  {
    private TestGame _game;

    public void Dispose()
    {
      _game.Dispose();
    }

    private IUserService UserService { get { return _game.UserService; } }

    private MapView Map { get { return SC.Resolve<ViewManager>().MapView; } }

    /// <summary>
    /// A save at the given wave with towers in slots (slot, tower pairs) and the obstacles built
    /// or broken, as a longer play leaves it; then the what's-new panel is closed, which starts the wave.
    /// </summary>
    private void Play(int wave, bool obstacles, params int[] slotTowers)
    {
      _game = new TestGame().BootAfterTutorial();
      for (int i = 0; i < slotTowers.Length; i += 2)
      {
        UserService.GachaTowerPiece("Orb", 0, "Common", slotTowers[i + 1]);
        UserService.AssignTower(UserService.UserTowerDict[slotTowers[i + 1]], UserService.UserTowerSlotList.First(x => x.Slot == slotTowers[i]));
      }
      foreach (int slot in new[] { 2, 3, 7 })
      {
        var userObstacle = UserService.GetUserObstacle(slot);
        UserService.SetUserObstacleHealth(userObstacle, obstacles ? userObstacle.Obstacle.Health : 0);
      }
      UserService.UserData.CurrentWave = wave;
      _game.Restart();
      _game.Game.Click("WhatsNewPanelView.OnCloseButtonClick");
    }

    private EnemyView WaitForEnemy(int enemyId)
    {
      for (int i = 0; i < 60 && !Map.EnemyViewList.Any(x => x.Enemy.EnemyId == enemyId); i++)
      {
        _game.Game.Wait(0.25f);
      }
      return Map.EnemyViewList.First(x => x.Enemy.EnemyId == enemyId);
    }

    private static float HealthBar(EnemyView enemy)
    {
      return Object.FindObjectsOfType(typeof(EnemyPopover)).Cast<EnemyPopover>().First(x => x.EnemyView == enemy).HealthBar.fillAmount;
    }

    [Fact]
    public void StartingAWaveSpawnsItsEnemiesFromWaveConfigOverTimeAndTheyWalkIn()
    {
      // Map 1 wave 2 is "2-t,4-1": a 2 s pause, then four enemies 1, one a second.
      Play(2, false);

      Assert.Equal("WaveActive", UserService.UserData.ActionType);
      Assert.Contains("CurrentWaveText=\"2\"", _game.Game.Screen());
      _game.Game.Wait(1.5f);
      Assert.Empty(Map.EnemyViewList);
      _game.Game.Wait(1f);
      Assert.Single(Map.EnemyViewList);
      _game.Game.Wait(3f);
      Assert.Equal(4, Map.EnemyViewList.Count);
      Assert.All(Map.EnemyViewList, x => Assert.Equal(1, x.Enemy.EnemyId));
      // The first one has walked down from the entrances (map y 8.5).
      Assert.True(Map.EnemyViewList[0].transform.localPosition.y < 7f);
      Assert.Empty(PlayerLoop.Exceptions);
    }

    [Fact]
    public void TowersShootEnemiesInRangeAndCastTheirSkills()
    {
      // Wave 5 (enemies 1 and 2, health 40 and 100). Tower 1 slows (Slow), tower 3 freezes
      // (AOEFreeze), tower 2 buffs its neighbours, tower 5 stuns, tower 6 breaks defence.
      Play(5, false, 3, 1, 1, 3, 2, 2, 5, 5, 7, 6);
      bool slowed = false, frozen = false, buffed = false, stunned = false, broken = false;
      for (int i = 0; i < 240 && !(slowed && frozen && buffed && stunned && broken && UserService.UserStats.EnemyKillCount > 1); i++)
      {
        _game.Game.Wait(0.25f);
        slowed |= Map.EnemyViewList.Any(x => x.SpeedDebuff > 0);
        frozen |= Map.EnemyViewList.Any(x => x.Frozen);
        buffed |= UserService.UserTowerSlotList.First(x => x.Slot == 1).BuffTowerList.Any(x => x.TowerId == 2);
        stunned |= Map.EnemyViewList.Any(x => x.Stunned);
        broken |= Map.EnemyViewList.Any(x => x.DefenceDebuff > 0);
      }

      Assert.True(slowed && frozen && buffed && stunned && broken, "slowed " + slowed + ", frozen " + frozen + ", buffed " + buffed + ", stunned " + stunned + ", broken " + broken);
      Assert.True(UserService.UserStats.EnemyKillCount > 1);
      Assert.Equal("WaveActive", UserService.UserData.ActionType);
      Assert.Empty(PlayerLoop.Exceptions);
    }

    [Fact]
    public void ASquareSkillCoversTheWayItIsAimedAndASkillShotPushesTheEnemyAwayFromTheTower()
    {
      // Wave 2: four enemies 1; tower 1 (Normal, skill Slow) in slot 5.
      Play(2, false, 5, 1);
      WaitForEnemy(1);
      _game.Game.Wait(1.5f);
      var tower = SC.Resolve<ViewManager>().TowerListView.TowerViewList.First(x => x.UserTowerSlot.Slot == 5);
      EnemyView ahead = Map.EnemyViewList[0], beside = Map.EnemyViewList[1];
      var effects = SC.Resolve<EffectManager>();

      // Aimed to the right with impact radius 1, the box runs two map units along the aim and
      // three quarters of one to each side.
      var skill = tower.UserTower.TowerSkill;
      skill.AOEType = AOEType.ForwardSquare;
      skill.ImpactRadius = 1f;
      ahead.transform.position = tower.transform.position + new Vector3(2.3f, 0f) * 66.5f;
      beside.transform.position = tower.transform.position + new Vector3(1f, 1.3f) * 66.5f;
      effects.SpawnTowerSkill("Tower1Skill", tower.transform, true, false).Seek(ahead, ahead.GetPosition(), tower.UserTower, 0);
      Assert.True(ahead.SpeedDebuff > 0);
      Assert.Equal(0f, beside.SpeedDebuff);

      // A single-target skill shot at the enemy right of the tower pushes it to the right.
      skill.AOEType = AOEType.None;
      var shot = effects.SpawnTowerSkill("Tower1Skill", tower.transform, true, false);
      shot.travelSpeed = 2000f;
      shot.Seek(beside, beside.GetPosition(), tower.UserTower, 0);
      for (int i = 0; i < 30 && beside.EnemyAnimator.transform.localPosition.x == 0f; i++)
      {
        _game.Game.Wait(1f / 30f);
      }
      Assert.True(beside.EnemyAnimator.transform.localPosition.x > 0f);
      Assert.Empty(PlayerLoop.Exceptions);
    }

    [Fact]
    public void DefenceCutsDamageDownToItsBoundACriticalShotHitsDoubleAProtectedEnemyTakesNoneAndTheMiddleEnemySummons()
    {
      // Wave 4: the Middle enemy 2 has health 80 and defence 0.2 and summons Static enemies 5;
      // DefenceUpperBound is 0.8.
      Play(4, false);
      var enemy = WaitForEnemy(2);

      enemy.TakeDamage(10);
      Assert.Equal(72f / 80f, HealthBar(enemy), 3);

      enemy.AddToEnemySkillBuffList("DefenceBuff", 5f, 30f);
      enemy.TakeDamage(10);
      Assert.Equal(70f / 80f, HealthBar(enemy), 3);

      var shot = SC.Resolve<EffectManager>().SpawnTowerAttack("Tower1Attack", enemy.transform, false, false);
      shot.Seek(enemy, enemy.GetPosition(), null, 10, 0f, 0, true);
      _game.Game.Wait(0.5f);
      Assert.Equal(66f / 80f, HealthBar(enemy), 3);

      enemy.AddToEnemySkillBuffList("ProtectBuff", 1f, 30f);
      enemy.TakeDamage(100);
      Assert.Equal(66f / 80f, HealthBar(enemy), 3);

      _game.Game.Wait(6f);
      Assert.Contains(Map.EnemyViewList, x => x.Enemy.EnemyId == 5);
      Assert.Empty(PlayerLoop.Exceptions);
    }

    [Fact]
    public void EnemiesBreakObstaclesAndTheHeroFreezesATower()
    {
      // Wave 11: four enemies 1 attack the obstacles, then hero 3 casts FreezeTower from HeroSpot.
      Play(11, true, 5, 1);
      var towerView = SC.Resolve<ViewManager>().TowerListView.TowerViewList.First(x => x.UserTowerSlot.Slot == 5);
      bool frozen = false;
      for (int i = 0; i < 240 && !(frozen && UserService.GetUserObstacle(2).Health == 0 && UserService.GetUserObstacle(3).Health == 0); i++)
      {
        _game.Game.Wait(0.25f);
        frozen |= towerView.Frozen;
      }

      Assert.True(frozen);
      Assert.Equal(0, UserService.GetUserObstacle(2).Health);
      Assert.Equal(0, UserService.GetUserObstacle(3).Health);
      Assert.Empty(PlayerLoop.Exceptions);
    }

    [Fact]
    public void ADyingHeroPaysCoinsOrbsAndAGemAndCountsTheKill()
    {
      // Hero 3 in wave 11 drops 100 coins, 10 orbs (chance 1) and a gem (chance 1).
      Play(11, false);
      var hero = WaitForEnemy(3);
      var userData = UserService.UserData;
      long coin = userData.UserCoin, orb = userData.UserOrb, gem = userData.UserGem;
      long kills = UserService.UserStats.EnemyKillCount;

      hero.TakeDamage(100000);
      _game.Game.Wait(0.6f);
      Assert.Equal(coin + 100, userData.UserCoin);
      _game.Game.Wait(1.5f);

      Assert.Equal(orb + 10, userData.UserOrb);
      Assert.Equal(gem + 1, userData.UserGem);
      Assert.Equal(kills + 1, UserService.UserStats.EnemyKillCount);
      Assert.Equal(1, UserService.GetUserWave(1, 11).HeroEnemyCollectCount);
      var viewManager = SC.Resolve<ViewManager>();
      Assert.Equal(userData.UserOrb.ToString(), viewManager.HUDView.OrbText.text);
      Assert.Equal(userData.UserGem.ToString(), viewManager.HUDView.GemText.text);
      // The top bar shows with the menu.
      _game.Game.Click("MainMenuView.OnOpenMenuButtonClick");
      Assert.Equal(userData.UserCoin.ToString(), viewManager.TopCurrencyView.CoinText.text);
      Assert.Empty(PlayerLoop.Exceptions);
    }

    [Fact]
    public void ASpecialEnemyPaysOnlyOncePerWaveEvenWhenTheWaveIsPlayedAgain()
    {
      // Wave 3 holds one Special enemy 4: 20 coins, 5 orbs (chance 1).
      Play(3, false);
      var userData = UserService.UserData;
      long coin = userData.UserCoin, orb = userData.UserOrb;
      WaitForEnemy(4).TakeDamage(100000);
      _game.Game.Wait(2f);
      Assert.Equal(coin + 20, userData.UserCoin);
      Assert.Equal(orb + 5, userData.UserOrb);

      // The app is closed mid-wave; the wave starts again on the next launch.
      _game.Restart();
      _game.Game.Click("WhatsNewPanelView.OnCloseButtonClick");
      userData = UserService.UserData;
      coin = userData.UserCoin;
      orb = userData.UserOrb;
      WaitForEnemy(4).TakeDamage(100000);
      _game.Game.Wait(2f);

      Assert.Equal(coin, userData.UserCoin);
      Assert.Equal(orb, userData.UserOrb);
      Assert.Equal(2, UserService.GetUserWave(1, 3).SpecialEnemyCollectCount);
    }

    [Fact]
    public void ClearingTheLastEnemyPaysTheFirstClearOrbsOnceShowsTheUnlockedSkillAndStartsTheNextWave()
    {
      // Wave 1: three enemies, 10 orbs on first clear; skill 2 unlocks at wave 2.
      Play(1, false);
      var overlay = SC.Resolve<ViewManager>().TransitionOverlayView;
      for (int i = 0; i < 40 && UserService.UserStats.EnemyKillCount < 3; i++)
      {
        _game.Game.Wait(0.25f);
        foreach (var enemy in Map.EnemyViewList.Where(x => !x.IsDead()).ToList())
        {
          enemy.TakeDamage(1000);
        }
      }
      // Drops of the last kill have landed (Die 0.5 s, flight 0.8 s); the overlay credits at 2.1 s.
      _game.Game.Wait(1.6f);
      long orb = UserService.UserData.UserOrb;
      Assert.True(overlay.CompleteWaveContainer.gameObject.activeSelf);
      _game.Game.Wait(1f);
      Assert.Equal(orb + 10, UserService.UserData.UserOrb);
      Assert.True(overlay.UnlockSkillContainer.gameObject.activeSelf);
      Assert.Equal(1, UserService.UserData.CurrentWave);

      _game.Game.Wait(8f);
      Assert.Equal(2, UserService.UserData.CurrentWave);
      Assert.Equal(1, UserService.GetUserWave(1, 1).CompleteCount);
      Assert.Equal(orb + 10, UserService.UserData.UserOrb);
      Assert.NotEmpty(Map.EnemyViewList);
      Assert.Empty(PlayerLoop.Exceptions);
    }

    [Fact]
    public void TheWaveCompletesAfterThePlayersSmirkWhileAPanelPausesTheGame()
    {
      // Wave 2: four enemies 1, no skill unlocks at its clear.
      Play(2, false);
      for (int i = 0; i < 120 && Map.GetPlayerAnimationName() != "Smirk"; i++)
      {
        _game.Game.Wait(0.25f);
        foreach (var enemy in Map.EnemyViewList.Where(x => !x.IsDead()).ToList())
        {
          enemy.TakeDamage(1000);
        }
      }
      _game.Game.Click("HUDView.OnSettingButtonClick");
      Assert.Equal(0f, Time.timeScale);
      _game.Game.Wait(3f);

      Assert.Equal(1, UserService.GetUserWave(1, 2).CompleteCount);
      Assert.Empty(PlayerLoop.Exceptions);
    }

    [Fact]
    public void AnEnemyReachingTheExitLosesTheWaveAndTheLosePanelShowsItAgainAfterARestart()
    {
      Play(1, false);
      for (int i = 0; i < 120 && UserService.UserData.ActionType != "WaveLose"; i++)
      {
        _game.Game.Wait(1f);
      }
      Assert.Equal("WaveLose", UserService.UserData.ActionType);
      _game.Game.Wait(7f);

      Assert.Contains("LoseWavePanelView TitleText=\"Wave 1\" NewRecordText=\"New record!\" TryAgainBonusText=\"Retry with +50% damage\"", _game.Game.Screen());
      Assert.Empty(Map.EnemyViewList);
      _game.Restart();
      Assert.Contains("LoseWavePanelView TitleText=\"Wave 1\"", _game.Game.Screen());
      Assert.Empty(PlayerLoop.Exceptions);
    }

    [Fact]
    public void AnEnemyOfTheNextWaveDoesNotDieOnItsOwnWhereALostWaveLeftAStaticEnemy()
    {
      // Wave 9's Middle enemies summon Static enemies, which die on their own 15 s after they come;
      // the wave is lost while some are counting down, and their objects go back to the pool. The
      // seed fixes the enemies' paths, so the first Static enemy counts down before the loss.
      Play(9, false);
      UnityEngine.Random.InitState(1);
      var staticEnemy = WaitForEnemy(5);
      _game.Game.Wait(14.5f);
      Assert.False(staticEnemy.IsDead());
      _game.Game.Wait(1f);
      Assert.True(staticEnemy.IsDead());
      for (int i = 0; i < 120 && UserService.UserData.ActionType != "WaveLose"; i++)
      {
        _game.Game.Wait(1f);
      }
      _game.Game.Wait(7f);
      _game.Game.Click("LoseWavePanelView.OnTimeWarpButtonClick");
      _game.Game.Click("TimeWarpPanelView.OnFirstWaveButtonClick");
      _game.Game.Click("MainMenuView.OnStartWaveButtonClick");
      for (int i = 0; i < 120 && UserService.UserData.ActionType == "WaveActive"; i++)
      {
        _game.Game.Wait(1f);
      }
      Assert.Equal("WaveLose", UserService.UserData.ActionType);
      Assert.Equal(1, UserService.UserData.CurrentWave);
    }

    [Fact]
    public void ObstaclesKeepTheirHealthIntoTheNextWaveAndAcrossARestart()
    {
      Play(1, true, 5, 1, 1, 3);
      for (int i = 0; i < 120 && UserService.UserData.CurrentWave == 1; i++)
      {
        _game.Game.Wait(1f);
      }
      Assert.Equal(2, UserService.UserData.CurrentWave);
      int[] health = new[] { 2, 3, 7 }.Select(x => UserService.GetUserObstacle(x).Health).ToArray();
      Assert.Contains(health, x => x < 100);

      _game.Restart();
      _game.Game.Click("WhatsNewPanelView.OnCloseButtonClick");
      Assert.Equal(health, new[] { 2, 3, 7 }.Select(x => UserService.GetUserObstacle(x).Health).ToArray());
      Assert.Equal(health.Select(x => x > 0), Map.ObstacleViewList.Select(x => !x.IsDead()));
    }
  }
}
