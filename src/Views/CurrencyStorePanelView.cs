/*
 * Offers currency packs when the player cannot afford something. Init builds at most two entries:
 * the first product that covers the shortfall and the product with the largest amount. The same
 * product can appear in both places. Close destroys the entries before the base close runs.
 */
using System.Linq;
using System.Collections.Generic;
using VELTEVEX.Business;
using TapjoyUnity;
using UnityEngine;
using UnityEngine.UI;

namespace VELTEVEX.Views
{
	public class CurrencyStorePanelView : BasePanelView
	{
		#region Public Properties

		#region IBC

		public Text TitleText;

		public LayoutGroup StoreElementGrid;

		public GameObject StoreElementPrefab;

		public Text DialogText;

		public List<CurrencyStoreElementView> List = new List<CurrencyStoreElementView>();
		#endregion

		#endregion

		#region Public Functions

		public void Init(string currencyType, long currencyCost)
		{
			TitleText.text = string.Format(UserService.GetUIText("NotEnoughText"), UserService.GetUIText(currencyType + "sText"));
			// Only gems count the user's balance; for other currencies the covering product must
			// cover the whole cost by itself. Example: with a cost of 500 and a balance of 300,
			// the first gem product of 200 or more qualifies.
			long userCurrency = 0;
			switch(currencyType)
			{
				case "Gem":
					userCurrency = UserService.UserData.UserGem;
					break;
			}
			// FirstOrDefault takes the first match in list order, not the cheapest one.
			var coveringProduct = UserService.StoreProductList.FirstOrDefault(x => x.ProductType == currencyType && x.Amount + userCurrency >= currencyCost);
			var bestValueProduct = UserService.StoreProductList.Where(x => x.ProductType == currencyType).OrderByDescending(x => x.Amount).FirstOrDefault();
			if(coveringProduct != null)
			{
				List.Add(CreateElementView(coveringProduct, false));
			}
			if(bestValueProduct != null)
			{
				List.Add(CreateElementView(bestValueProduct, true));
			}
			RefreshLanguage();
		}

		public CurrencyStoreElementView CreateElementView(StoreProduct storeProduct, bool showBestValue)
		{
			var newElementObject = Instantiate(StoreElementPrefab);
			newElementObject.transform.SetParent(StoreElementGrid.transform);
			newElementObject.transform.localScale = Vector3.one;
			var newElementView = newElementObject.GetComponent<CurrencyStoreElementView>();
			newElementView.Init(storeProduct, showBestValue);
			return newElementView;
		}
		#endregion

		public override void Close()
		{
			
			// Entries are cleared and destroyed before base.Close, so none remain when the next
			// Init appends to List.
			foreach (var element in List)
			{
				element.ClearDisposables();
				Destroy(element.gameObject);
			}
			List.Clear();
			base.Close();
		}

		public override void RefreshLanguage()
		{
			foreach (var element in List) element.RefreshLanguage();
			base.RefreshLanguage();
		}
	}
}
