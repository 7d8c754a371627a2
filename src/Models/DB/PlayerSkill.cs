/*
 * Maps player_skill rows: display order, icon name, skill type, a wave number tied to unlocking,
 * and a disabled flag.
 */
using Melsatra.Data;
using SQLite4Unity3d;

namespace VELTEVEX.Models.DB
{
    [Table("player_skill")]
	public class PlayerSkill : IDataAccessObject
	{
		[AutoIncrement, PrimaryKey]
		[Column("player_skill_id")]
		public int PlayerSkillId { get; set; }
		
		[Column("order")]
		public int Order { get; set; }
		
		[Column("icon")]
		public string Icon { get; set; }
		
		[Column("player_skill_type")]
		public string PlayerSkillType { get; set; }
		
		[Column("unlock_wave")]
		public int UnlockWave { get; set; }
		
		/// <summary>
		/// SQLite stores this flag as the integer 0 or 1.
		/// </summary>
		[Column("disabled")]
		public bool Disabled { get; set; }
	}
}
