/*
 * Maps user_bonus rows, each a bonus type with a float amount and a remaining wave count.
 */
using Melsatra.Data;
using SQLite4Unity3d;

namespace VELTEVEX.Models.DB
{
    [Table("user_bonus")]
	public class UserBonus : IDataAccessObject
	{
        [AutoIncrement]
        [Column("user_bonus_id")]
        [PrimaryKey]
        public int UserBonusId { get; set; }
		
		[Column("amount")]
		public float Amount { get; set; }
		
		[Column("bonus_type")]
		public string BonusType { get; set; }
		
		[Column("remain_wave")]
		public int RemainWave { get; set; }
    }
}
