/*
 * Maps user_wave rows, which hold progress counts per map and per wave; SQLite generates the row
 * key on insert.
 */
using SQLite4Unity3d;
using Melsatra.Data;

namespace VELTEVEX.Models.DB
{
    [Table("user_wave")]
    public class UserWave : IDataAccessObject
    {
        [Column("user_wave_id"), AutoIncrement, PrimaryKey]
        public int UserWaveId { get; set; }

        /// <summary>
        /// MapId and Wave each get their own non-unique index rather than one composite index, so
        /// nothing in the schema keeps a map and wave pair to a single row.
        /// </summary>
        [Indexed, Column("map_id")]
        public int MapId { get; set; }

        [Indexed, Column("wave")]
        public int Wave { get; set; }

        [Column("complete_count")]
        public long CompleteCount { get; set; }

        [Column("hero_enemy_collect_count")]
        public int HeroEnemyCollectCount { get; set; }

        [Column("special_enemy_collect_count")]
        public int SpecialEnemyCollectCount { get; set; }
    }
}
