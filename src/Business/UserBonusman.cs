namespace VELTEVEX.Business
{
	/// <summary>
	/// The bonusman's state, kept in memory only; ActionType is observed.
	/// </summary>
	public class UserBonusman : PropertyNotifier
	{
		private string _actionType;
		public string ActionType { get { return _actionType; } set { SetProperty(ref _actionType, value); } }

		public Bonus Bonus { get; set; }
		public long Amount { get; set; }
		public bool AdsWatched { get; set; }
	}
}
