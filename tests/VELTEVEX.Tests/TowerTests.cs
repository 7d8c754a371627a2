/*
 * Plays tower setup, upgrades, the tower and enemy collections, gacha draws and player skills
 * through the player's scene, and checks both the shown views and the saved user data. Each test
 * builds its save with Start, which boots past the tutorial. When a wave or towers are given,
 * Start writes them into the save, restarts so the scene loads them, and then closes the What's
 * new panel. Actions go through Game.Click and Game.Tap by name, or through _test.Click on the
 * first shown view that matches a predicate. Results are read back from the UserService and the
 * view fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Melsatra;
using UnityEngine;
using VELTEVEX.Business;
using VELTEVEX.Managers;
using VELTEVEX.Views;
using Xunit;
using Object = UnityEngine.Object;

namespace VELTEVEX.Tests
{
  /// <summary>
  /// Tower setup, upgrade, collection, gacha, player skills and the enemy collection,
  /// played through the player's scene, and the rules they rest on.
  /// </summary>
  public class TowerTests : IDisposable
  {
    /// <summary>
    /// xUnit makes a new class instance for each test, so each test gets its own TestGame, and
    /// Dispose tears it down afterwards.
    /// </summary>
    readonly TestGame _test = new TestGame();

    Player.Game Game { get { return _test.Game; } }
    Services.UserService US { get { return (Services.UserService)_test.UserService; } }
    /// <summary>
    /// Resolved through SC on every access rather than cached, so code after a Restart reads
    /// whatever ViewManager SC returns at that moment.
    /// </summary>
    static ViewManager VM { get { return SC.Resolve<ViewManager>(); } }

    public void Dispose()
    {
      _test.Dispose();
    }

    /// <summary>A save after the tutorial, at the given wave, with the given towers owned; the What's new panel closed.</summary>
    void Start(int wave = 1, params int[] towerIds)
    {
      _test.BootAfterTutorial();
      // A plain wave-1 start with no towers keeps the booted scene as it is; any change to the
      // save needs a Restart before the scene shows it.
      if (wave > 1 || towerIds.Length > 0)
      {
        US.UserData.CurrentWave = wave;
        foreach (int towerId in towerIds)
        {
          // A draw with a cost of 0 and the tower id passed, so each listed tower is owned without
          // spending coins.
          US.GachaTowerPiece("Coin", 0, "Common", towerId);
        }
        Restart();
      }
      // Runs on both paths, because the first boot can show the panel as well.
      CloseWhatsNew();
    }

    /// <summary>Quits (which saves) and starts again on the save.</summary>
    void Restart()
    {
      _test.Restart();
      CloseWhatsNew();
    }

    void CloseWhatsNew()
    {
      // Clicks only when the panel is up, so the helper works whether or not a boot or restart
      // showed it.
      if (VM.WhatsNewPanelView.IsShowing())
      {
        Game.Click("WhatsNewPanelView.OnCloseButtonClick");
      }
    }

    static T Shown<T>(Func<T, bool> match) where T : Component
    {
      // Searches the scene's active objects of type T; First throws if none matches, which fails
      // the test.
      return Object.FindObjectsOfType(typeof(T)).Cast<T>().First(match);
    }

    static TowerPopover Popover(TowerView towerView)
    {
      // Reads the private popover field by reflection; if the field were renamed, GetField would
      // return null and the GetValue call would throw.
      return (TowerPopover)typeof(TowerView).GetField("_towerPopover", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(towerView);
    }

    UserTowerSlot Slot(int slot)
    {
      // Single throws on zero or several matches, so every lookup also checks that slot numbers
      // are unique.
      return US.UserTowerSlotList.Single(x => x.Slot == slot);
    }

    [Fact]
    public void SlotTapsPlaceSwapAndRemoveTowers()
    {
      Start(1, 1, 2);

      // Slot 1 is empty, so the tap opens the edit menu with the selection panel.
      Game.Tap("TowerSlot_1");
      Assert.Equal(MenuType.Edit, VM.MainMenuView.CurrentMenuType);
      Assert.True(VM.SelectTowerPanelView.IsShowing());
      _test.Click<SelectTowerElementView>(x => x.UserTower.TowerId == 1, "OnSelectButtonClick");
      Assert.Equal(1, Slot(1).TowerId);
      Assert.False(VM.SelectTowerPanelView.IsShowing());
      // The count follows placed towers: 1 after this pick and 0 after the removal at the end of
      // the test.
      Assert.Equal("1/6", VM.MainMenuView.EditModeText.text);

      Game.Tap("TowerSlot_4");
      Assert.False(VM.SelectTowerPanelView.IsShowing());

      // Tower setup (after a retry, time warp or map change): placed towers are offered too.
      US.UpdateGameAction("TowerSetup");
      // Restarting with the TowerSetup action saved makes the scene open in tower-setup mode.
      Restart();
      Assert.Equal(MenuType.TowerSetup, VM.MainMenuView.CurrentMenuType);
      Game.Tap("TowerSlot_2");
      _test.Click<SelectTowerElementView>(x => x.UserTower.TowerId == 1, "OnSelectButtonClick");
      // Picking tower 1, which already sits in slot 1, for slot 2 moves it: slot 1 drops to 0 and
      // slot 2 gets 1.
      Assert.Equal(new[] { 0, 1 }, new[] { Slot(1).TowerId, Slot(2).TowerId });

      _test.Click<TowerView>(x => x.UserTowerSlot.Slot == 2, "OnRemoveButtonClick");
      Assert.Equal(0, Slot(2).TowerId);
      // After the removal, tower 1 is in no slot at all, not just gone from slot 2.
      Assert.Null(US.GetUserTowerSlot(US.GetUserTower(1)));
      Assert.Equal("0/6", VM.MainMenuView.EditModeText.text);
    }

    [Fact]
    public void ATowerSwappedIntoTheBuffTowersSlotMovesTheBuffToTheNewNeighbours()
    {
      Start(1, 1, 2);
      // Tower 2 goes to slot 1 and tower 1 to slot 5; tower 2's buff then reaches slot 2.
      US.AssignTower(US.GetUserTower(2), Slot(1));
      US.AssignTower(US.GetUserTower(1), Slot(5));
      Assert.Contains(US.GetUserTower(2), Slot(2).BuffTowerList);

      // Assigning tower 1 to occupied slot 1 swaps the pair, so tower 2 lands in slot 5; its buff
      // leaves slot 2 and reaches slot 7.
      US.AssignTower(US.GetUserTower(1), Slot(1));
      Assert.Equal(new[] { 1, 2 }, new[] { Slot(1).TowerId, Slot(5).TowerId });
      Assert.DoesNotContain(US.GetUserTower(2), Slot(2).BuffTowerList);
      Assert.Contains(US.GetUserTower(2), Slot(7).BuffTowerList);
    }

    [Fact]
    public void ATowerStunnedByACurvedEnemyShotCanBeRemoved()
    {
      Start(1, 1);
      US.AssignTower(US.GetUserTower(1), Slot(5));
      // The test relies on index 4 being the view of slot 5, which was just filled.
      var tower = VM.TowerListView.TowerViewList[4];
      // From slot 1, about 430 world units away: at 1000 units a second the arc lands in under half a second.
      var shot = SC.Resolve<EffectManager>().SpawnEnemySkill("Enemy3Skill", VM.TowerListView.TowerViewList[0].transform, true);
      shot.Curved = true;
      shot.travelSpeed = 1000f;
      shot.Seek(tower.transform, new EnemySkill { EnemySkillType = "StunTower", Duration = 5 });
      // One second covers the flight, and the 5-second stun is still running when the assertion
      // checks it.
      Game.Wait(1f);
      Assert.True(tower.Stunned);

      // Edit mode is opened while the tower is still stunned, so the removal below happens during
      // the stun.
      Game.Click("MainMenuView.OnOpenEditButtonClick");
      _test.Click<TowerView>(x => x.UserTowerSlot.Slot == 5, "OnRemoveButtonClick");
      Assert.Equal(0, Slot(5).TowerId);
      // No exception may be recorded while the stunned tower is removed.
      Assert.Empty(PlayerLoop.Exceptions);
    }

    [Fact]
    public void UpgradeButtonSpendsItsCostUpToMax()
    {
      Start(1, 1, 2);
      US.AssignTower(US.GetUserTower(1), Slot(5));
      US.AssignTower(US.GetUserTower(2), Slot(1));
      // 60 coins: the first click pays 20 for level 2, leaving 40, and the popover then shows the
      // next cost of 50; the second click cannot afford it and changes nothing.
      US.UserData.UserCoin = 60;
      Game.Click("MainMenuView.OnOpenEditButtonClick");
      var popover = Popover(VM.TowerListView.TowerViewList[4]);

      _test.Click<TowerView>(x => x.UserTowerSlot.Slot == 5, "OnUpgradeButtonClick");
      Assert.Equal("50", popover.UpgradeCostText.text);
      _test.Click<TowerView>(x => x.UserTowerSlot.Slot == 5, "OnUpgradeButtonClick");
      Assert.Equal(new long[] { 2, 40 }, new long[] { US.GetUserTower(1).Level, US.UserData.UserCoin });

      // 40 plus 10 makes exactly 50, so the third click reaches level 3 and leaves 0 coins.
      US.EarnCoin(10);
      _test.Click<TowerView>(x => x.UserTowerSlot.Slot == 5, "OnUpgradeButtonClick");
      Assert.Equal(new long[] { 3, 0 }, new long[] { US.GetUserTower(1).Level, US.UserData.UserCoin });
      Assert.Equal("Lv. 3", popover.TowerLevelText.text);
      Assert.True(popover.MaxContainer.activeSelf);
      // At the top level the upgrade button hides and the max marker shows in its place.
      Assert.False(popover.UpgradeButton.gameObject.activeSelf);

      // The open info card of the Buff tower 2 follows its upgrade: +10% at attack 1, +20% at attack 2.
      Game.Tap("TowerSlot_1");
      Assert.Contains("+<color=#1ED1D8>10%", VM.TowerInfoView.SkillDescriptionText.text);
      // Coins are 0 here; tower 2's next upgrade costs 30, as the growth-type test shows, so
      // exactly that much is added.
      US.EarnCoin(30);
      _test.Click<TowerView>(x => x.UserTowerSlot.Slot == 1, "OnUpgradeButtonClick");
      Assert.Contains("+<color=#1ED1D8>20%", VM.TowerInfoView.SkillDescriptionText.text);
    }

    [Fact]
    public void CollectionListsEveryTowerAndDetailBrowsesOwnedOnes()
    {
      // Towers 1 and 3 are owned out of six, hence the 2/6 count; tower 2 is unowned and drawn
      // with a black icon.
      Start(1, 1, 3);

      Game.Click("MainMenuView.OnOpenMenuButtonClick");
      Game.Click("MainMenuView.OnTowerCollectionButtonClick");
      var panel = VM.TowerCollectionPanelView;
      Assert.Equal(6, panel.List.Count);
      Assert.Equal("Unlocked 2/6", panel.UnlockText.text);
      var locked = Shown<TowerCollectionElementView>(x => x.UserTower.TowerId == 2);
      Assert.Equal(Color.black, locked.TowerIcon.color);
      var owned = Shown<TowerCollectionElementView>(x => x.UserTower.TowerId == 1);
      Assert.True(owned.NewIcon.activeSelf);
      Assert.Equal("0/2", owned.SkillLevelText.text);
      Assert.True(panel.GlowDot.activeSelf);

      // An unowned tower's card does not open the detail panel.
      _test.Click<TowerCollectionElementView>(x => x.UserTower.TowerId == 2, "OnTowerButtonClick");
      Assert.False(VM.TowerDetailPanelView.IsShowing());
      _test.Click<TowerCollectionElementView>(x => x.UserTower.TowerId == 1, "OnTowerButtonClick");
      var detail = VM.TowerDetailPanelView;
      Assert.Equal("Archer", detail.TowerNameText.text);
      Assert.False(owned.NewIcon.activeSelf);
      Assert.False(panel.GlowDot.activeSelf);

      // Next and Prev step only through owned towers and wrap: 1 to 3, back to 1, then back to 3.
      // Showing a tower clears its IsNew flag.
      Game.Click("TowerDetailPanelView.OnNextButtonClick");
      Assert.Equal(3, detail.UserTower.TowerId);
      Assert.False(US.GetUserTower(3).IsNew);
      Game.Click("TowerDetailPanelView.OnNextButtonClick");
      Assert.Equal(1, detail.UserTower.TowerId);
      Game.Click("TowerDetailPanelView.OnPrevButtonClick");
      Assert.Equal(3, detail.UserTower.TowerId);
    }

    [Fact]
    public void GachaDrawsSpendTheirCostOrOpenTheCurrencyStore()
    {
      Start();
      // 40 orbs and 30 gems are spent to exactly 0 by the three draws below.
      US.UserData.UserOrb = 40;
      US.UserData.UserGem = 30;

      Game.Click("HUDView.OnGachaButtonClick");
      foreach (var draw in new[] { "OnOrbGachaButtonClick", "OnOrbGachaRareButtonClick", "OnGemGachaEpicButtonClick" })
      {
        Game.Click("TowerGachaPanelView." + draw);
        Assert.True(VM.EarnTowerOverlayView.IsShowing());
        // The wait lets the reveal run before it is confirmed.
        Game.Wait(8f);
        Game.Click("EarnTowerOverlayView.OnConfirmButtonClick");
        Assert.False(VM.EarnTowerOverlayView.IsShowing());
      }
      Assert.Equal(new long[] { 0, 0 }, new long[] { US.UserData.UserOrb, US.UserData.UserGem });
      Assert.Equal(new[] { 1, 1, 1 }, new[] { US.UserStats.OrbGachaCount, US.UserStats.OrbGachaRareCount, US.UserStats.GemGachaEpicCount });
      // The first orb draw is sequence 1; the epic pool is tower 3 alone while the bundle of tower 4 is live.
      Assert.True(US.GetUserTower(1).GachaLevel > 0 && US.GetUserTower(3).GachaLevel > 0);
      Assert.Equal("Ice Mage", VM.EarnTowerOverlayView.TowerNameText.text);

      // The fourth orb draw finds 0 orbs: it opens the currency store instead of the overlay, and
      // the draw count stays at 1.
      Game.Click("TowerGachaPanelView.OnOrbGachaButtonClick");
      Assert.False(VM.EarnTowerOverlayView.IsShowing());
      Assert.True(VM.CurrencyStorePanelView.IsShowing());
      Assert.Equal("Not enough Orbs", VM.CurrencyStorePanelView.TitleText.text);
      Assert.Equal(1, US.UserStats.OrbGachaCount);
    }

    [Fact]
    public void EachRevealOfSeveralDrawnTowersStartsFromABlankOverlay()
    {
      Start(1, 1);
      var overlay = VM.EarnTowerOverlayView;
      overlay.Show();
      // Two pieces are revealed in a row from one Init: tower 3 first, then tower 1.
      overlay.Init(US.GachaTowerPiece("Orb", 0, "Common", 3).Concat(US.GachaTowerPiece("Orb", 0, "Common", 1)).ToList());
      // The new tower 3 ends its reveal with the tower and its banner shown; then the piece card
      // of tower 1 comes up.
      Game.Wait(2f);
      // Polls in 1/30-second steps for up to two more seconds until the piece card is fully shown,
      // so the test does not depend on exact frame timing.
      for (int i = 0; i < 60 && overlay.NewPieceContainer.alpha < 1f; i++)
      {
        Game.Wait(1f / 30f);
      }
      Assert.Equal(1f, overlay.NewPieceContainer.alpha);
      // While the second piece's card is up, the tower and banner containers from the first reveal
      // are back at 0.
      Assert.Equal(new[] { 0f, 0f }, new[] { overlay.TowerContainer.alpha, overlay.BannerContainer.alpha });
    }

    [Fact]
    public void SkillsUnlockByWaveAndAreBoughtWithCoinsOrGems()
    {
      Start();
      Game.Click("MainMenuView.OnOpenMenuButtonClick");
      var fireball = Shown<PlayerSkillElementView>(x => x.UserPlayerSkill.PlayerSkillId == 2);
      // At wave 1 the fireball is still locked, so only its unlock-wave note shows.
      Assert.True(fireball.UnlockWaveContainer.activeSelf);
      Assert.False(fireball.UpgradeButton.gameObject.activeSelf);

      Game.Click("MainMenuView.OnCloseMenuButtonClick");
      US.UserData.CurrentWave = 5;
      Restart();
      // The first two buys use up all 250 coins; the third click, on skill 4, leaves it at level 0
      // and opens no store.
      US.UserData.UserCoin = 250;
      US.UserData.UserGem = 5;
      Game.Click("MainMenuView.OnOpenMenuButtonClick");
      Assert.Equal("Unlock", Shown<PlayerSkillElementView>(x => x.UserPlayerSkill.PlayerSkillId == 3).UnlockText.text);
      _test.Click<PlayerSkillElementView>(x => x.UserPlayerSkill.PlayerSkillId == 3, "OnUpgradeButtonClick");
      _test.Click<PlayerSkillElementView>(x => x.UserPlayerSkill.PlayerSkillId == 2, "OnUpgradeButtonClick");
      _test.Click<PlayerSkillElementView>(x => x.UserPlayerSkill.PlayerSkillId == 4, "OnUpgradeButtonClick");
      Assert.Equal(new long[] { 1, 2, 0, 0 }, new long[] { US.GetUserPlayerSkill(3).Level, US.GetUserPlayerSkill(2).Level, US.GetUserPlayerSkill(4).Level, US.UserData.UserCoin });
      Assert.False(VM.CurrencyStorePanelView.IsShowing());

      // Level 3 of the fireball costs 10 gems.
      _test.Click<PlayerSkillElementView>(x => x.UserPlayerSkill.PlayerSkillId == 2, "OnUpgradeButtonClick");
      Assert.Equal(2, US.GetUserPlayerSkill(2).Level);
      // With 5 gems against a cost of 10, the level and gems stay the same and the currency store
      // opens.
      Assert.Equal(5, US.UserData.UserGem);
      Assert.True(VM.CurrencyStorePanelView.IsShowing());
    }

    /// <summary>Runs wave 5 until its enemies walk the first floor, then taps the skill button and the first Small enemy.</summary>
    EnemyView CastFireball()
    {
      Start(5);
      // Six seconds of wave 5 puts enemies on the map to aim at.
      Game.Wait(6f);
      var target = VM.MapView.EnemyViewList.First(x => !x.IsDead() && x.Enemy.EnemyType == "Small");
      // Renamed so that Game.Tap can find this exact enemy by name.
      target.name = "Target";
      _test.Click<SkillButtonView>(x => x.UserPlayerSkill.PlayerSkillId == 2, "OnSkillButtonClick");
      Assert.Same(US.GetUserPlayerSkill(2), US.UserData.SelectedPlayerSkill);
      Game.Tap("Target");
      // Time for the fireball to hit before the caller checks the result.
      Game.Wait(1.5f);
      return target;
    }

    [Fact]
    public void ASelectedSkillIsCastOnTheMapTapThenCoolsDown()
    {
      var target = CastFireball();

      Assert.True(target.IsDead());
      var skill = US.GetUserPlayerSkill(2);
      Assert.Equal("Cooldown", skill.ActionType);
      Assert.Null(US.UserData.SelectedPlayerSkill);
      // The button's countdown reads 19 after the 1.5 seconds CastFireball waited.
      Assert.Equal("19", Shown<SkillButtonView>(x => x.UserPlayerSkill == skill).CooldownText.text);
    }

    [Fact]
    public void EnemyCollectionAndDetailBrowseUnlockedEnemies()
    {
      Start();
      foreach (int enemyId in new[] { 1, 3, 4 })
      {
        US.UnlockUserEnemy(US.GetUserEnemy(enemyId));
      }
      Game.Click("MainMenuView.OnOpenMenuButtonClick");
      Game.Click("MainMenuView.OnEnemyCollectionButtonClick");
      Assert.Equal("Unlocked 3/4", VM.EnemyCollectionPanelView.UnlockText.text);
      var goblin = Shown<EnemyCollectionElementView>(x => x.UserEnemy.EnemyId == 1);
      Assert.True(goblin.NewIcon.activeSelf);

      _test.Click<EnemyCollectionElementView>(x => x.UserEnemy.EnemyId == 1, "OnEnemyButtonClick");
      var detail = VM.EnemyDetailPanelView;
      Assert.Equal(new[] { "Goblin", "Small", "A quick thief that hits stones." }, new[] { detail.EnemyNameText.text, detail.EnemyTypeText.text, detail.EnemyDescriptionText.text });
      Assert.False(goblin.NewIcon.activeSelf);
      Assert.False(US.GetUserEnemy(1).IsNew);

      Game.Click("EnemyDetailPanelView.OnNextButtonClick");
      Assert.Equal(3, detail.UserEnemy.EnemyId);
      Game.Click("EnemyDetailPanelView.OnPrevButtonClick");
      Game.Click("EnemyDetailPanelView.OnPrevButtonClick");
      Assert.Equal(4, detail.UserEnemy.EnemyId);
    }

    [Fact]
    public void CommonDrawsAfterTheSequenceTakeUnownedTowersFirstAndRareDrawsNoCommon()
    {
      Start();
      US.UserData.UserOrb = 1000;

      // Sequence draws (towers 1 and 2), then OrbGachaUniqueCount (2) draws of towers not owned yet;
      // the live bundle's tower 4 stays out.
      var drawn = Enumerable.Range(0, 4).Select(i => US.GachaTowerPiece("Orb", 10, "Common").Single().UserTower.TowerId).ToList();
      // Each draw costs 10 of the 1000 orbs; the first two follow the fixed sequence.
      Assert.Equal(new[] { 1, 2 }, drawn.Take(2));
      Assert.Equal(2, drawn.Skip(2).Distinct().Count());
      Assert.Subset(new HashSet<int> { 3, 5, 6 }, drawn.Skip(2).ToHashSet());

      UnityEngine.Random.InitState(7);
      for (int i = 0; i < 10; i++)
      {
        // With the seed fixed, these ten rare draws are repeatable, and none of them may be
        // Common.
        Assert.NotEqual("Common", US.GachaTowerPiece("Orb", 30, "Rare").Single().UserTower.Tower.Rarity);
      }
    }

    [Fact]
    public void EpicDrawsFillPiecesToTheTopLevelThenPayTheDuplicateAmount()
    {
      Start();
      US.UserData.UserGem = 90;
      var tower = US.GetUserTower(3);

      // Tower 3 is the only Epic/Legendary outside the live bundle.
      var first = US.GachaTowerPiece("Gem", 30, "Epic").Single();
      // 90 gems pay for three 30-gem draws. The first gives the new tower, the second adds a piece
      // and sets gacha level 1, and the third levels up to 2 and resets the pieces to 0.
      Assert.True(first.IsNewTower && tower.IsNew);
      var second = US.GachaTowerPiece("Gem", 30, "Epic").Single();
      Assert.Equal(new[] { 1, 1 }, new[] { second.PieceCount, tower.GachaLevel });
      var third = US.GachaTowerPiece("Gem", 30, "Epic").Single();
      Assert.True(third.IsGachaLevelUp);
      Assert.Equal(new[] { 2, 0 }, new[] { tower.GachaLevel, tower.PieceCount });

      US.UserData.UserGem = 30;
      // At the top level the draw pays back instead of adding a piece: gems go 30, minus 30, plus
      // DuplicateOrbEpic, which equals DuplicateOrbEpic.
      var duplicate = US.GachaTowerPiece("Gem", 30, "Epic").Single();
      Assert.Equal(3, duplicate.UserTower.TowerId);
      Assert.Equal(("Gem", (long)US.GetGeneralConfig("DuplicateOrbEpic")), (duplicate.RewardCurrencyType, duplicate.RewardCurrencyAmount));
      Assert.Equal(US.GetGeneralConfig("DuplicateOrbEpic"), US.UserData.UserGem);
      Assert.Equal(new[] { 2, 0 }, new[] { tower.GachaLevel, tower.PieceCount });
    }

    [Fact]
    public void UpgradeCostsFollowTheTowersGrowthType()
    {
      Start(1, 2, 3);
      US.UserData.UserCoin = 180;
      var buff = US.GetUserTower(2);
      var normal = US.GetUserTower(3);

      // Each cost is read before its upgrade, and ToList runs the Select once, in order. A
      // deferred query would upgrade again each time it was enumerated.
      var costs = new[] { buff, normal, buff, normal }.Select(t =>
      {
        long cost = t.NextTowerUpgrade.UpgradeCurrencyAmount;
        US.UpgradeTower(t);
        return cost;
      }).ToList();

      // The costs add up to 180, so the coins end at exactly 0.
      Assert.Equal(new long[] { 30, 20, 80, 50 }, costs);
      Assert.Equal(0, US.UserData.UserCoin);
      Assert.Equal(new[] { 3, 3 }, new[] { buff.Level, normal.Level });
      Assert.Null(buff.NextTowerUpgrade);
      Assert.Null(normal.NextTowerUpgrade);
    }

    [Fact]
    public void SkillCooldownRunsOnGameTimeAndBlocksTheSkillUntilIdle()
    {
      CastFireball();
      var skill = US.GetUserPlayerSkill(2);

      // A click during the cooldown leaves no skill selected.
      _test.Click<SkillButtonView>(x => x.UserPlayerSkill == skill, "OnSkillButtonClick");
      Assert.Null(US.UserData.SelectedPlayerSkill);

      // The open menu stops time, so the cooldown waits.
      Game.Click("MainMenuView.OnOpenMenuButtonClick");
      // Thirty seconds pass with the menu open, yet the cooldown is still running afterwards, so
      // it only counts game time.
      Game.Wait(30f);
      Game.Click("MainMenuView.OnCloseMenuButtonClick");
      Assert.Equal("Cooldown", skill.ActionType);

      Game.Wait(17.5f);
      Assert.Equal("Cooldown", skill.ActionType);
      // The cooldown ends between 17.5 and 19.5 seconds of game time after the menu closes.
      Game.Wait(2f);
      Assert.Equal("Idle", skill.ActionType);
      _test.Click<SkillButtonView>(x => x.UserPlayerSkill == skill, "OnSkillButtonClick");
      Assert.Same(skill, US.UserData.SelectedPlayerSkill);
    }
  }
}
