/*
 * Maps user_enemy, with one row per enemy id set by the caller, holding unlocked and new flags.
 */
using Melsatra.Data;
using SQLite4Unity3d;

namespace VELTEVEX.Models.DB
{
    [Table("user_enemy")]
	public class UserEnemy : IDataAccessObject
	{
		[Column("enemy_id"), PrimaryKey]
		public int EnemyId { get; set; }
		
		[Column("is_unlocked")]
		public bool IsUnlocked { get; set; }
		
		[Column("is_new")]
		public bool IsNew { get; set; }
	}
}
