/*
 * Maps one map row: its id, a map id tied to unlocking, a hard-mode flag, a boss enemy id and an
 * image name.
 */
using Melsatra.Data;
using SQLite4Unity3d;

namespace VELTEVEX.Models.DB
{
    [Table("map")]
	public class Map : IDataAccessObject
	{
		[Column("map_id"), PrimaryKey, AutoIncrement]
		public int MapId { get; set; }
		
		[Column("unlock_map_id")]
		public int UnlockMapId { get; set; }

        [Column("is_hard_mode")]
        public bool IsHardMode { get; set; }

        [Column("boss_enemy_id")]
        public int BossEnemyId { get; set; }

        [Column("image_name")] public string ImageName { get; set; }
    }
}
