/*
 * Plain data for one tower kind; UserTower pairs it with the player's level and gacha progress.
 */
namespace VELTEVEX.Business
{
	/// <summary>
	/// A tower kind.
	/// </summary>
	public class Tower
	{
		public int TowerId { get; set; }
		public string TowerType { get; set; }
		public string GachaLevelBonusType { get; set; }
		public string GrowthType { get; set; }
		public string Rarity { get; set; }
		public int GachaWeight { get; set; }
	}
}
