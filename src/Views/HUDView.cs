/*
 * Runs the main in-game HUD: it shows currencies, wave number, active buffs, the bundle offer and
 * the game-speed toggle, and routes button clicks to the panels held by ViewManager. Init must run
 * first: it loads the user data, bundle and buff objects, subscribes a handler to each watched
 * property and calls every handler once so the screen starts in step with current values. In-app
 * purchase callbacks registered in InitIAP grant rewards and close store panels. OnTutorialUpdate
 * controls which HUD parts are visible while the tutorial is running, and a set of cheat buttons
 * can complete or lose waves and skip the tutorial.
 */
using System;
using System.Linq;
using DG.Tweening;
using Melsatra;
using VELTEVEX.Business;
using VELTEVEX.Models;
using VELTEVEX.Services;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

namespace VELTEVEX.Views
{
    /// <summary>
    /// 大廳/HUD 畫面
    /// </summary>
    public class HUDView : BaseUIView
    {
        #region Services

        /// <summary>
        /// Resolved in Init through TryResolve and left null when no service is registered; every
        /// use checks for null first.
        /// </summary>
        private TapjoyService _tapjoyService;
        private AppsFlyerService _appsFlyerService;

        #endregion

        #region References

        public GameObject UIContainer;
        public CanvasGroup GachaButton;
        public GameObject GachaNotice;
        public CanvasGroup OtherUIContainer;
        public Text GemText;
        public Text OrbText;
        public Image CurrentWaveBg;
        public Text CurrentWaveText;
        public CanvasGroup DamageBuffContainer;
        public Text DamageBuffText;
        public CanvasGroup EarnCoinBuffContainer;
        public Text EarnCoinBuffText;
        public GameObject AchievementNotice;
        public Text EnemyCountText;
        public CanvasGroup BundleButton;
        public Image BundleIcon;
        public GameObject BundleRotateBg;
        public Text BundleRemainTimeText;
        public Button GameSpeedButton;
        public Text GameSpeedText;
        public GameObject GameSpeed1;
        public GameObject GameSpeed2;
        public Button SkipTutorialButton;
        public Button WaveProgressButton;
        public Text WaveProgressText;
        public Button CompleteWaveButton;
        public Button LoseWaveButton;

        #endregion

        #region Data

        public UserData UserData { get; set; }
        public UserBonus DamageBuff { get; set; }
        public UserBonus EarnCoinBuff { get; set; }
        public UserStoreProductBundle UserStoreProductBundle { get; set; }
        /// <summary>
        /// Set to false on the first bundle click and never set back to true in this class, so
        /// FixedUpdate stops spinning the background for the rest of this view's life.
        /// </summary>
        private bool _rotateBundleBg = true;

        #endregion

