namespace VELTEVEX.Business
{
	/// <summary>
	/// The contents of a bundle store product.
	/// </summary>
	public class StoreProductBundle
	{
		public int StoreProductBundleId { get; set; }
		public int StoreProductId { get; set; }
		public long CoinAmount { get; set; }
		public long GemAmount { get; set; }
		public int TowerId { get; set; }
	}
}
