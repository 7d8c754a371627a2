namespace VELTEVEX.Business
{
	/// <summary>
	/// An offer the salesman can make, drawn by Weight.
	/// </summary>
	public class SalesmanOffer
	{
		public int SalesmanOfferId { get; set; }
		public string OfferType { get; set; }
		public int CoinConversionRate { get; set; }
		public long MinCoinCost { get; set; }
		public long MaxCoinCost { get; set; }
		public int Weight { get; set; }
	}
}