        public void Init()
        {
            // Each service is optional, so resolution failures are tolerated here and not treated
            // as errors.
            Melsatra.SC.TryResolve(out _tapjoyService);
            Melsatra.SC.TryResolve(out _appsFlyerService);

            UserData = UserService.UserData;

            // The bundle may be null when no offer is available. Its icon, handlers and
            // subscriptions are only set up inside this block, and both bundle handlers
            // dereference it without a check.
            UserStoreProductBundle = UserService.GetAvailableUserStoreProductBundle();
            if (UserStoreProductBundle != null)
            {
                BundleIcon.sprite = ViewManager.UIAtlas.GetSprite("icon_starter_pack_" + UserStoreProductBundle.StoreProductId);
                BundleIcon.SetNativeSize();

                AddDisposable(PropertyWeakSubscription.Subscribe(UserStoreProductBundle, () => UserStoreProductBundle.Purchased, OnStoreProductBundlePurchasedChanged));
                AddDisposable(PropertyWeakSubscription.Subscribe(UserStoreProductBundle, () => UserStoreProductBundle.RemainTime, OnStoreProductBundleRemainTimeChanged));

                // Called directly so the countdown text is filled, and an offer that has already
                // expired is hidden, before the first RemainTime change arrives.
                OnStoreProductBundleRemainTimeChanged();
            }

            DamageBuff = UserService.GetUserBonus("DamageBuff");
            EarnCoinBuff = UserService.GetUserBonus("EarnCoinBuff");

            AddDisposable(PropertyWeakSubscription.Subscribe(UserData, () => UserData.UserGem, OnUserGemChanged));
            AddDisposable(PropertyWeakSubscription.Subscribe(UserData, () => UserData.UserOrb, OnUserOrbChanged));
            AddDisposable(PropertyWeakSubscription.Subscribe(UserData, () => UserData.ActionType, OnActionTypeChanged));
            AddDisposable(PropertyWeakSubscription.Subscribe(UserData, () => UserData.HasAchievementReward, OnHasAchievementRewardChanged));

            AddDisposable(PropertyWeakSubscription.Subscribe(DamageBuff, () => DamageBuff.RemainWave, OnDamageBuffChanged));
            AddDisposable(PropertyWeakSubscription.Subscribe(EarnCoinBuff, () => EarnCoinBuff.RemainWave, OnEarnCoinBuffChanged));

            // Game speed is watched on UserService.UserStats rather than UserData, because the
            // purchase path in InitIAP enables it through UserService.EnableGameSpeed.
            AddDisposable(PropertyWeakSubscription.Subscribe(UserService.UserStats, () => UserService.UserStats.EnabledGameSpeed, RefreshGameSpeedButton));

            RefreshGameSpeedButton();

            // Each handler is called once by hand so the HUD reflects the values already present,
            // without waiting for the first property change.
            OnUserGemChanged();
            OnUserOrbChanged();
            OnActionTypeChanged();
            OnHasAchievementRewardChanged();

            OnDamageBuffChanged();
            OnEarnCoinBuffChanged();

            UpdateCurrentWaveText();

            InitIAP();

            Debug.Log("unique identifier: " + SystemInfo.deviceUniqueIdentifier);

            // Runs after the bundle is loaded because it reads UserStoreProductBundle to decide
            // whether the bundle button may appear.
            OnTutorialUpdate();

            // RefreshLanguage reads DamageBuff and EarnCoinBuff without null checks, so it depends
            // on both having been fetched above.
            RefreshLanguage();
        }

        public void OnStoreProductBundlePurchasedChanged()
        {
            // The button is only hidden when the flag is true. A false value changes nothing, and
            // OnTutorialUpdate decides when the button is shown.
            if (UserStoreProductBundle.Purchased)
            {
                BundleButton.gameObject.SetActive(false);
                BundleRotateBg.gameObject.SetActive(false);
            }
        }

        public void OnStoreProductBundleRemainTimeChanged()
        {
            BundleRemainTimeText.text = Converters.UnitTimerText(UserStoreProductBundle.RemainTime, true);

            // Zero or negative remaining time hides the offer right away. The text above is still
            // written, so the last value shown is the expiry value.
            if (UserStoreProductBundle.RemainTime <= 0)
            {
                BundleButton.gameObject.SetActive(false);
                BundleRotateBg.gameObject.SetActive(false);
            }
        }

        public void OnUserGemChanged()
        {
            GemText.text = Converters.ShortenNumberText(UserData.UserGem);
        }

        public void OnUserOrbChanged()
        {
            OrbText.text = Converters.ShortenNumberText(UserData.UserOrb);
            // The gacha badge is shown whenever the player can afford one pull. The configured
            // GachaOrb cost is cast to int first, which drops any fractional part.
            GachaNotice.SetActive(UserService.CanSpendCurrency("Orb", (int)UserService.GetGeneralConfig("GachaOrb")));
        }

        public void OnActionTypeChanged()
        {
            // Only two action types cause work here. "WaveActive" refreshes the wave banner and
            // starts the wave on the map, and "FinishMap" opens the finish panel. Any other value
            // is ignored.
            if (UserData.ActionType == "WaveActive")
            {
                UpdateCurrentWaveText();
                ViewManager.MapView.StartWave();
                ViewManager.CheckResumeGame();
            }
            else if (UserData.ActionType == "FinishMap")
            {
                ViewManager.FinishMapPanelView.Init();
                ViewManager.FinishMapPanelView.Show();
            }
        }

