namespace VELTEVEX.Business
{
	/// <summary>
	/// A bundle offer's countdown and purchase; Purchased and RemainTime are observed.
	/// </summary>
	public class UserStoreProductBundle : PropertyNotifier
	{
		public int UserStoreProductBundleId { get; set; }
		public int StoreProductId { get; set; }

		private int _remainTime;
		public int RemainTime { get { return _remainTime; } set { SetProperty(ref _remainTime, value); } }

		private bool _purchased;
		public bool Purchased { get { return _purchased; } set { SetProperty(ref _purchased, value); } }

		public StoreProduct StoreProduct { get; set; }
		public bool ActiveCountdown { get; set; }
		public float LastUpdateTime { get; set; }
	}
}
