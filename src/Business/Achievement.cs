namespace VELTEVEX.Business
{
	/// <summary>
	/// An achievement: its type, the amount that completes it and its reward.
	/// </summary>
	public class Achievement
	{
		public int AchievementId { get; set; }
		public string AchievementType { get; set; }
		public long Amount { get; set; }
		public string RewardCurrencyType { get; set; }
		public int RewardCurrencyAmount { get; set; }
		public string Icon { get; set; }
	}
}