        public void UpdateCurrentWaveText()
        {
            // The banner depends on whether the map id is odd: map 3 gives 3 % 2 = 1, which
            // selects the normal banner, and map 4 gives 0, which selects the hard banner. Zero
            // and negative ids also get the hard banner.
            CurrentWaveBg.sprite = UserData.CurrentMapId % 2 > 0 ? ViewManager.UIAtlas.GetSprite("banner_wave") : ViewManager.UIAtlas.GetSprite("banner_wave_hard");;
            CurrentWaveText.text = UserData.CurrentWave.ToString();
        }

        public void OnHasAchievementRewardChanged()
        {
            AchievementNotice.SetActive(UserData.HasAchievementReward);
        }

        public void OnDamageBuffChanged()
        {
            if (DamageBuff.RemainWave > 0)
            {
                // The fade-in only starts when the container is hidden, so repeated RemainWave
                // changes while the buff is active just update the text.
                if (!DamageBuffContainer.gameObject.activeSelf)
                {
                    DamageBuffContainer.gameObject.SetActive(true);

                    DamageBuffContainer.alpha = 0;
                    DamageBuffContainer.DOFade(1, 0.2f).SetUpdate(true);
                }

                // Amount is shown as a percentage, so an Amount of 0.5 is formatted as "50" into
                // the localized template.
                DamageBuffText.text = string.Format(UserService.GetUIText("DamageBonusText"), (DamageBuff.Amount * 100).ToString());
            }
            else
            {
                // The fade-out only starts when alpha is exactly 1, meaning after a finished
                // fade-in. The container is deactivated in the tween's completion callback.
                if (DamageBuffContainer.alpha == 1)
                {
                    DamageBuffContainer.DOFade(0, 0.2f).SetUpdate(true).OnComplete(() => DamageBuffContainer.gameObject.SetActive(false));
                }
            }
        }

        public void OnEarnCoinBuffChanged()
        {
            if (EarnCoinBuff.RemainWave > 0)
            {
                if (!EarnCoinBuffContainer.gameObject.activeSelf)
                {
                    EarnCoinBuffContainer.gameObject.SetActive(true);

                    EarnCoinBuffContainer.alpha = 0;
                    EarnCoinBuffContainer.DOFade(1, 0.2f).SetUpdate(true);
                }

                // The coin buff is shown as a multiplier one above Amount, so an Amount of 1 is
                // shown as 2.
                EarnCoinBuffText.text = string.Format(UserService.GetUIText("CoinBonusText"), EarnCoinBuff.Amount + 1);
            }
            else
            {
                if (EarnCoinBuffContainer.alpha == 1)
                {
                    EarnCoinBuffContainer.DOFade(0, 0.2f).SetUpdate(true).OnComplete(() => EarnCoinBuffContainer.gameObject.SetActive(false));
                }
            }
        }

        public void RefreshGameSpeedButton()
        {
            // When the button goes from hidden to enabled, the ShakeObject component is switched
            // on. OnGameSpeedButtonClick switches it off again.
            if (GameSpeedButton.gameObject.activeSelf == false && UserService.UserStats.EnabledGameSpeed)
            {
                GameSpeedButton.GetComponent<ShakeObject>().enabled = true;
            }

            GameSpeedButton.gameObject.SetActive(UserService.UserStats.EnabledGameSpeed);
            // Only speeds 1 and 2 have their own icon. Any other speed hides both icons and only
            // the "Nx" text reflects it.
            GameSpeed1.gameObject.SetActive(ViewManager.GameSpeed == 1);
            GameSpeed2.gameObject.SetActive(ViewManager.GameSpeed == 2);
            GameSpeedText.text = ViewManager.GameSpeed + "x";
        }

        public void UpdateUIContainer()
        {
            // The whole HUD is hidden while the map is in edit or tower-setup mode, and shown in
            // every other case.
            if (ViewManager.IsEditMode || ViewManager.IsTowerSetupMode)
            {
                UIContainer.SetActive(false);
            }
            else
            {
                UIContainer.SetActive(true);
            }
        }

