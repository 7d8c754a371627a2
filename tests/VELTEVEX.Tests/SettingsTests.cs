/*
 * Plays settings, achievements and server mail through a TestGame and checks user data,
 * PlayerPrefs, audio volumes and the text of Game.Screen(), whose fields appear as Name="value"
 * pairs matched as substrings. xUnit makes a new instance for each test, so each test has its own
 * _game, disposed in Dispose. Logged catches what a click writes to the console by swapping
 * Console.Out. WriteMails puts the mails a test needs, built with Mail and Reward, into mail.json
 * in the save folder. OpenSettings is the usual start: boot past the tutorial, close what's new
 * and open the settings panel.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using Melsatra;
using Melsatra.MailService;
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
  /// Achievements, settings (sound, music, language, leaderboard, links, cloud, restore) and
  /// server mail, played through the player's scene.
  /// </summary>
  public class SettingsTests : IDisposable
  {
    private readonly TestGame _game = new TestGame();

    public void Dispose()
    {
      _game.Dispose();
    }

    private Player.Game Game { get { return _game.Game; } }
    private IUserService UserService { get { return _game.UserService; } }
    private static ViewManager ViewManager { get { return SC.Resolve<ViewManager>(); } }

    private UserAchievement Achievement(string type)
    {
      return UserService.UserAchievementList.First(x => x.Achievement.AchievementType == type);
    }

    /// <summary>Runs the click and answers what it wrote to the console (the URL stand-in logs there).</summary>
    private string Logged(string click)
    {
      // Console.Out is put back in finally, so a click that throws still leaves the console as it
      // was for later tests.
      TextWriter console = Console.Out;
      var log = new StringWriter();
      Console.SetOut(log);
      try
      {
        Game.Click(click);
      }
      finally
      {
        Console.SetOut(console);
      }
      return log.ToString();
    }

    /// <summary>Writes the mailbox file of the save folder.</summary>
    private void WriteMails(params MailInfo[] mails)
    {
      // System.Text.Json with default options keeps MailInfo's property names as they are; each
      // call replaces the whole file.
      File.WriteAllText(Path.Combine(_game.Folder, "mail.json"), JsonSerializer.Serialize(mails));
    }

    private static MailInfo Mail(string title, params MailRewardInfo[] rewards)
    {
      // MailId reuses the title, so two mails given the same title in one call share an id.
      return new MailInfo { MailId = title, Title = title, Message = title + " message", RewardList = rewards.ToList() };
    }

    private static MailRewardInfo Reward(string type, long value)
    {
      return new MailRewardInfo { RewardType = type, RewardValue = value };
    }

    /// <summary>After the tutorial, with the settings panel open.</summary>
    private void OpenSettings()
    {
      _game.BootAfterTutorial();
      Game.Click("WhatsNewPanelView.OnCloseButtonClick");
      Game.Click("HUDView.OnSettingButtonClick");
    }

    [Fact]
    public void AchievementsCountTheirSourcesAndCollectingPaysAndStartsAgain()
    {
      // A longer play left two summons counted and a free retry used (its cooldown running).
      _game.BootAfterTutorial();
      // Saved through the DAO before the restart, so the relaunched game reads 2 from the
      // database.
      Achievement("SummonCount").Amount = 2;
      UserAchievementDao.Save(Achievement("SummonCount"));
      UserService.UserData.FreeRetryRemainTime = 600;
      _game.Restart();
      _game.AddAd();
      Game.Click("WhatsNewPanelView.OnCloseButtonClick");

      // No tower yet: the wave is lost and retried through a video.
      Game.Click("MainMenuView.OnStartWaveButtonClick");
      // With no tower placed, 90 seconds lose the wave; retrying by video counts one WatchVideo.
      Game.Wait(90f);
      Game.Click("LoseWavePanelView.OnTryAgainButtonClick");
      Game.Click("TryAgainPanelView.OnTryAgainVideoButtonClick");
      Assert.Equal(1, Achievement("WatchVideo").Amount);

      Assert.False(ViewManager.HUDView.AchievementNotice.activeSelf);
      _game.Summon();
      Game.Click("TowerGachaPanelView.OnCloseButtonClick");
      // The summon takes SummonCount from 2 to 3, its target, which turns the HUD notice on.
      Assert.Equal(3, Achievement("SummonCount").Amount);
      Assert.True(ViewManager.HUDView.AchievementNotice.activeSelf);

      Game.Tap("TowerSlot_5");
      Game.Click("SelectTowerElementView.OnSelectButtonClick");
      Game.Click("MainMenuView.OnCloseEditButtonClick");
      Game.Click("MainMenuView.OnStartWaveButtonClick");
      // Waits up to 90 seconds for wave 1 to be cleared.
      for (int i = 0; i < 90 && UserService.UserData.CurrentWave == 1; i++)
      {
        Game.Wait(1f);
      }
      Assert.Equal(1, Achievement("CompleteWave").Amount);
      Assert.True(Achievement("KillEnemy").Amount > 0);

      Game.Click("HUDView.OnAchievementButtonClick");
      Assert.Contains("AmountText=\"3/3\"", Game.Screen());
      long orbs = UserService.UserData.UserOrb;
      UserAchievement summons = Achievement("SummonCount");
      _game.Click<AchievementElementView>(x => x.UserAchievement == summons, "OnRewardButtonClick");
      // Collecting pays 10 orbs, sets the count back to 0 (0/3) and turns the notice off.
      Assert.Equal(orbs + 10, UserService.UserData.UserOrb);
      Assert.Equal(0, Achievement("SummonCount").Amount);
      Assert.Contains("AmountText=\"0/3\"", Game.Screen());
      Assert.False(ViewManager.HUDView.AchievementNotice.activeSelf);
      // A second tap on the stale button pays nothing.
      _game.Click<AchievementElementView>(x => x.UserAchievement == summons, "OnRewardButtonClick");
      Assert.Equal(orbs + 10, UserService.UserData.UserOrb);
    }

    [Fact]
    public void MusicAndSoundButtonsSwitchPrefsVolumeAndTexts()
    {
      OpenSettings();
      Assert.Contains("MusicText=\"Music:On\" SoundText=\"Sound:On\"", Game.Screen());

      Game.Click("SettingPanelView.OnMusicButtonClick");
      // The default of -1 tells a stored 0 apart from a missing key.
      Assert.Equal(0f, PlayerPrefs.GetFloat("music_volume", -1));
      Assert.Equal(0f, AudioController.GetCategoryVolume("Music"));
      Assert.Equal(1f, AudioController.GetCategoryVolume("Sound"));
      Assert.Contains("MusicText=\"Music:Off\" SoundText=\"Sound:On\"", Game.Screen());

      Game.Click("SettingPanelView.OnSoundButtonClick");
      Assert.Equal(0f, PlayerPrefs.GetFloat("sound_volume", -1));
      Assert.Equal(0f, AudioController.GetCategoryVolume("Sound"));
      Assert.Contains("MusicText=\"Music:Off\" SoundText=\"Sound:Off\"", Game.Screen());

      // The choice outlives a restart.
      _game.Restart();
      Game.Click("HUDView.OnSettingButtonClick");
      Assert.Equal(0f, AudioController.GetCategoryVolume("Music"));
      Assert.Contains("MusicText=\"Music:Off\" SoundText=\"Sound:Off\"", Game.Screen());
      Game.Click("SettingPanelView.OnMusicButtonClick");
      Assert.Equal(1f, AudioController.GetCategoryVolume("Music"));
      Assert.Contains("MusicText=\"Music:On\"", Game.Screen());
    }

    [Fact]
    public void LanguageButtonsRefreshTheTextsAndLaterPanelsOpenInThatLanguage()
    {
      // A longer play left a damage buff running, which the HUD shows.
      _game.BootAfterTutorial();
      UserBonus damageBuff = UserService.GetUserBonus("DamageBuff");
      // An amount of 0.5 shows as "+50%" on the HUD.
      damageBuff.Amount = 0.5f;
      damageBuff.RemainWave = 1;
      UserBonusDao.Save(damageBuff);
      _game.Restart();
      Game.Click("WhatsNewPanelView.OnCloseButtonClick");
      Game.Click("HUDView.OnSettingButtonClick");
      Assert.Contains("DamageBuffText=\"Damage +50%\"", Game.Screen());

      Game.Click("SettingPanelView.OnLanguageButtonClick");
      Assert.True(ViewManager.SettingPanelView.LanguageContainer.activeSelf);
      Game.Click("SettingPanelView.OnZHCNButtonClick");
      string screen = Game.Screen();
      Assert.Equal("zhCN", PlayerPrefs.GetString("language"));
      Assert.Contains("DamageBuffText=\"伤害 +50%\"", screen);
      Assert.Contains("MusicText=\"音乐:开\" SoundText=\"音效:开\"", screen);
      Assert.Contains("ENText=\"英文\" ZHTWText=\"繁体中文\" ZHCNText=\"简体中文\"", screen);
      // The chosen language's button gets the blue background and the others the green one.
      Assert.Equal("button_blue", ViewManager.SettingPanelView.ZHCNBackground.sprite.name);
      Assert.Equal("button_green", ViewManager.SettingPanelView.ENBackground.sprite.name);

      Game.Click("SettingPanelView.OnZHTWButtonClick");
      Assert.Contains("MusicText=\"音樂:開\"", Game.Screen());
      Game.Click("SettingPanelView.OnLanguageCloseButtonClick");
      Game.Click("SettingPanelView.OnCloseButtonClick");
      Game.Click("HUDView.OnAchievementButtonClick");
      // A panel opened after the switch shows the traditional Chinese name, so later panels use
      // the stored language.
      Assert.Contains("AchievementNameText=\"召喚師\"", Game.Screen());

      Game.Click("AchievementPanelView.OnCloseButtonClick");
      Game.Click("HUDView.OnSettingButtonClick");
      Game.Click("SettingPanelView.OnENButtonClick");
      Game.Click("SettingPanelView.OnCloseButtonClick");
      Game.Click("HUDView.OnAchievementButtonClick");
      // Switching back to English leaves no Chinese text in the achievement panel.
      Assert.DoesNotContain("召喚師", Game.Screen());
      Assert.Contains("DamageBuffText=\"Damage +50%\"", Game.Screen());
    }

    [Fact]
    public void LeaderboardSignInRefusedShowsTheLoginFailAlert()
    {
      OpenSettings();
      string log = Logged("SettingPanelView.OnLeaderboardButtonClick");
      // The social sign-in here refuses, so no score is sent and the alert appears.
      Assert.Contains("Social sign-in refused", log);
      Assert.DoesNotContain("Social score", log);
      Assert.Contains("AlertPanelView AlertText=\"Sign-in failed.\"", Game.Screen());
    }

    [Fact]
    public void LinksOpenTheirUrlsAndMoreGamesOpensItsPanel()
    {
      OpenSettings();
      // Opening a URL here writes "OpenURL: " and the address to the console, which Logged
      // returns; credits opens none.
      Assert.Contains("OpenURL: market://details?id=APP_PACKAGE_ID", Logged("SettingPanelView.OnRateUsButtonClick"));
      Assert.Contains("OpenURL: https://www.facebook.com/", Logged("SettingPanelView.OnFollowUsButtonClick"));
      Assert.Contains("OpenURL: http://www.gamestudio.example", Logged("SettingPanelView.OnMelsatraButtonClick"));
      string mail = Logged("SettingPanelView.OnMailButtonClick");
      Assert.Contains("OpenURL: mailto:support@gamestudio.example?subject=", mail);
      // The mail subject carries the version after a percent-encoded colon.
      Assert.Contains("Version%3A" + ApplicationDetails.CurrentDetails.ApplicationVersion, mail);
      Assert.DoesNotContain("OpenURL", Logged("SettingPanelView.OnCreditsButtonClick"));

      Game.Click("SettingPanelView.OnMoreGameButtonClick");
      Assert.Contains("MoreGamePanelView", Game.Screen());
      Assert.Contains("OpenURL: http://m.onelink.me/example-link-1", Logged("MoreGamePanelView.OnTTBButtonClick"));
      Assert.Contains("OpenURL: http://m.onelink.me/example-link-2", Logged("MoreGamePanelView.OnEVLButtonClick"));
      Assert.Contains("OpenURL: http://m.onelink.me/example-link-3", Logged("MoreGamePanelView.OnREDButtonClick"));
    }

    [Fact]
    public void ServerMailListsCollectsTheFirstRewardAndKeepsAMailWhoseRemovalFails()
    {
      OpenSettings();
      WriteMails(Mail("Gift", Reward("gem", 5), Reward("coin", 100)), Mail("Sorry", Reward("coin", 50)));
      Game.Click("SettingPanelView.OnServerMailButtonClick");
      string screen = Game.Screen();
      // The count shows mails held against the limit of 30.
      Assert.Contains("MailCountText=\"2 / 30\"", screen);
      Assert.Contains("MailTitleText=\"Gift\"", screen);
      Assert.Contains("MailTitleText=\"Sorry\"", screen);

      long gems = UserService.UserData.UserGem, coins = UserService.UserData.UserCoin;
      // ServerMailElementView#1 is the first listed mail, Gift; collecting it pays only its first
      // reward, 5 gems, and removes it.
      Game.Click("ServerMailElementView#1.OnRewardButtonClick");
      Assert.Equal(gems + 5, UserService.UserData.UserGem);
      Assert.Equal(coins, UserService.UserData.UserCoin);
      screen = Game.Screen();
      Assert.Contains("MailCountText=\"1 / 30\"", screen);
      Assert.DoesNotContain("\"Gift\"", screen);

      // The server lost the other mail meanwhile: the removal answers null and the row stays.
      File.Delete(Path.Combine(_game.Folder, "mail.json"));
      // With the file gone the removal fails, so the coins are not paid and Sorry stays listed.
      Game.Click("ServerMailElementView#1.OnRewardButtonClick");
      Assert.Equal(coins, UserService.UserData.UserCoin);
      Assert.Contains("MailCountText=\"1 / 30\"", Game.Screen());
      Assert.Contains("MailTitleText=\"Sorry\"", Game.Screen());
    }

    [Fact]
    public void CloudAndRestoreButtonsStayHiddenAndTheirPanelAndServiceStillWork()
    {
      OpenSettings();
      Assert.False(ViewManager.SettingPanelView.CloudSaveButton.gameObject.activeSelf);
      Assert.False(ViewManager.SettingPanelView.RestoreButton.gameObject.activeSelf);

      // Backup, as OnCloudSaveButtonClick would open it.
      ViewManager.CloudActionPanelView.Init(false);
      ViewManager.CloudActionPanelView.Show();
      Game.Click("CloudActionPanelView.OnUploadButtonClick");
      // The upload copies the database into the cloud folder and shows the success text, icon and
      // the saved date from PlayerPrefs.
      Assert.True(File.Exists(Path.Combine(_game.Folder, "cloud", "veltevex.db")));
      Assert.Contains("ResultText=\"Cloud save success!\"", Game.Screen());
      Assert.Equal("icon_cloudsuccess", ViewManager.CloudActionPanelView.ResultIcon.sprite.name);
      Assert.Contains(PlayerPrefs.GetString("last_cloud_save_date"), ViewManager.CloudActionPanelView.ResultDescriptionText.text);

      // The restore prompt answers its caller.
      var answers = new List<bool>();
      // Init(true, callback) sets up the restore prompt, which answers true for restore and false
      // for reject, in click order.
      ViewManager.CloudActionPanelView.Init(true, answers.Add);
      Game.Click("CloudActionPanelView.OnRestoreButtonClick");
      Game.Click("CloudActionPanelView.OnRejectButtonClick");
      Assert.Equal(new[] { true, false }, answers);

      // Restore purchases: the billing stand-in restores nothing.
      SC.Resolve<IAPService>().Restore(success => Assert.False(success));
      Game.Click("SettingPanelView.OnRestoreButtonClick");
      Assert.Contains("AlertPanelView AlertText=\"Restore failed.\"", Game.Screen());
    }

    [Fact]
    public void AchievementProgressIsClampedAtTheTargetAndStopsThere()
    {
      _game.BootAfterTutorial();
      UserAchievement kills = Achievement("KillEnemy");
      // Two short of the target, adding 5 stops at the target instead of going 3 over; a further 5
      // changes nothing, and other achievements stay at 0.
      kills.Amount = kills.Achievement.Amount - 2;
      UserService.UpdateAchievementAmount("KillEnemy", 5);
      Assert.Equal(kills.Achievement.Amount, kills.Amount);
      Assert.True(UserService.UserData.HasAchievementReward);
      UserService.UpdateAchievementAmount("KillEnemy", 5);
      Assert.Equal(kills.Achievement.Amount, kills.Amount);
      Assert.Equal(0, Achievement("CompleteWave").Amount);

      // Collecting one leaves the flag on while another is still collectable.
      UserAchievement summons = Achievement("SummonCount");
      // SummonCount reaches its target of 3, so two rewards are collectable and the flag clears
      // only after both are collected.
      UserService.UpdateAchievementAmount("SummonCount", 3);
      UserService.CollectUserAchievementReward(kills);
      Assert.True(UserService.UserData.HasAchievementReward);
      UserService.CollectUserAchievementReward(summons);
      Assert.False(UserService.UserData.HasAchievementReward);
    }

    [Fact]
    public void MailRewardTypesPayTheirCurrencyAndUnknownTypesPayNothing()
    {
      OpenSettings();
      // Five mails: 7 coins, 3 "learning" paid as orbs, 4 "gem_no_ads" paid as gems, 9 "ticket"
      // and a mail with no reward that pay nothing.
      WriteMails(Mail("a", Reward("coin", 7)), Mail("b", Reward("learning", 3)), Mail("c", Reward("gem_no_ads", 4)), Mail("d", Reward("ticket", 9)), Mail("e"));
      Game.Click("SettingPanelView.OnServerMailButtonClick");
      UserData user = UserService.UserData;
      long coins = user.UserCoin, orbs = user.UserOrb, gems = user.UserGem;
      for (int i = 0; i < 5; i++)
      {
        // Each click collects whichever mail is now first, so five clicks empty the list.
        Game.Click("ServerMailElementView#1.OnRewardButtonClick");
      }
      // Only the three known types pay: coins +7, orbs +3, gems +4.
      Assert.Equal(new[] { coins + 7, orbs + 3, gems + 4 }, new[] { user.UserCoin, user.UserOrb, user.UserGem });
      Assert.Contains("MailCountText=\"0 / 30\"", Game.Screen());
    }
  }
}
