/*
 * Shows one achievement row: icon, localized name and description, reward amount, a progress bar,
 * and a reward button that is visible only while the reward can be collected. Init fills the
 * static parts and subscribes to the achievement's Amount, so progress redraws whenever it
 * changes. When the panel reopens, it calls Resubscribe again, because closing cleared the row's
 * subscriptions. Collecting plays the gem effect, then grants the currency and marks the reward
 * collected through UserService. It uses the same check that decides whether the button is shown.
 */
using VELTEVEX.Business;
using Melsatra;
using System;
using System.Linq.Expressions;
using UnityEngine;
using UnityEngine.UI;

namespace VELTEVEX.Views
{
    public class AchievementElementView : BaseElementView
    {
        public Image AchievementIcon;
        public Text AchievementNameText;
        public Text AchievementDescriptionText;
        public GameObject RewardContainer;
        public Text RewardAmountText;
        public Button RewardButton;
        public Image AmountProgress;
        public Text AmountText;

        public UserAchievement UserAchievement { get; set; }

        public void Init(UserAchievement userAchievement)
        {
            UpdateScrollRect();
            UserAchievement = userAchievement;
            AchievementIcon.sprite = ViewManager.IconAtlas.GetSprite(UserAchievement.Achievement.Icon);
            AchievementIcon.SetNativeSize();
            AchievementNameText.text = UserService.GetOtherText("AchievementName", UserAchievement.AchievementId);
            AchievementDescriptionText.text = UserService.GetOtherText("AchievementDescription", UserAchievement.AchievementId);
            RewardAmountText.text = UserAchievement.Achievement.RewardCurrencyAmount.ToString();
            Resubscribe();
        }

        public void Resubscribe()
        {
            // The weak subscription is stored as a disposable so ClearDisposables ends it. The
            // direct call draws the current amount without waiting for a change.
            AddDisposable(PropertyWeakSubscription.Subscribe(UserAchievement, () => UserAchievement.Amount, OnAmountChanged));
            OnAmountChanged();
        }

        public void ScrollToPosition()
        {
            // Layout is forced first so the positions read below reflect the current frame's
            // layout.
            Canvas.ForceUpdateCanvases();
            var content = GetComponentInParent<VerticalLayoutGroup>().GetComponent<RectTransform>();
            var scrollRect = GetComponentInParent<ScrollRect>();
            scrollRect.StopMovement();
            // The content is shifted by its local y minus this row's local y, less 75, so the row
            // lands near the top with a 75-unit margin. Content at 0 and a row at -300 give 225.
            float offset = scrollRect.transform.InverseTransformPoint(content.position).y -
                scrollRect.transform.InverseTransformPoint(transform.position).y - 75;
            content.anchoredPosition = new Vector2(content.anchoredPosition.x, offset);
        }

        #region Event

        public void OnAmountChanged()
        {
            UpdateDisplay();
        }

        #endregion Event

        void UpdateDisplay()
        {
            AmountText.text = Converters.ShortenNumberText(UserAchievement.Amount) + "/" +  Converters.ShortenNumberText(UserAchievement.Achievement.Amount);
            // The float cast avoids integer division: 30 of 120 fills 0.25.
            AmountProgress.fillAmount = (float) UserAchievement.Amount / UserAchievement.Achievement.Amount;
            bool show = UserService.CanCollectUserAchievementReward(UserAchievement);
            RewardButton.gameObject.SetActive(show);
        }

        public void OnRewardButtonClick()
        {
            SoundManager.PlayButtonGeneral();
            // The check is repeated on click, so a click after the state changed grants nothing.
            if (UserService.CanCollectUserAchievementReward(UserAchievement))
            {
                var earnAmount = UserAchievement.Achievement.RewardCurrencyAmount;
                PopoverManager.UIEarnGemEffect(RewardButton.transform.position, earnAmount, ViewManager.AchievementPanelView.transform);
                
                UserService.EarnCurrency(UserAchievement.Achievement.RewardCurrencyType, earnAmount);
                UserService.CollectUserAchievementReward(UserAchievement);
            }
        }

        public override void RefreshLanguage()
        {
            AchievementNameText.text = UserService.GetOtherText("AchievementName", UserAchievement.AchievementId);
            AchievementDescriptionText.text = UserService.GetOtherText("AchievementDescription", UserAchievement.AchievementId);
            base.RefreshLanguage();
        }
    }
}
