/*
 * Drives the settings and pause panel, which covers music and sound toggles kept in PlayerPrefs,
 * language selection, buttons that open external pages or a mail draft, purchase restore, server
 * mail and a block of cheat buttons. Init resets the reset-confirmation counter, reloads both
 * volumes and pushes them to SoundManager, and hides the cloud, restore and language controls. It
 * shows each cheat control only when the application details enable cheats. Every cheat handler
 * calls UserService.MarkUsedCheat before changing anything, and the tower, enemy and
 * currency-reset cheats save each changed record through its DAO right away. Text built from
 * localized strings is rebuilt in RefreshLanguage, which Init calls last.
 */
using UnityEngine;
using System;
using System.Linq;
using UnityEngine.UI;
using DG.Tweening;
using VELTEVEX.Business;
using VELTEVEX.Services;
using Melsatra;

namespace VELTEVEX.Views
{
    public class SettingPanelView : BasePausePanelView
    {
        SocialService _SocialService;
        /// <summary>
        /// Resolved lazily from the service container and cached after the first access.
        /// </summary>
        SocialService SocialService
        {
            get
            {
                if(_SocialService == null)
                {
                    _SocialService = Melsatra.SC.Resolve<SocialService>();
                }
                return _SocialService;
            }
        }

        public Text MusicText;
        public Text SoundText;
        public GameObject MusicOn;
        public GameObject MusicOff;
        public GameObject SoundOn;
        public GameObject SoundOff;
        public Button CloudSaveButton;
        public Button RestoreButton;
        public GameObject LanguageContainer;
        public Image ENBackground;
        public Image ZHTWBackground;
        public Image ZHCNBackground;
        public Text ENText;
        public Text ZHTWText;
        public Text ZHCNText;

        [Header("Cheat")]
        public Button UnlockAllButton;
        public Button TowerLevelUpButton;
        public Button GachaLevelUpButton;
        public Button EarnCoinButton;
        public Button EarnGemButton;
        public Button EarnOrbButton;
        public Button ResetCurrencyButton;
        public Button ToggleHUDCheatButton;
        public Text ToggleHUDCheatText;
        public Button ForceBonusmanButton;
        public Text ForceBonusmanText;
        public Button ForceSalesmanButton;
        public Text ForceSalesmanText;
        public Button CheatIAPButton;
        public Text CheatIAPText;
        public Button ResetButton;
        public Text ResetText;
        /// <summary>
        /// Extra objects shown or hidden together with the cheat buttons in Init.
        /// </summary>
        public GameObject[] CheatObjects;

        /// <summary>
        /// Volumes act as on/off flags: the toggles only switch between 0 and 1, and the On/Off
        /// objects and labels compare against exactly those values.
        /// </summary>
        float _musicVolume;
        float _soundVolume;

        /// <summary>
        /// Counts taps on the reset button; Init sets it back to zero, so reopening the panel
        /// requires the two-tap confirmation again.
        /// </summary>
        int _resetCount;