        public void OnAchievementButtonClick()
        {
            // Clicks are ignored while the wave-lost state is active, so no panel opens over the
            // lose flow. The settings and gacha handlers use the same guard.
            if (UserService.UserData.ActionType == "WaveLose")
            {
                return;
            }

            SoundManager.PlayButtonGeneral();

            ViewManager.AchievementPanelView.Show();
            ViewManager.AchievementPanelView.Init();
        }

        public void OnSettingButtonClick()
        {
            if (UserService.UserData.ActionType == "WaveLose")
            {
                return;
            }

            SoundManager.PlayButtonGeneral();

            ViewManager.SettingPanelView.Show();
            ViewManager.SettingPanelView.Init();
        }

        public void OnGachaButtonClick()
        {
            if (UserService.UserData.ActionType == "WaveLose")
            {
                return;
            }

            SoundManager.PlayOpenTowerGachaPanel();

            ViewManager.TowerGachaPanelView.Show();
            ViewManager.TowerGachaPanelView.Init();
        }

        public void OnBundleButtonClick()
        {
            SoundManager.PlayButtonGeneral();

            // The panel is shown before Init is given the bundle, the same order the other button
            // handlers use.
            ViewManager.StoreProductBundlePanelView.Show();
            ViewManager.StoreProductBundlePanelView.Init(UserStoreProductBundle);

            BundleRotateBg.gameObject.SetActive(false);
            _rotateBundleBg = false;
        }

        public void OnGameSpeedButtonClick()
        {
            GameSpeedButton.GetComponent<ShakeObject>().enabled = false;

            // Toggles between two speeds: 1 becomes 2, and any other value, including 2, goes back
            // to 1.
            if (ViewManager.GameSpeed == 1)
            {
                ViewManager.GameSpeed = 2;
            }
            else
            {
                ViewManager.GameSpeed = 1;
            }

            // CheckResumeGame is called after the speed changes so the new speed is applied
            // through ViewManager, then the button is redrawn.
            ViewManager.CheckResumeGame();
            RefreshGameSpeedButton();
        }

        public void FixedUpdate()
        {
            if (_rotateBundleBg && BundleButton.gameObject.activeSelf)
            {
                // Subtracts 0.5 degrees of z rotation on each physics step, so the spin speed
                // follows the fixed timestep rather than the frame rate.
                BundleRotateBg.transform.localEulerAngles = new Vector3(0, 0, BundleRotateBg.transform.localEulerAngles.z - 0.5f);
            }
        }

        

        #region InAppPurchase

