/*
 * Plays the game through TestGame's player by booting, restarting, waiting, clicking, tapping and
 * pressing keys, and checks the result on UserService data, ViewManager panels and scene objects.
 * The tutorial is followed through StartedStep, which gives the name of the step whose ActionType
 * is Started, and PlayUntil, which waits half a second at a time until that name matches; null
 * stands for no step started. SummonAndPlace and Spend build on these two to act as a player would
 * during and after the tutorial. Each test owns a TestGame in a using block. The tests also set
 * static state such as Time.timeScale and the Random seed, which is why the assembly runs them one
 * at a time.
 */
using System;
using System.Linq;
using Melsatra;
using UnityEngine;
using VELTEVEX.Business;
using VELTEVEX.Managers;
using VELTEVEX.Models;
using VELTEVEX.Views;
using Xunit;
using Object = UnityEngine.Object;

namespace VELTEVEX.Tests
{
  /// <summary>
  /// The start, the tutorial, what's new, the game clock and the Back key, played through the
  /// player's scene, with the rules they rest on.
  /// </summary>
  public class LaunchTests
  {
    /// <summary>
    /// Looked up through SC.Resolve on every access instead of being kept in a field, so each use
    /// after a Restart asks again.
    /// </summary>
    private static ViewManager Views { get { return SC.Resolve<ViewManager>(); } }

    private static string StartedStep(TestGame game)
    {
      // If several steps were Started, the first in dictionary order wins; with none it answers
      // null, which PlayUntil(game, null) uses to wait for the end of the tutorial.
      var step = game.UserService.UserTutorialDict.Values.FirstOrDefault(x => x.ActionType == "Started");
      return step == null ? null : step.TutorialName;
    }

    /// <summary>Plays on until the step is the one started (the bubbles end by themselves, waves play out).</summary>
    private static void PlayUntil(TestGame game, string step)
    {
      // At most 4000 half-second waits, so 2000 seconds of play, before the assert below reports
      // where the game got stuck.
      for (int i = 0; i < 4000 && StartedStep(game) != step; i++)
      {
        game.Game.Wait(0.5f);
      }
      // The message gives the step reached, the game action and the wave, for a failure deep in a
      // long play.
      Assert.True(step == StartedStep(game), "at " + StartedStep(game) + ", " + game.UserService.UserData.ActionType + " wave " + game.UserService.UserData.CurrentWave);
    }

    /// <summary>The tutorial steps of a wave that summon a tower and place it in the slot.</summary>
    private static void SummonAndPlace(TestGame game, string wave, string slot)
    {
      // Step names are the wave plus a suffix, so "Wave1" waits for "Wave1OrbButton", then
      // "Wave1OpenEdit" and so on; each click comes only after its step has started.
      PlayUntil(game, wave + "OrbButton");
      game.Summon();
      PlayUntil(game, wave + "OpenEdit");
      game.Game.Click("MainMenuView.OnOpenEditButtonClick");
      PlayUntil(game, wave + "SelectTowerSlot");
      game.Game.Tap(slot);
      game.Game.Click("SelectTowerElementView.OnSelectButtonClick");
      PlayUntil(game, wave + "CloseEdit");
      game.Game.Click("MainMenuView.OnCloseEditButtonClick");
    }

    /// <summary>
    /// What a player does with what the waves pay: summons with orbs and places a new tower, then
    /// upgrades the towers while the coins last, slot 5 first.
    /// </summary>
    private static void Spend(TestGame game)
    {
      var us = game.UserService;
      // Summons only when the orbs cover one summon at the GachaOrb price and tower 3 has not been
      // obtained; tower 3 is placed in slot 1 only if the summon actually gave it.
      if (us.UserData.UserOrb >= us.GetGeneralConfig("GachaOrb") && us.UserTowerDict[3].GachaLevel == 0)
      {
        game.Summon();
        game.Game.Click("TowerGachaPanelView.OnCloseButtonClick");
        if (us.UserTowerDict[3].GachaLevel > 0)
        {
          game.Game.Click("MainMenuView.OnOpenEditButtonClick");
          game.Game.Tap("TowerSlot_1");
          game.Click<SelectTowerElementView>(x => x.UserTower.TowerId == 3, "OnSelectButtonClick");
          game.Game.Click("MainMenuView.OnCloseEditButtonClick");
        }
      }
      game.Game.Click("MainMenuView.OnOpenEditButtonClick");
      // OrderBy on Slot != 5 sorts false before true, so slot 5 comes first and the other slots
      // keep their order; ToList fixes the list before any click changes it.
      foreach (var slot in us.UserTowerSlotList.Where(x => x.TowerId > 0).OrderBy(x => x.Slot != 5).ToList())
      {
        // Each click moves the tower to its next upgrade, so the loop ends at the top level, where
        // NextTowerUpgrade is null, or when the coins no longer cover the next price.
        while (slot.UserTower.NextTowerUpgrade != null && us.CanSpendCurrency("Coin", slot.UserTower.NextTowerUpgrade.UpgradeCurrencyAmount))
        {
          game.Click<TowerView>(x => x.UserTowerSlot.Slot == slot.Slot, "OnUpgradeButtonClick");
        }
      }
      game.Game.Click("MainMenuView.OnCloseEditButtonClick");
    }

