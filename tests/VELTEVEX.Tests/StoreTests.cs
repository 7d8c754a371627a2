/*
 * Plays the booted game through its menus, waves, stores and traders with simulated clicks and
 * waits, and checks the resulting save values, panel states and time scale. Each test boots a
 * fresh save folder through TestGame. Some tests first edit the save through Prepare, which
 * restarts the game so the edits load as a real save would. The helpers PlaceTowers, BonusmanWave
 * and PlayWave set up a winnable or losable wave and advance play until it ends. Every playing
 * test finishes by asserting that PlayerLoop recorded no exceptions during the frames it ran.
 */
using System;
using System.Linq;
using Melsatra;
using UnityEngine;
using VELTEVEX.Business;
using VELTEVEX.Managers;
using VELTEVEX.Models;
using VELTEVEX.Services;
using VELTEVEX.Views;
using Xunit;

namespace VELTEVEX.Tests
{
  /// <summary>
  /// Retry, time warp and map select, the stores, the starter bundle, game speed and the two NPC
  /// traders, played in the player's scene; billing is unpaid and there is no ad unless
  /// a test's own call says otherwise.
  /// </summary>
  public class StoreTests
  {
    /// <summary>
    /// Resolved from the container on every read, so after a restart it returns the manager of the
    /// newly booted game rather than a stale one.
    /// </summary>
    private static ViewManager Views { get { return SC.Resolve<ViewManager>(); } }

    /// <summary>Leaves the save as a longer play would have, then boots on it.</summary>
    private static UserService Prepare(TestGame game, Action<UserService> change)
    {
      // The edit goes to the service of the running game; the cast exposes members that
      // IUserService lacks.
      change((UserService)game.UserService);
      // Restart quits and boots again, replacing the service, so callers must use the returned
      // instance and not the one passed to change.
      game.Restart();
      return (UserService)game.UserService;
    }

    /// <summary>Towers owned at a level and placed in slots; by default towers 1-4 at level 3, enough to clear wave 5.</summary>
    private static void PlaceTowers(UserService userService, params (int towerId, int slot, int level)[] towers)
    {
      // An empty argument list falls back to four towers at level 3 in slots 1, 5, 6 and 3.
      foreach (var (towerId, slot, level) in towers.Length > 0 ? towers : new[] { (1, 1, 3), (2, 5, 3), (3, 6, 3), (4, 3, 3) })
      {
        var userTower = userService.GetUserTower(towerId);
        userTower.Level = level;
        // GachaLevel 1 is also what the starter bundle leaves on tower 4 in
        // StarterBundleIsGrantedOnce.
        userTower.GachaLevel = 1;
        UserTowerDao.Save(userTower);
        // Single throws if the slot number is not exactly one of the user's slots.
        userService.AssignTower(userTower, userService.UserTowerSlotList.Single(x => x.Slot == slot));
      }
    }

    /// <summary>Wave 7 made the bonusman's wave, with the towers to clear it.</summary>
    private static void BonusmanWave(UserService userService)
    {
      userService.UserData.CurrentWave = 7;
      // Making the current wave the bonusman wave means winning it brings him in.
      userService.UserData.NextBonusmanWave = 7;
      PlaceTowers(userService);
    }

    private static void OpenStore(TestGame game)
    {
      game.Game.Click("MainMenuView.OnOpenMenuButtonClick");
      // One second of play passes between opening the menu and pressing its store button.
      game.Game.Wait(1f);
      game.Game.Click("MainMenuView.OnStoreButtonClick");
    }

    /// <summary>Plays the wave until it ends (lost with no tower, won with PlaceTowers) and what follows.</summary>
    private static void PlayWave(TestGame game)
    {
      // The wave number is captured so the loop also stops when a win advances it, even though
      // ActionType returns to WaveActive.
      int wave = game.UserService.UserData.CurrentWave;
      // At most 12 steps of 10 s, so a wave that never ends costs 120 s of play and no more.
      for (int i = 0; i < 12 && game.UserService.UserData.ActionType == "WaveActive" && game.UserService.UserData.CurrentWave == wave; i++)
      {
        game.Game.Wait(10f);
      }
      // The lose animation, or the NPC walking in.
      game.Game.Wait(8f);
    }

