namespace VELTEVEX.Business
{
	/// <summary>
	/// The effect and upgrade cost of a player skill at one level.
	/// </summary>
	public class PlayerSkillUpgrade
	{
		public int PlayerSkillUpgradeId { get; set; }
		public int PlayerSkillId { get; set; }
		public int Level { get; set; }
		public string UpgradeCurrencyType { get; set; }
		public long UpgradeCurrencyAmount { get; set; }
		public float Amount { get; set; }
		public float Radius { get; set; }
		public float Duration { get; set; }
		public int CooldownTime { get; set; }
	}
}