    [Fact]
    public void FirstLaunchLoadsPlaysTheIntroAndThePlayerThrowsTheChest()
    {
      using (var game = new TestGame())
      {
        game.Game.Boot(game.Folder);
        // Half a second in, the loading screen is still up but the user row already holds the
        // initial coins, gems and orbs and wave 1; the 1L makes both arrays long[].
        game.Game.Wait(0.5f);
        Assert.True(Views.LoadingScreenView.IsShowing());
        var initial = InitialConfigDao.GetAll().First();
        Assert.Equal(new[] { initial.InitialCoin, initial.InitialGem, initial.InitialOrb, 1L },
          new[] { game.UserService.UserData.UserCoin, game.UserService.UserData.UserGem, game.UserService.UserData.UserOrb, game.UserService.UserData.CurrentWave });

        game.Game.Wait(3f);
        Assert.True(Views.IntroPanelView.IsShowing());
        Assert.Empty(Object.FindObjectsOfType(typeof(PlayerView)));

        // The intro's "finish" spawns the player, whose "chest_throw" starts the first step.
        PlayUntil(game, "Wave1Bubble");
        Assert.NotEmpty(Object.FindObjectsOfType(typeof(PlayerView)));
        DateTime launchTime = game.UserService.UserData.LaunchTime;

        // Restarting before the first step finishes keeps the LaunchTime saved at the first launch
        // and plays the intro again.
        game.Restart();
        Assert.Equal(launchTime, game.UserService.UserData.LaunchTime);
        Assert.True(Views.IntroPanelView.IsShowing());
        // The save holds a user row for every tower, wave, map, achievement and tutorial step.
        Assert.Equal(new[] { TowerDao.GetAll().Count(), WaveConfigDao.GetAll().Count(), MapDao.GetAll().Count(), AchievementDao.GetAll().Count(), typeof(Tutorial).GetFields().Length },
          new[] { UserTowerDao.GetAll().Count(), UserWaveDao.GetAll().Count(), UserMapDao.GetAll().Count(), UserAchievementDao.GetAll().Count(), UserTutorialDao.GetAll().Count() });
      }
    }

    [Fact]
    public void LaterLaunchResumesALostWaveAndTowerSetup()
    {
      using (var game = new TestGame().BootAfterTutorial())
      {
        // The saved game action decides what a restart shows: WaveLose brings back the lose panel,
        // TowerSetup enters setup mode with that panel closed.
        game.UserService.UpdateGameAction("WaveLose");
        game.Restart();
        Assert.True(Views.LoseWavePanelView.IsShowing());

        game.UserService.UpdateGameAction("TowerSetup");
        game.Restart();
        Assert.True(Views.IsTowerSetupMode);
        Assert.False(Views.LoseWavePanelView.IsShowing());
      }
    }

