/*
 * Maps the user_stats table through SQLite4Unity3d attributes: each property is stored in the
 * column its Column attribute names, and SQLite fills in UserStatsId on insert because it is an
 * AutoIncrement primary key.
 */
using SQLite4Unity3d;
using Melsatra.Data;

namespace VELTEVEX.Models.DB
{
    [Table("user_stats")]
    public class UserStats : IDataAccessObject
    {
        [PrimaryKey, Column("user_stats_id"), AutoIncrement]
        public int UserStatsId { get; set; }

        [Column("used_cheat")]
        public bool UsedCheat { get; set; }

        [Column("enabled_game_speed")]
        public bool EnabledGameSpeed { get; set; }

        [Column("retry_count")]
        public int RetryCount { get; set; }

        [Column("orb_earn_count")]
        public int OrbEarnCount { get; set; }

        [Column("orb_use_count")]
        public int OrbUseCount { get; set; }

        [Column("orb_gacha_count")]
        public int OrbGachaCount { get; set; }

        [Column("orb_gacha_rare_count")]
        public int OrbGachaRareCount { get; set; }

        [Column("gem_gacha_epic_count")]
        public int GemGachaEpicCount { get; set; }

        /// <summary>
        /// This is the only long counter here, so it can pass the int limit of 2,147,483,647 that
        /// caps the other counts.
        /// </summary>
        [Column("enemy_kill_count")]
        public long EnemyKillCount { get; set; }
    }
}
