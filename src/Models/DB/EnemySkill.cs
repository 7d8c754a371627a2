/*
 * Describes one row of the enemy_skill table for SQLite4Unity3d, keyed by an auto-incremented
 * enemy_skill_id. The enemy_id column holds an enemy's id but carries no key attribute of its own.
 * Timing and size values are floats, while duration is stored as a whole number.
 */
using System;

using Melsatra;
using Melsatra.Data;

using SQLite4Unity3d;

namespace VELTEVEX.Models.DB
{
  [Table("enemy_skill")]
  public class EnemySkill : IDataAccessObject
  {
    [AutoIncrement, PrimaryKey, Column("enemy_skill_id")]
    public int EnemySkillId { get; set; }

    [Column("enemy_id")]
    public int EnemyId { get; set; }

    [Column("icon")]
    public string Icon { get; set; }

    [Column("enemy_skill_type")]
    public string EnemySkillType { get; set; }

    [Column("standby_speed")]
    public float StandbySpeed { get; set; }

    [Column("speed")]
    public float Speed { get; set; }

    [Column("range")]
    public float Range { get; set; }

    [Column("amount")]
    public float Amount { get; set; }

    [Column("impact_radius")]
    public float ImpactRadius { get; set; }
    
    [Column("duration")]
    public int Duration { get; set; }
  }
}