        public void Init()
        {
            _resetCount = 0;
            ResetText.text = "Reset Game!";

            // PlayerPrefs.GetFloat returns 0 for a missing key, so on a fresh install both music
            // and sound start off.
            _musicVolume = PlayerPrefs.GetFloat("music_volume");
            _soundVolume = PlayerPrefs.GetFloat("sound_volume");
            // Both update methods write the value back to PlayerPrefs and SoundManager, so
            // re-applying the loaded values here keeps the two in step.
            UpdateMusicVolume();
            UpdateSoundVolume();
            InvokeCommitDatabase();

            // These three controls start hidden each time Init runs.
            CloudSaveButton.gameObject.SetActive(false);
            RestoreButton.gameObject.SetActive(false);
            LanguageContainer.SetActive(false);

            // Each cheat control's visibility follows EnableCheat, and the label refreshes run
            // whether or not the controls are shown.
            UnlockAllButton.gameObject.SetActive(VELTEVEXApplicationDetails.CurrentDetails.EnableCheat);
            TowerLevelUpButton.gameObject.SetActive(VELTEVEXApplicationDetails.CurrentDetails.EnableCheat);
            GachaLevelUpButton.gameObject.SetActive(VELTEVEXApplicationDetails.CurrentDetails.EnableCheat);
            EarnCoinButton.gameObject.SetActive(VELTEVEXApplicationDetails.CurrentDetails.EnableCheat);
            EarnGemButton.gameObject.SetActive(VELTEVEXApplicationDetails.CurrentDetails.EnableCheat);
            EarnOrbButton.gameObject.SetActive(VELTEVEXApplicationDetails.CurrentDetails.EnableCheat);
            ToggleHUDCheatButton.gameObject.SetActive(VELTEVEXApplicationDetails.CurrentDetails.EnableCheat);
            RefreshToggleHUDCheatText();
            ForceBonusmanButton.gameObject.SetActive(VELTEVEXApplicationDetails.CurrentDetails.EnableCheat);
            ForceSalesmanButton.gameObject.SetActive(VELTEVEXApplicationDetails.CurrentDetails.EnableCheat);
            RefreshForceButtonText();
            CheatIAPButton.gameObject.SetActive(VELTEVEXApplicationDetails.CurrentDetails.EnableCheat);
            RefreshCheatIAPText();
            ResetCurrencyButton.gameObject.SetActive(VELTEVEXApplicationDetails.CurrentDetails.EnableCheat);
            ResetButton.gameObject.SetActive(VELTEVEXApplicationDetails.CurrentDetails.EnableCheat);
            foreach (var cheatObject in CheatObjects)
            {
                cheatObject.gameObject.SetActive(VELTEVEXApplicationDetails.CurrentDetails.EnableCheat);
            }
            RefreshLanguage();
        }      

        public void UpdateMusicVolume()
        {
            PlayerPrefs.SetFloat("music_volume", _musicVolume);
            SoundManager.MusicVolume = _musicVolume;
            // MusicOn or MusicOff is shown only for a volume of exactly 1 or 0; any other stored
            // value hides both and is labelled off.
            MusicOn.SetActive(_musicVolume == 1);
            MusicOff.SetActive(_musicVolume == 0);
            UpdateMusicText();
        }

        public void UpdateMusicText()
        {
            // Built from localized strings, e.g. the music word, ':' and the on text when the
            // volume is 1.
            MusicText.text = UserService.GetUIText("MusicText") + ":" + (_musicVolume == 1 ? UserService.GetUIText("OnText") : UserService.GetUIText("OffText"));
        }

        public void UpdateSoundVolume()
        {
            PlayerPrefs.SetFloat("sound_volume", _soundVolume);
            SoundManager.SoundVolume = _soundVolume;
            SoundOn.SetActive(_soundVolume == 1);
            SoundOff.SetActive(_soundVolume == 0);
            UpdateSoundText();
        }

        public void UpdateSoundText()
        {
            SoundText.text = UserService.GetUIText("SoundText") + ":" + (_soundVolume == 1 ? UserService.GetUIText("OnText") : UserService.GetUIText("OffText"));
        }

        public void OnMusicButtonClick()
        {
            SoundManager.PlayButtonGeneral();
            // A stored value that is neither 0 nor 1 matches no branch and stays unchanged, though
            // UpdateMusicVolume still saves it again.
            if(_musicVolume == 0)
            {
                _musicVolume = 1;
            }
            else if (_musicVolume == 1)
            {
                _musicVolume = 0;
            }
            UpdateMusicVolume();
        }

        public void OnSoundButtonClick()
        {
            SoundManager.PlayButtonGeneral();
            if(_soundVolume == 0)
            {
                _soundVolume = 1;
            }
            else if(_soundVolume == 1)
            {
                _soundVolume = 0;
            }
            UpdateSoundVolume();
        }

        public void OnLeaderboardButtonClick()
        {
            SoundManager.PlayButtonGeneral();
            // The score is submitted and the leaderboard opened only after the social service
            // reports success; a failure shows the localized login-fail alert.
            SocialService.Init(success =>
                {
                    if (success)
                    {
                        UserService.SubmitLeaderboardScore();
                        SocialService.ShowLeaderBoard();
                    }
                    else
                    {
                        ViewManager.AlertPanelView.Show();
                        ViewManager.AlertPanelView.Init(UserService.GetUIText("GameCenterLoginFailText"));
                    }
                });
        }

        public void OnServerMailButtonClick()
        {
            SoundManager.PlayButtonGeneral();
            // Show runs before Init, so the panel is already visible while Init shows its loading
            // text and fetches mail.
            ViewManager.ServerMailPanelView.Show();
            ViewManager.ServerMailPanelView.Init();
        }