    [Fact]
    public void NewPlayerReachesTheEndOfTheTutorialWithTapsAlone()
    {
      using (var game = new TestGame())
      {
        // Wave2ExclamationBubble waits for an enemy that goes down at Waypoint_9, a random pick of
        // MapView.GetNextWaypoint (one in four on that floor); the seed fixes that pick.
        game.Game.Boot(game.Folder);
        // The seed is set after Boot and before any wave runs, so the enemy paths from here on
        // repeat from run to run.
        UnityEngine.Random.InitState(1);
        game.Game.Wait(3f);
        SummonAndPlace(game, "Wave1", "TowerSlot_5");

        PlayUntil(game, "Wave2OpenEdit");
        game.Game.Click("MainMenuView.OnOpenEditButtonClick");
        PlayUntil(game, "Wave2UpgradeButton");
        // Keeps upgrading slot 5 for as long as this step stays started; it moves on once the
        // tower reaches its top level.
        while (StartedStep(game) == "Wave2UpgradeButton")
        {
          game.Click<TowerView>(x => x.UserTowerSlot.Slot == 5, "OnUpgradeButtonClick");
        }
        PlayUntil(game, "Wave2CloseEdit");
        game.Game.Click("MainMenuView.OnCloseEditButtonClick");

        PlayUntil(game, "Wave2SkillButton");
        // The skill-button step stops game time until the player taps the skill.
        Assert.Equal(0f, Time.timeScale);
        game.Game.Click("SkillButtonView.OnSkillButtonClick");
        PlayUntil(game, "Wave2SkillCast");
        // Tapping a path floor casts the skill, which finishes the cast step at once.
        game.Game.Tap("Path_Floor3");
        Assert.True(game.UserService.IsTutorialFinished("Wave2SkillCast"));

        SummonAndPlace(game, "Wave3", "TowerSlot_2");
        PlayUntil(game, null);
        Assert.True(game.UserService.IsTutorialFinished());
        // One tower stands in slot 5 from wave 1 and one in slot 2 from wave 3.
        Assert.Equal(2, game.UserService.UserTowerSlotList.Count(x => x.TowerId > 0));

        // The waves play on to 10, the player spending what they pay between waves; wave 10
        // cleared, the skill-upgrade steps start.
        int wave = 0;
        // wave remembers the last wave spent for, so Spend runs once per wave, when it becomes
        // active; any lost wave fails the test at once.
        for (int i = 0; i < 4000 && StartedStep(game) != "UpgradeSkillOpenMenu"; i++)
        {
          Assert.NotEqual("WaveLose", game.UserService.UserData.ActionType);
          if (wave != game.UserService.UserData.CurrentWave && game.UserService.UserData.ActionType == "WaveActive")
          {
            wave = game.UserService.UserData.CurrentWave;
            Spend(game);
          }
          game.Game.Wait(0.5f);
        }
        // Clearing wave 10 leaves CurrentWave at 11, and Spend's upgrades have brought tower 1 to
        // level 3.
        Assert.Equal(11, game.UserService.UserData.CurrentWave);
        Assert.Equal(3, game.UserService.UserTowerDict[1].Level);
        PlayUntil(game, "UpgradeSkillOpenMenu");
        game.Game.Click("MainMenuView.OnOpenMenuButtonClick");
        // The skill list does not scroll from UpgradeSkillCoinBubble finished to UpgradeSkillCloseMenu finished.
        Assert.False(Views.PlayerSkillPanelView.GetComponentInChildren<ToggleScrollRect>().enabled);
        PlayUntil(game, "UpgradeSkillButton");
        // Skill 2 goes from level 1 to 2, as checked after the menu closes.
        game.Click<PlayerSkillElementView>(x => x.UserPlayerSkill.PlayerSkillId == 2, "OnUpgradeButtonClick");
        PlayUntil(game, "UpgradeSkillCloseMenu");
        game.Game.Click("MainMenuView.OnCloseMenuButtonClick");
        PlayUntil(game, null);
        Assert.Equal(2, game.UserService.GetUserPlayerSkill(2).Level);
        Assert.True(game.UserService.UserTutorialDict.Values.All(x => x.ActionType == "Finished"));
        Assert.Equal("WaveActive", game.UserService.UserData.ActionType);
        // PlayerLoop.Exceptions collects what the play threw, so the whole tutorial must have run
        // without one.
        Assert.Empty(PlayerLoop.Exceptions);
      }
    }
    [Fact]
    public void TheUpgradeStepMovesOnWhenTheTowerReachesItsTopLevel()
    {
      using (var game = new TestGame().Boot())
      {
        var us = game.UserService;
        // Puts tower 1 in slot 5 directly instead of playing through wave 1.
        us.GachaTowerPiece("Orb", 0, "Common", 1);
        us.AssignTower(us.UserTowerDict[1], us.UserTowerSlotList.Single(x => x.Slot == 5));
        var names = typeof(Tutorial).GetFields().Select(f => (string)f.GetValue(null)).ToList();
        // The fields are in step order (checked by the last test), so this finishes every step
        // before Wave2UpgradeButton and lets that step start.
        foreach (string name in names.TakeWhile(x => x != "Wave2UpgradeButton"))
        {
          us.GetUserTutorial(name).ActionType = "Finished";
        }
        Assert.True(us.CheckStartTutorial("Wave2UpgradeButton"));
        // 1000 coins pay for both upgrades, so the price cannot stop the clicks.
        us.EarnCoin(1000);

        // The first click raises the tower one level and the step stays; the second reaches level
        // 3, the top, and the step moves on to Wave2CloseEdit.
        game.Click<TowerView>(x => x.UserTowerSlot.Slot == 5, "OnUpgradeButtonClick");
        Assert.Equal("Wave2UpgradeButton", StartedStep(game));
        game.Click<TowerView>(x => x.UserTowerSlot.Slot == 5, "OnUpgradeButtonClick");
        Assert.Equal(3, us.UserTowerDict[1].Level);
        Assert.Equal("Wave2CloseEdit", StartedStep(game));
      }
    }