    [Fact]
    public void TryAgainRetriesTheLostWaveWithTheDamageBonus()
    {
      using (var game = new TestGame().BootAfterTutorial())
      {
        var userService = (UserService)game.UserService;
        var panel = Views.TryAgainPanelView;
        game.Game.Click("WhatsNewPanelView.OnCloseButtonClick");
        PlayWave(game);
        game.Game.Click("LoseWavePanelView.OnTryAgainButtonClick");
        // The first loss offers the free retry.
        Assert.True(panel.TryAgainFreeButton.gameObject.activeSelf);

        // A retry resumes the wave with a 0.5 damage buff shown on the HUD, at normal speed.
        game.Game.Click("TryAgainPanelView.OnTryAgainFreeButtonClick");
        Assert.Equal("WaveActive", userService.UserData.ActionType);
        Assert.Equal(0.5f, userService.GetUserBonusAmount("DamageBuff"));
        Assert.True(Views.HUDView.DamageBuffContainer.gameObject.activeSelf);
        Assert.Equal(1f, Time.timeScale);

        PlayWave(game);
        game.Game.Click("LoseWavePanelView.OnTryAgainButtonClick");
        // On the second loss the free retry is on cooldown behind its block, the video button is
        // hidden because no ad exists, and the gem button stays.
        Assert.Equal(new[] { false, true, false, true }, new[] { panel.TryAgainFreeButton.gameObject.activeSelf, panel.TryAgainFreeBlock.activeSelf, panel.TryAgainVideoButton.gameObject.activeSelf, panel.TryAgainGemButton.gameObject.activeSelf });
        Assert.Contains("TryAgainFreeRemainTimeText=\"", game.Game.Screen());
        // Asking for a video with no ad opens the no-ads panel and leaves the wave lost.
        game.Game.Click("TryAgainPanelView.OnTryAgainVideoButtonClick");
        Assert.True(Views.NoAdsPanelView.IsShowing());
        Assert.Equal("WaveLose", userService.UserData.ActionType);
        game.Game.Click("NoAdsPanelView.OnCloseButtonClick");

        // The gem retry succeeds and leaves zero gems.
        game.Game.Click("TryAgainPanelView.OnTryAgainGemButtonClick");
        Assert.Equal(0, userService.UserData.UserGem);
        Assert.Equal("WaveActive", userService.UserData.ActionType);

        PlayWave(game);
        game.AddAd();
        game.Game.Click("LoseWavePanelView.OnTryAgainButtonClick");
        // With no gems left, the gem retry opens the currency store instead of retrying.
        game.Game.Click("TryAgainPanelView.OnTryAgainGemButtonClick");
        Assert.True(Views.CurrencyStorePanelView.IsShowing());
        Assert.Equal("WaveLose", userService.UserData.ActionType);
        game.Game.Click("CurrencyStorePanelView.OnCloseButtonClick");

        Assert.True(panel.TryAgainVideoButton.gameObject.activeSelf);
        game.Game.Click("TryAgainPanelView.OnTryAgainVideoButtonClick");
        // Free, gem and video retries have each counted, so RetryCount reads 3, and the buff is
        // applied again.
        Assert.Equal(new object[] { "WaveActive", 3, 0.5f }, new object[] { userService.UserData.ActionType, userService.UserData.RetryCount, userService.GetUserBonusAmount("DamageBuff") });

        PlayWave(game);
        game.Game.Click("LoseWavePanelView.OnTryAgainButtonClick");
        // Shrinking the cooldown to 2 s and waiting 4 s lets it expire, which brings the free
        // button back.
        userService.UserData.FreeRetryRemainTime = 2;
        game.Game.Wait(4f);
        Assert.True(panel.TryAgainFreeButton.gameObject.activeSelf);
        Assert.Empty(PlayerLoop.Exceptions);
      }
    }

