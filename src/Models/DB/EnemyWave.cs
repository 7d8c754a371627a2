/*
 * Maps one enemy_wave row, an enemy entry for a given map and wave, carrying its combat stats,
 * summon data, and drop amounts and chances.
 */
using System;
using Melsatra.Data;
using SQLite4Unity3d;

namespace VELTEVEX.Models.DB
{
    [Table("enemy_wave")]
	public class EnemyWave : IDataAccessObject
	{
		/// <summary>
		/// Because of AutoIncrement, the database assigns this id when the row is inserted.
		/// </summary>
		[Column("enemy_wave_id")]
		[PrimaryKey, AutoIncrement]
		public int EnemyWaveId { get; set; }
		
		/// <summary>
		/// Map and wave are indexed separately rather than as one composite index.
		/// </summary>
		[Column("map_id")]
		[Indexed]
		public int MapId { get; set; }
		
		[Column("wave")]
		[Indexed]
		public int Wave { get; set; }
		
		[Column("enemy_type")]
		public string EnemyType { get; set; }
		
		[Column("enemy_id")]
		public int EnemyId { get; set; }
		
		[Column("summoner_id")]
		public int SummonerId { get; set; }
		
		[Column("summon_weight")]
		public int SummonWeight { get; set; }
		
		[Column("health")]
		public int Health { get; set; }
		
		/// <summary>
		/// Defence, speed and range are stored as floats, while health, attack and movement speed
		/// are whole numbers.
		/// </summary>
		[Column("defence")]
		public float Defence { get; set; }
		
		[Column("movement_speed")]
		public int MovementSpeed { get; set; }
		
		[Column("attack")]
		public int Attack { get; set; }

        [Column("speed")]
        public float Speed { get; set; }

        [Column("range")]
		public float Range { get; set; }
		
		[Column("hero_action_type")]
		public string HeroActionType { get; set; }

        [Column("coin_drop_amount")] public int CoinDropAmount { get; set; }
        
        /// <summary>
        /// Orb and gem drop chances are floats, while the coin and orb drop amounts are integers.
        /// </summary>
        [Column("orb_drop_chance")] public float OrbDropChance { get; set; }
        
        [Column("orb_drop_amount")] public int OrbDropAmount { get; set; }
        
        [Column("gem_drop_chance")] public float GemDropChance { get; set; }
	}
}
