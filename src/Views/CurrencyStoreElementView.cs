/*
 * Fills one store entry from a StoreProduct and carries out its purchase. Init loads a per-product
 * sparkle prefab and sets the flag. For currency products it also sets the name and amount. It
 * then shows either a real-money price or an in-game currency price. On click, real-money products
 * go through the purchase service unless a cheat flag grants them directly. Currency-priced
 * products are paid for and granted at once through the earn panel.
 */
using VELTEVEX.Business;
using VELTEVEX.Managers;
using VELTEVEX.Services;
using Melsatra;
using UnityEngine;
using UnityEngine.UI;

namespace VELTEVEX.Views
{
	public class CurrencyStoreElementView : BaseUIView
	{
		#region Public Properties

		#region IBC

		public Image ProductIcon;

		public Image ProductFlag;

		public Text ProductFlagText;

		public Image CurrencyIcon;

		public Text CurrencyText;

		public Text StoreProductNameText;

		public Text BuyIAPText;

		public Image BuyCurrencyIcon;

		public Text BuyCurrencyText;
		#endregion

		public StoreProduct StoreProduct {get;set;}

		#endregion

		#region Public Functions

		public void Init(StoreProduct storeProduct, bool showBestvalue)
		{
			StoreProduct = storeProduct;
			ProductIcon.sprite = ViewManager.IconAtlas.GetSprite(storeProduct.Icon);
			ProductIcon.SetNativeSize();
			// Prefabs are looked up by product id, so id 105 loads Glitter105; a missing prefab
			// falls back to Glitter101.
			var glitterPrefab = Resources.Load("Views/UI/StoreProduct/Glitter" + StoreProduct.StoreProductId.ToString()) as GameObject;
			if(glitterPrefab == null)
			{
				glitterPrefab = Resources.Load("Views/UI/StoreProduct/Glitter101") as GameObject;
			}
			var glitterObject = Instantiate(glitterPrefab);
			// Parented under the icon with zero offset and unit scale, so it sits at the icon's
			// anchor point whatever the prefab's own transform was.
			glitterObject.GetComponent<RectTransform>().SetParent(ProductIcon.transform);
			glitterObject.GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;
			glitterObject.transform.localScale = Vector3.one;

			ProductFlagText.gameObject.SetActive(true);
			// Only BestValue and Popular show a flag. The text is switched on first and switched
			// off only in the default case, together with the flag.
			switch(storeProduct.FlagType)
			{
				case "BestValue":
					ProductFlag.gameObject.SetActive(true);
					ProductFlag.sprite = ViewManager.UIAtlas.GetSprite("shop_flag_green");
					ProductFlagText.text = "Best Value!";
					break;
				case "Popular":
					ProductFlag.gameObject.SetActive(true);
					ProductFlag.sprite = ViewManager.UIAtlas.GetSprite("shop_flag_yellow");
					ProductFlagText.text = "Popular!";
					break;
				default:
					ProductFlag.gameObject.SetActive(false);
					ProductFlagText.gameObject.SetActive(false);
					break;
			}

			// Only currency products get a name, icon and amount; other types leave those fields
			// unchanged.
			switch(StoreProduct.ProductType)
			{
				case "Coin":
				case "Gem":
				case "Orb":
					StoreProductNameText.text = UserService.GetOtherText("StoreProductName", StoreProduct.StoreProductId);
					CurrencyIcon.sprite = ViewManager.UIAtlas.GetSprite("icon_" + StoreProduct.ProductType.ToLower());
					CurrencyText.text = Converters.ShortenNumberText(StoreProduct.Amount);
					CurrencyText.color = ViewManager.GetCurrencyColor(StoreProduct.ProductType);
					break;
			}
			if(storeProduct.PurchaseType == "IAP")
			{
				BuyCurrencyIcon.gameObject.SetActive(false);
				BuyCurrencyText.gameObject.SetActive(false);
				BuyIAPText.gameObject.SetActive(true);
				// The price is inserted into a localized format string looked up by key.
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
		}

		public void OnBuyButtonClick()
		{
			SoundManager.PlayButtonGeneral();
			if(StoreProduct.PurchaseType == "IAP")
			{
				if(UserService.CheatBuyIAP)
				{
					ViewManager.CurrencyStorePanelView.Close();
					ViewManager.EarnPanelView.Show();
					ViewManager.EarnPanelView.Init(StoreProduct.ProductType, StoreProduct.Amount, false);
				}
				else if(!ViewManager.StorePanelView.IsPurchasing)
				{
					ViewManager.StorePanelView.IsPurchasing = true;
					SC.Resolve<IAPService>().Purchase(StoreProduct.Sku);
				}
			}
			else if(UserService.CanSpendCurrency(StoreProduct.PurchaseType, (int)StoreProduct.PurchaseCost))
			{
				UserService.SpendCurrency(StoreProduct.PurchaseType, (int)StoreProduct.PurchaseCost);
				ViewManager.EarnPanelView.Show();
				ViewManager.EarnPanelView.Init(StoreProduct.ProductType, StoreProduct.Amount, false);
			}
		}
		#endregion
	}
}