    [Fact]
    public void TimeWarpRestartsFromWaveOneWithTheObstaclesBack()
    {
      using (var game = new TestGame().BootAfterTutorial())
      {
        var userService = Prepare(game, us =>
        {
          // Wave 11 with every obstacle destroyed; the restart in Prepare loads these values as
          // the save.
          us.UserData.CurrentWave = 11;
          foreach (var userObstacle in us.UserObstacleList)
          {
            us.SetUserObstacleHealth(userObstacle, 0);
          }
        });
        game.Game.Click("WhatsNewPanelView.OnCloseButtonClick");
        PlayWave(game);
        game.Game.Click("LoseWavePanelView.OnTimeWarpButtonClick");
        var panel = Views.TimeWarpPanelView;
        Assert.Equal("Wave 11", panel.LastCheckPointText.text);
        Assert.True(panel.FirstWaveButton.gameObject.activeSelf);
        // Map select stays hidden because no map has been finished yet.
        Assert.False(panel.SelectMapButton.gameObject.activeSelf);

        game.Game.Click("TimeWarpPanelView.OnFirstWaveButtonClick");
        Assert.Equal(1, userService.UserData.CurrentWave);
        Assert.Equal("TowerSetup", userService.UserData.ActionType);
        Assert.Equal(MenuType.TowerSetup, Views.MainMenuView.CurrentMenuType);
        // Going back to wave 1 restores every obstacle's health.
        Assert.All(userService.UserObstacleList, x => Assert.True(x.Health > 0));
        Assert.False(Views.LoseWavePanelView.IsShowing());

        game.Game.Click("MainMenuView.OnStartWaveButtonClick");
        Assert.Equal("WaveActive", userService.UserData.ActionType);
        Assert.Empty(PlayerLoop.Exceptions);
      }
    }

    [Fact]
    public void FinishedMapLeadsToSelectingTheUnlockedHardMap()
    {
      using (var game = new TestGame().BootAfterTutorial())
      {
        // The last wave of map 1 with the towers a player has by then (tower 1 at slot 5, tower 3
        // at slot 1, both upgraded, the buff tower at slot 2).
        var userService = Prepare(game, us =>
        {
          us.UserData.CurrentWave = 11;
          PlaceTowers(us, (1, 5, 3), (2, 2, 2), (3, 1, 3));
        });
        game.Game.Click("WhatsNewPanelView.OnCloseButtonClick");
        PlayWave(game);
        // Winning the last wave finishes the map once and keeps the wave at 11 instead of
        // advancing.
        Assert.Equal(new object[] { "FinishMap", 1, 11 }, new object[] { userService.UserData.ActionType, userService.GetUserMap(1).CompleteCount, userService.UserData.CurrentWave });
        Assert.Contains("Frost King", Views.FinishMapPanelView.DescriptionText.text);
        // The enemy name element must be absent from the screen text at this point.
        Assert.DoesNotContain("HeroEnemyNameText", game.Game.Screen());
        game.Game.Click("FinishMapPanelView.OnContinueButtonClick");
        Assert.Contains("NormalMapClearText=\"Cleared\"", game.Game.Screen());
        var row = Views.SelectMapPanelView.List.Single();
        Assert.True(row.HardMapButton.gameObject.activeSelf);

        game.Game.Click("SelectMapElementView.OnHardMapButtonClick");
        // The hard map is map 2 and starts at wave 1.
        Assert.Equal(new[] { 2, 1 }, new[] { userService.UserData.CurrentMapId, userService.UserData.CurrentWave });
        Assert.Equal("TowerSetup", userService.UserData.ActionType);
        Assert.Equal("Textures/map_2", Views.MapView.Map.sprite.name);
        Assert.False(Views.FinishMapPanelView.IsShowing() || Views.SelectMapPanelView.IsShowing());

        // The hard map stays locked until its unlock map is cleared.
        userService.GetUserMap(1).CompleteCount = 0;
        Views.SelectMapPanelView.Show();
        // Show then Init reread the map state; the row captured earlier is checked again
        // afterwards.
        Views.SelectMapPanelView.Init();
        Assert.False(row.HardMapButton.gameObject.activeSelf);
        Assert.True(row.HardMapLockedContainer.activeSelf);
        Assert.Empty(PlayerLoop.Exceptions);
      }
    }