        public void InitIAP()
        {
            IAPService iapService = null;
            // If no IAPService is registered, no purchase callbacks are attached, and purchases
            // get no reward or panel handling from this view.
            Melsatra.SC.TryResolve(out iapService);

            if (iapService != null)
            {
                iapService.AddPurchaseSuccessAction((productId, transactionId, receipt) =>
                {
                    // The product is looked up by the SKU the store reports, and the result is
                    // used below without a null check.
                    StoreProduct storeProduct = UserService.GetStoreProductBySku(productId);

                    // Bundles take their own path: the bundle panel closes, the contents are
                    // granted, and confirming the alert opens edit mode only when a tower can be
                    // assigned.
                    if (storeProduct.ProductType == "Bundle")
                    {
                        ViewManager.StoreProductBundlePanelView.Close();
                        ViewManager.StorePanelView.IsPurchasing = false;

                        UserService.EarnUserStoreProductBundle(storeProduct);

                        ViewManager.AlertPanelView.Show();
                        ViewManager.AlertPanelView.Init(UserService.GetUIText("BundlePurchaseSuccessText"), true, () =>
                        {
                            if (UserService.CanAssignUserTower())
                            {
                                ViewManager.MainMenuView.OnOpenEditButtonClick();
                            }
                        });
                    }
                    else
                    {
                        // Product types other than GameSpeed, Coin, Gem and Orb show nothing, but
                        // they still clear the purchasing flag and close the currency store below.
                        switch (storeProduct.ProductType)
                        {
                            case "GameSpeed":
                                UserService.EnableGameSpeed();

                                ViewManager.AlertPanelView.Show();
                                ViewManager.AlertPanelView.Init(UserService.GetUIText("BundlePurchaseSuccessText"));
                                break;
                            case "Coin":
                            case "Gem":
                            case "Orb":
                                ViewManager.EarnPanelView.Show();
                                ViewManager.EarnPanelView.Init(storeProduct.ProductType, storeProduct.Amount);
                                break;
                        }

                        ViewManager.StorePanelView.IsPurchasing = false;
                        ViewManager.CurrencyStorePanelView.Close();
                    }

                    // tapjoy
                    if (_tapjoyService != null)
                    {
                        _tapjoyService.TrackIAP(storeProduct.Sku, storeProduct.Amount, transactionId);
                    }
                });

                iapService.AddPurchaseSuccessDetailAction((product) =>
                {
                    var storeProduct = UserService.GetStoreProductBySku(product.definition.id);

                    // af validate
                    if (_appsFlyerService != null && storeProduct != null)
                    {
                        _appsFlyerService.ValidateIap(new AppsFlyerService.TrackIapEventParams
                        {
                            Product = product,
                            Currency = "USD",
                            Quantity = "1",
                            Revenue = storeProduct.PurchaseCost.ToString(),
                            Sku = storeProduct.Sku
                        });
                    }
                });

                iapService.AddPurchaseFailAction((productId, reason) =>
                {
                    // On failure the purchasing flag is cleared so the store can accept a new
                    // purchase, and a localized alert is shown.
                    Debug.Log("purchase fail reason: " + reason);

                    ViewManager.AlertPanelView.Show();
                    ViewManager.AlertPanelView.Init(UserService.GetUIText("PurchaseFailText"));
                    ViewManager.StorePanelView.IsPurchasing = false;
                });
            }
        }

        #endregion

        public void OnTutorialUpdate()
        {
            // The gacha button fades in once either orb-button tutorial has started, or once
            // Wave3LikeBubble has finished. Otherwise its alpha is set to 0 at once, which only
            // hides it visually.
            if (UserService.IsTutorialStarted("Wave1OrbButton") || UserService.IsTutorialStarted("Wave3OrbButton") || UserService.IsTutorialFinished("Wave3LikeBubble"))
            {
                GachaButton.DOFade(1, 0.2f).SetUpdate(true);
            }
            else
            {
                GachaButton.alpha = 0;
            }

            if (UserService.IsTutorialFinished("Wave1LikeBubble"))
            {
                OtherUIContainer.DOFade(1, 0.2f).SetUpdate(true);
            }
            else
            {
                OtherUIContainer.alpha = 0;
            }

            // The bundle button needs all four conditions: a bundle exists, time remains, it is
            // not purchased, and the Wave3LikeBubble tutorial has finished. Alpha is set to 0
            // before activation so the fade-in starts from invisible.
            if (UserStoreProductBundle != null && UserStoreProductBundle.RemainTime > 0 && !UserStoreProductBundle.Purchased && UserService.IsTutorialFinished("Wave3LikeBubble"))
            {
                BundleButton.alpha = 0;
                BundleButton.gameObject.SetActive(true);
                BundleButton.DOFade(1, 0.2f).SetUpdate(true);
            }
            else
            {
                BundleButton.gameObject.SetActive(false);
            }

            // The skip button only appears while the tutorial is unfinished, and only in builds
            // where EnableCheat is set.
            SkipTutorialButton.gameObject.SetActive(!UserService.IsTutorialFinished("Wave3LikeBubble") && VELTEVEXApplicationDetails.CurrentDetails.EnableCheat);
        }

        public void OnWaveProgressButtonClick()
        {
            UserService.ToggleCheatWaveIncrement();
            // Shows the increment that ToggleCheatWaveIncrement has just set, for example "+5
            // wave".
            WaveProgressText.text = "+" + UserService.CheatWaveIncrement + " wave";
        }

