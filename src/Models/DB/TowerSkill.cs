/*
 * Maps tower_skill rows, the skill tied to a tower: skill and area types, range, speed, impact
 * radius, attack multiplier, amount, duration and icon.
 */
using System;
using Melsatra.Data;
using SQLite4Unity3d;

namespace VELTEVEX.Models.DB
{
    [Table("tower_skill")]
	public class TowerSkill : IDataAccessObject
	{
		/// <summary>
		/// Because tower_id is the primary key without AutoIncrement, callers must set it, and each
		/// tower can have at most one row.
		/// </summary>
		[Column("tower_id"), PrimaryKey]
		public int TowerId { get; set; }
		
		[Column("tower_skill_type")]
		public string TowerSkillType { get; set; }
		
		[Column("aoe_type")]
		public string AOEType { get; set; }
		
		[Column("range")]
		public float Range { get; set; }
		
		[Column("speed")]
		public float Speed { get; set; }
		
		[Column("impact_radius")]
		public float ImpactRadius { get; set; }
		
		[Column("attack_multiplier")]
		public float AttackMultiplier { get; set; }
		
		[Column("amount")]
		public float Amount { get; set; }
		
		[Column("duration")]
		public float Duration { get; set; }
		
		[Column("icon")]
		public string Icon { get; set; }
	}
}