        public void OnRateUsButtonClick()
        {
            SoundManager.PlayButtonGeneral();
            Application.OpenURL("market://details?id=APP_PACKAGE_ID");
        }

        public void OnMoreGameButtonClick()
        {
            SoundManager.PlayButtonGeneral();
            ViewManager.MoreGamePanelView.Init();
            ViewManager.MoreGamePanelView.Show();
        }

        public void OnFollowUsButtonClick()
        {
            SoundManager.PlayButtonGeneral();
            ViewManager.OpenFacebookLink();
        }

        public void OnMelsatraButtonClick()
        {
            SoundManager.PlayButtonGeneral();
            Application.OpenURL("http://www.gamestudio.example");
        }

        public void OnCloudSaveButtonClick()
        {
            SoundManager.PlayButtonGeneral();
            ViewManager.CloudActionPanelView.Init(false);
            ViewManager.CloudActionPanelView.Show();
        }

        public void OnRestoreButtonClick()
        {
            SoundManager.PlayButtonGeneral();
            IAPService iapService = SC.Resolve<IAPService>();
            // Either outcome shows an alert, with localized success or failure text.
            iapService.Restore(success =>{
                if(success)
                {
                    ViewManager.AlertPanelView.Show();
                    ViewManager.AlertPanelView.Init(UserService.GetUIText("RestoreSuccessText"));
                }
                else
                {
                    ViewManager.AlertPanelView.Show();
                    ViewManager.AlertPanelView.Init(UserService.GetUIText("RestoreFailText"));
                }
            });
        }

        public void OnCreditsButtonClick()
        {
            SoundManager.PlayButtonGeneral();
        }

        public void OnMailButtonClick()
        {
            SoundManager.PlayButtonGeneral();
            string address = "support@gamestudio.example";
            string subject = "Support%20For%20Summoners%20Greed";
            // The body opens with a block of diagnostics between two marker lines: current UTC
            // time, skin name, application version, device identifier, device model and operating
            // system.
            string body =   "--------DO NOT DELETE!--------" + Environment.NewLine +
                " UTC Time:" + DateTime.UtcNow.ToUniversalTime() + Environment.NewLine +
                " Game:" + ApplicationDetails.CurrentDetails.SkinName + Environment.NewLine +
                " Version:" + ApplicationDetails.CurrentDetails.ApplicationVersion + Environment.NewLine +
                " Reference ID:" + SystemInfo.deviceUniqueIdentifier + Environment.NewLine +
                SystemInfo.deviceModel + " OS:" + SystemInfo.operatingSystem + Environment.NewLine +
                "--------DO NOT DELETE!--------" + Environment.NewLine;
            
            // The greeting is appended before escaping, so the whole body is encoded as one query
            // value.
            body = EscapeURL(body + "Dear Melsatra, " + Environment.NewLine);
            Debug.Log("mailto:" +address+ "?subject=" +subject+ "&body=" +body);
            Application.OpenURL("mailto:" +address+ "?subject=" +subject+ "&body=" +body);
        }

        string EscapeURL(string url)
        {
            return WWW.EscapeURL(url).Replace("+","%20");
        }

        public void OnLanguageButtonClick()
        {
            SoundManager.PlayButtonGeneral();
            // The container is hidden again by OnLanguageCloseButtonClick; opening it recolours
            // the buttons for the current language.
            LanguageContainer.SetActive(true);
            UpdateLanguageBackground();
        }

        public void OnLanguageCloseButtonClick()
        {
            SoundManager.PlayButtonClose();
            LanguageContainer.SetActive(false);
        }

        public void OnENButtonClick()
        {
            SoundManager.PlayButtonGeneral();
            // Each language button saves the code, recolours the selector, then triggers the view
            // manager's language refresh.
            UserService.SetLanguage("EN");
            UpdateLanguageBackground();
            ViewManager.RefreshLanguage();
        }

        public void OnZHTWButtonClick()
        {
            SoundManager.PlayButtonGeneral();
            UserService.SetLanguage("zhTW");
            UpdateLanguageBackground();
            ViewManager.RefreshLanguage();
        }

        public void OnZHCNButtonClick()
        {
            SoundManager.PlayButtonGeneral();
            UserService.SetLanguage("zhCN");
            UpdateLanguageBackground();
            ViewManager.RefreshLanguage();
        }

