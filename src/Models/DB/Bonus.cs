/*
 * Describes one row of the bonus table for SQLite4Unity3d, with bonus_id as an auto-incremented
 * primary key. BonusDao.GetAll copies every column into the business Bonus; factor is its only
 * floating-point column.
 */
using Melsatra;
using Melsatra.Data;

using SQLite4Unity3d;

namespace VELTEVEX.Models.DB
{
  [Table("bonus")]
  public class Bonus : IDataAccessObject
  {
    [AutoIncrement, Column("bonus_id"), PrimaryKey]
    public int BonusId { get; set; }

    [Column("bonus_type")]
    public string BonusType { get; set; }

    [Column("base_amount")]
    public long BaseAmount { get; set; }

    [Column("factor")]
    public float Factor { get; set; }

    [Column("wave_count")]
    public int WaveCount { get; set; }

    [Column("duration")]
    public int Duration { get; set; }

    [Column("weight")]
    public int Weight { get; set; }
  }
}