    [Fact]
    public void StoreSellsCurrencyPacksAndLeavesUnpaidOnesUngranted()
    {
      using (var game = new TestGame().BootAfterTutorial())
      {
        var userService = (UserService)game.UserService;
        OpenStore(game);
        // Eight products, in id order 101 to 108.
        Assert.Equal(new[] { 101, 102, 103, 104, 105, 106, 107, 108 }, Views.StorePanelView.List.Select(x => x.StoreProduct.StoreProductId));

        // Product 105 is paid in gems: they drop to 0 while 500 coins are granted, as the earn
        // panel shows.
        game.Click<StoreElementView>(x => x.StoreProduct.StoreProductId == 105, "OnBuyButtonClick");
        Assert.Equal(new long[] { 0, 520 }, new[] { userService.UserData.UserGem, userService.UserData.UserCoin });
        Assert.Equal("x500", Views.EarnPanelView.CurrencyAmountText.text);
        game.Game.Click("EarnPanelView.OnConfirmButtonClick");

        // Product 101 goes through billing, which is left unpaid, so the purchase fails with an
        // alert, grants nothing and clears the purchasing flag.
        game.Click<StoreElementView>(x => x.StoreProduct.StoreProductId == 101, "OnBuyButtonClick");
        Assert.Equal(userService.GetUIText("PurchaseFailText"), Views.AlertPanelView.AlertText.text);
        Assert.Equal(0, userService.UserData.UserGem);
        Assert.False(Views.StorePanelView.IsPurchasing);

        // Completing gem_50 from outside credits 50 gems to the zero balance.
        SC.Resolve<IAPService>().CompletePurchaseForTest("gem_50");
        Assert.Equal(50, userService.UserData.UserGem);
        Assert.Empty(PlayerLoop.Exceptions);
      }
    }

    [Fact]
    public void CurrencyStoreOffersThePacksThatCoverTheCost()
    {
      using (var game = new TestGame().BootAfterTutorial())
      {
        // Five gems is too few for product 105.
        var userService = Prepare(game, us => us.UserData.UserGem = 5);
        OpenStore(game);
        game.Click<StoreElementView>(x => x.StoreProduct.StoreProductId == 105, "OnBuyButtonClick");

        var panel = Views.CurrencyStorePanelView;
        Assert.True(panel.IsShowing());
        Assert.Equal("Not enough Gems", panel.TitleText.text);
        // Only the gem packs are offered, in this order.
        Assert.Equal(new[] { "gem_50", "gem_300" }, panel.List.Select(x => x.StoreProduct.Sku));
        // Starting the unpaid pack purchase changes nothing until billing completes.
        game.Game.Click("CurrencyStoreElementView#1.OnBuyButtonClick");
        Assert.Equal(5, userService.UserData.UserGem);

        SC.Resolve<IAPService>().CompletePurchaseForTest("gem_50");
        // The completed purchase adds 50 to the 5 and closes the currency store.
        Assert.Equal(55, userService.UserData.UserGem);
        Assert.False(panel.IsShowing());
        Assert.Empty(PlayerLoop.Exceptions);
      }
    }

