/*
 * Shows one player skill as a row with its icon, name, level, description, unlock-wave notice and
 * an upgrade button with its cost. Init sets the parts that never change and then calls
 * Resubscribe, which watches the skill's unlock state and level and runs both handlers once so the
 * row matches the current data. OnUnlockedChanged leads into OnLevelChanged, and OnLevelChanged
 * leads into UpdateUpgradeButton. The owning panel calls OnCurrencyChanged when a balance changes,
 * and that refreshes only the button. A click either spends currency to upgrade or, when a gem
 * cost can't be paid, opens the currency store.
 */
using DG.Tweening;
using VELTEVEX.Business;
using System.Linq.Expressions;
using Melsatra;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace VELTEVEX.Views
{
  public class PlayerSkillElementView : BaseElementView
  {
    public Image SkillIcon;
    public Text SkillNameText;
    public Text SkillLevelText;
    public Text SkillDescriptionText;
    public Button UpgradeButton;
    public Image UpgradeBackground;
    /// <summary>
    /// UpgradeText and UnlockText are two labels for the upgrade button, and only one shows at a
    /// time, chosen by whether the level is above zero.
    /// </summary>
    public Text UpgradeText;
    public Text UnlockText;
    public Text UpgradeCostText;
    public Image UpgradeCostIcon;
    public GameObject MaxContainer;
    public GameObject UnlockWaveContainer;
    public Text UnlockWaveText;

    public UserPlayerSkill UserPlayerSkill { get; set; }

		/// <summary>
		/// Init the specified playerSkill.
		/// </summary>
		public void Init(UserPlayerSkill userPlayerSkill)
    {
      UpdateScrollRect();
      UserPlayerSkill = userPlayerSkill;
      SkillIcon.sprite = ViewManager.IconAtlas.GetSprite(userPlayerSkill.PlayerSkill.Icon);
      SkillIcon.SetNativeSize();
      // The localized template is formatted with the skill's unlock wave as its argument.
      UnlockWaveText.text = string.Format(UserService.GetUIText("UnlockAtWaveText"), UserPlayerSkill.PlayerSkill.UnlockWave);
      Resubscribe();
    }

    public void Resubscribe()
    {
      // Each subscription is kept through AddDisposable, so the panel's Close can end it with
      // ClearDisposables.
      AddDisposable(PropertyWeakSubscription.Subscribe<UserPlayerSkill, bool>(UserPlayerSkill, () => UserPlayerSkill.IsUnlocked, OnUnlockedChanged));
      AddDisposable(PropertyWeakSubscription.Subscribe<UserPlayerSkill, int>(UserPlayerSkill, () => UserPlayerSkill.Level, OnLevelChanged));
      // Both handlers run here so the row shows the current unlock state and level without waiting
      // for a change.
      OnUnlockedChanged();
      OnLevelChanged();
    }

    public void OnUnlockedChanged()
    {
      UnlockWaveContainer.gameObject.SetActive(!UserPlayerSkill.IsUnlocked);
      OnLevelChanged();
    }

		public void OnLevelChanged()
    {
      SkillNameText.text = UserService.GetOtherText("PlayerSkillName", UserPlayerSkill.PlayerSkillId);
      SkillLevelText.gameObject.SetActive(UserPlayerSkill.Level > 0);
      SkillLevelText.text = UserService.GetUIText("LevelText") + UserPlayerSkill.Level.ToString();
      SkillDescriptionText.text = ViewManager.GetPlayerSkillDescription(UserPlayerSkill);
      // An unlocked skill shows either the Max marker (no next upgrade) or the upgrade button (a
      // next upgrade exists). A locked skill shows neither and shows the unlock-wave container
      // instead.
      MaxContainer.SetActive(UserPlayerSkill.NextPlayerSkillUpgrade == null && UserPlayerSkill.IsUnlocked);
      UpgradeButton.gameObject.SetActive(UserPlayerSkill.NextPlayerSkillUpgrade != null && UserPlayerSkill.IsUnlocked);
      // A level-0 skill has a grey icon and an "unlock" label on its button, while level 1 or
      // above has a white icon and an "upgrade" label.
      SkillIcon.color = UserPlayerSkill.Level > 0 ? Color.white : Color.grey;
      UpgradeText.gameObject.SetActive(UserPlayerSkill.Level > 0);
      UnlockText.gameObject.SetActive(UserPlayerSkill.Level == 0);
      UpdateUpgradeButton();
    }
   
    public void OnCurrencyChanged()
    {
      UpdateUpgradeButton();
    }

    private void UpdateUpgradeButton()
    {
      // The button can upgrade only when a next upgrade exists and its full cost in its own
      // currency can be spent.
      var canUpgrade = UserPlayerSkill.NextPlayerSkillUpgrade != null && UserService.CanSpendCurrency(UserPlayerSkill.NextPlayerSkillUpgrade.UpgradeCurrencyType, UserPlayerSkill.NextPlayerSkillUpgrade.UpgradeCurrencyAmount);
      // A gem-cost upgrade keeps the blue look even when it can't be paid, because its click opens
      // the store. For example, an upgrade costing 50 Gem while holding 10 stays blue, but one
      // costing 500 Coin while holding 100 turns grey.
      UpgradeBackground.sprite = canUpgrade || (UserPlayerSkill.NextPlayerSkillUpgrade != null && UserPlayerSkill.NextPlayerSkillUpgrade.UpgradeCurrencyType == "Gem") ? ViewManager.UIAtlas.GetSprite("button_blue") : ViewManager.UIAtlas.GetSprite("button_grey");
      UpgradeCostText.GetComponent<Outline>().effectColor = canUpgrade || (UserPlayerSkill.NextPlayerSkillUpgrade != null && UserPlayerSkill.NextPlayerSkillUpgrade.UpgradeCurrencyType == "Gem") ? GameColor.BlueOutline : GameColor.GreyOutline;

      // At max level the cost icon and text keep their last values, and the button is hidden by
      // OnLevelChanged anyway.
      if (UserPlayerSkill.NextPlayerSkillUpgrade != null)
      {
        // The icon name is built from the lowercased currency type, for example "Gem" gives
        // "icon_gem".
        UpgradeCostIcon.sprite = ViewManager.UIAtlas.GetSprite("icon_" + UserPlayerSkill.NextPlayerSkillUpgrade.UpgradeCurrencyType.ToLower());
        UpgradeCostIcon.SetNativeSize();
        UpgradeCostText.text = Converters.ShortenNumberText(UserPlayerSkill.NextPlayerSkillUpgrade.UpgradeCurrencyAmount);
      }
    }
    
    public void OnUpgradeButtonClick()
    {
      // Affordability is checked again at click time with the same test as canUpgrade.
      if (UserPlayerSkill.NextPlayerSkillUpgrade != null && UserService.CanSpendCurrency(UserPlayerSkill.NextPlayerSkillUpgrade.UpgradeCurrencyType, UserPlayerSkill.NextPlayerSkillUpgrade.UpgradeCurrencyAmount)) {
        SoundManager.PlayButtonUpgrade();
        UserService.UpgradeUserPlayerSkill(UserPlayerSkill);

        // An upgrade made during the upgrade-button tutorial finishes that step and starts the
        // close-menu step.
        if (UserService.IsTutorialStarted("UpgradeSkillButton"))
        {
          UserService.CheckFinishTutorial("UpgradeSkillButton");
          UserService.CheckStartTutorial("UpgradeSkillCloseMenu");
        }
      } else if (UserPlayerSkill.NextPlayerSkillUpgrade != null && UserPlayerSkill.NextPlayerSkillUpgrade.UpgradeCurrencyType == "Gem") {
        ViewManager.CurrencyStorePanelView.Show();
        // The store opens with the upgrade's gem cost as context, after Show so Init fills a
        // visible panel.
        ViewManager.CurrencyStorePanelView.Init("Gem", UserPlayerSkill.NextPlayerSkillUpgrade.UpgradeCurrencyAmount);
        // Calls the HoldPressButton's pointer-up handler directly with null event data, which ends
        // the press as the store panel opens.
        UpgradeButton.GetComponent<HoldPressButton>().OnPointerUp(null);
      }
		}
    
    /// <summary>
    /// OnLevelChanged rebuilds the name, level label and description, and the unlock-wave text is
    /// formatted again in the new language.
    /// </summary>
    public override void RefreshLanguage() {
      OnLevelChanged();
      UnlockWaveText.text = string.Format(UserService.GetUIText("UnlockAtWaveText"), UserPlayerSkill.PlayerSkill.UnlockWave);
      base.RefreshLanguage();
    }
  }
}
