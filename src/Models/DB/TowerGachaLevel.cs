/*
 * Maps tower_gacha_level rows, each giving, for a rarity and level, a piece count and three float
 * multipliers: normal, buff and special.
 */
using Melsatra.Data;
using SQLite4Unity3d;

namespace VELTEVEX.Models.DB
{
    [Table("tower_gacha_level")]
	public class TowerGachaLevel : IDataAccessObject
	{
        [PrimaryKey, AutoIncrement]
        [Column("tower_gacha_level_id")]
        public int TowerGachaLevelId { get; set; }
		
		/// <summary>
		/// Neither rarity nor level is indexed or constrained to be unique.
		/// </summary>
		[Column("rarity")]
		public string Rarity { get; set; }
		
		[Column("level")]
		public int Level { get; set; }
		
		[Column("piece_count")]
		public int PieceCount { get; set; }
		
		[Column("normal_multiplier")]
		public float NormalMultiplier { get; set; }
		
		[Column("buff_multiplier")]
		public float BuffMultiplier { get; set; }
		
		[Column("special_multiplier")]
		public float SpecialMultiplier { get; set; }
	}
}
