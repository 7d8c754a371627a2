/*
 * Maps wave_config rows, each configuring one map and wave: whether the salesman appears, the
 * enemy sequence kept as a single string, and the orb reward for a first clear.
 */
using SQLite4Unity3d;
using Melsatra.Data;

namespace VELTEVEX.Models.DB
{
    [Table("wave_config")]
    public class WaveConfig : IDataAccessObject
    {
        [AutoIncrement, Column("wave_config_id"), PrimaryKey]
        public int WaveConfigId { get; set; }

        /// <summary>
        /// This index is separate from the one on Wave, and neither is unique.
        /// </summary>
        [Indexed, Column("map_id")]
        public int MapId { get; set; }

        [Indexed, Column("wave")]
        public int Wave { get; set; }

        [Column("salesman_appear")]
        public bool SalesmanAppear { get; set; }

        [Column("enemy_sequence")]
        public string EnemySequence { get; set; }

        [Column("first_clear_earn_orb")]
        public long FirstClearEarnOrb { get; set; }
    }
}
