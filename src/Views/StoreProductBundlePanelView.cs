/*
 * Shows a timed bundle offer. Init reads the coin, gem and tower contents from the bundle
 * definition looked up through UserService, and takes the prices from the user's StoreProduct. It
 * then binds a countdown to RemainTime, and the panel closes itself when the countdown reaches
 * zero. Buying grants the bundle directly under CheatBuyIAP; otherwise it starts an IAP purchase
 * guarded by the store panel's IsPurchasing flag.
 */
using System;
using UnityEngine;
using UnityEngine.UI;


namespace VELTEVEX.Views
{
    public class StoreProductBundlePanelView : BasePausePanelView
    {
        public Text BundleNameText;
        public Text RemainTimeText;
        public Image StoreProductSprite;
        public Text TowerNameText;
        public Text TowerRarityText;
        public TowerAnimator TowerAnimator;
        public Text BundleValueText;
        public Text BundleDiscountText;
        public Text GemText;
        public Text CoinText;
        public Text BuyButtonText;

        /// <summary>
        /// The user's copy of the offer. It holds the countdown and the StoreProduct with its
        /// prices and Sku.
        /// </summary>
        public Business.UserStoreProductBundle UserStoreProductBundle { get; set; }

        public void Init(Business.UserStoreProductBundle userStoreProductBundle)
        {
            UserStoreProductBundle = userStoreProductBundle;
            BundleNameText.text = UserService.GetOtherText("StoreProductName", UserStoreProductBundle.StoreProductId);
            // Contents come from the definition found by StoreProductId, while the value, discount
            // and price lines below come from UserStoreProductBundle.StoreProduct.
            var storeProductBundle = UserService.GetStoreProductBundle(UserStoreProductBundle.StoreProductId);
            CoinText.text = Converters.ShortenNumberText(storeProductBundle.CoinAmount) + " " + UserService.GetUIText("CoinsText");
            GemText.text = Converters.ShortenNumberText(storeProductBundle.GemAmount) + " " + UserService.GetUIText("GemsText");
            TowerNameText.text = UserService.GetTowerText("Name", storeProductBundle.TowerId);
			// The localization key is built from the rarity, so "Legendary" looks up
			// "LegendaryText".
			TowerRarityText.text = UserService.GetUIText(UserService.GetTower(storeProductBundle.TowerId).Rarity + "Text");
            TowerAnimator.Init(storeProductBundle.TowerId, "IdleUI");
            // The sprite name is built from the id, so id 7 selects "starter_pack_7".
            StoreProductSprite.sprite = ViewManager.UIAtlas.GetSprite("starter_pack_" + storeProductBundle.StoreProductId);
            StoreProductSprite.SetNativeSize();
            BundleValueText.text = string.Format(UserService.GetUIText("USDText"), UserStoreProductBundle.StoreProduct.BundleValue);
            BundleDiscountText.text = string.Format(UserService.GetUIText("StoreProductBundlePanelText2"), UserStoreProductBundle.StoreProduct.BundleDiscount);
            BuyButtonText.text = string.Format(UserService.GetUIText("USDText"), UserStoreProductBundle.StoreProduct.PurchaseCost);
            // OnRemainTimeChanged runs on every RemainTime change and once right away to fill the
            // text. The subscription is held in the disposables.
            AddDisposable(Melsatra.PropertyWeakSubscription.Subscribe<Business.UserStoreProductBundle, int>(UserStoreProductBundle, () => UserStoreProductBundle.RemainTime, OnRemainTimeChanged));
            OnRemainTimeChanged();
            RefreshLanguage();
        }

        public void OnRemainTimeChanged()
        {
            RemainTimeText.text = string.Format(UserService.GetUIText("StoreProductBundlePanelText1"), Converters.UnitTimerText(UserStoreProductBundle.RemainTime, true, 2));
            // Closes only on exactly zero. If the bundle has already expired when Init runs, the
            // panel closes during Init.
            if (UserStoreProductBundle.RemainTime == 0)
            {
                Close();
            }
        }

        public void OnBuyButtonClick()
        {
            SoundManager.PlayButtonGeneral();
            if (UserService.CheatBuyIAP)
            {
                // Grants the bundle locally. The alert's callback opens the main menu's edit mode
                // only when CanAssignUserTower returns true.
                UserService.EarnUserStoreProductBundle(UserStoreProductBundle.StoreProduct);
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
                // Uses the same IsPurchasing flag as the store tiles, so a bundle purchase and a
                // tile purchase cannot both be started.
                if (!ViewManager.StorePanelView.IsPurchasing)
                {
                    ViewManager.StorePanelView.IsPurchasing = true;
                    Melsatra.SC.Resolve<Services.IAPService>().Purchase(UserStoreProductBundle.StoreProduct.Sku);
                }
            }
        }
    }
}
