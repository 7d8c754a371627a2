/*
 * Plain data for one store product, with no logic: price, granted amount and display text sit side
 * by side, and StoreProductBundle and UserStoreProductBundle point back here through
 * StoreProductId.
 */
namespace VELTEVEX.Business
{
	/// <summary>
	/// A store product; Sku matches the in-app purchase id.
	/// </summary>
	public class StoreProduct
	{
		public int StoreProductId { get; set; }
		public int Order { get; set; }
		public string Name { get; set; }
		public string ProductType { get; set; }
		public int Duration { get; set; }
		public long Amount { get; set; }
		public float Factor { get; set; }
		public string FlagType { get; set; }
		public string Description { get; set; }
		public string Sku { get; set; }
		public string PurchaseType { get; set; }
		public float PurchaseCost { get; set; }
		public string Icon { get; set; }
		public int BundleDuration { get; set; }
		public string BundleValue { get; set; }
		public string BundleDiscount { get; set; }
	}
}
