namespace VELTEVEX.Business
{
	/// <summary>
	/// The player's progress on an achievement; Amount is observed.
	/// </summary>
	public class UserAchievement : PropertyNotifier
	{
		public int UserAchievementId { get; set; }
		public int AchievementId { get; set; }

		private long _amount;
		public long Amount { get { return _amount; } set { SetProperty(ref _amount, value); } }

		public Achievement Achievement { get; set; }
	}
}
