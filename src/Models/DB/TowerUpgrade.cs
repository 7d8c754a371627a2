/*
 * Maps tower_upgrade rows: for each growth type and level, the attack, speed, range, impact radius
 * and critical chance, plus the upgrade currency type and its 64-bit amount.
 */
using System;
using Melsatra.Data;
using SQLite4Unity3d;

namespace VELTEVEX.Models.DB
{
    [Table("tower_upgrade")]
	public class TowerUpgrade : IDataAccessObject
	{
		[Column("tower_upgrade_id"), PrimaryKey, AutoIncrement]
		public int TowerUpgradeId { get; set; }
		
		/// <summary>
		/// Growth type and level have no index or uniqueness constraint.
		/// </summary>
		[Column("growth_type")]
		public string GrowthType { get; set; }
		
		[Column("level")]
		public int Level { get; set; }
		
		[Column("attack")]
		public int Attack { get; set; }
		
		[Column("speed")]
		public float Speed { get; set; }
		
		[Column("range")]
		public float Range { get; set; }
		
		[Column("impact_radius")]
		public float ImpactRadius { get; set; }
		
		[Column("critical_chance")]
		public float CriticalChance { get; set; }
		
		[Column("upgrade_currency_type")]
		public string UpgradeCurrencyType { get; set; }
		
		[Column("upgrade_currency_amount")]
		public long UpgradeCurrencyAmount { get; set; }
	}
}