    [Fact]
    public void StarterBundleShowsItsCountdownEndsUnpaidAndClosesAtZero()
    {
      using (var game = new TestGame().BootAfterTutorial())
      {
        var userService = (UserService)game.UserService;
        var hud = Views.HUDView;
        Assert.True(hud.BundleButton.gameObject.activeSelf);
        game.Game.Click("HUDView.OnBundleButtonClick");
        var panel = Views.StoreProductBundlePanelView;
        // Right after boot the bundle countdown reads in the 23rd hour.
        Assert.Contains("23h", panel.RemainTimeText.text);

        game.Game.Click("StoreProductBundlePanelView.OnBuyButtonClick");
        Assert.Equal(userService.GetUIText("PurchaseFailText"), Views.AlertPanelView.AlertText.text);
        Assert.False(panel.UserStoreProductBundle.Purchased);
        // The failed purchase leaves the bundle unbought and the gem balance at 10.
        Assert.Equal(10, userService.UserData.UserGem);
        game.Game.Click("AlertPanelView.OnConfirmButtonClick");

        // A 2 s remaining time expires during the 4 s wait, which closes the panel and hides the
        // HUD button.
        panel.UserStoreProductBundle.RemainTime = 2;
        game.Game.Wait(4f);
        Assert.False(panel.IsShowing());
        Assert.False(hud.BundleButton.gameObject.activeSelf);
        Assert.Empty(PlayerLoop.Exceptions);
      }
    }

    [Fact]
    public void GameSpeedButtonShowsOnceOwnedAndDoublesTime()
    {
      using (var game = new TestGame().BootAfterTutorial())
      {
        var hud = Views.HUDView;
        Assert.False(hud.GameSpeedButton.gameObject.activeSelf);
        OpenStore(game);
        // The store row is found by product type instead of a fixed id.
        game.Click<StoreElementView>(x => x.StoreProduct.ProductType == "GameSpeed", "OnBuyButtonClick");
        // Unpaid, the feature stays off.
        Assert.False(game.UserService.UserStats.EnabledGameSpeed);
        game.Game.Click("AlertPanelView.OnConfirmButtonClick");

        SC.Resolve<IAPService>().CompletePurchaseForTest("game_speed");
        // The completed purchase raises a second alert that must be confirmed.
        game.Game.Click("AlertPanelView.OnConfirmButtonClick");
        game.Game.Click("StorePanelView.OnCloseButtonClick");
        game.Game.Click("WhatsNewPanelView.OnCloseButtonClick");
        Assert.True(hud.GameSpeedButton.gameObject.activeSelf);
        // Owning the feature does not change speed; time runs at 1 once no panel is open.
        Assert.Equal(1f, Time.timeScale);

        game.Game.Click("HUDView.OnGameSpeedButtonClick");
        Assert.Equal(2f, Time.timeScale);
        Assert.Equal("2x", hud.GameSpeedText.text);
        game.Game.Click("HUDView.OnGameSpeedButtonClick");
        Assert.Equal(1f, Time.timeScale);
      }
    }

    [Fact]
    public void SalesmanTradesCoinsAfterHisWaveOrLeavesOnRejectOrTimeout()
    {
      using (var game = new TestGame().BootAfterTutorial())
      {
        // All three outcomes run in one game; each iteration sets wave 5, 500 coins and the towers
        // again before its restart.
        foreach (string leave in new[] { "Buy", "Reject", "Timeout" })
        {
          var userService = Prepare(game, us =>
          {
            us.UserData.CurrentWave = 5;
            us.UserData.UserCoin = 500;
            PlaceTowers(us);
          });
          // Reseeds after the restart, whose boot seeded 0, so the salesman's offer is the same on
          // every run.
          UnityEngine.Random.InitState(1);
          game.Game.Click("WhatsNewPanelView.OnCloseButtonClick");
          PlayWave(game);
          var panel = Views.SalesmanPanelView;
          var salesman = userService.UserSalesman;
          Assert.True(panel.IsShowing());
          // Coin, gem and orb balances before the decision, in that order.
          long[] balances = { userService.UserData.UserCoin, userService.UserData.UserGem, userService.UserData.UserOrb };

          if (leave == "Timeout")
          {
            // The bar shows what is left of the 30 s.
            game.Game.Wait(panel.CountdownBar.fillAmount * 30f - 0.5f);
            Assert.True(panel.IsShowing());
            game.Game.Wait(1f);
          }
          else
          {
            game.Game.Click("SalesmanPanelView.On" + leave + "ButtonClick");
          }
          if (leave == "Buy")
          {
            balances[0] -= salesman.CostAmount;
            // A Gem offer pays into gems; any other offer type pays into orbs.
            balances[salesman.SalesmanOffer.OfferType == "Gem" ? 1 : 2] += salesman.ReceiveAmount;
            game.Game.Click("EarnPanelView.OnConfirmButtonClick");
          }
          Assert.Equal(balances, new[] { userService.UserData.UserCoin, userService.UserData.UserGem, userService.UserData.UserOrb });
          // Whatever the outcome, the next wave, 6, is already active.
          Assert.Equal(new object[] { 6, "WaveActive" }, new object[] { userService.UserData.CurrentWave, userService.UserData.ActionType });
          // After 8 s the salesman has gone into cooldown and the panel is gone.
          game.Game.Wait(8f);
          Assert.Equal("Cooldown", salesman.ActionType);
          Assert.False(panel.IsShowing());
        }
        Assert.Empty(PlayerLoop.Exceptions);
      }
    }

