/*
 * Maps player_skill_upgrade rows keyed by skill id and level, each holding that level's currency
 * type and amount plus the skill's amount, radius, duration and cooldown.
 */
using Melsatra.Data;
using SQLite4Unity3d;

namespace VELTEVEX.Models.DB
{
    [Table("player_skill_upgrade")]
	public class PlayerSkillUpgrade : IDataAccessObject
	{
		[Column("player_skill_upgrade_id")]
		[AutoIncrement, PrimaryKey]
		public int PlayerSkillUpgradeId { get; set; }
		
		/// <summary>
		/// Skill id and level are indexed separately, and no constraint stops two rows from sharing
		/// both.
		/// </summary>
		[Indexed]
		[Column("player_skill_id")]
		public int PlayerSkillId { get; set; }
		
		[Column("level"), Indexed]
		public int Level { get; set; }
		
		[Column("upgrade_currency_type")]
		public string UpgradeCurrencyType { get; set; }
		
		[Column("upgrade_currency_amount")]
		public long UpgradeCurrencyAmount { get; set; }
		
		[Column("amount")]
		public float Amount { get; set; }
		
		[Column("radius")]
		public float Radius { get; set; }
		
		[Column("duration")]
		public float Duration { get; set; }
		
		[Column("cooldown_time")]
		public int CooldownTime { get; set; }
    }
}
