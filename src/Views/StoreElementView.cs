/*
 * Fills one store tile from a StoreProduct and handles its buy button. Init sets the icon, a
 * glitter effect, an optional ribbon and the price, then calls Resubscribe to fill the amount or
 * description area. For GameSpeed items, Resubscribe also ties the buy and purchased states to
 * UserStats.EnabledGameSpeed. OnBuyButtonClick routes by PurchaseType: IAP items go through the
 * CheatBuyIAP shortcut or the IAP service, guarded by the store panel's IsPurchasing flag, while
 * currency items spend the user's currency and open the earn panel. Init must run first, because
 * every other method reads StoreProduct.
 */
using UnityEngine;
using UnityEngine.UI;


namespace VELTEVEX.Views
{
    public class StoreElementView : BaseElementView
    {
        public Image ProductIcon;
        public Image ProductFlag; 
        public Text ProductFlagText;
        public GameObject CurrencyContainer;
        public Image CurrencyIcon;
        public Text CurrencyText;
        public Text StoreProductNameText;
        public GameObject DescriptionContainer;
        public Text StoreProductDescriptionText;
        public Button BuyButton;
        public Text BuyIAPText;
        public Image BuyCurrencyIcon;
        public Text BuyCurrencyText;
        public GameObject PurchasedBlock;
        /// <summary>
        /// Product shown by this tile. Init sets it and the other methods read it without a null
        /// check.
        /// </summary>
        public Business.StoreProduct StoreProduct { get; set; }

        /// <summary>
        /// Amount shown in the currency area. Only Coin, Gem and Orb products set it.
        /// </summary>
        private long _totalAmount;

        public void Init(Business.StoreProduct storeProduct)
        {
            UpdateScrollRect();
            StoreProduct = storeProduct;
            ProductIcon.sprite = ViewManager.IconAtlas.GetSprite(storeProduct.Icon);
            ProductIcon.SetNativeSize();

            // Loads a glitter prefab named after the product id, so product 205 loads
            // "Views/UI/StoreProduct/Glitter205". Resources.Load returns null when nothing is at
            // that path, and then the Glitter101 prefab is used instead.
            GameObject glitterPrefab = Resources.Load("Views/UI/StoreProduct/Glitter" + StoreProduct.StoreProductId) as GameObject;        
            if (glitterPrefab == null)
            {
                glitterPrefab = Resources.Load("Views/UI/StoreProduct/Glitter101") as GameObject;
            }
            // Each Init call adds a new glitter instance under the icon. It is centred by zeroing
            // its anchored position and reset to unit local scale after parenting.
            var glitterInstance = Instantiate<GameObject>(glitterPrefab);
            glitterInstance.GetComponent<RectTransform>().SetParent(ProductIcon.transform);
            glitterInstance.GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;
            glitterInstance.transform.localScale = Vector3.one;

            // Only "BestValue" and "Popular" show a ribbon, each with its own colour sprite and
            // localized label. Any other value, including null, hides both the ribbon and its
            // label.
            switch (storeProduct.FlagType)
            {
                case "BestValue":
                    ProductFlag.gameObject.SetActive(true);
                    ProductFlag.sprite = ViewManager.UIAtlas.GetSprite("shop_flag_green");
                    ProductFlagText.text = UserService.GetUIText("BestValueText");
                    break;
                case "Popular":
                    ProductFlag.gameObject.SetActive(true);
                    ProductFlag.sprite = ViewManager.UIAtlas.GetSprite("shop_flag_yellow");
                    ProductFlagText.text = UserService.GetUIText("PopularText");
                    break;
                default:
                    ProductFlag.gameObject.SetActive(false);
                    ProductFlagText.gameObject.SetActive(false);
                    break;
            }

            // IAP items show a real-money price by inserting PurchaseCost into the "USDText"
            // format. Other items show the paying currency's icon and the raw cost, so
            // PurchaseType "Gem" selects the sprite "icon_gem".
            if (storeProduct.PurchaseType == "IAP")
            {
                BuyCurrencyIcon.gameObject.SetActive(false);
                BuyCurrencyText.gameObject.SetActive(false);
                BuyIAPText.gameObject.SetActive(true);
                BuyIAPText.text = string.Format(UserService.GetUIText("USDText"), storeProduct.PurchaseCost);
            }
            else
            {
                BuyCurrencyIcon.gameObject.SetActive(true);
                BuyCurrencyText.gameObject.SetActive(true);
                BuyIAPText.gameObject.SetActive(false);                
                BuyCurrencyIcon.sprite = ViewManager.UIAtlas.GetSprite("icon_" + storeProduct.PurchaseType.ToLower());
                BuyCurrencyText.text = storeProduct.PurchaseCost.ToString();
            }

            Resubscribe();
        }