        public void OnCompleteWaveButtonClick()
        {
            // Cheat completion only works during an active wave. Standby enemies and the current
            // wave are cleared before CompleteWave, and standby enemies are rebuilt afterwards for
            // the next wave.
            if (UserData.ActionType == "WaveActive")
            {
                ViewManager.MapView.DespawnStandbyEnemyView();
                ViewManager.MapView.ClearEnemyWave();
                UserService.CompleteWave();
                ViewManager.MapView.InitUpdateStandbyEnemyView();
            }
            else
            {
                Debug.LogWarning("complete wave only after wave started");
            }
        }

        public void OnLoseWaveButtonClick()
        {
            if (UserData.ActionType == "WaveActive")
            {
                // LoseWave updates the game state before the map is cleared and the lose panel
                // opens. Outside an active wave, only a warning is logged.
                UserService.LoseWave();
                ViewManager.MapView.ClearEnemyWave();
                ViewManager.MapView.DespawnStandbyEnemyView();

                ViewManager.LoseWavePanelView.Show();
                ViewManager.LoseWavePanelView.Init();
            }
            else
            {
                Debug.LogWarning("lose wave only after wave started");
            }
        }

        public void OnSkipTutorialButtonClick()
        {
            // clear all tuto listeners
            ViewManager.TutorialListView.ClearDisposables();

            // mark finish
            foreach (UserTutorial userTutorial in UserService.UserTutorialDict.Values)
            {
                // Tutorials whose name contains the upgrade-skill prefix are left untouched. Every
                // other tutorial is set to finished and saved one by one.
                if (userTutorial.TutorialName.Contains(GameConfig.TutorialUpgradeSkillPrefix))
                {
                    continue;
                }

                userTutorial.ActionType = GameConfig.TutorialFinished;
                UserTutorialDao.Save(userTutorial);
            }

            // destroy ui

            if (ViewManager.IntroPanelView != null)
            {
                // The intro panel may already have been destroyed by its own finish event, which
                // is why it is checked for null first.
                Destroy(ViewManager.IntroPanelView.gameObject);
            }

            if (ViewManager.MapView.PlayerView == null)
            {
                ViewManager.MapView.SpawnPlayer();
            }

            // set to normal scene
            ViewManager.MapView.PlayTreasureChestAnimation(GameConfig.TreasureChestAnimationIdle);

            // restore all obstacles
            foreach (ObstacleView obstacleView in ViewManager.MapView.ObstacleViewList)
            {
                // Only obstacles whose Health is exactly 0 are restored.
                if (obstacleView.UserObstacle.Health == 0)
                {
                    obstacleView.TriggerRestoreObstacle(true);
                }
            }

            // set game server data
            UserService.UpdateGameAction(GameConfig.GameActionWaveActive);

            ViewManager.HUDView.OnTutorialUpdate();
            ViewManager.MainMenuView.OnTutorialUpdate();

            // After the mass update, the tutorial list is pointed at Wave3LikeBubble and
            // subscribed again, since its earlier listeners were cleared at the start.
            ViewManager.TutorialListView.UpdateTutorial(UserService.GetUserTutorial(GameConfig.TutorialWave3LikeBubble));
            ViewManager.TutorialListView.Subscribe();

            SoundManager.PlayMusic(SoundManager.MusicBackgroundMusic);
        }

        #region Language

        public override void RefreshLanguage()
        {
            // Buff texts are only rewritten for buffs that are active, so a hidden container keeps
            // its old text until its handler runs again.
            if (DamageBuff.RemainWave > 0)
            {
                DamageBuffText.text = string.Format(UserService.GetUIText("DamageBonusText"), (DamageBuff.Amount * 100).ToString());
            }

            if (EarnCoinBuff.RemainWave > 0)
            {
                EarnCoinBuffText.text = string.Format(UserService.GetUIText("CoinBonusText"), (EarnCoinBuff.Amount + 1).ToString());
            }

            base.RefreshLanguage();
        }

        #endregion

        private void Update()
        {
            // Escape also receives the Android back button. The UserData check ignores the key
            // until Init has run.
            if (Input.GetKeyUp(KeyCode.Escape) && UserData != null)
            {
                ViewManager.BackButtonClick();
            }
        }
    }
}