        public void UpdateLanguageBackground()
        {
            // The current language's button gets the blue sprite and blue outline, and the others
            // get green; e.g. with zhTW current, ZHTWBackground and ZHTWText are blue while the EN
            // and zhCN pairs are green.
            ENBackground.sprite = UserService.CurrentLanguage == "EN" ? ViewManager.UIAtlas.GetSprite("button_blue") : ViewManager.UIAtlas.GetSprite("button_green");
            ZHTWBackground.sprite = UserService.CurrentLanguage == "zhTW" ? ViewManager.UIAtlas.GetSprite("button_blue") : ViewManager.UIAtlas.GetSprite("button_green");
            ZHCNBackground.sprite = UserService.CurrentLanguage == "zhCN" ? ViewManager.UIAtlas.GetSprite("button_blue") : ViewManager.UIAtlas.GetSprite("button_green");

            ENText.GetComponent<Outline>().effectColor = UserService.CurrentLanguage == "EN" ? GameColor.BlueOutline : GameColor.GreenOutline;
            ZHTWText.GetComponent<Outline>().effectColor = UserService.CurrentLanguage == "zhTW" ? GameColor.BlueOutline : GameColor.GreenOutline;
            ZHCNText.GetComponent<Outline>().effectColor = UserService.CurrentLanguage == "zhCN" ? GameColor.BlueOutline : GameColor.GreenOutline;
        }

        public void OnUnlockAllButtonClick()
        {
            SoundManager.PlayButtonGeneral();

            UserService.MarkUsedCheat();
            // Every tower is set to gacha level 1 and saved before its gacha-level info is
            // updated; every enemy becomes unlocked and no longer new.
            foreach (UserTower userTower in UserService.UserTowerDict.Values)
            {
                userTower.GachaLevel = 1;
                Models.UserTowerDao.Save(userTower);
                UserService.UpdateTowerGachaLevelInfo(userTower, userTower.GachaLevel);
            }

            foreach (UserEnemy userEnemy in UserService.UserEnemyDict.Values)
            {
                userEnemy.IsUnlocked = true;
                userEnemy.IsNew = false;
                Models.UserEnemyDao.Save(userEnemy);
            }
        }

        public void OnTowerLevelUpButtonClick()
        {
            SoundManager.PlayButtonGeneral();

            UserService.MarkUsedCheat();
            foreach (UserTower userTower in UserService.UserTowerDict.Values)
            {
                // The cap is the highest level among the upgrade rows for this tower's growth
                // type; with no matching row, Max throws on the empty sequence.
                int maxLevel = UserService.TowerUpgradeList.Where(x => x.GrowthType == userTower.Tower.GrowthType).Max(x => x.Level);

                // Adds 20 levels without passing the cap: level 70 with cap 100 becomes 90, while
                // level 85 would reach 105 and is set to 100.
                if (userTower.Level + 20 < maxLevel)
                {
                    userTower.Level += 20;
                }
                else
                {
                    userTower.Level = maxLevel;
                }

                Models.UserTowerDao.Save(userTower);
                UserService.UpdateTowerUpgradeInfo(userTower, userTower.Level);
            }
        }

        public void OnGachaLevelUpButtonClick()
        {
            SoundManager.PlayButtonGeneral();

            UserService.MarkUsedCheat();
            foreach (UserTower userTower in UserService.UserTowerDict.Values)
            {
                // Raises each tower one gacha level, up to 9: a tower at 9 is skipped, and one at
                // 3 gets level-4 info applied, becomes 4 and has its piece count reset to 0.
                if (userTower.GachaLevel < 9)
                {
                    // The info update receives the new level explicitly, so calling it before the
                    // increment still applies level + 1.
                    UserService.UpdateTowerGachaLevelInfo(userTower, userTower.GachaLevel + 1);
                    userTower.GachaLevel++;
                    userTower.PieceCount = 0;
                    Models.UserTowerDao.Save(userTower);
                }
            }
        }

        public void OnEarnCoinButtonClick()
        {
            SoundManager.PlayButtonGeneral();

            UserService.MarkUsedCheat();
            // The earn cheats add fixed amounts through UserService on each tap: ten billion
            // coins, 10000 gems or 10000 orbs.
            UserService.EarnCoin(10000000000);
        }

        public void OnEarnGemButtonClick()
        {
            SoundManager.PlayButtonGeneral();

            UserService.MarkUsedCheat();
            UserService.EarnGem(10000);
        }

