/*
 * Maps one tower row: its type, gacha level bonus type, growth type, rarity, and an integer gacha
 * weight.
 */
using Melsatra.Data;
using SQLite4Unity3d;

namespace VELTEVEX.Models.DB
{
    [Table("tower")]
	public class Tower : IDataAccessObject
	{
		[AutoIncrement, PrimaryKey]
		[Column("tower_id")]
		public int TowerId { get; set; }
		
		[Column("tower_type")]
		public string TowerType { get; set; }
		
		[Column("gacha_level_bonus_type")]
		public string GachaLevelBonusType { get; set; }
		
		/// <summary>
		/// This property maps to a column with the same name as tower_upgrade's growth_type.
		/// </summary>
		[Column("growth_type")]
		public string GrowthType { get; set; }
		
		[Column("rarity")]
		public string Rarity { get; set; }
		
		[Column("gacha_weight")]
		public int GachaWeight { get; set; }
	}
}
