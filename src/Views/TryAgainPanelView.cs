/*
 * Shows the retry panel after a lost wave, offering three ways to retry: a free retry once its
 * cooldown is over, a rewarded video ad, or paying gems. Init reads the retry config and
 * subscribes to the gem count and the free-retry timer, so labels and button visibility stay up to
 * date. Each route sets WatchingAds and then calls HandleAdsWatched. That method acts only while
 * the flag is set, clears it, restarts the current wave and closes both this panel and the lose
 * panel.
 */
using VELTEVEX.Business;
using Melsatra;
using Melsatra.AdsService;
using UnityEngine;
using UnityEngine.UI;

namespace VELTEVEX.Views
{
    public class TryAgainPanelView : BasePanelView
    {
        /// <summary>
        /// Resolved on first use through the AdsService getter, and may stay null if no ads service
        /// is registered.
        /// </summary>
        private IAdsService _AdsService;

        public Text GemText;
        public Button TryAgainFreeButton;
        public GameObject TryAgainFreeBlock;
        public Text TryAgainFreeRemainTimeText;

        public Button TryAgainVideoButton;
        public Image TryAgainVideoBackground;
        public Text TryAgainVideoText;
        public Text TryAgainBonusText;

        public Button TryAgainGemButton;
        public Text TryAgainGemCostText;

        public Image RotateBg;
        /// <summary>
        /// Set just before a retry is granted and cleared by HandleAdsWatched. This stops the video
        /// button from starting a second ad while one is playing.
        /// </summary>
        public bool WatchingAds;

        private IAdsService AdsService
        {
            get
            {
                if (_AdsService == null) Melsatra.SC.TryResolve(out _AdsService);
                return _AdsService;
            }
        }

        public RetryConfig RetryConfig { get; set; }

        public void Init()
        {
            WatchingAds = false;
            RetryConfig = UserService.GetCurrentRetryConfig();

            TryAgainGemCostText.text = RetryConfig.GemCost.ToString();
            // RetryBonusAmount is scaled to a percentage; for example, 0.2 shows as "20".
            TryAgainBonusText.text = string.Format(UserService.GetUIText("LoseWavePanelText3"), (UserService.GetGeneralConfig("RetryBonusAmount") * 100).ToString());

            AddDisposable(PropertyWeakSubscription.Subscribe<UserData, long>(UserService.UserData, () => UserService.UserData.UserGem, OnUserGemChanged));
            AddDisposable(PropertyWeakSubscription.Subscribe<UserData, int>(UserService.UserData, () => UserService.UserData.FreeRetryRemainTime, OnFreeRetryRemainTimeChanged));

            // Called directly once, because the subscriptions only react to later changes.
            OnUserGemChanged();
            OnFreeRetryRemainTimeChanged();
            RefreshButton();
            RefreshLanguage();
        }

        /// <summary>
        /// If the free retry is available, only the free button shows. Otherwise the gem button
        /// always shows, the video button shows when an ad is ready, and the block replaces it when
        /// no ad is ready.
        /// </summary>
        public void RefreshButton()
        {
            var freeRetryAvailable = UserService.UserData.FreeRetryRemainTime == 0;
            var hasAds = AdsService != null && AdsService.HasAds(VELTEVEXApplicationDetails.CurrentDetails.DefaultAdZoneKey);
            TryAgainFreeButton.gameObject.SetActive(freeRetryAvailable); //free trial
            TryAgainFreeBlock.SetActive(!freeRetryAvailable && !hasAds);

            TryAgainVideoButton.gameObject.SetActive(!freeRetryAvailable && hasAds);
            TryAgainGemButton.gameObject.SetActive(!freeRetryAvailable);

            // The show event is tracked every time the refresh leaves the video button visible.
            if (TryAgainVideoButton.gameObject.activeSelf)
                UserService.TapjoyTrackEvent("VideoRetryShow_", UserService.UserData.CurrentWave, string.Empty);
        }

        public void OnUserGemChanged()
        {
            GemText.text = Converters.ShortenNumberText(UserService.UserData.UserGem);
        }

        public void OnFreeRetryRemainTimeChanged()
        {
            TryAgainFreeRemainTimeText.text = Converters.UnitTimerText(UserService.UserData.FreeRetryRemainTime, true, 2);
            // Buttons are refreshed only when the timer reaches 0, which brings the free button
            // back; other ticks just update the countdown text.
            if (UserService.UserData.FreeRetryRemainTime == 0) RefreshButton();
        }

        public void OnTryAgainFreeButtonClick()
        {
            // The cooldown is restarted before the retry is granted, so the free option is hidden
            // next time until the timer runs out again.
            UserService.RefreshFreeRetryCooldown();
            WatchingAds = true;
            HandleAdsWatched();
        }

        public void OnTryAgainVideoButtonClick()
        {
            SoundManager.PlayButtonGeneral();
            // With no service or no ad ready, a no-ads panel opens instead, and WatchingAds is
            // left unchanged.
            if (AdsService == null || !AdsService.HasAds(VELTEVEXApplicationDetails.CurrentDetails.DefaultAdZoneKey))
            {
                ViewManager.NoAdsPanelView.Show();
                ViewManager.NoAdsPanelView.Init();
            }
            else if (!WatchingAds)
            {
                UserService.TapjoyTrackEvent("VideoRetryPlay_", UserService.UserData.CurrentWave, string.Empty);
                WatchingAds = true;
                SoundManager.Pause();
                // Sound stays paused while the ad plays. The callback does not check the played
                // flag: it resumes sound, grants the retry and counts one "WatchVideo" toward
                // achievements.
                AdsService.PlayAd(VELTEVEXApplicationDetails.CurrentDetails.DefaultAdZoneKey, played =>
                {
                    SoundManager.Resume();
                    HandleAdsWatched();
                    UserService.UpdateAchievementAmount("WatchVideo", 1);
                });
            }
        }

        public void OnTryAgainGemButtonClick()
        {
            SoundManager.PlayButtonGeneral();
            // Gems are spent only if there are enough; otherwise the currency store opens, asking
            // for the retry's gem cost.
            if (UserService.CanSpendGem(RetryConfig.GemCost))
            {
                UserService.SpendGem(RetryConfig.GemCost);
                WatchingAds = true;
                HandleAdsWatched();
            }
            else
            {
                ViewManager.CurrencyStorePanelView.Show();
                ViewManager.CurrencyStorePanelView.Init("Gem", RetryConfig.GemCost);
            }
        }

        /// <summary>
        /// Handle after watching the video
        /// </summary>
        public void HandleAdsWatched()
        {
            // The flag check makes sure one retry is granted per click or ad. The game action is
            // switched to "WaveActive" last, after the wave and standby enemies are reset, so
            // enemies start moving only once everything is ready.
            if (WatchingAds)
            {
                WatchingAds = false;
                UserService.CheckUpdateWaveRecord();
                UserService.Retry(UserService.UserData.CurrentWave, true);
                ViewManager.MapView.InitUpdateStandbyEnemyView();
                SoundManager.PlayMusic("background_music");
                Close();
                ViewManager.LoseWavePanelView.Close();
                UserService.UpdateGameAction("WaveActive");
            }
        }

        public void Update()
        {
            if (RotateBg.gameObject.activeSelf)
            {
                // Turns 0.6 degrees per frame, so the speed depends on the frame rate.
                RotateBg.transform.localEulerAngles = new Vector3(0, 0, RotateBg.transform.localEulerAngles.z - 0.6f);
            }
        }
    }
}
