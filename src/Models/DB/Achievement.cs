/*
 * Describes one row of the achievement table for SQLite4Unity3d: each property maps to the named
 * column, and achievement_id is an auto-incremented primary key. AchievementDao.GetAll reads these
 * rows and maps them.
 */
using Melsatra;
using Melsatra.Data;

using SQLite4Unity3d;

namespace VELTEVEX.Models.DB
{
  [Table("achievement")]
  public class Achievement : IDataAccessObject
  {
    [PrimaryKey, AutoIncrement, Column("achievement_id")]
    public int AchievementId { get; set; }

    [Column("achievement_type")]
    public string AchievementType { get; set; }

    [Column("amount")]
    public long Amount { get; set; }

    [Column("reward_currency_type")]
    public string RewardCurrencyType { get; set; }

    [Column("reward_currency_amount")]
    public int RewardCurrencyAmount { get; set; }

    [Column("icon")]
    public string Icon { get; set; }
  }
}