    [Fact]
    public void UpdateJobsMayAddAndClearJobsWhileTheyRun()
    {
      using (var game = new TestGame().Boot())
      {
        var updateManager = SC.Resolve<UpdateManager>();
        GameObject first = new GameObject("First"), second = new GameObject("Second");
        int secondRuns = 0;
        // The first job clears itself and adds a second one while it is running; the test needs no
        // exception and two runs of the second job within 0.1 s of waiting.
        updateManager.AddUpdateJob(first, () =>
        {
          updateManager.ClearUpdateJob(first);
          updateManager.AddUpdateJob(second, () => secondRuns++);
        });
        game.Game.Wait(0.1f);

        Assert.Empty(PlayerLoop.Exceptions);
        Assert.Equal(2, secondRuns);
      }
    }

    [Fact]
    public void WhatsNewShowsAfterTheTutorialAndClosingItStartsTheWave()
    {
      using (var game = new TestGame().BootAfterTutorial())
      {
        // After the tutorial a launch shows what's new and holds the wave in WaitForStart until
        // the panel is closed.
        Assert.True(Views.WhatsNewPanelView.IsShowing());
        Assert.Equal("WaitForStart", game.UserService.UserData.ActionType);

        game.Game.Click("WhatsNewPanelView.OnCloseButtonClick");
        game.Game.Wait(5f);

        Assert.Equal("WaveActive", game.UserService.UserData.ActionType);
        Assert.NotEmpty(Object.FindObjectsOfType(typeof(EnemyView)));
      }
    }

    [Fact]
    public void GameTimeTicksInRealTimeAndPauseAndResumeCatchUp()
    {
      using (var game = new TestGame().BootAfterTutorial())
      {
        var data = game.UserService.UserData;
        var bundle = game.UserService.GetAvailableUserStoreProductBundle();
        data.FreeRetryRemainTime = 100;
        int bundleTime = bundle.RemainTime;
        // Game time stands still, so the countdowns below move only by real time.
        Time.timeScale = 0f;

        // Five 0.2 s ticks a second of real time count both down by one a second.
        game.Game.Wait(10f);
        // From 100, ten seconds leave about 90; the range allows one tick either way.
        Assert.InRange(data.FreeRetryRemainTime, 89, 91);
        Assert.InRange(bundleTime - bundle.RemainTime, 9, 11);

        DateTime before = DateTime.Now;
        // Pausing stamps SignOutTime with the current time, and the five seconds waited while
        // paused take nothing off.
        PlayerLoop.SendApplicationPause(true);
        Assert.InRange(data.SignOutTime, before, DateTime.Now);
        int retry = data.FreeRetryRemainTime;
        bundleTime = bundle.RemainTime;
        game.Game.Wait(5f);
        Assert.Equal(retry, data.FreeRetryRemainTime);

        // Back after 30 s away: the time away comes off both.
        data.SignOutTime = data.SignOutTime.AddSeconds(-30);
        PlayerLoop.SendApplicationPause(false);
        Assert.InRange(retry - data.FreeRetryRemainTime, 30, 31);
        Assert.InRange(bundleTime - bundle.RemainTime, 30, 31);
      }
    }

