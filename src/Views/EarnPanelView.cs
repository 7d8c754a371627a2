/*
 * Shows a reward panel for either a currency amount or a buff bonus, sets its icon and amount
 * text, and credits the reward to the user through UserService when it is shown. Either Init
 * overload can pause the game. The flag it stores decides whether the confirm click calls
 * ViewManager.CheckResumeGame after closing the panel. While the rotating background is active,
 * Update turns it every frame.
 */
namespace VELTEVEX.Views
{
    using VELTEVEX.Business;
    using System;
    using UnityEngine;
    using UnityEngine.UI;

    public class EarnPanelView : BasePanelView
    {
        public GameObject CurrencyContainer;
        public Image RotateBg;
        public Image CurrencyIcon;
        public Text CurrencyAmountText;
        public GameObject BuffContainer;
        public Image BuffIcon;
        public Text BuffAmountText;
        /// <summary>
        /// Set by whichever Init ran last and read on confirm, so a pause made at Init is paired
        /// with a resume check on close.
        /// </summary>
        private bool _needResumeGame;

        public void Init(string currencyType, long amount, bool needResumeGame = false)
        {
            this._needResumeGame = needResumeGame;
            if (this._needResumeGame)
            {
                ViewManager.PauseGame();
            }
            // With an empty type, neither container is toggled and nothing is credited, but the
            // pause and the language refresh still run.
            if (currencyType != string.Empty)
            {
                this.CurrencyContainer.SetActive(true);
                this.BuffContainer.SetActive(false);
                this.CurrencyIcon.sprite = ViewManager.UIAtlas.GetSprite("icon_" + currencyType.ToLower());
                this.CurrencyAmountText.text = "x" + Converters.ShortenNumberText(amount);
                this.CurrencyAmountText.color = ViewManager.GetCurrencyColor(currencyType);
                UserService.EarnCurrency(currencyType, amount);
            }
            base.RefreshLanguage();
        }

        public void Init(Bonus buffBonus, bool needResumeGame = false)
        {
            this._needResumeGame = needResumeGame;
            if (this._needResumeGame)
            {
                ViewManager.PauseGame();
            }
            if (buffBonus != null)
            {
                this.CurrencyContainer.SetActive(false);
                this.BuffContainer.SetActive(true);
                this.BuffIcon.sprite = ViewManager.IconAtlas.GetSprite("icon_" + buffBonus.BonusType.ToLower());
                // The shown multiplier is one above the base, so a BaseAmount of 2 displays "x3".
                this.BuffAmountText.text = "x" + (buffBonus.BaseAmount + 1L);
                UserService.AddUserBonus(buffBonus);
            }
            base.RefreshLanguage();
        }

        /// <summary>
        /// Maps the three known type names to UI text keys, and any other name gives an empty
        /// string.
        /// </summary>
        private string GetCurrencyText(string currencyType)
        {
            switch (currencyType)
            {
                case "Coin":
                    return UserService.GetUIText("EarnCurrencyPanelText6");
                case "Gem":
                    return UserService.GetUIText("EarnCurrencyPanelText7");
                case "Orb":
                    return UserService.GetUIText("EarnCurrencyPanelText8");
                default:
                    return string.Empty;
            }
        }

        public void OnConfirmButtonClick()
        {
            SoundManager.PlayButtonGeneral();
            base.Close();
            if (this._needResumeGame)
            {
                ViewManager.CheckResumeGame();
            }
        }

        public void Update()
        {
            if (this.RotateBg.gameObject.activeSelf)
            {
                // Turns by 0.6 degrees per frame, so speed follows frame rate: at 60 frames a
                // second, that is 36 degrees a second.
                this.RotateBg.transform.localEulerAngles = new Vector3(0f, 0f, this.RotateBg.transform.localEulerAngles.z - 0.6f);
            }
        }
    }
}