    [Fact]
    public void BonusmanComesOnlyWhenAnAdIsThere()
    {
      using (var game = new TestGame().BootAfterTutorial())
      {
        var userService = Prepare(game, BonusmanWave);
        game.Game.Click("WhatsNewPanelView.OnCloseButtonClick");
        PlayWave(game);
        game.Game.Wait(1f);
        // Without an ad the bonusman never shows: play moves past wave 7 and he goes straight into
        // cooldown.
        Assert.Equal(new object[] { true, "WaveActive", "Cooldown" }, new object[] { userService.UserData.CurrentWave > 7, userService.UserData.ActionType, userService.UserBonusman.ActionType });
        Assert.False(Views.BonusmanPanelView.IsShowing());
        Assert.Empty(PlayerLoop.Exceptions);
      }
    }

    [Fact]
    public void BonusmanWithAnAdPaysHisBonusAndTheWaveGoesOn()
    {
      using (var game = new TestGame().BootAfterTutorial())
      {
        var userService = Prepare(game, BonusmanWave);
        game.AddAd();
        foreach (var bonus in userService.BonusList)
        {
          // Zero weight on every other bonus type leaves only the Gem bonus to be drawn.
          bonus.Weight = bonus.BonusType == "Gem" ? 1 : 0;
        }
        game.Game.Click("WhatsNewPanelView.OnCloseButtonClick");
        PlayWave(game);
        // The gem bonus is 5.
        Assert.Equal("x5", Views.BonusmanPanelView.CurrencyAmountText.text);
        long gem = userService.UserData.UserGem;

        game.Game.Click("BonusmanPanelView.OnWatchAdsButtonCLick");
        // Watching the ad credits the 5 gems at once.
        Assert.Equal(gem + 5, userService.UserData.UserGem);
        game.Game.Click("EarnPanelView.OnConfirmButtonClick");
        game.Game.Wait(8f);
        Assert.Equal(new object[] { 8, "WaveActive", "Cooldown" }, new object[] { userService.UserData.CurrentWave, userService.UserData.ActionType, userService.UserBonusman.ActionType });
        // The balance is checked again after 8 s so that no second credit arrives later.
        Assert.Equal(gem + 5, userService.UserData.UserGem);
        // The ad callback and the fallback timer count the one ad once.
        Assert.Equal(1, userService.UserAchievementList.First(x => x.Achievement.AchievementType == "WatchVideo").Amount);
        Assert.False(Views.BonusmanPanelView.IsShowing());
        Assert.Empty(PlayerLoop.Exceptions);
      }
    }