    [Fact]
    public void OfflineCatchUpCountsABackwardClockAsNoTimeAndSkipsUnstartedBundles()
    {
      using (var game = new TestGame().BootAfterTutorial())
      {
        var us = game.UserService;
        us.UserData.FreeRetryRemainTime = 100;
        var started = us.GetAvailableUserStoreProductBundle();
        started.RemainTime = 500;
        DateTime now = DateTime.Now;

        // A sign-out an hour after now means the clock went back, and nothing is taken off.
        us.ResumeUpdateGameTime(now.AddHours(1), now, true);
        Assert.Equal(100, us.UserData.FreeRetryRemainTime);
        Assert.Equal(500, started.RemainTime);

        started.RemainTime = started.StoreProduct.BundleDuration;
        // 200 s away takes the free retry from 100 down to 0 and no lower, while a bundle still at
        // its full BundleDuration has not started and keeps it.
        us.ResumeUpdateGameTime(now.AddSeconds(-200), now, true);
        Assert.Equal(0, us.UserData.FreeRetryRemainTime);
        Assert.Equal(started.StoreProduct.BundleDuration, started.RemainTime);
      }
    }

    [Fact]
    public void BackKeyClosesWhatsNewAndPanelsLeavesEditAndQuitsAfterSaving()
    {
      using (var game = new TestGame().BootAfterTutorial())
      {
        game.Game.Wait(2f);
        // Escape closes what's new as its close button does, which starts the wave; the next
        // presses close settings, leave edit mode and finally ask to quit.
        game.Game.Key("Escape");
        Assert.False(Views.WhatsNewPanelView.IsShowing());
        Assert.Equal("WaveActive", game.UserService.UserData.ActionType);

        game.Game.Click("HUDView.OnSettingButtonClick");
        Assert.True(Views.SettingPanelView.IsShowing());
        game.Game.Key("Escape");
        Assert.False(Views.SettingPanelView.IsShowing());

        game.Game.Click("MainMenuView.OnOpenEditButtonClick");
        Assert.True(Views.IsEditMode);
        game.Game.Key("Escape");
        Assert.False(Views.IsEditMode);

        game.Game.Key("Escape");
        Assert.True(Views.QuitGamePanelView.IsShowing());
        DateTime before = DateTime.Now;
        game.Game.Click("QuitGamePanelView.OnYesButtonClick");
        // The Yes button only asks to quit; the sign-out time is written when the player exits.
        Assert.True(Application.IsQuitting);

        // The player closes as the app does: OnApplicationQuit saves the sign-out time.
        game.Game.Exit();
        game.Boot();
        Assert.True(game.UserService.UserData.SignOutTime >= before);
      }
    }

    [Fact]
    public void TutorialStepsFollowTheirOrderAndAnUnfinishedTutorialResetsTheSave()
    {
      using (var game = new TestGame().Boot())
      {
        var us = game.UserService;
        var names = typeof(Tutorial).GetFields().Select(f => (string)f.GetValue(null)).ToList();
        // Each step requires the one declared before it and the first requires "": for fields A,
        // B, C the requirements are "", A, B. A fresh save cannot start Wave1OrbBubble before its
        // earlier steps.
        Assert.Equal(new[] { "" }.Concat(names.Take(names.Count - 1)), names.Select(n => us.GetUserTutorial(n).RequireTutorialName));
        Assert.False(us.CheckStartTutorial("Wave1OrbBubble"));

        us.EarnCoin(500);
        us.UserData.CurrentWave = 3;
        // Saved before the restart so the reset below has real progress to undo.
        UserDataDao.Save(us.UserData);
        us.CheckFinishTutorial("Wave1Bubble");
        game.Restart();

        var initial = InitialConfigDao.GetAll().First();
        // With the tutorial unfinished at launch, the save starts over: initial coins, wave 1 and
        // every step back to None.
        Assert.Equal(initial.InitialCoin, game.UserService.UserData.UserCoin);
        Assert.Equal(1, game.UserService.UserData.CurrentWave);
        Assert.True(game.UserService.UserTutorialDict.Values.All(x => x.ActionType == "None"));
      }
    }
  }
}
