/*
 * Maps the user_tower table, one row per tower with its level, gacha level, piece count and new
 * flag.
 */
using SQLite4Unity3d;
using Melsatra.Data;

namespace VELTEVEX.Models.DB
{
    [Table("user_tower")]
    public class UserTower : IDataAccessObject
    {
        /// <summary>
        /// The primary key has no AutoIncrement, so the caller must set TowerId and each tower can
        /// have at most one row.
        /// </summary>
        [Column("tower_id"), PrimaryKey]
        public int TowerId { get; set; }

        [Column("level")]
        public int Level { get; set; }

        [Column("gacha_level")]
        public int GachaLevel { get; set; }

        [Column("piece_count")]
        public int PieceCount { get; set; }

        [Column("is_new")]
        public bool IsNew { get; set; }
    }
}
