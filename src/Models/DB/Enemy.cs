/*
 * Describes one row of the enemy table for SQLite4Unity3d, keyed by an auto-incremented enemy_id,
 * with each property mapped to its named column.
 */
using Melsatra;
using Melsatra.Data;

using SQLite4Unity3d;

namespace VELTEVEX.Models.DB
{
  [Table("enemy")]
  public class Enemy : IDataAccessObject
  {
    [PrimaryKey, Column("enemy_id"), AutoIncrement]
    public int EnemyId { get; set; }

    [Column("order")]
    public int Order { get; set; }

    [Column("enemy_type")]
    public string EnemyType { get; set; }

    [Column("icon")]
    public string Icon { get; set; }
  }
}
