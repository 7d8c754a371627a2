/*
 * Maps user_player_skill rows, pairing an indexed player skill id with a level and an unlocked
 * flag.
 */
using Melsatra.Data;
using SQLite4Unity3d;

namespace VELTEVEX.Models.DB
{
    [Table("user_player_skill")]
	public class UserPlayerSkill : IDataAccessObject
	{
        [AutoIncrement, PrimaryKey]
        [Column("user_player_skill_id")]
        public int UserPlayerSkillId { get; set; }
		
		[Indexed]
		[Column("player_skill_id")]
		public int PlayerSkillId { get; set; }
		
		[Column("level")]
		public int Level { get; set; }
		
		[Column("is_unlocked")]
		public bool IsUnlocked { get; set; }
	}
}
