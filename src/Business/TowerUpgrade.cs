namespace VELTEVEX.Business
{
	/// <summary>
	/// The stats and upgrade cost of a growth type at one level.
	/// </summary>
	public class TowerUpgrade
	{
		public int TowerUpgradeId { get; set; }
		public string GrowthType { get; set; }
		public int Level { get; set; }
		public int Attack { get; set; }
		public float Speed { get; set; }
		public float Range { get; set; }
		public float ImpactRadius { get; set; }
		public float CriticalChance { get; set; }
		public string UpgradeCurrencyType { get; set; }
		public long UpgradeCurrencyAmount { get; set; }
	}
}
