namespace VELTEVEX.Business
{
	/// <summary>
	/// The salesman's state, kept in memory only; ActionType is observed.
	/// </summary>
	public class UserSalesman : PropertyNotifier
	{
		private string _actionType;
		public string ActionType { get { return _actionType; } set { SetProperty(ref _actionType, value); } }

		public SalesmanOffer SalesmanOffer { get; set; }
		public long CostAmount { get; set; }
		public long ReceiveAmount { get; set; }
	}
}