    [Fact]
    public void RetryCostFollowsTheRetryCountAndAFreeRowIsKeptOnlyWithAds()
    {
      // A plain Boot is enough here because only service methods are called, not panels.
      using (var game = new TestGame().Boot())
      {
        var userService = (UserService)game.UserService;
        // Retry counts 0, 1 and 2 map to 5, 10 and 20 gems; count 7 lies past the list and still
        // gets 20, the last row.
        Assert.Equal(new[] { 5, 10, 20, 20 }, new[] { 0, 1, 2, 7 }.Select(count =>
        {
          userService.UserData.RetryCount = count;
          return userService.GetCurrentRetryConfig().GemCost;
        }));

        // A zero-cost first row is a free retry.
        userService.RetryConfigList[0].GemCost = 0;
        userService.UserData.RetryCount = 0;
        // Without an ad the free row is skipped: RetryCount moves to 1 and the 10-gem row is
        // returned.
        Assert.Equal(10, userService.GetCurrentRetryConfig().GemCost);
        Assert.Equal(1, userService.UserData.RetryCount);
        userService.UserData.RetryCount = 0;
        game.AddAd();
        // With an ad the free row is kept and the count stays 0.
        Assert.Equal(0, userService.GetCurrentRetryConfig().GemCost);
        Assert.Equal(0, userService.UserData.RetryCount);
      }
    }

    [Fact]
    public void SalesmanCostIsAWholeNumberOfRatesUpToTheCap()
    {
      using (var game = new TestGame().Boot())
      {
        var userService = (UserService)game.UserService;
        // Only the first offer (Gem, 100 coins each, 50 to 1000) can be drawn.
        foreach (var offer in userService.SalesmanOfferList.Skip(1))
        {
          offer.Weight = 0;
        }
        userService.UserData.UserCoin = 49;
        // 49 coins is below the 50-coin minimum, so the salesman does not come.
        Assert.False(userService.UpdateSalesmanAction("Come"));

        // 275 coins hold two whole rates of 100, so he costs 200 for 2 gems; 1050 coins hold ten,
        // capped at 1000 for 10.
        foreach (var (coin, cost, receive) in new[] { (275L, 200L, 2L), (1050L, 1000L, 10L) })
        {
          userService.UserData.UserCoin = coin;
          Assert.True(userService.UpdateSalesmanAction("Come"));
          Assert.Equal((cost, receive), ((long)userService.UserSalesman.CostAmount, (long)userService.UserSalesman.ReceiveAmount));
        }
      }
    }

    [Fact]
    public void StarterBundleIsGrantedOnce()
    {
      using (var game = new TestGame().BootAfterTutorial())
      {
        var userService = (UserService)game.UserService;
        long coin = userService.UserData.UserCoin, gem = userService.UserData.UserGem;

        // The same product completes twice.
        SC.Resolve<IAPService>().CompletePurchaseForTest("starter_pack");
        SC.Resolve<IAPService>().CompletePurchaseForTest("starter_pack");

        // Only one grant lands: 1000 coins, 100 gems and tower 4, and the HUD bundle button is
        // hidden.
        Assert.Equal(new[] { coin + 1000, gem + 100 }, new[] { userService.UserData.UserCoin, userService.UserData.UserGem });
        Assert.Equal(1, userService.GetUserTower(4).GachaLevel);
        Assert.False(Views.HUDView.BundleButton.gameObject.activeSelf);
      }
    }

    [Fact]
    public void ClosingAPausePanelResumesOnlyWhenNoOtherIsOpen()
    {
      using (var game = new TestGame().BootAfterTutorial())
      {
        // Right after boot the What's New panel is open and time is paused.
        Assert.Equal(0f, Time.timeScale);
        game.Game.Click("HUDView.OnSettingButtonClick");
        game.Game.Click("WhatsNewPanelView.OnCloseButtonClick");
        // Closing one panel while settings is still open keeps time paused.
        Assert.Equal(0f, Time.timeScale);

        game.Game.Click("SettingPanelView.OnCloseButtonClick");
        // Closing the last open panel resumes time.
        Assert.Equal(1f, Time.timeScale);
      }
    }
  }
}
