/*
 * Maps user_achievement rows, pairing an achievement id with a 64-bit amount, and achievement id
 * is neither indexed nor unique.
 */
using Melsatra.Data;
using SQLite4Unity3d;

namespace VELTEVEX.Models.DB
{
    [Table("user_achievement")]
	public class UserAchievement : IDataAccessObject
	{
        [PrimaryKey, AutoIncrement]
        [Column("user_achievement_id")]
        public int UserAchievementId { get; set; }
		
		[Column("achievement_id")]
		public int AchievementId { get; set; }
		
		[Column("amount")]
		public long Amount { get; set; }
	}
}