        public void Resubscribe()
        {
            // Drops the subscriptions from any earlier call. The store panel calls Resubscribe on
            // every reopen, and without this step handlers would stack.
            ClearDisposables();
            // Coin, Gem and Orb show a shortened amount in the currency colour. GameSpeed shows a
            // description and tracks whether speed is already enabled. Any other product type
            // leaves both containers untouched.
            switch (StoreProduct.ProductType)
            {
                case "Coin":
                case "Gem":
                case "Orb":
                    StoreProductNameText.text = UserService.GetOtherText("StoreProductName", StoreProduct.StoreProductId);
                    _totalAmount = StoreProduct.Amount;
                    CurrencyContainer.gameObject.SetActive(true);
                    DescriptionContainer.gameObject.SetActive(false);
                    CurrencyIcon.sprite = ViewManager.UIAtlas.GetSprite("icon_" + StoreProduct.ProductType.ToLower());
                    CurrencyText.text = Converters.ShortenNumberText(_totalAmount);
                    CurrencyText.color = ViewManager.GetCurrencyColor(StoreProduct.ProductType);
                    break;
                case "GameSpeed":
                    CurrencyContainer.gameObject.SetActive(false);
                    DescriptionContainer.gameObject.SetActive(true);
                    StoreProductDescriptionText.text = UserService.GetOtherText("StoreProductDescription", StoreProduct.StoreProductId);
                    // The EnabledGameSpeed subscription is kept in the disposables. It is released
                    // by the next Resubscribe or by StorePanelView.Close.
                    AddDisposable(Melsatra.PropertyWeakSubscription.Subscribe<Business.UserStats, bool>(UserService.UserStats, () => UserService.UserStats.EnabledGameSpeed, OnEnabledGameSpeedChanged));
                    // Runs the handler once now, so the buttons match the current value before any
                    // change arrives.
                    OnEnabledGameSpeedChanged();
                    break;
            }
        }

        public void OnEnabledGameSpeedChanged()
        {
            // The buy button and the purchased block are mutually exclusive. Once game speed is
            // enabled, this tile offers no further purchase.
            BuyButton.gameObject.SetActive(!UserService.UserStats.EnabledGameSpeed);
            PurchasedBlock.gameObject.SetActive(UserService.UserStats.EnabledGameSpeed);
        }

        public void OnBuyButtonClick()
        {
            SoundManager.PlayButtonGeneral();
            if (StoreProduct.PurchaseType == "IAP")
            {
                // With CheatBuyIAP set, the reward is granted locally and the IAP service is never
                // called. Each panel is shown before its Init runs.
                if (UserService.CheatBuyIAP)
                {
                    switch (StoreProduct.ProductType)
                    {
                        case "GameSpeed":
                            UserService.EnableGameSpeed();
                            ViewManager.AlertPanelView.Show();
                            ViewManager.AlertPanelView.Init(UserService.GetUIText("BundlePurchaseSuccessText"), false, null);
                            break;
                        case "Coin":
                        case "Gem":
                        case "Orb":
                            ViewManager.EarnPanelView.Show();
                            ViewManager.EarnPanelView.Init(StoreProduct.ProductType, StoreProduct.Amount, false);
                            break;
                    }
                }
                else
                {
                    // The flag lives on the shared store panel and is set before the request is
                    // sent. Repeated taps therefore start only one purchase.
                    if (!ViewManager.StorePanelView.IsPurchasing)
                    {
                        ViewManager.StorePanelView.IsPurchasing = true;
                        Melsatra.SC.Resolve<Services.IAPService>().Purchase(StoreProduct.Sku);
                    }
                }
            }
            else
            {
                // PurchaseCost is cast to int for both the check and the spend. Currency is only
                // spent after the check passes.
                if (UserService.CanSpendCurrency(StoreProduct.PurchaseType, (int)StoreProduct.PurchaseCost))
                {
                    UserService.SpendCurrency(StoreProduct.PurchaseType, (int)StoreProduct.PurchaseCost);
                    ViewManager.EarnPanelView.Show();
                    ViewManager.EarnPanelView.Init(StoreProduct.ProductType, StoreProduct.Amount, false);
                }
                else
                {
                    // When the player cannot afford the item, only Gem-priced items open the
                    // currency store, passing the currency type and cost. Other currencies do
                    // nothing beyond the click sound.
                    if (StoreProduct.PurchaseType == "Gem")
                    {
                        ViewManager.CurrencyStorePanelView.Show();
                        ViewManager.CurrencyStorePanelView.Init(StoreProduct.PurchaseType, (int)StoreProduct.PurchaseCost);
                    }
                }
            }
        }

        public override void RefreshLanguage()
        {
            // Rewrites the localized name and, for the two known flag types, the ribbon label.
            // This runs before the base refresh.
            StoreProductNameText.text = UserService.GetOtherText("StoreProductName", StoreProduct.StoreProductId);
            switch (StoreProduct.FlagType)
            {
                case "BestValue":
                    ProductFlagText.text = UserService.GetUIText("BestValueText");
                    break;
                case "Popular":
                    ProductFlagText.text = UserService.GetUIText("PopularText");
                    break;
            }
            base.RefreshLanguage();
        }
    }
}