        public void OnEarnOrbButtonClick()
        {
            SoundManager.PlayButtonGeneral();

            UserService.MarkUsedCheat();
            UserService.EarnOrb(10000);
        }
        public void OnResetCurrencyButtonClick()
        {
            SoundManager.PlayButtonGeneral();

            UserService.MarkUsedCheat();

            // Zeroes all three currencies in one UserData save, then clears each achievement's
            // progress amount and saves each one separately.
            UserService.UserData.UserCoin = 0;
            UserService.UserData.UserGem = 0;
            UserService.UserData.UserOrb = 0;
            Models.UserDataDao.Save(UserService.UserData);

            foreach (var userAchievement in UserService.UserAchievementList) {
                userAchievement.Amount = 0;
                Models.UserAchievementDao.Save(userAchievement);
            }
        }

        /// <summary>
        /// The toggle handlers play no click sound.
        /// </summary>
        public void OnToggleHUDCheatButtonClick()
        {
            UserService.MarkUsedCheat();
            // WaveProgressButton's active state stands for all three HUD buttons: each is set to
            // the opposite of that one state, so all three end up matching.
            bool cheatButtonsShown = ViewManager.HUDView.WaveProgressButton.gameObject.activeSelf;
            ViewManager.HUDView.WaveProgressButton.gameObject.SetActive(!cheatButtonsShown);
            ViewManager.HUDView.LoseWaveButton.gameObject.SetActive(!cheatButtonsShown);
            ViewManager.HUDView.CompleteWaveButton.gameObject.SetActive(!cheatButtonsShown);
            RefreshToggleHUDCheatText();
        }

        public void RefreshToggleHUDCheatText()
        {
            // Reads the same button the toggle flips, so the label reports on or off for all
            // three.
            bool cheatButtonsShown = ViewManager.HUDView.WaveProgressButton.gameObject.activeSelf;
            ToggleHUDCheatText.text = "HUD Cheat Button: " + (cheatButtonsShown ? "on" : "off");
        }

        public void OnForceBonusmanButtonClick()
        {
            UserService.MarkUsedCheat();
            UserService.ToggleForceBonusmanNextWave();
            RefreshForceButtonText();
        }

        public void OnForceSalesmanButtonClick()
        {
            UserService.MarkUsedCheat();
            UserService.ToggleForceSalesmanNextWave();
            RefreshForceButtonText();
        }

        public void RefreshForceButtonText()
        {
            // Both labels are rebuilt from UserService's flags after either toggle, so they stay
            // correct whichever button was pressed.
            ForceBonusmanText.text = UserService.CheatForceBonusman ? "Force Bonusman: on" : "Force Bonusman: off";
            ForceSalesmanText.text = UserService.CheatForceSalesman ? "Force Salesman: on" : "Force Salesman: off";
        }

        /// <summary>
        /// The flag lives in UserService; this handler only flips it and rebuilds the label.
        /// </summary>
        public void OnCheatIAPButtonClick()
        {
            UserService.MarkUsedCheat();
            UserService.ToggleCheatBuyIAP();
            RefreshCheatIAPText();
        }

        public void RefreshCheatIAPText()
        {
            CheatIAPText.text = UserService.CheatBuyIAP ? "Cheat buy IAP: on" : "Cheat buy IAP: off";            
        }

        public void OnResetButtonClick()
        {
            SoundManager.PlayButtonGeneral();
            // The first tap only arms the reset and changes the label; any later tap, until Init
            // zeroes the counter, finds ProjectRoot by name and resets the game.
            if (_resetCount == 0) {
                ++_resetCount;
                ResetText.text = "Tap again to Reset!";
            }
            else
            {
                // GameObject.Find returns null when no active object named ProjectRoot exists, so
                // this needs that object active in the scene.
                GameObject.Find("ProjectRoot").GetComponent<ProjectRoot>().ResetGame();
            }
        }

        public void OnCheatRestoreStone()
        {
            ViewManager.MapView.RestoreAllObstacleView (true ,true);
        }

        public override void Close ()
        {
            base.Close();
        }

        public override void RefreshLanguage()
        {
            // The music and sound labels combine localized strings with the current volumes, so
            // they are rebuilt before the base refresh.
            UpdateMusicText();
            UpdateSoundText();
            base.RefreshLanguage();
        }
    }
}
